using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows;
using ig = Infragistics;

namespace Infragistics.Controls.Charts
{
	/// <summary>
	/// Represents a categorical horizontal axis where data is ordered by date and time.
	/// </summary>
	[System.Runtime.CompilerServices.TSWidgetIncludeDependsAttribute("Infragistics.FastItemDateTimeColumn")]
	public class OrdinalTimeXAxis : CategoryXAxis, ITimeRangeSelectorAxis
	{
		#region Member Variables
		private const string DateTimeMemberPathPropertyName = "DateTimeMemberPath";
		private string _DateTimeMemberPath;
		private ig.IFastItemColumn<DateTime> dateTimeColumn;
		internal const string DateTimeColumnPropertyName = "DateTimeColumn";
		private const string LabelFormatsPropertyName = "LabelFormats";
		private TimeAxisLabelFormatCollection _LabelFormats;
		/// <summary>
		/// Minimum starts above maximum, an inverted range, until values are taken from the date
		/// column or reset to the full DateTime span.
		/// </summary>
		private DateTime _ActualMinimumValue = DateTime.MaxValue;
		private DateTime _ActualMaximumValue = DateTime.MinValue;
		private DateTime _VisibleMinimum = DateTime.MaxValue;
		private DateTime _VisibleMaximum = DateTime.MinValue;
		#endregion //Member Variables

		#region Constructor
		/// <summary>
		/// Instantiates an instance of OrdinalTimeXAxis.
		/// </summary>
		public OrdinalTimeXAxis()
		{
			this._LabelFormats = new TimeAxisLabelFormatCollection();
			this.LabelFormats.CollectionChanged += new NotifyCollectionChangedEventHandler(HandleLabelFormatsCollectionChanged);
		}
		#endregion Constructor

		#region Base class overrides

		#region PropertyUpdatedOverride
		/// <summary>
		/// Called when a property has been updated. You can override this method to perform any work before and after the base class performs its own work.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyName">Name of the changed property.</param>
		/// <param name="oldValue">Old value of the changed property.</param>
		/// <param name="newValue">New value of the changed property.</param>
		protected override void PropertyUpdatedOverride(Object sender, string propertyName, Object oldValue, Object newValue)
		{
			base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);

			switch (propertyName)
			{
				case FastItemsSourcePropertyName:
					// Remove the old DateTime column from the old FastItemsSource.
					var oldFastItemsSource = oldValue as ig.IFastItemsSource;
					if (oldFastItemsSource != null)
					{
						// Deregister before clearing; setting DateTimeColumn raises a property
						// change, and that recomputes the actual range.
						oldFastItemsSource.DeregisterColumn(this.DateTimeColumn);
						this.DateTimeColumn = null;
					}
					// (if there is a new FastItemsSource, add a DateTime column to it).
					if (this.FastItemsSource != null)
					{
						// Add a new date time column to the new FastItemsSource.
						this.DateTimeColumn = TimeAxisBase.RegisterDateTimeColumn(this.DateTimeMemberPath, this);
					}
					break;

				case DateTimeMemberPathPropertyName:
					if (this.FastItemsSource != null)
					{
						// Remove the old DateTime column from the FastItemsSource based on the old DateTimeMemberPath.
						this.FastItemsSource.DeregisterColumn(this.DateTimeColumn);
						// Add the DateTime column to the FastItemsSource using the new DateTimeMemberPath.
						this.DateTimeColumn = TimeAxisBase.RegisterDateTimeColumn(this.DateTimeMemberPath, this);
					}
					break;

				case DateTimeColumnPropertyName:
					// Any column swap, including to null, recomputes the range, so an empty or
					// missing column resets it to the full DateTime span.
					UpdateActualRange();
					break;
			}
		}
		#endregion //PropertyUpdatedOverride

		#region ActualMinimumValue

		/// <summary>
		/// Gets the earliest visible value of the axis.
		/// </summary>
		internal DateTime ActualMinimumValue
		{
			get
			{
				return this._ActualMinimumValue;
			}
			set
			{
				this._ActualMinimumValue = value;
			}
		}

		#endregion ActualMinimumValue

		#region ActualMaximumValue

		/// <summary>
		/// Gets the latest visible value of the axis.
		/// </summary>
		internal DateTime ActualMaximumValue
		{
			get
			{
				return this._ActualMaximumValue;
			}
			set
			{
				this._ActualMaximumValue = value;
			}
		}

		#endregion ActualMaximumValue

		#region VisibleMinimum
		internal DateTime VisibleMinimum
		{
			get
			{
				return this._VisibleMinimum;
			}
			set
			{
				this._VisibleMinimum = value;
			}
		}
		#endregion // VisibleMinimum

		#region VisibleMaximum
		internal DateTime VisibleMaximum
		{
			get
			{
				return this._VisibleMaximum;
			}
			set
			{
				this._VisibleMaximum = value;
			}
		}
		#endregion // VisibleMaximum

		#region OnFastItemsSourceEvent

		/// <summary>
		/// Called when a change in the underlying data binding occurs. This method will be called first by XamDataChart and then will invoke XamDataChart.RefreshSeriesData if needed.
		/// </summary>
		/// <param name="e"><see cref="FastItemsSourceEventArgs"/> instance that describes the event that occurred.</param>
		protected override void OnFastItemsSourceEvent(ig.FastItemsSourceEventArgs e)
		{
			base.OnFastItemsSourceEvent(e);

			UpdateActualRange();
		}

		#endregion OnFastItemsSourceEvent

		#endregion //Base class overrides

		#region Methods

		#region UpdateActualRange
		/// <summary>
		/// Takes the first and last column entries as minimum and maximum, so the column is
		/// expected to be in ascending date order.
		/// </summary>
		private void UpdateActualRange()
		{
			// If there is no DateTime data.
			if ((this.DateTimeColumn == null || this.DateTimeColumn.Count == 0))
			{
				// Reset the DateTimes to the full range.
				this.ActualMinimumValue = DateTime.MinValue;
				this.ActualMaximumValue = DateTime.MaxValue;
				return;
			}
			// If the min and max DateTimes do not currently equal the first and last DateTimes.
			if (ActualMinimumValue != DateTimeColumn[0] || 
				ActualMaximumValue != DateTimeColumn[this.DateTimeColumn.Count - 1])
			{
				// Cache the old values.
				DateTime oldMinimum = this.ActualMinimumValue;
				DateTime oldMaximum = this.ActualMaximumValue;

				// Update the mix and max values.
				this.ActualMinimumValue = this.DateTimeColumn[0];
				this.ActualMaximumValue = this.DateTimeColumn[this.DateTimeColumn.Count - 1];

				// The visible range is updated before the event is raised, so handlers already see
				// the new visible bounds.
				UpdateVisibleRange();

				// if the min and max values have changed.
				if (this.ActualRangeChanged != null)
				{
					// Raise the event for the min and max values.
					this.ActualRangeChanged(this, new AxisRangeChangedEventArgs(
						oldMinimum.Ticks, this.ActualMinimumValue.Ticks, oldMaximum.Ticks, this.ActualMaximumValue.Ticks));
				}
			}
		}
		#endregion // UpdateActualRange

		#region UpdateVisibleRange
		private void UpdateVisibleRange()
		{
			// Without a viewer there is no window to map, so the visible range is the whole actual
			// range.
			if (DateTimeColumn == null || DateTimeColumn.Count == 0 || this.SeriesViewer == null)
			{
				this.VisibleMinimum = ActualMinimumValue;
				this.VisibleMaximum = ActualMaximumValue;
			}
			else
			{
				ScalerParams scalerParams = new ScalerParams(this.SeriesViewer.WindowRect, this.ViewportRect, this.IsInverted);
				// Pixel edges map to fractional category indexes; Ceiling takes the first whole
				// index at or past the edge, e.g. 2.3 gives 3.
				var visibleMinIndex = (int)Math.Ceiling(this.GetUnscaledValue(this.ViewportRect.Left, scalerParams));
				var visibleMaxIndex = (int)Math.Ceiling(this.GetUnscaledValue(this.ViewportRect.Right, scalerParams));
				// An index outside the column falls back to the matching actual end.
				this.VisibleMinimum = (visibleMinIndex >= 0 && visibleMinIndex < DateTimeColumn.Count) ? DateTimeColumn[visibleMinIndex] : this.ActualMinimumValue;
				this.VisibleMaximum = (visibleMaxIndex >= 0 && visibleMaxIndex < DateTimeColumn.Count) ? DateTimeColumn[visibleMaxIndex] : this.ActualMaximumValue;
			}
		}
		#endregion // UpdateVisibleRange

		#endregion Methods

		#region Properties
		#region Public

		#region DateTimeMemberPath
		/// <summary>
		/// Gets <see cref="System.String"/> that contains the name of the property of items in a data source to which the axis is bound.
		/// </summary>
		public string DateTimeMemberPath 
		{ 
			get
			{
				return this._DateTimeMemberPath;
			} 
			set
			{
				string oldDateTimeMemberPath = this.DateTimeMemberPath;
				// Raising the change starts PropertyUpdatedOverride, which re-registers the column
				// under the new path.
				if (value != oldDateTimeMemberPath)
				{
					this._DateTimeMemberPath = value;
					this.RaisePropertyChanged(OrdinalTimeXAxis.DateTimeMemberPathPropertyName, oldDateTimeMemberPath, this.DateTimeMemberPath);
				}
			}
		}
		#endregion // DateTimeMemberPath

		#region DateTimeColumn
		private ig.IFastItemColumn<DateTime> DateTimeColumn
		{
			get
			{
				return this.dateTimeColumn;
			}
			set
			{
				if (this.dateTimeColumn != value)
				{
					var oldDateTimeColumn = this.dateTimeColumn;
					this.dateTimeColumn = value;
					this.RaisePropertyChanged(DateTimeColumnPropertyName, oldDateTimeColumn, this.dateTimeColumn);
				}
			}
		}
		#endregion // DateTimeColumn

		#endregion Public
		#endregion Properties

		#region ITimeRangeSelectorAxis Implementation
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
				return VisibleMinimum;
			}
		}

		DateTime ITimeRangeSelectorAxis.VisibleMaximum
		{
			get
			{
				return VisibleMaximum;
			}
		}

		/// <summary>
		/// Called when the WindowRect is unequal to the newValue.
		/// </summary>
		/// <param name="oldRect">Previous WindowRect.</param>
		/// <param name="newRect">New value of the WindowRect.</param>
		protected override void WindowRectChangedOverride(Rect oldRect, Rect newRect)
		{
			base.WindowRectChangedOverride(oldRect, newRect);

			UpdateVisibleRange();
		}

		Rect ITimeRangeSelectorAxis.GetWindowRectForSelection(DateTime selectionStart, DateTime selectionEnd)
		{
			if (this.DateTimeColumn == null)
			{
				return Rect.Empty;
			}
			// Selection may be dragged either way; it is normalized so start is not after end.
			bool inversed = selectionStart > selectionEnd;
			DateTime start = inversed ? selectionEnd : selectionStart;
			DateTime end = inversed ? selectionStart : selectionEnd;

			// Starting at -1 makes the loop test index 0 first; it stops at the first date not
			// before start, or at Count if there is none. For dates 1, 2, 3 and start 2 it stops
			// at 1.
			int firstIndex = -1;
			do
			{
				firstIndex++;
			}
			while (firstIndex < DateTimeColumn.Count && DateTimeColumn[firstIndex] < start);

			// Stops at the last date not after end, or at -1 if every date is later.
			int lastIndex = DateTimeColumn.Count;
			do
			{
				lastIndex--;
			}
			while (lastIndex >= 0 && DateTimeColumn[lastIndex] > end);

			// Unit window and viewport rects give the result as a fraction of the full axis, in
			// window-rect units.
			ScalerParams scalerParams = new ScalerParams(new Rect(0, 0, 1, 1), new Rect(0, 0, 1, 1), this.IsInverted, this.SeriesViewer.EffectiveViewport);

			double left = GetScaledValue(firstIndex, scalerParams);
			// lastIndex + 1 takes the far edge of the last selected category, so its whole slot is
			// inside the window.
			double right = GetScaledValue(lastIndex + 1, scalerParams);

			// Only the horizontal extent is set, so top and height are NaN. When no date falls in
			// the selection, firstIndex is lastIndex + 1, which gives a zero width.
			return new Rect(left, double.NaN, Math.Max(0.0d, right - left), double.NaN);
		}
		#endregion // ITimeRangeSelectorAxis Implementation

		#region Internal

		internal override void ProvideDateTimeMemberPath(string memberPath)
		{
			base.ProvideDateTimeMemberPath(memberPath);
			// Goes through the property so a changed path re-registers the column.
			this.DateTimeMemberPath = memberPath;
		}

		#endregion Internal

		#region Events
		/// <summary>
		/// Occurs when the actual range is changed.
		/// </summary>
		public event AxisRangeChangedEventHandler ActualRangeChanged;
		#endregion Events

		#region Public
		#region LabelFormats
		/// <summary>
		/// Gets a collection of label formats associated with this axis
		/// </summary>
		[System.Runtime.CompilerServices.XamSuppressWidgetMemberAttribute]
		public ObservableCollection<TimeAxisLabelFormat> LabelFormats
		{
			get { return this._LabelFormats; }
		}
		#endregion LabelFormats
		#endregion Public

		#region GetLabel

		private void HandleLabelFormatsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Labels depend on these formats, so any change to the collection re-renders the axis.
			this.RenderAxis(false);
		}

		/// <summary>
		/// Gets the label data from a category index.
		/// </summary>
		/// <param name="dataItem">category index</param>
		/// <returns></returns>
		/// <remarks>
		/// This is an Abstract instance method that you can override. The resulting labels will be passed to ValueToString if formatter is null.
		/// </remarks>
		/// <seealso cref="ValueToString"/>
		protected internal override object GetLabel(object dataItem)
		{
			if (!(dataItem is DateTime))
			{
				return base.GetLabel(dataItem);
			}
			// The format is picked from the visible time span, so labels change with zoom; null
			// means no format applies.
			object visibleRangeLabel = TimeXAxis.GetLabel((DateTime)dataItem, this.VisibleRange, this.LabelFormats);
			if (visibleRangeLabel != null)
			{
				return visibleRangeLabel;
			}
			return base.GetLabel(dataItem);
		}

		private TimeSpan VisibleRange
		{
			get
			{
				return this.VisibleMaximum - this.VisibleMinimum;
			}
		}
		#endregion

		protected override IGetItemAtIndex GetDataItems()
		{
			// Category items are the column's DateTime values, which is why GetLabel receives
			// DateTime.
			return DateTimeColumn;
		}

		#region Overrides GetMajorValue
		/// <summary>
		/// Overrides GetMajorValue method to be able to use  the GetUnscaledValue method related to the axis label.
		/// This Overrides basic OrdinalTimeXAxis Major Value to be based on the center of axis interval. This will place the Axis Labels in relation to the center of the Category.
		/// </summary>
		/// <param name="unscaledValue">The unscaled value.</param>
		/// <param name="xParams">The x params.</param>
		/// <returns>returns the Major value of the interval of the axis where the label is going to be placed.</returns>
		protected override double GetMajorValue(double unscaledValue, ScalerParams xParams)
		{
			//This will offset the Major value to be centered on the interval of an axis.
			return base.GetMajorValue(unscaledValue + .5, xParams);
		}
		#endregion //Overrides GetMajorValue

		#region GetCategoryValue
		/// <summary>
		/// The category position is the centered major value, so labels sit mid-category.
		/// </summary>
		protected override double GetCategoryValue(double unscaledValue, double majorValue, bool mode0, ScalerParams xParams)
		{
			return majorValue;
		}
		#endregion //GetCategoryValue

		protected override void ViewportChangedOverride(Rect oldRect, Rect newRect)
		{
			base.ViewportChangedOverride(oldRect, newRect);

			// Resizing changes which indexes lie at the viewport edges.
			UpdateVisibleRange();
		}
	}
}
