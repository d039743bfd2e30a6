/*
 * Holds one route point with an ID, a height and a position kept both as UTM and as geographic
 * coordinates. Each position setter converts through CoordConvert in the current UTM zone and
 * overwrites the other form, and the copy constructor duplicates all four fields.
 */
using WMGeo;

namespace GARVATRO.CourseManager
{
    public class CourseRoutePoint
    {
        private int _id;

        private Point2D _geoPosition;
        private Point2D _position2D;
        private double _height;

        public CourseRoutePoint()
        {
        }

        /// <summary>
        /// Copies the stored fields, so the copy keeps p's coordinates even if the current UTM zone
        /// has changed since; a null p throws a NullReferenceException.
        /// </summary>
        public CourseRoutePoint(CourseRoutePoint p)
        {
            this._id = p._id;
            this._geoPosition = p._geoPosition;
            this._position2D = p._position2D;
            this._height = p._height;
        }

        #region properties

        public int ID
        {
            get { return _id; }
            set
            {
                _id = value;
            }
        }


        public Point2D Position2D
        {
            get
            {
                return this._position2D;
            }
            set
            {
                this._position2D = value;
                this._geoPosition = CoordConvert.UTMToGeo(value, CoordConvert.CurrentUTMZone);
            }
        }

        public Point3D Position3D
        {
            get
            {
                Point3D ret;
                ret = new Point3D(this._position2D.X, this._position2D.Y, this._height);
                return ret;
            }
        }

        public Point2D GeoPosition
        {
            get
            {
                return this._geoPosition;
            }
            set
            {
                this._geoPosition = value;
                this._position2D = CoordConvert.geoToUTM(value, CoordConvert.CurrentUTMZone);
            }
        }
        public Point3D GeoPosition3D
        {
            get
            {
                Point3D ret;
                ret = new Point3D(this._geoPosition.X, this._geoPosition.Y, this._height);
                return ret;
            }
        }

        /// <summary>
        /// Unlike CoursePoint, the height has no set flag, so Position3D and GeoPosition3D always
        /// use the stored value, which is 0 until assigned.
        /// </summary>
        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }
        #endregion
    }
}
