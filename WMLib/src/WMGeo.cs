using System;
using System.Collections.Generic;
using System.Reflection;

namespace WMGeo
{
	/// <summary>
	/// Track operations on lists of points. The list functions that take a property name work on any
	/// objects whose property or field of that name is a geographic Point3D (X = longitude, Y = latitude,
	/// Z = height); distances are measured in metres in the UTM zone of the first point.
	/// </summary>
	public class WMGeo
	{
		/// <summary>Height of a point whose elevation is not known.</summary>
		public const double NO_ELEVATION_VALUE = -100000;

		private static Point3D getPoint(object o, MemberInfo prop)
		{
			return (Point3D)(prop is FieldInfo field ? field.GetValue(o) : ((PropertyInfo)prop).GetValue(o, null));
		}

		private static void setPoint(object o, MemberInfo prop, Point3D p)
		{
			if (prop is FieldInfo field) field.SetValue(o, p);
			else ((PropertyInfo)prop).SetValue(o, p, null);
		}

		private static MemberInfo getProperty(List<object> points, string propertyName)
		{
			return (MemberInfo)points[0].GetType().GetProperty(propertyName) ?? points[0].GetType().GetField(propertyName);
		}

		private static List<Point2D> toUTM(List<object> points, MemberInfo prop, bool geo)
		{
			List<Point2D> res = new List<Point2D>(points.Count);
			int zone = 0;
			for (int i = 0; i < points.Count; i++)
			{
				Point3D p = getPoint(points[i], prop);
				if (geo)
				{
					if (i == 0) zone = CoordConvert.getZoneFromGeo(p);
					res.Add(CoordConvert.geoToUTM(new Point2D(p.X, p.Y), zone));
				}
				else
				{
					res.Add(new Point2D(p.X, p.Y));
				}
			}
			return res;
		}

		/// <summary>Distance of p from the segment a-b.</summary>
		private static double segmentDistance(Point2D p, Point2D a, Point2D b, out double t)
		{
			Vector2D ab = b - a;
			double len2 = ab.X * ab.X + ab.Y * ab.Y;
			t = 0;
			if (len2 > 0)
			{
				Vector2D ap = p - a;
				t = (ap.X * ab.X + ap.Y * ab.Y) / len2;
				if (t < 0) t = 0;
				if (t > 1) t = 1;
			}
			Point2D q = new Point2D(a.X + ab.X * t, a.Y + ab.Y * t);
			return (p - q).getNorm();
		}

		/// <summary>
		/// Douglas-Peucker: marks in keep the points needed so that no dropped point lies farther than
		/// epsilon from the line (and, with heights, no dropped height differs more than heightEpsilon
		/// from the line's height there).
		/// </summary>
		private static void douglasPeucker(List<Point2D> xy, List<double> z, double epsilon, double heightEpsilon, bool[] keep)
		{
			int n = xy.Count;
			if (n == 0) return;
			keep[0] = true;
			keep[n - 1] = true;
			Stack<KeyValuePair<int, int>> stack = new Stack<KeyValuePair<int, int>>();
			stack.Push(new KeyValuePair<int, int>(0, n - 1));
			while (stack.Count > 0)
			{
				KeyValuePair<int, int> range = stack.Pop();
				int first = range.Key;
				int last = range.Value;
				if (last - first < 2) continue;

				int index = -1;
				double worst = 0;
				for (int i = first + 1; i < last; i++)
				{
					double t;
					double d = segmentDistance(xy[i], xy[first], xy[last], out t);
					double r = d / epsilon;
					if (z != null && heightEpsilon > 0)
					{
						double h = z[first] + (z[last] - z[first]) * t;
						r = Math.Max(r, Math.Abs(z[i] - h) / heightEpsilon);
					}
					if (keep[i]) r = double.MaxValue;
					if (r > worst)
					{
						worst = r;
						index = i;
					}
				}
				if (index >= 0 && worst > 1)
				{
					keep[index] = true;
					stack.Push(new KeyValuePair<int, int>(first, index));
					stack.Push(new KeyValuePair<int, int>(index, last));
				}
			}
		}

		/// <summary>
		/// Simplifies a track (Douglas-Peucker) and returns a new List&lt;object&gt; of the kept objects.
		/// </summary>
		/// <param name="points">the track's objects</param>
		/// <param name="propertyName">name of their Point3D property or field</param>
		/// <param name="epsilon">greatest distance in metres a dropped point may have from the simplified line</param>
		/// <param name="heightEpsilon">greatest height difference in metres a dropped point may have from the simplified line</param>
		/// <param name="geo">true: the points are geographic and are measured in UTM; false: they are metric already</param>
		public static object simplifyShape(List<object> points, string propertyName, double epsilon, double heightEpsilon, bool geo)
		{
			List<object> res = new List<object>();
			if (points.Count == 0) return res;
			MemberInfo prop = getProperty(points, propertyName);
			List<Point2D> xy = toUTM(points, prop, geo);
			List<double> z = new List<double>(points.Count);
			bool heights = true;
			foreach (object o in points)
			{
				double h = getPoint(o, prop).Z;
				if (h == NO_ELEVATION_VALUE || double.IsNaN(h)) heights = false;
				z.Add(h);
			}
			bool[] keep = new bool[points.Count];
			douglasPeucker(xy, heights ? z : null, epsilon, heightEpsilon, keep);
			for (int i = 0; i < points.Count; i++)
			{
				if (keep[i]) res.Add(points[i]);
			}
			return res;
		}

		/// <summary>
		/// Simplifies metric (UTM) points in place (Douglas-Peucker in the plane).
		/// </summary>
		/// <param name="points">points, changed in place</param>
		/// <param name="epsilon">greatest distance a dropped point may have from the simplified line</param>
		/// <param name="keepIndex">indices of points that must stay; rewritten to their new indices</param>
		/// <param name="maxPoints">at most this many points are kept in order of importance (besides keepIndex)</param>
		public static void simplifyShape(List<Point3D> points, double epsilon, List<int> keepIndex, int maxPoints)
		{
			int n = points.Count;
			if (n < 3) return;
			List<Point2D> xy = new List<Point2D>(n);
			foreach (Point3D p in points) xy.Add(new Point2D(p.X, p.Y));
			bool[] keep = new bool[n];
			foreach (int k in keepIndex)
			{
				if (k >= 0 && k < n) keep[k] = true;
			}
			douglasPeucker(xy, null, epsilon, 0, keep);

			int count = 0;
			foreach (bool b in keep) if (b) count++;
			if (count > maxPoints)
			{
				// Too many points: keep every (count / maxPoints)-th of the marked ones plus the required.
				double step = (double)count / maxPoints;
				double next = 0;
				int j = 0;
				for (int i = 0; i < n; i++)
				{
					if (!keep[i]) continue;
					bool required = i == 0 || i == n - 1 || keepIndex.Contains(i);
					if (j >= next)
					{
						next += step;
					}
					else if (!required)
					{
						keep[i] = false;
					}
					j++;
				}
			}

			int[] newIndex = new int[n];
			List<Point3D> res = new List<Point3D>();
			for (int i = 0; i < n; i++)
			{
				newIndex[i] = res.Count;
				if (keep[i]) res.Add(points[i]);
			}
			for (int i = 0; i < keepIndex.Count; i++)
			{
				if (keepIndex[i] >= 0 && keepIndex[i] < n) keepIndex[i] = newIndex[keepIndex[i]];
			}
			points.Clear();
			points.AddRange(res);
		}

		/// <summary>
		/// Inserts points so that consecutive points are at most distance metres apart, evenly spaced on
		/// each original segment. New points are new objects of the point's type (parameterless
		/// constructor) with only the named property set: heights are interpolated when
		/// dontChangeHeight is set, otherwise NO_ELEVATION_VALUE (to be filled from an elevation source).
		/// The indices in rangeIndex are rewritten to the positions their points have afterwards.
		/// </summary>
		public static void rasterize(List<object> points, string propertyName, double distance, bool dontChangeHeight, List<int> rangeIndex)
		{
			if (points.Count < 2 || distance <= 0) return;
			MemberInfo prop = getProperty(points, propertyName);
			List<Point2D> xy = toUTM(points, prop, true);

			List<object> res = new List<object>();
			int[] newIndex = new int[points.Count];
			for (int i = 0; i < points.Count; i++)
			{
				newIndex[i] = res.Count;
				res.Add(points[i]);
				if (i == points.Count - 1) break;

				double len = (xy[i + 1] - xy[i]).getNorm();
				int parts = (int)Math.Ceiling(len / distance);
				if (parts < 2) continue;

				Point3D a = getPoint(points[i], prop);
				Point3D b = getPoint(points[i + 1], prop);
				for (int k = 1; k < parts; k++)
				{
					double f = (double)k / parts;
					double z = NO_ELEVATION_VALUE;
					if (dontChangeHeight)
					{
						z = a.Z + (b.Z - a.Z) * f;
					}
					Point3D p = new Point3D(a.X + (b.X - a.X) * f, a.Y + (b.Y - a.Y) * f, z);
					object o = Activator.CreateInstance(points[i].GetType());
					setPoint(o, prop, p);
					res.Add(o);
				}
			}

			for (int i = 0; i < rangeIndex.Count; i++)
			{
				if (rangeIndex[i] >= 0 && rangeIndex[i] < newIndex.Length) rangeIndex[i] = newIndex[rangeIndex[i]];
			}
			points.Clear();
			points.AddRange(res);
		}

		/// <summary>
		/// Smooths the heights: each height becomes the mean of the known heights within filterWidth
		/// metres along the track before and after the point. Unknown heights stay unknown.
		/// </summary>
		public static void heightSmoothing(List<object> points, string propertyName, double filterWidth)
		{
			if (points.Count < 3 || filterWidth <= 0) return;
			MemberInfo prop = getProperty(points, propertyName);
			List<Point2D> xy = toUTM(points, prop, true);
			int n = points.Count;
			double[] dist = new double[n];
			double[] z = new double[n];
			for (int i = 0; i < n; i++)
			{
				dist[i] = i == 0 ? 0 : dist[i - 1] + (xy[i] - xy[i - 1]).getNorm();
				z[i] = getPoint(points[i], prop).Z;
			}

			for (int i = 0; i < n; i++)
			{
				if (z[i] == NO_ELEVATION_VALUE || double.IsNaN(z[i])) continue;
				double sum = 0;
				int count = 0;
				for (int j = i; j >= 0 && dist[i] - dist[j] <= filterWidth; j--)
				{
					if (z[j] == NO_ELEVATION_VALUE || double.IsNaN(z[j])) continue;
					sum += z[j];
					count++;
				}
				for (int j = i + 1; j < n && dist[j] - dist[i] <= filterWidth; j++)
				{
					if (z[j] == NO_ELEVATION_VALUE || double.IsNaN(z[j])) continue;
					sum += z[j];
					count++;
				}
				Point3D p = getPoint(points[i], prop);
				p.Z = sum / count;
				setPoint(points[i], prop, p);
			}
		}
	}
}
