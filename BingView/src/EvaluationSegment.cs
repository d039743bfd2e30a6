/*
 * Draws one colored line strip of width 20 for the slice [start, end] of a longer point sequence,
 * together with the list of points that feed it. Callers fill Points, then call updateLine to
 * rebuild every vertex. After that, updatePoint refreshes a single vertex when one point moves,
 * turning the global index into a local one by subtracting StartIndex. The line object is created
 * and released through LineSegment's static helpers, and Dispose releases it and empties the list.
 */
using Microsoft.MapPoint.Rendering3D.GraphicsProxy;
using Microsoft.MapPoint.Rendering3D;
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.MapPoint.Graphics3D;
using Microsoft.MapPoint.Geometry.VectorMath;

namespace GARVATRO.BingView
{
    public class EvaluationSegment : IDisposable
    {
        private LineGraphicsObject line;
        private List<LineActorPoint> points;
        private int startIndex;
        private int endIndex;
        public EvaluationSegment(Color c, int start, int end)
        {
            line = LineSegment.createLineGraphicsObject(c, 20f);
            points = new List<LineActorPoint>();
            startIndex = start;
            endIndex = end;
        }
        private void Cleanup()
        {
            // After Cleanup the line field is null, so updateLine or updatePoint must not be
            // called on a disposed segment.
            LineSegment.deleteLineGraphicsObject(line);
            line = null;
            points.Clear();
        }

        public LineGraphicsObject Line
        {
            get
            {
                return line;
            }
        }
        public List<LineActorPoint> Points
        {
            get
            {
                return points;
            }
        }
        public int StartIndex
        {
            get
            {
                return startIndex;
            }
        }
        public int EndIndex
        {
            get
            {
                return endIndex;
            }
        }
        /// <summary>
        /// Returns the first point's position, or null when the segment has no points yet.
        /// </summary>
        public LatLonAlt? Position
        {
            get
            {
                if (points.Count > 0)
                {
                    return points[0].Position;
                }
                return null;
            }
        }

        /// <summary>
        /// Vertex i is built from points[i] in list order, so vertex positions line up with local
        /// point indices; updatePoint relies on this layout.
        /// </summary>
        public void updateLine()
        {
            line.Points.Clear();
            foreach (LineActorPoint current in points)
            {
                line.Points.Add(new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(current.Position.GetVector()));
            }
        }
        /// <summary>
        /// The index is global. Example: StartIndex 200 and index 205 give local slot 5. An index
        /// outside [StartIndex, EndIndex] is ignored, and the vertex must already exist from an
        /// earlier updateLine.
        /// </summary>
        public void updatePoint(int index)
        {
            int num = startIndex;
            if (index >= num && index <= endIndex)
            {
                // num holds startIndex, so both subtractions give the same local index.
                line.Points[index - startIndex]
                    = new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(points[index - num].Position.GetVector());
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Cleanup();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
