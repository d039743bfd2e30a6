/*
 * Turns mouse input into map navigation and edits. A press runs the current add action, completes
 * a pending range, or hit-tests to select and arm a point drag. Moves then drag that point or pan
 * the view, and the release commits a drag that really moved. Each geometry edit ends in
 * geoEdited, which stores an undo snapshot of the list object that owns the change (a line, or the
 * network holding a segment), repaints and raises the change events. Undo works on a capped list
 * of removal and snapshot entries and goes back to the previous snapshot of the same object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WMGeo;

namespace PELLERIX.Maps
{
    public partial class Map
    {
        /// <summary>
        /// Index into editLine()'s vertices, or -1. It is reset after edits that renumber vertices,
        /// such as splitting or undo.
        /// </summary>
        private int _selectedVertex = -1;
        /// <summary>
        /// Line the pending range belongs to; null when no range is being marked. PendingRange
        /// reports the range only while this is still the edited line, so choosing another object
        /// hides it.
        /// </summary>
        private LineObject _rangeLine;
        private LineRange _pendingRange;
        /// <summary>
        /// When true, each finished range is followed at once by a fresh empty range of the same
        /// type and colour.
        /// </summary>
        private bool _rangeKeep;

        /// <summary>
        /// State of one press: set in surfaceMouseDown, used by surfaceMouseMove, cleared in
        /// surfaceMouseUp.
        /// </summary>
        private bool _mouseDown;
        private bool _panning;
        private Point _downPos;
        /// <summary>
        /// Centre at the press. Panning offsets from it instead of adding up per move, so small
        /// steps do not drift.
        /// </summary>
        private Point2D _downCenter;
        private PointObject _dragPoint;
        /// <summary>
        /// List object whose undo step, or the Routing whose route, a drag affects.
        /// </summary>
        private GeoObject _dragOwner;
        /// <summary>
        /// Stays false until the pointer has moved 3 pixels, so a plain click records no undo step.
        /// </summary>
        private bool _dragMoved;

        /// <summary>The chosen vertex of the line being edited, or -1.</summary>
        internal int SelectedVertex
        {
            get { return _selectedVertex; }
        }

        /// <summary>The range being marked with the mouse, or null.</summary>
        internal LineRange PendingRange
        {
            get { return _rangeLine != null && _rangeLine == editLine() ? _pendingRange : null; }
        }

        /// <summary>The line being edited: the selected line, or the chosen segment of the selected network.</summary>
        private LineObject editLine()
        {
            GeoObject g = SelectedObject;
            if (g is LineObject)
                return (LineObject)g;
            RouteNetwork net = g as RouteNetwork;
            if (net != null)
                return net.SelectedSegment as LineObject;
            return null;
        }

        /// <summary>The object of the list whose undo step a change of the line is: the line or its network.</summary>
        private GeoObject ownerOf(LineObject l)
        {
            // A line held directly in the list owns itself. Otherwise the network with the line
            // among its segments owns it, and a line found in neither case is returned as is.
            if (GeoObjectList.Contains(l))
                return l;
            foreach (GeoObject g in GeoObjectList)
            {
                RouteNetwork net = g as RouteNetwork;
                if (net != null && net.RouteSegments.Contains(l))
                    return net;
            }
            return l;
        }

        private static Point3D geoPoint(Point2D g)
        {
            // Clicked positions have no known height, so Z gets the no-elevation marker, which GPX
            // output skips.
            return new Point3D(g.X, g.Y, WMGeo.WMGeo.NO_ELEVATION_VALUE);
        }

        private static string positionName(Point3D p)
        {
            // Latitude first, five decimals, invariant culture. For example, Y 47.123456 and X 8.5
            // give "47.12346, 8.50000".
            return string.Format(CultureInfo.InvariantCulture, "{0:F5}, {1:F5}", p.Y, p.X);
        }

        private void geoEdited(GeoObject owner)
        {
            // The snapshot is taken after the change, because Undo restores the snapshot stored
            // before this one for the same object.
            StoreUndoStep(owner);
            _surface.InvalidateVisual();
            raise(SelectedObjectGeoChanged);
            raise(GeoObjectChanged);
        }

        #region Mouse

        internal void surfaceMouseDown(MouseButtonEventArgs e)
        {
            // With input off, the press is ignored entirely: no focus, no capture.
            if (!EnableInput)
                return;
            Focus();
            Point s = e.GetPosition(_surface);
            _mouseDown = true;
            _downPos = s;
            _downCenter = _center;
            _panning = false;
            _dragPoint = null;
            _dragMoved = false;
            // Capture keeps move and up events coming when the pointer leaves the surface during a
            // drag or pan.
            _surface.CaptureMouse();
            // Without editing, a press can only pan.
            if (!EnableEdit)
            {
                _panning = true;
                return;
            }
            Point3D geo = geoPoint(screenToGeo(s));
            switch (_mouseAction)
            {
                case MouseAction.AddPointAtFront:
                case MouseAction.AddPointAtEnd:
                case MouseAction.AddPointInBetween:
                    // A false result means there is no line to edit, so the press falls through to
                    // selection. A true result consumes the press even when no vertex was added.
                    if (addLinePoint(s, geo))
                        return;
                    break;
                case MouseAction.AddWayPoint:
                    addWayPoint(s, geo);
                    return;
                case MouseAction.AddSign:
                    addSign(geo);
                    return;
                case MouseAction.CreateRouteWayPoint:
                    addRouteWayPoint(geo);
                    return;
            }
            // A press that hits the range line is consumed by range marking; a miss selects as
            // usual.
            if (PendingRange != null && rangeClick(s))
                return;
            selectAt(s);
        }

        internal void surfaceMouseMove(MouseEventArgs e)
        {
            Point s = e.GetPosition(_surface);
            if (_coords.Visibility == Visibility.Visible)
            {
                Point2D g = screenToGeo(s);
                _coords.Text = string.Format(CultureInfo.InvariantCulture, "{0:F5}° {1:F5}°", g.Y, g.X);
            }
            // Hover marks on junctions update even when no button is down.
            updateHover(s);
            if (!_mouseDown)
                return;
            if (_dragPoint != null)
            {
                // Moves within 3 pixels of the press do not start a drag, so a click only selects.
                if (!_dragMoved && (s - _downPos).Length < 3)
                    return;
                if (!_dragMoved)
                {
                    _dragMoved = true;
                    // The first real move switches to MoveObject; the release switches back to
                    // MoveMap.
                    setMouseAction(MouseAction.MoveObject, false);
                }
                Point2D g = screenToGeo(s);
                // The point keeps its old height here; new heights are requested on release.
                Point3D np = new Point3D(g.X, g.Y, _dragPoint.Point.Z);
                RouteNetwork net = _dragOwner as RouteNetwork;
                // Network junctions move through moveJunction. Other points, including line
                // vertices, are set directly, and the boxes of their line and network are
                // recomputed.
                if (net != null && net.RoutePoints.Contains(_dragPoint))
                {
                    net.moveJunction(_dragPoint, np);
                }
                else
                {
                    _dragPoint.Point = np;
                    LineObject l = _dragPoint.Parent as LineObject;
                    if (l != null)
                        l.calculateBoundingBox();
                    if (net != null)
                        net.calculateBoundingBox();
                }
                // A moved routing way point makes the current route stale; a new route is started
                // on release.
                if (_dragOwner == Routing)
                    Routing.invalidateRoute();
                _surface.InvalidateVisual();
            }
            else if (_panning)
            {
                // The screen offset is rotated by minus the map angle so the map follows the
                // pointer when rotated. At 90°, a drag of (10,0) gives (dx,dy) = (0,-10) in world
                // pixels.
                Vector d = s - _downPos;
                double a = -_angle * Math.PI / 180.0;
                double dx = d.X * Math.Cos(a) - d.Y * Math.Sin(a);
                double dy = d.X * Math.Sin(a) + d.Y * Math.Cos(a);
                Point c = worldPixel(_downCenter, _zoom);
                // The centre moves against the drag, so the map content moves with the pointer.
                _center = geoFromWorld(new Point(c.X - dx, c.Y - dy), _zoom);
                _surface.InvalidateVisual();
            }
        }

        internal void surfaceMouseUp(MouseButtonEventArgs e)
        {
            if (!_mouseDown)
                return;
            _mouseDown = false;
            _surface.ReleaseMouseCapture();
            // Only a drag that moved commits. It requests heights for the new spot, then either
            // restarts routing or records an undo step on the owner.
            if (_dragPoint != null && _dragMoved)
            {
                GeoObject owner = _dragOwner;
                requestHeights(new List<PointObject>() { _dragPoint }, false);
                if (owner == Routing)
                    startRouting();
                else
                    geoEdited(owner);
                setMouseAction(MouseAction.MoveMap, false);
            }
            _dragPoint = null;
            _dragOwner = null;
            _panning = false;
        }

        internal void surfaceMouseWheel(MouseWheelEventArgs e)
        {
            if (!EnableInput)
                return;
            Point s = e.GetPosition(_surface);
            Point2D g = screenToGeo(s);
            // Each wheel turn changes the zoom by half a level, clamped to MinZoom..MaxZoom. For
            // example, from 12 a forward turn gives 12.5 and a backward one 11.5.
            double zoom = Math.Max(MinZoom, Math.Min(MaxZoom, _zoom + (e.Delta > 0 ? 0.5 : -0.5)));
            // The cursor's offset from the view centre is rotated into world axes, so the geo
            // point under the cursor stays under it after zooming.
            double dx = s.X - ActualWidth / 2;
            double dy = s.Y - ActualHeight / 2;
            double a = -_angle * Math.PI / 180.0;
            double ux = dx * Math.Cos(a) - dy * Math.Sin(a);
            double uy = dx * Math.Sin(a) + dy * Math.Cos(a);
            Point w = worldPixel(g, zoom);
            _zoom = zoom;
            // New centre = the cursor point's world pixel at the new zoom minus the rotated
            // offset.
            _center = geoFromWorld(new Point(w.X - ux, w.Y - uy), zoom);
            _surface.InvalidateVisual();
            e.Handled = true;
        }

        private void updateHover(Point s)
        {
            bool changed = false;
            foreach (GeoObject g in GeoObjectList)
            {
                RouteNetwork net = g as RouteNetwork;
                if (net == null)
                    continue;
                foreach (PointObject p in net.RoutePoints)
                {
                    // A junction counts as hovered within 8 screen pixels; a repaint follows only
                    // when some flag changed.
                    bool over = (geoToScreen(p.Point) - s).Length <= 8;
                    if (over != p.IsMouseOver)
                    {
                        p.IsMouseOver = over;
                        changed = true;
                    }
                }
            }
            if (changed)
                _surface.InvalidateVisual();
        }

        private void startDrag(PointObject p, GeoObject owner)
        {
            _dragPoint = p;
            _dragOwner = owner;
        }

        /// <summary>Selects what is under s; a point (or a vertex of the selected line) can then be dragged.</summary>
        private void selectAt(Point s)
        {
            // Routing way points are tested first, last added first, within 10 pixels, and win
            // over every other object.
            for (int i = Routing.WayPoints.Count - 1; i >= 0; i--)
            {
                RouteWayPointObject w = Routing.WayPoints[i];
                if ((geoToScreen(w.Point) - s).Length <= 10)
                {
                    Routing.SelectedObject = w;
                    startDrag(w, Routing);
                    return;
                }
            }
            if (SearchResultVisible)
            {
                // A hit search result is selected, but the press then pans instead of dragging.
                MapSurface.Hit sh = _surface.hitTest(s, SearchResultList);
                if (sh != null)
                {
                    SelectedSearchResult = sh.Object;
                    _panning = true;
                    return;
                }
            }
            MapSurface.Hit h = _surface.hitTest(s, GeoObjectList);
            if (h == null)
            {
                _panning = true;
                return;
            }
            if (h.Object != SelectedObject)
                SelectedObject = h.Object;
            RouteNetwork net = h.Object as RouteNetwork;
            if (net != null)
            {
                // A junction hit arms a drag of that junction and clears the vertex choice.
                if (h.Junction != null)
                {
                    net.SelectedPoint = h.Junction;
                    _selectedVertex = -1;
                    startDrag(h.Junction, net);
                }
                else
                {
                    net.SelectedSegment = h.Line;
                    _selectedVertex = h.Vertex;
                    // Only inner vertices of a segment can be dragged, because its end vertices
                    // are the junctions.
                    if (h.Vertex > 0 && h.Vertex < h.Line.PointCount - 1)
                        startDrag(h.Line.getPoint(h.Vertex), net);
                    else
                        _panning = true;
                }
            }
            else if (h.Object is LineObject)
            {
                // On a plain line any vertex, ends included, can be dragged; a hit off the
                // vertices gives -1 and pans.
                _selectedVertex = h.Vertex;
                if (h.Vertex >= 0)
                    startDrag(h.Line.getPoint(h.Vertex), h.Object);
                else
                    _panning = true;
            }
            else if (h.Object is PointObject)
            {
                startDrag((PointObject)h.Object, h.Object);
            }
            _surface.InvalidateVisual();
        }

        /// <summary>Adds a vertex to the line being edited as the mouse action says; false when there is none.</summary>
        private bool addLinePoint(Point s, Point3D geo)
        {
            LineObject l = editLine();
            if (l == null)
                return false;
            bool inNetwork = SelectedObject is RouteNetwork;
            int idx;
            if (_mouseAction == MouseAction.AddPointInBetween)
            {
                // The new vertex goes after the start of the hit segment. For example, hitting
                // segment 2 (vertices 2 to 3) inserts at index 3. A miss within 12 pixels consumes
                // the click without a change.
                int seg = _surface.hitSegment(l, s, 12);
                if (seg < 0)
                    return true;
                idx = seg + 1;
            }
            else if (_mouseAction == MouseAction.AddPointAtFront)
            {
                // Network segments keep their first and last vertex as junctions, so front and end
                // inserts go one place inside: index 1, or just before the last vertex.
                idx = inNetwork ? 1 : 0;
            }
            else
            {
                idx = inNetwork ? l.PointCount - 1 : l.PointCount;
            }
            // A network segment needs both junction ends before a vertex can go between them.
            if (inNetwork && l.PointCount < 2)
                return true;
            PointObject p = PointObject.createWaypointGeo(geo, null, l);
            l.insertPoint(idx, p);
            _selectedVertex = idx;
            requestHeights(new List<PointObject>() { p }, false);
            // The undo step goes to the line's owner, so for a segment the whole network is
            // snapshotted.
            geoEdited(ownerOf(l));
            return true;
        }

        /// <summary>
        /// On a selected network: adds a junction (or takes the one clicked) and joins it to the
        /// chosen junction by a new segment. Otherwise: puts a new point of interest on the map.
        /// </summary>
        private void addWayPoint(Point s, Point3D geo)
        {
            RouteNetwork net = SelectedObject as RouteNetwork;
            if (net != null)
            {
                PointObject target = null;
                MapSurface.Hit h = _surface.hitTest(s, new List<GeoObject>() { net });
                // Clicking an existing junction reuses it instead of stacking a new one on top.
                if (h != null && h.Junction != null)
                    target = h.Junction;
                if (target == null)
                {
                    target = net.addJunction(geo);
                    requestHeights(new List<PointObject>() { target }, false);
                }
                // Joins the previously chosen junction to the target with a new segment. The first
                // join also sets the network's start, and every join moves its end to the target.
                // The target then becomes the chosen junction, so successive clicks draw a chain.
                if (net.SelectedPoint != null && net.SelectedPoint != target)
                {
                    LineObject seg = net.connect(net.SelectedPoint, target);
                    if (net.StartPointID <= 0)
                        net.StartPointID = net.SelectedPoint.ID;
                    net.EndPointID = target.ID;
                    seg.Name = "";
                }
                net.SelectedPoint = target;
                _selectedVertex = -1;
                geoEdited(net);
                return;
            }
            // Without a network, the click adds a point of interest named by its position and ends
            // the add action.
            PointObject p = new PointObject(PointObject.PointType.POI);
            p.Point = geo;
            p.Name = positionName(geo);
            GeoObjectList.Add(p);
            SelectedObject = p;
            requestHeights(new List<PointObject>() { p }, false);
            setMouseAction(MouseAction.MoveMap, false);
        }

        private void addSign(Point3D geo)
        {
            SignObject so = new SignObject();
            so.Point = geo;
            so.Name = positionName(geo);
            so.Fill = Brushes.Yellow;
            so.Stroke = Brushes.Black;
            so.TextColor = Brushes.Black;
            GeoObjectList.Add(so);
            SelectedObject = so;
            requestHeights(new List<PointObject>() { so }, false);
            setMouseAction(MouseAction.MoveMap, false);
        }

        private void addRouteWayPoint(Point3D geo)
        {
            RouteWayPointObject w = new RouteWayPointObject();
            w.Point = geo;
            w.Name = positionName(geo);
            w.calculateBoundingBox();
            Routing.WayPoints.Add(w);
            Routing.SelectedObject = w;
            raise(RoutePointAdded);
        }

        #endregion

        #region Ranges

        private bool startRange(int type, Brush color, bool keep)
        {
            LineObject l = editLine();
            // Range marking needs a line with at least two vertices. The new range has Start and
            // End -1 until clicks fill them.
            if (l == null || l.PointCount < 2)
                return false;
            _rangeLine = l;
            _rangeKeep = keep;
            _pendingRange = new LineRange() { Type = type, MarkerColor = color };
            if (_mouseAction != MouseAction.MoveMap)
                setMouseAction(MouseAction.MoveMap, false);
            _rangeLine = l;
            _surface.InvalidateVisual();
            return true;
        }

        /// <summary>
        /// Marks a tunnel on the line being edited: the next two clicks on its vertices give start
        /// and end (keep: further tunnels follow until another action is chosen). False when no
        /// line is being edited.
        /// </summary>
        public bool SetTunnel(bool keep)
        {
            return startRange(1, Brushes.Blue, keep);
        }

        /// <summary>As SetTunnel, for a hill (range type 2).</summary>
        public bool SetHill(bool keep)
        {
            return startRange(2, Brushes.Red, keep);
        }

        /// <summary>As SetTunnel, for a sprint (range type 3).</summary>
        public bool SetSprint(bool keep)
        {
            return startRange(3, Brushes.Violet, keep);
        }

        private bool rangeClick(Point s)
        {
            LineObject l = _rangeLine;
            // A click within 12 pixels of a vertex takes that vertex. Otherwise a click within 8
            // pixels of a segment takes the nearer end: closer to vertex 5 than to 6 gives 5.
            int v = _surface.hitVertex(l, s, 12);
            if (v < 0)
            {
                int seg = _surface.hitSegment(l, s, 8);
                if (seg < 0)
                    return false;
                double d0 = (geoToScreen(l.getPoint(seg).Point) - s).Length;
                double d1 = (geoToScreen(l.getPoint(seg + 1).Point) - s).Length;
                v = d0 <= d1 ? seg : seg + 1;
            }
            // The first click sets the start. Clicking the start again is ignored, so a range
            // spans at least two vertices.
            if (_pendingRange.Start < 0)
            {
                _pendingRange.Start = v;
                _surface.InvalidateVisual();
                return true;
            }
            if (v == _pendingRange.Start)
                return true;
            _pendingRange.End = v;
            // The ends may be clicked in either order and are swapped so Start < End. For example,
            // clicks on 7 then 3 give 3..7.
            if (_pendingRange.End < _pendingRange.Start)
            {
                int t = _pendingRange.Start;
                _pendingRange.Start = _pendingRange.End;
                _pendingRange.End = t;
            }
            LineRange done = _pendingRange;
            // Keep mode arms a new empty range of the same type and colour on the same line;
            // otherwise marking ends.
            if (_rangeKeep)
                _pendingRange = new LineRange() { Type = done.Type, MarkerColor = done.MarkerColor };
            else
                _rangeLine = null;
            AddRange(l, done);
            setMouseAction(MouseAction.MoveMap, true);
            return true;
        }

        public void AddRange(LineObject line, LineRange range)
        {
            line.addRange(range);
            geoEdited(ownerOf(line));
        }

        public void DeleteRange(LineObject line, LineRange range)
        {
            // No undo step is recorded when the range was not on the line.
            if (line.removeRange(range))
                geoEdited(ownerOf(line));
        }

        /// <summary>Stops marking a range; otherwise removes the range at the chosen vertex.</summary>
        public void DeleteRange()
        {
            if (_rangeLine != null)
            {
                _rangeLine = null;
                _surface.InvalidateVisual();
                return;
            }
            LineObject l = editLine();
            if (l == null || _selectedVertex < 0)
                return;
            // Removes the first range whose span holds the chosen vertex.
            LineRange r = l.getRangeFromPoint(_selectedVertex);
            if (r != null)
                DeleteRange(l, r);
        }

        #endregion

        #region Deleting and splitting

        /// <summary>Removes the selected object from the map.</summary>
        public void DeleteObject()
        {
            GeoObject g = SelectedObject;
            if (g == null)
                return;
            int idx = GeoObjectList.IndexOf(g);
            if (idx < 0)
                return;
            // A removal is recorded with its list index and no snapshot, so Undo reinserts the
            // same instance there.
            _undo.Add(new UndoEntry() { Target = g, RemovedIndex = idx });
            GeoObjectList.RemoveAt(idx);
        }

        /// <summary>
        /// Removes the chosen vertex of the line being edited (without one: its last vertex). The
        /// ends of a network segment stay, they are its junctions.
        /// </summary>
        public void DeleteLinePoint()
        {
            LineObject l = editLine();
            if (l == null || l.PointCount == 0)
                return;
            // When no vertex is chosen, or the choice is out of range, the last vertex is removed.
            int idx = _selectedVertex >= 0 && _selectedVertex < l.PointCount ? _selectedVertex : l.PointCount - 1;
            // The end vertices of a network segment are junctions and are never removed here.
            if (SelectedObject is RouteNetwork && (idx == 0 || idx == l.PointCount - 1))
                return;
            l.removePoint(idx);
            // The choice stays at the same index, which is now the next vertex, or moves to the
            // new last one. On an emptied line Min gives -1.
            _selectedVertex = Math.Min(idx, l.PointCount - 1);
            geoEdited(ownerOf(l));
        }

        /// <summary>Removes the chosen junction of the selected network with its segments.</summary>
        public void DeleteRouteNetworkPoint()
        {
            RouteNetwork net = SelectedObject as RouteNetwork;
            if (net == null || net.SelectedPoint == null)
                return;
            net.removeJunction(net.SelectedPoint);
            geoEdited(net);
        }

        /// <summary>
        /// Cuts the line being edited at the chosen vertex: a line into two lines, a network
        /// segment into two segments meeting at a new junction.
        /// </summary>
        public void SplitLine()
        {
            LineObject l = editLine();
            // Vertex 0 cannot split a line; splitAt also refuses the last vertex by returning
            // null.
            if (l == null || _selectedVertex <= 0)
                return;
            RouteNetwork net = SelectedObject as RouteNetwork;
            if (net != null)
            {
                if (net.splitSegment(l, _selectedVertex) != null)
                {
                    _selectedVertex = -1;
                    geoEdited(net);
                }
                return;
            }
            // The index is read before the split so the second half lands right after the first.
            int pos = GeoObjectList.IndexOf(l);
            LineObject second = l.splitAt(_selectedVertex);
            if (second == null)
                return;
            // Replaces the name copied by splitAt: "Loop" gives "Loop (2)".
            second.Name = l.Name + " (2)";
            GeoObjectList.Insert(pos + 1, second);
            _selectedVertex = -1;
            geoEdited(l);
        }

        #endregion

        #region Undo

        /// <summary>
        /// Either a removal (RemovedIndex &gt;= 0, no snapshot) or a snapshot of Target taken after
        /// a change.
        /// </summary>
        private class UndoEntry
        {
            public GeoObject Target;
            public GeoObject Snapshot;
            /// <summary>position the object was removed from; -1 for a change</summary>
            public int RemovedIndex = -1;
        }

        /// <summary>
        /// StoreUndoStep drops the oldest entry once the list holds more than 100.
        /// </summary>
        private const int MaxUndo = 100;
        private readonly List<UndoEntry> _undo = new List<UndoEntry>();
        /// <summary>
        /// Set while undoing, so restoring state or changing the list records no new step.
        /// </summary>
        private bool _inUndo;

        /// <summary>
        /// Records the object's state as it is now (after a change); Undo goes back to the state
        /// recorded before. The map records an object when it is added and after each edit on the
        /// map itself.
        /// </summary>
        public void StoreUndoStep(GeoObject g)
        {
            if (g == null || _inUndo)
                return;
            _undo.Add(new UndoEntry() { Target = g, Snapshot = g.createSnapshot() });
            if (_undo.Count > MaxUndo)
                _undo.RemoveAt(0);
        }

        /// <summary>
        /// Takes back the last step: a removed object comes back, a changed object gets its state
        /// before the change, an added object goes.
        /// </summary>
        public void Undo()
        {
            if (_undo.Count == 0)
                return;
            UndoEntry top = _undo[_undo.Count - 1];
            _undo.RemoveAt(_undo.Count - 1);
            _inUndo = true;
            try
            {
                // A removed object is reinserted as the same instance, at the end of the list if
                // the list has shrunk since.
                if (top.RemovedIndex >= 0)
                {
                    GeoObjectList.Insert(Math.Min(top.RemovedIndex, GeoObjectList.Count), top.Target);
                    SelectedObject = top.Target;
                }
                else
                {
                    // The top entry is the state after the last change, so the target state is the
                    // previous snapshot of the same object. For example, after add (A) and edit
                    // (B), Undo drops B and restores A. A second Undo finds nothing before A and
                    // removes the object.
                    UndoEntry prev = null;
                    for (int i = _undo.Count - 1; i >= 0; i--)
                    {
                        if (_undo[i].Target == top.Target && _undo[i].Snapshot != null)
                        {
                            prev = _undo[i];
                            break;
                        }
                    }
                    if (prev != null)
                        top.Target.restoreSnapshot(prev.Snapshot);
                    else
                        GeoObjectList.Remove(top.Target);
                }
            }
            finally
            {
                // The flag is cleared even if restoring throws, so later edits are still recorded.
                _inUndo = false;
            }
            // Vertex indices may not fit the restored geometry, so the choice is dropped.
            _selectedVertex = -1;
            _surface.InvalidateVisual();
            raise(SelectedObjectGeoChanged);
            raise(GeoObjectChanged);
        }

        private void clearUndo()
        {
            _undo.Clear();
        }

        #endregion
    }
}
