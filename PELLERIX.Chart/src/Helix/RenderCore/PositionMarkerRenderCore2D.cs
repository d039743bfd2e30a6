/*
 * Draws a vertical position marker at an X value: a filled triangle pointing down at the anchor, a
 * matching triangle pointing up at the bottom edge and a line between them. An optional bitmap
 * sits above the anchor, and an optional caption is rotated to read upward. The anchor's X comes
 * from the model's X axis. Its Y comes from RelativeSeries when that is a LineSeries or
 * MultiBarSeries, and is 0 otherwise. XOffset and YOffset shift every part except the line's
 * bottom end.
 */
namespace PELLERIX.Chart.Helix.RenderCore
{
	using System;

	using HelixToolkit.Wpf.SharpDX;
	using HelixToolkit.Wpf.SharpDX.Core2D;

	using PELLERIX.Chart.Helix;
	using HelixToolkit.Wpf.SharpDX.Model.Scene2D;

	using SharpDX;
	using SharpDX.Mathematics.Interop;
	using SharpDX.DirectWrite;
	using SharpDX.Direct2D1;

	public class PositionMarkerRenderCore2D : TextRenderCore2DBase
	{
		private PositionMarker model;

		private Series relativeSeries;
		private Orientation orientation;
		private double position;
		private string caption;
		private Bitmap markerBitmap;

		private float xoffset = 0;
		private float yoffset = 0;

		public PositionMarkerRenderCore2D(PositionMarker m)
		{
			this.model = m;
		}

		public Series RelativeSeries
		{
			get
			{
				return relativeSeries;
			}

			set
			{
				this.SetAffectsRender(ref this.relativeSeries, value);
			}
		}

		public Orientation Orientation
		{
			get
			{
				return this.orientation;
			}

			set
			{
				this.SetAffectsRender(ref this.orientation, value);
			}
		}

		public double Position
		{
			get
			{
				return this.position;
			}

			set
			{
				this.SetAffectsRender(ref this.position, value);
			}
		}

		public string Caption
		{
			get
			{
				return this.caption;
			}

			set
			{
				this.SetAffectsRender(ref this.caption, value);
			}
		}

		/// <summary>
		/// Setting a different bitmap disposes the previous one and registers the new one with the
		/// core, which then owns it, so a replaced bitmap must not be used again.
		/// </summary>
		public Bitmap MarkerBitmap
		{
			get
			{
				return this.markerBitmap;
			}

			set
			{
				Bitmap orig = this.markerBitmap;

				if (this.SetAffectsRender(ref this.markerBitmap, value))
				{
					this.RemoveAndDispose(ref orig);

					if (value != null)
					{
						this.Collect(value);
					}
				}
			}
		}

		public float XOffset
		{
			get
			{
				return xoffset;
			}

			set
			{
				this.SetAffectsRender(ref this.xoffset, value);
			}
		}

		public float YOffset
		{
			get
			{
				return yoffset;
			}

			set
			{
				this.SetAffectsRender(ref this.yoffset, value);
			}
		}

		protected override void OnRender(RenderContext2D context)
		{
			// Only Vertical is drawn; any other orientation, or a missing X axis, draws nothing.
			if (this.orientation != Orientation.Vertical ||
				this.model.XAxis == null)
			{
				return;
			}

			float yAxisValue = 0;

			if (this.relativeSeries != null)
			{
				if (this.relativeSeries is LineSeries)
				{
					// The series height is used directly as a layout y, with no Y-axis scaling.
					yAxisValue = (float)(this.relativeSeries as LineSeries).GetHeightAt(this.position);
				}
				else if (this.relativeSeries is MultiBarSeries)
				{
					yAxisValue = (float)(this.relativeSeries as MultiBarSeries).getHeightAt(this.position);
				}
			}

			float xAxisValue = (float)this.model.XAxis.GetScaled(this.position);

			if (this.StrokeBrush != null && this.StrokeWidth > 0)
			{
				// This triangle is 8 high and 8 wide with its tip on the anchor, and it is filled
				// with StrokeBrush rather than stroked. Example: anchor (100, 50) gives corners
				// (96, 42), (100, 50) and (104, 42).
				Figure figure = new Figure(new Vector2(xoffset + xAxisValue - 4, yoffset + yAxisValue - 8), true, true);
				figure.AddSegment(new LineSegment(new Vector2(xoffset + xAxisValue, yoffset + yAxisValue)), true, true);
				figure.AddSegment(new LineSegment(new Vector2(xoffset + xAxisValue + 4, yoffset + yAxisValue - 8)), true, true); // top right arrow
				figure.AddSegment(new LineSegment(new Vector2(xoffset + xAxisValue - 4, yoffset + yAxisValue - 8)), true, true);
				// The same triangle mirrored at the bottom edge: its base lies on
				// LayoutBound.Height and its tip is 8 above it.
				Figure figure1 = new Figure(new Vector2(xoffset + xAxisValue - 4, yoffset + this.LayoutBound.Height), true, true);
				figure1.AddSegment(new LineSegment(new Vector2(xoffset + xAxisValue, yoffset + this.LayoutBound.Height - 8)), true, true);
				figure1.AddSegment(new LineSegment(new Vector2(xoffset + xAxisValue + 4, yoffset + this.LayoutBound.Height)), true, true);
				figure1.AddSegment(new LineSegment(new Vector2(xoffset + xAxisValue - 4, yoffset + this.LayoutBound.Height)), true, true); //  bottom arrow
				PathGeometry pathGeometry = null;

				try
				{
					pathGeometry = new PathGeometry(context.DeviceResources.Factory2D);

					using (var geometrySink = pathGeometry.Open())
					{
						geometrySink.SetFillMode(FillMode.Alternate);
						figure.Create(geometrySink);
						geometrySink.Close();
					}

					context.DeviceContext.FillGeometry(pathGeometry, this.StrokeBrush);
				}
				catch (Exception)
				{

				}
				finally
				{
					if (pathGeometry != null)
					{
						pathGeometry.Dispose();
					}

					pathGeometry = null;
				}

				try
				{
					pathGeometry = new PathGeometry(context.DeviceResources.Factory2D);

					using (var geometrySink = pathGeometry.Open())
					{
						geometrySink.SetFillMode(FillMode.Alternate);
						figure1.Create(geometrySink);
						geometrySink.Close();
					}

					context.DeviceContext.FillGeometry(pathGeometry, this.StrokeBrush);
				}
				catch (Exception)
				{

				}
				finally
				{
					if (pathGeometry != null)
					{
						pathGeometry.Dispose();
					}

					pathGeometry = null;
				}

				context.DeviceContext.DrawLine(new RawVector2(xoffset + xAxisValue, yoffset + yAxisValue - 1), new RawVector2(xoffset + xAxisValue, this.LayoutBound.Height - 1), this.StrokeBrush, this.StrokeWidth);
			}

			if (this.MarkerBitmap != null)
			{
				// The bitmap is centred on the anchor X with its bottom edge 9 above the anchor,
				// just over the 8-high triangle. Example: a 16×16 bitmap at anchor (100, 50) fills
				// x 92 to 108 and y 25 to 41.
				var left = xoffset + xAxisValue - this.MarkerBitmap.Size.Width / 2;
				var top = yoffset + yAxisValue - this.MarkerBitmap.Size.Height - 9;

				context.DeviceContext.DrawBitmap(MarkerBitmap, new RawRectangleF(left, top, left + this.MarkerBitmap.Size.Width, top + this.MarkerBitmap.Size.Height), 1.0f, BitmapInterpolationMode.Linear);
			}

			if (!string.IsNullOrEmpty(this.Caption) && this.ForegroundBrush != null)
			{
				TextLayout textLayout = null;

				try
				{
					textLayout = new TextLayout(this.textFactory, this.Caption, this.textFormat, this.LayoutBound.Width, this.LayoutBound.Height);
					textLayout.TextAlignment = TextAlignment.Leading;

					var oldTransform = context.DeviceContext.Transform;
					// Rotating by -π/2 and then translating maps the layout's x onto upward y and
					// its line height onto rightward x, so the text reads bottom to top from the
					// translated origin. Subtracting half the text height centres the line on the
					// marker. The origin sits 10 above the anchor, plus the bitmap height and 5
					// more when a bitmap is shown.
					var translation = Matrix3x2.Translation(xoffset + xAxisValue - textLayout.Metrics.Height / 2, yoffset + yAxisValue - 10 - (this.MarkerBitmap != null ? this.MarkerBitmap.Size.Height + 5 : 0));
					var transformation = Matrix3x2.Rotation((float)(-Math.PI / 2)) * translation;
					// The device transform is replaced rather than composed, and restored after
					// drawing.
					context.DeviceContext.Transform = transformation;
					context.DeviceContext.DrawTextLayout(new RawVector2(0, 0), textLayout, this.ForegroundBrush);
					context.DeviceContext.Transform = oldTransform;
				}
				catch (Exception)
				{

				}
				finally
				{
					if (textLayout != null)
					{
						textLayout.Dispose();
					}
				}
			}
		}
	}
}
