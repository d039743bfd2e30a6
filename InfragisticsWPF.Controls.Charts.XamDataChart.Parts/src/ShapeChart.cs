using Infragistics.Controls.Charts;
using Infragistics.Controls.Charts.DataAdapters;
using Infragistics.Controls.Charts.DataAdapters.Rules;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Infragistics.Controls.Charts
{
    /// <summary>
    /// Internal implementation behind the XamShapeChart control: it adds Polygon and Polyline shape
    /// series to the scatter-style types and binds them to this chart's own axes.
    /// </summary>
    [WpfWidget("XamShapeChart")]
	[WidgetElement]
	[XamWidget("ShapeChartView")]
	[XamWrapperWidget("XamShapeChart")]
	[XamWrapper]
	[WidgetDependencyProperty]
	internal class ShapeChart : CartesianChart
	{
		#region Constructors
		/// <summary>
		/// Creates the external chart control that wraps this implementation.
		/// </summary>
		internal override XamDomainChart CreateExternalObject()
		{
			// The external control is built around this instance, so the two stay paired for the
			// life of the chart.
			XamShapeChart externalChart = new XamShapeChart(this);
			// Passing an empty name lets the new wrapper pick up the current implementation state
			// instead of one specific property.
			externalChart.OnImplementation_PropertyChanged(string.Empty);
			return externalChart;
		}

		public ShapeChart()
		{
			// The axes are set up here, in the constructor, so XAxis and YAxis are ready before
			// any shape series is created and bound to them.
			EnsureAxesInitialized();
		}
		#endregion // Constructors

		#region Overrides

		#region SupportedDataSeries
		/// <summary>
		/// Returns the list of <see cref="T:DataSeriesType"/> appropriate for this type of chart. Not all chart types support all data series dta types. This property
		/// is used by the automatic data adapter to set the <see cref="DataSeries"/>.<see cref="P:Infragistics.Controls.Charts.DataAdapters.DataSeries.SuggestedSeries"/> property appropriately.
		/// </summary>
		protected override List<DataSeriesType> SupportedDataSeries
		{
			get
			{
				// Polygon and Polyline are supported here and not in the scatter chart;
				// CreateSeries handles both itself.
				return new List<DataSeriesType>
				{
					DataSeriesType.Point,
					DataSeriesType.Line,
					DataSeriesType.Spline,					
					DataSeriesType.Bubble,
					DataSeriesType.HighDensity,
					DataSeriesType.Area,
					DataSeriesType.Contour,
					DataSeriesType.Polygon,
					DataSeriesType.Polyline
				};
			}
		}
		#endregion // SupportedDataSeries

		/// <summary>
		/// Returns the list of <see cref="IDataSeriesAdapterRule"/> that the automatic data adapter uses to determine the content of a schema and use it to determine the appropriate
		/// settings for a <see cref="DataSeries"/> object. Not all chart types support all data series data types/schemas and thus various rule instances might need to be used
		/// by the automatic data adapter in its attempt to resolve your raw data into the appropriate <see cref="DataSeries"/>.
		/// </summary>
		protected override List<IDataSeriesAdapterRule> SupportedDataRules
		{
			get
			{
				// BreakEvenDataRule is listed first, so it is evaluated before the shape and
				// sub-collection rules.
				return new List<IDataSeriesAdapterRule>
				{
					new BreakEvenDataRule(),
					new ShapeDataRule(),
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
			if (this.ChartType == ShapeChartType.Automatic)
				return ds.SuggestedSeries;

			if (this.ChartType == ShapeChartType.Point)
				return DataSeriesType.Point;

			if (this.ChartType == ShapeChartType.Line)
				return DataSeriesType.Line;

			if (this.ChartType == ShapeChartType.Spline)
				return DataSeriesType.Spline;

			if (this.ChartType == ShapeChartType.Bubble)
				return DataSeriesType.Bubble;

			if (this.ChartType == ShapeChartType.HighDensity)
				return DataSeriesType.HighDensity;

			if (this.ChartType == ShapeChartType.Area)
				return DataSeriesType.Area;

			if (this.ChartType == ShapeChartType.Contour)
				return DataSeriesType.Contour;

			if (this.ChartType == ShapeChartType.Polygon)
				return DataSeriesType.Polygon;

			if (this.ChartType == ShapeChartType.Polyline)
				return DataSeriesType.Polyline;

			// Any ChartType value not handled above falls back to Point.
			return DataSeriesType.Point;
		}

		#endregion // GetSeriesType

		/// <summary>
		/// Resets the series' exclusive properties back to defaults.
		/// </summary>
		/// <param name="series">The series to reset.</param>
		protected override void ResetSeries(Series series)
		{
			// Clearing both axes on shape series detaches a reused series from this chart's axes;
			// the base reset covers the shared properties.
			base.ResetSeries(series);

			// reset the custom properties
			if (series is ShapeSeriesBase)
			{
				((ShapeSeriesBase)series).XAxis = null;
				((ShapeSeriesBase)series).YAxis = null;
			}
		}

		/// <summary>
		/// Creates the series based on the <see cref="DataSeries"/> and resolved <see cref="DataSeriesType"/>.
		/// </summary>
		/// <param name="ds">The pertinent <see cref="DataSeries"/>.</param>
		/// <param name="resolvedSeries">The resolved <see cref="DataSeriesType"/>.</param>
		/// <returns></returns>
		protected override Series CreateSeries(DataSeries ds, DataSeriesType resolvedSeries)
		{
			Series series = null;

			// Shape series are built locally because they need a shape member path and direct axis
			// binding; every other type goes to the base.
			if (resolvedSeries == DataSeriesType.Polygon)
			{
				series = CreateScatterPolygonSeries(ds, resolvedSeries);
            }
			else if (resolvedSeries == DataSeriesType.Polyline)
			{
				series = CreateScatterPolylineSeries(ds, resolvedSeries);
			}
			else
			{
				series = base.CreateSeries(ds, resolvedSeries);
			}
			

			return series;
		}

		#region CreateScatterPolygonSeries
		private Series CreateScatterPolygonSeries(DataSeries ds, DataSeriesType resolvedSeries)
		{
			ScatterPolygonSeries polygonSeries = new ScatterPolygonSeries();
			// Each item's shape is read from the member the adapter mapped to the shape intent.
			polygonSeries.ShapeMemberPath = ds.GetMemberPathFor(DataSeriesIntent.ShapeMemberPath);
			// Both axes are assigned at creation; ResetSeries clears them again.
			polygonSeries.XAxis = this.XAxis;
			polygonSeries.YAxis = this.YAxis;

			return polygonSeries;
		}
		#endregion // CreateScatterPolygonSeries

		#region CreateScatterPolylineSeries
		private Series CreateScatterPolylineSeries(DataSeries ds, DataSeriesType resolvedSeries)
		{
			ScatterPolylineSeries polylineSeries = new ScatterPolylineSeries();
			// Each item's shape is read from the member the adapter mapped to the shape intent.
			polylineSeries.ShapeMemberPath = ds.GetMemberPathFor(DataSeriesIntent.ShapeMemberPath);
			polylineSeries.XAxis = this.XAxis;
			polylineSeries.YAxis = this.YAxis;

			return polylineSeries;
		}
		#endregion // CreateScatterPolylineSeries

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
			// Both axes must be in the chart's Axes collection so that shape series bound to them
			// can be drawn.
			this.DataChart.Axes.Add(this.YAxis);
		}
		#endregion // InitializeChart

		protected override void InitializeSeries(Series series, int index)
		{
			base.InitializeSeries(series, index);
		}

		#region ApplyMarkers
		
		/// <summary>
		/// Applies markers settings to the specified series.
		/// </summary>
		/// <param name="series">The Series for which to apply the markers.</param>
		/// <param name="index">The argb color array index associated with this <see cref="Series"/>.</param>
		protected override void ApplyMarkers(Series series, int index)
		{
			// Base settings are applied first so that the polygon-specific values below overwrite
			// them; polyline series keep the base settings.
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
        /// Gets or sets the type of <see cref="Series"/> inserted into this <see cref="XamShapeChart"/>.
        /// </summary>
        public ShapeChartType ChartType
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
                    ShapeChartType oldValue = this.ChartType;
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
		private ShapeChartType _ChartType;
		#endregion // Members
	}
}
