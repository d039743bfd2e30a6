// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Rendering3D.Scene, .State, .Cameras, .Control):
// scene state data, cameras and camera controllers. A controller's flight is not animated: MoveTo puts the
// camera at the end viewpoint at once and raises Arrived.
using System;
using System.Collections.Generic;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.MapPoint.Rendering3D.Cameras;

namespace Microsoft.MapPoint.Rendering3D.Scene
{
    /// <summary>Per-frame data by type; GetData makes an empty entry when none is held.</summary>
    public class SceneState
    {
        private readonly Dictionary<Type, object> data = new Dictionary<Type, object>();

        public T GetData<T>() where T : class, new()
        {
            object value;
            if (!data.TryGetValue(typeof(T), out value))
            {
                value = new T();
                data[typeof(T)] = value;
            }
            return (T)value;
        }

        public bool TryGetData<T>(out T value) where T : class
        {
            object o;
            if (data.TryGetValue(typeof(T), out o))
            {
                value = (T)o;
                return true;
            }
            value = null;
            return false;
        }

        public void SetData<T>(T value) where T : class
        {
            data[typeof(T)] = value;
        }
    }
}

namespace Microsoft.MapPoint.Rendering3D.State
{
    public class CameraData
    {
        public GeodeticCameraSnapshot Snapshot { get; set; } = new GeodeticCameraSnapshot();
    }

    public class PointerIntersectionData
    {
        private readonly Ray3DIntersection[] intersections;

        public PointerIntersectionData() : this(new Ray3DIntersection[0]) { }
        public PointerIntersectionData(Ray3DIntersection[] intersections) { this.intersections = intersections; }

        /// <summary>Hits under the pointer, nearest first.</summary>
        public Ray3DIntersection[] GetIntersections() { return intersections; }
    }
}

namespace Microsoft.MapPoint.Rendering3D.Cameras
{
    public delegate void CameraArrivedEventHandler(object sender);

    public class GeodeticPosition : Position
    {
        public LatLonAlt Location { get; set; }
        public double Latitude { get { return Location.Latitude; } }
        public double Longitude { get { return Location.Longitude; } }
        public double Altitude { get { return Location.Altitude; } }

        public override Vector3D Vector
        {
            get { return Location.GetVector(); }
            set { Location = new LatLonAlt(value); }
        }
    }

    public class LocalOrientation
    {
        public RollPitchYaw RollPitchYaw { get; set; }
    }

    public class GeodeticViewpoint : Viewpoint
    {
        public GeodeticViewpoint() { position = new GeodeticPosition(); }

        public new GeodeticPosition Position { get { return (GeodeticPosition)position; } }
        public LocalOrientation LocalOrientation { get; } = new LocalOrientation();

        internal GeodeticViewpoint Copy()
        {
            var v = new GeodeticViewpoint();
            v.Position.Location = Position.Location;
            v.LocalOrientation.RollPitchYaw = LocalOrientation.RollPitchYaw;
            v.Orientation.LookAtLookUp = Orientation.LookAtLookUp;
            return v;
        }
    }

    public class GeodeticCameraSnapshot
    {
        public GeodeticPosition Position { get; } = new GeodeticPosition();
        public LocalOrientation LocalOrientation { get; } = new LocalOrientation();
    }

    public class Camera
    {
        public double FieldOfViewY { get; set; } = Math.PI / 4.0;
        public double AspectRatio { get; set; } = 4.0 / 3.0;
        public GeodeticViewpoint Viewpoint { get; set; } = new GeodeticViewpoint();

        internal GeodeticCameraSnapshot GetSnapshot()
        {
            var s = new GeodeticCameraSnapshot();
            s.Position.Location = Viewpoint.Position.Location;
            s.LocalOrientation.RollPitchYaw = Viewpoint.LocalOrientation.RollPitchYaw;
            return s;
        }
    }

    public class CameraController
    {
        protected Host host;

        public CameraController(Host host) { this.host = host; }

        public Camera Camera { get { return host.Camera; } }

        /// <summary>True while this controller is the host's current one.</summary>
        public bool Active { get { return host != null && host.CameraControllers.Current == this; } }

        public virtual void Activate() { }
        public virtual void Deactivate() { }
        public virtual bool UsesActions() { return false; }
    }

    public class CameraControllerCollection
    {
        private CameraController current;

        internal CameraControllerCollection(Host host)
        {
            Default = new CameraController(host);
            current = Default;
        }

        public CameraController Default { get; }

        public CameraController Current
        {
            get { return current; }
            set
            {
                if (current == value)
                    return;
                current?.Deactivate();
                current = value;
                current?.Activate();
            }
        }
    }
}

namespace Microsoft.MapPoint.Rendering3D.Control
{
    using Microsoft.MapPoint.Rendering3D.Scene;

    /// <summary>Controller that flies the camera from source to destination.</summary>
    public abstract class AnimatedCameraController : CameraController
    {
        protected GeodeticViewpoint source;
        protected GeodeticViewpoint destination;

        protected AnimatedCameraController(Host host) : base(host) { }

        public event CameraArrivedEventHandler Arrived;

        public virtual void MoveCamera(SceneState sceneState) { }

        protected virtual Vector3D CalculatePosition(double percentComplete, double distanceFromOrigin)
        {
            return destination != null ? destination.Position.Vector : new Vector3D();
        }

        /// <summary>Places viewpoint at CalculatePosition for this fraction of the flight.</summary>
        protected virtual bool GetViewpoint(double percentComplete, GeodeticViewpoint viewpoint, double timeSinceLastFrame, bool checkTransparency)
        {
            viewpoint.Position.Location = new LatLonAlt(CalculatePosition(percentComplete, 0.0));
            if (destination != null)
            {
                viewpoint.LocalOrientation.RollPitchYaw = destination.LocalOrientation.RollPitchYaw;
                viewpoint.Orientation.LookAtLookUp = destination.Orientation.LookAtLookUp;
            }
            return true;
        }

        protected virtual void InternalMoveTo() { }

        /// <summary>
        /// Starts a flight of duration seconds towards target; next is the controller that takes
        /// over afterwards. The stand-in has no frames to animate in: the camera is put at the end
        /// of the flight at once, then Arrived is raised.
        /// </summary>
        public void MoveTo(GeodeticViewpoint target, CameraController next, double duration)
        {
            destination = target;
            InternalMoveTo();
            var end = new GeodeticViewpoint();
            if (GetViewpoint(1.0, end, duration, false))
                host.Camera.Viewpoint = end;
            Arrived?.Invoke(this);
        }
    }
}
