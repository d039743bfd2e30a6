using System.Collections.Generic;
using WMGeo;
using Xunit;

namespace GARVATRO.Tests
{
	public class WMGeoTests
	{
		[Fact]
		public void UtmZone32_ThereAndBack()
		{
			// Stuttgart, 9.18 E 48.78 N, lies in zone 32 (6..12 degrees east).
			Point2D geo = new Point2D(9.18, 48.78);
			int zone = CoordConvert.getZoneFromGeo(geo);
			Assert.Equal(32, zone);

			Point2D utm = CoordConvert.geoToUTM(geo, zone);
			Assert.InRange(utm.X, 510000, 516000);
			Assert.InRange(utm.Y, 5400000, 5410000);

			Point2D back = CoordConvert.UTMToGeo(utm, zone);
			Assert.Equal(geo.X, back.X, 7);
			Assert.Equal(geo.Y, back.Y, 7);
		}

		[Fact]
		public void UtmOnCentralMeridian_IsScaledMeridianArc()
		{
			// On the central meridian (9 E for zone 32) the easting is the false easting and the
			// northing is 0.9996 times the WGS84 meridian arc (4,984,944.378 m to 45 N).
			Point2D utm = CoordConvert.geoToUTM(new Point2D(9.0, 45.0), 32);
			Assert.Equal(500000.0, utm.X, 3);
			Assert.Equal(0.9996 * 4984944.378, utm.Y, 1);
		}

		[Fact]
		public void UtmSouthernHemisphere_ThereAndBack()
		{
			// Sydney, 151.2093 E 33.8688 S: zone 56 south, northing with the 10,000,000 m false northing.
			Point3D geo = new Point3D(151.2093, -33.8688, 58.0);
			int zone = CoordConvert.GetZoneFromGeo(geo);
			Assert.Equal(-56, zone);

			Point3D utm = CoordConvert.GeoToUTM(geo, zone);
			Assert.InRange(utm.X, 330000, 340000);
			Assert.InRange(utm.Y, 6245000, 6255000);
			Assert.Equal(58.0, utm.Z);

			Point3D back = CoordConvert.UTMToGeo(utm, zone);
			Assert.Equal(geo.X, back.X, 7);
			Assert.Equal(geo.Y, back.Y, 7);
		}

		private static Route Network()
		{
			// 1 --(e10: 100)-- 2 --(e11: 100)-- 3, and a direct 1 --(e12: 250)-- 3; vertex 4 stands alone.
			Route r = new Route();
			r.Edges[10] = new RouteEdge { ID = 10, Start = 1, End = 2, Length = 100 };
			r.Edges[11] = new RouteEdge { ID = 11, Start = 3, End = 2, Length = 100 };
			r.Edges[12] = new RouteEdge { ID = 12, Start = 1, End = 3, Length = 250 };
			r.Vertices[1] = new RouteVertex { ID = 1, Coordinate = new Point2D(0, 0), OutEdges = new HashSet<int> { 10, 12 } };
			r.Vertices[2] = new RouteVertex { ID = 2, Coordinate = new Point2D(100, 0), OutEdges = new HashSet<int> { 10, 11 } };
			r.Vertices[3] = new RouteVertex { ID = 3, Coordinate = new Point2D(200, 0), OutEdges = new HashSet<int> { 11, 12 } };
			r.Vertices[4] = new RouteVertex { ID = 4, Coordinate = new Point2D(500, 500), OutEdges = new HashSet<int>() };
			return r;
		}

		[Fact]
		public void Route_TakesShortestPathByLength_InTravelOrder()
		{
			Route r = Network();
			Assert.Equal(new List<int> { 10, 11 }, r.Calculate(1, 3));
			// Edges are travelled both ways: edge 11 is stored 3 -> 2.
			Assert.Equal(new List<int> { 11, 10 }, r.Calculate(3, 1));
		}

		[Fact]
		public void Route_Unconnected_GivesNoRoute()
		{
			Route r = Network();
			Assert.Empty(r.Calculate(1, 4));
			Assert.Empty(r.Calculate(1, 99));
		}
	}
}
