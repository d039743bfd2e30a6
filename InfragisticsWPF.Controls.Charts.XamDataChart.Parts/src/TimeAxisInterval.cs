/*
 * Holds one step option for a time axis and two ways to move a DateTime forward by it. NextTime
 * takes a small step sized by IntervalType and truncates the result to that unit. AddTo advances
 * by Interval units and returns DateTime.MaxValue instead of overflowing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Infragistics.Controls.Charts
{
	[Widget]
	[WFWidget]
	public class TimeAxisInterval
	{
		public TimeSpan Range { get; set; }
		public double Interval { get; set; }
		public TimeAxisIntervalType IntervalType { get; set; }
		/// <summary>
		/// Ignores Interval; for example, with Seconds, 10:00:05.750 becomes 10:00:06.000.
		/// </summary>
		internal DateTime NextTime(DateTime start)
		{
			switch (IntervalType)
			{
				case TimeAxisIntervalType.Ticks:
					return start.AddSeconds(100d / 1000000);
				case TimeAxisIntervalType.Milliseconds:
					{
						var d = start.AddSeconds(1d / 1000);
						// Rebuilding from components drops the ticks below the kept unit, and the
						// new value has DateTimeKind.Unspecified whatever the kind of start.
						return new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second, d.Millisecond);
					}
				case TimeAxisIntervalType.Seconds:
					{
						var d = start.AddSeconds(1);
						return new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second);
					}
				case TimeAxisIntervalType.Minutes:
					{
						var d = start.AddMinutes(1);
						return new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);
					}
				// Days shares the hourly step, and Weeks, Months and Years below share a daily
				// step truncated to midnight.
				case TimeAxisIntervalType.Hours:
				case TimeAxisIntervalType.Days:
					{
						var d = start.AddHours(1);
						return new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0);
					}
				case TimeAxisIntervalType.Weeks:
				case TimeAxisIntervalType.Months:
				case TimeAxisIntervalType.Years:
					{
						var d = start.AddDays(1);
						return new DateTime(d.Year, d.Month, d.Day);
					}
			}
			// Any IntervalType value not listed returns start unchanged.
			return start;
		}
		/// <summary>
		/// Compares the remaining headroom with the step first, so a step past DateTime.MaxValue
		/// yields MaxValue rather than the exception the Add methods throw.
		/// </summary>
		internal DateTime AddTo(DateTime start)
		{
			//this is the max amount we can add, don't got past that
			TimeSpan max = DateTime.MaxValue - start;
			switch (IntervalType)
			{
				case TimeAxisIntervalType.Ticks:
					if (max > TimeSpan.FromTicks((int)Interval))
						return start.AddSeconds(Interval / TimeSpan.TicksPerSecond);
					return DateTime.MaxValue;
				case TimeAxisIntervalType.Milliseconds:
					if (max > TimeSpan.FromMilliseconds(Interval))
						return start.AddSeconds(Interval / 1000);
					return DateTime.MaxValue;
				case TimeAxisIntervalType.Seconds:
					if (max > TimeSpan.FromSeconds(Interval))
						return start.AddSeconds(Interval);
					return DateTime.MaxValue;
				case TimeAxisIntervalType.Minutes:
					if (max > TimeSpan.FromMinutes(Interval))
						return start.AddMinutes(Interval);
					return DateTime.MaxValue;
				case TimeAxisIntervalType.Hours:
					if (max > TimeSpan.FromHours(Interval))
						return start.AddHours(Interval);
					return DateTime.MaxValue;
				case TimeAxisIntervalType.Days:
					if (max > TimeSpan.FromDays(Interval))
						return start.AddDays(Interval);
					return DateTime.MaxValue;
				case TimeAxisIntervalType.Weeks:
					if (max > TimeSpan.FromDays(Interval * 7))
						return start.AddDays(Interval * 7);
					return DateTime.MaxValue;
				case TimeAxisIntervalType.Months:
					// Months and Years check a fixed bound of 31 or 365 days per unit, and the
					// cast truncates fractions: Interval 2.7 checks 62 days and adds 2 months.
					if (max > TimeSpan.FromDays(31 * (int)Interval))
						return start.AddMonths((int)Interval);
					return DateTime.MaxValue;
				case TimeAxisIntervalType.Years:
					if (max > TimeSpan.FromDays(365 * (int)Interval))
						return start.AddYears((int)Interval);
					return DateTime.MaxValue;
			}
			// Unlisted types do not advance.
			return start;
		}
	}

	/// <summary>
	/// Represents a collection of mappings from time spans to approximate number of labels estimated to be needed for rendering.
	/// </summary>
	[Widget]
	[WFWidget]
	public class TimeAxisIntervalCollection : ObservableCollection<TimeAxisInterval>
	{

	}
}
