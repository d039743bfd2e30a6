// Stand-in for the Infragistics WPF controls 18.1 (not served): the editors of
// Infragistics.Controls.Editors the program uses (numeric slider, date-time input, the
// calendar resource provider and the colour picker's event data). They hold their values,
// raise their change events and draw nothing.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Editors
{
    public class ThumbValueChangedEventArgs<T> : EventArgs { }

    /// <summary>A one-thumb slider over [MinValue, MaxValue]; every change of Value raises ThumbValueChanged.</summary>
    public class XamNumericSlider : Control
    {
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(double), typeof(XamNumericSlider), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(double), typeof(XamNumericSlider), new PropertyMetadata(100.0));
        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register(
            "SmallChange", typeof(double), typeof(XamNumericSlider), new PropertyMetadata(1.0));
        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register(
            "LargeChange", typeof(double), typeof(XamNumericSlider), new PropertyMetadata(10.0));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(XamNumericSlider),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((XamNumericSlider)d).OnValueChanged()));

        public double MinValue { get { return (double)GetValue(MinValueProperty); } set { SetValue(MinValueProperty, value); } }
        public double MaxValue { get { return (double)GetValue(MaxValueProperty); } set { SetValue(MaxValueProperty, value); } }
        public double SmallChange { get { return (double)GetValue(SmallChangeProperty); } set { SetValue(SmallChangeProperty, value); } }
        public double LargeChange { get { return (double)GetValue(LargeChangeProperty); } set { SetValue(LargeChangeProperty, value); } }
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        public event EventHandler<ThumbValueChangedEventArgs<double>> ThumbValueChanged;

        private void OnValueChanged()
        {
            EventHandler<ThumbValueChangedEventArgs<double>> h = ThumbValueChanged;
            if (h != null) h(this, new ThumbValueChangedEventArgs<double>());
        }
    }

    /// <summary>A date and time editor; Value is a DateTime or null, and every change raises ValueChanged.</summary>
    public class XamDateTimeInput : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(XamDateTimeInput),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((XamDateTimeInput)d).OnValueChanged(e)));

        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        private void OnValueChanged(DependencyPropertyChangedEventArgs e)
        {
            RoutedPropertyChangedEventHandler<object> h = ValueChanged;
            if (h != null) h(this, new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue));
        }
    }

    /// <summary>Identifies a themable resource of the calendar (date navigator); the program casts numbers to it.</summary>
    public enum CalendarResourceId { }

    /// <summary>Supplies the calendar's brushes and styles by id; without an override there is no resource.</summary>
    public class CalendarResourceProvider : DependencyObject
    {
        protected virtual object GetResource(CalendarResourceId id) { return null; }
    }

    public class SelectedColorChangedEventArgs : EventArgs
    {
        public SelectedColorChangedEventArgs(System.Windows.Media.Color? newColor) { NewColor = newColor; }
        public System.Windows.Media.Color? NewColor { get; }
    }
}
