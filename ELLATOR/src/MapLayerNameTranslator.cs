/*
 * Turns a map layer name into display text for one-way WPF bindings. Known layer names are looked
 * up as strings in the application resources, other strings pass through unchanged, and null or
 * non-string input yields an empty string.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace GARVATRO
{
    [ValueConversion(typeof(string), typeof(string))]
    public class MapLayerNameTranslator : IValueConverter
    {
        

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || !(value is string))
                return "";
            string name = (string)value;
            switch (name)
            { 
                case "Aerial":
                    return (string)Application.Current.Resources["MapStyle_Aerial"];
                case "Road":
                // An on-demand variant shares its plain layer's label, so "RoadOnDemand" shows the
                // same text as "Road"; the cast throws if the resource exists but is not a string.
                case "RoadOnDemand":
                    return (string)Application.Current.Resources["MapStyle_Road"];
                case "AerialWithLabels":
                case "AerialWithLabelsOnDemand":
                    return (string)Application.Current.Resources["MapStyle_Hybrid"];
            }
            return name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the name-to-label direction exists, so a two-way binding would hit this
            // exception on write-back.
            throw new NotSupportedException();
        }

        #endregion
    }
}
