/*
 * Wraps one DriverActor, forwarding position updates to it and disposing it when the wrapper is
 * disposed.
 */
using System;

namespace  GARVATRO.BingView
{
    public class Driver : IDisposable
    {
        DriverActor mainActor = null;
        public Driver(DriverActor actorMain)
        {
            mainActor = actorMain;
        }

        private void ReleaseActor()
        {
            // Copies the field to a local so the null check and the Dispose call use the same
            // reference. The field is cleared afterwards, so a second Dispose finds null and does
            // nothing.
            var mainActor = this.mainActor;
			mainActor?.Dispose();
            this.mainActor = null;
        }

        public DriverActor MainActor
        {
            get
            {
                return mainActor;
            }
        }

        public void setPosition(Microsoft.MapPoint.Rendering3D.LatLon pos, double height, double laheight)
        {
            var mainActor = this.mainActor;
			mainActor?.setPosition(pos, height, laheight);
        }
        #region Constructor / Dispose
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseActor();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
       #endregion

    }
}
