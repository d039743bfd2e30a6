using System;

namespace WMGeo
{
	/// <summary>
	/// A point in the plane: geographic (X = longitude, Y = latitude in degrees), UTM (X = easting,
	/// Y = northing in metres) or Mercator.
	/// </summary>
	public struct Point2D
	{
		public Point2D(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; set; }
		public double Y { get; set; }

		public Vector2D getVector2D()
		{
			return new Vector2D(X, Y);
		}

		public static Vector2D operator -(Point2D a, Point2D b)
		{
			return new Vector2D(a.X - b.X, a.Y - b.Y);
		}

		public static Point2D operator +(Point2D p, Vector2D v)
		{
			return new Point2D(p.X + v.X, p.Y + v.Y);
		}

		public static Point2D operator -(Point2D p, Vector2D v)
		{
			return new Point2D(p.X - v.X, p.Y - v.Y);
		}

		public static bool operator ==(Point2D a, Point2D b)
		{
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=(Point2D a, Point2D b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Point2D && this == (Point2D)obj;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(X, Y);
		}

		public override string ToString()
		{
			return X.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// A point in space; X and Y as in Point2D, Z the height in metres.
	/// </summary>
	public struct Point3D
	{
		public Point3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }

		public Point2D getPoint2D()
		{
			return new Point2D(X, Y);
		}

		public static Vector3D operator -(Point3D a, Point3D b)
		{
			return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Point3D operator +(Point3D p, Vector3D v)
		{
			return new Point3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
		}

		public static Point3D operator -(Point3D p, Vector3D v)
		{
			return new Point3D(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
		}

		public static bool operator ==(Point3D a, Point3D b)
		{
			return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
		}

		public static bool operator !=(Point3D a, Point3D b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Point3D && this == (Point3D)obj;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(X, Y, Z);
		}

		public override string ToString()
		{
			return X.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + Z.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// A direction/difference in the plane.
	/// </summary>
	public struct Vector2D
	{
		public Vector2D(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; set; }
		public double Y { get; set; }

		/// <summary>Euclidean length.</summary>
		public double getNorm()
		{
			return Math.Sqrt(X * X + Y * Y);
		}

		/// <summary>Scales the vector to length 1; a zero vector stays zero.</summary>
		public void normalize()
		{
			double n = getNorm();
			if (n > 0)
			{
				X /= n;
				Y /= n;
			}
		}

		public Point2D getPoint2D()
		{
			return new Point2D(X, Y);
		}

		public static Vector2D operator +(Vector2D a, Vector2D b)
		{
			return new Vector2D(a.X + b.X, a.Y + b.Y);
		}

		public static Vector2D operator -(Vector2D a, Vector2D b)
		{
			return new Vector2D(a.X - b.X, a.Y - b.Y);
		}

		public static Vector2D operator -(Vector2D a)
		{
			return new Vector2D(-a.X, -a.Y);
		}

		public static Vector2D operator *(Vector2D a, double f)
		{
			return new Vector2D(a.X * f, a.Y * f);
		}

		public static Vector2D operator *(double f, Vector2D a)
		{
			return new Vector2D(a.X * f, a.Y * f);
		}

		public static Vector2D operator /(Vector2D a, double f)
		{
			return new Vector2D(a.X / f, a.Y / f);
		}

		public override string ToString()
		{
			return X.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// A direction/difference in space.
	/// </summary>
	public struct Vector3D
	{
		public Vector3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }

		public static Vector3D operator *(Vector3D v, double f)
		{
			return new Vector3D(v.X * f, v.Y * f, v.Z * f);
		}

		public static Vector3D operator /(Vector3D v, double f)
		{
			return new Vector3D(v.X / f, v.Y / f, v.Z / f);
		}

		public static Vector3D operator -(Vector3D v)
		{
			return new Vector3D(-v.X, -v.Y, -v.Z);
		}

		/// <summary>Cross product.</summary>
		public static Vector3D operator ^(Vector3D a, Vector3D b)
		{
			return new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		/// <summary>Euclidean length.</summary>
		public double getNorm()
		{
			return Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		/// <summary>Scales the vector to length 1; a zero vector stays zero.</summary>
		public void normalize()
		{
			double n = getNorm();
			if (n > 0)
			{
				X /= n;
				Y /= n;
				Z /= n;
			}
		}
	}
}
