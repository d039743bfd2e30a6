/*
 * Represents one vertex of a LineActor that also listens for elevation updates at its latitude and
 * longitude. Its position changes in two ways. Setting Position moves latitude and longitude but
 * keeps the stored altitude, and LocationChanged sets the altitude from the reported object
 * elevation. Both then call the parent's updatePoint with this point's Index so the drawn geometry
 * follows; the bool tells the parent which kind of change happened. Index must match the point's
 * place in the parent's sequence. Dispose drops the parent reference, so neither change may be
 * made after disposal.
 */
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Utility.Types;
using Microsoft.MapPoint.Rendering3D.Utility;
using Microsoft.MapPoint.Rendering3D.GraphicsProxy;
using System;

namespace GARVATRO.BingView
{
	public class LineActorPoint : ILocationListener, IDisposable
   {
        private LatLonAlt position;
        private bool render;
        private int index;
        private LineActor parent;
        /// <summary>
        /// Distance along the line from its first point, set by the owner; nothing here computes
        /// it.
        /// </summary>
        private double distFromStart;
        /// <summary>
        /// Height added above the object elevation in LocationChanged; 1.5 unless changed.
        /// </summary>
        private double _elevationOffset = 1.5;

        public LineActorPoint(LatLonAlt pos, int ind, LineActor p, bool useEditPoints, bool renderPoint)
        {
            position = pos;
            index = ind;
            distFromStart = 0.0;
            parent = p;
            render = renderPoint;
        }
        private void Cleanup()
        {
            parent = null;
        }
        public virtual LatLon Location
        {
            get { return position.LatLon; }
        }
        public bool RenderPoint
        {
            set
            {
                render = value;
            }
            get
            {
                return render;
            }
        }
        public double DistanceFromStart
        {
            set
            {
               distFromStart = value;
            }
            get
            {
                return distFromStart;
            }
        }
        public LatLonAlt Position
        {
            get
            {
                LatLonAlt result = new LatLonAlt();
                result = position;
                return result;
            }
            set
            {
                // Only latitude and longitude come from the new value. Example: stored altitude
                // 120 and an incoming value with altitude 0 leave the altitude at 120, because
                // altitude is owned by LocationChanged.
                LatLonAlt pos = value;
                pos.Altitude = position.Altitude;
                position = pos;
                // false tells the parent this was a horizontal move, not an elevation update.
                parent.updatePoint(index, false);
            }
        }

        public int Index
        {
           set
            {
                index = value;
            }
            get
            {
                return index;
            }
        }
        public double ElevationOffset
        {
            set
            {
                _elevationOffset = value;
            }
            get
            {
                return _elevationOffset;
            }
        }
        public virtual void LocationChanged(double groundElevation, double objectElevation)
        {
            // The point is placed ElevationOffset metres above the object elevation.
            this.position.Altitude = objectElevation + _elevationOffset;
            // true marks the call as an elevation update, as opposed to the false passed by the
            // Position setter.
            this.parent.updatePoint(this.index,true);
        }
        /// <summary>
        /// Together with MinLod, this reports the full range from TileLevelOfDetail.MinLod to
        /// MaxLod as the levels this listener covers.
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

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Cleanup();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
