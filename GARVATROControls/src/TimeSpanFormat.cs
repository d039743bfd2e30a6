/*
 * Formats numbers as durations. Numeric arguments are read as whole seconds and written as
 * TimeSpan text, and other values fall back to their own formatting.
 */
using System;

namespace GARVATRO.Controls
{
    public class TimeSpanFormat : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// Returns itself for any requested type, so string.Format uses Format below for every
        /// argument.
        /// </summary>
        public object GetFormat(Type formatType)
        {
            return this;
        }

        public string Format(string fmt, object arg, IFormatProvider formatProvider)
        {

            int lvalue = 0;
            try
            {
                // Fractional seconds are truncated toward zero, so 3725.9 becomes 3725 and prints
                // as 01:02:05. The fmt string is ignored for numbers.
                if ( arg is double )
                {
                    lvalue = (int)(double)arg;
                }
                else if ( arg is Int32 )
                {
                    lvalue = (int)arg;
                }
                else if ( arg is Int64 )
                {
                    lvalue = (int)(Int64)arg;
                }
                else if ( arg is decimal )
                {
                    // A decimal outside the long range throws. The exception is swallowed and
                    // lvalue stays 0, so the result is 00:00:00.
                    lvalue = (int)(long)((decimal)arg);
                }
                else
                {
                    return HandleOtherFormats(fmt, arg);
                }
            }
            catch ( Exception )
            {
            }

            // Negative values keep their sign, so -90 prints as -00:01:30.
            TimeSpan time = TimeSpan.FromSeconds(lvalue);

            return time.ToString();

        }

            private string HandleOtherFormats(string format, object arg)
        {
            if (arg is IFormattable)
                return ((IFormattable)arg).ToString(format,
                    System.Globalization.CultureInfo.CurrentCulture);
            else if (arg != null)
                return arg.ToString();
            else
                return string.Empty;
        }
    }
}
