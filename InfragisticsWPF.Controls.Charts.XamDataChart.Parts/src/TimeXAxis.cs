using Infragistics.Controls.Charts.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Controls.Charts
{
	/// <summary>
	/// Represents an x-axis where the values along the scale are DateTimes.
	/// </summary>
	public class TimeXAxis : TimeAxisBase, ITimeRangeSelectorAxis, ISortingAxis
	{
		private const string BreaksPropertyName = "Breaks";
		private TimeAxisBreakCollection _Breaks;
		private const string LabelFormatsPropertyName = "LabelFormats";
		private TimeAxisLabelFormatCollection _LabelFormats;
		private const string IntervalsPropertyName = "Intervals";
		private TimeAxisIntervalCollection _Intervals;

		/// <summary>
		/// Initializes a new instance of the TimeXAxis class.
		/// </summary>
		public TimeXAxis()
		{
			this.DefaultStyleKey = typeof( TimeXAxis );
			// Omission starts at zero so scaling divides by the full minimum-to-maximum span until
			// CalculateOmission runs.
			this.Omission = TimeSpan.Zero;
			// int.MinValue marks the cursor as off, so each GetScaledValue call scans the break
			// positions from the first entry.
			this.ScaledValueCursor = int.MinValue;

			this._Breaks = new TimeAxisBreakCollection();
			this.Breaks.CollectionChanged += new NotifyCollectionChangedEventHandler( this.HandleBreaksCollectionChanged );

			this._Intervals = new TimeAxisIntervalCollection();
			this.Intervals.CollectionChanged += new NotifyCollectionChangedEventHandler( this.HandleIntervalsCollectionChanged );

			this._LabelFormats = new TimeAxisLabelFormatCollection();
			this.LabelFormats.CollectionChanged += new NotifyCollectionChangedEventHandler( this.HandleLabelFormatsCollectionChanged );

			// VisibleRange stays zero until UpdateVisibleRange succeeds; label formatting returns
			// null and the interval falls back to one year while it is zero.
			this.VisibleRange = TimeSpan.Zero;
		}
		#region Scaling

		/// <summary>
		/// Returns the scaled screen coordinates for a corresponding unscaled value relative to the defined
		/// scaler.  This is useful for converting values between data and screen coordinates.
		/// </summary>
		/// <returns>
		/// A double representing the screen coordinates for the specified unscaled value.
		/// </returns>
		/// <param name="unscaledValue">The value to scale.</param>
		/// <param name="p">The scaler params to use when scaling the value.</param>
		public override double GetScaledValue( double unscaledValue, ScalerParams p )
		{
			// A default pair has a null Key, which later means no earlier break was passed and
			// scaling starts from ActualMinimumValue.
			KeyValuePair<TimeAxisBreak, double> lastSearchedBreak = default( KeyValuePair<TimeAxisBreak, double> );

			// With the cursor on, the scan resumes at the last break found. This assumes callers
			// pass values in ascending order.
			int startIndex = this.ScaledValueCursor != int.MinValue ? this.ScaledValueCursor : 0;
			int numValues = this.BreakPositions != null ? this.BreakPositions.Count : 0;

			int i;
			for ( i = startIndex; i < numValues; i++ )
			{
				TimeAxisBreak currentBreak = this.BreakPositions[ i ];
				// A value inside a break has no position on the axis, so NaN is returned and
				// nothing is plotted for it.
				if ( ( currentBreak.Start.Ticks <= unscaledValue ) && ( currentBreak.End.Ticks >= unscaledValue ) )
				{
					return double.NaN;
				}

				if ( currentBreak.End.Ticks <= unscaledValue )
				{
					lastSearchedBreak = new KeyValuePair<TimeAxisBreak, double>( currentBreak, this.BreakPositions[ currentBreak ] );
				}
				else
				{
					break;
				}
			}

			// Step back to the last break that was fully passed, so the next ascending value scans
			// it again rather than skipping it.
			if ( i > 0 )
			{
				i--;
			}

			if ( this.ScaledValueCursor != int.MinValue )
			{
				this.ScaledValueCursor = i;
			}

			double unscaledWindowPosition;
			DateTime minimumValue;

			if ( lastSearchedBreak.Key != null )
			{
				unscaledWindowPosition = lastSearchedBreak.Value;
				minimumValue = lastSearchedBreak.Key.End;
			}
			else
			{
				unscaledWindowPosition = 0;
				minimumValue = this.ActualMinimumValue;
			}

			// The offset is measured from the end of the last passed break, so time inside earlier
			// breaks is not counted.
			TimeSpan timeOffset = new DateTime( (long)unscaledValue ) - minimumValue;

			// The divisor is the shown span without the omitted time. Example: a 10-day range with
			// 2 days of breaks maps each day to 1/8 of the unit width.
			double scaled = (double)timeOffset.Ticks / (double)( this.ActualMaximumValue - this.ActualMinimumValue - this.Omission ).Ticks;
			// Add the break's own unit position, which already excludes earlier omissions, to get
			// a 0..1 position across the whole axis.
			scaled = ( unscaledWindowPosition + scaled );

			// apply the offset
			scaled -= p.WindowRect.Left;

			// calculate the units per pixel, as the inverse scale factor (assuming that the position is P01, always)
			scaled /= p.WindowRect.Width;

			double viewportMin = p.ViewportRect.Left;
			double viewportMax = p.ViewportRect.Right;
			double viewportWidth = p.ViewportRect.Width;

			// Outside Mode0, half a category is reserved at each end so the first and last points
			// sit in the middle of their slots.
			if ( this.CategoryMode != CategoryMode.Mode0 )
			{
				// we need to calculate how large the category size would be if we clamped
				double categorySize = this.GetCategorySize( p.WindowRect, p.ViewportRect, p.EffectiveViewportRect );

				viewportMin += categorySize / 2;
				viewportMax -= categorySize / 2;
				viewportWidth -= categorySize;
			}

			if ( this.IsInverted )
			{
				// When inverted, positions are measured leftward from the right edge of the
				// viewport.
				return viewportMax - viewportWidth * scaled;
			}

			return viewportMin + viewportWidth * scaled;
		}

		/// <summary>
		/// This function is called by the framework for each value in the IList<typeparamref name="double"/>, 
		/// and the result is put in the same place in the array where the original value is.
		/// </summary>
		/// <param name="unscaledValues">The collection of values to scale.  This will be replaced with the scaled values when the function returns.</param>
		/// <param name="startIndex">The index in the unscaledValues list where processing should begin.</param>
		/// <param name="count">The number of elements to process.</param>
		/// <param name="p">The scaler params to use when scaling the values.</param>
		public override void GetScaledValueList( IList<double> unscaledValues, int startIndex, int count, ScalerParams p )
		{
			// The cursor is on for the batch so each value resumes the break scan where the
			// previous one stopped. The list must be in ascending order.
			this.ScaledValueCursor = 0;
			// The loop stops at index count, not startIndex + count, so only a startIndex of zero
			// covers count elements.
			for ( int i = startIndex; i < count; i++ )
			{
				unscaledValues[ i ] = this.GetScaledValue( unscaledValues[ i ], p );
			}

			// Turn the cursor off again so single calls made later scan from the first break.
			this.ScaledValueCursor = int.MinValue;
		}

		/// <summary>
		/// Starts proceduring cursor, which fixes the point where to start searching for the value.
		/// </summary>
		protected override void StartCursor()
		{
			this.ScaledValueCursor = 0;
		}

		/// <summary>
		/// Resets cursor, so that whole collection will be searched.
		/// </summary>
		protected override void ResetCursor()
		{
			this.ScaledValueCursor = int.MinValue;
		}

		private int ScaledValueCursor
		{
			get;
			set;
		}

		/// <summary>
		/// Converts a value from its position on a scaled axis back into a DateTime.
		/// </summary>
		/// <param name="scaledValue">The scaled value.</param>
		/// <param name="p">The ScalerParams used to to unscale the value.</param>
		/// <returns>A double representing the original DateTime that would have been plotted at the given position.</returns>
		public override double GetUnscaledValue( double scaledValue, ScalerParams p )
		{
			double viewportMin = p.ViewportRect.Left;
			double viewportWidth = p.ViewportRect.Width;

			if ( this.CategoryMode != CategoryMode.Mode0 )
			{
				// we need to calculate how large the category size would be if we clamped
				double categorySize = this.GetCategorySize( p.WindowRect, p.ViewportRect, p.EffectiveViewportRect );

				viewportMin += categorySize / 2;
				viewportWidth -= categorySize;
			}

			// This is the inverse of the viewport mapping in GetScaledValue, using the same
			// half-category inset.
			double windowPosition = p.WindowRect.Left + p.WindowRect.Width * ( scaledValue - viewportMin ) / viewportWidth;

			if ( this.IsInverted )
			{
				// Inversion is undone within the window, the mirror of measuring from the right edge
				// when scaling.
				windowPosition = 2 * p.WindowRect.Left + p.WindowRect.Width - windowPosition;
			}


			// find the axis break
			KeyValuePair<TimeAxisBreak, double> lastSearchedBreak = default( KeyValuePair<TimeAxisBreak, double> );
			if ( this.BreakPositions != null )
			{
				foreach ( KeyValuePair<TimeAxisBreak, double> each in this.BreakPositions )
				{
					// Both comparisons hold only when the position equals the break position. A
					// break has no width on the axis, so its start is returned.
					if ( ( each.Value >= windowPosition ) && ( each.Value <= windowPosition ) )
					{
						// this is an exact match, so just return this right away
						return each.Key.Start.Ticks;
					}

					// Keep the break with the greatest position still left of the target. It is
					// the last break crossed before this point.
					if ( (each.Value < windowPosition ) && ( each.Value > lastSearchedBreak.Value ))
					{
						lastSearchedBreak = each;
					}
					
				}
			}

			double unscaledWindowPosition;
			DateTime minimumDate;
			if ( lastSearchedBreak.Key != null )
			{
				unscaledWindowPosition = lastSearchedBreak.Value;
				minimumDate = lastSearchedBreak.Key.End;
			}
			else
			{
				unscaledWindowPosition = 0;
				minimumDate = this.ActualMinimumValue;
			}

			// convert back the rest of the way
			double remainingWindowLength = windowPosition - unscaledWindowPosition;

			TimeSpan unscaledRange = this.ActualMaximumValue - this.ActualMinimumValue - this.Omission;
			// Scale the distance left after that break back to ticks using the span without
			// omissions, and add it to that break's end.
			double result = minimumDate.Ticks + remainingWindowLength * unscaledRange.Ticks;
			return result;
		}
		#endregion Scaling

		#region Public Properties

		#region Breaks

		/// <summary>
		/// Gets a collection of distinct regions to omit from display on the X axis.
		/// </summary>
		[XamSuppressWidgetMemberAttribute]
		public ObservableCollection<TimeAxisBreak> Breaks
		{
			get
			{
				return this._Breaks;
			}
		}
		#endregion

		#region LabelFormats

		/// <summary>
		/// Gets an ObservableCollection of TimeAxisLabelFormat objects. These objects will be used to format labels based on the current VisibleRange.
		/// </summary>
		[XamSuppressWidgetMemberAttribute]
		[TSSuppressWidgetMemberAttribute]
		public ObservableCollection<TimeAxisLabelFormat> LabelFormats
		{
			get
			{
				return this._LabelFormats;
			}
		}
		#endregion
		#endregion

		#region Internal Methods

		/// <summary>
		/// Called when a property on the axis is changed, and allows the axis an opporunity to react to the change.
		/// </summary>
		/// <param name="sender">The object on which the property changed.</param>
		/// <param name="propertyName">The name of the changed property.</param>
		/// <param name="oldValue">The previous value of the property.</param>
		/// <param name="newValue">The new value of the property.</param>
		protected override void PropertyUpdatedOverride( object sender,
														 string propertyName,
														 object oldValue,
														 object newValue )
		{
			base.PropertyUpdatedOverride( sender, propertyName, oldValue, newValue );

			// A new maximum changes which repeated breaks fall in range, so the omitted time is
			// summed again. New date data changes the typical gap between points.
			if ( propertyName == ActualMaximumValuePropertyName ||
				 propertyName == DateTimeColumnPropertyName )
			{
				if ( propertyName == ActualMaximumValuePropertyName )
				{
					this.CalculateOmission();
				}
				else
				{
					// infer the interval from inspection of the data
					this.InferredInterval = this.InferInterval();
				}
			}
		}

		/// <summary>
		/// Called when a property of the WindowRect has changed, allowing the axis the opportunity to react to it.
		/// </summary>
		/// <param name="oldRect">The previous value of the WindowRect.</param>
		/// <param name="newRect">The new value of the WindowRect.</param>
		protected override void WindowRectChangedOverride( Rect oldRect,
														   Rect newRect )
		{
			base.WindowRectChangedOverride( oldRect, newRect );

			// Break positions depend on the window, so they are rebuilt before the visible range,
			// which unscales through them.
			this.CalculateBreakPositions();
			this.UpdateVisibleRange();
		}

		/// <summary>
		/// Called when a property of the Viewport has changed, allowing the axis the opportunity to react to it.
		/// </summary>
		/// <param name="oldRect">The previous value of the Viewport.</param>
		/// <param name="newRect">The new value of the Viewport.</param>
		protected override void ViewportChangedOverride( Rect oldRect,
														 Rect newRect )
		{
			base.ViewportChangedOverride( oldRect, newRect );

			this.CalculateBreakPositions();
			this.UpdateVisibleRange();
		}

		/// <summary>
		/// Derived axes may override this method to perform additional actions when a range is updated.
		/// </summary>
		/// <returns>True if the range calculation should be considered a failure.</returns>
		internal override bool UpdateRangeOverride()
		{
			bool result = base.UpdateRangeOverride();
			// Break positions depend on ActualMinimumValue and ActualMaximumValue, so they are
			// rebuilt after every range update.
			this.CalculateBreakPositions();

			return result; // continue
		}
		#endregion

		#region Private Methods

		#region Breaks

		/// <summary>
		/// Gets the Omission.
		/// </summary>
		/// <value>The Omission.</value>
		[DontObfuscate]
		private TimeSpan Omission
		{
			get;
			set;
		}

		/// <summary>
		/// calculates the total amount of time omitted due to the defined axis breaks.
		/// </summary>
		private void CalculateOmission()
		{
			// Sum the time removed by all breaks, including each repetition, that overlap the
			// actual range. Overlapping breaks are counted twice.
			IEnumerable<TimeAxisBreak> breaks = this.UnrollRepeats( this.Breaks );

			TimeSpan sum = TimeSpan.Zero;
			foreach ( TimeAxisBreak each in breaks )
			{
				sum += each.End - each.Start;
			}

			this.Omission = sum;
		}

		private OrderedDictionary<TimeAxisBreak, double> BreakPositions
		{
			get;
			set;
		}

		/// <summary>
		/// Expands each break with a non-zero Interval into copies spaced Interval apart, up to
		/// ActualMaximumValue. Breaks that end before the minimum or start after the maximum are
		/// left out.
		/// </summary>
		private IEnumerable<TimeAxisBreak> UnrollRepeats( IEnumerable breaks )
		{
			// unroll the repeats up to the maximum value
			List<TimeAxisBreak> allBreaks = new List<TimeAxisBreak>();

			// quick shut-out
			if ( ( breaks == null ) || ( this.ActualMaximumValue == DateTime.MaxValue ) )
			{
				return allBreaks;
			}

			foreach ( TimeAxisBreak each in breaks )
			{
				if ( ( each.End >= this.ActualMinimumValue ) &&
					 ( each.Start <= this.ActualMaximumValue ) )
				{
					allBreaks.Add( each );
				}

				if ( each.Interval != TimeSpan.Zero )
				{
					// roll this one out!
					TimeSpan eachBreakRange = each.End - each.Start;
					DateTime eachBreakStart = each.Start + each.Interval;

					while ( eachBreakStart <= this.ActualMaximumValue )
					{
						DateTime eachBreakEnd = eachBreakStart + eachBreakRange;

						TimeAxisBreak eachNewBreak = new TimeAxisBreak()
						{
							Start = eachBreakStart,
							End = eachBreakEnd
						};

						if ( ( eachNewBreak.End >= this.ActualMinimumValue ) &&
							 ( eachNewBreak.Start <= this.ActualMaximumValue ) )
						{
							allBreaks.Add( eachNewBreak );
						}

						// make sure that we don't overflow DateTime, because that would just be silly
						if ( DateTime.MaxValue - each.Interval < eachNewBreak.Start )
						{
							break;
						}
						else
						{
							eachBreakStart = eachNewBreak.Start + each.Interval;
						}
					}
				}
			}

			return allBreaks;
		}

		/// <summary>
		/// Calculates the positions for the Breaks, so that they will be omitted from the projection of this axis.
		/// and the values will not be projected through them either.
		/// </summary>
		private void CalculateBreakPositions()
		{
			// Always replaced with a new dictionary, so readers get an empty one rather than null
			// once this has run.
			this.BreakPositions = new OrderedDictionary<TimeAxisBreak, double>();

			// quick shut-out
			if ( ( this.ActualMaximumValue == DateTime.MaxValue ) ||
				 ( this.Breaks == null ) ||
				 ( this.Breaks.Count == 0 ) ||
				 ( this.SeriesViewer == null ) )
			{
				return;
			}

			List<TimeAxisBreak> sortedBreaks = new List<TimeAxisBreak>( this.UnrollRepeats( this.Breaks ) );
			// Sorting by start is required: each break's position subtracts the omission of all
			// earlier breaks, and scaling relies on ascending order.
			sortedBreaks.Sort( ( a, b ) => a.Start < b.Start ? -1 : a.Start > b.Start ? 1 : 0 );

			Rect windowRect = this.SeriesViewer.ActualWindowRect;
			ScalerParams p = new ScalerParams( this.SeriesViewer.ActualWindowRect, this.SeriesViewer.ViewportRect, this.IsInverted, this.SeriesViewer.EffectiveViewport );

			TimeSpan realRange = this.ActualMaximumValue - this.ActualMinimumValue - this.Omission;
			double unscaledOffset = 0;

			foreach ( TimeAxisBreak eachBreak in sortedBreaks )
			{
				// Offsets are in units of the span without omissions. Example: for 8 days shown
				// and a break starting on day 4, the offset is 0.5.
				double breakOffsetStart = (double)( ( eachBreak.Start - this.ActualMinimumValue ).Ticks ) / (double)realRange.Ticks;
				double breakOffsetEnd = (double)( ( eachBreak.End - this.ActualMinimumValue ).Ticks ) / (double)realRange.Ticks;

				// if the break is entirely outside the current range, we don't want to add it
				if ( ( breakOffsetEnd < 0 ) || ( breakOffsetStart - unscaledOffset > 1 ) )
				{
					continue;
				}

				// The stored position is the start offset minus the time already removed by
				// earlier breaks.
				this.BreakPositions.Add( eachBreak, breakOffsetStart - unscaledOffset );
				unscaledOffset += breakOffsetEnd - breakOffsetStart;
			}
		}
		#endregion

		#region Label Formatting

		/// <summary>
		/// Gets the label as a formatted value if that value is a DateTime based on the current LabelFormats and VisibleRange.
		/// </summary>
		/// <param name="dataItem">The value for which the label should be created.</param>
		/// <returns>The new value of the Label property.</returns>
		protected internal override object GetLabel( object dataItem )
		{
			// if this is not a DateTime, let the base method handle the behavior.
			if ( !( dataItem is DateTime ) )
			{
				return base.GetLabel( dataItem );
			}

			object result = GetLabel( (DateTime)dataItem, this.VisibleRange, this.LabelFormats );

			if ( result != null )
			{
				return result;
			}

			return base.GetLabel( dataItem );
		}

		internal static object GetLabel( DateTime time, TimeSpan visibleRange, IList<TimeAxisLabelFormat> labelFormats )
		{
			TimeAxisLabelFormat match = null;

			// A zero VisibleRange means the range is not known yet. Null makes the caller fall
			// back to base labelling.
			if ( visibleRange == TimeSpan.Zero )
			{
				return null;
			}

			string format;
			if ( ( labelFormats == null ) || ( labelFormats.Count == 0 ) )
			{
				format = TimeXAxis.GetAutoFormat( visibleRange );
			}
			else
			{
				// Pick the format with the largest Range that does not exceed the visible range.
				// If every Range is larger, return null so the caller uses base formatting.
				foreach ( TimeAxisLabelFormat each in labelFormats )
				{
					if ( each.Range > visibleRange )
					{
						continue;
					}

					if ( ( match == null ) || ( each.Range > match.Range ) )
					{
						match = each;
					}
				}

				if ( match == null )
				{
					return null;
				}

				format = match.Format;
			}

			return time.ToString( format );
		}
		#endregion

		#region Label Positions

		/// <summary>
		/// Gets a value specifying whether this axis has TimeAxisIntervals applied.
		/// </summary>
		internal protected override bool HasUserInterval
		{
			get
			{
				return base.HasUserInterval ||
					   ( ( this.Intervals != null ) &&
						( this.Intervals.Count > 0 ) );
			}

			set
			{
				base.HasUserInterval = value;
			}
		}

		#region Intervals

		/// <summary>
		/// Gets an ObservableCollection of TimeAxisInterval objects. These objects will be used to choose an interval based on which is closest to the visible range.
		/// </summary>
		[XamSuppressWidgetMemberAttribute]
		[TSSuppressWidgetMemberAttribute]
		public ObservableCollection<TimeAxisInterval> Intervals
		{
			get
			{
				return this._Intervals;
			}
		}
		#endregion

		private string GetAutoFormat()
		{
			return GetAutoFormat( this.VisibleRange );
		}

		internal static string GetAutoFormat( TimeSpan visibleRange )
		{
			// Duration makes a negative span positive, so a reversed range chooses formats by its
			// size.
			visibleRange = visibleRange.Duration();
			TimeSpan fiveYears = new TimeSpan( 365 * 5, 0, 0, 0 );
			TimeSpan oneyear = new TimeSpan( 365, 0, 0, 0 );
			TimeSpan aday = new TimeSpan( 1, 0, 0, 0 );
			TimeSpan fourdays = new TimeSpan( 4, 0, 0, 0 );
			TimeSpan tenminutes = new TimeSpan( 0, 10, 0 );

			if ( visibleRange > fiveYears )
			{
				return "yyyy";
			}

			if ( visibleRange > oneyear )
			{
				return "MMM yyyy";
			}

			if ( visibleRange > fourdays )
			{
				return "MMM dd";
			}

			if ( visibleRange > aday )
			{
				// "hh" is the 12-hour clock, so "tt" adds AM or PM. The "hh:mm" formats below have
				// no AM or PM.
				return "MMM dd hh:mmtt";
			}

			if ( visibleRange > tenminutes )
			{
				return "hh:mm";
			}

			return "hh:mm:ss";
		}

		private TimeAxisInterval GetAutoInterval()
		{
			TimeSpan range = this.VisibleRange;
			if ( range == TimeSpan.Zero )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Years,
					Interval = 1
				};
			}

			// Thresholds are checked from largest to smallest, so the first match is the largest
			// band the range reaches. Months count as 30 days and years as 365.
			if ( range >= TimeSpan.FromDays( 365 * 100 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Years,
					Interval = 10
				};
			}

			if ( range >= TimeSpan.FromDays( 365 * 5 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Years,
					Interval = 1
				};
			}

			if ( range >= TimeSpan.FromDays( 365 * 2 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Months,
					Interval = 3
				};
			}

			if ( range >= TimeSpan.FromDays( 30 * 5 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Months,
					Interval = 1
				};
			}

			if ( range >= TimeSpan.FromDays( 30 * 2 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Days,
					Interval = 10
				};
			}

			if ( range >= TimeSpan.FromDays( 30 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Days,
					Interval = 5
				};
			}

			if ( range >= TimeSpan.FromDays( 20 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Days,
					Interval = 2
				};
			}

			if ( range >= TimeSpan.FromDays( 4 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Days,
					Interval = 1
				};
			}

			if ( range >= TimeSpan.FromDays( 1 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Hours,
					Interval = 12
				};
			}

			if ( range >= TimeSpan.FromHours( 6 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Hours,
					Interval = 1
				};
			}

			if ( range >= TimeSpan.FromMinutes( 30 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Minutes,
					Interval = 5
				};
			}

			if ( range >= TimeSpan.FromMinutes( 10 ) )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Minutes,
					Interval = 2
				};
			}

			return new TimeAxisInterval()
			{
				IntervalType = TimeAxisIntervalType.Seconds,
				Interval = 30
			};
		}

		private TimeAxisInterval GetInterval()
		{
			// With no Intervals, automatic spacing is used. If no Interval's Range fits within the
			// visible range, it also falls back to automatic spacing.
			if ( ( this.Intervals == null ) || ( this.Intervals.Count == 0 ) )
			{
				return this.GetAutoInterval();
			}

			TimeSpan range = this.VisibleRange;
			if ( range == TimeSpan.Zero )
			{
				return new TimeAxisInterval()
				{
					IntervalType = TimeAxisIntervalType.Years,
					Interval = 1
				};
			}

			TimeAxisInterval match = null;
			foreach ( TimeAxisInterval each in this.Intervals )
			{
				if ( each.Range > range )
				{
					continue;
				}

				if ( ( match == null ) || ( each.Range > match.Range ) )
				{
					match = each;
				}
			}

			if ( match != null )
			{
				return match;
			}

			return this.GetAutoInterval();
		}

		/// <summary>
		/// Performs the same functionality as the Measure portion of a panel's MeasureOverride and ArrangeOverride.
		/// Derived classes can override this method to fully control the layout process.
		/// In this method, the axis position itself, relative axes and anything that depends on the final ScalerParams
		/// should be refreshed.
		/// </summary>
		/// <param name="animate">True if the changes should be animated, otherwise false.</param>
		protected override void RenderAxisOverride( bool animate )
		{
			base.RenderAxisOverride( animate );

			Rect windowRect = this.SeriesViewer != null ? this.SeriesViewer.ActualWindowRect : Rect.Empty;
			Rect viewportRect = !windowRect.IsEmpty ? this.ViewportRect : Rect.Empty;

			Rect effectiveViewportRect = this.GetCurrentEffectiveViewport();
			Rect contentViewport = this.GetContentViewport();

			ScalerParams p = new ScalerParams( windowRect, viewportRect, this.IsInverted, effectiveViewportRect );

			// With no data and no explicit bounds there is nothing to place, so nothing is drawn.
			if ( ( this.DateTimeColumn == null ) &&
				 !this.MaximumValueIsSet() &&
				 !this.MinimumValueIsSet() )
			{
				return;
			}

			if ( !windowRect.IsEmpty &&
				 !viewportRect.IsEmpty )
			{
				// there should only be one opposite axis
				double crossing = viewportRect.Bottom;
				// The crossing value is given relative to the viewport top, which is the
				// coordinate the label panel uses.
				double actualCrossingValue = crossing - viewportRect.Top;

				if ( ( CrossingAxis != null ) &&
					 ( CrossingAxis is NumericYAxis ) )
				{
					// clamp the crossing value to within the category range
					this.ScaleCrossingValue( out crossing,
											 out actualCrossingValue,
											 windowRect,
											 viewportRect,
											 effectiveViewportRect,
											 viewportRect.Top,
											 viewportRect.Bottom );
				}

				// make sure that the crossing is non-NaN.  this may happen when clamping leaves us outside the range
				if ( double.IsNaN( crossing ) )
				{
					crossing = 0;
				}

				AxisRenderingContext view = this.View;
				this.HorizontalLine( view.GetAxisLinesGeometry(), crossing, viewportRect, view.GetAxisLinesPathInfo(), true );
				this.LabelPanel.CrossingValue = actualCrossingValue;

				int maximumValue = (int)Math.Ceiling( contentViewport.Right );
				int minimumValue = (int)Math.Floor( contentViewport.Left );

				// plot the strips
				//
				// get the stripping geometry so we can attach horizontal strips
				GeometryCollection stripsGeometry = view.GetStripsGeometry();

				// get the rendering info for the major lines
				PathRenderingInfo info = view.GetMajorLinesPathInfo();

				// get the geometry for the major lines
				GeometryCollection majorLinesGeometry = view.GetMajorLinesGeometry();

				// make sure we have the most updated info
				this.UpdateVisibleRange();

				List<DateTime> majorValues = new List<DateTime>( this.MajorValues() );
				List<double> scaledValues = new List<double>();
				for ( int i = 0; i < majorValues.Count; i++ )
				{
					scaledValues.Add( majorValues[ i ].Ticks );
				}

				// Major values are ascending, so the batch call can use the break cursor.
				this.GetScaledValueList( scaledValues, 0, scaledValues.Count, p );

				for ( int i = 0; i < majorValues.Count; i++ )
				{
					DateTime eachMajorValue = majorValues[ i ];
					double eachScaledValue = scaledValues[ i ];
					int roundedValue = (int)Math.Round( eachScaledValue );

					// is this within the displayable bounds? only worry about the right side here
					if ( roundedValue <= maximumValue )
					{
						// Strips are drawn on even ticks only, each reaching to the next tick or
						// the content edge. This gives alternating bands.
						if ( i % 2 == 0 )
						{
							double otherPosition = ( i < scaledValues.Count - 1 ) ? scaledValues[ i + 1 ] : contentViewport.Right;
							this.VerticalStrip( stripsGeometry, eachScaledValue, otherPosition, viewportRect );
						}

						// plot the major line
						this.VerticalLine( majorLinesGeometry, eachScaledValue, viewportRect, info, false );
						this.MajorLinePositions.Add( eachScaledValue );
					}

					// is this in bounds?
					if ( ( roundedValue >= minimumValue ) &&
						 ( roundedValue <= maximumValue ) )
					{
						// add that it's visible
						object eachLabel = this.GetLabel( eachMajorValue );
						if ( eachLabel != null )
						{
							this.LabelDataContext.Add( eachLabel );

							// add the label position
							this.LabelPositions.Add( new LabelPosition( eachScaledValue ) );
						}
					}
				}
			}

			// manually invalidate panels of axes who may have labels inside
			if ( ( LabelSettings == null ) || ( LabelSettings.Visibility == System.Windows.Visibility.Visible ) )
			{
				if ( ( CrossingAxis != null ) && ( LabelSettings != null ) )
				{
					if ( LabelSettings.Location == AxisLabelsLocation.InsideTop ||
						 LabelSettings.Location == AxisLabelsLocation.InsideBottom )
					{
						this.SeriesViewer.InvalidatePanels();
					}
				}
			}

			// update the label panel
			this.LabelPanel.LabelDataContext = this.LabelDataContext;
			this.LabelPanel.LabelPositions = this.LabelPositions;

			this.RenderLabels();
		}

		private IEnumerable<DateTime> MajorValues()
		{
			// quick shut-out
			Rect windowRect = this.SeriesViewer != null ? this.SeriesViewer.ActualWindowRect : Rect.Empty;
			Rect viewportRect = !windowRect.IsEmpty ? this.ViewportRect : Rect.Empty;

			Rect effectiveViewportRect = this.GetCurrentEffectiveViewport();
			Rect contentViewport = this.GetContentViewport();

			ScalerParams p = new ScalerParams( windowRect, viewportRect, this.IsInverted, effectiveViewportRect );

			TimeAxisInterval interval = this.GetInterval();
			DateTime startTime = this.VisibleMinimum;

			// With an explicit minimum, ticks start exactly there. Otherwise the start moves
			// forward to the next month, day or hour boundary so ticks fall on round times.
			if ( !this.MinimumValueIsSet() &&
				 ( interval != null ) )
			{
				if ( ( interval.IntervalType == TimeAxisIntervalType.Months ) &&
					 ( startTime.Day != 1 ) )
				{
					// this is when someone clears the MinimumValue and has a range of months
					// we want to make sure that the start time is not in the middle of a month
					startTime = startTime.AddMonths( 1 );
					startTime = new DateTime( startTime.Year, startTime.Month, 1 );
				}
				else if ( ( interval.IntervalType == TimeAxisIntervalType.Days ) &&
						  ( startTime.TimeOfDay != TimeSpan.Zero ) )
				{
					startTime = startTime.AddDays( 1 );
					startTime = new DateTime( startTime.Year, startTime.Month, startTime.Day );
				}
				else if ( ( interval.IntervalType == TimeAxisIntervalType.Hours ) &&
						  ( startTime.Minute != 0 ) )
				{
					startTime = startTime.AddHours( 1 );
					startTime = new DateTime( startTime.Year, startTime.Month, startTime.Day, startTime.Hour, 0, 0, 0 );
				}
			}

			List<DateTime> result = new List<DateTime>();
			int iterations = 0;
			// An Interval of zero would never move forward, so no ticks are returned.
			if ( interval.Interval == 0 )
			{
				return result;
			}

			while ( ( startTime <= this.VisibleMaximum ) &&
					( iterations++ < 10000 ) )
			{
				// get the containing break for this time, if there is one
				KeyValuePair<TimeAxisBreak, double> containingBreak = this.GetContainingBreak( startTime );
				DateTime addedTime = startTime;

				// A tick that falls inside a break moves to the first interval time after the
				// break ends.
				if ( containingBreak.Key != null )
				{
					addedTime = interval.NextTime( containingBreak.Key.End );
				}

				result.Add( addedTime );
				// Step forward until the next tick is past the one just added. This is needed when
				// a break pushed the added tick ahead.
				while ( startTime <= addedTime )
				{
					startTime = interval.AddTo( startTime );
				}
			}

			return result;
		}

		private KeyValuePair<TimeAxisBreak, double> GetContainingBreak( DateTime time )
		{
			if ( this.BreakPositions == null )
			{
				return default( KeyValuePair<TimeAxisBreak, double> );
			}

			foreach ( KeyValuePair<TimeAxisBreak, double> each in this.BreakPositions )
			{
				if ( ( each.Key.Start <= time ) && ( each.Key.End >= time ) )
				{
					return each;
				}
			}

			return default( KeyValuePair<TimeAxisBreak, double> );
		}

		private TimeSpan VisibleRange
		{
			get;
			set;
		}

		private DateTime _VisibleMinimum
			= DateTime.MaxValue;

		internal DateTime VisibleMinimum
		{
			get
			{
				return this._VisibleMinimum;
			}

			private set
			{
				this._VisibleMinimum = value;
			}
		}

		private DateTime _VisibleMaximum
			= DateTime.MinValue;

		internal DateTime VisibleMaximum
		{
			get
			{
				return this._VisibleMaximum;
			}

			private set
			{
				this._VisibleMaximum = value;
			}
		}

		/// <summary>
		/// Called when the current visible range on the axis may have changed and may need to be updated.
		/// </summary>
		protected override void UpdateVisibleRange()
		{
			base.UpdateVisibleRange();

			if ( ( this.SeriesViewer == null ) ||
				 !this.SeriesViewer.ViewportRect.IsPlottable() )
			{
				return;
			}

			ScalerParams p = new ScalerParams( this.SeriesViewer.ActualWindowRect, this.SeriesViewer.ViewportRect, this.IsInverted, this.SeriesViewer.EffectiveViewport );

			double viewportMin = this.SeriesViewer.ViewportRect.Left;
			double viewportMax = this.SeriesViewer.ViewportRect.Right;

			long unscaledMin;
			long unscaledMax;
			if ( this.CategoryMode != CategoryMode.Mode0 )
			{
				// we need to calculate how large the category size would be if we clamped
				double categorySize = this.GetCategorySize( p.WindowRect, p.ViewportRect, p.EffectiveViewportRect );

				viewportMin += categorySize / 2;
				viewportMax -= categorySize / 2;
			}

			// The visible bounds are found by unscaling the inset viewport edges, so omitted time
			// in breaks is accounted for.
			unscaledMin = (long)this.GetUnscaledValue( viewportMin, p );
			unscaledMax = (long)this.GetUnscaledValue( viewportMax, p );

			// Negative ticks cannot form a DateTime, so the range is marked unknown (zero)
			// instead.
			if ( ( unscaledMin < 0 ) || ( unscaledMax < 0 ) )
			{
				this.VisibleRange = TimeSpan.Zero;
				return;
			}

			// Clamp so the DateTime constructor does not throw when the window reaches past the
			// last possible date.
			unscaledMin = Math.Min( DateTime.MaxValue.Ticks, unscaledMin );
			unscaledMax = Math.Min( DateTime.MaxValue.Ticks, unscaledMax );

			// Min and Max keep the bounds ordered when the axis is inverted.
			this.VisibleMinimum = new DateTime( Math.Min( unscaledMin, unscaledMax ) );
			this.VisibleMaximum = new DateTime( Math.Max( unscaledMin, unscaledMax ) );

			this.VisibleRange = this.VisibleMaximum - this.VisibleMinimum;
		}
		#endregion

		#region Offset
		/// <summary>
		/// Gets the offset for the axis.
		/// </summary>
		/// <param name="windowRect">The ElementWindowRect.</param>
		/// <param name="viewportRect">The ElementViewportRect.</param>
		/// <param name="effectiveViewportRect">The EffectiveViewportRect.</param>
		/// <param name="seriesIndex">The index of the series.</param>
		/// <param name="categoryMode">The category mode.</param>
		/// <returns>The offset.</returns>
		internal protected override double GetOffset( Rect windowRect, Rect viewportRect, Rect effectiveViewportRect, int seriesIndex, int categoryMode )
		{
			return 0.0;
		}
		#endregion

		#region DateTime Indices
		/// <summary>
		/// Gets a valid index to the DateTimeColumn closest to the given unscaled value, but not guaranteed to be exactly 
		/// the closest index.
		/// </summary>
		/// <returns>Index to the real DateTimeColumn.</returns>
		/// <param name="unscaledValue">The unscaled value.</param>
		public override int GetIndexClosestToUnscaledValue( double unscaledValue )
		{
			// Without breaks, positions are linear in time, so the base lookup is enough.
			if ( ( Breaks == null ) || ( Breaks.Count == 0 ) )
			{
				return base.GetIndexClosestToUnscaledValue( unscaledValue );
			}

			ISortingAxis sortingAxis = this;
			if ( sortingAxis.SortedIndices == null )
			{
				return -1;
			}

			SortedListView<DateTime> view = new SortedListView<DateTime>( DateTimeColumn, sortingAxis.SortedIndices );

			if ( ( unscaledValue < DateTime.MinValue.Ticks ) ||
				 ( unscaledValue > DateTime.MaxValue.Ticks ) )
			{
				return -1;
			}

			DateTime dateTime = new DateTime( (long)unscaledValue );
			int index = GetSearchResult<DateTime>( dateTime, view );
			// Clamp the search result into the valid index range before using it to read the view.
			index = Math.Max( 0, Math.Min( sortingAxis.SortedIndices.Count - 1, index ) );

			int previousIdx;
			int nextIdx;
			if ( view[ index ] < dateTime )
			{
				previousIdx = index;
				nextIdx = previousIdx + 1;
			}
			else
			{
				nextIdx = index;
				previousIdx = index - 1;
			}

			if ( previousIdx < 0 )
			{
			    return SortedDateTimeIndices[ nextIdx ];
			}

			if ( nextIdx >= sortingAxis.SortedIndices.Count )
			{
				return SortedDateTimeIndices[ previousIdx ];
			}

			DateTime previousDate = view[ previousIdx ];
			DateTime nextDate = view[ nextIdx ];

			// This is inefficient because it loops from 0 to the index of the data item, for each item,
			// resulting in O(n^2) calculation. Can't find a good way to mitigate that when there are Breaks though.
			ScalerParams p = new ScalerParams( this.SeriesViewer.WindowRect, this.ViewportRect, this.IsInverted, this.SeriesViewer.EffectiveViewport );
			// The three values are ascending only when unscaledValue lies between the two dates,
			// and the cursor assumes that order.
			StartCursor();
			double previousScaledValue = GetScaledValue( previousDate.Ticks, p );
			double unscaledScaled = GetScaledValue( unscaledValue, p );
			double nextScaledValue = GetScaledValue( nextDate.Ticks, p );
			ResetCursor();

			// Return the value which is closest to the unscaled value passed in.
			if ( Math.Abs( previousScaledValue - unscaledScaled ) < Math.Abs( nextScaledValue - unscaledScaled ) )
			{
				return SortedDateTimeIndices[ previousIdx ];
			}

			return SortedDateTimeIndices[ nextIdx ];
		}
        #endregion

		#region Event Handlers
		private void HandleBreaksCollectionChanged( object sender,
													NotifyCollectionChangedEventArgs e )
		{
			// Omission must be summed before break positions are rebuilt, because positions divide
			// by the span without omissions.
			this.CalculateOmission();
			this.CalculateBreakPositions();

			if ( this.LabelPanel != null )
			{
				// Breaks make ticks unevenly spaced, and the label panel needs to know that when
				// laying out labels.
				this.LabelPanel.AreLabelsUnevenlySpaced = this.Breaks.Count > 0;
			}

			this.RenderAxis( false );

			// Series are drawn again because breaks change where every point lands.
			foreach ( Series each in this.DirectSeries() )
			{
				each.RenderSeries( false );
			}
		}

		private void HandleLabelFormatsCollectionChanged( object sender,
														  NotifyCollectionChangedEventArgs e )
		{
			this.RenderAxis( false );
		}

		private void HandleIntervalsCollectionChanged( object sender,
													   NotifyCollectionChangedEventArgs e )
		{
			this.RenderAxis( false );
		}
		#endregion
		#endregion

		#region Overrides
		/// <summary>
		/// Gets value indicating if axis is category axis with DateTime category values.
		/// </summary>
		/// <value>Value indicating if axis is category axis with DateTime category values.</value>
		public override bool IsCategoryDateTime
		{
			get
			{
				return false;
			}
		}
		#endregion

		#region ITimeRangeSelectorAxis Members

		DateTime ITimeRangeSelectorAxis.ActualMinimumValue
		{
			get
			{
				return this.ActualMinimumValue;
			}
		}

		DateTime ITimeRangeSelectorAxis.ActualMaximumValue
		{
			get
			{
				return this.ActualMaximumValue;
			}
		}

		DateTime ITimeRangeSelectorAxis.VisibleMinimum
		{
			get
			{
				return this.VisibleMinimum;
			}
		}

		DateTime ITimeRangeSelectorAxis.VisibleMaximum
		{
			get
			{
				return this.VisibleMaximum;
			}
		}

		Rect ITimeRangeSelectorAxis.GetWindowRectForSelection( DateTime selectionStart, DateTime selectionEnd )
		{
			// The selection is mapped linearly over the full range. Breaks are not taken out.
			TimeSpan maxRange = this.ActualMaximumValue - this.ActualMinimumValue;
			double left = ( selectionStart - this.ActualMinimumValue ).TotalMilliseconds / maxRange.TotalMilliseconds;
			double r = 1.0 - ( ( this.ActualMaximumValue - selectionEnd ).TotalMilliseconds / maxRange.TotalMilliseconds );
			r = Math.Min( 1, r );
			return new Rect( left, double.NaN, Math.Max( 0, r - left ), double.NaN );
		}
		#endregion

		#region Category Scaler Overrides
		internal override double GetCategorySize( Rect windowRect, Rect viewportRect, Rect effectiveViewportRect )
		{
			if ( this.VisibleRange != TimeSpan.Zero )
			{
				// count the number of intervals in the range
				TimeSpan visibleUnitRange = TimeSpan.FromTicks( (long)( this.VisibleRange.Ticks * ( windowRect.Width / ( this.SeriesViewer != null ? this.SeriesViewer.ActualWindowRect.Width : 1 ) ) ) );

				double intervalCount = (double)visibleUnitRange.Ticks / (double)this.InferredInterval.Ticks;

				// One more slot than there are intervals, with at most a quarter of the width per
				// category. If InferredInterval is zero, the count is infinite and the size is 0.
				return Math.Min( viewportRect.Width / 4, viewportRect.Width / ( intervalCount + 1 ) );
			}

			return base.GetCategorySize( windowRect, viewportRect, effectiveViewportRect );
		}

		/// <summary>
		/// Attempts to infer the interval in the data, used when auto sizing categories
		/// </summary>
		private TimeSpan InferredInterval
		{
			get;
			set;
		}

		private TimeSpan InferInterval()
		{
			if ( ( this.DateTimeColumn == null ) ||
				 ( this.DateTimeColumn.Count < 2 ) ||
				 ( this.SortedDateTimeIndices == null ) )
			{
				return TimeSpan.Zero;
			}

			// Only the first five sorted points are sampled, using the gaps between neighbouring
			// points.
			int samples = Math.Min( 5, this.DateTimeColumn.Count );

			DateTime previous = this.DateTimeColumn[ this.SortedDateTimeIndices[ 0 ] ];
			Dictionary<TimeSpan, int> sums = new Dictionary<TimeSpan, int>();

			int bestCount = 0;
			TimeSpan bestRange = TimeSpan.Zero;
			for ( int i = 1; i < samples; i++ )
			{
				DateTime current = this.DateTimeColumn[ this.SortedDateTimeIndices[ i ] ];
				TimeSpan range = current - previous;

				if ( !sums.ContainsKey( range ) )
				{
					sums.Add( range, 0 );
				}

				sums[ range ] = sums[ range ] + 1;

				// A gap wins only when its count goes above the best so far, so the first gap to
				// reach a count keeps ties.
				if ( sums[ range ] > bestCount )
				{
					bestCount = sums[ range ];
					bestRange = range;
				}

				previous = current;
			}

			return bestRange;
		}

		protected override void PopulateSortedIndices()
		{
			base.PopulateSortedIndices();
			// Sorted indices have changed, so the interval is inferred again from the new order.
			this.InferredInterval = this.InferInterval();
		}
		#endregion
	}
}
