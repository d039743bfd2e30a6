/*
 * Shows a grid of earlier trainings on one course that can serve as pacers, filtered by device
 * type and start and target distances, and lets the user pick one or more of them.
 * selectTrainingData runs the shared instance held by ControlsModel modally. It sets flags, loads
 * the filtered list and pushes a nested DispatcherFrame that blocks until Select, Close or a
 * double-click ends the frame, then returns the negated cancel flag. The chosen trainings are
 * published in ControlsModel.Instance.Trainings. Row cells are filled per record in
 * InitializeRecord, and mouse enter, leave and down handlers track the hovered row so a
 * double-click acts only on a selected row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.DataModel;
using GARVATRO.Device;
using static GARVATRO.Device.Common;


namespace GARVATRO.Controls
{
    /// <summary>
    /// Interaction logic for PacerList.xaml
    /// </summary>
    public partial class PacerList : UserControl
    {
        /// <summary>
        /// Backing collection bound to the grid; it is cleared and refilled on every load, so it
        /// holds only the latest filtered result.
        /// </summary>
        ObservableCollection<Training> listSource = new ObservableCollection<Training>();
        /// <summary>
        /// Nested message loop created by selectTrainingData; the handlers end it by setting
        /// Continue to false.
        /// </summary>
        DispatcherFrame frame;
        /// <summary>
        /// Decides whether Close and double-click end the modal frame or run the BackCommand and
        /// EvaluateTrainingCommand of ControlsModel instead.
        /// </summary>
        bool modal;
        bool mouseIsOverRecord;
        /// <summary>
        /// Data record currently under the mouse, set on enter and cleared on leave;
        /// dataGrid_MouseDown selects it.
        /// </summary>
        Record overRecord;
        /// <summary>
        /// Starts as true, so a frame ended by anything but a selection reports cancellation.
        /// </summary>
        Boolean cancel = true;
        /// <summary>
        /// When true, Distance cells show the raw training distance and rows are grouped by the
        /// Parent field.
        /// </summary>
        bool isMultiUser;
        /// <summary>
        /// Course of the current list, kept for dataGrid_InitializeRecord to compute the Finished
        /// column.
        /// </summary>
        Course _course = null;

        public PacerList()
        {
            InitializeComponent();
            // Runs after InitializeComponent because dataGrid exists only from then on.
            this.LoadColumnWidths();
            ControlsModel.Instance.OnShutdown += Instance_OnShutdown;
            this.Loaded += PacerList_Loaded;

            // Makes application resources such as RealityFactorUnit and the GearSet_ strings
            // reachable through this.Resources, which the label and cell code indexes.
            this.Resources.MergedDictionaries.Add(Application.Current.Resources);
        }

        private void PacerList_Loaded(object sender, RoutedEventArgs e)
        {
            this.dataGrid.Focus();
        }

        void Instance_OnShutdown(object sender, EventArgs e)
        {
            this.SaveColumnWidths();
        }

        private void LoadColumnWidths()
        {
            try
            {
                // A null config means nothing was stored yet, so the grid keeps its XAML layout;
                // any exception is only traced.
                var config = Config.Instance.GetTableConfig("PacerList");
                if (config != null)
                {
                    this.dataGrid.LoadCustomizations(config.Value.Customization);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("PacerList::loadColumnWidths: " + ex.Message);
            }
        }

        private void SaveColumnWidths()
        {
            try
            {
                // Stored under the same name "PacerList" that LoadColumnWidths reads, so the
                // layout comes back on the next start.
                var config = new TableConfig();
                config.TableName = "PacerList";
                config.Customization = this.dataGrid.SaveCustomizations();
                Config.Instance.SetTableConfig(config);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("PacerList::loadColumnWidths: " + ex.Message);
            }
        }

        /// <summary>
        /// Fills listSource with trainings that pass every filter in turn: not excluded by ID, same
        /// course, same device type, a start position no greater than start, and a target position
        /// reaching target. It then shows the reality and gear set labels that fit devType.
        /// </summary>
        void loadFilteredTrainingsList(Course course, List<int> excludetrainingIds, DeviceType devType, double start, double target)
        {
            // The grid is unbound while the collection is rebuilt and rebound at the end.
            this.dataGrid.DataSource = null;
            _course = course;
            listSource.Clear();
            foreach (User user in ControlsModel.Instance.Users)
            {
                // Only the current user's trainings and those of users whose emptyPassword returns
                // true are considered.
                if ((ControlsModel.Instance.DataModel.CurrentUser != null && user.ID == ControlsModel.Instance.DataModel.CurrentUser.ID) || user.emptyPassword())
                {
                    // Trainings are requested ordered by Created descending, so within a user the
                    // newest come first.
                    foreach (Training t in user.getTrainingData("Created DESC"))
                    {
                        if (!excludetrainingIds.Contains(t.ID))
                        {
                            // The course ID is compared as text, because Training stores CourseID
                            // as a string.
                            if (t.CourseID == course.ID.ToString())
                            {
                                if (DeviceFactory.Instance.devTypeByDevID(t.DeviceID) == devType)
                                {
                                    // A StartPosition of -1 puts no limit on the start. Otherwise,
                                    // with start 500, a training starting at 300 is kept and one
                                    // starting at 800 is dropped.
                                    if ((t.StartPosition == -1) || (start >= t.StartPosition))
                                    {
                                        // A TargetPosition of -1 or a target of -1 disables the
                                        // check. Otherwise, with target 2000, a training reaching
                                        // 2500 is kept and one reaching 1500 is dropped.
                                        if ((t.TargetPosition == -1) || (t.TargetPosition >= target) || target == -1)
                                        {
                                            listSource.Add(t);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Ergometers show both the reality factor and the gear set, cross trainers only the
            // reality factor from PowerFactorCross, and trainers neither. Other device types leave
            // the labels as they were.
            if (devType == DeviceType.dtErgoMeter)
            {
                this.lbLabelReality.Visibility = this.lbValueReality.Visibility = this.lbLabelGearset.Visibility = this.lbValueGearset.Visibility = System.Windows.Visibility.Visible;
                this.lbValueReality.Content = ControlsModel.Instance.DataModel.CurrentUser.PowerFactor.ToString() + (string)Resources["RealityFactorUnit"];
                // A gear set value not matched by a case leaves the label empty.
                string s = "";
                switch (ControlsModel.Instance.DataModel.CurrentUser.GearSet)
                {
                    case GearSet.gsMTB:
                        s = (string)Resources["GearSet_MTB"];
                        break;
                    case GearSet.gsTourenrad:
                        s = (string)Resources["GearSet_Tourenrad"];
                        break;
                    case GearSet.gsRennrad:
                        s = (string)Resources["GearSet_Rennrad"];
                        break;
                    case GearSet.gsRacer2014:
                        s = (string)Resources["GearSet_Racer"];
                        break;
                }
                this.lbValueGearset.Content = s;
            }
            else if (devType == DeviceType.dtPitchCrossTrainer)
            {
                this.lbLabelReality.Visibility = this.lbValueReality.Visibility = System.Windows.Visibility.Visible;
                this.lbLabelGearset.Visibility = this.lbValueGearset.Visibility = System.Windows.Visibility.Collapsed;
                this.lbValueReality.Content = ControlsModel.Instance.DataModel.CurrentUser.PowerFactorCross.ToString() + (string)Resources["RealityFactorUnit"];
            }
            else if (devType == DeviceType.dtTrainer)
            {
                this.lbLabelReality.Visibility = this.lbValueReality.Visibility = this.lbLabelGearset.Visibility = this.lbValueGearset.Visibility = System.Windows.Visibility.Collapsed;
            }

            this.dataGrid.DataSource = listSource;
            // Reapplies sorting when the field layout already exists; for a fresh layout
            // dataGrid_FieldLayoutInitialized does it.
            if (this.dataGrid.IsInitialized)
            {
                this.initFieldLabels(this.dataGrid.FieldLayouts[0]);
            }
        }

        /// <summary>
        /// Blocking entry point; it returns true only when Select or a double-click confirmed a
        /// selection, and the chosen trainings are then in ControlsModel.Instance.Trainings.
        /// </summary>
        public static Boolean selectTrainingData(Course course, List<int> excludetrainingIds, DeviceType devType, Double startDistance, double targetDistance)
        {
            ControlsModel.Instance.PacerListControl.modal = true;
            // Reset to true on each call so a selection from an earlier run cannot make this run
            // report success.
            ControlsModel.Instance.PacerListControl.cancel = true;
            ControlsModel.Instance.PacerListControl.isMultiUser = true;
            ControlsModel.Instance.PacerListControl.btSelect.Visibility = Visibility.Visible;
            // Select stays disabled until dataGrid_SelectedItemsChanged finds at least one
            // selected training.
            ControlsModel.Instance.PacerListControl.btSelect.IsEnabled = false;
            ControlsModel.Instance.PacerListControl.btClose.Visibility = Visibility.Visible;
            ControlsModel.Instance.PacerListControl.frame = new DispatcherFrame(true);
            ControlsModel.Instance.PacerListControl.loadFilteredTrainingsList(course, excludetrainingIds, devType, startDistance, targetDistance);
            // Blocks here while still pumping messages, until a handler sets frame.Continue to
            // false.
            Dispatcher.PushFrame(ControlsModel.Instance.PacerListControl.frame);
            return !ControlsModel.Instance.PacerListControl.cancel;
        }

        /// <summary>
        /// Collects the Training items behind the selection. Whole-record selection is used when
        /// present, and selected cells are consulted only when no record is selected. Non-data
        /// records, such as group rows, are skipped.
        /// </summary>
        List<Training> getSelectedTrainings()
        {
            List<Training> selectedTrainings = new List<Training>();
            if (this.dataGrid.SelectedItems.Records.Count > 0)
            {
                foreach (var selrec in this.dataGrid.SelectedItems.Records)
                {
                    if (selrec is DataRecord)
                    {
                        if (((DataRecord)selrec).DataItem is Training)
                        {
                            selectedTrainings.Add((Training)((DataRecord)selrec).DataItem);
                        }
                    }
                }
            }
            else if (this.dataGrid.SelectedItems.Cells.Count > 0)
            {
                foreach (var selCell in this.dataGrid.SelectedItems.Cells)
                {
                    if (selCell.Record is DataRecord)
                    {
                        if (selCell.Record.DataItem is Training)
                        {
                            selectedTrainings.Add((Training)selCell.Record.DataItem);
                        }
                    }
                }
            }
            return selectedTrainings;
        }

        private void btSelect_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before the frame ends so selectTrainingData returns true.
            this.cancel = false;
            ControlsModel.Instance.Trainings = getSelectedTrainings();
            if (this.frame != null)
            {
                this.frame.Continue = false;
            }
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // In modal use Close cancels and ends the frame; otherwise it navigates back through
            // BackCommand if one is set.
            if (this.modal)
            {
                this.cancel = true;
                if (this.frame != null)
                {
                    this.frame.Continue = false;
                }
            }
            else
            {
                if (ControlsModel.Instance.BackCommand != null)
                {
                    ControlsModel.Instance.BackCommand.Execute(null);
                }

            }
        }

        private void dataGrid_SelectedItemsChanged(object sender, Infragistics.Windows.DataPresenter.Events.SelectedItemsChangedEventArgs e)
        {
            if (this.getSelectedTrainings().Count > 0)
            {
                this.btSelect.IsEnabled = true;
            }
            else
            {
                this.btSelect.IsEnabled = false;
            }
        }

        void initFieldLabels(FieldLayout fieldLayout)
        {
            // Drops any existing sorting and summaries. In multi-user mode it adds a group-by on
            // Parent; the third argument marks the sort description as a grouping.
            fieldLayout.SortedFields.Clear();
            fieldLayout.SummaryDefinitions.Clear();
            if (this.isMultiUser)
            {
                fieldLayout.SortedFields.Add(new FieldSortDescription("Parent", System.ComponentModel.ListSortDirection.Ascending, true));
            }
        }

        private void dataGrid_FieldLayoutInitialized(object sender, FieldLayoutInitializedEventArgs e)
        {
            this.initFieldLabels(e.FieldLayout);
        }

        private void dataGrid_InitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            if (e.Record is DataRecord)
            {
                DataRecord record = (DataRecord)e.Record;
                Training t = (Training)record.DataItem;
                // Single-user lists convert the distance with CurrentUser.getDistance; multi-user
                // lists show it unchanged.
                record.Cells["Distance"].Value = isMultiUser ? t.Distance : ControlsModel.Instance.DataModel.CurrentUser.getDistance(t.Distance);
                // The course length in meters is divided by 1000 and compared with Distance. For
                // example, a 42195 m course gives 42.195, so a training with Distance 42.2 is
                // marked "X".
                record.Cells["Finished"].Value = (t.Distance >= (_course.LengthInMeter / 1000d)) ? "X" : "";
                // Shows the training's PowerFactor with its unit when RealisticCalculation is set,
                // else the off text.
                record.Cells["Reality"].Value = t.RealisticCalculation ? t.PowerFactor.ToString() + (string)Resources["RealityFactorUnit"] : (string)Resources["RealityFactorUnitOff"];
                string v = "";
                switch (t.GearSet)
                {
                    case GearSet.gsMTB:
                        v = (string)Resources["GearSet_MTB"];
                        break;
                    case GearSet.gsTourenrad:
                        v = (string)Resources["GearSet_Tourenrad"];
                        break;
                    case GearSet.gsRennrad:
                        v = (string)Resources["GearSet_Rennrad"];
                        break;
                    case GearSet.gsRacer2014:
                        v = (string)Resources["GearSet_Racer"];
                        break;
                }
                record.Cells["Gearset"].Value = v;
                // The weight is formatted with one decimal, so 72.46 shows as 72.5.
                record.Cells["Weight"].Value = t.UserWeight.ToString("F1");
                record.Cells["AvgPower"].Value = t.Statistics.Power_Avg;
                record.Cells["AvgPulse"].Value = t.Statistics.Pulse_Avg;
            }
            else if (e.Record is GroupByRecord)
            {
                GroupByRecord gr = (GroupByRecord)e.Record;
                // Parent groups open expanded so their trainings are visible without a click.
                if (gr.GroupByField.Name == "Parent")
                {
                    gr.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Records the hovered data record. mouseIsOverRecord is set only when that record or one
        /// of its cells is selected, so a double-click elsewhere does nothing.
        /// </summary>
        private void Record_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is RecordPresenter)
            {
                RecordPresenter rp = (RecordPresenter)sender;
                if (rp.Record is DataRecord )
                {
                    overRecord = rp.Record;

                    if (rp.Record.IsSelected)
                    {
                        mouseIsOverRecord = true;
                    }
                    else if (((DataRecord)rp.Record).Cells != null)
                    {
                        foreach (var cell in ((DataRecord)rp.Record).Cells)
                        {
                            if (cell.IsSelected)
                            {
                                mouseIsOverRecord = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void Record_MouseLeave(object sender, MouseEventArgs e)
        {
            // Both values are cleared so a later mouse-down or double-click off a row does not act
            // on a stale record.
            mouseIsOverRecord = false;
            overRecord = null;
        }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Acts only over a selected row with at least one training. In modal use it confirms
            // like Select; otherwise it runs EvaluateTrainingCommand with Trainings already set.
            if (this.mouseIsOverRecord)
            {
                ControlsModel.Instance.Trainings = this.getSelectedTrainings();
                if (ControlsModel.Instance.Trainings.Count > 0)
                {
                    if (modal)
                    {
                        cancel = false;
                        if (this.frame != null)
                        {
                            this.frame.Continue = false;
                        }
                    }
                    else
                    {
                        if (ControlsModel.Instance.EvaluateTrainingCommand != null)
                        {
                            ControlsModel.Instance.EvaluateTrainingCommand.Execute(null);
                        }
                    }
                }
            }
        }

        private void dataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press on a hovered row that is not selected replaces the selection with that row
            // and makes it active. It also sets mouseIsOverRecord so a following double-click on
            // it is accepted.
            if (overRecord != null && !this.dataGrid.SelectedItems.Records.Contains(this.overRecord))
            {
                this.dataGrid.SelectedItems.Records.Clear();
                this.dataGrid.SelectedItems.Records.Add(overRecord);
                this.dataGrid.ActiveRecord = overRecord;
                overRecord.IsSelected = true;
                this.mouseIsOverRecord = true;
            }
        }

        private void dataGrid_KeyDown(object sender, KeyEventArgs e)
        {
        }

    }
}
