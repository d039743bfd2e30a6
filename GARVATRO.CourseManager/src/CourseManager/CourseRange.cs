/*
 * Holds a typed stretch of a course, given both by a start and end index and by a start and end
 * distance, as plain settable values.
 */
using System;

namespace GARVATRO.CourseManager
{
    public class CourseRange
    {
        private int _type;

        /// <summary>
        /// Nothing here checks that start does not exceed end or that the indices and distances
        /// describe the same stretch.
        /// </summary>
        private int _startIndex;
        private int _endIndex;

        private double _startDistance;
        private double _endDistance;

        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public int StartIndex
        {
            get { return _startIndex; }
            set { this._startIndex = value; }
        }

        public int EndIndex
        {
            get { return _endIndex; }
            set { this._endIndex = value; }
        }

        public double StartDistance
        {
            get { return _startDistance; }
            set { _startDistance = value; }
        }

        public double EndDistance
        {
            get { return _endDistance; }
            set { _endDistance = value; }
        }
    }
}
