using System;

namespace WMGeo
{
	/// <summary>
	/// Conversions between geographic WGS84 coordinates (X = longitude, Y = latitude, degrees),
	/// UTM (X = easting, Y = northing, metres) and the Mercator plane of the map tiles (X = longitude,
	/// Y in the same degree units, the tiled world being the square -180..180).
	///
	/// A UTM zone is 1..60 north of the equator and -1..-60 south of it; southern northings carry the
	/// false northing of 10,000,000 m. A point is converted into the zone it is given, also outside
	/// the zone's own 6 degrees, so a whole track can share one grid.
	/// </summary>
	public static class CoordConvert
	{
		private const double a = 6378137.0;
		private const double f = 1.0 / 298.257223563;
		private const double k0 = 0.9996;
		private const double falseEasting = 500000.0;
		private const double falseNorthingSouth = 10000000.0;
		private static readonly double e2 = f * (2 - f);
		private static readonly double ep2 = e2 / (1 - e2);

		/// <summary>
		/// The zone the course points convert their positions with (zone 32: central Europe, 6..12 degrees east).
		/// </summary>
		public static int CurrentUTMZone = 32;

		/// <summary>
		/// The zone of a geographic position: 1 + (longitude + 180) / 6, negative south of the equator.
		/// </summary>
		public static int getZoneFromGeo(Point2D geo)
		{
			double lon = geo.X;
			while (lon < -180) lon += 360;
			while (lon >= 180) lon -= 360;
			int zone = (int)((lon + 180) / 6) + 1;
			if (zone > 60) zone = 60;
			return geo.Y < 0 ? -zone : zone;
		}

		public static int getZoneFromGeo(Point3D geo)
		{
			return getZoneFromGeo(new Point2D(geo.X, geo.Y));
		}

		public static int GetZoneFromGeo(Point2D geo)
		{
			return getZoneFromGeo(geo);
		}

		public static int GetZoneFromGeo(Point3D geo)
		{
			return getZoneFromGeo(geo);
		}

		private static double CentralMeridian(int zone)
		{
			return (Math.Abs(zone) - 1) * 6 - 180 + 3;
		}

		private static double MeridianArc(double phi)
		{
			double e4 = e2 * e2;
			double e6 = e4 * e2;
			return a * ((1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * phi
				- (3 * e2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * phi)
				+ (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * phi)
				- (35 * e6 / 3072) * Math.Sin(6 * phi));
		}

		/// <summary>
		/// Geographic position to UTM in the given zone (transverse Mercator on WGS84).
		/// </summary>
		public static Point2D geoToUTM(Point2D geo, int zone)
		{
			double phi = geo.Y * Math.PI / 180.0;
			double dLon = geo.X - CentralMeridian(zone);
			while (dLon < -180) dLon += 360;
			while (dLon > 180) dLon -= 360;
			double lambda = dLon * Math.PI / 180.0;

			double sinPhi = Math.Sin(phi);
			double cosPhi = Math.Cos(phi);
			double tanPhi = Math.Tan(phi);
			double N = a / Math.Sqrt(1 - e2 * sinPhi * sinPhi);
			double T = tanPhi * tanPhi;
			double C = ep2 * cosPhi * cosPhi;
			double A = cosPhi * lambda;
			double M = MeridianArc(phi);

			double A2 = A * A;
			double A3 = A2 * A;
			double A4 = A3 * A;
			double A5 = A4 * A;
			double A6 = A5 * A;

			double x = k0 * N * (A + (1 - T + C) * A3 / 6 + (5 - 18 * T + T * T + 72 * C - 58 * ep2) * A5 / 120) + falseEasting;
			double y = k0 * (M + N * tanPhi * (A2 / 2 + (5 - T + 9 * C + 4 * C * C) * A4 / 24 + (61 - 58 * T + T * T + 600 * C - 330 * ep2) * A6 / 720));
			if (zone < 0)
			{
				y += falseNorthingSouth;
			}
			return new Point2D(x, y);
		}

		public static Point3D geoToUTM(Point3D geo, int zone)
		{
			Point2D p = geoToUTM(new Point2D(geo.X, geo.Y), zone);
			return new Point3D(p.X, p.Y, geo.Z);
		}

		public static Point2D GeoToUTM(Point2D geo, int zone)
		{
			return geoToUTM(geo, zone);
		}

		/// <summary>Without a zone, the point's own zone.</summary>
		public static Point2D GeoToUTM(Point2D geo, int? zone)
		{
			return geoToUTM(geo, zone ?? getZoneFromGeo(geo));
		}

		public static Point3D GeoToUTM(Point3D geo, int zone)
		{
			return geoToUTM(geo, zone);
		}

		/// <summary>
		/// The UTM box around the converted corners of a geographic box.
		/// </summary>
		public static Box2D GeoToUTM(Box2D geo, int zone)
		{
			Box2D res = new Box2D();
			res.expand(geoToUTM(new Point2D(geo.XMin, geo.YMin), zone));
			res.expand(geoToUTM(new Point2D(geo.XMin, geo.YMax), zone));
			res.expand(geoToUTM(new Point2D(geo.XMax, geo.YMin), zone));
			res.expand(geoToUTM(new Point2D(geo.XMax, geo.YMax), zone));
			return res;
		}

		/// <summary>
		/// UTM position of the given zone to geographic position.
		/// </summary>
		public static Point2D UTMToGeo(Point2D utm, int zone)
		{
			double x = utm.X - falseEasting;
			double y = utm.Y;
			if (zone < 0)
			{
				y -= falseNorthingSouth;
			}

			double e4 = e2 * e2;
			double e6 = e4 * e2;
			double M = y / k0;
			double mu = M / (a * (1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256));
			double sq = Math.Sqrt(1 - e2);
			double e1 = (1 - sq) / (1 + sq);
			double phi1 = mu
				+ (3 * e1 / 2 - 27 * Math.Pow(e1, 3) / 32) * Math.Sin(2 * mu)
				+ (21 * e1 * e1 / 16 - 55 * Math.Pow(e1, 4) / 32) * Math.Sin(4 * mu)
				+ (151 * Math.Pow(e1, 3) / 96) * Math.Sin(6 * mu)
				+ (1097 * Math.Pow(e1, 4) / 512) * Math.Sin(8 * mu);

			double sinPhi1 = Math.Sin(phi1);
			double cosPhi1 = Math.Cos(phi1);
			double tanPhi1 = Math.Tan(phi1);
			double C1 = ep2 * cosPhi1 * cosPhi1;
			double T1 = tanPhi1 * tanPhi1;
			double N1 = a / Math.Sqrt(1 - e2 * sinPhi1 * sinPhi1);
			double R1 = a * (1 - e2) / Math.Pow(1 - e2 * sinPhi1 * sinPhi1, 1.5);
			double D = x / (N1 * k0);
			double D2 = D * D;
			double D3 = D2 * D;
			double D4 = D3 * D;
			double D5 = D4 * D;
			double D6 = D5 * D;

			double phi = phi1 - (N1 * tanPhi1 / R1) * (D2 / 2
				- (5 + 3 * T1 + 10 * C1 - 4 * C1 * C1 - 9 * ep2) * D4 / 24
				+ (61 + 90 * T1 + 298 * C1 + 45 * T1 * T1 - 252 * ep2 - 3 * C1 * C1) * D6 / 720);
			double lambda = (D - (1 + 2 * T1 + C1) * D3 / 6
				+ (5 - 2 * C1 + 28 * T1 - 3 * C1 * C1 + 8 * ep2 + 24 * T1 * T1) * D5 / 120) / cosPhi1;

			return new Point2D(CentralMeridian(zone) + lambda * 180.0 / Math.PI, phi * 180.0 / Math.PI);
		}

		public static Point3D UTMToGeo(Point3D utm, int zone)
		{
			Point2D p = UTMToGeo(new Point2D(utm.X, utm.Y), zone);
			return new Point3D(p.X, p.Y, utm.Z);
		}

		/// <summary>
		/// Geographic position to the tile Mercator plane: X stays the longitude, Y = ln(tan(45° + lat/2)) in degrees.
		/// </summary>
		public static Point2D GeoToMercator(Point2D geo)
		{
			double phi = geo.Y * Math.PI / 180.0;
			double y = Math.Log(Math.Tan(Math.PI / 4 + phi / 2)) * 180.0 / Math.PI;
			return new Point2D(geo.X, y);
		}

		public static Point2D MercatorToGeo(Point2D merc)
		{
			double y = merc.Y * Math.PI / 180.0;
			double phi = 2 * Math.Atan(Math.Exp(y)) - Math.PI / 2;
			return new Point2D(merc.X, phi * 180.0 / Math.PI);
		}

		public static Box2D GeoToMercator(Box2D geo)
		{
			return new Box2D(GeoToMercator(geo.Min), GeoToMercator(geo.Max));
		}

		public static Box2D MercatorToGeo(Box2D merc)
		{
			return new Box2D(MercatorToGeo(merc.Min), MercatorToGeo(merc.Max));
		}
	}
}
