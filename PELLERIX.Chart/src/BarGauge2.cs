/*
 * Draws a vertical segmented bar gauge on three template canvases: a column of numeric labels
 * every ScaleStep, a bar split into five rectangles per ScaleStep, and triangle markers for the
 * visible entries of Markers. ValueToPixel maps Minimum..Maximum onto the axis canvas height, and
 * every drawing routine measures from axisCanvas.ActualHeight, so the axis canvas sets the
 * vertical scale for all three. Refresh rebuilds labels, bar and markers, and runs on template
 * application, resize, range or step changes and collection edits. A Value change only recolors
 * the existing segments through UpdateBar. Segments up to the value are lit and the rest dimmed,
 * colored by the first matching entry in Ranges or else BarColor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace PELLERIX.Chart
{

    /// <summary> Represents a control that displays customization gradiend brush
    /// way and with customized colors through its definable brushes, and showing a custom text.
    /// </summary> 
    [TemplatePart(Name = "PART_AxisCanvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_BarCanvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_MarkerCanvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_Label", Type = typeof(TextBlock))]
    public class BarGauge2 : Control
    {

        // Template Parts
        private const string ElementAxisCanvas = "PART_AxisCanvas";
        private const string ElementBarCanvas = "PART_BarCanvas";
        private const string ElementMarkerCanvas = "PART_MarkerCanvas";
        private const string ElementLabel = "PART_Label";

        private Canvas axisCanvas;
        private Canvas barCanvas;
        private Canvas markerCanvas;
        private TextBlock label;

        /// <summary>
        /// Markers and Ranges are created once in the constructor and exposed read-only, so callers
        /// edit their contents rather than replacing them; each edit triggers a full Refresh
        /// through the collection handlers.
        /// </summary>
        private ObservableCollection<BarGauge2Marker> markers;
        private ObservableCollection<BarGaugeRange> ranges;
        public ObservableCollection<BarGauge2Marker> Markers
        {
            get { return markers; }
        }

        public ObservableCollection<BarGaugeRange> Ranges
        {
            get { return ranges; }
        }

        /// <summary>
        /// Bar segments in drawing order from Minimum upward; UpdateBar reuses them by index so a
        /// Value change only recolors, and Refresh empties this list together with barCanvas so the
        /// two stay in step.
        /// </summary>
        private List<Rectangle> barRectangles = new List<Rectangle>();
        public BarGauge2()
        {
            markers = new ObservableCollection<BarGauge2Marker>();
            markers.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(markers_CollectionChanged);
            ranges = new ObservableCollection<BarGaugeRange>();
            ranges.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Ranges_CollectionChanged);
            // Hooked to the control's own SizeChanged, not the canvas's; every pixel position
            // depends on axisCanvas.ActualHeight, so a resize redraws everything.
            this.SizeChanged += new SizeChangedEventHandler(axisCanvas_SizeChanged);

            brush1 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(160, 160, 160));
            brush1.Freeze();
            brush2 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 198, 198, 198));
            brush2.Freeze();
            brush3 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(190, 0, 0, 0));
            brush3.Freeze();
            brush4 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(130, 0, 0, 0));
            brush4.Freeze();
            brush5 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(160, 255, 255, 255));
            brush5 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(160, 0, 0, 0));
            brush5.Freeze();
        }

        private void Ranges_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.Refresh();
        }

        private void markers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every marker in the collection, not only newly added ones, gets this gauge as its
            // ParentBarGauge on each change before the gauge is redrawn.
            foreach (BarGauge2Marker marker in this.markers)
                marker.ParentBarGauge = this;

            this.Refresh();
        }

        #region Properties

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(BarGauge2),
            new PropertyMetadata(100.0, new PropertyChangedCallback((o, e) => (o as BarGauge2).Refresh())));

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(BarGauge2),
            new PropertyMetadata(0.0, new PropertyChangedCallback((o, e) => (o as BarGauge2).Refresh())));

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Value only triggers UpdateBar, which recolors the existing segments; Minimum, Maximum
        /// and ScaleStep instead trigger Refresh, which rebuilds labels, segments and markers.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(BarGauge2),
            new PropertyMetadata(0.0, new PropertyChangedCallback((o, e) => (o as BarGauge2).UpdateBar())));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// ScaleStep sets the label spacing directly and, divided by five, the size of each bar
        /// segment.
        /// </summary>
        public static readonly DependencyProperty ScaleStepProperty = DependencyProperty.Register("ScaleStep", typeof(double), typeof(BarGauge2),
            new PropertyMetadata(25.0, new PropertyChangedCallback((o, e) => (o as BarGauge2).Refresh())));

        /// <summary> Defines in wich interval with a new mark will be drawn. It contained in the Axis canvas, the left side area. </summary> 
        public double ScaleStep
        {
            get { return (double)GetValue(ScaleStepProperty); }
            set { SetValue(ScaleStepProperty, value); }
        }

        /// <summary>
        /// BarColor registers no change callback, so a new color shows up the next time UpdateBar
        /// runs.
        /// </summary>
        public static readonly DependencyProperty BarColorProperty = DependencyProperty.Register("BarColor", typeof(Color), typeof(BarGauge2),
            new PropertyMetadata(Colors.Lime));

        public Color BarColor
        {
            get { return (Color)GetValue(BarColorProperty); }
            set { SetValue(BarColorProperty, value); }
        }

        public static readonly DependencyProperty AxisTextBrushProperty = DependencyProperty.Register("AxisTextBrush", typeof(Brush), typeof(BarGauge2),
            new PropertyMetadata(Brushes.Black, new PropertyChangedCallback((o, e) => (o as BarGauge2).Refresh())));

        /// <summary> Defines the brush for the numbers that appear in the Axis canvas. </summary> 
        public Brush AxisTextBrush
        {
            get { return (Brush)GetValue(AxisTextBrushProperty); }
            set { SetValue(AxisTextBrushProperty, value); }
        }

        /// <summary>
        /// No callback is needed here: OnApplyTemplate binds PART_Label's text to this property, so
        /// the label follows it through the binding.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register("LabelText", typeof(string), typeof(BarGauge2),
            new PropertyMetadata(""));
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        #endregion

        static BarGauge2()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BarGauge2), new FrameworkPropertyMetadata(typeof(BarGauge2)));
        }

        private Brush brush1;
        private Brush brush2;
        private Brush brush3;
        private Brush brush4;
        private Brush brush5;

        /// <summary>
        /// Linear mapping to a pixel offset from the bottom: diff equals -Minimum, so the result is
        /// (value - Minimum) * pixHeight / (Maximum - Minimum). With Minimum -50, Maximum 50 and
        /// pixHeight 200, value 0 gives 100 and Maximum gives 200. Callers subtract it from the
        /// height to get a canvas top, so larger values sit higher.
        /// </summary>
        private double ValueToPixel(double value, double pixHeight)
        {
            double dv = this.Maximum - this.Minimum;

            double mult = pixHeight / dv;
            double diff = dv - this.Maximum;
            return mult * (value) + mult * diff;
        }

        System.Windows.Media.Color GetBaseColor(double value)
        {
            // Ranges are checked in collection order with both ends inclusive, so where ranges
            // overlap or touch, the first one listed wins; a value outside every range gets
            // BarColor.
            foreach (BarGaugeRange range in ranges)
            {
                if (value >= range.StartValue && value <= range.EndValue)
                {
                    return range.RangeColor;
                }
            }
            return this.BarColor;
        }

        const double TOP = 0;

        /// <summary>
        /// Draws the moving bar on the bar canvas.
        /// </summary>
        private void UpdateBar()
        {
            if (axisCanvas == null || barCanvas == null || markerCanvas == null)
                return;

            double TOP = 0.0;
            double height = axisCanvas.ActualHeight - TOP;
            double pixHeight = height - TOP;

            double actualValue = Value;
            // Clamping to Minimum..Maximum means a Value beyond either end lights the bar only as
            // far as that end.
            if (actualValue < Minimum)
                actualValue = Minimum;
            if (actualValue > Maximum)
                actualValue = Maximum;

            int index = 0;
            // Each step is a fifth of ScaleStep, giving five segments per labelled mark; with
            // Minimum 0, Maximum 100 and ScaleStep 25 the segments start at 0, 5, 10 and so on up
            // to 100.
            for (double i = Minimum; i <= Maximum; i += this.ScaleStep / 5)
            {
                double val1 = i;
                double val2 = i + this.ScaleStep / 5;
                // p1 is the canvas y of the segment's lower value and p2 of its upper one, rounded
                // to whole pixels so neighbouring segments share exact edges.
                double p1 = Math.Round(height - ValueToPixel(val1, pixHeight));
                double p2 = Math.Round(height - ValueToPixel(val2, pixHeight));

                Rectangle rect = null;
                bool newRect = false;
                // A rectangle already made for this index is reused; otherwise one is created and
                // recorded here, and added to barCanvas only at the end of the pass.
                if (index < barRectangles.Count)
                    rect = barRectangles[index];
                else
                {
                    newRect = true;
                    rect = new Rectangle();
                    barRectangles.Add(rect);
                }


                // One pixel is taken off every segment as the gap to the next; the >= 1 check
                // keeps the height from going negative.
                rect.Height = p1 - p2;
                if (rect.Height >= 1)
                    rect.Height -= 1;

                // A second pixel is taken off where the segment starts on a whole ScaleStep,
                // giving a wider gap at each labelled mark. The test casts to int, so a ScaleStep
                // below 1 gives no wider gaps.
                if ((int)ScaleStep != 0 && ((int)i % (int)ScaleStep) == 0 && rect.Height >= 1)
                    rect.Height -= 1;


                rect.Width = 36;
                System.Windows.Media.Color baseColor = GetBaseColor(val1);

                // Despite the name, transparency is a brightness factor applied to RGB: 0.15 for
                // an unlit segment, 1 for a fully lit one, and in between for the segment that
                // holds the value.
                double lightTransparency = 0.15;
                double transparency = lightTransparency;


                // Segments starting below zero are lit from the value upward, so a negative value
                // fills down from zero. With ScaleStep 25, segment -10..-5 and value -7, trans is
                // (-5 + 7) / 5 = 0.4 and the brightness is 0.15 + 0.85 × 0.4 = 0.49.
                if (i < 0)
                {
                    if (actualValue < val1)
                        transparency = 1;
                    else if (actualValue < val2)
                    {
                        double trans = (val2 - actualValue) / (ScaleStep / 5);
                        transparency += (1 - lightTransparency) * trans;
                    }
                }
                else
                {
                    // Segments from zero up are lit from below: fully once the value reaches their
                    // top, partly when it lies inside. With ScaleStep 25, segment 10..15 and value
                    // 12, trans is 2 / 5 = 0.4 and the brightness 0.49.
                    if (actualValue >= val2)
                    {
                        transparency = 1;
                    }
                    else if (actualValue >= val1)
                    {
                        double trans = (actualValue - val1) / (ScaleStep / 5);
                        transparency += (1 - lightTransparency) * trans;
                    }
                }



                System.Windows.Media.Color clr1 = baseColor;
                // Alpha is kept and only RGB is scaled; since the factor is at most 1, each
                // channel stays within 0..255 and the byte cast truncates.
                System.Windows.Media.Color drawColor1 = Color.FromArgb(clr1.A, (byte)(clr1.R * transparency), (byte)(clr1.G * transparency), (byte)(clr1.B * transparency));
                double deltaTransparency = 0.3;
                // Lit or partly lit segments get a second color 0.3 darker, never below the 0.15
                // floor; unlit segments use the same color at both stops and so fill flat.
                System.Windows.Media.Color drawColor2 = transparency > lightTransparency ?
                    Color.FromArgb(clr1.A, (byte)(clr1.R * Math.Max(transparency - deltaTransparency, lightTransparency)), (byte)(clr1.G * Math.Max(transparency - deltaTransparency, lightTransparency)), (byte)(clr1.B * Math.Max(transparency - deltaTransparency, lightTransparency)))
                    : drawColor1;
                // The gradient runs from drawColor1 at the center to drawColor2 at the rim, so lit
                // segments look shaded toward their edges.
                RadialGradientBrush brush = new RadialGradientBrush(drawColor1, drawColor2);
                rect.Fill = brush;
                rect.StrokeThickness = 0;

                Canvas.SetLeft(rect, 10);
                Canvas.SetTop(rect, p2);
                // Only new rectangles are added; reused ones are already children, because Refresh
                // clears barCanvas and barRectangles together.
                if (newRect)
                    barCanvas.Children.Add(rect);

                index++;
            }


        }

        /// <summary>
        /// Refreshes the BarGauge
        /// </summary>
        public void Refresh()
        {
            if (axisCanvas == null || barCanvas == null || markerCanvas == null)
                return;

            double TOP = 0.0;
            double height = axisCanvas.ActualHeight - TOP;
            double pixHeight = height - TOP;

            axisCanvas.Children.Clear();
            double maxWidth = 0.0;
            // One label at each ScaleStep from Minimum while it does not pass Maximum; 0..100 with
            // step 25 gives 0, 25, 50, 75, 100. The "F0" format shows fractional steps as rounded
            // whole numbers.
            for (double i = Minimum; i <= Maximum; i += this.ScaleStep)
            {
                double p1 = height - ValueToPixel(i, pixHeight);

                Label text = new Label();
                text.Margin = new Thickness(0.0);
                text.Padding = new Thickness(0.0);
                text.Content = i.ToString("F0");
                text.FontSize = this.FontSize;
                text.FontFamily = this.FontFamily;
                text.FontWeight = this.FontWeight;
                // Measuring against 50 by 50 yields DesiredSize before layout, which the centering
                // and the canvas width below depend on.
                text.Measure(new Size(50, 50));

                // The label is centered on its tick, then held inside the canvas, so the labels at
                // Minimum and Maximum sit flush with the bottom and top edges instead of being
                // cut.
                double top = p1 - text.DesiredSize.Height / 2;
                if (top < TOP)
                    top = 0;
                if (top > axisCanvas.ActualHeight - text.DesiredSize.Height)
                    top = axisCanvas.ActualHeight - text.DesiredSize.Height;

                Canvas.SetTop(text, top);
                Canvas.SetRight(text, 0.0);

                text.Foreground = this.AxisTextBrush;

                axisCanvas.Children.Add(text);
                if (text.DesiredSize.Width > maxWidth)
                    maxWidth = text.DesiredSize.Width;
            }
            // Labels are anchored to the right edge and the canvas is sized to the widest one, so
            // the numbers line up against the bar.
            axisCanvas.Width = maxWidth;

            // Clearing both the canvas and the list makes UpdateBar create fresh segments, needed
            // when a range or step change alters how many there are.
            barCanvas.Children.Clear();
            barRectangles.Clear();
            UpdateBar();
            updateMarkerCanvas();
        }


        /// <summary>
        /// Redraws all markers from scratch at the current height; being internal, it can be called
        /// within the assembly without rebuilding labels and bar.
        /// </summary>
        internal void updateMarkerCanvas()
        {
            if (axisCanvas == null || barCanvas == null || markerCanvas == null)
                return;

            double TOP = 0.0;
            double height = axisCanvas.ActualHeight - TOP;
            double pixHeight = height - TOP;

            markerCanvas.Children.Clear();
            if (VisibleMarkerCount() > 0)
            {

                // The canvas is 20 wide while any marker is visible, leaving room for the 18-pixel
                // triangles, and collapses to 0 otherwise.
                markerCanvas.Width = 20;
                foreach (BarGauge2Marker marker in this.Markers)
                {
                    if (marker.Visible)
                    {
                        double height1 = ValueToPixel(marker.Value, pixHeight);

                        // Triangle with its tip at (0,0) pointing toward the bar and its base 18
                        // pixels right spanning ±10; because the tip is the polygon's origin,
                        // setting Top to the value's canvas y puts the tip on the value.
                        Polygon markerPoly = new Polygon();
                        markerPoly.Points.Add(new System.Windows.Point(0, 0));
                        markerPoly.Points.Add(new System.Windows.Point(18, 10));
                        markerPoly.Points.Add(new System.Windows.Point(18, -10));

                        // Alternation picks AlternateMarkerBrush instead of MarkerBrush.
                        if (marker.Alternation)
                            markerPoly.Fill = marker.AlternateMarkerBrush;
                        else
                            markerPoly.Fill = marker.MarkerBrush;
                        markerPoly.StrokeThickness = 0;

                        Canvas.SetLeft(markerPoly, 0);
                        Canvas.SetTop(markerPoly, height - height1);
                        markerCanvas.Children.Add(markerPoly);
                    }
                }

            }
            else
                markerCanvas.Width = 0;
        }

        private int VisibleMarkerCount()
        {
            int c = 0;
            foreach (BarGauge2Marker marker in this.Markers)
            {
                if (marker.Visible)
                    c++;
            }
            return c;
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Parts are fetched with as, so a template lacking a canvas leaves that field null and
            // the drawing methods return early.
            axisCanvas = GetTemplateChild(ElementAxisCanvas) as Canvas;
            barCanvas = GetTemplateChild(ElementBarCanvas) as Canvas;
            markerCanvas = GetTemplateChild(ElementMarkerCanvas) as Canvas;
            label = GetTemplateChild(ElementLabel) as TextBlock;
            // Label text and color are bound to LabelText and AxisTextBrush on this control;
            // Refresh then draws for the first time now that the canvases exist.
            label.SetBinding(TextBlock.TextProperty, new Binding() { Source = this, Path = new PropertyPath("LabelText") });
            label.SetBinding(TextBlock.ForegroundProperty, new Binding() { Source = this, Path = new PropertyPath("AxisTextBrush") });
            Refresh();
        }

        private void axisCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Refresh();
        }
    }
}
