// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Rendering3D): the host of one globe and its
// engines. Settings are held; the render engine draws no frames, the world engine loads no terrain
// (surface elevation is 0) and only keeps its location listeners.
using System;
using System.Collections.Generic;
using Microsoft.MapPoint.Binding;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.MapPoint.Graphics3D;
using Microsoft.MapPoint.Rendering3D.Atmospherics;
using Microsoft.MapPoint.Rendering3D.Cameras;
using Microsoft.MapPoint.Rendering3D.Scene;
using Microsoft.MapPoint.Rendering3D.Steps.Actors;
using Microsoft.MapPoint.Rendering3D.Utility.Types;
using Microsoft.MapPoint.Rendering3D.WorldMemoryDataStore;

namespace Microsoft.MapPoint.Rendering3D
{
    public class Host
    {
        private bool loadFailed;
        private GraphicsEngine3D graphicsEngine = GraphicsEngine3D.Instance;
        private readonly WorldMemoryDataSource worldMemoryDataSource = new WorldMemoryDataSource();

        // Held as object, so that a host without a control never loads the Windows Forms types.
        private object control;

        /// <summary>A host with no control, e.g. for plug-ins and actors used without a window.</summary>
        public Host()
        {
            Camera = new Camera();
            CameraControllers = new CameraControllerCollection(this);
            RenderEngine = new RenderEngine(this);
            WorldEngine = new WorldEngine(this);
            Navigation = new Navigation(this);
        }

        internal Host(GlobeControl control) : this()
        {
            this.control = control;
        }

        public GlobeControl Control { get { return (GlobeControl)control; } }
        public bool Ready { get; internal set; }
        public Camera Camera { get; }
        public RenderEngine RenderEngine { get; }
        public WorldEngine WorldEngine { get; }
        public Navigation Navigation { get; }
        public CameraControllerCollection CameraControllers { get; }
        public ActorCollection Actors { get; } = new ActorCollection();
        public BindingsManager BindingsManager { get; } = new BindingsManager();
        public DataSourceCollection DataSources { get; } = new DataSourceCollection();
        public CommunicationManager CommunicationManager { get; } = new CommunicationManager();
        public GeometryManager Geometry { get; } = new GeometryManager();
        public bool UpdateNeeded { get; private set; }

        public void NeedUpdate() { UpdateNeeded = true; }

        public static WorldMemoryDataSource GetWorldMemoryDataSource(Host host)
        {
            return host.worldMemoryDataSource;
        }
    }

    public class ActorCollection : List<Actor>
    {
    }

    public class RenderEngine
    {
        private readonly Host host;

        internal RenderEngine(Host host) { this.host = host; }

        public event EventHandler Initialized;

        public Graphics3DDevice Graphics { get { return GraphicsEngine3D.Instance.Device; } }
        public SceneState PreviousSceneState { get; private set; } = new SceneState();
        public long FrameCount { get; private set; }

        /// <summary>Makes the host ready and raises Initialized.</summary>
        public void ManuallyInitializeRender()
        {
            host.Ready = true;
            Initialized?.Invoke(this, EventArgs.Empty);
        }

        public void ManuallyUninitializeRender() { host.Ready = false; }

        /// <summary>Counts a frame and raises the graphics engine's PostRender; nothing is drawn.</summary>
        public void ManuallyRenderNextFrame()
        {
            FrameCount++;
            GraphicsEngine3D.Instance.RaisePostRender();
        }

        public void ShutDownRenderThread() { }
    }

    public class ScaleRanges
    {
        /// <summary>Tile level whose ground resolution fits the scale denominator (level 1 is about 1:295,829,355).</summary>
        public int ScaleToTileLevelOfDetailValue(double scale)
        {
            int level = (int)Math.Round(Math.Log(591657550.5 / scale, 2.0));
            return Math.Max(1, Math.Min(23, level));
        }
    }

    public class WorldEngine
    {
        private readonly Host host;
        private readonly List<ILocationListener> listeners = new List<ILocationListener>();

        internal WorldEngine(Host host) { this.host = host; }

        public ScaleRanges ScaleRanges { get; } = new ScaleRanges();
        public EnvironmentManager Environment { get; } = new EnvironmentManager();

        public bool ShowCursorLocationInformation { get; set; }
        public bool DisplayTileInformation { get; set; }
        public bool UseMetric { get; set; }
        public bool EnableInertia { get; set; }
        public bool EnableScreenDragRegions { get; set; }
        public bool EnableStreetLevelAltitudeAdjustment { get; set; }
        public bool EnableStreetLevelPitchAdjustment { get; set; }
        public bool ShowImmersiveAdvertising { get; set; }
        public bool UseLoadingAnimations { get; set; }
        public bool ShowLoadingErrorFeedback { get; set; }
        public bool ShowBuildings { get; set; }
        public bool ShowBuildingTextures { get; set; }
        public bool ShowNavigationControl { get; set; }
        public bool ShowScale { get; set; }
        public bool ShowLocation { get; set; }
        public bool Display3DCursor { get; set; }
        public bool EnableInput { get; set; } = true;
        public string BaseCopyrightText { get; set; }
        public DateTime WorldDateTime { get; set; } = DateTime.Now;

        /// <summary>Listeners currently registered.</summary>
        public IList<ILocationListener> LocationListeners { get { lock (listeners) return listeners.ToArray(); } }

        /// <summary>Height of the loaded terrain at the position; no terrain is loaded, so 0.</summary>
        public double GetSurfaceElevation(LatLon position) { return 0.0; }

        public void AddLocationListener(ILocationListener listener)
        {
            lock (listeners)
            {
                if (!listeners.Contains(listener))
                    listeners.Add(listener);
            }
            Host.GetWorldMemoryDataSource(host).LocationProcessor.Add(listener);
        }

        public void RemoveLocationListener(ILocationListener listener)
        {
            lock (listeners)
                listeners.Remove(listener);
        }

        public void UpdateLocationListener(ILocationListener listener)
        {
            Host.GetWorldMemoryDataSource(host).LocationProcessor.Add(listener);
        }

        public void ReleaseMemory() { }
    }

    public class Navigation
    {
        private readonly Host host;

        internal Navigation(Host host) { this.host = host; }

        public RollPitchYaw CameraLocalOrientation { get { return host.Camera.Viewpoint.LocalOrientation.RollPitchYaw; } }
        public GeodeticCameraSnapshot CameraSnapshot { get { return host.Camera.GetSnapshot(); } }

        /// <summary>Where the position shows on screen; nothing is shown, so null.</summary>
        public System.Drawing.Point? ScreenPositionFromLatLon(LatLon position) { return null; }
    }

    public enum DataSourceUsage { Terrain, Imagery, Models }

    /// <summary>A data source for one layer: an engine data source object or the address of its manifest.</summary>
    public class DataSourceLayerData
    {
        public DataSourceLayerData(string layerId, string dataSourceId, Microsoft.MapPoint.Data.DataSource dataSource, DataSourceUsage usage)
        {
            LayerId = layerId;
            DataSourceId = dataSourceId;
            DataSource = dataSource;
            Usage = usage;
        }

        public DataSourceLayerData(string layerId, string dataSourceId, string uri, DataSourceUsage usage)
        {
            LayerId = layerId;
            DataSourceId = dataSourceId;
            Uri = uri;
            Usage = usage;
        }

        public string LayerId { get; }
        public string DataSourceId { get; }
        public Microsoft.MapPoint.Data.DataSource DataSource { get; }
        public string Uri { get; }
        public DataSourceUsage Usage { get; }
        public string RequestToken { get; set; }
    }

    public class DataSourceCollection : List<DataSourceLayerData>
    {
        /// <summary>Removes every entry with this layer and data source id; true when one was removed.</summary>
        public bool Remove(string layerId, string dataSourceId)
        {
            return RemoveAll(d => d.LayerId == layerId && d.DataSourceId == dataSourceId) > 0;
        }
    }

    public static class EngineEvents
    {
        public const string Group = "Engine";
    }

    public class CommunicationParameter
    {
        public CommunicationParameter(object value) { Value = value; }
        public object Value { get; }
    }

    public class CommunicationParameterSet : Dictionary<string, CommunicationParameter>
    {
    }

    /// <summary>Engine events by group and name; each attached handler is called with its function name.</summary>
    public class CommunicationManager
    {
        public delegate void EngineEvent(string functionName, CommunicationParameter param);

        private readonly List<Tuple<string, string, string, EngineEvent>> handlers = new List<Tuple<string, string, string, EngineEvent>>();

        public void AttachToEvent(string group, string eventName, string functionName, EngineEvent handler)
        {
            lock (handlers)
                handlers.Add(Tuple.Create(group, eventName, functionName, handler));
        }

        public void RaiseEvent(string group, string eventName, CommunicationParameter param)
        {
            Tuple<string, string, string, EngineEvent>[] list;
            lock (handlers)
                list = handlers.ToArray();
            foreach (var h in list)
            {
                if (h.Item1 == group && h.Item2 == eventName)
                    h.Item4(h.Item3, param);
            }
        }
    }
}
