/*
 * A modal dialog for the studio device settings, shown and awaited by the static showForm.
 * showForm resets the cancel flag, shows the control, fills it from Config and then blocks in a
 * nested dispatcher frame. The close, apply and cancel handlers end that frame. Afterwards the
 * dialog is removed and the values are saved only when the dialog was not cancelled. The device
 * type decides which settings are shown and whether the gear set is saved.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PELLERIX.Controls;
namespace GARVATRO {
    /// <summary>
    /// Interaction logic for StudioConfig.xaml
    /// </summary>
    public partial class StudioConfig : UserControl {
        /// <summary>
        /// Frame pushed by showForm; it stays null until the first showForm call, which is why
        /// every handler checks it before clearing Continue.
        /// </summary>
        DispatcherFrame dispFrame;
        /// <summary>
        /// Set by close and cancel, reset at the start of each showForm; it decides both whether
        /// saveData runs and the value showForm returns.
        /// </summary>
        bool cancel = false;
        Button btClose2;
        TextBlock tbCaption;
        Border bCaptionBorder = null;

        public StudioConfig() {
            InitializeComponent();
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // The template must provide these parts with these types: the direct casts throw on a
            // type mismatch, and a missing part leaves null for the next line.
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += new RoutedEventHandler(BtClose_Click);

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_StudioConfig");

            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        void BtClose_Click(object sender, RoutedEventArgs e) {
            cancel = true;
            if (dispFrame != null) {
                dispFrame.Continue = false;
            }
        }

        public static bool showForm() {
            // The control instance held by the model is reused for every call, so a cancel from an
            // earlier showing must be cleared first.
            GARVATROModel.Instance.StudioConfigControl.cancel = false;
            GARVATROModel.Instance.showModal(GARVATROModel.Instance.StudioConfigControl, false);
            GARVATROModel.Instance.StudioConfigControl.loadData();

            GARVATROModel.Instance.StudioConfigControl.dispFrame = new DispatcherFrame(true);
            // Blocks here while the dispatcher keeps processing input, until a handler sets
            // Continue to false.
            Dispatcher.PushFrame(GARVATROModel.Instance.StudioConfigControl.dispFrame);
            GARVATROModel.Instance.removeModal(GARVATROModel.Instance.StudioConfigControl, false);
            if (!GARVATROModel.Instance.StudioConfigControl.cancel) {
                GARVATROModel.Instance.StudioConfigControl.saveData();
            }
            return !GARVATROModel.Instance.StudioConfigControl.cancel;
        }

        private void saveData() {
            if (GARVATROModel.Instance.DataModel.StudioDeviceType == GARVATRO.Device.Common.DeviceType.CYCLE) {
                // Only cycles save a gear set, matching loadData, which shows the gear box only
                // for them. The selected item's Tag is parsed as an int, so a Tag "3" stores 3.
                // With no item selected, the as-cast gives null and this line throws.
                GARVATRO.DataModel.Config.Instance.StudioGearSet = Convert.ToInt32((cbGearset.SelectedItem as ComboBoxItem).Tag as String);
            }

            GARVATRO.DataModel.Config.Instance.StudioRealisticCalculation = true;
            // The int casts truncate slider values, so 2.7 is stored as 2. All three values are
            // written whatever the device type, including sliders that stayed hidden.
            GARVATRO.DataModel.Config.Instance.StudioPowerFactor = (int)sbPowerFactor.Value;
            GARVATRO.DataModel.Config.Instance.StudioMinPower = (int)sbMinPower.Value;
            GARVATRO.DataModel.Config.Instance.StudioStartBrakeLevel = (int)sbStartBrakeLevel.Value;
        }

        private void loadData() {
            sbPowerFactor.Focus();
            sbPowerFactor.Value = GARVATRO.DataModel.Config.Instance.StudioPowerFactor;
            sbMinPower.Value = GARVATRO.DataModel.Config.Instance.StudioMinPower;
            sbStartBrakeLevel.Value = GARVATRO.DataModel.Config.Instance.StudioStartBrakeLevel;

            // Every optional control is collapsed first and then re-shown per device type; any
            // device type not listed below leaves them all hidden.
            lbPowerFactor.Visibility = System.Windows.Visibility.Collapsed;
            spPowerFactor.Visibility = System.Windows.Visibility.Collapsed;
            lbMinPower.Visibility = System.Windows.Visibility.Collapsed;
            spMinPower.Visibility = System.Windows.Visibility.Collapsed;
            cbGearset.Visibility = System.Windows.Visibility.Collapsed;
            lbGearSet.Visibility = System.Windows.Visibility.Collapsed;

            lbStartBrakeLevel.Visibility = System.Windows.Visibility.Collapsed;
            spBrakeLevel.Visibility = System.Windows.Visibility.Collapsed;

            if (GARVATROModel.Instance.DataModel.StudioDeviceType == GARVATRO.Device.Common.DeviceType.CYCLE) {
                lbPowerFactor.Visibility = System.Windows.Visibility.Visible;
                spPowerFactor.Visibility = System.Windows.Visibility.Visible;
                lbMinPower.Visibility = System.Windows.Visibility.Visible;
                spMinPower.Visibility = System.Windows.Visibility.Visible;
                cbGearset.Visibility = System.Windows.Visibility.Visible;
                lbGearSet.Visibility = System.Windows.Visibility.Visible;
                foreach (ComboBoxItem item in cbGearset.Items) {
                    // Items are matched by converting their Tag to int. If none matches, the
                    // earlier selection stays; if several match, the last one wins.
                    if (Convert.ToInt32(item.Tag as string) == GARVATRO.DataModel.Config.Instance.StudioGearSet) {
                        cbGearset.SelectedItem = item;
                    }
                }
            } else if (GARVATROModel.Instance.DataModel.StudioDeviceType == GARVATRO.Device.Common.DeviceType.ROLLER) {
                lbPowerFactor.Visibility = System.Windows.Visibility.Visible;
                spPowerFactor.Visibility = System.Windows.Visibility.Visible;
                lbMinPower.Visibility = System.Windows.Visibility.Visible;
                spMinPower.Visibility = System.Windows.Visibility.Visible;
            } else if (GARVATROModel.Instance.DataModel.StudioDeviceType == GARVATRO.Device.Common.DeviceType.TREADMILL) {
                lbStartBrakeLevel.Visibility = System.Windows.Visibility.Visible;
                spBrakeLevel.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void btApply_Click(object sender, RoutedEventArgs e) {
            // Apply leaves cancel false, so showForm saves and returns true.
            if (dispFrame != null) {
                dispFrame.Continue = false;
            }
        }

        private void btCancel_Click(object sender, RoutedEventArgs e) {
            // Behaves like the close button: showForm skips saving and returns false.
            cancel = true;
            if (dispFrame != null) {
                dispFrame.Continue = false;
            }
        }
    }
}
