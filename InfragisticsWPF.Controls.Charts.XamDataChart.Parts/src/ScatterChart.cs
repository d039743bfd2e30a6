using Infragistics.Controls.Charts;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Infragistics.Controls.Charts.DataAdapters.Rules;
using Infragistics.Controls.Charts.DataAdapters;
using System.Windows;

namespace Infragistics.Controls.Charts
{
	/// <summary>
	/// Internal implementation behind the XamScatterChart control: it maps bound data to
	/// scatter-style series, adds its own X and Y axes to the inner data chart and sets markers on
	/// polygon series.
	/// </summary>
	[WpfWidget("XamScatterChart")]
	[WidgetElement]
	[XamWidget("ScatterChartView")]
	[XamWrapperWidget("XamScatterChart")]
	[XamWrapper]
	[WidgetDependencyProperty]
	internal class ScatterChart : CartesianChart
	{
		#region Constructors
		/// <summary>
		/// Creates the external chart control that wraps this implementation.
		/// </summary>
		internal override XamDomainChart CreateExternalObject()
		{
			// The external control is built around this instance, so the two stay paired for the
			// life of the chart.
			XamScatterChart externalChart = new XamScatterChart(this);
			// Passing an empty name lets the new wrapper pick up the current implementation state
			// instead of one specific property.
			externalChart.OnImplementation_PropertyChanged(string.Empty);
			return externalChart;
		}

		public ScatterChart()
		{
		}
		#endregion // Constructors

		#region Overrides

		#region SupportedDataSeries
		/// <summary>
		/// Returns the list of <see cref="T:DataSeriesType"/> appropriate for this type of chart.
		/// </summary>
		protected override List<DataSeriesType> SupportedDataSeries
		{
			get
			{
				// A new list is built on every read, so callers may change the result without
				// affecting later reads.
				return new List<DataSeriesType>
				{
					DataSeriesType.Point,
					DataSeriesType.Line,
					DataSeriesType.Spline,
					DataSeriesType.Bubble,
					DataSeriesType.HighDensity,
					DataSeriesType.Area,
					DataSeriesType.Contour
				};
			}
		}
		#endregion // SupportedDataSeries
		/// <summary>
		/// Returns the list of <see cref="IDataSeriesAdapterRule"/> that the automatic data adapter uses for this type of chart.
		/// </summary>
		protected override List<IDataSeriesAdapterRule> SupportedDataRules
		{
			get
			{
				// Rule order is kept as listed, ScatterDataRule before SubCollectionsRule, for the
				// automatic data adapter.
				return new List<IDataSeriesAdapterRule>
				{
					new ScatterDataRule(),
					new SubCollectionsRule()
				};
			}
		}

		#region GetSeriesType

		/// <summary>
		/// Returns the type of series to use for the specified <see cref="T:DataSeries"/> object.
		/// </summary>
		/// <param name="ds">The DataSeries for which to resolve a DataSeriesType.</param>
		/// <returns>The DataSeriesType to use.</returns>
		protected override DataSeriesType GetSeriesType(DataSeries ds)
		{
			// Automatic defers to the series type that the data adapter suggested for this
			// DataSeries; every other value forces one type onto all series.
			if (this.ChartType == ScatterChartType.Automatic)
				return ds.SuggestedSeries;

			if (this.ChartType == ScatterChartType.Point)
				return DataSeriesType.Point;

			if (this.ChartType == ScatterChartType.Line)
				return DataSeriesType.Line;

			if (this.ChartType == ScatterChartType.Spline)
				return DataSeriesType.Spline;

			if (this.ChartType == ScatterChartType.Bubble)
				return DataSeriesType.Bubble;

			if (this.ChartType == ScatterChartType.HighDensity)
				return DataSeriesType.HighDensity;

			if (this.ChartType == ScatterChartType.Area)
				return DataSeriesType.Area;

			if (this.ChartType == ScatterChartType.Contour)
				return DataSeriesType.Contour;

			// Any ChartType value not handled above falls back to Point.
			return DataSeriesType.Point;
		}

		#endregion // GetSeriesType

		/// <summary>
		/// Creates the series based on the <see cref="DataSeries"/> and resolved <see cref="DataSeriesType"/>.
		/// </summary>
		/// <param name="ds">The pertinent <see cref="DataSeries"/>.</param>
		/// <param name="resolvedSeries">The resolved <see cref="DataSeriesType"/>.</param>
		/// <returns></returns>
		protected override Series CreateSeries(DataSeries ds, DataSeriesType resolvedSeries)
		{			
			// No scatter-specific construction happens here; the base creates every supported
			// type.
			var series = base.CreateSeries(ds, resolvedSeries);
			
			return series;
		}

		#region InitializeChart
		/// <summary>
		/// Initializes the <see cref="XamDataChart"/> faux control.
		/// </summary>
		/// <param name="dataChart">The <see cref="XamDataChart"/> faux control to initialize.</param>
		protected override void InitializeChart(XamDataChart dataChart)
		{
			// call our base
			base.InitializeChart(dataChart);

			// add our custom actual axes the chart
			this.DataChart.Axes.Add(this.XAxis);
			// Both axes must be in the chart's Axes collection before series that use them can be
			// drawn.
			this.DataChart.Axes.Add(this.YAxis);
		}
		#endregion // InitializeChart

		#region ApplyMarkers
		
		/// <summary>
		/// Applies markers settings to the specified series.
		/// </summary>
		/// <param name="series">The Series for which to apply the markers.</param>
		/// <param name="index">The argb color array index associated with this <see cref="Series"/>.</param>
		protected override void ApplyMarkers(Series series, int index)
		{
			// Base settings are applied first so that the polygon-specific values below overwrite
			// them.
			base.ApplyMarkers(series, index);

			if (series is ScatterPolygonSeries)
			{
				((ScatterPolygonSeries)series).MarkerCollisionAvoidance = this.MarkerCollision;
				((ScatterPolygonSeries)series).MarkerType = ResolveMarkerType(series, index);
			}
		}

		#region ResolveMarkerType

		/// <summary>
		/// Resolves the marker type for the specified series and index.
		/// </summary>
		/// <param name="series">The series for which to resolve the marker type.</param>
		/// <param name="index">The index associated with the series.</param>
		/// <returns>Returns the <see cref="MarkerType"/> to use for the marker.</returns>
		protected override MarkerType ResolveMarkerType(Series series, int index)
		{
			// For polygon series, a missing list, an empty list, or an entry of Automatic or None
			// all turn markers off, rather than letting the base pick a default marker.
			if (series is ScatterPolygonSeries)
			{
				if (this.MarkerTypes == null || this.MarkerTypes.Count == 0)
					return MarkerType.None;

				// The index wraps around the list, so with 3 marker types, series index 4 gets
				// entry 1.
				MarkerType markerType = ArrayUtil.GetModulus<MarkerType>(this.MarkerTypes, index);

				if (markerType == MarkerType.Automatic || markerType == MarkerType.None)
					return MarkerType.None;
			}

			// Non-polygon series, and polygon series with a concrete marker type, use the base
			// resolution.
			return base.ResolveMarkerType(series, index);
		}

		#endregion // ResolveMarkerType
		#endregion // ApplyMarkers

		#region OnPropertyUpdated
		/// <summary>
		/// Called when a dependency property has been updated to notify dependent faux control or native element.
		/// </summary>
		/// <param name="propertyName">The name of the dependency property.</param>
		/// <param name="oldValue">The old value set on the property.</param>
		/// <param name="newValue">The new value set on the property.</param>
		protected override void OnPropertyUpdated(string propertyName, object oldValue, object newValue)
		{
			base.OnPropertyUpdated(propertyName, oldValue, newValue);

			// A ChartType change rebuilds every series from the data adapter, because
			// GetSeriesType depends on it; the early return skips any later handling for this
			// name.
			if (ChartTypePropertyName == propertyName)
			{
				RepopulateSeriesFromDataAdapter();
				return;
			}			
		}
		#endregion // OnPropertyUpdated

		protected override void PropertyUpdatedOverride(string propertyName, object oldValue, object newValue)
		{
			base.PropertyUpdatedOverride(propertyName, oldValue, newValue);
		}

		protected override void PropertyUpdatedOverridePlatform(string propertyName, object oldValue, object newValue)
		{
			base.PropertyUpdatedOverridePlatform(propertyName, oldValue, newValue);
		}
		#endregion // Overrides

		#region Properties

        /// <summary>
        /// Gets or sets the type of <see cref="Series"/> inserted into this <see cref="XamScatterChart"/>.
        /// </summary>
        public ScatterChartType ChartType
        {
            get
            {
                return _ChartType;
            }
            set
            {
                // Setting the same value again does nothing, so series are not rebuilt for a no-op
                // assignment.
                if (value != _ChartType)
                {
                    ScatterChartType oldValue = this.ChartType;
                    _ChartType = value;
                    // The new value is read back through the getter, so the notification carries
                    // the stored value.
                    OnPropertyUpdated(ChartTypePropertyName, oldValue, this.ChartType);
                }
            }
        }

		#endregion // Properties

		#region Members
		/// <summary>
		/// This must match the name compared in OnPropertyUpdated, or ChartType changes will no
		/// longer repopulate series.
		/// </summary>
		const string ChartTypePropertyName = "ChartType";
		private ScatterChartType _ChartType;
		#endregion // Members
	}
}
