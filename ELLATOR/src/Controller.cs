/*
 * Turns user actions into application changes. Each public method reads and writes the shared
 * singletons GARVATROModel.Instance (DataModel, View, TrainingController, SyncManager) and
 * ControlsModel.Instance, switches screens through View.ShowView or View.ShowUserView, and calls
 * DB, the course manager and the online Services. A session runs through LoginUser, which fixes
 * CurrentUser, CurrentDevice and the color theme, then course selection, then StartTraining or its
 * online and pacer variants. StopTraining ends it by resetting the training state and returning to
 * a menu. Several actions sit behind the admin password, and the license methods keep prompting
 * for a key until the online service reports success or the user cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.DataModel;
using WMGeo;
using PELLERIX.Common;
using GARVATRO.Controls;
using CourseTypes = GARVATRO.Database.Common.CourseType;


namespace GARVATRO
{
    public partial class Controller : PropertyNotifyBase
    {
        //
        // Views
        //
        public void ShowStartmenu()
        {
            // Clearing the main back-navigation stack first means UserViewBack, which replays
            // ViewStack entries, cannot lead from the start menu back into an earlier session's
            // screens. LogoutUser, MultiUserEvaluation and StopTraining in studio mode all end
            // here.
            GARVATROModel.Instance.View.ViewStack.Clear();
            GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.StartmenuControl);
        }

        public void ShowGeneralSettings()
        {
            // Admin gate, repeated in MultiUserEvaluation and StudioModus. Without a stored admin
            // password the settings open directly. With one, the entered password must match, or
            // the method returns without showing anything.
            if (Config.Instance.hasAdminPassword())
            {
                String pwd = Password.getPassword();
                if (!Config.Instance.compareAdminPassword(pwd))
                {
                    // A null password gets no error message, only the early return. Any other
                    // mismatch shows Msg_WrongPassword before returning.
                    if (pwd != null)
                    {
                        MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_WrongPassword"]);
                    }
                    return;
                }
            }
            // Reached only past the password gate; the settings control becomes the main view and
            // then loads its values through initForm.
            GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.GeneralSettingsControl);
            GARVATROModel.Instance.GeneralSettingsControl.initForm();
        }

        public void LoginUser(int userID, int devHandle)
        {
            // A login needs at least one detected device, because the device choice below falls
            // back to DeviceList[0]. With an empty list only the Msg_NoDevice notice appears, and
            // nothing about the current user changes.
            if (GARVATROModel.Instance.DataModel.DeviceList.Count > 0)
            {
                User user = null;
                // A userID of -1 or lower skips the database lookup. A given ID whose record loads
                // with Valid false is treated like no ID, so in both cases the selection dialog
                // below decides the user.
                if (userID > -1)
                {
                    user = new User();
                    user.getUser(userID);
                    if (!user.Valid)
                    {
                        user = null;
                    }
                }
                if (user == null)
                {
                    // Only reached when no valid user came from the ID. A null result from the
                    // dialog leads to the else branch at the end, which returns to the start menu.
                    user = UserSelection.getSingleUser();
                }
                if (user != null)
                {
                    // Logging in a single user always leaves studio mode. The same user object
                    // goes to both the data model and the sync manager, so later syncs work on the
                    // logged-in account.
                    GARVATROModel.Instance.DataModel.StudioModus = false;
                    GARVATROModel.Instance.DataModel.CurrentUser = user;
                    GARVATROModel.Instance.SyncManager.CurrentUser = user;

                    // Positive theme IDs refer to stored themes, and the default theme is used
                    // when the database has none under that ID. IDs 0, -1 and -2 select the
                    // built-in default, pink and red themes. Any other negative ID matches no case
                    // and keeps whatever theme is currently loaded.
                    if (user.ThemeID > 0)
                    {
                        GARVATRO.Database.Theme dbTheme = DB.Instance.getTheme(user.ThemeID);
                        if (dbTheme != null)
                        {
                            GARVATROModel.Instance.Colors.LoadTheme(GARVATROColorTheme.FromDBTheme(dbTheme));
                        }
                        else
                        {
                            GARVATROModel.Instance.Colors.LoadTheme(GARVATROColorTheme.GetDefaultTheme());
                        }
                    }
                    else
                    {
                        switch (user.ThemeID)
                        {
                            case 0:
                                GARVATROModel.Instance.Colors.LoadTheme(GARVATROColorTheme.GetDefaultTheme());
                                break;
                            case -1:
                                GARVATROModel.Instance.Colors.LoadTheme(GARVATROColorTheme.GetPinkTheme());
                                break;
                            case -2:
                                GARVATROModel.Instance.Colors.LoadTheme(GARVATROColorTheme.GetRedTheme());
                                break;
                        }
                    }

                    // Loads the fullscreen window layout saved for this user's start view.
                    // FullscreenSettings writes the same entry under the user's ID, and studio
                    // mode reads the one stored under -1.
                    List<UserView> startConfig = DB.Instance.getUserView(GARVATROModel.Instance.DataModel.CurrentUser.ID, ViewMode.StartView);
                    GARVATROModel.Instance.FullScreenWindow.Model.LoadFromConfig(startConfig);

                    // Runs after CurrentUser has been set on the sync manager above, so the status
                    // refers to the new user.
                    GARVATROModel.Instance.SyncManager.UpdateStatus();
                    bool found = false;
                    // Picks the device. A handle equal to devHandle matches, and devHandle -1
                    // instead means the handle stored as Config.Instance.LastUsedDevice. The loop
                    // does not break, so if several devices match, the last match in DeviceList
                    // becomes CurrentDevice; null entries are skipped.
                    foreach (GARVATRO.Device.DeviceBase dev in GARVATROModel.Instance.DataModel.DeviceList)
                    {
                        if (dev != null)
                        {
                            if ((dev.Handle == devHandle) || (devHandle == -1 && dev.Handle == Config.Instance.LastUsedDevice))
                            {
                                found = true;
                                GARVATROModel.Instance.DataModel.CurrentDevice = dev;
                            }
                        }
                    }
                    // With no match, for example a remembered handle that is no longer in the
                    // list, the first list entry is used; it exists because of the count check at
                    // the top.
                    if (!found)
                    {
                        GARVATROModel.Instance.DataModel.CurrentDevice = GARVATROModel.Instance.DataModel.DeviceList[0];
                    }
                    // The user menu becomes the main view and the user info panel fills its user
                    // view area. ShowTrainingSelection and the other CurrentView ==
                    // UserMenuControl checks rely on this layout.
                    GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.UserMenuControl);
                    GARVATROModel.Instance.View.ShowUserView(GARVATROModel.Instance.UserInfoControl);

                    // WeightInputReminder is an interval in days; 0 or less turns the prompt off.
                    // With a reminder of 7 and the last stored weight from 10 days ago, 10 > 7
                    // opens the weight dialog, prefilled with the current weight and height.
                    if (user.WeightInputReminder > 0)
                    {
                        DateTime lastWeight = user.getLastUserWeight();
                        if ((DateTime.Now - lastWeight).TotalDays > user.WeightInputReminder)
                        {
                            double weight = WeightInput.getWeight(user.Weight, user.Height);
                            // A weight above 0 counts as entered. It is stored both as the current
                            // value and as a history entry, SyncVersion is reset to 0 before
                            // update writes the user, and userHasChanged lets bound views refresh.
                            if (weight > 0)
                            {
                                user.Weight = weight;
                                user.SyncVersion = 0;
                                user.addUserWeight(weight);
                                user.update();
                                GARVATROModel.Instance.DataModel.userHasChanged();
                            }
                        }
                    }
                }
                else
                {
                    ShowStartmenu();
                }
            }
            else
            {
                MessageBoxControl.Show((string)Application.Current.Resources["Msg_NoDevice"]);
                return;
            }
        }

        /// <summary>
        /// Passes -1 as the user ID, so LoginUser skips the database lookup and always asks through
        /// the single-user selection dialog.
        /// </summary>
        public void LoginUser(int devHandle)
        {
            LoginUser(-1, devHandle);
        }

        public void LogoutUser()
        {
            // Undoes what LoginUser set up. The default theme replaces the user's theme, and
            // device and user are cleared on the data model and the sync manager. The online
            // connection and lobby chat are dropped, and the start menu is shown with a cleared
            // back stack.
            GARVATROModel.Instance.Colors.LoadTheme(GARVATROColorTheme.GetDefaultTheme());
            GARVATROModel.Instance.DataModel.CurrentDevice = null;
            GARVATROModel.Instance.DataModel.CurrentUser = null;
            GARVATROModel.Instance.SyncManager.CurrentUser = null;
            GARVATROModel.Instance.DataModel.OnlineClient.disconnect();
            GARVATROModel.Instance.LobbyControl.clearChat();
            ShowStartmenu();
        }

        public void EditCurrentUser()
        {
            // Does nothing while no one is logged in. After the edit form is set up for the
            // current user, the sync manager is pointed at that user again, a sync runs, and
            // userHasChanged refreshes the bound views.
            if (null != GARVATROModel.Instance.DataModel.CurrentUser)
            {
                GARVATROModel.Instance.DBUserMaskControl.initEditForm(GARVATROModel.Instance.DataModel.CurrentUser);
                GARVATROModel.Instance.SyncManager.CurrentUser = GARVATROModel.Instance.DataModel.CurrentUser;
                GARVATROModel.Instance.SyncManager.DoSync();
                GARVATROModel.Instance.DataModel.userHasChanged();
            }
        }

        public void EditUserProfile()
        {
            GARVATROModel.Instance.OnlineUserProfileControl.ShowControl();
        }

        public void ShowTrainingSelection()
        {
            // Training selection opens only from the user menu, inside its user view area; from
            // any other main view the call is ignored. Studio mode opens the same control as a
            // main view in StudioModusTrainingSelection.
            if (GARVATROModel.Instance.View.CurrentView == GARVATROModel.Instance.UserMenuControl)
            {
                GARVATROModel.Instance.View.ShowUserView(GARVATROModel.Instance.TrainingSelectionControl);
                GARVATROModel.Instance.TrainingSelectionControl.initForm();
            }
        }


        /// <summary>
        /// Sends every device to standby unless it is in use. A device counts as in use when its
        /// Handle equals the Handle of some TrainingUser's Device; the inner loop keeps scanning
        /// after a match.
        /// </summary>
        private void setStandby()
        {
                foreach (GARVATRO.Device.DeviceBase dev in GARVATROModel.Instance.DataModel.DeviceList)
                {
                    bool inUse = false;
                    foreach (GARVATRO.TrainingController.TrainingUser user in GARVATROModel.Instance.TrainingController.Users)
                    {
                        if (dev.Handle == user.Device.Handle)
                        {
                            inUse = true;
                        }
                    }
                    if (!inUse)
                    {
                        dev.standBy();
                    }
                }
        }

        /// <summary>
        /// Wakes every device in the list without checking whether it is in use; StopTraining calls
        /// this after a normal stop.
        /// </summary>
        private void wakeAll()
        {
            foreach (GARVATRO.Device.DeviceBase dev in GARVATROModel.Instance.DataModel.DeviceList)
            {
                dev.wakeUp();
            }
        }

        public void StartTrainingWithPacer()
        {
            // IDs is passed empty to the pacer list. The method needs a selected course that has a
            // course object, plus a logged-in user; otherwise it returns without changing views.
            List<int> IDs = new List<int>();
            if (GARVATROModel.Instance.DataModel.SelectedCourse != null)
            {
                if (GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj != null)
                {
                    if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                    {
                        // The pacer list offers trainings of every user in the database, so
                        // ControlsModel.Users is refilled with all users, not only the current
                        // one.
                        ControlsModel.Instance.Users.Clear();
                        ControlsModel.Instance.Users.AddRange(DB.Instance.getAllUsers());

                        // The current view is remembered so that a cancelled pacer selection or a
                        // failed start can return to it.
                        UserControl oldView = GARVATROModel.Instance.View.CurrentView;
                        GARVATROModel.Instance.View.ShowView(ControlsModel.Instance.PacerListControl);
                        GARVATRO.CourseManager.Course course = GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj;
                        // A position of -1 means no start or target was set and stays -1. For a
                        // distance-based course the values are divided by 1000, so 2500 becomes
                        // 2.5; time-based values pass unchanged. These converted values only go to
                        // the pacer list, because StartTraining reads and converts the positions
                        // again itself.
                        double start = GARVATROModel.Instance.TrainingSelectionControl.StartPosition;
                        if (start > -1 && !course.IsTimeBased)
                        {
                            start /= 1000.0;
                        }
                        double target = GARVATROModel.Instance.TrainingSelectionControl.TargetPosition;
                        if (target > -1 && !course.IsTimeBased)
                        {
                            target /= 1000.0;
                        }
                        // Returns true when the user confirmed a pacer selection, and the code
                        // then reads the chosen trainings from ControlsModel.Instance.Trainings.
                        // Along with the course it also receives the current device's type and the
                        // converted positions.
                        if (PacerList.selectTrainingData(GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj, IDs, GARVATROModel.Instance.DataModel.CurrentDevice.getType(), start, target))
                        {
                            // The operation mode comes from the first chosen pacer training; with
                            // an empty list OperationMode.Last is passed instead.
                            GARVATRO.Device.OperationMode op = GARVATRO.Device.OperationMode.Last;
                            if (ControlsModel.Instance.Trainings.FirstOrDefault() != null)
                            {
                                op = (GARVATRO.Device.OperationMode)(ControlsModel.Instance.Trainings.FirstOrDefault().OperationMode);
                            }
                            // Pacers are attached only after the training controller has started.
                            // On a failed start, including a cancelled continue or FTP dialog
                            // inside StartTraining, the previous view is restored.
                            if (StartTraining(op))
                            {
                                GARVATROModel.Instance.TrainingController.setPacerTrainings(ControlsModel.Instance.Trainings);
                            }
                            else
                            {
                                GARVATROModel.Instance.View.ShowView(oldView);
                                return;
                            }
                        }
                        else
                        {
                            // Cancelled pacer selection: no training starts and the remembered
                            // view returns.
                            GARVATROModel.Instance.View.ShowView(oldView);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the selected course (an FTP course as set up in the FTP dialog) for the
        /// logged-in user (or the studio users), asking whether to restart or continue a
        /// continuable training, and shows the training view. The device keeps its operation
        /// mode (no lower layer takes one). True when the training controller started.
        /// </summary>
        public bool StartTraining(GARVATRO.Device.OperationMode mode)
        {
            GARVATRODataModel dm = GARVATROModel.Instance.DataModel;
            if (dm.SelectedCourse == null || dm.SelectedCourse.CourseObj == null)
                return false;
            GARVATRO.CourseManager.Course course = dm.SelectedCourse.CourseObj;
            // A course with a non-zero FTPTrainingType is replaced by the course built from the
            // FTP settings. A null result aborts the start with false before any training state
            // changes.
            if (course.FTPTrainingType != 0)
            {
                course = FTPTrainingSettings.GetFTPTrainingCourse(course);
                if (course == null)
                    return false;
            }
            double start = GARVATROModel.Instance.TrainingSelectionControl.StartPosition;
            double target = GARVATROModel.Instance.TrainingSelectionControl.TargetPosition;
            // For distance courses the selection control's values are divided by 1000, except
            // unset -1 values; time-based courses keep them unchanged. For example, a start of
            // 1500 and a target of 12000 on a distance course become 1.5 and 12.
            if (!course.IsTimeBased)
            {
                if (start > -1) start /= 1000.0;
                if (target > -1) target /= 1000.0;
            }
            int res;
            // Studio mode starts one training for all StudioUsers and never offers the continue
            // dialog. The trailing false, -1, -1 arguments are the same in every fresh start in
            // this method.
            if (dm.StudioModus)
                res = GARVATROModel.Instance.TrainingController.startMultiUserTraining(dm.StudioUsers, course, start, target, false, -1, -1);
            else if (dm.SelectedCourse.CanContinue && dm.SelectedCourse.ContinuableTraining != null)
            {
                Training last = dm.SelectedCourse.ContinuableTraining;
                // The continue dialog has three handled outcomes. Any other result, such as
                // closing the dialog, returns false before a training is started.
                switch (ContinueTraining.ShowDialog())
                {
                    // Continuing hands the stored last training to the controller and ignores the
                    // start and target chosen in the selection control.
                    case ContinueTraining.ContinueResult.crContinue:
                        res = GARVATROModel.Instance.TrainingController.continueTraining(dm.CurrentUser, dm.CurrentDevice, course, last);
                        break;
                    case ContinueTraining.ContinueResult.crRestart:
                        res = GARVATROModel.Instance.TrainingController.startSingleUserTraining(dm.CurrentUser, dm.CurrentDevice, course, start, target, false, -1, -1);
                        break;
                    // Example for a distance course: a last training that started at 2.0 and
                    // covered 8.5 starts the new one at 10.5 and keeps its old target. A start of
                    // -1 counts as 0, so an unset start plus 8.5 gives 8.5.
                    case ContinueTraining.ContinueResult.crContinueWithNewTraining:
                        // a new training from where the last one stopped (seconds or km, as its start)
                        res = GARVATROModel.Instance.TrainingController.startSingleUserTraining(dm.CurrentUser, dm.CurrentDevice, course,
                            (last.StartPosition > -1 ? last.StartPosition : 0) + (course.IsTimeBased ? last.Duration : last.Distance), last.TargetPosition, false, -1, -1);
                        break;
                    default:
                        return false;
                }
            }
            else
                res = GARVATROModel.Instance.TrainingController.startSingleUserTraining(dm.CurrentUser, dm.CurrentDevice, course, start, target, false, -1, -1);
            // Only START_SUCCESS counts. Any other code returns false and leaves the current view
            // as it is, so the caller decides where to go.
            if (res != TrainingController.Controller.START_SUCCESS)
                return false;
            NormalTrainingView();
            return true;
        }

        /// <summary>
        /// Starts (or after a rejoin resumes, with the user's latest training) the joined race's
        /// training, single user or studio, and shows the training view.
        /// </summary>
        public void startOnlineTraining(bool rejoined)
        {
            GARVATRODataModel dm = GARVATROModel.Instance.DataModel;
            TrainingController.Controller tc = GARVATROModel.Instance.TrainingController;
            int res;
            // Studio mode covers all StudioUsers, resuming or starting depending on rejoined. A
            // single-user rejoin resumes with the user's stored training of highest ID, or null
            // when the user has none. A rejoin without a logged-in user falls through to a fresh
            // single-user start.
            if (dm.StudioModus)
                res = rejoined ? tc.continueStudioOnlineTraining(dm.StudioUsers) : tc.startStudioOnlineTraining(dm.StudioUsers);
            else if (rejoined && dm.CurrentUser != null)
                res = tc.continueSingleUserOnlineTraining(dm.CurrentUser, dm.CurrentDevice, DB.Instance.getUserTrainings(dm.CurrentUser.ID).OrderBy(t => t.ID).LastOrDefault());
            else
                res = tc.startSingleUserOnlineTraining(dm.CurrentUser, dm.CurrentDevice);
            // The view changes only on START_SUCCESS; a failed start leaves the current view in
            // place and shows nothing.
            if (res == TrainingController.Controller.START_SUCCESS)
                NormalTrainingView();
        }

        public void StopTraining(bool shutdown)
        {
            // The controller is stopped before remote clients, the fullscreen window and the view
            // layouts are touched. closeApp also passes through here, with shutdown true.
            GARVATROModel.Instance.TrainingController.stopTraining(true, false);

            // set training number in remote client to 0 to hide training in remote clients
            foreach (GARVATRO.DataModel.RemoteClient client in GARVATRO.DataModel.RemoteControl.Instance.Clients)
            {
                GARVATRO.DataModel.RemoteControl.Instance.SetDeviceHandle(client.GUID, 0);
            }

            // Same fullscreen exit as in NormalTrainingView. It is repeated here so the training
            // layout is back in its normal state before saveView stores it.
            if (GARVATROModel.Instance.DataModel.InFullscreen)
            {
                GARVATROModel.Instance.DataModel.InFullscreen = false;
                GARVATROModel.Instance.FullScreenWindow.Hide();
                GARVATROModel.Instance.FullScreenWindow.SetPanelInactive();
                // On Windows 10 a maximized main window is made Topmost again. This reverses
                // FullscreenView, which clears Topmost when the fullscreen window opens on the
                // main window's screen.
                if (GARVATRODataModel.IsWindows10)
                {
                    if (GARVATROModel.Instance.MainWindow.WindowState == System.Windows.WindowState.Maximized)
                    {
                        GARVATROModel.Instance.MainWindow.Topmost = true; // check on WIN10 needed due to new design in windows start
                    }
                }
                GARVATROModel.Instance.TrainingControl.returnFromFullscreen();
            }
            // Both the training value layout and the training control layout are saved before any
            // of the resets below.
            GARVATROModel.Instance.DataModel.TrainingValues.saveView();
            GARVATROModel.Instance.TrainingControl.saveView();
            // On shutdown nothing else runs: no sync, no device wake-up and no view change.
            if (!shutdown)
            {
                // After a normal stop a sync runs and the devices are woken. The PWC and IPN test
                // flags and the training result are cleared, and user data and statistics are
                // refreshed.
                GARVATROModel.Instance.SyncManager.DoSync();
                wakeAll();
                GARVATROModel.Instance.DataModel.PWC.WithPWC = false;
                GARVATROModel.Instance.DataModel.IPN.WithIPN = false;
                GARVATROModel.Instance.DataModel.TrainingResult = null;
                GARVATROModel.Instance.DataModel.userHasChanged();
                GARVATROModel.Instance.DataModel.updateUserStatistic();
                if (GARVATROModel.Instance.DataModel.InFullscreen)
                {
                    NormalTrainingView();
                }
                GARVATROModel.Instance.TrainingControl.saveView();
                // In online mode the race result view follows. Offline, the live race state is
                // dropped and the user returns to a menu.
                if (GARVATROModel.Instance.DataModel.OnlineModus)
                {
                    GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.RaceViewControl);
                    GARVATROModel.Instance.RaceViewControl.initRaceResult();
                }
                else
                {
                    // UserPositions is cleared while holding its writer lock, with -1 as an
                    // infinite wait, so no reader sees it half-cleared. The bindings are updated
                    // only after the lock is released.
                    GARVATROModel.Instance.DataModel.UserPositionsMutex.AcquireWriterLock(-1);
                    GARVATROModel.Instance.DataModel.UserPositions.Clear();
                    GARVATROModel.Instance.DataModel.UserPositionsMutex.ReleaseWriterLock();
                    GARVATROModel.Instance.DataModel.UpdatePositionBindings();
                    GARVATROModel.Instance.DataModel.UpdateUserDataBindings();

                    // RaceResultRankings is cleared inside the same RaceRankingsMutex lock as
                    // RaceRankings, so both lists are emptied together.
                    GARVATROModel.Instance.DataModel.RaceRankingsMutex.AcquireWriterLock(-1);
                    GARVATROModel.Instance.DataModel.RaceRankings.Clear();
                    GARVATRODataModel.Instance.RaceResultRankings.Clear();
                    GARVATROModel.Instance.DataModel.RaceRankingsMutex.ReleaseWriterLock();

                    GARVATROModel.Instance.DataModel.updateIPNResult();

                    // The animation view is emptied, and the shared position marker image caches
                    // and team indices are cleared, so nothing from this training stays cached for
                    // the next one.
                    GARVATROModel.Instance.AnimationControl.ClearView();

                    // free memory
                    GARVATRO.Controls.PositionMarkerRenderer.ImageCache24.Clear();
                    GARVATRO.Controls.PositionMarkerRenderer.ImageCache30.Clear();
                    GARVATRO.Controls.PositionMarkerRenderer.ImageCache36.Clear();
                    GARVATRO.Controls.PositionMarkerRenderer.ImageCache48.Clear();
                    GARVATRO.Controls.PositionMarkerRenderer.ImageOwnCache24.Clear();
                    GARVATRO.Controls.PositionMarkerRenderer.ImageOwnCache30.Clear();
                    GARVATRO.Controls.PositionMarkerRenderer.ImageOwnCache36.Clear();
                    GARVATRO.Controls.PositionMarkerRenderer.ImageOwnCache48.Clear();
                    GARVATRO.Controls.PositionMarkerRenderer.TeamIndizes.Clear();

                    // Studio sessions end at the start menu, whose back stack is cleared. A single
                    // user returns to the user menu with the info panel, as after login.
                    if (GARVATROModel.Instance.DataModel.StudioModus)
                    {
                        ShowStartmenu();
                    }
                    else
                    {
                        GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.UserMenuControl);
                        GARVATROModel.Instance.View.ShowUserView(GARVATROModel.Instance.UserInfoControl);
                    }
                }
            }
        }

        public void EditTrainingSettings()
        {
            // After the pre-selection form has worked on the shared Settings,
            // initTrainingValueVisibility runs again so value visibility follows what the form
            // changed.
            GARVATROModel.Instance.TrainingPreSelectionControl.showForm(GARVATROModel.Instance.DataModel.Settings);
            GARVATROModel.Instance.TrainingController.initTrainingValueVisibility();
        }

        public void ClosePWCTest()
        {
            // Only clears the flag; StopTraining clears the same flag after a normal stop.
            GARVATROModel.Instance.DataModel.PWC.WithPWC = false;
        }

        public void CloseIPNTest()
        {
            GARVATROModel.Instance.DataModel.IPN.WithIPN = false;
        }

        public void CloseTrainingResult()
        {
            // Drops the stored result; StopTraining does the same after a normal stop.
            GARVATROModel.Instance.DataModel.TrainingResult = null;
        }

        public void doEditProgram()
        {
            // Opens the program editor only for a logged-in user and a selected, customizable
            // course that has a course object.
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                if (GARVATROModel.Instance.DataModel.SelectedCourse != null)
                {
                    if (GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj != null)
                    {
                        if (GARVATROModel.Instance.DataModel.SelectedCourse.Customizable)
                        {
                            // Both height profile types and route networks are excluded; only the
                            // other customizable course types are edited here.
                            if (GARVATROModel.Instance.DataModel.SelectedCourse.CourseType != CourseTypes.ctHeightProfile &&
                                GARVATROModel.Instance.DataModel.SelectedCourse.CourseType != CourseTypes.ctHeightProfile2 &&
                                GARVATROModel.Instance.DataModel.SelectedCourse.CourseType != CourseTypes.ctRouteNetwork)
                            {
                                GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.EditProgramControl);
                                // The editor receives a copy, never the selected course itself.
                                // The copy gets a fresh ID from the course manager and a new GUID,
                                // so it carries its own identity.
                                GARVATRO.CourseManager.Course course = new GARVATRO.CourseManager.Course(GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj);
                                course.ID = (long)GARVATRO.CourseManager.Manager.GenerateID();
                                course.GUID = System.Guid.NewGuid();
                                GARVATROModel.Instance.EditProgramControl.loadCourse(course);
                            }
                        }
                    }
                }
            }
        }

        public void doEditProgramInfo()
        {
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                if (GARVATROModel.Instance.DataModel.SelectedCourse != null)
                {
                    if (GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj != null)
                    {
                        // Info can be edited only for user courses (UserID above 0) or for online
                        // courses. The fields are copied into locals because
                        // EditProgramInfo.getInfo takes them by ref, and only a confirmed dialog
                        // writes them back.
                        if ((GARVATROModel.Instance.DataModel.SelectedCourse.UserID > 0) || GARVATROModel.Instance.DataModel.SelectedCourse.OnlineCourse)
                        {
                            GARVATRO.CourseManager.Course course = GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj;
                            string name = course.Name;
                            string vDir = course.VirtualDirectory;
                            string comment1 = course.Comment1;
                            string comment2 = course.Comment2;
                            string urlVideo = course.URLToVideo;
                            string country = course.Country;
                            // Tours are the two height profile types and route networks. The flag
                            // goes to the dialog together with HasRLV.
                            bool isTour = course.CourseType == CourseTypes.ctHeightProfile || course.CourseType == CourseTypes.ctHeightProfile2 || course.CourseType == CourseTypes.ctRouteNetwork;
                            if (EditProgramInfo.getInfo(ref name, ref vDir, ref comment1, ref comment2, course.HasRLV, ref urlVideo, isTour, ref country))
                            {
                                // Only after confirmation are the edited values written to the
                                // shared course object and stored with UpdateUserCourse; a
                                // cancelled dialog leaves the course untouched.
                                course.Name = name;
                                course.VirtualDirectory = vDir;
                                course.Comment1 = comment1;
                                course.Comment2 = comment2;
                                course.URLToVideo = urlVideo;
                                course.Country = country;
                                GARVATRO.CourseManager.Manager.Instance.UpdateUserCourse(course);
                                GARVATROModel.Instance.DataModel.SelectedCourseType = GARVATROModel.Instance.DataModel.SelectedCourseType; // update selection
                            }
                        }
                    }
                }
            }
        }

        public void doSavePortalCourse()
        {
            // Stores a portal course locally only once. Nothing happens unless it is marked
            // FromPortal, has a course object, and its ID, cast to ulong, is not already known to
            // the course manager.
            if (GARVATROModel.Instance.DataModel.SelectedCourse != null)
            {
                if (GARVATROModel.Instance.DataModel.SelectedCourse.FromPortal)
                {
                    if (GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj != null)
                    {
                        GARVATRO.CourseManager.Course course = GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj;
                        if (!GARVATRO.CourseManager.Manager.Instance.hasCourse((ulong)course.ID))
                        {
                            GARVATRO.CourseManager.Manager.Instance.SaveOnlineCourse(course);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completion handler for uploadTrackAsync. It hides the waiting overlay, reports success
        /// or failure, and unsubscribes itself, so it fires once per upload and a later upload does
        /// not repeat the message.
        /// </summary>
        private void trackUploaded(bool success)
        {
            GARVATROModel.Instance.ShowWaiting(false);
            if (success)
            {
                MessageBoxControl.Show((string)Application.Current.Resources["Msg_UploadedTour"]);
            }
            else
            {
                MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_ErrorUploadingTour"]);
            }
            GARVATROModel.Instance.DataModel.Services.TrackUploaded -= trackUploaded;
        }

        public void doUploadCourseCommand()
        {
            // Uploading requires an online login, a selected course with a course object and
            // UserID above -1, and a tour type (a height profile or a route network). In any other
            // case nothing happens and no message is shown.
            if (GARVATROModel.Instance.DataModel.Services.IsLoggedIn)
            {
                if (GARVATROModel.Instance.DataModel.SelectedCourse != null)
                {
                    if (GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj != null)
                    {
                        if (GARVATROModel.Instance.DataModel.SelectedCourse.UserID > -1)
                        {
                            if (GARVATROModel.Instance.DataModel.SelectedCourse.CourseType == CourseTypes.ctHeightProfile ||
                                GARVATROModel.Instance.DataModel.SelectedCourse.CourseType == CourseTypes.ctHeightProfile2 ||
                                GARVATROModel.Instance.DataModel.SelectedCourse.CourseType == CourseTypes.ctRouteNetwork)
                            {
                                GARVATRO.CourseManager.Course course = GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj;
                                // A track ID already known to the service shows Msg_TourExists
                                // instead of uploading.
                                if (!GARVATROModel.Instance.DataModel.Services.hasTrack((ulong)course.ID))
                                {
                                    GARVATROModel.Instance.ShowWaiting(true, (string)Application.Current.Resources["Msg_Upload"]);
                                    // The handler is attached before the asynchronous upload
                                    // starts, so a quick completion cannot be missed;
                                    // trackUploaded removes it again.
                                    GARVATROModel.Instance.DataModel.Services.TrackUploaded += trackUploaded;
                                    GARVATROModel.Instance.DataModel.Services.uploadTrackAsync(course);
                                }
                                else
                                {
                                    MessageBoxControl.Show((string)Application.Current.Resources["Msg_TourExists"]);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void DeleteProgram()
        {
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                if (GARVATROModel.Instance.DataModel.SelectedCourse != null)
                {
                    // Deletion is offered for user courses (UserID above 0) and for online
                    // courses, and only after a Yes to the confirmation that names the course.
                    if ((GARVATROModel.Instance.DataModel.SelectedCourse.UserID > 0) || GARVATROModel.Instance.DataModel.SelectedCourse.OnlineCourse)
                    {
                        GARVATRO.CourseManager.Course course = GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj;
                        if (course != null)
                        {
                            if (MessageBoxControl.Question(String.Format((string)Application.Current.Resources["Msg_DeleteTour"], course.Name)) == GARVATRO.Controls.MessageBoxControl.MessageResult.Yes)
                            {
                                // Online courses go through DeleteOnlineCourse; user courses are
                                // removed for the current user.
                                if (GARVATROModel.Instance.DataModel.SelectedCourse.OnlineCourse)
                                {
                                    GARVATRO.CourseManager.Manager.Instance.DeleteOnlineCourse(course);
                                }
                                else
                                {
                                    GARVATRO.CourseManager.Manager.Instance.DeleteUserCourse(course, GARVATROModel.Instance.DataModel.CurrentUser);
                                }
                                GARVATROModel.Instance.DataModel.SelectedCourseType = GARVATROModel.Instance.DataModel.SelectedCourseType; // update selection
                            }
                        }
                    }
                }
            }
        }

        //
        // Evaluation
        //

        public void EvaluateUser()
        {
            // Evaluation starts a fresh user-view history and puts only the current user into
            // ControlsModel.Users before the evaluation control initializes from it.
            GARVATROModel.Instance.View.UserViewStack.Clear();
            ControlsModel.Instance.Users.Clear();
            ControlsModel.Instance.Users.Add(GARVATROModel.Instance.DataModel.CurrentUser);
            GARVATROModel.Instance.View.ShowUserView(ControlsModel.Instance.EvaluationControl);
            ControlsModel.Instance.EvaluationControl.initForm();
        }

        /// <summary>
        /// Fills ControlsModel.ZoneConfig from the current user's stored zones. The UInt32 color is
        /// converted with CColor.CreateFromUInt32, and name, visibility and the pulse range are
        /// copied. With no user, or a user without zones, the entries of Config.ZoneConfigs are
        /// added instead.
        /// </summary>
        private void loadZonesToControlsModel()
        {
            ControlsModel.Instance.ZoneConfig.Clear();
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                // loadZones reloads the user's zone list before Zones is read.
                GARVATROModel.Instance.DataModel.CurrentUser.loadZones();
                if (GARVATROModel.Instance.DataModel.CurrentUser.Zones.Count > 0)
                {
                    foreach (UserZone zone in GARVATROModel.Instance.DataModel.CurrentUser.Zones)
                    {
                        ZoneConfig zoneConfig = new ZoneConfig();
                        zoneConfig.Name = zone.Name;
                        zoneConfig.Show = zone.Show;
                        zoneConfig.ZoneColor = CColor.CreateFromUInt32(zone.Color);
                        zoneConfig.ZonePulseMin = zone.Minimum;
                        zoneConfig.ZonePulseMax = zone.Maximum;
                        ControlsModel.Instance.ZoneConfig.Add(zoneConfig);
                    }
                }
            }
            if (ControlsModel.Instance.ZoneConfig.Count == 0)
            {
                foreach (ZoneConfig cfg in Config.Instance.ZoneConfigs)
                {
                    ControlsModel.Instance.ZoneConfig.Add(cfg);
                }
            }
        }

        /// <summary>
        /// Zones are loaded first so initForm finds them in ControlsModel. From the user menu the
        /// control opens inside the user view area; from any other view it opens as a main view.
        /// </summary>
        public void EvaluateTraining()
        {
            loadZonesToControlsModel();
            if (GARVATROModel.Instance.View.CurrentView == GARVATROModel.Instance.UserMenuControl)
            {
                GARVATROModel.Instance.View.ShowUserView(ControlsModel.Instance.EvaluateTraining2Control);
            }
            else
            {
                GARVATROModel.Instance.View.ShowView(ControlsModel.Instance.EvaluateTraining2Control);
            }
            ControlsModel.Instance.EvaluateTraining2Control.initForm();
        }

        /// <summary>
        /// Same zone preparation and view choice as EvaluateTraining, ending with LoadReport
        /// instead of initForm.
        /// </summary>
        public void TrainingReport()
        {
            loadZonesToControlsModel();
            if (GARVATROModel.Instance.View.CurrentView == GARVATROModel.Instance.UserMenuControl)
            {
                GARVATROModel.Instance.View.ShowUserView(ControlsModel.Instance.ReportControl);
            }
            else
            {
                GARVATROModel.Instance.View.ShowView(ControlsModel.Instance.ReportControl);
            }
            ControlsModel.Instance.ReportControl.LoadReport();
        }

        /// <summary>
        /// Reverse of loadZonesToControlsModel. With a user logged in, the edited ZoneConfig list
        /// replaces the user's zones and is saved with updateZones; without one, it replaces the
        /// global Config.ZoneConfigs.
        /// </summary>
        public void SaveTrainingZones()
        {
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                GARVATROModel.Instance.DataModel.CurrentUser.Zones.Clear();
                for (int i = 0; i < ControlsModel.Instance.ZoneConfig.Count; i++)
                {
                    ZoneConfig zoneCfg = ControlsModel.Instance.ZoneConfig[i];
                    UserZone zone = new UserZone();
                    // Zones are numbered from 1 in list order, so the third entry, i = 2, is
                    // stored as zone 3; colors go back to UInt32 through ToUInt32.
                    zone.Number = i + 1;
                    zone.Name = zoneCfg.Name;
                    zone.Show = zoneCfg.Show;
                    zone.Color = zoneCfg.ZoneColor.ToUInt32();
                    zone.Minimum = zoneCfg.ZonePulseMin;
                    zone.Maximum = zoneCfg.ZonePulseMax;
                    GARVATROModel.Instance.DataModel.CurrentUser.Zones.Add(zone);
                }
                GARVATROModel.Instance.DataModel.CurrentUser.updateZones();
            }
            else
            {
                Config.Instance.ZoneConfigs.Clear();
                foreach (ZoneConfig zone in ControlsModel.Instance.ZoneConfig)
                {
                    Config.Instance.ZoneConfigs.Add(zone);
                }
            }
        }

        //
        // User Selection
        //
        public void UserTrainings()
        {
            // Only initializes the user trainings control; no view switch happens here.
            ControlsModel.Instance.UserTrainingsControl.initForm();
        }

        /// <summary>
        /// Goes back in whichever stack is active: UserViewStack while the user menu is the main
        /// view, ViewStack otherwise. An empty stack leaves the view as it is.
        /// </summary>
        public void UserViewBack()
        {
            if (GARVATROModel.Instance.View.CurrentView == GARVATROModel.Instance.UserMenuControl)
            {
                if (GARVATROModel.Instance.View.UserViewStack.Count > 0)
                {
                    // The last entry is shown and removed, then one more last entry is removed.
                    // With UserViewStack [A, B], B is shown and both entries go, leaving the stack
                    // empty. With [A], A is shown and removed.
                    UserControl lastControl = GARVATROModel.Instance.View.UserViewStack.Last();
                    GARVATROModel.Instance.View.ShowUserView(lastControl);
                    GARVATROModel.Instance.View.UserViewStack.Remove(lastControl);
                    if (GARVATROModel.Instance.View.UserViewStack.Count > 0)
                    {
                        GARVATROModel.Instance.View.UserViewStack.Remove(GARVATROModel.Instance.View.UserViewStack.Last());
                    }
                }
            }
            else
            {
                // Same show-then-remove-two steps on the main ViewStack.
                if (GARVATROModel.Instance.View.ViewStack.Count > 0)
                {
                    UserControl lastControl = GARVATROModel.Instance.View.ViewStack.Last();
                    GARVATROModel.Instance.View.ShowView(lastControl);
                    GARVATROModel.Instance.View.ViewStack.Remove(lastControl);
                    if (GARVATROModel.Instance.View.ViewStack.Count > 0)
                    {
                        GARVATROModel.Instance.View.ViewStack.Remove(GARVATROModel.Instance.View.ViewStack.Last());
                    }
                }
            }
        }


        //
        // Studio / Producer Modus
        //

        public void MultiUserEvaluation()
        {
            // Same admin password gate as ShowGeneralSettings.
            if (Config.Instance.hasAdminPassword())
            {
                String pwd = Password.getPassword();
                if (!Config.Instance.compareAdminPassword(pwd))
                {
                    if (pwd != null)
                    {
                        MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_WrongPassword"]);
                    }
                    return;
                }
            }

            
            

            // A null list from the dialog and an empty selection both lead back to the start menu.
            List<User> users = UserSelection.getMultipleUsers();
            if (users != null)
            {
                if (users.Count > 0)
                {
                    ControlsModel.Instance.Users.Clear(); 
                    ControlsModel.Instance.Users.AddRange(users);

                    // After the evaluation list is shown, the main back stack is reset to hold
                    // only the start menu, so going back from the list returns there;
                    // initForm(true) runs last.
                    GARVATROModel.Instance.View.ShowView(ControlsModel.Instance.EvaluationListControl);

                    GARVATROModel.Instance.View.ViewStack.Clear();
                    GARVATROModel.Instance.View.ViewStack.Add(GARVATROModel.Instance.StartmenuControl);
                    ControlsModel.Instance.EvaluationListControl.initForm(true);

                }
                else
                {
                    ShowStartmenu();
                }
            }
            else
            {
                ShowStartmenu();
            }
        }

        public void StudioModus()
        {
            // The password is asked only when the configuration requires admin rights for studio
            // mode and a password exists.
            if (Config.Instance.StudioModusNeedsAdmin && Config.Instance.hasAdminPassword())
            {
                String pwd = Password.getPassword();
                if (!Config.Instance.compareAdminPassword(pwd))
                {
                    if (pwd != null)
                    {
                        MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_WrongPassword"]);
                    }
                    return;
                }
            }

            
            // Studio mode uses the fullscreen layout stored under user ID -1, the ID
            // FullscreenSettings saves under when no user is logged in.
            List<UserView> startConfig = DB.Instance.getUserView(-1, ViewMode.StartView);
            GARVATROModel.Instance.FullScreenWindow.Model.LoadFromConfig(startConfig);
            GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.StudioModeControl);
            // As in MultiUserEvaluation, the back stack is reset to the start menu alone after the
            // studio control is shown.
            GARVATROModel.Instance.View.ViewStack.Clear();
            GARVATROModel.Instance.View.ViewStack.Add(GARVATROModel.Instance.StartmenuControl);

            GARVATROModel.Instance.StudioModeControl.initForm();
        }

        public void StudioModusTrainingSelection()
        {
            // Switches into studio mode before training selection opens. The flag is set and
            // ConfigChanged notified, then the device type and the user-to-device list are copied
            // from the studio control into the data model, where StartTraining reads StudioUsers.
            GARVATROModel.Instance.DataModel.StudioModus = true;
            GARVATROModel.Instance.ConfigChanged();
            GARVATROModel.Instance.DataModel.StudioDeviceType = GARVATROModel.Instance.StudioModeControl.getDeviceType();
            GARVATROModel.Instance.DataModel.StudioUsers.Clear();
            GARVATROModel.Instance.DataModel.StudioUsers.AddRange(GARVATROModel.Instance.StudioModeControl.getUserToDeviceList());

            GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.TrainingSelectionControl);
            GARVATROModel.Instance.TrainingSelectionControl.initForm();
        }


        //
        // Studio Configuration
        //

        public void EditStudioSettings()
        {
            // ConfigChanged is raised after the studio configuration form.
            StudioConfig.showForm();
            GARVATROModel.Instance.ConfigChanged();
        }

        public void SelectPacer()
        {
            // Changes pacers during a running training, using the controller's current course and
            // training IDs, and needs a logged-in user. Positions are converted as in
            // StartTrainingWithPacer. Whether or not pacers are chosen, the training view is shown
            // again afterwards.
            List<int> IDs = GARVATROModel.Instance.TrainingController.TrainingIDs;
            if (GARVATROModel.Instance.TrainingController.CurrentCourse != null)
            {
                if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                {
                    GARVATRO.CourseManager.Course course = GARVATROModel.Instance.TrainingController.CurrentCourse;
                    ControlsModel.Instance.Users.Clear();
                    ControlsModel.Instance.Users.AddRange(DB.Instance.getAllUsers());
                    GARVATROModel.Instance.View.ShowView(ControlsModel.Instance.PacerListControl);
                    double start = GARVATROModel.Instance.TrainingSelectionControl.StartPosition;
                    if (start > -1 && !course.IsTimeBased)
                    {
                        start /= 1000.0;
                    }
                    double target = GARVATROModel.Instance.TrainingSelectionControl.TargetPosition;
                    if (target > -1 && !course.IsTimeBased)
                    {
                        target /= 1000.0;
                    }
                    if (PacerList.selectTrainingData(GARVATROModel.Instance.TrainingController.CurrentCourse, IDs, GARVATROModel.Instance.DataModel.CurrentDevice.getType(), start, target))
                    {
                        GARVATROModel.Instance.TrainingController.setPacerTrainings(ControlsModel.Instance.Trainings);
                    }
                    GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.TrainingControl);
                }
            }
        }

        public void SelectCompareCurve()
        {
            // The comparison curve is hidden first and shown again only if a training was chosen,
            // so a cancelled choice leaves it off.
            GARVATROModel.Instance.DataModel.ShowComparePulseCurve = false;
            ControlsModel.Instance.Users.Clear();
            ControlsModel.Instance.Users.AddRange(DB.Instance.getAllUsers());
            GARVATROModel.Instance.View.ShowView(ControlsModel.Instance.EvaluationListControl);
            // Each point of the first chosen training becomes a 2D point of its PointInTime and
            // Pulse, replacing the previous curve.
            if (EvaluationList.selectSingleTrainingData() && ControlsModel.Instance.Trainings.Count > 0)
            {
                List<TrainingData> data = ControlsModel.Instance.Trainings[0].getPoints();
                GARVATROModel.Instance.DataModel.ComparePulseCurve.Clear();
                foreach (TrainingData point in data)
                {
                    GARVATROModel.Instance.DataModel.ComparePulseCurve.Add(new Point2D((double)point.PointInTime, (double)point.Pulse));
                }
                GARVATROModel.Instance.DataModel.ShowComparePulseCurve = true;
            }
            GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.TrainingControl);

        }

        public void CustomizeDevicePrograms()
        {
            // initForm runs before the control is shown here, the reverse of most other views in
            // this class.
            GARVATROModel.Instance.CustomizeDeviceProgramsControl.initForm();
            GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.CustomizeDeviceProgramsControl);
        }

        //
        // Messaging
        //
        public void ShowMessaging()
        {
            GARVATROModel.Instance.View.ShowUserView(GARVATROModel.Instance.MessagingControl);
        }

        /// <summary>
        /// Opens the lobby inside the user view area with the group list. It connects to the
        /// configured server and port only when no connection exists, then initializes the lobby.
        /// </summary>
        public void StartOnlineMode()
        {
            GARVATROModel.Instance.View.ShowUserView(GARVATROModel.Instance.LobbyControl);
            GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupListControl;
            if (!GARVATROModel.Instance.DataModel.OnlineClient.isConnected())
            {
                GARVATROModel.Instance.DataModel.OnlineClient.connect(GARVATROModel.Instance.DataModel.Services.GARVATROServer, GARVATROModel.Instance.DataModel.Services.GARVATROServerPort);
            }
            GARVATROModel.Instance.LobbyControl.initLobby();
        }

        /// <summary>
        /// Studio variant of StartOnlineMode. The lobby becomes a main view, studio mode is set up
        /// as in StudioModusTrainingSelection, and the studio user is logged in with the services.
        /// </summary>
        public void StartOnlineStudioMode()
        {
            GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.LobbyControl);
            GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupListControl;
            GARVATROModel.Instance.DataModel.StudioModus = true;
            GARVATROModel.Instance.ConfigChanged();
            GARVATROModel.Instance.DataModel.StudioDeviceType = GARVATROModel.Instance.StudioModeControl.getDeviceType();
            GARVATROModel.Instance.DataModel.StudioUsers.Clear();
            GARVATROModel.Instance.DataModel.StudioUsers.AddRange(GARVATROModel.Instance.StudioModeControl.getUserToDeviceList());
            GARVATROModel.Instance.DataModel.Services.loginStudioUser();
            // An existing connection is closed first, and the client connects again if it then
            // reports no connection, so the connection is made after the studio login.
            if (GARVATROModel.Instance.DataModel.OnlineClient.isConnected())
            {
                GARVATROModel.Instance.DataModel.OnlineClient.disconnect();
            }
            if (!GARVATROModel.Instance.DataModel.OnlineClient.isConnected())
            {
                GARVATROModel.Instance.DataModel.OnlineClient.connect(GARVATROModel.Instance.DataModel.Services.GARVATROServer, GARVATROModel.Instance.DataModel.Services.GARVATROServerPort);
            }
            GARVATROModel.Instance.LobbyControl.initLobby();
        }

        //
        // Training Control Modes
        //

        public void NormalTrainingView()
        {
            // Leaving fullscreen clears the flag, hides the fullscreen window and sets its panel
            // inactive. On Windows 10 a maximized main window is made Topmost again, and the
            // training control is restored.
            if (GARVATROModel.Instance.DataModel.InFullscreen)
            {
                GARVATROModel.Instance.DataModel.InFullscreen = false;
                GARVATROModel.Instance.FullScreenWindow.Hide();
                GARVATROModel.Instance.FullScreenWindow.SetPanelInactive();
                if (GARVATRODataModel.IsWindows10)
                {
                    if (GARVATROModel.Instance.MainWindow.WindowState == System.Windows.WindowState.Maximized)
                    {
                        GARVATROModel.Instance.MainWindow.Topmost = true; // check on WIN10 needed due to new design in windows start
                    }
                }
                GARVATROModel.Instance.TrainingControl.returnFromFullscreen();
            }
            // TrainingControl is shown only when it is not already current; updateBindings runs in
            // every case.
            if (GARVATROModel.Instance.View.CurrentView != GARVATROModel.Instance.TrainingControl)
            {
                GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.TrainingControl);
            }
            GARVATROModel.Instance.View.updateBindings();
        }

        /// <summary>
        /// Text mode leaves fullscreen like NormalTrainingView, but without the Windows 10 Topmost
        /// step. startTextMode runs only when switching into the text view, not when it is already
        /// shown.
        /// </summary>
        public void TextModusView()
        {
            if (GARVATROModel.Instance.DataModel.InFullscreen)
            {
                GARVATROModel.Instance.DataModel.InFullscreen = false;
                GARVATROModel.Instance.FullScreenWindow.Hide();
                GARVATROModel.Instance.FullScreenWindow.SetPanelInactive();
                GARVATROModel.Instance.TrainingControl.returnFromFullscreen();
            }
            if (GARVATROModel.Instance.View.CurrentView != GARVATROModel.Instance.TextModusControl)
            {
                GARVATROModel.Instance.DataModel.TrainingValues.startTextMode();
                GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.TextModusControl);
            }
            GARVATROModel.Instance.View.updateBindings();
        }

        public void FullscreenSettings()
        {
            // The layout dialog opens only if fullscreen could be shown; force true keeps an open
            // fullscreen instead of toggling it off. The resulting layout is stored under the
            // current user's ID, or -1 without a user, the IDs LoginUser and StudioModus load
            // from.
            if (FullscreenView(true))
            {
                FullscreenLayoutSettings.ShowSettings();
                List<UserView> FSConfig = GARVATROModel.Instance.FullScreenWindow.Model.GetConfig();
                int userID = -1;
                if (GARVATROModel.Instance.DataModel.CurrentUser != null)
                {
                    userID = GARVATROModel.Instance.DataModel.CurrentUser.ID;
                }
                DB.Instance.setUserView(userID, ViewMode.StartView, FSConfig);
            }
        }

        /// <summary>
        /// Toggles fullscreen and returns true when fullscreen was entered, kept or left. Without a
        /// valid map license, or with a course marked NoMap, fullscreen needs a course with HasRLV;
        /// otherwise false is returned at once.
        /// </summary>
        public bool FullscreenView(bool force = false)
        {
            if (!GARVATROModel.Instance.DataModel.IsBingLicenseValid || (GARVATROModel.Instance.TrainingController.CurrentCourse != null && GARVATROModel.Instance.TrainingController.CurrentCourse.NoMap))
            {
                if (GARVATROModel.Instance.TrainingController.CurrentCourse == null || !GARVATROModel.Instance.TrainingController.CurrentCourse.HasRLV)
                {
                    return false;
                }
            }
            // Toggling needs a running training and either an animation or no studio mode. In
            // fullscreen, force keeps it and returns true, while without force it is left; outside
            // fullscreen it is entered.
            if (GARVATROModel.Instance.TrainingController.IsAnimation || !GARVATROModel.Instance.DataModel.StudioModus)
            {
                if (GARVATROModel.Instance.TrainingController.IsRunning)
                {
                    if (GARVATROModel.Instance.DataModel.InFullscreen)
                    {
                        if (force)
                        {
                            return true;
                        }
                        NormalTrainingView();
                    }
                    else
                    {
                        if (GARVATRODataModel.IsWindows10)
                        {
                            if (GARVATROModel.Instance.MainWindow.WindowState == System.Windows.WindowState.Maximized)
                            {
                                // A stored screen index past the end is clamped to the last
                                // screen, so index 2 with two screens becomes 1. A negative index
                                // skips the check below.
                                if (GARVATROModel.Instance.Configuration.FullScreenIndex >= System.Windows.Forms.Screen.AllScreens.Length)
                                {
                                    GARVATROModel.Instance.Configuration.FullScreenIndex = System.Windows.Forms.Screen.AllScreens.Length - 1;
                                }
                                if (GARVATROModel.Instance.Configuration.FullScreenIndex >= 0 && GARVATROModel.Instance.Configuration.FullScreenIndex < System.Windows.Forms.Screen.AllScreens.Length)
                                {
                                    // When the point one pixel inside the main window's top-left
                                    // corner lies in the working area of the fullscreen screen,
                                    // Topmost is cleared so the main window does not stay above
                                    // the fullscreen window.
                                    if (System.Windows.Forms.Screen.AllScreens[GARVATROModel.Instance.Configuration.FullScreenIndex].WorkingArea.Contains((int)GARVATROModel.Instance.MainWindow.Left + 1, (int)GARVATROModel.Instance.MainWindow.Top + 1))
                                    {
                                        GARVATROModel.Instance.MainWindow.Topmost = false; // check on WIN10 needed due to new design in windows start
                                    }
                                }
                            }
                        }
                        // The training control switches to its fullscreen state and the flag is
                        // set before the window is shown and bindings refresh.
                        GARVATROModel.Instance.TrainingControl.inFullscreen(true);
                        GARVATROModel.Instance.DataModel.InFullscreen = true;
                        GARVATROModel.Instance.FullScreenWindow.showFullscreen();
                        GARVATROModel.Instance.View.updateBindings();
                    }
                    return true;
                }
            }
            // Reached when no toggle happened, for example when the training no longer runs. An
            // open fullscreen is still left, or kept with force, and reported as true; otherwise
            // the result is false.
            if (GARVATROModel.Instance.DataModel.InFullscreen)
            {
                if (force)
                {
                    return true;
                }
                NormalTrainingView();
                return true;
            }
            return false;
        }

        public void closeApp()
        {
            // StopTraining with shutdown true stops the training and saves the layouts first. The
            // controls are then told the application is closing, and the map REST services are
            // shut down last.
            StopTraining(true);
            GARVATROModel.Instance.TrainingControl.appClosed();
            GARVATROModel.Instance.FullScreenWindow.AppClosed();
            GARVATROModel.Instance.TrainingSelectionControl.appClosed();
            GARVATROModel.Instance.AnimationControl.AppClosed();
            GARVATROModel.Instance.MapEditorControl.appClosed();
            GARVATROModel.Instance.DeviceDetectionControl.appClosed();

            PELLERIX.Maps.RestServices.Shutdown();
        }

        public void showCameraConfig()
        {
            // Camera options open only in the training view, with a valid map license, a tour
            // course type and a course that shows a map.
            if (GARVATROModel.Instance.View.CurrentView == GARVATROModel.Instance.TrainingControl)
            {
                if (GARVATROModel.Instance.DataModel.IsBingLicenseValid && GARVATROModel.Instance.TrainingController.CurrentCourse != null)
                {
                    if (GARVATROModel.Instance.TrainingController.CurrentCourse.CourseType == CourseTypes.ctHeightProfile ||
                        GARVATROModel.Instance.TrainingController.CurrentCourse.CourseType == CourseTypes.ctHeightProfile2 ||
                        GARVATROModel.Instance.TrainingController.CurrentCourse.CourseType == CourseTypes.ctRouteNetwork)
                    {
                        if (!GARVATROModel.Instance.TrainingController.CurrentCourse.NoMap)
                        {
                            CameraConfig.showCameraOptions();
                        }
                    }
                }
            }
        }


        //
        // Map Editor
        //

        public void showMapEditor()
        {
            GARVATROModel.Instance.View.ShowUserView(GARVATROModel.Instance.MapEditorControl);
            GARVATROModel.Instance.MapEditorControl.initView();
        }

        public void setTrainingNotice()
        {
            // The notice editor works on the record of the first training user; with no users or
            // no record, nothing opens.
            if (GARVATROModel.Instance.TrainingController.Users.Count > 0)
            {
                Training training = GARVATROModel.Instance.TrainingController.Users[0].TrainingRecord;
                if (training != null)
                {
                    ControlsModel.Instance.EditTrainingNoticeControl.initForm(training);
                }
            }
        }

        //
        // Create Course from Finished Training
        //

        public void createCourseFromTraining()
        {
            // A course is saved from a training only when the course was changed during the
            // training or has no end.
            if (GARVATROModel.Instance.DataModel.TrainingCourseChanged || (GARVATROModel.Instance.TrainingController.CurrentCourse != null && GARVATROModel.Instance.TrainingController.CurrentCourse.NoEnd))
            {
                GARVATRO.CourseManager.Course course = GARVATROModel.Instance.TrainingController.CurrentCourse;
                if (course != null)
                {
                    string name = course.Name;
                    string vDir = course.VirtualDirectory;
                    string comment1 = course.Comment1;
                    string comment2 = course.Comment2;
                    string urlVideo = course.URLToVideo;
                    // Country starts empty and isTour is passed as false; name, folder, comments
                    // and video URL are prefilled from the current course.
                    string country = "";
                    if (EditProgramInfo.getInfo(ref name, ref vDir, ref comment1, ref comment2, course.HasRLV, ref urlVideo, false, ref country))
                    {
                        try
                        {
                            GARVATRO.CourseManager.Course newCourse = new GARVATRO.CourseManager.Course(course);
                            // A fixed-target-pulse course loses that flag and becomes a
                            // power-distance course when every point carries watts, otherwise a
                            // height profile.
                            if (course.FixTargetPulse)
                            {
                                newCourse.FixTargetPulse = false;
                                newCourse.CourseType = newCourse.AllPointsWithWatt ? CourseTypes.ctPowerDistance : CourseTypes.ctHeightProfile;
                            }
                            // Points beyond the rider's position are cut. getPathIndex gives the
                            // index for the reached distance, and RemoveRange keeps points 0 to
                            // index: with 10 points and index 6, three points are removed and
                            // seven stay.
                            double position = GARVATROModel.Instance.DataModel.SingleUserPosition.Distance;
                            int index = newCourse.getPathIndex(position);
                            newCourse.Points.RemoveRange(index + 1, newCourse.Points.Count - (index + 1));
                            newCourse.Name = name;
                            newCourse.VirtualDirectory = vDir;
                            newCourse.Comment1 = comment1;
                            newCourse.Comment2 = comment2;
                            newCourse.URLToVideo = urlVideo;
                            // The new course is editable, has an end and a fresh ID. Its language
                            // strings are cleared, and it is saved for the current user.
                            newCourse.Customizable = true;
                            newCourse.NoEnd = false;
                            newCourse.ID = (long)GARVATRO.CourseManager.Manager.GenerateID();
                            newCourse.LangStrings.Clear();
                            GARVATRO.CourseManager.Manager.Instance.SaveUserCourse(newCourse, GARVATROModel.Instance.DataModel.CurrentUser);
                        }
                        catch (Exception exc)
                        {
                            // Any failure while copying, cutting or saving is only written to the
                            // trace output; the user sees no message.
                            System.Diagnostics.Trace.WriteLine("Controller::createCourseFromTraining() -> " + exc.Message + "\r\n" + exc.StackTrace);
                        }
                    }
                }
            }
        }

        //
        // Data Sources
        //

        public void importUSB()
        {
            // DataSourceType is set before the view is shown and initialized, and it stays set for
            // later calls such as editExternProgram. From the user menu the control opens in the
            // user view area, otherwise as a main view.
            ControlsModel.Instance.DataSourceType = DataSourceType.USB;
            if (GARVATROModel.Instance.View.CurrentView == GARVATROModel.Instance.UserMenuControl)
            {
                GARVATROModel.Instance.View.ShowUserView(ControlsModel.Instance.StickDataSourceControl);
            }
            else
            {
                GARVATROModel.Instance.View.ShowView(ControlsModel.Instance.StickDataSourceControl);
            }
            ControlsModel.Instance.StickDataSourceControl.initForm();
        }

        public void importCard()
        {
            // Same pattern as importUSB, with the card source type and the card data control.
            ControlsModel.Instance.DataSourceType = DataSourceType.Card;
            if (GARVATROModel.Instance.View.CurrentView == GARVATROModel.Instance.UserMenuControl)
            {
                GARVATROModel.Instance.View.ShowUserView(ControlsModel.Instance.CardDataControl);
            }
            else
            {
                GARVATROModel.Instance.View.ShowView(ControlsModel.Instance.CardDataControl);
            }
            ControlsModel.Instance.CardDataControl.initForm();
        }
        /// <summary>
        /// showUserData, showPrograms and showTrainingSessions make the same user-menu or main-view
        /// choice, each then initializing its control.
        /// </summary>
        public void showUserData()
        {
            if (GARVATROModel.Instance.View.CurrentView == GARVATROModel.Instance.UserMenuControl)
            {
                GARVATROModel.Instance.View.ShowUserView(ControlsModel.Instance.UserDataControl);
            }
            else
            {
                GARVATROModel.Instance.View.ShowView(ControlsModel.Instance.UserDataControl);
            }
            ControlsModel.Instance.UserDataControl.initForm();
        }

        public void showPrograms()
        {
            if (GARVATROModel.Instance.View.CurrentView == GARVATROModel.Instance.UserMenuControl)
            {
                GARVATROModel.Instance.View.ShowUserView(ControlsModel.Instance.ProgramsControl);
            }
            else
            {
                GARVATROModel.Instance.View.ShowView(ControlsModel.Instance.ProgramsControl);
            }
            ControlsModel.Instance.ProgramsControl.initForm();
        }

        public void showTrainingSessions()
        {
            if (GARVATROModel.Instance.View.CurrentView == GARVATROModel.Instance.UserMenuControl)
            {
                GARVATROModel.Instance.View.ShowUserView(ControlsModel.Instance.TrainingSessionControl);
            }
            else
            {
                GARVATROModel.Instance.View.ShowView(ControlsModel.Instance.TrainingSessionControl);
            }
            ControlsModel.Instance.TrainingSessionControl.LoadTrainings();
        }

        public void editExternProgram()
        {
            // Opens the editor with ControlsModel.CourseToEdit only when one is set. The Cycling
            // data source and other sources differ only in the second argument, 90 versus 120.
            if (ControlsModel.Instance.CourseToEdit != null)
            {
                GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.EditProgramControl);
                if (ControlsModel.Instance.DataSourceType == DataSourceType.Cycling)
                {
                    GARVATROModel.Instance.EditProgramControl.loadDeviceCourse(ControlsModel.Instance.CourseToEdit, 90, 20, 400, ControlsModel.Instance.CourseToEdit.AllPointsWithInclination, false, true);
                }
                else
                {
                    GARVATROModel.Instance.EditProgramControl.loadDeviceCourse(ControlsModel.Instance.CourseToEdit, 120, 20, 400, ControlsModel.Instance.CourseToEdit.AllPointsWithInclination, false, true);
                }
            }
        }

        public void loadDefaultLayout()
        {
            // Both layouts are reloaded with true passed, the training values first and the
            // training control after.
            GARVATROModel.Instance.DataModel.TrainingValues.loadView(true);
            GARVATROModel.Instance.TrainingControl.InitView(true);
        }

        /// <summary>
        /// Toggles automatic gearing for the current user and device. Cross ergometers use their
        /// own setting, limit and gear power fields; other devices use UseAutoGear, LimitPower and
        /// MaxPowerAutoGear.
        /// </summary>
        public void changeAutomatic()
        {
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                bool active = false;
                bool gearPanelsActive = false;
                // These defaults stay when automatic is switched off: power 400 and gear power 0,
                // with gear panels active only if the device has them. When switching on, gear
                // panels stay false.
                int power = 400;
                int gearPower = 0;
                if (GARVATROModel.Instance.DataModel.IsCrossErgometer)
                {
                    active = !GARVATROModel.Instance.DataModel.CurrentUser.UseAutoGearCross;
                    GARVATROModel.Instance.DataModel.CurrentUser.UseAutoGearCross = active;
                    if (active)
                    {
                        // Power starts at the device maximum and is capped by the user's limit
                        // when that limit is positive. MaxValue 600 with a limit of 350 gives 350;
                        // a limit of 0 leaves 600.
                        power = (int)GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                        if (GARVATROModel.Instance.DataModel.CurrentUser.LimitPowerCross > 0 && power > GARVATROModel.Instance.DataModel.CurrentUser.LimitPowerCross)
                        {
                            power = GARVATROModel.Instance.DataModel.CurrentUser.LimitPowerCross;
                        }
                        gearPower = GARVATROModel.Instance.DataModel.CurrentUser.MaxAutoGearPowerCross;
                    }
                    else
                    {
                        gearPanelsActive = GARVATROModel.Instance.DataModel.CurrentDevice.HasGearPanels;
                    }
                }
                else
                {
                    active = !GARVATROModel.Instance.DataModel.CurrentUser.UseAutoGear;
                    GARVATROModel.Instance.DataModel.CurrentUser.UseAutoGear = active;
                    if (active)
                    {
                        power = (int)GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                        if (GARVATROModel.Instance.DataModel.CurrentUser.LimitPower > 0 && power > GARVATROModel.Instance.DataModel.CurrentUser.LimitPower)
                        {
                            power = GARVATROModel.Instance.DataModel.CurrentUser.LimitPower;
                        }
                        gearPower = GARVATROModel.Instance.DataModel.CurrentUser.MaxPowerAutoGear;
                    }
                    else
                    {
                        gearPanelsActive = GARVATROModel.Instance.DataModel.CurrentDevice.HasGearPanels;
                    }
                }
                // The new state goes to the training controller and sets whether the auto gear
                // power value is shown.
                GARVATROModel.Instance.TrainingController.changeAutomatic(active);
                GARVATROModel.Instance.DataModel.TrainingValues.setVisibleByTraining(ValueKey.vkAutoGearPower, active);
                GARVATROModel.Instance.DataModel.userHasChanged();

                // With remote control active, SetGear receives the inverse of the new state and
                // SetAutoGear the state itself with power and gear power, followed by SendStatus.
                if (GARVATRODataModel.ActivateRemoteControl)
                {
                    GARVATRO.DataModel.RemoteControl.Instance.SetGear(GARVATROModel.Instance.DataModel.CurrentDevice.Handle, !active, 0, 20, 1, gearPanelsActive);
                    GARVATRO.DataModel.RemoteControl.Instance.SetAutoGear(GARVATROModel.Instance.DataModel.CurrentDevice.Handle, active, 25, power, gearPower);
                    GARVATRO.DataModel.RemoteControl.Instance.SendStatus();
                }

            }
        }

        public void DownloadRLV()
        {
            // Runs only with a download item set. RLVDownloader.DownloadRLV must return true, and
            // the services must accept the download for the item's ID, before a destination is
            // chosen.
            if (GARVATROModel.Instance.DataModel.RLVDownloadItem != null)
            {
                if (RLVDownloader.DownloadRLV(GARVATROModel.Instance.DataModel.RLVDownloadItem))
                {
                    if (GARVATRODataModel.Instance.Services.DownloadRLV(GARVATROModel.Instance.DataModel.RLVDownloadItem.ID))
                    {
                        string dir = "";
                        // The destination is the Video folder under ConfigFolder, created if
                        // missing, or else the user-selected folder. A failure to create the
                        // folder shows its message and stops; with neither choice, dir stays empty
                        // and no task is added.
                        if (GARVATROModel.Instance.RLVDownloaderControl.Model.GARVATRODefaultFolder)
                        {
                            dir = GARVATROModel.Instance.DataModel.ConfigFolder + "Video\\";
                            if (!System.IO.Directory.Exists(dir))
                            {
                                try
                                {
                                    System.IO.Directory.CreateDirectory(dir);
                                }
                                catch (Exception exc)
                                {
                                    MessageBoxControl.ShowError(exc.Message);
                                    return;
                                }
                            }
                        }
                        else if (GARVATROModel.Instance.RLVDownloaderControl.Model.UserFolder && GARVATROModel.Instance.RLVDownloaderControl.Model.SelectedUserFolder != null)
                        {
                            dir = GARVATROModel.Instance.RLVDownloaderControl.Model.SelectedUserFolder.Path;
                        }
                        if (dir != "")
                        {
                            // The video file name is appended to the folder, and the download
                            // manager gets the item's GUID, its VideoFile, this path and the file
                            // size.
                            dir = System.IO.Path.Combine(dir, GARVATROModel.Instance.DataModel.RLVDownloadVideoFilename);
                            GARVATRO.DataModel.DownloadManager.Instance.AddTask(GARVATROModel.Instance.DataModel.RLVDownloadItem.GUID, GARVATROModel.Instance.DataModel.RLVDownloadItem.VideoFile, dir, (long)GARVATROModel.Instance.DataModel.RLVDownloadItem.FileSize);
                        }
                    }
                    else
                    {
                        // Shown when the services do not accept the download.
                        MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_RLVDownloadStartFailed"]);
                    }
                }
            }
        }

        /// <summary>
        /// Prompts for a software key until activation succeeds, and an empty key ends with false.
        /// The HWID goes to the service as UTF-8 bytes together with the key and application
        /// version; a returned 1 also fills expiration.
        /// </summary>
        public bool activateSoftware()
        {
            string key = "";
            int result = -12;
            try
            {
                do
                {
                    key = SerialInput.getSerial((string)Application.Current.Resources["License_EnterSoftwareKey2"]);
                    if (key != "")
                    {
                        DateTime expiration = DateTime.MinValue;
                        result = GARVATROModel.Instance.DataModel.Services.activateSoftware(System.Text.Encoding.UTF8.GetBytes(GARVATROModel.Instance.DataModel.LicenseConfiguration.HWID), key, GARVATROModel.Instance.AppVersion, ref expiration);
                        // On success the license configuration records the key and expiration and
                        // is saved. Bindings and license state are refreshed, the expiration
                        // warning is reset, and the expiration date is shown.
                        if (result == 1)
                        {
                            GARVATROModel.Instance.DataModel.LicenseConfiguration.SoftwareActive = true;
                            GARVATROModel.Instance.DataModel.LicenseConfiguration.SoftwareKey = key;
                            GARVATROModel.Instance.DataModel.LicenseConfiguration.SoftwareExpiration = expiration;
                            GARVATROModel.Instance.DataModel.LicenseConfiguration.save();
                            GARVATROModel.Instance.DataModel.updateLicenseBindings();
                            GARVATROModel.Instance.LicenseUpdated();
                            GARVATROModel.Instance.Configuration.VEExpireWarning = false;
                            MessageBoxControl.Show(String.Format((string)Application.Current.Resources["License_SoftwareActivated"], expiration.ToShortDateString()));
                        }
                        else
                        {
                            // -10 and -11 show the network error, -1 the server error and -2 the
                            // invalid-key error. Other codes show nothing, and every code other
                            // than 1 prompts again.
                            if (result == -10 || result == -11)
                            {
                                MessageBoxControl.ShowError((string)Application.Current.Resources["License_NetworkError"]);
                            }
                            else if (result == -1)
                            {
                                MessageBoxControl.ShowError((string)Application.Current.Resources["License_ServerError"]);
                            }
                            else if (result == -2)
                            {
                                MessageBoxControl.ShowError((string)Application.Current.Resources["License_InvalidError"]);
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                } while (result != 1);
            }
            catch (Exception)
            {
                // Any exception during activation shuts the application down unless shutdown has
                // already begun, and returns false.
                if (!System.Windows.Threading.Dispatcher.CurrentDispatcher.HasShutdownStarted)
                {
                    System.Windows.Application.Current.Shutdown();
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same key loop as activateSoftware for the map license, but an empty key simply leaves
        /// the loop, nothing is returned, and no exception handling surrounds the calls.
        /// </summary>
        public void activateBing()
        {
            string key = "";
            int result = -12;
            do
            {
                key = SerialInput.getSerial((string)Application.Current.Resources["License_EnterBingKey"]);
                if (key == "")
                {
                    break;
                }

                DateTime expiration = DateTime.MinValue;
                result = GARVATROModel.Instance.DataModel.Services.activateBing(System.Text.Encoding.UTF8.GetBytes(GARVATROModel.Instance.DataModel.LicenseConfiguration.HWID), key, GARVATROModel.Instance.AppVersion, ref expiration);
                if (result == 1)
                {
                    GARVATROModel.Instance.DataModel.LicenseConfiguration.BingActive = true;
                    GARVATROModel.Instance.DataModel.LicenseConfiguration.BingExpiration = expiration;
                    GARVATROModel.Instance.DataModel.LicenseConfiguration.BingKey = key;
                    GARVATROModel.Instance.DataModel.LicenseConfiguration.save();
                    GARVATROModel.Instance.DataModel.updateLicenseBindings();
                    GARVATROModel.Instance.LicenseUpdated();
                    GARVATROModel.Instance.Configuration.VEExpireWarning = false;
                    MessageBoxControl.Show(String.Format((string)Application.Current.Resources["License_BingActivated"], expiration.ToShortDateString()));
                }
                else
                {
                    // Same result code mapping as in activateSoftware.
                    if (result == -10 || result == -11)
                    {
                        MessageBoxControl.ShowError((string)Application.Current.Resources["License_NetworkError"]);
                    }
                    else if (result == -1)
                    {
                        MessageBoxControl.ShowError((string)Application.Current.Resources["License_ServerError"]);
                    }
                    else if (result == -2)
                    {
                        MessageBoxControl.ShowError((string)Application.Current.Resources["License_InvalidError"]);
                    }
                }
            } while (result != 1);
        }

        /// <summary>
        /// Works in two stages. If no demo is active, one is requested without a key, and any
        /// failure shuts the application down and returns false. Then an active demo past its
        /// expiration must be extended with a key, or false is returned.
        /// </summary>
        public bool activateDemo()
        {
            string key = "";
            int result = -12;
            try
            {
                if (!GARVATROModel.Instance.DataModel.LicenseConfiguration.DemoActive)
                {
                    DateTime expiration = DateTime.MinValue;
                    result = GARVATROModel.Instance.DataModel.Services.activateDemo(System.Text.Encoding.UTF8.GetBytes(GARVATROModel.Instance.DataModel.LicenseConfiguration.HWID), GARVATROModel.Instance.AppVersion, ref expiration);
                    if (result == 1)
                    {
                        GARVATROModel.Instance.DataModel.LicenseConfiguration.DemoActive = true;
                        // A first demo has no key, so DemoKey is stored empty.
                        GARVATROModel.Instance.DataModel.LicenseConfiguration.DemoKey = "";
                        GARVATROModel.Instance.DataModel.LicenseConfiguration.DemoExpiration = expiration;
                        GARVATROModel.Instance.DataModel.LicenseConfiguration.save();
                        GARVATROModel.Instance.DataModel.updateLicenseBindings();
                        GARVATROModel.Instance.LicenseUpdated();
                        MessageBoxControl.Show(String.Format((string)Application.Current.Resources["License_DemoActivated"], expiration.ToShortDateString()));
                    }
                    else
                    {
                        if (result == -10 || result == -11)
                        {
                            MessageBoxControl.ShowError((string)Application.Current.Resources["License_NetworkError"]);
                        }
                        else if (result == -1)
                        {
                            MessageBoxControl.ShowError((string)Application.Current.Resources["License_ServerError"]);
                        }
                        else if (result == -2)
                        {
                            MessageBoxControl.ShowError((string)Application.Current.Resources["License_InvalidError"]);
                        }
                        if (!System.Windows.Threading.Dispatcher.CurrentDispatcher.HasShutdownStarted)
                        {
                            System.Windows.Application.Current.Shutdown();
                        }
                        return false;
                    }
                }
                // An expired demo asks whether to enter an extension key; No returns false, and
                // Yes opens the key loop.
                if (GARVATROModel.Instance.DataModel.LicenseConfiguration.DemoActive && GARVATROModel.Instance.DataModel.DemoExpiration < DateTime.Now)
                {
                    GARVATROModel.Instance.MessageBox.setWithDoNotAskAgain(false);
                    GARVATROModel.Instance.MessageBox.setButtons(MessageBoxControl.MessageButtons.YesNo);
                    GARVATROModel.Instance.MessageBox.setMessage((string)Application.Current.Resources["Msg_NeedDemoLicense"]);
                    GARVATROModel.Instance.MessageBox.setMessageIcon(MessageBoxControl.MessageIcon.Error);
                    GARVATROModel.Instance.MessageBox.setLink((string)Application.Current.Resources["Msg_LinkDemoInfo"]);
                    if (GARVATROModel.Instance.MessageBox.ShowBox(true) == MessageBoxControl.MessageResult.Yes)
                    {
                        do
                        {
                            key = SerialInput.getSerial((string)Application.Current.Resources["License_DemoExtension"]);
                            if (key != "")
                            {
                                DateTime expiration = DateTime.MinValue;
                                result = GARVATROModel.Instance.DataModel.Services.extendDemo(System.Text.Encoding.UTF8.GetBytes(GARVATROModel.Instance.DataModel.LicenseConfiguration.HWID), key, GARVATROModel.Instance.AppVersion, ref expiration);
                                // An extension counts only if the service returns 1 and the new
                                // expiration lies in the future.
                                if (result == 1 && expiration > DateTime.Now)
                                {
                                    GARVATROModel.Instance.DataModel.LicenseConfiguration.DemoActive = true;
                                    GARVATROModel.Instance.DataModel.LicenseConfiguration.DemoKey = key;
                                    GARVATROModel.Instance.DataModel.LicenseConfiguration.DemoExpiration = expiration;
                                    GARVATROModel.Instance.DataModel.LicenseConfiguration.save();
                                    GARVATROModel.Instance.DataModel.updateLicenseBindings();
                                    GARVATROModel.Instance.LicenseUpdated();
                                    MessageBoxControl.Show(String.Format((string)Application.Current.Resources["License_DemoActivated"], expiration.ToShortDateString()));
                                }
                                else
                                {
                                    if (result == -10 || result == -11)
                                    {
                                        MessageBoxControl.ShowError((string)Application.Current.Resources["License_NetworkError"]);
                                    }
                                    else if (result == -1)
                                    {
                                        MessageBoxControl.ShowError((string)Application.Current.Resources["License_ServerError"]);
                                    }
                                    else if (result == -2)
                                    {
                                        MessageBoxControl.ShowError((string)Application.Current.Resources["License_InvalidError"]);
                                    }
                                    else if (result == 1)
                                    {
                                        // A success with a past expiration shows
                                        // License_DemoExpired and sets result to -100, which is
                                        // not 1, so the loop prompts again.
                                        MessageBoxControl.ShowError((string)Application.Current.Resources["License_DemoExpired"]);
                                        result = -100;
                                    }
                                }
                            }
                            else
                            {
                                // An empty extension key returns false, as answering No does.
                                return false;
                            }
                        } while (result != 1);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                // An exception in either stage shuts the application down unless shutdown has
                // already begun.
                if (!System.Windows.Threading.Dispatcher.CurrentDispatcher.HasShutdownStarted)
                {
                    System.Windows.Application.Current.Shutdown();
                }
                return false;
            }
            return true;
        }
    }
}
