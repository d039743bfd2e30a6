/*
 * Axis that labels values as durations, reading each value as seconds, so 90 is shown as 00:01:30.
 */
using System;

namespace PELLERIX.Chart.DX
{
    public class TimeAxis : Axis
    {
        internal override string ValueToString(double val)
        {
            return TimeSpan.FromSeconds(val).ToString();
        }
    }
}
