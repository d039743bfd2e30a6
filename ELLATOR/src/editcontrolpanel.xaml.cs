/*
 * Runs the modal editor for one device's control-panel settings: the panel direction, the gear
 * panel type and the reverse-gear flag. editDevicePanel loads the stored values for the device
 * handle into a shared instance of this control, listens to key-panel events, and shows the
 * control modally. It then pumps a nested DispatcherFrame until OK, Cancel or the template's close
 * button stops it, and writes the values back only when the dialog was not cancelled. While the
 * dialog is open, button presses from the device set the Down flags and redraw the indicator
 * images. The GearPanelType property and the gear radio buttons update each other, with
 * internGearChange stopping the loop between them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using GARVATRO.Device;
using static GARVATRO.Device.Common;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for EditControlPanel.xaml
    /// </summary>
    public partial class EditControlPanel : UserControl
    {
        /// <summary>
        /// Nested message loop that runs while the dialog is shown; it is non-null only between
        /// push and pop in editDevicePanel, so the button handlers check it before stopping it.
        /// </summary>
        private DispatcherFrame frame;
        /// <summary>
        /// Set by Cancel and Close, and cleared by OK and at the start of each editDevicePanel
        /// call; it decides whether the edited values are saved.
        /// </summary>
        private bool cancel = false;
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        /// <summary>
        /// Flags for panel buttons 1 to 4, which refreshView shows as red images on the left,
        /// right, top and bottom; they start true, so every red image shows.
        /// </summary>
        private bool Checked1 = true;
        private bool Checked2 = true;
        private bool Checked3 = true;
        private bool Checked4 = true;
        /// <summary>
        /// Pressed state of panel buttons 1 to 4 as reported by OnKeyPanel, shown as yellow images
        /// in the same left, right, top, bottom order.
        /// </summary>
        private bool Down1 = false;
        private bool Down2 = false;
        private bool Down3 = false;
        private bool Down4 = false;

        private DeviceBase _curDevice = null;

        /// <summary>
        /// True while the GearPanelType setter checks radio buttons, so their Checked handlers
        /// return instead of setting the property again.
        /// </summary>
        private bool internGearChange = false;

        private GearPanelTypes _gearPanelType = GearPanelTypes.None;

        public EditControlPanel()
        {
            InitializeComponent();
            this.Loaded += EditControlPanel_Loaded;
        }

        /// <summary>
        /// The direction handler and the GearPanelType setter both skip their UI work before
        /// IsLoaded, so values that editDevicePanel set earlier are applied here; assigning the
        /// property to itself re-runs its setter.
        /// </summary>
        private void EditControlPanel_Loaded(object sender, RoutedEventArgs e)
        {
            cbPanelDirection_SelectionChanged(null, null);
            //panel not visible await device response, so refresh manual
            GearPanelTypes gpt = GearPanelType;
            GearPanelType = gpt;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template's close button behaves the same as Cancel.
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_EditControlPanel");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (frame != null)
                frame.Continue = false;
        }

        private void refreshView()
        {
            imBottomRed.Visibility = Checked4 ? Visibility.Visible : Visibility.Collapsed;
            imBottomYellow.Visibility = Down4 ? Visibility.Visible : Visibility.Collapsed;

            imLeftRed.Visibility = Checked1 ? Visibility.Visible : Visibility.Collapsed;
            imLeftYellow.Visibility = Down1 ? Visibility.Visible : Visibility.Collapsed;

            imRightRed.Visibility = Checked2 ? Visibility.Visible : Visibility.Collapsed;
            imRightYellow.Visibility = Down2 ? Visibility.Visible : Visibility.Collapsed;

            imTopRed.Visibility = Checked3 ? Visibility.Visible : Visibility.Collapsed;
            imTopYellow.Visibility = Down3 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The value is always stored, but the UI changes only once the control is loaded; None
        /// hides the gear section, and any other value shows it and checks only the matching radio
        /// button.
        /// </summary>
        private GearPanelTypes GearPanelType
        {
            get
            {
                return _gearPanelType;
            }
            set
            {
                _gearPanelType = value;
                if (!this.IsLoaded)
                    return;
                if (_gearPanelType == GearPanelTypes.None)
                {
                    gridGearPanel.Visibility = Visibility.Collapsed;
                    lbGearPanel.Visibility = Visibility.Collapsed;
                    cbReverseGearPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    gridGearPanel.Visibility = Visibility.Visible;
                    lbGearPanel.Visibility = Visibility.Visible;
                    cbReverseGearPanel.Visibility = Visibility.Visible;
                    // Without this guard, each IsChecked change would raise a Checked handler that
                    // assigns GearPanelType again from inside its own setter.
                    internGearChange = true;
                    rbCampa.IsChecked = (_gearPanelType == GearPanelTypes.CampaGearPanel);
                    rbChangYow.IsChecked = (_gearPanelType == GearPanelTypes.ChangYowGearPanel);
                    rbChampaErgoPower.IsChecked = (_gearPanelType == GearPanelTypes.CampaErgoPower);
                    internGearChange = false;
                }
            }
        }

        public static void editDevicePanel(DeviceBase dev)
        {
            // A null or invalid device returns at once without showing anything or changing stored
            // settings.
            if (dev == null || !dev.isValid())
                return;

            EditControlPanel ecp = GARVATROModel.Instance.EditControlPanelControl;
            ecp._curDevice = dev;
            ecp.cancel = false;
            ecp.lbDevName.Content = dev.Name;
            // The direction controls and the preview canvas appear only for devices with a panel
            // port above 0, but the direction is still loaded and, on OK, saved for all devices.
            if (dev.getPanelPort() > 0)
            {
                ecp.lbControlPanel.Visibility = Visibility.Visible;
                ecp.lbDirection.Visibility = Visibility.Visible;
                ecp.cbPanelDirection.Visibility = Visibility.Visible;
                ecp.canvasPanel.Visibility = Visibility.Visible;
            }
            else
            {
                ecp.lbControlPanel.Visibility = Visibility.Collapsed;
                ecp.lbDirection.Visibility = Visibility.Collapsed;
                ecp.cbPanelDirection.Visibility = Visibility.Collapsed;
                ecp.canvasPanel.Visibility = Visibility.Collapsed;
            }

            PanelDirection dir = GARVATROModel.Instance.DataModel.PanelConfiguration.GetPanelDirection(dev.Handle);
            // The combo box index is the enum's integer value, and it is cast back on OK, so the
            // items must stay in PanelDirection order.
            ecp.cbPanelDirection.SelectedIndex = (int)dir;

            GearPanelTypes gp = GARVATROModel.Instance.DataModel.PanelConfiguration.GetGearPanel(dev.Handle);
            // Example: a stored None on a device with gear panels shows CampaGearPanel instead; a
            // device without gear panels keeps None, and the gear section stays hidden.
            if (gp == GearPanelTypes.None && dev.HasGearPanels)
                gp = GearPanelTypes.CampaGearPanel;

            ecp.GearPanelType = gp;
            ecp.cbReverseGearPanel.IsChecked = GARVATROModel.Instance.DataModel.PanelConfiguration.GetReverseGearPanel(dev.Handle);

            // Subscribed only while the dialog is open; it is removed after the frame ends so the
            // shared instance stops tracking key presses.
            DeviceFactory.Instance.OnKeyPanel += ecp.Instance_OnKeyPanel;

            GARVATROModel.Instance.showModal(ecp, false);

            ecp.frame = new DispatcherFrame(true);
            // Blocks here while still handling UI messages, until a button handler sets Continue
            // to false.
            Dispatcher.PushFrame(ecp.frame);
            ecp.frame = null;

            GARVATROModel.Instance.removeModal(ecp, false);
            DeviceFactory.Instance.OnKeyPanel -= ecp.Instance_OnKeyPanel;

            // Direction, gear type and reverse flag are written together, and only when the dialog
            // was confirmed; a gear type of None is saved as None.
            if (!ecp.cancel)
            {
                dir = (PanelDirection)ecp.cbPanelDirection.SelectedIndex;
                GARVATROModel.Instance.DataModel.PanelConfiguration.SetPanelDirection(dev.Handle, dir);
                GARVATROModel.Instance.DataModel.PanelConfiguration.SetGearPanel(dev.Handle, ecp.GearPanelType);
                GARVATROModel.Instance.DataModel.PanelConfiguration.SetReverseGearPanel(dev.Handle, ecp.cbReverseGearPanel.IsChecked.Value);
            }
        }

        /// <summary>
        /// Events for other device handles are ignored. Button numbers outside 1 to 4 change no
        /// flag but still cause a redraw. The flag is set on the raising thread, and the redraw is
        /// queued to the UI thread.
        /// </summary>
        private void Instance_OnKeyPanel(KeyPanelEventArgs args)
        {
            //NOTE: Handling from panel port
            if (args.Handle == _curDevice.Handle)
            {
                switch (args.ButtonNumber)
                {
                    case 1:
                        Down1 = args.ButtonState;
                        break;
                    case 2:
                        Down2 = args.ButtonState;
                        break;
                    case 3:
                        Down3 = args.ButtonState;
                        break;
                    case 4:
                        Down4 = args.ButtonState;
                        break;
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    refreshView();
                }));
            }
        }

        /// <summary>
        /// Stops the nested frame with cancel cleared, so editDevicePanel saves the values.
        /// </summary>
        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            cancel = false;
            if (frame != null)
                frame.Continue = false;
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (frame != null)
                frame.Continue = false;
        }

        /// <summary>
        /// Maps index 1 to 270 degrees, 2 to 90 and 3 to 180, and every other index to 0. For
        /// example, "right" (index 2) rotates the canvas 90 degrees clockwise. The canvas's
        /// LayoutTransform must be a RotateTransform.
        /// </summary>
        private void cbPanelDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoaded)
                return;
            double angle = 0;
            if (cbPanelDirection.SelectedIndex == 1) // left
                angle = 270;
            else if (cbPanelDirection.SelectedIndex == 2) // right
                angle = 90;
            else if (cbPanelDirection.SelectedIndex == 3) // bottom
                angle = 180;
            (canvasPanel.LayoutTransform as RotateTransform).Angle = angle;
        }

        /// <summary>
        /// A user selection sets the property, whose setter re-checks the radio buttons under the
        /// guard.
        /// </summary>
        private void rbCampa_Checked(object sender, RoutedEventArgs e)
        {
            if (internGearChange)
                return;

            GearPanelType = GearPanelTypes.CampaGearPanel;
        }

        private void rbChangYow_Checked(object sender, RoutedEventArgs e)
        {
            if (internGearChange)
                return;

            GearPanelType = GearPanelTypes.ChangYowGearPanel;
        }

        private void rbChampaErgoPower_Checked(object sender, RoutedEventArgs e)
        {
            if (internGearChange)
                return;

            GearPanelType = GearPanelTypes.CampaErgoPower;
        }
    }
}
