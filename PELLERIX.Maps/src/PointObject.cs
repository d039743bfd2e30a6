using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WMGeo;

namespace PELLERIX.Maps
{
    /// <summary>
    /// A geographic point: a vertex of a line (its Parent), a junction of a route network, or a
    /// point of interest of its own. PointUTM2D is the point in the UTM zone of its parent line,
    /// or in its own zone when it has none.
    /// </summary>
    public class PointObject : GeoObject
    {
        public enum PointType
        {
            /// <summary>vertex of a line</summary>
            WayPoint,
            /// <summary>point of interest: a circle with its name</summary>
            POI,
            /// <summary>a circle of POISize pixels at every zoom level</summary>
            PointTypeConstantSize
        }

        private Point3D _point;
        private Point2D _pointUTM;
        private double _poiSize = 8;

        /// <summary>A vertex; the rasterizer creates its inserted points with this constructor.</summary>
        public PointObject()
            : this(PointType.WayPoint)
        {
        }

        public PointObject(PointType type)
        {
            Type = type;
            StrokeThickness = 1;
        }

        /// <summary>A copy of p with the same parent, position, time and speed.</summary>
        public PointObject(PointObject p)
        {
            copyFrom(p);
        }

        public PointType Type { get; private set; }

        /// <summary>The line or network the point belongs to, or null.</summary>
        public GeoObject Parent { get; set; }

        /// <summary>
        /// Geographic position. Setting it projects the point again, in the zone of its parent.
        /// </summary>
        public Point3D Point
        {
            get { return _point; }
            set
            {
                _point = value;
                _pointUTM = CoordConvert.GeoToUTM(new Point2D(value.X, value.Y), UTMZone);
                calculateBoundingBox();
                OnPropertyChanged("Point");
            }
        }

        public Point2D PointGeo2D
        {
            get { return new Point2D(_point.X, _point.Y); }
        }

        public Point2D PointUTM2D
        {
            get { return _pointUTM; }
        }

        /// <summary>The zone PointUTM2D is in: the parent line's, else the point's own.</summary>
        public int UTMZone
        {
            get
            {
                LineObject l = Parent as LineObject;
                if (l != null && l.UTMZone != 0)
                    return l.UTMZone;
                return CoordConvert.GetZoneFromGeo(new Point2D(_point.X, _point.Y));
            }
        }

        public DateTime? Time { get; set; }

        /// <summary>Speed in m/s.</summary>
        public double? Speed { get; set; }

        /// <summary>Distance of the point from the start of its course (as the course counts it).</summary>
        public double DistanceFromStart { get; set; }

        /// <summary>Diameter of a point of interest in pixels.</summary>
        public double POISize
        {
            get { return _poiSize; }
            set { _poiSize = value; OnPropertyChanged("POISize"); }
        }

        /// <summary>Set by the map while the mouse is over the point.</summary>
        public bool IsMouseOver { get; internal set; }

        /// <summary>
        /// A vertex of parent at the geographic position p (the parent's zone is used for its UTM
        /// position).
        /// </summary>
        public static PointObject createWaypointGeo(Point3D p, string name, LineObject parent)
        {
            PointObject po = new PointObject(PointType.WayPoint);
            po.Parent = parent;
            po.Name = name == null ? "" : name;
            po.Point = p;
            return po;
        }

        public static PointObject createWaypointGeo(Point3D p, string name, LineObject parent, double distanceFromStart)
        {
            PointObject po = createWaypointGeo(p, name, parent);
            po.DistanceFromStart = distanceFromStart;
            return po;
        }

        public override void calculateBoundingBox()
        {
            BoundingBox = new Box2D(PointGeo2D, PointGeo2D);
        }

        private void copyFrom(PointObject p)
        {
            copyBase(p);
            Type = p.Type;
            Parent = p.Parent;
            _point = p._point;
            _pointUTM = p._pointUTM;
            _poiSize = p._poiSize;
            Time = p.Time;
            Speed = p.Speed;
            DistanceFromStart = p.DistanceFromStart;
            BoundingBox = new Box2D(PointGeo2D, PointGeo2D);
        }

        internal override GeoObject createSnapshot()
        {
            return new PointObject(this);
        }

        internal override void restoreSnapshot(GeoObject snapshot)
        {
            copyFrom((PointObject)snapshot);
            OnPropertyChanged("Point");
        }
    }

    /// <summary>A sign: the name written in a box (Fill, Stroke, TextColor) standing on the point.</summary>
    public class SignObject : PointObject
    {
        private object _textColor;

        public SignObject()
            : base(PointType.POI)
        {
            Center = new Point2D(0.5, 1.0);
        }

        public Brush TextColor
        {
            get { return (Brush)_textColor; }
            set { _textColor = value; OnPropertyChanged("TextColor"); }
        }

        /// <summary>Where on the box the point is: (0,0) top left, (1,1) bottom right.</summary>
        public Point2D Center { get; set; }

        internal override GeoObject createSnapshot()
        {
            SignObject s = new SignObject();
            s.restoreSnapshot(this);
            return s;
        }

        internal override void restoreSnapshot(GeoObject snapshot)
        {
            SignObject s = (SignObject)snapshot;
            _textColor = s._textColor;
            Center = s.Center;
            base.restoreSnapshot(snapshot);
        }
    }

    /// <summary>A text (the Label's content, optionally outlined) standing on the point.</summary>
    public class TextPointObject : PointObject
    {
        public TextPointObject()
            : base(PointType.POI)
        {
            Center = new Point2D(0.5, 0.5);
        }

        public Label Label { get; set; }

        /// <summary>Draws the text with a Stroke outline and a Fill body.</summary>
        public bool Outline { get; set; }

        /// <summary>Where on the text the point is: (0,0) top left, (1,1) bottom right.</summary>
        public Point2D Center { get; set; }

        internal override GeoObject createSnapshot()
        {
            TextPointObject t = new TextPointObject();
            t.restoreSnapshot(this);
            return t;
        }

        internal override void restoreSnapshot(GeoObject snapshot)
        {
            TextPointObject t = (TextPointObject)snapshot;
            Label = t.Label;
            Outline = t.Outline;
            Center = t.Center;
            base.restoreSnapshot(snapshot);
        }
    }

    /// <summary>An image centred on the point (position markers, riders).</summary>
    public class ImagePointObject : PointObject
    {
        public ImagePointObject()
            : base(PointType.PointTypeConstantSize)
        {
            Image = new Image();
            ImageSize = new Size(32, 32);
        }

        public Image Image { get; set; }

        public Size ImageSize { get; set; }

        internal override GeoObject createSnapshot()
        {
            ImagePointObject i = new ImagePointObject();
            i.restoreSnapshot(this);
            return i;
        }

        internal override void restoreSnapshot(GeoObject snapshot)
        {
            ImagePointObject i = (ImagePointObject)snapshot;
            Image = i.Image;
            ImageSize = i.ImageSize;
            base.restoreSnapshot(snapshot);
        }
    }

    /// <summary>A way point of the map's routing (start, stops, destination).</summary>
    public class RouteWayPointObject : PointObject
    {
        public RouteWayPointObject()
            : base(PointType.POI)
        {
        }

        internal override GeoObject createSnapshot()
        {
            RouteWayPointObject r = new RouteWayPointObject();
            r.restoreSnapshot(this);
            return r;
        }
    }
}
