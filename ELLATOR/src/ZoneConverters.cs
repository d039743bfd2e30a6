using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using GARVATRO.DataModel;

namespace GARVATRO
{
    /// <summary>A training zone's stored colour as a brush for the graph's zone strips.</summary>
    [ValueConversion(typeof(CColor), typeof(Brush))]
    public class ZoneColorToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is CColor))
                return Brushes.Transparent;
            CColor c = (CColor)value;
            return new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A zone limit stored as a percentage of the maximum pulse, as a pulse value of the current
    /// user (his custom maximum pulse where set); without a user the percentage stays.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PercentPulseToPulseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double percent = System.Convert.ToDouble(value);
            if (GARVATROModel.Instance.DataModel.CurrentUser == null)
                return percent;
            return percent * GARVATROModel.Instance.DataModel.CurrentUser.UsedMaxPulse / 100.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
