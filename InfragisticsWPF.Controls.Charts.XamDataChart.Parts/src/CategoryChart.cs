/*
 * Implements a category chart: a numeric Y axis over a category X axis, with one category series
 * built per data series that the data adapter finds. Each public setting is kept in a backing
 * field. Its setter skips equal values and otherwise calls OnPropertyUpdated, which pushes the new
 * value onto the owned X axis, the owned Y axis, the hosted data chart, or every series in that
 * chart. When series are built, GetSeriesType and CreateSeries choose the series class from
 * ChartType, and InitializeSeries copies the chart-level settings onto each series by its index.
 * Changes to the axes' actual minimum and maximum come back out as this chart's own
 * property-change notifications.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using Infragistics.Controls.Charts.DataAdapters.Rules;
using Infragistics.Controls.Charts.DataAdapters;
using System.Runtime.CompilerServices;

namespace Infragistics.Controls.Charts
{
    /// <summary>
    /// XamCategoryChart control.
    /// </summary>
    [WpfWidget(Name="XamCategoryChart")]
    [WidgetElement]
    [XamWidget(Name = "CategoryChartView")]
    [XamWrapperWidget(Name = "XamCategoryChart")]
    [XamWrapper]
    [WidgetDependencyProperty]
    [TSImportModule(Type = "TypeRegistrar")]
    [WFWidget(Name = "UltraCategoryChart", IsLicensed = true)]
    internal class CategoryChart : XYChart
    {
        #region Constructor

        /// <summary>
        /// Creates a new <see cref="CategoryChart"/> control.
        /// </summary>
        public CategoryChart()
        {
            // Requested during construction. The axis cases in OnPropertyUpdated, the Actual*
            // getters and the scaling helpers all read XAxis and YAxis without a null check, so
            // they depend on the axes being present before any setter or helper runs.
            this.EnsureAxesInitialized();
        }

        #endregion Constructor
        #region Members

        #region Public

        #region ChartType

        /// <summary>
        /// Identifies the <see cref="ChartType"/> property.
        /// </summary>
        private const string ChartTypePropertyName = "ChartType";

        /// <summary>
        /// Auto lets each data series decide: GetSeriesType returns that series' SuggestedSeries,
        /// and SeriesFromChartType maps the suggestion to a concrete series class.
        /// </summary>
        private CategoryChartType _ChartType = CategoryChartType.Auto;

        /// <summary>
        /// Gets or sets the type of chart series to be shown.
        /// </summary>
        public CategoryChartType ChartType
        {
            get
            {
                return this._ChartType;
            }
            set
            {
                // Equal values return at once. Assigning the current chart type therefore never
                // starts the full series rebuild that OnPropertyUpdated runs for this property.
                if (value != this._ChartType)
                {
                    // The old value is read before the field is overwritten, so the notification
                    // carries both the previous and the new type.
                    CategoryChartType oldValue = this.ChartType;
                    this._ChartType = value;
                    this.OnPropertyUpdated(ChartTypePropertyName, oldValue, this.ChartType);
                }
            }
        }


        #endregion //ChartType

        #region MarkerCollisionAvoidance

        /// <summary>
        /// Identifies the <see cref="MarkerCollisionAvoidance"/> property.
        /// </summary>
        private const string MarkerCollisionAvoidancePropertyName = "MarkerCollisionAvoidance";
        /// <summary>
        /// Defaults to Omit. The value reaches each category series in three places:
        /// InitializeSeries when a series is built, ApplyMarkers, and OnPropertyUpdated whenever
        /// the value changes.
        /// </summary>
        private CategorySeriesMarkerCollisionAvoidance _MarkerCollisionAvoidance = CategorySeriesMarkerCollisionAvoidance.Omit;

        /// <summary>
        /// Gets or sets the marker collision avoidance. If `Auto` then determine whether to overlap or omit.
        /// </summary>
        [WidgetDefaultString("omit")]
        public CategorySeriesMarkerCollisionAvoidance MarkerCollisionAvoidance
        {
            get
            {
                return this._MarkerCollisionAvoidance;

            }
            set
            {
                CategorySeriesMarkerCollisionAvoidance oldValue = this.MarkerCollisionAvoidance;
                // Unchanged values return here, so series are only walked when the avoidance mode
                // actually differs.
                if (value != oldValue)
                {

                    this._MarkerCollisionAvoidance = value;

                    this.OnPropertyUpdated(MarkerCollisionAvoidancePropertyName, oldValue, this.MarkerCollisionAvoidance);
                }
            }
        }
        #endregion //MarkerCollisionAvoidance

        #region IsTransitionInEnabled

        /// <summary>
        /// Identifies the <see cref="IsTransitionInEnabled"/> property.
        /// </summary>
        private const string IsTransitionInEnabledPropertyName = "IsTransitionInEnabled";
        /// <summary>
        /// Starts false. Each new category series receives it in InitializeSeries, and later
        /// changes are pushed to every existing series by OnPropertyUpdated.
        /// </summary>
        private bool _IsTransitionInEnabled;

        /// <summary>
        /// Gets/sets whether the chart will animate when data items enter the view.
        /// </summary>
        [WidgetDefaultBoolean(false)]
        public bool IsTransitionInEnabled
        {
            get
            {
                return this._IsTransitionInEnabled;
            }
            set
            {
                bool oldValue = this.IsTransitionInEnabled;
                // The comparison keeps the per-series loop in OnPropertyUpdated from running when
                // the flag is reassigned to its current value.
                if (value != oldValue)
                {

                    this._IsTransitionInEnabled = value;


                    this.OnPropertyUpdated(IsTransitionInEnabledPropertyName, oldValue, this.IsTransitionInEnabled);
                }
            }
        }
        #endregion //IsTransitionInEnabled

        #region TransitionInMode

        /// <summary>
        /// Identifies the <see cref="TransitionInMode"/> property.
        /// </summary>
        private const string TransitionInModePropertyName = "TransitionInMode";
        /// <summary>
        /// The field starts at the enum's default value. InitializeSeries copies it onto each
        /// category series, and OnPropertyUpdated re-copies it to all series when it changes.
        /// </summary>
        private CategoryTransitionInMode _TransitionInMode;

        /// <summary>
        /// Gets/sets the animation mode for when data items enter the view.
        /// </summary>
        [WidgetDefaultString("auto")]
        public CategoryTransitionInMode TransitionInMode
        {
            get
            {
                return this._TransitionInMode;
            }
            set
            {
                CategoryTransitionInMode oldValue = this.TransitionInMode;
                if (value != oldValue)
                {

                    this._TransitionInMode = value;

                    this.OnPropertyUpdated(TransitionInModePropertyName, oldValue, this.TransitionInMode);
                }
            }
        }
        #endregion //TransitionInMode

        #region TransitionInSpeedType

        /// <summary>
        /// Identifies the <see cref="TransitionInSpeedType"/> property.
        /// </summary>
        private const string TransitionInSpeedTypePropertyName = "TransitionInSpeedType";
        /// <summary>
        /// Like TransitionInMode, this starts at the enum default and flows to series through
        /// InitializeSeries and the OnPropertyUpdated loop.
        /// </summary>
        private TransitionInSpeedType _TransitionInSpeedType;

        /// <summary>
        /// Gets/sets controls how long on average it takes for data items to animate for animated transition in.
        /// </summary>
        [WidgetDefaultString("auto")]
        public TransitionInSpeedType TransitionInSpeedType
        {
            get
            {
                return this._TransitionInSpeedType;
            }
            set
            {
                TransitionInSpeedType oldValue = this.TransitionInSpeedType;
                if (value != oldValue)
                {

                    this._TransitionInSpeedType = value;

                    this.OnPropertyUpdated(TransitionInSpeedTypePropertyName, oldValue, this.TransitionInSpeedType);
                }
            }
        }
        #endregion //TransitionInSpeedType

        #region XAxisInterval

        /// <summary>
        /// Identifies the <see cref="XAxisInterval"/> property.
        /// </summary>
        private const string XAxisIntervalPropertyName = "XAxisInterval";
        /// <summary>
        /// Starts at 0 and is only forwarded to XAxis.Interval by OnPropertyUpdated. Because the
        /// setter ignores equal values, assigning 0 while the field is still 0 never writes to the
        /// axis, and the axis keeps its own initial interval.
        /// </summary>
        private double _XAxisInterval;

        /// <summary>
        /// Gets/sets interval on X axis.
        /// </summary>
        public double XAxisInterval
        {
            get
            {
                return this._XAxisInterval;
            }
            set
            {
                double oldValue = this.XAxisInterval;
                // A changed value is stored first and then announced. OnPropertyUpdated reads the
                // property again, so the axis receives the stored value.
                if (value != oldValue)
                {


                    this._XAxisInterval = value;



                    this.OnPropertyUpdated(XAxisIntervalPropertyName, oldValue, this.XAxisInterval);
                }
            }
        }
        #endregion //XAxisInterval

        #region XAxisMinorInterval

        /// <summary>
        /// Identifies the <see cref="XAxisMinorInterval"/> property.
        /// </summary>
        private const string XAxisMinorIntervalPropertyName = "XAxisMinorInterval";
        /// <summary>
        /// Starts at 0. As with XAxisInterval, it is forwarded only on change, so the axis keeps
        /// its own minor interval until a nonzero value is assigned.
        /// </summary>
        private double _XAxisMinorInterval;

        /// <summary>
        /// Gets/sets minor interval on X axis.
        /// </summary>
        public double XAxisMinorInterval
        {
            get
            {
                return this._XAxisMinorInterval;
            }
            set
            {
                double oldValue = this.XAxisMinorInterval;
                if (value != oldValue)
                {


                    this._XAxisMinorInterval = value;



                    this.OnPropertyUpdated(XAxisMinorIntervalPropertyName, oldValue, this.XAxisMinorInterval);
                }
            }
        }
        #endregion //XAxisMinorInterval

        #region XAxisGap

        /// <summary>
        /// Identifies the <see cref="XAxisGap"/> property.
        /// </summary>
        private const string XAxisGapPropertyName = "XAxisGap";
        /// <summary>
        /// Forwarded to XAxis.Gap on change. It starts at 0, so the axis gap is untouched until a
        /// different value is set.
        /// </summary>
        private double _XAxisGap;

        /// <summary>
        /// Gets/sets gap between bars on X axis.
        /// </summary>
        public double XAxisGap
        {
            get
            {
                return this._XAxisGap;
            }
            set
            {
                double oldValue = this.XAxisGap;
                if (value != oldValue)
                {

                    this._XAxisGap = value;

                    this.OnPropertyUpdated(XAxisGapPropertyName, oldValue, this.XAxisGap);
                }
            }
        }
        #endregion //XAxisGap

        #region XAxisOverlap

        /// <summary>
        /// Identifies the <see cref="XAxisOverlap"/> property.
        /// </summary>
        private const string XAxisOverlapPropertyName = "XAxisOverlap";
        /// <summary>
        /// Forwarded to XAxis.Overlap on change. It starts at 0, like the gap.
        /// </summary>
        private double _XAxisOverlap;

        /// <summary>
        /// Gets/sets the overlap between bars.
        /// </summary>
        public double XAxisOverlap
        {
            get
            {
                return this._XAxisOverlap;
            }
            set
            {
                double oldValue = this.XAxisOverlap;
                if (value != oldValue)
                {

                    this._XAxisOverlap = value;

                    this.OnPropertyUpdated(XAxisOverlapPropertyName, oldValue, this.XAxisOverlap);
                }
            }
        }
        #endregion //XAxisOverlap

        #region YAxisInterval

        /// <summary>
        /// Identifies the <see cref="YAxisInterval"/> property.
        /// </summary>
        private const string YAxisIntervalPropertyName = "YAxisInterval";
        /// <summary>
        /// Starts as NaN. NaN compares unequal to itself, so assigning NaN while the field already
        /// holds NaN still passes the inequality test in the setter and pushes NaN to
        /// YAxis.Interval again.
        /// </summary>
        private double _YAxisInterval = double.NaN;

        /// <summary>
        /// Gets/sets the interval on Y axis.
        /// </summary>
        [WidgetDefaultNumber(Double.NaN)]
        public double YAxisInterval
        {
            get
            {
                return this._YAxisInterval;
            }
            set
            {
                double oldValue = this.YAxisInterval;
                // For doubles this test is true for NaN against NaN. Only non-NaN equal values
                // skip the notification.
                if (value != oldValue)
                {

                    this._YAxisInterval = value;

                    this.OnPropertyUpdated(YAxisIntervalPropertyName, oldValue, this.YAxisInterval);
                }
            }
        }
        #endregion //YAxisInterval

        #region YAxisIsLogarithmic

        /// <summary>
        /// Identifies the <see cref="YAxisIsLogarithmic"/> property.
        /// </summary>
        private const string YAxisIsLogarithmicPropertyName = "YAxisIsLogarithmic";
        /// <summary>
        /// Besides being pushed on change, ResetAxes copies this flag back onto the Y axis. That
        /// undoes a logarithmic scale that RepopulateAxisBasedOn forced on from a data series'
        /// suggestion.
        /// </summary>
        private bool _YAxisIsLogarithmic;

        /// <summary>
        /// Gets/sets whether values on Y axis is displayed using a logarithmic scale.
        /// </summary>
        public bool YAxisIsLogarithmic
        {
            get
            {
                return this._YAxisIsLogarithmic;
            }
            set
            {
                bool oldValue = this.YAxisIsLogarithmic;
                if (value != oldValue)
                {

                    this._YAxisIsLogarithmic = value;

                    this.OnPropertyUpdated(YAxisIsLogarithmicPropertyName, oldValue, this.YAxisIsLogarithmic);
                }
            }
        }
        #endregion //YAxisIsLogarithmic

        #region YAxisLogarithmBase

        /// <summary>
        /// Identifies the <see cref="YAxisLogarithmBase"/> property.
        /// </summary>
        private const string YAxisLogarithmBasePropertyName = "YAxisLogarithmBase";
        /// <summary>
        /// Defaults to 10. ResetAxes copies it onto the Y axis together with YAxisIsLogarithmic,
        /// and OnPropertyUpdated forwards later changes.
        /// </summary>
        private int _YAxisLogarithmBase = 10;

        /// <summary>
        /// Gets/sets logarithm base on Y axis.
        /// </summary>
        public int YAxisLogarithmBase
        {
            get
            {
                return this._YAxisLogarithmBase;
            }
            set
            {
                int oldValue = this.YAxisLogarithmBase;
                if (value != oldValue)
                {

                    this._YAxisLogarithmBase = value;

                    this.OnPropertyUpdated(YAxisLogarithmBasePropertyName, oldValue, this.YAxisLogarithmBase);
                }
            }
        }
        #endregion //YAxisLogarithmBase

        #region YAxisMinimumValue

        /// <summary>
        /// Identifies the <see cref="YAxisMinimumValue"/> property.
        /// </summary>
        private const string YAxisMinimumValuePropertyName = "YAxisMinimumValue";
        /// <summary>
        /// NaN by default. Like YAxisInterval, it is re-sent to the axis whenever NaN is assigned
        /// again, because NaN never equals NaN.
        /// </summary>
        private double _YAxisMinimumValue = Double.NaN;

        /// <summary>
        /// Gets/sets smallest Y value shown at the bottom of the chart.
        /// </summary>
        [WidgetDefaultNumber(Double.NaN)]
        public double YAxisMinimumValue
        {
            get
            {
                return this._YAxisMinimumValue;
            }
            set
            {
                double oldValue = this.YAxisMinimumValue;
                if (value != oldValue)
                {

                    this._YAxisMinimumValue = value;

                    this.OnPropertyUpdated(YAxisMinimumValuePropertyName, oldValue, this.YAxisMinimumValue);
                }
            }
        }
        #endregion //YAxisMinimumValue

        #region YAxisMaximumValue

        /// <summary>
        /// Identifies the <see cref="YAxisMaximumValue"/> property.
        /// </summary>
        private const string YAxisMaximumValuePropertyName = "YAxisMaximumValue";
        /// <summary>
        /// NaN by default and forwarded to YAxis.MaximumValue on change. Reassigning NaN re-sends
        /// it, for the same reason as the minimum.
        /// </summary>
        private double _YAxisMaximumValue = Double.NaN;

        /// <summary>
        /// Gets/sets maximum Y value shown at the top of the chart.
        /// </summary>
        [WidgetDefaultNumber(Double.NaN)]
        public double YAxisMaximumValue
        {
            get
            {
                return this._YAxisMaximumValue;
            }
            set
            {
                double oldValue = this.YAxisMaximumValue;
                if (value != oldValue)
                {

                    this._YAxisMaximumValue = value;

                    this.OnPropertyUpdated(YAxisMaximumValuePropertyName, oldValue, this.YAxisMaximumValue);
                }
            }
        }
        #endregion //YAxisMaximumValue

        #region YAxisMinorInterval

        /// <summary>
        /// Identifies the <see cref="YAxisMinorInterval"/> property.
        /// </summary>
        private const string YAxisMinorIntervalPropertyName = "YAxisMinorInterval";
        /// <summary>
        /// Starts at 0, unlike YAxisInterval, and is forwarded to YAxis.MinorInterval only when it
        /// changes.
        /// </summary>
        private double _YAxisMinorInterval;

        /// <summary>
        /// Gets/sets minor interval on Y axis.
        /// </summary>
        public double YAxisMinorInterval
        {
            get
            {
                return this._YAxisMinorInterval;
            }
            set
            {
                double oldValue = this.YAxisMinorInterval;
                if (value != oldValue)
                {

                    this._YAxisMinorInterval = value;

                    this.OnPropertyUpdated(YAxisMinorIntervalPropertyName, oldValue, this.YAxisMinorInterval);
                }
            }
        }
        #endregion //YAxisMinorInterval

        #region XAxisActualMinimum

        /// <summary>
        /// Gets the actual minimum value of the X axis.
        /// </summary>
        public double XAxisActualMinimum
        {
            get
            {
                // Read live from the axis with nothing cached here. HandleXAxisPropertyChanged
                // raises the matching notification when the axis reports ActualMinimum.
                return XAxis.ActualMinimum;
            }
        }
        #endregion //XAxisActualMinimum

        #region XAxisActualMaximum

        /// <summary>
        /// Gets the actual maximum value of the X axis.
        /// </summary>
        public double XAxisActualMaximum
        {
            get
            {
                // Read live from the axis. Its change notification is relayed from the axis's
                // ActualMaximum event.
                return XAxis.ActualMaximum;
            }
        }
        #endregion //XAxisActualMaximum

        #region YAxisActualMinimum

        /// <summary>
        /// Gets the actual minimum value of the Y axis.
        /// </summary>
        public double YAxisActualMinimum
        {
            get
            {
                // The axis property is ActualMinimumValue, while this chart exposes it as
                // YAxisActualMinimum. HandleYAxisPropertyChanged translates between the two names.
                return YAxis.ActualMinimumValue;
            }
        }
        #endregion //YAxisActualMinimum

        #region YAxisActualMaximum

        /// <summary>
        /// Gets the actual maximum value of the Y axis.
        /// </summary>
        public double YAxisActualMaximum
        {
            get
            {
                // Read live from YAxis.ActualMaximumValue. The notification is relayed under the
                // name YAxisActualMaximum.
                return YAxis.ActualMaximumValue;
            }
        }
        #endregion //YAxisActualMaximum

        #region NegativeBrushes

        /// <summary>
        /// Identifies the <see cref="NegativeBrushes"/> property.
        /// </summary>
        private const string NegativeBrushesPropertyName = "NegativeBrushes";
        /// <summary>
        /// Starts null. InitializeSeries and OnPropertyUpdated pass it, together with the series
        /// index, to ArrayUtil.GetModulus to choose the brush for each series that supports
        /// negative colors.
        /// </summary>
        private BrushCollection _NegativeBrushes;

        /// <summary>
        /// Gets/sets the Brush collection used to apply custom brushes to the series at the negative side of the chart.
        /// </summary>
        [XamWrapperCreateDefaultValue()]
        [WFSuppressWidgetMember]
        public BrushCollection NegativeBrushes
        {
            get
            {
                return this._NegativeBrushes;
            }
            set
            {
                BrushCollection oldValue = this.NegativeBrushes;
                // Only assigning a different collection reaches OnPropertyUpdated. Editing the
                // items of the current collection does not pass through this setter, so existing
                // series are not updated by it.
                if (value != oldValue)
                {

                    this._NegativeBrushes = value;

                    this.OnPropertyUpdated(NegativeBrushesPropertyName, oldValue, this.NegativeBrushes);
                }
            }
        }
        #endregion //NegativeBrushes

        #region NegativeOutlines

        /// <summary>
        /// Identifies the <see cref="NegativeOutlines"/> property.
        /// </summary>
        private const string NegativeOutlinesPropertyName = "NegativeOutlines";
        /// <summary>
        /// Paired with NegativeBrushes. Both values are always passed together to
        /// SetNegativeColors, so a change to either one reapplies both.
        /// </summary>
        private BrushCollection _NegativeOutlines;

        /// <summary>
        /// Gets/sets the Brush collection used to apply outline brushes to the series below negative side of the chart.
        /// </summary>
        [XamWrapperCreateDefaultValue()]
        [WFSuppressWidgetMember]
        public BrushCollection NegativeOutlines
        {
            get
            {
                return this._NegativeOutlines;
            }
            set
            {
                BrushCollection oldValue = this.NegativeOutlines;
                if (value != oldValue)
                {

                    this._NegativeOutlines = value;

                    this.OnPropertyUpdated(NegativeOutlinesPropertyName, oldValue, this.NegativeOutlines);
                }
            }
        }
        #endregion //NegativeOutlines

        #region AnimateSeriesWhenAxisRangeChanges

        /// <summary>
        /// Identifies the <see cref="AnimateSeriesWhenAxisRangeChanges"/> property.
        /// </summary>
        private const string AnimateSeriesWhenAxisRangeChangesPropertyName = "AnimateSeriesWhenAxisRangeChanges";
        /// <summary>
        /// Copied onto the hosted data chart in InitializeChart. OnPropertyUpdated also pushes
        /// changes when a data chart exists, and stores only the field while there is none.
        /// </summary>
        private bool _AnimateSeriesWhenAxisRangeChanges;

        /// <summary>
        /// Gets/sets whether series animation is enabled when the axis range changes.
        /// </summary>
        [WidgetDefaultBoolean(false)]
        public bool AnimateSeriesWhenAxisRangeChanges
        {
            get
            {
                return this._AnimateSeriesWhenAxisRangeChanges;
            }
            set
            {
                bool oldValue = this.AnimateSeriesWhenAxisRangeChanges;
                if (value != oldValue)
                {
                    this._AnimateSeriesWhenAxisRangeChanges = value;
                    this.OnPropertyUpdated(AnimateSeriesWhenAxisRangeChangesPropertyName, oldValue, this.AnimateSeriesWhenAxisRangeChanges);
                }
            }
        }
        #endregion //AnimateSeriesWhenAxisRangeChanges

        #region YAxisAbbreviateLargeNumbers

        /// <summary>
        /// Identifies the <see cref="YAxisAbbreviateLargeNumbers"/> property.
        /// </summary>
        private const string YAxisAbbreviateLargeNumbersPropertyName = "YAxisAbbreviateLargeNumbers";
        /// <summary>
        /// Defaults to true. It reaches the Y axis when InitializeYAxis runs and through OnYAxis on
        /// change, in both cases by casting the axis to NumericYAxis.
        /// </summary>
        private Boolean _YAxisAbbreviateLargeNumbers = true;

        /// <summary>
        /// Gets/sets whether large numbers should be abbreviated on the y axis.
        /// </summary>
        [WidgetDefaultBoolean(true)]
        public Boolean YAxisAbbreviateLargeNumbers
        {
            get
            {
                return this._YAxisAbbreviateLargeNumbers;
            }
            set
            {
                var oldValue = this.YAxisAbbreviateLargeNumbers;
                if (value != oldValue)
                {
                    this._YAxisAbbreviateLargeNumbers = value;
                    this.OnPropertyUpdated(YAxisAbbreviateLargeNumbersPropertyName, oldValue, this.YAxisAbbreviateLargeNumbers);
                }
            }
        }
        #endregion //YAxisAbbreviateLargeNumbers

        #endregion //Public

        #region Internal

        #region XAxis

        [DontObfuscate]
        [TSSuppressSynthesizedInitializer]
        private CategoryXAxis XAxis { get; set; }
        #endregion //XAxis

        #region YAxis

        [DontObfuscate]
        [TSSuppressSynthesizedInitializer]
        private NumericYAxis YAxis { get; set; }
        #endregion //YAxis

        #endregion //Internal

        #endregion //Members

        #region Overrides

        #region CreateAxes

        /// <summary>
        /// Creates a fresh category axis each time it is called; only CreateAxes calls it.
        /// </summary>
        private CategoryXAxis CreateXAxis()
        {
            return new CategoryXAxis();
        }

        private NumericYAxis CreateYAxis()
        {
            return new NumericYAxis();
        }

        /// <summary>
        /// Creates both axes, names them "xAxis" and "yAxis", and subscribes to their change
        /// events, so that actual-range changes surface as this chart's notifications.
        /// </summary>
        protected override void CreateAxes()
        {
            this.XAxis = this.CreateXAxis();
            this.XAxis.Name = "xAxis";
            // Without this handler, bindings to XAxisActualMinimum and XAxisActualMaximum would
            // never hear that the axis range changed.
            this.XAxis.PropertyChanged += this.HandleXAxisPropertyChanged;

            this.YAxis = this.CreateYAxis();
            this.YAxis.Name = "yAxis";
            this.YAxis.PropertyChanged += this.HandleYAxisPropertyChanged;

            // Both axes are left with a non-null label settings object whenever the axis did not
            // already have one.
            if (this.XAxis.LabelSettings == null)
            {
                this.XAxis.LabelSettings = new AxisLabelSettings();
            }
            if (this.YAxis.LabelSettings == null)
            {
                this.YAxis.LabelSettings = new AxisLabelSettings();
            }
        }

        #endregion //CreateAxes
        #region CreateExternalObject

        internal override XamDomainChart CreateExternalObject()
        {
            // The wrapper receives this instance. The change call is made with an empty property
            // name before the wrapper is returned to the caller.
            var domain = new XamCategoryChart(this);
            domain.OnImplementation_PropertyChanged(String.Empty);
            return domain;
        }
        #endregion //CreateExternalObject
        #region HandleXAxisPropertyChanged

        /// <summary>
        /// Renames the two actual-range properties from the axis to the chart's property names. Any
        /// other axis property change is ignored.
        /// </summary>
        private void HandleXAxisPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ActualMinimum":
                    this.RaisePropertyChanged("XAxisActualMinimum");
                    break;
                case "ActualMaximum":
                    this.RaisePropertyChanged("XAxisActualMaximum");
                    break;
            }
        }
        #endregion //HandleXAxisPropertyChanged
        #region HandleYAxisPropertyChanged

        /// <summary>
        /// Same relay as for the X axis. Here ActualMinimumValue becomes YAxisActualMinimum and
        /// ActualMaximumValue becomes YAxisActualMaximum.
        /// </summary>
        private void HandleYAxisPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ActualMinimumValue":
                    this.RaisePropertyChanged("YAxisActualMinimum");
                    break;
                case "ActualMaximumValue":
                    this.RaisePropertyChanged("YAxisActualMaximum");
                    break;
            }
        }
        #endregion //HandleYAxisPropertyChanged
        #region InitializeChart

        /// <summary>
        /// The base initialization runs first, and then the data chart takes the current animation
        /// flag. Later changes go through OnPropertyUpdated.
        /// </summary>
        protected override void InitializeChart(XamDataChart dataChart)
        {
            base.InitializeChart(dataChart);
            dataChart.AnimateSeriesWhenAxisRangeChanges = this.AnimateSeriesWhenAxisRangeChanges;
        }

        #endregion //InitializeChart
        #region InitializeSeries

        /// <summary>
        /// Allows any additional initialization to a series before being put into the chart.
        /// </summary>
        protected override void InitializeSeries(Series series, int index)
        {
            // The base setup runs for every series. Series that are not
            // HorizontalAnchoredCategorySeries stop after it and get none of the category settings
            // below.
            base.InitializeSeries(series, index);

            var catSeries = series as HorizontalAnchoredCategorySeries;
            if (catSeries == null) { return; }

            catSeries.MarkerCollisionAvoidance = this.MarkerCollisionAvoidance;
            catSeries.IsTransitionInEnabled = this.IsTransitionInEnabled;
            catSeries.TransitionInMode = this.TransitionInMode;
            catSeries.TransitionInSpeedType = this.TransitionInSpeedType;

            // The series index chooses among TrendLineBrushes through ArrayUtil.GetModulus. Type
            // and thickness are shared by all series.
            catSeries.TrendLineBrush = ArrayUtil.GetModulus(this.TrendLineBrushes, index);
            catSeries.TrendLineType = this.TrendLineType;
            catSeries.TrendLineThickness = this.TrendLineThickness;
            // The marker type is resolved per series and index. ApplyMarkers repeats the same call
            // together with the collision-avoidance setting.
            catSeries.MarkerType = this.ResolveMarkerType(series, index);

            // Negative brushes and outlines are applied only when the series reports that it
            // supports negative colors; otherwise they are skipped.
            if (series.IsNegativeColorSupported)
            {
                series.SetNegativeColors(ArrayUtil.GetModulus(this.NegativeBrushes, index), ArrayUtil.GetModulus(this.NegativeOutlines, index));
            }
        }
        #endregion //InitializeSeries
        #region InitializeYAxis

        protected override void InitializeYAxis(Axis yAxis)
        {
            base.InitializeYAxis(yAxis);
            ((NumericYAxis)yAxis).AbbreviateLargeNumbers = this.YAxisAbbreviateLargeNumbers;
        }
        #endregion //InitializeYAxis

        #region RepopulateSeriesFromDataAdapter

        protected override void RepopulateSeriesFromDataAdapter()
        {
            // The base rebuild runs first, so the X axis label and items are taken from the series
            // that the rebuild just produced.
            base.RepopulateSeriesFromDataAdapter();

            this.XAxis.Label = XYChart.GetXAxisLabel(this.XAxis, this.DataAdapter.DataSeries);

            // The category axis shows the items of the first series. With no data chart or no
            // series, the axis ItemsSource is cleared to null.
            this.XAxis.ItemsSource = this.DataChart != null && this.DataChart.Series.Count > 0
                ? this.DataChart.Series[0].ItemsSource
                : null;
        }

        #endregion //RepopulateSeriesFromDataAdapter

        #region HorizontalAnchoredCategorySeries 

        private HorizontalAnchoredCategorySeries GetSeriesFromExternalChart(DataSeriesType seriesType_)
        {
            return null;
        }

        /// <summary>
        /// Maps an explicit chart type straight to a series class. Only Auto looks at the suggested
        /// type, and any unlisted type falls back to ColumnSeries. For example, Column gives
        /// ColumnSeries, and Auto with a suggestion of Bar also gives ColumnSeries.
        /// </summary>
        private HorizontalAnchoredCategorySeries SeriesFromChartType(
            CategoryChartType chartType,
            DataSeriesType suggestedType)
        {
            switch (chartType)
            {
                case CategoryChartType.Column:
                    return new ColumnSeries();
                case CategoryChartType.Point:
                    return new PointSeries();
                case CategoryChartType.Line:
                    return new LineSeries();
                case CategoryChartType.Area:
                    return new AreaSeries();
                case CategoryChartType.Spline:
                    return new SplineSeries();
                case CategoryChartType.SplineArea:
                    return new SplineAreaSeries();
                case CategoryChartType.StepLine:
                    return new StepLineSeries();
                case CategoryChartType.StepArea:
                    return new StepAreaSeries();
                case CategoryChartType.Waterfall:
                    return new WaterfallSeries();
                case CategoryChartType.Auto:
                    return GetSeriesFromSuggestedSeriesType(suggestedType);
                default:
                    return new ColumnSeries();
            }
        }

        /// <summary>
        /// Bar is the only suggestion whose name differs from its class and maps to ColumnSeries.
        /// Any suggestion not listed also gives ColumnSeries.
        /// </summary>
        private HorizontalAnchoredCategorySeries GetSeriesFromSuggestedSeriesType(DataSeriesType suggestedType)
        {
            switch (suggestedType)
            {
                case DataSeriesType.Area:
                    return new AreaSeries();
                case DataSeriesType.Bar:
                    return new ColumnSeries();
                case DataSeriesType.Line:
                    return new LineSeries();
                case DataSeriesType.Point:
                    return new PointSeries();
                case DataSeriesType.Spline:
                    return new SplineSeries();
                case DataSeriesType.SplineArea:
                    return new SplineAreaSeries();
                case DataSeriesType.StepArea:
                    return new StepAreaSeries();
                case DataSeriesType.StepLine:
                    return new StepLineSeries();
                case DataSeriesType.Waterfall:
                    return new WaterfallSeries();
                default:
                    return new ColumnSeries();
            }
        }
        #endregion //HorizontalAnchoredCategorySeries

        #region GetScaledValueX

        /// <summary>
        /// Gets the scaled/pixel value on the X Axis for a given unscaled value.
        /// </summary>
        /// <param name="unscaledValue"> Value to get pixel value for.</param>
        /// <returns> Scaled value</returns>
        [TreatAsPX()]
        public double GetScaledValueX(double unscaledValue)
        {
            // The scaler parameters are rebuilt on each call from the current window rectangle,
            // viewport and axis inversion, so the result follows the present zoom and layout.
            return this.XAxis.GetScaledValue(unscaledValue, new ScalerParams(this.WindowRect, this.Viewport, this.XAxis.IsInverted));
        }
        #endregion //GetScaledValueX
        #region GetUnscaledValueX

        /// <summary>
        /// Gets the value based the X position relative to the Axis.
        /// </summary>
        /// <param name="scaledValue">The X/width position to get value for.</param>
        /// <returns>The value the position corresponds to.</returns>
        public double GetUnscaledValueX([TreatAsPX()] double scaledValue)
        {
            // This is the inverse of GetScaledValueX, using the same freshly built scaler
            // parameters. A pixel position becomes a category-axis value.
            return this.XAxis.GetUnscaledValue(scaledValue, new ScalerParams(this.WindowRect, this.Viewport, this.XAxis.IsInverted));
        }
        #endregion //GetUnscaledValueX
        #region GetScaledValueY

        /// <summary>
        /// Gets the scaled/pixel value on the Y Axis for a given unscaled value.
        /// </summary>
        /// <param name="unscaledValue"> Value to get pixel value for.</param>
        /// <returns> Scaled value</returns>
        [TreatAsPX()]
        public double GetScaledValueY(double unscaledValue)
        {
            // Converts a Y value to a pixel position under the current window, viewport and
            // inversion of the numeric axis.
            return this.YAxis.GetScaledValue(unscaledValue, new ScalerParams(this.WindowRect, this.Viewport, this.YAxis.IsInverted));
        }
        #endregion //GetScaledValueY
        #region GetUnscaledValueY

        /// <summary>
        /// Gets the value based the Y position relative to the Axis.
        /// </summary>
        /// <param name="scaledValue">The Y/height position to get value for.</param>
        /// <returns>The value the position corresponds to.</returns>
        public double GetUnscaledValueY([TreatAsPX()]double scaledValue)
        {
            // Converts a pixel position on the Y axis back to a data value, using parameters built
            // the same way as in GetScaledValueY.
            return this.YAxis.GetUnscaledValue(scaledValue, new ScalerParams(this.WindowRect, this.Viewport, this.YAxis.IsInverted));
        }
        #endregion //GetUnscaledValueY
        #region GetSeriesType

        /// <summary>
        /// Mirrors SeriesFromChartType at the level of data series types. Column and any unlisted
        /// type report Bar, and Auto passes the data series' own suggestion through unchanged.
        /// </summary>
        protected override DataSeriesType GetSeriesType(DataSeries ds)
        {
            switch (this.ChartType)
            {
                case CategoryChartType.Area:
                    return DataSeriesType.Area;
                case CategoryChartType.Line:
                    return DataSeriesType.Line;
                case CategoryChartType.Point:
                    return DataSeriesType.Point;
                case CategoryChartType.Spline:
                    return DataSeriesType.Spline;
                case CategoryChartType.SplineArea:
                    return DataSeriesType.SplineArea;
                case CategoryChartType.StepArea:
                    return DataSeriesType.StepArea;
                case CategoryChartType.StepLine:
                    return DataSeriesType.StepLine;
                case CategoryChartType.Waterfall:
                    return DataSeriesType.Waterfall;
                case CategoryChartType.Auto:
                    return ds.SuggestedSeries;
                case CategoryChartType.Column:
                default:
                    return DataSeriesType.Bar;
            }
        }
        #endregion //GetSeriesType
        #region CreateSeries

        protected override Series CreateSeries(DataSeries ds, DataSeriesType resolvedSeries)
        {
            // The concrete class comes from ChartType and the data series' suggestion through
            // SeriesFromChartType, not from the resolvedSeries argument.
            HorizontalAnchoredCategorySeries categorySeries = this.SeriesFromChartType(this.ChartType, ds.SuggestedSeries);
            // The value path is taken from the data series hint with the Value intent.
            categorySeries.ValueMemberPath = ds.FindMatchingHint(DataSeriesIntent.Value).Path;

            // Every category series shares the chart's single X and Y axis. ResetSeries later
            // detaches them again.
            categorySeries.XAxis = this.XAxis;
            categorySeries.YAxis = this.YAxis;
            return categorySeries;
        }
        #endregion //CreateSeries
        #region RepopulateAxisBasedOn

        /// <summary>
        /// A data series that suggests a logarithmic secondary axis turns the Y axis logarithmic
        /// with base 10. This happens even if YAxisLogarithmBase holds another value, until
        /// ResetAxes copies the user settings back.
        /// </summary>
        protected override void RepopulateAxisBasedOn(DataSeries ds)
        {
            if (ds.SuggestedSecondaryAxis == DataSeriesAxisType.Logarithmic)
            {
                this.YAxis.IsLogarithmic = true;
                this.YAxis.LogarithmBase = 10;
            }
        }
        #endregion //RepopulateAxisBasedOn
        #region ResetAxes

        /// <summary>
        /// Restores the Y axis logarithmic flag and base from this chart's properties. This
        /// overwrites anything RepopulateAxisBasedOn set from data suggestions.
        /// </summary>
        protected override void ResetAxes()
        {
            this.YAxis.IsLogarithmic = this.YAxisIsLogarithmic;
            this.YAxis.LogarithmBase = this.YAxisLogarithmBase;
        }
        #endregion //ResetAxes
        #region ResetSeries

        /// <summary>
        /// After the base reset, a category series is detached from both shared axes. Other series
        /// are left as the base reset left them.
        /// </summary>
        protected override void ResetSeries(Series series)
        {
            base.ResetSeries(series);

            var catSeries = series as HorizontalAnchoredCategorySeries;
            if (catSeries == null) { return; }

            catSeries.XAxis = null;
            catSeries.YAxis = null;
        }
        #endregion //ResetSeries


        /// <summary>
        /// A new list is built on each read. It holds nine types, with Bar standing for column
        /// charts, to match the Column-to-Bar mapping in GetSeriesType.
        /// </summary>
        protected override List<DataSeriesType> SupportedDataSeries
        {
            get
            {
                return new List<DataSeriesType> {
                      DataSeriesType.Area
                    , DataSeriesType.Bar
                    , DataSeriesType.Line
                    , DataSeriesType.Point
                    , DataSeriesType.Spline
                    , DataSeriesType.SplineArea
                    , DataSeriesType.StepArea
                    , DataSeriesType.StepLine
                    , DataSeriesType.Waterfall
                };
            }
        }

        #region SupportedDataRules

        /// <summary>
        /// A new list of two adapter rules is built on each read.
        /// </summary>
        protected override List<IDataSeriesAdapterRule> SupportedDataRules
        {
            get
            {
                return new List<IDataSeriesAdapterRule>
                {
                      new SimpleCategorySeriesRule()
                    , new SubCollectionsRule()
                };
            }
        }

        #endregion //SupportedDataRules
        #region ApplyMarkers

        /// <summary>
        /// Reapplies only the marker settings. Non-category series are skipped without error.
        /// </summary>
        protected override void ApplyMarkers(Series series, Int32 index)
        {
            var catSeries = series as HorizontalAnchoredCategorySeries;
            if (catSeries != null)
            {
                catSeries.MarkerCollisionAvoidance = this.MarkerCollisionAvoidance;
                catSeries.MarkerType = this.ResolveMarkerType(series, index);
            }
        }
        #endregion //ApplyMarkers

        #region Helpers

        /// <summary>
        /// Adapts a single-argument action to the indexed overload by discarding the index.
        /// </summary>
        private void ForEachSeries(Action<HorizontalAnchoredCategorySeries> action)
        {
            this.ForEachSeries((series, index) => action(series));
        }

        /// <summary>
        /// Does nothing while there is no data chart. Otherwise it visits series in chart order and
        /// passes each position as the index, which the negative-color case uses to choose brushes.
        /// </summary>
        private void ForEachSeries(Action<HorizontalAnchoredCategorySeries, Int32> action)
        {
            if (this.DataChart == null) { return; }

            for (Int32 index = 0; index < this.DataChart.Series.Count; ++index)
            {
                // Each series is passed to the action after an `as` cast to the category series
                // type.
                action(this.DataChart.Series[index] as HorizontalAnchoredCategorySeries, index);
            }
        }

        #endregion //Helpers

        #region GetAxis

        /// <summary>
        /// Exposes the owned category axis to the base chart logic.
        /// </summary>
        protected override Axis GetXAxis()
        {
            return this.XAxis;
        }
        /// <summary>
        /// Exposes the owned numeric axis to the base chart logic.
        /// </summary>
        protected override Axis GetYAxis()
        {
            return this.YAxis;
        }
        #endregion //GetAxis




        #region OnPropertyUpdated

        /// <summary>
        /// The base handler runs first. Then the property name, always one of the constants passed
        /// by the setters above, selects where the new value is pushed.
        /// </summary>
        protected override void OnPropertyUpdated(String propertyName, object oldValue, object newValue)
        {
            base.OnPropertyUpdated(propertyName, oldValue, newValue);
            switch (propertyName)
            {
                case ChartTypePropertyName:
                    // A chart type change rebuilds every series, because the series class itself
                    // depends on the type.
                    this.RepopulateSeriesFromDataAdapter();
                    break;
                case MarkerCollisionAvoidancePropertyName:
                    // Series-level settings are written onto each existing series. New series
                    // receive the same values later through InitializeSeries.
                    this.ForEachSeries(series => series.MarkerCollisionAvoidance = this.MarkerCollisionAvoidance);
                    break;
                case IsTransitionInEnabledPropertyName:
                    this.ForEachSeries(series => series.IsTransitionInEnabled = this.IsTransitionInEnabled);
                    break;
                case TransitionInModePropertyName:
                    this.ForEachSeries(series => series.TransitionInMode = this.TransitionInMode);
                    break;
                case TransitionInSpeedTypePropertyName:
                    this.ForEachSeries(series => series.TransitionInSpeedType = this.TransitionInSpeedType);
                    break;
                case XAxisIntervalPropertyName:
                    // Axis settings are forwarded directly to the owned axes. This assumes the
                    // axes already exist, as set up during construction.
                    this.XAxis.Interval = this.XAxisInterval;
                    break;
                case XAxisMinorIntervalPropertyName:
                    this.XAxis.MinorInterval = this.XAxisMinorInterval;
                    break;
                case XAxisGapPropertyName:
                    this.XAxis.Gap = this.XAxisGap;
                    break;
                case XAxisOverlapPropertyName:
                    this.XAxis.Overlap = this.XAxisOverlap;
                    break;
                case YAxisIntervalPropertyName:
                    this.YAxis.Interval = this.YAxisInterval;
                    break;
                case YAxisIsLogarithmicPropertyName:
                    // This overwrites any logarithmic scale forced by RepopulateAxisBasedOn with
                    // the user's setting.
                    this.YAxis.IsLogarithmic = this.YAxisIsLogarithmic;
                    break;
                case YAxisLogarithmBasePropertyName:
                    this.YAxis.LogarithmBase = this.YAxisLogarithmBase;
                    break;
                case YAxisMinimumValuePropertyName:
                    this.YAxis.MinimumValue = this.YAxisMinimumValue;
                    break;
                case YAxisMaximumValuePropertyName:
                    this.YAxis.MaximumValue = this.YAxisMaximumValue;
                    break;
                case YAxisMinorIntervalPropertyName:
                    this.YAxis.MinorInterval = this.YAxisMinorInterval;
                    break;
                case NegativeBrushesPropertyName:
                case NegativeOutlinesPropertyName:
                    // Both properties share this branch, because SetNegativeColors takes the brush
                    // and the outline together for the same series index.
                    this.ForEachSeries((series, index) =>
                    {
                        if (series.IsNegativeColorSupported)
                        {
                            series.SetNegativeColors(ArrayUtil.GetModulus(this.NegativeBrushes, index), ArrayUtil.GetModulus(this.NegativeOutlines, index));
                        }
                    });
                    break;
                case AnimateSeriesWhenAxisRangeChangesPropertyName:
                    // With no data chart yet, only the field keeps the value. InitializeChart
                    // applies it once a data chart is initialized.
                    if (this.DataChart != null)
                    { this.DataChart.AnimateSeriesWhenAxisRangeChanges = this.AnimateSeriesWhenAxisRangeChanges; }
                    break;
                case YAxisAbbreviateLargeNumbersPropertyName:
                    // The axis handed over by OnYAxis is cast to NumericYAxis before the
                    // abbreviation flag is written, matching the cast in InitializeYAxis.
                    this.OnYAxis(axis => ((NumericYAxis)axis).AbbreviateLargeNumbers = this.YAxisAbbreviateLargeNumbers);
                    break;
            }
        }
        #endregion //OnPropertyUpdated

        #endregion //Overrides
    }
}
