/*
 * Shows one or more recorded trainings, taken from ControlsModel.Instance.Trainings, as a line
 * chart, a histogram or a training-zone pie chart, and lists their statistics beside it. initForm
 * wraps each training in a ChartData, builds a new ChartHelper around the chart and copies the
 * saved evaluation settings from Config into it. enableOptions then adjusts the option checkboxes
 * and combo boxes to the data the trainings contain, loadChart draws the series, and loadStatData
 * fills the statistics panel. The isLoaded flag is shared by all of these: every step returns
 * early until the WPF Loaded event has fired, so onLoaded runs the same sequence again once the
 * visual tree exists. Event handlers pass user choices to the ChartHelper and write most of them
 * back to Config.Instance.Evaluation, so the next evaluation opens with the same settings.
 */
#region

using static GARVATRO.Database.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using GARVATRO.Database;
using GARVATRO.DataModel;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using Infragistics.Controls.Charts;
using System.Linq;
using Infragistics.Controls.Editors;
using CourseTypes = GARVATRO.Database.Common.CourseType;
#endregion

namespace GARVATRO.Controls
{
    /// <summary>
    /// Interaction logic for EvaluateTraining2.xaml
    /// </summary>
    public partial class EvaluateTraining2:UserControl
    {
        #region Delegates
        /// <summary>
        /// Public delegate field for a close notification. Callers assign it directly, because it
        /// is a plain field and not declared as an event.
        /// </summary>
        public EventHandler OnClose;
        #endregion
        #region Member Variables
        /// <summary>
        /// False until onLoaded runs. enableOptions also clears it for a short time so that
        /// handlers ignore the selection changes it makes itself.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Status-bar item whose text chart_MouseMove sets to the data coordinates under the mouse.
        /// </summary>
        private System.Windows.Controls.Primitives.StatusBarItem coordStatusItem;
        /// <summary>
        /// One tooltip is created once and reused. showToolTip replaces its content on every mouse
        /// move.
        /// </summary>
        private ToolTip tTip = new ToolTip();
        /// <summary>
        /// Created again on every initForm call. Handlers dereference it, so it must exist before
        /// any option is changed.
        /// </summary>
        private ChartHelper chartHelper = null;
        /// <summary>
        /// Re-entrancy flag for cbXAxis_SelectionChanged. Setting one axis combo box raises
        /// SelectionChanged on the other, and this flag stops that loop.
        /// </summary>
        private bool intern = false;
        #endregion

#region Constructor
        public EvaluateTraining2()
        {
            InitializeComponent();
            // Code later reads strings and styles through this.Resources["..."], the dictionary
            // indexer. That indexer also searches merged dictionaries, so merging the application
            // resources here lets those keys resolve.
            this.Resources.MergedDictionaries.Add(Application.Current.Resources);

            // Most of the setup is deferred until Loaded, because the load functions need isLoaded
            // to be true.
            this.Loaded += new RoutedEventHandler(onLoaded);

            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;

            // prepare coord. display
            this.coordStatusItem = new StatusBarItem();
            // Right-aligned so the coordinate text sits at the end of a status bar.
            this.coordStatusItem.HorizontalAlignment = HorizontalAlignment.Right;
        }
        #endregion

#region Functions
        /// <summary>
        /// Only moves keyboard focus to the chart. The data itself is loaded by initForm.
        /// </summary>
        public void ShowControl()
        {
            chart.Focus();
        }

        public void FocusControl()
        {
            chart.Focus();
        }

        /// <summary>
        /// Always allows the control to close. No unsaved state is checked.
        /// </summary>
        public bool CloseControl()
        {
            return true;
        }

        /// <summary>
        /// Entry point for a new evaluation. It can be called before or after the control is
        /// loaded; if the control is not loaded yet, the calls at the end return early and onLoaded
        /// repeats them.
        /// </summary>
        public void initForm()
        {
            // Resets the graph type to the standard line graph before the visibility rules below
            // read cbGraphType.SelectedIndex.
            cbGraphType.SelectedIndex = 0;

            List<ChartData> chartData = new List<ChartData>();

            // prefill trainings to check the training amount
            foreach (Training training in ControlsModel.Instance.Trainings)
            {
                // Each ChartData is filtered with the current slider values, so the data matches
                // what the sliders show before the helper takes over.
                ChartData c = new ChartData(training);
                c.refilteringByTime((int) nsFilterTime.Value);
                c.refilteringByDistance(nsFilterDistance.Value);
                chartData.Add(c);
            }

            // One training allows the pie chart and a multi-select list of data types. Several
            // trainings share a single data type chosen from cbChartType, and no pie chart is
            // offered.
            if (chartData.Count == 1)
            {
                cbiPIE.Visibility = Visibility.Visible;
                cbChartType.Visibility = Visibility.Collapsed;
                // Index 1 is the histogram, which hides the line-chart type selectors.
                if (this.cbGraphType.SelectedIndex == 1)
                {
                    cbChartTypeSingle.Visibility = Visibility.Collapsed;
                }
                else
                {
                    cbChartTypeSingle.Visibility = Visibility.Visible;
                }
            }
            else
            {
                cbiPIE.Visibility = Visibility.Collapsed;
                if (this.cbGraphType.SelectedIndex == 1)
                {
                    cbChartType.Visibility = Visibility.Collapsed;
                }
                else
                {
                    cbChartType.Visibility = Visibility.Visible;
                }
                cbChartTypeSingle.Visibility = Visibility.Collapsed;
            }

            // Histogram and Y-axis selectors start hidden. cbGraphType_SelectionChanged shows them
            // when the histogram is chosen.
            cbChartTypeHistogram.Visibility = Visibility.Collapsed;
            this.cbYAxis.Visibility = Visibility.Collapsed;
            this.cbXAxis.Visibility = Visibility.Visible;

            // The distance unit is kilometres when no user is logged in or the user's RouteUnit is
            // ruKM; otherwise it is miles. The leading space separates the unit from the slider
            // value.
            DistanceFilterUnit.Text = " " + (ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM ? (string)Resources["DataUnit_Distance"] : (string)Resources["DataUnit_Distance_Miles"]);

            // re-create chartHelper
            chartHelper = new ChartHelper(chart, chartStrips, chartData, Application.Current.Resources);
            // The helper writes the axis titles into these caption elements.
            chartHelper.BottomAxisCaption = BottomAxisCaption;
            chartHelper.LeftAxisCaption = LeftAxisCaption;

            // Copies the saved evaluation settings into the new helper. The ChartData objects
            // above were filtered with the slider values, and enableOptions later moves the
            // sliders to these configured values.
            chartHelper.TimeFilter = GARVATRO.DataModel.Config.Instance.Evaluation.TimeFiltering;
            chartHelper.DistanceFilter = GARVATRO.DataModel.Config.Instance.Evaluation.DistanceFiltering;
            chartHelper.UseTime = GARVATRO.DataModel.Config.Instance.Evaluation.TimeAsX;
            chartHelper.Marker = GARVATRO.DataModel.Config.Instance.Evaluation.ShowMarker;
            chartHelper.ShowPulseArea = GARVATRO.DataModel.Config.Instance.Evaluation.ShowPulseArea;
            chartHelper.ShowRPMArea = GARVATRO.DataModel.Config.Instance.Evaluation.ShowRPMArea;
            chartHelper.ShowTrainingZones = GARVATRO.DataModel.Config.Instance.Evaluation.ShowTrainingZones;
            chartHelper.AverageLines = GARVATRO.DataModel.Config.Instance.Evaluation.ShowAverageLines;

            // The saved legend preference decides whether LegendBorder is shown in
            // cbGraphType_SelectionChanged.
            cbLegend.IsChecked = GARVATRO.DataModel.Config.Instance.Evaluation.ShowLegend;

            // Order matters: enableOptions sets the checkboxes and combo selections that loadChart
            // reads, and loadStatData reads the helper's trainings afterwards.
            enableOptions();
            loadChart();
            loadStatData();
        }
         
        /// <summary>
        /// Passes the current selections to the helper and redraws. It does nothing before Loaded
        /// or before initForm has created the helper.
        /// </summary>
        private void loadChart()
        {
            if ((!this.isLoaded) || chartHelper == null)
            {
                return;
            }

            // The histogram type is read from the Tag of the selected item on every load, even
            // when the line graph is shown.
            chartHelper.HistogramChartType = (cbChartTypeHistogram.SelectedItem as ComboBoxItem).Tag as string;

            // With a single training, several data types can be drawn together. The list is
            // rebuilt from scratch, so unchecked or disabled types are dropped.
            if (chartHelper.SingleTraining)
            {
                chartHelper.ChartTypes.Clear();
                foreach (CheckBox chk in cbChartTypeSingle.Items.OfType<CheckBox>())
                {
                    if (chk.IsEnabled)
                    {
                        if (chk.IsChecked.Value)
                        {
                            chartHelper.ChartTypes.Add(chk.Tag as String);
                        }
                    }
                }
            }
            else
            {
                // With several trainings, one data type is drawn for all of them, and it comes
                // from the selected item's Tag.
                chartHelper.SingleChartType = (cbChartType.SelectedItem as ComboBoxItem).Tag as string;
            }

            chartHelper.loadChart();
            // Refreshes the pie data after the chart, so the zones match the freshly loaded
            // training.
            loadPIE();
        }

        /// <summary>
        /// Fits the options to the data: hides controls for data the trainings lack, unchecks
        /// hidden series, and selects defaults. It needs chartHelper from initForm.
        /// </summary>
        private void enableOptions()
        {
            if (this.isLoaded == false)
            {
                return;
            }

            // Clearing isLoaded makes the SelectionChanged and Checked handlers return at once.
            // The index changes below therefore neither reach the helper nor overwrite Config
            // until the flag is restored at the end.
            isLoaded = false;
            // Index 0 of both axis combo boxes means time on the X axis and index 1 means
            // distance. The two are kept equal here.
            cbXAxis.SelectedIndex = 0;
            cbYAxis.SelectedIndex = 0;

            if (chartHelper.UseTime == true)
            {
                this.spDistanceFiltering.Visibility = Visibility.Collapsed;
                this.spTimeFiltering.Visibility = Visibility.Visible;
            }
            else
            {
                // Distance on the X axis selects index 1 and shows the distance filter slider in
                // place of the time filter.
                cbXAxis.SelectedIndex = 1;
                cbYAxis.SelectedIndex = 1;
                this.spDistanceFiltering.Visibility = Visibility.Visible;
                this.spTimeFiltering.Visibility = Visibility.Collapsed;
            }

            // Average lines are offered only for a single training.
            if (chartHelper.SingleTraining == true)
            {
                cbAverageLines.Visibility = Visibility.Visible;
            }
            else
            {
                cbAverageLines.Visibility = Visibility.Collapsed;
            }

            // Moves the sliders to the helper's filter values, which initForm copied from Config.
            nsFilterTime.Value = (double)chartHelper.TimeFilter;
            nsFilterDistance.Value = chartHelper.DistanceFilter;
            cbGraphType.SelectedIndex = 0;

            // Both the helper and the checkbox are set from Config, so the displayed state matches
            // what is drawn.
            chartHelper.ShowTrainingZones = GARVATRO.DataModel.Config.Instance.Evaluation.ShowTrainingZones;
            cbTrainingZones.IsChecked = GARVATRO.DataModel.Config.Instance.Evaluation.ShowTrainingZones;


            // The pie chart shows pulse training zones, so it needs one training that has pulse
            // data.
            if (chartHelper.SingleTraining == true && chartHelper.HasPulse == true)
            {
                cbiPIE.Visibility = Visibility.Visible;
            }
            else
            {
                cbiPIE.Visibility = Visibility.Collapsed;
            }

            // Each block below shows or hides the series checkbox (cb...) and its combo-box items
            // (cbi...) for one kind of data. Where an option is hidden, its checkbox is unchecked
            // so it is not left selected while invisible.
            if (chartHelper.HasPulseArea == true)
            {
                cbPulseArea.Visibility = Visibility.Visible;
            }
            else
            {
                cbPulseArea.Visibility = Visibility.Collapsed;
                cbPulseArea.IsChecked = false;
            }

            // The RPM area needs both the area data and RPM values.
            if ((chartHelper.HasRPMArea == true) && (chartHelper.HasRPM == true))
            {
                cbRPMArea.Visibility = Visibility.Visible;
            }
            else
            {
                cbRPMArea.Visibility = Visibility.Collapsed;
                cbRPMArea.IsChecked = false;
            }

            if (chartHelper.HasPower == true)
            {
                cbPower.Visibility = Visibility.Visible;
                cbPowerAverage.Visibility = Visibility.Visible;
                cbiPower.Visibility = Visibility.Visible;
                cbiPowerAverage.Visibility = Visibility.Visible;
                cbiPowerHisto.Visibility = Visibility.Visible;
            }
            else
            {
                cbPower.Visibility = Visibility.Collapsed;
                cbPowerAverage.Visibility = Visibility.Collapsed;
                cbiPower.Visibility = Visibility.Collapsed;
                cbiPowerAverage.Visibility = Visibility.Collapsed;
                cbiPowerHisto.Visibility = Visibility.Collapsed;
                cbPower.IsChecked = false;
            }

            if (chartHelper.HasRPM == true)
            {
                cbRPM.Visibility = Visibility.Visible;
                cbRPMAverage.Visibility = Visibility.Visible;
                cbiRPM.Visibility = Visibility.Visible;
                cbiRPMAverage.Visibility = Visibility.Visible;
                cbiRPMHisto.Visibility = Visibility.Visible;
            }
            else
            {
                cbRPM.Visibility = Visibility.Collapsed;
                cbRPMAverage.Visibility = Visibility.Collapsed;
                cbiRPM.Visibility = Visibility.Collapsed;
                cbiRPMAverage.Visibility = Visibility.Collapsed;
                cbiRPMHisto.Visibility = Visibility.Collapsed;
                cbRPM.IsChecked = false;
            }

            if (chartHelper.HasGrade == true)
            {
                cbGrade.Visibility = Visibility.Visible;
                cbiGrade.Visibility = Visibility.Visible;
                cbiGradeHisto.Visibility = Visibility.Visible;
            }
            else
            {
                cbGrade.Visibility = Visibility.Collapsed;
                cbiGrade.Visibility = Visibility.Collapsed;
                cbiGradeHisto.Visibility = Visibility.Collapsed;
                cbGrade.IsChecked = false;
            }

            if (chartHelper.HasHeight == true)
            {
                cbHeight.Visibility = Visibility.Visible;
                cbiHeight.Visibility = Visibility.Visible;
            }
            else
            {
                cbHeight.Visibility = Visibility.Collapsed;
                cbiHeight.Visibility = Visibility.Collapsed;
                cbHeight.IsChecked = false;
            }

            if (chartHelper.HasGear == true)
            {
                cbGear.Visibility = Visibility.Visible;
                cbiGear.Visibility = Visibility.Visible;
                cbiGearHisto.Visibility = Visibility.Visible;
            }
            else
            {
                cbGear.Visibility = Visibility.Collapsed;
                cbiGear.Visibility = Visibility.Collapsed;
                cbiGearHisto.Visibility = Visibility.Collapsed;
                cbGear.IsChecked = false;
            }

            if (chartHelper.HasPulsePercent == true)
            {
                cbPulsePercent.Visibility = Visibility.Visible;
                cbiPulsePercent.Visibility = Visibility.Visible;
                cbiPulsePercentHisto.Visibility = Visibility.Visible;
            }
            else
            {
                cbPulsePercent.Visibility = Visibility.Collapsed;
                cbiPulsePercent.Visibility = Visibility.Collapsed;
                cbiPulsePercentHisto.Visibility = Visibility.Collapsed;
                cbPulsePercent.IsChecked = false;
            }

            if (chartHelper.HasPulse == true)
            {
                cbPulse.Visibility = Visibility.Visible;
                cbiPulse.Visibility = Visibility.Visible;
                cbPulseAverage.Visibility = Visibility.Visible;
                cbiPulseAverage.Visibility = Visibility.Visible;
                cbiPulseHisto.Visibility = Visibility.Visible;
            }
            else
            {
                cbPulse.Visibility = Visibility.Collapsed;
                cbiPulse.Visibility = Visibility.Collapsed;
                cbPulseAverage.Visibility = Visibility.Collapsed;
                cbiPulseAverage.Visibility = Visibility.Collapsed;
                cbiPulseHisto.Visibility = Visibility.Collapsed;
            }

            if (chartHelper.HasAutoPower == true)
            {
                cbAutoPower.Visibility = Visibility.Visible;
                cbiAutoPower.Visibility = Visibility.Visible;
                cbiAutoPowerHisto.Visibility = Visibility.Visible;
            }
            else
            {
                cbAutoPower.Visibility = Visibility.Collapsed;
                cbiAutoPower.Visibility = Visibility.Collapsed;
                cbiAutoPowerHisto.Visibility = Visibility.Collapsed;
                cbAutoPower.IsChecked = false;
            }

            if (chartHelper.HasMaxPulse == true)
            {
                cbMaxPulse.Visibility = Visibility.Visible;
            }
            else
            {
                cbMaxPulse.Visibility = Visibility.Collapsed;
                cbMaxPulse.IsChecked = false;
            }

            // Rower data brings five series: brake level, average power, maximum power, strokes
            // per minute and strokes. Histogram items exist for four of them; strokes has none.
            if (chartHelper.HasRower == true)
            {
                cbBrakeLevel.Visibility = Visibility.Visible;
                cbAvPower.Visibility = Visibility.Visible;
                cbMaxPower.Visibility = Visibility.Visible;
                cbSPM.Visibility = Visibility.Visible;
                cbStrokes.Visibility = Visibility.Visible;
                cbiBrakeLevel.Visibility = Visibility.Visible;
                cbiAvPower.Visibility = Visibility.Visible;
                cbiMaxPower.Visibility = Visibility.Visible;
                cbiSPM.Visibility = Visibility.Visible;
                cbiStrokes.Visibility = Visibility.Visible;
                cbiAvPowerHisto.Visibility = Visibility.Visible;
                cbiMaxPowerHisto.Visibility = Visibility.Visible;
                cbiBrakeLevelHisto.Visibility = Visibility.Visible;
                cbiSPMHisto.Visibility = Visibility.Visible;
            }
            else
            {
                cbBrakeLevel.Visibility = Visibility.Collapsed;
                cbAvPower.Visibility = Visibility.Collapsed;
                cbMaxPower.Visibility = Visibility.Collapsed;
                cbSPM.Visibility = Visibility.Collapsed;
                cbStrokes.Visibility = Visibility.Collapsed;
                cbiBrakeLevel.Visibility = Visibility.Collapsed;
                cbiAvPower.Visibility = Visibility.Collapsed;
                cbiMaxPower.Visibility = Visibility.Collapsed;
                cbiSPM.Visibility = Visibility.Collapsed;
                cbiStrokes.Visibility = Visibility.Collapsed;
                cbiAvPowerHisto.Visibility = Visibility.Collapsed;
                cbiMaxPowerHisto.Visibility = Visibility.Collapsed;
                cbiBrakeLevelHisto.Visibility = Visibility.Collapsed;
                cbiSPMHisto.Visibility = Visibility.Collapsed;
                cbBrakeLevel.IsChecked = false;
                cbSPM.IsChecked = false;
                cbMaxPower.IsChecked = false;
                cbAvPower.IsChecked = false;
                cbStrokes.IsChecked = false;
            }

            // Default selection for a single training: each available main series is checked.
            // Grade is checked only when the device also reports grade, and speed only when IsLB
            // is true.
            if (chartHelper.Trainings != null && chartHelper.Trainings.Count == 1)
            {
                if (chartHelper.HasPower)
                    cbPower.IsChecked = true;
                if (chartHelper.HasRPM)
                    cbRPM.IsChecked = true;
                if (chartHelper.HasGrade && chartHelper.IsDevWithGrade)
                    cbGrade.IsChecked = true;
                if (chartHelper.IsLB)
                    cbSpeed.IsChecked = true;
                if (chartHelper.HasPulse)
                    cbPulse.IsChecked = true;
                if (chartHelper.HasHeight)
                    cbHeight.IsChecked = true;
                if (chartHelper.HasRower)
                {
                    cbBrakeLevel.IsChecked = true;
                    cbSPM.IsChecked = true;
                    cbMaxPower.IsChecked = true;
                    cbAvPower.IsChecked = true;
                }
            }

            // find first visible chart type
            for (int i = 0; i < cbChartType.Items.Count; i++)
            {
                // Selects the first item left visible by the rules above. If none is visible, the
                // previous selection stays.
                if ((cbChartType.Items[i] as ComboBoxItem).Visibility == Visibility.Visible)
                {
                    cbChartType.SelectedIndex = i;
                    break;
                }
            }

            // find first visible histogram type
            for (int i = 0; i < cbChartTypeHistogram.Items.Count; i++)
            {
                if ((cbChartTypeHistogram.Items[i] as ComboBoxItem).Visibility == Visibility.Visible)
                {
                    cbChartTypeHistogram.SelectedIndex = i;
                    break;
                }
            }

            // Handlers are active again from here. The graph-type handler is then called directly,
            // because the index change above was ignored while isLoaded was false.
            isLoaded = true;
            cbGraphType_SelectionChanged(cbGraphType, null);
        }

        /// <summary>
        /// Fills the statistics panel: a detailed table for one training, or a colour-keyed list of
        /// series for several.
        /// </summary>
        private void loadStatData()
        {
            if (isLoaded == false)
            {
                return;
            }

            // Exactly one training gets the detail table; any other count, including zero, takes
            // the list branch.
            if (chartHelper.Trainings.Count == 1)
            {
                // single training
                gridOneTraining.Visibility = Visibility.Visible;
                gridMultiTrainings.Visibility = Visibility.Collapsed;
                ChartData c = chartHelper.Trainings[0];
                Training t = c.Training;

                // The header combines the creation time, to the minute, with the training name.
                // The date label below adds seconds.
                dataExpander.Header = t.Created.ToString("dd.MM.yyyy HH:mm") + " " + t.Name;
                lbDataName.Content = t.Name;
                lbDataUser.Content = t.Parent.ToString();
                lbDataDate.Content = t.Created.ToString("dd.MM.yyyy HH:mm:ss");
                lbDataTime.Content = t.DurationTS.ToString();
                // Distance is converted by the user's getDistance when a user is logged in;
                // without one, the stored value is shown with the km unit. Both use two decimals.
                lbDataDistance.Content = string.Format("{0:F2} {1:S}", ControlsModel.Instance.CurrentUser == null ? t.Distance : ControlsModel.Instance.CurrentUser.getDistance(t.Distance), ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM ? (string)Resources["DataUnit_Distance"] : (string)Resources["DataUnit_Distance_Miles"]);
                // Energy follows the same pattern: the user's getEnergy and unit when a user
                // exists, otherwise the stored value with the joule unit.
                lbDataEnergy.Content = string.Format("{0:F2} {1:S}", ControlsModel.Instance.CurrentUser == null ? t.EnergyUse : ControlsModel.Instance.CurrentUser.getEnergy(t.EnergyUse), ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.EnergyUnit == GARVATRO.Database.Common.EnergyUnit.euJ ? (string)Resources["DataUnit_Energy"] : (string)Resources["DataUnit_Energy_kcal"]);
                lbDataStrokes.Content = string.Format("{0:F0}", t.Strokes);

                if (t.HasRecoveryValues)
                {
                    gridRecovery.Visibility = Visibility.Visible;
                    // The RecoveryFormat resource string receives four arguments: note, start, end
                    // and difference.
                    lbRecovery.Content = string.Format((string)Resources["RecoveryFormat"], t.RecoveryNote, t.RecoveryStart, t.RecoveryEnd, t.RecoveryDiff);
                }
                else
                {
                    gridRecovery.Visibility = Visibility.Collapsed;
                }

                // The statistic rows depend on the device type. GARVATRO335 and GARVATRO120 each use a
                // fixed set of rows, while every other device shows power, gear and RPM, with
                // grade and the reality factor depending on course type.
                DeviceType devType = DeviceFactory.DeviceList.devTypeByDevID(t.DeviceID);
                // dtLaufband trainings show only the grade row among the device-specific rows.
                if (devType == DeviceType.dtLaufband)
                {
                    gridDataAutoPower.Visibility = Visibility.Collapsed;
                    gridDataPower.Visibility = Visibility.Collapsed;
                    gridDataGear.Visibility = Visibility.Collapsed;
                    gridDataRPM.Visibility = Visibility.Collapsed;
                    gridDataGrade.Visibility = Visibility.Visible;
                    gridReality.Visibility = Visibility.Collapsed;
                    gridDataAvPower.Visibility = Visibility.Collapsed;
                    gridDataMaxPower.Visibility = Visibility.Collapsed;
                    gridDataSPM.Visibility = Visibility.Collapsed;
                    gridStrokes.Visibility = Visibility.Collapsed;
                    gridDataBrakeLevel.Visibility = Visibility.Collapsed;
                }
                else if (devType == DeviceType.dtRuderGeraet)
                {
                    gridDataAutoPower.Visibility = Visibility.Collapsed;
                    gridDataPower.Visibility = Visibility.Collapsed;
                    gridDataGear.Visibility = Visibility.Collapsed;
                    gridDataRPM.Visibility = Visibility.Collapsed;
                    gridDataGrade.Visibility = Visibility.Visible;
                    gridReality.Visibility = Visibility.Collapsed;
                    gridDataAvPower.Visibility = Visibility.Visible;
                    gridDataMaxPower.Visibility = Visibility.Visible;
                    gridDataSPM.Visibility = Visibility.Visible;
                    gridStrokes.Visibility = Visibility.Visible;
                    gridDataBrakeLevel.Visibility = Visibility.Visible;
                }
                else
                {
                    gridDataAvPower.Visibility = Visibility.Collapsed;
                    gridDataMaxPower.Visibility = Visibility.Collapsed;
                    gridDataSPM.Visibility = Visibility.Collapsed;
                    gridStrokes.Visibility = Visibility.Collapsed;
                    gridDataBrakeLevel.Visibility = Visibility.Collapsed;

                    // The auto-power row appears only when the training used it.
                    if (t.UseAutoPower)
                    {
                        gridDataAutoPower.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        gridDataAutoPower.Visibility = Visibility.Collapsed;
                    }

                    gridDataPower.Visibility = Visibility.Visible;
                    gridDataGear.Visibility = Visibility.Visible;
                    gridDataRPM.Visibility = Visibility.Visible;

                    // Grade is shown for dtPitchCrossTrainer and for the height-profile and
                    // route-network course types.
                    if (devType == DeviceType.dtPitchCrossTrainer || t.CourseType == CourseTypes.ctHeightProfile || t.CourseType == CourseTypes.ctHeightProfile2 || t.CourseType == CourseTypes.ctRouteNetwork)
                        gridDataGrade.Visibility = Visibility.Visible;
                    else
                        gridDataGrade.Visibility = Visibility.Collapsed;

                    if (t.CourseType == CourseTypes.ctHeightProfile || t.CourseType == CourseTypes.ctHeightProfile2 || t.CourseType == CourseTypes.ctRouteNetwork)
                    {
                        gridReality.Visibility = Visibility.Visible;
                        // With RealisticCalculation on, the power factor is shown with its unit;
                        // otherwise a resource text stands in its place.
                        lbReality.Content = t.RealisticCalculation ? t.PowerFactor.ToString() + " " + (string)Resources["RealityFactorUnit"] : (string)Resources["RealityFactorUnitOff"];
                    }
                    else
                        gridReality.Visibility = Visibility.Collapsed;
                }

                // The height rows depend only on the course type, whatever the device. Ascent and
                // descent come from ChartData and are shown as whole metres.
                if (t.CourseType == CourseTypes.ctHeightProfile || t.CourseType == CourseTypes.ctHeightProfile2 || t.CourseType == CourseTypes.ctRouteNetwork)
                {
                    gridDataHeight.Visibility = Visibility.Visible;
                    gridHeightDown.Visibility = Visibility.Visible;
                    gridHeightUp.Visibility = Visibility.Visible;
                    lbHeightDown.Content = c.HeightDown.ToString("F0") + " m";
                    lbHeightUp.Content = c.HeightUp.ToString("F0") + " m";
                }
                else
                {
                    gridDataHeight.Visibility = Visibility.Collapsed;
                    gridHeightDown.Visibility = Visibility.Collapsed;
                    gridHeightUp.Visibility = Visibility.Collapsed;
                }

                // A percentage of maximum pulse can only be shown when a maximum pulse is stored.
                if (t.MaxPulse > 0)
                {
                    gridDataPulsePercent.Visibility = Visibility.Visible;
                }
                else
                {
                    gridDataPulsePercent.Visibility = Visibility.Collapsed;
                }

                this.lbSpeedUnit.Content = ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM ? (string)Resources["DataUnit_Speed"] : (string)Resources["DataUnit_Speed_Miles"];

                // Filled in turn by each getAvMaxMin call below and read right after each one. The
                // "D" format accepts only integral types, so every value formatted with it is cast
                // to int first.
                ChartData.AvMaxMin avMaxMin;

                c.getAvMaxMin("Power", out avMaxMin);
                lbAvPower.Content = string.Format("{0:D}", (int)avMaxMin.Average);
                // Power minimums below 25 are shown as 25. For example, a minimum of 12 displays
                // as 25, while 40 displays as 40.
                lbMinPower.Content = string.Format("{0:D}", avMaxMin.Min < 25 ? 25 : (int)avMaxMin.Min);
                lbMaxPower.Content = string.Format("{0:D}", (int)avMaxMin.Max);

                c.getAvMaxMin("BrakeLevel", out avMaxMin);
                lbAvBrakeLevel.Content = string.Format("{0:D}", (int)avMaxMin.Average);
                // A negative brake-level minimum is shown as 1. A minimum of exactly 0 stays 0.
                lbMinBrakeLevel.Content = string.Format("{0:D}", avMaxMin.Min < 0 ? 1 : (int)avMaxMin.Min);
                lbMaxBrakeLevel.Content = string.Format("{0:D}", (int)avMaxMin.Max);

                // This overload takes an extra argument of 0, like the MaxPower and
                // StrokesPerMinute calls below.
                c.getAvMaxMin("AvPower",0 ,out avMaxMin);
                lbAvAvPower.Content = string.Format("{0:D}", (int)avMaxMin.Average);
                lbMinAvPower.Content = string.Format("{0:D}", (int)avMaxMin.Min);
                lbMaxAvPower.Content = string.Format("{0:D}", (int)avMaxMin.Max);

                c.getAvMaxMin("MaxPower", 0, out avMaxMin);
                lbAvMaxPower.Content = string.Format("{0:D}", (int)avMaxMin.Average);
                lbMinMaxPower.Content = string.Format("{0:D}", (int)avMaxMin.Min);
                lbMaxMaxPower.Content = string.Format("{0:D}", (int)avMaxMin.Max);

                c.getAvMaxMin("Pulse", out avMaxMin);
                lbAvPulse.Content = string.Format("{0:D}", (int)avMaxMin.Average);
                lbMinPulse.Content = string.Format("{0:D}", (int)avMaxMin.Min);
                lbMaxPulse.Content = string.Format("{0:D}", (int)avMaxMin.Max);

                c.getAvMaxMin("RPM", out avMaxMin);
                lbAvRPM.Content = string.Format("{0:D}", (int)avMaxMin.Average);
                lbMinRPM.Content = string.Format("{0:D}", (int)avMaxMin.Min);
                lbMaxRPM.Content = string.Format("{0:D}", (int)avMaxMin.Max);

                c.getAvMaxMin("StrokesPerMinute", 0, out avMaxMin);
                lbAvSPM.Content = string.Format("{0:D}", (int)avMaxMin.Average);
                lbMinSPM.Content = string.Format("{0:D}", (int)avMaxMin.Min);
                lbMaxSPM.Content = string.Format("{0:D}", (int)avMaxMin.Max);

                c.getAvMaxMin("Speed", out avMaxMin);
                // Speed keeps two decimals and grade one decimal, instead of being truncated to
                // whole numbers.
                lbAvSpeed.Content = string.Format("{0:F2}", avMaxMin.Average);
                lbMinSpeed.Content = string.Format("{0:F2}", avMaxMin.Min);
                lbMaxSpeed.Content = string.Format("{0:F2}", avMaxMin.Max);

                c.getAvMaxMin("Grade", out avMaxMin);
                lbAvGrade.Content = string.Format("{0:F1}", avMaxMin.Average);
                lbMinGrade.Content = string.Format("{0:F1}", avMaxMin.Min);
                lbMaxGrade.Content = string.Format("{0:F1}", avMaxMin.Max);

                c.getAvMaxMin("Height", out avMaxMin);
                lbAvHeight.Content = string.Format("{0:D}", (int)avMaxMin.Average);
                lbMinHeight.Content = string.Format("{0:D}", (int)avMaxMin.Min);
                lbMaxHeight.Content = string.Format("{0:D}", (int)avMaxMin.Max);

                c.getAvMaxMin("Gear", out avMaxMin);
                lbAvGear.Content = string.Format("{0:D}", (int)avMaxMin.Average);
                // Gear minimums of zero or less are shown as 1.
                lbMinGear.Content = string.Format("{0:D}", avMaxMin.Min <= 0 ? 1 : (int)avMaxMin.Min);
                lbMaxGear.Content = string.Format("{0:D}", (int)avMaxMin.Max);

                c.getAvMaxMin("PulsePercent", out avMaxMin);
                lbAvPulsePercent.Content = string.Format("{0:D}", (int)avMaxMin.Average);
                lbMinPulsePercent.Content = string.Format("{0:D}", (int)avMaxMin.Min);
                lbMaxPulsePercent.Content = string.Format("{0:D}", (int)avMaxMin.Max);

                c.getAvMaxMin("AutoPower", out avMaxMin);
                lbAvAutoPower.Content = string.Format("{0:D}", (int)avMaxMin.Average);
                // Auto-power uses the same floor of 25 as power.
                lbMinAutoPower.Content = string.Format("{0:D}", avMaxMin.Min < 25 ? 25 : (int)avMaxMin.Min);
                lbMaxAutoPower.Content = string.Format("{0:D}", (int)avMaxMin.Max);

            }
            else
            {
                // multiple trainings
                dataExpander.Header = (string)Resources["Elevation_DataSeries"];
                gridOneTraining.Visibility = Visibility.Collapsed;
                gridMultiTrainings.Visibility = Visibility.Visible;
                // Cleared first so that repeated calls do not add duplicate rows.
                wrapTrainings.Children.Clear();

                foreach (ChartData c in chartHelper.Trainings)
                {
                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;
                    Rectangle rect = new Rectangle();
                    rect.Width = 16;
                    rect.Height = 16;
                    rect.Stroke = Brushes.Black;
                    // The swatch is bound to the series' ActualBrush, so it follows the colour the
                    // chart gives the series.
                    rect.SetBinding(Rectangle.FillProperty, new Binding("ActualBrush") {Source = c.Series});
                    sp.Children.Add(rect);
                    Label label = new Label();
                    label.Width = 320;
                    label.Margin = new Thickness(5,0,0,0);
                    label.Style = (Style)Resources["ElevationDataLabel"];
                    // The label is bound to the series Title in the same way, so it updates when
                    // the title is set.
                    label.SetBinding(Label.ContentProperty, new Binding("Title") { Source = c.Series });
                    sp.Children.Add(label);
                    wrapTrainings.Children.Add(sp);
                }
            }
        }
        #endregion

#region Event Handler
        /// <summary>
        /// isLoaded must be set before the three calls, because each of them returns early while it
        /// is false.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            isLoaded = true;
            enableOptions();
            loadChart();
            loadStatData();

            // The style is applied here, once the application resources can be reached from a
            // loaded control.
            tTip.Style = Application.Current.Resources["ToolTipStyle"] as Style;

            chart.Focus();
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Navigation back is handled by the shared model's command; this control does not
            // close itself.
            ControlsModel.Instance.BackCommand.Execute(null);
        }

        private void cbChartTypeSingle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo box holds checkboxes as its items, so its selection is always reset to the
            // first item and the list acts only as a container.
            cbChartTypeSingle.SelectedIndex = 0;
        }

        private void cbChartType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isLoaded == false)
            {
                return;
            }

            string newName = (cbChartType.SelectedItem as ComboBoxItem).Tag as string;

            // The new type is passed to the helper at once. loadChart also reads the same
            // selection later.
            chartHelper.SingleChartType = newName;
        }

        private void cbMarker_Checked(object sender, RoutedEventArgs e)
        {
            if (isLoaded == false)
            {
                return;
            }

            chartHelper.Marker = cbMarker.IsChecked.Value;
        }

        private void dataCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            if (isLoaded == false)
            {
                return;
            }

            CheckBox c = sender as CheckBox;
            if (c != null)
            {
                string name = c.Tag as String;
                // Data checkboxes share this handler. Each checkbox's Tag holds the series name
                // given to the helper.
                chartHelper.showChartSeries(name, c.IsChecked.Value);
            }
        }

        private void chart_SeriesMouseEnter(object sender, ChartMouseEventArgs e)
        {
            if (e.Series != null)
            {
                HighlightSeries(e.Series);
            }
        }

        private void chart_SeriesMouseMove(object sender, ChartMouseEventArgs e)
        {
            if (e.Series != null)
            {
                ToolTip tip = e.Series.ToolTip as ToolTip;
            }
        }

        /// <summary>
        /// Builds the tooltip from the X position under the mouse. update is true for mouse moves,
        /// which refresh the content and position; only mouse enter (update false) opens the
        /// tooltip.
        /// </summary>
        private void showToolTip(System.Windows.Input.MouseEventArgs e, bool update)
        {
            // The first series serves as the reference for the mouse position. Without any series
            // there is nothing to show.
            Series s = this.chart.Series.FirstOrDefault();
            if (s == null)
                return;

            Point pos = e.GetPosition(s);
            // Only charts with a numeric X axis (line graphs) get a tooltip; histograms, which use
            // a category axis, are skipped.
            if (s.Chart.Axes.OfType<NumericXAxis>().Any())
            {
                NumericXAxis xAxis = chart.Axes.OfType<NumericXAxis>().First();
                NumericYAxis yAxis = chart.Axes.OfType<NumericYAxis>().First();
                var screenTransform = new Rect(0, 0, xAxis.ActualWidth, yAxis.ActualHeight);
                var windowRect = chart.WindowRect;

                // Converts the pixel position into a data value, taking the current zoom window
                // (WindowRect) and the plotted size into account.
                double valX = xAxis.GetUnscaledValue(pos.X, windowRect, screenTransform);
                double valY = yAxis.GetUnscaledValue(pos.Y, windowRect, screenTransform);

                bool secs = chartHelper.UseTime;
                StackPanel tipPanel = new StackPanel() { Orientation = Orientation.Vertical };
                if (!chartHelper.SingleTraining)
                {
                    // With several trainings, every series shows the same data type, so it is
                    // named once at the top.
                    tipPanel.Children.Add(new TextBlock() { Text = (string)(Resources["DataLabel_" + chartHelper.SingleChartType]), FontWeight = FontWeights.Bold });
                }

                tipPanel.Children.Add(new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Children =
                    {
                        new TextBlock{ Text = (secs?(string)Resources["DataLabel_PointInTime"]:(string)Resources["DataLabel_Distance"]) + ": ", FontWeight=FontWeights.Bold},
                        new TextBlock{ Text = (secs? TimeSpan.FromSeconds((int)valX).ToString() : valX.ToString("F2")) + (secs? "" : " " + (ControlsModel.Instance.CurrentUser == null || ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM ? (string)Resources["DataUnit_Distance"] : (string)Resources["DataUnit_Distance_Miles"])) }
                    }
                });

                // Only ScatterLineSeries are listed. Their ItemsSource is cast to
                // ObservableCollection<ChartDataPoint>, so each such series must be built on that
                // type.
                foreach (var ss in chart.Series.OfType<ScatterLineSeries>())
                {
                    ObservableCollection<ChartDataPoint> pts = (ObservableCollection<ChartDataPoint>)ss.ItemsSource;
                    // The value is interpolated at the mouse X by time or by distance. YMemberPath
                    // names the data property and also forms the resource keys for the label and
                    // the unit.
                    double val = chartHelper.UseTime? ChartData.GetInterpolatedFromTime(pts, valX, ss.YMemberPath) : ChartData.GetInterpolatedFromDistance(pts, valX, ss.YMemberPath);
                    tipPanel.Children.Add(new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Children =
                        {
                            new TextBlock{ Text = (chartHelper.SingleTraining? (string)Resources["DataLabel_"+ss.YMemberPath] : ss.Title) + ": " , FontWeight=FontWeights.Bold},
                            new TextBlock{ Text = val.ToString("F1") + " " + (string)Resources["DataUnit_"+ss.YMemberPath] }
                        }
                    });
                }

                tTip.Content = tipPanel;
                tTip.Placement = PlacementMode.RelativePoint;
                tTip.HorizontalOffset = 10;
                tTip.VerticalOffset = 10;
                tTip.PlacementTarget = this.chart;
                // The tooltip is placed at the mouse point within the chart, shifted by the
                // 10-pixel offsets set above.
                tTip.PlacementRectangle = new Rect(e.GetPosition(chart), tTip.RenderSize);
                if (!update)
                    tTip.IsOpen = true;
            }
        }

        private void chart_SeriesMouseLeave(object sender, ChartMouseEventArgs e)
        {
            if (e.Series != null)
            {
                UnHighlightSeries(e.Series);
            }
        }

        private void theLegend_LegendItemMouseEnter(object sender, ChartMouseEventArgs e)
        {
            if (e.Series != null)
            {
                HighlightSeries(e.Series);
            }
        }

        private void theLegend_LegendItemMouseLeave(object sender, ChartMouseEventArgs e)
        {
            if (e.Series != null)
            {
                UnHighlightSeries(e.Series);
            }
        }

        /// <summary>
        /// Animates a double property of target to targetValue over 0.3 seconds. No From value is
        /// set, so the animation starts at the current value.
        /// </summary>
        private void AnimatepublicTo(DependencyObject target, double targetValue, string publicName)
        {
            // Make an animation starting with the fromValue to the toValue
            DoubleAnimation animation = new DoubleAnimation();
            animation.To = targetValue;
            animation.Duration = TimeSpan.FromSeconds(0.3);

            Storyboard storyboard = new Storyboard();
            storyboard.Duration = TimeSpan.FromSeconds(0.3);
            storyboard.Children.Add(animation);
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(publicName));
            storyboard.Begin();
        }

        private void HighlightSeries(Series series)
        {
            // Series tagged "CD" are excluded from highlighting.
            if (series.Tag is string && (string)series.Tag == "CD")
                return;

            // Highlighting brings the series to full opacity and a thickness of 3.
            // UnHighlightSeries returns it to 0.75 and 2.
            AnimatepublicTo(series, 1, "Opacity");
            AnimatepublicTo(series, 3, "Thickness");
        }

        private void UnHighlightSeries(Series series)
        {
            if (series.Tag is string && (string)series.Tag == "CD")
                return;

            AnimatepublicTo(series, 0.75, "Opacity");
            AnimatepublicTo(series, 2, "Thickness");
        }

        private void chart_MouseEnter(object sender, MouseEventArgs e)
        {
            showToolTip(e, false);
        }

        /// <summary>
        /// The tooltip is opened only on mouse enter, so closing it here lets the next enter open
        /// it again.
        /// </summary>
        private void chart_MouseLeave(object sender, MouseEventArgs e)
        {
            tTip.IsOpen = false;
        }

        /// <summary>
        /// Updates the tooltip first, then writes the coordinates under the mouse into
        /// coordStatusItem, using the line-chart or histogram axes as present.
        /// </summary>
        private void chart_MouseMove(object sender, MouseEventArgs e)
        {
            showToolTip(e, true);
            Series s = this.chart.Series.FirstOrDefault();
            if (s == null)
                return;

            Point pos = e.GetPosition(s);

            if (s.Chart.Axes.OfType<NumericXAxis>().Any())
            {
                NumericXAxis xAxis = chart.Axes.OfType<NumericXAxis>().First();
                NumericYAxis yAxis = chart.Axes.OfType<NumericYAxis>().First();
                var screenTransform = new Rect(0, 0, xAxis.ActualWidth, yAxis.ActualHeight);
                var windowRect = chart.WindowRect;

                double valX = xAxis.GetUnscaledValue(pos.X, windowRect, screenTransform);
                double valY = yAxis.GetUnscaledValue(pos.Y, windowRect, screenTransform);
                if (this.chartHelper.UseTime)
                {
                    // Time mode shows X as a time span, e.g. 3661.4 seconds becomes 01:01:01, and
                    // Y with two decimals.
                    this.coordStatusItem.Content = string.Format("{0:S} | {1:0.00}", TimeSpan.FromSeconds((int)valX).ToString(), valY);
                }
                else
                {
                    this.coordStatusItem.Content = string.Format("{0:0.00} | {1:0.00}", valX, valY);
                }
            }
            else if (s.Chart.Axes.OfType<CategoryXAxis>().Any())
            {
                // histogram
                CategoryXAxis xAxis = s.Chart.Axes.OfType<CategoryXAxis>().First();
                NumericYAxis yAxis = s.Chart.Axes.OfType<NumericYAxis>().First();
                var screenTransform = new Rect(0, 0, xAxis.ActualWidth, yAxis.ActualHeight);
                var windowRect = s.Chart.WindowRect;

                double valX = xAxis.GetUnscaledValue(pos.X, windowRect, screenTransform);
                double valY = yAxis.GetUnscaledValue(pos.Y, windowRect, screenTransform);

            // On a histogram the X value is a category position; the helper maps it back to the
            // value of that bucket.
            valX = this.chartHelper.getXValueFromHistogram(valX);

                if (this.chartHelper.UseTime)
                {
                    // For a time-based histogram the roles are swapped: X is shown as a number and
                    // Y as a time span in seconds.
                    this.coordStatusItem.Content = string.Format("{0:0.00} | {1:S}", valX, TimeSpan.FromSeconds((int)valY).ToString());
                }
                else
                {
                    this.coordStatusItem.Content = string.Format("{0:0.00} | {1:0.00}", valX, valY);
                }
            }
        }

        private void cbOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Like cbChartTypeSingle, this combo box only holds options, so its selection is reset
            // to the first item.
            cbOptions.SelectedIndex = 0;
        }

        private void cbAverageLines_Checked(object sender, RoutedEventArgs e)
        {
            if (isLoaded == false)
            {
                return;
            }

            chartHelper.AverageLines = cbAverageLines.IsChecked.Value;

        }

        private void cbChartTypeHistogram_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isLoaded == false)
            {
                return;
            }

            // Setting the histogram type on the helper is enough to apply it; the chart is not
            // reloaded here.
            chartHelper.HistogramChartType = (cbChartTypeHistogram.SelectedItem as ComboBoxItem).Tag as string;
        }

        /// <summary>
        /// Snaps an integer slider to a multiple of its SmallChange and keeps it within its range.
        /// For example, 37.4 becomes 37, which integer division with SmallChange 5 turns into 35.
        /// </summary>
        private void correctValue(XamNumericSlider slider)
        {
            int value = Convert.ToInt32(slider.Value);
            int change = (int)slider.SmallChange;
            value = (value / change) * change;
            if (value > slider.MaxValue)
            {
                value = (int)slider.MaxValue;
            }
            if (value < slider.MinValue)
            {
                value = (int)slider.MinValue;
            }
            slider.Value = value;
        }


        /// <summary>
        /// Rounds a slider to two decimals and keeps it within range, e.g. 2.346 becomes 2.35.
        /// </summary>
        private void correctDoubleValue(XamNumericSlider slider)
        {
            double value = slider.Value;
            value = Math.Round(value,2);
            if (value > slider.MaxValue)
            {
                value = slider.MaxValue;
            }
            if (value < slider.MinValue)
            {
                value = slider.MinValue;
            }
            slider.Value = value;
        }

        /// <summary>
        /// The time filter is snapped to the slider step, passed to the helper as whole seconds,
        /// and saved in Config.
        /// </summary>
        private void nsFilter_ThumbValueChanged(object sender, Infragistics.Controls.Editors.ThumbValueChangedEventArgs<double> e)
        {
            correctValue(nsFilterTime);
            chartHelper.TimeFilter = (int) nsFilterTime.Value;
            GARVATRO.DataModel.Config.Instance.Evaluation.TimeFiltering = chartHelper.TimeFilter;
        }

        /// <summary>
        /// The distance filter keeps two decimals and is saved the same way.
        /// </summary>
        private void nsFilterDistance_ThumbValueChanged(object sender, Infragistics.Controls.Editors.ThumbValueChangedEventArgs<double> e)
        {
            correctDoubleValue(nsFilterDistance);
            chartHelper.DistanceFilter = nsFilterDistance.Value;
            GARVATRO.DataModel.Config.Instance.Evaluation.DistanceFiltering = chartHelper.DistanceFilter;
        }

        /// <summary>
        /// Opens the shared training-zones editor with the current setting. Changes are applied
        /// only when initForm(false) returns true.
        /// </summary>
        private void btTrainingZones_Click(object sender, RoutedEventArgs e)
        {
            ControlsModel.Instance.TrainingZonesControl.ShowZones = GARVATRO.DataModel.Config.Instance.Evaluation.ShowTrainingZones;
            if (ControlsModel.Instance.TrainingZonesControl.initForm(false))
            {
                GARVATRO.DataModel.Config.Instance.Evaluation.ShowTrainingZones = ControlsModel.Instance.TrainingZonesControl.ShowZones;
                // Saves only when a save command has been assigned to the model.
                if (ControlsModel.Instance.SaveTrainingZones != null)
                    ControlsModel.Instance.SaveTrainingZones.Execute(null);

                chartHelper.ShowTrainingZones = GARVATRO.DataModel.Config.Instance.Evaluation.ShowTrainingZones;
                cbTrainingZones.IsChecked = GARVATRO.DataModel.Config.Instance.Evaluation.ShowTrainingZones;
                // The zone stripes and the pie are refreshed, and loadPIE runs calculateZones
                // again for the edited zones.
                chartHelper.updateTrainingZoneInfoStripes();
                loadPIE();
            }
        }

        /// <summary>
        /// This handler has no isLoaded check. It also runs when enableOptions sets the checkbox,
        /// writing back the same Config value.
        /// </summary>
        private void cbTrainingZones_Checked(object sender, RoutedEventArgs e)
        {
            chartHelper.ShowTrainingZones = cbTrainingZones.IsChecked.Value;
            GARVATRO.DataModel.Config.Instance.Evaluation.ShowTrainingZones = cbTrainingZones.IsChecked.Value;
        }

        private void cbRPMArea_Checked(object sender, RoutedEventArgs e)
        {
            if (isLoaded == false)
            {
                return;
            }

            // Both area flags are read from their checkboxes, so an event from either checkbox
            // updates both.
            chartHelper.ShowRPMArea = cbRPMArea.IsChecked.Value;
            chartHelper.ShowPulseArea = cbPulseArea.IsChecked.Value;

        }

        /// <summary>
        /// Index 0 is the line graph, 1 the histogram and 2 the pie chart. Each branch sets the
        /// visibility of all related controls.
        /// </summary>
        private void cbGraphType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isLoaded == false)
            {
                return;
            }

            if (this.cbGraphType.SelectedIndex == 1)
            {
                // histogram
                 cbChartTypeSingle.Visibility = Visibility.Collapsed;
                cbChartType.Visibility = Visibility.Collapsed;
                this.cbXAxis.Visibility = Visibility.Collapsed;
                // The histogram picks time or distance through cbYAxis in place of cbXAxis.
                // cbXAxis_SelectionChanged keeps both combo boxes on the same index.
                this.cbYAxis.Visibility = Visibility.Visible;
                this.lbXAxis.Visibility = Visibility.Visible;
                this.lbYAxis.Visibility = Visibility.Visible;
                cbChartTypeHistogram.Visibility = Visibility.Visible;
                chartHelper.ChartStyle = ChartHelper.ChartStyleEnum.csHistogram;
                this.chart.Visibility = Visibility.Visible;
                LeftAxisCaption.Visibility = Visibility.Visible;
                BottomAxisCaption.Visibility = Visibility.Visible;
                // The legend keeps following the legend checkbox in chart modes; in pie mode it is
                // always hidden.
                LegendBorder.Visibility = (cbLegend.IsChecked.Value == true ? Visibility.Visible : Visibility.Collapsed);
                this.gridPieChart.Visibility = Visibility.Collapsed;
                this.spDistanceFiltering.Visibility = Visibility.Collapsed;
                // Filtering sliders and average lines do not apply to histograms.
                this.spTimeFiltering.Visibility = Visibility.Collapsed;
                this.cbAverageLines.Visibility = Visibility.Collapsed;
            }
            else if (this.cbGraphType.SelectedIndex == 2)
            {
                // pie chart
                this.cbXAxis.Visibility = Visibility.Collapsed;
                this.cbYAxis.Visibility = Visibility.Collapsed;
                this.lbXAxis.Visibility = Visibility.Collapsed;
                this.lbYAxis.Visibility = Visibility.Collapsed;
                // The pie mode leaves the helper's ChartStyle as it was and only swaps the line
                // chart for the pie grid.
                this.chart.Visibility = Visibility.Collapsed;
                LeftAxisCaption.Visibility = Visibility.Collapsed;
                BottomAxisCaption.Visibility = Visibility.Collapsed;
                LegendBorder.Visibility = Visibility.Collapsed;
                this.gridPieChart.Visibility = Visibility.Visible;
                this.spDistanceFiltering.Visibility = Visibility.Collapsed;
                this.spTimeFiltering.Visibility = Visibility.Collapsed;
                this.cbAverageLines.Visibility = Visibility.Collapsed;
                cbChartTypeSingle.Visibility = Visibility.Collapsed;
                cbChartType.Visibility = Visibility.Collapsed;
                cbChartTypeHistogram.Visibility = Visibility.Collapsed;
            }
            else
            {
                // standard graph
                if (chartHelper.SingleTraining)
                {
                    // Shows the selector that fits the number of trainings: a checkbox list for
                    // one, a single-choice list for several.
                    cbChartTypeSingle.Visibility = Visibility.Visible;
                }
                else
                {
                    cbChartType.Visibility = Visibility.Visible;
                }

                this.cbXAxis.Visibility = Visibility.Visible;
                this.cbYAxis.Visibility = Visibility.Collapsed;
                this.lbXAxis.Visibility = Visibility.Visible;
                this.lbYAxis.Visibility = Visibility.Visible;
                cbChartTypeHistogram.Visibility = Visibility.Collapsed;
                // Switching ChartStyle back to lines lets the helper redraw the line series.
                chartHelper.ChartStyle = ChartHelper.ChartStyleEnum.csLines;
                this.chart.Visibility = Visibility.Visible;
                LeftAxisCaption.Visibility = Visibility.Visible;
                BottomAxisCaption.Visibility = Visibility.Visible;
                LegendBorder.Visibility = (cbLegend.IsChecked.Value == true ? Visibility.Visible : Visibility.Collapsed);
                this.gridPieChart.Visibility = Visibility.Collapsed;

                // The visible filter slider follows the X-axis unit, as in enableOptions.
                if (chartHelper.UseTime == true)
                {
                    this.spDistanceFiltering.Visibility = Visibility.Collapsed;
                    this.spTimeFiltering.Visibility = Visibility.Visible;
                }
                else
                {
                    this.spDistanceFiltering.Visibility = Visibility.Visible;
                    this.spTimeFiltering.Visibility = Visibility.Collapsed;
                }

                if (chartHelper.SingleTraining == true)
                {
                    cbAverageLines.Visibility = Visibility.Visible;
                }
                else
                {
                    cbAverageLines.Visibility = Visibility.Collapsed;
                }

            }

        }

        /// <summary>
        /// Pie data exists only for a single training. With several trainings, the pie keeps
        /// whatever it last showed.
        /// </summary>
        private void loadPIE()
        {
            if (isLoaded == false)
            {
                return;
            }

            if (chartHelper.Trainings.Count == 1)
            {
                ChartData c = chartHelper.Trainings[0];
                // Zones are recalculated on every call, so they follow the current zone settings
                // before being bound.
                c.calculateZones();

                this.pieChart.ItemsSource = c.TrainingZones;
                this.pieChart.Brushes = c.PieBrushes;
            }
        }

        private void cbChartTypePie_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Builds the report settings from the current view and Config, stores them in the model,
        /// and starts the detail report through the model's command.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            ChartSettings cs = new ChartSettings();
            cs.ShowTrainingData = GARVATRO.DataModel.Config.Instance.Evaluation.ReportSummary;
            cs.ShowPWC = false;
            if (chartHelper.Trainings.Count == 1)
            {
                // For a PWC training, the report summary setting decides whether the PWC section
                // is shown instead of the training data.
                if (chartHelper.Trainings[0].Training.WithPWC)
                {
                    cs.ShowPWC = GARVATRO.DataModel.Config.Instance.Evaluation.ReportSummary;
                    cs.ShowTrainingData = false;
                }

                // A single training prints exactly the data types currently selected in the chart.
                foreach (string s in chartHelper.ChartTypes)
                {
                    cs.LineTypes.Add(s);
                }

                // The pie in the report uses pulse when present and falls back to power.
                if (chartHelper.HasPulse == true)
                {
                    cs.PieTypes.Add("Pulse");
                }
                else if (chartHelper.HasPower == true)
                {
                    cs.PieTypes.Add("Power");
                }
                cs.AllLinesInOne = true;
            }
            else
            {
                // With several trainings, every available data type is printed, and speed is
                // always included.
                if (chartHelper.HasPower == true)
                {
                    cs.LineTypes.Add("Power");
                }
                if (chartHelper.HasRower == true)
                {
                    cs.LineTypes.Add("BrakeLevel");
                    cs.LineTypes.Add("AvPower");
                    cs.LineTypes.Add("MaxPower");
                    cs.LineTypes.Add("StrokesPerMinute");
                }
                if (chartHelper.HasPulse == true)
                {
                    cs.LineTypes.Add("Pulse");
                }
                if (chartHelper.HasRPM == true)
                {
                    cs.LineTypes.Add("RPM");
                }
                if (chartHelper.HasGrade == true)
                {
                    cs.LineTypes.Add("Grade");
                }
                cs.LineTypes.Add("Speed");
            }
            // Page layout and line grouping come from Config; the remaining values mirror the
            // current helper and legend state.
            cs.DiagramsPerPage = GARVATRO.DataModel.Config.Instance.Evaluation.DiagramsPerPage;
            cs.AllLinesInOne = GARVATRO.DataModel.Config.Instance.Evaluation.AllLinesInOneDiagram;
            cs.TimeAsX = chartHelper.UseTime;
            cs.UsePace = false;
            cs.ShowMarker = chartHelper.Marker;
            cs.ShowLegend = cbLegend.IsChecked.Value;
            cs.ShowAverageLines = chartHelper.AverageLines;
            cs.ShowTrainingZones = chartHelper.ShowTrainingZones;
            cs.ShowPulseArea = chartHelper.ShowPulseArea;
            cs.ShowRPMArea = chartHelper.ShowRPMArea;
            cs.TimeFiltering = chartHelper.TimeFilter;
            cs.DistanceFiltering = chartHelper.DistanceFilter;

            ControlsModel.Instance.ChartSettings = cs;
            ControlsModel.Instance.ReportType = ReportType.rtDetailReport;
            ControlsModel.Instance.TrainingReportCommand.Execute(null);
        }

        /// <summary>
        /// Shared handler for both axis combo boxes. The sender check decides which one is copied
        /// to the other.
        /// </summary>
        private void cbXAxis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (intern || isLoaded == false)
            {
                return;
            }
            // Set before changing the other combo box, whose own SelectionChanged would otherwise
            // call this method again.
            intern = true;
            if (sender == this.cbXAxis)
            {
                this.cbYAxis.SelectedIndex = this.cbXAxis.SelectedIndex;
            }
            else
            {
                this.cbXAxis.SelectedIndex = this.cbYAxis.SelectedIndex;

            }

            // Index 0 means time on the X axis; any other index means distance.
            if (this.cbXAxis.SelectedIndex == 0)
            {
                chartHelper.UseTime = true;
            }
            else
            {
                chartHelper.UseTime = false;
            }
            GARVATRO.DataModel.Config.Instance.Evaluation.TimeAsX = chartHelper.UseTime;


            // Filter sliders are switched only in line mode, because the histogram and the pie
            // keep both sliders hidden.
            if (chartHelper.ChartStyle == ChartHelper.ChartStyleEnum.csLines)
            {
                if (chartHelper.UseTime == true)
                {
                    this.spDistanceFiltering.Visibility = Visibility.Collapsed;
                    this.spTimeFiltering.Visibility = Visibility.Visible;
                }
                else
                {
                    this.spDistanceFiltering.Visibility = Visibility.Visible;
                    this.spTimeFiltering.Visibility = Visibility.Collapsed;
                }
            }
            intern = false;
        }

        private void cbLegend_Checked(object sender, RoutedEventArgs e)
        {
            // The saved legend preference is applied the next time cbGraphType_SelectionChanged
            // runs.
            GARVATRO.DataModel.Config.Instance.Evaluation.ShowLegend = cbLegend.IsChecked.Value;
        }

        private void theLegend_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void theLegend_MouseLeave(object sender, MouseEventArgs e)
        {
        }

#endregion
    }
}
