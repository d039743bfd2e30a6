/*
 * Modal form for creating a new user or editing an existing one. initNew or initEditForm fills the
 * controls, then showForm shows the control as a modal and blocks in a nested dispatcher frame
 * until Save, Cancel, Close or a key ends it. The bool result is true only when a save finished.
 * btSave_Click validates the inputs and copies the controls back to a User object, then either
 * creates that user in a group or updates it. Fields such as editMode, createdUser, newAvatar,
 * clearAvatar and cancel carry state between setup, the avatar, sync and theme handlers, and the
 * save.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GARVATRO.Database;
using GARVATRO.DataModel;
using GARVATRO.Controls;
using System.IO;
using System.Linq;

namespace GARVATRO
{
	/// <summary>
	/// Interaktionslogik für DBUserMask.xaml
	/// </summary>
	public partial class DBUserMask : UserControl
	{
        /// <summary>
        /// Holds the user being edited, or the new user once a create has run. It is null while a
        /// new user is being filled in, and getCreatedUser returns it.
        /// </summary>
        private User createdUser = null;
        private UserGroup _group = null;
        /// <summary>
        /// True after _initEditForm and false after initNew. It picks the caption and which branch
        /// of btSave_Click runs.
        /// </summary>
        private bool editMode = false;
        /// <summary>
        /// showForm returns its negation. It is set to true before the modal wait starts, so any
        /// exit other than a completed save reports a cancel.
        /// </summary>
        private bool cancel = false;
        /// <summary>
        /// Set by btPassword_Click. When true, the save applies the password field instead of
        /// prompting for a password.
        /// </summary>
        private bool gotNewPassword = false;
        /// <summary>
        /// The password chosen through btPassword_Click; it is applied to the user only on save.
        /// </summary>
        private string password;
        /// <summary>
        /// Full path of a newly chosen avatar file. It is read only on save and takes priority over
        /// the stored image bytes in the preview.
        /// </summary>
        private string newAvatar;
        /// <summary>
        /// Marks the stored avatar for removal; only the edit-mode save clears ImageData because of
        /// it.
        /// </summary>
        private bool clearAvatar = false;
        /// <summary>
        /// The nested frame that showForm pushes; setting its Continue to false ends the modal
        /// wait. It is null until showForm runs for the first time.
        /// </summary>
        private DispatcherFrame dispFrame = null;

        /// <summary>
        /// Template parts fetched in OnApplyTemplate. tbCaption can still be null when initNew or
        /// _initEditForm run, which is why both check it before use.
        /// </summary>
        private Button btClose2;
		private TextBlock tbCaption;
        private Border bCaptionBorder;
        /// <summary>
        /// Backing list for cbTheme, refilled in place by FillThemes.
        /// </summary>
        private List<GARVATROColorTheme> themes = new List<GARVATROColorTheme>();

        public DBUserMask()
		{
			this.InitializeComponent();
            // Merging the application resources lets lookups on this.Resources, such as
            // UserMask_Create, UserMask_Save and RootGroupName, find application-level keys.
            this.Resources.MergedDictionaries.Add(Application.Current.Resources);
        }

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The control template must provide PART_CloseButton, PART_Caption and
			// PART_CaptionBorder of these types; the casts throw if a part has another type.
			btClose2 = (Button) this.GetTemplateChild("PART_CloseButton");
			btClose2.Click += new RoutedEventHandler(this.BtClose_Click);

			tbCaption = (TextBlock) this.GetTemplateChild("PART_Caption");
			// The caption is also set here, because initNew or _initEditForm may have run before
			// the template was applied.
			tbCaption.Text = editMode ? GARVATROModel.GetResource("Caption_DBUserMark_Edit") : GARVATROModel.GetResource("Caption_DBUserMark_Create");
            bCaptionBorder = (Border)this.GetTemplateChild("PART_CaptionBorder");
        }

		private void BtClose_Click(object sender, RoutedEventArgs e)
		{
            cancel = true;
			// dispFrame is still null if Close is clicked before showForm has ever run.
			if (dispFrame != null)
				dispFrame.Continue = false;
        }

        private void FillThemes()
        {
            // Three built-in themes come first, then those read from the database. SelectTheme
            // looks themes up by ID, not by position.
            themes.Clear();
            themes.Add(GARVATROColorTheme.GetDefaultTheme());
            themes.Add(GARVATROColorTheme.GetPinkTheme());
            themes.Add(GARVATROColorTheme.GetRedTheme());
            foreach (var dbtheme in DB.Instance.getThemes(3))
            {
                themes.Add(GARVATROColorTheme.FromDBTheme(dbtheme));
            }

            // After the first call, ItemsSource is given the same list instance again, which on
            // its own does not make the ComboBox re-read the list; Items.Refresh forces the new
            // contents to show.
            cbTheme.ItemsSource = themes;
            cbTheme.Items.Refresh();
        }

        private void SelectTheme(long id)
        {
            // Linear search by ID; if no theme matches, the current selection stays as it was.
            // Setting SelectedItem raises CbTheme_SelectionChanged, which loads that theme at
            // once.
            foreach (var theme in themes)
            {
                if (theme.ID == id)
                {
                    cbTheme.SelectedItem = theme;
                    return;
                }
            }
        }

        /// <summary>
        /// Resets every control to its create-mode default and shows the form modally. It returns
        /// true only if the user saved, after which getCreatedUser returns the new user. A null
        /// group makes the save fall back to the root group.
        /// </summary>
        public bool initNew(UserGroup group)
		{
            FillThemes();

            gotNewPassword = false;
            editMode = false;
			createdUser = null;
            _group = group;
			lbAge.Content = "";
			lbBMI.Content = "";
            // 220 equals 220 − age with no age entered yet; dpBirthdate_SelectedDateChanged
            // replaces it.
            lbMaxPulseAge.Content = "220";
            cbMaxPulseAge.IsChecked = true;
            cbMaxPulseManuell.IsChecked = false;
            tbName.Text = "";
			tbFirstname.Text = "";
			tbStreet.Text = "";
			tbCity.Text = "";
			tbAlias.Text = "";
			tbHeight.Text = "";
			tbWeight.Text = "";
			dpBirthdate.SelectedDate = null;
			cbGender.SelectedIndex = 0;
			cbEnergyUnit.SelectedIndex = 0;
			cbRouteUnit.SelectedIndex = 0;
			cbMemorySlot.SelectedIndex = 0;
			cbSpeedUnit.SelectedIndex = 0;
            cbWeightReminder.SelectedIndex = 0;
			tbMaxPulse.Value = 170;
			cbFitnessLevel.SelectedIndex = 0;
			sbIdlePulse.Value = 60;
            // A limit slider at its Maximum, or a minimum slider at its Minimum, means no limit;
            // the save stores both cases as 0.
            sbLimitPulse.Value = sbLimitPulse.Maximum;
            sbMaxPower.Value = sbMaxPower.Maximum;
            sbPowerFactor.Value = 80;
            sbMinPower.Value = sbMinPower.Minimum;
            cbGearset.SelectedIndex = 0;
            cbOpMode.SelectedIndex = 0;
            cbUseAutomatic.IsChecked = false;
            sbAutoPower.Value = 100;
            sbMaxPowerCross.Value = sbMaxPowerCross.Maximum;
            sbPowerFactorCross.Value = 80;
            sbMinPowerCross.Value = sbMinPowerCross.Minimum;
            cbUseAutomaticCross.IsChecked = false;
            sbAutoPowerCross.Value = 100;
            cbPitch.IsChecked = false;
            sbMaxSpeed.Value = sbMaxSpeed.Maximum;
            // 25 is the FTP slider value that the save writes as 0.
            sbFTPCross.Value = 25;
            sbFTPErgo.Value = 25;
            sbFTPRower.Value = 25;
            cbSpeedUnitCross.SelectedIndex = 0;
            cbSpeedUnitRower.SelectedIndex = 0;
            cbSpeedUnitTreadmill.SelectedIndex = 0;
            // These are the lowest step values, which the save stores as -1; only larger values
            // are kept as entered.
            sbIncCrossPower.Value = 5;
            sbIncErgoPower.Value = 5;
            sbIncSpeed.Value = 0.1;

            tbPortalUsername.Text = "";
            tbPortalPassword.Password = "";
            newAvatar = null;
            clearAvatar = false;
            setAvatarImage();
            // Selects the theme with ID 0 if it exists, which also loads it.
            SelectTheme(0);

            // The sync controls are hidden for a user that does not exist yet.
            gridSync.Visibility = Visibility.Hidden;

            btSave.Content = (string)Resources["UserMask_Create"];
			if (tbCaption != null)
				tbCaption.Text = editMode ? GARVATROModel.GetResource("Caption_DBUserMark_Edit") : GARVATROModel.GetResource("Caption_DBUserMark_Create");
			return showForm();
		}

        /// <summary>
        /// Preview order is: a newly picked file first, then the stored image bytes unless
        /// clearAvatar is set, then the packaged default icon. Frames.Single throws unless the
        /// stored image decodes to exactly one frame. The pixels are copied into a frozen
        /// WriteableBitmap, so the MemoryStream can be disposed straight after.
        /// </summary>
        private void setAvatarImage()
        {
            if (!String.IsNullOrEmpty(newAvatar))
            {
                // An absolute URI is used because newAvatar holds the full path returned by the
                // open dialog.
                imAvatar.Source = new BitmapImage(new Uri(newAvatar, UriKind.Absolute));
            }
            else if (createdUser != null && createdUser.ImageData != null && !clearAvatar)
            {
                // Create source.
                var ms = new MemoryStream(createdUser.ImageData);
                var decoder = BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
                var wbitmap = new WriteableBitmap(decoder.Frames.Single());
                wbitmap.Freeze();
                ms.Dispose();
                imAvatar.Source = wbitmap;
            }
            else
                imAvatar.Source = new BitmapImage(new Uri("/GARVATRORes;component/res/Places-user-identity-icon_64.png", UriKind.Relative));
        }

		/// <summary>
		/// Fills the form from an existing user and shows the sync area unless the user is
		/// imported. It then blocks until the form closes and returns true only if the edits were
		/// saved into that same User object.
		/// </summary>
		public bool initEditForm(User user)
		{
            _initEditForm(user);

            if (user.IsImportedUser)
            {
                gridSync.Visibility = Visibility.Hidden;
            }
            else
            {
                gridSync.Visibility = Visibility.Visible;
            }
            
            return showForm();
		}

        /// <summary>
        /// Copies every setting of the user into the controls without showing the form. This lets
        /// btActivateSyncSelected_Click refill an open form after switching to another sync user.
        /// </summary>
        private void _initEditForm(User user)
        {
            FillThemes();

            gotNewPassword = false;
            editMode = true;
            createdUser = user;
            tbFirstname.Text = user.FirstName;
            tbName.Text = user.Name;
            tbStreet.Text = user.Street;
            tbCity.Text = user.City;
            tbAlias.Text = user.Alias;
            // Index 0 is male; every other gender value shows as index 1.
            cbGender.SelectedIndex = (user.Gender == GARVATRO.Database.Common.UserGender.male ? 0 : 1);
            tbWeight.Text = user.Weight.ToString();
            tbHeight.Text = user.Height.ToString();
            dpBirthdate.SelectedDate = user.Birthday;
            dpBirthdate.DisplayDate = user.Birthday;
            sbIdlePulse.Value = user.IdlePulse;
            cbFitnessLevel.SelectedIndex = (int)user.SportType;
            cbEnergyUnit.SelectedIndex = (user.EnergyUnit == GARVATRO.Database.Common.EnergyUnit.kJ ? 0 : 1);
            cbRouteUnit.SelectedIndex = (user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km ? 0 : 1);
            // Each speed list holds one pair of entries per unit: kmh at 0/1, minkm at 2/3 and rev
            // at 4/5, with the first of each pair for km and the second for miles. For example,
            // minkm with miles gives index 3. A unit not in the switch leaves the index unchanged.
            // The save reads each item's Tag rather than this index.
            switch (user.SpeedUnit)
            {
                case GARVATRO.Database.Common.SpeedUnit.kmh:
                    cbSpeedUnit.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 0 : 1);
                    break;
                case GARVATRO.Database.Common.SpeedUnit.minkm:
                    cbSpeedUnit.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 2 : 3);
                    break;
                case GARVATRO.Database.Common.SpeedUnit.rev:
                    cbSpeedUnit.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 4 : 5);
                    break;
            }

            // Same index mapping, and it also follows the general RouteUnit, not a per-device
            // route unit.
            switch (user.SpeedUnitTreadmill)
            {
                case GARVATRO.Database.Common.SpeedUnit.kmh:
                    cbSpeedUnitTreadmill.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 0 : 1);
                    break;
                case GARVATRO.Database.Common.SpeedUnit.minkm:
                    cbSpeedUnitTreadmill.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 2 : 3);
                    break;
                case GARVATRO.Database.Common.SpeedUnit.rev:
                    cbSpeedUnitTreadmill.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 4 : 5);
                    break;
            }

            switch (user.SpeedUnitRower)
            {
                case GARVATRO.Database.Common.SpeedUnit.kmh:
                    cbSpeedUnitRower.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 0 : 1);
                    break;
                case GARVATRO.Database.Common.SpeedUnit.minkm:
                    cbSpeedUnitRower.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 2 : 3);
                    break;
                case GARVATRO.Database.Common.SpeedUnit.rev:
                    cbSpeedUnitRower.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 4 : 5);
                    break;
            }

            switch (user.SpeedUnitCross)
            {
                case GARVATRO.Database.Common.SpeedUnit.kmh:
                    cbSpeedUnitCross.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 0 : 1);
                    break;
                case GARVATRO.Database.Common.SpeedUnit.minkm:
                    cbSpeedUnitCross.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 2 : 3);
                    break;
                case GARVATRO.Database.Common.SpeedUnit.rev:
                    cbSpeedUnitCross.SelectedIndex = ((user.RouteUnit == GARVATRO.Database.Common.RouteUnit.km) ? 4 : 5);
                    break;
            }

            cbMemorySlot.SelectedIndex = (int)user.MemorySlot;
            cbMaxPulseManuell.IsChecked = user.HasCustomMaxPulse;
            cbMaxPulseAge.IsChecked = !user.HasCustomMaxPulse;
            // Preset to 170, so a user without a custom maximum pulse sees the same default as a
            // new user.
            tbMaxPulse.Value = 170;
            if (user.HasCustomMaxPulse)
            {
                tbMaxPulse.Value = user.CustomMaxPulse;
            }
            // A stored 0 means no limit and is shown as the slider Maximum. The save maps Maximum
            // back to 0, so the value round-trips.
            sbLimitPulse.Value = (user.LimitPulse == 0 ? sbLimitPulse.Maximum : user.LimitPulse);
            sbMaxPower.Value = (user.LimitPower == 0 ? sbMaxPower.Maximum : user.LimitPower);
            sbPowerFactor.Value = user.PowerFactor;
            // The same round-trip applies to minimum limits, with 0 shown as the slider Minimum.
            sbMinPower.Value = (user.MinLimitPower == 0 ? sbMinPower.Minimum : user.MinLimitPower);
            // A negative gear set or operating mode falls back to the first item.
            cbGearset.SelectedIndex = ((int)user.GearSet) > -1 ? (int)user.GearSet : 0;
            cbOpMode.SelectedIndex = (user.LastOpMode >= 0) ? user.LastOpMode : 0;
            cbUseAutomatic.IsChecked = user.UseAutoGear;
            // A stored 0 for the auto-gear power shows as 100, the new-user default.
            sbAutoPower.Value= (user.MaxPowerAutoGear == 0 ? 100 : user.MaxPowerAutoGear);
            sbMaxPowerCross.Value = (user.LimitPowerCross == 0 ? sbMaxPowerCross.Maximum : user.LimitPowerCross);
            sbPowerFactorCross.Value = user.PowerFactorCross;
            sbMinPowerCross.Value = (user.MinLimitPowerCross == 0 ? sbMinPowerCross.Minimum : user.MinLimitPowerCross);
            cbUseAutomaticCross.IsChecked = user.UseAutoGearCross;
            sbAutoPowerCross.Value = (user.MaxAutoGearPowerCross == 0 ? 100 : user.MaxAutoGearPowerCross);
            cbPitch.IsChecked = user.EnableGradeFromPitchCross;
            sbMaxSpeed.Value = (user.LimitSpeed == 0 ? sbMaxSpeed.Maximum : user.LimitSpeed);
            // Stored values below 5 show as 5; the save writes -1 for 5 or less. For example, -1
            // shows as 5 and 8 shows as 8.
            sbIncErgoPower.Value = (user.IncreaseErgoPower < 5 ? 5 : user.IncreaseErgoPower);
            sbIncCrossPower.Value = (user.IncreaseCrossPower < 5 ? 5 : user.IncreaseCrossPower);
            // A negative stored speed step, such as the -1 the save writes, shows as 0.1; 0 passes
            // through unchanged.
            sbIncSpeed.Value = (user.IncreaseSpeed < 0.0 ? 0.1 : user.IncreaseSpeed);
            // Without a stored FTP value the slider shows 25, which the save turns back into 0.
            sbFTPCross.Value = user.HasFunctionalThresholdPowerCrossValue ? user.FunctionalThresholdPowerCross : 25;
            sbFTPErgo.Value = user.HasFunctionalThresholdPowerErgoValue ? user.FunctionalThresholdPowerErgo : 25;
            sbFTPRower.Value = user.HasFunctionalThresholdPowerRowerValue ? user.FunctionalThresholdPowerRower : 25;
            
            tbPortalUsername.Text = user.PortalUsername;
            // This is a local variable, separate from the password field, and it holds the portal
            // password. When PortalPassword2 is present it wins over the plain PortalPassword; it
            // is decrypted and its bytes are read as UTF-8.
            var password = user.PortalPassword;
            if(user.PortalPassword2 != null)
            {
                var decrypted = GARVATRODataModel.Platform.Decrypt(user.PortalPassword2);
                password = System.Text.Encoding.UTF8.GetString(decrypted, 0, decrypted.Length);
            }
            tbPortalPassword.Password = password;

            // Selects the item whose string Tag equals the stored reminder. Every Tag must parse
            // as an integer, or Convert.ToInt32 throws. With no match, the previous selection
            // stays.
            foreach (ComboBoxItem item in cbWeightReminder.Items)
            {
                if (Convert.ToInt32((string)item.Tag) == user.WeightInputReminder) { cbWeightReminder.SelectedItem = item; break; }
            }

            newAvatar = null;
            clearAvatar = false;
            setAvatarImage();
            SelectTheme(user.ThemeID);

            btSave.Content = (string)Resources["UserMask_Save"];
            if (tbCaption != null)
                tbCaption.Text = editMode ? GARVATROModel.GetResource("Caption_DBUserMark_Edit") : GARVATROModel.GetResource("Caption_DBUserMark_Create");

            // SyncManager works on this user until showForm sets CurrentUser back to null on
            // close.
            GARVATROModel.Instance.SyncManager.CurrentUser = user;
            // The radio buttons are reset to the new-user option on every fill.
            rbSyncNewUser.IsChecked = true;
            rbSyncExistingUser.IsChecked = false;
        }

        /// <summary>
        /// Registers the control as modal and focuses the general tab and the name box. It then
        /// runs a nested DispatcherFrame, so this call does not return while the UI keeps
        /// processing input. Save, Cancel or Close set Continue to false, after which the modal is
        /// removed and the sync user cleared.
        /// </summary>
        private bool showForm()
		{
            GARVATROModel.Instance.showModal(this);

			tabControl.SelectedItem = tiGeneral;

			tbName.Focus();
            
			// Only btSave_Click clears this flag, so a true result from showForm requires a
			// completed save.
			cancel = true;

            GARVATROModel.Instance.SyncManager.UpdateStatus();

			dispFrame = new DispatcherFrame();
			Dispatcher.PushFrame(dispFrame);

            GARVATROModel.Instance.removeModal(this);

            GARVATROModel.Instance.SyncManager.CurrentUser = null;

			return (!cancel);
		}

		/// <summary>
		/// Meaningful after showForm has returned true. After an edit, it returns the same object
		/// that was passed to initEditForm.
		/// </summary>
		public User getCreatedUser()
		{
			return createdUser;
		}

		/// <summary>
		/// Also called by UserControl_PreviewKeyDown for Enter. Name, first name, weight, height
		/// and birthdate are required; if any is missing, the fill-in message is shown. Edit mode
		/// writes into createdUser and calls update, while create mode builds a new User and calls
		/// create. An early return keeps the form open.
		/// </summary>
		private void btSave_Click(object sender, RoutedEventArgs e)
		{
			// Cleared first, so a save that runs to completion makes showForm return true.
			cancel = false;

			// Any memory slot other than index 0 needs confirmation; answering No leaves
			// everything unchanged and the form open.
			if (cbMemorySlot.SelectedIndex != 0)
				if (MessageBoxControl.Show((string)Application.Current.Resources["Msg_MemorySlot"],
					MessageBoxControl.MessageIcon.Warning, MessageBoxControl.MessageButtons.YesNo, true) == MessageBoxControl.MessageResult.No)
					return;

			bool _error = false;
			// Only emptiness is checked here; whether weight and height parse is handled
			// separately in each branch.
			if (!tbName.Text.Equals("") && !tbFirstname.Text.Equals("") && !tbWeight.Text.Equals("") && !tbHeight.Text.Equals(""))
				if (dpBirthdate.SelectedDate != null)
				{
					if (editMode == true)
					{
						// A password picked with the password button wins. Otherwise, if passwords
						// are required and the user has none, a prompt asks for one now; a null
						// answer aborts the save.
						if (gotNewPassword)
						{
							createdUser.setPassword(password);
						}
						else if (Config.Instance.PasswordRequired && createdUser.emptyPassword())
						{
							string newPassword = Password.createPassword();
							if (newPassword != null)
							{
								createdUser.setPassword(newPassword);
							}
							else
							{
								return;
							}
						}

						createdUser.Name = tbName.Text;
						createdUser.FirstName = tbFirstname.Text;
						createdUser.Street = tbStreet.Text;
						createdUser.City = tbCity.Text;
						createdUser.Alias = tbAlias.Text;
						createdUser.Gender = (cbGender.SelectedIndex == 0 ? GARVATRO.Database.Common.UserGender.male : GARVATRO.Database.Common.UserGender.female);

						double newWeight = createdUser.Weight;
						// In edit mode an unparsable weight is ignored and the old weight is kept,
						// with no error shown. A changed weight is logged through addUserWeight
						// before Weight is set: 80 → 82 adds an entry for 82, while an unchanged
						// 80 adds none.
						if (double.TryParse(tbWeight.Text, out newWeight))
						{
							// Gewicht gegbenenfalls abspeichern
							if (newWeight != createdUser.Weight)
							{
								createdUser.addUserWeight(newWeight);
							}

							createdUser.Weight = newWeight;
						}

						double newHeight = createdUser.Height;
						// An unparsable height also keeps the old value.
						if (double.TryParse(tbHeight.Text, out newHeight))
						{
							createdUser.Height = newHeight;
						}

						createdUser.Birthday = dpBirthdate.SelectedDate.Value;
						createdUser.RouteUnit = (cbRouteUnit.SelectedIndex == 0 ? GARVATRO.Database.Common.RouteUnit.km : GARVATRO.Database.Common.RouteUnit.mile);

                        // Ergometer
						createdUser.SpeedUnit = (GARVATRO.Database.Common.SpeedUnit) Convert.ToInt32((cbSpeedUnit.SelectedItem as ComboBoxItem).Tag);

                        // Törntrainer
                        createdUser.SpeedUnitCross = (GARVATRO.Database.Common.SpeedUnit)Convert.ToInt32((cbSpeedUnitCross.SelectedItem as ComboBoxItem).Tag);

                        // Laufband
                        createdUser.SpeedUnitTreadmill = (GARVATRO.Database.Common.SpeedUnit)Convert.ToInt32((cbSpeedUnitTreadmill.SelectedItem as ComboBoxItem).Tag);

                        // Rudergerät
                        createdUser.SpeedUnitRower = (GARVATRO.Database.Common.SpeedUnit)Convert.ToInt32((cbSpeedUnitRower.SelectedItem as ComboBoxItem).Tag);


                        createdUser.EnergyUnit = (cbEnergyUnit.SelectedIndex == 0 ? GARVATRO.Database.Common.EnergyUnit.kJ : GARVATRO.Database.Common.EnergyUnit.kCal);
						// Memory slot, sport type and gear set are stored as the raw combo index
						// cast to the enum, so each list's order must match its enum.
						createdUser.MemorySlot = (GARVATRO.Database.Common.MemorySlot) cbMemorySlot.SelectedIndex;
						createdUser.SportType = (GARVATRO.Database.Common.SportTypeEnum) cbFitnessLevel.SelectedIndex;
						createdUser.IdlePulse = (int) sbIdlePulse.Value;
                        // CustomMaxPulse of 0 means the age-based maximum is used; _initEditForm
                        // reads it back through HasCustomMaxPulse.
                        if (cbMaxPulseManuell.IsChecked.Value)
                        {
                            createdUser.CustomMaxPulse = (int)tbMaxPulse.Value;
                        }
                        else
                        {
                            createdUser.CustomMaxPulse = 0;
                        }
                        // A slider at Maximum, or at Minimum for the minimum limits, is stored as
                        // 0.
                        createdUser.LimitPulse = (int)(sbLimitPulse.Value == sbLimitPulse.Maximum ? 0 : sbLimitPulse.Value);
                        createdUser.LimitPower = (int)(sbMaxPower.Value == sbMaxPower.Maximum ? 0 : sbMaxPower.Value);
                        createdUser.PowerFactor = (int)sbPowerFactor.Value;
                        createdUser.MinLimitPower = (int)(sbMinPower.Value == sbMinPower.Minimum ? 0 : sbMinPower.Value);
                        createdUser.GearSet = (GARVATRO.Database.Common.GearSet) cbGearset.SelectedIndex;
                        createdUser.LastOpMode = cbOpMode.SelectedIndex;
                        createdUser.UseAutoGear = cbUseAutomatic.IsChecked.Value;
                        createdUser.MaxPowerAutoGear = (int)sbAutoPower.Value;
                        createdUser.LimitPowerCross = (int)(sbMaxPowerCross.Value == sbMaxPowerCross.Maximum ? 0 : sbMaxPowerCross.Value);
                        createdUser.PowerFactorCross = (int)sbPowerFactorCross.Value;
                        createdUser.MinLimitPowerCross = (int)(sbMinPowerCross.Value == sbMinPowerCross.Minimum ? 0 : sbMinPowerCross.Value);
                        createdUser.UseAutoGearCross = cbUseAutomaticCross.IsChecked.Value;
                        createdUser.MaxAutoGearPowerCross = (int)sbAutoPowerCross.Value;
                        createdUser.EnableGradeFromPitchCross = cbPitch.IsChecked.Value;
                        createdUser.LimitSpeed = (int)(sbMaxSpeed.Value == sbMaxSpeed.Maximum ? 0 : sbMaxSpeed.Value);
                        // Steps at their lowest value are stored as -1. For example, a power step
                        // of 5 becomes -1 and 6 stays 6; a speed step of 0.1 becomes -1 and 0.2
                        // stays 0.2.
                        createdUser.IncreaseErgoPower = (int)(sbIncErgoPower.Value > 5 ? sbIncErgoPower.Value : -1);
                        createdUser.IncreaseCrossPower = (int)(sbIncCrossPower.Value > 5 ? sbIncCrossPower.Value : -1);
                        createdUser.IncreaseSpeed = (sbIncSpeed.Value > 0.1 ? sbIncSpeed.Value : -1);
                        // An FTP of exactly 25 is stored as 0.
                        createdUser.FunctionalThresholdPowerCross = (int)(sbFTPCross.Value == 25 ? 0 : sbFTPCross.Value);
                        createdUser.FunctionalThresholdPowerErgo = (int) (sbFTPErgo.Value == 25 ? 0 : sbFTPErgo.Value);
                        createdUser.FunctionalThresholdPowerRower = (int)(sbFTPRower.Value == 25 ? 0 : sbFTPRower.Value);
                        
                        // The portal password is kept only in encrypted form, as UTF-8 bytes
                        // passed through the platform Encrypt; an empty box sets it to null.
                        if (!String.IsNullOrEmpty(tbPortalPassword.Password))
                            createdUser.PortalPassword2 = GARVATRODataModel.Platform.Encrypt(System.Text.Encoding.UTF8.GetBytes(tbPortalPassword.Password));
                        else
                            createdUser.PortalPassword2 = null;
                        createdUser.PortalUsername = tbPortalUsername.Text;

                        // If no reminder item is selected, 0 is stored.
                        int weightReminder = 0;
                        if (cbWeightReminder.SelectedItem != null)
                            weightReminder = Convert.ToInt32((string)(cbWeightReminder.SelectedItem as ComboBoxItem).Tag);
                        createdUser.WeightInputReminder = weightReminder;

                        // clearAvatar wins over a new file. With neither set, ImageData keeps the
                        // stored image. A new file is read again at this point, so it must still
                        // exist when saving.
                        if (clearAvatar)
                        {
                            createdUser.ImageData = null;
                        }
                        else if (!String.IsNullOrEmpty(newAvatar))
                        {
                            createdUser.ImageData = System.IO.File.ReadAllBytes(newAvatar);
                        }

                        // If no theme is selected, 0 is stored.
                        createdUser.ThemeID = 0;
                        var selectedTheme = (cbTheme.SelectedItem as GARVATROColorTheme);
                        if (selectedTheme != null)
                        {
                            createdUser.ThemeID = selectedTheme.ID;
                        }
                        // SyncVersion is reset to 0 on every edit save, before update writes the
                        // user.
                        createdUser.SyncVersion = 0;
                        createdUser.update();
					}
					else
					{
						// The object is written to the database only by create further down, after
						// weight and height have parsed.
						createdUser = new User();

						// Unlike edit mode, a required password is asked for whenever none was
						// picked, since a new user has none.
						if (gotNewPassword)
						{
							createdUser.setPassword(password);
						}
                        else if (Config.Instance.PasswordRequired)
                        {
                            string newPassword = Password.createPassword();
                            if (newPassword != null)
                            {
                                createdUser.setPassword(newPassword);
                            }
                            else
                            {
                                return;
                            }
                        }

                        createdUser.Name = tbName.Text;
						createdUser.FirstName = tbFirstname.Text;
						createdUser.Street = tbStreet.Text;
						createdUser.City = tbCity.Text;
						createdUser.Alias = tbAlias.Text;
						createdUser.Gender = (cbGender.SelectedIndex == 0 ? GARVATRO.Database.Common.UserGender.male : GARVATRO.Database.Common.UserGender.female);

						double newWeight = 0;
						// In create mode an unparsable weight or height is an error: nothing is
						// saved and the fill-in message appears.
						if (double.TryParse(tbWeight.Text, out newWeight))
						{
							createdUser.Weight = newWeight;
						}
						else { _error = true; }

						if (!_error)
						{
							double newHeight = 0;
							if (double.TryParse(tbHeight.Text, out newHeight))
							{
								createdUser.Height = newHeight;
							}
							else { _error = true; }

							if (!_error)
							{
								createdUser.Birthday = dpBirthdate.SelectedDate.Value;
								createdUser.RouteUnit = (cbRouteUnit.SelectedIndex == 0 ? GARVATRO.Database.Common.RouteUnit.km : GARVATRO.Database.Common.RouteUnit.mile);
								createdUser.SpeedUnit = (GARVATRO.Database.Common.SpeedUnit)Convert.ToInt32((cbSpeedUnit.SelectedItem as ComboBoxItem).Tag);
                                createdUser.SpeedUnitCross = (GARVATRO.Database.Common.SpeedUnit)Convert.ToInt32((cbSpeedUnitCross.SelectedItem as ComboBoxItem).Tag);
                                createdUser.SpeedUnitTreadmill = (GARVATRO.Database.Common.SpeedUnit)Convert.ToInt32((cbSpeedUnitTreadmill.SelectedItem as ComboBoxItem).Tag);
                                createdUser.SpeedUnitRower = (GARVATRO.Database.Common.SpeedUnit)Convert.ToInt32((cbSpeedUnitRower.SelectedItem as ComboBoxItem).Tag);
                                createdUser.EnergyUnit = (cbEnergyUnit.SelectedIndex == 0 ? GARVATRO.Database.Common.EnergyUnit.kJ : GARVATRO.Database.Common.EnergyUnit.kCal);
								createdUser.MemorySlot = (GARVATRO.Database.Common.MemorySlot) cbMemorySlot.SelectedIndex;
								createdUser.SportType = (GARVATRO.Database.Common.SportTypeEnum) cbFitnessLevel.SelectedIndex;
								createdUser.IdlePulse = (int) sbIdlePulse.Value;

                                if (cbMaxPulseManuell.IsChecked.Value)
                                {
                                    createdUser.CustomMaxPulse = (int)tbMaxPulse.Value;
                                }
                                else
                                {
                                    createdUser.CustomMaxPulse = 0;
                                }
                                createdUser.LimitPulse = (int)(sbLimitPulse.Value == sbLimitPulse.Maximum ? 0 : sbLimitPulse.Value);
                                createdUser.LimitPower = (int)(sbMaxPower.Value == sbMaxPower.Maximum ? 0 : sbMaxPower.Value);
                                createdUser.PowerFactor = (int)sbPowerFactor.Value;
                                createdUser.MinLimitPower = (int)(sbMinPower.Value == sbMinPower.Minimum ? 0 : sbMinPower.Value);
                                createdUser.GearSet = (GARVATRO.Database.Common.GearSet)cbGearset.SelectedIndex;
                                createdUser.LastOpMode = cbOpMode.SelectedIndex;
                                createdUser.UseAutoGear = cbUseAutomatic.IsChecked.Value;
                                createdUser.MaxPowerAutoGear = (int)sbAutoPower.Value;
                                createdUser.LimitPowerCross = (int)(sbMaxPowerCross.Value == sbMaxPowerCross.Maximum ? 0 : sbMaxPowerCross.Value);
                                createdUser.PowerFactorCross = (int)sbPowerFactorCross.Value;
                                createdUser.MinLimitPowerCross = (int)(sbMinPowerCross.Value == sbMinPowerCross.Minimum ? 0 : sbMinPowerCross.Value);
                                createdUser.UseAutoGearCross = cbUseAutomaticCross.IsChecked.Value;
                                createdUser.MaxAutoGearPowerCross = (int)sbAutoPowerCross.Value;
                                createdUser.EnableGradeFromPitchCross = cbPitch.IsChecked.Value;
                                createdUser.LimitSpeed = (int)(sbMaxSpeed.Value == sbMaxSpeed.Maximum ? 0 : sbMaxSpeed.Value);
                                createdUser.IncreaseErgoPower = (int)(sbIncErgoPower.Value > 5 ? sbIncErgoPower.Value : -1);
                                createdUser.IncreaseCrossPower = (int)(sbIncCrossPower.Value > 5 ? sbIncCrossPower.Value : -1);
                                createdUser.IncreaseSpeed = (sbIncSpeed.Value > 0.1 ? sbIncSpeed.Value : -1);
                                createdUser.FunctionalThresholdPowerCross = (int)(sbFTPCross.Value == 25 ? 0 : sbFTPCross.Value);
                                createdUser.FunctionalThresholdPowerErgo = (int)(sbFTPErgo.Value == 25 ? 0 : sbFTPErgo.Value);
                                createdUser.FunctionalThresholdPowerRower = (int)(sbFTPRower.Value == 25 ? 0 : sbFTPRower.Value);

                                if (!String.IsNullOrEmpty(tbPortalPassword.Password))
                                    createdUser.PortalPassword2 = GARVATRODataModel.Platform.Encrypt(System.Text.Encoding.UTF8.GetBytes(tbPortalPassword.Password));
                                else
                                    createdUser.PortalPassword2 = null;
                                createdUser.PortalUsername = tbPortalUsername.Text;

                                int weightReminder = 0;
                                if (cbWeightReminder.SelectedItem != null)
                                    weightReminder = Convert.ToInt32((string)(cbWeightReminder.SelectedItem as ComboBoxItem).Tag);
                                createdUser.WeightInputReminder = weightReminder;

                                // A new user gets an image only from a newly picked file;
                                // clearAvatar is not consulted.
                                createdUser.ImageData = null;
                                if (!String.IsNullOrEmpty(newAvatar))
                                {
                                    createdUser.ImageData = System.IO.File.ReadAllBytes(newAvatar);
                                }

                                createdUser.ThemeID = 0;
                                var selectedTheme = (cbTheme.SelectedItem as GARVATROColorTheme);
                                if (selectedTheme != null)
                                {
                                    createdUser.ThemeID = selectedTheme.ID;
                                }

                                // Without a group from initNew, the root group named by the
                                // RootGroupName resource is used and kept in _group.
                                if (_group == null)
                                    _group = DB.Instance.getRoot((string) Resources["RootGroupName"]);
								// create receives the user's own name. The first weight entry is
								// logged right after, so the weight history starts with the
								// entered value.
								createdUser.create(createdUser.Name, _group);
								createdUser.addUserWeight(createdUser.Weight);
                                // Refreshes the model's record of whether any users exist.
                                GARVATROModel.Instance.DataModel.updateHasUsers();
                            }
						}
					}

					// The modal wait ends only when no error occurred; cancel is already false, so
					// showForm returns true.
					if (!_error)
					{
						if (dispFrame != null)
							dispFrame.Continue = false;
					}
				}
				else
					_error = true;

			// Covers both missing required fields and, in create mode, an unparsable weight or
			// height.
			if (_error)
			{
                ControlsModel.Instance.MessageBoxControl.ShowBox((string)Resources["Msg_UserMask_Fill"],
                    MessageBoxControl.MessageIcon.Information, MessageBoxControl.MessageButtons.Ok, null, false, true);
                tbName.Focus();
			}
		}

		private void btCancel_Click(object sender, RoutedEventArgs e)
		{
			// Same effect as the close button: it marks the form as cancelled and ends the modal
			// wait.
			cancel = true;
			if (dispFrame != null)
				dispFrame.Continue = false;
		}

		private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// PreviewKeyDown sees keys before the focused child, so Escape cancels and Enter saves
			// from any field. Setting Handled stops the key from reaching that child.
			if (e.Key == Key.Escape)
			{
				btCancel_Click(sender, null);
                e.Handled = true;
            }
			else
			{
				if (e.Key == Key.Enter || e.Key == Key.Return)
				{
					btSave_Click(sender, null);
                    e.Handled = true;
                }
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			tbName.Focus();
		}

		private void tbWeight_TextChanged(object sender, TextChangedEventArgs e)
		{
			calculateBMI();
		}

		/// <summary>
		/// Computes BMI as kg / m², with height entered in cm: 80 kg and 180 cm give 80 / 1.8² ≈
		/// 24.7. Parsing follows the current culture. The result is clamped to 0–100, and empty,
		/// non-positive or unparsable input shows 0 with one decimal.
		/// </summary>
		private void calculateBMI()
		{
			double bmi = 0;
			if (!tbWeight.Text.Equals("") && !tbHeight.Text.Equals(""))
			{
				try
				{
					double weight = Convert.ToDouble(tbWeight.Text);
					double height = Convert.ToDouble(tbHeight.Text);

					if (weight > 0 && height > 0)
					{
						height = height / 100; // Height must be m

						bmi = weight / (height * height);
						if (bmi > 100)
							bmi = 100;
						if (bmi < 0)
							bmi = 0;
					}
				}
				catch (Exception)
				{
					// Wrong input
				}
			}
			lbBMI.Content = bmi.ToString("F1");
		}

		/// <summary>
		/// Age is the difference in years, minus one if this year's birthday is still ahead. For
		/// example, 40 gives a maximum pulse of 220 − 40 = 180. This reads DisplayDate, not
		/// SelectedDate. 29 February counts as 28 February in a non-leap year.
		/// </summary>
		private void dpBirthdate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
			// Any exception from the date arithmetic leaves the age and pulse labels as they were.
			try
			{
				int age = DateTime.Now.Year - dpBirthdate.DisplayDate.Year;
				DateTime bday = dpBirthdate.DisplayDate.Date.AddYears(age);
				if ((DateTime.Now - bday).TotalDays < 0)
					age--;
				int maxAgePulse = 220 - age;

                lbAge.Content = age.ToString();
                lbMaxPulseAge.Content = maxAgePulse.ToString();
            }
			catch (Exception)
			{
				// Wrong input
			}
		}

        /// <summary>
        /// Only stores the chosen password, which btSave_Click applies. A null result changes
        /// nothing.
        /// </summary>
        private void btPassword_Click(object sender, RoutedEventArgs e)
        {
            string newPassword = Password.createPassword();
            if (newPassword != null)
            {
                gotNewPassword = true;
                password = newPassword;
            }
        }

        /// <summary>
        /// Once the control is loaded, switching the route unit sets the general speed unit to the
        /// kmh entry of the matching pair: index 0 for km, 1 for miles. This drops a minkm or rev
        /// choice. The cross, rower and treadmill speed units are not changed.
        /// </summary>
        private void cbRouteUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored before Loaded, so setup code running on a control that is not yet loaded
            // keeps its own speed-unit choice. In _initEditForm the speed unit is set after the
            // route unit, so it wins either way.
            if (!this.IsLoaded) return;
            // Geschwindigkeitseinheit soll sich entsprechend der Streckeneinheit ändern, wenn diese geändert wird
            if (cbRouteUnit.SelectedIndex == 0)
                cbSpeedUnit.SelectedIndex = 0;
            else
                cbSpeedUnit.SelectedIndex = 1;
        }

        private void btTestLogin_Click(object sender, RoutedEventArgs e)
        {
            // Tests the credentials currently typed into the form, not the saved ones.
            if(GARVATROModel.Instance.DataModel.Services.tryLogin(tbPortalUsername.Text, tbPortalPassword.Password))
            {
                MessageBoxControl.Show((string)Application.Current.Resources["Msg_LoginSuccessful"]);
            }
            else
            {
                MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_LoginFailed"]);
            }
        }
        
		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			// A successful registration copies the new credentials into the form; they are stored
			// only when the user saves.
			if(RegisterUser.registerUser())
            {
				tbPortalUsername.Text = GARVATROModel.Instance.RegisterUserControl.Username;
				tbPortalPassword.Password = GARVATROModel.Instance.RegisterUserControl.Password;
            }
		}

        private void linkForgotPassword_Click(object sender, RoutedEventArgs e)
        {
            // Starts the portal password reset; the form fields are not touched.
            ForgotPassword.resetPassword();
        }

        /// <summary>
        /// Resets only the training and device settings, to the same defaults initNew uses. Names,
        /// body data, gender, idle pulse, fitness level, FTP values and the weight reminder stay as
        /// entered. SelectTheme(0) also loads that theme at once.
        /// </summary>
        private void btReset_Click(object sender, RoutedEventArgs e)
        {
            cbEnergyUnit.SelectedIndex = 0;
            cbRouteUnit.SelectedIndex = 0;
            cbMemorySlot.SelectedIndex = 0;
            cbSpeedUnit.SelectedIndex = 0;

            cbSpeedUnitCross.SelectedIndex = 0;
            cbSpeedUnitRower.SelectedIndex = 0;
            cbSpeedUnitTreadmill.SelectedIndex = 0;

            cbMaxPulseAge.IsChecked = true;
            cbMaxPulseManuell.IsChecked = false;
            tbMaxPulse.Value = 170;
            sbLimitPulse.Value = sbLimitPulse.Maximum;
            sbMaxPower.Value = sbMaxPower.Maximum;
            sbPowerFactor.Value = 80;
            sbMinPower.Value = sbMinPower.Minimum;
            cbGearset.SelectedIndex = 0;
            cbOpMode.SelectedIndex = 0;
            cbUseAutomatic.IsChecked = false;
            sbAutoPower.Value = 100;
            sbMaxPowerCross.Value = sbMaxPowerCross.Maximum;
            sbPowerFactorCross.Value = 80;
            sbMinPowerCross.Value = sbMinPowerCross.Minimum;
            cbUseAutomaticCross.IsChecked = false;
            sbAutoPowerCross.Value = 100;
            sbIncSpeed.Value = 0.1;
            sbIncCrossPower.Value = 5;
            sbIncErgoPower.Value = 5;

            cbPitch.IsChecked = false;

            SelectTheme(0);

            sbMaxSpeed.Value = sbMaxSpeed.Maximum;
        }

    }
}
