/*
 * Draws a textured billboard label above a map location and keeps it at terrain height through
 * world-engine location-listener callbacks. The constructor builds the billboard and registers the
 * actor. setPosition moves it and sets posChanged. Update then requests a new elevation when the
 * position changed or the last height is over 3 seconds old. LocationChanged stores the returned
 * elevation and its time. Update also lifts the label when the camera is high. Render turns the
 * label to the camera yaw, scales it by distance and queues it for alpha rendering.
 */
using System;
using System.Collections.Generic;
using Part = Microsoft.MapPoint.Rendering3D.Steps.Actors.Actor;
using Microsoft.MapPoint.Rendering3D.Steps.Actors;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Binding;
using Microsoft.MapPoint.Utility;
using Microsoft.MapPoint.Rendering3D.Utility;
using Microsoft.MapPoint.Rendering3D.Scene;
using Microsoft.MapPoint.Rendering3D.State;
using Microsoft.MapPoint.Rendering3D.Utility.Types;
using Microsoft.MapPoint.Rendering3D.GraphicsProxy;  //Graphic Objects als Billboards

namespace GARVATRO.BingView
{
    public class LabelActor : Part, ILocationListener
    {
        private Host fhost;
        private BillboardGraphicsObject graphicsObject;
        private LatLonAlt position;
        private bool posChanged;
        /// <summary>
        /// Last object elevation reported by LocationChanged. It starts at the start position's
        /// sea-level altitude.
        /// </summary>
        private double lastGoodHeight;
        /// <summary>
        /// DateTime ticks of that report. It stays 0 until the first callback, so the height counts
        /// as stale from the start.
        /// </summary>
        private long lastGoodHeightTick;
        private double heightOverGround;
        private double scaleFactor;

        /// <summary>
        /// Unregisters the actor first, then detaches the billboard from the graphics device's lost
        /// and reset events by name. The texture is taken off the billboard before the billboard is
        /// disposed, and is then disposed on its own.
        /// </summary>
        private void ReleaseGraphics()
        {
            this.remove();

            if (graphicsObject != null)
            {
                var graphicsDevice = Microsoft.MapPoint.Graphics3D.GraphicsEngine3D.Instance.Device;
                Helper.removeDelegate(graphicsDevice, graphicsObject, "Graphics3DDeviceLost");
                Helper.removeDelegate(graphicsDevice, graphicsObject, "Graphics3DDeviceReset");

                var tex = graphicsObject.Texture;
                graphicsObject.Texture = null;

                var disp = graphicsObject as IDisposable;
                if (disp != null)
                {
                    disp.Dispose();
                }

                if (tex != null)
                {
                    tex.Dispose();
                }
            }

            graphicsObject = null;
        }

        public void remove()
        {
            // Besides the world engine's RemoveLocationListener and the location processor's
            // Remove, the actor is also taken out of the values Helper.getFieldValue returns for
            // the processor's pendingListeners and pendingListenersLookup. Each of those is
            // skipped when null.
            var lprocessor = Microsoft.MapPoint.Rendering3D.Host.GetWorldMemoryDataSource(fhost).LocationProcessor;

            var locListener1 = (ReusableList<ILocationListener>)Helper.getFieldValue(lprocessor, "pendingListeners");
            var locListener2 = (Dictionary<ILocationListener, IMultipleLocationListener>)Helper.getFieldValue(lprocessor, "pendingListenersLookup");

            fhost.WorldEngine.RemoveLocationListener(this);
            lprocessor.Remove(this);
            if (locListener1 != null) { locListener1.Remove(this); }
            if (locListener2 != null) { locListener2.Remove(this); }
        }

        public LabelActor(Host host, Texture texture, LatLonAlt startPosition, Microsoft.MapPoint.Binding.BindingsSource source, double HeightOverGround) :
            base(source)
        {
            // If anything below throws, the finally block disposes the base actor, because the
            // caller never receives the instance and so cannot dispose it.
            bool constructed = false;
            try
            {
                heightOverGround = HeightOverGround;
                fhost = host;
                // oldScale starts at 1, so altitudes computed before the first Render add 0.5 as
                // half the scale.
                oldScale = 1;

                // null is allowed for debugging

                // set up BillboardGraphicsObject
                position = startPosition;
                lastGoodHeight = startPosition.AltitudeAboveSeaLevel;
                lastGoodHeightTick = 0;
                posChanged = false;

                graphicsObject = null;
                // With a null texture no billboard is created. The actor still registers as a
                // listener and tracks its position, but the drawing and moving steps in Render,
                // setPosition and LocationChanged are skipped.
                if (texture != null)
                {
                    scaleFactor = texture.Width / texture.Height;
                    graphicsObject = new BillboardGraphicsObject();
                    graphicsObject.AlphaEnabled = true;
                    graphicsObject.ZBufferEnabled = true;
                    graphicsObject.Animation = false;
                    graphicsObject.Texture = texture;
                    Vector3D v = startPosition.GetVector();
                    graphicsObject.Position = v;
                    // The initial scale is square, with the texture height on both axes. The first
                    // Render replaces it with a distance-based value in SetScale.
                    Vector2D vr = new Vector2D((double)texture.Height, (double)texture.Height);  
                    graphicsObject.Scale = vr;
                    graphicsObject.FaceCamera = FaceCamera.Y;
                    graphicsObject.ProjectionEnabled = true;
                }

                // event for update 
                host.WorldEngine.AddLocationListener(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Latitude and longitude are applied at once, but the altitude only when no valid
        /// elevation exists (NaN) or the last one is older than 3 seconds, which is 3000 ms times
        /// 10000 ticks. Otherwise the old altitude stays until Update leads to LocationChanged.
        /// </summary>
        public void setPosition(LatLon pos, double height)
        {
            position.Latitude = pos.Latitude;
            position.Longitude = pos.Longitude;
            posChanged = true;

            DateTime now = DateTime.Now;
            if (double.IsNaN(lastGoodHeight) || now.Ticks - lastGoodHeightTick > 3000 * 10000)
            {
                // Example: oldScale 40, height 300 and heightOverGround 10 give 20 + 300 + 10 =
                // 330.
                position.Altitude = (oldScale*0.5) + height + heightOverGround;
            }

            if (this.graphicsObject != null)
            {
                Vector3D v = position.GetVector();
                graphicsObject.Position = v;
            }

        }

        public override void Render(SceneState sceneState)
        {
            RenderQueues renderQueues = sceneState.GetData<RenderQueues>();
            CameraData cameraData = sceneState.GetData<CameraData>();
            if (graphicsObject != null)
            {
                
                Vector3D cameraPos = cameraData.Snapshot.Position.Vector;
                Vector3D pos = graphicsObject.Position;

                // -1.2217304763960306 rad is -70 degrees. When the camera looks down more steeply,
                // the billboard is pitched by π/2; otherwise its pitch is 0. In both cases the yaw
                // is the camera yaw plus π.
                if (cameraData.Snapshot.LocalOrientation.RollPitchYaw.Pitch < -1.2217304763960306)
                {
                    this.graphicsObject.RollPitchYaw = new RollPitchYaw(0.0, (90.0 / 180.0) * Math.PI, cameraData.Snapshot.LocalOrientation.RollPitchYaw.Yaw + Math.PI);
                }
                else
                {
                    this.graphicsObject.RollPitchYaw = new RollPitchYaw(0.0, 0.0, cameraData.Snapshot.LocalOrientation.RollPitchYaw.Yaw+Math.PI);
                }

                double dist = Vector3D.Distance(cameraPos, pos);
                SetScale(dist);

                // The distance, truncated to int, is the sort key in the alpha queue.
                renderQueues.AddAlphaRenderable((int)dist, graphicsObject);
                
            }
        }

        private double oldScale;

        /// <summary>
        /// Scale grows linearly with distance, in proportion to the texture width over the host
        /// control's width, so the label keeps roughly the same size on screen. Example: texture
        /// width 128, control width 1280 and distance 3000 give 0.1 × 3000 = 300. The billboard is
        /// touched only when the value changes.
        /// </summary>
        private void SetScale(double distance)
        {
            double newScale = ((double)graphicsObject.Texture.Width / fhost.Control.Width) * distance;
            
            if (newScale != oldScale)
            {
                if(graphicsObject != null) graphicsObject.Scale = new Vector2D(newScale, newScale);
                oldScale = newScale;
            }
        }
 

        public override void Update(SceneState sceneState)
        {
            // Requests new elevation data through UpdateLocationListener when the position moved
            // or the stored height is more than 3 seconds old.
            if (posChanged || DateTime.Now.Ticks - lastGoodHeightTick > 3000 * 10000)
            {
                fhost.WorldEngine.UpdateLocationListener(this);            
            }

            CameraData cameraData = sceneState.GetData<CameraData>();
            // The camera altitude picks an extra lift above the last ground height: over 2000 adds
            // 1000, over 1000 adds 500, and over 500 adds 200. Example: camera at 1500,
            // lastGoodHeight 300, heightOverGround 10 and oldScale 40 give 20 + 300 + 500 + 10 =
            // 830.
            if (cameraData.Snapshot.Position.Altitude > 2000)
            {
                position.Altitude = (oldScale * 0.5) + lastGoodHeight + 1000.0 + heightOverGround;
            }
            else if (cameraData.Snapshot.Position.Altitude > 1000)
            {
                position.Altitude = (oldScale * 0.5) + lastGoodHeight + 500.0 + heightOverGround;
            }
            else if (cameraData.Snapshot.Position.Altitude > 500)
            {
                position.Altitude = (oldScale * 0.5) + lastGoodHeight + 200.0 + heightOverGround;
            }
            else
            {
                // Near the ground, the lift is taken back only when the label sits more than 50
                // above ground plus offset. Smaller differences leave the altitude unchanged.
                double og = heightOverGround;
                double sl = lastGoodHeight;
                if (position.AltitudeAboveSeaLevel > og + sl + 50)
                {
                    position.Altitude = (oldScale * 0.5) + sl + og;
                }
            }

            base.Update(sceneState);
        }

        public virtual LatLon Location
        {
            get
            {
                return position.LatLon;
            }
        }

        /// <summary>
        /// Listener callback for Location. objectElevation becomes the reference height with a
        /// fresh timestamp, the billboard moves to it at once, and the host is asked to redraw.
        /// </summary>
        public virtual void LocationChanged(double groundElevation, double objectElevation)
        {
            lastGoodHeight = objectElevation;
            lastGoodHeightTick = DateTime.Now.Ticks;
            position.Altitude = (oldScale * 0.5) + objectElevation + heightOverGround;
            if (this.graphicsObject != null)
            {
                Vector3D v = position.GetVector();
                graphicsObject.Position = v;            
                fhost.NeedUpdate();
            }
        }

        /// <summary>
        /// MaxLod and MinLod report the full TileLevelOfDetail range.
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

        #region Constructor/Dispose
        /// <summary>
        /// When disposing, graphics are released inside a try, so the base actor is disposed even
        /// if that release throws. On finalization only the base actor is disposed.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseGraphics();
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
        #endregion

    }

}
