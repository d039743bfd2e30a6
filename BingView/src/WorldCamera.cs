/*
 * Spins the view around the globe. On each call, calcViewpoint pins the look-at point at 20°
 * latitude, advances its longitude by Speed degrees per elapsed wall-clock second, and places the
 * camera Height above it looking straight down. calcViewpoint changes flookAtPosition and
 * lastStep, so each call moves the camera further. GetViewpoint ignores the animation fraction and
 * copies the newest result, and InternalMoveTo uses it as the destination.
 */
using Microsoft.MapPoint.Rendering3D.Control;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Cameras;
using Microsoft.MapPoint.Rendering3D.Scene;

namespace GARVATRO.BingView
{
    public class WorldCamera : AnimatedCameraController
    {
        private Microsoft.MapPoint.Rendering3D.LatLonAlt flookAtPosition;
        private double fheight;
        private GeodeticViewpoint lastVP;
        private double speed;
        /// <summary>
        /// Ticks of the previous calcViewpoint call; 0 means none yet, so the first step moves
        /// nothing.
        /// </summary>
        protected long lastStep;

        public Microsoft.MapPoint.Rendering3D.LatLonAlt LookAtPosition
        {
            get
            {
                return flookAtPosition;
            }
            set
            {
                flookAtPosition = value;
            }
        }
        public double Height
        {
            get
            {
                return fheight;
            }
            set
            {
                fheight = value;
            }
        }
        public double Speed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
            }
        }

        public WorldCamera(Microsoft.MapPoint.Rendering3D.Host host) : base(host)
        {
            lastStep = 0L;
            // Default height 15,000,000 above the surface and 25 degrees of longitude per second.
            fheight = 15000000.0;
            Speed = 25.0;
        }

        public override void Activate()
        {
            
        }

        public override  void MoveCamera(SceneState sceneState)
        {
            base.MoveCamera(sceneState);
        }

        protected override Vector3D CalculatePosition(double percentComplete, double distanceFromOrigin)
        {
            // The position is the look-at point whatever the fraction of progress.
            return ((Microsoft.MapPoint.Rendering3D.LatLonAlt)flookAtPosition).GetVector();
        }


        protected override bool GetViewpoint(double percentComplete, GeodeticViewpoint viewpoint, double timeSinceLastFrame, bool checkTransparency)
        {
            // Every call recomputes and advances the view, copies its location and orientation
            // into the supplied viewpoint, and reports success.
            GeodeticViewpoint v = calcViewpoint();
            Microsoft.MapPoint.Rendering3D.LatLonAlt tt = v.Position.Location;
            viewpoint.Position.Location = (Microsoft.MapPoint.Rendering3D.LatLonAlt)tt;
            ((Viewpoint)viewpoint).Orientation.LookAtLookUp = ((Viewpoint)v).Orientation.LookAtLookUp;
            return true;
        }

        protected GeodeticViewpoint calcViewpoint()
        {
            double num = 0.0;
            if (lastStep != 0L)
            {
                System.DateTime now = System.DateTime.Now;
                // DateTime ticks are 100 ns, so dividing by 10^7 gives seconds. Example: 5,000,000
                // ticks is 0.5 s, which at Speed 25 moves 12.5°.
                num = (double)(now.Ticks - lastStep) / 10000000.0;
            }
            System.DateTime n2 = System.DateTime.Now;
            lastStep = n2.Ticks;
            // Gaps longer than 3 s count as 1 s, so after a pause the camera advances at most
            // Speed degrees.
            if (num > 3.0)
            {
                num = 1.0;
            }
            flookAtPosition.LatitudeDegrees = 20.0;
            Microsoft.MapPoint.Rendering3D.LatLonAlt t = flookAtPosition;
            double s = t.LongitudeDegrees;
            double d = Speed;
            double mul = num;
            double res = s + (d * mul);

            flookAtPosition.LongitudeDegrees = res;
            GeodeticViewpoint result = new GeodeticViewpoint();
            Microsoft.MapPoint.Rendering3D.LatLonAlt alt3 = (Microsoft.MapPoint.Rendering3D.LatLonAlt)flookAtPosition;
            alt3.Altitude = fheight;
            result.Position.Location = alt3;
            Vector3D up = alt3.GetVector();
            LatLonAlt tmp = LatLonAlt.CreateUsingDegrees(alt3.LatitudeDegrees,alt3.LongitudeDegrees,0.0);
            Vector3D lp = tmp.GetVector();
            // The forward vector points from the camera down to the ground point beneath it, so
            // the view looks straight down. The up vector is the fixed (0, 0, 1).
            Vector3D forward = lp - up;
            Vector3D vector2 = new Vector3D(0.0, 0.0, 1.0);
            ((Viewpoint)result).Orientation.LookAtLookUp = new LookAtLookUp(forward, vector2);
            return result;
        }

        protected override void InternalMoveTo()
        {
            // Computing the destination also advances the longitude and the timing state.
            destination = calcViewpoint();
            if (lastVP != null)
            {
                source = lastVP;
            }
            else
            {
                source =  Camera.Viewpoint;
            }
        }


    }
}
