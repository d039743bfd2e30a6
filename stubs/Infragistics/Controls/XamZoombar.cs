// Stand-in for the Infragistics WPF controls 18.1 (not served): XamZoombar of
// Infragistics.Controls. It holds its range (fractions 0 to 1) and preview content, raises
// ZoomChanging when the range changes, and draws nothing.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls
{
    public class Range
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }

    public class ZoomChangeEventArgs : EventArgs
    {
        public ZoomChangeEventArgs(Range newRange) { NewRange = newRange; }
        public Range NewRange { get; }
    }

    public class XamZoombar : Control
    {
        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register(
            "Range", typeof(Range), typeof(XamZoombar),
            new PropertyMetadata(null, (d, e) => ((XamZoombar)d).OnRangeChanged((Range)e.NewValue)));
        public static readonly DependencyProperty HorizontalPreviewContentProperty = DependencyProperty.Register(
            "HorizontalPreviewContent", typeof(object), typeof(XamZoombar), new PropertyMetadata(null));

        public XamZoombar() { Range = new Range { Minimum = 0.0, Maximum = 1.0 }; }

        public Range Range { get { return (Range)GetValue(RangeProperty); } set { SetValue(RangeProperty, value); } }
        public object HorizontalPreviewContent { get { return GetValue(HorizontalPreviewContentProperty); } set { SetValue(HorizontalPreviewContentProperty, value); } }

        public event EventHandler<ZoomChangeEventArgs> ZoomChanging;

        private void OnRangeChanged(Range newRange)
        {
            EventHandler<ZoomChangeEventArgs> changing = ZoomChanging;
            if (changing != null) changing(this, new ZoomChangeEventArgs(newRange));
        }
    }
}
