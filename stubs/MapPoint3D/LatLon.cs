// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Rendering3D): geographic positions and their
// world vectors. The stand-in earth is a sphere of radius 6378137 m centred at the origin, Z through the
// north pole, X through longitude 0; sea level is the sphere itself.
using System;
using Microsoft.MapPoint.CoordinateSystems;
using Microsoft.MapPoint.Geometry.VectorMath;

namespace Microsoft.MapPoint.Rendering3D
{
    /// <summary>Latitude and longitude in radians.</summary>
    public struct LatLon
    {
        public static readonly LatLon Empty = new LatLon();

        public LatLon(Coordinate2D coordinate)
        {
            Latitude = coordinate.Y * Earth.DegToRad;
            Longitude = coordinate.X * Earth.DegToRad;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double LatitudeDegrees { get { return Latitude * Earth.RadToDeg; } set { Latitude = value * Earth.DegToRad; } }
        public double LongitudeDegrees { get { return Longitude * Earth.RadToDeg; } set { Longitude = value * Earth.DegToRad; } }

        public static LatLon CreateUsingDegrees(double latitude, double longitude)
        {
            return new LatLon { LatitudeDegrees = latitude, LongitudeDegrees = longitude };
        }
    }

    /// <summary>Latitude and longitude in radians, altitude in metres above the sphere.</summary>
    public struct LatLonAlt
    {
        public static readonly LatLonAlt Empty = new LatLonAlt();

        public LatLonAlt(Vector3D vector)
        {
            double r = vector.Length();
            Latitude = r > 0 ? Math.Asin(vector.Z / r) : 0.0;
            Longitude = Math.Atan2(vector.Y, vector.X);
            Altitude = r - Earth.Radius;
        }

        public LatLonAlt(Coordinate2D coordinate)
        {
            Latitude = coordinate.Y * Earth.DegToRad;
            Longitude = coordinate.X * Earth.DegToRad;
            Altitude = 0.0;
        }

        public LatLonAlt(Coordinate3D coordinate)
        {
            Latitude = coordinate.Y * Earth.DegToRad;
            Longitude = coordinate.X * Earth.DegToRad;
            Altitude = coordinate.Z;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double LatitudeDegrees { get { return Latitude * Earth.RadToDeg; } set { Latitude = value * Earth.DegToRad; } }
        public double LongitudeDegrees { get { return Longitude * Earth.RadToDeg; } set { Longitude = value * Earth.DegToRad; } }

        public double AltitudeAboveSeaLevel { get { return Altitude - SeaLevel(); } }

        public LatLon LatLon { get { return new LatLon { Latitude = Latitude, Longitude = Longitude }; } }

        /// <summary>Height of sea level over the sphere here: always 0 in the stand-in.</summary>
        public double SeaLevel() { return 0.0; }

        public Vector3D GetVector()
        {
            double r = Earth.Radius + Altitude;
            return new Vector3D(r * Math.Cos(Latitude) * Math.Cos(Longitude), r * Math.Cos(Latitude) * Math.Sin(Longitude), r * Math.Sin(Latitude));
        }

        public Coordinate2D GetCoordinate2D() { return new Coordinate2D(LongitudeDegrees, LatitudeDegrees); }
        public Coordinate3D GetCoordinate3D() { return new Coordinate3D(LongitudeDegrees, LatitudeDegrees, Altitude); }

        public static LatLonAlt CreateUsingDegrees(double latitude, double longitude, double altitude)
        {
            return new LatLonAlt { LatitudeDegrees = latitude, LongitudeDegrees = longitude, Altitude = altitude };
        }

        public static LatLonAlt CreateUsingRadians(double latitude, double longitude, double altitude)
        {
            return new LatLonAlt { Latitude = latitude, Longitude = longitude, Altitude = altitude };
        }
    }

    public sealed class DatumWGS84
    {
        public static readonly DatumWGS84 Instance = new DatumWGS84();

        /// <summary>Unit surface normal at latitude/longitude in radians.</summary>
        public Vector3D GetNormalVector(double latitude, double longitude)
        {
            // This is the radial direction of the sphere. The WGS84 ellipsoid normal tilts away
            // from it except at the equator and the poles.
            return new Vector3D(Math.Cos(latitude) * Math.Cos(longitude), Math.Cos(latitude) * Math.Sin(longitude), Math.Sin(latitude));
        }
    }

    internal static class Earth
    {
        /// <summary>
        /// This is WGS84's equatorial semi-major axis, used here at every latitude; the WGS84 polar
        /// radius is about 21 km less.
        /// </summary>
        public const double Radius = 6378137.0;
        public const double DegToRad = Math.PI / 180.0;
        public const double RadToDeg = 180.0 / Math.PI;
    }
}
