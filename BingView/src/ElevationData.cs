namespace GARVATRO.BingView
{
    using Microsoft.MapPoint.CoordinateSystems;
    using Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.Compression;
    using Microsoft.MapPoint.Geometry.Geometry2;
    using Microsoft.MapPoint.Rendering3D;
    using Microsoft.MapPoint.Rendering3D.Utility;
    using Microsoft.VirtualEarth;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Process-wide singleton that downloads elevation tiles by quadkey, caches decoded tiles, and
    /// remembers keys that failed so they are not requested again.
    /// </summary>
    public class ElevationData : IDisposable
    {
        private static ElevationData instance;
        private static Dictionary<string, Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile> demTileCache;
        /// <summary>
        /// flushCache and Dispose never clear this list, so a key that failed once stays failed for
        /// the life of the process.
        /// </summary>
        private static List<string> errorTiles = new List<string>();
        /// <summary>
        /// Scheme and host the elevation tiles are downloaded from ("/tiles/d" + quad key + ".elv" is
        /// appended); tests point it at a server on 127.0.0.1.
        /// </summary>
        public static string TileServerURL = "http://ecn.t0.tiles.virtualearth.net";

        private ElevationData()
        {
            demTileCache = new Dictionary<string, Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile>();
        }

        private void clearTileCache()
        {
            demTileCache.Clear();
        }

        /// <summary>
        /// Reads the sample at column x, row y. An index outside 0..256 on either axis reads an
        /// edge sample of the neighbouring tile, so the x+1 and y+1 lookups in getHeightValue work
        /// across tile borders. AltitudeInMeters takes the row first. Any missing tile yields 0.0,
        /// not null.
        /// </summary>
        private double getHeightByIndex(TileId mpTile, int x, int y)
        {
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile2;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile3;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile4;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile5;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile6;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile7;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile8;
            object obj2;
            // The centre tile must be available even when only a neighbour's sample is read.
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile17 = this.getTile(mpTile.GetRequestCode());
            if (tile17 == null)
            {
                return 0.0;
            }
            if (x < 0)
            {
                if (y < 0)
                {
                    obj2 = mpTile.GetWest().GetNorth().GetRequestCode();
                    tile = this.getTile((string) obj2);
                    if (tile == null)
                    {
                        return 0.0;
                    }
                    return tile.AltitudeInMeters(0x100, 0x100);
                }
                if (y > 0x100)
                {
                    obj2 = mpTile.GetWest().GetSouth().GetRequestCode();
                    tile2 = this.getTile((string) obj2);
                    if (tile2 == null)
                    {
                        return 0.0;
                    }
                    return tile2.AltitudeInMeters(0, 0x100);
                }
                obj2 = mpTile.GetWest().GetRequestCode();
                tile3 = this.getTile((string) obj2);
                if (tile3 == null)
                {
                    return 0.0;
                }
                return tile3.AltitudeInMeters(y, 0x100);
            }
            if (x > 0x100)
            {
                if (y < 0)
                {
                    obj2 = mpTile.GetEast().GetNorth().GetRequestCode();
                    tile4 = this.getTile((string) obj2);
                    if (tile4 == null)
                    {
                        return 0.0;
                    }
                    return tile4.AltitudeInMeters(0x100, 0);
                }
                if (y > 0x100)
                {
                    obj2 = mpTile.GetEast().GetSouth().GetRequestCode();
                    tile5 = this.getTile((string) obj2);
                    if (tile5 == null)
                    {
                        return 0.0;
                    }
                    return tile5.AltitudeInMeters(0, 0);
                }
                obj2 = mpTile.GetEast().GetRequestCode();
                tile6 = this.getTile((string) obj2);
                if (tile6 == null)
                {
                    return 0.0;
                }
                return tile6.AltitudeInMeters(y, 0);
            }
            if (y < 0)
            {
                obj2 = mpTile.GetNorth().GetRequestCode();
                tile7 = this.getTile((string) obj2);
                if (tile7 == null)
                {
                    return 0.0;
                }
                return tile7.AltitudeInMeters(0x100, x);
            }
            if (y > 0x100)
            {
                obj2 = mpTile.GetSouth().GetRequestCode();
                tile8 = this.getTile((string) obj2);
                if (tile8 == null)
                {
                    return 0.0;
                }
                return tile8.AltitudeInMeters(0, x);
            }
            return tile17.AltitudeInMeters(y, x);
        }

        /// <summary>
        /// Returns the whole response body in a stream rewound to position 0. Returns null when the
        /// X-VE-Tile-Info header says "no-tile" or when any exception occurs.
        /// </summary>
        private MemoryStream DownloadTile(string uri)
        {
            int count;
            MemoryStream stream;
            try
            {
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(uri);
                request.Method = "GET";
                using (HttpWebResponse response = (HttpWebResponse) request.GetResponse())
                {
                    if (response.Headers["X-VE-Tile-Info"] == "no-tile")
                    {
                        return null;
                    }
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        stream = new MemoryStream();
                        do
                        {
                            byte[] buffer = new byte[0x1000];
                            count = responseStream.Read(buffer, 0, 0x1000);
                            stream.Write(buffer, 0, count);
                        }
                        while (count > 0);
                        stream.Position = 0L;
                        return stream;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static ElevationData Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ElevationData();
                }
                return instance;
            }
        }

        /// <summary>
        /// Bilinearly interpolates the height at ll from the four samples around it in the tile at
        /// this level. Returns null only when the containing tile cannot be obtained. Neighbour
        /// tiles that fail contribute 0.
        /// </summary>
        public double? getHeightValue(LatLon ll, int level)
        {
            double? nullable = null;
            PointLL ll2 = new PointLL(ll.LatitudeDegrees, ll.LongitudeDegrees);
            string quadKey = VETS.TileToQuadKey(VETS.LLToTile(ll2, level), level);
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile = this.getTile(quadKey);
            if (tile != null)
            {
                TileId tileId = new TileId(quadKey);
                Box2 latLongBoundingBox = tileId.GetLatLongBoundingBox();
                PointLL mercLatLong = new PointLL(ll.LatitudeDegrees, ll.LongitudeDegrees);
                PointD tiled2 = VETS.LLToMeters(mercLatLong);
                Coordinate2D minCoordinate = latLongBoundingBox.MinCoordinate;
                double x1 = minCoordinate.X;
                Coordinate2D coordinate2 = latLongBoundingBox.MinCoordinate;
                PointLL latLon = new PointLL(coordinate2.Y, x1);
                PointD tiled3 = VETS.LLToMeters(latLon);
                Coordinate2D maxCoordinate = latLongBoundingBox.MaxCoordinate;
                double x2 = maxCoordinate.X;
                Coordinate2D coordinate4 = latLongBoundingBox.MaxCoordinate;
                PointLL tll3 = new PointLL(coordinate4.Y, x2);
                PointD tiled4 = VETS.LLToMeters(tll3);
                double d = tiled3.X;
                // Fractional column measured in Mercator metres from the west edge. Example: with
                // Width 257, a point a quarter of the way east gives xf = 256 * 0.25 = 64.0.
                double xf = (double) (tile.Width - 1) * ((tiled2.X - d) / (tiled4.X - d));
                double y = tiled4.Y;
                // Rows count down from the north edge (the Max corner), so a point at the northern
                // boundary gives yf = 0.
                double yf = (((double) (tile.Height - 1)) * (y - tiled2.Y)) / (y - tiled3.Y);
                int x = (int) Math.Floor(xf);
                int num5 = (int) Math.Floor(yf);
                double height = this.getHeightByIndex(tileId, x, num5);
                double num7 = this.getHeightByIndex(tileId, x, num5 + 1);
                double num8 = this.getHeightByIndex(tileId, x + 1, num5 + 1);
                double xfrac = xf - ((double) x);
                double yfrac = yf - ((double) num5);
                double yfracn = 1.0 - yfrac;
                double num11 = (this.getHeightByIndex(tileId, x + 1, num5) * yfracn) + (yfrac * num8);
                // Example: with xfrac 0.25 and yfrac 0.5, the two left samples each weigh 0.375
                // and the two right samples each weigh 0.125.
                return new double?(((height * yfracn) + (yfrac * num7)) * (((double) 1) - xfrac) + (num11 * xfrac));
            }
            return nullable;
        }

        /// <summary>
        /// Returns one entry per input, in input order. An entry is null wherever getHeightValue
        /// could not get a tile.
        /// </summary>
        public List<double?> getHeightValues(List<LatLon> llL, int level)
        {
            List<double?> list = new List<double?>();
            double? nullable = null;
            foreach (LatLon ll in llL)
            {
                nullable = this.getHeightValue(ll, level);
                list.Add(nullable);
            }
            return list;
        }

        public void flushCache()
        {
            demTileCache.Clear();
        }

        /// <summary>
        /// Checks the failure list first, then the cache, and only then downloads. A missing
        /// download or a null decode marks the key as failed. If Decompress throws, the exception
        /// propagates and the key is neither cached nor marked.
        /// </summary>
        public Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile getTile(string quadKey)
        {
            if (errorTiles.Contains(quadKey))
            {
                return null;
            }
            if (demTileCache.ContainsKey(quadKey))
            {
                return demTileCache[quadKey];
            }
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile = null;
            MemoryStream tileData = this.DownloadTile(TileServerURL + "/tiles/d" + quadKey + ".elv?g=243&n=z");
            if (tileData != null)
            {
                tile = DemCodec.Decompress(tileData);
                tileData.Close();
            }
            if (tile != null)
            {
                demTileCache.Add(quadKey, tile);
            }
            else
            {
                errorTiles.Add(quadKey);
            }
            return tile;
        }

        /// <summary>
        /// The static instance is left in place, so Instance keeps returning this object and
        /// getTile refills the cache on demand.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                demTileCache.Clear();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
