/*
 * Builds a smooth camera flight path from an ordered list of viewpoints. Each added viewpoint
 * rebuilds two cardinal splines: one through the WGS84 positions and one through the roll, pitch
 * and yaw triples, which are treated as plain 3D points. Callers then sample position and
 * orientation at a parameter t, or take the position curve as a polyline. With fewer than two
 * control points the samplers return empty values and GetPolyline returns null.
 */
using Microsoft.MapPoint.CoordinateSystems;
using Microsoft.MapPoint.Geometry.Geometry2;
using Microsoft.MapPoint.Geometry.Geometry3;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Cameras;
using System;
using System.Collections.Generic;

namespace GARVATRO.BingView
{
    public class CameraPath
    {
        /// <summary>
        /// Spline through the viewpoint locations. AddPoint rebuilds it on every call, and Clear
        /// sets it to null.
        /// </summary>
        private CardinalSpline3 position;
        private CardinalSpline3 orientation;
        private List<GeodeticViewpoint> controlPoints;

        public CameraPath()
        {
            this.controlPoints = new List<GeodeticViewpoint>();
        }

        public int PointCount
        {
            get
            {
                return this.controlPoints.Count;
            }
        }

        public void AddPoint(GeodeticViewpoint point)
        {
            this.controlPoints.Add(point);
            // Both splines are rebuilt from scratch over every control point, so adding n points
            // one at a time copies 1 + 2 + ... + n coordinates in total.
            Coordinate3D[] coordinateArray = new Coordinate3D[this.controlPoints.Count];
            Coordinate3D[] coordinateArray2 = new Coordinate3D[this.controlPoints.Count];
            int index = 0;
            if (0 < this.controlPoints.Count)
            {
                do
                {
                    Coordinate3D coordinated = this.controlPoints[index].Position.Location.GetCoordinate3D();
                    coordinateArray[index] = coordinated;
                    RollPitchYaw rollPitchYaw = this.controlPoints[index].LocalOrientation.RollPitchYaw;
                    // The angles are packed as X = roll, Y = pitch, Z = yaw. GetOrientation
                    // unpacks them in the same order, so the two places must stay in step.
                    Coordinate3D coordinated2 = new Coordinate3D(rollPitchYaw.Roll, rollPitchYaw.Pitch, rollPitchYaw.Yaw);
                    coordinateArray2[index] = coordinated2;
                    index++;
                }
                while (index < this.controlPoints.Count);
            }
            this.position = new CardinalSpline3(Wgs84CoordinateReferenceSystem.Instance, coordinateArray);
            this.orientation = new CardinalSpline3(Cartesian3DCoordinateReferenceSystem.Instance, coordinateArray2);
        }

        public GeodeticViewpoint GetPoint(int index)
        {
            return this.controlPoints[index];
        }

        public void Clear()
        {
            this.position = null;
            this.orientation = null;
            this.controlPoints.Clear();
        }

        public LatLonAlt GetPosition(double t)
        {
            // The guard tests the point count rather than a null spline. After Clear the count is
            // zero, so the null splines are never touched, and a single point also returns Empty
            // even though a spline exists.
            if (this.controlPoints.Count < 2)
            {
                return LatLonAlt.Empty;
            }
            Coordinate3D point = this.position.GetPoint(t);
            return new LatLonAlt(point);
        }

        public Polyline3 GetPolyline()
        {
            if (this.controlPoints.Count < 2)
            {
                return null;
            }
            return this.position.GetPolyline(0x1388);
        }

        public RollPitchYaw GetOrientation(double t)
        {
            if (this.controlPoints.Count < 2)
            {
                return RollPitchYaw.Empty;
            }
            Coordinate3D point = this.orientation.GetPoint(t);
            return new RollPitchYaw(point.X, point.Y, point.Z);
        }
    }
}
