/*
 * Describes one selected stretch of a recorded session: its start and end coordinates, one
 * AvMinMax accumulator per measured value, and usage and unit strings. Start time, duration and
 * distance are not stored but are computed on each read from the X and DistX pairs, with X taken
 * as seconds.
 */
using System;

namespace GARVATRO.Controls
{
    class AreaData
    {
        public AreaData()
        {
            Speed = new PELLERIX.CommonPCL.AvMinMax();
            Power = new PELLERIX.CommonPCL.AvMinMax();
            RPM = new PELLERIX.CommonPCL.AvMinMax();
            Pulse = new PELLERIX.CommonPCL.AvMinMax();
            AvPower = new PELLERIX.CommonPCL.AvMinMax();
            MaxPower = new PELLERIX.CommonPCL.AvMinMax();
            SPM = new PELLERIX.CommonPCL.AvMinMax();
            // Only Pulse gets an ExcludeValue; the other six accumulators keep their defaults.
            Pulse.ExcludeValue = 0;
        }

        public double StartX { get; set; }
        public double StartY { get; set; }
        public double StartDistX { get; set; }
        public double EndX { get; set; }
        public double EndY { get; set; }
        public double EndDistX { get; set; }

        public PELLERIX.CommonPCL.AvMinMax Speed { get; set; }
        public PELLERIX.CommonPCL.AvMinMax Power { get; set; }
        public PELLERIX.CommonPCL.AvMinMax RPM { get; set; }
        public PELLERIX.CommonPCL.AvMinMax Pulse { get; set; }
        public PELLERIX.CommonPCL.AvMinMax AvPower { get; set; }
        public PELLERIX.CommonPCL.AvMinMax MaxPower { get; set; }
        public PELLERIX.CommonPCL.AvMinMax SPM { get; set; }

        public TimeSpan StartTS
        {
            // StartX is read as seconds, so 90.5 gives 00:01:30.5.
            get { return TimeSpan.FromSeconds(StartX); }
        }

        public TimeSpan Duration
        {
            // Negative when EndX is less than StartX; nothing here orders the two.
            get { return TimeSpan.FromSeconds(EndX-StartX); }
        }

        public double Distance
        {
            get { return EndDistX - StartDistX; }
        }

        public string Usage { get; set; }
        public int RangeType { get; set; }
        public string DistanceUnit { get; set; }
        public string SpeedUnit { get; set; }
    }
}
