/*
 * Draws the background grid lines for each axis of the parent graph that has ShowGrid set and is
 * Visible. For each such axis it steps through values at Interval spacing, starting near Minimum,
 * and maps each value to a pixel position with GetScaled. Left and Right axes get full-width
 * horizontal lines, and Top and Bottom axes get full-height vertical lines; positions outside the
 * layout bounds are skipped. Values that are multiples of MainInterval are drawn solid with the
 * main-interval brush, and all other values are drawn dashed with the grid brush. Nothing is drawn
 * until ParentGraph is assigned.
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
    public class AxisGridRenderCore2D : ShapeRenderCore2DBase
    {
        #region members
        private Graph _parentGraph;
        /// <summary>
        /// Dashed stroke style, created on the first render from the device context's factory,
        /// passed to Collect, and reused by every later pass.
        /// </summary>
        private StrokeStyle _strokeStyle;
        #endregion

        #region properties
        public Graph ParentGraph { get => _parentGraph; set => _parentGraph = value; }
        #endregion

        /// <summary>
        /// Called when [render].
        /// </summary>
        protected override void OnRender(RenderContext2D context)
        {
            if (_parentGraph == null)
                return;
            float layoutWidth = this.LayoutBound.Width;
            float layoutHeight = this.LayoutBound.Height;

            // The stroke style can only be built here because it needs the factory from the render
            // context.
            if (_strokeStyle == null)
                _strokeStyle = this.Collect(new StrokeStyle(context.DeviceContext.Factory, new StrokeStyleProperties
                {
                    DashCap = CapStyle.Flat,
                    StartCap = CapStyle.Flat,
                    EndCap = CapStyle.Flat,
                    DashOffset = 0.0f,
                    LineJoin = LineJoin.Bevel,
                    MiterLimit = 1.0f,
                    DashStyle = SharpDX.Direct2D1.DashStyle.Dash
                }));

            foreach (var pi in _parentGraph.Axes)
            {
                if (pi.ShowGrid && pi.Visibility == System.Windows.Visibility.Visible)
                {
                    var axisGridBrush = pi.D2DGridBrush;
                    var axisMainIntBrush = pi.D2DMainIntervalBrush;
                    // Step count. For example, Minimum 0, Maximum 100 and Interval 10 give 12, so
                    // i runs from -1 to 11 over values -10 to 110, extending one step past each
                    // end; the position test below drops whatever lands off-screen.
                    int nc = (int)((pi.Maximum - pi.Minimum) / pi.Interval) + 2;
                    // Start value is Minimum rounded to the nearest Interval multiple. For
                    // example, Minimum 17 with Interval 10 rounds 1.7 to 2 and gives 20, and the i
                    // = -1 step then reaches 10, below the minimum.
                    double d = Math.Round(pi.Minimum / pi.Interval, 0) * pi.Interval;
                    // Vertical axes place values along the height, so each grid line is horizontal
                    // and spans the full layout width.
                    if (pi.Orientation == AxisOrientation.Left || pi.Orientation == AxisOrientation.Right)
                    {
                        for (int i = -1; i < nc; i++)
                        {
                            double val = d + pi.Interval * i;
                            float pos = (float)pi.GetScaled(val);
                            // Both ends of the range are inclusive, so a value that maps exactly
                            // onto the top or bottom edge still gets a line.
                            if (pos >= 0 && pos <= layoutHeight)
                            {
                                // Main interval test compares values scaled by 1000 as integers,
                                // so it works to three decimals; e.g. value 20 with main interval
                                // 10 gives 20000 % 10000 = 0. MainInterval is scaled by 1000 before
                                // truncation to int as well.
                                if (pi.ShowMainInterval && axisMainIntBrush != null && ((int)(val * 1000) % (int)(pi.MainInterval * 1000)) == 0)
                                    context.DeviceContext.DrawLine(new RawVector2(0, (float)pos), new RawVector2(layoutWidth, (float)pos), axisMainIntBrush, (float)pi.GridThickness);
                                else if (axisGridBrush != null)
                                    context.DeviceContext.DrawLine(new Vector2(0, (float)pos), new Vector2(layoutWidth, (float)pos), axisGridBrush, (float)pi.GridThickness, _strokeStyle);
                            }
                        }
                    }
                    else
                    {
                        // Horizontal axes mirror the branch above: positions run along the width
                        // and each line spans the full height.
                        for (int i = -1; i < nc; i++)
                        {
                            double val = d + pi.Interval * i;
                            float pos = (float)pi.GetScaled(val);
                            // Positions beyond the width in either direction are skipped.
                            if (pos >= 0 && pos <= layoutWidth)
                            {
                                // Uses the same three-decimal main-interval test as the vertical
                                // branch.
                                if (pi.ShowMainInterval && axisMainIntBrush != null && (int)(val * 1000) % (int)(pi.MainInterval * 1000) == 0)
                                    context.DeviceContext.DrawLine(new RawVector2((float)pos, 0), new RawVector2((float)pos, layoutHeight), axisMainIntBrush, (float)pi.GridThickness);
                                else if (axisGridBrush != null)
                                    context.DeviceContext.DrawLine(new Vector2((float)pos, 0), new Vector2((float)pos, layoutHeight), axisGridBrush, (float)pi.GridThickness, _strokeStyle);
                            }
                        }
                    }
                }
            }
        }
    }

}
