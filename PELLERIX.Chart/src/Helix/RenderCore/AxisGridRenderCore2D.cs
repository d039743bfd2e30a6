/*
 * Draws background grid lines for every axis of a parent Graph across this core's layout area, so
 * one core serves all axes of the graph. OnRender returns at once until ParentGraph is set and
 * creates a dashed stroke style on the first render. For each visible axis with ShowGrid, it walks
 * the tick values, maps each to pixels with the axis's GetScaled, and draws a full-width line for
 * Left/Right axes or a full-height line for Top/Bottom axes. Ticks that fall on a MainInterval
 * multiple get a solid line in the main-interval brush; the others are dashed in the grid brush.
 */
using System;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Core2D;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using Brush = SharpDX.Direct2D1.Brush;
using Factory = SharpDX.DirectWrite.Factory;
using FillMode = SharpDX.Direct2D1.FillMode;
using FontStyle = SharpDX.DirectWrite.FontStyle;
using FontWeight = SharpDX.DirectWrite.FontWeight;
using LineSegment = HelixToolkit.Wpf.SharpDX.Core2D.LineSegment;
using TextAlignment = SharpDX.DirectWrite.TextAlignment;
using Visibility = System.Windows.Visibility;

namespace PELLERIX.Chart.Helix.RenderCore
{
    public class AxisGridRenderCore2D : ShapeRenderCore2DBase
    {
        /// <summary>
        /// Graph whose Axes are iterated; nothing is drawn while it is null.
        /// </summary>
        private Graph _parentGraph;
        private StrokeStyle _strokeStyle;

        public Graph ParentGraph
        {
            get { return _parentGraph;  }
            set { _parentGraph = value; }
        }

        protected override void OnRender(RenderContext2D context)
        {         
            if (_parentGraph == null)
            {
                return;
            }
                        
            var cw = LayoutBound.Width;
            var ch = LayoutBound.Height;

            // Built once from the device context's factory and registered with Collect so it is
            // released along with the core's other resources; the custom dash array is empty
            // because DashStyle.Dash supplies the pattern.
            if (_strokeStyle == null)
            {
                _strokeStyle = Collect(new StrokeStyle(context.DeviceContext.Factory, new StrokeStyleProperties()
                {
                    DashCap = CapStyle.Flat,
                    StartCap = CapStyle.Flat,
                    EndCap = CapStyle.Flat,
                    DashOffset = 0,
                    LineJoin = LineJoin.Bevel,
                    MiterLimit = 1,
                    DashStyle = DashStyle.Dash
                }, new float[0]));
            }

            foreach (var axis in _parentGraph.Axes)
            {
                if (!axis.ShowGrid || axis.Visibility != Visibility.Visible)
                {
                    continue;
                }

                var gridBrush = axis.D2DGridBrush;
                var mainIntervalBrush = axis.D2DMainIntervalBrush;

                // Two extra values beyond the range, plus starting at i = -1, cover ticks just
                // outside Minimum and Maximum. Example: Minimum 0, Maximum 100 and Interval 10
                // give 12, so i runs -1..11 and values run -10..110; any that map outside the area
                // are skipped below.
                var gridLineCount = (int)((axis.Maximum - axis.Minimum) / axis.Interval) + 2;
                // The first tick is snapped to the nearest Interval multiple: Minimum 7 and
                // Interval 10 give Math.Round(0.7) = 1, so sv = 10, and i = -1 yields the tick at
                // 0.
                var sv = Math.Round(axis.Minimum / axis.Interval, 0) * axis.Interval;

                if (axis.Orientation == AxisOrientation.Left || axis.Orientation == AxisOrientation.Right)
                {
                    for (int i = -1; i < gridLineCount; i++)
                    {
                        double value = sv + axis.Interval * i;
                        float v = (float) axis.GetScaled(value);
                        // Skip values that land outside the layout height, including the extra
                        // ticks at either end.
                        if (v < 0 || v > ch)
                        {
                            continue;
                        }

                        // Values are scaled by 1000 and rounded so fractional steps compare as
                        // whole numbers: value 1.5 with MainInterval 0.5 gives 1500 % 500 = 0, a
                        // main line; value 1.2 gives 200, a dashed grid line.
                        if (axis.ShowMainInterval && mainIntervalBrush != null && (long) Math.Round(value*1000) % (long) Math.Round(axis.MainInterval*1000) == 0)
                        {
                            // Main-interval lines are drawn solid, without the dashed stroke
                            // style.
                            context.DeviceContext.DrawLine(new RawVector2(0, v), new RawVector2(cw, v), mainIntervalBrush,(float) axis.GridThickness);
                        }
                        else if (gridBrush != null)
                        {
                            context.DeviceContext.DrawLine(new RawVector2(0, v), new RawVector2(cw, v), gridBrush, (float)axis.GridThickness, _strokeStyle);
                        }
                    }
                }
                else if (axis.Orientation == AxisOrientation.Top || axis.Orientation == AxisOrientation.Bottom)
                {
                    for (int i = -1; i < gridLineCount; i++)
                    {
                        double value = sv + axis.Interval * i;
                        float v = (float) axis.GetScaled(value);
                        // Horizontal axes compare against the layout width, since their ticks run
                        // across it.
                        if (v < 0 || v > cw)
                        {
                            continue;
                        }

                        
                        if (axis.ShowMainInterval && mainIntervalBrush != null && (long) Math.Round(value*1000) % (long) Math.Round(axis.MainInterval*1000) == 0)
                        {
                            context.DeviceContext.DrawLine(new RawVector2(v, 0), new RawVector2(v, ch), mainIntervalBrush,
                                (float) axis.GridThickness);
                        }
                        else if (gridBrush != null)
                        {
                            context.DeviceContext.DrawLine(new RawVector2(v, 0), new RawVector2(v, ch), gridBrush, (float) axis.GridThickness, _strokeStyle);
                        }
                    }
                }
            }
        }
    }
}
