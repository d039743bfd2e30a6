// Stand-in for the Infragistics WPF controls 18.1 (not served): the domain-chart framework the
// category, scatter and shape charts of InfragisticsWPF.Controls.Charts.XamDataChart.Parts derive from (XYChart,
// CartesianChart, the public XamCategoryChart/XamScatterChart/XamShapeChart wrappers) and its
// data adapter. The chart builds its series from the data adapter's data series into a
// XamDataChart; the stand-in's data adapter analyses nothing, so it suggests no data series.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Charts.DataAdapters;
using Infragistics.Controls.Charts.DataAdapters.Rules;

namespace Infragistics.Controls.Charts.DataAdapters
{
    public enum DataSeriesType { Line, Area, Bar, Point, Spline, SplineArea, StepArea, StepLine, Waterfall, Bubble, HighDensity, Contour, Polygon, Polyline }

    public enum DataSeriesIntent { Value, XValue, YValue, ShapeMemberPath, Label }

    public enum DataSeriesAxisType { Linear, Logarithmic, Category, Time }

    /// <summary>A member of the data that a data series reads for one intent.</summary>
    public class DataSeriesMemberPathHint
    {
        public DataSeriesIntent Intent { get; set; }
        public string Path { get; set; }
    }

    /// <summary>One series the data adapter found in the data, with the series type it suggests.</summary>
    public class DataSeries
    {
        public DataSeries() { MemberPathHints = new List<DataSeriesMemberPathHint>(); }
        public IEnumerable ItemsSource { get; set; }
        public DataSeriesType SuggestedSeries { get; set; }
        public DataSeriesAxisType SuggestedSecondaryAxis { get; set; }
        public List<DataSeriesMemberPathHint> MemberPathHints { get; }

        public DataSeriesMemberPathHint FindMatchingHint(DataSeriesIntent intent)
        {
            return MemberPathHints.FirstOrDefault(h => h.Intent == intent);
        }

        public string GetMemberPathFor(DataSeriesIntent intent)
        {
            DataSeriesMemberPathHint hint = FindMatchingHint(intent);
            return hint != null ? hint.Path : null;
        }
    }

    /// <summary>Turns the chart's items into data series following its rules (the stand-in finds none).</summary>
    public class DataAdapter
    {
        public DataAdapter()
        {
            DataSeries = new List<DataSeries>();
            Rules = new List<IDataSeriesAdapterRule>();
        }
        public IEnumerable ItemsSource { get; set; }
        public List<IDataSeriesAdapterRule> Rules { get; }
        public List<DataSeries> DataSeries { get; }
    }
}

namespace Infragistics.Controls.Charts.DataAdapters.Rules
{
    /// <summary>A rule by which the data adapter recognises series in data.</summary>
    public interface IDataSeriesAdapterRule { }

    public class SimpleCategorySeriesRule : IDataSeriesAdapterRule { }
    public class SubCollectionsRule : IDataSeriesAdapterRule { }
    public class ScatterDataRule : IDataSeriesAdapterRule { }
    public class ShapeDataRule : IDataSeriesAdapterRule { }
    public class BreakEvenDataRule : IDataSeriesAdapterRule { }
}

namespace Infragistics.Controls.Charts
{
    public enum CategoryChartType { Line, Area, Column, Point, StepLine, StepArea, Spline, SplineArea, Waterfall, Auto }
    public enum ScatterChartType { Automatic, Point, Line, Spline, Bubble, HighDensity, Area, Contour }
    public enum ShapeChartType { Automatic, Point, Line, Spline, Bubble, HighDensity, Area, Contour, Polygon, Polyline }

    /// <summary>The public control around a chart implementation; it hosts the implementation's XamDataChart.</summary>
    public class XamDomainChart : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(XamDomainChart),
            new PropertyMetadata(null, (d, e) => ((XamDomainChart)d).Implementation.SetItemsSource((IEnumerable)e.NewValue)));

        internal XamDomainChart(XYChart implementation)
        {
            Implementation = implementation;
            XamDataChart dataChart = new XamDataChart();
            Content = dataChart;
            implementation.Attach(dataChart);
        }

        internal XYChart Implementation { get; }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }

        /// <summary>Takes over a changed implementation property; the stand-in's wrapper mirrors none.</summary>
        internal void OnImplementation_PropertyChanged(string propertyName) { }
    }

    /// <summary>
    /// This wrapper's constructor is internal and needs an XYChart, so XAML and outside code cannot
    /// create a XamCategoryChart, XamScatterChart or XamShapeChart here. The library's chart
    /// controls have public parameterless constructors and are declared directly in XAML.
    /// </summary>
    public class XamCategoryChart : XamDomainChart { internal XamCategoryChart(XYChart implementation) : base(implementation) { } }
    public class XamScatterChart : XamDomainChart { internal XamScatterChart(XYChart implementation) : base(implementation) { } }
    public class XamShapeChart : XamDomainChart { internal XamShapeChart(XYChart implementation) : base(implementation) { } }

    /// <summary>A chart implementation with X and Y axes whose series come from a data adapter.</summary>
    internal abstract class XYChart : INotifyPropertyChanged
    {
        private bool axesInitialized;

        protected XYChart()
        {
            DataAdapter = new DataAdapter();
            TrendLineBrushes = new BrushCollection();
            MarkerTypes = new List<MarkerType>();
        }

        public XamDataChart DataChart { get; private set; }
        public DataAdapter DataAdapter { get; }
        public BrushCollection TrendLineBrushes { get; set; }
        public TrendLineType TrendLineType { get; set; }
        public double TrendLineThickness { get; set; } = 1.5;
        public IList<MarkerType> MarkerTypes { get; set; }
        public CategorySeriesMarkerCollisionAvoidance MarkerCollision { get; set; }
        public Rect WindowRect { get { return DataChart != null ? DataChart.WindowRect : new Rect(0, 0, 1, 1); } }
        public Rect Viewport { get { return DataChart != null ? DataChart.ViewportRect : Rect.Empty; } }

        public event PropertyChangedEventHandler PropertyChanged;

        internal abstract XamDomainChart CreateExternalObject();

        internal void Attach(XamDataChart dataChart) { InitializeChart(dataChart); }

        internal void SetItemsSource(IEnumerable itemsSource)
        {
            DataAdapter.ItemsSource = itemsSource;
            DataAdapter.Rules.Clear();
            DataAdapter.Rules.AddRange(SupportedDataRules);
            RepopulateSeriesFromDataAdapter();
        }

        protected void EnsureAxesInitialized()
        {
            if (axesInitialized) return;
            axesInitialized = true;
            CreateAxes();
        }

        protected virtual void CreateAxes() { }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyUpdated(string propertyName, object oldValue, object newValue)
        {
            PropertyUpdatedOverride(propertyName, oldValue, newValue);
            PropertyUpdatedOverridePlatform(propertyName, oldValue, newValue);
            RaisePropertyChanged(propertyName);
        }

        protected virtual void PropertyUpdatedOverride(string propertyName, object oldValue, object newValue) { }
        protected virtual void PropertyUpdatedOverridePlatform(string propertyName, object oldValue, object newValue) { }

        protected virtual void InitializeChart(XamDataChart dataChart) { DataChart = dataChart; }

        protected virtual void InitializeSeries(Series series, int index) { ApplyMarkers(series, index); }

        protected virtual void InitializeYAxis(Axis yAxis) { }

        /// <summary>Replaces the chart's series with one per data series of a supported type.</summary>
        protected virtual void RepopulateSeriesFromDataAdapter()
        {
            if (DataChart == null) return;
            foreach (Series old in DataChart.Series.ToList()) ResetSeries(old);
            DataChart.Series.Clear();
            ResetAxes();
            int index = 0;
            foreach (DataSeries ds in DataAdapter.DataSeries)
            {
                RepopulateAxisBasedOn(ds);
                DataSeriesType type = GetSeriesType(ds);
                if (!SupportedDataSeries.Contains(type)) continue;
                Series series = CreateSeries(ds, type);
                if (series == null) continue;
                series.ItemsSource = ds.ItemsSource;
                InitializeSeries(series, index++);
                DataChart.Series.Add(series);
            }
            Axis yAxis = GetYAxis();
            if (yAxis != null) InitializeYAxis(yAxis);
        }

        protected abstract DataSeriesType GetSeriesType(DataSeries ds);
        protected virtual Series CreateSeries(DataSeries ds, DataSeriesType resolvedSeries) { return null; }
        protected virtual void RepopulateAxisBasedOn(DataSeries ds) { }
        protected virtual void ResetAxes() { }
        protected virtual void ResetSeries(Series series) { series.ItemsSource = null; }
        protected abstract List<DataSeriesType> SupportedDataSeries { get; }
        protected abstract List<IDataSeriesAdapterRule> SupportedDataRules { get; }

        protected virtual void ApplyMarkers(Series series, int index)
        {
            MarkerSeries markerSeries = series as MarkerSeries;
            if (markerSeries == null) return;
            markerSeries.MarkerCollisionAvoidance = MarkerCollision;
            markerSeries.MarkerType = ResolveMarkerType(series, index);
        }

        /// <summary>The marker type for the series at index, cycling through MarkerTypes; Automatic when none are given.</summary>
        protected virtual MarkerType ResolveMarkerType(Series series, int index)
        {
            if (MarkerTypes == null || MarkerTypes.Count == 0) return MarkerType.Automatic;
            return ArrayUtil.GetModulus(MarkerTypes, index);
        }

        protected virtual Axis GetXAxis() { return null; }
        protected virtual Axis GetYAxis() { return null; }

        protected void OnYAxis(Action<Axis> action)
        {
            Axis yAxis = GetYAxis();
            if (yAxis != null) action(yAxis);
        }

        /// <summary>The X axis label for the data: the first data series' label member as "{member}", else the axis' own label.</summary>
        internal static object GetXAxisLabel(Axis axis, IList<DataSeries> dataSeries)
        {
            if (dataSeries != null)
                foreach (DataSeries ds in dataSeries)
                {
                    string path = ds.GetMemberPathFor(DataSeriesIntent.Label);
                    if (path != null) return "{" + path + "}";
                }
            return axis.Label;
        }
    }

    /// <summary>An XYChart on a numeric X and a numeric Y axis (scatter and shape charts).</summary>
    internal abstract class CartesianChart : XYChart
    {
        public NumericXAxis XAxis { get; private set; }
        public NumericYAxis YAxis { get; private set; }

        protected CartesianChart() { EnsureAxesInitialized(); }

        protected override void CreateAxes()
        {
            XAxis = new NumericXAxis { Name = "xAxis", LabelSettings = new AxisLabelSettings() };
            YAxis = new NumericYAxis { Name = "yAxis", LabelSettings = new AxisLabelSettings() };
        }

        protected override Axis GetXAxis() { return XAxis; }
        protected override Axis GetYAxis() { return YAxis; }

        /// <summary>A scatter series for the data series, plotted from its X and Y members.</summary>
        protected override Series CreateSeries(DataSeries ds, DataSeriesType resolvedSeries)
        {
            // Every resolved type except Line becomes a plain ScatterSeries here, so spline,
            // bubble, high-density, area and contour data all plot as points. The library's
            // scatter chart creates the matching series type for those.
            ScatterBase series = resolvedSeries == DataSeriesType.Line ? (ScatterBase)new ScatterLineSeries() : new ScatterSeries();
            series.XMemberPath = ds.GetMemberPathFor(DataSeriesIntent.XValue);
            series.YMemberPath = ds.GetMemberPathFor(DataSeriesIntent.YValue);
            series.XAxis = XAxis;
            series.YAxis = YAxis;
            return series;
        }

        protected override void ResetSeries(Series series)
        {
            base.ResetSeries(series);
            ScatterBase scatter = series as ScatterBase;
            if (scatter == null) return;
            scatter.XAxis = null;
            scatter.YAxis = null;
        }
    }
}
