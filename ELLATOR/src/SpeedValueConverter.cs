/*
 * Returns a double or int speed for binding, passed through the signed-in user's getSpeed when
 * there is one and unchanged otherwise. Null input, and any exception raised during conversion,
 * gives 0.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace GARVATRO
{
    /// <summary>
    /// Converts from km/h (metric) to either mph or km/h
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class SpeedValueConverter : IValueConverter
    {
        /// <summary>
        /// Built once when the class is first used and shared through Instance.
        /// </summary>
        private static SpeedValueConverter _instance = new SpeedValueConverter();

        public static SpeedValueConverter Instance
        {
            get { return _instance; }
        }

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    double val = 0.0f;
                    // Any other non-null type keeps val at 0.
                    if(value is double)
                    {
                        val = (double)value;
                    }
                    else 
                        if(value is int)
                    {
                        val = (int)value;
                    }                    

                    if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                    {
                        return GARVATROModel.Instance.DataModel.CurrentUser.getSpeed(val, true, 0);
                    }
                    return val;                    
                }
            }
            catch (Exception)
            {
            }

            // This boxed int 0 is returned for null input and after any exception.
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
