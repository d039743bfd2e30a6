/*
 * Draws a horizontal range marker along the bottom of the layout: a 20-high tick at the scaled
 * start and end, a 10-high bar between them, and an optional caption resting on the bar. Only
 * Horizontal orientation with an X axis is drawn, and both ends are scaled through the model's X
 * axis.
 */
namespace PELLERIX.Chart.Helix.RenderCore
{
	using System;

	using HelixToolkit.Wpf.SharpDX.Core2D;
	using HelixToolkit.Wpf.SharpDX;
	
	using PELLERIX.Chart.Helix;
	using HelixToolkit.Wpf.SharpDX.Model.Scene2D;

	using SharpDX;
	using SharpDX.Direct2D1;
	using SharpDX.Mathematics.Interop;
	using SharpDX.DirectWrite;

	public class RangeMarkerRenderCore2D : TextRenderCore2DBase
	{
		private RangeMarker model;

		private Orientation orientation;
		private double startPosition = 0;
		private double endPosition = 0;
		private string caption;

		public RangeMarkerRenderCore2D(RangeMarker m)
		{
			this.model = m;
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
			if (this.orientation != Orientation.Horizontal ||
				this.model.XAxis == null)
			{
				return;
			}

			float start = (float)this.model.XAxis.GetScaled(this.StartPosition);
			float end = (float)this.model.XAxis.GetScaled(this.EndPosition);

			// Ticks and bar use StrokeBrush; the bar spans Height-10 to Height, covering the lower
			// half of the ticks.
			context.DeviceContext.DrawLine(new RawVector2(start, this.LayoutBound.Height - 20), new RawVector2(start, this.LayoutBound.Height), this.StrokeBrush, this.StrokeWidth);
			context.DeviceContext.DrawLine(new RawVector2(end, this.LayoutBound.Height - 20), new RawVector2(end, this.LayoutBound.Height), this.StrokeBrush, this.StrokeWidth);
			context.DeviceContext.FillRectangle(new RawRectangleF(start, this.LayoutBound.Height - 10, end, this.LayoutBound.Height), this.StrokeBrush);

			if (!string.IsNullOrEmpty(this.Caption))
			{
				// The text format is rebuilt from the current font settings each time a caption is
				// laid out.
				this.UpdateFontFormat();
				TextLayout textLayout = null;

				try
				{
					textLayout = new TextLayout(this.textFactory, this.Caption, this.textFormat, this.LayoutBound.Width, this.LayoutBound.Height);
					textLayout.TextAlignment = TextAlignment.Leading;

					// The caption starts 2 right of the start tick, with its bottom on the bar's
					// top edge at Height-10. Errors while laying out or drawing are swallowed, and
					// the layout is always disposed.
					context.DeviceContext.DrawTextLayout(new RawVector2(start + 2, this.LayoutBound.Height - 10 - textLayout.Metrics.Height), textLayout, this.ForegroundBrush);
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
