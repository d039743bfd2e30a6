/*
 * Turns one training's recorded samples into the series, statistics and overlays that a chart view
 * binds to. The constructor fetches the raw points, smooths them and keeps them as originalData,
 * then builds a time-based collection (_tdata) and a distance-based collection (_distTdata) of
 * ChartDataPoint with running averages. The refiltering methods rebuild those same collections in
 * place from originalData, so bound views see the change. Histogram, zone, min/max and area
 * methods read the time-based collection or originalData, looking up a property getter by name
 * through reflection. generateMultiHistoData fits several trainings to one shared set of bins.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using Infragistics;
using Infragistics.Controls.Charts;
using GARVATRO.DataModel;
using GARVATRO.Database;
using System.Reflection;

namespace GARVATRO.Controls
{

	/// <summary>
	/// Holds the chart-ready data for one Training; most results are computed on request and stored
	/// in fields that the matching properties expose.
	/// </summary>
	internal class ChartData
	{
		/// <summary>
		/// Smoothing order matters: the distance averaging result overwrites originalData, so every
		/// later step (time collection, distance collection, continuations, zones, refiltering)
		/// starts from the distance-averaged samples rather than the raw ones.
		/// </summary>
		public ChartData(Training training)
		{
			_histogram = new Dictionary<string, List<HistogramDataPoint>>();
			_training = training;
			originalData = _training.getPoints();

			TrainingDataFilter filter = new TrainingDataFilter(originalData);
			filter.AverageFilterByDistance();
			originalData = filter.Data;

			// The time-based collection additionally averages within one-second windows before
			// being wrapped as ChartDataPoint.
			filter = new TrainingDataFilter(originalData);
			filter.AverageFilteringOneSec();
			List<TrainingData> filteredData;
			filteredData = filter.Data;

			_tdata = new ObservableCollection<ChartDataPoint>();
			foreach (TrainingData d in filteredData)
			{
				_tdata.Add(new ChartDataPoint(d));
			}
			calculateAverages(_tdata);


			// A fresh filter with no filtering call, so the distance collection mirrors
			// originalData one-to-one.
			filter = new TrainingDataFilter(originalData);
			List<TrainingData> filteredData2 = filter.Data;

			_distTdata = new ObservableCollection<ChartDataPoint>();
			foreach (TrainingData d in filteredData2)
			{
				_distTdata.Add(new ChartDataPoint(d));
			}
			calculateAverages(_distTdata);

			_coolDown = _training.getCoolDownValues();

            // Each continuation is anchored at the first sample whose distance reaches its
            // StartDistance; if no sample gets that far, the entry keeps only its Created value.
            _continuations = new List<TrainingContinuation>();
            foreach (ContinuedTraining continued in _training.getContinues())
            {
                TrainingContinuation tc = new TrainingContinuation();
                tc.Created = continued.Created;
                foreach (TrainingData data in originalData)
                {
                    if (data.Distance >= continued.StartDistance)
                    {
                        // Distance is converted through the current user when one exists; with
                        // several users the kilometre unit label is always used, otherwise miles
                        // only when the current user's RouteUnit is not ruKM.
                        tc.Distance = (ControlsModel.Instance.CurrentUser == null) ? data.Distance : ControlsModel.Instance.CurrentUser.getDistance(data.Distance);
                        bool isMulti = (ControlsModel.Instance.Users.Count > 1);
                        tc.DistanceUnit = isMulti ? (String)Application.Current.Resources["DataUnit_Distance"] : (ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.RouteUnit == Database.Common.RouteUnit.ruKM) ? (String)Application.Current.Resources["DataUnit_Distance"] : (String)Application.Current.Resources["DataUnit_Distance_Miles"];
                        tc.PointInTime = data.PointInTime;
                        break;
                    }
                }
                _continuations.Add(tc);
            }
		}
        /// <summary>
        /// Writes cumulative running means into each point in order, so point i holds the mean of
        /// points 0..i; e.g. powers 100, 200, 300 give PowerAverage 100, 150, 200. An empty
        /// collection is left untouched.
        /// </summary>
        void calculateAverages(ObservableCollection<ChartDataPoint> data)
        {
            double hr = 0;
            double pulse = 0;
            double rpm = 0;
            double spm = 0;
            double speed = 0;
            for (int i = 0; i < data.Count; i++)
            {
                hr += data[i].Power;
                data[i].PowerAverage = hr / (i + 1);
                pulse += data[i].Pulse;
                data[i].PulseAverage = pulse / (i + 1);
                rpm += data[i].RPM;
                data[i].RPMAverage = rpm / (i + 1);                
                speed += data[i].Speed;
                data[i].SpeedAverage = speed / (i + 1);
				spm += data[i].Pace;
				data[i].PaceAverage = spm / (i + 1);
			}       
        }

		/// <summary>
		/// Linearly interpolates the named property at time x. The first point with PointInTime
		/// strictly greater than x is blended with its predecessor: points (10, 100) and (20, 200)
		/// with x = 15 give a = 0.5 and 150. If x lies before the first point, that point's value
		/// is returned; past the last point, the last value; on an empty collection, 0.
		/// </summary>
		public static double GetInterpolatedFromTime(ObservableCollection<ChartDataPoint> data, double x, string memberName)
		{
            double r = 0;
            // The getter is resolved by name; getValue reads it as a double and yields 0 for any
            // return type other than double or int.
            MethodInfo mi = typeof(ChartDataPoint).GetMethod("get_" + memberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			for (int i = 0; i < data.Count; i++)
			{
				ChartDataPoint d = data[i];
                double y = getValue(mi, d);
                r = y;
				if (d.PointInTime > x)
				{
					double d2 = d.PointInTime;
					if (i > 0)
					{
						ChartDataPoint d1 = data[i - 1];
                        double y1 = getValue(mi, d1);
						double x1 = d1.PointInTime;
						double a = (x - x1) / (d2 - x1);
						r = (y1 * (1 - a)) + (y * a);
					}
					break;
				}
			}
			return r;
		}
		/// <summary>
		/// Same interpolation as GetInterpolatedFromTime but along Distance instead of PointInTime;
		/// the same edge cases apply.
		/// </summary>
		public static double GetInterpolatedFromDistance(ObservableCollection<ChartDataPoint> data, double x, string memberName)
		{
            double r = 0;
            MethodInfo mi = typeof(ChartDataPoint).GetMethod("get_" + memberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			for (int i = 0; i < data.Count; i++)
			{
				ChartDataPoint d = data[i];
                double y = getValue(mi, d);
                r = y;
				if (d.Distance > x)
				{
					double d2 = d.Distance;
					if (i > 0)
					{
						ChartDataPoint d1 = data[i - 1];
                        double y1 = getValue(mi, d1);
						double x1 = d1.Distance;
						double a = (x - x1) / (d2 - x1);
						r = (y1 * (1 - a)) + (y * a);
					}
					break;
				}
			}
			return r;
		}
		/// <summary>
		/// Rebuilds the time collection in place from originalData at the given time span, so any
		/// control bound to TrainingData sees the Clear and Add notifications; running averages are
		/// then recomputed.
		/// </summary>
		public void refilteringByTime(int timespan)
		{
			TrainingDataFilter filter = new TrainingDataFilter(originalData);
			filter.FilterByTime(timespan);
			List<TrainingData> filteredData;
			filteredData = filter.Data;

			_tdata.Clear();
			foreach (TrainingData d in filteredData)
			{
				_tdata.Add(new ChartDataPoint(d));
			}
			calculateAverages(_tdata);
		}

		/// <summary>
		/// Rebuilds the distance collection in place: originalData is distance-averaged once more
		/// and then thinned by FilterByDist with the given span.
		/// </summary>
		public void refilteringByDistance(double distSpan)
		{
			TrainingDataFilter filter = new TrainingDataFilter(originalData);
			filter.AverageFilterByDistance();
			filter.FilterByDist(distSpan);
			List<TrainingData> filteredData;
			filteredData = filter.Data;

			_distTdata.Clear();
			foreach (TrainingData d in filteredData)
			{
				_distTdata.Add(new ChartDataPoint(d));
			}
			calculateAverages(_distTdata);
		}

		public Training Training
		{
			get { return _training; }
		}
		public Series Series { get { return _series; } set { _series = value; } }
		public ObservableCollection<ChartDataPoint> TrainingData { get { return _tdata; } }
		public ObservableCollection<ChartDataPoint> TrainingDataForDistance { get { return _distTdata; } }
		public List<TrainingCoolDown> CoolDown { get { return _coolDown; } }
		public List<TrainingContinuation> Continuations { get { return _continuations; } }
		/// <summary>
		/// One pie-chart slice: a percentage Value and its display Label.
		/// </summary>
		public class TrainingZoneData
		{
			public double Value { get; set; }
			public string Label { get; set; }
		}
        /// <summary>
        /// Filled by calculateZones; index k of TrainingZones pairs with index k of PieBrushes.
        /// </summary>
        List<TrainingZoneData> trainingZones = new List<TrainingZoneData>();
        public List<TrainingZoneData> TrainingZones { get { return trainingZones; } }
        BrushCollection pieBrushes = new BrushCollection();
        public BrushCollection PieBrushes { get { return pieBrushes; } }

		/// <summary>
		/// Computes the share of seconds spent in each configured pulse zone. Does nothing when
		/// there are no samples, and leaves the previous results in place in that case.
		/// </summary>
		public void calculateZones()
		{
			if (originalData.Count == 0)
				return;

			// 170 is the fallback maximum pulse when there is no valid current user; a custom
			// maximum takes precedence over the user's own MaxPulse.
			double maxPulse = 170;
			if (ControlsModel.Instance.CurrentUser != null && ControlsModel.Instance.CurrentUser.Valid)
			{
				if (ControlsModel.Instance.CurrentUser.HasCustomMaxPulse)
					maxPulse = ControlsModel.Instance.CurrentUser.CustomMaxPulse;
				else
					maxPulse = ControlsModel.Instance.CurrentUser.MaxPulse;
			}

			List<GARVATRO.DataModel.ZoneConfig> zc = ControlsModel.Instance.ZoneConfig;
			pieBrushes.Clear();

			trainingZones.Clear();

			// Six buckets: indexes 0 to 4 are meant for configured zones and index 5 collects
			// pulses outside every zone.
			List<TrainingZoneData> data = new List<TrainingZoneData>();
			for (int i = 0; i < 6; i++)
				data.Add(new TrainingZoneData() { Value = 0 });

			// Samples sharing a PointInTime are averaged into one value per second. Each average
			// is written only when the time changes, so the final second's group is not added.
			List<double> smoothedPulse = new List<double>();

			MethodInfo mi = typeof(TrainingData).GetMethod("get_Pulse", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			double pulse = getValue(mi, originalData[0]);
			int count = 1;
			int lastTime = originalData[0].PointInTime;
			for (int i = 1; i < originalData.Count; i++)
			{
				if (originalData[i].PointInTime != lastTime)
				{
					smoothedPulse.Add(pulse / count);
					pulse = getValue(mi, originalData[i]);
					count = 1;
					lastTime = originalData[i].PointInTime;
				}
				else
				{
					pulse += getValue(mi, originalData[i]);
					count++;
				}
			}

			int cnt = 0;
			foreach (double pls in smoothedPulse)
			{
				// Zero pulse seconds are neither counted nor binned. Zone limits are fractions of
				// maxPulse, e.g. 0.6–0.7 of 170 gives 102–119. A second lying in several
				// overlapping ranges counts toward each of them.
				if (pls != 0)
				{
					cnt++;

					bool found = false;
					for (int i = 0; i < zc.Count; i++)
					{
						if (pls >= maxPulse * zc[i].ZonePulseMin && pls <= maxPulse * zc[i].ZonePulseMax)
						{
							data[i].Value += 1;
							found = true;
						}
					}
					if (!found)
					{
						data[5].Value += 1;
					}
				}
			}

			for (int i = 0; i < 6; i++)
			{
				// Converts counts to percentages of the non-zero seconds; empty buckets produce no
				// slice, so the slice and brush lists stay parallel.
				data[i].Value = data[i].Value / cnt * 100;
				if (data[i].Value > 0)
				{
					if (i < zc.Count && i < 5)
					{
						trainingZones.Add(new TrainingZoneData() { Label = string.Format("{0} ({1:F1} %)", zc[i].Name, data[i].Value),
						Value = data[i].Value });
                        // Zone colour with alpha 100 (partly transparent). Freezing makes the
                        // brush immutable before it is shared with the chart.
                        SolidColorBrush br = new SolidColorBrush(Color.FromArgb(100, zc[i].ZoneColor.R, zc[i].ZoneColor.G, zc[i].ZoneColor.B));
                        br.Freeze();
                        pieBrushes.Add(br);
					}
					else
					{
						// Bucket 5, or any index without a configured zone, is labelled as outside
						// the zones and drawn light gray.
						trainingZones.Add(new TrainingZoneData()
						{
							Label = string.Format("{0} ({1:F1} %)", Application.Current.Resources["TrainingZone_Outside"], data[i].Value),
							Value = data[i].Value
						});
                        pieBrushes.Add(Brushes.LightGray);
					}
				}
			}
		}
		/// <summary>
		/// Keyed by property name; each list is replaced by calculateHistogram for that name.
		/// </summary>
		public Dictionary<string, List<HistogramDataPoint>> HistogramData { get { return _histogram; } }
        /// <summary>
        /// Invokes a parameterless getter and widens it to double. Only double and int results are
        /// read; any other type gives 0.
        /// </summary>
        private static double getValue(MethodInfo mi, object p)
        {
            double r = 0;
            if (mi.ReturnType == typeof(double))
            {
                r = (double)mi.Invoke(p, null);
            }
            else if (mi.ReturnType == typeof(int))
            {
                r = (int)mi.Invoke(p, null);
            }
            return r;
        }
		/// <summary>
		/// Builds bins for the named property between values.Min and values.Max, then counts
		/// seconds and accumulates distance per bin. Does nothing on an empty time collection.
		/// </summary>
		public void calculateHistogram(string name, AvMaxMin values)
		{
			if (_tdata.Count == 0)
				return;

			MethodInfo mi = typeof(ChartDataPoint).GetMethod("get_" + name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

			if (_histogram.ContainsKey(name))
			{
				_histogram[name].Clear();
			}
			else
			{
				_histogram[name] = new List<HistogramDataPoint>();
			}
            double range = values.Max - values.Min;

			// Per-second averages, each paired with the Distance of the first sample of the
			// following second.
			List<HistoDataValue> links = new List<HistoDataValue>();

            double y = getValue(mi, _tdata[0]);
            int count = 1;
			int lastTime = _tdata[0].PointInTime;
			for (int i = 1; i < _tdata.Count; i++)
			{

				if (_tdata[i].PointInTime != lastTime)
				{
					links.Add(new HistoDataValue() { val = y / count, dist = _tdata[i].Distance });
					y = getValue(mi, _tdata[i]);
					count = 1;
					lastTime = _tdata[i].PointInTime;
				}
				else
				{
					y += getValue(mi, _tdata[i]);
					count++;
				}
			}

            // Bin width and start depend on the property. Gear uses 20 unit-wide bins from 1.
            // Power rounds the width up to 10, 25 or otherwise 30, and snaps start and end to
            // multiples of it. For example, min 80 and max 310 give a raw width of 11.5, so the
            // width becomes 25, start 75, and (325 - 75) / 25 + 1 = 11 bins.
            int steps = 16;
            double ip = range / steps;
            double start = values.Min;
            if (name == "Gear")
            {
                steps = 20;
                ip = 1;
                start = 1;
            }
            else if (name == "Power" || name == "AutoPower")
            {
                steps = 20;
                ip = range / steps;
                if (ip < 10)
                    ip = 10;
                else if (ip < 25)
                    ip = 25;
                else
                    ip = 30;

                start = System.Math.Floor(values.Min / ip) * ip;

                steps = (int)((System.Math.Ceiling(values.Max / ip) * ip - start) / ip) + 1;
            }
            else if (name == "Grade")
            {
                // Grade uses 15 raw steps with widths snapped to 0.5, 1, 3 or a rounded value;
                // other properties use 20 raw steps snapped to 1, 2, 5 or a rounded value.
                steps = 15;
                ip = range / steps;
                if (ip < 0.5)
                    ip = 0.5;
                else if (ip < 1)
                    ip = 1;
                else if (ip < 3)
                    ip = 3;
                else
                    ip = Math.Round(ip);

                start = System.Math.Floor(values.Min / ip) * ip;

                steps = (int)((System.Math.Ceiling(values.Max / ip) * ip - start) / ip) + 1;
            }
            else
            {
                steps = 20;
                ip = range / steps;
                if (ip < 1)
                    ip = 1;
                else if (ip < 2)
                    ip = 2;
                else if (ip < 5)
                    ip = 5;
                else
                    ip = Math.Round(ip);

                start = System.Math.Floor(values.Min / ip) * ip;

                steps = (int)((System.Math.Ceiling(values.Max / ip) * ip - start) / ip) + 1;
            }

			for (int i = 0; i < steps; i++)
			{
				HistogramDataPoint dp = new HistogramDataPoint();
				// Bins are centred on start + ip * i; with start 75 and width 25, the first bin
				// spans 62.5–87.5.
				dp.XValueBegin = start - ip / 2 + (ip * i);
				dp.XValueEnd = dp.XValueBegin + ip;
				_histogram[name].Add(dp);
			}

			// Each second goes into the first bin whose closed range holds it; boundary values
			// therefore go into the lower bin. Distance is the difference from the last binned
			// second, so a second that fits no bin has its distance carried into the next binned
			// one.
			double last_dist = 0;
            foreach (HistoDataValue d in links)
			{
				foreach (HistogramDataPoint dp in _histogram[name])
				{
					if (d.val >= dp.XValueBegin && d.val <= dp.XValueEnd)
					{
						dp.Time += 1;
						dp.Distance += d.dist - last_dist;
						last_dist = d.dist;
						break;
					}
				}
			}
		}
		/// <summary>
		/// Merges histograms of up to twelve trainings into one row per bin. Min and max are first
		/// combined across all trainings, so every histogram is built on identical bins and rows
		/// line up. Training j fills Time(j+1) and Distance(j+1); trainings beyond the twelfth
		/// still get their histogram computed, but it is not copied into the rows.
		/// </summary>
		public static List<MultipleHistogramData> generateMultiHistoData(List<ChartData> trainings, string valueX)
		{
            AvMaxMin total_max_min = new AvMaxMin();
			total_max_min.Min = double.MaxValue;
			total_max_min.Max = double.MinValue;
			foreach (ChartData d in trainings)
			{
                AvMaxMin max_min;
				d.getAvMaxMin(valueX, out max_min);
				if (max_min.Min < total_max_min.Min)
				{
					total_max_min.Min = max_min.Min;
				}
				if (max_min.Max > total_max_min.Max)
				{
					total_max_min.Max = max_min.Max;
				}
			}

			List<MultipleHistogramData> data = new List<MultipleHistogramData>();
			// Any exception is written to the trace output, and the rows filled so far are
			// returned.
			try
			{
				for (int j = 0; j < trainings.Count; j++)
				{
					ChartData d = trainings[j];
					d.calculateHistogram(valueX, total_max_min);
					List<HistogramDataPoint> histo = d.HistogramData[valueX];
					for (int i = 0; i < histo.Count; i++)
					{
						if (data.Count < histo.Count)
							data.Add(new MultipleHistogramData());
						data[i].XValueBegin = histo[i].XValueBegin;
						data[i].XValueEnd = histo[i].XValueEnd;
						if (j == 0)
						{
							data[i].Time = histo[i].Time;
							data[i].Distance = histo[i].Distance;
						}
						if (j == 1)
						{
							data[i].Time2 = histo[i].Time;
							data[i].Distance2 = histo[i].Distance;
						}
						if (j == 2)
						{
							data[i].Time3 = histo[i].Time;
							data[i].Distance3 = histo[i].Distance;
						}
						if (j == 3)
						{
							data[i].Time4 = histo[i].Time;
							data[i].Distance4 = histo[i].Distance;
						}
						if (j == 4)
						{
							data[i].Time5 = histo[i].Time;
							data[i].Distance5 = histo[i].Distance;
						}
						if (j == 5)
						{
							data[i].Time6 = histo[i].Time;
							data[i].Distance6 = histo[i].Distance;
						}
						if (j == 6)
						{
							data[i].Time7 = histo[i].Time;
							data[i].Distance7 = histo[i].Distance;
						}
						if (j == 7)
						{
							data[i].Time8 = histo[i].Time;
							data[i].Distance8 = histo[i].Distance;
						}
						if (j == 8)
						{
							data[i].Time9 = histo[i].Time;
							data[i].Distance9 = histo[i].Distance;
						}
						if (j == 9)
						{
							data[i].Time10 = histo[i].Time;
							data[i].Distance10 = histo[i].Distance;
						}
						if (j == 10)
						{
							data[i].Time11 = histo[i].Time;
							data[i].Distance11 = histo[i].Distance;
						}
						if (j == 11)
						{
							data[i].Time12 = histo[i].Time;
							data[i].Distance12 = histo[i].Distance;
						}
					}
				}
			}
			catch (Exception e2)
			{
				Trace.WriteLine(e2.Message);
			}

			return data;
		}
		/// <summary>
		/// Time of the last point in the time collection, or 0 when empty.
		/// </summary>
		public int MaxTime
		{
			get
			{
				if (_tdata.Count > 0)
					return _tdata[_tdata.Count - 1].PointInTime;
				return 0;
			}
		}
		public double MaxDistance
		{
			get
			{
				if (_tdata.Count > 0)
					return _tdata[_tdata.Count - 1].Distance;
				return 0;
			}
		}
		/// <summary>
		/// Sum of positive height changes between consecutive points; heights 100, 105, 103 and 110
		/// give 5 + 7 = 12.
		/// </summary>
		public double HeightUp
		{
			get
			{
				double heightUp = 0;
				double last_height = 0;
				for (int i = 0; i < _tdata.Count; i++)
				{
					if (i > 0)
					{
						double diff = _tdata[i].Height - last_height;
						if (diff > 0)
							heightUp += diff;
					}
					last_height = _tdata[i].Height;
				}
				return heightUp;
			}
		}
		/// <summary>
		/// Sum of the drops between consecutive points; the same heights 100, 105, 103, 110 give 2.
		/// </summary>
		public double HeightDown
		{
			get
			{
				double heightDown = 0;
				double last_height = 0;
				for (int i = 0; i < _tdata.Count; i++)
				{
					if (i > 0)
					{
						double diff = last_height - _tdata[i].Height;
						if (diff > 0)
							heightDown += diff;
					}
					last_height = _tdata[i].Height;
				}
				return heightDown;
			}
		}
		public struct AvMaxMin
		{
			public double Average;
			public double Max;
			public double Min;
		}
        /// <summary>
        /// Results of getAvMaxMin keyed by property name only; nothing in the shown code clears it.
        /// </summary>
        Dictionary<string, AvMaxMin> AvMaxMinCache = new Dictionary<string, AvMaxMin>();
        struct HistoDataValue
        {
            public double val;
            public double dist;
        }

		/// <summary>
		/// Same as the overload with no value excluded (NaN).
		/// </summary>
		public void getAvMaxMin(string name, out AvMaxMin values)
		{
			getAvMaxMin(name, double.NaN, out values);
		}

		/// <summary>
		/// Scans the time collection for the named property. Samples equal to excludeValue are
		/// skipped, and zero pulses are left out of the average but still count for min and max.
		/// Because the cache key ignores excludeValue, a later call with a different exclusion
		/// returns the first result.
		/// </summary>
		public void getAvMaxMin(string name, double excludeValue, out AvMaxMin values)
		{
			if (AvMaxMinCache.ContainsKey(name))
			{
				values = AvMaxMinCache[name];
				return;
			}
			values.Average = 0;
			values.Max = double.MinValue;
			values.Min = double.MaxValue;
			MethodInfo mi = typeof(ChartDataPoint).GetMethod("get_" + name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// When no getter matches the name, Min stays at double.MaxValue and Max at
			// double.MinValue, and that result is cached.
			if (mi != null)
			{
				int cnt = 0;
				bool first = true;
				foreach (ChartDataPoint o in _tdata)
				{
					double value = 0;
					if (mi.ReturnType == typeof(double))
					{
						value = (double)mi.Invoke(o, null);
					}
					else if (mi.ReturnType == typeof(int))
					{
						value = (int)mi.Invoke(o, null);
					}
                    if (double.IsNaN(excludeValue) || value != excludeValue)
					{
						if (value > values.Max)
							values.Max = value;
                        // The non-short-circuit OR with first makes the first accepted sample
                        // always set Min.
                        if (value < values.Min | first)
                            values.Min = value;

                        if (name != "Pulse" || value != 0)
                        {
                            values.Average += value;
                            cnt++;
                        }
						first = false;
					}
				}
				if (cnt > 0)
				{
					values.Average /= cnt;
				}
				// With no accepted samples, min and max are reported as 0 instead of the sentinel
				// extremes.
				if (cnt == 0)
				{
					values.Min = 0;
					values.Max = 0;
				}
			}
			AvMaxMinCache[name] = values;
		}


		/// <summary>
		/// Groups consecutive points that have an RPM target range into areas. A new area starts
		/// when RPMAreaMax changes, and only the first area of a run gets Usage set. An area ends
		/// at the first point without a range, or at the last point.
		/// </summary>
		public List<AreaData> getRPMAreas()
		{
			List<AreaData> l = new List<AreaData>();
			AreaData current = null;
			for (int i = 0; i < _tdata.Count; i++)
			{
				ChartDataPoint d = _tdata[i];
				if (d.WithRPMArea)
				{
					if (current == null)
					{
						current = new AreaData();
						current.Usage = "RPM";
						current.StartX = d.PointInTime;
						current.StartDistX = d.Distance;
						current.StartY = d.RPMAreaMax;
						current.EndY = d.RPMAreaMin;
					}
					else if (current.StartY != d.RPMAreaMax)
					{
						current.EndX = d.PointInTime;
						current.EndDistX = d.Distance;
						l.Add(current);

						current = new AreaData();
						current.StartX = d.PointInTime;
						current.StartDistX = d.Distance;
						current.StartY = d.RPMAreaMax;
						current.EndY = d.RPMAreaMin;
					}
				}
				else
				{
					if (current != null)
					{
						current.EndX = d.PointInTime;
						current.EndDistX = d.Distance;
						l.Add(current);
						current = null;
					}
				}
			}
			if (current != null)
			{
				current.EndX = _tdata[_tdata.Count - 1].PointInTime;
				current.EndDistX = _tdata[_tdata.Count - 1].Distance;
				l.Add(current);
			}
			return l;
		}
		/// <summary>
		/// Same grouping as getRPMAreas, but for the pulse target range; after a split, the
		/// following area likewise has no Usage.
		/// </summary>
		public List<AreaData> getPulseAreas()
		{
			List<AreaData> l = new List<AreaData>();
			AreaData current = null;
			for (int i = 0; i < _tdata.Count; i++)
			{
				ChartDataPoint d = _tdata[i];
				if (d.WithPulseArea)
				{
					if (current == null)
					{
						current = new AreaData();
						current.Usage = "Pulse";
						current.StartX = d.PointInTime;
						current.StartDistX = d.Distance;
						current.StartY = d.PulseAreaMax;
						current.EndY = d.PulseAreaMin;
					}
					else if (current.StartY != d.PulseAreaMax)
					{
						current.EndX = d.PointInTime;
						current.EndDistX = d.Distance;
						l.Add(current);

						current = new AreaData();
						current.StartX = d.PointInTime;
						current.StartDistX = d.Distance;
						current.StartY = d.PulseAreaMax;
						current.EndY = d.PulseAreaMin;
					}
				}
				else
				{
					if (current != null)
					{
						current.EndX = d.PointInTime;
						current.EndDistX = d.Distance;
						l.Add(current);
						current = null;
					}
				}
			}
			if (current != null)
			{
				current.EndX = _tdata[_tdata.Count - 1].PointInTime;
				current.EndDistX = _tdata[_tdata.Count - 1].Distance;
				l.Add(current);
			}
			return l;
		}

		/// <summary>
		/// Groups consecutive points with RangeType above 1 into evaluation areas: type 2 is
		/// labelled as a hill and type 3 as a sprint. A change of type closes the area and opens
		/// another at that point.
		/// </summary>
		public List<AreaData> getRangeAreas()
		{
			List<AreaData> l = new List<AreaData>();
			AreaData current = null;
			for (int i = 0; i < _tdata.Count; i++)
			{
				ChartDataPoint d = _tdata[i];
				if (d.RangeType > 1)
				{
					if (current == null)
					{
						current = new AreaData();
						switch (d.RangeType)
						{
							case 2:
								current.Usage = (String)Application.Current.Resources["HillEval"];
								break;
							case 3:
								current.Usage = (String)Application.Current.Resources["SprintEval"];
								break;
						}
						current.StartX = d.PointInTime;
						current.StartDistX = d.Distance;
						current.StartY = 0;
						current.EndY = 0;
						current.RangeType = d.RangeType;
					}
					else if (current.RangeType != d.RangeType)
					{
						current.EndX = d.PointInTime;
						current.EndDistX = d.Distance;
						l.Add(current);
						if (d.RangeType > 1)
						{
							current = new AreaData();
							switch (d.RangeType)
							{
								case 2:
									current.Usage = (String)Application.Current.Resources["HillEval"];
									break;
								case 3:
									current.Usage = (String)Application.Current.Resources["SprintEval"];
									break;
							}
							current.StartX = d.PointInTime;
							current.StartDistX = d.Distance;
							current.StartY = 0;
							current.EndY = 0;
							current.RangeType = d.RangeType;
						}
					}
					// Every point of the run, including the one that opened or switched the area,
					// feeds the area's running statistics.
					current.Pulse.addValue(d.Pulse);
					current.Speed.addValue(d.Speed);
					current.Power.addValue(d.Power);
					current.RPM.addValue(d.RPM);
					current.AvPower.addValue(d.AvPower);
					current.MaxPower.addValue(d.MaxPower);
                    current.SPM.addValue(d.StrokesPerMinute);
				}
				else
				{
					if (current != null)
					{
						current.EndX = d.PointInTime;
						current.EndDistX = d.Distance;
						l.Add(current);
						current = null;
					}
				}
			}
			if (current != null)
			{
				current.EndX = _tdata[_tdata.Count - 1].PointInTime;
				current.EndDistX = _tdata[_tdata.Count - 1].Distance;
				l.Add(current);
			}
			return l;
		}

		Training _training;
		/// <summary>
		/// Smoothed source samples from the constructor; all refiltering and zone calculations
		/// start from here.
		/// </summary>
		List<TrainingData> originalData;
		ObservableCollection<ChartDataPoint> _tdata;
		ObservableCollection<ChartDataPoint> _distTdata;
		List<TrainingCoolDown> _coolDown;
		List<TrainingContinuation> _continuations;
		Series _series;
		private Dictionary<string, List<HistogramDataPoint>> _histogram;
	}
}
