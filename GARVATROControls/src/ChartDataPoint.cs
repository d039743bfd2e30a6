/*
 * Adapts a single TrainingData record for chart binding. Nearly every property reads straight
 * through to the wrapped record on each access, while Speed, Distance and Energy go through the
 * current user's getDistance or getEnergy conversion whenever ControlsModel.Instance has a current
 * user, and return the raw value otherwise. The five average properties are held in this object
 * instead and stay 0 until a caller sets them.
 */
using System;
using WMGeo;

namespace GARVATRO.Controls
{
    class ChartDataPoint
    {
        /// <summary>
        /// The wrapped record; it is never replaced after construction.
        /// </summary>
        GARVATRO.Database.TrainingData data;

        internal GARVATRO.Database.TrainingData Data
        {
            get { return data; }
        }

        /// <summary>
        /// No null check; a null record makes every pass-through getter throw
        /// NullReferenceException.
        /// </summary>
        public ChartDataPoint(GARVATRO.Database.TrainingData d)
        {
            data = d;
        }

        public double Grade
        {
            get { return data.Grade; }
        }

        public int PointInTime
        {
            get { return data.PointInTime; }
        }
        public DateTime PointInTimeTS
        {
            get { return data.PointInTimeTS; }
        }
        public double Power
        {
            get { return data.Power; }
        }

        /// <summary>
        /// Stored here and not derived from the record; reading it before it is set gives 0.
        /// </summary>
        double _powerAverage;
        public double PowerAverage
        {
            get { return _powerAverage; }
            set { _powerAverage = value; }
        }

        public double Pulse
        {
            get { return data.Pulse; }
        }

        double _pulseAverage;
        public double PulseAverage
        {
            get { return _pulseAverage; }
            set { _pulseAverage = value; }
        }

        public double RPM
        {
            get { return data.RPM; }
        }

        double _rpmAverage;
        public double RPMAverage
        {
            get { return _rpmAverage; }
            set { _rpmAverage = value; }
        }

        public double Speed
        {
            // Speed is converted with getDistance, the same conversion as Distance, and the result
            // depends on which user is current when it is read, not when the point was created.
            get
            {
                if (ControlsModel.Instance.CurrentUser != null)
                    return ControlsModel.Instance.CurrentUser.getDistance(data.Speed);
                else
                    return data.Speed;
            }
        }

        double _speedAverage;
        public double SpeedAverage
        {
            get { return _speedAverage; }
            set { _speedAverage = value; }
        }
        public double Pace
        {
            // Pace is returned unconverted, unlike Speed.
            get { return data.Pace; }
        }

        double _paceAverage;
        public double PaceAverage
        {
            get { return _paceAverage; }
            set { _paceAverage = value; }
        }

        public double Distance
        {
            get
            {
                if (ControlsModel.Instance.CurrentUser != null)
                    return ControlsModel.Instance.CurrentUser.getDistance(data.Distance);
                else
                    return data.Distance;
            }
        }


        public double Energy
        {
            // As with Speed and Distance, the raw value is used when no user is current, so values
            // read before and after a user is set can be in different units.
            get
            {
                if (ControlsModel.Instance.CurrentUser != null)
                    return ControlsModel.Instance.CurrentUser.getEnergy(data.Energy);
                else
                    return data.Energy;
            }
        }

        public int Gear
        {
            get { return data.Gear; }
        }

        public double PulsePercent
        {
            get { return data.PulsePercent; }
        }

        /// <summary>
        /// Position and PositionGeo pass the record's two Point2D values through unchanged.
        /// </summary>
        public Point2D Position
        {
            get { return data.Position; }
        }

        public Point2D PositionGeo
        {
            get { return data.PositionGeo; }
        }

        public double Height
        {
            get { return data.Height; }
        }

        public Int32 AutoPower
        {
            get { return data.AutoPower; }
        }

        public int BrakeLevel
        {
            get { return data.BrakeLevel; }
        }

        public int Strokes
        {
            get { return data.Strokes; }
        }

        public double AvPower
        {
            get { return data.AvPower; }
        }


        public double MaxPower
        {
            get { return data.MaxPower; }
        }

        public int StrokesPerMinute
        {
            get { return data.StrokesPerMinute; }
        }

        /// <summary>
        /// The area limits and their With flags are passed through as they are; this class does not
        /// apply them to any value.
        /// </summary>
        public double PulseAreaMax
        {
            get { return data.PulseAreaMax; }
        }
        public double PulseAreaMin
        {
            get { return data.PulseAreaMin; }
        }

        public double MaxPulse
        {
            get { return data.MaxPulse; }
        }

        public double RPMAreaMin
        {
            get { return data.RPMAreaMin; }
        }

        public double RPMAreaMax
        {
            get { return data.RPMAreaMax; }
        }

        public bool WithPulseArea
        {
            get { return data.WithPulseArea; }
        }
        public bool WithMaxPulse
        {
            get { return data.WithMaxPulse; }
        }
        public bool WithRPMArea
        {
            get { return data.WithRPMArea; }
        }

        public int RangeType
        {
            get { return data.RangeType; }
        }

    }
}
