/*
 * Holds one sampled point of a course as a value type: a position kept both as UTM and as
 * geographic coordinates, time values, and measurements such as height, speed, pulse, watt, RPM
 * and brake level, most paired with a flag telling whether the value was supplied. Value setters
 * raise their flag, and setting a measurement flag to false also clears its value, while the time
 * flags leave their values untouched. The two position setters convert through CoordConvert in the
 * current UTM zone, so the coordinate pair stays in agreement. mix fills the point by blending two
 * neighbouring points with a fraction between 0 and 1.
 */
namespace GARVATRO.CourseManager
{
    using System;
    using WMGeo;
    using static GARVATRO.Database.Common;

    /// <summary>
    /// Being a struct, a CoursePoint is copied on assignment and when read from a List indexer;
    /// changing a property or calling mix on such a copy leaves the stored element unchanged, so
    /// the modified copy has to be written back.
    /// </summary>
    public struct CoursePoint
    {
        private string link;
        /// <summary>
        /// Both position setters raise this flag and neither clears it; HasPosition can change it
        /// without touching the coordinates, and mix leaves it as it was.
        /// </summary>
        private bool hasPosition;
        /// <summary>
        /// geoPosition and position2D describe the same place; each position setter writes one and
        /// derives the other, so assigning only one of these fields directly lets them drift apart.
        /// </summary>
        private Point2D geoPosition;
        private Point2D position2D;
        private bool dtSet;
        private DateTime dt;
        private bool tsSet;
        private TimeSpan ts;
        private bool heightSet;
        private double height;
        private bool inclinationSet;
        private double inclination;
        private bool speedSet;
        private double speed;
        private bool pulseSet;
        private double pulse;
        private bool wattSet;
        private double watt;
        private bool RPMSet;
        private double rpm;
        private bool brakeLevelSet;
        private int brakeLevel;
        /// <summary>
        /// Unlike the measurements, distFromStart and heightUpFromStart have no set flag, so mix
        /// always blends them.
        /// </summary>
        private double distFromStart;
        private double heightUpFromStart;
        private bool distanceSet;
        private double distance;
        private bool stepLengthSet;
        private double stepLength;
        private GARVATRO.Database.Common.BridgeMode bridgemode;
        private int rangeType;
        private int _minRPM;
        private int _maxRPM;

        public string Link
        {
            get
            {
                return this.link;
            }
            set
            {
                this.link = value;
            }
        }

        /// <summary>
        /// Returns false for both null and an empty string.
        /// </summary>
        public bool HasLink
        {
            get
            {
                if (this.link == null || this.link == "")
                {
                    return false;
                }
                return true;
            }
        }
        
        public bool HasPosition
        {
            get
            {
                return this.hasPosition;
            }
            set
            {
                this.hasPosition = value;
            }
        }
        
        /// <summary>
        /// The conversion uses CoordConvert.CurrentUTMZone as it is at the moment of assignment,
        /// and the result is stored, so a later zone change does not alter it.
        /// </summary>
        public Point2D Position2D
        {
            get
            {
                return this.position2D;
            }
            set
            {
                position2D = value;
                this.hasPosition = true;
                this.geoPosition = CoordConvert.UTMToGeo(value, CoordConvert.CurrentUTMZone);
            }
        }

        /// <summary>
        /// An unset height reads as 0 here, so HasHeight should be checked before the Z value is
        /// trusted.
        /// </summary>
        public Point3D Position3D
        {
            get
            {
                Point3D ret;
                ret = new Point3D(this.position2D.X, this.position2D.Y, this.height);
                return ret;
            }
        }

        public Point2D GeoPosition
        {
            get
            {
                return this.geoPosition;
            }
            set
            {
                geoPosition = value;
                this.hasPosition = true;
                this.position2D = CoordConvert.geoToUTM(value, CoordConvert.CurrentUTMZone);
            }
        }

        public Point3D GeoPosition3D
        {
            get
            {
                Point3D ret;
                ret = new Point3D(this.geoPosition.X, this.geoPosition.Y, this.height);
                return ret;
            }
        }

        /// <summary>
        /// Clearing this flag only lowers it; unlike the measurement flags it does not reset
        /// Timestamp, so the old value stays readable.
        /// </summary>
        public bool HasDateTime
        {
            get
            {
                return this.dtSet;
            }
            set
            {
                this.dtSet = value;
            }
        }
        
        public DateTime Timestamp
        {
            get
            {
                return this.dt;
            }
            set
            {
                this.dt = value;
                this.dtSet = true;
            }
        }
        
        /// <summary>
        /// As with HasDateTime, clearing the flag keeps the stored TimeFromStart.
        /// </summary>
        public bool HasTimeFromStart
        {
            get
            {
                return this.tsSet;
            }
            set
            {
                this.tsSet = value;
            }
        }
        
        public TimeSpan TimeFromStart
        {
            get
            {
                return this.ts;
            }
            set
            {
                this.ts = value;
                this.tsSet = true;
            }
        }

        /// <summary>
        /// Setting false also zeroes the height, so a later mix blends 0 for this point; setting
        /// true keeps whatever height is stored. The other measurement flags below follow the same
        /// rule.
        /// </summary>
        public bool HasHeight
        {
            get
            {
                return this.heightSet;
            }
            set
            {
                this.heightSet = value;
                if (!value)
                {
                    this.height = 0.0;
                }
            }
        }

        /// <summary>
        /// Assigning any value, including 0, marks the height as supplied.
        /// </summary>
        public double Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
                this.heightSet = true;
            }
        }

        public bool HasInclination
        {
            get
            {
                return this.inclinationSet;
            }
            set
            {
                this.inclinationSet = value;
                if (!value)
                {
                    this.inclination = 0.0;
                }
            }
        }
        
        public double Inclination
        {
            get
            {
                return this.inclination;
            }
            set
            {
                this.inclination = value;
                this.inclinationSet = true;
            }
        }

        public bool HasSpeed
        {
            get
            {
                return this.speedSet;
            }
            set
            {
                this.speedSet = value;
                if (!value)
                {
                    this.speed = 0.0;
                }
            }
        }

        public double Speed
        {
            get
            {
                return this.speed;
            }
            set
            {
                this.speed = value;
                this.speedSet = true;
            }
        }

        public bool HasPulse
        {
            get
            {
                return this.pulseSet;
            }
            set
            {
                this.pulseSet = value;
                if (!value)
                {
                    this.pulse = 0.0;
                }
            }
        }
        
        public double Pulse
        {
            get
            {
                return this.pulse;
            }
            set
            {
                this.pulse = value;
                this.pulseSet = true;
            }
        }

        public bool HasWatt
        {
            get
            {
                return this.wattSet;
            }
            set
            {
                this.wattSet = value;
                if (!value)
                {
                    this.watt = 0.0;
                }
            }
        }

        public double Watt
        {
            get
            {
                return this.watt;
            }
            set
            {
                this.watt = value;
                this.wattSet = true;
            }
        }

        public bool HasRPM
        {
            get
            {
                return this.RPMSet;
            }
            set
            {
                this.RPMSet = value;
                if (!value)
                {
                    this.rpm = 0.0;
                }
            }
        }
        
        public double RPM
        {
            get
            {
                return this.rpm;
            }
            set
            {
                this.rpm = value;
                this.RPMSet = true;
            }
        }
        
        public bool HasBrakeLevel
        {
            get
            {
                return this.brakeLevelSet;
            }
            set
            {
                this.brakeLevelSet = value;
                if (!value)
                {
                    this.brakeLevel = 0;
                }
            }
        }

        public int BrakeLevel
        {
            get
            {
                return this.brakeLevel;
            }
            set
            {
                this.brakeLevel = value;
                this.brakeLevelSet = true;
            }
        }

        /// <summary>
        /// Overwrites this point with the blend of p0 and p1 at fraction f, where 0 gives p0 and 1
        /// gives p1; link, bridge mode, step length and the position flag keep this point's own
        /// values. Example: f = 0.25 with speeds 10 and 20 gives 10 × 0.75 + 20 × 0.25 = 12.5.
        /// </summary>
        public void mix(CoursePoint p0, CoursePoint p1, double f)
        {
            // Out-of-range fractions are clamped, so f = 1.5 behaves like 1 and never extrapolates
            // past p1.
            if (f < 0.0)
            {
                f = 0.0;
            }
            if (f > 1.0)
            {
                f = 1.0;
            }
            // Both coordinate forms are blended separately instead of one being derived from the
            // other, so no zone conversion happens here.
            this.geoPosition = ((p0.GeoPosition.getVector2D() * (1.0 - f)) + (p1.geoPosition.getVector2D() * f)).getPoint2D();
            this.position2D = ((p0.position2D.getVector2D() * (1.0 - f)) + (p1.position2D.getVector2D() * f)).getPoint2D();
            // Times need both ends: if either point lacks a timestamp the result is marked unset
            // and dt keeps its previous value.
            this.dtSet = p0.dtSet && p1.dtSet;
            if (p0.dtSet && p1.dtSet)
            {
                try
                {
                    // The gap is scaled in seconds and added to p0's time; 10:00:00 and 10:00:20
                    // at f = 0.5 give 10:00:10. If the arithmetic throws, the exception is
                    // swallowed and dt keeps its previous value.
                    this.dt = p0.dt + TimeSpan.FromSeconds((p1.dt - p0.dt).TotalSeconds * f);
                }
                catch (Exception)
                {
                }
            }
            this.tsSet = p0.tsSet && p1.tsSet;
            if (p0.tsSet && p1.tsSet)
            {
                try
                {
                    // Same interpolation for the time from start, again only when both ends have
                    // one.
                    this.ts = p0.ts + TimeSpan.FromSeconds((p1.ts - p0.ts).TotalSeconds * f);
                }
                catch (Exception)
                {
                }
            }
            // A measurement counts as set when either end has it; the unset end then contributes
            // its stored value, normally 0, so blending a height of 100 with an unset one at f =
            // 0.5 gives 50.
            this.heightSet = p0.heightSet || p1.heightSet;
            this.height = (p0.height * (1.0 - f)) + (p1.height * f);
            this.inclinationSet = p0.inclinationSet || p1.inclinationSet;
            this.inclination = (p0.inclination * (1.0 - f)) + (p1.inclination * f);
            this.speedSet = p0.speedSet || p1.speedSet;
            this.speed = (p0.speed * (1.0 - f)) + (p1.speed * f);
            this.pulseSet = p0.pulseSet || p1.pulseSet;
            this.pulse = (p0.pulse * (1.0 - f)) + (p1.pulse * f);
            this.wattSet = p0.wattSet || p1.wattSet;
            this.watt = (p0.watt * (1.0 - f)) + (p1.watt * f);
            this.RPMSet = p0.RPMSet || p1.RPMSet;
            this.rpm = (p0.rpm * (1.0 - f)) + (p1.rpm * f);
            this.brakeLevelSet = p0.brakeLevelSet || p1.brakeLevelSet;
            // Math.Round rounds halves to even: levels 2 and 3 at f = 0.5 give 2.5 and then 2,
            // while 3 and 4 give 4.
            this.brakeLevel = (int)Math.Round((double)((p0.brakeLevel * (1.0 - f)) + (p1.brakeLevel * f)));
            // Differing range types fall back to 0 instead of being blended.
            rangeType = (p0.RangeType == p1.RangeType) ? p0.RangeType : 0;
            // The int cast truncates instead of rounding: 60 and 65 at f = 0.5 give 62.
            _minRPM = (int)((p0._minRPM * (1.0 - f)) + (p1._minRPM * f));
            _maxRPM = (int)((p0._maxRPM * (1.0 - f)) + (p1._maxRPM * f));

            // Course distance is blended only when both ends have one; otherwise this point's
            // distance stays as it was, and the flag is never changed here.
            if (p0.CourseDistanceSet && p1.CourseDistanceSet)
            {
                distance = p0.distance + (p1.distance - p0.distance) * f;
            }

            // Distances 100 and 140 at f = 0.25 give 110.
            distFromStart = p0.distFromStart + (p1.distFromStart - p0.distFromStart) * f;
            heightUpFromStart = p0.heightUpFromStart * (1.0 - f) + p1.heightUpFromStart * f;
        }

        public BridgeMode BridgeMode
        {
            get
            {
                return bridgemode;
            }
            set
            {
                bridgemode = value;
            }
        }
                
        public double DistanceFromStart
        {
            get
            {
                return distFromStart;
            }
            set
            {
                distFromStart = value;
            }
        }

        public double HeightUpFromStart
        {
            get
            {
                return heightUpFromStart;
            }
            set
            {
                heightUpFromStart = value;
            }
        }

        /// <summary>
        /// Clearing the flag zeroes CourseDistance; setting it true keeps the stored value.
        /// </summary>
        public bool CourseDistanceSet
        {
            get
            {
                return distanceSet;
            }
            set
            {
                distanceSet = value;
                if (!value)
                {
                    distance = 0.0;
                }
            }
        }

        /// <summary>
        /// Setting the value marks it set.
        /// </summary>
        public double CourseDistance
        {
            get
            {
                return distance;
            }
            set
            {
                distanceSet = true;
                distance = value;
            }
        }

        public bool StepLengthSet
        {
            get
            {
                return stepLengthSet;
            }
            set
            {
                stepLengthSet = value;
                if (!value)
                {
                    stepLength = 0.0;
                }
            }
        }

        /// <summary>
        /// Marks itself set through the StepLengthSet property, which keeps the value because it
        /// receives true; mix leaves step length untouched.
        /// </summary>
        public double StepLength
        {
            get
            {
                return stepLength;
            }
            set
            {
                stepLength = value;
                StepLengthSet = true;
            }
        }

        /// <summary>
        /// Has no flag; mix keeps it only when both points share the same value and otherwise
        /// writes 0.
        /// </summary>
        public int RangeType
        {
            get
            {
                return rangeType;
            }
            set
            {
                rangeType = value;
            }
        }

        /// <summary>
        /// MinRPM and MaxRPM are whole numbers with no set flag, and nothing here checks that the
        /// minimum stays below the maximum.
        /// </summary>
        public int MinRPM
        {
            get { return _minRPM; }
            set { _minRPM = value; }
        }

        public int MaxRPM
        {
            get { return _maxRPM; }
            set { _maxRPM = value; }
        }

        private void init()
        {
            this.geoPosition = new Point2D(0.0, 0.0);
            this.position2D = new Point2D(0.0, 0.0);
            this.dtSet = false;
            this.dt = new DateTime();
            this.tsSet = false;
            this.ts = new TimeSpan();
            this.heightSet = false;
            this.height = 0.0;
            this.inclinationSet = false;
            this.inclination = 0.0;
            this.speedSet = false;
            this.speed = 0.0;
            this.pulseSet = false;
            this.pulse = 0.0;
            this.wattSet = false;
            this.watt = 0.0;
            this.RPMSet = false;
            this.rpm = 0.0;
            this.brakeLevelSet = false;
            this.brakeLevel = 0;
            this.stepLengthSet = false;
            this.stepLength = 0.0;
            this.bridgemode = BridgeMode.bridge_out;

            this.rangeType = 0;
            _minRPM = 0;
            _maxRPM = 0;

            this.distanceSet = false;
            this.distance = 0.0;
            this.distFromStart = 0.0;
            this.heightUpFromStart = 0;
        }
    }
}
