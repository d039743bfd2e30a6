// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Rendering3D.Utility, Microsoft.VirtualEarth):
// the Virtual Earth tile system. Tiles are 256 pixels on a spherical Mercator world (radius 6378137 m,
// latitude clipped to +-85.05112878 degrees); a tile is named by its quad key, one digit per level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Microsoft.MapPoint.CoordinateSystems;
using Microsoft.MapPoint.Geometry.Geometry2;
using Microsoft.MapPoint.Rendering3D;

namespace Microsoft.VirtualEarth
{
    /// <summary>Latitude and longitude in degrees.</summary>
    public struct PointLL
    {
        public PointLL(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct PointD
    {
        public PointD(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    /// <summary>Column and row of a tile at some level.</summary>
    public struct TileXY
    {
        public TileXY(int x, int y) { X = x; Y = y; }
        public int X { get; }
        public int Y { get; }
    }

    /// <summary>Virtual Earth tile system arithmetic.</summary>
    public static class VETS
    {
        public const double EarthRadius = 6378137.0;
        public const double MinLatitude = -85.05112878;
        public const double MaxLatitude = 85.05112878;

        /// <summary>Spherical Mercator metres: X east, Y north, origin at 0/0.</summary>
        public static PointD LLToMeters(PointLL ll)
        {
            double lat = Clip(ll.Latitude, MinLatitude, MaxLatitude) * Math.PI / 180.0;
            double x = EarthRadius * ll.Longitude * Math.PI / 180.0;
            double y = EarthRadius * Math.Log(Math.Tan(Math.PI / 4.0 + lat / 2.0));
            return new PointD(x, y);
        }

        public static PointLL MetersToLL(PointD m)
        {
            double lon = m.X / EarthRadius * 180.0 / Math.PI;
            double lat = (2.0 * Math.Atan(Math.Exp(m.Y / EarthRadius)) - Math.PI / 2.0) * 180.0 / Math.PI;
            return new PointLL(lat, lon);
        }

        public static TileXY LLToTile(PointLL ll, int level)
        {
            double lat = Clip(ll.Latitude, MinLatitude, MaxLatitude);
            double lon = Clip(ll.Longitude, -180.0, 180.0);
            double x = (lon + 180.0) / 360.0;
            double sinLat = Math.Sin(lat * Math.PI / 180.0);
            double y = 0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI);
            double mapSize = 256.0 * (1L << level);
            int pixelX = (int)Clip(x * mapSize + 0.5, 0, mapSize - 1);
            int pixelY = (int)Clip(y * mapSize + 0.5, 0, mapSize - 1);
            return new TileXY(pixelX / 256, pixelY / 256);
        }

        public static string TileToQuadKey(TileXY tile, int level)
        {
            var sb = new StringBuilder();
            for (int i = level; i > 0; i--)
            {
                int digit = 0;
                int mask = 1 << (i - 1);
                if ((tile.X & mask) != 0) digit += 1;
                if ((tile.Y & mask) != 0) digit += 2;
                sb.Append((char)('0' + digit));
            }
            return sb.ToString();
        }

        public static TileXY QuadKeyToTile(string quadKey, out int level)
        {
            int x = 0, y = 0;
            level = quadKey.Length;
            for (int i = level; i > 0; i--)
            {
                int mask = 1 << (i - 1);
                switch (quadKey[level - i])
                {
                    case '0': break;
                    case '1': x |= mask; break;
                    case '2': y |= mask; break;
                    case '3': x |= mask; y |= mask; break;
                    default: throw new ArgumentException("Invalid quad key digit: " + quadKey);
                }
            }
            return new TileXY(x, y);
        }

        /// <summary>Latitude/longitude of the north-west corner of pixel (px, py) at level.</summary>
        public static PointLL PixelToLL(double px, double py, int level)
        {
            double mapSize = 256.0 * (1L << level);
            double x = px / mapSize - 0.5;
            double y = 0.5 - py / mapSize;
            double lat = 90.0 - 360.0 * Math.Atan(Math.Exp(-y * 2 * Math.PI)) / Math.PI;
            return new PointLL(lat, 360.0 * x);
        }

        private static double Clip(double v, double min, double max) { return Math.Min(Math.Max(v, min), max); }
    }
}

namespace Microsoft.MapPoint.Rendering3D.Utility
{
    using Microsoft.VirtualEarth;

    public struct TileLevelOfDetail
    {
        public static readonly TileLevelOfDetail MinLod = new TileLevelOfDetail(1);
        public static readonly TileLevelOfDetail MaxLod = new TileLevelOfDetail(23);

        public TileLevelOfDetail(byte value) { Value = value; }
        public byte Value { get; }

        public static explicit operator TileLevelOfDetail(int value) { return new TileLevelOfDetail((byte)value); }
    }

    /// <summary>One tile, held as column, row and level; its request code is the quad key.</summary>
    public struct TileId
    {
        public static readonly TileId Null = new TileId();

        private readonly int x, y, level;
        private readonly bool valid;

        public TileId(string quadKey)
        {
            TileXY t = VETS.QuadKeyToTile(quadKey, out level);
            x = t.X;
            y = t.Y;
            valid = true;
        }

        private TileId(int x, int y, int level)
        {
            int n = 1 << level;
            this.x = ((x % n) + n) % n;
            this.y = Math.Max(0, Math.Min(n - 1, y));
            this.level = level;
            valid = true;
        }

        public TileLevelOfDetail Lod { get { return new TileLevelOfDetail((byte)level); } }
        public bool IsNull { get { return !valid; } }

        public string GetRequestCode() { return VETS.TileToQuadKey(new TileXY(x, y), level); }

        /// <summary>Neighbours; east and west wrap around the date line.</summary>
        public TileId GetWest() { return new TileId(x - 1, y, level); }
        public TileId GetEast() { return new TileId(x + 1, y, level); }
        public TileId GetNorth() { return new TileId(x, y - 1, level); }
        public TileId GetSouth() { return new TileId(x, y + 1, level); }

        /// <summary>Wgs84 box: Min is the south-west corner, Max the north-east corner (X longitude, Y latitude).</summary>
        public Box2 GetLatLongBoundingBox()
        {
            PointLL nw = VETS.PixelToLL(x * 256.0, y * 256.0, level);
            PointLL se = VETS.PixelToLL((x + 1) * 256.0, (y + 1) * 256.0, level);
            return new Box2(Wgs84CoordinateReferenceSystem.Instance, new Coordinate2D(nw.Longitude, se.Latitude), new Coordinate2D(se.Longitude, nw.Latitude));
        }

        public LatLon GetCenterLatLong()
        {
            PointLL c = VETS.PixelToLL((x + 0.5) * 256.0, (y + 0.5) * 256.0, level);
            return LatLon.CreateUsingDegrees(c.Latitude, c.Longitude);
        }

        internal static TileId FromXY(int x, int y, int level) { return new TileId(x, y, level); }
    }

    /// <summary>The tiles at one level that cover a box (Wgs84 degrees or Mercator metres).</summary>
    public class BoundingBoxTileIdQuery : IEnumerable<TileId>
    {
        private readonly List<TileId> tiles = new List<TileId>();

        public BoundingBoxTileIdQuery(TileLevelOfDetail lod, Box2 box)
        {
            PointLL min, max;
            if (box.CoordinateSystem is MercatorCoordinateReferenceSystem)
            {
                min = VETS.MetersToLL(new PointD(box.MinCoordinate.X, box.MinCoordinate.Y));
                max = VETS.MetersToLL(new PointD(box.MaxCoordinate.X, box.MaxCoordinate.Y));
            }
            else
            {
                min = new PointLL(box.MinCoordinate.Y, box.MinCoordinate.X);
                max = new PointLL(box.MaxCoordinate.Y, box.MaxCoordinate.X);
            }
            TileXY nw = VETS.LLToTile(new PointLL(max.Latitude, min.Longitude), lod.Value);
            TileXY se = VETS.LLToTile(new PointLL(min.Latitude, max.Longitude), lod.Value);
            for (int ty = nw.Y; ty <= se.Y; ty++)
                for (int tx = nw.X; tx <= se.X; tx++)
                    tiles.Add(TileId.FromXY(tx, ty, lod.Value));
        }

        public long Count { get { return tiles.Count; } }

        public IEnumerator<TileId> GetEnumerator() { return tiles.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return tiles.GetEnumerator(); }
    }
}

namespace Microsoft.MapPoint.Rendering3D.Utility.Types
{
    using Microsoft.MapPoint.Rendering3D.Utility;

    /// <summary>Something the world engine tells about the ground elevation under its location.</summary>
    public interface ILocationListener
    {
        LatLon Location { get; }
        void LocationChanged(double groundElevation, double objectElevation);
        TileLevelOfDetail MaxLod { get; }
        TileLevelOfDetail MinLod { get; }
    }

    public interface IMultipleLocationListener : ILocationListener
    {
        Box2 BoundingArea { get; }
        IEnumerable<ILocationListener> LocationList { get; }
    }
}
