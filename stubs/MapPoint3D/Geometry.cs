// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Geometry.*): plain geometry holders and a
// cardinal spline through control points.
using System;
using System.Collections.Generic;
using Microsoft.MapPoint.CoordinateSystems;

namespace Microsoft.MapPoint.Geometry
{
    public abstract class AbstractGeometry
    {
        public CoordinateReferenceSystem CoordinateSystem { get; protected set; }
    }

    public class AbstractGeometryCollection : List<AbstractGeometry>
    {
        public AbstractGeometryCollection(IEnumerable<AbstractGeometry> items) : base(items) { }
    }
}

namespace Microsoft.MapPoint.Geometry.WriteableCollections
{
    public class AbstractGeometryWriteableCollection : List<AbstractGeometry>
    {
        public AbstractGeometryCollection GetReadOnlyCopy()
        {
            return new AbstractGeometryCollection(this);
        }
    }
}

namespace Microsoft.MapPoint.Geometry.Geometry2
{
    public abstract class AbstractGeometry2 : AbstractGeometry
    {
    }

    public class Box2 : AbstractGeometry2
    {
        public Box2(CoordinateReferenceSystem crs) { CoordinateSystem = crs; }

        public Box2(CoordinateReferenceSystem crs, Coordinate2D min, Coordinate2D max)
        {
            CoordinateSystem = crs;
            MinCoordinate = min;
            MaxCoordinate = max;
        }

        public Coordinate2D MinCoordinate { get; set; }
        public Coordinate2D MaxCoordinate { get; set; }
    }

    /// <summary>An image laid over a region; only held.</summary>
    public class RasterPatch2 : AbstractGeometry2
    {
        public RasterPatch2(AbstractGeometry2 region, System.Drawing.Bitmap image, CoordinateReferenceSystem crs)
        {
            Region = region;
            Image = image;
            CoordinateSystem = crs;
        }

        public AbstractGeometry2 Region { get; }
        public System.Drawing.Bitmap Image { get; }
    }
}

namespace Microsoft.MapPoint.Geometry.Geometry3
{
    public class Polyline3 : AbstractGeometry
    {
        public Polyline3(CoordinateReferenceSystem crs, IList<Coordinate3D> points)
        {
            CoordinateSystem = crs;
            Points = new List<Coordinate3D>(points);
        }

        public List<Coordinate3D> Points { get; }
    }

    /// <summary>
    /// Catmull-Rom (cardinal, tension 0) spline through the control points; t runs from 0 at the
    /// first point to 1 at the last, each span taking an equal share of t.
    /// </summary>
    public class CardinalSpline3
    {
        private readonly CoordinateReferenceSystem crs;
        private readonly Coordinate3D[] points;

        public CardinalSpline3(CoordinateReferenceSystem crs, Coordinate3D[] points)
        {
            this.crs = crs;
            this.points = (Coordinate3D[])points.Clone();
        }

        public Coordinate3D GetPoint(double t)
        {
            int n = points.Length;
            if (n == 0)
                return new Coordinate3D();
            if (n == 1)
                return points[0];
            t = Math.Max(0.0, Math.Min(1.0, t));
            double s = t * (n - 1);
            int i = Math.Min((int)Math.Floor(s), n - 2);
            double u = s - i;
            Coordinate3D p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, n - 1)];
            return new Coordinate3D(Blend(p0.X, p1.X, p2.X, p3.X, u), Blend(p0.Y, p1.Y, p2.Y, p3.Y, u), Blend(p0.Z, p1.Z, p2.Z, p3.Z, u));
        }

        public Polyline3 GetPolyline(int count)
        {
            var list = new List<Coordinate3D>();
            for (int i = 0; i < count; i++)
                list.Add(GetPoint(count > 1 ? (double)i / (count - 1) : 0.0));
            return new Polyline3(crs, list);
        }

        private static double Blend(double p0, double p1, double p2, double p3, double u)
        {
            double u2 = u * u, u3 = u2 * u;
            return 0.5 * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * u2 + (3 * p1 - p0 - 3 * p2 + p3) * u3);
        }
    }
}
