/*
 * Lists stored trainings in an Infragistics data grid and copies the user's selection into
 * ControlsModel.Instance (Trainings, ReportType, ChartSettings) before it runs the evaluate,
 * report, export or other commands held there. initForm sets up the normal view. The static
 * pickers reuse ControlsModel.Instance.EvaluationListControl as a modal chooser that pushes a
 * DispatcherFrame and returns when Select, Close or a double click ends it. Each load refills
 * listSource, rebinds the grid and reapplies labels, unit summaries and grouping; InitializeRecord
 * then fills the computed cells of each row. Mouse handlers track the record under the pointer to
 * gate the context menu and double click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using GARVATRO.Database;
using GARVATRO.DataModel;
using GARVATRO.Device;
using GARVATRO.DeviceList;
using static GARVATRO.Device.Common;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{
    public partial class EvaluationList : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Backing collection bound as the grid's DataSource. Both loaders clear and refill it,
        /// delete and rename edit it in place, and the table print hands a copy of it on.
        /// </summary>
        private ObservableCollection<Training> listSource = new ObservableCollection<Training>();
        /// <summary>
        /// When true the grid groups by Parent, and energy and distance are shown unconverted under
        /// J and km labels. initForm sets it when more than one user exists, and both modal pickers
        /// force it to true.
        /// </summary>
        private bool isMultiUser = false;
        /// <summary>
        /// Nested message loop pushed by the modal pickers. Setting its Continue to false lets
        /// PushFrame return, so each picker call blocks until Select, Close or a double click ends
        /// it.
        /// </summary>
        private DispatcherFrame frame;
        /// <summary>
        /// Result of a modal pick. It is reset to true before each pick and cleared only by Select
        /// or a double click, so closing or a dispatcher shutdown reports no choice.
        /// </summary>
        private bool cancel = true;
        /// <summary>
        /// Set by the static pickers and cleared by initForm. It decides whether Close and double
        /// click end the frame or run the back and evaluate commands.
        /// </summary>
        private bool modal;
        /// <summary>
        /// True only while the pointer is over a data record that is selected or has a selected
        /// cell, or after MouseDown has just selected the record under it. It gates both the
        /// context menu and the double click.
        /// </summary>
        private bool mouseIsOverRecord = false;
        /// <summary>
        /// Data record last entered by the pointer, set back to null when the pointer leaves.
        /// MouseDown uses it to select the row under a click.
        /// </summary>
        private Infragistics.Windows.DataPresenter.Record overRecord;

        public EvaluationList()
        {
            InitializeComponent();
            // Stored column widths are applied right after InitializeComponent, because dataGrid
            // exists only from then on.
            LoadColumnWidths();

            // Widths are written back when the application shuts down, so any widths the user
            // changed during the session are persisted at that point.
            ControlsModel.Instance.OnShutdown += Instance_OnShutdown;
            this.Loaded += EvaluationList_Loaded;
            // Merging the application resources lets the this.Resources lookups below find the
            // label, unit and message strings through this control's own dictionary.
            this.Resources.MergedDictionaries.Add(Application.Current.Resources);
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
        }

        private void Instance_OnShutdown(object sender, EventArgs e)
        {
            SaveColumnWidths();
        }

        private void EvaluationList_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusing the grid on load lets keys such as Delete reach dataGrid_KeyDown without a
            // click first.
            this.dataGrid.Focus();
        }

        private void LoadColumnWidths()
        {
            try
            {
                // When no entry exists for this table name, the grid keeps its default widths.
                TableConfig? _tblCfg = Config.Instance.GetTableConfig("EvaluationList");
                if (_tblCfg != null)
                {
                    // Only field extents, which are the column widths, are applied from the stored
                    // customization.
                    this.dataGrid.LoadCustomizations(_tblCfg.Value.Customization, CustomizationType.FieldExtent);
                }
            }
            catch (Exception ex)
            {
                // A failure while loading the layout is only traced, so the control still opens
                // with default widths.
                System.Diagnostics.Trace.WriteLine("EvaluationList::loadColumnWidths: " + ex.Message);
            }
        }

        private void SaveColumnWidths()
        {
            try
            {
                // A new entry under the same table name that LoadColumnWidths reads back, filled
                // with the grid's current serialized customizations.
                TableConfig _tblCfg = new TableConfig();
                _tblCfg.TableName = "EvaluationList";
                _tblCfg.Customization = this.dataGrid.SaveCustomizations(false);
                Config.Instance.SetTableConfig(_tblCfg);
            }
            catch (Exception ex)
            {
                // Failures are only traced, so shutdown goes on.
                System.Diagnostics.Trace.WriteLine("EvaluationList::loadColumnWidths: " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the list for the normal view and for selectSingleTrainingData. In multi-user
        /// mode it loads every user's trainings, otherwise only the current user's. The action
        /// buttons are disabled first because the rebuilt list starts with no selection, and only
        /// SelectedItemsChanged enables them again.
        /// </summary>
        private void loadTrainingsList()
        {
            this.btEvaluate.IsEnabled = false;
            this.btExport.IsEnabled = false;
            this.btReport.IsEnabled = false;

            // The grid is unbound before the collection is cleared and refilled, so it sees the
            // new contents once when it is bound again below.
            dataGrid.DataSource = null;
            listSource.Clear();

            if (isMultiUser)
            {
                foreach (User _user in ControlsModel.Instance.Users)
                {
                    // Trainings are appended user by user, each user's in the order
                    // getTrainingData returns for "Created DESC". The Parent grouping then
                    // collects them per user.
                    foreach (Training _training in _user.getTrainingData("Created DESC"))
                    {
                        listSource.Add(_training);
                    }
                }
            }
            else
            {
                // In single-user mode with no current user, the list stays empty.
                if (ControlsModel.Instance.CurrentUser != null)
                {
                    foreach (Training _training in ControlsModel.Instance.CurrentUser.getTrainingData("Created DESC"))
                    {
                        listSource.Add(_training);
                    }
                }
            }


            this.dataGrid.DataSource = listSource;

            // Once the grid is initialized, labels, summaries and grouping are reapplied here to
            // FieldLayouts[0], so they follow the current isMultiUser and unit settings. Before
            // that, dataGrid_FieldLayoutInitialized applies them.
            if (this.dataGrid.IsInitialized)
            {
                initFieldLabels(this.dataGrid.FieldLayouts[0]);
            }

            // This runs after initFieldLabels, so the sort list ends up holding only the Parent
            // group in multi-user mode and nothing otherwise, whatever group-by entries
            // initFieldLabels added.
            this.dataGrid.FieldLayouts[0].SortedFields.Clear();
            if (isMultiUser)
            {
                this.dataGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("Parent", ListSortDirection.Ascending, true));
            }
        }

        /// <summary>
        /// Fills the list for selectTrainingData with trainings that pass three filters: the ID is
        /// not in excludetrainingIds, the training's CourseID string equals CourseID.ToString(),
        /// and the device type looked up from DeviceID equals devType. For example, CourseID 42
        /// matches only trainings whose CourseID is "42". It does not touch the evaluate, export
        /// and report buttons.
        /// </summary>
        private void loadFilteredTrainingsList(Int64 CourseID, List<int> excludetrainingIds, DeviceType devType)
        {
            dataGrid.DataSource = null;
            listSource.Clear();

            // werte nur die Trainings des aktuellen Users und der User ohne Passwort aus
            foreach (User _user in ControlsModel.Instance.Users)
            {
                if ((ControlsModel.Instance.CurrentUser != null && _user.ID == ControlsModel.Instance.CurrentUser.ID) || _user.emptyPassword())
                {
                    foreach (Training _training in _user.getTrainingData("Created DESC"))
                    {
                        if (excludetrainingIds.Contains(_training.ID) == false
                            && _training.CourseID == CourseID.ToString()
                            && DeviceFactory.Instance.devTypeByDevID(_training.DeviceID) == devType)
                        {
                            listSource.Add(_training);
                        }
                    }
                }
            }

            this.dataGrid.DataSource = listSource;

            if (this.dataGrid.IsInitialized)
            {
                initFieldLabels(this.dataGrid.FieldLayouts[0]);
            }

            // Same ordering rule as in loadTrainingsList. Its only caller forces isMultiUser to
            // true first, so from the picker this always groups by Parent.
            this.dataGrid.FieldLayouts[0].SortedFields.Clear();
            if (isMultiUser)
            {
                this.dataGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("Parent", ListSortDirection.Ascending, true));
            }
        }

        /// <summary>
        /// Prepares the normal view and reloads the list. withBack shows Close and hides both
        /// import menu items. It also undoes a previous modal pick: the operations panel and
        /// context menu are shown, Select is hidden and modal is cleared. isMultiUser is recomputed
        /// from the user count, so two users give true and grouping by Parent.
        /// </summary>
        public void initForm(bool withBack)
        {
            this.spOperations.Visibility = Visibility.Visible;
            this.btEvaluate.IsEnabled = false;
            this.btExport.IsEnabled = false;
            this.btReport.IsEnabled = false;
            this.miImportCard.Visibility = withBack ? Visibility.Collapsed : Visibility.Visible;
            this.miImportUSB.Visibility = withBack ? Visibility.Collapsed : Visibility.Visible;
            this.modal = false;

            this.btSelect.Visibility = Visibility.Collapsed;
            this.listContextMenu.Visibility = Visibility.Visible;

            isMultiUser = ControlsModel.Instance.Users.Count > 1;
            if (withBack)
            {
                this.btClose.Visibility = Visibility.Visible;
            }
            else
            {
                this.btClose.Visibility = Visibility.Collapsed;
            }

            loadTrainingsList();
        }

        public void LeaveView()
        {
        }

        /// <summary>
        /// Turns the shared control into a modal picker over the matching trainings and blocks the
        /// caller in a nested dispatcher loop. It returns true only when Select or a double click
        /// cleared cancel, and the chosen trainings are then in ControlsModel.Instance.Trainings.
        /// All setup goes through ControlsModel.Instance.EvaluationListControl, so that instance
        /// must exist before the call.
        /// </summary>
        static public bool selectTrainingData(Int64 CourseID, List<int> excludetrainingIds, DeviceType devType)
        {
            // The operations panel is collapsed before loading, because initFieldLabels checks its
            // visibility to leave the menu groupings out in picker mode.
            ControlsModel.Instance.EvaluationListControl.spOperations.Visibility = Visibility.Collapsed;
            ControlsModel.Instance.EvaluationListControl.modal = true;
            ControlsModel.Instance.EvaluationListControl.cancel = true;
            ControlsModel.Instance.EvaluationListControl.isMultiUser = true;
            ControlsModel.Instance.EvaluationListControl.btSelect.Visibility = Visibility.Visible;
            ControlsModel.Instance.EvaluationListControl.btSelect.IsEnabled = false;
            ControlsModel.Instance.EvaluationListControl.listContextMenu.Visibility = Visibility.Collapsed;
            ControlsModel.Instance.EvaluationListControl.btClose.Visibility = Visibility.Visible;

            // Passing true makes the frame also leave its loop when the dispatcher shuts down, in
            // which case cancel is still true and the call returns false.
            ControlsModel.Instance.EvaluationListControl.frame = new System.Windows.Threading.DispatcherFrame(true);
            ControlsModel.Instance.EvaluationListControl.loadFilteredTrainingsList(CourseID, excludetrainingIds, devType);
            // Execution stays here until frame.Continue is set to false by Select, Close or a
            // modal double click.
            System.Windows.Threading.Dispatcher.PushFrame(ControlsModel.Instance.EvaluationListControl.frame);
            return !ControlsModel.Instance.EvaluationListControl.cancel;
        }

        /// <summary>
        /// Same modal flow as selectTrainingData, but over the unfiltered list from
        /// loadTrainingsList. Because isMultiUser is forced to true, that list holds every user's
        /// trainings. It returns true only after a pick, with the picked trainings in
        /// ControlsModel.Instance.Trainings.
        /// </summary>
        static public bool selectSingleTrainingData()
        {
            ControlsModel.Instance.EvaluationListControl.spOperations.Visibility = Visibility.Collapsed;
            ControlsModel.Instance.EvaluationListControl.modal = true;
            ControlsModel.Instance.EvaluationListControl.cancel = true;
            ControlsModel.Instance.EvaluationListControl.isMultiUser = true;
            ControlsModel.Instance.EvaluationListControl.btSelect.Visibility = Visibility.Visible;
            ControlsModel.Instance.EvaluationListControl.btSelect.IsEnabled = false;
            ControlsModel.Instance.EvaluationListControl.listContextMenu.Visibility = Visibility.Collapsed;
            ControlsModel.Instance.EvaluationListControl.btClose.Visibility = Visibility.Visible;

            ControlsModel.Instance.EvaluationListControl.frame = new System.Windows.Threading.DispatcherFrame(true);
            ControlsModel.Instance.EvaluationListControl.loadTrainingsList();
            System.Windows.Threading.Dispatcher.PushFrame(ControlsModel.Instance.EvaluationListControl.frame);
            return !ControlsModel.Instance.EvaluationListControl.cancel;
        }

        /// <summary>
        /// Stores the selection in ControlsModel.Instance.Trainings before running the evaluate
        /// command. With nothing selected, Trainings is still replaced by the empty list but no
        /// command runs.
        /// </summary>
        private void btEvaluate_Click(object sender, RoutedEventArgs e)
        {
            ControlsModel.Instance.Trainings = getSelectedTrainings();
            if (ControlsModel.Instance.Trainings.Count > 0)
            {
                if (ControlsModel.Instance.EvaluateTrainingCommand != null)
                {
                    ControlsModel.Instance.EvaluateTrainingCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Export receives the list directly rather than through ControlsModel.Instance.Trainings.
        /// </summary>
        private void btExport_Click(object sender, RoutedEventArgs e)
        {
            List<Training> lTrainings = getSelectedTrainings();
            if (lTrainings.Count > 0)
            {
                ControlsModel.Instance.ExportTrainingControl.initForm(lTrainings);
            }
        }

        /// <summary>
        /// Turns the grid selection into trainings. Selected records take precedence, and the
        /// records of selected cells are used only when no record is selected. Rows that are not
        /// data records, such as group rows, are skipped. Each selected cell adds its row's
        /// training, so three selected cells of one row add that training three times.
        /// </summary>
        private List<Training> getSelectedTrainings()
        {
            List<Training> _list = new List<Training>();

            if (this.dataGrid.SelectedItems.Records.Count > 0)
            {
                foreach (Infragistics.Windows.DataPresenter.Record _sel in this.dataGrid.SelectedItems.Records)
                {
                    if (_sel is DataRecord && (_sel as DataRecord).DataItem is Training)
                    {
                        _list.Add((Training)(_sel as DataRecord).DataItem);
                    }
                }
            }
            else if (this.dataGrid.SelectedItems.Cells.Count > 0)
            {
                foreach (Cell _c in this.dataGrid.SelectedItems.Cells)
                {
                    if (_c.Record != null && _c.Record.DataItem is Training)
                    {
                        _list.Add((Training)_c.Record.DataItem);
                    }
                }
            }
            return _list;
        }

        /// <summary>
        /// Clearing ChartSettings and choosing rtDetailReport sets up a detail report of the
        /// selection. With nothing selected these fields still change, but no report is run.
        /// </summary>
        private void btReport_Click(object sender, RoutedEventArgs e)
        {
            ControlsModel.Instance.Trainings = getSelectedTrainings();
            ControlsModel.Instance.ChartSettings = null;
            ControlsModel.Instance.ReportType = ReportType.rtDetailReport;
            if (ControlsModel.Instance.Trainings.Count > 0)
            {
                if (ControlsModel.Instance.TrainingReportCommand != null)
                {
                    ControlsModel.Instance.TrainingReportCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Runs on every selection change and enables or disables all four action buttons together,
        /// Select included. Selecting group rows alone counts as no selection.
        /// </summary>
        private void dataGrid_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            if (getSelectedTrainings().Count > 0)
            {
                this.btEvaluate.IsEnabled = true;
                this.btExport.IsEnabled = true;
                this.btReport.IsEnabled = true;
                this.btSelect.IsEnabled = true;
            }
            else
            {
                this.btEvaluate.IsEnabled = false;
                this.btExport.IsEnabled = false;
                this.btReport.IsEnabled = false;
                this.btSelect.IsEnabled = false;
            }
        }

        /// <summary>
        /// Rebuilds every part of the layout that depends on the user and mode: the Parent
        /// grouping, unit-aware labels and sums for Distance and Energy, a TimeSpan sum of
        /// Duration, a record count, and the group-by options checked in the menu. Both lists are
        /// cleared first, so repeated calls do not stack duplicate sorts or summaries.
        /// </summary>
        private void initFieldLabels(FieldLayout fieldLayout)
        {
            fieldLayout.SortedFields.Clear();
            fieldLayout.SummaryDefinitions.Clear();
            if (isMultiUser)
            {
                fieldLayout.SortedFields.Add(new FieldSortDescription("Parent", ListSortDirection.Ascending, true));
            }

            SummaryDefinition _sum = new SummaryDefinition();
            _sum.SourceFieldName = "Distance";

            // Kilometres are used in multi-user mode or when the current user chose ruKM,
            // otherwise miles. In multi-user mode InitializeRecord does no per-user conversion, so
            // raw values are summed under the km unit.
            if (isMultiUser || (ControlsModel.Instance.CurrentUser != null && ControlsModel.Instance.CurrentUser.RouteUnit == GARVATRO.Database.Common.RouteUnit.ruKM))
            {
                // F2 shows the sum with two decimals, so 7.5 becomes "7.50" followed by the unit
                // string.
                _sum.StringFormat = "{0:F2} " + (string)this.Resources["DataUnit_Distance"];
                fieldLayout.Fields["Distance"].Label = string.Format((string)this.Resources["DataLabelUnitFormatB"], (string)this.Resources["DataLabel_DistanceB"], (string)this.Resources["DataUnit_DistanceB"]);
            }
            else
            {
                _sum.StringFormat = "{0:F2} " + (string)this.Resources["DataUnit_Distance_Miles"];
                fieldLayout.Fields["Distance"].Label = string.Format((string)this.Resources["DataLabelUnitFormatB"], (string)this.Resources["DataLabel_DistanceB"], (string)this.Resources["DataUnit_Distance_MilesB"]);
            }

            _sum.Calculator = SummaryCalculator.Sum;
            fieldLayout.SummaryDefinitions.Add(_sum);

            _sum = new SummaryDefinition();
            _sum.SourceFieldName = "Energy";
            // Joules are used in multi-user mode or for a user set to euJ, otherwise kcal. F0
            // rounds to whole numbers, so a sum of 1234.6 shows as "1235" plus the unit.
            if (isMultiUser || (ControlsModel.Instance.CurrentUser != null && ControlsModel.Instance.CurrentUser.EnergyUnit == GARVATRO.Database.Common.EnergyUnit.euJ))
            {
                _sum.StringFormat = "{0:F0} " + (string)this.Resources["DataUnit_Energy"];
                fieldLayout.Fields["Energy"].Label = string.Format((string)this.Resources["DataLabelUnitFormatB"], (string)this.Resources["DataLabel_EnergyB"], (string)this.Resources["DataUnit_EnergyB"]);
            }
            else
            {
                _sum.StringFormat = "{0:F0} " + (string)this.Resources["DataUnit_Energy_kcal"];
                fieldLayout.Fields["Energy"].Label = string.Format((string)this.Resources["DataLabelUnitFormatB"], (string)this.Resources["DataLabel_EnergyB"], (string)this.Resources["DataUnit_Energy_kcalB"]);
            }
            _sum.Calculator = SummaryCalculator.Sum;
            fieldLayout.SummaryDefinitions.Add(_sum);

            // Duration is summed, but its total is shown under the DurationTS column and formatted
            // through TimeSpanFormat with the G pattern.
            _sum = new SummaryDefinition();
            _sum.SourceFieldName = "Duration";
            _sum.Calculator = SummaryCalculator.Sum;
            _sum.Position = SummaryPosition.UseSummaryPositionField;
            _sum.PositionFieldName = "DurationTS";
            _sum.StringFormat = "{0:G}";
            _sum.StringFormatProvider = new TimeSpanFormat();
            fieldLayout.SummaryDefinitions.Add(_sum);

            // A record count shown under the Created column, with its text pattern taken from the
            // EvaluationSums resource.
            _sum = new SummaryDefinition();
            _sum.Calculator = SummaryCalculator.Count;
            _sum.StringFormat = (string)this.Resources["EvaluationSums"];
            _sum.SourceFieldName = "Created";
            _sum.PositionFieldName = "Created";
            _sum.Position = SummaryPosition.UseSummaryPositionField;
            fieldLayout.SummaryDefinitions.Add(_sum);

            // Menu groupings are added only while the operations panel is visible. In the modal
            // pickers the panel is collapsed, so only the Parent grouping applies.
            if (this.spOperations.Visibility == Visibility.Visible)
            {
                if (this.miGroupByDate.IsChecked)
                {
                    fieldLayout.SortedFields.Add(new FieldSortDescription("Created", ListSortDirection.Ascending, true));
                }
                if (this.miGroupByCourse.IsChecked)
                {
                    fieldLayout.SortedFields.Add(new FieldSortDescription("Course", ListSortDirection.Ascending, true));
                }
                if (this.miGroupByDevice.IsChecked)
                {
                    fieldLayout.SortedFields.Add(new FieldSortDescription("DeviceName", ListSortDirection.Ascending, true));
                }
                if (this.miGroupByVersion.IsChecked)
                {
                    fieldLayout.SortedFields.Add(new FieldSortDescription("SoftwareVersion", ListSortDirection.Ascending, true));
                }
            }
        }

        /// <summary>
        /// Fires when the grid creates a field layout, which covers the first binding before
        /// loadTrainingsList can apply labels itself.
        /// </summary>
        private void dataGrid_FieldLayoutInitialized(object sender, Infragistics.Windows.DataPresenter.Events.FieldLayoutInitializedEventArgs e)
        {
            initFieldLabels(e.FieldLayout);
        }

        /// <summary>
        /// Fills the computed cells of each data row from its Training as the grid creates the row.
        /// It also expands Parent group rows, so each user's trainings are visible without a click.
        /// </summary>
        private void dataGrid_InitializeRecord(object sender, Infragistics.Windows.DataPresenter.Events.InitializeRecordEventArgs e)
        {
            if (e.Record is DataRecord)
            {
                DataRecord _rec = (DataRecord)e.Record;
                Training _training = (Training)_rec.DataItem;
                // In multi-user mode raw EnergyUse and Distance are shown, matching the J and km
                // labels. Otherwise the current user's getEnergy and getDistance convert them to
                // the units chosen in initFieldLabels. The int cast drops any fraction, so 123.9
                // would become 123.
                _rec.Cells["Energy"].Value = (int)(isMultiUser ? _training.EnergyUse : ControlsModel.Instance.CurrentUser.getEnergy(_training.EnergyUse));
                _rec.Cells["Distance"].Value = isMultiUser ? _training.Distance : ControlsModel.Instance.CurrentUser.getDistance(_training.Distance);
                _rec.Cells["DeviceName"].Value = DeviceFactory.DeviceList.getDeviceName(_training.DeviceID);

                // The Animation cell gets text only for height profile and route network courses
                // recorded on a valid ergometer. Every other case sets it to an empty string.
                if (_training.CourseType == CourseTypes.ctHeightProfile ||
                    _training.CourseType == CourseTypes.ctHeightProfile2 ||
                    _training.CourseType == CourseTypes.ctRouteNetwork)
                {
                    bool done = false;
                    GARVATRO.DeviceList.Device _device = DeviceFactory.DeviceList.getDeviceByID(_training.DeviceID);
                    if (_device.Valid)
                    {
                        DeviceClass _class = GARVATRO.Device.DeviceFactory.DeviceList.getClassByName(_device.ClassName);
                        if (_class.Valid && _class.IsErgometer)
                        {
                            // The text starts with the reality factor: PowerFactor plus the
                            // RealityFactorUnit string when RealisticCalculation is on, otherwise
                            // the RealityFactorUnitOff string. For example, factor 80 gives "RF:
                            // 80" followed by the unit text.
                            string _anim = "RF: " + (_training.RealisticCalculation ? _training.PowerFactor.ToString() + (string)this.Resources["RealityFactorUnit"] : (string)this.Resources["RealityFactorUnitOff"]);
                            // Wheel ergometers also get the gear set appended. A gear set outside
                            // the four listed cases adds nothing.
                            if (_class.IsWheelErgometer)
                            {
                                switch (_training.GearSet)
                                {
                                    case GARVATRO.Database.Common.GearSet.gsRacer2014:
                                        _anim += "; GS: " + (string)this.Resources["GearSet_Racer"];
                                        break;
                                    case GARVATRO.Database.Common.GearSet.gsRennrad:
                                        _anim += "; GS: " + (string)this.Resources["GearSet_Rennrad"];
                                        break;
                                    case GARVATRO.Database.Common.GearSet.gsTourenrad:
                                        _anim += "; GS: " + (string)this.Resources["GearSet_Tourenrad"];
                                        break;
                                    case GARVATRO.Database.Common.GearSet.gsMTB:
                                        _anim += "; GS: " + (string)this.Resources["GearSet_MTB"];
                                        break;
                                }
                            }
                            _rec.Cells["Animation"].Value = _anim;
                            done = true;
                        }
                    }
                    if (!done)
                    {
                        _rec.Cells["Animation"].Value = "";
                    }
                }
                else
                {
                    _rec.Cells["Animation"].Value = "";
                }

                // Average power uses Power_Avg when it is above 0 and falls back to AvPower_Avg
                // when it is 0 or less.
                _rec.Cells["AvgPower"].Value = _training.Statistics.Power_Avg > 0.0 ? _training.Statistics.Power_Avg : _training.Statistics.AvPower_Avg;
                _rec.Cells["AvgPulse"].Value = _training.Statistics.Pulse_Avg;
            }
            else if (e.Record is GroupByRecord)
            {
                GroupByRecord _g = (GroupByRecord)e.Record;
                if (_g.GroupByField.Name == "Parent")
                {
                    _g.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Each group-by toggle adds or removes a sort entry with grouping on FieldLayouts[0]. The
        /// Contains check keeps a repeated check from adding a duplicate. The Course, DeviceName
        /// and SoftwareVersion handlers below follow the same pattern.
        /// </summary>
        private void cbGroupByDate_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.dataGrid.FieldLayouts[0].SortedFields.Contains("Created"))
            {
                this.dataGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("Created", ListSortDirection.Ascending, true));
            }
        }

        /// <summary>
        /// Removing the entry ungroups by date only and leaves other groupings, Parent included, in
        /// place.
        /// </summary>
        private void cbGroupByDate_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid.FieldLayouts[0].SortedFields.Contains("Created"))
            {
                this.dataGrid.FieldLayouts[0].SortedFields.Remove(this.dataGrid.FieldLayouts[0].SortedFields["Created"]);
            }
        }

        /// <summary>
        /// Only the first selected training is edited, even when several are selected.
        /// </summary>
        private void miTrainingsNotice_Click(object sender, RoutedEventArgs e)
        {
            List<Training> lTrainings = getSelectedTrainings();
            if (lTrainings.Count > 0)
            {
                ControlsModel.Instance.EditTrainingNoticeControl.initForm(lTrainings[0]);
            }
        }

        /// <summary>
        /// Asks once, naming the training for a single selection or giving the count for several,
        /// then removes the trainings from the list and deletes them. The sender and event
        /// arguments are never read, which lets dataGrid_KeyDown call it with nulls.
        /// </summary>
        private void miDeleteTraining_Click(object sender, RoutedEventArgs e)
        {
            List<Training> _list = getSelectedTrainings();
            if (_list.Count > 0)
            {
                bool _del = false;
                if (_list.Count == 1)
                {
                    if (MessageBoxControl.Show(string.Format((string)this.Resources["Msg_DeleteTrainingDataSingle"], _list[0].Name), MessageBoxControl.MessageIcon.miQuestion, MessageBoxControl.MessageButtons.mbYesNo, true) == MessageBoxControl.MessageResult.mrYes)
                    {
                        _del = true;
                    }
                }
                else
                {
                    if (MessageBoxControl.Show(string.Format((string)this.Resources["Msg_DeleteTrainingDataMulti"], _list.Count), MessageBoxControl.MessageIcon.miQuestion, MessageBoxControl.MessageButtons.mbYesNo, true) == MessageBoxControl.MessageResult.mrYes)
                    {
                        _del = true;
                    }
                }
                if (_del)
                {
                    // The walk runs backwards so that RemoveAt does not shift indices still to be
                    // visited. For example, removing index 4 of 5 leaves indices 0 to 3 unchanged.
                    for (int i = this.listSource.Count - 1; i >= 0; i--)
                    {
                        if (_list.Contains(this.listSource[i]))
                        {
                            this.listSource.RemoveAt(i);
                        }
                    }
                    // Rows leave listSource first, then each training is deleted through its own
                    // deleteObject.
                    foreach (Training t in _list)
                    {
                        t.deleteObject();
                    }
                }
            }
        }

        /// <summary>
        /// Remembers the data record under the pointer, but sets mouseIsOverRecord only when that
        /// record or one of its cells is already selected. After a MouseLeave the flag stays false
        /// over an unselected row until MouseDown selects it.
        /// </summary>
        private void Record_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Infragistics.Windows.DataPresenter.RecordPresenter)
            {
                RecordPresenter rp = (RecordPresenter)sender;
                if (rp.Record is DataRecord)
                {
                    this.overRecord = rp.Record;
                    if (rp.Record.IsSelected)
                    {
                        this.mouseIsOverRecord = true;
                    }
                    else
                    {
                        // The loop returns at the first selected cell, since one selected cell is
                        // enough.
                        if (((DataRecord)rp.Record).Cells != null)
                        {
                            foreach (Infragistics.Windows.DataPresenter.Cell cell in ((DataRecord)rp.Record).Cells)
                            {
                                if (cell.IsSelected)
                                {
                                    this.mouseIsOverRecord = true;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaving any record clears both fields, so a click on empty grid space selects nothing
        /// and opens no context menu.
        /// </summary>
        private void Record_MouseLeave(object sender, MouseEventArgs e)
        {
            this.mouseIsOverRecord = false;
            this.overRecord = null;
        }

        /// <summary>
        /// Marking the event handled suppresses the context menu unless the pointer is over a
        /// selected record, so the menu opens only with a selection under the pointer.
        /// </summary>
        private void dataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (!this.mouseIsOverRecord)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// In modal mode, a double click on a selected record ends the pick the way Select does;
        /// otherwise it runs the evaluate command. Both paths store the selection in
        /// ControlsModel.Instance.Trainings first.
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.mouseIsOverRecord)
            {
                ControlsModel.Instance.Trainings = getSelectedTrainings();
                if (ControlsModel.Instance.Trainings.Count > 0)
                {
                    if (this.modal)
                    {
                        this.cancel = false;
                        if (frame != null)
                        {
                            frame.Continue = false;
                        }
                    }
                    else if (ControlsModel.Instance.EvaluateTrainingCommand != null)
                    {
                        ControlsModel.Instance.EvaluateTrainingCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// A click on an unselected row makes it the only selected and active record and sets
        /// mouseIsOverRecord, so a right click lets the following context menu open for that row. A
        /// click on an already selected row keeps a multi-row selection intact.
        /// </summary>
        private void dataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.overRecord != null)
            {
                if (!this.dataGrid.SelectedItems.Records.Contains(this.overRecord))
                {
                    this.dataGrid.SelectedItems.Records.Clear();
                    this.dataGrid.SelectedItems.Records.Add(this.overRecord);
                    this.dataGrid.ActiveRecord = this.overRecord;
                    this.overRecord.IsSelected = true;
                    this.mouseIsOverRecord = true;
                }
            }
        }

        /// <summary>
        /// Delete reuses the context menu handler, so the same confirmation applies, and nothing
        /// happens when no training is selected.
        /// </summary>
        private void dataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                this.miDeleteTraining_Click(null, null);
            }
        }

        private void cbGroupByCourse_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.dataGrid.FieldLayouts[0].SortedFields.Contains("Course"))
            {
                this.dataGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("Course", ListSortDirection.Ascending, true));
            }
        }

        private void cbGroupByCourse_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid.FieldLayouts[0].SortedFields.Contains("Course"))
            {
                this.dataGrid.FieldLayouts[0].SortedFields.Remove(this.dataGrid.FieldLayouts[0].SortedFields["Course"]);
            }
        }

        /// <summary>
        /// In modal mode Close ends the nested loop with cancel true, so the picker returns false.
        /// Otherwise it runs the back command when one is set.
        /// </summary>
        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            if (this.modal)
            {
                this.cancel = true;
                if (frame != null)
                {
                    frame.Continue = false;
                }
            }
            else if (ControlsModel.Instance.BackCommand != null)
            {
                ControlsModel.Instance.BackCommand.Execute(null);
            }
        }

        /// <summary>
        /// Clears cancel and publishes the selection before stopping the frame, so the picker
        /// returns true with ControlsModel.Instance.Trainings filled. The button is enabled only
        /// while something is selected.
        /// </summary>
        private void btSelect_Click(object sender, RoutedEventArgs e)
        {
            cancel = false;
            ControlsModel.Instance.Trainings = getSelectedTrainings();
            if (frame != null)
            {
                frame.Continue = false;
            }
        }

        private void miGroupByDevice_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.dataGrid.FieldLayouts[0].SortedFields.Contains("DeviceName"))
            {
                this.dataGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("DeviceName", ListSortDirection.Ascending, true));
            }
        }

        private void miGroupByDevice_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid.FieldLayouts[0].SortedFields.Contains("DeviceName"))
            {
                this.dataGrid.FieldLayouts[0].SortedFields.Remove(this.dataGrid.FieldLayouts[0].SortedFields["DeviceName"]);
            }
        }

        /// <summary>
        /// The import handlers only forward to commands on ControlsModel.Instance and do not reload
        /// the list themselves.
        /// </summary>
        private void btImportUSB_Click(object sender, RoutedEventArgs e)
        {
            if (ControlsModel.Instance.ImportUSBCommand != null)
            {
                ControlsModel.Instance.ImportUSBCommand.Execute(null);
            }
        }

        private void btImportCard_Click(object sender, RoutedEventArgs e)
        {
            if (ControlsModel.Instance.ImportCardCommand != null)
            {
                ControlsModel.Instance.ImportCardCommand.Execute(null);
            }
        }

        private void miGroupByVersion_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.dataGrid.FieldLayouts[0].SortedFields.Contains("SoftwareVersion"))
            {
                this.dataGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("SoftwareVersion", ListSortDirection.Ascending, true));
            }
        }

        private void miGroupByVersion_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid.FieldLayouts[0].SortedFields.Contains("SoftwareVersion"))
            {
                this.dataGrid.FieldLayouts[0].SortedFields.Remove(this.dataGrid.FieldLayouts[0].SortedFields["SoftwareVersion"]);
            }
        }

        /// <summary>
        /// The list is reloaded only when ImportTrainingControl.initForm returns true. A false
        /// result leaves the current rows and selection as they are.
        /// </summary>
        private void miImportFile_Click(object sender, RoutedEventArgs e)
        {
            if (ControlsModel.Instance.ImportTrainingControl.initForm())
            {
                loadTrainingsList();
            }
        }

        /// <summary>
        /// Prints the whole list, not the selection. A copy of every row, in listSource order
        /// rather than the grid's sort, goes to ControlsModel.Instance.Trainings with rtListReport.
        /// </summary>
        private void btPrintTable_Click(object sender, RoutedEventArgs e)
        {
            ControlsModel.Instance.Trainings = this.listSource.ToList<Training>();
            ControlsModel.Instance.ReportType = ReportType.rtListReport;
            ControlsModel.Instance.TrainingReportCommand.Execute(null);
        }

        /// <summary>
        /// Only the first selected training is sent.
        /// </summary>
        private void miSendData_Click(object sender, RoutedEventArgs e)
        {
            List<Training> lTrainings = getSelectedTrainings();
            if (lTrainings.Count > 0)
            {
                ControlsModel.Instance.SendTrainingDataControl.initForm(lTrainings[0]);
            }
        }

        /// <summary>
        /// After a successful rename the training is removed and reinserted at the same index. This
        /// raises collection changes for the item, so the grid redraws its row with the new name.
        /// </summary>
        private void MiRename_Click(object sender, RoutedEventArgs e)
        {
            List<Training> lTrainings = getSelectedTrainings();
            if (lTrainings.Count > 0)
            {
                if (ControlsModel.Instance.RenameTrainingControl.initForm(lTrainings[0]))
                {
                    int index = listSource.IndexOf(lTrainings[0]);
                    listSource.RemoveAt(index);
                    listSource.Insert(index, lTrainings[0]);
                }
            }
        }
    }
}
