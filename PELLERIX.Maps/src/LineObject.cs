using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using WMGeo;

namespace PELLERIX.Maps
{
    /// <summary>
    /// A marked stretch of a line between two of its point indices: 1 tunnel, 2 hill, 3 sprint.
    /// A new range has no points yet (Start and End -1).
    /// </summary>
    public class LineRange
    {
        private object _markerColor;

        public LineRange()
        {
            Start = -1;
            End = -1;
        }

        public LineRange(int start, int end, int type, Brush markerColor)
        {
            Start = start;
            End = end;
            Type = type;
            MarkerColor = markerColor;
        }

        public int Start { get; set; }
        public int End { get; set; }
        public int Type { get; set; }

        public Brush MarkerColor
        {
            get { return (Brush)_markerColor; }
            set { _markerColor = value; }
        }

        /// <summary>A range of the same kind and colour from start to end.</summary>
        internal LineRange copy(int start, int end)
        {
            LineRange r = new LineRange() { Start = start, End = end, Type = Type };
            r._markerColor = _markerColor;
            return r;
        }
    }

    /// <summary>A named leg of a line, from StartDistance to TargetDistance in km.</summary>
    public class LineLeg : INotifyPropertyChanged
    {
        private double _start;
        private double _target;
        private string _name;

        public LineLeg(double startDistance, double targetDistance, string name)
        {
            _start = startDistance;
            _target = targetDistance;
            _name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double StartDistance
        {
            get { return _start; }
            set { _start = value; OnPropertyChanged("StartDistance"); }
        }

        public double TargetDistance
        {
            get { return _target; }
            set { _target = value; OnPropertyChanged("TargetDistance"); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// A polyline of PointObjects (its vertices, whose Parent it is) with ranges and legs. The
    /// points are projected into UTMZone; a line without a zone takes the zone of its first point.
    /// </summary>
    public class LineObject : GeoObject
    {
        private List<PointObject> _points = new List<PointObject>();
        private List<LineRange> _ranges = new List<LineRange>();
        private int _utmZone;
        private double _progressValue = -1;

        public LineObject()
        {
            StrokeThickness = 3;
            Legs = new ObservableCollection<LineLeg>();
        }

        public override bool IsLine
        {
            get { return true; }
        }

        public int UTMZone
        {
            get
            {
                if (_utmZone == 0 && _points.Count > 0)
                    return CoordConvert.GetZoneFromGeo(_points[0].PointGeo2D);
                return _utmZone;
            }
            set { _utmZone = value; }
        }

        /// <summary>ID of the network junction the line starts at.</summary>
        public int StartPointID { get; set; }

        /// <summary>ID of the network junction the line ends at.</summary>
        public int EndPointID { get; set; }

        public ObservableCollection<LineLeg> Legs { get; private set; }

        /// <summary>
        /// Distance reached on the line (compared with the points' DistanceFromStart); the map
        /// draws the stretch up to it as passed. Negative: nothing passed.
        /// </summary>
        public double ProgressValue
        {
            get { return _progressValue; }
            set { _progressValue = value; OnChanged(); }
        }

        public int PointCount
        {
            get { return _points.Count; }
        }

        public PointObject getPoint(int index)
        {
            return _points[index];
        }

        /// <summary>Appends p as the last vertex; p is projected into the line's zone.</summary>
        public void addPoint(PointObject p)
        {
            insertPoint(_points.Count, p);
        }

        /// <summary>
        /// Inserts p before index; ranges behind the new point move on by one, a range around it
        /// grows.
        /// </summary>
        internal void insertPoint(int index, PointObject p)
        {
            if (p.Parent != this)
            {
                p.Parent = this;
                p.Point = p.Point;
            }
            _points.Insert(index, p);
            foreach (LineRange r in _ranges)
            {
                if (r.Start >= index) r.Start++;
                if (r.End >= index) r.End++;
            }
            if (_points.Count == 1)
                BoundingBox = new Box2D(p.PointGeo2D, p.PointGeo2D);
            else
                BoundingBox.expand(p.PointGeo2D);
            OnChanged();
        }

        /// <summary>
        /// Removes the vertex at index. Range indices behind it move back by one; a range left
        /// without points is dropped.
        /// </summary>
        internal void removePoint(int index)
        {
            _points.RemoveAt(index);
            for (int i = _ranges.Count - 1; i >= 0; i--)
            {
                LineRange r = _ranges[i];
                if (r.Start > index) r.Start--;
                if (r.End >= index) r.End--;
                if (r.End < r.Start || r.End < 0)
                    _ranges.RemoveAt(i);
            }
            calculateBoundingBox();
            OnChanged();
        }

        public void removeAllPoints()
        {
            _points.Clear();
            calculateBoundingBox();
            OnChanged();
        }

        public void addRange(LineRange r)
        {
            _ranges.Add(r);
            OnChanged();
        }

        public LineRange getRange(int index)
        {
            return _ranges[index];
        }

        public int getRangeCount()
        {
            return _ranges.Count;
        }

        /// <summary>The first range that holds the point index, or null.</summary>
        public LineRange getRangeFromPoint(int index)
        {
            foreach (LineRange r in _ranges)
            {
                if (r.Start <= index && index <= r.End)
                    return r;
            }
            return null;
        }

        internal bool removeRange(LineRange r)
        {
            bool res = _ranges.Remove(r);
            OnChanged();
            return res;
        }

        public void RemoveRanges()
        {
            _ranges.Clear();
            OnChanged();
        }

        /// <summary>Length along the vertices in km (UTM metres / 1000).</summary>
        public double LengthKM
        {
            get
            {
                double len = 0;
                for (int i = 1; i < _points.Count; i++)
                    len += (_points[i].PointUTM2D - _points[i - 1].PointUTM2D).getNorm();
                return len / 1000.0;
            }
        }

        /// <summary>
        /// Turns the line round: the vertices, the ranges (index i becomes n-1-i), the legs
        /// (distance d becomes length-d) and the network ends.
        /// </summary>
        public void Reverse()
        {
            int n = _points.Count;
            double len = LengthKM;
            _points.Reverse();
            foreach (LineRange r in _ranges)
            {
                int s = r.Start;
                r.Start = n - 1 - r.End;
                r.End = n - 1 - s;
            }
            foreach (LineLeg l in Legs)
            {
                double s = l.StartDistance;
                l.StartDistance = len - l.TargetDistance;
                l.TargetDistance = len - s;
            }
            int id = StartPointID;
            StartPointID = EndPointID;
            EndPointID = id;
            OnChanged();
        }

        /// <summary>
        /// Drops the vertices that lie within epsilon metres of the simplified line
        /// (Douglas-Peucker in UTM). The first and last vertex and all range ends stay; the ranges
        /// are moved to the new indices.
        /// </summary>
        public void Simplify(double epsilon)
        {
            if (_points.Count < 3)
                return;
            // The original index rides along as Z, so the kept vertices can be found again.
            List<Point3D> pts = new List<Point3D>(_points.Count);
            for (int i = 0; i < _points.Count; i++)
            {
                Point2D u = _points[i].PointUTM2D;
                pts.Add(new Point3D(u.X, u.Y, i));
            }
            List<int> keep = new List<int>();
            foreach (LineRange r in _ranges)
            {
                keep.Add(r.Start);
                keep.Add(r.End);
            }
            WMGeo.WMGeo.simplifyShape(pts, epsilon, keep, int.MaxValue);

            List<PointObject> res = new List<PointObject>(pts.Count);
            foreach (Point3D p in pts)
                res.Add(_points[(int)p.Z]);
            _points = res;
            for (int i = 0; i < _ranges.Count; i++)
            {
                _ranges[i].Start = keep[2 * i];
                _ranges[i].End = keep[2 * i + 1];
            }
            calculateBoundingBox();
            OnChanged();
        }

        /// <summary>
        /// Cuts the line at the vertex index: this line keeps the vertices up to index, the
        /// returned line gets a copy of that vertex and the rest, with the ranges and legs that lie
        /// behind the cut. Returns null when index is not an inner vertex.
        /// </summary>
        internal LineObject splitAt(int index)
        {
            if (index <= 0 || index >= _points.Count - 1)
                return null;
            double cutKm = 0;
            for (int i = 1; i <= index; i++)
                cutKm += (_points[i].PointUTM2D - _points[i - 1].PointUTM2D).getNorm() / 1000.0;

            LineObject second = createEmptyCopy();
            second.Name = Name;
            second.StartPointID = 0;
            second.EndPointID = EndPointID;
            EndPointID = 0;
            second.addPoint(new PointObject(_points[index]));
            for (int i = index + 1; i < _points.Count; i++)
                second.addPoint(_points[i]);
            _points.RemoveRange(index + 1, _points.Count - index - 1);

            for (int i = _ranges.Count - 1; i >= 0; i--)
            {
                LineRange r = _ranges[i];
                if (r.Start >= index)
                {
                    // wholly behind the cut
                    _ranges.RemoveAt(i);
                    second._ranges.Insert(0, r.copy(r.Start - index, r.End - index));
                }
                else if (r.End > index)
                {
                    // across the cut: both halves keep their part
                    second._ranges.Insert(0, r.copy(0, r.End - index));
                    r.End = index;
                }
            }
            for (int i = Legs.Count - 1; i >= 0; i--)
            {
                LineLeg l = Legs[i];
                if (l.TargetDistance > cutKm)
                {
                    second.Legs.Insert(0, new LineLeg(Math.Max(0, l.StartDistance - cutKm), l.TargetDistance - cutKm, l.Name));
                    if (l.StartDistance >= cutKm)
                        Legs.RemoveAt(i);
                    else
                        l.TargetDistance = cutKm;
                }
            }
            calculateBoundingBox();
            OnChanged();
            return second;
        }

        /// <summary>A new empty line of the same kind with the same look and zone.</summary>
        protected virtual LineObject createEmptyCopy()
        {
            LineObject l = new LineObject();
            l.copyLook(this);
            return l;
        }

        protected void copyLook(LineObject from)
        {
            base.copyLook(from);
            UTMZone = from._utmZone;
        }

        public override void calculateBoundingBox()
        {
            Box2D b = new Box2D();
            foreach (PointObject p in _points)
                b.expand(p.PointGeo2D);
            BoundingBox = b;
        }

        internal override GeoObject createSnapshot()
        {
            LineObject l = createEmptyCopy();
            l.copyState(this);
            return l;
        }

        internal override void restoreSnapshot(GeoObject snapshot)
        {
            copyState((LineObject)snapshot);
            OnChanged();
        }

        /// <summary>Takes over the state of another line; the vertices are copied, so they stay apart.</summary>
        private void copyState(LineObject from)
        {
            copyBase(from);
            _utmZone = from._utmZone;
            StartPointID = from.StartPointID;
            EndPointID = from.EndPointID;
            _progressValue = from._progressValue;
            _points = new List<PointObject>(from._points.Count);
            foreach (PointObject p in from._points)
            {
                PointObject c = new PointObject(p);
                c.Parent = this;
                _points.Add(c);
            }
            _ranges = new List<LineRange>(from._ranges.Count);
            foreach (LineRange r in from._ranges)
                _ranges.Add(r.copy(r.Start, r.End));
            Legs.Clear();
            foreach (LineLeg leg in from.Legs)
                Legs.Add(new LineLeg(leg.StartDistance, leg.TargetDistance, leg.Name));
            calculateBoundingBox();
            copyExtra(from);
        }

        protected virtual void copyExtra(LineObject from)
        {
        }
    }

    /// <summary>A leg of the map's routing, from one way point to the next, as the route service found it.</summary>
    public class RouteSegment : LineObject
    {
        protected override LineObject createEmptyCopy()
        {
            RouteSegment s = new RouteSegment();
            s.copyLook(this);
            return s;
        }
    }

    /// <summary>A segment of a route network whose course was found by routing, not drawn by hand.</summary>
    public class RouteNetworkRouteSegment : LineObject
    {
        public bool IsRouted { get; set; }

        protected override LineObject createEmptyCopy()
        {
            RouteNetworkRouteSegment s = new RouteNetworkRouteSegment();
            s.copyLook(this);
            s.IsRouted = IsRouted;
            return s;
        }

        protected override void copyExtra(LineObject from)
        {
            RouteNetworkRouteSegment s = from as RouteNetworkRouteSegment;
            if (s != null)
                IsRouted = s.IsRouted;
        }
    }
}
