/*
 * Draws grouped bars. Each data item takes an x span equal to its length value, starting where the
 * previous item ended, and each bar definition with a Y axis gets a rectangle inside that span,
 * placed left to right. The data stays locked for the whole render. A bar switches to its passed
 * brushes once ProgressPosition reaches the end of its item, and to a red fill when it is the
 * hovered bar in edit mode.
 */
using System;
using System.Text;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using DWrite = SharpDX.DirectWrite;
using DW = SharpDX.DirectWrite;
using SharpDX.DXGI;
using Font = SharpDX.DirectWrite.Font;
using TextAlignment = SharpDX.DirectWrite.TextAlignment;
using SWM = System.Windows.Media;

namespace PELLERIX.Chart.DX.Core2D.Chart
{
	public class MultiBarSeriesRenderCore2D : TextRenderCore2DBase
	{
		MultiBarSeries model;

		public MultiBarSeriesRenderCore2D(MultiBarSeries m)
		{
			model = m;
		}

		private double progressPosition;
		public double ProgressPosition
		{
			get { return progressPosition; }
			set { SetAffectsRender<double>(ref progressPosition, value); }
		}

		/// <summary>
		/// Created on the first hover in edit mode, handed to Collect, and reused afterwards.
		/// </summary>
		private SharpDX.Direct2D1.Brush mouseOverBrush;

		protected override void OnRender(RenderContext2D context)
		{
			if (model.Data != null && model.XAxis != null && model.CheckPropertyInfo())
			{
				// Running index of drawn bars across all items, matched against
				// internMouseOverBarIndex; bars without a Y axis are skipped and not counted.
				int cnt = 0;
				model.LockData();
				try
				{
				double sumx = 0;
				foreach (var item in model.Data)
				{
					double lengthProperty = model.getValue(item, model.LengthProp);
					if (model.XMemberConverter != null)
					{
						lengthProperty = (double)model.XMemberConverter.Convert(lengthProperty, typeof(double), null, null);
					}
					double xaxisValue = sumx;

					for (int i = 0; i < model.Bars.Count; i++)
					{
						Bar bar = model.Bars[i];
						if (bar.YAxis != null)
						{
							// For example, item lengths 10 and 20 with two bars of BarWidth 0.4
							// place the first item's bars at x 0..4 and 4..8, and the second
							// item's at 10..18 and 18..26.
							double width = lengthProperty*bar.BarWidth;
							double barValue = model.getValue(item, bar.Property);
							if (bar.ValueMemberConverter != null)
							{
								barValue = (double)bar.ValueMemberConverter.Convert(barValue, typeof(double), null, null);
							}

							float xwidth = (float)Math.Abs(model.XAxis.GetScaled(xaxisValue + width) - model.XAxis.GetScaled(xaxisValue));
							float xgsv = (float)model.XAxis.GetScaled(xaxisValue);
							float ygsv = (float)bar.YAxis.GetScaled(barValue);
							float ywidth = 0;
							float usedygsv = 0;

							// The rectangle spans between the scaled value and the scaled zero
							// line. For negative values its top edge is at zero, otherwise at the
							// value, and its height is the pixel distance between the two.
							if (barValue < 0)
							{
								ywidth = (float)Math.Abs(ygsv - bar.YAxis.GetScaled(0));
								usedygsv = (float)bar.YAxis.GetScaled(0);
							}
							else
							{
								ywidth = (float)Math.Abs(bar.YAxis.GetScaled(0) - ygsv);
								usedygsv = ygsv;
							}
							SharpDX.Direct2D1.Brush fillBrush = bar._barFillBrush;
							SharpDX.Direct2D1.Brush borderBrush = bar._barBorderBrush;

							if (cnt == model.internMouseOverBarIndex && model.EditMode)
							{
								if (mouseOverBrush == null)
								{
									mouseOverBrush = Collect(new SolidColorBrush(context.DeviceContext, SWM.Colors.Red.ToColor4()));
								}
								fillBrush = mouseOverBrush;
							}
							else
							{
								double dp = ProgressPosition;
								if (model.XMemberConverter != null)
								{
									dp = (double)model.XMemberConverter.Convert(dp, typeof(double), null, null);
								}
								// An item counts as passed only once the progress reaches its end,
								// sumx + length. The passed brushes may be null, in which case
								// that fill or border is skipped.
								if (dp >= (sumx + lengthProperty))
								{
									fillBrush = bar._barPassedFillBrush;
									borderBrush = bar._barPassedBorderBrush;
								}
							}

							if (fillBrush != null)
							{
								// The gradient runs from the zero line toward GradientMin for
								// negative bars and toward GradientMax otherwise; the shared brush
								// is re-pointed for every bar it fills.
								if (fillBrush is SharpDX.Direct2D1.LinearGradientBrush)
								{
									SharpDX.Direct2D1.LinearGradientBrush lb = fillBrush as SharpDX.Direct2D1.LinearGradientBrush;

									if (barValue < 0)
									{
										lb.StartPoint = new RawVector2(0, (float)bar.YAxis.GetScaled(0));
										lb.EndPoint = new RawVector2(0, (float)bar.YAxis.GetScaled(bar.GradientMin));
									}
									else
									{
										lb.StartPoint = new RawVector2(0, (float)bar.YAxis.GetScaled(0));
										lb.EndPoint = new RawVector2(0, (float)bar.YAxis.GetScaled(bar.GradientMax));
									}
								}

								context.DeviceContext.FillRectangle(new RawRectangleF(xgsv, usedygsv, xgsv + xwidth, usedygsv + ywidth), fillBrush);
							}

							if (borderBrush != null && bar.BarBorderThickness>0)
							{
								context.DeviceContext.DrawRectangle(new RawRectangleF(xgsv, usedygsv, xgsv + xwidth, usedygsv + ywidth), borderBrush, (float)bar.BarBorderThickness);
							}

							xaxisValue += width;
							cnt++;
						}
					}

					sumx += lengthProperty;
				}

				}
				finally
				{
					model.ReleaseData();
				}
			}
		}
	}
}
