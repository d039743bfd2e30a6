using System;

namespace WMGeo
{
	/// <summary>
	/// An axis aligned box. A new box without corners is empty (Min above Max), so the first
	/// expand makes it the box of that one point.
	/// </summary>
	public class Box2D
	{
		public Box2D()
		{
			XMin = double.MaxValue;
			YMin = double.MaxValue;
			XMax = double.MinValue;
			YMax = double.MinValue;
		}

		public Box2D(Point2D min, Point2D max)
		{
			XMin = Math.Min(min.X, max.X);
			YMin = Math.Min(min.Y, max.Y);
			XMax = Math.Max(min.X, max.X);
			YMax = Math.Max(min.Y, max.Y);
		}

		public double XMin { get; set; }
		public double YMin { get; set; }
		public double XMax { get; set; }
		public double YMax { get; set; }

		public Point2D Min
		{
			get { return new Point2D(XMin, YMin); }
		}

		public Point2D Max
		{
			get { return new Point2D(XMax, YMax); }
		}

		public double Width
		{
			get { return IsEmpty ? 0 : XMax - XMin; }
		}

		public double Height
		{
			get { return IsEmpty ? 0 : YMax - YMin; }
		}

		public Point2D Center
		{
			get { return new Point2D((XMin + XMax) / 2, (YMin + YMax) / 2); }
		}

		public bool IsEmpty
		{
			get { return XMin > XMax || YMin > YMax; }
		}

		/// <summary>Grows the box so it holds the point.</summary>
		public void expand(Point2D p)
		{
			if (p.X < XMin) XMin = p.X;
			if (p.X > XMax) XMax = p.X;
			if (p.Y < YMin) YMin = p.Y;
			if (p.Y > YMax) YMax = p.Y;
		}

		public void expand(Box2D b)
		{
			expand(new Point2D(b.XMin, b.YMin));
			expand(new Point2D(b.XMax, b.YMax));
		}

		public bool contains(Point2D p)
		{
			return p.X >= XMin && p.X <= XMax && p.Y >= YMin && p.Y <= YMax;
		}

		public bool intersects(Box2D b)
		{
			return !(b.XMin > XMax || b.XMax < XMin || b.YMin > YMax || b.YMax < YMin);
		}
	}
}
