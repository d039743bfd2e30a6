/*
 * Draws a map's current state in WPF and hands its mouse input to the map. OnRender reads
 * everything it needs from the Map on each pass: tiles of the selected layer, rotated about the
 * view center; then visible objects, routing, search results and the position marker. Paint order
 * gives the stacking, so later items cover earlier ones. After each tile pass the set of tiles in
 * view goes to the map's trimTiles. hitTest walks a list of objects from top to bottom and returns
 * which object, line, vertex, segment or junction lies under a screen point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WMGeo;

namespace PELLERIX.Maps
{
    /// <summary>
    /// The drawing of a Map: tiles, objects, routing, search results and the position marker. The
    /// map's mouse input arrives here too.
    /// </summary>
    internal class MapSurface : FrameworkElement
    {
        /// <summary>
        /// Frozen brushes are read-only, so one static instance can be shared by every surface
        /// without change notifications.
        /// </summary>
        private static readonly Brush DefaultLine = frozen(Color.FromRgb(0, 90, 255));
        private static readonly Brush PassedLine = frozen(Color.FromRgb(128, 128, 128));
        private static readonly Brush NetworkLine = frozen(Color.FromRgb(200, 0, 0));
        private static readonly Brush RouteLine = frozen(Color.FromArgb(200, 128, 0, 200));
        private static readonly Brush SelectionBrush = frozen(Color.FromArgb(120, 255, 200, 0));
        private static readonly Brush Background = frozen(Color.FromRgb(230, 230, 225));
        /// <summary>
        /// Only the font family of this typeface is used; text() builds a new typeface with the
        /// weight it needs.
        /// </summary>
        private static readonly Typeface Face = new Typeface("Segoe UI");

        private readonly Map _map;

        public MapSurface(Map map)
        {
            _map = map;
            Focusable = false;
        }

        private static Brush frozen(Color c)
        {
            SolidColorBrush b = new SolidColorBrush(c);
            b.Freeze();
            return b;
        }

        /// <summary>
        /// Round joins and caps keep thick polylines from showing spikes at sharp bends. A new
        /// frozen pen is made for each draw call.
        /// </summary>
        private static Pen pen(Brush b, double thickness)
        {
            Pen p = new Pen(b, thickness);
            p.LineJoin = PenLineJoin.Round;
            p.StartLineCap = PenLineCap.Round;
            p.EndLineCap = PenLineCap.Round;
            p.Freeze();
            return p;
        }

        /// <summary>
        /// FormattedText needs the pixels-per-DIP of the monitor showing this element so text
        /// renders sharply at its DPI.
        /// </summary>
        private double Dip
        {
            get { return VisualTreeHelper.GetDpi(this).PixelsPerDip; }
        }

        /// <summary>
        /// Each layer is painted over the previous one, so the order here is the visual stacking
        /// order.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Background, null, new Rect(0, 0, ActualWidth, ActualHeight));
            drawTiles(dc);
            foreach (GeoObject g in _map.GeoObjectList)
            {
                if (g.Visible)
                    drawObject(dc, g, g == _map.SelectedObject);
            }
            drawRouting(dc);
            if (_map.SearchResultVisible)
            {
                foreach (GeoObject g in _map.SearchResultList)
                    drawObject(dc, g, g == _map.SelectedSearchResult);
            }
            PointObject marker = _map.PositionMarker;
            if (marker != null && marker.Visible)
                drawPoint(dc, marker, false);
        }

        private void drawTiles(DrawingContext dc)
        {
            MapLayer layer = _map.SelectedMapLayer;
            if (layer == null || ActualWidth < 1 || ActualHeight < 1)
                return;
            // The tile level is the rounded zoom, clamped to the layer's range; scale then
            // stretches tiles to the exact zoom. Example: ZoomLevel 12.4 gives level 12 and scale
            // 2^0.4 ≈ 1.32; with MaxZoom 19 and ZoomLevel 21, level 19 is drawn at scale 4.
            int level = (int)Math.Round(_map.ZoomLevel);
            level = Math.Max(layer.MinZoom, Math.Min(layer.MaxZoom, level));
            double scale = Math.Pow(2, _map.ZoomLevel - level);
            Point cw = Map.worldPixel(_map.MapCenter, level);
            // r is half the view's diagonal in level pixels, so the covered square contains the
            // view whatever MapAngle is. Example: 800 × 600 at scale 1 gives r = 500.
            double r = Math.Sqrt(ActualWidth * ActualWidth + ActualHeight * ActualHeight) / 2 / scale;
            int n = 1 << level;
            int x0 = (int)Math.Floor((cw.X - r) / Map.TileSize);
            int x1 = (int)Math.Floor((cw.X + r) / Map.TileSize);
            // Only the rows are clamped to 0..n-1; columns may run past either edge because the
            // world repeats horizontally.
            int y0 = Math.Max(0, (int)Math.Floor((cw.Y - r) / Map.TileSize));
            int y1 = Math.Min(n - 1, (int)Math.Floor((cw.Y + r) / Map.TileSize));
            double size = Map.TileSize * scale;

            HashSet<string> used = new HashSet<string>();
            // Tiles are positioned relative to the view center, then rotated about it by MapAngle.
            dc.PushTransform(new TranslateTransform(ActualWidth / 2, ActualHeight / 2));
            dc.PushTransform(new RotateTransform(_map.MapAngle));
            for (int ty = y0; ty <= y1; ty++)
            {
                for (int tx = x0; tx <= x1; tx++)
                {
                    // Wraps the column into 0..n-1, also for negatives. Example: n = 4, tx = -1
                    // gives 3 and tx = 5 gives 1.
                    int wx = ((tx % n) + n) % n;
                    ImageSource img = _map.getTile(layer, wx, ty, level);
                    // The key is added before the null check, so tiles still being loaded are also
                    // reported as in use to trimTiles.
                    used.Add(layer.Key + "/" + Map.MapCulture + "/" + level + "/" + wx + "/" + ty);
                    if (img == null)
                        continue;
                    // Position is the tile's offset from the center in level pixels times scale.
                    // The extra half pixel overlaps neighbours so no hairline gaps show between
                    // tiles.
                    Rect rc = new Rect((tx * Map.TileSize - cw.X) * scale, (ty * Map.TileSize - cw.Y) * scale, size + 0.5, size + 0.5);
                    dc.DrawImage(img, rc);
                }
            }
            // Pops the rotation, then the translation, in reverse of the pushes.
            dc.Pop();
            dc.Pop();
            _map.trimTiles(used);
        }

        /// <summary>
        /// The type tests run in this order; an object that matches none of them is not drawn.
        /// </summary>
        private void drawObject(DrawingContext dc, GeoObject g, bool selected)
        {
            if (g is RouteNetwork)
                drawNetwork(dc, (RouteNetwork)g, selected);
            else if (g is LineObject)
                drawLine(dc, (LineObject)g, selected, selected ? _map.SelectedVertex : -1);
            else if (g is PointObject)
                drawPoint(dc, (PointObject)g, selected);
        }

        /// <summary>
        /// Builds an open, unfilled screen-space path through vertices from..to inclusive. Points
        /// pass through geoToScreen on each render, so the path follows panning, zoom and rotation.
        /// </summary>
        private StreamGeometry polyline(LineObject l, int from, int to)
        {
            StreamGeometry geo = new StreamGeometry();
            using (StreamGeometryContext ctx = geo.Open())
            {
                ctx.BeginFigure(_map.geoToScreen(l.getPoint(from).Point), false, false);
                for (int i = from + 1; i <= to; i++)
                    ctx.LineTo(_map.geoToScreen(l.getPoint(i).Point), true, false);
            }
            geo.Freeze();
            return geo;
        }

        /// <summary>
        /// Draws, from bottom to top: selection halo, the line, its marked ranges, the passed part
        /// in gray, then edit handles. Default thickness is 3.
        /// </summary>
        private void drawLine(DrawingContext dc, LineObject l, bool selected, int selectedVertex)
        {
            int n = l.PointCount;
            if (n == 0)
                return;
            double thickness = l.StrokeThickness > 0 ? l.StrokeThickness : 3;
            Brush stroke = l.Stroke ?? DefaultLine;
            if (n > 1)
            {
                if (selected)
                    dc.DrawGeometry(null, pen(SelectionBrush, thickness + 6), polyline(l, 0, n - 1));
                dc.DrawGeometry(null, pen(stroke, thickness), polyline(l, 0, n - 1));
                for (int i = 0; i < l.getRangeCount(); i++)
                {
                    LineRange r = l.getRange(i);
                    // Ranges are clamped to the line's vertices and skipped if Start is negative
                    // or fewer than two vertices remain. Example: n = 10, range 8..15 draws
                    // vertices 8..9; range 5..5 is skipped.
                    int s = Math.Max(0, r.Start), e = Math.Min(n - 1, r.End);
                    if (r.Start < 0 || e <= s)
                        continue;
                    // The brush is cloned so setting opacity leaves the range's own brush
                    // unchanged.
                    Brush rb = (r.MarkerColor ?? Brushes.Blue).CloneCurrentValue();
                    rb.Opacity = 0.6;
                    rb.Freeze();
                    dc.DrawGeometry(null, pen(rb, thickness + 4), polyline(l, s, e));
                }
                // A negative ProgressValue means no progress is shown. The loop stops at the first
                // vertex beyond the progress. Example: distances 0, 100, 250, 400 and progress 260
                // give last = 2, so vertices 0..2 are grayed; last = 0 draws nothing.
                if (l.ProgressValue >= 0)
                {
                    int last = -1;
                    for (int i = 0; i < n && l.getPoint(i).DistanceFromStart <= l.ProgressValue; i++)
                        last = i;
                    if (last > 0)
                        dc.DrawGeometry(null, pen(PassedLine, thickness), polyline(l, 0, last));
                }
            }
            // Edit handles: the selected vertex is red and larger (half-size 5), the first vertex
            // green, the last orange-red, the others white. A pending range shows a circle at its
            // start vertex while that index lies within the line.
            if (selected && _map.EnableEdit)
            {
                Pen p = pen(Brushes.Black, 1);
                for (int i = 0; i < n; i++)
                {
                    Point s = _map.geoToScreen(l.getPoint(i).Point);
                    Brush fill = i == selectedVertex ? Brushes.Red : (i == 0 ? Brushes.LimeGreen : (i == n - 1 ? Brushes.OrangeRed : Brushes.White));
                    double d = i == selectedVertex ? 5 : 3.5;
                    dc.DrawRectangle(fill, p, new Rect(s.X - d, s.Y - d, 2 * d, 2 * d));
                }
                if (_map.PendingRange != null && _map.PendingRange.Start >= 0 && _map.PendingRange.Start < n)
                {
                    Point s = _map.geoToScreen(l.getPoint(_map.PendingRange.Start).Point);
                    dc.DrawEllipse(null, pen(_map.PendingRange.MarkerColor ?? Brushes.Blue, 3), s, 9, 9);
                }
            }
        }

        private void drawNetwork(DrawingContext dc, RouteNetwork net, bool selected)
        {
            foreach (LineObject l in net.RouteSegments)
            {
                bool segSelected = selected && net.SelectedSegment == l;
                // A segment with no own Stroke is drawn in the network's stroke, or NetworkLine. A
                // segment with its own Stroke is drawn entirely by drawLine.
                if (l.Stroke == null)
                {
                    double t = l.StrokeThickness > 0 ? l.StrokeThickness : 3;
                    if (l.PointCount > 1)
                    {
                        if (segSelected)
                            dc.DrawGeometry(null, pen(SelectionBrush, t + 6), polyline(l, 0, l.PointCount - 1));
                        dc.DrawGeometry(null, pen(net.Stroke ?? NetworkLine, t), polyline(l, 0, l.PointCount - 1));
                    }
                    if (segSelected && _map.EnableEdit)
                        drawLine(dc, l, true, _map.SelectedVertex);
                }
                else
                {
                    drawLine(dc, l, segSelected, segSelected ? _map.SelectedVertex : -1);
                }
            }
            // Junctions: the start point is green, the end point orange-red, others white. The
            // radius grows from 6 to 8 when hovered or selected.
            foreach (PointObject p in net.RoutePoints)
            {
                if (!p.Visible)
                    continue;
                Point s = _map.geoToScreen(p.Point);
                Brush fill = p.ID == net.StartPointID ? Brushes.LimeGreen : (p.ID == net.EndPointID ? Brushes.OrangeRed : Brushes.White);
                double rad = p.IsMouseOver || (selected && net.SelectedPoint == p) ? 8 : 6;
                if (selected && net.SelectedPoint == p)
                    dc.DrawEllipse(SelectionBrush, null, s, rad + 4, rad + 4);
                dc.DrawEllipse(fill, pen(net.Stroke ?? NetworkLine, 2), s, rad, rad);
            }
        }

        /// <summary>
        /// Route segments default to thickness 4 in RouteLine. Waypoints are numbered from 1: the
        /// first is green, the last orange-red and those between gold. A single waypoint counts as
        /// the first.
        /// </summary>
        private void drawRouting(DrawingContext dc)
        {
            Routing r = _map.Routing;
            foreach (RouteSegment s in r.RouteSegments)
            {
                if (s.PointCount > 1)
                    dc.DrawGeometry(null, pen(s.Stroke ?? RouteLine, s.StrokeThickness > 0 ? s.StrokeThickness : 4), polyline(s, 0, s.PointCount - 1));
            }
            for (int i = 0; i < r.WayPoints.Count; i++)
            {
                RouteWayPointObject w = r.WayPoints[i];
                Point s = _map.geoToScreen(w.Point);
                Brush fill = i == 0 ? Brushes.LimeGreen : (i == r.WayPoints.Count - 1 ? Brushes.OrangeRed : Brushes.Gold);
                if (r.SelectedObject == w)
                    dc.DrawEllipse(SelectionBrush, null, s, 13, 13);
                dc.DrawEllipse(fill, pen(Brushes.Black, 1.5), s, 9, 9);
                FormattedText t = text((i + 1).ToString(), 11, Brushes.Black, FontWeights.Bold);
                dc.DrawText(t, new Point(s.X - t.Width / 2, s.Y - t.Height / 2));
            }
        }

        /// <summary>
        /// A null string renders as empty text; the weight is applied to the shared font family.
        /// </summary>
        private FormattedText text(string s, double size, Brush brush, FontWeight weight)
        {
            return new FormattedText(s ?? "", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(Face.FontFamily, FontStyles.Normal, weight, FontStretches.Normal), size, brush, Dip);
        }

        /// <summary>
        /// The subtype picks the look: an image centered on the point, a framed sign, plain or
        /// outlined text, or a circle.
        /// </summary>
        private void drawPoint(DrawingContext dc, PointObject p, bool selected)
        {
            Point s = _map.geoToScreen(p.Point);
            if (p is ImagePointObject)
            {
                ImagePointObject ip = (ImagePointObject)p;
                ImageSource src = ip.Image != null ? ip.Image.Source : null;
                if (src != null)
                {
                    Size sz = ip.ImageSize;
                    dc.DrawImage(src, new Rect(s.X - sz.Width / 2, s.Y - sz.Height / 2, sz.Width, sz.Height));
                }
                return;
            }
            if (p is SignObject)
            {
                SignObject so = (SignObject)p;
                FormattedText t = text(so.Name, 12, so.TextColor ?? Brushes.Black, FontWeights.Bold);
                Rect box = new Rect(0, 0, t.Width + 8, t.Height + 4);
                // Center is the anchor as a fraction of the box. Example: box 60 × 20 with Center
                // (0.5, 1) puts the box's bottom center on the point, at left s.X - 30 and top s.Y
                // - 20.
                box.Offset(s.X - box.Width * so.Center.X, s.Y - box.Height * so.Center.Y);
                if (selected)
                    dc.DrawRectangle(SelectionBrush, null, Rect.Inflate(box, 4, 4));
                dc.DrawRectangle(so.Fill ?? Brushes.Yellow, pen(so.Stroke ?? Brushes.Black, so.StrokeThickness > 0 ? so.StrokeThickness : 1), box);
                dc.DrawText(t, new Point(box.X + 4, box.Y + 2));
                return;
            }
            if (p is TextPointObject)
            {
                TextPointObject tp = (TextPointObject)p;
                // The label's content and font win over Name; without a label, Name is drawn at
                // size 14, normal weight.
                string content = tp.Label != null && tp.Label.Content != null ? tp.Label.Content.ToString() : tp.Name;
                double size = tp.Label != null ? tp.Label.FontSize : 14;
                FontWeight weight = tp.Label != null ? tp.Label.FontWeight : FontWeights.Normal;
                FormattedText t = text(content, size, tp.Fill ?? Brushes.White, weight);
                Point at = new Point(s.X - t.Width * tp.Center.X, s.Y - t.Height * tp.Center.Y);
                // Outline converts the glyphs to geometry so they can be filled and stroked like a
                // shape.
                if (tp.Outline)
                {
                    Geometry g = t.BuildGeometry(at);
                    dc.DrawGeometry(tp.Fill ?? Brushes.White, pen(tp.Stroke ?? Brushes.Black, tp.StrokeThickness > 0 ? tp.StrokeThickness : 1), g);
                }
                else
                {
                    dc.DrawText(t, at);
                }
                return;
            }
            // A plain point has radius POISize / 2, at least 2. A POI with a name gets its label
            // to the right, on a translucent white box.
            double rad = Math.Max(2, p.POISize / 2);
            if (selected)
                dc.DrawEllipse(SelectionBrush, null, s, rad + 5, rad + 5);
            dc.DrawEllipse(p.Fill ?? Brushes.Yellow, pen(p.Stroke ?? Brushes.Black, p.StrokeThickness > 0 ? p.StrokeThickness : 1), s, rad, rad);
            if (p.Type == PointObject.PointType.POI && !string.IsNullOrEmpty(p.Name))
            {
                FormattedText t = text(p.Name, 12, Brushes.Black, FontWeights.Normal);
                Rect bg = new Rect(s.X + rad + 3, s.Y - t.Height / 2, t.Width + 4, t.Height);
                dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(170, 255, 255, 255)), null, bg);
                dc.DrawText(t, new Point(bg.X + 2, bg.Y));
            }
        }

        #region Hit test

        /// <summary>
        /// Result of hitTest; which fields are set depends on what was hit.
        /// </summary>
        internal class Hit
        {
            public GeoObject Object;
            /// <summary>vertex of the line (or network segment) hit, or -1</summary>
            public int Vertex = -1;
            /// <summary>the line hit (the object itself or a network segment)</summary>
            public LineObject Line;
            /// <summary>the network junction hit</summary>
            public PointObject Junction;
            /// <summary>index of the line segment (from vertex Segment to Segment+1) hit, or -1</summary>
            public int Segment = -1;
        }

        /// <summary>
        /// Distance from p to segment ab. The projection parameter t is clamped to 0..1, so points
        /// beyond an end measure to that end; a zero-length segment measures to a. Example: a
        /// (0,0), b (10,0), p (15,3) gives t = 1.5, clamped to 1, distance √34 ≈ 5.83.
        /// </summary>
        private static double distToSegment(Point p, Point a, Point b)
        {
            Vector ab = b - a;
            double len2 = ab.LengthSquared;
            double t = len2 > 0 ? Math.Max(0, Math.Min(1, Vector.Multiply(p - a, ab) / len2)) : 0;
            return (p - (a + ab * t)).Length;
        }

        /// <summary>The nearest vertex of l within tolerance pixels of s, or -1.</summary>
        internal int hitVertex(LineObject l, Point s, double tolerance)
        {
            // Starting bestD at the tolerance and testing with <= admits a hit at exactly the
            // tolerance. On equal distance the later vertex wins.
            int best = -1;
            double bestD = tolerance;
            for (int i = 0; i < l.PointCount; i++)
            {
                double d = (_map.geoToScreen(l.getPoint(i).Point) - s).Length;
                if (d <= bestD)
                {
                    best = i;
                    bestD = d;
                }
            }
            return best;
        }

        /// <summary>The segment (index of its first vertex) of l within tolerance pixels of s, or -1.</summary>
        internal int hitSegment(LineObject l, Point s, double tolerance)
        {
            int best = -1;
            double bestD = tolerance;
            // last is only read from the second vertex on, after the first iteration has set it.
            Point last = new Point();
            for (int i = 0; i < l.PointCount; i++)
            {
                Point cur = _map.geoToScreen(l.getPoint(i).Point);
                if (i > 0)
                {
                    double d = distToSegment(s, last, cur);
                    if (d <= bestD)
                    {
                        best = i - 1;
                        bestD = d;
                    }
                }
                last = cur;
            }
            return best;
        }

        /// <summary>
        /// Hit radius depends on the type: half the larger image side for images, a fixed 14 px
        /// around the anchor for signs and text, else POISize / 2 + 3 with a minimum of 8.
        /// </summary>
        private bool hitPoint(PointObject p, Point s)
        {
            Point c = _map.geoToScreen(p.Point);
            double r = 8;
            if (p is ImagePointObject)
                r = Math.Max(((ImagePointObject)p).ImageSize.Width, ((ImagePointObject)p).ImageSize.Height) / 2;
            else if (p is SignObject || p is TextPointObject)
                r = 14;
            else
                r = Math.Max(8, p.POISize / 2 + 3);
            return (c - s).Length <= r;
        }

        /// <summary>The topmost object at the screen position s, or null.</summary>
        internal Hit hitTest(Point s, IList<GeoObject> objects)
        {
            // Walks from the end because later objects are painted over earlier ones, so the first
            // match is the topmost.
            for (int k = objects.Count - 1; k >= 0; k--)
            {
                GeoObject g = objects[k];
                if (!g.Visible)
                    continue;
                if (g is PointObject)
                {
                    if (hitPoint((PointObject)g, s))
                        return new Hit() { Object = g };
                }
                else if (g is RouteNetwork)
                {
                    RouteNetwork net = (RouteNetwork)g;
                    // Junctions are tested before segments, so a click on a junction reports the
                    // junction even when a segment passes under it.
                    foreach (PointObject p in net.RoutePoints)
                    {
                        if (p.Visible && hitPoint(p, s))
                            return new Hit() { Object = g, Junction = p };
                    }
                    foreach (LineObject l in net.RouteSegments)
                    {
                        // Vertices are tested only on the selected segment, with a 7 px tolerance
                        // against 6 px for segments. A hit may carry a vertex with Segment -1, or
                        // the reverse.
                        int v = net.SelectedSegment == l ? hitVertex(l, s, 7) : -1;
                        int seg = hitSegment(l, s, 6);
                        if (v >= 0 || seg >= 0)
                            return new Hit() { Object = g, Line = l, Vertex = v, Segment = seg };
                    }
                }
                else if (g is LineObject)
                {
                    LineObject l = (LineObject)g;
                    // Same rule as for network segments: only the selected line offers vertex
                    // hits.
                    int v = g == _map.SelectedObject ? hitVertex(l, s, 7) : -1;
                    int seg = hitSegment(l, s, 6);
                    if (v >= 0 || seg >= 0)
                        return new Hit() { Object = g, Line = l, Vertex = v, Segment = seg };
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Mouse handling lives in Map; the surface forwards each event after the base handler.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            _map.surfaceMouseDown(e);
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            _map.surfaceMouseMove(e);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            _map.surfaceMouseUp(e);
        }

        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            _map.surfaceMouseWheel(e);
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // the whole area takes the mouse, also where nothing is drawn
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        }
    }
}
