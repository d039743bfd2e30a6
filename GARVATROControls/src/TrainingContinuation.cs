/*
 * Value type holding a creation time, a point in time, a distance and its unit; copied on
 * assignment.
 */
using System;

namespace GARVATRO.Controls
{
   struct TrainingContinuation
    {
        public DateTime Created { get; set; }
        public double PointInTime { get; set; }
        public double Distance { get; set; }
        public string DistanceUnit { get; set; }
    }
}
