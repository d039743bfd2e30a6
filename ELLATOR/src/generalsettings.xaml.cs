/*
 * Backs a settings page: loadFormData copies the shared Config singleton and related models into
 * the page's controls, the user edits them, and CloseControl either writes them back through
 * saveFormData after Apply or discards them. Pending changes to the admin password, the data
 * folder and the five hotkeys wait in fields until applied, while device, video folder, index,
 * cache and statistics actions take effect at once. initForm must run before each reuse of an
 * already loaded page; it logs the sync user out, and CloseControl logs it back in. A speech
 * synthesizer, when one can be created, lists voices and highlights the test text as it speaks,
 * and device list column widths are read at construction and saved at shutdown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Speech.Synthesis;
using System.Windows.Media;
using GARVATRO.DataModel;
using GARVATRO.Device;
using Infragistics.Controls.Editors;
using System.ComponentModel;
using GARVATRO.Controls;
using GARVATRO.CourseManager;
using static GARVATRO.Device.Common;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für GeneralSettings.xaml
    /// </summary>
    public partial class GeneralSettings : UserControl
    {
        /// <summary>
        /// Wrappers for the rows of lvDevices; rebuilt in place by fillDeviceList and also read by
        /// the clipboard export, so the list and the export always show the same snapshot.
        /// </summary>
        List<DeviceConfigItem> deviceList = new List<DeviceConfigItem>();
        /// <summary>
        /// Chooses what CloseControl does: true saves every control through saveFormData, false
        /// throws the edits away. Reset to false by initForm and set by the Apply and Abort buttons
        /// just before closing.
        /// </summary>
        bool Apply;
        /// <summary>
        /// Admin password picked in this session but not yet stored. Null means no change; an empty
        /// string is also a change and is passed on to setAdminPassword when applying.
        /// </summary>
        string changedAdminPassword;
        /// <summary>
        /// Data folder picked in this session; null means keep the stored folder. Cleared by
        /// loadFormData, so a folder picked and then aborted is not carried into the next session.
        /// </summary>
        string changedDataFolder;
        /// <summary>
        /// Null when the synthesizer could not be created; every voice feature checks for this
        /// before use, so the page still works without speech.
        /// </summary>
        SpeechSynthesizer speaker;

        /// <summary>
        /// Pending hotkeys, captured from the key text boxes as WPF keys and turned into virtual
        /// key codes only in saveFormData; they are loaded from Config in loadFormData.
        /// </summary>
        Key keyLeft;
        Key keyRight;
        Key keyUp;
        Key keyDown;
        Key keyFullscreen;

        /// <summary>
        /// Keyboard activation as it stood when the form was loaded. loadFormData switches
        /// activation off while the page is open, and CloseControl puts this value back when the
        /// user aborts.
        /// </summary>
        bool wasActivated;

        public GeneralSettings()
        {
            this.InitializeComponent();

            // Merging the application resources lets the lookups below and in loadFormData resolve
            // the localized monitor, voice and sync texts from this control's own resources.
            Resources.MergedDictionaries.Add(Application.Current.Resources);

            // Column order and widths are restored once per control instance; the matching save
            // runs only from Instance_OnShutDown.
            loadColumnWidths();
            GARVATROModel.Instance.OnShutDown += Instance_OnShutDown;
            // Creating a synthesizer or opening the default audio device can throw on machines
            // without speech support; the failure is only traced, and speaker stays null.
            try
            {
                speaker = new SpeechSynthesizer();
                speaker.SetOutputToDefaultAudioDevice();
                speaker.SpeakProgress += speaker_SpeakProgress;
                speaker.SpeakCompleted += speaker_SpeakCompleted;
            }
            catch (Exception err)
            {
                speaker = null;
                System.Diagnostics.Trace.WriteLine("GeneralSettings::ctor: SpeechSynthesizer: " + err.Message);
            }
            // The test sentence is looked up in the language of the currently configured voice.
            // When the voice table has no "SpeakTest" entry and returns an empty string, the text
            // box keeps whatever text the XAML gave it.
            String lang = GARVATROModel.Instance.DataModel.Voice.CurrentVoiceLang;
            if (GARVATROModel.Instance.DataModel.VoiceTable != null)
            {
                GARVATROModel.Instance.DataModel.VoiceTable.ActiveLanguage = lang;
                String testString = GARVATROModel.Instance.DataModel.VoiceTable.getMessageByKey("SpeakTest");
                if (testString != "")
                {
                    tbVoiceTest.Text = testString;
                }
            }
            else
            {
                tbVoiceTest.Text = "";
            }

            // Each key box records the key that was released into its field and then rewrites all
            // five boxes, so the box shows the key's name and not the character typed.
            this.tbLeftButton.KeyUp += tbLeftButton_KeyUp;
            this.tbRightButton.KeyUp += tbRightButton_KeyUp;
            this.tbDownButton.KeyUp += tbDownButton_KeyUp;
            this.tbUpButton.KeyUp += tbUpButton_KeyUp;
            this.tbFullscreenButton.KeyUp += tbFullscreenButton_KeyUp;

            // The index manager's Indexing flag decides whether the reindex and erase buttons may
            // be used; Instance_PropertyChanged turns them back on when indexing ends.
            Manager.Instance.PropertyChanged += Instance_PropertyChanged;
            this.btReindex.IsEnabled = !Manager.Instance.Indexing;
            this.btEraseOnlineCourses.IsEnabled = !Manager.Instance.Indexing;
        }

        /// <summary>
        /// Shows each pending hotkey by its enum name, for example Key.VolumeUp appears as
        /// "VolumeUp". Called after every key capture, after loading and after a reset.
        /// </summary>
        private void updateKeyTextboxes()
        {
            this.tbFullscreenButton.Text = this.keyFullscreen.ToString();
            this.tbUpButton.Text = this.keyUp.ToString();
            this.tbDownButton.Text = this.keyDown.ToString();
            this.tbRightButton.Text = this.keyRight.ToString();
            this.tbLeftButton.Text = this.keyLeft.ToString();
        }

        /// <summary>
        /// KeyUp rather than KeyDown is used, so the key stored is the one the user let go; for a
        /// chord such as Ctrl+A, whichever key comes up last wins.
        /// </summary>
        private void tbFullscreenButton_KeyUp(object sender, KeyEventArgs e)
        {
            this.keyFullscreen = e.Key;
            updateKeyTextboxes();
        }

        private void tbUpButton_KeyUp(object sender, KeyEventArgs e)
        {
            this.keyUp = e.Key;
            updateKeyTextboxes();
        }

        private void tbDownButton_KeyUp(object sender, KeyEventArgs e)
        {
            this.keyDown = e.Key;
            updateKeyTextboxes();
        }

        private void tbRightButton_KeyUp(object sender, KeyEventArgs e)
        {
            this.keyRight = e.Key;
            updateKeyTextboxes();
        }

        private void tbLeftButton_KeyUp(object sender, KeyEventArgs e)
        {
            this.keyLeft = e.Key;
            updateKeyTextboxes();
        }

        /// <summary>
        /// Column widths are saved only as the application shuts down, not when the page closes, so
        /// a session's widths survive a restart only through this handler.
        /// </summary>
        void Instance_OnShutDown(object sender, EventArgs e)
        {
            saveColumnWidths();
        }

        /// <summary>
        /// Clears the highlight left by speaker_SpeakProgress once the spoken text has finished.
        /// </summary>
        void speaker_SpeakCompleted(object sender, SpeakCompletedEventArgs e)
        {
            tbVoiceTest.Select(0, 0);
        }

        /// <summary>
        /// Highlights the part of the test text being spoken right now. The length check avoids an
        /// out-of-range selection when the user shortens the text during speech: position 6 with
        /// count 5 needs at least 11 characters.
        /// </summary>
        void speaker_SpeakProgress(object sender, SpeakProgressEventArgs e)
        {
            if (tbVoiceTest.Text.Length >= (e.CharacterPosition + e.CharacterCount))
            {
                tbVoiceTest.Focus();
                tbVoiceTest.Select(e.CharacterPosition, e.CharacterCount);
            }
        }

        /// <summary>
        /// Restores the device list columns from a stored string of "path=width" pairs joined by
        /// ';', such as "A=120;B=80". Each pair is matched to the column whose display binding path
        /// equals the name; only matched columns are kept, in stored order. Any parse or cast
        /// failure is traced, and the view keeps its columns as they were.
        /// </summary>
        void loadColumnWidths()
        {
            try
            {
                TableConfig? storedConfig = DataModel.Config.Instance.GetTableConfig("GeneralSettings");
                if (storedConfig.HasValue)
                {
                    TableConfig config = (TableConfig)storedConfig;
                    String[] column = config.Customization.Split(new char[] { ';' });
                    GridView view = (GridView)lvDevices.View;
                    List<GridViewColumn> columns = new List<GridViewColumn>();
                    foreach (String c in column)
                    {
                        String[] cInfo = c.Split(new char[] { '=' });
                        foreach (GridViewColumn column2 in view.Columns)
                        {
                            // Columns are identified by their DisplayMemberBinding path, so every
                            // column in lvDevices needs a Binding there for this lookup and for
                            // saveColumnWidths to work.
                            if ((((column2.DisplayMemberBinding as Binding).Path.Path == cInfo[0])))
                            {
                                column2.Width = Convert.ToDouble(cInfo[1]);
                                columns.Add(column2);
                            }
                        }
                    }
                    // The view is rebuilt from the matched list, which sets the column order to
                    // the stored order; a stored name that matches no column simply adds nothing.
                    view.Columns.Clear();
                    foreach (GridViewColumn GVC in columns)
                    {
                        view.Columns.Add(GVC);
                    }

                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GeneralSettings::loadColumnWidths: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the columns back in their current on-screen order as "path=width" pairs joined by
        /// ';', the format loadColumnWidths reads. Two columns bound to A and B at 120 and 80 give
        /// "A=120;B=80".
        /// </summary>
        void saveColumnWidths()
        {
            try
            {
                TableConfig config = new TableConfig();
                config.TableName = "GeneralSettings";
                GridView view = (GridView)lvDevices.View;
                String Customization = "";
                for (int i = 0; i < view.Columns.Count; i++)
                {
                    // A separator goes in before every pair except the first, so the string
                    // neither starts nor ends with ';'.
                    if (Customization != "") Customization += ";";
                    GridViewColumn column = view.Columns[i];
                    Customization += (column.DisplayMemberBinding as Binding).Path.Path;
                    Customization += "=" + column.Width.ToString();
                }
                config.Customization = Customization;
                DataModel.Config.Instance.SetTableConfig(config);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GeneralSettings::saveColumnWidths: " + ex.Message);
            }
        }


        /// <summary>
        /// Ends the session. With Apply set, all edits are stored; otherwise only the keyboard
        /// activation saved by loadFormData is put back, since loading turned it off. The sync user
        /// is then logged in again and the start menu is shown. Always returns true.
        /// </summary>
        public bool CloseControl()
        {
            if (Apply)
                saveFormData();
            else
                Config.Instance.Keyboard.Activate = wasActivated;

            GARVATROModel.Instance.DataModel.Services.loginSyncUser();
            GARVATROModel.Instance.Controller.ShowStartmenu();
            return true;
        }

        /// <summary>
        /// Prepares an already loaded page for another session. On the first showing IsLoaded is
        /// still false, and UserControl_Loaded does the loading instead; in that case the sync
        /// logout and the return to the devices tab do not happen here.
        /// </summary>
        public void initForm()
        {
            Apply = false;

            //Form already initialized?
            if (this.IsLoaded)
            {
                GARVATROModel.ShowWait(false);
                // The sync user is logged out while settings are edited; CloseControl logs it back
                // in on both apply and abort.
                GARVATROModel.Instance.DataModel.Services.logoutSyncUser();
                loadFormData();
                this.tcSettings.SelectedItem = tiDevices;
            }
        }

        /// <summary>
        /// Copies every control back into Config and the other models, then persists them. The
        /// casts of IsChecked to bool assume no check box is in the indeterminate state. Text
        /// fields that do not parse as integers leave their stored values unchanged.
        /// </summary>
        internal void saveFormData()
        {
            Config.Instance.ManageUserNeedsAdmin = (bool)this.cbCreateUserByManager.IsChecked;
            Config.Instance.ExitNeedsAdmin = (bool)this.cbExitByManager.IsChecked;
            Config.Instance.StudioModusNeedsAdmin = (bool)this.cbStudioModeByManager.IsChecked;
            Config.Instance.StudioSetCamToFirstUser = (bool)this.cbStudioSetCamToFirstUser.IsChecked;

            // Only a folder picked in this session overwrites the stored one; the video folder
            // list was already edited in place, so it is saved here either way.
            if (this.changedDataFolder != null)
                Config.Instance.GlobalDataFolder = this.changedDataFolder;
            // The video folder list was edited in place by the add and remove buttons, so it is
            // saved here whenever the page is applied.
            VideoConfig.saveConfig();

            Config.Instance.PasswordRequired = (bool)this.cbPasswordNeeded.IsChecked;

            // A minimum password length of "abc" fails TryParse and leaves the stored minimum as
            // it was; a value such as "-1" parses and is stored unchecked.
            int length;
            if (Int32.TryParse(this.tbMinPassword.Text, out length))
                Config.Instance.MinimumPassword = length;

            Config.Instance.AutoLogout = (bool)this.cbAutoLogout.IsChecked;

            int seconds;
            if (Int32.TryParse(this.tbAutoLogoutTime.Text, out seconds))
                Config.Instance.AutoLogoutTime = seconds;

            Config.Instance.ShowBuildings = (bool)this.cbBuildings.IsChecked;
            Config.Instance.ShowTrees = (bool)this.cbTrees.IsChecked;
            Config.Instance.UseAnisotropicFiltering = (bool)this.cbAnisotropeFilter.IsChecked;
            Config.Instance.ShowMiniMap = (bool)this.cbMiniMap.IsChecked;
            Config.Instance.EnableBingMaps2D = (bool)this.cbEnable2D.IsChecked;
            Config.Instance.EnableBingMaps3D = (bool)this.cbEnable3D.IsChecked;
            Config.Instance.ShowAtmosphere = (bool)this.cbAtmosphere.IsChecked;
            Config.Instance.ShowShadows = (bool)this.cbShadows.IsChecked;
            Config.Instance.ShowSigns = (bool)this.cbTourSigns.IsChecked;
            Config.Instance.ShowDriverNames = (bool)this.cbDriverNames.IsChecked;
            Config.Instance.ShowHeightProfile = (bool)this.cbHeightProfile.IsChecked;
            Config.Instance.ShowUserList = (bool)this.cbUserList.IsChecked;
            Config.Instance.ShowTrainingUserStatusInFullscreen = (bool)this.cbShowTrainingUserStatusInFullscreen.IsChecked;
            Config.Instance.ShowVideoOverMap = (bool)this.cbShowVideoOverMap.IsChecked;
            Config.Instance.ShowBingOverVideo = (bool)this.cbShowBingOverVideo.IsChecked;
            // Render quality is stored as the combo box index; loadFormData only restores it when
            // it lies between 0 and 4.
            Config.Instance.RenderQuality = this.cbRenderQuality.SelectedIndex;
            Config.Instance.AutoLogin = (bool)this.cbAutoLoginLastUser.IsChecked;
            Config.Instance.ShowARVideoContent = (bool)this.cbShowARVideoContent.IsChecked;
            Config.Instance.ShowARVideoContentOnlineRace = (bool)this.cbShowARVideoContentOnlineRace.IsChecked;
            Config.Instance.OnlineServerAddress = this.tbOnlineServer.Text.Trim();

            Config.Instance.FullScreenIndex = this.cbMonitor.SelectedIndex;
            // Each language item carries its language code in Tag, and this code is what gets
            // stored; loadFormData selects the item by the same Tag.
            Config.Instance.Language = (string)(this.cbLanguage.SelectedItem as ComboBoxItem).Tag;

            // An empty pending password, set by the reset button or chosen in the dialog, is
            // passed on as well; only null skips the call.
            if (this.changedAdminPassword != null)
                Config.Instance.setAdminPassword(changedAdminPassword);

            // The voice is stored by its synthesizer Id, the same value loadFormData compares with
            // when choosing the selected item.
            if (this.cbVoice.SelectedItem != null && this.cbVoice.SelectedItem is ComboBoxItem
                && (this.cbVoice.SelectedItem as ComboBoxItem).Tag is System.Speech.Synthesis.InstalledVoice)
                Config.Instance.Voice = ((this.cbVoice.SelectedItem as ComboBoxItem).Tag as InstalledVoice).VoiceInfo.Id;
            Config.Instance.SpeechActive = (bool)this.cbActivateSpeech.IsChecked;

            // Each of the three marker editors stores its own design through SaveUserDesign, next
            // to the flag that says whether a user design is used.
            Config.Instance.UserDesign = this.markerConfig.UseUserDesign;
            this.markerConfig.SaveUserDesign();
            Config.Instance.UserDesignTreadmill = this.markerConfigTreadmill.UseUserDesign;
            this.markerConfigTreadmill.SaveUserDesign();
            Config.Instance.UserDesignRower = this.markerConfigRower.UseUserDesign;
            this.markerConfigRower.SaveUserDesign();

            // Maps the font size combo box index to a scale factor: index 0 gives 1.0, 1 gives
            // 1.25, 2 gives 1.5 and 3 gives 2.0; any other index, such as -1 with nothing
            // selected, keeps 1.0. loadFormData maps the other way.
            double fontSizeFactor = 1.0;
            switch (this.cbFontSize.SelectedIndex)
            {
                case 0:
                    fontSizeFactor = 1.0;
                    break;
                case 1:
                    fontSizeFactor = 1.25;
                    break;
                case 2:
                    fontSizeFactor = 1.50;
                    break;
                case 3:
                    fontSizeFactor = 2.0;
                    break;
            }
            GARVATROModel.Instance.FontSizes.Factor = fontSizeFactor;

            // The fullscreen font size uses the same index-to-factor table as the normal font
            // size.
            fontSizeFactor = 1.0;
            switch (this.cbFullscreenFontSize.SelectedIndex)
            {
                case 0:
                    fontSizeFactor = 1.0;
                    break;
                case 1:
                    fontSizeFactor = 1.25;
                    break;
                case 2:
                    fontSizeFactor = 1.50;
                    break;
                case 3:
                    fontSizeFactor = 2.0;
                    break;
            }
            GARVATROModel.Instance.FontSizes.FullscreenFactor = fontSizeFactor;

            // Setting Activate here replaces the value kept in wasActivated, so after Apply the
            // check box, not the state before loading, decides activation.
            Config.Instance.Keyboard.Activate = this.cbActivateKeyboard.IsChecked.Value;
            Config.Instance.Keyboard.BlockGlobalUp = this.cbUpGlobal.IsChecked.Value;
            Config.Instance.Keyboard.BlockGlobalDown = this.cbDownGlobal.IsChecked.Value;
            Config.Instance.Keyboard.BlockGlobalLeft = this.cbLeftGlobal.IsChecked.Value;
            Config.Instance.Keyboard.BlockGlobalRight = this.cbRightGlobal.IsChecked.Value;
            Config.Instance.Keyboard.BlockGlobalFullscreen = this.cbFullscreenGlobal.IsChecked.Value;
            // The WPF keys are stored as Win32 virtual key codes, the form loadFormData reads back
            // with KeyFromVirtualKey.
            Config.Instance.Keyboard.KeyCodeUp = KeyInterop.VirtualKeyFromKey(this.keyUp);
            Config.Instance.Keyboard.KeyCodeDown = KeyInterop.VirtualKeyFromKey(this.keyDown);
            Config.Instance.Keyboard.KeyCodeLeft = KeyInterop.VirtualKeyFromKey(this.keyLeft);
            Config.Instance.Keyboard.KeyCodeRight = KeyInterop.VirtualKeyFromKey(this.keyRight);
            Config.Instance.Keyboard.KeyCodeFullscreen = KeyInterop.VirtualKeyFromKey(this.keyFullscreen);

            Config.Instance.SyncUserAccount = this.tbSyncUsername.Text.Trim();
            // The password box is filled with "---" when the form loads, so that exact text means
            // "unchanged" and the stored sync password is left alone.
            if (this.tbSyncPassword.Password != "---")
                Config.Instance.SetSyncPassword(this.tbSyncPassword.Password);

            // Config is written only after all of its properties have been set above; the panel
            // configuration is saved separately.
            Config.saveConfig();

            GARVATROModel.Instance.DataModel.PanelConfiguration.Save();

            // The voice model follows the newly stored voice Id, and the voice table switches to
            // that voice's language, undoing any language change made by cbVoice_SelectionChanged
            // while the page was open.
            GARVATROModel.Instance.DataModel.Voice.VoiceId = Config.Instance.Voice;
            if (GARVATROModel.Instance.DataModel.VoiceTable != null)
                GARVATROModel.Instance.DataModel.VoiceTable.ActiveLanguage = GARVATROModel.Instance.DataModel.Voice.CurrentVoiceLang;
        }

        /// <summary>
        /// Rebuilds the rows from the device factory's current devices. The list object stays the
        /// same, so Items.Refresh is needed for lvDevices to show the new contents.
        /// </summary>
        void fillDeviceList()
        {
            deviceList.Clear();
            foreach (DeviceBase dev in DeviceFactory.Instance.Devices)
            {
                deviceList.Add(new DeviceConfigItem(dev));
            }
            this.lvDevices.ItemsSource = deviceList;
            this.lvDevices.Items.Refresh();
        }

        /// <summary>
        /// Fills every control from the stored settings and resets the pending password and folder
        /// changes. It also switches hotkey handling off for as long as the page is open and
        /// records the previous state in wasActivated.
        /// </summary>
        internal void loadFormData()
        {
            this.changedDataFolder = null;
            this.changedAdminPassword = null;
            fillDeviceList();

            // The online server editor is shown only when the data model reports the event
            // version.
            this.eOnlineServer.Visibility = GARVATRODataModel.EventVersion ? Visibility.Visible : Visibility.Collapsed;

            this.cbCreateUserByManager.IsChecked = Config.Instance.ManageUserNeedsAdmin;
            this.cbExitByManager.IsChecked = Config.Instance.ExitNeedsAdmin;
            this.cbStudioModeByManager.IsChecked = Config.Instance.StudioModusNeedsAdmin;
            this.cbStudioSetCamToFirstUser.IsChecked = Config.Instance.StudioSetCamToFirstUser;

            this.lbDataFolder.Content = Config.Instance.GlobalDataFolder;

            // The list box is bound straight to VideoConfig's folder collection, so the add and
            // remove buttons change that collection before anything is applied.
            this.lbVideoFolders.ItemsSource = VideoConfig.Instance.Folders;
            this.lbVideoFolders.Items.Refresh();

            this.cbPasswordNeeded.IsChecked = Config.Instance.PasswordRequired;
            this.tbMinPassword.Text = Config.Instance.MinimumPassword.ToString();

            this.cbAutoLogout.IsChecked = Config.Instance.AutoLogout;
            this.tbAutoLogoutTime.Text = Config.Instance.AutoLogoutTime.ToString();

            this.cbEnable2D.IsChecked = Config.Instance.EnableBingMaps2D;
            this.cbEnable3D.IsChecked = Config.Instance.EnableBingMaps3D;
            // Render quality values outside 0 to 4 leave the combo box selection as it was.
            if (Config.Instance.RenderQuality >= 0 && Config.Instance.RenderQuality <= 4)
                this.cbRenderQuality.SelectedIndex = Config.Instance.RenderQuality;

            this.cbBuildings.IsChecked = Config.Instance.ShowBuildings;
            this.cbTrees.IsChecked = Config.Instance.ShowTrees;
            this.cbAnisotropeFilter.IsChecked = Config.Instance.UseAnisotropicFiltering;
            this.cbMiniMap.IsChecked = Config.Instance.ShowMiniMap;
            this.cbAtmosphere.IsChecked = Config.Instance.ShowAtmosphere;
            this.cbShadows.IsChecked = Config.Instance.ShowShadows;
            this.cbTourSigns.IsChecked = Config.Instance.ShowSigns;
            this.cbDriverNames.IsChecked = Config.Instance.ShowDriverNames;
            this.cbHeightProfile.IsChecked = Config.Instance.ShowHeightProfile;
            this.cbUserList.IsChecked = Config.Instance.ShowUserList;
            this.cbShowTrainingUserStatusInFullscreen.IsChecked = Config.Instance.ShowTrainingUserStatusInFullscreen;
            this.cbShowBingOverVideo.IsChecked = Config.Instance.ShowBingOverVideo;
            this.cbShowVideoOverMap.IsChecked = Config.Instance.ShowVideoOverMap;
            this.cbAutoLoginLastUser.IsChecked = Config.Instance.AutoLogin;
            this.cbShowARVideoContent.IsChecked = Config.Instance.ShowARVideoContent;
            this.cbShowARVideoContentOnlineRace.IsChecked = Config.Instance.ShowARVideoContentOnlineRace;
            this.tbOnlineServer.Text = Config.Instance.OnlineServerAddress;

            // Lists every attached screen in system order, with Tag set to its index. Non-primary
            // screens are numbered from 1 in that order: for screens [secondary, primary,
            // secondary] the labels use the secondary format with 1, then the primary text, then
            // the secondary format with 2, each followed by the device name in brackets.
            this.cbMonitor.Items.Clear();
            int secondaryScreen = 1;
            for (int i = 0; i < System.Windows.Forms.Screen.AllScreens.Length; i++)
            {
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.AllScreens[i];
                string display = "";

                if (screen.Primary)
                {
                    display = (string)Application.Current.Resources["Monitor_Primary"];
                }
                else
                {
                    display = string.Format((string)Application.Current.Resources["Monitor_Secondary"], secondaryScreen.ToString());
                    secondaryScreen++;
                }

                display = display + " (" + screen.DeviceName + ")";
                this.cbMonitor.Items.Add(new ComboBoxItem() { Content = display, Tag = i });
            }
            // A stored fullscreen index that no longer exists, for example 2 after a monitor has
            // been unplugged, leaves no monitor selected.
            if (Config.Instance.FullScreenIndex >= 0 && Config.Instance.FullScreenIndex < this.cbMonitor.Items.Count)
                this.cbMonitor.SelectedIndex = Config.Instance.FullScreenIndex;

            if (Config.Instance.hasAdminPassword())
                this.cbHasManagerPassword.IsChecked = true;
            else
                this.cbHasManagerPassword.IsChecked = false;

            // Voice items carry the InstalledVoice in Tag, which saveFormData, btVoiceTest_Click
            // and cbVoice_SelectionChanged all read. The label joins name, localized gender, age
            // and culture; a gender other than the three listed adds no gender text.
            this.cbVoice.Items.Clear();
            if (speaker != null)
            {
                foreach (InstalledVoice voice in speaker.GetInstalledVoices())
                {
                    string display = voice.VoiceInfo.Name + " (";
                    switch (voice.VoiceInfo.Gender)
                    {
                        case VoiceGender.Female:
                            display += (string)Application.Current.Resources["VoiceGender_female"];
                            break;
                        case VoiceGender.Male:
                            display += (string)Application.Current.Resources["VoiceGender_male"];
                            break;
                        case VoiceGender.Neutral:
                            display += (string)Application.Current.Resources["VoiceGender_neutral"];
                            break;
                    }
                    display += ", " + voice.VoiceInfo.Age.ToString() + ", " + voice.VoiceInfo.Culture.Name + ")";
                    ComboBoxItem item = new ComboBoxItem() { Content = display, Tag = voice };
                    this.cbVoice.Items.Add(item);
                    // Matching is by voice Id; when nothing matches, no voice is selected, and
                    // saveFormData then keeps the stored voice.
                    if (voice.VoiceInfo.Id == Config.Instance.Voice.ToString())
                        this.cbVoice.SelectedItem = item;

                }
            }
            // Selects the first language first, so that a stored language with no matching Tag in
            // the loop below still leaves a valid selection.
            this.cbLanguage.SelectedIndex = 0;
            if (DataModel.GARVATRODataModel.Instance.VoiceTable != null && speaker != null
                && this.cbVoice.SelectedItem != null && this.cbVoice.SelectedItem is ComboBoxItem
                && (this.cbVoice.SelectedItem as ComboBoxItem).Tag is InstalledVoice)
            {
                // The voice table language is the first two letters of the voice culture, so
                // "de-DE" gives "de". The test text follows the selected voice, not the configured
                // one.
                string defaultLang = ((this.cbVoice.SelectedItem as ComboBoxItem).Tag as InstalledVoice).VoiceInfo.Culture.Name.Substring(0, 2);
                GARVATROModel.Instance.DataModel.VoiceTable.ActiveLanguage = defaultLang;
                string testString = GARVATROModel.Instance.DataModel.VoiceTable.getMessageByKey("SpeakTest");
                if (testString != null)
                {
                    tbVoiceTest.Text = testString;
                }
            }

            this.cbActivateSpeech.IsChecked = Config.Instance.SpeechActive;

            foreach (ComboBoxItem item in this.cbLanguage.Items)
            {
                if ((string)item.Tag == Config.Instance.Language)
                {
                    this.cbLanguage.SelectedItem = item;
                    break;
                }
            }

            this.markerConfig.UseUserDesign = DataModel.Config.Instance.UserDesign;
            this.markerConfig.LoadUserDesign();
            this.markerConfigTreadmill.UseUserDesign = DataModel.Config.Instance.UserDesignTreadmill;
            this.markerConfigTreadmill.Subfolder = "Treadmill";
            this.markerConfigTreadmill.LoadUserDesign();
            this.markerConfigRower.UseUserDesign = DataModel.Config.Instance.UserDesignRower;
            this.markerConfigRower.Subfolder = "Rower";
            this.markerConfigRower.LoadUserDesign();

            // Maps the stored factor back to a combo box index through whole percent: 1.25 gives
            // 125 and index 1. A factor not in the table, such as 1.1, leaves the selection as it
            // was.
            int fontSize = (int)(Config.Instance.FontSizeFactor * 100);
            switch (fontSize)
            {
                case 100:
                    this.cbFontSize.SelectedIndex = 0;
                    break;
                case 125:
                    this.cbFontSize.SelectedIndex = 1;
                    break;
                case 150:
                    this.cbFontSize.SelectedIndex = 2;
                    break;
                case 200:
                    this.cbFontSize.SelectedIndex = 3;
                    break;
            }

            fontSize = (int)(Config.Instance.FullscreenFontSizeFactor * 100);
            switch (fontSize)
            {
                case 100:
                    this.cbFullscreenFontSize.SelectedIndex = 0;
                    break;
                case 125:
                    this.cbFullscreenFontSize.SelectedIndex = 1;
                    break;
                case 150:
                    this.cbFullscreenFontSize.SelectedIndex = 2;
                    break;
                case 200:
                    this.cbFullscreenFontSize.SelectedIndex = 3;
                    break;
            }

            this.keyUp = KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeUp);
            this.keyDown = KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeDown);
            this.keyLeft = KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeLeft);
            this.keyRight = KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeRight);
            this.keyFullscreen = KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeFullscreen);

            this.cbUpGlobal.IsChecked = Config.Instance.Keyboard.BlockGlobalUp;
            this.cbDownGlobal.IsChecked = Config.Instance.Keyboard.BlockGlobalDown;
            this.cbLeftGlobal.IsChecked = Config.Instance.Keyboard.BlockGlobalLeft;
            this.cbRightGlobal.IsChecked = Config.Instance.Keyboard.BlockGlobalRight;
            this.cbFullscreenGlobal.IsChecked = Config.Instance.Keyboard.BlockGlobalFullscreen;
            this.cbActivateKeyboard.IsChecked = Config.Instance.Keyboard.Activate;
            updateKeyTextboxes();

            // Hotkey handling is switched off while the page is open so that pressing keys to
            // capture them does not also trigger their actions; CloseControl restores or replaces
            // the flag.
            wasActivated = Config.Instance.Keyboard.Activate;
            Config.Instance.Keyboard.Activate = false;

            this.tbSyncUsername.Text = Config.Instance.SyncUserAccount;
            // The real sync password is never shown; "---" stands in and is checked by
            // saveFormData and btTestSyncUser_Click.
            this.tbSyncPassword.Password = "---";
            this.tbSyncResult.Text = "";
        }


        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            Apply = true;
            CloseControl();
        }

        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            Apply = false;
            CloseControl();
        }

        /// <summary>
        /// Runs on the first showing; later showings load through initForm, which checks IsLoaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            loadFormData();
        }

        /// <summary>
        /// Runs device detection and, only when a device was found, rebuilds both this list and the
        /// data model's device list. The error code and direction returned by detection are not
        /// used.
        /// </summary>
        private void btAddDevice_Click(object sender, RoutedEventArgs e)
        {
            int outerr = -1;
            PanelDirection dir = PanelDirection.LEFT;

            if (DeviceDetection.detectDevice(ref outerr, ref dir))
            {
                fillDeviceList();
                GARVATROModel.Instance.DataModel.UpdateDeviceList();
            }
        }

        /// <summary>
        /// Removes the selected device from the factory and drops its panel configuration entry by
        /// handle, then refreshes both lists; the panel configuration is written only when the page
        /// is applied.
        /// </summary>
        private void btDelDevice_Click(object sender, RoutedEventArgs e)
        {
            if (this.lvDevices.SelectedItem != null && this.lvDevices.SelectedItem is DeviceConfigItem)
            {
                DeviceBase dev = (this.lvDevices.SelectedItem as DeviceConfigItem).Device;
                DeviceFactory.Instance.removeDevice(dev.Handle);
                GARVATROModel.Instance.DataModel.PanelConfiguration.DeleteHandle(dev.Handle);
                fillDeviceList();
                GARVATROModel.Instance.DataModel.UpdateDeviceList();
            }
        }

        /// <summary>
        /// Speaks the test text asynchronously with the selected voice; progress and completion
        /// come back through the speaker handlers. Exceptions from selecting the voice or speaking
        /// are swallowed.
        /// </summary>
        private void btVoiceTest_Click(object sender, RoutedEventArgs e)
        {
            if (this.cbVoice.SelectedItem != null && this.cbVoice.SelectedItem is ComboBoxItem
                && (this.cbVoice.SelectedItem as ComboBoxItem).Tag is System.Speech.Synthesis.InstalledVoice)
            {
                if (speaker != null)
                {
                    try
                    {
                        speaker.SelectVoice(((this.cbVoice.SelectedItem as ComboBoxItem).Tag as InstalledVoice).VoiceInfo.Name);
                        speaker.SpeakAsync(this.tbVoiceTest.Text);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Stores the dialog result as the pending admin password and updates the check box. A null
        /// result keeps the previous pending value null, so the check box shows the stored state
        /// again; an empty string marks the password as removed.
        /// </summary>
        private void btChangeManagerPassword_Click(object sender, RoutedEventArgs e)
        {
            this.changedAdminPassword = Password.createPassword();

            if (this.changedAdminPassword == null)
            {
                this.cbHasManagerPassword.IsChecked = Config.Instance.hasAdminPassword();
                return;
            }

            if (this.changedAdminPassword != "")
            {
                this.cbHasManagerPassword.IsChecked = true;
            }
            else
            {
                this.cbHasManagerPassword.IsChecked = false;
            }
        }

        /// <summary>
        /// The dialog starts at the pending folder if there is one, otherwise at the stored folder.
        /// Cancelling changes nothing.
        /// </summary>
        private void btChangeDataFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.ShowNewFolderButton = true;
            fbd.Description = (string)Application.Current.Resources["DataFolderSelection"];
            if (this.changedDataFolder == null)
                fbd.SelectedPath = Config.Instance.GlobalDataFolder;
            else
                fbd.SelectedPath = this.changedDataFolder;

            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.changedDataFolder = fbd.SelectedPath;
                this.lbDataFolder.Content = this.changedDataFolder;
            }
        }

        private void miDeleteDevice_Click(object sender, RoutedEventArgs e)
        {
            if (this.lvDevices.SelectedItem != null && this.lvDevices.SelectedItem is DeviceConfigItem)
            {
                DeviceBase dev = (this.lvDevices.SelectedItem as DeviceConfigItem).Device;
                DeviceFactory.Instance.removeDevice(dev.Handle);
                GARVATROModel.Instance.DataModel.PanelConfiguration.DeleteHandle(dev.Handle);
                fillDeviceList();
                GARVATROModel.Instance.DataModel.UpdateDeviceList();
            }
        }

        /// <summary>
        /// Demo and ghost devices, and devices with no panel port and no gear panels, cannot be
        /// edited; these are the same rules lvDevices_SelectionChanged uses to enable the menu
        /// item.
        /// </summary>
        private void miEditDevice_Click(object sender, RoutedEventArgs e)
        {
            if (this.lvDevices.SelectedItem != null && this.lvDevices.SelectedItem is DeviceConfigItem)
            {
                DeviceBase dev = (this.lvDevices.SelectedItem as DeviceConfigItem).Device;
                if (dev.isDemoDevice() || dev.isGhostDevice())
                    return;
                if (dev.getPanelPort() <= 0 && !dev.HasGearPanels)
                    return;
                EditControlPanel.editDevicePanel(dev);
                lvDevices.Items.Refresh();
            }
        }

        /// <summary>
        /// Ignored until the page has loaded, because loadFormData sets the selection and fills the
        /// test text itself. Afterwards the test text and the voice table language follow the
        /// chosen voice's two-letter culture prefix.
        /// </summary>
        private void cbVoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;

            if (GARVATRODataModel.Instance.VoiceTable != null && speaker != null
                && this.cbVoice.SelectedItem != null && this.cbVoice.SelectedItem is ComboBoxItem
                && (this.cbVoice.SelectedItem as ComboBoxItem).Tag is System.Speech.Synthesis.InstalledVoice)
            {
                String lang = ((this.cbVoice.SelectedItem as ComboBoxItem).Tag as InstalledVoice).VoiceInfo.Culture.Name.Substring(0, 2);
                GARVATROModel.Instance.DataModel.VoiceTable.ActiveLanguage = lang;
                String languageString = GARVATROModel.Instance.DataModel.VoiceTable.getMessageByKey("SpeakTest");
                if (languageString != null)
                {
                    tbVoiceTest.Text = languageString;
                }
            }
        }

        /// <summary>
        /// Enables the edit menu item only for devices that miEditDevice_Click would accept. With
        /// nothing selected, the item keeps its previous state.
        /// </summary>
        private void lvDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lvDevices.SelectedItem != null && this.lvDevices.SelectedItem is DeviceConfigItem)
            {
                DeviceBase dev = (this.lvDevices.SelectedItem as DeviceConfigItem).Device;
                if (dev.isGhostDevice()|| dev.isDemoDevice() || (dev.getPanelPort() <= 0 && !dev.HasGearPanels))
                {
                    this.miEditDevice.IsEnabled = false;
                    return;
                }
                this.miEditDevice.IsEnabled = true;
            }
        }

        /// <summary>
        /// Background colour changes go to the shared colour model at once, with no Apply step and
        /// no undo on abort.
        /// </summary>
        private void cpBackground_SelectedColorChanged(object sender, SelectedColorChangedEventArgs e)
        {
            if (e.NewColor != null)
            {
                GARVATROModel.Instance.Colors.BackgroundColor = (Color)e.NewColor;
            }
        }

        /// <summary>
        /// Copies the selected device's fields as one ';'-separated line in the order name, type,
        /// device port, panel position, panel port, ID; with nothing selected, the clipboard is not
        /// touched.
        /// </summary>
        private void miCopyDeviceInfo_Click(object sender, RoutedEventArgs e)
        {
            string deviceInfo = "";

            if (this.lvDevices.SelectedItem != null && this.lvDevices.SelectedItem is DeviceConfigItem)
            {
                DeviceConfigItem deviceInfoItem = (this.lvDevices.SelectedItem as DeviceConfigItem);
                deviceInfo += deviceInfoItem.Name + ";"
                    + deviceInfoItem.TypeName + ";"
                    + deviceInfoItem.DevicePort + ";"
                    + deviceInfoItem.PanelPosition + ";"
                    + deviceInfoItem.PanelPort + ";"
                    + deviceInfoItem.IDInfo;

                Clipboard.SetText(deviceInfo);
            }
        }

        /// <summary>
        /// Opens the link with the shell and marks the event handled; failures to start the process
        /// are ignored.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception)
            {
            }
            e.Handled = true;
        }


        /// <summary>
        /// Builds a header row and one row per device, numbered from 1, with every text field in
        /// double quotes and CRLF line ends. Two devices give three lines, and the second device's
        /// row starts with "2;".
        /// </summary>
        private void btClipboard_Click(object sender, RoutedEventArgs e)
        {
            string deviceInfo = "Num;Name;Type;Device port;Panel position;Panel port;Device ID" + "\r\n";
            string row = "{0};\"{1}\";\"{2}\";\"{3}\";\"{4}\";\"{5}\";\"{6}\"" + "\r\n";
            for (int i = 0; i < deviceList.Count; i++)
            {
                DeviceConfigItem deviceInfoItem = (DeviceConfigItem)deviceList[i];
                deviceInfo += string.Format(row,
                    i + 1,
                    deviceInfoItem.Name,
                    deviceInfoItem.TypeName,
                    deviceInfoItem.DevicePort,
                    deviceInfoItem.PanelPosition,
                    deviceInfoItem.PanelPort,
                    deviceInfoItem.IDInfo);
            }
            Clipboard.SetText(deviceInfo);
        }

        /// <summary>
        /// Puts the controls back to fixed defaults without saving; nothing is stored until Apply.
        /// The data folder, video folders, voice and language are not touched, and the pending
        /// admin password becomes an empty string.
        /// </summary>
        private void btReset_Click(object sender, RoutedEventArgs e)
        {
            this.cbCreateUserByManager.IsChecked = false;
            this.cbExitByManager.IsChecked = false;
            this.cbStudioModeByManager.IsChecked = false;
            this.cbStudioSetCamToFirstUser.IsChecked = false;

            this.cbPasswordNeeded.IsChecked = false;
            this.tbMinPassword.Text = "6";

            this.cbAutoLogout.IsChecked = false;
            this.tbAutoLogoutTime.Text = "5";

            this.cbEnable2D.IsChecked = true;
            this.cbEnable3D.IsChecked = true;
            this.cbRenderQuality.SelectedIndex = 2;

            this.cbBuildings.IsChecked = true;
            this.cbTrees.IsChecked = false;
            this.cbAnisotropeFilter.IsChecked = true;
            this.cbMiniMap.IsChecked = true;
            this.cbAtmosphere.IsChecked = false;
            this.cbShadows.IsChecked = false;

            this.cbHeightProfile.IsChecked = true;
            this.cbUserList.IsChecked = true;
            this.cbShowTrainingUserStatusInFullscreen.IsChecked = true;

            this.cbShowBingOverVideo.IsChecked = false;
            this.cbShowVideoOverMap.IsChecked = false;

            this.cbAutoLoginLastUser.IsChecked = false;

            this.cbShowARVideoContent.IsChecked = true;
            this.cbShowARVideoContentOnlineRace.IsChecked = true;

            this.cbHasManagerPassword.IsChecked = false;
            this.changedAdminPassword = "";

            this.cbActivateSpeech.IsChecked = false;

            this.cbFontSize.SelectedIndex = 0;
            this.cbFullscreenFontSize.SelectedIndex = 0;

            this.cbActivateKeyboard.IsChecked = false;
            this.cbUpGlobal.IsChecked = true;
            this.cbDownGlobal.IsChecked = true;
            this.cbRightGlobal.IsChecked = true;
            this.cbLeftGlobal.IsChecked = true;
            this.cbFullscreenGlobal.IsChecked = true;
            // The default hotkeys are the media and volume keys; they are stored as virtual key
            // codes only when the page is applied.
            this.keyUp = System.Windows.Input.Key.VolumeUp;
            this.keyDown = System.Windows.Input.Key.VolumeDown;
            this.keyLeft = System.Windows.Input.Key.MediaPreviousTrack;
            this.keyRight = System.Windows.Input.Key.MediaNextTrack;
            this.keyFullscreen = System.Windows.Input.Key.MediaPlayPause;
            updateKeyTextboxes();
        }

        /// <summary>
        /// The empty string is a pending change that saveFormData writes as the global data folder,
        /// unlike null, which means no change.
        /// </summary>
        private void btResetDataFolder_Click(object sender, RoutedEventArgs e)
        {
            this.changedDataFolder = "";
            this.lbDataFolder.Content = "";
        }

        private void btRemoteApp_Click(object sender, RoutedEventArgs e)
        {
            KWTremote.show();
        }

        /// <summary>
        /// Asks for the sync account status with the typed user name and, when the password box
        /// still shows "---", the stored password. The wait indicator stays up until
        /// Sync_OnSyncStatus unsubscribes and hides it.
        /// </summary>
        private void btTestSyncUser_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.ShowWait(true);
            GARVATROModel.Instance.DataModel.Services.OnSyncStatus += Sync_OnSyncStatus;
            GARVATROModel.Instance.DataModel.Services.getSyncStatus(this.tbSyncUsername.Text, this.tbSyncPassword.Password == "---" ? Config.Instance.GetSyncPassword() : this.tbSyncPassword.Password);
        }

        /// <summary>
        /// Unsubscribes first so each test button press gets exactly one answer. A non-negative
        /// result shows used and total storage and the expiry date; -2 and -3 have their own
        /// messages, and any other negative value shows the common error.
        /// </summary>
        private void Sync_OnSyncStatus(int result, DateTime expire, long currentStorageSize, long storageSize)
        {
            GARVATROModel.Instance.DataModel.Services.OnSyncStatus -= Sync_OnSyncStatus;
            GARVATROModel.ShowWait(false);
            if (result >= 0)
            {
                this.tbSyncResult.Text = string.Format((string)Application.Current.Resources["Sync_ConfigStatus"],
                    PELLERIX.Common.Helper.formatBytes(currentStorageSize, 1),
                    PELLERIX.Common.Helper.formatBytes(storageSize, 1),
                    expire.ToString("yyyy-MM-dd"));
                return;
            }

            if (result == -2)
            {
                this.tbSyncResult.Text = (string)Application.Current.Resources["Sync_ConfigNoAccount"];
                return;
            }
            if (result == -3)
            {
                this.tbSyncResult.Text = (string)Application.Current.Resources["Sync_ConfigLoginError"];
                return;
            }
            this.tbSyncResult.Text = (string)Application.Current.Resources["Sync_ConfigCommonError"];
        }


        /// <summary>
        /// Disables both index buttons, clears the track index and, if that succeeds, reloads the
        /// course information; Instance_PropertyChanged turns the buttons back on when indexing
        /// ends.
        /// </summary>
        private void BtReindex_Click(object sender, RoutedEventArgs e)
        {
            if (!Manager.Instance.Indexing)
            {
                this.btReindex.IsEnabled = false;
                this.btEraseOnlineCourses.IsEnabled = false;
                if (Database.DB.Instance.clearTrackIndex())
                {
                    Manager.Instance.ReloadCourseInformations();
                }
            }
        }

        /// <summary>
        /// Only the change of Indexing to false is handled; the buttons are disabled by the click
        /// handlers themselves.
        /// </summary>
        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Indexing")
            {
                if (!Manager.Instance.Indexing)
                {
                    this.btReindex.IsEnabled = true;
                    this.btEraseOnlineCourses.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Runs on the calling thread, with the button disabled for the duration; statistics are
        /// recalculated only if clearing succeeded.
        /// </summary>
        private void BtRecreateTrainingStats_Click(object sender, RoutedEventArgs e)
        {
            this.btRecreateTrainingStats.IsEnabled = false;
            if(GARVATRO.Database.DB.Instance.clearTrainingStats())
                GARVATRO.Database.DB.Instance.calculateStatistics(true);
            this.btRecreateTrainingStats.IsEnabled = true;
        }

        /// <summary>
        /// Asks for confirmation, then deletes the online courses and rebuilds the track index the
        /// same way as BtReindex_Click.
        /// </summary>
        private void BtEraseOnlineCourses_Click(object sender, RoutedEventArgs e)
        {
            if (!Manager.Instance.Indexing)
            {
                if (Controls.MessageBoxControl.MessageResult.Yes == GARVATROModel.Instance.MessageBox.ShowBox(GARVATROModel.GetResource("Msg_EraseOnlineCoursesCaption"),
                    GARVATROModel.GetResource("Msg_EraseOnlineCourses"), MessageBoxControl.MessageIcon.Question, MessageBoxControl.MessageButtons.YesNo))
                {
                    this.btReindex.IsEnabled = false;
                    this.btEraseOnlineCourses.IsEnabled = false;
                    Manager.Instance.DeleteOnlineCourses();
                    if (Database.DB.Instance.clearTrackIndex())
                    {
                        Manager.Instance.ReloadCourseInformations();
                    }
                }
            }
        }

        private void BtEraseCache_Click(object sender, RoutedEventArgs e)
        {
            Database.MapDB.Instance.EraseCache();
        }

        /// <summary>
        /// The new folder goes straight into VideoConfig's list; it is saved to disk only when the
        /// page is applied.
        /// </summary>
        private void BtAddVideoFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.ShowNewFolderButton = true;
            fbd.Description = (string)Application.Current.Resources["VideoFolderSelection"];

            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                VideoConfig.Instance.Add(fbd.SelectedPath);
                this.lbVideoFolders.Items.Refresh();
            }
        }

        /// <summary>
        /// Removes the selected folder from the bound collection; it is written to disk only when
        /// the page is applied.
        /// </summary>
        private void BtRemoveVideoFolder_Click(object sender, RoutedEventArgs e)
        {
            if (this.lbVideoFolders.SelectedItem != null && this.lbVideoFolders.SelectedItem is VideoFolder)
            {
                VideoFolder selItem = (VideoFolder)this.lbVideoFolders.SelectedItem;
                VideoConfig.Instance.Folders.Remove(selItem);
                this.lbVideoFolders.Items.Refresh();
            }
        }
    }
}
