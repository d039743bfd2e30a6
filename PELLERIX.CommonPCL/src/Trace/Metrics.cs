/*
 * Keeps named numbers for the whole process in one static dictionary of root channels, one per
 * key. Static calls and every public MetricChannel go to the root of their key and lock its sync
 * object, so all views of a key share value, minimum and maximum. Minimum and maximum are updated
 * only in SetValue, which Increase and Decrease also use.
 */
using System;
using System.Collections.Concurrent;
using PELLERIX.CommonPCL;

namespace PELLERIX.Trace
{
	/// <summary>
	/// Named numeric metrics of the running application (counters and gauges), kept in memory.
	/// </summary>
	public static class Metrics
	{
		private static readonly ConcurrentDictionary<string, MetricChannel> channels = new ConcurrentDictionary<string, MetricChannel>();

		internal static MetricChannel Get(string key)
		{
			// Keys compare with ordinal case sensitivity; under contention the factory may run
			// twice, but only one root is stored and returned.
			return channels.GetOrAdd(key, k => new MetricChannel(k, true));
		}

		public static double GetMetric(string key)
		{
			return Get(key).Value;
		}

		public static void SetMetric(string key, double value)
		{
			Get(key).SetValue(value);
		}

		public static void IncreaseMetric(string key, double step = 1)
		{
			Get(key).Increase(step);
		}

		public static void DecreaseMetric(string key, double step = 1)
		{
			Get(key).Decrease(step);
		}
	}

	/// <summary>
	/// Access to one metric. Channels with the same key share the value; MinValue and MaxValue hold the
	/// smallest and largest value the metric has taken.
	/// </summary>
	public class MetricChannel : IMetricChannel
	{
		private readonly object sync = new object();
		private readonly MetricChannel shared;
		private readonly string key;
		private double value;
		private double minValue;
		private double maxValue;
		/// <summary>
		/// False until the first SetValue, which copies its value into min and max. Example:
		/// Increase(1) on a fresh key gives value, min and max of 1; then SetValue(5) and
		/// SetValue(-2) give min -2 and max 5.
		/// </summary>
		private bool hasValue;

		public MetricChannel(string key)
		{
			this.key = key;
			// Looks up or creates the root, which holds all the state; this object's own value
			// fields stay unused.
			shared = Metrics.Get(key);
		}

		internal MetricChannel(string key, bool root)
		{
			this.key = key;
			// A root refers to itself, so every member works the same way on roots and on views.
			shared = this;
		}

		public string Key
		{
			get { return key; }
		}

		public double Value
		{
			get { lock (shared.sync) return shared.value; }
			set { SetValue(value); }
		}

		public double MinValue
		{
			get { lock (shared.sync) return shared.minValue; }
			set { lock (shared.sync) shared.minValue = value; }
		}

		public double MaxValue
		{
			get { lock (shared.sync) return shared.maxValue; }
			set { lock (shared.sync) shared.maxValue = value; }
		}

		public void SetValue(double v)
		{
			lock (shared.sync)
			{
				shared.value = v;
				if (!shared.hasValue)
				{
					shared.minValue = v;
					shared.maxValue = v;
					shared.hasValue = true;
				}
				else
				{
					if (v < shared.minValue) shared.minValue = v;
					if (v > shared.maxValue) shared.maxValue = v;
				}
			}
		}

		public void Increase(double step = 1)
		{
			// The lock is held over both the read and the write so that two concurrent increments
			// do not lose one; SetValue takes the same lock again, which the Monitor allows on the
			// same thread.
			lock (shared.sync) SetValue(shared.value + step);
		}

		public void Decrease(double step = 1)
		{
			lock (shared.sync) SetValue(shared.value - step);
		}
	}
}
