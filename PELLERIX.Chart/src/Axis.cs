using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PELLERIX.Chart
{
    /// <summary>
    /// An axis of a Graph: it sits in the axis panel of its side and draws its labels, ticks and
    /// caption there, and its grid lines on the graph's axis grid canvas. Values map linearly from
    /// Minimum..Maximum onto the plot width (horizontal axes, left to right) or the plot height
    /// (vertical axes, bottom to top).
    /// </summary>
    public class Axis : Control
    {
        /// <summary>
        /// The side of the plot the axis sits on. X and Horizontal are the bottom axis, Y and
        /// Vertical the left one, Z and Vertical2 the right one.
        /// </summary>
        public enum OrientationEnum
        {
            Left,
            Right,
            Top,
            Bottom,
            X = Bottom,
            Y = Left,
            Z = Right,
            Horizontal = Bottom,
            Vertical = Left,
            Vertical2 = Right
        }

        #region Dependency properties

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(Axis), new PropertyMetadata(null, (o, e) => (o as Axis).DoAutoRefresh()));

        /// <summary>
        /// A new side moves the axis to another panel, so the graph re-syncs its panels.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(OrientationEnum), typeof(Axis), new PropertyMetadata(OrientationEnum.Left, (o, e) =>
            {
                var axis = o as Axis;
                if (axis.ParentGraph != null)
                    axis.ParentGraph.UpdateAxis();
                axis.DoAutoRefresh();
            }));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(Axis), new PropertyMetadata(0.0, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(Axis), new PropertyMetadata(100.0, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(double), typeof(Axis), new PropertyMetadata(10.0, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty ValueStringFormatProperty =
            DependencyProperty.Register("ValueStringFormat", typeof(string), typeof(Axis), new PropertyMetadata("F0", (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty ShowGridProperty =
            DependencyProperty.Register("ShowGrid", typeof(bool), typeof(Axis), new PropertyMetadata(true, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty GridBrushProperty =
            DependencyProperty.Register("GridBrush", typeof(Brush), typeof(Axis), new PropertyMetadata(Brushes.Black, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty GridThicknessProperty =
            DependencyProperty.Register("GridThickness", typeof(double), typeof(Axis), new PropertyMetadata(1.0, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty MainIntervalProperty =
            DependencyProperty.Register("MainInterval", typeof(double), typeof(Axis), new PropertyMetadata(1.0, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty ShowMainIntervalProperty =
            DependencyProperty.Register("ShowMainInterval", typeof(bool), typeof(Axis), new PropertyMetadata(false, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty MainIntervalBrushProperty =
            DependencyProperty.Register("MainIntervalBrush", typeof(Brush), typeof(Axis), new PropertyMetadata(Brushes.White, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty MainStrokesBrushProperty =
            DependencyProperty.Register("MainStrokesBrush", typeof(Brush), typeof(Axis), new PropertyMetadata(Brushes.Black, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty MinorStrokesBrushProperty =
            DependencyProperty.Register("MinorStrokesBrush", typeof(Brush), typeof(Axis), new PropertyMetadata(Brushes.Black, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty ShowMinorLinesProperty =
            DependencyProperty.Register("ShowMinorLines", typeof(bool), typeof(Axis), new PropertyMetadata(true, (o, e) => (o as Axis).DoAutoRefresh()));

        public static readonly DependencyProperty MinorLineCountProperty =
            DependencyProperty.Register("MinorLineCount", typeof(int), typeof(Axis), new PropertyMetadata(4, (o, e) => (o as Axis).DoAutoRefresh()));

        #endregion Dependency properties

        #region Properties

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public string Caption { get { return (string)GetValue(CaptionProperty); } set { SetValue(CaptionProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public OrientationEnum Orientation { get { return (OrientationEnum)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }

        /// <summary>
        /// Distance between labelled ticks and grid lines, in axis units.
        /// </summary>
        [System.ComponentModel.Category(Graph.GraphCategory)]
        public double Interval { get { return (double)GetValue(IntervalProperty); } set { SetValue(IntervalProperty, value); } }

        /// <summary>
        /// A standard .NET numeric format; "F0" shows no decimals.
        /// </summary>
        [System.ComponentModel.Category(Graph.GraphCategory)]
        public string ValueStringFormat { get { return (string)GetValue(ValueStringFormatProperty); } set { SetValue(ValueStringFormatProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public bool ShowGrid { get { return (bool)GetValue(ShowGridProperty); } set { SetValue(ShowGridProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public Brush GridBrush { get { return (Brush)GetValue(GridBrushProperty); } set { SetValue(GridBrushProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public double GridThickness { get { return (double)GetValue(GridThicknessProperty); } set { SetValue(GridThicknessProperty, value); } }

        /// <summary>
        /// Grid lines on multiples of MainInterval are drawn with MainIntervalBrush when
        /// ShowMainInterval is set.
        /// </summary>
        [System.ComponentModel.Category(Graph.GraphCategory)]
        public double MainInterval { get { return (double)GetValue(MainIntervalProperty); } set { SetValue(MainIntervalProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public bool ShowMainInterval { get { return (bool)GetValue(ShowMainIntervalProperty); } set { SetValue(ShowMainIntervalProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public Brush MainIntervalBrush { get { return (Brush)GetValue(MainIntervalBrushProperty); } set { SetValue(MainIntervalBrushProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public Brush MainStrokesBrush { get { return (Brush)GetValue(MainStrokesBrushProperty); } set { SetValue(MainStrokesBrushProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public Brush MinorStrokesBrush { get { return (Brush)GetValue(MinorStrokesBrushProperty); } set { SetValue(MinorStrokesBrushProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public bool ShowMinorLines { get { return (bool)GetValue(ShowMinorLinesProperty); } set { SetValue(ShowMinorLinesProperty, value); } }

        [System.ComponentModel.Category(Graph.GraphCategory)]
        public int MinorLineCount { get { return (int)GetValue(MinorLineCountProperty); } set { SetValue(MinorLineCountProperty, value); } }

        #endregion Properties

        private Canvas chartCanvas;
        private Graph _parentGraph;
        private readonly List<UIElement> gridLines = new List<UIElement>();

        /// <summary>
        /// The graph's axis grid canvas, the plot area: its size is the length the values are
        /// scaled onto, and the grid lines of this axis are drawn on it. A replaced canvas loses
        /// this axis' grid lines.
        /// </summary>
        internal Canvas ChartCanvas
        {
            get { return chartCanvas; }
            set
            {
                removeGridLines();
                chartCanvas = value;
            }
        }

        internal Graph ParentGraph { get { return _parentGraph; } set { _parentGraph = value; } }

        private bool IsVertical
        {
            get { return Orientation == OrientationEnum.Left || Orientation == OrientationEnum.Right; }
        }

        /// <summary>
        /// Pixels per axis unit: the plot height for vertical axes, its width otherwise, divided by
        /// the range. 0 until the graph has given the axis its plot canvas.
        /// </summary>
        public double ScaleFactor
        {
            get
            {
                double len = chartCanvas == null ? 0 : (IsVertical ? chartCanvas.ActualHeight : chartCanvas.ActualWidth);
                return len / (Maximum - Minimum);
            }
        }

        /// <summary>
        /// Screen position of a value. Vertical axes count from the top: with range 0..100 on a
        /// 200 pixel plot, 25 maps to 150; horizontal ones from the left, 25 maps to 50.
        /// </summary>
        public double GetScaled(double value)
        {
            if (IsVertical)
                return (Maximum - value) * ScaleFactor;
            return (value - Minimum) * ScaleFactor;
        }

        /// <summary>
        /// Inverse of GetScaled: the value at a screen position.
        /// </summary>
        public double GetValueFromScreen(double screen)
        {
            if (IsVertical)
                return Maximum - screen / ScaleFactor;
            return Minimum + screen / ScaleFactor;
        }

        /// <summary>
        /// The value span covered by a screen length.
        /// </summary>
        public double GetValueFromLen(double len)
        {
            return len / ScaleFactor;
        }

        /// <summary>
        /// The screen length of a value span.
        /// </summary>
        public double GetLenScaled(double value)
        {
            return value * ScaleFactor;
        }

        /// <summary>
        /// Label text of a value.
        /// </summary>
        protected virtual string ValueToString(double val)
        {
            return val.ToString(ValueStringFormat);
        }

        /// <summary>
        /// Values of the labelled ticks: multiples of Interval from just below Minimum to just
        /// above Maximum. Minimum 13, Maximum 50 and Interval 10 give 0, 10 ... 60; callers skip
        /// those outside the plot.
        /// </summary>
        private IEnumerable<double> TickValues()
        {
            int count = (int)((Maximum - Minimum) / Interval) + 2;
            double first = Math.Round(Minimum / Interval, 0) * Interval;
            for (int i = -1; i < count; i++)
                yield return first + Interval * i;
        }

        public Axis()
        {
        }

        internal void DoAutoRefresh()
        {
            if (_parentGraph != null)
                _parentGraph.DoAutoRefresh();
        }

        /// <summary>
        /// Showing or hiding the axis changes the plot outline and the grid, so the graph redraws.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == UIElement.VisibilityProperty)
                DoAutoRefresh();

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Redraws labels and ticks and rebuilds the grid lines on the plot canvas. A hidden axis,
        /// or one with ShowGrid off, leaves no grid lines.
        /// </summary>
        public void Refresh()
        {
            InvalidateMeasure();
            InvalidateVisual();

            removeGridLines();
            if (chartCanvas == null || !ShowGrid || Visibility != Visibility.Visible || Interval <= 0)
                return;

            double width = chartCanvas.ActualWidth;
            double height = chartCanvas.ActualHeight;
            var dashes = new DoubleCollection() { 4, 4 };
            foreach (double val in TickValues())
            {
                double pos = GetScaled(val);
                if (pos < 0 || pos > (IsVertical ? height : width))
                    continue;

                var line = new Line() { StrokeThickness = GridThickness, IsHitTestVisible = false };
                // Grid lines on a main interval are solid in their own brush, the others dashed.
                if (ShowMainInterval && MainIntervalBrush != null && ((int)(val * 1000) % (int)(MainInterval * 1000)) == 0)
                {
                    line.Stroke = MainIntervalBrush;
                }
                else if (GridBrush != null)
                {
                    line.Stroke = GridBrush;
                    line.StrokeDashArray = dashes;
                }
                else
                    continue;

                if (IsVertical)
                {
                    line.X1 = 0; line.X2 = width; line.Y1 = pos; line.Y2 = pos;
                }
                else
                {
                    line.X1 = pos; line.X2 = pos; line.Y1 = 0; line.Y2 = height;
                }
                gridLines.Add(line);
                chartCanvas.Children.Add(line);
            }
        }

        private void removeGridLines()
        {
            if (chartCanvas != null)
            {
                foreach (var l in gridLines)
                    chartCanvas.Children.Remove(l);
            }
            gridLines.Clear();
        }

        private FormattedText Text(string text)
        {
            return new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground ?? Brushes.Black,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        /// <summary>
        /// Vertical axes take the width of their widest label, plus the caption line and 7 pixels
        /// for the ticks; horizontal axes the height of one label line, plus the caption line.
        /// The length along the plot comes from the panel.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            double captionSize = string.IsNullOrEmpty(Caption) ? 0 : Text(Caption).Height + 5;
            double baseLine = (_parentGraph != null && _parentGraph.BaseLines) ? 1 : 0;
            if (IsVertical)
            {
                double maxWidth = 0;
                if (Interval > 0)
                {
                    foreach (double val in TickValues())
                    {
                        if (val < Minimum || val > Maximum)
                            continue;
                        maxWidth = Math.Max(maxWidth, Text(ValueToString(val)).WidthIncludingTrailingWhitespace);
                    }
                }
                return new Size(maxWidth + captionSize + 7 + baseLine, 0);
            }
            return new Size(0, Text("TEXT").Height + captionSize + 7 + baseLine);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (chartCanvas == null)
                return;

            double width = ActualWidth;
            double height = ActualHeight;
            var main = MainStrokesBrush != null ? new Pen(MainStrokesBrush, 1) : null;
            var minor = MinorStrokesBrush != null ? new Pen(MinorStrokesBrush, 1) : null;
            bool left = Orientation == OrientationEnum.Left;
            bool top = Orientation == OrientationEnum.Top;

            if (!string.IsNullOrEmpty(Caption))
            {
                var caption = Text(Caption);
                if (IsVertical)
                {
                    // Rotated a quarter turn to read bottom to top, centred along the plot height.
                    double x = left ? 0 : width - caption.Height;
                    dc.PushTransform(new TranslateTransform(x, (height + caption.Width) / 2));
                    dc.PushTransform(new RotateTransform(-90));
                    dc.DrawText(caption, new Point(0, 0));
                    dc.Pop();
                    dc.Pop();
                }
                else
                    dc.DrawText(caption, new Point((width - caption.Width) / 2, top ? 0 : height - caption.Height));
            }

            if (Interval <= 0)
                return;

            double length = IsVertical ? height : width;
            double minorStep = GetLenScaled(Interval) / (MinorLineCount + 1);
            foreach (double val in TickValues())
            {
                double pos = GetScaled(val);
                if (pos >= 0 && pos <= length)
                {
                    var label = Text(ValueToString(val));
                    if (IsVertical)
                    {
                        // Labels are centred on their tick and kept inside the axis.
                        double y = Math.Min(Math.Max(pos - label.Height / 2, 0), height - label.Height);
                        dc.DrawText(label, new Point(left ? width - label.WidthIncludingTrailingWhitespace - 8 : 8, y));
                        if (main != null)
                            dc.DrawLine(main, new Point(left ? width - 6 : 1, pos), new Point(left ? width - 1 : 6, pos));
                    }
                    else
                    {
                        double x = Math.Min(Math.Max(pos - label.Width / 2, 0), width - label.Width);
                        dc.DrawText(label, new Point(x, top ? height - 8 - label.Height : 8));
                        if (main != null)
                            dc.DrawLine(main, new Point(pos, top ? height - 6 : 1), new Point(pos, top ? height - 1 : 6));
                    }
                }

                // Minor ticks follow each main tick in the direction of growing screen position.
                if (ShowMinorLines && minor != null && minorStep > 0)
                {
                    for (int j = 1; j <= MinorLineCount; j++)
                    {
                        double mp = pos + minorStep * j;
                        if (mp <= 0 || mp >= length)
                            continue;
                        if (IsVertical)
                            dc.DrawLine(minor, new Point(left ? width - 4 : 1, mp), new Point(left ? width - 1 : 4, mp));
                        else
                            dc.DrawLine(minor, new Point(mp, top ? height - 4 : 1), new Point(mp, top ? height - 1 : 4));
                    }
                }
            }
        }
    }
}
