/*
 * Turns an integer course rating, read as a percentage, into a left-to-right brush. The brush is
 * green up to the rated fraction and black after it. The two stops sit 0.001 apart, so the edge is
 * nearly hard. For example, a rating of 40 puts green at 0.4 and black at 0.401. The brush is
 * frozen before it is returned, and conversion works in one direction only.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace GARVATRO
{
    /// <summary>
    /// convert rating of course to an image with 2 different colors, to visualize the part of rating in gradient color
    /// </summary>
    [ValueConversion(typeof(int), typeof(Brush))]
    public class RateToGradientStopConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int; any other type throws on the cast.
            double rate = (int)value;
            LinearGradientBrush gradientBrush = new LinearGradientBrush
            {
                StartPoint = new System.Windows.Point(0, 0),
                EndPoint = new System.Windows.Point(1, 0),
                GradientStops =
                {
                    new GradientStop(Colors.Green, rate / 100),
                    new GradientStop(Colors.Black, rate / 100 + 0.001),
                }
            };
            gradientBrush.Freeze();
            return gradientBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
