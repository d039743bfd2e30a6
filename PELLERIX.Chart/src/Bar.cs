/*
 * Describes one bar within each record of a multi-bar series: its value property, axis, width
 * share, border and fill brushes, and gradient bounds. Every dependency property change is
 * forwarded through DoAutoRefresh to the owning series, and a bar that is not attached does
 * nothing. The series sets ParentSeries when the bar is added to its Bars collection. During
 * Refresh the series resolves Property by matching ValueMember against the first data record's
 * public properties. ValueMemberConverter is a plain field-backed property, so changing it does
 * not refresh anything.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Data;

namespace PELLERIX.Chart
{
    public class Bar : FrameworkElement
    {
        /// <summary>
        /// Data value at which the gradient of a non-negative bar ends. Refresh scales it to a
        /// length on YAxis and runs a cloned LinearGradientBrush from the bar's bottom edge up by
        /// that length, so the colours follow axis values rather than each bar's own height.
        /// </summary>
        public static readonly DependencyProperty GradientMaxProperty =
          DependencyProperty.Register("GradientMax", typeof(double), typeof(Bar),
          new PropertyMetadata(0.0, (o, e) =>
          {
              (o as Bar).DoAutoRefresh();
          }));

        public double GradientMax
        {
            get { return (double)GetValue(GradientMaxProperty); }
            set { SetValue(GradientMaxProperty, value); }
        }

        /// <summary>
        /// Counterpart of GradientMax for negative bars. Their gradient starts at the rectangle's
        /// top, which is the zero line, and ends at the negated scaled length of this value.
        /// </summary>
        public static readonly DependencyProperty GradientMinProperty =
          DependencyProperty.Register("GradientMin", typeof(double), typeof(Bar),
          new PropertyMetadata(0.0, (o, e) =>
          {
              (o as Bar).DoAutoRefresh();
          }));

        public double GradientMin
        {
            get { return (double)GetValue(GradientMinProperty); }
            set { SetValue(GradientMinProperty, value); }
        }

        /// <summary>
        /// Each bar scales against its own axis. While this is null, Refresh draws no rectangle for
        /// the bar and reserves no width for it.
        /// </summary>
        public static readonly DependencyProperty YAxisProperty =
          DependencyProperty.Register("YAxis", typeof(Axis), typeof(Bar),
          new PropertyMetadata(null, (o, e) =>
          {
              (o as Bar).DoAutoRefresh();
          }));

        public Axis YAxis
        {
            get { return (Axis)GetValue(YAxisProperty); }
            set { SetValue(YAxisProperty, value); }
        }

        /// <summary>
        /// Stroke for bars whose record the series' ProgressPosition has not yet passed.
        /// BarPassedBorderBrush replaces it once the progress reaches the end of the record.
        /// </summary>
        public static readonly DependencyProperty BarBorderBrushProperty =
         DependencyProperty.Register("BarBorderBrush", typeof(Brush), typeof(Bar),
         new PropertyMetadata(Brushes.Black, (o, e) =>
         {
             (o as Bar).DoAutoRefresh();
         }));

        public Brush BarBorderBrush
        {
            get { return (Brush)GetValue(BarBorderBrushProperty); }
            set { SetValue(BarBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty BarPassedBorderBrushProperty =
         DependencyProperty.Register("BarPassedBorderBrush", typeof(Brush), typeof(Bar),
         new PropertyMetadata(Brushes.Black, (o, e) =>
         {
             (o as Bar).DoAutoRefresh();
         }));

        public Brush BarPassedBorderBrush
        {
            get { return (Brush)GetValue(BarPassedBorderBrushProperty); }
            set { SetValue(BarPassedBorderBrushProperty, value); }
        }

        /// <summary>
        /// Used once the progress reaches the end of the record. A LinearGradientBrush here is
        /// cloned and remapped for each rectangle; any other brush is assigned as it is.
        /// </summary>
        public static readonly DependencyProperty BarPassedFillBrushProperty =
         DependencyProperty.Register("BarPassedFillBrush", typeof(Brush), typeof(Bar),
         new PropertyMetadata(Brushes.Gray, (o, e) =>
         {
             (o as Bar).DoAutoRefresh();
         }));

        public Brush BarPassedFillBrush
        {
            get { return (Brush)GetValue(BarPassedFillBrushProperty); }
            set { SetValue(BarPassedFillBrushProperty, value); }
        }

        /// <summary>
        /// Fill for records the progress has not passed, handled like BarPassedFillBrush, including
        /// the gradient remapping.
        /// </summary>
        public static readonly DependencyProperty BarFillBrushProperty =
         DependencyProperty.Register("BarFillBrush", typeof(Brush), typeof(Bar),
         new PropertyMetadata(Brushes.Green, (o, e) =>
         {
             (o as Bar).DoAutoRefresh();
         }));

        public Brush BarFillBrush
        {
            get { return (Brush)GetValue(BarFillBrushProperty); }
            set { SetValue(BarFillBrushProperty, value); }
        }

        public static readonly DependencyProperty BarBorderThicknessProperty = DependencyProperty.Register("BarBorderThickness", typeof(double),
           typeof(Bar), new PropertyMetadata(1.0, (o, e) => (o as Bar).DoAutoRefresh()));

        public double BarBorderThickness
        {
            get { return (double)GetValue(BarBorderThicknessProperty); }
            set { SetValue(BarBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Fraction of a record's length that this bar occupies. With a length of 10 and a BarWidth
        /// of 0.5, the bar spans 5 axis units, and the next bar of the same record starts where it
        /// ends.
        /// </summary>
        public static readonly DependencyProperty BarWidthProperty = DependencyProperty.Register("BarWidth", typeof(double),
          typeof(Bar), new PropertyMetadata(1.0, (o, e) => (o as Bar).DoAutoRefresh()));

        public double BarWidth
        {
            get { return (double)GetValue(BarWidthProperty); }
            set { SetValue(BarWidthProperty, value); }
        }

        /// <summary>
        /// Name of the public record property read for the bar's height. The series matches it
        /// against the first record's properties, so the default empty string matches none.
        /// </summary>
        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register("ValueMember", typeof(string),
           typeof(Bar), new PropertyMetadata("", (o, e) => (o as Bar).DoAutoRefresh()));

        public string ValueMember
        {
            get { return (string)GetValue(ValueMemberProperty); }
            set { SetValue(ValueMemberProperty, value); }
        }

        /// <summary>
        /// A plain field rather than a dependency property, so changing it triggers no refresh.
        /// </summary>
        private IValueConverter _valueMemberConverter;

        public IValueConverter ValueMemberConverter
        {
            get { return _valueMemberConverter; }
            set { _valueMemberConverter = value; }
        }

        /// <summary>
        /// Set by the series when the bar joins its Bars collection and cleared when it leaves.
        /// </summary>
        internal MultiBarSeries ParentSeries;
        /// <summary>
        /// Record property resolved from ValueMember during each Refresh or getHeightAt; the value
        /// drag also writes through it.
        /// </summary>
        internal PropertyInfo Property;

        /// <summary>
        /// Forwards a property change to the owning series; a detached bar ignores it.
        /// </summary>
        private void DoAutoRefresh()
        {
            if (ParentSeries != null)
                ParentSeries.DoAutoRefresh();
        }
    }
}
