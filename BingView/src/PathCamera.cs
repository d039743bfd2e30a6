/*
 * Animates the camera along a CameraPath of stored viewpoints. The base AnimatedCameraController
 * drives the motion and asks CalculatePosition and GetViewpoint about each fraction of progress;
 * this class answers from the path. Orientation comes either from the path's saved values or, when
 * UseSavedOrientations is false, from the path's direction of travel with the local surface normal
 * as up. InternalMoveTo hands the base the path's first and last points as source and destination.
 * calculateTrajectory builds a path from a start viewpoint to a lift-off point above the midpoint
 * of the flight, then to a point looking straight down on a box, framed to fit the field of view.
 */
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Control;
using Microsoft.MapPoint.Rendering3D.Cameras;
using Microsoft.MapPoint.Rendering3D.Scene;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.MapPoint.CoordinateSystems;
using Microsoft.MapPoint.Geometry.Geometry2;

namespace GARVATRO.BingView
{
    public class PathCamera : AnimatedCameraController
    {
        private CameraPath path;
        private bool useSavedOrientations;

        public CameraPath Path
        {
            get
            {
                return path;
            }
        }

        public bool UseSavedOrientations
        {
            get { return useSavedOrientations; }
            set { useSavedOrientations = value; }
        }

        public PathCamera(Microsoft.MapPoint.Rendering3D.Host host) : base(host)
        {
            path = new CameraPath();
            // By default the orientations stored in the path are used.
            useSavedOrientations = true;
        }

        public override void Activate()
        {           
        }

        protected override Microsoft.MapPoint.Geometry.VectorMath.Vector3D CalculatePosition(double percentComplete, double distanceFromOrigin)
        {
            // The fraction of progress goes straight to the path, and the resulting geodetic
            // position is turned into a 3D vector for the base controller.
            Microsoft.MapPoint.Rendering3D.LatLonAlt position = path.GetPosition(percentComplete);
            return position.GetVector();
        }


        protected override bool GetViewpoint(double percentComplete, GeodeticViewpoint viewpoint, double timeSinceLastFrame, bool checkTransparency)
        {
            // The orientation is overwritten only when the base reports that it produced a
            // viewpoint.
            bool b = base.GetViewpoint(percentComplete, viewpoint, timeSinceLastFrame, checkTransparency);
            if (b)
            {
                this.SetOrientation(percentComplete, viewpoint);
            }
            return b;
        }

        protected override void InternalMoveTo()
        {
            // The path must already hold points, since the first and last are read here.
            source = path.GetPoint(0);
            destination = path.GetPoint(path.PointCount - 1);
            if (!useSavedOrientations)
            {
                // When orientations are computed, the endpoints are aimed the same way as the
                // frames in between, so the view does not snap at the start or end.
                this.SetOrientation(0, source);
                this.SetOrientation(1, destination);
            }            
        }

        private void SetOrientation(double percentComplete, GeodeticViewpoint viewpoint)
        {
            if (this.useSavedOrientations)
            {
                RollPitchYaw ro = path.GetOrientation(percentComplete);
                viewpoint.LocalOrientation.RollPitchYaw = ro;
            }
            else
            {
                Vector3D forward;

                // Looks 0.01 of the progress ahead; the direction is that future point minus the
                // current camera position.
                Microsoft.MapPoint.Rendering3D.LatLonAlt pos = path.GetPosition(percentComplete + 0.01);
                Vector3D cameraVector = ((Microsoft.MapPoint.Geometry.VectorMath.Position)viewpoint.Position).Vector;
                forward = pos.GetVector() - cameraVector;
                // If the point ahead is less than 0.01 away, the direction is taken instead from
                // the point 0.01 behind toward the camera, so the camera keeps facing the same
                // way.
                if (forward.Length() < 0.01)
                {
                    Microsoft.MapPoint.Rendering3D.LatLonAlt behind = path.GetPosition(percentComplete - 0.01);
                    forward = ((Microsoft.MapPoint.Geometry.VectorMath.Position)viewpoint.Position).Vector - behind.GetVector();
                }
                // The WGS84 surface normal at the camera's latitude and longitude serves as the up
                // vector, which keeps the horizon level.
                Vector3D wgs = DatumWGS84.Instance.GetNormalVector(viewpoint.Position.Latitude, viewpoint.Position.Longitude);

                ((Viewpoint)viewpoint).Orientation.LookAtLookUp = new Microsoft.MapPoint.Geometry.VectorMath.LookAtLookUp(forward, wgs);
            }
        }

        public override void MoveCamera(SceneState sceneState)
        {
            base.MoveCamera(sceneState);
        }

        /// <summary>
        /// Appends two viewpoints after the path's current last point, which must exist. The first
        /// is a high point halfway along the flight and the second looks straight down at the
        /// center of the box.
        /// </summary>
        public void addCalculateTrajectory(Box2 box, double baseheight)
        {
            GeodeticViewpoint lastPointVP = path.GetPoint(path.PointCount - 1);
            GeodeticViewpoint startPointVP;
            double viewDistance;
            GeodeticViewpoint endPointVP;
            RollPitchYaw captureRPY;
            Vector3D minVector;
            RollPitchYaw endRPY;
            Vector3D forward;
            Vector3D up;
            Vector3D farVector;
            Vector3D maxVector;
            double fovY = base.Camera.FieldOfViewY;
            double aspectRatio = base.Camera.AspectRatio;
            Coordinate2D minCoordinate = box.MinCoordinate;
            Microsoft.MapPoint.Rendering3D.LatLonAlt minCorner = new Microsoft.MapPoint.Rendering3D.LatLonAlt(minCoordinate);
            Coordinate2D maxCoordinate = box.MaxCoordinate;
            Microsoft.MapPoint.Rendering3D.LatLonAlt maxCorner = new Microsoft.MapPoint.Rendering3D.LatLonAlt(maxCoordinate);
            // latLonAlt is the box center at altitude 0; farPoint is the corner with maximum
            // latitude and minimum longitude.
            Microsoft.MapPoint.Rendering3D.LatLonAlt latLonAlt = Microsoft.MapPoint.Rendering3D.LatLonAlt.CreateUsingDegrees((maxCorner.LatitudeDegrees + minCorner.LatitudeDegrees) * 0.5, (maxCorner.LongitudeDegrees + minCorner.LongitudeDegrees) * 0.5, 0.0);
            Microsoft.MapPoint.Rendering3D.LatLonAlt farPoint = Microsoft.MapPoint.Rendering3D.LatLonAlt.CreateUsingDegrees(maxCorner.LatitudeDegrees, minCorner.LongitudeDegrees, 0.0);

            farVector = farPoint.GetVector();
            minVector = minCorner.GetVector();
            maxVector = maxCorner.GetVector();
            up = latLonAlt.GetVector();
            // boxWidth runs along the max-latitude edge (farPoint to maxCorner), and frameHeight
            // runs along the min-longitude edge (farPoint to minCorner).
            double boxWidth = Vector3D.Distance(farVector, maxVector);
            double frameHeight = Vector3D.Distance(farVector, minVector);
            // If the box is wider than the screen, the height is raised so the full width fits.
            // Example: width 40000, height 10000 and aspect 1.6 give 4 > 1.6, so frameHeight
            // becomes 25000.
            if ((boxWidth / frameHeight) > aspectRatio)
            {
                frameHeight = boxWidth / aspectRatio;
            }
            // The distance at which half of frameHeight (plus 10% margin) fills half the vertical
            // field of view. Example: 25000 with fovY π/4 gives 13750 / tan(π/8) ≈ 13750 / 0.4142
            // ≈ 33196.
            viewDistance = (((frameHeight * 1.1) * 0.5) / System.Math.Tan(fovY * 0.5));
            if (viewDistance < 0.0)
            {
                viewDistance = -viewDistance;
            }
            startPointVP = new GeodeticViewpoint();
            Vector3D a = ((Microsoft.MapPoint.Geometry.VectorMath.Position)lastPointVP.Position).Vector;
            // forward points from the last path point toward the box center; the midpoint is
            // halfway along that straight line.
            forward = up - a;
            forward.Normalize();
            double flightDistance = Vector3D.Distance(((Microsoft.MapPoint.Geometry.VectorMath.Position)lastPointVP.Position).Vector, up);
            Vector3D v = forward * (flightDistance * 0.5);
            Vector3D midpoint = a + v;
            Microsoft.MapPoint.Rendering3D.LatLonAlt alt = new Microsoft.MapPoint.Rendering3D.LatLonAlt(midpoint);
            // The lift-off altitude rises in steps with the flight distance. Example: 300000 falls
            // in the second band, giving 500000.
            if (flightDistance < 100000.0)
            {
                alt.Altitude = 100000.0;
            }
            else if (flightDistance < 500000.0)
            {
                alt.Altitude = 500000.0;
            }
            else if (flightDistance < 1000000.0)
            {
                alt.Altitude = 1000000.0;
            }
            else
            {
                alt.Altitude = 5000000.0;
            }                    
            startPointVP.Position.Location = alt;
            // A pitch of -π/2 with no roll or yaw looks straight down.
            captureRPY = new RollPitchYaw(0.0, -System.Math.PI * 0.5, 0.0);
            startPointVP.LocalOrientation.RollPitchYaw = captureRPY;
            path.AddPoint(startPointVP);

            endPointVP = new GeodeticViewpoint();
            // The end altitude adds another 10% to the view distance plus baseheight. Example:
            // 33196 × 1.1 + 0 ≈ 36516.
            latLonAlt.Altitude = (viewDistance * 1.1) + baseheight;            
            endPointVP.Position.Location = latLonAlt;
            endRPY = new RollPitchYaw(0.0, -System.Math.PI * 0.5, 0.0);
            endPointVP.LocalOrientation.RollPitchYaw = endRPY;
            path.AddPoint(endPointVP);
        }

        /// <summary>
        /// Rebuilds the path from scratch, so afterward it holds exactly three points: start,
        /// lift-off and end.
        /// </summary>
        public void calculateTrajectory(Box2 box, GeodeticViewpoint start, double baseheight)
        {
            this.path.Clear();
            this.path.AddPoint(start);
            addCalculateTrajectory(box, baseheight);
        }
    }
}
