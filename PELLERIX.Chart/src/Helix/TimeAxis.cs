/*
 * Axis whose labels show values as seconds formatted as a TimeSpan, so 90 becomes 00:01:30.
 */
using System;

namespace PELLERIX.Chart.Helix
{
    public class TimeAxis: Axis
    {
        internal override string ValueToString(double val)
        {
            return TimeSpan.FromSeconds(val).ToString();
        }
    }
}
