// Stand-in for the Infragistics WPF controls 18.1 (not served): supporting types of the chart
// library that the chart source of InfragisticsWPF.Controls.Charts.XamDataChart.Parts names in its signatures and
// helpers (event data, rendering and interaction data, utilities).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics
{
    /// <summary>Collects the points of a polyline into Target; the stand-in keeps every point (nothing is drawn, so nothing is cut).</summary>
    public class Clipper
    {
        public Clipper(Rect clip, bool isClosed)
        {
            Clip = clip;
            IsClosed = isClosed;
        }
        internal Rect Clip { get; }
        internal bool IsClosed { get; }
        public IList<Point> Target { get; set; }
        public void Add(Point point)
        {
            if (Target != null) Target.Add(point);
        }
    }

    public static class RectUtil
    {
        /// <summary>The rect grown by the amount on every side.</summary>
        public static Rect Inflate(Rect rect, double amount)
        {
            if (rect.IsEmpty) return rect;
            return new Rect(rect.Left - amount, rect.Top - amount, rect.Width + 2 * amount, rect.Height + 2 * amount);
        }

        /// <summary>Whether the rect has a real, non-zero area to draw into.</summary>
        public static bool IsPlottable(this Rect rect)
        {
            return !rect.IsEmpty && rect.Width > 0 && rect.Height > 0 && !double.IsNaN(rect.Width) && !double.IsNaN(rect.Height)
                && !double.IsInfinity(rect.Width) && !double.IsInfinity(rect.Height);
        }
    }

    public static class ArrayUtil
    {
        /// <summary>The item at index modulo the count, so a short list repeats; default when the list is empty.</summary>
        public static T GetModulus<T>(IList<T> list, int index)
        {
            if (list == null || list.Count == 0) return default(T);
            return list[index % list.Count];
        }
    }
}

namespace Infragistics.Controls.Charts
{
    public class ChartCursorEventArgs : EventArgs { }
    public class DataChartMouseButtonEventArgs : EventArgs { }
    public class FinancialEventArgs : EventArgs { }
    public class HoleDimensionsChangedEventArgs : EventArgs { }

    public class CategoryYAxis : CategoryAxisBase
    {
        internal override bool IsVerticalAxis { get { return true; } }
    }

    public enum PriceDisplayType { Candlestick, OHLC }
    public enum IndicatorDisplayType { Line, Area, Column }
    internal enum TrendLineManagerType { Category, Scatter, Polar, Radial }

    public class HighlightingInfo { }
    public class Marker : ContentControl { }
    internal class CategoryFrame { }
    internal class SliceInfo { }
    internal class PreparationParams { }
    internal class ValuesHolder { }
    internal class TrendResolutionParams { }

    /// <summary>Converts a comma-separated list of colours (as XAML writes a palette) to a colour collection.</summary>
    public class ColorCollectionConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null) return base.ConvertFrom(context, culture, value);
            System.Collections.ObjectModel.ObservableCollection<Color> colors = new System.Collections.ObjectModel.ObservableCollection<Color>();
            foreach (string part in text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                colors.Add((Color)ColorConverter.ConvertFromString(part));
            return colors;
        }
    }
}

namespace Infragistics.Controls.Charts.Util
{
    /// <summary>A column of label objects, as the outer-label deciders receive it.</summary>
    public class ObjectColumn : List<object> { }

    internal interface IDetectsCollisions { }
}
