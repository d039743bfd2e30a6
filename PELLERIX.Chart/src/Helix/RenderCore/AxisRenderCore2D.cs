/*
 * Renders one axis strip, driven by the Axis model it is built with: background fill, caption,
 * optional base line, labeled major ticks and minor ticks. Tick values come from this core's own
 * Minimum, Maximum and Interval, while pixel positions and label text come from the model's
 * GetScaled, GetLenScaled and ValueToString, so both sets of values must agree for labels to sit
 * on the matching ticks. Every setter goes through SetAffectsRender, so a change requests a
 * redraw. Left/Right axes lay ticks along the height, Top/Bottom along the width.
 */
using HelixToolkit.Wpf.SharpDX.Core2D;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.Mathematics.Interop;
using System;
using Brush = SharpDX.Direct2D1.Brush;
using FontWeight = SharpDX.DirectWrite.FontWeight;
using FontStyle = SharpDX.DirectWrite.FontStyle;
using TextAlignment = SharpDX.DirectWrite.TextAlignment;
using FlowDirection = SharpDX.DirectWrite.FlowDirection;

namespace PELLERIX.Chart.Helix.RenderCore
{
    public class AxisRenderCore2D : TextRenderCore2DBase
    {
        /// <summary>
        /// Axis that maps values to pixels and formats labels; its ParentGraph is read on every
        /// render for the base line, so it must be set by the first draw.
        /// </summary>
        private Axis model;
        private string _caption;
        private bool _showMinorLines = true;
        /// <summary>
        /// Number of minor ticks between two major ticks; 4 splits each interval into five equal
        /// parts.
        /// </summary>
        private int _minorLineCount = 4;
        private AxisOrientation _orientation;
        private double _minimum;
        private double _maximum = 100;
        private double _interval = 10;
        private Brush mainStrokesBrush;
        private Brush minorStrokesBrush;
        private string valueStringFormat = "F0";
        private double gridThickness = 1;


        /// <summary>
        /// The axis is stored as given; nothing is checked until OnRender dereferences it.
        /// </summary>
        public AxisRenderCore2D(Axis p)
        {
            this.model = p;
        }

        public string Caption
        {
            get { return _caption; }
            set { SetAffectsRender(ref _caption, value); }
        }

        public bool ShowMinorLines 
        { 
            get { return _showMinorLines; }
            set { SetAffectsRender(ref _showMinorLines, value); }
        }

        public int MinorLineCount
        {
            get { return _minorLineCount; }
            set { SetAffectsRender(ref _minorLineCount, value); }
        }

        public AxisOrientation Orientation
        {
            get { return _orientation; }
            set { SetAffectsRender(ref _orientation, value); }
        }

        public double Minimum
        {
            get { return _minimum; }
            set { SetAffectsRender(ref _minimum, value); }
        }

        public double Maximum
        {
            get { return _maximum; }
            set { SetAffectsRender(ref _maximum, value); }
        }

        public double Interval
        {
            get { return _interval; }
            set { SetAffectsRender(ref _interval, value); }
        }

        public Brush MainStrokesBrush
        {
            get
            {
                return mainStrokesBrush;
            }
            set
            {
                // The previous brush is kept so that, only when SetAffectsRender reports an actual
                // change, it can be disposed and the new brush handed to Collect for release with
                // the core; assigning the same brush again does neither.
                var old = mainStrokesBrush;
                if (SetAffectsRender(ref mainStrokesBrush, value))
                {
                    RemoveAndDispose(ref old);
                    Collect(value);
                }
            }
        }

        public Brush MinorStrokesBrush
        {
            get
            {
                return minorStrokesBrush;
            }
            set
            {
                // Same ownership rule as MainStrokesBrush: a replaced brush is disposed and the
                // new one is collected.
                var old = minorStrokesBrush;
                if (SetAffectsRender(ref minorStrokesBrush, value))
                {
                    RemoveAndDispose(ref old);
                    Collect(value);
                }
            }
        }

        public string ValueStringFormat
        {
            get
            {
                return valueStringFormat;
            }
            set
            {
                SetAffectsRender(ref valueStringFormat, value);                
            }
        }

        public double GridThickness
        {
            get
            {
                return gridThickness;
            }
            set
            {
                SetAffectsRender(ref gridThickness, value);
            }
        }

        protected override void OnRender(RenderContext2D context)
        {
            // The background fill covers the whole layout area first, so text and ticks draw over
            // it.
            if (FillBrush!=null)
            {
                context.DeviceContext.FillRectangle(LayoutBound, FillBrush);
            }
            // Called before any TextLayout below is built from textFormat.
            UpdateFontFormat();
            if (!string.IsNullOrEmpty(Caption) && ForegroundBrush != null)
            {
                TextLayout caption = null;
                switch (Orientation)
                {
                    case AxisOrientation.Left:
                        // For side axes the layout's maximum width is the area's height, because
                        // the caption is rotated to run along it.
                        caption = new TextLayout(textFactory, Caption, textFormat, LayoutBound.Height, LayoutBound.Width);
                        caption.TextAlignment = TextAlignment.Leading;
                        var tt1 = context.DeviceContext.Transform;
                        // After the -90 degree rotation the text runs upward from the origin, so
                        // starting it at (Height + text width) / 2 centers it: Height 200 and text
                        // width 60 start it at y 130 and end it at 70, centered on 100.
                        var mt1 = SharpDX.Matrix3x2.Translation(0, (LayoutBound.Height + caption.Metrics.Width) / 2f);
                        var rt1 = SharpDX.Matrix3x2.Rotation((float)(-Math.PI / 2f)) * mt1;
                        // The saved transform is restored right after drawing so the rotation does
                        // not affect the tick labels and lines drawn later.
                        context.DeviceContext.Transform = rt1;
                        context.DeviceContext.DrawTextLayout(new RawVector2(0, 0), caption, ForegroundBrush);
                        context.DeviceContext.Transform = tt1;
                        break;
                    case AxisOrientation.Right:
                        caption = new TextLayout(textFactory, Caption, textFormat, LayoutBound.Height, LayoutBound.Width);
                        caption.TextAlignment = TextAlignment.Leading;
                        var tt2 = context.DeviceContext.Transform;
                        // Same rotation as the left caption, but shifted right by the text's line
                        // height so the rotated text ends at LayoutBound.Right.
                        var mt2 = SharpDX.Matrix3x2.Translation(LayoutBound.Right - caption.Metrics.Height, (LayoutBound.Height + caption.Metrics.Width) / 2f);
                        var rt2 = SharpDX.Matrix3x2.Rotation((float)(-Math.PI / 2f)) * mt2;
                        context.DeviceContext.Transform = rt2;
                        context.DeviceContext.DrawTextLayout(new RawVector2(0, 0), caption, ForegroundBrush);
                        context.DeviceContext.Transform = tt2;
                        break;
                    case AxisOrientation.Top:
                        caption = new TextLayout(textFactory, Caption, textFormat, LayoutBound.Width, LayoutBound.Height);
                        caption.TextAlignment = TextAlignment.Center;
                        // The top caption sits at the top-left of the area and is centered across
                        // its width.
                        context.DeviceContext.DrawTextLayout(LayoutBound.TopLeft, caption, ForegroundBrush);
                        break;
                    case AxisOrientation.Bottom:
                        caption = new TextLayout(textFactory, Caption, textFormat, LayoutBound.Width, LayoutBound.Height);
                        caption.TextAlignment = TextAlignment.Center;
                        // The bottom caption is placed one text height above the bottom edge.
                        context.DeviceContext.DrawTextLayout(new RawVector2(LayoutBound.Left, LayoutBound.Bottom - caption.Metrics.Height), caption, ForegroundBrush);
                        break;
                }

                // The caption layout is created on each render and disposed here once drawn.
                caption.Dispose();
            }

            // Same tick enumeration as the grid: Minimum 0, Maximum 100 and Interval 10 give 12
            // passes for i = -1..11, values -10..110; values outside the area are filtered per
            // tick.
            var gridLineCount = (int)((Maximum - Minimum) / Interval) + 2;

            // The first value is snapped to the nearest Interval multiple; Minimum 7 and Interval
            // 10 give sv = 10, with i = -1 reaching 0.
            var sv = Math.Round(Minimum / Interval, 0) * Interval;

            var cw = LayoutBound.Width;
            var ch = LayoutBound.Height;

            // The one-pixel base line is drawn on a single edge chosen by orientation: x = cw for
            // Left, x = 0 for Right, y = ch for Top, y = 0 for Bottom.
            if (model.ParentGraph.BaseLines && model.ParentGraph.D2DBaseLineBrush != null)
            {
                var baseLineBrush = model.ParentGraph.D2DBaseLineBrush;
                switch (Orientation)
                {
                    case AxisOrientation.Left:
                        context.DeviceContext.DrawLine(new RawVector2(cw, 0), new RawVector2(cw, ch), baseLineBrush, 1);
                        break;
                    case AxisOrientation.Right:
                        context.DeviceContext.DrawLine(new RawVector2(0, 0), new RawVector2(0, ch), baseLineBrush, 1);
                        break;
                    case AxisOrientation.Top:
                        context.DeviceContext.DrawLine(new RawVector2(0, ch), new RawVector2(cw, ch), baseLineBrush, 1);
                        break;
                    case AxisOrientation.Bottom:
                        context.DeviceContext.DrawLine(new RawVector2(0, 0), new RawVector2(cw, 0), baseLineBrush, 1);
                        break;
                }
            }

            if (Orientation == AxisOrientation.Left || Orientation == AxisOrientation.Right)
            {
                for (int i = -1; i < gridLineCount; i++)
                {
                    double value = sv + Interval * i;
                    float v = (float) model.GetScaled(value);
                    // Only ticks within [0, ch] get a label and a major tick; the minor ticks
                    // below are handled even when this test fails.
                    if (v >= 0 && v <= ch)
                    {
                        var tl = new TextLayout(textFactory, model.ValueToString(value), textFormat, cw, ch)
                        {
                            TextAlignment = TextAlignment.Leading
                        };
                        // The label is centered on the tick and then clamped into the area: with
                        // ch 200, text height 14 and v 3, adj is -4 and becomes 0; with v 198 it
                        // becomes 186.
                        float adj = v - tl.Metrics.Height/2;
                        if (adj < 0)
                        {
                            adj = 0;
                        }
                        if (adj > ch - tl.Metrics.Height)
                        {
                            adj = ch - tl.Metrics.Height;
                        }
                        if (ForegroundBrush != null)
                        {
                            // Labels keep an 8-pixel gap from the tick edge: they end at cw - 8
                            // for Left axes and start at x = 8 for Right axes.
                            context.DeviceContext.DrawTextLayout(
                                new RawVector2(Orientation == AxisOrientation.Left ? cw - tl.Metrics.Width - 8 : 8, (float)adj), tl, ForegroundBrush);
                        }
                        if (MainStrokesBrush != null)
                        {
                            // Major ticks span cw-6..cw-1 for Left and 1..6 for Right, drawn with
                            // gridThickness.
                            context.DeviceContext.DrawLine(
                                new RawVector2(Orientation == AxisOrientation.Left ? cw - 6 : 1, (float)v),
                                new RawVector2(Orientation == AxisOrientation.Left ? cw - 1 : 6, (float)v),
                                mainStrokesBrush, (float) gridThickness);
                        }
                        // Each label layout is disposed right after use, since a new one is built
                        // for every visible tick.
                        tl.Dispose();
                    }

                    // On side axes, minor ticks are skipped after the first value sv and drawn
                    // after every other value, whether or not its major tick was visible.
                    if (ShowMinorLines && value != sv)
                    {
                        if (MinorStrokesBrush != null)
                        {
                            // Pixel length of one Interval; minor ticks split it into
                            // MinorLineCount + 1 equal steps, so d 50 with 4 minor ticks gives
                            // offsets 10, 20, 30 and 40 from v.
                            float d = (float)model.GetLenScaled(Interval);

                            // A zero or negative length draws no minor ticks.
                            if (d > 0)
                            {
                                for (int mi = 1; mi <= MinorLineCount; mi++)
                                {
                                    float vm = v + d/(MinorLineCount + 1)*mi;
                                    // Minor ticks must lie strictly inside the area, while major
                                    // ticks also accept the edges.
                                    if (vm > 0 && vm < ch)
                                    {
                                        // Minor ticks span cw-4..cw-1 or 1..4, shorter than the
                                        // major ticks.
                                        context.DeviceContext.DrawLine(
                                            new RawVector2(Orientation == AxisOrientation.Left ? cw - 4 : 1, vm),
                                            new RawVector2(Orientation == AxisOrientation.Left ? cw - 1 : 4, vm),
                                            MinorStrokesBrush, (float) gridThickness);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (Orientation == AxisOrientation.Top || Orientation == AxisOrientation.Bottom)
            {
                for (int i = -1; i < gridLineCount; i++)
                {
                    double value = sv + (Interval)*i;
                    float v = (float)model.GetScaled(value);
                    if (v >= 0 && v <= cw)
                    {
                        var tl = new TextLayout(textFactory, model.ValueToString(value), textFormat, cw, ch)
                        {
                            TextAlignment = TextAlignment.Leading
                        };
                        // Horizontal labels are centered on the tick and clamped the same way:
                        // with cw 400, text width 30 and v 395, adj 380 becomes 370.
                        float adj = v - tl.Metrics.Width/2;
                        if (adj < 0)
                        {
                            adj = 0;
                        }
                        if (adj > cw - tl.Metrics.Width)
                        {
                            adj = cw - tl.Metrics.Width;
                        }
                        if (ForegroundBrush != null)
                        {
                            // Top-axis labels end 8 pixels above the bottom edge; Bottom-axis
                            // labels start 8 pixels below the top.
                            context.DeviceContext.DrawTextLayout(new RawVector2((float) adj,
                                Orientation == AxisOrientation.Top ? ch - 8 - tl.Metrics.Height : 8), tl, ForegroundBrush);
                        }
                        if (MainStrokesBrush != null)
                        {
                            // Major ticks span ch-6..ch-1 for Top and 1..6 for Bottom.
                            context.DeviceContext.DrawLine(
                                new RawVector2(v, (Orientation == AxisOrientation.Top ? ch - 6 : 1)), new RawVector2(v,
                                    Orientation == AxisOrientation.Top ? ch - 1 : 6), mainStrokesBrush, (float) gridThickness);
                        }
                        tl.Dispose();
                    }

                    // Unlike the side-axis branch, horizontal axes also draw minor ticks after the
                    // first value sv.
                    if (ShowMinorLines)
                    {
                        if (MinorStrokesBrush != null)
                        {
                            float d = (float)model.GetLenScaled(Interval);
                            
                            if (d > 0)
                            {
                                for (int mi = 1; mi <= MinorLineCount; mi++)
                                {
                                    float vm = v + d / (MinorLineCount + 1) * mi;
                                    if (vm > 0 && vm < cw)
                                    {
                                        context.DeviceContext.DrawLine(
                                            new RawVector2(vm,
                                                (Orientation == AxisOrientation.Top ? ch - 4 : 1)),
                                            new RawVector2(vm, Orientation == AxisOrientation.Top ? ch - 1 : 4),
                                            MinorStrokesBrush, (float) gridThickness);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
