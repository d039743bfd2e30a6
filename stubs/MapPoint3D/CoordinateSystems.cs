// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.CoordinateSystems): coordinates and the
// reference systems named by the callers. Wgs84 coordinates hold X = longitude, Y = latitude in degrees.
namespace Microsoft.MapPoint.CoordinateSystems
{
    public struct Coordinate2D
    {
        public Coordinate2D(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Coordinate3D
    {
        public Coordinate3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public abstract class CoordinateReferenceSystem
    {
    }

    public sealed class Wgs84CoordinateReferenceSystem : CoordinateReferenceSystem
    {
        public static readonly Wgs84CoordinateReferenceSystem Instance = new Wgs84CoordinateReferenceSystem();
    }

    public sealed class MercatorCoordinateReferenceSystem : CoordinateReferenceSystem
    {
        public static readonly MercatorCoordinateReferenceSystem Instance = new MercatorCoordinateReferenceSystem();
    }

    public sealed class Cartesian3DCoordinateReferenceSystem : CoordinateReferenceSystem
    {
        public static readonly Cartesian3DCoordinateReferenceSystem Instance = new Cartesian3DCoordinateReferenceSystem();
    }
}
