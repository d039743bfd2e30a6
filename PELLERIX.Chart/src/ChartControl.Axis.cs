/*
 * Axis whose values are OLE Automation dates, shown as text through ValueStringFormat, by default
 * "dd.MM.yy".
 */
using System;

namespace PELLERIX.Chart
{
    public class DateTimeAxis : Axis 
    {
        public DateTimeAxis()
        {
            this.ValueStringFormat = "dd.MM.yy";
        }

        protected override string ValueToString(double val)
        {
            return DateTime.FromOADate(val).ToString(ValueStringFormat);
        }
    }
}
