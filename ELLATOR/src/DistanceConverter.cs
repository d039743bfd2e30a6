/*
 * Converts distances between the stored unit and the current user's display unit for WPF bindings.
 * Convert divides the incoming number by 1000 and, when a user is signed in, passes the result to
 * that user's getDistance. ConvertBack multiplies by 1000, dividing by 0.621 first for imperial
 * users.
 */
using System;
using System.Windows.Data;
using System.Windows;
using static GARVATRO.Database.Common;

namespace GARVATRO
{
    /// <summary>
    /// Unit Distance Convertor From Standard One (Km) To Selected One
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class DistanceConverter : IValueConverter
    {
        private static DistanceConverter _instance;
        public static DistanceConverter Instance
        {
            get
            {
                // Created on the first read of Instance and then reused.
                if (_instance == null)
                {
                    _instance = new DistanceConverter();
                }


                return _instance;
            }
        }

        public virtual object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Any type other than double, float or int leaves this at 0, so the result is the
            // converted 0.
            double distance = 0.0d;

            if (value is Double)
            {
                distance = (Double)value;
            }
            else
                if (value is float)
            {
                distance = (float)value;
            }
            else
                if (value is int)
            {
                distance = (int)value;
            }

            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                // Example: 5000 becomes 5 before it is handed to getDistance.
                return GARVATROModel.Instance.DataModel.CurrentUser.getDistance(distance / 1000d);
            }

            return distance / 1000d;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            double distance = (double)value;

            // Example: an imperial 3.105 gives 3.105 / 0.621 * 1000 = 5000.
            if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Imperial)
            {
                return distance / 0.621 * 1000d;
            }

            return distance * 1000d;
        }
    }
    
}
