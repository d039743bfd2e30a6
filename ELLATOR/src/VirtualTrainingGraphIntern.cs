/*
 * Draws a live training chart on a visual that has its own dispatcher, and keeps it in step with
 * the shared model singleton. Nothing is built in the constructor. When the container reports its
 * visual loaded, chart_LoadedVisual queues the construction of the graph, axes, line series and
 * strips on that visual's dispatcher, and chart_Loaded then adds them to the graph. The public
 * notification methods first check CanAccess and then queue their work with BeginInvoke, so every
 * change to a chart element happens on the visual's thread. Samples flow from the model's
 * SingleUserTrainingData into the local trainingData collection, and rerangeAxis then moves the
 * time window. An initForm call that arrives before the graph exists is remembered in a flag and
 * carried out by chart_Loaded.
 */
using GARVATRO.CourseManager;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using PELLERIX.Chart;
using PELLERIX.Common;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections.Generic;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO
{

    /// <summary>
    /// Owns the threaded container and every axis, series and strip it shows; Dispose releases only
    /// the container.
    /// </summary>
    internal class VirtualTrainingGraphIntern : IDisposable
    {
        /// <summary>
        /// Local copy of the model's samples, used as Data by all eight time-based lines. It is
        /// created inside the action queued by chart_LoadedVisual, so it is null until then, and it
        /// is only changed on the visual's dispatcher thread.
        /// </summary>
        ObservableCollection<TrainingData> trainingData;
        /// <summary>
        /// Set to null by Dispose; CanAccess tests it, so after disposal no further dispatcher work
        /// is queued.
        /// </summary>
        private ThreadedVisual<System.Windows.Controls.Border> container;
        /// <summary>
        /// Null until the action queued by chart_LoadedVisual runs, which is why most public
        /// methods test chart != null as well as CanAccess.
        /// </summary>
        private Graph chart;

        #region Achsen
        /// <summary>
        /// Shared X axis for every series, strip and marker. rerangeAxis rewrites its Minimum,
        /// Maximum and Interval from PointInTime values and from windows built as multiples of 60.
        /// </summary>
        private Axis _xTimeAxis;
        /// <summary>
        /// _initForm overwrites its Maximum with the device MaxValue for devices that are neither
        /// treadmill nor rower.
        /// </summary>
        private Axis _powerAxis;
        /// <summary>
        /// For rowers, _initForm replaces the maximum with the device MaxValue and sets the
        /// interval to 5 or 2.5 to match.
        /// </summary>
        private Axis _brakeLevelAxis;
        private Axis _speedAxis;
        private Axis _rpmAxis;
        private Axis _spmAxis;
        /// <summary>
        /// _initForm resets the range to 0..20 for treadmills and to -10..10 for the remaining
        /// non-rower devices.
        /// </summary>
        private Axis _gradeAxis;
        /// <summary>
        /// Y axis of _RowerPowerLine, which plots the AvPower member; UpdateAxisVisibility toggles
        /// it through its maxPower argument.
        /// </summary>
        private Axis _rowerPowerAxis;
        /// <summary>
        /// Shared by the pulse line, the compare line, the target and max pulse strips, the five
        /// zone strips and the pulse course bars.
        /// </summary>
        private Axis _pulseAxis;
        #endregion

        #region Kurven
        /// <summary>
        /// Created in initObjects and given axes, members and data in chart_LoadedVisual.
        /// </summary>
        private LineSeries _powerLine;
        private LineSeries _brakeLevelLine;
        private LineSeries _speedLine;
        private LineSeries _rpmLine;
        private LineSeries _spmLine;
        private LineSeries _gradeLine;
        private LineSeries _RowerPowerLine;
        private LineSeries _pulseLine;
        /// <summary>
        /// Takes its points from the model's ComparePulseCurve through members X and Y, not from
        /// trainingData, so sample updates never feed it.
        /// </summary>
        private LineSeries _comparePulseLine;
        #endregion
        #region PuffBereiche
        /// <summary>
        /// Target band between MinTargetRPM and MaxTargetRPM; its caption reads SPM or RPM
        /// depending on the device.
        /// </summary>
        private Strip _rpmAreaStrip;
        private Strip _pulseAreaStrip;
        /// <summary>
        /// Start and end are both bound to MaxPulseValue, so it marks a single pulse value rather
        /// than a range.
        /// </summary>
        private Strip _maxPulseStrip;
        /// <summary>
        /// The five zone strips are wired by genPulseZone to the settings entries PulseZone1 to
        /// PulseZone5.
        /// </summary>
        private Strip _pulseZone1Strip;
        private Strip _pulseZone2Strip;
        private Strip _pulseZone3Strip;
        private Strip _pulseZone4Strip;
        private Strip _pulseZone5Strip;
        /// <summary>
        /// Bars of the course's target pulse per course point, shown only for pulse courses in
        /// which every point carries a pulse.
        /// </summary>
        private WideLineSeries _pulseCourseArea;
        private WideLineSeries _rpmCourseArea;
        #endregion
        /// <summary>
        /// One marker per cool-down entry, kept index-aligned with SingleCoolDownData by
        /// SingleCoolDownDataChanged.
        /// </summary>
        List<RangeMarker> _RangeMarker = new List<RangeMarker>();


        #region Initialization
        /// <summary>
        /// Builds the bare axes, series and strips. It must run on the visual's thread after the
        /// resource dictionaries have been merged, because the strips read their label style from
        /// container.Visual.Resources; chart_LoadedVisual is the only caller.
        /// </summary>
        private void initObjects()
        {
            // Only the minimum is fixed here; Maximum and Interval are left for rerangeAxis to set
            // once at least two samples exist.
            _xTimeAxis = new TimeAxis()
            {
                Orientation = Axis.OrientationEnum.Horizontal,
                Minimum = 0,
                GridBrush = Brushes.LightGray,
                Foreground = Brushes.White,
                ShowGrid = true,
                MainStrokesBrush = Brushes.White,
                ShowMainInterval = true, MainInterval = 60,
                MinorStrokesBrush = Brushes.LightGray
            };           

            // The caption is looked up by key in the application resources and cast to string, so
            // a key that is not found leaves the caption null.
            _powerAxis = new Axis()
            {
                Orientation = Axis.OrientationEnum.Vertical,
                Minimum = 0, 
                Maximum = 600, 
                Interval = 100,
                GridBrush = Brushes.LightGray,
                Foreground = Brushes.Lime,
                ShowGrid = true,
                MainStrokesBrush = Brushes.Lime,
                MinorStrokesBrush = Brushes.Lime,
                Caption = (string)System.Windows.Application.Current.Resources["Axis_Power"]                
            };

            // The one-decimal format matters because _initForm can set a 2.5 interval for rowers,
            // which gives ticks such as 2.5 and 7.5.
            _brakeLevelAxis = new Axis()
            {
                Orientation = Axis.OrientationEnum.Vertical,
                Minimum = 0, 
                Maximum = 30,
                Interval = 5,
                ValueStringFormat = "F1",
                GridBrush = Brushes.LightGray,
                Foreground = Brushes.Lime,
                ShowGrid = true,
                MainStrokesBrush = Brushes.Lime,
                MinorStrokesBrush = Brushes.Lime,
                Caption = (string)System.Windows.Application.Current.Resources["Axis_BrakeLevel"]                
            };

            // _initForm swaps this caption for the miles resource when the current user's route
            // unit is miles.
            _speedAxis = new Axis()
            {
                Orientation = Axis.OrientationEnum.Vertical,
                Minimum = 0, 
                Maximum = 20, 
                Interval = 5,
                ValueStringFormat = "F0",
                GridBrush = Brushes.LightGray,
                Foreground = Brushes.Lime,
                ShowGrid = true,
                MainStrokesBrush = Brushes.Lime,
                MinorStrokesBrush = Brushes.Lime,
                Caption = (string)System.Windows.Application.Current.Resources["Axis_Speed"]                
            };

            // Shared by the RPM line, the RPM target strip and the RPM course bars.
            _rpmAxis = new Axis()
            {
                Orientation = Axis.OrientationEnum.Vertical,
                Minimum = 0, 
                Maximum = 200,
                Interval = 50,
                GridBrush = Brushes.LightGray,
                Foreground = Brushes.Aqua,
                ShowGrid = true,
                MainStrokesBrush = Brushes.Aqua,
                MinorStrokesBrush = Brushes.Aqua,
                Caption = (string)System.Windows.Application.Current.Resources["Axis_RPM"]
            };

            // Y axis of the strokes-per-minute line shown for rowers.
            _spmAxis = new Axis()
            {
                Orientation = Axis.OrientationEnum.Vertical,
                Minimum = 0, 
                Maximum = 100, 
                Interval = 25,
                GridBrush = Brushes.LightGray,
                Foreground = Brushes.Aqua,
                ShowGrid = true,
                MainStrokesBrush = Brushes.Aqua,
                MinorStrokesBrush = Brushes.Aqua,
                Caption = (string)System.Windows.Application.Current.Resources["Axis_SPM"]
            };

            // The Y range starts at 0..20 and is changed per device in _initForm.
            _gradeAxis = new Axis()
            {
                Orientation = Axis.OrientationEnum.Vertical,
                Minimum = 0, 
                Maximum = 20,
                Interval = 5,
                ValueStringFormat = "F0",
                GridBrush = Brushes.LightGray,
                Foreground = Brushes.Magenta,
                ShowGrid = true,
                MainStrokesBrush = Brushes.Magenta,
                MinorStrokesBrush = Brushes.Magenta,
                Caption = (string)System.Windows.Application.Current.Resources["Axis_Grade"]                
            };

            // Range 0..1000 in steps of 200 for the AvPower line; _initForm never changes it.
            _rowerPowerAxis = new Axis()
            {
                Orientation = Axis.OrientationEnum.Vertical,
                Minimum = 0, 
                Maximum = 1000, 
                Interval = 200,
                ValueStringFormat = "F0",
                GridBrush = Brushes.LightGray,
                Foreground = Brushes.Magenta,
                ShowGrid = true,
                MainStrokesBrush = Brushes.Magenta,
                MinorStrokesBrush = Brushes.Magenta,
                Caption = (string)System.Windows.Application.Current.Resources["Axis_RowerPower"]                
            };

            // _initForm hides this axis every time it runs; only UpdateAxisVisibility can show it
            // again.
            _pulseAxis = new Axis()
            {
                Orientation = Axis.OrientationEnum.Vertical,
                Minimum = 0, 
                Maximum = 200,
                Interval = 50,
                GridBrush = Brushes.LightGray,
                Foreground = Brushes.Red,
                ShowGrid = true,
                MainStrokesBrush = Brushes.Red,
                MinorStrokesBrush = Brushes.Red,
                Caption =(string)System.Windows.Application.Current.Resources["Axis_Pulse"]                
            };


            #region Kurven
            // These start empty; axes, members, brushes and data are assigned in
            // chart_LoadedVisual.
            _powerLine = new LineSeries();
            _brakeLevelLine = new LineSeries();
            _speedLine = new LineSeries();
            _rpmLine = new LineSeries();
            _spmLine = new LineSeries();
            _gradeLine = new LineSeries();
            _RowerPowerLine = new LineSeries();
            _pulseLine = new LineSeries();
            _comparePulseLine = new LineSeries();
            #endregion

            #region PuffBereiche
            // Every strip gets the same label style from the visual's resources, which is why the
            // merge has to come first.
            _rpmAreaStrip = new Strip();
            _rpmAreaStrip.LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"];
            _pulseAreaStrip = new Strip();
            _pulseAreaStrip.LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"];
            _maxPulseStrip = new Strip();
            _maxPulseStrip.LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"];
            _pulseZone1Strip = new Strip();
            _pulseZone1Strip.LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"];
            _pulseZone2Strip = new Strip();
            _pulseZone2Strip.LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"];
            _pulseZone3Strip = new Strip();
            _pulseZone3Strip.LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"];
            _pulseZone4Strip = new Strip();
            _pulseZone4Strip.LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"];
            _pulseZone5Strip = new Strip();
            _pulseZone5Strip.LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"];
            // The two course bar series are configured later and stay hidden until a matching
            // course is found.
            _pulseCourseArea = new WideLineSeries();
            _rpmCourseArea = new WideLineSeries();
            #endregion

        }
        #endregion

        #region ShowComparePulseCurve
        /// <summary>
        /// Cached flag. The setter stores the value even when the visual is not accessible yet, so
        /// chart_LoadedVisual and chart_Loaded can apply it later.
        /// </summary>
        bool _ShowComparePulseCurveCopy = false;
        public bool ShowComparePulseCurve
        {
            set
            {
                _ShowComparePulseCurveCopy = value;
                if (CanAccess)
                {
                    // The queued lambda reads the field when it runs, not the value passed in, so
                    // two quick sets both end up applying the latest value.
                    container.VisualDispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            _comparePulseLine.Visibility = _ShowComparePulseCurveCopy ? Visibility.Visible : Visibility.Collapsed;

                        })
                    );
                }
            }
            get
            {
                return _ShowComparePulseCurveCopy;
            }
        }
        #endregion

        #region PuffBereich
        /// <summary>
        /// Same cache-then-dispatch pattern as ShowComparePulseCurve, applied to the target pulse
        /// strip.
        /// </summary>
        bool _PulseAreaVisibleCopy = false;
        public bool PulseAreaVisible
        {
            set
            {
                _PulseAreaVisibleCopy = value;
                if (CanAccess)
                {
                    // When this setter is itself called from inside a dispatched action, as in
                    // ShowTargetPulseAreaChanged, the change is queued again and applied on a
                    // later pass of the dispatcher.
                    container.VisualDispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            _pulseAreaStrip.Visibility = _PulseAreaVisibleCopy ? Visibility.Visible : Visibility.Collapsed;

                        })
                    );
                }
            }
            get
            {
                return _PulseAreaVisibleCopy;
            }
        }

        /// <summary>
        /// Same pattern for the RPM target strip; the Changed methods compute the value to store
        /// here.
        /// </summary>
        bool _RPMAreaVisibleCopy = false;
        public bool RPMAreaVisible
        {
            set
            {
                _RPMAreaVisibleCopy = value;
                if (CanAccess)
                {
                    container.VisualDispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            _rpmAreaStrip.Visibility = _RPMAreaVisibleCopy ? Visibility.Visible : Visibility.Collapsed;

                        })
                    );
                }
            }
            get
            {
                return _RPMAreaVisibleCopy;
            }
        }
        #endregion
        #region genPulseZone
        /// <summary>
        /// Binds one zone strip to DataModel.Settings.&lt;name&gt; on the model singleton, so it
        /// follows those settings through data binding instead of through calls into this class.
        /// For example, name "PulseZone3" gives paths such as
        /// DataModel.Settings.PulseZone3.ZoneColor and DataModel.Settings.PulseZone3.Visible.
        /// </summary>
        private void genPulseZone(Strip strip, string name)
        {
            strip.XAxis = _xTimeAxis;
            strip.YAxis = _pulseAxis;
            strip.Orientation = System.Windows.Controls.Orientation.Vertical;
            // Color and caption come from the zone's ZoneColor and Name; the color passes through
            // a converter into a brush.
            strip.SetBinding(Strip.StripBrushProperty, new System.Windows.Data.Binding()
            {
                Path = new PropertyPath("DataModel.Settings." + name + ".ZoneColor"),
                Source = GARVATROModel.Instance,
                Converter = new ZoneColorToBrushConverter()
            });                        
            strip.SetBinding(Strip.CaptionProperty, new System.Windows.Data.Binding()
            {
                Path = new PropertyPath("DataModel.Settings." + name + ".Name"),
                Source = GARVATROModel.Instance,
            });
            strip.SetBinding(Strip.VisibilityProperty, new System.Windows.Data.Binding()
            {
                Path = new PropertyPath("DataModel.Settings." + name + ".Visible"),
                Source = GARVATROModel.Instance,
                Converter = new System.Windows.Controls.BooleanToVisibilityConverter()
            });
            // Start is bound to ZonePulseMax and end to ZonePulseMin, both through a
            // percent-to-pulse converter. This is the same max-to-start, min-to-end pairing the
            // target strips use.
            strip.SetBinding(Strip.StartPositionProperty, new System.Windows.Data.Binding()
            {
                Path = new PropertyPath("DataModel.Settings." + name + ".ZonePulseMax"),
                Source = GARVATROModel.Instance,
                Converter = new PercentPulseToPulseConverter()
            });
            strip.SetBinding(Strip.EndPositionProperty, new System.Windows.Data.Binding()
            {
                Path = new PropertyPath("DataModel.Settings." + name +".ZonePulseMin"),
                Source = GARVATROModel.Instance,
                Converter = new PercentPulseToPulseConverter()
            });
        }
        #endregion
        /// <summary>
        /// Exposes the threaded visual so it can be hosted; returns null after Dispose.
        /// </summary>
        public ThreadedVisual<System.Windows.Controls.Border> Container
        {
            get
            {
                return container;
            }
        }

        /// <summary>
        /// Creates only the container and subscribes to its load event. Every other field stays
        /// null until that event leads to chart_LoadedVisual.
        /// </summary>
        public VirtualTrainingGraphIntern()
        {
            container = new ThreadedVisual<System.Windows.Controls.Border>();
            container.LoadedVisual += chart_LoadedVisual;
        }
        /// <summary>
        /// Gibt den Wert zurück ob ein zugriff möglich ist
        /// </summary>
        private bool CanAccess
        {
            get
            {
                // True only while the container exists and reports its visual loaded. The graph
                // itself may still be null, because it is created in a queued action.
                return container != null && container.VisualIsLoaded;
            }
        }
        /// <summary>
        /// Null-checked and then nulled, so a second call does nothing; the chart elements
        /// themselves are not touched.
        /// </summary>
        public void Dispose()
        {
            if (container != null)
                container.Dispose();
            container = null;
        }

        /// <summary>
        /// Handles the container's load event and queues the whole build on the visual's
        /// dispatcher, because the chart elements are created and used on that thread.
        /// </summary>
        private void chart_LoadedVisual(object sender, EventArgs e)
        {
            if (CanAccess)
            {
                container.VisualDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        // Inside the queued action, CurrentThread is the visual's dispatcher
                        // thread, so its priority stays lowered for the rest of its life, not just
                        // for this action.
                        System.Threading.Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
                        //Trainingsdaten
                        trainingData = new ObservableCollection<TrainingData>();
                        // The dictionaries are merged before initObjects, because initObjects
                        // reads PELLERIXChartGraphLabelStyle from these resources.
                        container.Visual.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("xResource/Brushes.xaml", UriKind.Relative) });
                        container.Visual.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("xResource/Strings.xaml", UriKind.Relative) });
                        container.Visual.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/PELLERIX.Chart;component/Themes/Generic.xaml", UriKind.Relative) });
                        container.Visual.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("xResource/ThreadedStyles.xaml", UriKind.Relative) });

                        // Loaded is subscribed before the graph becomes the container's child, so
                        // the handler is in place when the graph enters the visual tree.
                        this.chart = new Graph();
                        this.chart.Loaded += chart_Loaded;
                        container.Visual.Child = this.chart;
                        this.chart.BaseLines = true;
                        this.chart.BaseLineBrush = Brushes.White;

                        // Runs after the merge and after the graph exists, so the strips can find
                        // their label style.
                        initObjects();
                        #region Leistung
                        // The eight sample lines share one setup: X from PointInTime, Y from a
                        // TrainingData property, Data set to trainingData. Only the Y member, the
                        // axis and the brush differ between them.
                        _powerLine.XAxis = _xTimeAxis;
                        _powerLine.YAxis = _powerAxis;
                        _powerLine.XMember = "PointInTime";
                        _powerLine.YMember = "Power";
                        _powerLine.LineBrush = Brushes.Lime;
                        _powerLine.LineThickness = 2;
                        _powerLine.ReduceSameXValues = true;
                        _powerLine.Data = trainingData;
                        _powerLine.StopCollectionChanged = true;
                        #endregion

                        #region Bremse
                        _brakeLevelLine.XAxis = _xTimeAxis;
                        _brakeLevelLine.YAxis = _brakeLevelAxis;
                        _brakeLevelLine.XMember = "PointInTime";
                        _brakeLevelLine.YMember = "BrakeLevel";
                        _brakeLevelLine.LineBrush = Brushes.Lime;
                        _brakeLevelLine.LineThickness = 2;
                        _brakeLevelLine.ReduceSameXValues = true;
                        _brakeLevelLine.Data = trainingData;
                        _brakeLevelLine.StopCollectionChanged = true;
                        #endregion

                        #region Geschwindigkeit
                        _speedLine.XAxis = _xTimeAxis;
                        _speedLine.YAxis = _speedAxis;
                        _speedLine.XMember = "PointInTime";
                        _speedLine.YMember = "Speed";
                        // The speed line is the only line whose Y values pass through a member
                        // converter before plotting.
                        _speedLine.YMemberConverter = SpeedValueConverter.Instance;
                        _speedLine.LineBrush = Brushes.Lime;
                        _speedLine.LineThickness = 2;
                        _speedLine.ReduceSameXValues = true;
                        _speedLine.Data = trainingData;
                        _speedLine.StopCollectionChanged = true;
                        #endregion

                        #region RPM
                        _rpmLine.XAxis = _xTimeAxis;
                        _rpmLine.YAxis = _rpmAxis;
                        _rpmLine.XMember = "PointInTime";
                        _rpmLine.YMember = "RPM";
                        _rpmLine.LineBrush = Brushes.Aqua;
                        _rpmLine.LineThickness = 2;
                        _rpmLine.ReduceSameXValues = true;
                        _rpmLine.Data = trainingData;
                        _rpmLine.StopCollectionChanged = true;
                        #endregion

                        #region SPM
                        _spmLine.XAxis = _xTimeAxis;
                        _spmLine.YAxis = _spmAxis;
                        _spmLine.XMember = "PointInTime";
                        _spmLine.YMember = "StrokesPerMinute";
                        _spmLine.LineBrush = Brushes.Aqua;
                        _spmLine.LineThickness = 2;
                        _spmLine.ReduceSameXValues = true;
                        _spmLine.Data = trainingData;
                        _spmLine.StopCollectionChanged = true;
                        #endregion

                        #region Grade
                        _gradeLine.XAxis = _xTimeAxis;
                        _gradeLine.YAxis = _gradeAxis;
                        _gradeLine.XMember = "PointInTime";
                        _gradeLine.YMember = "Grade";
                        _gradeLine.LineBrush = Brushes.Magenta;
                        _gradeLine.LineThickness = 2;
                        _gradeLine.ReduceSameXValues = true;
                        _gradeLine.Data = trainingData;
                        _gradeLine.StopCollectionChanged = true;
                        #endregion

                        #region RowerPower
                        _RowerPowerLine.XAxis = _xTimeAxis;
                        _RowerPowerLine.YAxis = _rowerPowerAxis;
                        _RowerPowerLine.XMember = "PointInTime";
                        // The Y member is AvPower even though the series is named for rower power;
                        // it is plotted against _rowerPowerAxis.
                        _RowerPowerLine.YMember = "AvPower";
                        _RowerPowerLine.LineBrush = Brushes.Magenta;
                        _RowerPowerLine.LineThickness = 2;
                        _RowerPowerLine.FillArea = false; 
                        _RowerPowerLine.FillBrush = new SolidColorBrush(Color.FromArgb(150, 0xff, 00, 0xff));
                        _RowerPowerLine.ReduceSameXValues = true;
                        _RowerPowerLine.Data = trainingData;
                        _RowerPowerLine.StopCollectionChanged = true;                        
                        #endregion

                        #region Puls
                        _pulseLine.XAxis = _xTimeAxis;
                        _pulseLine.YAxis = _pulseAxis;
                        _pulseLine.XMember = "PointInTime";
                        _pulseLine.YMember = "Pulse";
                        _pulseLine.LineBrush = Brushes.Red;
                        _pulseLine.LineThickness = 2;
                        _pulseLine.ReduceSameXValues = true;
                        _pulseLine.Data = trainingData;
                        _pulseLine.StopCollectionChanged = true;
                        #endregion

                        #region ComparePulse
                        _comparePulseLine.XAxis = _xTimeAxis;
                        _comparePulseLine.YAxis = _pulseAxis;
                        // Unlike the sample lines, it reads the model's ComparePulseCurve and is
                        // only redrawn through the Refresh calls in ShowComparePulseCurveChanged
                        // and CurrentCourseChanged.
                        _comparePulseLine.XMember = "X";
                        _comparePulseLine.YMember = "Y";
                        _comparePulseLine.ReduceSameXValues = true;
                        _comparePulseLine.LineBrush = Brushes.HotPink;
                        _comparePulseLine.LineThickness = 2;
                        _comparePulseLine.Data = GARVATROModel.Instance.DataModel.ComparePulseCurve;
                        // Uses the cached flag, because the property may have been set before the
                        // visual was accessible; chart_Loaded applies it again.
                        _comparePulseLine.Visibility = ShowComparePulseCurve ? Visibility.Visible : Visibility.Collapsed;
                        #endregion

                        #region Puffbereich
                        // Frozen after creation, so the brush becomes read-only, as WPF Freezable
                        // objects do when frozen.
                        _rpmAreaStrip.StripBrush = new SolidColorBrush(Color.FromArgb(145, 170, 170, 255));
                        _rpmAreaStrip.StripBrush.Freeze();
                        _rpmAreaStrip.XAxis = _xTimeAxis;
                        _rpmAreaStrip.YAxis = _rpmAxis;
                        // A null device takes the else branch and gets the caption RPM;
                        // CurrentDeviceChanged updates the caption later.
                        if (GARVATROModel.Instance.DataModel.CurrentDevice != null && GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
                            _rpmAreaStrip.Caption = "SPM";
                        else
                            _rpmAreaStrip.Caption = "RPM";
                        _rpmAreaStrip.Orientation = System.Windows.Controls.Orientation.Vertical;
                        _rpmAreaStrip.Visibility = RPMAreaVisible ? Visibility.Visible : Visibility.Collapsed;
                        // Start is bound to MaxTargetRPM and end to MinTargetRPM on the Settings
                        // object fetched now; a binding keeps the source object it was given.
                        _rpmAreaStrip.SetBinding(Strip.StartPositionProperty, new System.Windows.Data.Binding()
                        {
                            Path = new PropertyPath("MaxTargetRPM"),
                            Source = GARVATROModel.Instance.DataModel.Settings
                        });
                        _rpmAreaStrip.SetBinding(Strip.EndPositionProperty, new System.Windows.Data.Binding()
                        {
                            Path = new PropertyPath("MinTargetRPM"),
                            Source = GARVATROModel.Instance.DataModel.Settings
                        });

                        _pulseAreaStrip.StripBrush = new SolidColorBrush(Color.FromArgb(145, 255, 0, 0));
                        _pulseAreaStrip.StripBrush.Freeze();
                        _pulseAreaStrip.XAxis = _xTimeAxis;
                        _pulseAreaStrip.YAxis = _pulseAxis;
                        // The caption is a fixed literal, unlike the zone strips, which take
                        // theirs from settings.
                        _pulseAreaStrip.Caption = "Puls";
                        _pulseAreaStrip.Orientation = System.Windows.Controls.Orientation.Vertical;
                        _pulseAreaStrip.Visibility = PulseAreaVisible ? Visibility.Visible : Visibility.Collapsed;
                        _pulseAreaStrip.SetBinding(Strip.StartPositionProperty, new System.Windows.Data.Binding()
                        {
                            Path = new PropertyPath("MaxTargetPulse"),
                            Source = GARVATROModel.Instance.DataModel.Settings
                        });
                        _pulseAreaStrip.SetBinding(Strip.EndPositionProperty, new System.Windows.Data.Binding()
                        {
                            Path = new PropertyPath("MinTargetPulse"),
                            Source = GARVATROModel.Instance.DataModel.Settings
                        });

                        // Visibility follows MaxPulseOn through a converter, while start and end
                        // share MaxPulseValue. MinSize is set to 2 only on this strip.
                        _maxPulseStrip.StripBrush = new SolidColorBrush(Color.FromArgb(145, 255, 0, 0));
                        _maxPulseStrip.StripBrush.Freeze();
                        _maxPulseStrip.XAxis = _xTimeAxis;
                        _maxPulseStrip.YAxis = _pulseAxis;
                        _maxPulseStrip.Caption = "";
                        _maxPulseStrip.MinSize = 2;
                        _maxPulseStrip.Orientation = System.Windows.Controls.Orientation.Vertical;
                        _maxPulseStrip.SetBinding(Strip.VisibilityProperty, new System.Windows.Data.Binding()
                        {
                            Path = new PropertyPath("MaxPulseOn"),
                            Source = GARVATROModel.Instance.DataModel.Settings,
                            Converter = new System.Windows.Controls.BooleanToVisibilityConverter()
                        });
                        _maxPulseStrip.SetBinding(Strip.StartPositionProperty, new System.Windows.Data.Binding()
                        {
                            Path = new PropertyPath("MaxPulseValue"),
                            Source = GARVATROModel.Instance.DataModel.Settings
                        });
                        _maxPulseStrip.SetBinding(Strip.EndPositionProperty, new System.Windows.Data.Binding()
                        {
                            Path = new PropertyPath("MaxPulseValue"),
                            Source = GARVATROModel.Instance.DataModel.Settings
                        });

                        // Bars are placed by DistanceFromStart and sized by StepLength on the time
                        // axis, and stay hidden until a pulse course is found.
                        _pulseCourseArea.XAxis = _xTimeAxis;
                        _pulseCourseArea.YAxis = _pulseAxis;
                        _pulseCourseArea.XMember = "DistanceFromStart";
                        _pulseCourseArea.YMember = "Pulse";
                        _pulseCourseArea.LengthMember = "StepLength";
                        _pulseCourseArea.BarBorderThickness = 0;
                        _pulseCourseArea.BarFillBrush = new SolidColorBrush(Color.FromArgb(145, 255, 170, 170));
                        _pulseCourseArea.BarFillBrush.Freeze();
                        _pulseCourseArea.Visibility = Visibility.Hidden;

                        // Like the pulse bars, but it also reads MinRPM and MaxRPM through
                        // MinMember and MaxMember.
                        _rpmCourseArea.XAxis = _xTimeAxis;
                        _rpmCourseArea.YAxis = _rpmAxis;
                        _rpmCourseArea.XMember = "DistanceFromStart";
                        _rpmCourseArea.YMember = "RPM";
                        _rpmCourseArea.LengthMember = "StepLength";
                        _rpmCourseArea.BarBorderThickness = 0;
                        _rpmCourseArea.BarFillBrush = new SolidColorBrush(Color.FromArgb(145, 170, 170, 255));
                        _rpmCourseArea.BarFillBrush.Freeze();
                        _rpmCourseArea.Visibility = Visibility.Hidden;
                        _rpmCourseArea.MinMember = "MinRPM";
                        _rpmCourseArea.MaxMember = "MaxRPM";
                        #endregion
                        #region Puffbereiche der Pulszonen
                        // The names passed here must match the settings property names, because
                        // genPulseZone builds its binding paths from them.
                        genPulseZone(_pulseZone1Strip, "PulseZone1");
                        genPulseZone(_pulseZone2Strip, "PulseZone2");
                        genPulseZone(_pulseZone3Strip, "PulseZone3");
                        genPulseZone(_pulseZone4Strip, "PulseZone4");
                        genPulseZone(_pulseZone5Strip, "PulseZone5");
                        #endregion
                    }));
            }
        }

        /// <summary>
        /// Set by initForm when the graph is not ready; chart_Loaded checks it and clears it
        /// through _initForm.
        /// </summary>
        bool needInitFormCall = false;
        /// <summary>
        /// Runs on the visual's thread once the graph is loaded. It adds all nine axes, then the
        /// strips and course bars, then the compare line and the sample lines.
        /// </summary>
        private void chart_Loaded(object sender, RoutedEventArgs e)
        {
            //Diagrammdarstellung
            this.chart.Axes.Add(_xTimeAxis);

            this.chart.Axes.Add(_powerAxis);

            this.chart.Axes.Add(_brakeLevelAxis);

            this.chart.Axes.Add(_speedAxis);

            this.chart.Axes.Add(_rpmAxis);

            this.chart.Axes.Add(_spmAxis);

            this.chart.Axes.Add(_gradeAxis);

            this.chart.Axes.Add(_pulseAxis);

            this.chart.Axes.Add(_rowerPowerAxis);

            chart.Series.Add(_pulseZone1Strip);
            chart.Series.Add(_pulseZone2Strip);
            chart.Series.Add(_pulseZone3Strip);
            chart.Series.Add(_pulseZone4Strip);
            chart.Series.Add(_pulseZone5Strip);
            this.chart.Series.Add(_rpmAreaStrip);
            this.chart.Series.Add(_pulseAreaStrip);
            this.chart.Series.Add(_maxPulseStrip);
            this.chart.Series.Add(_pulseCourseArea);
            this.chart.Series.Add(_rpmCourseArea);

            this.chart.Series.Add(_comparePulseLine);
            this.chart.Series.Add(_RowerPowerLine);
            this.chart.Series.Add(_powerLine);
            this.chart.Series.Add(_brakeLevelLine);
            this.chart.Series.Add(_speedLine);
            this.chart.Series.Add(_rpmLine);
            this.chart.Series.Add(_spmLine);
            this.chart.Series.Add(_gradeLine);
            this.chart.Series.Add(_pulseLine);
            // Already on the visual's thread here, so a deferred _initForm runs directly instead
            // of being queued.
            if (needInitFormCall)
                _initForm();
            // Applies the cached flags again, since their setters may have run only while the
            // visual was not yet accessible.
            _comparePulseLine.Visibility = ShowComparePulseCurve ? Visibility.Visible : Visibility.Collapsed;
            _rpmAreaStrip.Visibility = RPMAreaVisible ? Visibility.Visible : Visibility.Collapsed;
            _pulseAreaStrip.Visibility = PulseAreaVisible ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Shows the target pulse band only while the course pulse bars are not visible. With bars
        /// visible the flag is forced to false whatever ShowTargetPulseArea says; otherwise that
        /// setting decides.
        /// </summary>
        public void ShowTargetPulseAreaChanged()
        {
            if(CanAccess)
            { 
                container.VisualDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        //Nur einblenden wenn Pulskurve aus
                        PulseAreaVisible = _pulseCourseArea.Visibility != Visibility.Visible ? GARVATROModel.Instance.DataModel.Settings.ShowTargetPulseArea : false;
                    })
                );
            }
        }
        /// <summary>
        /// Same rule as for pulse, but the RPM band is also kept off on treadmills. A null device
        /// is treated as not being a treadmill.
        /// </summary>
        public void ShowTargetRPMAreaChanged()
        {
            if(CanAccess)
            {
                container.VisualDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        //Nur einblenden wenn RPMkurve aus
                        RPMAreaVisible = (_rpmCourseArea.Visibility != Visibility.Visible && !(GARVATROModel.Instance.DataModel.CurrentDevice != null && GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)) ? GARVATROModel.Instance.DataModel.Settings.ShowTargetRPMArea : false;
                    })
                );
            }
        }

        /// <summary>
        /// Queues a full redraw; does nothing before the graph exists or after Dispose.
        /// </summary>
        public void RefreshChart()
        {
            if(CanAccess && chart != null)
            { 
                container.VisualDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        chart.Refresh();
                    })
                );
            }
        }

        /// <summary>
        /// The course for which CurrentCourseChanged last queued an update.
        /// </summary>
        private GARVATRO.CourseManager.Course lastChangedCourse;
        public void CurrentCourseChanged()
        {
            if (CanAccess && chart != null)
            {
                // Proceeds when the course differs from the last one, or when the current course
                // is non-null and NoEnd is false. So a repeat call with the same NoEnd course is
                // skipped, and so is a repeat call with a null course.
                if (GARVATROModel.Instance.TrainingController.CurrentCourse != lastChangedCourse || (GARVATROModel.Instance.TrainingController.CurrentCourse != null && !GARVATROModel.Instance.TrainingController.CurrentCourse.NoEnd))
                {
                    // Assigned on the caller's thread before the action is queued, so later calls
                    // compare against this course right away.
                    lastChangedCourse = GARVATROModel.Instance.TrainingController.CurrentCourse;
                    container.VisualDispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            // Both bar series are hidden first, so a course without the needed
                            // data leaves them hidden.
                            _pulseCourseArea.Visibility = Visibility.Hidden;
                            _rpmCourseArea.Visibility = Visibility.Hidden;
                            if (GARVATROModel.Instance.TrainingController.CurrentCourse != null)
                            {
                                Course c = GARVATROModel.Instance.TrainingController.CurrentCourse;
                                if (c.CourseType == CourseTypes.ctPulse && c.AllPointsWithPulse)
                                {
                                    _pulseCourseArea.Data = c.Points;
                                    _pulseCourseArea.DataMutex = c.PointsMutex;
                                    _pulseCourseArea.Visibility = Visibility.Visible;
                                    // The start position is clamped at zero: -30 gives an offset
                                    // of 0, and 120 gives 120.
                                    _pulseCourseArea.XOffset = (double)Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                                }
                                if (c.AnyPointsWithMinMaxRPM)
                                {
                                    _rpmCourseArea.Data = c.Points;
                                    _rpmCourseArea.DataMutex = c.PointsMutex;
                                    _rpmCourseArea.Visibility = Visibility.Visible;
                                    _rpmCourseArea.XOffset = (double)Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                                }
                            }
                            // Both bar series are refreshed even when hidden, so stale bars from
                            // the previous course are redrawn.
                            _pulseCourseArea.Refresh();
                            _rpmCourseArea.Refresh();
                            //Nur einblenden wenn Pulskurve aus
                            PulseAreaVisible = _pulseCourseArea.Visibility != Visibility.Visible ? GARVATROModel.Instance.DataModel.Settings.ShowTargetPulseArea : false;
                            //Nur einblenden wenn RPMkurve aus
                            RPMAreaVisible = (_rpmCourseArea.Visibility != Visibility.Visible && !(GARVATROModel.Instance.DataModel.CurrentDevice != null && GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)) ? GARVATROModel.Instance.DataModel.Settings.ShowTargetRPMArea : false;
                            // Calls the property setters again, which queue their own visibility
                            // updates on the same dispatcher.
                            ShowComparePulseCurve = GARVATROModel.Instance.DataModel.ShowComparePulseCurve;
                            _comparePulseLine.Refresh();
                        })
                    );
                }
            }
        }

        /// <summary>
        /// Copies new samples from the model into trainingData on the visual's thread, then
        /// re-ranges the time axis.
        /// </summary>
        public void SingleUserTrainingDataChanged()
        {
            if (GARVATROModel.Instance.DataModel.SingleUserTrainingData != null && CanAccess && chart != null)
            {
                container.VisualDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        // c counts how many samples changed. With 50 in the model and 40 locally,
                        // c is 10; with 30 in the model and 40 locally, c is 30; with equal
                        // counts, c is 0.
                        int c = 0;
                        if (GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count < trainingData.Count)
                            c = GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count;
                        else if (GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count > trainingData.Count)
                            c = GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count - trainingData.Count;

                        // A longer model list is treated as growth: only the items from the local
                        // count onward are appended.
                        if (GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count > trainingData.Count)
                        {
                            for (int i = trainingData.Count; i < GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count; i++)
                            {
                                trainingData.Add(GARVATROModel.Instance.DataModel.SingleUserTrainingData[i]);
                            }
                        }
                        else
                            if (GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count < trainingData.Count)
                        {
                            // A shorter model list is treated as a reset: the local copy is
                            // cleared and reloaded from index zero. Equal counts copy nothing.
                            trainingData.Clear();
                            for (int i = 0; i < GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count; i++)
                            {
                                trainingData.Add(GARVATROModel.Instance.DataModel.SingleUserTrainingData[i]);
                            }
                        }
                        // Forces a redraw only when more than 10 samples changed. Appending
                        // exactly 10 passes false, so rerangeAxis refreshes only if the window or
                        // some series data changed.
                        rerangeAxis(c > 10);
                    })
                );
            }
        }

        /// <summary>
        /// Called when the scale choice changes; always forces a redraw, since the window length
        /// changes.
        /// </summary>
        public void GraphViewScaleChanged()
        {
            if (CanAccess && chart != null)
            {
                container.VisualDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        rerangeAxis(true);
                    })
                );
            }
        }

        public void ShowComparePulseCurveChanged()
        {
            // The setter runs on the caller's thread and queues its own visibility change; the
            // refresh below is queued after it.
            ShowComparePulseCurve = GARVATROModel.Instance.DataModel.ShowComparePulseCurve;
            if (CanAccess && chart != null)
            {
                container.VisualDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        _comparePulseLine.Refresh();
                    })
                );
            }
        }

        /// <summary>
        /// Updates the RPM strip caption: SPM for rowers, RPM otherwise.
        /// </summary>
        public void CurrentDeviceChanged()
        {
            if (CanAccess && chart != null)
            {
                container.VisualDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
                            _rpmAreaStrip.Caption = "SPM";
                        else
                            _rpmAreaStrip.Caption = "RPM";
                    })
                );
            }
        }

        #region CoolDown
        /// <summary>
        /// Keeps one range marker per cool-down entry. A null list or a count mismatch removes all
        /// markers first, so existing markers are reused only when the counts already match; for
        /// example, 3 markers and 4 entries rebuild all 4.
        /// </summary>
        public void SingleCoolDownDataChanged()
        {
            if (CanAccess && chart != null)
            {
                container.VisualDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        if (GARVATROModel.Instance.DataModel.SingleCoolDownData == null || GARVATROModel.Instance.DataModel.SingleCoolDownData.Count != _RangeMarker.Count)
                        {
                            foreach (RangeMarker rm in _RangeMarker)
                            {
                                chart.Series.Remove(rm);
                            }
                            _RangeMarker.Clear();
                        }
                        if (GARVATROModel.Instance.DataModel.SingleCoolDownData != null)
                        {
                            for (int a = 0; a < GARVATROModel.Instance.DataModel.SingleCoolDownData.Count; a++)
                            {
                                TrainingCoolDown tc = GARVATROModel.Instance.DataModel.SingleCoolDownData[a];
                                RangeMarker rm = null;
                                if (a < _RangeMarker.Count)
                                {
                                    rm = _RangeMarker[a];
                                }
                                else
                                {
                                    // New markers use only the time axis and get the same label
                                    // style as the strips.
                                    rm = new RangeMarker()
                                    {
                                        LabelStyle = (Style)container.Visual.Resources["PELLERIXChartGraphLabelStyle"],
                                        XAxis = _xTimeAxis,
                                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                                        MarkerBrush = Brushes.Blue,
                                        LineThickness = 2
                                    };
                                    _RangeMarker.Add(rm);
                                    chart.Series.Add(rm);
                                }
                                // Existing or new markers both get their start, end and caption
                                // copied from the entry, so reused markers pick up changed values.
                                rm.StartPosition = tc.Start;
                                rm.EndPosition = tc.End;
                                rm.Caption = tc.Title;
                            }
                        }
                    })
                );
            }
        }
        #endregion

        #region Init
        /// <summary>
        /// Achsen initialisieren
        /// </summary>
        void _initForm()
        {
            // Resets the chart for the current device and course. It must run on the visual's
            // thread, so it is called from chart_Loaded or from the action queued by initForm. The
            // deferral flag is cleared first.
            this.needInitFormCall = false;
            // The samples are cleared even in studio mode or without a device; they return only
            // with the next SingleUserTrainingDataChanged.
            trainingData.Clear();
            // This early return leaves every line and axis visibility as it was.
            if (GARVATROModel.Instance.DataModel.StudioModus || GARVATROModel.Instance.DataModel.CurrentDevice == null)
                return;

            // The grade line is shown for inclining cross ergometers and treadmills, but the grade
            // axis is hidden in both branches.
            if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination || GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
            {
                _gradeLine.Visibility = Visibility.Visible;
                _gradeAxis.Visibility = Visibility.Hidden;
            }
            else
            {
                _gradeLine.Visibility = Visibility.Hidden;
                _gradeAxis.Visibility = Visibility.Hidden;
            }
            // The device is handled as one of three kinds, checked in this order: treadmill,
            // rower, everything else.
            if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
            {
                _rpmLine.Visibility = Visibility.Hidden;
                _rpmAxis.Visibility = Visibility.Hidden;
                _powerLine.Visibility = Visibility.Hidden;
                _powerAxis.Visibility = Visibility.Hidden;
                _speedLine.Visibility = Visibility.Visible;
                _speedAxis.Visibility = Visibility.Visible;
                _spmLine.Visibility = Visibility.Hidden;
                _spmAxis.Visibility = Visibility.Hidden;
                _rowerPowerAxis.Visibility = Visibility.Hidden;
                _RowerPowerLine.Visibility = Visibility.Hidden;
                _brakeLevelAxis.Visibility = Visibility.Hidden;
                _brakeLevelLine.Visibility = Visibility.Hidden;
                _gradeAxis.Maximum = 20;
                _gradeAxis.Minimum = 0;
                _gradeAxis.Foreground = Brushes.Magenta;
                _gradeLine.LineBrush = Brushes.Magenta;

            }
            else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
            {
                _rpmLine.Visibility = Visibility.Hidden;
                _rpmAxis.Visibility = Visibility.Hidden;
                _powerLine.Visibility = Visibility.Hidden;
                _powerAxis.Visibility = Visibility.Hidden;
                _speedLine.Visibility = Visibility.Hidden;
                _speedAxis.Visibility = Visibility.Hidden;
                // The brake axis maximum comes from the device. If MaxValue is 25 the interval is
                // 5; if it is 16 the interval is 2.5.
                _brakeLevelAxis.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                if (_brakeLevelAxis.Maximum > 20)
                    _brakeLevelAxis.Interval = 5;
                else
                    _brakeLevelAxis.Interval = 2.5;
                _spmLine.Visibility = Visibility.Visible;
                _spmAxis.Visibility = Visibility.Hidden;
                _rowerPowerAxis.Visibility = Visibility.Hidden;
                _RowerPowerLine.Visibility = Visibility.Visible;
                _brakeLevelAxis.Visibility = Visibility.Visible;
                _brakeLevelLine.Visibility = Visibility.Visible;
            }
            else
            {
                _rpmLine.Visibility = Visibility.Visible;
                _rpmAxis.Visibility = Visibility.Hidden;
                _powerLine.Visibility = Visibility.Visible;
                _powerAxis.Visibility = Visibility.Visible;
                _speedLine.Visibility = Visibility.Hidden;
                _speedAxis.Visibility = Visibility.Hidden;
                _spmLine.Visibility = Visibility.Hidden;
                _spmAxis.Visibility = Visibility.Hidden;
                _rowerPowerAxis.Visibility = Visibility.Hidden;
                _RowerPowerLine.Visibility = Visibility.Hidden;
                _brakeLevelAxis.Visibility = Visibility.Hidden;
                _brakeLevelLine.Visibility = Visibility.Hidden;
                // Other devices get a signed grade range of -10 to 10 and a power axis scaled to
                // the device MaxValue.
                _gradeAxis.Maximum = 10;
                _gradeAxis.Minimum = -10;
                _powerAxis.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                _gradeAxis.Foreground = Brushes.Magenta;
                _gradeLine.LineBrush = Brushes.Magenta;
            }

            // The speed caption depends on the current user's route unit.
            if (GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.miles)
                _speedAxis.Caption = (string)System.Windows.Application.Current.Resources["Axis_Speed_Miles"];
            else
                _speedAxis.Caption = (string)System.Windows.Application.Current.Resources["Axis_Speed"];


            // The pulse axis is hidden on every init; UpdateAxisVisibility can show it again.
            _pulseAxis.Visibility = Visibility.Hidden;
            _pulseCourseArea.Visibility = Visibility.Hidden;
            _rpmCourseArea.Visibility = Visibility.Hidden;
            // Same course check as CurrentCourseChanged, but here the bars are not refreshed, the
            // target-band flags are not recomputed and lastChangedCourse is not updated.
            if (GARVATROModel.Instance.TrainingController.CurrentCourse != null)
            {
                Course c = GARVATROModel.Instance.TrainingController.CurrentCourse;
                if (c.CourseType == CourseTypes.ctPulse && c.AllPointsWithPulse)
                {
                    _pulseCourseArea.Data = c.Points;
                    _pulseCourseArea.DataMutex = c.PointsMutex;
                    _pulseCourseArea.Visibility = Visibility.Visible;
                    _pulseCourseArea.XOffset = (double)Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                }
                if (c.AnyPointsWithMinMaxRPM)
                {
                    _rpmCourseArea.Data = c.Points;
                    _rpmCourseArea.DataMutex = c.PointsMutex;
                    _rpmCourseArea.Visibility = Visibility.Visible;
                    _rpmCourseArea.XOffset = (double)Math.Max(GARVATROModel.Instance.TrainingController.CourseStartPosition, 0);
                }
            }
        }
        /// <summary>
        /// Queues _initForm when the graph exists. Otherwise it sets the flag for chart_Loaded,
        /// which also covers the gap in which CanAccess is true but the graph is not built yet.
        /// </summary>
        public void initForm()
        {
            if (CanAccess && chart != null)
            {
                container.VisualDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        _initForm();
                    })
                );
            }
            else
            {
                this.needInitFormCall = true;
            }
        }
        #endregion
        /// <summary>
        /// Moves the time axis window to follow the samples, according to GraphViewScale. Both
        /// callers invoke it inside dispatched actions, so it runs on the visual's thread.
        /// </summary>
        private void rerangeAxis(bool forceRefresh)
        {
            try
            {
                // At least two samples are needed; with fewer, the axis keeps its current range.
                if (GARVATROModel.Instance.DataModel.SingleUserTrainingData != null && GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count > 1)
                {
                    // max starts as the PointInTime of the newest sample, and each scale case
                    // derives the window from it.
                    double max = GARVATROModel.Instance.DataModel.SingleUserTrainingData[GARVATROModel.Instance.DataModel.SingleUserTrainingData.Count - 1].PointInTime;
                    double min = 0;
                    double interval = 5 * 60;
                    switch (GARVATROModel.Instance.DataModel.GraphViewScale)
                    {
                        // Cases 0 to 7 slide a window of fixed length that leaves a lead after the
                        // newest sample. For scale 0 with a last time of 1000, min is 760 and max
                        // is 1060, so one minute of space is left ahead. With a last time of 100,
                        // min clamps to 0 and max becomes 300.
                        case 0:
                            min = max - 4 * 60;
                            if (min < 0)
                                min = 0;
                            max = min + 5 * 60;
                            interval = 1 * 60;
                            break;
                        case 1:
                            min = max - 9 * 60;
                            if (min < 0)
                                min = 0;
                            max = min + 10 * 60;
                            interval = 2 * 60;
                            break;
                        case 2:
                            min = max - 14 * 60;
                            if (min < 0)
                                min = 0;
                            max = min + 15 * 60;
                            interval = 2.5 * 60;
                            break;
                        case 3:
                            // The lead grows with the scale: one minute for scales 0 to 2, two
                            // minutes for scales 3 and 4, five minutes for 5 and 6, and ten
                            // minutes for 7.
                            min = max - 28 * 60;
                            if (min < 0)
                                min = 0;
                            max = min + 30 * 60;
                            interval = 2.5 * 60;
                            break;
                        case 4:
                            min = max - (43 * 60);
                            if (min < 0)
                                min = 0;
                            max = min + (45 * 60);
                            interval = 5 * 60;
                            break;
                        case 5:
                            min = max - 55 * 60;
                            if (min < 0)
                                min = 0;
                            max = min + 60 * 60;
                            interval = 10 * 60;
                            break;
                        case 6:
                            min = max - (85 * 60);
                            if (min < 0)
                                min = 0;
                            max = min + 90 * 60;
                            interval = 10 * 60;
                            break;
                        case 7:
                            min = max - (110 * 60);
                            if (min < 0)
                                min = 0;
                            max = min + 120 * 60;
                            interval = 15 * 60;
                            break;
                        // Scale 8 shows the whole session from zero, rounding max up to 5, 15, 30,
                        // 60 or 120 minutes. A last time of 700 becomes 900 with a 150 interval.
                        // Past 120 minutes, max stays at the newest time and the interval becomes
                        // 30 minutes.
                        case 8:
                            min = 0;
                            if (max < 5 * 60)
                            {
                                max = 5 * 60;
                                interval = 1 * 60;
                            }
                            else if (max < 15 * 60)
                            {
                                max = 15 * 60;
                                interval = 2.5 * 60;
                            }
                            else if (max < 30 * 60)
                            {
                                max = 30 * 60;
                                interval = 2.5 * 60;
                            }
                            else if (max < 60 * 60)
                            {
                                max = 60 * 60;
                                interval = 10 * 60;
                            }
                            else if (max < 120 * 60)
                            {
                                max = 120 * 60;
                                interval = 15 * 60;
                            }
                            else
                                interval = 30 * 60;
                            break;
                    }
                    // Any scale value outside 0 to 8 skips the switch and leaves min at 0, max at
                    // the newest time and the interval at 300. Next, the visible series are
                    // scanned for a DataChanged flag.
                    bool dataChanged = false;
                    foreach (Series s in this.chart.Series)
                    {
                        if (s.DataChanged && s.Visibility == Visibility.Visible)
                        {
                            dataChanged = true;
                            break;
                        }
                    }
                    // The axis values are written and the chart redrawn only when forced, when
                    // data changed, or when the window actually moved, which avoids needless
                    // redraws on every sample.
                    if (forceRefresh || dataChanged || _xTimeAxis.Minimum != min ||
                        _xTimeAxis.Maximum != max || _xTimeAxis.Interval != interval)
                    {
                        this._xTimeAxis.Minimum = min;
                        this._xTimeAxis.Maximum = max;
                        this._xTimeAxis.Interval = interval;
                        chart.Refresh();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is written to the trace with the forceRefresh value and its
                // message and then swallowed, so the caller's dispatched action finishes normally.
                System.Diagnostics.Trace.WriteLine(string.Format("VirtualTrainingGraph::rerangeAxis({0}): {1}", forceRefresh, ex.Message));
            }
        }

        /// <summary>
        /// Toggles only the axes, never the lines. maxPower controls the rower power axis, and an
        /// axis that is turned off is Hidden rather than Collapsed.
        /// </summary>
        public void UpdateAxisVisibility(bool power, bool speed, bool rpm, bool grade, bool pulse, bool brakeLevel, bool maxPower, bool spm)
        {
            if (CanAccess && chart != null)
            {
                container.VisualDispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        this._powerAxis.Visibility = power ? Visibility.Visible : Visibility.Hidden;
                        this._speedAxis.Visibility = speed ? Visibility.Visible : Visibility.Hidden;
                        this._rpmAxis.Visibility = rpm ? Visibility.Visible : Visibility.Hidden;
                        this._gradeAxis.Visibility = grade ? Visibility.Visible : Visibility.Hidden;
                        this._pulseAxis.Visibility = pulse ? Visibility.Visible : Visibility.Hidden;
                        this._brakeLevelAxis.Visibility = brakeLevel ? Visibility.Visible : Visibility.Hidden;
                        this._rowerPowerAxis.Visibility = maxPower ? Visibility.Visible : Visibility.Hidden;
                        this._spmAxis.Visibility = spm ? Visibility.Visible : Visibility.Hidden;
                        // Redraws once after all eight axes have been set, rather than once per
                        // axis.
                        chart.Refresh();
                    })
                );
            }
        }
    }
}
