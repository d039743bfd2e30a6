using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using WMGeo;

namespace PELLERIX.Maps
{
    /// <summary>
    /// The map's routing: way points (start, stops, destination) and the route the route service
    /// found through them, one RouteSegment per pair of neighbouring way points. Any change of the
    /// way points makes the route stale (NeedRouting) until the map has asked for a new one.
    /// </summary>
    public class Routing : GeoObject
    {
        private GeoObject _selectedObject;
        private bool _needRouting;

        public Routing()
        {
            Name = "Routing";
            WayPoints = new ObservableCollection<RouteWayPointObject>();
            RouteSegments = new List<RouteSegment>();
            WayPoints.CollectionChanged += WayPoints_CollectionChanged;
        }

        public ObservableCollection<RouteWayPointObject> WayPoints { get; private set; }

        /// <summary>The route found, one segment from each way point to the next.</summary>
        public List<RouteSegment> RouteSegments { get; private set; }

        /// <summary>True while the way points have changed since the route was found.</summary>
        public bool NeedRouting
        {
            get { return _needRouting; }
        }

        /// <summary>The way point chosen in the list or on the map.</summary>
        public GeoObject SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                if (_selectedObject == value)
                    return;
                _selectedObject = value;
                OnPropertyChanged("SelectedObject");
                EventHandler h = SelectedObjectChanged;
                if (h != null)
                    h(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedObjectChanged;

        /// <summary>Raised when the route or a way point changed.</summary>
        public event EventHandler ObjectChanged;

        private void WayPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && _selectedObject != null && e.OldItems.Contains(_selectedObject))
                SelectedObject = null;
            invalidateRoute();
        }

        /// <summary>Marks the route stale after a way point was added, removed or moved.</summary>
        internal void invalidateRoute()
        {
            RouteSegments.Clear();
            _needRouting = WayPoints.Count > 1;
            calculateBoundingBox();
            raiseObjectChanged();
        }

        /// <summary>The way point pairs the route has to be asked for, in travel order.</summary>
        internal List<KeyValuePair<Point2D, Point2D>> getLegs()
        {
            List<KeyValuePair<Point2D, Point2D>> legs = new List<KeyValuePair<Point2D, Point2D>>();
            for (int i = 1; i < WayPoints.Count; i++)
                legs.Add(new KeyValuePair<Point2D, Point2D>(WayPoints[i - 1].PointGeo2D, WayPoints[i].PointGeo2D));
            return legs;
        }

        /// <summary>
        /// Takes the route found for the way points: one list of geographic positions per leg.
        /// Ignored when it does not fit the current way points (they changed meanwhile).
        /// </summary>
        internal bool setRoute(List<List<Point2D>> legs)
        {
            if (legs == null || legs.Count != WayPoints.Count - 1)
                return false;
            RouteSegments.Clear();
            foreach (List<Point2D> leg in legs)
            {
                RouteSegment s = new RouteSegment();
                foreach (Point2D p in leg)
                    s.addPoint(PointObject.createWaypointGeo(new Point3D(p.X, p.Y, WMGeo.WMGeo.NO_ELEVATION_VALUE), null, s));
                RouteSegments.Add(s);
            }
            _needRouting = false;
            calculateBoundingBox();
            raiseObjectChanged();
            return true;
        }

        internal void raiseObjectChanged()
        {
            OnChanged();
            EventHandler h = ObjectChanged;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        /// <summary>Drops the way points and the route.</summary>
        public void Clear()
        {
            SelectedObject = null;
            WayPoints.Clear();
            RouteSegments.Clear();
            _needRouting = false;
            calculateBoundingBox();
            raiseObjectChanged();
        }

        public override void calculateBoundingBox()
        {
            Box2D b = new Box2D();
            foreach (RouteWayPointObject w in WayPoints)
                b.expand(w.PointGeo2D);
            foreach (RouteSegment s in RouteSegments)
            {
                for (int i = 0; i < s.PointCount; i++)
                    b.expand(s.getPoint(i).PointGeo2D);
            }
            BoundingBox = b;
        }

        internal override GeoObject createSnapshot()
        {
            Routing r = new Routing();
            foreach (RouteWayPointObject w in WayPoints)
                r.WayPoints.Add((RouteWayPointObject)w.createSnapshot());
            return r;
        }

        internal override void restoreSnapshot(GeoObject snapshot)
        {
            Routing r = (Routing)snapshot;
            WayPoints.Clear();
            foreach (RouteWayPointObject w in r.WayPoints)
                WayPoints.Add((RouteWayPointObject)w.createSnapshot());
        }
    }
}
