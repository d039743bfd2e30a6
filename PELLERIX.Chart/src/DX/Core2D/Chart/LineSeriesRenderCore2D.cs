/*
 * Draws a line series with Direct2D, either as a stroked line or as a filled area split at a
 * progress position. Each render converts the model's data items to x/y values through the
 * optional member converters while the model's data lock is held, and keeps them in cachedPoints;
 * it then maps them to pixels with the axes' GetScaled. In fill mode the area under the line is
 * filled with PassedFillBrush left of ProgressPosition and with FillBrush right of it, then
 * outlined. In line mode, neighbouring x values can be averaged into one vertex before the line is
 * stroked. Every geometry is created and disposed within one render call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SharpDX;
using SharpDX.Direct2D1;
using DWrite = SharpDX.DirectWrite;
using DW = SharpDX.DirectWrite;
using SharpDX.DXGI;
using Font = SharpDX.DirectWrite.Font;
using TextAlignment = SharpDX.DirectWrite.TextAlignment;

namespace PELLERIX.Chart.DX.Core2D.Chart
{
	public class LineSeriesRenderCore2D : TextRenderCore2DBase
	{
		/// <summary>
		/// Supplies the data, axes, converters and the DataChanged/HardRefresh flags; OnRender
		/// reads and resets them on each call.
		/// </summary>
		LineSeries model;

		/// <summary>
		/// Holds converted but unscaled values in data order and is reused across renders. Fill
		/// mode rebuilds it on every data change, while line mode only appends items beyond its
		/// current count.
		/// </summary>
		private List<System.Windows.Point> cachedPoints = new List<System.Windows.Point>();

		public LineSeriesRenderCore2D(LineSeries m)
		{
			model = m;
		}
		private double progressPosition;
		/// <summary>
		/// Given in raw x data units; OnRender passes it through XMemberConverter like the data x
		/// values before scaling.
		/// </summary>
		public double ProgressPosition
		{
			get { return progressPosition; }
			set { SetAffectsRender<double>(ref progressPosition, value); }
		}
		private bool reduceSameXValues;
		/// <summary>
		/// When set, line mode merges consecutive points that fall in the same x bucket into one
		/// averaged vertex.
		/// </summary>
		public bool ReduceSameXValues
		{
			get { return reduceSameXValues; }
			set { SetAffectsRender<bool>(ref reduceSameXValues, value); }
		}

		private SharpDX.Direct2D1.Brush passedFillBrush;
		public SharpDX.Direct2D1.Brush PassedFillBrush
		{
			get { return passedFillBrush; }
			set
			{
				// The old brush is disposed only when SetAffectsRender reports a change, so
				// assigning the same brush again keeps it alive; the new brush is handed to
				// Collect.
				var oldvalue = passedFillBrush;
				if (SetAffectsRender<SharpDX.Direct2D1.Brush>(ref passedFillBrush, value))
				{
					RemoveAndDispose(ref oldvalue);
					Collect(value);
				}
			}
		}

		private bool fillArea;
		public bool FillArea
		{
			get { return fillArea; }
			set { SetAffectsRender<bool>(ref fillArea, value); }
		}

		/// <summary>
		/// Y data values that fill mode uses as the start and end of a LinearGradientBrush; the
		/// brush is re-pointed to their scaled positions on each render.
		/// </summary>
		private double fillGradientMin;
		public double FillGradientMin
		{
			get { return fillGradientMin; }
			set { SetAffectsRender<double>(ref fillGradientMin, value); }
		}

		private double fillGradientMax;
		public double FillGradientMax
		{
			get { return fillGradientMax; }
			set { SetAffectsRender<double>(ref fillGradientMax, value); }
		}

		protected override void OnRender(RenderContext2D context)
		{
			if (model.Data != null && model.CheckPropertyInfo())
			{
				// Converted here so the progress split is compared in the same units as the
				// converted data x values.
				double dp = ProgressPosition;
				if (model.XMemberConverter != null)
				{
					dp = (double)model.XMemberConverter.Convert(dp, typeof(double), null, null);
				}

				if (model.XAxis != null && model.YAxis != null)
				{
					if (fillArea)
					{
						float lastpoint = 0;

						// The fill outline starts and ends on this baseline: x at data 0, and y at
						// the axis minimum when that minimum is negative, otherwise at 0. For
						// example, a minimum of -5 puts the baseline at scaled -5, while a minimum
						// of 3 keeps it at scaled 0.
						float xa = (float)model.XAxis.GetScaled(0);
						float yb = (float)model.YAxis.GetScaled((model.YAxis.Minimum < 0) ? model.YAxis.Minimum : 0);

						if (model.DataChanged)
						{
							// Fill mode re-reads every item on each data change; the finally
							// releases the lock even if a getter or converter throws.
							model.LockData();
							try
							{

							cachedPoints.Clear();
							foreach (var item in model.Data)
							{
								double x = model.getValue(item, model._xMemberProperty);
								if (model.XMemberConverter != null)
								{
									x = (double)model.XMemberConverter.Convert(x, typeof(double), null, null);
								}
								double y = model.getValue(item, model._yMemberProperty);
								if (model.YMemberConverter != null)
								{
									y = (double)model.YMemberConverter.Convert(y, typeof(double), null, null);
								}
								cachedPoints.Add(new System.Windows.Point(x, y));
							}

							model.DataChanged = false;
							}
							finally
							{
								model.ReleaseData();
							}
						}

						// An area needs at least two points; with fewer, fill mode draws nothing.
						if (cachedPoints.Count > 1)
						{
							var points = new List<Vector2>();

							foreach (var point in cachedPoints)
							{
								float x = (float)model.XAxis.GetScaled(point.X);
								float y = (float)model.YAxis.GetScaled(point.Y);

								// Ends as the pixel x of the last cached point, which is where the
								// outline drops back to the baseline.
								lastpoint = x;
								points.Add(new Vector2(x, y));
							}

							// fa1 and fa2 trace the same outline: baseline start, every point,
							// down to the baseline under the last point, and back to the start.
							// They differ only in the first flag passed to Figure; fa2 becomes the
							// fill geometry and fa1 the stroked one.
							var fa1 = new Figure(new Vector2(xa, yb), false,true);

							var fa2 = new Figure(new Vector2(xa, yb), true,true);

							foreach (var point in points)
							{
								fa1.AddSegment(new LineSegment(point),true,true);
								fa2.AddSegment(new LineSegment(point),true,true);
							}

							fa1.AddSegment(new LineSegment(new Vector2((float)lastpoint, yb)),true,true);
							fa1.AddSegment(new LineSegment(new Vector2((float)xa, yb)),true,true);

							fa2.AddSegment(new LineSegment(new Vector2((float)lastpoint, yb)),true,true);
							fa2.AddSegment(new LineSegment(new Vector2((float)xa, yb)),true,true);

							SharpDX.Direct2D1.PathGeometry path = null;
							SharpDX.Direct2D1.PathGeometry path2 = null;
							SharpDX.Direct2D1.RectangleGeometry path3 = null;
							SharpDX.Direct2D1.PathGeometry pathA = null;
							SharpDX.Direct2D1.RectangleGeometry path4 = null;
							SharpDX.Direct2D1.PathGeometry pathB = null;

							try
							{
								path = new PathGeometry(context.DeviceContext.Factory);
								using (var sink = path.Open())
								{
									sink.SetFillMode(FillMode.Winding);
									fa2.Create(sink);
									sink.Close();
								}

								path2 = new PathGeometry(context.DeviceContext.Factory);
								using (var sink = path2.Open())
								{
									sink.SetFillMode(FillMode.Winding);
									fa1.Create(sink);
									sink.Close();
								}

								// Pixel x of the progress position, where the filled area is split
								// in two.
								float dp2 = (float)model.XAxis.GetScaled(dp);

								// Both clip rectangles span from pixel y 0 down to the baseline
								// yb. path3 covers x from 0 to the progress x, and path4 runs from
								// there to the last point. Intersecting each with the fill outline
								// gives pathA (passed) and pathB (remaining). For example, an
								// outline spanning pixel x 20..200 with progress at 80 fills
								// 20..80 with PassedFillBrush and 80..200 with FillBrush.
								path3 = new RectangleGeometry(context.DeviceContext.Factory, new SharpDX.Mathematics.Interop.RawRectangleF(0, 0, dp2, yb));

								pathA = new PathGeometry(context.DeviceContext.Factory);
								using (var sink = pathA.Open())
								{
									path.Combine(path3, CombineMode.Intersect, sink);
									sink.Close();
								}

								path4 = new RectangleGeometry(context.DeviceContext.Factory, new SharpDX.Mathematics.Interop.RawRectangleF(dp2, 0, lastpoint, yb));

								pathB = new PathGeometry(context.DeviceContext.Factory);
								using (var sink = pathB.Open())
								{
									path.Combine(path4, CombineMode.Intersect, sink);
									sink.Close();
								}

								if (PassedFillBrush != null && pathA != null)
								{
									// The brush is changed in place: its start and end move onto a
									// vertical line at the scaled FillGradientMin and
									// FillGradientMax, so the colour follows y data values rather
									// than the geometry's size.
									if (PassedFillBrush is SharpDX.Direct2D1.LinearGradientBrush)
									{
										SharpDX.Direct2D1.LinearGradientBrush lgb = PassedFillBrush as SharpDX.Direct2D1.LinearGradientBrush;

										float pmin = (float)model.YAxis.GetScaled(FillGradientMin);
										float pmax = (float)model.YAxis.GetScaled(FillGradientMax);

										lgb.StartPoint = new SharpDX.Mathematics.Interop.RawVector2(0, pmin);
										lgb.EndPoint = new SharpDX.Mathematics.Interop.RawVector2(0, pmax);
									}

									context.DeviceContext.FillGeometry(pathA, PassedFillBrush);
								}
								if (FillBrush != null && pathB != null)
								{
									if (FillBrush is SharpDX.Direct2D1.LinearGradientBrush)
									{
										SharpDX.Direct2D1.LinearGradientBrush lgb = FillBrush as SharpDX.Direct2D1.LinearGradientBrush;

										float pmin = (float)model.YAxis.GetScaled(FillGradientMin);
										float pmax = (float)model.YAxis.GetScaled(FillGradientMax);

										lgb.StartPoint = new SharpDX.Mathematics.Interop.RawVector2(0, pmin);
										lgb.EndPoint = new SharpDX.Mathematics.Interop.RawVector2(0, pmax);
									}

									context.DeviceContext.FillGeometry(pathB, FillBrush);
								}

								// Strokes fa1's geometry, so the line is also drawn along the
								// baseline segments of the outline.
								if (StrokeWidth > 0 && StrokeBrush != null && path2 != null)
								{
									context.DeviceContext.DrawGeometry(path2, StrokeBrush,StrokeWidth,StrokeStyle);
								}
							}
							catch (Exception ex)
							{
								// Failures are only traced, so they do not leave OnRender; the
								// finally still disposes every geometry created up to that point.
								System.Diagnostics.Trace.WriteLine("LineSeriesRenderCore2D::OnRender(FillArea): " + ex.Message);
							}
							finally
							{
								if (path != null)
								{
									path.Dispose();
								}
								if (path2 != null)
								{
									path2.Dispose();
								}
								if (path3 != null)
								{
									path3.Dispose();
								}
								if (pathA != null)
								{
									pathA.Dispose();
								}
								if (path4 != null)
								{
									path4.Dispose();
								}
								if (pathB != null)
								{
									pathB.Dispose();
								}
							}
						}
					}
					else
					{
						// Running state for ReduceSameXValues: cnt points have been absorbed into
						// xValue/yValue since the last drawn vertex. lastXValue starts at
						// double.MinValue so that the first point never matches it.
						double xValue = 0, yValue = 0;
						int cnt = 0;
						double lastXValue = double.MinValue;
						// The x span the axis returns for a length of 3 selects the grouping
						// below: integer x buckets when it is at most 1, and buckets of width
						// xRange otherwise.
						double xRange = model.XAxis.GetValueFromLen(3);

						if (model.DataChanged)
						{
							model.LockData();
							try
							{
							// Read by index, so Data must implement IList here. Cached items are
							// not re-read, so only appended items are converted; a shorter list or
							// HardRefresh forces a full rebuild.
							var cdata = model.Data as System.Collections.IList;

							if (cachedPoints.Count > cdata.Count || model.HardRefresh)
							{
								cachedPoints.Clear();
							}

							for (int i = cachedPoints.Count; i < cdata.Count; i++)
							{
								var item = cdata[i];
								double x = model.getValue(item, model._xMemberProperty);
								if (model.XMemberConverter != null)
								{
									x = (double)model.XMemberConverter.Convert(x, typeof(double), null, null);
								}
								double y = model.getValue(item, model._yMemberProperty);
								if (model.YMemberConverter != null)
								{
									y = (double)model.YMemberConverter.Convert(y, typeof(double), null, null);
								}
								cachedPoints.Add(new System.Windows.Point(x, y));
							}

							model.DataChanged = false;
							}
							finally
							{
								model.ReleaseData();
							}
						}

						Figure fg = null;
						if (xRange <= 1)
						{
							foreach (var l in cachedPoints)
							{
								// Points outside the axis range, widened by one Interval on each
								// side, are dropped before grouping.
								if (l.X < model.XAxis.Minimum - model.XAxis.Interval || l.X > model.XAxis.Maximum + model.XAxis.Interval) continue;
								double x = l.X;
								double y = l.Y;

								if (ReduceSameXValues)
								{
									// A point with the same rounded x as the last drawn vertex is
									// absorbed instead of drawn. The next point with a new rounded
									// x gets its y averaged with the absorbed ones but keeps its
									// own x. For example, (1.0,10) is drawn, (1.2,20) and (1.4,30)
									// are absorbed, and (2.1,40) is drawn as (2.1, (50+40)/3 =
									// 30).
									if (Math.Round(x) == Math.Round(lastXValue))
									{
										if (cnt == 0)
										{
											xValue = x;
											yValue = y;
										}
										else
										{
											yValue += y;
										}
										cnt++;
										continue;
									}
									else if (cnt > 0)
									{
										y = (yValue + y) / (cnt + 1);
										cnt = 0;
									}
								}

								double ptx = model.XAxis.GetScaled(x);
								double pty = model.YAxis.GetScaled(y);

								// The first surviving point starts the figure; each later one adds
								// a line segment.
								if (fg == null)
								{
									fg = new Figure(new Vector2((float)ptx, (float)pty), false, false);
								}
								else
								{
									fg.AddSegment(new LineSegment(new Vector2((float)ptx, (float)pty)), true, true);
								}
								lastXValue = x;
							}
						}
						else
						{
							foreach (var l in cachedPoints)
							{
								double x = l.X;
								double y = l.Y;
								bool takeNext = false;

								if (ReduceSameXValues)
								{
									// Points are bucketed by x/xRange; unlike the branch above, x
									// is averaged too, and the range filter runs after averaging.
									// For example, with xRange 2, (4,1) is drawn, (4.4,3) is
									// absorbed, and (8,5) is drawn as ((4.4+8)/2, (3+5)/2) = (6.2,
									// 4).
									if (Math.Round(x / xRange) == Math.Round(lastXValue / xRange))
									{
										if (cnt == 0)
										{
											xValue = x;
											yValue = y;
										}
										else
										{
											xValue += x;
											yValue += y;
										}
										cnt++;
										continue;
									}
									else if (cnt > 0)
									{
										// Keeps the raw x that opened the new bucket for the next
										// comparison; takeNext stops the assignment below from
										// replacing it with the averaged x.
										lastXValue = x;
										x = (xValue + x) / (cnt + 1);
										y = (yValue + y) / (cnt + 1);
										cnt = 0;
										takeNext = true;
									}
								}

								if (!takeNext)
								{
									lastXValue = x;
								}

								if (x < model.XAxis.Minimum - model.XAxis.Interval || x > model.XAxis.Maximum + model.XAxis.Interval) continue;

								double ptx = model.XAxis.GetScaled(x);
								double pty = model.YAxis.GetScaled(y);

								if (fg == null)
								{
									fg = new Figure(new Vector2((float)ptx, (float)pty), false, false);
								}
								else
								{
									fg.AddSegment(new LineSegment(new Vector2((float)ptx, (float)pty)), true, true);
								}
							}
						}

						if (fg != null)
						{
							SharpDX.Direct2D1.PathGeometry path = null;

							try
							{
								// Line mode builds a PathGeometry1 from DeviceResources.Factory2D,
								// while fill mode uses the device context's factory.
								path = new PathGeometry1(context.DeviceResources.Factory2D);
								using (var sink = path.Open())
								{
									sink.SetFillMode(FillMode.Winding);
									fg.Create(sink);
									sink.Close();
								}

								// Unlike fill mode, the line is drawn only when a StrokeStyle is
								// set.
								if (StrokeBrush != null && StrokeWidth > 0 && StrokeStyle != null)
								{
									context.DeviceContext.DrawGeometry(path, StrokeBrush, StrokeWidth, StrokeStyle);
								}
							}
							catch (Exception ex)
							{
								System.Diagnostics.Trace.WriteLine("LineSeriesRenderCore2D::OnRender(Line): " + ex.Message);
							}
							finally
							{
								if (path != null)
								{
									path.Dispose();
								}
							}
						}
					}
				}
				// Cleared after each render that had data and converted properties, whichever
				// branch ran, so a forced rebuild applies to one render.
				model.HardRefresh = false;
			}

		}
	}
}
