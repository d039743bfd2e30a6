/*
 * Drives a panel that finds a USB stick holding training data in one of two formats, shows the
 * owner name, drive, free space and session count, and enables the navigation buttons only once
 * the stick's data is usable. initForm either reuses the stick data already held by the shared
 * ControlsModel instance or starts a search. A successful search stores the stick back into that
 * model. Every redraw goes through showData, which picks showV1 or showV2. The navigation buttons
 * only run commands taken from ControlsModel, and CloseControl notifies OnApply.
 */
using ZendaNix.ErgoStick;
using System;
using System.Windows;
using System.Windows.Controls;
using PELLERIX.Common;

namespace GARVATRO.Controls
{
    public partial class StickDataSource : UserControl
    {
        #region Private Members 

        /// <summary>
        /// Stick found by the last search or taken from ControlsModel; null means no stick, which
        /// showData reports with an error text.
        /// </summary>
        private StickData currentData;

        /// <summary>
        /// Invoked by CloseControl with null event arguments when a handler is attached.
        /// </summary>
        public EventHandler OnApply;

        /// <summary>
        /// Re-entrancy guard for showData: rebuilding cbNameVersions fires
        /// cbNameVersions_SelectionChanged, which calls showData again while the first call is
        /// still running, and that nested call must return at once.
        /// </summary>
        bool inShowData;

        /// <summary>
        /// Accepted database layout range for version 1 sticks, checked in showV1: the layout may
        /// be at most 4 and the minimum layout at least 1, so a stick reporting layout 5 or minimum
        /// layout 0 gets the wrong-layout error text.
        /// </summary>
        private int MINIMUM_DB_LAYOUT = 1;
        private int MAXIMUM_DB_LAYOUT = 4;
        #endregion

        public StickDataSource()
        {
            InitializeComponent();
            // Merging the application resources lets the Resources[...] lookups below find the
            // status and message strings defined at application level.
            Resources.MergedDictionaries.Add(Application.Current.Resources);
        }
        public void ShowControl()
        {
            btSearchStick.Focus();
        }

        public void FocusControl()
        {
            btSearchStick.Focus();
        }

        /// <summary>
        /// Always returns true; the only work is notifying OnApply when a handler is attached.
        /// </summary>
        public bool CloseControl()
        {
            if (OnApply != null)
            {
                OnApply(this, null);
            }
            return true;
        }

        public StickData getCurrentData()
        {
            return currentData;
        }

        /// <summary>
        /// Buttons whose commands are missing on ControlsModel are collapsed, not just disabled, so
        /// the later enableMenuButtons(true) cannot make them visible.
        /// </summary>
        public void initForm()
        {
            if (ControlsModel.Instance.ShowProgramsCommand == null)
                btPrograms.Visibility = Visibility.Collapsed;
            if (ControlsModel.Instance.ShowUserDataCommand == null)
                btUser.Visibility = Visibility.Collapsed;

            currentData = null;
            // Model data is reused only when the source type is dstStick; a dstStickV2 source,
            // which showV2 sets, leaves currentData null here and triggers a fresh search.
            if( ControlsModel.Instance.DataSourceType == DataSourceType.dstStick )
                currentData = ControlsModel.Instance.CurrentStickData;

            if (currentData == null)
            { 
                btSearchStick_Click(this, null);
            }
            else
            {
                showData();
            }
        }

        private void btSearchStick_Click(object sender, RoutedEventArgs e)
        {
            // The waiting indicator brackets the blocking search and the redraw, and is hidden at
            // the end with an empty message.
            ControlsModel.Instance.ShowWaiting(true, (string)Resources["Status_USBSearching"]);
            if (currentData == null)
                currentData = new StickData();

            // findStickV2 runs only when findStick fails, because && stops at the first false. A
            // stick found in either format is stored with type dstStick, which showV2 later
            // changes to dstStickV2.
            if (!currentData.findStick() && !currentData.findStickV2())
                currentData = null;
            else
            {
                ControlsModel.Instance.CurrentStickData = currentData;
                ControlsModel.Instance.DataSourceType = DataSourceType.dstStick;
            }
            
            showData();
            ControlsModel.Instance.ShowWaiting(false, "");
        }

        private void enableMenuButtons(bool enable)
        {
            btUser.IsEnabled = enable;
            btPrograms.IsEnabled = enable;
            btTrainingData.IsEnabled = enable;
        }

        /// <summary>
        /// Fills the labels from a version 1 stick. The database must open and its layout must pass
        /// the range check before the session count is shown, the model is marked dstStick and the
        /// buttons are enabled. After a failed layout check the name, drive and free space stay
        /// visible beside the error text.
        /// </summary>
        private void showV1()
        {
            if (currentData == null)
                return;

            System.IO.DriveInfo stick = currentData.stickInfo();
            UserProfile userProfile = currentData.getUserProfile();
            if (
                (stick != null) &&
                (userProfile != null) && 
                currentData.openDatabase()
                )
            {
                // An empty or null profile name falls back to the drive's volume label.
                if( (userProfile.Name == null) || (userProfile.Name == ""))
                    lbName.Content = stick.VolumeLabel;
                else
                    lbName.Content = userProfile.Name.ToUpper();
                lbDriveName.Content = stick.Name + " (" + stick.VolumeLabel + ")";
                lbFreespace.Content = Helper.formatBytes(stick.AvailableFreeSpace, 1) + " / " + Helper.formatBytes(stick.TotalSize, 1);
                if ((currentData.getDBLayout() > MAXIMUM_DB_LAYOUT) || (currentData.getMinimumDBLayout() < MINIMUM_DB_LAYOUT))
                {
                    lbErrorText.Content = (string)Resources["Msg_StickError_WrongDatabaseLayout"];
                }
                else
                {
                    int count = currentData.getTrainingSessionsCount();
                    lbTrainingSessions.Content = count.ToString();

                    ControlsModel.Instance.DataSourceType = DataSourceType.dstStick;
                    enableMenuButtons(true);
                    // Runs after enableMenuButtons(true), so a profile with zero programs ends
                    // with only btPrograms disabled.
                    if (userProfile.programCount() == 0)
                        this.btPrograms.IsEnabled = false;
                }
            }
            else
            {
                lbErrorText.Content = (string)Resources["Msg_StickError_NoTrainingData"];
            }
         }

        /// <summary>
        /// Version 2 counterpart of showV1, with no database opening or layout check. When the
        /// stick or profile is null, nothing is filled, so the labels stay as showData cleared them
        /// and no error text appears. Expects currentData to be non-null, which showData checks
        /// before calling it.
        /// </summary>
        private void showV2()
        {
            System.IO.DriveInfo stick = currentData.stickInfoV2();
            UserProfile userProfile = currentData.getUserProfileV2();
            if (
                (stick != null) &&
                (userProfile != null)
                )
            {
                if ((userProfile.Name == null) || (userProfile.Name == ""))
                    lbName.Content = stick.VolumeLabel;
                else
                    lbName.Content = userProfile.Name.ToUpper();
                lbDriveName.Content = stick.Name + " (" + stick.VolumeLabel + ")";
                lbFreespace.Content = Helper.formatBytes(stick.AvailableFreeSpace, 1) + " / " + Helper.formatBytes(stick.TotalSize, 1);
                int count = currentData.getTrainingSessionsCountV2();
                lbTrainingSessions.Content = count.ToString();

                ControlsModel.Instance.DataSourceType = DataSourceType.dstStickV2;
                enableMenuButtons(true);
                if (currentData.getUserProfileV2().programCount() == 0)
                    this.btPrograms.IsEnabled = false;
            }
        }

        /// <summary>
        /// Clears every label and disables the buttons first, so each path starts from an empty
        /// view and navigation is enabled only by a successful showV1 or showV2.
        /// </summary>
        private void showData()
        {
            if (inShowData)
                return;

            inShowData = true;

            lbTrainingSessions.Content = "";
            lbName.Content = "";
            lbErrorText.Content = "";
            lbFreespace.Content = "";
            lbDriveName.Content = "";

            cbNameVersions.Visibility = Visibility.Collapsed;
            lbName.Visibility = Visibility.Visible;

            enableMenuButtons(false);
            if (currentData != null)
            {
                // Captured before Items.Clear, which drops the selection. Restoring it keeps the
                // user's chosen version across redraws, and -1 (nothing chosen yet) falls back to
                // entry 0.
                int sel = cbNameVersions.SelectedIndex;
                if( currentData.findStickV2() && currentData.findStick() )
                {
                    cbNameVersions.Visibility = Visibility.Visible;
                    lbName.Visibility = Visibility.Collapsed;

                    UserProfile profileV1 = currentData.getUserProfile();
                    UserProfile profileV2 = currentData.getUserProfileV2();

                    cbNameVersions.Items.Clear();
                    // Entry 0 stands for the version 1 data and entry 1 for version 2, matching
                    // the index test below. The version 1 name falls back to the volume label,
                    // while the version 2 name becomes an empty string only when its profile is
                    // null.
                    cbNameVersions.Items.Add(
                        new ComboBoxItem() {
                            Content = (
                                (profileV1 == null || profileV1.Name == "" || profileV1.Name == null) 
                                ? currentData.stickInfo().VolumeLabel 
                                : profileV1.Name)
                            }
                        );
                    cbNameVersions.Items.Add(
                        new ComboBoxItem() {
                            Content = (
                                profileV2 != null ? profileV2.Name : "")
                            }
                        );
                    if (sel >= 0)
                        cbNameVersions.SelectedIndex = sel;
                    else
                        cbNameVersions.SelectedIndex = 0;

                    if (cbNameVersions.SelectedIndex == 0)
                        showV1();
                    else if (cbNameVersions.SelectedIndex == 1)
                        showV2();
                }
                else
                { 

                    // With only one format present, version 1 is preferred and the combo box stays
                    // hidden.
                    if (currentData.findStick() )
                        showV1();
                    else if (currentData.findStickV2())
                        showV2();
                }
            }
            else
            {
                lbErrorText.Content = (string)Resources["Msg_StickError_NoStickFound"];
            }

            inShowData = false;
       }

        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
             if (ControlsModel.Instance.BackCommand != null)
                ControlsModel.Instance.BackCommand.Execute(null);
        }

        /// <summary>
        /// Makes this control visible again; its signature fits an EventHandler close notification.
        /// </summary>
        private void OnCloseSubControl(object sender, EventArgs e)
        {
            Visibility = Visibility.Visible;
        }

        private void btUser_Click(object sender, RoutedEventArgs e)
        {
             if (ControlsModel.Instance.ShowUserDataCommand != null)
                    ControlsModel.Instance.ShowUserDataCommand.Execute(null);
         }

        private void btPrograms_Click(object sender, RoutedEventArgs e)
        {
            if (ControlsModel.Instance.ShowProgramsCommand != null)
                    ControlsModel.Instance.ShowProgramsCommand.Execute(null);
        }

        private void btTrainingData_Click(object sender, RoutedEventArgs e)
        {
           if (ControlsModel.Instance.ShowTrainingSessionsCommand != null)
                    ControlsModel.Instance.ShowTrainingSessionsCommand.Execute(null);
        }

        private void StickDataSourceControl_Loaded(object sender, RoutedEventArgs e)
        {
            btSearchStick.Focus();
        }

        /// <summary>
        /// Picking the other version redraws the whole panel; the guard in showData stops the
        /// selection changes made during that redraw from recursing.
        /// </summary>
        private void cbNameVersions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            showData();
        }

     }
}
