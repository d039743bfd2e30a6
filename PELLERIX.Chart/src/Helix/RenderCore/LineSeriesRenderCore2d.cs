/*
 * Renders a line series from its model's Data, either as a stroked polyline or as a filled area
 * split at a progress marker. Each render first converts the model's items into data-space points
 * through the X and Y member converters and caches them in cachedPoints. The cache is refilled
 * only while model.DataChanged is set, and the model is locked for as long as the items are read.
 * The cached points are then mapped to pixels through the model's axes and built into Direct2D
 * path geometries, which are drawn and then disposed in the same call. The line mode can average
 * points that fall too close together on x, and model.HardRefresh is cleared after every render
 * that has data.
 */
using HelixToolkit.Wpf.SharpDX.Core2D;
using HelixToolkit.Wpf.SharpDX.Model;
using HelixToolkit.Wpf.SharpDX.Shaders;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using Point = System.Windows.Point;

namespace PELLERIX.Chart.Helix.RenderCore
{
    public class LineSeriesRenderCore2D : TextRenderCore2DBase
    {
        /// <summary>
        /// The series whose data, axes, converters and lock this core reads; it is set once in the
        /// constructor and never replaced.
        /// </summary>
        LineSeries model;
        double progressPosition = 0;
        /// <summary>
        /// Holds the converted data-space points, not pixels, so zooming or panning an axis needs
        /// no re-read of the data, only a new scaling pass.
        /// </summary>
        List<Point> cachedPoints = new List<Point>();       
        bool reduceSameXValues = false;
        Brush passedFillBrush;
        double fillGradientMin = 0;
        double fillGradientMax = 0;
        bool fillArea = false;

        public LineSeriesRenderCore2D(LineSeries m)
        {
            this.model = m;
        }
        public double ProgressPosition { get { return progressPosition; } set { SetAffectsRender(ref progressPosition, value); } }
        public bool ReduceSameXValues { get { return reduceSameXValues; } set { SetAffectsRender(ref reduceSameXValues, value); } }

        /// <summary>
        /// When the value really changes, the previous brush is removed and disposed and the new
        /// one is passed to Collect, so a brush assigned here is owned by this core from then on.
        /// </summary>
        public Brush PassedFillBrush { get { return passedFillBrush; } set { var old = passedFillBrush; if (SetAffectsRender(ref passedFillBrush, value)) { RemoveAndDispose(ref old); Collect(value); } } }
        public bool FillArea { get { return fillArea; } set { SetAffectsRender(ref fillArea, value); } }
        public double FillGradientMin { get { return fillGradientMin; } set { SetAffectsRender(ref fillGradientMin, value); } }
        public double FillGradientMax { get { return fillGradientMax; } set { SetAffectsRender(ref fillGradientMax, value); } }
        protected override void OnRender(HelixToolkit.Wpf.SharpDX.RenderContext2D context)
        {
            if (model.Data != null && model.CheckPropertyInfo())
            {
                // The marker is sent through the same X converter as the data x values, so it can
                // be compared with them in the same units.
                double progressPosition2 = ProgressPosition;
                if (model.XMemberConverter != null)
                {
                    progressPosition2 = (double)model.XMemberConverter.Convert(progressPosition2, typeof(double), null, null);
                }
                if (model.XAxis != null && model.YAxis != null)
                {
                    #region FillArea
                    if (fillArea)
                    {
                        float lastPointX = 0;
                        // The area's baseline is anchored at pixel x for data value 0. Its y sits
                        // at the Y axis minimum when that minimum is negative and at value 0
                        // otherwise; for example, a minimum of -5 puts the baseline at -5.
                        float originX = (float)model.XAxis.GetScaled(0);
                        float originY = (float)model.YAxis.GetScaled(model.YAxis.Minimum < 0 ? model.YAxis.Minimum : 0);
                        // The fill mode rebuilds the whole cache from scratch each time the data
                        // changes, unlike the line mode, which only appends new items.
                        if (model.DataChanged)
                        {
                            // The data is locked while it is enumerated and released after
                            // DataChanged is reset, or when reading fails.
                            model.LockData();
                            try
                            {
                            cachedPoints.Clear();
                            foreach (var item in model.Data)
                            {
                                double x = model.getValue(item, model._xMemberProperty);
                                if (model.XMemberConverter != null)
                                {
                                    x = (double)model.XMemberConverter.Convert(x, typeof(double), null, null);
                                }
                                double y = model.getValue(item, model._yMemberProperty);
                                if (model.YMemberConverter != null)
                                {
                                    y = (double)model.YMemberConverter.Convert(y, typeof(double), null, null);
                                }
                                cachedPoints.Add(new Point(x, y));
                            }
                            // DataChanged is cleared only after every item has been read. If a
                            // getter or converter throws, the flag stays set, the exception leaves
                            // OnRender after the lock is released, and the next render reads the
                            // data again.
                            model.DataChanged = false;
                            }
                            finally
                            {
                                model.ReleaseData();
                            }
                        }
                        // At least two points are needed to enclose an area; with zero or one
                        // cached point nothing is drawn in this mode.
                        if (cachedPoints.Count > 1)
                        {
                            var f_vector2 = new List<Vector2>();
                            foreach (var p in cachedPoints)
                            {
                                float x = (float)model.XAxis.GetScaled(p.X);
                                float y = (float)model.YAxis.GetScaled(p.Y);
                                // After the loop this holds the pixel x of the last cached point,
                                // which is where the area drops back to the baseline.
                                lastPointX = x;
                                f_vector2.Add(new Vector2(x, y));
                            }
                            // Both figures trace the same outline: from the origin through every
                            // point, down to the baseline at the last x, and back to the origin.
                            // They differ only in their second constructor flag; fig2 is built
                            // into the geometry that gets filled and fig1 into the geometry that
                            // gets stroked.
                            Figure fig1 = new Figure(new Vector2(originX, originY), false, true);
                            Figure fig2 = new Figure(new Vector2(originX, originY), true, true);
                            foreach (var v in f_vector2)
                            {
                                fig1.AddSegment(new LineSegment(v), true, true);
                                fig2.AddSegment(new LineSegment(v), true, true);
                            }
                            fig1.AddSegment(new LineSegment(new Vector2(lastPointX, originY)), true, true);
                            fig1.AddSegment(new LineSegment(new Vector2(originX, originY)), true, true);

                            fig2.AddSegment(new LineSegment(new Vector2(lastPointX, originY)), true, true);
                            fig2.AddSegment(new LineSegment(new Vector2(originX, originY)), true, true);

                            // All six Direct2D geometries are declared before the try block so the
                            // finally block can dispose whichever ones were created, even if
                            // building a later one throws.
                            PathGeometry suggestedPointsGeometryFill = null;
                            PathGeometry suggestedPointsGeometryStroke = null;
                            RectangleGeometry suggestedPointsRectangle1 = null;
                            PathGeometry suggestedPointsGeometryPath1 = null;
                            RectangleGeometry suggestedPointsRectangle2 = null;
                            PathGeometry suggestedPointsGeometryPath2 = null;
                            try
                            {
                                suggestedPointsGeometryFill = new PathGeometry(context.DeviceContext.Factory);
                                using (GeometrySink pts = suggestedPointsGeometryFill.Open())
                                {
                                    pts.SetFillMode(FillMode.Alternate);
                                    fig2.Create(pts); pts.Close();
                                }

                                suggestedPointsGeometryStroke = new PathGeometry(context.DeviceContext.Factory);
                                using (GeometrySink pts = suggestedPointsGeometryStroke.Open())
                                {
                                    pts.SetFillMode(FillMode.Alternate);
                                    fig1.Create(pts); pts.Close();
                                }

                                // Pixel x of the progress marker. The two rectangles span from y 0
                                // to the baseline, and each cuts away one side of the marker from
                                // the fill geometry.
                                float progress = (float)model.XAxis.GetScaled(progressPosition2);
                                suggestedPointsRectangle1 = new RectangleGeometry(context.DeviceContext.Factory, new RawRectangleF(0, 0, progress, originY));
                                
                                suggestedPointsGeometryPath1 = new PathGeometry(context.DeviceContext.Factory);
                                using (GeometrySink pts = suggestedPointsGeometryPath1.Open())
                                {
                                    // Path1 is the fill minus the area left of the marker.
                                    suggestedPointsGeometryFill.Combine(suggestedPointsRectangle1, CombineMode.Exclude, pts);
                                    pts.Close();
                                }

                                // Removing the span from the marker to the last point leaves Path2
                                // with the part of the area left of the marker.
                                suggestedPointsRectangle2 = new RectangleGeometry(context.DeviceContext.Factory, new RawRectangleF(progress, 0, lastPointX, originY));

                                suggestedPointsGeometryPath2 = new PathGeometry(context.DeviceContext.Factory);
                                using (GeometrySink pts = suggestedPointsGeometryPath2.Open())
                                {
                                    suggestedPointsGeometryFill.Combine(suggestedPointsRectangle2, CombineMode.Exclude, pts);
                                    pts.Close();
                                }

                                // The passed brush paints Path2, the area left of the marker,
                                // while FillBrush below paints Path1, the area right of it.
                                if (this.PassedFillBrush != null && suggestedPointsGeometryPath1 != null)
                                {
                                    if (this.PassedFillBrush is LinearGradientBrush)
                                    {
                                        var lgb = this.passedFillBrush as LinearGradientBrush;
                                        // The gradient is anchored to data values FillGradientMin
                                        // and FillGradientMax on the Y axis and recomputed every
                                        // frame, so its colours stay attached to the same values
                                        // when the axis zooms. The brush object itself is
                                        // modified.
                                        float y1 = (float)model.YAxis.GetScaled(this.FillGradientMin);
                                        float y2 = (float)model.YAxis.GetScaled(this.FillGradientMax);
                                        lgb.StartPoint = new RawVector2(0, y1);
                                        lgb.EndPoint = new RawVector2(0, y2);
                                    }
                                    context.DeviceContext.FillGeometry(suggestedPointsGeometryPath2, this.PassedFillBrush);
                                }
                                if (this.FillBrush != null && suggestedPointsGeometryPath2 != null)
                                {
                                    if (this.FillBrush is LinearGradientBrush)
                                    {
                                        var lgb = this.FillBrush as LinearGradientBrush;
                                        float y1 = (float)model.YAxis.GetScaled(this.FillGradientMin);
                                        float y2 = (float)model.YAxis.GetScaled(this.FillGradientMax);
                                        lgb.StartPoint = new RawVector2(0, y1);
                                        lgb.EndPoint = new RawVector2(0, y2);
                                    }
                                    context.DeviceContext.FillGeometry(suggestedPointsGeometryPath1, this.FillBrush);
                                }
                                // The outline is stroked after both fills so it lies on top of
                                // them. Unlike the line mode, it is drawn even when StrokeStyle is
                                // null.
                                if (StrokeWidth > 0 && StrokeBrush != null && suggestedPointsGeometryStroke != null)
                                {
                                    context.DeviceContext.DrawGeometry(suggestedPointsGeometryStroke, StrokeBrush, StrokeWidth, this.StrokeStyle);
                                }
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("LineSeriesRenderCore2D::OnRender(FillArea): " + ex.Message);
                            }
                            finally
                            {
                                if (suggestedPointsGeometryFill != null) suggestedPointsGeometryFill.Dispose();
                                if (suggestedPointsGeometryStroke != null) suggestedPointsGeometryStroke.Dispose();
                                if (suggestedPointsRectangle1 != null) suggestedPointsRectangle1.Dispose();
                                if (suggestedPointsGeometryPath1 != null) suggestedPointsGeometryPath1.Dispose();
                                if (suggestedPointsRectangle2 != null) suggestedPointsRectangle2.Dispose();
                                if (suggestedPointsGeometryPath2 != null) suggestedPointsGeometryPath2.Dispose();
                            }
                        }
                    }
                    #endregion FillArea
                    else
                    {
                        // The running sums and the last-x marker carry state from one cached point
                        // to the next while ReduceSameXValues merges neighbouring points.
                        double lastPointX = 0;
                        double sumX = 0;
                        double sumY = 0;
                        int sumCount = 0;
                        // Starting at double.MinValue keeps the first point from ever matching a
                        // previous group, so it is always drawn as it is.
                        double reduceSameXValuesLastXPoint = double.MinValue;
                        // The data span that the X axis reports for a length of 3. It decides both
                        // which reduction branch runs and how wide each merge bucket is.
                        double allowedDiff = model.XAxis.GetValueFromLen(3);
                        Figure fig = null;

                        if (model.DataChanged)
                        {
                            model.LockData();
                            try
                            {
                            // The line mode indexes the data directly, so model.Data must be an
                            // IList here, or the cast throws.
                            var data2 = (IList)model.Data;
                            // The cache is kept and only extended unless the data shrank or a hard
                            // refresh was requested. For example, with 10 cached points and 12
                            // items, only items 10 and 11 are read.
                            if (cachedPoints.Count > data2.Count || model.HardRefresh) cachedPoints.Clear();
                            for (int ci = cachedPoints.Count; ci < data2.Count; ci++)
                            {
                                var item = data2[ci];
                                double x = model.getValue(item, model._xMemberProperty);
                                if (model.XMemberConverter != null)
                                {
                                    x = (double)model.XMemberConverter.Convert(x, typeof(double), null, null);
                                }
                                double y = model.getValue(item, model._yMemberProperty);
                                if (model.YMemberConverter != null)
                                {
                                    y = (double)model.YMemberConverter.Convert(y, typeof(double), null, null);
                                }
                                cachedPoints.Add(new Point(x, y));
                            }
                            model.DataChanged = false;
                            }
                            finally
                            {
                                model.ReleaseData();
                            }
                        }

                        // When the 3-length span is at most 1, points are grouped by their x
                        // rounded to a whole number; otherwise they are grouped into buckets
                        // allowedDiff wide.
                        if (allowedDiff <= 1)
                        {
                            foreach (var point in cachedPoints)
                            {
                                // Points more than one Interval beyond either end of the X axis
                                // are skipped before any reduction, and they leave the grouping
                                // state untouched.
                                if (point.X < (model.XAxis.Minimum - model.XAxis.Interval) || point.X > (model.XAxis.Maximum + model.XAxis.Interval)) continue;

                                double x = point.X;
                                double y = point.Y;

                                if (ReduceSameXValues)
                                {
                                    // Example: x 1.0, 1.2, 1.4, 2.0 with y 10, 20, 30, 40. Point
                                    // 1.0 is drawn as it is. Points 1.2 and 1.4 round to 1 and are
                                    // added up, giving sumY 50 and sumCount 2. Point 2.0 then gets
                                    // y (50+40)/3 = 30 and is drawn at x 2.0.
                                    if (Math.Round(x) == Math.Round(reduceSameXValuesLastXPoint))
                                    {
                                        if (sumCount == 0)
                                        {
                                            // In this branch only y is averaged; sumX is recorded
                                            // but never read, so the averaged y is drawn at the x
                                            // of the first point that leaves the group.
                                            sumX = x;
                                            sumY = y;
                                        }
                                        else
                                        {
                                            sumY += y;
                                        }
                                        sumCount++;
                                        continue;
                                    }
                                    else if (sumCount > 0)
                                    {
                                        y = (sumY + y) / (sumCount + 1);
                                        sumCount = 0;
                                    }
                                }
                                double xx = model.XAxis.GetScaled(x);
                                double yy = model.YAxis.GetScaled(y);
                                // The first point that survives filtering and reduction becomes
                                // the figure's start point, and each later point adds a straight
                                // segment.
                                if (fig == null)
                                {
                                    fig = new Figure(new Vector2((float)xx, (float)yy), false, false);
                                }
                                else
                                {
                                    fig.AddSegment(new LineSegment(new Vector2((float)xx, (float)yy)), true, true);
                                }

                                // Only drawn points move the group marker, so every point merged
                                // into a group is compared with the x of the point that opened the
                                // group.
                                reduceSameXValuesLastXPoint = x;
                            }
                        }
                        else
                        {
                            foreach (var point in cachedPoints)
                            {
                                double x = point.X;
                                double y = point.Y;
                                bool foundSameXValue = false;
                                if (ReduceSameXValues)
                                {
                                    // Example with allowedDiff 2: x 10 and y 1 is drawn as it is.
                                    // Then x 10.6 and 10.8 (y 2 and 3) fall into bucket 5 and are
                                    // added up. Then x 14 (y 4) is in bucket 7, so it is drawn at
                                    // x (21.4+14)/3 = 11.8 and y (5+4)/3 = 3.
                                    if (Math.Round(x / allowedDiff) == Math.Round(reduceSameXValuesLastXPoint / allowedDiff))
                                    {
                                        if (sumCount == 0)
                                        {
                                            sumX = x;
                                            sumY = y;
                                        }
                                        else
                                        {
                                            sumX += x;
                                            sumY += y;
                                        }
                                        sumCount++;
                                        continue;
                                    }
                                    else if (sumCount > 0)
                                    {
                                        // The marker takes the raw x of the point that closed the
                                        // group, not the averaged x, so the next bucket comparison
                                        // uses that point's own position.
                                        reduceSameXValuesLastXPoint = x;
                                        x = (sumX + x) / (sumCount + 1);
                                        y = (sumY + y) / (sumCount + 1);
                                        sumCount = 0;
                                        foundSameXValue = true;
                                    }
                                }
                                if (!foundSameXValue)
                                {
                                    reduceSameXValuesLastXPoint = x;
                                }
                                // In this branch the axis-range filter runs after reduction, so it
                                // tests the averaged x, and points outside the range still take
                                // part in grouping.
                                if (x < (model.XAxis.Minimum - model.XAxis.Interval) || x > (model.XAxis.Maximum + model.XAxis.Interval)) continue;
                                double xx = model.XAxis.GetScaled(x);
                                double yy = model.YAxis.GetScaled(y);
                                if (fig == null)
                                {
                                    fig = new Figure(new Vector2((float)xx, (float)yy), false, false);
                                }
                                else
                                {
                                    fig.AddSegment(new LineSegment(new Vector2((float)xx, (float)yy)), true, true);
                                }
                            }
                        }
                        // The figure stays null when no point survived, for example with an empty
                        // cache or all points off the axis, and then nothing is drawn.
                        if (fig != null)
                        {
                            PathGeometry suggestedPointsGeometry = null;
                            try
                            {
                                // The geometry is made from the device resources' 2D factory, not
                                // the device context's factory used in the fill mode.
                                suggestedPointsGeometry = new PathGeometry1(context.DeviceResources.Factory2D);
                                using (GeometrySink pts = suggestedPointsGeometry.Open())
                                {
                                    pts.SetFillMode(FillMode.Alternate);
                                    fig.Create(pts); pts.Close();
                                }
                                // The line is stroked only when a stroke style is set, in addition
                                // to a brush and a positive width.
                                if (StrokeBrush != null && StrokeWidth > 0 && StrokeStyle != null)
                                {
                                    context.DeviceContext.DrawGeometry(suggestedPointsGeometry, StrokeBrush, StrokeWidth, StrokeStyle);
                                }
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("LineSeriesRenderCore2D::OnRender(Line): " + ex.Message);
                            }
                            finally
                            {
                                if (suggestedPointsGeometry != null) suggestedPointsGeometry.Dispose();
                            }
                        }
                    }
                }
                // The hard refresh is treated as done once this render has run, whichever mode was
                // used and even when the axes were missing.
                model.HardRefresh = false;
            }
        }
    }
}
