/*
 * Shows the training sessions held by the current stick (two formats) or card in an Infragistics
 * grid, and lets the user import the selected sessions into a database user or delete them from
 * their source. LoadTrainings sets the ConnectFit mode and then calls LoadTrainingSessions, which
 * refills the shared dataSource collection and binds it to the grid. In ConnectFit mode it also
 * builds an external key from the device identity and preselects the user who holds it. Selection
 * events decide whether Import and Delete are enabled, using getSelectedTrainings. Mouse enter,
 * leave and down handlers track the row under the pointer so that a press selects it and the
 * context menu opens only over a selected row.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using ZendaNix.ErgoStick;
using GARVATRO.Database;
using GARVATRO.Device;
using GARVATRO.DeviceList;
using GARVATRO.DataModel;

using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{
	public partial class TrainingSessionControl : UserControl
	{
        /// <summary>
        /// Set by LoadTrainingSessions from the active stick or card and passed to the import; it
        /// keeps its previous value when the source data is null.
        /// </summary>
        private UserProfile profile = null;
        /// <summary>
        /// Created once in the constructor and reused: every load clears and refills this same
        /// instance and binds it to the grid again.
        /// </summary>
        private ObservableCollection<TSession> dataSource = null;
        /// <summary>
        /// Assigned only in ConnectFit mode, as a source prefix plus the device identity, e.g.
        /// "STICK_" followed by the stick ID; it is matched against and written to
        /// User.ExternalKey.
        /// </summary>
        string extKey = "";

        /// <summary>
        /// ConnectFit mode flag set by LoadTrainings; it decides the import target, whether the
        /// user picker is shown, and which grid summaries and columns appear.
        /// </summary>
        bool isCF = false;
        /// <summary>
        /// True only while the pointer is over a data row that is selected or has a selected cell;
        /// it gates the context menu.
        /// </summary>
        bool mouseIsOverRecord = false;
        /// <summary>
        /// Data record under the pointer, or null after the pointer leaves; the grid's MouseDown
        /// uses it to select the row being pressed.
        /// </summary>
        Record overRecord = null;

		public TrainingSessionControl()
		{
			this.InitializeComponent();

            // Must follow InitializeComponent, because the grid it configures is created there.
            LoadColumnWidths();

            // The grid layout is written back when the application shuts down, not when this
            // control unloads.
            ControlsModel.Instance.OnShutdown += new EventHandler(Instance_OnShutdown);

            // Indexing this.Resources also searches merged dictionaries, so merging the
            // application resources lets the message and format lookups below resolve.
            this.Resources.MergedDictionaries.Add(Application.Current.Resources);

            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;

            // The collection starts empty; the grid is bound to it only in LoadTrainingSessions.
            dataSource = new ObservableCollection<TSession>();
        }

        void Instance_OnShutdown(object sender, EventArgs e)
        {
            SaveColumnWidths();
        }

        /// <summary>
        /// Restores saved grid customizations stored under the key "TrainingSessionControl". Any
        /// exception is only traced, so a missing or unreadable layout leaves the grid with its
        /// defaults.
        /// </summary>
        private void LoadColumnWidths()
        {
            try
            {
                // A null result means no layout has been saved yet.
                TableConfig? config = Config.Instance.GetTableConfig("TrainingSessionControl");
                if (config != null)
                {
                    dgTrainingSessions.LoadCustomizations(config.Value.Customization, CustomizationType.All);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("TrainingSessionControl::loadColumnWidths: " + ex.Message);
            }
        }


        /// <summary>
        /// Stores the grid's current customizations under the same key that LoadColumnWidths reads.
        /// Exceptions are traced and swallowed so shutdown is not interrupted.
        /// </summary>
        private void SaveColumnWidths()
        {
            try
            {
                TableConfig config = new TableConfig();
                config.TableName = "TrainingSessionControl";
                config.Customization = dgTrainingSessions.SaveCustomizations(false);
                Config.Instance.SetTableConfig(config);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("TrainingSessionControl::loadColumnWidths: " + ex.Message);
            }
        }


        public void ShowControl()
        {
            dgTrainingSessions.Focus();
        }
            
        public void FocusControl()
        {
            dgTrainingSessions.Focus();
        }

        /// <summary>
        /// Leaves the control by running the shared BackCommand; it returns true in every case.
        /// </summary>
        public bool CloseControl()
        {
            ControlsModel.Instance.BackCommand.Execute(null);
            return true;
        }

        /// <summary>
        /// The list is cleared first; if the source type matches no branch or its data object is
        /// null, the grid is bound to an empty list.
        /// </summary>
        private void LoadTrainingSessions()
        {
            dataSource.Clear();

            if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStick)
            {
                StickData sData = ControlsModel.Instance.CurrentStickData;
                if (sData != null)
                {
                    profile = sData.getUserProfile();
                    List<TrainingSession> tSessions = sData.getTrainingSessions();
                    for (int c = 0; c < tSessions.Count; c++)
                    {
                        TrainingSession session = (TrainingSession)tSessions[c];
                        // Only the first stick format needs each session's log fetched by session
                        // ID; the stick V2 and card branches use the sessions as returned.
                        session.TrainingLogs = sData.getTrainingLog(session.ID);
                        dataSource.Add(new TSession(session));
                    }
                }
            }
            else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
            {
                StickData sData = ControlsModel.Instance.CurrentStickData;
                if (sData != null)
                {
                    profile = sData.getUserProfileV2();
                    List<TrainingSession> tSessions = sData.getTrainingSessionsV2();
                    for (int c = 0; c < tSessions.Count; c++)
                    {
                        TrainingSession session = (TrainingSession)tSessions[c];
                        dataSource.Add(new TSession(session));
                    }
                }
            }
            else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstCard)
            {
                CardData cData = ControlsModel.Instance.CurrentCardData;
                if (cData != null)
                {
                    profile = cData.ProfileData;
                    foreach (TrainingSession session in cData.TrainingSessions)
                    {
                        dataSource.Add(new TSession(session));
                    }
                }
            }

            // Binding is repeated on every reload, even though the collection instance never
            // changes.
            dgTrainingSessions.DataSource = dataSource;
        }

        public void LoadTrainings()
        {
            LoadTrainings(false);
        }

        /// <summary>
        /// ConnectFit true imports into the user picked in cbUserToImport; false imports into
        /// ControlsModel's current user.
        /// </summary>
        public void LoadTrainings(bool ConnectFit)
        {
            // Set before loading, because dgTrainingSessions_FieldLayoutInitialized reads isCF
            // when the grid builds its field layout.
            isCF = ConnectFit;
            LoadTrainingSessions();

            lbUser.Visibility = isCF ? Visibility.Visible : Visibility.Collapsed;
            cbUserToImport.Visibility = isCF ? Visibility.Visible : Visibility.Collapsed;
            btCreateUser.Visibility = isCF ? Visibility.Visible : Visibility.Collapsed;

            if (isCF)
            {
                // The key depends on the source, e.g. "CARD_" plus the profile name or "STICKV2_"
                // plus the V2 stick ID.
                DataSourceType type = ControlsModel.Instance.DataSourceType;
                if (type == DataSourceType.dstCard)
                {
                    extKey = "CARD_" + ControlsModel.Instance.CurrentCardData.ProfileData.Name;
                }
                else if (type == DataSourceType.dstStick)
                {
                    extKey = "STICK_" + ControlsModel.Instance.CurrentStickData.getStickID().ToString();
                }
                else if (type == DataSourceType.dstStickV2)
                {
                    extKey = "STICKV2_" + ControlsModel.Instance.CurrentStickData.getStickIDV2().ToString();
                }

                List<User> users = DB.Instance.getAllUsers();
                cbUserToImport.ItemsSource = users;
                // The first user is selected by default and then replaced by the user whose
                // ExternalKey equals extKey, if any. With no users, nothing is selected and Import
                // stays disabled.
                if (users.Count > 0)
                {
                    cbUserToImport.SelectedIndex = 0;
                }

                foreach (User u in users)
                {
                    if (u.ExternalKey == extKey)
                    {
                        cbUserToImport.SelectedItem = u;
                        break;
                    }
                }
            }
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            CloseControl();
        }

        /// <summary>
        /// Resolves the target user, imports the selected sessions for it with the loaded profile,
        /// confirms the result and reloads the list; any exception is traced and shown as an error
        /// message.
        /// </summary>
        private void btImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                User user = null;
                if (isCF)
                {
                    if (cbUserToImport.SelectedItem != null)
                    {
                        user = cbUserToImport.SelectedItem as User;

                        // The question is asked only when extKey is already stored somewhere and
                        // the chosen user does not hold it; answering No returns before any
                        // database change.
                        if (DB.Instance.IsExternalKeyInUse(extKey) && user.ExternalKey != extKey && MessageBoxControl.Show((string)Resources["Msg_ExtKeyChanged"], MessageBoxControl.MessageIcon.miQuestion, MessageBoxControl.MessageButtons.mbYesNo, true) == MessageBoxControl.MessageResult.mrNo)
                        {
                            return;
                        }

                        // The key is cleared before the chosen user gets it and is saved with
                        // update, so the import always ends with extKey written to this user.
                        DB.Instance.clearExternalKey(extKey);
                        user.ExternalKey = extKey;
                        user.update();
                    }
                    else
                    {
                        // In ConnectFit mode nothing is imported until a user is chosen.
                        return;
                    }
                }
                else
                {
                    user = ControlsModel.Instance.CurrentUser;
                }

                List<TrainingSession> trainings = getSelectedTrainings();

                TrainingSessionImport.ImportTrainings(trainings, user, (string)Resources["ImportTraining_TrainingName"], profile);
                MessageBoxControl.Show((string)Resources["Msg_TrainingImported"], MessageBoxControl.MessageIcon.miInfo, MessageBoxControl.MessageButtons.mbOK, true);
                // Reloading after both success and failure keeps the grid in step with the
                // source's current contents.
                LoadTrainingSessions();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("TrainingSessionControl::btImport_Click: " + ex.Message);
                MessageBoxControl.ShowError(string.Format((string)Resources["Msg_ErrorImportingTrainingData"], ex.Message));
                LoadTrainingSessions();
            }
        }

        /// <summary>
        /// Runs the create-user command, then refills the picker and selects the new user by
        /// matching its ID. If CreatedUser is null afterwards, the picker is left unchanged.
        /// </summary>
        private void btCreateUser_Click(object sender, RoutedEventArgs e)
        {
            if (ControlsModel.Instance.CreateUserFromStickCommand != null)
            {
                ControlsModel.Instance.CreateUserFromStickCommand.Execute(null);
                if (ControlsModel.Instance.CreatedUser != null)
                {
                    List<User> users = DB.Instance.getAllUsers();
                    cbUserToImport.ItemsSource = users;
                    for (int i = 0; i < users.Count; i++)
                    {
                        if (users[i].ID == ControlsModel.Instance.CreatedUser.ID)
                        {
                            cbUserToImport.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
        }

        List<TrainingSession> getSelectedTrainings()
        {
            // Collects the underlying TrainingSession objects; rows whose data item is not a
            // TSession are skipped, and an empty list means nothing usable is selected.
            List<TrainingSession> selected = new List<TrainingSession>();

            // Whole-record selection takes precedence. Cell selection is used only when no record
            // is selected; a record with several selected cells gives its session once.
            if (dgTrainingSessions.SelectedItems.Records.Count > 0)
            {
                foreach (Record item in dgTrainingSessions.SelectedItems.Records)
                {
                    if (item is DataRecord && ((DataRecord)item).DataItem is TSession)
                    {
                        selected.Add(((TSession)((DataRecord)item).DataItem).Session);
                    }
                }
            }
            else if (dgTrainingSessions.SelectedItems.Cells.Count > 0)
            {
                foreach (Cell item in dgTrainingSessions.SelectedItems.Cells)
                {
                    // The Contains check means that, for example, three selected cells on one row
                    // add that session only once.
                    if (item.Record != null && item.Record.DataItem is TSession && !selected.Contains(((TSession)item.Record.DataItem).Session))
                    {
                        selected.Add(((TSession)item.Record.DataItem).Session);
                    }
                }
            }
            return selected;
        }

        void lvTrainingSessions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Import needs at least one selected session and, in ConnectFit mode, a chosen user as
            // well.
            if (getSelectedTrainings().Count > 0 && (!isCF || cbUserToImport.SelectedItem != null))
            {
                btImport.IsEnabled = true;
                miImport.IsEnabled = true;
            }
            else
            {
                btImport.IsEnabled = false;
                miImport.IsEnabled = false;
            }
        }

        /// <summary>
        /// Builds footer summaries when the grid creates its field layout. Duration is summed with
        /// TimeSpanFormat and shown under DurationSpan, and a count is shown under Name. Distance
        /// and Energy are summed only outside ConnectFit mode; in that mode those columns are
        /// hidden.
        /// </summary>
        void dgTrainingSessions_FieldLayoutInitialized(object sender, FieldLayoutInitializedEventArgs e)
        {
            FieldLayout fl = e.FieldLayout;

            SummaryDefinition sd;

            if (!isCF)
            {
                sd = new SummaryDefinition();
                sd.SourceFieldName = "Distance";
                sd.StringFormat = "{0:F2} " + (string)Resources["DataUnit_Distance"];
                sd.Calculator = SummaryCalculator.Sum;
                fl.SummaryDefinitions.Add(sd);
            }

            sd = new SummaryDefinition();
            sd.SourceFieldName = "Duration";
            sd.StringFormat = "{0:G}";
            sd.StringFormatProvider = new TimeSpanFormat();
            sd.Calculator = SummaryCalculator.Sum;
            sd.Position = SummaryPosition.UseSummaryPositionField;
            sd.PositionFieldName = "DurationSpan";
            fl.SummaryDefinitions.Add(sd);

            sd = new SummaryDefinition();
            sd.Calculator = SummaryCalculator.Count;
            sd.StringFormat = (string)Resources["EvaluationSums"];
            sd.SourceFieldName = "Name";
            sd.PositionFieldName = "Name"; 
            sd.Position = SummaryPosition.UseSummaryPositionField;
            fl.SummaryDefinitions.Add(sd);

            if (!isCF)
            {
                sd = new SummaryDefinition();
                sd.SourceFieldName = "Energy";
                sd.StringFormat = "{0:F2} " + (string)Resources["DataUnit_Energy"];
                sd.Calculator = SummaryCalculator.Sum;
                fl.SummaryDefinitions.Add(sd);
            }

            if (isCF)
            {
                fl.Fields["Energy"].Visibility = Visibility.Collapsed;
                fl.Fields["Distance"].Visibility = Visibility.Collapsed;
            }

            // Newest sessions are listed first, but only if the restored customizations did not
            // already sort by StartDateTime.
            if (!fl.SortedFields.Contains("StartDateTime"))
            {
                fl.SortedFields.Add(new FieldSortDescription("StartDateTime", System.ComponentModel.ListSortDirection.Descending, false));
            }
        }

        private void dgTrainingSessions_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            if (getSelectedTrainings().Count > 0 && (!isCF || cbUserToImport.SelectedItem != null))
            {
                btImport.IsEnabled = true;
                miImport.IsEnabled = true;
            }
            else
            {
                btImport.IsEnabled = false;
                miImport.IsEnabled = false;
            }

            // Delete needs only a selection, whereas Import in ConnectFit mode also needs a chosen
            // user.
            if (getSelectedTrainings().Count > 0)
            {
                miDelete.IsEnabled = true;
            }
            else
            {
                miDelete.IsEnabled = false;
            }
        }

        /// <summary>
        /// Asks for confirmation and then deletes from the active source. A single session is named
        /// by its start time, e.g. "05.03.2021 14:30:00", and several are named by their count.
        /// </summary>
        private void miDelete_Click(object sender, RoutedEventArgs e)
        {
            List<TrainingSession> trainings = getSelectedTrainings();
            if (trainings.Count > 0)
            {
                bool delete = false;

                if (trainings.Count == 1)
                {
                    if (MessageBoxControl.Show(string.Format((string)Resources["Msg_DeleteTrainingDataSingle"], trainings[0].StartDateTime.ToString("dd.MM.yyyy HH:mm:ss")), MessageBoxControl.MessageIcon.miQuestion, MessageBoxControl.MessageButtons.mbYesNo, true) == MessageBoxControl.MessageResult.mrYes)
                    {
                        delete = true;
                    }
                }
                else
                {
                    if (MessageBoxControl.Show(string.Format((string)Resources["Msg_DeleteTrainingDataMulti"], trainings.Count), MessageBoxControl.MessageIcon.miQuestion, MessageBoxControl.MessageButtons.mbYesNo, true) == MessageBoxControl.MessageResult.mrYes)
                    {
                        delete = true;
                    }
                }

                if (delete)
                {
                    foreach (TrainingSession t in trainings)
                    {
                        // Card and first-format stick sessions are deleted by ID, stick V2
                        // sessions by FileName.
                        if (ControlsModel.Instance.DataSourceType == DataSourceType.dstCard)
                        {
                            ControlsModel.Instance.CurrentCardData.deleteTrainingSession(t.ID);
                        }
                        else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStick)
                        {
                            ControlsModel.Instance.CurrentStickData.deleteTrainingSession(t.ID);
                        }
                        else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
                        {
                            ControlsModel.Instance.CurrentStickData.deleteTrainingSessionV2(t.FileName);
                        }
                    }
                    // The list is reloaded only when something was deleted, so the grid drops the
                    // removed rows.
                    LoadTrainingSessions();
                }
            }
        }

        /// <summary>
        /// Any data row under the pointer becomes overRecord, but the context menu is allowed only
        /// if that row or one of its cells is already selected.
        /// </summary>
        private void Record_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is RecordPresenter)
            {
                RecordPresenter row = (RecordPresenter)sender;
                if (row.Record is DataRecord)
                {
                    overRecord = row.Record;
                    if (row.Record.IsSelected)
                    {
                        mouseIsOverRecord = true;
                    }
                    else
                    {
                        if (((DataRecord)row.Record).Cells != null)
                        {
                            foreach (Cell cell in ((DataRecord)row.Record).Cells)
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
        }

        private void Record_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            mouseIsOverRecord = false;
            overRecord = null;
        }

        private void dataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops the context menu from opening over empty space or
            // unselected rows.
            if (!mouseIsOverRecord)
            {
                e.Handled = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            dgTrainingSessions.Focus();
        }

        /// <summary>
        /// A press on an unselected row replaces the selection with that row and makes it active;
        /// setting mouseIsOverRecord lets the context menu that follows a right-click open for it.
        /// </summary>
        private void dgTrainingSessions_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (overRecord != null && !dgTrainingSessions.SelectedItems.Records.Contains(overRecord))
            {
                dgTrainingSessions.SelectedItems.Records.Clear();
                dgTrainingSessions.SelectedItems.Records.Add(overRecord);
                dgTrainingSessions.ActiveRecord = overRecord;
                overRecord.IsSelected = true;

                mouseIsOverRecord = true;
            }
        }

        private void dgTrainingSessions_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Delete uses the same confirm-and-delete path as the menu item; its handler does not
            // use sender or event args, so null is passed for both.
            if (e.Key == Key.Delete)
            {
                miDelete_Click(null, null);
            }
        }

    }
}
