/*
 * Draws every marker of a PositionMarkers collection as a vertical marker on a 2D chart with
 * Direct2D. Each item supplies its own position, bitmap and caption. The renderer supplies the
 * shared orientation, relative series, x-axis and the brushes from TextRenderCore2DBase. OnRender
 * walks the markers in order. Markers well outside the visible axis range are skipped, and each
 * remaining one is drawn with a pointer triangle, a bottom triangle, a connecting line, an
 * optional bitmap and an optional rotated caption.
 */
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.Mathematics.Interop;
using System;
using PELLERIX.Chart.DX.Model.Scene2D;
using Orientation = PELLERIX.Chart.DX.Model.Scene2D.Orientation;

namespace PELLERIX.Chart.DX.Core2D.Chart
{
    public class PositionMarkersRenderCore2D : TextRenderCore2DBase
    {
        /// <summary>
        /// Source of the marker items and of the x-axis used for culling and scaling.
        /// </summary>
        private PositionMarkers model;

        private Series relativeSeries;
        private Orientation orientation;

        public PositionMarkersRenderCore2D(PositionMarkers m)
        {
            model = m;
        }

        public Series RelativeSeries
        {
            // Series whose height at each marker position sets where the marker tip sits. Changing
            // it triggers a redraw through SetAffectsRender.
            set { SetAffectsRender(ref relativeSeries, value); }
            get { return relativeSeries; }
        }

        public Orientation Orientation
        {
            set { SetAffectsRender(ref orientation, value); }
            get { return orientation; }
        }

        protected override void OnRender(RenderContext2D context)
        {
            // Nothing is drawn unless orientation is vertical, the model has an x-axis and the
            // renderer is not disposed.
            if (orientation == Orientation.Vertical && model.XAxis != null
                && !IsDisposed)
            {
                foreach (PositionMarkersItem mi in model.Markers)
                {
                    // Every item's flag is cleared, including items culled by the range test
                    // below.
                    mi.PositionHasChanged = false;
                    double position = mi.Position;
                    // Keeps markers within one axis interval beyond either end, both bounds
                    // exclusive. With Minimum 0, Maximum 100 and Interval 10, positions from -9.9
                    // to 109.9 are drawn, while -10 and 110 are skipped.
                    if ((position > model.XAxis.Minimum - model.XAxis.Interval)
                        && (position < model.XAxis.Maximum + model.XAxis.Interval))
                    {
                        // Stays 0 without a relative series or when it is neither a LineSeries nor
                        // a MultiBarSeries, so the tip is drawn at the top of the layout.
                        float yvalue = 0;
                        if (relativeSeries != null )
                        {
                            if (relativeSeries is LineSeries)
                                yvalue = (float)(relativeSeries as LineSeries).GetHeightAt(position);
                            else if (relativeSeries is MultiBarSeries)
                                yvalue = (float)(relativeSeries as MultiBarSeries).getHeightAt(position);
                        }
                        // Fixed at zero here, so the offsets do not move collection markers.
                        float xoffset = 0;
                        float yoffset = 0;
                        // Pixel x of this marker from the axis scale. All shapes for the item are
                        // centred on it.
                        float xvalue = (float)model.XAxis.GetScaled(position);
                        if (StrokeBrush != null && StrokeWidth > 0 && !StrokeBrush.IsDisposed)
                        {
                            // Downward triangle 8 px wide and tall with its tip on the series
                            // point. At (100,50) its corners are (96,42), (100,50) and (104,42).
                            Figure fig1 = new Figure(new Vector2(xoffset + xvalue - 4, yoffset + yvalue - 8), true, true);
                            fig1.AddSegment(new LineSegment(new Vector2(xoffset + xvalue, yoffset + yvalue)), true, true);
                            fig1.AddSegment(new LineSegment(new Vector2(xoffset + xvalue + 4, yoffset + yvalue - 8)), true, true);
                            fig1.AddSegment(new LineSegment(new Vector2(xoffset + xvalue - 4, yoffset + yvalue - 8)), true, true);

                            // Upward triangle of the same size resting on the layout bottom edge.
                            Figure fig2 = new Figure(new Vector2(xoffset + xvalue - 4, yoffset + LayoutBound.Height), true, true);
                            fig2.AddSegment(new LineSegment(new Vector2(xoffset + xvalue, yoffset + LayoutBound.Height - 8)), true, true);
                            fig2.AddSegment(new LineSegment(new Vector2(xoffset + xvalue + 4, yoffset + LayoutBound.Height)), true, true);
                            fig2.AddSegment(new LineSegment(new Vector2(xoffset + xvalue - 4, yoffset + LayoutBound.Height)), true, true);

                            PathGeometry pathGeometry = null;
                            try
                            {
                                // A new geometry is built, filled and disposed for each triangle
                                // of each marker.
                                pathGeometry = new PathGeometry(context.DeviceResources.Factory2D);
                                using (GeometrySink geoSink = pathGeometry.Open())
                                {
                                    geoSink.SetFillMode(FillMode.Winding);
                                    fig1.Create(geoSink);
                                    geoSink.Close();
                                }
                                context.DeviceContext.FillGeometry(pathGeometry, StrokeBrush);
                            }
                            catch (Exception ex0) { }
                            finally
                            {
                                if (pathGeometry != null)
                                    pathGeometry.Dispose();
                                pathGeometry = null;
                            }

                            try
                            {
                                pathGeometry = new PathGeometry(context.DeviceResources.Factory2D);
                                using (GeometrySink geoSink = pathGeometry.Open())
                                {
                                    geoSink.SetFillMode(FillMode.Winding);
                                    fig2.Create(geoSink);
                                    geoSink.Close();
                                }
                                context.DeviceContext.FillGeometry(pathGeometry, StrokeBrush);
                            }
                            catch (Exception ex0) { }
                            finally
                            {
                                if (pathGeometry != null)
                                    pathGeometry.Dispose();
                                pathGeometry = null;
                            }

                            // Vertical line of StrokeWidth joining the two triangles, from 1 px
                            // above the tip to 1 px above the layout bottom.
                            context.DeviceContext.DrawLine(
                                new RawVector2(xoffset + xvalue, yoffset + yvalue - 1),
                                new RawVector2(xoffset + xvalue, LayoutBound.Height - 1),
                                StrokeBrush, StrokeWidth);


                        }
                        if (mi.MarkerBitmap != null)
                        {
                            // Centres the item's bitmap on the marker and puts its bottom edge 9
                            // px above the tip, clear of the triangle.
                            float x = xoffset + xvalue - mi.MarkerBitmap.Size.Width / 2.0f;
                            float y = yoffset + yvalue - mi.MarkerBitmap.Size.Height - 9;
                            context.DeviceContext.DrawBitmap(mi.MarkerBitmap,
                                new RawRectangleF(x, y,
                                    x + mi.MarkerBitmap.Size.Width, y + mi.MarkerBitmap.Size.Height),
                                1.0f, BitmapInterpolationMode.Linear);
                        }
                        // The caption needs both text and a foreground brush. Otherwise it is
                        // skipped while the shapes above still draw.
                        if (!string.IsNullOrEmpty(mi.Caption) && ForegroundBrush != null)
                        {
                            TextLayout layout = null;
                            try
                            {
                                layout = new TextLayout(textFactory, mi.Caption, textFormat, LayoutBound.Width, LayoutBound.Height);
                                layout.TextAlignment = TextAlignment.Leading;
                                RawMatrix3x2 previousTransform = context.DeviceContext.Transform;
                                // Shifts left by half the line height to centre the rotated text
                                // on the marker. The text starts 10 px above the tip, or 10 +
                                // bitmap height + 5 px above it when the item has a bitmap.
                                var tran = Matrix3x2.Translation(
                                    xoffset + xvalue - layout.Metrics.Height / 2,
                                    yoffset + yvalue - 10 - (mi.MarkerBitmap!=null? mi.MarkerBitmap.Size.Height + 5: 0));
                                // Rotates the caption so it reads upward, then translates it and
                                // applies the previously active transform, which is restored right
                                // after drawing.
                                var newTransform = Matrix3x2.Rotation(-(float)(Math.PI * 90 / 180)) * tran * previousTransform;
                                context.DeviceContext.Transform = newTransform;
                                context.DeviceContext.DrawTextLayout(new RawVector2(0, 0), layout, ForegroundBrush);
                                context.DeviceContext.Transform = previousTransform;
                            }
                            catch (Exception ex0) { }
                            finally
                            {
                                if (layout != null)
                                    layout.Dispose();
                            }
                        }
                    }
                }
            }
        }
    }
}
