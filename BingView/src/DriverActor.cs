/*
 * Draws a moving marker on the 3D map as an icon billboard with an optional text label billboard
 * above it, and keeps it at ground height. setPosition moves the marker, and when no ground height
 * is passed in it sets needheight. Update then hands the actor to UpdateLocationListener, and
 * LocationChanged takes the elevation it receives and moves both billboards. Render scales the
 * billboards with camera distance through SetScale and queues them for alpha rendering, and the
 * last scales feed the altitude offsets used when positioning. Dispose releases both billboards
 * and their textures after remove has unhooked the actor from the location-listener bookkeeping.
 */
namespace GARVATRO.BingView
{
    using Microsoft.MapPoint.Binding;
    using Microsoft.MapPoint.Geometry.VectorMath;
    using Microsoft.MapPoint.Graphics3D;
    using Microsoft.MapPoint.Rendering3D;
    using Microsoft.MapPoint.Rendering3D.GraphicsProxy;
    using Microsoft.MapPoint.Rendering3D.Scene;
    using Microsoft.MapPoint.Rendering3D.State;
    using Microsoft.MapPoint.Rendering3D.Steps.Actors;
    using Microsoft.MapPoint.Rendering3D.Utility;
    using Microsoft.MapPoint.Rendering3D.Utility.Types;
    using Microsoft.MapPoint.Rendering3D.WorldMemoryDataStore;
    using Microsoft.MapPoint.Utility;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class DriverActor : Actor, ILocationListener
    {
        private Host fhost;
        private Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObject;
        private Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObjectText;
        private LatLonAlt position;
        /// <summary>
        /// Set by setPosition; together with needheight it decides whether Update requests a new
        /// elevation.
        /// </summary>
        private bool posChanged;
        /// <summary>
        /// True while the marker waits for an elevation; only LocationChanged clears it.
        /// </summary>
        private bool needheight;
        private bool centerSet;
        /// <summary>
        /// Starting width and height of the icon billboard.
        /// </summary>
        private int texSize;
        /// <summary>
        /// Elevation last received in LocationChanged, NaN until the first one arrives.
        /// </summary>
        private double lastGoodHeight;
        /// <summary>
        /// DateTime.Now ticks when lastGoodHeight arrived; one tick is 100 nanoseconds.
        /// </summary>
        private long lastGoodHeightTick;
        /// <summary>
        /// Last icon scale applied, starting at 1.0; half of it is added to every altitude computed
        /// for the marker.
        /// </summary>
        private double oldScale;
        /// <summary>
        /// Last label scale; half of it plus half the icon scale lifts the label above the marker
        /// position.
        /// </summary>
        private double oldTextScale;

        /// <summary>
        /// Both billboards are optional: a null texture leaves no icon and a null name leaves no
        /// label. The icon starts at tSize by tSize and the label at its texture width in both
        /// axes, both placed at startPosition. The actor registers itself as a location listener at
        /// the end, which remove undoes.
        /// </summary>
        public DriverActor(Host host, Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture texture, Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture texture2D, int tSize, LatLonAlt startPosition, Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture name, BindingsSource source) : base(source)
        {
            this.oldScale = 1.0;
            this.oldTextScale = 1.0;
            this.texSize = tSize;
            this.fhost = host;
            this.lastGoodHeight = double.NaN;
            this.lastGoodHeightTick = 0L;
            this.position = startPosition;
            this.posChanged = false;
            this.graphicsObject = null;
            if (texture != null)
            {
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject icon = new Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject();
                this.graphicsObject = icon;
                icon.AlphaEnabled = true;
                this.graphicsObject.ZBufferEnabled = true;
                this.graphicsObject.Animation = false;
                this.graphicsObject.Texture = texture;
                Vector3D iconPosition = startPosition.GetVector();
                this.graphicsObject.Position = iconPosition;
                double iconSize = this.texSize;
                Vector2D iconScale = new Vector2D(iconSize, iconSize);
                this.graphicsObject.Scale = iconScale;
                this.graphicsObject.FaceCamera = (Microsoft.MapPoint.Rendering3D.GraphicsProxy.FaceCamera) 2;
                this.graphicsObject.ProjectionEnabled = true;
            }
            this.graphicsObjectText = null;
            if (name != null)
            {
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject label = new Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject();
                this.graphicsObjectText = label;
                label.AlphaEnabled = true;
                this.graphicsObjectText.ZBufferEnabled = true;
                this.graphicsObjectText.Animation = false;
                this.graphicsObjectText.Texture = name;
                Vector3D labelPosition = startPosition.GetVector();
                this.graphicsObjectText.Position = labelPosition;
                Vector2D labelScale = new Vector2D((double) name.Width, (double) name.Width);
                this.graphicsObjectText.Scale = labelScale;
                this.graphicsObjectText.FaceCamera = (Microsoft.MapPoint.Rendering3D.GraphicsProxy.FaceCamera) 2;
                this.graphicsObjectText.ProjectionEnabled = true;
            }
            this.fhost.WorldEngine.AddLocationListener(this);
        }

        /// <summary>
        /// Unhooks the listener first. Then, for each billboard, it detaches the texture, removes
        /// the device-lost and device-reset handlers, disposes the object if it is IDisposable, and
        /// disposes the texture captured beforehand. Both fields end null.
        /// </summary>
        private void ReleaseResources()
        {
            this.remove();
            Graphics3DDevice device = GraphicsEngine3D.Instance.Device;
            Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObject = this.graphicsObject;
            if (graphicsObject != null)
            {
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture texture = graphicsObject.Texture;
                this.graphicsObject.Texture = null;
                Helper.removeDelegate(device, this.graphicsObject, "Graphics3DDeviceLost");
                Helper.removeDelegate(device, this.graphicsObject, "Graphics3DDeviceReset");
                IDisposable disposable = this.graphicsObject as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                if (texture != null)
                {
                    texture.Dispose();
                }
            }
            this.graphicsObject = null;
            Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObjectText = this.graphicsObjectText;
            if (graphicsObjectText != null)
            {
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture labelTexture = graphicsObjectText.Texture;
                this.graphicsObjectText.Texture = null;
                Helper.removeDelegate(device, this.graphicsObjectText, "Graphics3DDeviceLost");
                Helper.removeDelegate(device, this.graphicsObjectText, "Graphics3DDeviceReset");
                IDisposable labelDisposable = this.graphicsObjectText as IDisposable;
                if (labelDisposable != null)
                {
                    labelDisposable.Dispose();
                }
                if (labelTexture != null)
                {
                    labelTexture.Dispose();
                }
            }
            this.graphicsObjectText = null;
        }

        /// <summary>
        /// Altitude comes from laheight when it is a number. Otherwise the marker waits for
        /// LocationChanged, and height is used only if no elevation has arrived yet or the last one
        /// is more than 30000000 ticks (3 seconds) old; if not, the previous altitude stays. Each
        /// case adds half the current icon scale plus 2, so laheight 100 with the initial scale 1.0
        /// gives 102.5.
        /// </summary>
        public void setPosition(LatLon pos, double height, double laheight)
        {
            this.position.Latitude = pos.Latitude;
            this.position.Longitude = pos.Longitude;
            this.posChanged = true;
            if (!double.IsNaN(laheight))
            {
                this.position.Altitude = (this.oldScale * 0.5) + laheight + 2.0;
            }
            else
            {
                this.needheight = true;
                if (double.IsNaN(this.lastGoodHeight) || ((DateTime.Now.Ticks - this.lastGoodHeightTick) > 30000000L))
                {
                    this.position.Altitude = (this.oldScale * 0.5) + height + 2.0;
                }
            }
            if (this.graphicsObject != null)
            {
                Vector3D iconVector = this.position.GetVector();
                this.graphicsObject.Position = iconVector;
            }
            // The label sits higher by half the label scale plus half the icon scale; with both at
            // 1.0 that gives 103.5 for the example above.
            if (this.graphicsObjectText != null)
            {
                LatLonAlt position = this.position;
                position.Altitude += (this.oldTextScale * 0.5) + (this.oldScale * 0.5);
                Vector3D labelVector = position.GetVector();
                this.graphicsObjectText.Position = labelVector;
            }
        }

        /// <summary>
        /// Swaps the icon texture and disposes the old one. The icon is used without a null check,
        /// so the actor must have been built with an icon texture.
        /// </summary>
        public void setTexture(Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture texture)
        {
            Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture oldTexture = this.graphicsObject.Texture;
            this.graphicsObject.Texture = texture;
            if (oldTexture != null)
            {
                oldTexture.Dispose();
            }
        }

        /// <summary>
        /// Queues nothing unless an icon exists and the camera is within 20000 units of it; the
        /// label is queued only inside that same block.
        /// </summary>
        public override void Render(SceneState sceneState)
        {
            RenderQueues data = sceneState.GetData<RenderQueues>();
            CameraData cameraData = sceneState.GetData<CameraData>();
            if (this.graphicsObject != null)
            {
                Vector3D vector = cameraData.Snapshot.Position.Vector;
                Vector3D position = this.graphicsObject.Position;
                RollPitchYaw yaw = cameraData.Snapshot.LocalOrientation.RollPitchYaw;
                // Yaw is the camera's yaw plus half a turn, so the billboard faces back toward the
                // camera.
                RollPitchYaw facing = new RollPitchYaw(0.0, 0.0, yaw.Yaw + 3.1415926535897931);
                this.graphicsObject.RollPitchYaw = facing;
                double distance = Vector3D.Distance(vector, position);
                if (distance < 20000.0)
                {
                    // Rescales before queueing, so the scales used for the altitude offsets follow
                    // the latest render distance.
                    this.SetScale(distance);
                    int key;
                    RollPitchYaw cameraRpy = cameraData.Snapshot.LocalOrientation.RollPitchYaw;
                    // -1.2217 radians is -70 degrees. While the camera pitch is no lower than
                    // that, the billboards stand upright; below it they are laid flat with a
                    // quarter-turn pitch.
                    if (cameraRpy.Pitch >= -1.2217304763960306)
                    {
                        RollPitchYaw uprightCameraRpy = cameraData.Snapshot.LocalOrientation.RollPitchYaw;
                        RollPitchYaw upright = new RollPitchYaw(0.0, 0.0, uprightCameraRpy.Yaw + 3.1415926535897931);
                        this.graphicsObject.RollPitchYaw = upright;
                        // The queue key is the distance truncated to int, and the label uses the
                        // same key.
                        key = (int) distance;
                        data.AddAlphaRenderable(key, this.graphicsObject);
                        if (this.graphicsObjectText != null)
                        {
                            RollPitchYaw uprightLabelCameraRpy = cameraData.Snapshot.LocalOrientation.RollPitchYaw;
                            RollPitchYaw labelUpright = new RollPitchYaw(0.0, 0.0, uprightLabelCameraRpy.Yaw + 3.1415926535897931);
                            this.graphicsObjectText.RollPitchYaw = labelUpright;
                        }
                    }
                    else
                    {
                        RollPitchYaw flatCameraRpy = cameraData.Snapshot.LocalOrientation.RollPitchYaw;
                        RollPitchYaw flat = new RollPitchYaw(0.0, 1.5707963267948966, flatCameraRpy.Yaw + 3.1415926535897931);
                        this.graphicsObject.RollPitchYaw = flat;
                        key = (int) distance;
                        data.AddAlphaRenderable(key, this.graphicsObject);
                        if (this.graphicsObjectText != null)
                        {
                            RollPitchYaw flatLabelCameraRpy = cameraData.Snapshot.LocalOrientation.RollPitchYaw;
                            RollPitchYaw labelFlat = new RollPitchYaw(0.0, 1.5707963267948966, flatLabelCameraRpy.Yaw + 3.1415926535897931);
                            this.graphicsObjectText.RollPitchYaw = labelFlat;
                        }
                    }
                    Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObjectText = this.graphicsObjectText;
                    if (graphicsObjectText != null)
                    {
                        data.AddAlphaRenderable(key, graphicsObjectText);
                    }
                }
            }
        }

        /// <summary>
        /// The actor is handed to UpdateLocationListener only while a moved marker still waits for
        /// an elevation.
        /// </summary>
        public override void Update(SceneState sceneState)
        {
            if (this.posChanged && this.needheight)
            {
                this.fhost.WorldEngine.UpdateLocationListener(this);
            }
            base.Update(sceneState);
        }

        /// <summary>
        /// Reads the processor's pendingListeners list and pendingListenersLookup dictionary by
        /// field name through Helper.getFieldValue before unregistering. It then takes this actor
        /// out of the engine, the processor and both pending collections. Either field may come
        /// back null, and that case is checked.
        /// </summary>
        public void remove()
        {
            LocationListenerProcessor locationProcessor = Host.GetWorldMemoryDataSource(this.fhost).LocationProcessor;
            ReusableList<ILocationListener> list = (ReusableList<ILocationListener>) Helper.getFieldValue(locationProcessor, "pendingListeners");
            Dictionary<ILocationListener, IMultipleLocationListener> dictionary = (Dictionary<ILocationListener, IMultipleLocationListener>) Helper.getFieldValue(locationProcessor, "pendingListenersLookup");
            this.fhost.WorldEngine.RemoveLocationListener(this);
            locationProcessor.Remove(this);
            if ((list != null) && list.Contains(this))
            {
                list.Remove(this);
            }
            if ((dictionary != null) && dictionary.ContainsKey(this))
            {
                dictionary.Remove(this);
            }
        }

        /// <summary>
        /// Icon scale grows linearly with distance, so 1000 units gives 80. Label scale is its
        /// texture width over the control width times distance, for example 128 / 800 * 1000 = 160.
        /// Nothing changes when the icon scale equals the previous one, and the label texture must
        /// be set because its Width is read.
        /// </summary>
        private void SetScale(double distance)
        {
            double scale = distance * 0.08;
            if (scale != this.oldScale)
            {
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObject = this.graphicsObject;
                if (graphicsObject != null)
                {
                    Vector2D iconScale = new Vector2D(scale, scale);
                    graphicsObject.Scale = iconScale;
                }
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObjectText = this.graphicsObjectText;
                if (graphicsObjectText != null)
                {
                    double width = graphicsObjectText.Texture.Width;
                    double textScale = (width / this.fhost.Control.Width) * distance;
                    this.oldTextScale = textScale;
                    Vector2D labelScale = new Vector2D(textScale, textScale);
                    graphicsObjectText.Scale = labelScale;
                }
                this.oldScale = scale;
            }
        }

        /// <summary>
        /// Reported to the location listener interface as latitude and longitude only.
        /// </summary>
        public virtual LatLon Location
        {
            get
            {
                return this.position.LatLon;
            }
        }

        /// <summary>
        /// Does nothing unless an elevation is pending. Otherwise it records objectElevation and
        /// the time for setPosition's 3 second check, and sets the altitude to that elevation plus
        /// half the icon scale plus 2. It then moves both billboards the same way setPosition does
        /// and clears the flag.
        /// </summary>
        public virtual void LocationChanged(double groundElevation, double objectElevation)
        {
            if (this.needheight)
            {
                this.lastGoodHeight = objectElevation;
                DateTime now = DateTime.Now;
                this.lastGoodHeightTick = now.Ticks;
                this.position.Altitude = (this.oldScale * 0.5) + objectElevation + 2.0;
                if (this.graphicsObject != null)
                {
                    Vector3D iconVector = this.position.GetVector();
                    this.graphicsObject.Position = iconVector;
                }
                if (this.graphicsObjectText != null)
                {
                    LatLonAlt position = this.position;
                    position.Altitude += (this.oldTextScale * 0.5) + (this.oldScale * 0.5);
                    Vector3D labelVector = position.GetVector();
                    this.graphicsObjectText.Position = labelVector;
                }
                this.needheight = false;
            }
        }

        /// <summary>
        /// Together with MinLod, reports the full level-of-detail range to the listener interface.
        /// </summary>
        public virtual TileLevelOfDetail MaxLod
        {
            get
            {
                return TileLevelOfDetail.MaxLod;
            }
        }

        public virtual TileLevelOfDetail MinLod
        {
            get
            {
                return TileLevelOfDetail.MinLod;
            }
        }

        /// <summary>
        /// When disposing, releases the billboards and textures; base.Dispose(true) sits in
        /// finally, so it runs even if the release throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
