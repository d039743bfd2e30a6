/*
 * Describes one bar drawn by a MultiBarSeries, using WPF dependency properties for its brushes,
 * width, gradient range, Y axis and the name of the data member it reads. Every change callback
 * forwards to the parent series' DoAutoRefresh, so a Bar has no effect until the series' addBar
 * sets ParentSeries. The four brush properties also raise a matching changed flag, which
 * MultiBarSeries.OnUpdate reads to rebuild that Direct2D brush and then clears. Changing
 * ValueMember clears the cached PropertyInfo so the series resolves it again by reflection.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using PELLERIX.Chart.DX.Elements2D;
using System.Reflection;

namespace PELLERIX.Chart.DX
{
    public class Bar : FrameworkElement
    {
        /// <summary>
        /// Changing either gradient bound only asks the parent series to refresh; no cached state
        /// on the bar is reset.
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
        /// getHeightAt scales this bar's data value through this axis with GetScaled, so the axis
        /// must be set before heights are queried.
        /// </summary>
        public static readonly DependencyProperty YAxisProperty =
            DependencyProperty.Register("YAxis", typeof(Axis), typeof(Bar),
            new PropertyMetadata((Axis)null, (o, e) =>
            {
                (o as Bar).DoAutoRefresh();
            }));

        public Axis YAxis
        {
            get { return (Axis)GetValue(YAxisProperty); }
            set { SetValue(YAxisProperty, value); }
        }

        /// <summary>
        /// Besides refreshing, the callback marks the Direct2D copy as stale so the next OnUpdate
        /// disposes and recreates it; the default is black.
        /// </summary>
        public static readonly DependencyProperty BarBorderBrushProperty =
            DependencyProperty.Register("BarBorderBrush", typeof(Brush), typeof(Bar),
            new PropertyMetadata((object)Brushes.Black, (o, e) =>
            {
                (o as Bar)._barBorderBrushChanged = true;
                (o as Bar).DoAutoRefresh();
            }));
        public Brush BarBorderBrush
        {
            get { return (Brush)GetValue(BarBorderBrushProperty); }
            set { SetValue(BarBorderBrushProperty, value); }
        }

        /// <summary>
        /// Same stale-flag pattern as BarBorderBrush, for the border used in the passed state;
        /// default black.
        /// </summary>
        public static readonly DependencyProperty BarPassedBorderBrushProperty =
         DependencyProperty.Register("BarPassedBorderBrush", typeof(Brush), typeof(Bar),
         new PropertyMetadata((object)Brushes.Black, (o, e) =>
         {
             (o as Bar)._barPassedBorderBrushChanged = true;
             (o as Bar).DoAutoRefresh();
         }));
        public Brush BarPassedBorderBrush
        {
            get { return (Brush)GetValue(BarPassedBorderBrushProperty); }
            set { SetValue(BarPassedBorderBrushProperty, value); }
        }

        /// <summary>
        /// Fill for the passed state, defaulting to gray; a change marks its Direct2D brush for
        /// rebuilding.
        /// </summary>
        public static readonly DependencyProperty BarPassedFillBrushProperty =
        DependencyProperty.Register("BarPassedFillBrush", typeof(Brush), typeof(Bar),
        new PropertyMetadata((object)Brushes.Gray, (o, e) =>
        {
            (o as Bar)._barPassedFillBrushChanged = true;
            (o as Bar).DoAutoRefresh();
        }));
        public Brush BarPassedFillBrush
        {
            get { return (Brush)GetValue(BarPassedFillBrushProperty); }
            set { SetValue(BarPassedFillBrushProperty, value); }
        }

        /// <summary>
        /// Normal fill, defaulting to green; a change marks its Direct2D brush for rebuilding.
        /// </summary>
        public static readonly DependencyProperty BarFillBrushProperty =
            DependencyProperty.Register("BarFillBrush", typeof(Brush), typeof(Bar),
            new PropertyMetadata((object)Brushes.Green, (o, e) =>
            {
                (o as Bar)._barFillBrushChanged = true;
                (o as Bar).DoAutoRefresh();
            }));
        public Brush BarFillBrush
        {
            get { return (Brush)GetValue(BarFillBrushProperty); }
            set { SetValue(BarFillBrushProperty, value); }
        }

        public static readonly DependencyProperty BarBorderThicknessProperty =
            DependencyProperty.Register("BarBorderThickness", typeof(double), typeof(Bar),
            new PropertyMetadata((double)1, (o, e) =>
            {
                (o as Bar).DoAutoRefresh();
            }));
        public double BarBorderThickness
        {
            get { return (double)GetValue(BarBorderThicknessProperty); }
            set { SetValue(BarBorderThicknessProperty, value); }
        }

        /// <summary>
        /// A factor on each data item's length: in getHeightAt a bar spans length times BarWidth,
        /// so a length of 10 with BarWidth 0.5 gives a 5 unit wide bar.
        /// </summary>
        public static readonly DependencyProperty BarWidthProperty =
            DependencyProperty.Register("BarWidth", typeof(double), typeof(Bar),
            new PropertyMetadata((double)1, (o, e) =>
            {
                (o as Bar).DoAutoRefresh();
            }));

        public double BarWidth
        {
            get { return (double)GetValue(BarWidthProperty); }
            set { SetValue(BarWidthProperty, value); }
        }


        /// <summary>
        /// Setting Property to null forces the series to look up the new member name again before
        /// reading values.
        /// </summary>
        public static readonly DependencyProperty ValueMemberProperty =
            DependencyProperty.Register("ValueMember", typeof(string), typeof(Bar),
            new PropertyMetadata((string)"", (o, e) =>
            {
                (o as Bar).Property = null;
                (o as Bar).DoAutoRefresh();
            }));

        public string ValueMember
        {
            get { return (string)GetValue(ValueMemberProperty); }
            set { SetValue(ValueMemberProperty, value); }
        }

        /// <summary>
        /// A plain CLR property, so assigning a converter triggers no refresh; getHeightAt passes
        /// the raw value to Convert with target type double and casts the result to double.
        /// </summary>
        public IValueConverter ValueMemberConverter
        {
            get { return _valueMemberConverter; }
            set { _valueMemberConverter = value; }
        }
        private IValueConverter _valueMemberConverter = null;

        /// <summary>
        /// Does nothing while the bar is detached from a series.
        /// </summary>
        private void DoAutoRefresh()
        {
            if (ParentSeries != null)
                ParentSeries.DoAutoRefresh();
        }

        /// <summary>
        /// Direct2D brushes built in MultiBarSeries.OnUpdate from the WPF brushes and registered
        /// with the scene node through Collect; each stays null when its WPF brush is null.
        /// </summary>
        internal SharpDX.Direct2D1.Brush _barBorderBrush = null;
        internal SharpDX.Direct2D1.Brush _barPassedBorderBrush = null;
        internal SharpDX.Direct2D1.Brush _barPassedFillBrush = null;
        internal SharpDX.Direct2D1.Brush _barFillBrush = null;
        /// <summary>
        /// Flags start true so the first OnUpdate builds every Direct2D brush.
        /// </summary>
        internal bool _barBorderBrushChanged = true;
        internal bool _barPassedBorderBrushChanged = true;
        internal bool _barPassedFillBrushChanged = true;
        internal bool _barFillBrushChanged = true;

        /// <summary>
        /// PropertyInfo for ValueMember on the data item type; null means it still has to be
        /// resolved.
        /// </summary>
        internal PropertyInfo Property = null;
        /// <summary>
        /// Set and cleared by the series' addBar and removeBar; DoAutoRefresh depends on it.
        /// </summary>
        internal MultiBarSeries ParentSeries = null;

    }
}
