/*
 * Fills a band across the plot. Horizontal spans the full width between two Y-axis positions; any
 * other orientation spans the full height between two X-axis positions. Either can carry an
 * optional caption inside. Nothing is drawn without a FillBrush or when the needed axis is
 * missing. MinSize sets the smallest band thickness in layout units. The model's DataChanged flag
 * is cleared on every render that passes the FillBrush check.
 */
namespace PELLERIX.Chart.Helix.RenderCore
{
	using System;

	using HelixToolkit.Wpf.SharpDX;
	using HelixToolkit.Wpf.SharpDX.Core2D;
	using HelixToolkit.Wpf.SharpDX.Model.Scene2D;

	using PELLERIX.Chart.Helix;

	using SharpDX;
	using SharpDX.Mathematics.Interop;
	using SharpDX.DirectWrite;
	using SharpDX.Direct2D1;

	public class StripRenderCore2D : TextRenderCore2DBase
	{
		private Strip model;

		private float minSize = 0;
		private Orientation orientation;
		private double startPosition;
		private double endPosition;
		private string caption = "";

		public StripRenderCore2D(Strip m)
		{
			this.model = m;
		}

		public float MinSize
		{
			get
			{
				return this.minSize;
			}

			set
			{
				this.SetAffectsRender(ref this.minSize, value);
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

		public double StartPosition
		{
			get
			{
				return this.startPosition;
			}

			set
			{
				this.SetAffectsRender(ref this.startPosition, value);
			}
		}

		public double EndPosition
		{
			get
			{
				return this.endPosition;
			}

			set
			{
				this.SetAffectsRender(ref this.endPosition, value);
			}
		}

		public string Caption
		{
			get
			{
				return caption;
			}

			set
			{
				this.SetAffectsRender(ref caption, value);
			}
		}

		protected override void OnRender(RenderContext2D context)
		{
			if (this.FillBrush == null)
			{
				return;
			}

			double start = this.StartPosition;
			double end = this.EndPosition;

			// Equal positions get one axis unit of extent so the band has a size before MinSize
			// applies; for example, 5 and 5 become 5 and 6.
			if (start == end)
			{
				end++;
			}

			if (this.Orientation == Orientation.Horizontal)
			{
				if (this.model.YAxis != null)
				{
					float startScaled = (float)this.model.YAxis.GetScaled(start);
					float endScaled = (float)this.model.YAxis.GetScaled(end);
					// Abs keeps the size positive. The rectangle starts at the smaller of the two
					// scaled positions, so it always spans from start to end.
					float height = Math.Abs(endScaled - startScaled);
					startScaled = Math.Min(startScaled, endScaled);

					// A thin band grows to MinSize downward from the smaller scaled position.
					if (height < this.MinSize)
					{
						height = this.MinSize;
					}

					context.DeviceContext.FillRectangle(new RawRectangleF(0, startScaled, this.LayoutBound.Width, startScaled + height), this.FillBrush);

					if (!string.IsNullOrEmpty(this.Caption))
					{
						this.UpdateFontFormat();
						TextLayout textLayout = null;

						try
						{
							textLayout = new TextLayout(this.textFactory, this.Caption, this.textFormat, this.LayoutBound.Width, this.LayoutBound.Height);
							textLayout.TextAlignment = TextAlignment.Leading;

							// The caption sits 15 from the left and is centred in the band: a
							// 30-high band with 14-high text places it at startScaled + 8.
							context.DeviceContext.DrawTextLayout(new RawVector2(15, startScaled + (height - textLayout.Metrics.Height) / 2), textLayout, this.ForegroundBrush);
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
			else
			{
				if (this.model.XAxis != null)
				{
					float startScaled = (float)this.model.XAxis.GetScaled(start);
					// The width is absolute, but the rectangle always extends rightward from the
					// scaled start, whichever end scales further left.
					float width = Math.Abs((float)this.model.XAxis.GetScaled(end) - startScaled);

					if (width < this.MinSize)
					{
						width = this.MinSize;
					}

					context.DeviceContext.FillRectangle(new RawRectangleF(startScaled, 0, startScaled + width, this.LayoutBound.Height), this.FillBrush);

					if (!string.IsNullOrEmpty(this.Caption))
					{
						this.UpdateFontFormat();
						TextLayout textLayout = null;

						try
						{
							textLayout = new TextLayout(this.textFactory, this.Caption, this.textFormat, this.LayoutBound.Width, this.LayoutBound.Height);
							textLayout.TextAlignment = TextAlignment.Leading;

							// The caption sits 5 right of the band's start and 10 from the top.
							context.DeviceContext.DrawTextLayout(new RawVector2(startScaled + 5, 10), textLayout, this.ForegroundBrush);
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

			this.model.DataChanged = false;
		}
	}
}
