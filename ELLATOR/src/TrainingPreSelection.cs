/*
 * Shows a modal dialog where the settings for one training session are edited, backed by a
 * TrainingSettings object. showForm copies the object into the controls through loadContext, then
 * blocks in a nested dispatcher frame until OK, Cancel or the template close button ends it, and
 * writes the controls back through saveContext unless the dialog was cancelled. The form has two
 * modes picked by PulseControlling: a pulse-controlling tab with device start and limit values, or
 * a pulse-monitoring tab with a max-pulse alarm and target-pulse display. The fields dataContext,
 * dispFrame, cancel and zoneConfigs carry state between showForm, the button handlers and the zone
 * editor.
 */
using GARVATRO.Database;
using GARVATRO.DataModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Diagnostics;

namespace GARVATRO
{
    public partial class TrainingPreSelection : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Settings being edited; set only while showForm runs and cleared before it returns.
        /// </summary>
        TrainingSettings dataContext;
        /// <summary>
        /// Working copy of the pulse zone list; zone edits reach dataContext only in saveContext,
        /// so a cancelled dialog leaves the stored zones as they were.
        /// </summary>
        List<ZoneConfig> zoneConfigs = new List<ZoneConfig>();
        /// <summary>
        /// Nested frame that keeps showForm blocked; stays null until showForm first runs, which is
        /// why every close handler checks it.
        /// </summary>
        DispatcherFrame dispFrame;
        /// <summary>
        /// Result flag read by showForm after the frame exits; true means the edits are discarded.
        /// </summary>
        bool cancel;
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public TrainingPreSelection()
        {
            InitializeComponent();
            // Adds the application's resources to this control's own dictionary, so resource
            // lookups from the control also find them.
            Resources.MergedDictionaries.Add(Application.Current.Resources);
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Template parts are optional, so each part is checked for null before it is used.
            this.btClose2 = (Button)base.GetTemplateChild("PART_CloseButton");
            if (this.btClose2 != null)
            {
                btClose2.Click += BtClose_Click;
            }
            this.tbCaption = (TextBlock)base.GetTemplateChild("PART_Caption");
            if (tbCaption != null)
            {
                tbCaption.Text = GARVATROModel.GetResource("Caption_TrainingPreSelection");
            }
            this.bCaptionBorder = (Border)base.GetTemplateChild("PART_CaptionBorder");

        }
        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            // The close button counts as cancel, so the settings are not saved.
            cancel = true;
            if (dispFrame != null)
            {
                dispFrame.Continue = false;
            }
        }
        public bool showForm(TrainingSettings context)
        {
            // Order matters: the controls are filled before showModal, while the control is not
            // yet loaded, so the ValueChanged handlers skip their work and loadContext fills the
            // derived fields itself.
            dataContext = context;
            loadContext();
            GARVATROModel.Instance.showModal(this, false);
            rbMaxPulseMonitoring.Focus();
            // DispatcherFrame(true) also exits when the dispatcher is shutting down; PushFrame
            // returns only when a button handler sets Continue to false.
            dispFrame = new DispatcherFrame(true);
            Dispatcher.PushFrame(dispFrame);
            // The modal is removed before saving, so the form closes even if saveContext throws.
            GARVATROModel.Instance.removeModal(this, false);

            if (!cancel)
            {
                saveContext();
            }
            dataContext = null;
            return !cancel; ;
        }

        private void loadContext()
        {
            // Pulse-controlling mode hides the monitoring tab, and shows only the start-value
            // grids that fit the current device type.
            if (dataContext.PulseControlling)
            {
                tiPulseControlling.Visibility = System.Windows.Visibility.Visible;
                tiPulseMonitoring.Visibility = System.Windows.Visibility.Collapsed;
                if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                {
                    if (GARVATROModel.Instance.DataModel.CurrentDevice.IsErgometer)
                    {
                        this.gridStartSpeed.Visibility = Visibility.Collapsed;
                        this.spMaxValues.Visibility = Visibility.Collapsed;
                        this.gridStartBrakelevel.Visibility = Visibility.Collapsed;
                        this.gridStartPower.Visibility = Visibility.Visible;
                        // Slider limits come from the device, so start values in the stored
                        // settings outside that range are clamped by the slider.
                        this.sbZPStartPower.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                        this.gridMinimumPower.Visibility = Visibility.Visible;
                    }
                    else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                    {
                        this.gridStartSpeed.Visibility = Visibility.Visible;
                        this.spMaxValues.Visibility = Visibility.Visible;
                        this.gridStartPower.Visibility = Visibility.Collapsed;
                        this.gridStartBrakelevel.Visibility = Visibility.Collapsed;
                        this.sbZPStartSpeed.Minimum = GARVATROModel.Instance.DataModel.CurrentDevice.MinValue;
                        this.sbZPMaxSpeed.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                        this.sbZPMaxPitch.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxInclination;
                        this.sbZPMaxPitch.Minimum = GARVATROModel.Instance.DataModel.CurrentDevice.MinInclination;
                        this.gridMinimumPower.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.gridStartSpeed.Visibility = Visibility.Collapsed;
                        this.spMaxValues.Visibility = Visibility.Collapsed;
                        this.gridStartPower.Visibility = Visibility.Collapsed;
                        this.gridMinimumPower.Visibility = Visibility.Collapsed;
                        this.gridStartBrakelevel.Visibility = Visibility.Visible;
                        this.sbZPStartBrakeLevel.Maximum = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                    }
                }
                else
                {
                    // Without a device, only the slider ranges are set to fixed fallback limits;
                    // no grid visibility is changed here.
                    this.sbZPStartPower.Maximum = 400;
                    this.sbZPStartSpeed.Minimum = (double)2;
                    this.sbZPMaxSpeed.Maximum = 20;
                    this.sbZPMaxPitch.Maximum = (double)15;
                    this.sbZPMaxPitch.Minimum = (double)1;
                    this.sbZPStartBrakeLevel.Maximum = 30;
                }

                tabControl.SelectedItem = tiPulseControlling;
                this.tbZPMaxPulseValue.Text = dataContext.MaxMaxPulse.ToString();
                // The FAT and FIT fields show 65 and 75 percent of the stored max pulse, rounded;
                // for example, 200 gives 130 and 150.
                double maxPulse = (double)dataContext.MaxMaxPulse;
                this.tbZPFAT.Text = (maxPulse * 0.65).ToString("F0");
                this.tbZPFIT.Text = (maxPulse * 0.75).ToString("F0");
                this.tbZPManualValue.Value = (double)65;
                // Set here directly because tbZPManualValue_ValueChanged ignores changes made
                // before the control is loaded.
                this.tbZPManual.Text = (maxPulse * 0.65).ToString("F0");
                this.tbZPManualPuseValue.Value = (double)dataContext.TargetPulseValue;
                tbZPManualPuseValue.Maximum = (double)maxPulse;
                this.rbZPManualPulse.IsChecked = true;

                this.sbZPStartPower.Value = (double)dataContext.StartPower;
                this.sbZPStartSpeed.Value = (double)dataContext.StartSpeed;
                this.sbZPStartBrakeLevel.Value = (double)dataContext.StartBrakeLevel;
                this.sbZPMaxPitch.Value = (double)dataContext.MaxPitch;
                this.sbZPMaxSpeed.Value = (double)dataContext.MaxSpeed;
                this.sbZPMinPower.Value = (double)dataContext.MinPower;
                this.cbStartWithLastValue.IsChecked = dataContext.StartWithLastValue;

                // If there is no selected course, both target-pulse panels keep their current
                // visibility.
                if (GARVATROModel.Instance.DataModel.SelectedCourse != null && GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj != null)
                {
                    if (GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj.FixTargetPulse)
                    {
                        this.spTargetPulseSettings.Visibility = Visibility.Visible;
                        this.lbPulsInProfile.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.spTargetPulseSettings.Visibility = Visibility.Collapsed;
                        this.lbPulsInProfile.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                tiPulseControlling.Visibility = System.Windows.Visibility.Collapsed;
                tiPulseMonitoring.Visibility = System.Windows.Visibility.Visible;
                // Both pulse sliders are capped at the global MaxMaxPulse from the application
                // settings, not at the value stored in this session.
                tbMaxPulseValue.Maximum = (double)GARVATROModel.Instance.DataModel.Settings.MaxMaxPulse;
                tbOnlyTargetPulse.Maximum = (double)GARVATROModel.Instance.DataModel.Settings.MaxMaxPulse;
                tabControl.SelectedItem = tiPulseMonitoring;
                rbMaxPulseMonitoring.IsChecked = dataContext.MaxPulseOn;
                tbMaxPulseValue.Value = (double)dataContext.MaxPulseValue;
                cbMaxPulseSound.IsChecked = dataContext.PlayMaxPulseSound;
                tbSoundFile.Text = dataContext.MaxPulseSoundFile;

                // Midpoint of the stored target range with integer division; for example, 120 and
                // 140 give 130, and 121 and 140 give 121 + 19/2 = 130.
                int val = dataContext.MinTargetPulse + (dataContext.MaxTargetPulse - dataContext.MinTargetPulse) / 2;
                if (dataContext.MaxPulseOn)
                {
                    cbTargetPulseArea.IsChecked = dataContext.ShowTargetPulseArea;
                    // The midpoint is expressed as a percent of the max pulse to pick a radio
                    // button; for example, 130 of 200 is 65, which selects FAT, and 150 of 200 is
                    // 75, which selects FIT.
                    int percent = (int)Math.Round(((double)val / (double)dataContext.MaxPulseValue) * 100.0);
                    if (percent == 65)
                    {
                        rbFAT.IsChecked = true;
                    }
                    else if (percent == 75)
                    {
                        rbFIT.IsChecked = true;
                    }
                    else
                    {
                        rbManual.IsChecked = true;
                    }
                    tbManualValue.Value = (double)percent;
                }
                else
                {
                    cbTargetPulseArea.IsChecked = false;
                    
                    // Without the max-pulse alarm, a stored target area maps to the target-only
                    // option, and the midpoint becomes its value.
                    rbOnlyTargetPulse.IsChecked = dataContext.ShowTargetPulseArea;
                    tbOnlyTargetPulse.Value = (double)val;
                    if (dataContext.ShowPulseZones)
                    {
                        rbPulseZones.IsChecked = true;
                    }
                    else if (!dataContext.ShowTargetPulseArea)
                    {
                        rbNone.IsChecked = true;
                    }
                    
               }
            }

            cbRecoveryAfterTraining.IsChecked = dataContext.RecoveryAfterTraining;
            zoneConfigs.Clear();
            // The zone list is copied entry by entry, so editing zoneConfigs does not change
            // dataContext.PulseZoneConfig until saveContext runs.
            foreach (ZoneConfig conf in dataContext.PulseZoneConfig)
            {
                zoneConfigs.Add(conf);
            }
            if (dataContext.TargetDistanceOn)
            {
                // Goals that are switched off are shown as empty fields; saveContext reads an
                // empty field as off.
                tbDistance.Text = dataContext.TargetDistance.ToString("F1");
            }
            else
            {
                tbDistance.Text = "";
            }
            if (dataContext.TargetDurationOn)
            {
                // Seconds are split into whole hours and leftover minutes; for example, 5400 gives
                // 1 and 30, and any leftover seconds are dropped.
                tbTimeHour.Text = (dataContext.TargetDuration / 3600).ToString();
                tbTimeMinute.Text = (dataContext.TargetDuration % 3600 / 60).ToString();
            }
            else
            {
                tbTimeMinute.Text = "";
                tbTimeHour.Text = "";
            }
            if (dataContext.TargetEnergyOn)
            {
                tbEnergy.Text = dataContext.TargetEnergy.ToString();
            }
            else
            {
                tbEnergy.Text = "";
            }
            cbWithRPM.IsChecked = dataContext.ShowTargetRPMArea;
            if (dataContext.ShowTargetRPMArea)
            {
                // With an RPM area, the slider shows its midpoint; saveContext rebuilds the area
                // as this value plus and minus 5.
                tbRPMTarget.Value = dataContext.MinTargetRPM + (dataContext.MaxTargetRPM - dataContext.MinTargetRPM) / 2;
            }
            else
            {
                tbRPMTarget.Value = 60;
            }
            tbCooldown.Value = (double)dataContext.CoolDownTarget;
            // Cool-down and RPM grids are shown only for an ergometer; without a device, their
            // visibility is not changed.
            if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
            {
                if (GARVATROModel.Instance.DataModel.CurrentDevice.IsErgometer)
                {
                    gridCoolDown.Visibility = Visibility.Visible;
                    gridRPMArea.Visibility = Visibility.Visible;
                }
                else
                {
                    gridCoolDown.Visibility = Visibility.Collapsed;
                    gridRPMArea.Visibility = Visibility.Collapsed;
                }
            }

            // Needed because the ValueChanged handlers that normally refresh these fields did
            // nothing while the control was unloaded.
            refreshPulseValues();
        }

        private void saveContext()
        {
            // Both display flags are cleared first, so only the branch chosen below can turn one
            // of them on.
            dataContext.ShowPulseZones = false;
            dataContext.ShowTargetPulseArea = false;
            if (dataContext.PulseControlling)
            {
                // IsChecked is a nullable bool, and .Value throws if it is null, so these
                // checkboxes and radio buttons must never be in the indeterminate state here.
                if (rbZPFAT.IsChecked.Value)
                {
                    // The FAT, FIT and manual fields hold "F0" formatted whole numbers, so
                    // Convert.ToInt32 can parse them.
                    dataContext.TargetPulseValue = Convert.ToInt32(tbZPFAT.Text);
                }
                else if (rbZPFIT.IsChecked.Value)
                {
                    dataContext.TargetPulseValue = Convert.ToInt32(tbZPFIT.Text);
                }
                else if (rbZPManual.IsChecked.Value)
                {
                    dataContext.TargetPulseValue = Convert.ToInt32(tbZPManual.Text);
                }
                else
                {
                    // When none of the three percentage buttons is checked, the absolute value
                    // from the pulse slider is used as the target.
                    dataContext.TargetPulseValue = (int)this.tbZPManualPuseValue.Value;
                }
                // In controlling mode the target area is always the target plus and minus 10; for
                // example, 130 gives 120 to 140. The max-pulse alarm is also forced on.
                dataContext.MinTargetPulse = dataContext.TargetPulseValue - 10;
                dataContext.MaxTargetPulse = dataContext.TargetPulseValue + 10;
                dataContext.ShowTargetPulseArea = true;
                dataContext.MaxPulseOn = true;

                dataContext.StartPower = (int)sbZPStartPower.Value;
                dataContext.StartSpeed = (double)sbZPStartSpeed.Value;
                dataContext.StartBrakeLevel = (int)sbZPStartBrakeLevel.Value;
                dataContext.MaxSpeed = (double)sbZPMaxSpeed.Value;
                dataContext.MaxPitch = (double)sbZPMaxPitch.Value;
                dataContext.MinPower = (int)sbZPMinPower.Value;
                dataContext.StartWithLastValue = cbStartWithLastValue.IsChecked.Value;
            }
            else
            {
                dataContext.MaxPulseOn = rbMaxPulseMonitoring.IsChecked.Value;
                dataContext.MaxPulseValue = (int)tbMaxPulseValue.Value;
                dataContext.PlayMaxPulseSound = cbMaxPulseSound.IsChecked.Value;
                dataContext.MaxPulseSoundFile = tbSoundFile.Text;
                // A target area from the FAT, FIT or manual field is used only when the max-pulse
                // alarm and the area checkbox are both checked; otherwise the buttons below are
                // tried in order.
                if (rbMaxPulseMonitoring.IsChecked.Value && cbTargetPulseArea.IsChecked.Value)
                {
                    dataContext.ShowTargetPulseArea = true;
                    int val = 0;
                    if (rbFAT.IsChecked.Value)
                    {
                        val = Convert.ToInt32(tbFAT.Text);
                    }
                    else if (rbFIT.IsChecked.Value)
                    {
                        val = Convert.ToInt32(tbFIT.Text);
                    }
                    else
                    {
                        val = Convert.ToInt32(tbManual.Text);
                    }
                    dataContext.MaxTargetPulse = val + 10;
                    dataContext.MinTargetPulse = val - 10;
                    dataContext.ShowTargetPulseArea = true;
                }
                else if (rbOnlyTargetPulse.IsChecked.Value)
                {
                    int val = (int)tbOnlyTargetPulse.Value;
                    dataContext.MaxTargetPulse = val + 10;
                    dataContext.MinTargetPulse = val - 10;
                    dataContext.ShowTargetPulseArea = true;
                }
                else if (rbPulseZones.IsChecked.Value)
                {
                    dataContext.ShowPulseZones = true;
                }
                else
                {
                    dataContext.ShowTargetPulseArea = false;
                }
            }
            dataContext.RecoveryAfterTraining = cbRecoveryAfterTraining.IsChecked.Value;
            // Replaces the stored zone list with the working copy, which btPulseZones_Click may
            // have changed.
            dataContext.PulseZoneConfig.Clear();
            foreach (ZoneConfig conf in zoneConfigs)
            {
                dataContext.PulseZoneConfig.Add(conf);
            }
            dataContext.TargetDistanceOn = false;
            // An empty field or a value of zero both turn the goal off. Text that is not a number
            // also turns the goal off.
            if (tbDistance.Text != "")
            {
                double distance;
                dataContext.TargetDistanceOn = double.TryParse(tbDistance.Text, out distance);
                if (dataContext.TargetDistanceOn)
                {
                    dataContext.TargetDistance = distance;
                }
                if (dataContext.TargetDistance == 0.0)
                {
                    dataContext.TargetDistanceOn = false;
                }
            }
            dataContext.TargetDurationOn = false;
            // An empty hour or minute field counts as zero; for example, "" and "45" give 2700
            // seconds, and "1" and "30" give 5400.
            if (tbTimeHour.Text != "" || tbTimeMinute.Text != "")
            {
                int hours = 0;
                int minutes = 0;
                dataContext.TargetDurationOn = (tbTimeHour.Text == "" || int.TryParse(tbTimeHour.Text, out hours)) && (tbTimeMinute.Text == "" || int.TryParse(tbTimeMinute.Text, out minutes));
                if (dataContext.TargetDurationOn)
                {
                    dataContext.TargetDuration = hours * 3600 + minutes * 60;
                }
                // If parsing failed, TargetDuration keeps its old value, but the goal is already
                // off.
                if (dataContext.TargetDuration == 0)
                {
                    dataContext.TargetDurationOn = false;
                }
            }
            dataContext.TargetEnergyOn = false;
            if (tbEnergy.Text != "")
            {
                int energy;
                dataContext.TargetEnergyOn = int.TryParse(tbEnergy.Text, out energy);
                if (dataContext.TargetEnergyOn)
                {
                    dataContext.TargetEnergy = energy;
                }
                if (dataContext.TargetEnergy == 0)
                {
                    dataContext.TargetEnergyOn = false;
                }
            }
            dataContext.ShowTargetRPMArea = cbWithRPM.IsChecked.Value;
            // The RPM range is always saved as the slider value plus and minus 5; for example, 60
            // gives 55 to 65, even when the RPM area is off.
            dataContext.MinTargetRPM = (int)tbRPMTarget.Value - 5;
            dataContext.MaxTargetRPM = (int)tbRPMTarget.Value + 5;
            dataContext.CoolDownTarget = (int)tbCooldown.Value;
            // Called after PulseZoneConfig has been refilled, so both calls see the new zone list.
            dataContext.saveZones();
            dataContext.PulseZonesUpdated();
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            // cancel is never reset when showForm starts, so after a cancelled run the next run
            // saves only if OK is clicked.
            cancel = false;
            if (dispFrame != null)
            {
                dispFrame.Continue = false;
            }
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (dispFrame != null)
            {
                dispFrame.Continue = false;
            }
        }

        private void refreshPulseValues()
        {
            // Always based on the monitoring-tab max pulse slider; the pulse-controlling tab keeps
            // its own fields, updated in loadContext and tbZPManualValue_ValueChanged.
            double maxPulse = (double)tbMaxPulseValue.Value;
            double percentVal = (double)tbManualValue.Value;

            tbFAT.Text = (maxPulse * 0.65).ToString("F0");
            tbFIT.Text = (maxPulse * 0.75).ToString("F0");
            // The manual field is the max pulse times the slider percent; for example, 180 at 70
            // percent gives 126.
            tbManual.Text = (maxPulse * percentVal / 100.0).ToString("F0");
        }

        private void tbMaxPulseValue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Skips changes made while loadContext fills the controls before the form is shown;
            // loadContext calls refreshPulseValues itself at the end.
            if (!IsLoaded)
            {
                return;
            }

            refreshPulseValues();
        }

        private void btSelectSoundFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = (string)Application.Current.Resources["FileFilter_Audio"];
            dlg.FileName = tbSoundFile.Text;
            // If showing the dialog throws, it is tried once more with an empty file name, so a
            // stored name that makes the dialog fail does not block choosing a new file.
            bool suc = false;
            try
            {
                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    tbSoundFile.Text = dlg.FileName;
                }
                suc = true;
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("TrainingPreSelection::btSelectSoundFile_click: " + ex.Message);
            }
            if (!suc)
            {
                try
                {
                    dlg.FileName = "";
                    bool? result = dlg.ShowDialog();
                    if (result == true)
                    {
                        tbSoundFile.Text = dlg.FileName;
                    }
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("TrainingPreSelection::btSelectSoundFile_click: " + ex.Message);
                }
            }
        }

        private void tbZPManualValue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsLoaded)
            {
                return;
            }
            // Convert.ToInt32 throws if the text is not a whole number; loadContext fills this
            // field from an int, so the precondition holds as long as only loadContext writes it.
            double maxPulse = Convert.ToInt32(tbZPMaxPulseValue.Text);
            double percentVal = (double)tbZPManualValue.Value;
            tbZPManual.Text = (maxPulse * percentVal / 100.0).ToString("F0");
        }

        private void btPulseZones_Click(object sender, RoutedEventArgs e)
        {
            // The shared ControlsModel lists are the input and output of the zone editor; the user
            // list holds only the current user while the editor is open and is emptied again
            // afterwards.
            GARVATRO.Controls.ControlsModel.Instance.Users.Clear();
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                GARVATRO.Controls.ControlsModel.Instance.Users.Add(GARVATROModel.Instance.DataModel.CurrentUser);
            }
            GARVATRO.Controls.ControlsModel.Instance.ZoneConfig.Clear();
            foreach (ZoneConfig conf in zoneConfigs)
            {
                GARVATRO.Controls.ControlsModel.Instance.ZoneConfig.Add(conf);
            }
            // Zone edits are copied back only when initForm returns true; otherwise the working
            // list stays as it was.
            if (GARVATRO.Controls.ControlsModel.Instance.TrainingZonesControl.initForm(false))
            {
                zoneConfigs.Clear();
                foreach (ZoneConfig conf in GARVATRO.Controls.ControlsModel.Instance.ZoneConfig)
                {
                    zoneConfigs.Add(conf);
                }
            }
            GARVATRO.Controls.ControlsModel.Instance.Users.Clear();
        }

        private void btReset_Click(object sender, RoutedEventArgs e)
        {
            // Resets only the controls, not dataContext; nothing is stored unless the dialog is
            // then closed with OK.
            cbTargetPulseArea.IsChecked = false;
            tbManualValue.Value = (double)65;
            rbFAT.IsChecked = true;
            rbFIT.IsChecked = false;
            rbManual.IsChecked = false;
            cbMaxPulseSound.IsChecked = false;
            tbSoundFile.Text = "";
            rbNone.IsChecked = true;
            rbZPFAT.IsChecked = true;
            this.tbZPManualValue.Value = (double)65;
            this.tbZPManualPuseValue.Value = (double)130;
            // Start values go to their slider minimums and limits to their maximums, so the
            // results depend on the ranges set in loadContext for the current device.
            this.sbZPStartPower.Value = sbZPStartPower.Minimum;
            this.sbZPStartSpeed.Value = sbZPStartSpeed.Minimum;
            this.sbZPStartBrakeLevel.Value = sbZPStartBrakeLevel.Minimum;
            this.sbZPMaxSpeed.Value = sbZPMaxSpeed.Maximum;
            this.sbZPMaxPitch.Value = sbZPMaxPitch.Maximum;
            cbWithRPM.IsChecked = false;
            tbRPMTarget.Value = 60;
            tbTimeHour.Text = "";
            tbTimeMinute.Text = "";
            tbEnergy.Text = "";
            tbDistance.Text = "";
            tbCooldown.Value = 25;
            this.sbZPMinPower.Value = (double)25;
            cbStartWithLastValue.IsChecked = false;
        }
    }
}
