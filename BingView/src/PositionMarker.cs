/*
 * Marks a position on the map with two billboards kept just above ground through world-engine
 * location callbacks. icon is drawn when the camera looks steeply down; otherwise icon2 is drawn,
 * turned to the camera yaw. Both are rescaled each frame by camera distance, and from 40000 on
 * neither is queued. Setting Position moves both and sets changed, so Update requests one new
 * elevation. LocationChanged then places the marker 2 above the reported object elevation, with
 * icon2 raised by half its current scale.
 */
using System;
using Part = Microsoft.MapPoint.Rendering3D.Steps.Actors.Actor;
using Microsoft.MapPoint.Rendering3D.Steps.Actors;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Utility;
using Microsoft.MapPoint.Rendering3D.Scene;
using Microsoft.MapPoint.Rendering3D.Utility.Types;
using Microsoft.MapPoint.Rendering3D.GraphicsProxy;  //Graphic Objects als Billboards
using Microsoft.MapPoint.Rendering3D.State;
using Microsoft.MapPoint.Rendering3D.GraphicsProxy.Voxels;

namespace GARVATRO.BingView
{
    public class PositionMarker : Part, ILocationListener
    {
        #region privates
        private LatLonAlt position;
        private Host fhost;
        private BillboardGraphicsObject icon;
        private BillboardGraphicsObject icon2;
        /// <summary>
        /// Billboard size from the last Render. LocationChanged uses half of it to lift icon2.
        /// </summary>
        private double scale;
        /// <summary>
        /// Set by the Position setter and cleared by Update when it requests a new elevation.
        /// </summary>
        private bool changed;
        #endregion

        #region Graphics
        /// <summary>
        /// Each icon is disposed only when it is non-null and implements IDisposable.
        /// </summary>
        private void ReleaseIcons()
        {
            if (icon != null)
            {
                IDisposable disposable = icon as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            if (icon2 != null)
            {
                IDisposable disposable = icon2 as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        public override void Render(SceneState sceneState)
        {
            if (this.Enabled)
            {
                RenderQueues renderQueues = sceneState.GetData<RenderQueues>();
                CameraData cameraData = sceneState.GetData<CameraData>();
                Vector3D cameraPos = cameraData.Snapshot.Position.Vector;
                Vector3D pos = icon.Position;
                double dist = Vector3D.Distance(cameraPos, pos);
                // Size grows by 32 per 1000 of distance, so at a distance of 2000 the scale is 64.
                // The scale is still computed and assigned when the distance is too large to
                // queue.
                scale = dist / 1000.0 * 32.0;
                // show the icon
                // to the right direction
               
				icon2.RollPitchYaw = new RollPitchYaw(0.0, 0, cameraData.Snapshot.LocalOrientation.RollPitchYaw.Yaw+Math.PI);
               
                // scaling
                icon.Scale = new Vector2D(scale, scale);
                icon2.Scale = new Vector2D(scale, scale);
                // add to render queue
                if (dist < 40000.0)
                {
                    // -1.2217304763960306 rad is -70 degrees. Below that pitch, icon is queued
                    // instead of icon2, and the integer distance is the queue's sort key.
                    if (cameraData.Snapshot.LocalOrientation.RollPitchYaw.Pitch < -1.2217304763960306)
                    {
                        renderQueues.AddAlphaRenderable((int)dist, icon);
                    }
                    else
                    {
                        renderQueues.AddAlphaRenderable((int)dist, icon2);
                    }
                }
            }

        }

        public override void Update(SceneState sceneState)
        {
            if (this.changed)
            {
                // The flag is cleared before the request, so one Position change leads to one
                // UpdateLocationListener call.
                this.changed = false;
                this.fhost.WorldEngine.UpdateLocationListener(this);
            }

            base.Update(sceneState);
        }

        #endregion
        #region Position
        public virtual LatLon Location
        {
            get
            {
                return position.LatLon;
            }
        }

        public LatLon Position
        {
            get
            {
                return position.LatLon;
            }
            // Keeps the current altitude and replaces only latitude and longitude. Both icons sit
            // 0.5 above that altitude until LocationChanged supplies the ground height.
            set
            {
                // room position for top picture
                LatLonAlt contentPos = LatLonAlt.CreateUsingDegrees(value.LatitudeDegrees, value.LongitudeDegrees, position.Altitude);
                position = contentPos;
                contentPos.Altitude += 0.5;
                Vector3D v = contentPos.GetVector();
                icon.Position = v;
                Vector3D v2 = contentPos.GetVector();
                icon2.Position = v2;
                changed = true;
            }
        }

        public virtual void LocationChanged(double groundElevation, double objectElevation)
        {
            // Example: objectElevation 120 puts icon at 122.5 and, with scale 64, icon2 at 122.5 +
            // 32 = 154.5.
            position.Altitude = objectElevation + 2.0;

            var contentAlt = position;

            contentAlt.Altitude += 0.5;
            Vector3D v = contentAlt.GetVector();
            icon.Position = v;

            contentAlt.Altitude += (scale * 0.5);
            Vector3D v2 = contentAlt.GetVector();
            icon2.Position = v2;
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
        #endregion
        #region Constructor / Dispose
        /// <summary>
        /// Both billboards start at startPosition, and the marker registers with the world engine so
        /// that LocationChanged sets it onto the ground.
        /// </summary>
        public PositionMarker(Host host, LatLonAlt startPosition, Microsoft.MapPoint.Binding.BindingsSource source)
            : base(source)
        {
            fhost = host;
            position = startPosition;
            changed = false;
            icon = new BillboardGraphicsObject();
            icon2 = new BillboardGraphicsObject();
            // Both billboards get the same alpha, depth-buffer and camera-facing setup and start
            // at the same point. Only their later positions, rotation and render choice differ.
            foreach (BillboardGraphicsObject b in new[] { icon, icon2 })
            {
                b.AlphaEnabled = true;
                b.ZBufferEnabled = true;
                b.Animation = false;
                b.Position = startPosition.GetVector();
                b.FaceCamera = FaceCamera.Y;
                b.ProjectionEnabled = true;
            }
            fhost.WorldEngine.AddLocationListener(this);
        }

        /// <summary>
        /// When disposing, the icons are released inside a try, so the base actor is disposed even
        /// if that release throws. On finalization only the base actor is disposed.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseIcons();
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
