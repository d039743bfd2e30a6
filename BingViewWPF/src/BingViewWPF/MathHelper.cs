/*
 * Plane-vector helpers that work in degrees: RotateVector gets the vector's angle from Get2DAngle
 * and rebuilds it at the shifted angle, while MapValue rescales linearly and Clamp limits a value
 * to a range.
 */
using System;
using System.Windows;
namespace BingViewWPF
{
    public static class MathHelper
    {
        // rotate vector
        public static Vector RotateVector(Vector v, double angle)
        {
            // get vector length
            double len = v.Length;
            // A zero vector has no direction, and Get2DAngle would divide by its zero length.
            if (len == 0)
                return v;

            // get 2D angles
            double angle_v = Get2DAngle(v, new Vector(1, 0));

            // rotate vector clockwise
            double x = len * Math.Cos((angle_v + angle) * Math.PI / 180);
            // Get2DAngle returns minus the usual angle here, so negating y gives v back when angle
            // is 0; for example (0,1) measures -90, and rotating it by 90 yields (1,0).
            double y = -len * Math.Sin((angle_v + angle) * Math.PI / 180);

            return new Vector(x, y);
        }

        public static double Get2DAngle(Vector a, Vector b)
        {
            var cosine = (a.X * b.X + a.Y * b.Y) / (a.Length * b.Length);
            // Rounding can push the cosine just past ±1, and Math.Acos returns NaN there.
            if (cosine > 1)
                cosine = 1;
            if (cosine < -1)
                cosine = -1;

            if (a.X * b.Y - a.Y * b.X < 0)
                return -Math.Acos(cosine) * 180 / Math.PI;
            else
                return Math.Acos(cosine) * 180 / Math.PI;
        }

        public static double MapValue(double value, double fromMin, double fromMax, double toMin, double toMax)
        {
            return (value - fromMin) / (fromMax - fromMin) * (toMax - toMin) + toMin;
        }

        public static double Clamp(double value, double min, double max)
        {
            double lower = Math.Min(min, max);
            return Math.Min(Math.Max(min, max), Math.Max(lower, value));
        }
    }
}
