/*
 * Builds the 2D scene node for a chart axis and forwards its settings to an AxisRenderCore2D. The
 * node keeps the Axis model and passes it to the render core it creates. It forwards caption,
 * orientation, range, interval, brushes, label format and grid thickness to that core. MeasureAxis
 * works out the room the axis needs. For vertical axes this is the widest on-screen tick label
 * plus caption and margins. For horizontal axes it is one or two text lines plus margins. Hit
 * testing always reports no hit.
 */
using System;
using HelixToolkit.Wpf.SharpDX.Core2D;
using PELLERIX.Chart.Helix.RenderCore;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Direct2D1.Effects;
using SharpDX.DirectWrite;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using HelixToolkit.Wpf.SharpDX;

namespace PELLERIX.Chart.Helix.SceneNode
{
    public class AxisSceneNode2D : TextSceneNode2DBase
    {

        /// <summary>
        /// The Axis model given at construction is handed to the render core. MeasureAxis also uses
        /// it to scale values, format labels and read the parent graph.
        /// </summary>
        private  Axis model;

        public AxisSceneNode2D(Axis p)
        {
            model = p;
        }

        /// <summary>
        /// Only Caption invalidates measure, because it changes the space MeasureAxis reserves; the
        /// other setters just update the core.
        /// </summary>
        public string Caption { get { return AxisRenderCore.Caption; } set { AxisRenderCore.Caption = value; InvalidateMeasure(); } }
        public bool ShowMinorLines { get { return AxisRenderCore.ShowMinorLines; } set { AxisRenderCore.ShowMinorLines = value; } }
        public int MinorLineCount { get { return AxisRenderCore.MinorLineCount; } set { AxisRenderCore.MinorLineCount = value; } }
        public AxisOrientation Orientation { get { return AxisRenderCore.Orientation; } set { AxisRenderCore.Orientation = value; } }
        public double Minimum { get { return AxisRenderCore.Minimum;} set { AxisRenderCore.Minimum = value; } }
        public double Maximum { get { return AxisRenderCore.Maximum; } set { AxisRenderCore.Maximum = value; } }
        public double Interval { get { return AxisRenderCore.Interval; } set { AxisRenderCore.Interval = value; } }
        public Brush MainStrokeBrush { get { return AxisRenderCore.MainStrokesBrush; } set { AxisRenderCore.MainStrokesBrush = value; } }
        public Brush MinorStrokeBrush { get { return AxisRenderCore.MinorStrokesBrush; } set { AxisRenderCore.MinorStrokesBrush = value; } }
        public string ValueStringFormat { get { return AxisRenderCore.ValueStringFormat; } set { AxisRenderCore.ValueStringFormat = value; } }
        public double GridThickness { get { return AxisRenderCore.GridThickness; } set { AxisRenderCore.GridThickness = value; } }

        /// <summary>
        /// Returns null when RenderCore is not an AxisRenderCore2D.
        /// </summary>
        private AxisRenderCore2D AxisRenderCore
        {
            get
            {
                return (RenderCore as AxisRenderCore2D);
            }
        }

        /// <summary>
        /// Creates the shape render core.
        /// </summary>
        /// <returns>
        /// The shape render core.
        /// </returns>
        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new AxisRenderCore2D(model);
        }

        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }
        public Size2F MeasureAxis(Size2F availableSize)
        {
            Size2F dataSize = availableSize;
            switch (Orientation)
            {
                case AxisOrientation.Left:
                case AxisOrientation.Right:
                    {
                        double maxDimension = 0;
                        // Counts the ticks to try, plus two extra. For example, Minimum 0, Maximum
                        // 10 and Interval 2 give 5 + 2 = 7, so the loop runs i from -1 to 6, which
                        // is eight values.
                        int numValues = (int)((Maximum - Minimum) / Interval) + 2;
                        // Snaps the first tick to the nearest multiple of Interval. For example,
                        // Minimum 3.4 and Interval 2 give round(1.7) = 2, so first is 4, and i =
                        // -1 adds the tick at 2 below it. Math.Round rounds halves to even here.
                        double first = (Math.Round(Minimum / Interval, 0)) * Interval;
                        for (int i = -1; i < numValues; i++)
                        {
                            double x = first + Interval * i;
                            double xs = model.GetScaled(x);
                            // Only ticks whose scaled position lies within the available height
                            // count toward the label width.
                            if (xs >= 0 && xs <= availableSize.Height)
                            {
                                Size2F size = AxisRenderCore.TextSize(model.ValueToString(x), dataSize);
                                if (size.Width > maxDimension)
                                {
                                    maxDimension = size.Width;
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(Caption))
                        {
                            Size2F size = AxisRenderCore.TextSize(Caption, dataSize);
                            // The caption's height plus a 5-unit gap is added to the width
                            // computed from the labels.
                            maxDimension += size.Height + 5;
                        }
                        // The final width is the widest label plus the caption part, plus a 7-unit
                        // margin, plus 1 when the parent graph draws base lines. The height stays
                        // at the available height.
                        dataSize = new Size2F((float)maxDimension + 7 + (model.ParentGraph.BaseLines ? 1 : 0), availableSize.Height);
                        break;
                    }
                case AxisOrientation.Bottom:
                case AxisOrientation.Top:
                    {
                        // A sample string gives the line height. The axis height is one label
                        // line, plus a second line when a caption is set, plus 7, plus 1 with base
                        // lines. The width stays as available.
                        Size2F size = AxisRenderCore.TextSize("TEXT", dataSize);
                        dataSize.Height = (!string.IsNullOrEmpty(Caption) ? size.Height : 0) + size.Height + 7 + (model.ParentGraph.BaseLines ? 1 : 0);
                        break;
                    }
            }
            // Any other orientation returns availableSize unchanged.
            return dataSize;
        }
    }
}
