/*
 * Turns an integer speed limit into display text such as a number followed by a speed unit label.
 * When a user is signed in, the number comes from getSpeed and the label follows the user's
 * RouteUnit; otherwise the raw value is shown with the metric label.
 */
using System;
using System.Windows;
using System.Windows.Data;
using static GARVATRO.Database.Common;

namespace GARVATRO
{
    /// <summary>
    /// Converts from km/h (metric) to either mph or km/h
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class SpeedLimitToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A null or non-int value throws here.
            int val = (int)value;

            // A zero or negative limit is shown as the RealityFactorUnitOff resource text instead
            // of a number.
            if (val > 0)
            {
                return string.Format("{0} {1}",
                    GARVATROModel.Instance.DataModel.CurrentUser != null
                        ? GARVATROModel.Instance.DataModel.CurrentUser.getSpeed((double)val, true, 0)
                        : val,
                    GARVATROModel.Instance.DataModel.CurrentUser != null
                        ? GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Metric
                            ? (string)Application.Current.Resources["DataUnit_Speed"]
                            : (string)Application.Current.Resources["DataUnit_Speed_Miles"]
                        : (string)Application.Current.Resources["DataUnit_Speed"]);
            }

            return (string)Application.Current.Resources["RealityFactorUnitOff"];
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            // The text is for display only and cannot be converted back.
            throw new NotSupportedException();
        }
    }
}
