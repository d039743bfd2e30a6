/*
 * Draws one vertical position marker on a 2D chart with Direct2D. The marker sits at an x-axis
 * value, and its height can follow a line or multi-bar series. Property setters go through
 * SetAffectsRender so that a change triggers a redraw. The one exception is Position when the
 * model's RefreshOnPositionChanged is false: then the new value is stored and only flagged on the
 * model. OnRender reads the stored fields and draws a pointer triangle, a bottom triangle, a
 * connecting line, an optional bitmap and an optional rotated caption, all in the brushes
 * inherited from TextRenderCore2DBase.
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
    public class PositionMarkerRenderCore2D : TextRenderCore2DBase
    {
        /// <summary>
        /// Model that supplies the x-axis, the RefreshOnPositionChanged switch and the
        /// PositionHasChanged flag that this renderer clears on each draw.
        /// </summary>
        private PositionMarker model;

        private Series relativeSeries;
        private Orientation orientation;
        private double position;
        private string caption;
        private Bitmap markerBitmap;
        /// <summary>
        /// Pixel shifts added to every drawn coordinate, except the bottom end of the vertical
        /// line.
        /// </summary>
        private float xoffset, yoffset;

        public PositionMarkerRenderCore2D(PositionMarker m)
        {
            model = m;
        }

        public Series RelativeSeries
        {
            set { SetAffectsRender(ref relativeSeries, value); }
            get { return relativeSeries; }
        }

        public Orientation Orientation
        {
            set { SetAffectsRender(ref orientation, value); }
            get { return orientation; }
        }

        public double Position
        {
            set
            {
                // When the model asks for a refresh, the change goes through SetAffectsRender.
                // Otherwise the value is stored without it, and the model is flagged so the move
                // is picked up on a later draw.
                if (model.RefreshOnPositionChanged)
                    SetAffectsRender(ref position, value);
                else
                {
                    position = value;
                    model.PositionHasChanged = true;
                }
            }
            get { return position; }
        }

        public string Caption
        {
            set { SetAffectsRender(ref caption, value); }
            get { return caption; }
        }

        public Bitmap MarkerBitmap
        {
            set
            {
                // The old bitmap is kept so that, once SetAffectsRender reports a change, it can
                // be passed to RemoveAndDispose and the new non-null bitmap can be passed to
                // Collect.
                Bitmap m = markerBitmap;
                if (SetAffectsRender(ref markerBitmap, value))
                {
                    RemoveAndDispose(ref m);
                    if (value != null)
                        Collect(value);
                }
            }
            get { return markerBitmap; }
        }

        public float XOffset
        {
            set { SetAffectsRender(ref xoffset, value); }
            get { return xoffset; }
        }

        public float YOffset
        {
            set { SetAffectsRender(ref yoffset, value); }
            get { return yoffset; }
        }

        protected override void OnRender(RenderContext2D context)
        {
            // Only vertical orientation draws anything. A missing x-axis or a disposed renderer
            // also skips the whole draw.
            if (orientation == Orientation.Vertical && model.XAxis != null && !IsDisposed)
            {
                // Clearing the flag here marks the currently stored position as drawn.
                model.PositionHasChanged = false;
                // Stays 0 when there is no relative series or it is neither a LineSeries nor a
                // MultiBarSeries, so the marker tip is drawn at the top of the layout.
                float yvalue = 0;
                if (relativeSeries != null)
                {
                    if (relativeSeries is LineSeries)
                        yvalue = (float)(relativeSeries as LineSeries).GetHeightAt(position);
                    else if (relativeSeries is MultiBarSeries)
                        yvalue = (float)(relativeSeries as MultiBarSeries).getHeightAt(position);
                }
                // Converts the data position to a pixel x through the axis scale. Every shape
                // below is centred on this x.
                float xvalue = (float)model.XAxis.GetScaled(position);
                if (StrokeBrush != null && StrokeWidth > 0 && !StrokeBrush.IsDisposed)
                {
                    // Downward triangle 8 px wide and 8 px tall whose tip touches the series
                    // point. With xvalue 100 and yvalue 50 and no offsets, its corners are
                    // (96,42), (100,50) and (104,42).
                    Figure fig1 = new Figure(new Vector2(xoffset + xvalue - 4, yoffset + yvalue - 8), true, true);
                    fig1.AddSegment(new LineSegment(new Vector2(xoffset + xvalue, yoffset + yvalue)), true, true);
                    fig1.AddSegment(new LineSegment(new Vector2(xoffset + xvalue + 4, yoffset + yvalue - 8)), true, true);
                    fig1.AddSegment(new LineSegment(new Vector2(xoffset + xvalue - 4, yoffset + yvalue - 8)), true, true);

                    // Upward triangle of the same size standing on the bottom edge of the layout
                    // bounds, with its tip 8 px above that edge.
                    Figure fig2 = new Figure(new Vector2(xoffset + xvalue - 4, yoffset + LayoutBound.Height), true, true);
                    fig2.AddSegment(new LineSegment(new Vector2(xoffset + xvalue, yoffset + LayoutBound.Height - 8)), true, true);
                    fig2.AddSegment(new LineSegment(new Vector2(xoffset + xvalue + 4, yoffset + LayoutBound.Height)), true, true);
                    fig2.AddSegment(new LineSegment(new Vector2(xoffset + xvalue - 4, yoffset + LayoutBound.Height)), true, true);

                    PathGeometry pathGeometry = null;
                    try
                    {
                        pathGeometry = new PathGeometry(context.DeviceResources.Factory2D);
                        // The figure is written into the sink and the sink is closed before
                        // filling, and the geometry is disposed in finally even if filling throws.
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

                    // Joins the two triangles with a line of StrokeWidth, starting 1 px above the
                    // tip and ending 1 px above the layout bottom.
                    context.DeviceContext.DrawLine(
                        new RawVector2(xoffset + xvalue, yoffset + yvalue - 1),
                        new RawVector2(xoffset + xvalue, LayoutBound.Height - 1),
                        StrokeBrush, StrokeWidth);

                }

                if (MarkerBitmap != null)
                {
                    // Centres the bitmap horizontally on the marker line.
                    float x = xoffset + xvalue - MarkerBitmap.Size.Width / 2.0f;
                    // Puts the bitmap's bottom edge 9 px above the tip, just clear of the 8 px
                    // triangle. A 16×16 bitmap at (100,50) occupies the rectangle (92,25) to
                    // (108,41).
                    float y = yoffset + yvalue - MarkerBitmap.Size.Height - 9;
                    context.DeviceContext.DrawBitmap(MarkerBitmap,
                            new RawRectangleF(x, y,
                                x + MarkerBitmap.Size.Width, y + MarkerBitmap.Size.Height),
                        1.0f, BitmapInterpolationMode.Linear);
                }
                if (!string.IsNullOrEmpty(Caption) && ForegroundBrush != null)
                {
                    TextLayout layout = null;
                    try
                    {
                        layout = new TextLayout(textFactory, Caption, textFormat, LayoutBound.Width, LayoutBound.Height);
                        layout.TextAlignment = TextAlignment.Leading;
                        RawMatrix3x2 previousTransform = context.DeviceContext.Transform;
                        // Moves the text origin half a line height left, so the rotated line is
                        // centred on the marker x. The text starts 10 px above the tip, or 10 +
                        // bitmap height + 5 px when a bitmap is drawn.
                        var tran = Matrix3x2.Translation(
                            xoffset + xvalue - layout.Metrics.Height / 2,
                            yoffset + yvalue - 10 - (MarkerBitmap != null ? MarkerBitmap.Size.Height + 5 : 0));
                        // Rotation comes first, so the caption reads upward from its origin, then
                        // the translation, then whatever transform was already active.
                        var newTransform = Matrix3x2.Rotation(-(float)(Math.PI * 90 / 180)) * tran * previousTransform;
                        context.DeviceContext.Transform = newTransform;
                        context.DeviceContext.DrawTextLayout(new RawVector2(0, 0), layout, ForegroundBrush);
                        // Restores the saved transform so that later drawing on the shared device
                        // context is not rotated.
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
