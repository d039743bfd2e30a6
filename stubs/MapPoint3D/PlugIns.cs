// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.PlugIns and the engine's own plug-ins):
// plug-ins are created from their type by the loader, which reports each load through the host's
// "OnPlugInLoaded" engine event with success, plugInPath and guid, as the engine does.
using System;
using System.Collections.Generic;
using Microsoft.MapPoint.Binding;
using Microsoft.MapPoint.Rendering3D;

namespace Microsoft.MapPoint.PlugIns
{
    public abstract class PlugIn : IDisposable
    {
        private BindingsSource bindingsSource;

        protected PlugIn(Host host) { Host = host; }

        public Host Host { get; }
        public virtual string Name { get { return GetType().Name; } }
        public bool IsActive { get; private set; }

        public BindingsSource BindingsSource
        {
            get
            {
                if (bindingsSource == null)
                    bindingsSource = CreateBindingsSource();
                return bindingsSource;
            }
        }

        public virtual void Activate(object activationObject) { IsActive = true; }
        public virtual void Deactivate() { IsActive = false; }
        public virtual Bindings GetBindings() { return null; }

        protected virtual BindingsSource CreateBindingsSource() { return new BindingsSource(GetType()); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public class PlugInInfo
    {
        internal PlugInInfo(Guid guid, PlugIn plugIn) { Guid = guid; PlugIn = plugIn; }

        public Guid Guid { get; }
        public PlugIn PlugIn { get; }
    }

    public class PlugInLoader
    {
        private readonly Host host;
        private readonly Dictionary<Guid, PlugInInfo> plugIns = new Dictionary<Guid, PlugInInfo>();

        private PlugInLoader(Host host) { this.host = host; }

        public static PlugInLoader CreateLoader(Host host) { return new PlugInLoader(host); }

        /// <summary>Creates the plug-in through its (Host) constructor; the plug-in's Guid attribute names it.</summary>
        public void LoadPlugIn(Type plugInType)
        {
            bool success = false;
            try
            {
                var plugIn = (PlugIn)Activator.CreateInstance(plugInType, host);
                lock (plugIns)
                    plugIns[plugInType.GUID] = new PlugInInfo(plugInType.GUID, plugIn);
                success = true;
            }
            catch (Exception)
            {
            }
            var result = new CommunicationParameterSet();
            result["success"] = new CommunicationParameter(success);
            result["plugInPath"] = new CommunicationParameter(plugInType.Assembly.Location);
            result["guid"] = new CommunicationParameter(plugInType.GUID.ToString());
            host.CommunicationManager.RaiseEvent(EngineEvents.Group, "OnPlugInLoaded", new CommunicationParameter(result));
        }

        public PlugInInfo GetPlugInInfo(Guid guid)
        {
            PlugInInfo info;
            lock (plugIns)
                plugIns.TryGetValue(guid, out info);
            return info;
        }

        public void ActivatePlugIn(Guid guid, object activationObject)
        {
            GetPlugInInfo(guid)?.PlugIn.Activate(activationObject);
        }

        public void ActivatePlugInOnRenderThread(Guid guid, object activationObject)
        {
            ActivatePlugIn(guid, activationObject);
        }

        public void DeactivatePlugInOnRenderThread(Guid guid)
        {
            GetPlugInInfo(guid)?.PlugIn.Deactivate();
        }
    }
}

namespace Microsoft.MapPoint.Rendering3D.NavigationControl
{
    [System.Runtime.InteropServices.Guid("0a5ad3a5-1ec3-4c3f-8a9e-3c1b0e4f0001")]
    public class NavigationPlugIn : Microsoft.MapPoint.PlugIns.PlugIn
    {
        public NavigationPlugIn(Host host) : base(host) { }
    }
}

namespace Microsoft.MapPoint.StreetLevelGeometry
{
    [System.Runtime.InteropServices.Guid("0a5ad3a5-1ec3-4c3f-8a9e-3c1b0e4f0002")]
    public class StreetLevelGeometryPlugin : Microsoft.MapPoint.PlugIns.PlugIn
    {
        public StreetLevelGeometryPlugin(Host host) : base(host) { }
    }
}

namespace Microsoft.MapPoint.HiResModelsPlugin
{
    [System.Runtime.InteropServices.Guid("0a5ad3a5-1ec3-4c3f-8a9e-3c1b0e4f0003")]
    public class HiResModelsPlugIn : Microsoft.MapPoint.PlugIns.PlugIn
    {
        public HiResModelsPlugIn(Host host) : base(host) { }
    }
}
