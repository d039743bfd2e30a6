/*
 * Draws a band between two y series that share x values: an optional filled area between them and
 * a stroked line along each. Data items are converted to DataPoint values under the model's data
 * lock and cached across renders. They are then mapped to pixels, optionally averaged per x
 * bucket, into two parallel vertex lists. The fill polygon walks the first list forward and the
 * second backward, and the strokes are two separate figures. Every geometry is created and
 * disposed within the render call, and drawing errors are swallowed without logging.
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
	public class PolygonSeriesRenderCore2D : TextRenderCore2DBase
	{
		PolygonSeries model;
		/// <summary>
		/// One converted item: X passes through XMemberConverter, while Y1 and Y2 both pass through
		/// YMemberConverter.
		/// </summary>
		internal struct DataPoint
		{
			public double X
			{
				get; set;
			}
			public double Y1
			{
				get; set;
			}
			public double Y2
			{
				get; set;
			}
		}
		/// <summary>
		/// Converted points are kept between renders. Only items beyond the cached count are added;
		/// the cache is rebuilt when the list shrinks or HardRefresh is set.
		/// </summary>
		private List<DataPoint> cachedPoints = new List<DataPoint>();


		public PolygonSeriesRenderCore2D(PolygonSeries m)
		{
			model = m;
		}

		private bool fillArea;
		public bool FillArea
		{
			get { return fillArea; }
			set { SetAffectsRender<bool>(ref fillArea, value); }
		}
		private bool reduceSameXValues;
		public bool ReduceSameXValues
		{
			get { return reduceSameXValues; }
			set { SetAffectsRender<bool>(ref reduceSameXValues, value); }
		}

		protected override void OnRender(RenderContext2D context)
		{
			if (model.Data != null && model.CheckPropertyInfo() && model.XAxis != null && model.YAxis != null)
			{
				// HardRefresh is cleared only after a data change has been processed, so a
				// HardRefresh set without DataChanged stays pending until the next change.
				if (model.DataChanged)
				{
					model.LockData();
					try
					{
					// Read by index, so Data must implement IList.
					var cdata = model.Data as System.Collections.IList;

					if (cachedPoints.Count > cdata.Count || model.HardRefresh)
					{
						cachedPoints.Clear();
					}

					for (int i = cachedPoints.Count; i < cdata.Count; i++)
					{
						var item = cdata[i];
						DataPoint dp;
						dp = new DataPoint();

						dp.X = model.getValue(item, model._xMemberProperty);
						if (model.XMemberConverter != null)
						{
							dp.X = (double)model.XMemberConverter.Convert(dp.X, typeof(double), null, null);
						}
						dp.Y1 = model.getValue(item, model._yMemberProperty);
						if (model.YMemberConverter != null)
						{
							dp.Y1 = (double)model.YMemberConverter.Convert(dp.Y1, typeof(double), null, null);
						}
						dp.Y2 = model.getValue(item, model._y2MemberProperty);
						if (model.YMemberConverter != null)
						{
							dp.Y2 = (double)model.YMemberConverter.Convert(dp.Y2, typeof(double), null, null);
						}
						cachedPoints.Add(dp);
					}

					model.DataChanged = false;
					model.HardRefresh = false;
					}
					finally
					{
						model.ReleaseData();
					}
				}

				double xValue = 0, yValue1 = 0, yValue2 = 0;
				int cnt = 0;
				double lastXValue = double.MinValue;
				// Uses the same bucketing as the line series: integer x buckets when the x span
				// for a length of 3 is at most 1, and buckets of width xRange otherwise. Both y
				// values are added or skipped together, so the two vertex lists always stay the
				// same length.
				double xRange = model.XAxis.GetValueFromLen(3);

				List<Vector2> points = new List<Vector2>();
				List<Vector2> points2 = new List<Vector2>();

				if (xRange <= 1)
				{
					foreach (var dp in cachedPoints)
					{
						if (dp.X < model.XAxis.Minimum - model.XAxis.Interval || dp.X > model.XAxis.Maximum + model.XAxis.Interval) continue;
						double x = dp.X;
						double y1 = dp.Y1;
						double y2 = dp.Y2;

						if (ReduceSameXValues)
						{
							// A point with the same rounded x as the last vertex is absorbed. The
							// next point with a new rounded x gets y1 and y2 averaged over itself
							// and the absorbed points but keeps its own x. For example, (2.0,1,5)
							// is drawn, (2.3,3,7) is absorbed, and (3.1,5,9) is drawn as
							// (3.1,4,8).
							if (Math.Round(x) == Math.Round(lastXValue))
							{
								if (cnt == 0)
								{
									xValue = x;
									yValue1 = y1;
									yValue2 = y2;
								}
								else
								{
									yValue1 += y1;
									yValue2 += y2;
								}
								cnt++;
								continue;
							}
							else if (cnt > 0)
							{
								y1 = (yValue1 + y1) / (cnt + 1);
								y2 = (yValue2 + y2) / (cnt + 1);
								cnt = 0;
							}
						}

						double ptx = model.XAxis.GetScaled(x);
						double pty1 = model.YAxis.GetScaled(y1);
						double pty2 = model.YAxis.GetScaled(y2);

						points.Add(new Vector2((float)ptx, (float)pty1));
						points2.Add(new Vector2((float)ptx, (float)pty2));
						lastXValue = x;
					}
				}
				else
				{
					foreach (var dp in cachedPoints)
					{
						double x = dp.X;
						double y1 = dp.Y1;
						double y2 = dp.Y2;
						bool takeNext = false;

						if (ReduceSameXValues)
						{
							// Here x is averaged as well, and the axis-range filter runs
							// afterwards. lastXValue keeps the raw x of the point that closed the
							// group, so the next bucket test starts from that point's bucket.
							if (Math.Round(x / xRange) == Math.Round(lastXValue / xRange))
							{
								if (cnt == 0)
								{
									xValue = x;
									yValue1 = y1;
									yValue2 = y2;
								}
								else
								{
									xValue += x;
									yValue1 += y1;
									yValue2 += y2;
								}
								cnt++;
								continue;
							}
							else if (cnt > 0)
							{
								lastXValue = x;
								x = (xValue + x) / (cnt + 1);
								y1 = (yValue1 + y1) / (cnt + 1);
								y2 = (yValue2 + y2) / (cnt + 1);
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
						double pty1 = model.YAxis.GetScaled(y1);
						double pty2 = model.YAxis.GetScaled(y2);

						points.Add(new Vector2((float)ptx, (float)pty1));
						points2.Add(new Vector2((float)ptx, (float)pty2));
					}
				}

				// points2 is filled in step with points, so points2[0] exists whenever points is
				// non-empty.
				if (points.Count > 0)
				{

					SharpDX.Direct2D1.PathGeometry path = null;

					if (fillArea && FillBrush != null)
					{
						// The fill outline goes forward along the Y1 vertices, back along the Y2
						// vertices in reverse, then to the first Y1 vertex, enclosing the band
						// between the two series.
						var fg = new Figure(points[0], true, true);
						for (int i = 1; i < points.Count; i++)
						{
							fg.AddSegment(new LineSegment(points[i]), true, true);
						}

						for (int i = points2.Count - 1; i >= 0; i--)
						{
							fg.AddSegment(new LineSegment(points2[i]), true, true);
						}

						fg.AddSegment(new LineSegment(points[0]), true, true);
						path = null;

						try
						{
							path = new PathGeometry1(context.DeviceResources.Factory2D);
							using (var sink = path.Open())
							{
								sink.SetFillMode(FillMode.Winding);
								fg.Create(sink);
								sink.Close();
							}

							context.DeviceContext.FillGeometry(path, FillBrush);
						}
						catch (Exception ex)
						{
						}
						finally
						{
							if (path != null)
							{
								path.Dispose();
							}
							// Resetting to null means that if the next PathGeometry1 constructor
							// fails, path stays null and the following finally does not dispose
							// this geometry a second time.
							path = null;
						}
					}

					// Each series is stroked as its own figure, so no segment joins the end of Y1
					// to Y2; unlike the line series, no StrokeStyle is passed.
					if (StrokeBrush != null && StrokeWidth > 0)
					{
						var fg = new Figure(points[0], true, false);
						for (int i = 1; i < points.Count; i++)
						{
							fg.AddSegment(new LineSegment(points[i]), true, true);
						}
						try
						{
							path = new PathGeometry1(context.DeviceResources.Factory2D);
							using (var sink = path.Open())
							{
								sink.SetFillMode(FillMode.Winding);
								fg.Create(sink);
								sink.Close();
							}

							context.DeviceContext.DrawGeometry(path, StrokeBrush, StrokeWidth);
						}
						catch (Exception ex)
						{
						}
						finally
						{
							if (path != null)
							{
								path.Dispose();
							}
							path = null;
						}

						fg = new Figure(points2[0], true, false);
						for (int i = 1; i < points2.Count; i++)
						{
							fg.AddSegment(new LineSegment(points2[i]), true, true);
						}
						try
						{
							path = new PathGeometry1(context.DeviceResources.Factory2D);
							using (var sink = path.Open())
							{
								sink.SetFillMode(FillMode.Winding);
								fg.Create(sink);
								sink.Close();
							}

							context.DeviceContext.DrawGeometry(path, StrokeBrush, StrokeWidth);
						}
						catch (Exception ex)
						{
						}
						finally
						{
							if (path != null)
							{
								path.Dispose();
							}
							path = null;
						}
					}
				}
			}
		}
	}
}
