/*
 * Computes where a map camera sits and which way it looks relative to a moving point, in one of
 * three modes chosen in calcViewpoint. The modes are a top-down overview of OverviewBox when
 * OverviewMode is on and a box is set, a driver's-eye view when EgoMode is on, and otherwise a
 * chase view behind the point. Callers set LookAtPosition, DrivingDirection, Height, Distance,
 * Angle and Pitch through the properties. CalculatePosition, GetViewpoint and InternalMoveTo then
 * recompute the viewpoint from those fields alone. Angle and Pitch are taken in degrees and
 * converted to radians with the factor pi over 180, and overview wins over ego when both flags are
 * set.
 */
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
        /// <summary>
        /// Point the camera is placed relative to; every mode in calcViewpoint reads it.
        /// </summary>
        private LatLonAlt flookAtPosition;
        /// <summary>
        /// Direction of travel as a Cartesian vector; ego and chase modes normalize it, so any
        /// nonzero length works, but a zero vector gives no direction.
        /// </summary>
        private Vector3D fdrivingDirection;
        /// <summary>
        /// Extra altitude added to the eye in ego mode and to the camera in chase mode.
        /// </summary>
        private double fheight;
        /// <summary>
        /// Chase distance behind the point; a tenth of it also raises the look target, so 100 lifts
        /// the target by 10.
        /// </summary>
        private double fdistance;
        /// <summary>
        /// Degrees; yaw about the surface normal in ego mode, turn of the backward offset in chase
        /// mode.
        /// </summary>
        private double fangle;
        /// <summary>
        /// Degrees of pitch, used only in ego mode.
        /// </summary>
        private double fpitch;
        /// <summary>
        /// Read only when overviewMode is true; a null box makes calcViewpoint fall through to the
        /// other modes.
        /// </summary>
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
            // U1 marshals the bool as a single byte across interop.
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

        /// <summary>
        /// Starts in chase mode: overview off with no box, and egoMode left at its default false.
        /// </summary>
        public DriveCamera(Host host) : base(host)
        {
            this.overviewMode = false;
            this.overViewBox = null;
        }

        /// <summary>
        /// Does nothing on activation; the viewpoint comes entirely from calcViewpoint.
        /// </summary>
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

        /// <summary>
        /// Ignores both progress arguments and returns the final camera location as a Cartesian
        /// vector, the same spot GetViewpoint produces.
        /// </summary>
        protected override Vector3D CalculatePosition(double percentComplete, double distanceFromOrigin)
        {
            LatLonAlt point = calcViewpoint(this.flookAtPosition).Position.Location;
            return point.GetVector();
        }

        /// <summary>
        /// Overwrites the passed viewpoint with the freshly computed location and LookAtLookUp on
        /// each call, regardless of percentComplete, and always reports success.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool GetViewpoint(double percentComplete, GeodeticViewpoint viewpoint, double timeSinceLastFrame, [MarshalAs(UnmanagedType.U1)] bool checkTransparency)
        {
            GeodeticViewpoint computedViewpoint = this.calcViewpoint(this.flookAtPosition);
            LatLonAlt location = computedViewpoint.Position.Location;
            viewpoint.Position.Location = location;
            viewpoint.Orientation.LookAtLookUp = computedViewpoint.Orientation.LookAtLookUp;
            return true;
        }

        /// <summary>
        /// Builds the target viewpoint for point from the current fields; the first branch that
        /// applies wins, and each branch returns a new GeodeticViewpoint without changing any
        /// field.
        /// </summary>
        protected GeodeticViewpoint calcViewpoint(LatLonAlt point)
        {
            if (this.overviewMode && (this.overViewBox != null))
            {
                // Box extents are straight-line Cartesian distances between corners: width along
                // the north edge, height along the west edge.
                double fieldOfViewY = base.Camera.FieldOfViewY;
                double aspectRatio = base.Camera.AspectRatio;
                LatLonAlt minCorner = new LatLonAlt(this.overViewBox.MinCoordinate);
                LatLonAlt southWest = minCorner;
                LatLonAlt maxCorner = new LatLonAlt(this.overViewBox.MaxCoordinate);
                LatLonAlt northEast = maxCorner;
                LatLonAlt center = LatLonAlt.CreateUsingDegrees((northEast.LatitudeDegrees + southWest.LatitudeDegrees) * 0.5, (northEast.LongitudeDegrees + southWest.LongitudeDegrees) * 0.5, 0.0);
                LatLonAlt northWest = LatLonAlt.CreateUsingDegrees(northEast.LatitudeDegrees, southWest.LongitudeDegrees, 0.0);
                Vector3D northWestVector = northWest.GetVector();
                Vector3D southWestVector = southWest.GetVector();
                Vector3D northEastVector = northEast.GetVector();
                center.GetVector();
                double boxWidth = Vector3D.Distance(northWestVector, northEastVector);
                double boxHeight = Vector3D.Distance(northWestVector, southWestVector);
                // Widens the vertical extent when the box is wider than the screen aspect allows,
                // so the whole box fits horizontally. For example, with a 4000 m by 1000 m box and
                // an aspect of 1.6, boxHeight becomes 2500.
                if ((boxWidth / boxHeight) > aspectRatio)
                {
                    boxHeight = boxWidth / aspectRatio;
                }
                // Distance at which the vertical field of view covers the box height plus a 10
                // percent margin. Continuing the 2500 example with a 90 degree field of view, tan
                // of 45 degrees is 1, so viewDistance is 2750 * 0.5 = 1375.
                double viewDistance = ((boxHeight * 1.1) * 0.5) / Math.Tan(fieldOfViewY * 0.5);
                // Flips a negative result so the camera distance stays positive whatever sign the
                // tangent has.
                if (viewDistance < 0.0)
                {
                    viewDistance = -viewDistance;
                }
                GeodeticViewpoint viewpoint = new GeodeticViewpoint();
                LatLon position = center.LatLon;
                double surfaceElevation = base.host.WorldEngine.GetSurfaceElevation(position);
                // Altitude is another 10 percent above viewDistance, measured from the terrain at
                // the box center: 1375 gives 1512.5 above the surface.
                center.Altitude = (viewDistance * 1.1) + surfaceElevation;
                viewpoint.Position.Location = center;
                // Pitch of minus a quarter turn in radians, with no roll or yaw, fixes the
                // overview orientation.
                RollPitchYaw yaw = new RollPitchYaw(0.0, -1.5707963267948966, 0.0);
                viewpoint.LocalOrientation.RollPitchYaw = yaw;
                return viewpoint;
            }
            // Driver's-eye branch: the eye sits at the point raised by Height and looks along the
            // travel direction.
            if (this.egoMode)
            {
                GeodeticViewpoint egoViewpoint = new GeodeticViewpoint();
                LatLonAlt vector = point;
                vector.Altitude = point.Altitude + this.fheight;
                egoViewpoint.Position.Location = vector;
                Vector3D direction = this.fdrivingDirection;
                // Normalize leaves direction unit length, so the 5000 multiple below puts the look
                // target 5000 units ahead. A zero driving direction cannot be normalized.
                direction.Normalize();
                Vector3D zAxis = new Vector3D(0.0, 0.0, 1.0);
                Vector3D forward = direction;
                Vector3D sideways = Vector3D.Cross(zAxis, direction);
                Vector3D upward = Vector3D.Cross(forward, sideways);
                // Local up vector at the eye; it is both the yaw axis here and the up vector of
                // the final LookAtLookUp.
                Vector3D normalVector = DatumWGS84.Instance.GetNormalVector(egoViewpoint.Position.Latitude, egoViewpoint.Position.Longitude);
                // The direction is first turned by Angle degrees around the surface normal, then
                // pitched by Pitch degrees around the axis perpendicular to the turned direction
                // and the normal.
                Matrix4x4D yawRotation = Matrix4x4D.RotationAxis(normalVector, this.fangle * 0.017453292519943295);
                Vector3D turned = yawRotation.Transform(direction);
                direction = turned;
                Matrix4x4D pitchRotation = Matrix4x4D.RotationAxis(Vector3D.Cross(turned, normalVector), this.fpitch * 0.017453292519943295);
                Vector3D pitched = pitchRotation.Transform(direction);
                direction = pitched;
                Vector3D lookOffset = (Vector3D) (pitched * 5000.0);
                // The target is built from the unraised point, so the look vector from the raised
                // eye dips by Height over the 5000 units.
                Vector3D target = point.GetVector() + lookOffset;
                Vector3D eyeVector = vector.GetVector();
                Vector3D lookVector = target - eyeVector;
                direction = lookVector;
                egoViewpoint.Orientation.LookAtLookUp = new LookAtLookUp(lookVector, normalVector);
                return egoViewpoint;
            }
            // Chase branch: the camera sits Distance behind the point and looks at a target raised
            // above the point.
            LatLonAlt positionAlt = point;
            positionAlt.Altitude = positionAlt.Altitude + (this.fdistance / 10.0);
            double followDistance = this.fdistance;
            // Backward is the reverse of travel; the cross products below use the fixed Cartesian
            // z axis, not the local surface normal.
            Vector3D followDirection = -this.fdrivingDirection;
            followDirection.Normalize();
            Vector3D a = new Vector3D(0.0, 0.0, 1.0);
            Vector3D backward = followDirection;
            Vector3D side = Vector3D.Cross(a, followDirection);
            // Rotates the backward vector by Angle degrees around the axis perpendicular to it and
            // the sideways vector.
            Matrix4x4D angleRotation = Matrix4x4D.RotationAxis(Vector3D.Cross(backward, side), this.fangle * 0.017453292519943295);
            Vector3D turnedDirection = angleRotation.Transform(followDirection);
            followDirection = turnedDirection;
            // Offset length equals Distance, since the direction was unit length and a rotation
            // keeps length.
            Vector3D offset = (Vector3D) (turnedDirection * followDistance);
            Vector3D offsetPoint = point.GetVector() + offset;
            GeodeticViewpoint followViewpoint = new GeodeticViewpoint();
            LatLonAlt offsetPosition = new LatLonAlt(offsetPoint);
            LatLonAlt cameraPosition = offsetPosition;
            // Camera altitude replaces that of the offset point: point altitude plus Distance/10
            // plus Height, for example 0 + 10 + 20 = 30 for Distance 100 and Height 20.
            cameraPosition.Altitude = positionAlt.Altitude + this.fheight;
            LatLon cameraLatLon = cameraPosition.LatLon;
            // If the terrain at the camera position is higher than that, the camera is put 50
            // units above the surface instead.
            if (cameraPosition.Altitude < base.host.WorldEngine.GetSurfaceElevation(cameraLatLon))
            {
                LatLon liftLatLon = cameraPosition.LatLon;
                cameraPosition.Altitude = base.host.WorldEngine.GetSurfaceElevation(liftLatLon) + 50.0;
            }
            followViewpoint.Position.Location = cameraPosition;
            Vector3D cameraVector = cameraPosition.GetVector();
            Vector3D toTarget = positionAlt.GetVector() - cameraVector;
            followDirection = toTarget;
            Vector3D surfaceNormal = DatumWGS84.Instance.GetNormalVector(followViewpoint.Position.Latitude, followViewpoint.Position.Longitude);
            // Looks from the camera at the raised target, with the surface normal at the camera as
            // up.
            followViewpoint.Orientation.LookAtLookUp = new LookAtLookUp(toTarget, surfaceNormal);
            return followViewpoint;
        }

        /// <summary>
        /// Sets the animation endpoints: destination is computed from the current fields and source
        /// is the camera's present viewpoint, so the fields must be set before a move starts.
        /// </summary>
        protected override void InternalMoveTo()
        {
            base.destination = this.calcViewpoint(this.flookAtPosition);
            base.source = base.Camera.Viewpoint;
        }
    }
}
