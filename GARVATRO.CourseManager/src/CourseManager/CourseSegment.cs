using System.Collections.Generic;

namespace GARVATRO.CourseManager
{
    /// <summary>
    /// A CourseSegment object is made of CoursePoints.
    /// </summary>
    public class CourseSegment
    {
        private List<CoursePoint> _points;
        private int _id;
        private int _startID;
        private int _endID;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CourseSegment()
        {
            _points = new List<CoursePoint>();
        }

        /// <summary>
        /// Constructs a copy of the source segment.
        /// </summary>
        /// <param name="cs">The CourseSegment object which should be copied.</param>
        public CourseSegment(CourseSegment cs)
        {
            // The copy gets its own list, so adding or removing points later does not affect cs;
            // CoursePoint is a struct, so each point is copied too.
            _points = new List<CoursePoint>();
            this._id = cs._id;
            this._startID = cs._startID;
            this._endID = cs._endID;

            foreach (CoursePoint cp in cs._points)
            {
                _points.Add(cp);
            }
        }

        #region properties

        /// <summary>
        /// List which holds the CoursePoint objects.
        /// </summary>
        public List<CoursePoint> Points
        {
            // Returns the live list, so callers can change the segment's points in place.
            get { return _points; }
        }

        public int ID
        {
            get { return _id; }
            set { this._id = value; }
        }

        public int StartID
        {
            get { return _startID; }
            set { this._startID = value; }
        }

        public int EndID
        {
            get { return _endID; }
            set { this._endID = value; }
        }

        public double LengthInMeter
        {
            get { return getLengthInMeter(); }
        }
        #endregion

        /// <summary>
        /// Takes the length from the last point's DistanceFromStart, which Course.calculateDistances
        /// sets for the segment's points from the start of the segment. An empty list gives 0.
        /// </summary>
        public double getLengthInMeter()
        {
            double dist = 0;
            if(_points.Count > 0)
            {
                dist = _points[_points.Count - 1].DistanceFromStart;
            }
            return dist;
        }
    }
}
