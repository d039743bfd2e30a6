using System;
using System.Collections.Generic;
using WMGeo;

namespace PELLERIX.Maps
{
    /// <summary>
    /// Source of terrain heights for the map (the program's is BingElevation). Heights are metres
    /// above sea level; WMGeo.NO_ELEVATION_VALUE where none is known. The level is the detail level
    /// of the height data (higher is finer).
    /// </summary>
    public abstract class ElevationProvider
    {
        /// <summary>Called with the points and their heights filled in, and the caller's state.</summary>
        public delegate void GetHeightValuesCallback(List<Point3D> points, object state);

        public abstract double GetHeightValue(Point2D p);

        public abstract double GetHeightValue(Point3D p);

        public abstract double GetHeightValue(Point2D p, int level);

        public abstract double GetHeightValue(Point3D p, int level);

        public abstract int GetLevel(Point2D p);

        public abstract int GetLevel(Point3D p);

        /// <summary>Sets the Z of every point to the height there.</summary>
        public abstract void GetHeightValues(ref List<Point3D> points);

        /// <summary>GetHeightValues in the background; callback gets the result.</summary>
        public abstract void GetHeightValuesAsync(List<Point3D> points, object state, GetHeightValuesCallback callback);
    }
}
