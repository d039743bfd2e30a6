/*
 * Describes one colored band of values for BarGauge2: a bar segment whose start value lies within
 * StartValue..EndValue, both ends inclusive, is drawn in RangeColor.
 */
using System.Windows;
using System.Windows.Media;

namespace PELLERIX.Chart
{
    public class BarGaugeRange : FrameworkElement
    {
        public BarGaugeRange()
        {
        }

        /// <summary>
        /// The defaults double.MinValue and double.MaxValue leave an unset bound open, so a range
        /// with neither set matches every value.
        /// </summary>
        public static readonly DependencyProperty StartValueProperty = DependencyProperty.Register("StartValue", typeof(double), typeof(BarGaugeRange), new PropertyMetadata(double.MinValue));

        public double StartValue
        {
            get { return (double)GetValue(StartValueProperty); }
            set { SetValue(StartValueProperty, value); }
        }

        public static readonly DependencyProperty EndValueProperty = DependencyProperty.Register("EndValue", typeof(double), typeof(BarGaugeRange), new PropertyMetadata(double.MaxValue));
        public double EndValue
        {
            get { return (double)GetValue(EndValueProperty); }
            set { SetValue(EndValueProperty, value); }
        }

        public static readonly DependencyProperty RangeColorProperty = DependencyProperty.Register("RangeColor", typeof(System.Windows.Media.Color), typeof(BarGaugeRange), new PropertyMetadata(Colors.Lime));
        public System.Windows.Media.Color RangeColor
        {
            get { return (System.Windows.Media.Color)GetValue(RangeColorProperty); }
            set { SetValue(RangeColorProperty, value); }
        }
    }
}
