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

    /// <summary>
    /// Draws the vehicle icon and an optional name label as camera-facing billboards. It listens to
    /// the world engine so it can be placed on the ground elevation once that is known.
    /// </summary>
    public class DriverActor : Actor, ILocationListener
    {
        private Host fhost;
        private Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObject;
        private Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObjectText;
        private LatLonAlt position;
        private bool posChanged;
        private bool needheight;
        private bool centerSet;
        private int texSize;
        private double lastGoodHeight;
        private long lastGoodHeightTick;
        private double oldScale;
        private double oldTextScale;

        public DriverActor(Host host, Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture texture, Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture texture2D, int tSize, LatLonAlt startPosition, Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture name, BindingsSource source) : base(source)
        {
            this.oldScale = 1.0;
            this.oldTextScale = 1.0;
            this.texSize = tSize;
            this.fhost = host;
            // NaN means no ground height has been reported yet. setPosition then falls back to the
            // height passed in.
            this.lastGoodHeight = double.NaN;
            this.lastGoodHeightTick = 0L;
            this.position = startPosition;
            this.posChanged = false;
            this.graphicsObject = null;
            if (texture != null)
            {
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject obj2 = new Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject();
                this.graphicsObject = obj2;
                obj2.AlphaEnabled = true;
                this.graphicsObject.ZBufferEnabled = true;
                this.graphicsObject.Animation = false;
                this.graphicsObject.Texture = texture;
                Vector3D vd = startPosition.GetVector();
                this.graphicsObject.Position = vd;
                double num = this.texSize;
                Vector2D vd2 = new Vector2D(num, num);
                this.graphicsObject.Scale = vd2;
                // The cast value 2 selects a camera-facing mode; the rotation is still set each
                // frame in Render.
                this.graphicsObject.FaceCamera = (Microsoft.MapPoint.Rendering3D.GraphicsProxy.FaceCamera) 2;
                this.graphicsObject.ProjectionEnabled = true;
            }
            this.graphicsObjectText = null;
            if (name != null)
            {
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject obj3 = new Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject();
                this.graphicsObjectText = obj3;
                obj3.AlphaEnabled = true;
                this.graphicsObjectText.ZBufferEnabled = true;
                this.graphicsObjectText.Animation = false;
                this.graphicsObjectText.Texture = name;
                Vector3D vd3 = startPosition.GetVector();
                this.graphicsObjectText.Position = vd3;
                Vector2D vd4 = new Vector2D((double) name.Width, (double) name.Width);
                this.graphicsObjectText.Scale = vd4;
                this.graphicsObjectText.FaceCamera = (Microsoft.MapPoint.Rendering3D.GraphicsProxy.FaceCamera) 2;
                this.graphicsObjectText.ProjectionEnabled = true;
            }
            // Registering here means the actor must be removed through remove(), and
            // ReleaseResources does that, or the engine keeps a reference to it.
            this.fhost.WorldEngine.AddLocationListener(this);
        }

        private void ReleaseResources()
        {
            // The listener is unregistered before the graphics are torn down, so no elevation
            // callback sees a disposed object.
            this.remove();
            Graphics3DDevice device = GraphicsEngine3D.Instance.Device;
            Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObject = this.graphicsObject;
            if (graphicsObject != null)
            {
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture texture = graphicsObject.Texture;
                // The texture is detached before the object is disposed and disposed separately
                // afterwards. The actor owns both the icon texture and the name texture.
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
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture texture2 = graphicsObjectText.Texture;
                this.graphicsObjectText.Texture = null;
                Helper.removeDelegate(device, this.graphicsObjectText, "Graphics3DDeviceLost");
                Helper.removeDelegate(device, this.graphicsObjectText, "Graphics3DDeviceReset");
                IDisposable disposable2 = this.graphicsObjectText as IDisposable;
                if (disposable2 != null)
                {
                    disposable2.Dispose();
                }
                if (texture2 != null)
                {
                    texture2.Dispose();
                }
            }
            this.graphicsObjectText = null;
        }

        public void setPosition(LatLon pos, double height, double laheight)
        {
            this.position.Latitude = pos.Latitude;
            this.position.Longitude = pos.Longitude;
            this.posChanged = true;
            // A given look-ahead height wins. Otherwise an elevation query is flagged and the
            // caller's height is used only if there is no reported height or it is older than 3 s
            // (30,000,000 ticks of 100 ns).
            if (!double.IsNaN(laheight))
            {
                // Half the icon scale lifts the billboard's center so its bottom rests on the
                // ground, plus 2 units of clearance.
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
                Vector3D vd = this.position.GetVector();
                this.graphicsObject.Position = vd;
            }
            if (this.graphicsObjectText != null)
            {
                LatLonAlt position = this.position;
                // The label sits above the icon: half the label size plus half the icon size above
                // the icon's center.
                position.Altitude += (this.oldTextScale * 0.5) + (this.oldScale * 0.5);
                Vector3D vd2 = position.GetVector();
                this.graphicsObjectText.Position = vd2;
            }
        }

        public void setTexture(Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture texture)
        {
            // This assumes an icon texture was given at construction; otherwise graphicsObject is
            // null here. The old texture is disposed because the actor owns it.
            Microsoft.MapPoint.Rendering3D.GraphicsProxy.Texture texture2 = this.graphicsObject.Texture;
            this.graphicsObject.Texture = texture;
            if (texture2 != null)
            {
                texture2.Dispose();
            }
        }

        public override void Render(SceneState sceneState)
        {
            RenderQueues data = sceneState.GetData<RenderQueues>();
            CameraData data2 = sceneState.GetData<CameraData>();
            if (this.graphicsObject != null)
            {
                Vector3D vector = data2.Snapshot.Position.Vector;
                Vector3D position = this.graphicsObject.Position;
                RollPitchYaw yaw = data2.Snapshot.LocalOrientation.RollPitchYaw;
                // Adding half a turn to the camera yaw makes the billboard's front face the
                // camera.
                RollPitchYaw yaw2 = new RollPitchYaw(0.0, 0.0, yaw.Yaw + 3.1415926535897931);
                this.graphicsObject.RollPitchYaw = yaw2;
                double num = Vector3D.Distance(vector, position);
                // Beyond 20,000 units from the camera, neither the icon nor the label is drawn or
                // rescaled. The label is only drawn when an icon exists.
                if (num < 20000.0)
                {
                    this.SetScale(num);
                    int key;
                    RollPitchYaw yaw3 = data2.Snapshot.LocalOrientation.RollPitchYaw;
                    // Once the camera looks down steeper than 70 degrees (-1.2217 rad), the
                    // billboards are tipped a quarter turn so they lie flat and stay readable from
                    // above.
                    if (yaw3.Pitch >= -1.2217304763960306)
                    {
                        RollPitchYaw yaw5 = data2.Snapshot.LocalOrientation.RollPitchYaw;
                        RollPitchYaw yaw6 = new RollPitchYaw(0.0, 0.0, yaw5.Yaw + 3.1415926535897931);
                        this.graphicsObject.RollPitchYaw = yaw6;
                        // The distance, truncated to int, is the sort key for the alpha queue, so
                        // farther transparent objects order correctly.
                        key = (int) num;
                        data.AddAlphaRenderable(key, this.graphicsObject);
                        if (this.graphicsObjectText != null)
                        {
                            RollPitchYaw yaw7 = data2.Snapshot.LocalOrientation.RollPitchYaw;
                            RollPitchYaw yaw8 = new RollPitchYaw(0.0, 0.0, yaw7.Yaw + 3.1415926535897931);
                            this.graphicsObjectText.RollPitchYaw = yaw8;
                        }
                    }
                    else
                    {
                        RollPitchYaw yaw9 = data2.Snapshot.LocalOrientation.RollPitchYaw;
                        RollPitchYaw yaw10 = new RollPitchYaw(0.0, 1.5707963267948966, yaw9.Yaw + 3.1415926535897931);
                        this.graphicsObject.RollPitchYaw = yaw10;
                        key = (int) num;
                        data.AddAlphaRenderable(key, this.graphicsObject);
                        if (this.graphicsObjectText != null)
                        {
                            RollPitchYaw yaw11 = data2.Snapshot.LocalOrientation.RollPitchYaw;
                            RollPitchYaw yaw12 = new RollPitchYaw(0.0, 1.5707963267948966, yaw11.Yaw + 3.1415926535897931);
                            this.graphicsObjectText.RollPitchYaw = yaw12;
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

        public override void Update(SceneState sceneState)
        {
            // An elevation query is requested only after a move that lacked a look-ahead height.
            // LocationChanged clears needheight when the answer arrives.
            if (this.posChanged && this.needheight)
            {
                this.fhost.WorldEngine.UpdateLocationListener(this);
            }
            base.Update(sceneState);
        }

        public void remove()
        {
            LocationListenerProcessor locationProcessor = Host.GetWorldMemoryDataSource(this.fhost).LocationProcessor;
            // The private pending listener collections are read by reflection and also cleaned, so
            // a listener still queued is not called after removal. The field names must match the
            // engine's internals.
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

        private void SetScale(double distance)
        {
            // The icon scale grows linearly with distance, so its on-screen size stays constant.
            // For example, at 1000 units away the scale is 80.
            double num = distance * 0.08;
            // Exact comparison just skips redundant updates when the distance has not changed.
            if (num != this.oldScale)
            {
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObject = this.graphicsObject;
                if (graphicsObject != null)
                {
                    Vector2D vd = new Vector2D(num, num);
                    graphicsObject.Scale = vd;
                }
                Microsoft.MapPoint.Rendering3D.GraphicsProxy.BillboardGraphicsObject graphicsObjectText = this.graphicsObjectText;
                if (graphicsObjectText != null)
                {
                    double width = graphicsObjectText.Texture.Width;
                    // The label scale is its texture width as a fraction of the control width
                    // times the distance, so its on-screen size also stays roughly constant.
                    double num2 = (width / this.fhost.Control.Width) * distance;
                    this.oldTextScale = num2;
                    Vector2D vd2 = new Vector2D(num2, num2);
                    graphicsObjectText.Scale = vd2;
                }
                this.oldScale = num;
            }
        }

        public virtual LatLon Location
        {
            get
            {
                return this.position.LatLon;
            }
        }

        public virtual void LocationChanged(double groundElevation, double objectElevation)
        {
            if (this.needheight)
            {
                this.lastGoodHeight = objectElevation;
                DateTime now = DateTime.Now;
                this.lastGoodHeightTick = now.Ticks;
                // Applied only when a height was asked for. The value and time are cached so
                // setPosition can keep using it for up to 3 s.
                this.position.Altitude = (this.oldScale * 0.5) + objectElevation + 2.0;
                if (this.graphicsObject != null)
                {
                    Vector3D vd = this.position.GetVector();
                    this.graphicsObject.Position = vd;
                }
                if (this.graphicsObjectText != null)
                {
                    LatLonAlt position = this.position;
                    position.Altitude += (this.oldTextScale * 0.5) + (this.oldScale * 0.5);
                    Vector3D vd2 = position.GetVector();
                    this.graphicsObjectText.Position = vd2;
                }
                this.needheight = false;
            }
        }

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
        /// ReleaseResources runs only on explicit dispose. The finally block makes sure base
        /// disposal still happens if releasing throws.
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
