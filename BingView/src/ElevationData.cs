/*
 * Looks up ground elevation at latitude/longitude points by fetching elevation tiles over HTTP,
 * decompressing them with DemCodec and bilinearly interpolating between four neighbouring samples.
 * getHeightValue turns a point and level into a quad key, gets the tile through getTile, maps the
 * point into the tile's sample grid via Mercator metres, and reads the surrounding samples through
 * getHeightByIndex, which can step into an adjacent tile at the edges. getTile keeps decoded tiles
 * in a static cache and failed quad keys in a static error list, so a key in either collection is
 * not requested again.
 */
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
    /// A lazily created singleton reached through Instance. The constructor is private and is what
    /// creates the shared static cache, so every caller works on the same cached tiles.
    /// </summary>
    public class ElevationData : IDisposable
    {
        private static ElevationData instance;
        /// <summary>
        /// Decoded tiles keyed by quad key. flushCache, clearTileCache and Dispose all empty it.
        /// </summary>
        private static Dictionary<string, Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile> demTileCache;
        /// <summary>
        /// Quad keys whose download or decode produced no tile; getTile returns null for them
        /// without a new request. Nothing in this class removes entries, so flushCache does not
        /// make them retryable.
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
        /// Reads the sample at column x and row y. Indices outside the centre range are redirected
        /// to the adjacent tile in that direction: west for x &lt; 0, east for x &gt; 0x100, north
        /// for y &lt; 0, south for y &gt; 0x100, combined at the corners. The neighbour is then
        /// read at a fixed edge index. Any tile that cannot be fetched yields 0.0 rather than null,
        /// so missing data enters the interpolation as a height of zero.
        /// </summary>
        private double getHeightByIndex(TileId mpTile, int x, int y)
        {
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile northWestTile;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile southWestTile;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile westTile;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile northEastTile;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile southEastTile;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile eastTile;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile northTile;
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile southTile;
            object quadKey;
            // The centre tile is fetched first even when the sample lies in a neighbour, so a
            // missing centre tile forces 0.0 for every index.
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile centreTile = this.getTile(mpTile.GetRequestCode());
            if (centreTile == null)
            {
                return 0.0;
            }
            if (x < 0)
            {
                if (y < 0)
                {
                    quadKey = mpTile.GetWest().GetNorth().GetRequestCode();
                    northWestTile = this.getTile((string) quadKey);
                    if (northWestTile == null)
                    {
                        return 0.0;
                    }
                    return northWestTile.AltitudeInMeters(0x100, 0x100);
                }
                if (y > 0x100)
                {
                    quadKey = mpTile.GetWest().GetSouth().GetRequestCode();
                    southWestTile = this.getTile((string) quadKey);
                    if (southWestTile == null)
                    {
                        return 0.0;
                    }
                    return southWestTile.AltitudeInMeters(0, 0x100);
                }
                quadKey = mpTile.GetWest().GetRequestCode();
                westTile = this.getTile((string) quadKey);
                if (westTile == null)
                {
                    return 0.0;
                }
                return westTile.AltitudeInMeters(y, 0x100);
            }
            if (x > 0x100)
            {
                if (y < 0)
                {
                    quadKey = mpTile.GetEast().GetNorth().GetRequestCode();
                    northEastTile = this.getTile((string) quadKey);
                    if (northEastTile == null)
                    {
                        return 0.0;
                    }
                    return northEastTile.AltitudeInMeters(0x100, 0);
                }
                if (y > 0x100)
                {
                    quadKey = mpTile.GetEast().GetSouth().GetRequestCode();
                    southEastTile = this.getTile((string) quadKey);
                    if (southEastTile == null)
                    {
                        return 0.0;
                    }
                    return southEastTile.AltitudeInMeters(0, 0);
                }
                quadKey = mpTile.GetEast().GetRequestCode();
                eastTile = this.getTile((string) quadKey);
                if (eastTile == null)
                {
                    return 0.0;
                }
                return eastTile.AltitudeInMeters(y, 0);
            }
            if (y < 0)
            {
                quadKey = mpTile.GetNorth().GetRequestCode();
                northTile = this.getTile((string) quadKey);
                if (northTile == null)
                {
                    return 0.0;
                }
                return northTile.AltitudeInMeters(0x100, x);
            }
            if (y > 0x100)
            {
                quadKey = mpTile.GetSouth().GetRequestCode();
                southTile = this.getTile((string) quadKey);
                if (southTile == null)
                {
                    return 0.0;
                }
                return southTile.AltitudeInMeters(0, x);
            }
            // Every AltitudeInMeters call here passes the row index first and the column second.
            // That is why y precedes x, and why the neighbour reads put the fixed edge index in
            // the position of the axis that left the range.
            return centreTile.AltitudeInMeters(y, x);
        }

        /// <summary>
        /// Returns the whole response body as a MemoryStream, or null in three cases: the server
        /// marks the tile with X-VE-Tile-Info "no-tile", GetResponse throws (including on a
        /// non-success status), or reading fails. The caller owns and closes the returned stream.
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
                        // Copies in 4096-byte chunks until Read returns 0. The last pass writes
                        // zero bytes, which leaves the stream unchanged.
                        do
                        {
                            byte[] buffer = new byte[0x1000];
                            count = responseStream.Read(buffer, 0, 0x1000);
                            stream.Write(buffer, 0, count);
                        }
                        while (count > 0);
                        // Rewinds so the decompressor reads from the first byte rather than from
                        // the end of the written data.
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

        public double? getHeightValue(LatLon ll, int level)
        {
            double? nullable = null;
            PointLL llPoint = new PointLL(ll.LatitudeDegrees, ll.LongitudeDegrees);
            // The point becomes tile X/Y at the given level, then a quad key with one digit per
            // level. The same key both fetches the tile and builds the TileId used for bounds and
            // neighbour lookups.
            string quadKey = VETS.TileToQuadKey(VETS.LLToTile(llPoint, level), level);
            Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.DemTile tile = this.getTile(quadKey);
            if (tile != null)
            {
                TileId tileId = new TileId(quadKey);
                // The position inside the tile is measured in Mercator metres rather than degrees,
                // because tile rows are evenly spaced in Mercator Y, not in latitude.
                Box2 latLongBoundingBox = tileId.GetLatLongBoundingBox();
                PointLL mercLatLong = new PointLL(ll.LatitudeDegrees, ll.LongitudeDegrees);
                PointD pointMeters = VETS.LLToMeters(mercLatLong);
                Coordinate2D minCoordinate = latLongBoundingBox.MinCoordinate;
                double minLongitude = minCoordinate.X;
                Coordinate2D minCorner = latLongBoundingBox.MinCoordinate;
                PointLL latLon = new PointLL(minCorner.Y, minLongitude);
                PointD minMeters = VETS.LLToMeters(latLon);
                Coordinate2D maxCoordinate = latLongBoundingBox.MaxCoordinate;
                double maxLongitude = maxCoordinate.X;
                Coordinate2D maxCorner = latLongBoundingBox.MaxCoordinate;
                PointLL maxLatLon = new PointLL(maxCorner.Y, maxLongitude);
                PointD maxMeters = VETS.LLToMeters(maxLatLon);
                double d = minMeters.X;
                // xf runs from 0 at the western edge to Width - 1 at the eastern edge. yf runs
                // from 0 at the northern (max Y) edge to Height - 1 at the southern edge, since
                // rows grow southward. For example, with a Width of 257 a point a quarter of the
                // way across gives xf = 256 * 0.25 = 64.
                double xf = (double) (tile.Width - 1) * ((pointMeters.X - d) / (maxMeters.X - d));
                double y = maxMeters.Y;
                double yf = (((double) (tile.Height - 1)) * (y - pointMeters.Y)) / (y - minMeters.Y);
                int x = (int) Math.Floor(xf);
                int row = (int) Math.Floor(yf);
                double height = this.getHeightByIndex(tileId, x, row);
                double lowerLeftHeight = this.getHeightByIndex(tileId, x, row + 1);
                double lowerRightHeight = this.getHeightByIndex(tileId, x + 1, row + 1);
                double xfrac = xf - ((double) x);
                double yfrac = yf - ((double) row);
                double yfracn = 1.0 - yfrac;
                // Bilinear blend: each column pair is first interpolated vertically by yfrac, then
                // the two results horizontally by xfrac. Example: with top-left 10, bottom-left
                // 20, top-right 30 and bottom-right 40, xfrac 0.5 and yfrac 0.25 give left 12.5,
                // right 32.5 and a result of 22.5.
                double rightHeight = (this.getHeightByIndex(tileId, x + 1, row) * yfracn) + (yfrac * lowerRightHeight);
                return new double?(((height * yfracn) + (yfrac * lowerLeftHeight)) * (((double) 1) - xfrac) + (rightHeight * xfrac));
            }
            // Null only when the centre tile is unavailable; missing neighbour tiles still produce
            // a number.
            return nullable;
        }

        /// <summary>
        /// Returns one entry per input point in the same order, with null where no tile was
        /// available. An empty input gives an empty list.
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
        /// Checks the error list before the cache, and only then downloads and decodes. After its
        /// first lookup each key ends up in exactly one of the two collections: the cache on
        /// success, the error list when the download or decode returned null.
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
                // The stream is closed once decoding returns; only the decoded tile is kept.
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
        /// Only clears the shared static cache. The singleton stays reachable through Instance, and
        /// later lookups simply download their tiles again.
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
