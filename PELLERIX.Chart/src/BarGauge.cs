/*
 * Draws a vertical bar gauge as a templated WPF control: a column of numeric labels, a track with
 * major and minor ticks, a bar from zero to the clamped Value, and a rail of arrow markers.
 * BarGaugeMarker objects go in Markers, and the collection handler gives each one a back
 * reference, so a marker property change redraws only the marker canvas. Range, step and brush
 * changes, resizing and template application all go through Refresh, which rebuilds the axis and
 * bar canvases and then calls UpdateBar and updateMarkerCanvas. A Value change calls UpdateBar
 * alone. Nothing draws until the three template canvases exist.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace PELLERIX.Chart
{
    /// <summary>
    /// One pointer on a BarGauge's marker rail; every property here has a change callback that asks
    /// the parent gauge, when set, to redraw its markers.
    /// </summary>
    public class BarGaugeMarker : FrameworkElement
    {
        /// <summary>
        /// Scale value at which the pointer tip is drawn; unlike the bar value it isn't clamped, so
        /// values outside Minimum..Maximum land above or below the axis.
        /// </summary>
        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(double), typeof(BarGaugeMarker), new PropertyMetadata(0.0,
                                            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGaugeMarker).ParentBarGauge != null)
                                                    (o as BarGaugeMarker).ParentBarGauge.updateMarkerCanvas();
                                            }));
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// When false the marker is skipped, and if no marker is visible the gauge shrinks the
        /// marker canvas to zero width.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty
            = DependencyProperty.Register("Visible", typeof(bool), typeof(BarGaugeMarker), new PropertyMetadata(true,
                                            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGaugeMarker).ParentBarGauge != null)
                                                    (o as BarGaugeMarker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// When true the Alternate brush pair is used instead of MarkerBrush and MarkerBorderBrush.
        /// </summary>
        public static readonly DependencyProperty AlternationProperty
            = DependencyProperty.Register("Alternation", typeof(bool), typeof(BarGaugeMarker), new PropertyMetadata(false,
                                            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGaugeMarker).ParentBarGauge != null)
                                                    (o as BarGaugeMarker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public bool Alternation
        {
            get { return (bool)GetValue(AlternationProperty); }
            set { SetValue(AlternationProperty, value); }
        }

        /// <summary>
        /// All four marker brushes default to Brushes.Green, so Alternation shows no difference
        /// until the alternate brushes are set.
        /// </summary>
        public static readonly DependencyProperty MarkerBrushProperty
            = DependencyProperty.Register("MarkerBrush", typeof(Brush), typeof(BarGaugeMarker), new PropertyMetadata(Brushes.Green,
                                            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGaugeMarker).ParentBarGauge != null)
                                                    (o as BarGaugeMarker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public Brush MarkerBrush
        {
            get { return (Brush)GetValue(MarkerBrushProperty); }
            set { SetValue(MarkerBrushProperty, value); }
        }

        public static readonly DependencyProperty MarkerBorderBrushProperty
            = DependencyProperty.Register("MarkerBorderBrush", typeof(Brush), typeof(BarGaugeMarker), new PropertyMetadata(Brushes.Green,
                                            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGaugeMarker).ParentBarGauge != null)
                                                    (o as BarGaugeMarker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public Brush MarkerBorderBrush
        {
            get { return (Brush)GetValue(MarkerBorderBrushProperty); }
            set { SetValue(MarkerBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty AlternateMarkerBrushProperty
            = DependencyProperty.Register("AlternateMarkerBrush", typeof(Brush), typeof(BarGaugeMarker), new PropertyMetadata(Brushes.Green,
                                            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGaugeMarker).ParentBarGauge != null)
                                                    (o as BarGaugeMarker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public Brush AlternateMarkerBrush
        {
            get { return (Brush)GetValue(AlternateMarkerBrushProperty); }
            set { SetValue(AlternateMarkerBrushProperty, value); }
        }

        public static readonly DependencyProperty AlternateMarkerBorderBrushProperty
            = DependencyProperty.Register("AlternateMarkerBorderBrush", typeof(Brush), typeof(BarGaugeMarker), new PropertyMetadata(Brushes.Green,
                                            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGaugeMarker).ParentBarGauge != null)
                                                    (o as BarGaugeMarker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public Brush AlternateMarkerBorderBrush
        {
            get { return (Brush)GetValue(AlternateMarkerBorderBrushProperty); }
            set { SetValue(AlternateMarkerBorderBrushProperty, value); }
        }

        /// <summary>
        /// Set by the gauge when its Markers collection changes; while null, property changes draw
        /// nothing.
        /// </summary>
        public BarGauge ParentBarGauge { get; set; }
    }



    /// <summary>
    /// Any missing canvas makes each drawing method return early, while PART_Label is used in
    /// OnApplyTemplate without a null check.
    /// </summary>
    [TemplatePart(Name = ElementAxisCanvas, Type = typeof(Canvas))]
    [TemplatePart(Name = ElementBarCanvas, Type = typeof(Canvas))]
    [TemplatePart(Name = ElementMarkerCanvas, Type = typeof(Canvas))]
    [TemplatePart(Name = ElementLabel, Type = typeof(TextBlock))]
    public class BarGauge : System.Windows.Controls.Control
    {
        private const string ElementAxisCanvas = "PART_AxisCanvas";
        private const string ElementBarCanvas = "PART_BarCanvas";
        private const string ElementMarkerCanvas = "PART_MarkerCanvas";
        private const string ElementLabel = "PART_Label";

        /// <summary>
        /// Top offset of the drawing area; each layout takes AxisBottom as the axis canvas height
        /// minus this and AxisHeight as AxisBottom minus this, so with 0 both equal the canvas
        /// height.
        /// </summary>
        private const double TOP = 0.0;

        private Canvas axisCanvas;
        private Canvas barCanvas;
        private Canvas markerCanvas;
        private TextBlock label;

        /// <summary>
        /// Fixed colours for the track (brush1 fill, brush2 stroke), major ticks (brush3 fill,
        /// brush4 stroke) and minor ticks (brush5), built once in the constructor.
        /// </summary>
        private Brush brush1;
        private Brush brush2;
        private Brush brush3;
        private Brush brush4;
        private Brush brush5;

        /// <summary>
        /// The one shape showing the value: a rectangle when it is off zero, a short line when it
        /// sits on zero. At most one is non-null, and Refresh nulls both after clearing the canvas.
        /// </summary>
        private Rectangle barRectangle;
        private Line barLine;

        /// <summary>
        /// Markers added here get this gauge as their parent through markers_CollectionChanged.
        /// </summary>
        private ObservableCollection<BarGaugeMarker> markers;
        public ObservableCollection<BarGaugeMarker> Markers { get { return markers; } }

        /// <summary>
        /// Upper end of the scale; changing it, like Minimum, ScaleStep and the bar and text
        /// brushes, triggers a full Refresh.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty
            = DependencyProperty.Register("Maximum", typeof(double), typeof(BarGauge),
                new PropertyMetadata(100.0,
                    delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                    {
                        (o as BarGauge).Refresh();
                        return;
                    }
                    ));
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public static readonly DependencyProperty MinimumProperty
            = DependencyProperty.Register("Minimum", typeof(double), typeof(BarGauge),
                new PropertyMetadata((double)0,
                    delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                    {
                        (o as BarGauge).Refresh();
                        return;
                    }
                    ));
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Only the bar is redrawn, since labels and ticks don't depend on the value.
        /// </summary>
        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(double), typeof(BarGauge),
                new PropertyMetadata(0.0,
                    delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                    {
                        (o as BarGauge).UpdateBar();
                        return;
                    }
                    ));
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Spacing between labels and major ticks; minor ticks fall at one fifth of it.
        /// </summary>
        public static readonly DependencyProperty ScaleStepProperty
            = DependencyProperty.Register("ScaleStep", typeof(double), typeof(BarGauge),
                new PropertyMetadata(25.0,
                    delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                    {
                        (o as BarGauge).Refresh();
                        return;
                    }
                    ));
        public double ScaleStep
        {
            get { return (double)GetValue(ScaleStepProperty); }
            set { SetValue(ScaleStepProperty, value); }
        }

        public static readonly DependencyProperty BarBrushProperty
            = DependencyProperty.Register("BarBrush", typeof(Brush), typeof(BarGauge),
                new PropertyMetadata(Brushes.Green,
                    delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                    {
                        (o as BarGauge).Refresh();
                        return;
                    }
                    ));
        public Brush BarBrush
        {
            get { return (Brush)GetValue(BarBrushProperty); }
            set { SetValue(BarBrushProperty, value); }
        }

        public static readonly DependencyProperty BarBorderBrushProperty
            = DependencyProperty.Register("BarBorderBrush", typeof(Brush), typeof(BarGauge),
                new PropertyMetadata(Brushes.Green,
                    delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                    {
                        (o as BarGauge).Refresh();
                        return;
                    }
                    ));
        public Brush BarBorderBrush
        {
            get { return (Brush)GetValue(BarBorderBrushProperty); }
            set { SetValue(BarBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty AxisTextBrushProperty
            = DependencyProperty.Register("AxisTextBrush", typeof(Brush), typeof(BarGauge),
                new PropertyMetadata(Brushes.Black,
                    delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                    {
                        (o as BarGauge).Refresh();
                        return;
                    }
                    ));
        public Brush AxisTextBrush
        {
            get { return (Brush)GetValue(AxisTextBrushProperty); }
            set { SetValue(AxisTextBrushProperty, value); }
        }

        /// <summary>
        /// Shown by PART_Label through a binding set in OnApplyTemplate, so it needs no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty
            = DependencyProperty.Register("LabelText", typeof(string), typeof(BarGauge),
                new PropertyMetadata(""));
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        /// <summary>
        /// Subscribes to the control's own SizeChanged so positions follow the control's height.
        /// </summary>
        public BarGauge()
        {
            markers = new ObservableCollection<BarGaugeMarker>();
            this.markers.CollectionChanged += markers_CollectionChanged;
            SizeChanged += axisCanvas_SizeChanged;

            // Frozen brushes can't be modified, which lets WPF skip change tracking when many
            // shapes share them.
            brush1 = new SolidColorBrush(Color.FromRgb(160, 160, 160));
            brush1.Freeze();

            brush2 = new SolidColorBrush(Color.FromArgb(150, 198, 198, 198));
            brush2.Freeze();

            brush3 = new SolidColorBrush(Color.FromArgb(190, 40, 40, 40));
            brush3.Freeze();

            brush4 = new SolidColorBrush(Color.FromArgb(130, 170, 170, 170));
            brush4.Freeze();

            brush5 = new SolidColorBrush(Color.FromArgb(160, 255, 255, 255));
            brush5.Freeze();
        }

        /// <summary>
        /// Reassigns the parent on every current marker for any kind of change, then runs a full
        /// Refresh, which also redraws the markers.
        /// </summary>
        void markers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var m in markers)
                m.ParentBarGauge = this;

            Refresh();
        }


        /// <summary>
        /// Points the default style key at this type so the theme style for BarGauge supplies the
        /// template with the named parts.
        /// </summary>
        static BarGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BarGauge),
                    new FrameworkPropertyMetadata(typeof(BarGauge)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as casts leave a field null when a part is absent or of another type.
            axisCanvas = GetTemplateChild(ElementAxisCanvas) as Canvas;
            barCanvas = GetTemplateChild(ElementBarCanvas) as Canvas;
            markerCanvas = GetTemplateChild(ElementMarkerCanvas) as Canvas;
            label = GetTemplateChild(ElementLabel) as TextBlock;
            // Binding the caption's text and colour lets later LabelText and AxisTextBrush changes
            // reach it without a Refresh.
            label.SetBinding(TextBlock.TextProperty, new Binding() { Source = this, Path = new PropertyPath("LabelText") });
            label.SetBinding(TextBlock.ForegroundProperty, new Binding() { Source = this, Path = new PropertyPath("AxisTextBrush") });
            // Property callbacks fired before the template was applied drew nothing, so the whole
            // gauge is built here.
            Refresh();
        }

        /// <summary>
        /// Height drives every pixel position, so a resize rebuilds everything.
        /// </summary>
        void axisCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Maps a scale value to a pixel distance above the axis bottom. rangeValue - Maximum
        /// equals -Minimum, so the result is (value - Minimum) * pixHeight / (Maximum - Minimum).
        /// Example: Minimum -50, Maximum 50, pixHeight 200 gives 2 pixels per unit, so value 0 maps
        /// to 100 and value 25 to 150.
        /// </summary>
        private double ValueToPixel(double value, double pixHeight)
        {
            double rangeValue = Maximum - Minimum;
            double itemHeight = pixHeight / rangeValue;
            double minDiff = (rangeValue - Maximum);
            return itemHeight * value + itemHeight * minDiff;
        }

        /// <summary>
        /// Draws the bar between the scale's zero and the clamped Value, reusing barRectangle or
        /// barLine between calls so a value change leaves labels and ticks alone.
        /// </summary>
        private void UpdateBar()
        {
            if (axisCanvas == null || barCanvas == null || markerCanvas == null)
                return;

            double top = TOP;
            // Canvas y grows downward, so AxisBottom is the y of the scale's lowest value.
            double AxisBottom = axisCanvas.ActualHeight - top;
            double AxisHeight = AxisBottom - top;

            // Clamping keeps the bar inside the axis even when Value is out of range.
            double value = Value;
            if (value < Minimum)
                value = Minimum;
            if (value > Maximum)
                value = Maximum;

            double val = ValueToPixel(value, AxisHeight);
            // Pixel height of the scale's zero, the baseline the bar grows from; with a negative
            // Minimum the bar can extend below it.
            double val2 = ValueToPixel(0, AxisHeight);

            if (val > AxisHeight)
                val = AxisHeight;

            // Comparing rounded pixels means a value within about a pixel of zero draws the flat
            // line instead of a rectangle less than a pixel tall.
            if (Math.Round(val2) == Math.Round(val))
            {
                // If value equal 0, display line like a tick
                if (barRectangle != null)
                {
                    if (barCanvas.Children.Contains(barRectangle))
                        barCanvas.Children.Remove(barRectangle);
                    barRectangle = null;
                }
                if (barLine == null)
                {
                    barLine = new Line();
                    barCanvas.Children.Add(barLine);
                }

                barLine.Stroke = BarBorderBrush;
                barLine.StrokeThickness = 1;
                // Spans the same x range as the 20-wide bar placed at left 10.
                barLine.X1 = 10;
                barLine.X2 = 30;
                // Subtracting the pixel height from AxisBottom turns it into a canvas y.
                barLine.Y1 = AxisBottom - val;
                barLine.Y2 = AxisBottom - val;
            }
            else
            {
                if (barLine != null)
                {
                    if (barCanvas.Children.Contains(barLine))
                        barCanvas.Children.Remove(barLine);
                    barLine = null;
                }

                if (barRectangle == null)
                {
                    barRectangle = new Rectangle();
                    barCanvas.Children.Add(barRectangle);
                }

                barRectangle.Width = 20;
                barRectangle.Height = Math.Abs(val2 - val);
                barRectangle.Fill = BarBrush;
                barRectangle.Stroke = BarBorderBrush;
                barRectangle.StrokeThickness = 1;
                Canvas.SetLeft(barRectangle, 10);
                // The rectangle's top is whichever end is higher on screen. Example with Minimum
                // -50, Maximum 50, height 200: Value 25 gives val 150 and val2 100, so top 50 and
                // height 50; Value -25 gives val 50, so top 100 and height 50, hanging below zero.
                if (val < val2)
                    Canvas.SetTop(barRectangle, AxisBottom - val2);
                else
                    Canvas.SetTop(barRectangle, AxisBottom - val);
            }
        }

        /// <summary>
        /// Rebuilds the axis labels, track and ticks from scratch, then redraws the bar and
        /// markers; it does nothing until the template canvases exist.
        /// </summary>
        public void Refresh()
        {
            if (axisCanvas == null || barCanvas == null || markerCanvas == null)
                return;

            double top = TOP;
            double AxisBottom = axisCanvas.ActualHeight - top;
            double AxisHeight = AxisBottom - top;

            axisCanvas.Children.Clear();
            double maxLabelWidth = 0;

            // One label per ScaleStep from Minimum up to Maximum; with 0, 100 and 25 that is 0,
            // 25, 50, 75 and 100.
            for (double v = Minimum; v <= Maximum; v += ScaleStep)
            {
                double val = AxisBottom - ValueToPixel(v, AxisHeight);
                // This local Label hides the label field, which holds the template's caption
                // TextBlock.
                Label label = new Label()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    Content = v.ToString("F0"),
                    FontSize = this.FontSize,
                    FontFamily = this.FontFamily,
                    FontWeight = this.FontWeight
                };
                // Measuring gives DesiredSize before the label is in the visual tree; it is used
                // to centre the label on its value and to size the canvas.
                label.Measure(new Size(50, 50));

                // Centres the label vertically on its value's y.
                double labelTop = val - label.DesiredSize.Height / 2;
                // Labels at the ends would be half cut off, so they are pushed back inside the
                // canvas.
                if (labelTop < top) labelTop = 0;
                if (labelTop > axisCanvas.ActualHeight - label.DesiredSize.Height)
                    labelTop = axisCanvas.ActualHeight - label.DesiredSize.Height;

                Canvas.SetTop(label, labelTop);
                // Right-aligned so the label ends line up against the bar.
                Canvas.SetRight(label, 0);
                label.Foreground = AxisTextBrush;
                axisCanvas.Children.Add(label);

                if (label.DesiredSize.Width > maxLabelWidth)
                    maxLabelWidth = label.DesiredSize.Width;
            }

            // The axis canvas takes the width of the widest label.
            axisCanvas.Width = maxLabelWidth;

            // Clearing removes the old bar shapes too, so the references are dropped and UpdateBar
            // creates fresh ones.
            barCanvas.Children.Clear();
            barLine = null;
            barRectangle = null;

            // Grey track behind the bar, covering the full axis height.
            var barBg = new Rectangle();
            barBg.Width = 20;
            barBg.Height = Math.Abs(AxisHeight);
            barBg.Fill = brush1;
            barBg.Stroke = brush2;
            barBg.StrokeThickness = 1;
            Canvas.SetTop(barBg, top);
            Canvas.SetLeft(barBg, 10);
            barCanvas.Children.Add(barBg);

            int tickIndex = 0;
            // Ticks fall every fifth of a ScaleStep; with 0 to 100 in steps of 25 that is 21 ticks
            // at 0, 5, ... 100.
            for (double v = Minimum; v <= Maximum; v += ScaleStep / 5)
            {
                double val = AxisBottom - ValueToPixel(v, AxisHeight);
                // Every fifth tick, counting from Minimum, is major, so major ticks line up with
                // the labels.
                if ((tickIndex++ % 5) == 0)
                {
                    // Major ticks are 3-pixel-tall rounded bars centred on the value and wider
                    // than the 20-pixel track.
                    var elipse = new Rectangle();
                    elipse.Height = 3;
                    elipse.Width = 36;
                    Canvas.SetLeft(elipse, 2);
                    Canvas.SetTop(elipse, val - 1.5);
                    elipse.Fill = brush3;
                    elipse.Stroke = brush4;
                    elipse.RadiusX = 1;
                    elipse.RadiusY = 1;
                    barCanvas.Children.Add(elipse);
                }
                else
                {
                    // Minor ticks are one-pixel lines a little narrower than the major ones.
                    var line = new Line();
                    line.X1 = 6;
                    line.X2 = 34;
                    line.Y1 = val;
                    line.Y2 = val;
                    line.Stroke = brush5;
                    line.StrokeThickness = 1;
                    barCanvas.Children.Add(line);
                }
            }

            // The bar is added after the track and ticks, so it draws on top of them.
            UpdateBar();
            updateMarkerCanvas();
        }

        /// <summary>
        /// Redraws only the marker rail, clearing and rebuilding every pointer; called by Refresh
        /// and by each marker's property callbacks.
        /// </summary>
        internal void updateMarkerCanvas()
        {
            if (axisCanvas == null || barCanvas == null || markerCanvas == null)
                return;

            double top = TOP;
            double AxisBottom = axisCanvas.ActualHeight - top;
            double AxisHeight = AxisBottom - top;

            markerCanvas.Children.Clear();

            // With no visible marker the canvas shrinks to zero width so it takes no room.
            if (VisibleMarkerCount() > 0)
            {
                markerCanvas.Width = 20;

                // Vertical rail the pointers sit on, the full axis height.
                var rectangle1 = new Rectangle()
                {
                    Width = 3,
                    Fill = Brushes.Gray,
                    Height = Math.Abs(AxisHeight)
                };
                Canvas.SetTop(rectangle1, top);
                Canvas.SetLeft(rectangle1, 10);
                markerCanvas.Children.Add(rectangle1);

                foreach (var mark in markers)
                {
                    if (mark.Visible == false)
                        continue;
                    double val = ValueToPixel(mark.Value, AxisHeight);

                    // Pointer outline spans x 0 to 18 and y -3 to 3, with its tip around y 0 at
                    // the left.
                    var line = new Polygon();
                    line.Points.Add(new Point(0, 0));
                    line.Points.Add(new Point(0, 1));
                    line.Points.Add(new Point(1, 2));
                    line.Points.Add(new Point(17, 3));
                    line.Points.Add(new Point(18, 2));
                    line.Points.Add(new Point(18, -2));
                    line.Points.Add(new Point(17, -3));
                    line.Points.Add(new Point(1, -1));
                    // Alternation swaps in the alternate brush pair for this marker.
                    if (mark.Alternation)
                    {
                        line.Fill = mark.AlternateMarkerBrush;
                        line.Stroke = mark.AlternateMarkerBorderBrush;
                    }
                    else
                    {
                        line.Fill = mark.MarkerBrush; ;
                        line.Stroke = mark.MarkerBorderBrush;
                    }
                    line.StrokeThickness = 1;
                    // Each pointer gets a one-pixel white drop shadow.
                    line.Effect = new DropShadowEffect() { Color = Colors.White, ShadowDepth = 1 };
                    Canvas.SetLeft(line, 0);
                    // Setting the canvas top to AxisBottom - val puts the tip's y 0 at the
                    // marker's value.
                    Canvas.SetTop(line, AxisBottom - val);
                    markerCanvas.Children.Add(line);
                }
            }
            else
            {
                markerCanvas.Width = 0;
            }
        }

        /// <summary>
        /// Counts markers whose Visible is true; an empty collection gives 0.
        /// </summary>
        private int VisibleMarkerCount()
        {
            int count = 0;

            foreach (var m in markers)
                if (m.Visible)
                    count++;

            return count;
        }
    }





    /// <summary>
    /// Same marker properties as BarGaugeMarker, but each change asks a BarGauge2 parent to redraw
    /// its markers.
    /// </summary>
    public class BarGauge2Marker : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(double), typeof(BarGauge2Marker), new PropertyMetadata(0.0,
                                            delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGauge2Marker).ParentBarGauge != null)
                                                    (o as BarGauge2Marker).ParentBarGauge.updateMarkerCanvas();
                                            }));
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty VisibleProperty
            = DependencyProperty.Register("Visible", typeof(bool), typeof(BarGauge2Marker), new PropertyMetadata(true,
                                            delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGauge2Marker).ParentBarGauge != null)
                                                    (o as BarGauge2Marker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        public static readonly DependencyProperty AlternationProperty
            = DependencyProperty.Register("Alternation", typeof(bool), typeof(BarGauge2Marker), new PropertyMetadata(false,
                                            delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGauge2Marker).ParentBarGauge != null)
                                                    (o as BarGauge2Marker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public bool Alternation
        {
            get { return (bool)GetValue(AlternationProperty); }
            set { SetValue(AlternationProperty, value); }
        }

        public static readonly DependencyProperty MarkerBrushProperty
            = DependencyProperty.Register("MarkerBrush", typeof(Brush), typeof(BarGauge2Marker), new PropertyMetadata(Brushes.Green,
                                            delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGauge2Marker).ParentBarGauge != null)
                                                    (o as BarGauge2Marker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public Brush MarkerBrush
        {
            get { return (Brush)GetValue(MarkerBrushProperty); }
            set { SetValue(MarkerBrushProperty, value); }
        }

        public static readonly DependencyProperty MarkerBorderBrushProperty
            = DependencyProperty.Register("MarkerBorderBrush", typeof(Brush), typeof(BarGauge2Marker), new PropertyMetadata(Brushes.Green,
                                            delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGauge2Marker).ParentBarGauge != null)
                                                    (o as BarGauge2Marker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public Brush MarkerBorderBrush
        {
            get { return (Brush)GetValue(MarkerBorderBrushProperty); }
            set { SetValue(MarkerBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty AlternateMarkerBrushProperty
            = DependencyProperty.Register("AlternateMarkerBrush", typeof(Brush), typeof(BarGauge2Marker), new PropertyMetadata(Brushes.Green,
                                            delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGauge2Marker).ParentBarGauge != null)
                                                    (o as BarGauge2Marker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public Brush AlternateMarkerBrush
        {
            get { return (Brush)GetValue(AlternateMarkerBrushProperty); }
            set { SetValue(AlternateMarkerBrushProperty, value); }
        }

        public static readonly DependencyProperty AlternateMarkerBorderBrushProperty
            = DependencyProperty.Register("AlternateMarkerBorderBrush", typeof(Brush), typeof(BarGauge2Marker), new PropertyMetadata(Brushes.Green,
                                            delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                                            {
                                                if ((o as BarGauge2Marker).ParentBarGauge != null)
                                                    (o as BarGauge2Marker).ParentBarGauge.updateMarkerCanvas();
                                            }
                                            ));
        public Brush AlternateMarkerBorderBrush
        {
            get { return (Brush)GetValue(AlternateMarkerBorderBrushProperty); }
            set { SetValue(AlternateMarkerBorderBrushProperty, value); }
        }

        /// <summary>
        /// Stays null until set; while null, property changes redraw nothing.
        /// </summary>
        public BarGauge2 ParentBarGauge { get; set; }
    }
}
