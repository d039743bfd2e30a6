using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using WMGeo;

namespace PELLERIX.Maps
{
    /// <summary>
    /// A network of roads: segments (lines) that run between junctions (RoutePoints). A segment
    /// names its junctions by StartPointID and EndPointID; a course over the network runs from the
    /// junction StartPointID to the junction EndPointID.
    /// </summary>
    public class RouteNetwork : GeoObject
    {
        /// <summary>Line ends closer than this (metres) meet at the same junction.</summary>
        internal const double JunctionTolerance = 1.0;

        private GeoObject _selectedSegment;
        private PointObject _selectedPoint;

        public RouteNetwork()
        {
            StrokeThickness = 3;
            RouteSegments = new ObservableCollection<LineObject>();
            RoutePoints = new ObservableCollection<PointObject>();
            RouteSegments.CollectionChanged += parts_CollectionChanged;
            RoutePoints.CollectionChanged += parts_CollectionChanged;
        }

        /// <summary>The map the network is edited on.</summary>
        public Map MapParent { get; set; }

        public ObservableCollection<LineObject> RouteSegments { get; private set; }

        public ObservableCollection<PointObject> RoutePoints { get; private set; }

        /// <summary>Junction a course over the network starts at.</summary>
        public int StartPointID { get; set; }

        /// <summary>Junction a course over the network ends at.</summary>
        public int EndPointID { get; set; }

        /// <summary>The segment being edited, or null.</summary>
        public GeoObject SelectedSegment
        {
            get { return _selectedSegment; }
            set
            {
                if (_selectedSegment == value)
                    return;
                _selectedSegment = value;
                if (value != null)
                    _selectedPoint = null;
                EventHandler h = SelectedSegmentChanged;
                if (h != null)
                    h(this, EventArgs.Empty);
                OnChanged();
            }
        }

        /// <summary>The junction being edited, or null.</summary>
        public PointObject SelectedPoint
        {
            get { return _selectedPoint; }
            set
            {
                _selectedPoint = value;
                if (value != null)
                    SelectedSegment = null;
                OnChanged();
            }
        }

        public event EventHandler SelectedSegmentChanged;

        private void parts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (GeoObject g in e.NewItems)
                {
                    PointObject p = g as PointObject;
                    if (p != null && p.Parent == null)
                        p.Parent = this;
                }
            }
            calculateBoundingBox();
            OnChanged();
        }

        public PointObject getRoutePoint(int id)
        {
            foreach (PointObject p in RoutePoints)
            {
                if (p.ID == id)
                    return p;
            }
            return null;
        }

        /// <summary>
        /// Builds the junctions from the ends of the segments: a segment end with a junction ID
        /// gives that junction (once, at the first end that names it); an end without ID (0 or
        /// less) joins the junction within a metre of it, or a new junction with the next free ID,
        /// and the segment takes over that ID. The junctions there before are dropped.
        /// </summary>
        public void GenerateRoutePointsFromSegments()
        {
            RoutePoints.Clear();
            int nextID = 1;
            foreach (LineObject l in RouteSegments)
            {
                nextID = Math.Max(nextID, Math.Max(l.StartPointID, l.EndPointID) + 1);
            }
            foreach (LineObject l in RouteSegments)
            {
                if (l.PointCount == 0)
                    continue;
                l.StartPointID = junctionFor(l.getPoint(0), l.StartPointID, ref nextID);
                l.EndPointID = junctionFor(l.getPoint(l.PointCount - 1), l.EndPointID, ref nextID);
            }
            if (StartPointID <= 0 && RoutePoints.Count > 0)
                StartPointID = RoutePoints[0].ID;
            if (EndPointID <= 0 && RoutePoints.Count > 0)
                EndPointID = RoutePoints[RoutePoints.Count - 1].ID;
        }

        private int junctionFor(PointObject end, int id, ref int nextID)
        {
            if (id > 0)
            {
                if (getRoutePoint(id) == null)
                    RoutePoints.Add(createJunction(end, id));
                return id;
            }
            PointObject near = findJunction(end.PointGeo2D, JunctionTolerance);
            if (near != null)
                return near.ID;
            id = nextID++;
            RoutePoints.Add(createJunction(end, id));
            return id;
        }

        private PointObject createJunction(PointObject at, int id)
        {
            PointObject p = new PointObject(PointObject.PointType.POI);
            p.Parent = this;
            p.ID = id;
            p.Point = at.Point;
            return p;
        }

        /// <summary>The junction within tolerance metres of the geographic position, or null.</summary>
        internal PointObject findJunction(Point2D geo, double tolerance)
        {
            PointObject best = null;
            double bestDist = tolerance;
            foreach (PointObject p in RoutePoints)
            {
                int zone = CoordConvert.GetZoneFromGeo(p.PointGeo2D);
                double d = (CoordConvert.GeoToUTM(geo, zone) - CoordConvert.GeoToUTM(p.PointGeo2D, zone)).getNorm();
                if (d <= bestDist)
                {
                    best = p;
                    bestDist = d;
                }
            }
            return best;
        }

        /// <summary>The next free junction ID.</summary>
        internal int nextPointID()
        {
            int id = 0;
            foreach (PointObject p in RoutePoints)
                id = Math.Max(id, p.ID);
            foreach (LineObject l in RouteSegments)
                id = Math.Max(id, Math.Max(l.StartPointID, l.EndPointID));
            return id + 1;
        }

        /// <summary>The next free segment ID.</summary>
        internal int nextSegmentID()
        {
            int id = 0;
            foreach (LineObject l in RouteSegments)
                id = Math.Max(id, l.ID);
            return id + 1;
        }

        /// <summary>Adds a junction at the geographic position with the next free ID.</summary>
        internal PointObject addJunction(Point3D geo)
        {
            PointObject p = new PointObject(PointObject.PointType.POI);
            p.Parent = this;
            p.ID = nextPointID();
            p.Point = geo;
            RoutePoints.Add(p);
            return p;
        }

        /// <summary>Adds a straight segment from junction a to junction b.</summary>
        internal LineObject connect(PointObject a, PointObject b)
        {
            LineObject l = new LineObject();
            l.ID = nextSegmentID();
            l.StartPointID = a.ID;
            l.EndPointID = b.ID;
            l.addPoint(PointObject.createWaypointGeo(a.Point, null, l));
            l.addPoint(PointObject.createWaypointGeo(b.Point, null, l));
            RouteSegments.Add(l);
            return l;
        }

        /// <summary>Moves a junction and the segment ends that meet there.</summary>
        internal void moveJunction(PointObject junction, Point3D geo)
        {
            junction.Point = geo;
            foreach (LineObject l in RouteSegments)
            {
                if (l.PointCount == 0)
                    continue;
                if (l.StartPointID == junction.ID)
                    l.getPoint(0).Point = geo;
                if (l.EndPointID == junction.ID)
                    l.getPoint(l.PointCount - 1).Point = geo;
                l.calculateBoundingBox();
            }
            calculateBoundingBox();
            OnChanged();
        }

        /// <summary>Removes a junction together with every segment that starts or ends there.</summary>
        internal void removeJunction(PointObject junction)
        {
            for (int i = RouteSegments.Count - 1; i >= 0; i--)
            {
                LineObject l = RouteSegments[i];
                if (l.StartPointID == junction.ID || l.EndPointID == junction.ID)
                {
                    if (SelectedSegment == l)
                        SelectedSegment = null;
                    RouteSegments.RemoveAt(i);
                }
            }
            RoutePoints.Remove(junction);
            if (SelectedPoint == junction)
                SelectedPoint = null;
        }

        /// <summary>
        /// Cuts a segment at its vertex index: a new junction is made there and the segment goes
        /// on as two segments meeting at it. Returns the new junction, or null for an end vertex.
        /// </summary>
        internal PointObject splitSegment(LineObject segment, int index)
        {
            int pos = RouteSegments.IndexOf(segment);
            if (pos < 0)
                return null;
            Point3D at = segment.getPoint(index).Point;
            LineObject second = segment.splitAt(index);
            if (second == null)
                return null;
            PointObject junction = addJunction(at);
            segment.EndPointID = junction.ID;
            second.StartPointID = junction.ID;
            second.ID = nextSegmentID();
            RouteSegments.Insert(pos + 1, second);
            return junction;
        }

        public override void calculateBoundingBox()
        {
            Box2D b = new Box2D();
            foreach (LineObject l in RouteSegments)
            {
                for (int i = 0; i < l.PointCount; i++)
                    b.expand(l.getPoint(i).PointGeo2D);
            }
            foreach (PointObject p in RoutePoints)
                b.expand(p.PointGeo2D);
            BoundingBox = b;
        }

        internal override GeoObject createSnapshot()
        {
            RouteNetwork n = new RouteNetwork();
            n.copyState(this);
            return n;
        }

        internal override void restoreSnapshot(GeoObject snapshot)
        {
            _selectedSegment = null;
            _selectedPoint = null;
            copyState((RouteNetwork)snapshot);
            OnChanged();
        }

        private void copyState(RouteNetwork from)
        {
            copyBase(from);
            MapParent = from.MapParent;
            StartPointID = from.StartPointID;
            EndPointID = from.EndPointID;
            RouteSegments.Clear();
            foreach (LineObject l in from.RouteSegments)
                RouteSegments.Add((LineObject)l.createSnapshot());
            RoutePoints.Clear();
            foreach (PointObject p in from.RoutePoints)
            {
                PointObject c = new PointObject(p);
                c.Parent = this;
                RoutePoints.Add(c);
            }
            calculateBoundingBox();
        }
    }
}
