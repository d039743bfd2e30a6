/*
 * Draws a band chart: each data item gives an X and two Y values, shown as two polylines with an
 * optional fill between them. OnRender first syncs cachedPoints with the model's data under the
 * model's lock, converting only items added since the last sync. It then optionally merges points
 * that share an X, scales the rest through the model's axes and builds one Direct2D path geometry
 * per shape.
 */
namespace PELLERIX.Chart.Helix.RenderCore
{
	using System;
	using System.Collections.Generic;

	using HelixToolkit.Wpf.SharpDX;
	using HelixToolkit.Wpf.SharpDX.Core2D;

	using PELLERIX.Chart.Helix;

	using SharpDX;
	using SharpDX.Direct2D1;
	using SharpDX.Mathematics.Interop;

	public class PolygonSeriesRenderCore2D : TextRenderCore2DBase
	{
		internal struct DataPoint
		{
			public double X { get; set; }
			public double Y1 { get; set; }
			public double Y2 { get; set; }
		}

		/// <summary>
		/// Grows by appending, and cached items are not read again. An item changed in place keeps
		/// its old values until the source shrinks below the cache size and the cache is rebuilt.
		/// </summary>
		private List<DataPoint> cachedPoints = new List<DataPoint>();

		private PolygonSeries model;

		private bool fillArea;
		private bool reduceSameXValues;

		public PolygonSeriesRenderCore2D(PolygonSeries m)
		{
			this.model = m;
		}

		public bool FillArea
		{
			get
			{
				return this.fillArea;
			}

			set
			{
				this.SetAffectsRender(ref this.fillArea, value);
			}
		}

		public bool ReduceSameXValues
		{
			get
			{
				return this.reduceSameXValues;
			}

			set
			{
				this.SetAffectsRender(ref this.reduceSameXValues, value);
			}
		}

		protected override void OnRender(RenderContext2D context)
		{
			// No data, a failed member-property check or a missing axis draws nothing.
			if (model.Data == null ||
				!model.CheckPropertyInfo() ||
				this.model.XAxis == null ||
				this.model.YAxis == null)
			{
				return;
			}

			if (this.model.DataChanged)
			{
				// DataChanged is cleared only after every new item converts, so a conversion that
				// throws leaves it set for the next render.
				this.model.LockData();
				try
				{
				var dataList = (System.Collections.IList)this.model.Data;

				if (this.cachedPoints.Count > dataList.Count)
				{
					this.cachedPoints.Clear();
				}

				// Only the tail is converted: a cache of 100 and a list of 120 converts items 100
				// to 119, while a list of 90 clears the cache and converts all 90.
				for (int i = this.cachedPoints.Count; i < dataList.Count; i++)
				{
					var newItem = dataList[i];
					DataPoint dp = new DataPoint
					{
						X = this.model.getValue(newItem, this.model._xMemberProperty)
					};

					if (this.model.XMemberConverter != null)
					{
						dp.X = (double)this.model.XMemberConverter.Convert(dp.X, typeof(double), null, null);
					}

					dp.Y1 = this.model.getValue(newItem, this.model._yMemberProperty);

					if (this.model.YMemberConverter != null)
					{
						dp.Y1 = (double)this.model.YMemberConverter.Convert(dp.Y1, typeof(double), null, null);
					}

					dp.Y2 = this.model.getValue(newItem, this.model._y2MemberProperty);

					if (this.model.YMemberConverter != null)
					{
						dp.Y2 = (double)this.model.YMemberConverter.Convert(dp.Y2, typeof(double), null, null);
					}

					this.cachedPoints.Add(dp);
				}

				this.model.DataChanged = false;
				}
				finally
				{
					this.model.ReleaseData();
				}
			}

			double valueSum = 0.0;
			double val1Sum = 0.0;
			double val2Sum = 0.0;

			int countSum = 0;
			double lastX = double.MinValue;
			// The X-axis span of a length of 3. At most 1.0, points merge by rounded X; above it,
			// they merge into buckets of xStep.
			var xStep = this.model.XAxis.GetValueFromLen(3);
			List<Vector2> vertices = new List<Vector2>();
			List<Vector2> vertices2 = new List<Vector2>();

			if (xStep <= 1.0)
			{
				foreach (var point in this.cachedPoints)
				{
					// Off-range points, more than one interval beyond either axis end, are dropped
					// before merging and never join a run.
					if (point.X < this.model.XAxis.Minimum - this.model.XAxis.Interval ||
						point.X > this.model.XAxis.Maximum + this.model.XAxis.Interval)
					{
						continue;
					}

					double value = point.X;
					double val1 = point.Y1;
					double val2 = point.Y2;

					if (this.ReduceSameXValues)
					{
						// A point with the same rounded X as the last drawn one is summed and
						// skipped. The next point with a new X averages the run with itself and is
						// drawn at its own X. Example: (1.2,10) is drawn, (1.4,20) is held, and
						// (2.1,30) is drawn with Y1 (20+30)/2 = 25. A run still held when the loop
						// ends adds no vertex.
						if (Math.Round(value) == Math.Round(lastX))
						{
							if (countSum == 0)
							{
								valueSum = value;
								val1Sum = val1;
								val2Sum = val2;
							}
							else
							{
								val1Sum += val1;
								val2Sum += val2;
							}

							countSum++;

							continue;
						}
						else
						{
							if (countSum > 0)
							{
								val1 = (val1Sum + val1) / (countSum + 1);
								val2 = (val2Sum + val2) / (countSum + 1);
								countSum = 0;
							}
						}
					}

					double scaledX = this.model.XAxis.GetScaled(value);
					double scaledY1 = this.model.YAxis.GetScaled(val1);
					double scaledY2 = this.model.YAxis.GetScaled(val2);

					vertices.Add(new Vector2((float)scaledX, (float)scaledY1));
					vertices2.Add(new Vector2((float)scaledX, (float)scaledY2));

					lastX = value;
				}
			}
			else
			{
				foreach (var point in this.cachedPoints)
				{
					double value = point.X;
					double val1 = point.Y1;
					double val2 = point.Y2;
					bool lastXChanged = false;

					if (this.ReduceSameXValues)
					{
						// With xStep 2: X 0 is drawn. X 0.8 rounds 0.4 to 0 and is held. X 3
						// rounds 1.5 to 2, which ends the run, so it is drawn at (0.8+3)/2 = 1.9
						// with averaged Y values.
						if (Math.Round(value / xStep) == Math.Round(lastX / xStep))
						{
							if (countSum == 0)
							{
								valueSum = value;
								val1Sum = val1;
								val2Sum = val2;
							}
							else
							{
								valueSum += value;
								val1Sum += val1;
								val2Sum += val2;
							}

							countSum++;

							continue;
						}
						else
						{
							if (countSum > 0)
							{
								// lastX takes the raw X that ended the run, not the average, and
								// lastXChanged keeps it from being overwritten below.
								lastX = value;
								value = (valueSum + value) / (countSum + 1);
								val1 = (val1Sum + val1) / (countSum + 1);
								val2 = (val2Sum + val2) / (countSum + 1);

								countSum = 0;
								lastXChanged = true;
							}
						}
					}

					if (!lastXChanged)
					{
						lastX = value;
					}

					// Tested after merging, so off-range points still feed the averages and lastX.
					if (value < this.model.XAxis.Minimum - this.model.XAxis.Interval ||
						value > this.model.XAxis.Maximum + this.model.XAxis.Interval)
					{
						continue;
					}

					double scaledX = this.model.XAxis.GetScaled(value);
					double scaledY1 = this.model.YAxis.GetScaled(val1);
					double scaledY2 = this.model.YAxis.GetScaled(val2);

					vertices.Add(new Vector2((float)scaledX, (float)scaledY1));
					vertices2.Add(new Vector2((float)scaledX, (float)scaledY2));
				}
			}

			if (vertices.Count <= 0)
			{
				return;
			}

			PathGeometry pathGeometry = null;

			if (this.fillArea && this.FillBrush != null)
			{
				// The outline runs forward along Y1, back along Y2, then to the first vertex,
				// closing a band between the lines. vertices2 always has as many points as
				// vertices.
				Figure polyfill = new Figure(vertices[0], true, true);

				for (int i = 1; i < vertices.Count; i++)
				{
					polyfill.AddSegment(new LineSegment(vertices[i]), true, true);
				}

				for (int i = vertices2.Count - 1; i >= 0; i--)
				{
					polyfill.AddSegment(new LineSegment(vertices2[i]), true, true);
				}

				polyfill.AddSegment(new LineSegment(vertices[0]), true, true);

				pathGeometry = null;

				try
				{
					pathGeometry = new PathGeometry1(context.DeviceResources.Factory2D);

					using (var geometrySink = pathGeometry.Open())
					{
						geometrySink.SetFillMode(FillMode.Alternate);
						polyfill.Create(geometrySink);
						geometrySink.Close();
					}

					context.DeviceContext.FillGeometry(pathGeometry, this.FillBrush);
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
			}

			// Each line is stroked as its own open figure. vertices2[0] exists because both lists
			// grow together and vertices is not empty.
			if (this.StrokeBrush != null && this.StrokeWidth > 0)
			{
				Figure path = new Figure(vertices[0], true, false);

				for (int i = 1; i < vertices.Count; i++)
				{
					path.AddSegment(new LineSegment(vertices[i]), true, true);
				}

				try
				{
					pathGeometry = new PathGeometry1(context.DeviceResources.Factory2D);

					using (var geometrySink = pathGeometry.Open())
					{
						geometrySink.SetFillMode(FillMode.Alternate);
						path.Create(geometrySink);
						geometrySink.Close();
					}

					context.DeviceContext.DrawGeometry(pathGeometry, this.StrokeBrush, this.StrokeWidth);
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

				path = new Figure(vertices2[0], true, false);

				for (int i = 1; i < vertices2.Count; i++)
				{
					path.AddSegment(new LineSegment(vertices2[i]), true, true);
				}

				try
				{
					pathGeometry = new PathGeometry1(context.DeviceResources.Factory2D);

					using (var geometrySink = pathGeometry.Open())
					{
						geometrySink.SetFillMode(FillMode.Alternate);
						path.Create(geometrySink);
						geometrySink.Close();
					}

					context.DeviceContext.DrawGeometry(pathGeometry, this.StrokeBrush, this.StrokeWidth);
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
			}
		}
	}
}
