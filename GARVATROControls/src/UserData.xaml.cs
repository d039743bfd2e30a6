/*
 * Shows and edits one user profile on a form. `initForm` picks the profile from the current card
 * or stick data, sets which fields are visible and the upper limit of `nsMaxPower`, and copies the
 * stored values into the controls, scaling them for display. `saveData` reads the same profile
 * again and writes the controls back, reversing each scaling. `CloseControl` joins the two: the OK
 * and abort buttons call it with `internCall` set, and any other close asks the user first. The
 * slider and text handlers snap slider values to steps and refresh the BMI and the derived target
 * pulse values as the user types.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZendaNix.ErgoStick;
using Infragistics.Controls.Editors;

namespace GARVATRO.Controls {
    public partial class UserData : UserControl {

        #region Private Variables

        /// <summary>
        /// Guards `updatePulseView`: it stays false until the constructor has set its default
        /// selections, so change events raised while the form is being built do no pulse work.
        /// </summary>
        private Boolean canUpdate;
        /// <summary>
        /// True when `CloseControl` is reached through one of this form's own buttons, which skips
        /// the save prompt. `CloseControl` and `initForm` reset it to false.
        /// </summary>
        private Boolean internCall;
        /// <summary>
        /// Read only when `internCall` is true. The OK button sets it so that `CloseControl` saves.
        /// `initForm` clears it.
        /// </summary>
        private Boolean doSave;

        #endregion

        #region XAML Controls

        /*
         * 
         * User-Interface is defined in the accompeanied XAML file
         * 
         */

        #endregion

        #region Constructor

        public UserData() {
            InitializeComponent();

            // `this.Resources["..."]` in `CloseControl` looks only in this control's dictionary
            // and its merged dictionaries. Merging the application resources here lets that lookup
            // find the prompt text.
            this.Resources.MergedDictionaries.Add(Application.Current.Resources);
            
            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.VerticalAlignment = VerticalAlignment.Center;

            // Default selections for a new form. `initForm` overwrites most of them when a profile
            // is loaded.
            cbEnergyCalculation.SelectedIndex = 0;
            cbEnergyUnit.SelectedIndex = 0;
            cbGender.SelectedIndex = 0;
            cbMaxPulseAlarm.SelectedIndex = 1;
            cbTargetPulse.SelectedIndex = 1;
            cbTransmission.SelectedIndex = 1;
            // From here on, changes to the pulse inputs refresh the derived values, starting with
            // the initial refresh below.
            canUpdate = true;
            updatePulseView();
        }

        #endregion

        #region Show / Close

        public void ShowControl() {
            tbName.Focus();
        }

        public void FocusControl() {
            tbName.Focus();
        }

        /// <summary>
        /// Returns false only when the user cancels the prompt, which leaves the form open. Every
        /// other path clears `internCall` and runs `BackCommand`.
        /// </summary>
        public Boolean CloseControl() {

            // Wenn wir in einem Rekursiven Aufruf sind, Parameter auslesen
            if (internCall) {
                if (doSave)
                { // Beenden-Button wurde geklickt und Daten aendern
                    saveData();
                }
            }
            else { // Beenden wurde nicht durch Button geklickt

                // Reached when the close request came from outside this form. Yes saves and then
                // closes, No closes without saving, and Cancel aborts the close.
                MessageBoxControl.MessageResult btn = MessageBoxControl.Show(((string)this.Resources["Msg_EditUserData_SaveChanges"]),
                                                                                MessageBoxControl.MessageIcon.miQuestion,
                                                                                MessageBoxControl.MessageButtons.mbYesNoCancel,
                                                                                true);

                if (btn == MessageBoxControl.MessageResult.mrYes) {
                    saveData();
                }
                else if (btn==MessageBoxControl.MessageResult.mrCancel) {
                  // Cleared before returning, so a later close that does not come from a button
                  // prompts again.
                  internCall=false;
                  return false;
                }
            }
            internCall = false;

            // Leaves the form once any save has been done.
            ControlsModel.Instance.BackCommand.Execute(null);
            return true;
        }

        #endregion

        #region User Acces

        /// <summary>
        /// Prepares the form for the profile of the active data source. It must run before the form
        /// is shown, because it also resets the close flags and the first tab.
        /// </summary>
        public void initForm() {
            internCall = false;
            doSave = false;
            tabControl.SelectedIndex = 0;
            // Resets the power limit to 400 so that a limit taken from a previously shown device
            // does not carry over. The branches below may lower or raise it.
            nsMaxPower.MaxValue = 400;

            UserProfile userProfile = null;              
            // Stick data (first format): the limit comes from the device class of the device that
            // created the stick data. Every optional field is visible.
            if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStick) {
                StickData stickData = ControlsModel.Instance.CurrentStickData;

                if (stickData != null)
                    userProfile = stickData.getUserProfile();

                if (stickData != null) {
                    DeviceList.DeviceList dList = Device.DeviceFactory.DeviceList;
                    DeviceList.Device device = dList.getDeviceByRSID(stickData.getCreatorDeviceRSID());
                    // Only a device entry with `DeviceID` above -1 sets the limit; otherwise 400
                    // stays.
                    if (device.DeviceID > -1) {
                        DeviceList.DeviceClass deviceClass = dList.getClassByName(device.ClassName);
                        nsMaxPower.MaxValue = deviceClass.MaxValue;
                    }
                }
                
                lbFitnessLevel.Visibility = Visibility.Visible;
                cbFitnessLevel.Visibility = Visibility.Visible;
                lbIdlePulse.Visibility = Visibility.Visible;
                tbIdlePulse.Visibility = Visibility.Visible;
                lbInterval.Visibility = Visibility.Visible;
                cbRecordInterval.Visibility = Visibility.Visible;
                lbTransmission.Visibility = Visibility.Visible;
                cbTransmission.Visibility = Visibility.Visible;
                                         
            } else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2) {
                StickData stickData = ControlsModel.Instance.CurrentStickData;

                if (stickData != null)
                    userProfile = stickData.getUserProfileV2();

                nsMaxPower.MaxValue = 400;
                lbFitnessLevel.Visibility = Visibility.Visible;
                cbFitnessLevel.Visibility = Visibility.Visible;
                lbIdlePulse.Visibility = Visibility.Visible;
                tbIdlePulse.Visibility = Visibility.Visible;
                lbInterval.Visibility = Visibility.Hidden;
                cbRecordInterval.Visibility = Visibility.Hidden;
                lbTransmission.Visibility = Visibility.Hidden;
                cbTransmission.Visibility = Visibility.Hidden;
            }
            else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstCard) {
                CardData cardData = ControlsModel.Instance.CurrentCardData;

                if (cardData != null)
                    userProfile = cardData.ProfileData;

                lbFitnessLevel.Visibility = Visibility.Hidden;
                cbFitnessLevel.Visibility = Visibility.Hidden;
                lbIdlePulse.Visibility = Visibility.Hidden;
                tbIdlePulse.Visibility = Visibility.Hidden;
                lbInterval.Visibility = Visibility.Visible;
                cbRecordInterval.Visibility = Visibility.Visible;
                lbTransmission.Visibility = Visibility.Visible;
                cbTransmission.Visibility = Visibility.Visible;

                if (userProfile != null) {
                    DeviceList.DeviceList dList = Device.DeviceFactory.DeviceList;

                    foreach (string rsid in userProfile.Devices) {
                        DeviceList.Device device = dList.getDeviceByRSID(rsid);
                        if (device.DeviceID > -1) {
                            DeviceList.DeviceClass deviceClass = dList.getClassByName(device.ClassName);
                            nsMaxPower.MaxValue = deviceClass.MaxValue;
                            break;
                        }
                    }
                }
            }

            // With no profile, for example when no data of the active source type is loaded, the
            // controls keep their current values.
            if (userProfile != null) {
                // Maps the stored interval onto the six combo entries: 0 gives index 0, 1–3 gives
                // 1, 4–7 gives 2, 8–20 gives 3, 21–45 gives 4, and anything above 45 gives 5. For
                // example, 10 selects index 3. `saveData` writes back the selected item's `Tag`,
                // not the original number.
                if (userProfile.HistoryRecordInterval == 0) {
                    cbRecordInterval.SelectedIndex = 0;
                }
                else if (userProfile.HistoryRecordInterval <= 3) {
                    cbRecordInterval.SelectedIndex = 1;
                }
                else if (userProfile.HistoryRecordInterval <= 7) {
                    cbRecordInterval.SelectedIndex = 2;
                }
                else if (userProfile.HistoryRecordInterval <= 20) {
                    cbRecordInterval.SelectedIndex = 3;
                }
                else if (userProfile.HistoryRecordInterval <= 45) {
                    cbRecordInterval.SelectedIndex = 4;
                }
                else {
                    cbRecordInterval.SelectedIndex = 5;
                }
                
                tbName.Text = userProfile.Name;
                cbGender.SelectedIndex = userProfile.Sex;
                // A missing birthdate leaves the date picker as it was. `updatePulseView` reads
                // `DisplayDate`, so that date is also the one used for the age.
                if (userProfile.Birthdate.HasValue) {
                    dpBirthdate.DisplayDate = userProfile.Birthdate.Value;
                    dpBirthdate.SelectedDate = userProfile.Birthdate;
                }
                // Weight is stored as an integer scaled by 1000 and size by 100. For example,
                // 75500 shows as "75.5" and 18000 as "180". `saveData` multiplies back by the same
                // factors.
                tbWeight.Text = (userProfile.Weight / 1000.0d).ToString();
                tbHeight.Text = (userProfile.Size / 100.0d).ToString();

                cbFitnessLevel.SelectedIndex = userProfile.FitnessLevel;
                cbIdlePulseSet.IsChecked = false;
                // An idle pulse of 0 means "not set", which leaves the checkbox cleared and the
                // slider untouched.
                if (userProfile.IdlePulse > 0) {
                    cbIdlePulseSet.IsChecked = true;
                    nsIdlePulse.Value = userProfile.IdlePulse;
                }

                // Mobile profiles do not load their transmission value, so the combo keeps its
                // previous or default index.
                if (userProfile.DataSource != DataSourceEnum.Mobile) {
                    cbTransmission.SelectedIndex = userProfile.Transmission;
                }
                nsMaxPower.Value = userProfile.MaxPower;
                nsHRCStartPower.Value = userProfile.HrcPower;
                nsWarmUpPower.Value = userProfile.WarmUpPower;
                nsWarmUpTime.Value = userProfile.WarmUpTime;
                cbEnergyUnit.SelectedIndex = userProfile.UseCalories;

                cbEnergyCalculation.SelectedIndex = userProfile.EnergyDisplayMode;
                cbDistanceSet.IsChecked = false;
                // Distance is stored scaled by 1000 and shown with one decimal, so 12345 shows as
                // "12.3". Saving that back gives 12300, so precision below 100 is lost on a round
                // trip.
                if (userProfile.Distance > 0) {
                    cbDistanceSet.IsChecked = true;
                    tbDistance.Text = (userProfile.Distance / 1000.0d).ToString("F1");
                }
                cbEnergyUsageSet.IsChecked = false;
                if (userProfile.EnergyUsage > 0) {
                    cbEnergyUsageSet.IsChecked = true;
                    // Integer division, so 2500 shows as "2" and is saved back as 2000.
                    tbEnergyUsage.Text = (userProfile.EnergyUsage / 1000).ToString("D");
                }
                cbTrainTimeSet.IsChecked = false;
                if (userProfile.TrainTime > 0) {
                    cbTrainTimeSet.IsChecked = true;
                    // Train time is stored in seconds and shown in whole minutes: 1830 shows as
                    // "30" and is saved as 1800.
                    tbTrainTime.Text = (userProfile.TrainTime / 60).ToString("D");
                }
                cbMaxPulseSet.IsChecked = false;
                if (userProfile.MaxPulse > 0) {
                    cbMaxPulseSet.IsChecked = true;
                    nsMaxPulse.Value = userProfile.MaxPulse;
                }
                // Stored value 1 maps to combo index 0. Any other value maps to index 1.
                // `saveData` applies the inverse mapping.
                cbMaxPulseAlarm.SelectedIndex = userProfile.MaxPulseAlarm == 1 ? 0 : 1;
                cbTargetPulse.SelectedIndex = userProfile.PulseMonitoring == 1 ? 0 : 1;
                // Modes outside 0–3 leave the radio buttons as they were.
                switch (userProfile.TargetPulseMode) {
                case 0:
                    rbFAT.IsChecked = true; break;
                case 1:
                    rbFIT.IsChecked = true; break;
                case 2:
                    rbManPercent.IsChecked = true; break;
                case 3:
                    rbManPulse.IsChecked = true; break;
                }
                nsManPulse.Value = userProfile.TargetPulse;
                nsManPulsePercent.Value = userProfile.TargetPulseManPercent;
            }
        }

        /// <summary>
        /// Writes the controls back into the profile of the active data source, taken by the same
        /// lookup as in `initForm`, so it assumes that source has not changed since the form was
        /// filled.
        /// </summary>
        private void saveData() {
            UserProfile userProfile = null;

            if (ControlsModel.Instance.DataSourceType == DataSourceType.dstCard) {
                CardData cardData = ControlsModel.Instance.CurrentCardData;

                if (cardData != null)
                    userProfile = cardData.ProfileData;
            }
            else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStick) {
                StickData stickData = ControlsModel.Instance.CurrentStickData;

                if (stickData != null)
                    userProfile = stickData.getUserProfile();
            } else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2) {
                StickData stickData = ControlsModel.Instance.CurrentStickData;

                if (stickData != null)
                    userProfile = stickData.getUserProfileV2();
            }

            if (userProfile != null) {
                int val = 0;
                double dVal = 0.0;

                // The interval saved is the number in the selected item's `Tag`. This needs an
                // item to be selected and its tag to convert to an integer.
                userProfile.HistoryRecordInterval = Convert.ToInt32((cbRecordInterval.SelectedItem as ComboBoxItem).Tag);

                userProfile.Name = tbName.Text;
                userProfile.Sex = cbGender.SelectedIndex;
                userProfile.Birthdate = dpBirthdate.SelectedDate;
                // Text that does not parse as a double leaves the stored weight or size unchanged.
                // For example, "75.5" becomes 75500.
                if (double.TryParse(tbWeight.Text, out dVal)) {
                    userProfile.Weight = (int)(dVal * 1000);
                }
                if (double.TryParse(tbHeight.Text, out dVal)) {
                    userProfile.Size = (int)(dVal * 100);
                }

                userProfile.FitnessLevel = cbFitnessLevel.SelectedIndex;
                // Each optional value is reset to 0 first, so an unchecked box or unparsable text
                // stores "not set". This matches the "> 0" tests in `initForm`.
                userProfile.IdlePulse = 0;
                if (cbIdlePulseSet.IsChecked.Value) {
                    userProfile.IdlePulse = (int)nsIdlePulse.Value;
                }

                userProfile.Transmission = cbTransmission.SelectedIndex;
                userProfile.MaxPower = (int)nsMaxPower.Value;
                userProfile.HrcPower = (int)nsHRCStartPower.Value;
                userProfile.WarmUpPower = (int)nsWarmUpPower.Value;
                userProfile.WarmUpTime = (int)nsWarmUpTime.Value;
                userProfile.UseCalories = cbEnergyUnit.SelectedIndex;

                userProfile.EnergyDisplayMode = cbEnergyCalculation.SelectedIndex;
                userProfile.EnergyUsage = 0;
                if (cbEnergyUsageSet.IsChecked.Value && int.TryParse(tbEnergyUsage.Text, out val)) {
                    userProfile.EnergyUsage = val * 1000;
                }
                userProfile.TrainTime = 0;
                val = 0;
                if (cbTrainTimeSet.IsChecked.Value && int.TryParse(tbTrainTime.Text, out val)) {
                    userProfile.TrainTime = val * 60;
                }
                userProfile.Distance = 0;
                if (cbDistanceSet.IsChecked.Value && double.TryParse(tbDistance.Text, out dVal)) {
                    userProfile.Distance = (int)(dVal * 1000);
                }
                if (cbMaxPulseSet.IsChecked.Value)
                {
                    userProfile.MaxPulse = (int)nsMaxPulse.Value;
                }
                else
                {
                    userProfile.MaxPulse = 0;
                }
                // Inverse of the combo mapping in `initForm`: index 0 stores 1, anything else
                // stores 0.
                userProfile.MaxPulseAlarm = cbMaxPulseAlarm.SelectedIndex == 0 ? 1 : 0;
                userProfile.PulseMonitoring = cbTargetPulse.SelectedIndex == 0 ? 1 : 0;
                userProfile.TargetPulse = (int)nsManPulse.Value;
                userProfile.TargetPulseManPercent = (int)nsManPulsePercent.Value;
                // If no radio button is checked, the previous mode is kept.
                if (rbFAT.IsChecked.Value) {
                    userProfile.TargetPulseMode = 0;
                }
                else if (rbFIT.IsChecked.Value) {
                    userProfile.TargetPulseMode = 1;
                }
                else if (rbManPercent.IsChecked.Value) {
                    userProfile.TargetPulseMode = 2;
                }
                else if (rbManPulse.IsChecked.Value) {
                    userProfile.TargetPulseMode = 3;
                }

                // Only stick and mobile profiles are written to a file here. Other profiles are
                // changed in memory only.
                if (userProfile.DataSource == DataSourceEnum.Stick || userProfile.DataSource == DataSourceEnum.Mobile) {
                    userProfile.saveToFile();                
                }
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// OK button: requests a close that saves without prompting.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            internCall = true;
            doSave = true;
                
            CloseControl();
        }

        /// <summary>
        /// Snaps a slider to a multiple of its `SmallChange`, then clamps it to the slider's range.
        /// For example, with a value of 237 and a step of 5, 237 / 5 = 47 in integer division, and
        /// 47 × 5 = 235. `Convert.ToInt32` first rounds the double value to the nearest integer.
        /// </summary>
        private void correctValue(XamNumericSlider slider) {
            int value = Convert.ToInt32(slider.Value);
            int delta = (int)(slider.SmallChange);
            value = (value / delta) * delta;
            if (value > slider.MaxValue) {
                value = (int)slider.MaxValue;
            }
            if (value < slider.MinValue) {
                value = (int)slider.MinValue;
            }
            // Setting `Value` may raise the thumb-changed event again. The second pass finds an
            // already snapped value, so the value stays the same.
            slider.Value = value;
        }

        private void nsMaxPower_ThumbValueChanged(object sender, Infragistics.Controls.Editors.ThumbValueChangedEventArgs<double> e) {
            XamNumericSlider nsSlider = (XamNumericSlider)sender;
            correctValue(nsSlider);
        }
        
        /// <summary>
        /// Estimates the maximum pulse as 220 minus the age and shows it. A checked `cbMaxPulseSet`
        /// replaces that estimate with the slider value for the percentages below. For example, age
        /// 40 gives 180, so FAT shows 117 (65 %), FIT shows 135 (75 %), and a manual 80 % shows
        /// 144.
        /// </summary>
        private void updatePulseView() {
            if (!canUpdate) {
                return;
            }
            int maxPulse;
            // The age is first the difference in years. It drops by one if this year's anniversary
            // of `DisplayDate` is still ahead.
            int age = (DateTime.Now.Year - dpBirthdate.DisplayDate.Year);
            DateTime helpTime = dpBirthdate.DisplayDate.Date.AddYears(age);
            if ((DateTime.Now - helpTime).TotalDays < 0) {
                age--;
            }
            maxPulse = 220 - age;
            tbMaxPulse.Text = maxPulse.ToString();
            if (cbMaxPulseSet.IsChecked.Value) {
                maxPulse = (int)nsMaxPulse.Value;
            }
            // `F0` rounds to whole beats for display. Nothing computed here is stored in the
            // profile.
            tbFATPulse.Text = ((double)maxPulse * 0.65).ToString("F0");
            tbFITPulse.Text = ((double)maxPulse * 0.75).ToString("F0");
            tbManPulsePercentPulse.Text = ((double)maxPulse * ((double)nsManPulsePercent.Value/100)).ToString("F0");
        }


        private void cbMaxPulseSet_Checked(object sender, RoutedEventArgs e) {
            updatePulseView();
        }

        private void nsMaxPulse_ThumbValueChanged(object sender, Infragistics.Controls.Editors.ThumbValueChangedEventArgs<double> e) {
            XamNumericSlider nsSlider = (XamNumericSlider)sender;
            correctValue(nsSlider);
            updatePulseView();
        }

        private void nsManPulsePercent_ThumbValueChanged(object sender, Infragistics.Controls.Editors.ThumbValueChangedEventArgs<double> e) {
            XamNumericSlider nsSlider = (XamNumericSlider)sender;
            correctValue(nsSlider);
            updatePulseView();          
        }

        private void nsManPulse_ThumbValueChanged(object sender, Infragistics.Controls.Editors.ThumbValueChangedEventArgs<double> e) {
            XamNumericSlider nsSlider = (XamNumericSlider)sender;
            correctValue(nsSlider);
            updatePulseView();
        }
                
        private void dpBirthdate_SelectedDateChanged(object sender, SelectionChangedEventArgs e) {
            updatePulseView();
        }

        /// <summary>
        /// Combo index 0 turns target pulse monitoring on, which enables the mode choice. Each
        /// manual slider is enabled only while its own radio button is checked.
        /// </summary>
        private void cbTargetPulse_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            Boolean enabled = false;
            if (cbTargetPulse.SelectedIndex == 0) {
                enabled = true;
            }
            rbFAT.IsEnabled = enabled;
            rbFIT.IsEnabled = enabled;
            rbManPercent.IsEnabled = enabled;
            rbManPulse.IsEnabled = enabled;
            nsManPulse.IsEnabled = enabled;
            nsManPulsePercent.IsEnabled = enabled;
            if (enabled) {
                nsManPulse.IsEnabled = rbManPulse.IsChecked.Value;
                nsManPulsePercent.IsEnabled = rbManPercent.IsChecked.Value;
            }
        }

        /// <summary>
        /// Recomputes both manual sliders from the radio states. Each slider is enabled only if its
        /// radio button is checked and also enabled, so monitoring that has been switched off keeps
        /// them disabled.
        /// </summary>
        private void rbManPercent_Checked(object sender, RoutedEventArgs e) {
            nsManPulsePercent.IsEnabled = rbManPercent.IsChecked.Value && rbManPercent.IsEnabled;
            nsManPulse.IsEnabled = rbManPulse.IsChecked.Value && rbManPulse.IsEnabled;
        }

        /// <summary>
        /// Abort button: `doSave` is left as it is. After `initForm` it is false, so the form
        /// closes without saving and without prompting.
        /// </summary>
        private void btAbort_Click(object sender, RoutedEventArgs e) {
            internCall = true;
            CloseControl();
        }

        private void nsIdlePulse_ThumbValueChanged(object sender, Infragistics.Controls.Editors.ThumbValueChangedEventArgs<double> e) {
            XamNumericSlider nsSlider = (XamNumericSlider)sender;
            correctValue(nsSlider);
        }

        #endregion

        private void tbWeight_TextChanged(object sender, TextChangedEventArgs e) {
            calculateBMI();
        }

        private void tbHeight_TextChanged(object sender, TextChangedEventArgs e) {
            calculateBMI();
        }

        /// <summary>
        /// Computes BMI as weight / (height / 100)², treating the height text as a value to be
        /// divided by 100. For example, 75 and 180 give 75 / 3.24 ≈ 23.1. The result is clamped to
        /// the range 0–100.
        /// </summary>
        private void calculateBMI() {
            double result = 0.0d;
            if (tbWeight.Text != "" && tbHeight.Text != "") {
                try {
                    Double weight = Convert.ToDouble(tbWeight.Text);
                    Double height = Convert.ToDouble(tbHeight.Text);
                    if (weight > 0.0d && height > 0.0d) {
                        height = height / 100.0d;
                        result = weight / (height * height);
                        if (result > 100.0d) {
                            result = 100.0d;
                        }
                        if (result < 0.0d) {
                            result = 0.0d;
                        }
                    }
                }
                catch (Exception) {
                }
            }
            lbBMIValue.Content = result.ToString("F1");
        }

        
    /// <summary>
    /// Focuses the name box once the control is loaded, as `ShowControl` and `FocusControl` also
    /// do.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e) {
      tbName.Focus();
    }
    }
}
