/*
 * Draws one fixed-size chunk of a long polyline as two line strips: line1 in a progress color for
 * the part already passed and line2 in the base color for the rest. Each segment holds up to
 * SegmentPointCount points, and SegmentIndex places it in the whole sequence, so global index =
 * SegmentIndex × SegmentPointCount + local index. updateSegments uses a progress index to choose
 * whether the chunk is all base (mode 1), all progress (mode 2) or split (mode 3). It rebuilds the
 * strips only when that mode changes or while split, and stores the mode in status. updatePoint
 * then patches one vertex in whichever strip holds it. The static helpers also create and release
 * the line objects used by EvaluationSegment.
 */
using Microsoft.MapPoint.Rendering3D.GraphicsProxy;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Utility.Types;
using Microsoft.MapPoint.Rendering3D.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.MapPoint.Graphics3D;
using Microsoft.MapPoint.Geometry.VectorMath;

namespace GARVATRO.BingView
{
    public class LineSegment : IDisposable
    {
        private LineGraphicsObject line1;
        private LineGraphicsObject line2;
        private int segmentIndex;
        /// <summary>
        /// The starting value -1 matches no mode, so the first updateSegments call always builds
        /// the strips, and updatePoint does nothing until then.
        /// </summary>
        private int status;
        private bool useTwoColors;
        private List<LineActorPoint> points;
        /// <summary>
        /// This is shared by every segment; changing it while segments exist shifts every
        /// SegmentBegin and the local indices derived from it.
        /// </summary>
        public static int SegmentPointCount = 200;

        /// <summary>
        /// Alpha and depth testing are enabled, and LineStrip mode joins each point to the next, so
        /// the vertex order is the drawing order.
        /// </summary>
        public static LineGraphicsObject createLineGraphicsObject(Color c, float width)
        {
            LineGraphicsObject lineGraphicsObject = new LineGraphicsObject();
            lineGraphicsObject.AlphaEnable = true;
            lineGraphicsObject.ZBufferEnable = true;
            lineGraphicsObject.Color = c;
            lineGraphicsObject.Mode = LineMode.LineStrip;
            lineGraphicsObject.Width = width;
            return lineGraphicsObject;
        }
        /// <summary>
        /// The line is detached from the device's lost and reset events before it is disposed;
        /// disposal happens only if the object implements IDisposable.
        /// </summary>
        public static void deleteLineGraphicsObject(LineGraphicsObject line)
        {
            Graphics3DDevice device = GraphicsEngine3D.Instance.Device;
            Helper.removeDelegate(device, line, "Graphics3DDeviceLost");
            Helper.removeDelegate(device, line, "Graphics3DDeviceReset");
            IDisposable disposable = line as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// The first color is the base (line2) and the second the progress color (line1); both
        /// strips have width 10.
        /// </summary>
        public LineSegment(Color line, Color progress)
        {
            useTwoColors = true;
            status = -1;
            line1 = LineSegment.createLineGraphicsObject(progress, 10f);            
            line2 = LineSegment.createLineGraphicsObject(line, 10f);
            points = new List<LineActorPoint>();
        }

        /// <summary>
        /// Both strips are released, but the points are only removed from the list, not disposed.
        /// </summary>
        private void Cleanup()
        {
            LineSegment.deleteLineGraphicsObject(line1);
            line1 = null;
            LineSegment.deleteLineGraphicsObject(line2);
            line2 = null;
            points.Clear();
        }

       
        public LineGraphicsObject Line1
        {
            get
            {
                return line1;
            }
        }
        public LineGraphicsObject Line2
        {
            get
            {
                return line2;
            }
        }
        public int SegmentIndex
        {
            get
            {
                return segmentIndex;
            }
            set
            {
                segmentIndex = value;
            }
        }
        public List<LineActorPoint> Points
        {
            get
            {
                return points;
            }
        }
        public int SegmentBegin
        {
            get
            {
                return segmentIndex * LineSegment.SegmentPointCount;
            }
        }
        /// <summary>
        /// This is one past the last global index. Example: SegmentIndex 2 with 200 points gives
        /// begin 400 and end 600, and the last point is 599.
        /// </summary>
        public int SegmentEnd
        {
            get
            {
                return points.Count + segmentIndex * LineSegment.SegmentPointCount;
            }
        }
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
        /// Example with SegmentIndex 1 and 200 points (global 200 to 399, SegmentEnd 400): a
        /// progressIndex of 150 gives mode 1, 450 gives mode 2, and 250 gives mode 3. A
        /// progressIndex equal to SegmentEnd also falls into mode 3.
        /// </summary>
        public void updateSegments(int progressIndex, LatLonAlt? progressPosition, bool useTwoColors)
        {
            this.useTwoColors = useTwoColors;
            int mode;
            if (useTwoColors)
            {
                if (progressIndex < segmentIndex * LineSegment.SegmentPointCount)
                {
                    mode = 1;
                }
                else if (progressIndex > this.SegmentEnd)
                {
                    mode = 2;
                }               
                else
                {
                    mode = 3;
                }
            }
            else
            {
                mode = 1;
            }
            // Modes 1 and 2 do not depend on where progress lies inside the chunk, so an unchanged
            // mode is skipped. Mode 3 is rebuilt on every call because the split point moves.
            if (mode != status || mode == 3)
            {
                line1.Points.Clear();
                line2.Points.Clear();
                if (mode == 1)
                {
                    foreach (LineActorPoint current in points)
                    {
                        line2.Points.Add(new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(current.Position.GetVector()));
                    }
                }
                else if (mode == 2)
                {
                    foreach (LineActorPoint current in points)
                    {
                        line1.Points.Add(new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(current.Position.GetVector()));
                    }
                }
                else
                {
                    // Example: progressIndex 250 in segment 1 gives local 50. line1 gets points 0
                    // to 49 and then the progress position; line2 starts with that same position
                    // and then points 50 to 199, so the two strips meet without a gap.
                    for (int j = 0; j < points.Count && j < progressIndex - segmentIndex * LineSegment.SegmentPointCount; j++)
                    {
                        line1.Points.Add(new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(points[j].Position.GetVector()));
                    }
                    if (progressPosition.HasValue)
                    {
                        line1.Points.Add(new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(progressPosition.Value.GetVector()));
                        line2.Points.Add(new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(progressPosition.Value.GetVector()));
                    }
                    // In mode 3 progressIndex is at least SegmentBegin, so k starts at 0 or above;
                    // at progressIndex equal to SegmentEnd the loop adds nothing.
                    for (int k = progressIndex - segmentIndex * LineSegment.SegmentPointCount; k < points.Count; k++)
                    {
                        line2.Points.Add(new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(points[k].Position.GetVector()));
                    }
                }
                status = mode;
            }
        }
        /// <summary>
        /// Maps a global index into the strip layout that updateSegments last built, as recorded in
        /// status. Indices outside the built strips are ignored.
        /// </summary>
        public void updatePoint(int index)
        {
            int localIndex = index - segmentIndex * LineSegment.SegmentPointCount;
            int mode = status;
            if (mode != 1)
            {
                if (mode != 2)
                {
                    if (mode == 3)
                    {
                        if (localIndex >= 0 && localIndex < points.Count)
                        {
                            // In mode 3, line1 holds local points 0 to n-1 followed by the
                            // progress vertex, so only indices below line1.Count - 1 are real
                            // points in line1.
                            if (localIndex < line1.Points.Count - 1)
                            {
                                line1.Points[localIndex] = new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(points[localIndex].Position.GetVector());
                            }
                            else
                            {
                                // In mode 3 with the progress vertex present, line2[0] is that
                                // vertex. Example: line1.Count 51 (50 points + progress) and
                                // localIndex 50 give 50 - 51 + 2 = 1, which is line2's slot for
                                // point 50.
                                int line2Index = localIndex - line1.Points.Count + 2;
                                line2Index = ((line2Index >= 0) ? line2Index : 0);
                                if (line2Index < line2.Points.Count)
                                {
                                    line2.Points[line2Index] = new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(points[localIndex].Position.GetVector());
                                }
                            }
                        }
                    }
                }
                else
                {
                    // In mode 2 every point is in line1 in order, so the local index is the vertex
                    // index; mode 1 does the same in line2.
                    if (localIndex >= 0 && localIndex < line1.Points.Count)
                    {
                        line1.Points[localIndex] = new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(points[localIndex].Position.GetVector());
                    }
                }
            }
            else
            {
                if (localIndex >= 0 && localIndex < line2.Points.Count)
                {
                    line2.Points[localIndex] = new Microsoft.MapPoint.Geometry.VectorMath.Vector3F(points[localIndex].Position.GetVector());
                }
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
