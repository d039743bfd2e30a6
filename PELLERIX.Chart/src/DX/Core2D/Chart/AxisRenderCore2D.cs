/*
 * Draws one chart axis: an optional background fill, the caption, a base line on the side facing
 * the plot, and, at each Interval step, a value label with a short main tick followed by shorter
 * minor ticks. Stepping uses this renderer's own Minimum, Maximum and Interval. Pixel positions
 * and label text come from the Axis model passed to the constructor, so the two sets of values
 * must describe the same range for labels to line up. Each setter goes through SetAffectsRender.
 * The brush setters also dispose the previous brush and Collect the new one. Rendering reads
 * model.ParentGraph for the base-line settings, so the model must be attached to a graph before
 * the first pass.
 */
using System;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics;
using SharpDX.Mathematics.Interop;
using SharpDX.DirectWrite;
using Rectangle = SharpDX.Rectangle;
using Font = System.Drawing.Font;
using FontFamily = System.Drawing.FontFamily;
using Factory = SharpDX.DirectWrite.Factory;
using Matrix = SharpDX.Matrix;
using Device = SharpDX.Direct2D1.Device;
using Resource = SharpDX.Direct2D1.Resource;
using StrokeStyle = SharpDX.Direct2D1.StrokeStyle;
using TextLayout = SharpDX.DirectWrite.TextLayout;


namespace PELLERIX.Chart.DX.Core2D.Chart
{
    public class AxisRenderCore2D : TextRenderCore2DBase
    {
        #region members
        /// <summary>
        /// Axis model that supplies scaling, value formatting and the parent graph; OnRender
        /// dereferences it without a null check.
        /// </summary>
        private Axis model;
        private string _caption;
        private bool _showMinorLines = true;
        /// <summary>
        /// Number of minor ticks between two labelled steps; the default of 4 divides each interval
        /// into 5 equal parts.
        /// </summary>
        private int _minorLineCount = 4;
        private AxisOrientation _orientation;
        private double _minimum;
        private double _maximum = 100;
        private double _interval = 10;
        private Brush mainStrokesBrush;
        private Brush minorStrokesBrush;
        private string valueStringFormat = "F0";
        /// <summary>
        /// Stroke width shared by the main ticks and the minor ticks.
        /// </summary>
        private double gridThickness = 1.0;
        #endregion

        #region properties
        public string Caption { get => _caption; set => SetAffectsRender(ref _caption, value); }
        public bool ShowMinorLines { get => _showMinorLines; set => SetAffectsRender(ref _showMinorLines, value); }
        public int MinorLineCount { get => _minorLineCount; set => SetAffectsRender(ref _minorLineCount, value); }
        public AxisOrientation Orientation { get => _orientation; set => SetAffectsRender(ref _orientation, value); }
        public double Minimum { get => _minimum; set => SetAffectsRender(ref _minimum, value); }
        public double Maximum { get => _maximum; set => SetAffectsRender(ref _maximum, value); }
        public double Interval { get => _interval; set => SetAffectsRender(ref _interval, value); }
        /// <summary>
        /// The old brush is disposed only when SetAffectsRender reports an actual change, so
        /// assigning the same brush again keeps it alive.
        /// </summary>
        public Brush MainStrokesBrush
        {
            get => mainStrokesBrush;
            set
            {
                var oldValue = mainStrokesBrush;
                if (SetAffectsRender(ref mainStrokesBrush, value))
                {
                    this.RemoveAndDispose(ref oldValue);
                    this.Collect(value);
                }
            }
        }

        /// <summary>
        /// Same change-then-dispose pattern as MainStrokesBrush.
        /// </summary>
        public Brush MinorStrokesBrush
        {
            get => minorStrokesBrush;
            set
            {
                var oldValue = minorStrokesBrush;
                if (SetAffectsRender(ref minorStrokesBrush, value))
                {
                    this.RemoveAndDispose(ref oldValue);
                    this.Collect(value);
                }
            }

        }

        public string ValueStringFormat { get => valueStringFormat; set => SetAffectsRender(ref valueStringFormat, value); }
        public double GridThickness { get => gridThickness; set => SetAffectsRender(ref gridThickness, value); }
        #endregion

        /// <summary>
        /// Keeps the model reference; every positional calculation in OnRender goes through it.
        /// </summary>
        public AxisRenderCore2D(Axis p)
        {
            this.model = p;
        }


        /// <summary>
        /// Called when [render].
        /// </summary>
        protected override void OnRender(RenderContext2D context)
        {
            // background
            if (this.FillBrush != null)
                context.DeviceContext.FillRectangle(this.LayoutBound, this.FillBrush);

            // The text format is rebuilt on every pass, disposing the previous one, so font
            // settings changed while detached still take effect; this relies on textFactory
            // created in OnAttach.
            UpdateFontFormat();

            if (!string.IsNullOrEmpty(Caption) && ForegroundBrush != null)
            {
                TextLayout textLayout = null;
                switch (Orientation)
                {
                    case AxisOrientation.Left:
                        // The layout's width and height are swapped because the caption is drawn
                        // rotated by -90 degrees and therefore runs along the axis height.
                        textLayout = new TextLayout(textFactory, Caption, textFormat, this.LayoutBound.Height, this.LayoutBound.Width);
                        textLayout.TextAlignment = TextAlignment.Leading;    
                        var currentTransform = context.DeviceContext.Transform;
                        // After rotating by -90 degrees the text runs upward from its origin, so
                        // the origin is moved down by (height + text width) / 2 to centre it. For
                        // example, height 300 and text width 100 start the text at y 200, end it
                        // at y 100, and centre it at 150.
                        var translation = Matrix3x2.Translation(0, (this.LayoutBound.Height + textLayout.Metrics.Width) / 2);
                        var rotation = Matrix3x2.Rotation(-(float)(Math.PI / 2.0));
                        // The product applies the rotation first, then the translation, then the
                        // existing device transform, so the caption stays in the axis's own
                        // coordinate space.
                        var mt = (Matrix3x2)(rotation * translation * new Matrix3x2(currentTransform.M11, currentTransform.M12, currentTransform.M21, currentTransform.M22, currentTransform.M31, currentTransform.M32));
                        context.DeviceContext.Transform = mt;
                        context.DeviceContext.DrawTextLayout(new Vector2(0, 0), textLayout, ForegroundBrush );
                        // Restores the saved transform so the labels and ticks drawn afterwards
                        // are not rotated.
                        context.DeviceContext.Transform = currentTransform;
                        break;
                    case AxisOrientation.Right:
                        textLayout = new TextLayout(textFactory, Caption, textFormat, this.LayoutBound.Height, this.LayoutBound.Width);
                        textLayout.TextAlignment = TextAlignment.Leading;
                        currentTransform = context.DeviceContext.Transform;
                        // Same centring as the Left case, but x is shifted by one text line height
                        // so the rotated caption ends at LayoutBound.Right.
                        translation = Matrix3x2.Translation(this.LayoutBound.Right - textLayout.Metrics.Height, (this.LayoutBound.Height + textLayout.Metrics.Width) / 2);
                        rotation = Matrix3x2.Rotation(-(float)(Math.PI / 2.0));
                        mt = (Matrix3x2)(rotation * translation * new Matrix3x2(currentTransform.M11, currentTransform.M12, currentTransform.M21, currentTransform.M22, currentTransform.M31, currentTransform.M32));
                        context.DeviceContext.Transform = mt;
                        context.DeviceContext.DrawTextLayout(new Vector2(0, 0), textLayout, ForegroundBrush);
                        context.DeviceContext.Transform = currentTransform;
                        break;
                    case AxisOrientation.Top:
                        textLayout = new TextLayout(textFactory, Caption, textFormat, LayoutBound.Width, LayoutBound.Height);
                        // Top captions sit centred at the top edge of the bounds.
                        textLayout.TextAlignment = TextAlignment.Center;
                        context.DeviceContext.DrawTextLayout(LayoutBound.TopLeft,
                            textLayout, ForegroundBrush);
                        break;
                    case AxisOrientation.Bottom:
                        textLayout = new TextLayout(textFactory, Caption, textFormat, LayoutBound.Width, LayoutBound.Height);
                        textLayout.TextAlignment = TextAlignment.Center;
                        // Bottom captions are moved up by their own height so the text rests on
                        // the bottom edge.
                        context.DeviceContext.DrawTextLayout(new Vector2(LayoutBound.Left, LayoutBound.Bottom - textLayout.Metrics.Height),
                            textLayout, ForegroundBrush);
                        break;
                }
                textLayout.Dispose();
            }

            // Step count and start value use the same rounding scheme as the grid renderer, so
            // ticks and grid lines fall on the same values.
            int nc = (int)((Maximum - Minimum) / Interval) + 2;
            double d = Math.Round(Minimum / Interval, 0) * Interval;
            float layoutWidth = LayoutBound.Width;
            float layoutHeight = LayoutBound.Height;

            // Base line
            if (model.ParentGraph.BaseLines && model.ParentGraph.D2DBaseLineBrush != null)
            {
                // The base line is always drawn 1 px wide, regardless of GridThickness.
                var brush = model.ParentGraph.D2DBaseLineBrush;
                // The line is drawn on the edge nearest the plot: the right edge for Left axes,
                // the left edge for Right axes, the bottom edge for Top axes and the top edge for
                // Bottom axes.
                switch (Orientation)
                {
                    case AxisOrientation.Left:
                        context.DeviceContext.DrawLine(new Vector2(layoutWidth, 0), new Vector2(layoutWidth, layoutHeight), brush, 1);
                        break;
                    case AxisOrientation.Right:
                        context.DeviceContext.DrawLine(new Vector2(0, 0), new Vector2(0, layoutHeight), brush, 1);
                        break;
                    case AxisOrientation.Top:
                        context.DeviceContext.DrawLine(new Vector2(0, layoutHeight), new Vector2(layoutWidth, layoutHeight), brush, 1);
                        break;
                    case AxisOrientation.Bottom:
                        context.DeviceContext.DrawLine(new Vector2(0, 0), new Vector2(layoutWidth, 0), brush, 1);
                        break;
                }
            }

            // Vertical axes: labels and ticks are placed by their y position.
            if (Orientation == AxisOrientation.Left || Orientation == AxisOrientation.Right)
            {
                for (int i = -1; i < nc; i++)
                {
                    double val = d + Interval * i;
                    float pos = (float)model.GetScaled(val);
                    if (pos >= 0 && pos <= layoutHeight)
                    {
                        var textLayout = new TextLayout(textFactory, model.ValueToString(val), textFormat, layoutWidth, layoutHeight);
                        textLayout.TextAlignment = TextAlignment.Leading;
                        // The label is centred on its tick, then clamped inside the bounds. For
                        // example, a tick at y 3 with a 14 px label gives -4, which is raised to 0
                        // so the label is not clipped.
                        float labelPos = (float)(pos - textLayout.Metrics.Height / 2);
                        if (labelPos < 0) labelPos = 0;
                        if (labelPos > layoutHeight - textLayout.Metrics.Height) labelPos = layoutHeight - textLayout.Metrics.Height;
                        // Left-axis labels end 8 px before the plot-side edge; Right-axis labels
                        // start 8 px after the left edge.
                        if (ForegroundBrush != null)
                            context.DeviceContext.DrawTextLayout(new RawVector2(Orientation == AxisOrientation.Left ? layoutWidth - textLayout.Metrics.Width - 8 : 8, (float)labelPos),
                                textLayout, ForegroundBrush);
                        // The main tick is 5 px long and sits at the plot-side edge, from x =
                        // width-6 to width-1 on the left or 1 to 6 on the right.
                        if (MainStrokesBrush != null)
                            context.DeviceContext.DrawLine(new RawVector2(Orientation == AxisOrientation.Left ? layoutWidth - 6 : 1, pos),
                                new RawVector2(Orientation == AxisOrientation.Left ? layoutWidth - 1 : 6, (float)pos), mainStrokesBrush, (float)gridThickness);
                        textLayout.Dispose();
                    }
                    // Minor ticks are computed from pos even when the label itself was off-screen,
                    // so partial intervals at the edges still get ticks. The step equal to the
                    // start value d is excluded here.
                    if (ShowMinorLines && val != d && MinorStrokesBrush != null)
                    {
                        // Minor ticks are drawn only while the scaled interval length comes out
                        // positive.
                        float interv = (float)model.GetLenScaled(Interval);
                        if (interv > 0)
                        {
                            for (int j = 1; j <= MinorLineCount; j++)
                            {
                                // Offsets are even fractions of the scaled interval. For example,
                                // 50 px with 4 minor lines gives 10, 20, 30 and 40 px past the
                                // tick.
                                float minorPos = (float)(pos + (interv / (MinorLineCount + 1)) * j);
                                // Strict bounds, so a minor tick that lands exactly on an edge is
                                // dropped.
                                if (minorPos > 0 && minorPos < layoutHeight)
                                    context.DeviceContext.DrawLine(new RawVector2(Orientation == AxisOrientation.Left ? layoutWidth - 4 : 1, minorPos),
                                        new RawVector2(Orientation == AxisOrientation.Left ? layoutWidth - 1 : 4, minorPos), MinorStrokesBrush, (float)gridThickness);
                            }
                        }
                    }
                }
            }
            else
            {
                // Horizontal axes: the same sequence as above, with x and y exchanged.
                for (int i = -1; i < nc; i++)
                {
                    double val = d + Interval * i;
                    float pos = (float)model.GetScaled(val);
                    if (pos >= 0 && pos <= layoutWidth)
                    {
                        var textLayout = new TextLayout(textFactory, model.ValueToString(val), textFormat, layoutWidth, layoutHeight);
                        textLayout.TextAlignment = TextAlignment.Leading;
                        // The label is centred horizontally on the tick and clamped within the
                        // width, in the same way as the vertical case.
                        float labelPos = pos - textLayout.Metrics.Width / 2;
                        if (labelPos < 0) labelPos = 0;
                        if (labelPos > layoutWidth - textLayout.Metrics.Width) labelPos = layoutWidth - textLayout.Metrics.Width;
                        // Top-axis labels sit 8 px above the bottom edge; Bottom-axis labels sit 8
                        // px below the top edge, leaving room for the ticks.
                        if (ForegroundBrush != null)
                            context.DeviceContext.DrawTextLayout(new RawVector2((float)labelPos, Orientation == AxisOrientation.Top ? layoutHeight - 8 - textLayout.Metrics.Height : 8),
                                textLayout, ForegroundBrush);
                        if (MainStrokesBrush != null)
                            context.DeviceContext.DrawLine(new RawVector2(pos, Orientation == AxisOrientation.Top ? layoutHeight - 6 : 1),
                                new RawVector2(pos, Orientation == AxisOrientation.Top ? layoutHeight - 1 : 6), mainStrokesBrush, (float)gridThickness);
                        textLayout.Dispose();
                    }
                    // Unlike the vertical branch, this branch also draws minor ticks after the
                    // start value d.
                    if (ShowMinorLines && MinorStrokesBrush != null)
                    {
                        float interv = (float)model.GetLenScaled(Interval);
                        if (interv > 0)
                        {
                            for (int j = 1; j <= MinorLineCount; j++)
                            {
                                float minorPos = (float)(pos + (interv / (MinorLineCount + 1)) * j);
                                if (minorPos > 0 && minorPos < layoutWidth)
                                    context.DeviceContext.DrawLine(new RawVector2(minorPos, Orientation == AxisOrientation.Top ? layoutHeight - 4 : 1),
                                        new RawVector2(minorPos, Orientation == AxisOrientation.Top ? layoutHeight - 1 : 4), MinorStrokesBrush, (float)gridThickness);
                            }
                        }
                    }
                }
            }
        }
    }
}
