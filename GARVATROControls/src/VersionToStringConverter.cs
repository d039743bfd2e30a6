/*
 * Maps an integer hardware version code to a product or import-source label for WPF bindings by
 * testing it against fixed numeric ranges. The labels are literal text, not resources, so culture
 * and parameter have no effect.
 */
using System;
using System.Windows.Data;


namespace GARVATRO.Controls
{
    [ValueConversion(typeof(int), typeof(string))]
    public class VersionToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {

            // Any value that is not a boxed int, including null or a boxed long, skips every test
            // and gets an empty string.
            if ( value is int )
            {
                var hardwareversion = (int)value;

                // Each range is lower-inclusive and upper-exclusive and no two overlap, so the
                // order of checks does not matter. For example, 2035 falls in 2030..2039 and shows
                // "GARVATRO 2.0.3".
                if ( hardwareversion >= 100 && hardwareversion < 300 ) return "CONNECT-FIT 1.0";
                if ( hardwareversion >= 300 && hardwareversion < 500 ) return "USB-Stick";
                if ( hardwareversion >= 500 && hardwareversion < 600 ) return "Cardio Card";

                // The import bands start one above their round number, so 600, 610 and 620 match
                // none of them; 615 shows "HRM Import".
                if ( hardwareversion >= 601 && hardwareversion < 610 ) return "TCX Import";
                if ( hardwareversion >= 611 && hardwareversion < 620 ) return "HRM Import";
                if ( hardwareversion >= 621 && hardwareversion < 630 ) return "FIT Import";

                // GARVATRO 1.0 spans a whole thousand, 1000 to 1999, while the 2.x labels step by
                // ten; 1500 shows "GARVATRO 1.0" and 2015 shows "GARVATRO 2.0.1".
                if ( hardwareversion >= 1000 && hardwareversion < 2000 ) return "GARVATRO 1.0";
                if ( hardwareversion >= 2000 && hardwareversion < 2010 ) return "GARVATRO 2.0.0";
                if ( hardwareversion >= 2010 && hardwareversion < 2020 ) return "GARVATRO 2.0.1";
                if ( hardwareversion >= 2020 && hardwareversion < 2030 ) return "GARVATRO 2.0.2";
                if ( hardwareversion >= 2030 && hardwareversion < 2040 ) return "GARVATRO 2.0.3";
                if ( hardwareversion >= 2040 && hardwareversion < 2050 ) return "GARVATRO 2.0.4";
                if ( hardwareversion >= 2050 && hardwareversion < 2060 ) return "GARVATRO 2.0.5";
                if ( hardwareversion >= 2060 && hardwareversion < 2070 ) return "GARVATRO 2.0.6";

                // This single band of ten codes, 2500 to 2509, sits between the 2.x and 3.x
                // series.
                if ( hardwareversion >= 2500 && hardwareversion < 2510 ) return "KWTm 1.0.0";

                // Each 3.x patch label owns ten codes; 3042 lies in 3040..3049 and shows "GARVATRO
                // 3.0.4".
                if ( hardwareversion >= 3000 && hardwareversion < 3010 ) return "GARVATRO 3.0.0";
                if ( hardwareversion >= 3010 && hardwareversion < 3020 ) return "GARVATRO 3.0.1";
                if ( hardwareversion >= 3020 && hardwareversion < 3030 ) return "GARVATRO 3.0.2";
                if ( hardwareversion >= 3030 && hardwareversion < 3040 ) return "GARVATRO 3.0.3";
                if ( hardwareversion >= 3040 && hardwareversion < 3050 ) return "GARVATRO 3.0.4";
                if ( hardwareversion >= 3050 && hardwareversion < 3060 ) return "GARVATRO 3.0.5";
                if ( hardwareversion >= 3060 && hardwareversion < 3070 ) return "GARVATRO 3.0.6";
            }

            // Codes in the gaps return an empty string. Examples are anything below 100, 630 to
            // 999, 2070 to 2499, 2510 to 2999 and 3070 upward.
            return "";
        }


        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            // Labels are never parsed back into codes; a two-way binding would throw here.
            throw new NotImplementedException();
        }
    }
}
