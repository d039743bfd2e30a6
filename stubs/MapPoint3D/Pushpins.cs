// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Rendering3D): layers of world geometry such
// as pushpins; they are held by layer and id and never drawn.
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.MapPoint.Rendering3D
{
    public enum AltitudeMode { FromGround, GroundAbsolute, Absolute }

    public enum HitDetectMode { None, ShapeStrict }

    public class SingleBitmapProvider
    {
        public SingleBitmapProvider(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }

    public class PushpinInfo
    {
        /// <summary>A new set of default settings each time.</summary>
        public static PushpinInfo Default { get { return new PushpinInfo(); } }

        public AltitudeMode AltitudeMode { get; set; }
        public SingleBitmapProvider Image { get; set; }
        public SingleBitmapProvider HighlightImage { get; set; }
        public HitDetectMode HitDetect { get; set; }
        public bool MaintainScreenSize { get; set; }
    }

    public abstract class WorldGeometry
    {
        protected WorldGeometry(string layerId, string id, object tag)
        {
            LayerId = layerId;
            Id = id;
            Tag = tag;
        }

        public string LayerId { get; }
        public string Id { get; }
        public object Tag { get; set; }
    }

    public class PushpinGeometry : WorldGeometry
    {
        public PushpinGeometry(string layerId, string id, object tag, LatLonAlt position, PushpinInfo info) : base(layerId, id, tag)
        {
            Geometry = position;
            Info = info;
        }

        public LatLonAlt Geometry { get; }
        public PushpinInfo Info { get; }
    }

    public class GeometryManager
    {
        private readonly Dictionary<string, Dictionary<string, WorldGeometry>> layers = new Dictionary<string, Dictionary<string, WorldGeometry>>();

        public void AddLayer(string layerId)
        {
            if (!layers.ContainsKey(layerId))
                layers[layerId] = new Dictionary<string, WorldGeometry>();
        }

        public void RemoveLayer(string layerId) { layers.Remove(layerId); }

        public void AddGeometry(WorldGeometry geometry)
        {
            AddLayer(geometry.LayerId);
            layers[geometry.LayerId][geometry.Id] = geometry;
        }

        public bool ContainsGeometry(string layerId, string id)
        {
            Dictionary<string, WorldGeometry> layer;
            return layers.TryGetValue(layerId, out layer) && layer.ContainsKey(id);
        }

        public WorldGeometry GetGeometry(string layerId, string id)
        {
            Dictionary<string, WorldGeometry> layer;
            WorldGeometry g;
            if (layers.TryGetValue(layerId, out layer) && layer.TryGetValue(id, out g))
                return g;
            return null;
        }
    }
}
