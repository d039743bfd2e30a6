namespace GARVATRO.BingView
{
    using Microsoft.MapPoint.CoordinateSystems;
    using Microsoft.MapPoint.Geometry.Geometry2;
    using Microsoft.MapPoint.Geometry.VectorMath;
    using Microsoft.MapPoint.Rendering3D;
    using Microsoft.MapPoint.Rendering3D.Cameras;
    using Microsoft.MapPoint.Rendering3D.Control;
    using Microsoft.MapPoint.Rendering3D.Scene;
    using System;
    using System.Runtime.InteropServices;

    public class DriveCamera : AnimatedCameraController
    {
        private LatLonAlt flookAtPosition;
        private Vector3D fdrivingDirection;
        private double fheight;
        private double fdistance;
        private double fangle;
        private double fpitch;
        private Box2 overViewBox;
        private bool overviewMode;
        private bool egoMode;

        public LatLonAlt LookAtPosition
        {
            get
            {
                return this.flookAtPosition;
            }
            set
            {
                this.flookAtPosition = value;
            }
        }

        public Vector3D DrivingDirection
        {
            get
            {
                return this.fdrivingDirection;
            }
            set
            {
                this.fdrivingDirection = value;
            }
        }

        public double Height
        {
            get
            {
                return this.fheight;
            }
            set
            {
                this.fheight = value;
            }
        }

        public double Distance
        {
            get
            {
                return this.fdistance;
            }
            set
            {
                this.fdistance = value;
            }
        }

        public double Angle
        {
            get
            {
                return this.fangle;
            }
            set
            {
                this.fangle = value;
            }
        }

        public double Pitch
        {
            get
            {
                return this.fpitch;
            }
            set
            {
                this.fpitch = value;
            }
        }

        public Box2 OverviewBox
        {
            get
            {
                return this.overViewBox;
            }
            set
            {
                this.overViewBox = value;
            }
        }

        public bool OverviewMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.overviewMode;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.overviewMode = value;
            }
        }

        public bool EgoMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.egoMode;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.egoMode = value;
            }
        }

        public DriveCamera(Host host) : base(host)
        {
            this.overviewMode = false;
            this.overViewBox = null;
        }

        public override void Activate()
        {
        }

        public override void MoveCamera(SceneState sceneState)
        {
            base.MoveCamera(sceneState);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool UsesActions()
        {
            return true;
        }

        protected override Vector3D CalculatePosition(double percentComplete, double distanceFromOrigin)
        {
            LatLonAlt point = calcViewpoint(this.flookAtPosition).Position.Location;
            return point.GetVector();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool GetViewpoint(double percentComplete, GeodeticViewpoint viewpoint, double timeSinceLastFrame, [MarshalAs(UnmanagedType.U1)] bool checkTransparency)
        {
            GeodeticViewpoint viewpoint2 = this.calcViewpoint(this.flookAtPosition);
            LatLonAlt location = viewpoint2.Position.Location;
            viewpoint.Position.Location = location;
            viewpoint.Orientation.LookAtLookUp = viewpoint2.Orientation.LookAtLookUp;
            return true;
        }

        protected GeodeticViewpoint calcViewpoint(LatLonAlt point)
        {
            // Overview mode needs a box; without one, the camera falls through to the ego or
            // follow view.
            if (this.overviewMode && (this.overViewBox != null))
            {
                double num = base.Camera.FieldOfViewY;
                double aspectRatio = base.Camera.AspectRatio;
                LatLonAlt alt2 = new LatLonAlt(this.overViewBox.MinCoordinate);
                LatLonAlt alt3 = alt2;
                LatLonAlt alt4 = new LatLonAlt(this.overViewBox.MaxCoordinate);
                LatLonAlt alt5 = alt4;
                // The center is the midpoint in degrees of the two box corners at altitude zero.
                // This midpoint assumes the box does not cross the antimeridian.
                LatLonAlt center = LatLonAlt.CreateUsingDegrees((alt5.LatitudeDegrees + alt3.LatitudeDegrees) * 0.5, (alt5.LongitudeDegrees + alt3.LongitudeDegrees) * 0.5, 0.0);
                LatLonAlt alt7 = LatLonAlt.CreateUsingDegrees(alt5.LatitudeDegrees, alt3.LongitudeDegrees, 0.0);
                Vector3D vd = alt7.GetVector();
                Vector3D vd2 = alt3.GetVector();
                Vector3D vd3 = alt5.GetVector();
                center.GetVector();
                double num3 = Vector3D.Distance(vd, vd3);
                double num2 = Vector3D.Distance(vd, vd2);
                // Widens the vertical extent when the box is wider than the screen aspect allows,
                // so the whole box fits horizontally. For example, with a 4000 m by 1000 m box and
                // an aspect of 1.6, num2 becomes 2500.
                if ((num3 / num2) > aspectRatio)
                {
                    num2 = num3 / aspectRatio;
                }
                // Half the padded width divided by tan of half the vertical field of view gives
                // the distance at which that width fills the view. The 1.1 factor adds 10% margin
                // around the box.
                double num5 = ((num2 * 1.1) * 0.5) / Math.Tan(num * 0.5);
                if (num5 < 0.0)
                {
                    num5 = -num5;
                }
                GeodeticViewpoint viewpoint = new GeodeticViewpoint();
                LatLon position = center.LatLon;
                double surfaceElevation = base.host.WorldEngine.GetSurfaceElevation(position);
                // Altitude is measured above the terrain under the box center, again padded by
                // 10%, so the whole box stays in view over high ground.
                center.Altitude = (num5 * 1.1) + surfaceElevation;
                viewpoint.Position.Location = center;
                // A pitch of minus a quarter turn points the camera straight down over the center.
                RollPitchYaw yaw = new RollPitchYaw(0.0, -1.5707963267948966, 0.0);
                viewpoint.LocalOrientation.RollPitchYaw = yaw;
                return viewpoint;
            }
            // In ego mode the eye sits fheight above the vehicle and looks along the driving
            // direction. That direction is turned by fangle about the local up axis, then by
            // fpitch about the sideways axis.
            if (this.egoMode)
            {
                GeodeticViewpoint viewpoint2 = new GeodeticViewpoint();
                LatLonAlt vector = point;
                vector.Altitude = point.Altitude + this.fheight;
                viewpoint2.Position.Location = vector;
                Vector3D vd8 = this.fdrivingDirection;
                // Normalize leaves vd8 unit length, so the 5000 multiple below puts the look
                // target 5000 units ahead. A zero driving direction cannot be normalized.
                vd8.Normalize();
                Vector3D vd9 = new Vector3D(0.0, 0.0, 1.0);
                Vector3D vd10 = vd8;
                Vector3D vd11 = Vector3D.Cross(vd9, vd8);
                Vector3D vd12 = Vector3D.Cross(vd10, vd11);
                Vector3D normalVector = DatumWGS84.Instance.GetNormalVector(viewpoint2.Position.Latitude, viewpoint2.Position.Longitude);
                // Angle and pitch are held in degrees and converted to radians here.
                Matrix4x4D xd = Matrix4x4D.RotationAxis(normalVector, this.fangle * 0.017453292519943295);
                Vector3D vd13 = xd.Transform(vd8);
                vd8 = vd13;
                Matrix4x4D xd2 = Matrix4x4D.RotationAxis(Vector3D.Cross(vd13, normalVector), this.fpitch * 0.017453292519943295);
                Vector3D vd14 = xd2.Transform(vd8);
                vd8 = vd14;
                Vector3D vd15 = (Vector3D) (vd14 * 5000.0);
                Vector3D vd16 = point.GetVector() + vd15;
                Vector3D vd17 = vector.GetVector();
                // The look vector runs from the raised eye to a point ahead of the vehicle's own
                // position, so with zero pitch the view tilts slightly down.
                Vector3D vd18 = vd16 - vd17;
                vd8 = vd18;
                viewpoint2.Orientation.LookAtLookUp = new LookAtLookUp(vd18, normalVector);
                return viewpoint2;
            }
            // Follow mode keeps the camera fdistance behind the vehicle, opposite the driving
            // direction, and turned by fangle. The look-at target is raised by a tenth of that
            // distance.
            LatLonAlt positionAlt = point;
            positionAlt.Altitude = positionAlt.Altitude + (this.fdistance / 10.0);
            double num6 = this.fdistance;
            Vector3D vd19 = -this.fdrivingDirection;
            vd19.Normalize();
            Vector3D a = new Vector3D(0.0, 0.0, 1.0);
            Vector3D vd22 = vd19;
            Vector3D vd23 = Vector3D.Cross(a, vd19);
            Matrix4x4D xd3 = Matrix4x4D.RotationAxis(Vector3D.Cross(vd22, vd23), this.fangle * 0.017453292519943295);
            Vector3D vd24 = xd3.Transform(vd19);
            vd19 = vd24;
            Vector3D vd25 = (Vector3D) (vd24 * num6);
            Vector3D vd26 = point.GetVector() + vd25;
            GeodeticViewpoint viewpoint3 = new GeodeticViewpoint();
            LatLonAlt alt10 = new LatLonAlt(vd26);
            LatLonAlt alt11 = alt10;
            // Only the lat/lon of the offset point is kept; altitude is set from the raised target
            // plus fheight, not taken from the vector sum.
            alt11.Altitude = positionAlt.Altitude + this.fheight;
            LatLon alt12 = alt11.LatLon;
            // If the camera would end up below the terrain, it is lifted to 50 above the surface
            // so it never sits underground.
            if (alt11.Altitude < base.host.WorldEngine.GetSurfaceElevation(alt12))
            {
                LatLon alt13 = alt11.LatLon;
                alt11.Altitude = base.host.WorldEngine.GetSurfaceElevation(alt13) + 50.0;
            }
            viewpoint3.Position.Location = alt11;
            Vector3D vd27 = alt11.GetVector();
            Vector3D vd29 = positionAlt.GetVector() - vd27;
            vd19 = vd29;
            Vector3D vd28 = DatumWGS84.Instance.GetNormalVector(viewpoint3.Position.Latitude, viewpoint3.Position.Longitude);
            viewpoint3.Orientation.LookAtLookUp = new LookAtLookUp(vd29, vd28);
            return viewpoint3;
        }

        protected override void InternalMoveTo()
        {
            // Before an animated move, the tween runs from the current camera viewpoint to the
            // viewpoint computed for the current mode.
            base.destination = this.calcViewpoint(this.flookAtPosition);
            base.source = base.Camera.Viewpoint;
        }
    }
}
