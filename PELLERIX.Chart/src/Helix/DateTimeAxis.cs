/*
 * Shows axis values as dates: each double is read as an OLE Automation date and formatted with a
 * day.month.year pattern by default.
 */
using System;
using System.Windows;

namespace PELLERIX.Chart.Helix
{
    public class DateTimeAxis : Axis
    {
        public DateTimeAxis()
        {
            ValueStringFormat = "dd.MM.yy";
        }

        internal override string ValueToString(double val)
        {
            return DateTime.FromOADate(val).ToString(ValueStringFormat);
        }
    }
}
