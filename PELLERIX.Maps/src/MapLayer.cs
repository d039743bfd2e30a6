using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace PELLERIX.Maps
{
    /// <summary>
    /// A tile layer the map can show. Bing layers (Key = Bing imagery set) learn their tile address
    /// from the imagery metadata service on first use; other layers have a fixed address template
    /// with {x}, {y} and {z} (a setting, see Map.ThunderforestUrl).
    /// </summary>
    public class MapLayer
    {
        private readonly object _lock = new object();
        private Task _metadata;
        private DateTime _retryAt;

        internal MapLayer(string key, bool bing, string urlTemplate, int minZoom, int maxZoom, string copyright)
        {
            Key = key;
            IsBing = bing;
            UrlTemplate = urlTemplate;
            MinZoom = minZoom;
            MaxZoom = maxZoom;
            Copyright = copyright;
            Subdomains = new string[0];
        }

        /// <summary>Name of the layer (the Bing imagery set, e.g. "Aerial", "RoadOnDemand").</summary>
        public string Key { get; private set; }

        internal bool IsBing { get; private set; }
        internal string UrlTemplate { get; private set; }
        internal string[] Subdomains { get; private set; }
        internal int MinZoom { get; private set; }
        internal int MaxZoom { get; private set; }
        internal string Copyright { get; private set; }

        /// <summary>
        /// Fetches the tile address of a Bing layer once (shared by every caller); a failed fetch
        /// is tried again half a minute later.
        /// </summary>
        internal Task ensureMetadata(string culture, string key)
        {
            if (!IsBing)
                return Task.CompletedTask;
            lock (_lock)
            {
                if (_metadata == null || ((_metadata.IsFaulted || _metadata.IsCanceled) && DateTime.UtcNow >= _retryAt))
                {
                    _retryAt = DateTime.UtcNow.AddSeconds(30);
                    _metadata = loadMetadata(culture, key);
                }
                return _metadata;
            }
        }

        private async Task loadMetadata(string culture, string key)
        {
            RestServices.ImageryMetadata md = await RestServices.getImageryMetadata(Key, culture, key).ConfigureAwait(false);
            if (md == null || string.IsNullOrEmpty(md.ImageUrl))
                throw new InvalidOperationException("no imagery metadata for " + Key);
            Subdomains = md.Subdomains;
            if (md.ZoomMin > 0) MinZoom = md.ZoomMin;
            if (md.ZoomMax > 0) MaxZoom = md.ZoomMax;
            UrlTemplate = md.ImageUrl;
        }

        /// <summary>Address of the tile x, y at level, or null while it is not known.</summary>
        internal string getTileUrl(int x, int y, int level, string culture)
        {
            string t = UrlTemplate;
            if (string.IsNullOrEmpty(t))
                return null;
            string sub = Subdomains.Length > 0 ? Subdomains[(x + y) % Subdomains.Length] : "";
            return t.Replace("{subdomain}", sub)
                    .Replace("{quadkey}", QuadKey(x, y, level))
                    .Replace("{culture}", culture)
                    .Replace("{x}", x.ToString())
                    .Replace("{y}", y.ToString())
                    .Replace("{z}", level.ToString());
        }

        /// <summary>The Bing quad key of tile x, y at level (one digit 0..3 per level).</summary>
        internal static string QuadKey(int x, int y, int level)
        {
            StringBuilder sb = new StringBuilder(level);
            for (int i = level; i > 0; i--)
            {
                int mask = 1 << (i - 1);
                int digit = 0;
                if ((x & mask) != 0) digit += 1;
                if ((y & mask) != 0) digit += 2;
                sb.Append((char)('0' + digit));
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            return Key;
        }
    }

    /// <summary>The layers offered by a map.</summary>
    public class MapLayerConfig
    {
        public MapLayerConfig()
        {
            Layers = new List<MapLayer>();
        }

        public List<MapLayer> Layers { get; private set; }

        /// <summary>The layer with the key, or null.</summary>
        public MapLayer getMapLayer(string key)
        {
            foreach (MapLayer l in Layers)
            {
                if (l.Key == key)
                    return l;
            }
            return null;
        }
    }
}
