/*
 * Formats values for WPF bindings as display strings. Two converters turn a distance, given in
 * metres or in kilometres, into a one-decimal number followed by a unit label from the application
 * resources. When a current user is set they use that user's getDistance and RouteUnit; otherwise
 * they show plain kilometres. A third converter maps a course type to a localized label. Each
 * conversion is one-way, and on an exception it returns an empty string.
 */
using GARVATRO.Database;
using System;
using System.Windows;
using System.Windows.Data;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Takes a distance in metres. The example trace under Convert shows the steps.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class DistanceMetersToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null source gives the boxed integer 0, not a string, so the binding target
                // gets 0 rather than a formatted distance.
                if (value == null)
                    return 0;

                double dValue = 0;

                // Only a boxed double or int is read. Any other type leaves dValue at 0, so it is
                // shown as "0.0" plus the unit.
                if (value is double)
                {
                    dValue = (double)value;
                }
                if (value is int)
                {
                    dValue = (int)value;
                }

                // With no logged-in user the value is always shown in kilometres. With a user,
                // getDistance does the conversion and RouteUnit picks the suffix, so the number
                // and the label stay in step.
                if (ControlsModel.Instance.CurrentUser != null)
                {
                    // Example: 12345 metres becomes 12.345, is passed to getDistance, and with
                    // ruKM is formatted with "F1" as "12.3" plus the DataUnit_Distance label. "F1"
                    // uses the current thread culture, not the culture argument.
                    double D = ControlsModel.Instance.CurrentUser.getDistance(dValue / 1000);
                    if (ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM)
                        return D.ToString("F1") + " " + (string)Application.Current.Resources["DataUnit_Distance"];
                    else
                        return D.ToString("F1") + " " + (string)Application.Current.Resources["DataUnit_Distance_Miles"];
                }
                else
                    return (dValue / 1000).ToString("F1") + " " + (string)Application.Current.Resources["DataUnit_Distance"];
            }
            catch (Exception) { }
            // Reached only when something above threw, for example a failed resource lookup or a
            // getDistance error, so the target shows an empty text.
            return "";
        }
        /// <summary>
        /// Only one-way bindings are supported; a two-way binding would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// Same as DistanceMetersToString except that the input is already in kilometres, so no
    /// division by 1000 takes place. 5.25 with no user becomes "5.3" or "5.2", depending on how
    /// "F1" rounds the stored double.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class DistanceKiloMetersToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return 0;

                double dValue = 0;

                if (value is double)
                {
                    dValue = (double)value;
                }
                if (value is int)
                {
                    dValue = (int)value;
                }

                if (ControlsModel.Instance.CurrentUser != null)
                {
                    double D = ControlsModel.Instance.CurrentUser.getDistance(dValue);
                    if (ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM)
                        return D.ToString("F1") + " " + (string)Application.Current.Resources["DataUnit_Distance"];
                    else
                        return D.ToString("F1") + " " + (string)Application.Current.Resources["DataUnit_Distance_Miles"];
                }
                else
                    return dValue.ToString("F1") + " " + (string)Application.Current.Resources["DataUnit_Distance"];
            }
            catch (Exception) { }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// Maps a CourseType to the resource string used on the import screen.
    /// </summary>
    [ValueConversion(typeof(CourseTypes), typeof(string))]
    public class CourseTypeToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The cast throws for a null or non-CourseType value. The catch below turns that
                // into an empty string, as it does for any enum value with no case here.
                switch ((CourseTypes)value)
                {
                    case CourseTypes.ctFitness:
                        return (string)Application.Current.Resources["Import_CourseType_Fitness"];
                    // Route network and both height profile variants share one label.
                    case CourseTypes.ctHeightProfile:
                    case CourseTypes.ctRouteNetwork:
                    case CourseTypes.ctHeightProfile2:
                        return (string)Application.Current.Resources["Import_CourseType_HeightProfile"];
                    case CourseTypes.ctRunning:
                        return (string)Application.Current.Resources["Import_CourseType_Running"];
                }
            }
            catch (Exception) { }
            return "";
        }
        /// <summary>
        /// Display-only converter; converting back is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
