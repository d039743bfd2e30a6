// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Geometry.VectorMath): vectors, rotations,
// orientations and viewpoints with plain vector arithmetic.
using System;
using System.Collections.Generic;

namespace Microsoft.MapPoint.Geometry.VectorMath
{
    public struct Vector3D
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double Length() { return Math.Sqrt(X * X + Y * Y + Z * Z); }

        /// <summary>Scales this vector to unit length; a zero vector becomes NaN.</summary>
        public void Normalize()
        {
            double l = Length();
            X /= l; Y /= l; Z /= l;
        }

        public static double Distance(Vector3D a, Vector3D b) { return (a - b).Length(); }

        public static Vector3D Cross(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static double Dot(Vector3D a, Vector3D b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        public static Vector3D operator +(Vector3D a, Vector3D b) { return new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3D operator -(Vector3D a, Vector3D b) { return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3D operator -(Vector3D a) { return new Vector3D(-a.X, -a.Y, -a.Z); }
        public static Vector3D operator *(Vector3D a, double d) { return new Vector3D(a.X * d, a.Y * d, a.Z * d); }
        public static Vector3D operator *(double d, Vector3D a) { return a * d; }
    }

    public struct Vector3F
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3F(Vector3D v) { X = (float)v.X; Y = (float)v.Y; Z = (float)v.Z; }
    }

    public struct Vector2D
    {
        public double X;
        public double Y;

        public Vector2D(double x, double y) { X = x; Y = y; }
    }

    /// <summary>Rotation matrix; only rotations about an axis are built here.</summary>
    public struct Matrix4x4D
    {
        private double m11, m12, m13, m21, m22, m23, m31, m32, m33;

        /// <summary>Right-handed rotation by angle radians about axis (Rodrigues).</summary>
        public static Matrix4x4D RotationAxis(Vector3D axis, double angle)
        {
            axis.Normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = axis.X, y = axis.Y, z = axis.Z;
            Matrix4x4D m = new Matrix4x4D();
            m.m11 = t * x * x + c; m.m12 = t * x * y - s * z; m.m13 = t * x * z + s * y;
            m.m21 = t * x * y + s * z; m.m22 = t * y * y + c; m.m23 = t * y * z - s * x;
            m.m31 = t * x * z - s * y; m.m32 = t * y * z + s * x; m.m33 = t * z * z + c;
            return m;
        }

        public Vector3D Transform(Vector3D v)
        {
            return new Vector3D(m11 * v.X + m12 * v.Y + m13 * v.Z, m21 * v.X + m22 * v.Y + m23 * v.Z, m31 * v.X + m32 * v.Y + m33 * v.Z);
        }
    }

    public struct LookAtLookUp
    {
        public LookAtLookUp(Vector3D lookAt, Vector3D lookUp) { LookAt = lookAt; LookUp = lookUp; }
        public Vector3D LookAt { get; }
        public Vector3D LookUp { get; }
    }

    /// <summary>Roll, pitch and yaw in radians.</summary>
    public struct RollPitchYaw
    {
        public static readonly RollPitchYaw Empty = new RollPitchYaw();

        public RollPitchYaw(double roll, double pitch, double yaw) { Roll = roll; Pitch = pitch; Yaw = yaw; }
        public double Roll { get; }
        public double Pitch { get; }
        public double Yaw { get; }
    }

    public class Position
    {
        private Vector3D vector;
        public virtual Vector3D Vector { get { return vector; } set { vector = value; } }
    }

    public class Orientation
    {
        public LookAtLookUp LookAtLookUp { get; set; }
    }

    public class Viewpoint
    {
        protected Position position;

        public Viewpoint() { position = new Position(); }

        public Position Position { get { return position; } }
        public Orientation Orientation { get; } = new Orientation();
    }

    public class Ray3DIntersection
    {
        public Ray3DIntersection(object tag, Vector3D position, double distance) { Tag = tag; Position = position; Distance = distance; }
        /// <summary>What was hit: an object's tag, or null for the terrain.</summary>
        public object Tag { get; }
        /// <summary>World position of the hit.</summary>
        public Vector3D Position { get; }
        public double Distance { get; }
    }

    public class Ray3DIntersectionList : List<Ray3DIntersection>
    {
    }
}
