/*
 * Holds one route point: a map position, an integer ID and an optional label, which both
 * constructors set to null.
 */
using Microsoft.MapPoint.Rendering3D;

namespace BingViewWPF
{
    public class RoutePointData
    {
        public RoutePointData()
        {
            this.Label = null;
        }

        public RoutePointData(LatLonAlt pos, int id)
        {
            this.Position = pos;
            this.ID = id;
            this.Label = null;
        }

        public LatLonAlt Position { get; set; }
        public int ID { get; set; }
        public string Label { get; set; }
    }
}
