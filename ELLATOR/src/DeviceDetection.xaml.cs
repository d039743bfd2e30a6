/*
 * Implements a modal WPF dialog for choosing and connecting a device over a COM/USB port,
 * Bluetooth, ANT+ or as a demo device, and optionally pairing a separate four-key panel. The
 * static detectDevice resets every field of the shared instance held by GARVATROModel, shows it,
 * and blocks in a nested DispatcherFrame until OK, Cancel or Close ends that frame; it then
 * returns the connection handle and panel direction. Port, Bluetooth and ANT+ checks go through
 * DeviceFactory, and their results arrive in searchDeviceEnd, searchBTDeviceEnd and
 * searchANTDeviceEnd, either by a direct call or through DeviceFactory events. Those handlers fill
 * per-tab state: device type ID, panel ID and port, panel-OK flag and error visibility. They also
 * pick the panel image and gear-panel options from the device's keyboard entry. A dispatcher timer
 * polls the panel keys while panelTimerActive is set and marks the current tab's panel as usable
 * once all four keys have been checked.
 */
using GARVATRO.Controls;
using GARVATRO.Device;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using PELLERIX.Common;


namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for DeviceDetection.xaml
    /// </summary>
    public partial class DeviceDetection : System.Windows.Controls.UserControl
    {
		#region Attributes

		#region Private
		// Attributes for Button-press detection:
		private DispatcherTimer keyTimer;
        private enum KeyButton
        {
            kbTop = 0,
            kbLeft = 1,
            kbRight = 2,
            kbBottom = 3
        }

        // Attributes for detecting:
        private int deviceID = -1;
		/// <summary>
		/// Device type IDs are kept per tab, with -1 meaning none chosen: deviceID for the COM tab,
		/// plus btDeviceID, antDeviceID and demoDeviceID. btOK_Click reads only the one that
		/// belongs to the selected tab.
		/// </summary>
		private int btDeviceID = -1;
        private int antDeviceID = -1;
		private int demoDeviceID = -1;
		/// <summary>
		/// COM port on which the device answered. It is passed to connectDevice and to panelPorts
		/// when the panel port list is built.
		/// </summary>
		private int devPort = -1;
		/// <summary>
		/// Panel IDs returned by checkPanelPort, one per tab. A value of 0 or more means a panel
		/// answered on that port; tab switching enables the direction selector only when the value
		/// is above 0.
		/// </summary>
		private int panelID = -1;
		private int btPanelID = -1;
        private int antPanelID = -1;
        /// <summary>
        /// COM-tab panel port. It is -1 for USB devices, equals devPort for non-USB devices, and
        /// otherwise holds the Tag of the chosen cbPanelPort entry.
        /// </summary>
        private int panelPort = -1;
		/// <summary>
		/// Backing field of PanelType; the setter also updates the controller images.
		/// </summary>
		private PanelTypes _panelType = PanelTypes.None;
        private int btPanelPort = -1;
        private int antPanelPort = -1;
		/// <summary>
		/// Raw ID info text per tab, tab characters included. tcDeviceType_SelectionChanged
		/// restores it into lbDevID when the user switches tabs.
		/// </summary>
		private string comDevID = "";
		private string btDevID = "";
        private string antDevID = "";
        /// <summary>
        /// Result of the connect call in btOK_Click. It is reset to -1 on each click, and only a
        /// value above 0 counts as a connection.
        /// </summary>
        private int deviceHandle = -1;
		/// <summary>
		/// ANT+ device number reported by searchANTDeviceEnd. antCADDeviceNumber comes from the
		/// cadence sensor search and stays 0 when no sensor was found.
		/// </summary>
		private ushort antDeviceNumber = 0;
        private ushort antCADDeviceNumber = 0;
        /// <summary>
        /// Set while the GearPanelType setter checks the radio buttons, so that their Checked
        /// handlers ignore the change instead of assigning the property again.
        /// </summary>
        private bool internGearChange = false;
        private GearPanelTypes _gearPanelType = GearPanelTypes.None;
        /// <summary>
        /// Remembers whether the panel port selectors were enabled, so that switching back to the
        /// COM tab restores that state.
        /// </summary>
        private bool panelPortNeeded = false;
		/// <summary>
		/// Panel-ready flags per tab. A flag becomes true when the keyboard works without a panel,
		/// or in keytrigger once all four keys are checked. Only when it is true does btOK_Click
		/// pass the panel ID and port to the connect call; otherwise it passes 0.
		/// </summary>
		private bool comPanelOK = false;
		private bool btPanelOK = false;
        private bool antPanelOK = false;
        /// <summary>
        /// Bluetooth address and smart flag from a successful Bluetooth detection, handed to
        /// connectBTDevice.
        /// </summary>
        private ulong devBTAddress = 0;
		private bool isBTSmart = false;
		/// <summary>
		/// Remembered visibility of lbNoDeviceError per tab, because all tabs share the one label.
		/// </summary>
		private bool comNoDeviceVisible = false;
		private bool btNoDeviceVisible = false;
		private bool antNoDeviceVisible = false;
		/// <summary>
		/// Gate for keytrigger: the timer keeps ticking, but the panel is polled only while this is
		/// true.
		/// </summary>
		private bool panelTimerActive = false;
		/// <summary>
		/// Marks the transport of the last detection. enablePanelPort uses isBluetooth and isANT to
		/// pick which device ID to look up, and the abort handler uses isANT to pick which search
		/// to abort.
		/// </summary>
		private bool demo = false;
		private bool isBluetooth = false;
		private bool isANT = false;
		/// <summary>
		/// Value returned by detectDevice; only a successful OK sets it to true.
		/// </summary>
		private bool modalResult = false;
		/// <summary>
		/// Nested frame pushed by detectDevice. Setting Continue to false ends Dispatcher.PushFrame
		/// so that detectDevice can continue.
		/// </summary>
		private DispatcherFrame dispFrame = null;
		/// <summary>
		/// Paired Bluetooth devices filled in by initBT and bound to cbBTDevice.
		/// </summary>
		private List<GARVATRO.Device.Common.BTDevice> btDevices = new List<GARVATRO.Device.Common.BTDevice>();

		// Template parts:
		private Button btClose2;
		private TextBlock tbCaption;
		private Border bCaptionBorder;

		// Panel key states:
		private bool Checked1 = false;
		/// <summary>
		/// Key marks per panel key, as assigned in keytrigger: 1 is left, 2 is right, 3 is top and
		/// 4 is bottom. Checked drives the red images and Down the yellow ones in refreshView.
		/// </summary>
		private bool Checked2 = false;
		private bool Checked3 = false;
		private bool Checked4 = false;
		private bool Down1 = false;
		private bool Down2 = false;
		private bool Down3 = false;
		private bool Down4 = false;

		/// <summary>
		/// True while btSearchPanelPort_Click's scan is running; cbPanelPort_SelectionChanged
		/// advances the selection until a panel answers or the list ends.
		/// </summary>
		private bool inSearchPanel = false;
		/// <summary>
		/// True while btSearchDevicePort_Click's port scan is running; searchDeviceEnd and
		/// cbDevPort_SelectionChanged then step on with selectNextDevice instead of ending the
		/// wait.
		/// </summary>
		private bool inSearchDevice = false;
		/// <summary>
		/// Tab that was selected before the latest tab change. It is updated last in
		/// tcDeviceType_SelectionChanged, and the other handlers use it as the current tab.
		/// </summary>
		private TabItem curView = null;
		/// <summary>
		/// Cadence sensor search of the last BtSearchANT_CAD_Click; WaitingControl_WaitingAborted1
		/// aborts it.
		/// </summary>
		private GARVATRO.Device.ANT.CADDevice cadDevice = null;

        #endregion
        #endregion

		#region Properties

		/// <summary>
		/// Selects which controller image is shown. None or the enum default hides lbController;
		/// any other value shows it along with at most one matching image.
		/// </summary>
		private PanelTypes PanelType
		{
			get
			{
				return _panelType;
			}
			set
			{
				_panelType = value;
				// Before the control is loaded only the value is stored. UserControl_Loaded
				// assigns the property to itself so that these visuals are applied then.
				if (!this.IsLoaded)
					return;
				// Collapses every image first, so that a change of type never leaves an earlier
				// image visible.
				imageZalvevex.Visibility = Visibility.Collapsed;
				imageSK.Visibility = Visibility.Collapsed;
				imageRun711.Visibility = Visibility.Collapsed;
				imagePremiumE.Visibility = Visibility.Collapsed;
				imagePremiumEPanel.Visibility = Visibility.Collapsed;
				if (_panelType == PanelTypes.None || _panelType == default(PanelTypes))
				{
					lbController.Visibility = Visibility.Collapsed;
					return;
				}
				lbController.Visibility = Visibility.Visible;
				if (_panelType == PanelTypes.Zalvevex)
					imageZalvevex.Visibility = Visibility.Visible;
				else if (_panelType == PanelTypes.Run711)
					imageRun711.Visibility = Visibility.Visible;
				else if (_panelType == PanelTypes.SK)
					imageSK.Visibility = Visibility.Visible;
				else if (_panelType == PanelTypes.KRE_Unit)
					imagePremiumE.Visibility = Visibility.Visible;
				else if (_panelType == PanelTypes.KRE_2_Panel)
					imagePremiumEPanel.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Shows the gear panel grid and the reverse checkbox for any type other than None, and
		/// checks the radio button matching the type. None hides both.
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
				if (_gearPanelType != GearPanelTypes.None)
				{
					gridGearPanel.Visibility = Visibility.Visible;
					cbReverseGearPanel.Visibility = Visibility.Visible;
					// Setting IsChecked raises the radio buttons' Checked events synchronously;
					// this flag makes those handlers return without assigning the property again.
					internGearChange = true;
					rbCampa.IsChecked = (_gearPanelType == GearPanelTypes.Campa);
					rbChangYow.IsChecked = (_gearPanelType == GearPanelTypes.ChangYou);
					rbChampaErgoPower.IsChecked = (_gearPanelType == GearPanelTypes.ErgoPower);
					internGearChange = false;
				}
				else
				{
					gridGearPanel.Visibility = Visibility.Collapsed;
					cbReverseGearPanel.Visibility = Visibility.Collapsed;
				}
			}
		}

		#endregion

        #region Konstruktor

        /// <summary>
        /// Builds the key polling timer and subscribes to the three DeviceFactory search-end
        /// events, which deliver the COM, Bluetooth and ANT+ detection results.
        /// </summary>
        public DeviceDetection()
        {
			this.modalResult = false;
			InitializeComponent();
            // Initialize DispatcherTimer for key-readin:
			this.keyTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(20.0), DispatcherPriority.ApplicationIdle, new EventHandler(this.keytrigger), this.Dispatcher);
			DeviceFactory.Instance.OnSearchDeviceEnd += new SearchDeviceEndEvent(searchDeviceEnd);
			DeviceFactory.Instance.OnSearchBTDeviceEnd += new SearchBTDeviceEndEvent(searchBTDeviceEnd);
			DeviceFactory.Instance.OnSearchANTDeviceEnd += new SearchANTDeviceEndEvent(searchANTDeviceEnd);
		}

		/// <summary>
		/// Looks up the close button, caption and caption border by name in the control template.
		/// The casts expect the template to provide these parts.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			this.btClose2 = (Button)GetTemplateChild("PART_CloseButton");
			this.btClose2.Click += new RoutedEventHandler(BtClose_Click);
			this.tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
			this.tbCaption.Text = GARVATROModel.GetResource("Caption_DeviceDetection");
			this.bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
		}

		/// <summary>
		/// Same as Cancel: stops panel polling, leaves modalResult false and ends the nested frame,
		/// so detectDevice returns without a handle.
		/// </summary>
		private void BtClose_Click(object sender, RoutedEventArgs e)
		{
			panelTimerActive = false;
			keyTimer.Stop();
			modalResult = false;
			if (dispFrame != null)
				dispFrame.Continue = false;
		}

		#endregion

		#region Ereignismethoden

		/// <summary>
		/// Handles the result of a COM/USB port check. res 0 means several candidate types, taken
		/// from getPossibleTypes; res above 0 is the single detected type ID; a negative res is a
		/// failure, with -15 and -14 mapped to update messages. During a port scan, the tail of
		/// this method steps on to the next port.
		/// </summary>
		private void searchDeviceEnd(int res, int port)
		{
			int result = res;
			int usedPort = port;

			// ID info is read before branching so that it also shows on failure. The label
			// replaces tabs with spaces, while comDevID keeps the raw text.
			comDevID = DeviceFactory.Instance.getGeraeteIDInfo();
			lbDevID.Text = comDevID.Replace("\t", " ");

			if (result == 0)
			{
				this.devPort = usedPort;

                // Get possible devices:
                int[] possibleDevices = DeviceFactory.Instance.getPossibleTypes();
                // "0" marks several candidates. fillPossible then selects the first entry, which
                // raises cbDevice_SelectionChanged and replaces the label with that ID.
                lbDevNumber.Content = "0";

                // At least one possible device was there...
                if (possibleDevices.Length > 0)
                {
                    // ... take the first one:
                    lbNoDeviceError.Visibility = Visibility.Collapsed;
                    this.comNoDeviceVisible = false;
                    deviceID = possibleDevices[0];
                    fillPossible(possibleDevices);


                    // Finish Detection Cycle:
                    GARVATROModel.Instance.WaitingControl.hideWaiting();
                    Mouse.OverrideCursor = null;

                    // Enable OK button:
                    btOK.IsEnabled = true;


                    // Check for valid keyboard...
                    if (DeviceFactory.Instance.isUSB(this.deviceID))
                    {
                        this.panelPort = -1;
                        bool canEnableOK = true;

                        GARVATRO.DeviceList.Device dev = DeviceFactory.DeviceList.getDeviceByID(this.deviceID);
                        if (dev.Valid)
                        {
                            GARVATRO.DeviceList.DeviceKeyboard keyb = DeviceFactory.DeviceList.getKeyboardByName(dev.KeyboardName);
                            if (keyb.CanUseWithoutPanel)
                            {
                                
                                
                                // Keyboards with gear panels: KRE2 gets the KRE_2_Panel image and
                                // no gear panel; every other keyboard gets Premium_E with Campa as
                                // the preset gear panel.
                                if (keyb.HasGearPanels)
                                {
                                    if (keyb.Name == "KRE2")
                                    {
                                        this.GearPanelType = GearPanelTypes.None;
                                        this.PanelType = PanelTypes.KRE_2_Panel;
                                    }
                                    else
                                    {
                                        this.GearPanelType = GearPanelTypes.Campa;
                                        this.PanelType = PanelTypes.Premium_E;
                                    }
                                }
                                else
                                {
                                    this.GearPanelType = GearPanelTypes.None;
                                    // These name checks are separate ifs, so a later match
                                    // overwrites an earlier one. A name that matches none of them,
                                    // or LBKR with a detection ID that starts with neither prefix,
                                    // leaves PanelType unchanged.
                                    if (keyb.Name == "SIKR")
                                        this.PanelType = PanelTypes.SK;
                                    if (keyb.Name == "ZALVEVEX1")
                                        this.PanelType = PanelTypes.Zalvevex;

                                    // LBKR: STB1 = Run711, STC1 = Zalvevex
                                    if (keyb.Name == "LBKR")
                                    {

                                        if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STB1"))
                                        {
                                            this.PanelType = PanelTypes.Run711;
                                        }
                                        else if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STC1"))
                                        {
                                            this.PanelType = PanelTypes.Zalvevex;
                                        }
                                    }

                                    // KRE:
                                    if (keyb.Name == "KRE")
                                    {
                                        this.PanelType = PanelTypes.KRE_Unit;
                                    }
                                    else if (keyb.Name == "KRE2")
                                    {
                                        this.PanelType = PanelTypes.KRE_2_Panel;
                                    }


                                }
                                canEnableOK = true;
                                this.comPanelOK = true;
                            }
                            else
                            {
                                // The keyboard needs a panel: comPanelOK stays false until
                                // keytrigger sees all four keys checked.
                                this.PanelType = PanelTypes.None;
                                this.GearPanelType = GearPanelTypes.None;
                            }
                        }


                        // canEnableOK is true on every path, so OK is enabled even while a panel
                        // is still needed; btOK_Click then passes 0 as panel ID and port because
                        // comPanelOK is false.
                        btOK.IsEnabled = canEnableOK;
                        // Also ends a running port scan, and fills cbPanelPort with the "-" entry
                        // plus the candidate panel ports.
                        enablePanelPort();
                    }
                    else
                    {
                        // USB COM:
						this.panelPort = this.devPort;
						this.comPanelOK = false;

						// USB COM: Disable COM Panel since we don't need it:

						enablePanel(true, false, true);
                        this.panelPortNeeded = false;
                        cbPanelPort.Items.Clear();
                        cbPanelPort.Items.Add(new ComboBoxItem() { Content = "COM " + usedPort, Tag = usedPort });
                        cbPanelPort.SelectedIndex = 0;
						panelTimerActive = true;
                    }
                }
                else
                {
                    // No Device detected...
                    lbNoDeviceError.Visibility = Visibility.Visible;
                    this.comNoDeviceVisible = true;
                    // During a port scan, waiting is left to the tail of this method, which moves
                    // on to the next port.
                    if (!inSearchDevice)
                    {
                        GARVATROModel.Instance.WaitingControl.hideWaiting();
                        Mouse.OverrideCursor = null;
                    }
                }
			}
			else if (result > 0)
			{
				// One possible Devices was detected:
				lbNoDeviceError.Visibility = Visibility.Collapsed;
				this.comNoDeviceVisible = false;
				this.devPort = usedPort;
                this.deviceID = result;
				// Clearing and then selecting index 0 raises cbDevice_SelectionChanged, which sets
				// deviceID again and loads the preview image.
				cbDevice.Items.Clear();
				cbDevice.Items.Add(new ComboBoxItem() { Content = DeviceFactory.Instance.getTypeName(result), Tag = result });
				cbDevice.SelectedIndex = 0;
				lbDevNumber.Content = this.deviceID.ToString();

				// Enable OK button:
				btOK.IsEnabled = true;
                GARVATROModel.Instance.WaitingControl.hideWaiting();
                Mouse.OverrideCursor = null;
				
				// Same USB/non-USB split and keyboard-based panel choice as in the res 0 branch
				// above, applied to the single detected type.
				if (DeviceFactory.Instance.isUSB(this.deviceID))
				{
					this.panelPort = -1;
					bool canEnableOK = true;

					GARVATRO.DeviceList.Device dev = DeviceFactory.DeviceList.getDeviceByID(this.deviceID);
					if (dev.Valid)
					{
						GARVATRO.DeviceList.DeviceKeyboard keyb = DeviceFactory.DeviceList.getKeyboardByName(dev.KeyboardName);
						if (keyb.CanUseWithoutPanel)
						{
							if (keyb.HasGearPanels)
                            {
                                if (keyb.Name == "KRE2")
                                {
                                    this.GearPanelType = GearPanelTypes.None;
                                    this.PanelType = PanelTypes.KRE_2_Panel;
                                }
                                else
                                {
                                    this.GearPanelType = GearPanelTypes.Campa;
                                    this.PanelType = PanelTypes.Premium_E;
                                }
                            }
							else
							{
                                this.GearPanelType = GearPanelTypes.None;
                                if (keyb.Name == "SIKR")
									this.PanelType = PanelTypes.SK;
								if (keyb.Name == "ZALVEVEX1")
									this.PanelType = PanelTypes.Zalvevex;

                                // LBKR: STB1 = Run711, STC1 = Zalvevex
                                if (keyb.Name == "LBKR")
                                {
                                    
                                    if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STB1"))
                                    {
                                        this.PanelType = PanelTypes.Run711;
                                    }
                                    else if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STC1"))
                                    {
                                        this.PanelType = PanelTypes.Zalvevex;
                                    }
                                }

                                // KRE:
                                if (keyb.Name == "KRE")
                                {
                                    this.PanelType = PanelTypes.KRE_Unit;
                                }
                                else if (keyb.Name == "KRE2")
                                {
                                    this.PanelType = PanelTypes.KRE_2_Panel;
                                }

                            }
                            canEnableOK = true;
							this.comPanelOK = true;
						}
                        else
                        {
                            this.PanelType = PanelTypes.None;
                            this.GearPanelType = GearPanelTypes.None;
                        }

                    }
					btOK.IsEnabled = canEnableOK;
					enablePanelPort();
				}
				else
				{
					// USB COM:
					this.panelPort = this.devPort;
					this.comPanelOK = false;

					// USB COM: Disable COM Panel since we don't need it:
					enablePanel(true, false, true);
					this.panelPortNeeded = false;
					cbPanelPort.Items.Clear();
					cbPanelPort.Items.Add(new ComboBoxItem() { Content = "COM " + usedPort, Tag = usedPort });
					cbPanelPort.SelectedIndex = 0;
					panelTimerActive = true;
				}
			}
			else
			{
				// No Device detected...
				lbNoDeviceError.Visibility = Visibility.Visible;
				this.comNoDeviceVisible = true;
				// Failure disables the panel, OK and the device combo and stops polling, so no
				// half-detected state remains on the COM tab.
				enablePanel(false, false, false);
				btOK.IsEnabled = false;
				lbDevNumber.Content = "";
				cbDevice.IsEnabled = false;
				panelTimerActive = false;

				// Waiting is hidden before the update message is shown. Other negative codes show
				// no message, only lbNoDeviceError.
				if (result == -15)
				{
					GARVATROModel.Instance.WaitingControl.hideWaiting();
					Mouse.OverrideCursor = null;
                    GARVATRO.Controls.MessageBoxControl.Show((string)Application.Current.Resources["Msg_FirmwareUpdateNeeded"]);
				}
				else if (result == -14)
				{
					GARVATROModel.Instance.WaitingControl.hideWaiting();
					Mouse.OverrideCursor = null;

                    GARVATRO.Controls.MessageBoxControl.Show((string)Application.Current.Resources["Msg_GARVATROUpdateNeeded"]);
				}
				
				if (!inSearchDevice)
				{
					// Finish Detection Cycle:
                    GARVATROModel.Instance.WaitingControl.hideWaiting();
					Mouse.OverrideCursor = null;
				}
			}
			
			// During a port scan, a port that produced no device leaves deviceID at -1, and the
			// next entry of cbDevPort is selected. That re-enters through
			// cbDevPort_SelectionChanged, checkDevicePort and this method again, one call deeper
			// each time. Example: with entries "-", COM 3 and COM 5, a failure on COM 3 selects
			// COM 5; a failure there finds no next entry and ends the scan.
			if (this.inSearchDevice)
			{
				if (this.deviceID < 0)
				{
					if (!selectNextDevice())
					{
						GARVATROModel.Instance.WaitingControl.hideWaiting();
						Mouse.OverrideCursor = null;
						inSearchDevice = false;
					}
				}
				else
				{
					GARVATROModel.Instance.WaitingControl.hideWaiting();
					Mouse.OverrideCursor = null;
					inSearchDevice = false;
				}
			}
		}

        #endregion

        #region Methoden

		/// <summary>
		/// Entry point for callers: resets all per-tab state on the shared DeviceDetectionControl,
		/// starts listing Bluetooth devices and shows the dialog as modal. It then blocks until the
		/// frame ends, and returns true only if OK connected a device; deviceHandle and
		/// panelDirection are written through the ref parameters.
		/// </summary>
		public static bool detectDevice(ref int deviceHandle, ref GARVATRO.Device.Common.PanelDirection panelDirection)
		{
			DeviceDetection detection = GARVATROModel.Instance.DeviceDetectionControl;
			detection.lbDevID.Text = "";
			detection.lbDevNumber.Content = "";
			detection.lbNoDeviceError.Visibility = Visibility.Collapsed;
			detection.tcDeviceType.TabIndex = 2;
			detection.deviceID = -1;
			detection.btDeviceID = -1;
			detection.antDeviceID = -1;
			detection.demoDeviceID = -1;
			detection.devPort = -1;
			detection.panelID = -1;
			detection.panelPort = -1;
			// The property setters are used for these two so that their visuals reset too when the
			// control is already loaded.
			detection.GearPanelType = GearPanelTypes.None;
			detection.cbReverseGearPanel.IsChecked = false;
			detection.PanelType = PanelTypes.None;
			detection.panelPortNeeded = false;
			detection.btPanelPort = -1;
			detection.antPanelPort = -1;
			detection.comPanelOK = false;
			detection.btPanelOK = false;
			detection.antPanelOK = false;
			detection.comDevID = "";
			detection.btDevID = "";
			detection.antDevID = "";
			detection.devBTAddress = 0;
			detection.antDeviceNumber = 0;
			detection.isBTSmart = false;
			detection.comNoDeviceVisible = false;
			detection.btNoDeviceVisible = false;
			detection.antNoDeviceVisible = false;
			detection.panelTimerActive = false;
			detection.demo = false;
			detection.isBluetooth = false;
			detection.isANT = false;
			// initBT is async void: the Bluetooth list is filled in later, after this method has
			// moved on.
			detection.initBT();

			// Show modal and wait until the dialog is closed:
			GARVATROModel.Instance.showModal(detection, false);
			// DispatcherFrame(true) runs a nested message loop inside PushFrame. Timer ticks,
			// clicks and search events keep being processed while this method waits here.
			detection.dispFrame = new DispatcherFrame(true);
			Dispatcher.PushFrame(detection.dispFrame);

			// Read after the frame ends. After Cancel or Close, deviceHandle still holds whatever
			// it had before, -1 unless OK ran earlier.
			deviceHandle = detection.getDeviceHandle();
			panelDirection = detection.getPanelDirection();
			GARVATROModel.Instance.removeModal(detection, false);
			return detection.modalResult;
		}


		/// <summary>
		/// enable is the master switch, withPort additionally enables the panel port search and
		/// picker, and dirActive enables the direction selector. Example: enablePanel(true, false,
		/// true) shows the panel with direction selectable but no port choice, as used for non-USB
		/// devices.
		/// </summary>
		private void enablePanel(bool enable, bool withPort, bool dirActive)
		{
			lbPanel.IsEnabled = enable;
			lbPanel2.IsEnabled = enable;
			btSearchPanelPort.IsEnabled = enable && withPort;
			lbPanelPort.IsEnabled = enable && withPort;
			cbPanelPort.IsEnabled = enable && withPort;
			cbPanelDirection.IsEnabled = enable && dirActive;
			lbPanelDirection.IsEnabled = enable && dirActive;
			imagePanel.Visibility = enable ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
			lbPanelDescription.IsEnabled = enable;
			lbPanelDescription2.IsEnabled = enable;
		}


		/// <summary>
		/// Marks the COM transport as current, runs the port check in DeviceFactory and passes its
		/// result and the port straight to searchDeviceEnd.
		/// </summary>
		private void checkDevicePort(int port)
		{
			int checkPort = port;

			int res = -1;

			this.isBluetooth = false;
			this.isANT = false;

			if (res != 0)
			{
				// try COM port
				res = DeviceFactory.Instance.checkDevicePort(checkPort);
				searchDeviceEnd(res, checkPort);
			}
		}



		/// <summary>
		/// Starting a new port check discards all earlier COM detection state and disables OK and
		/// the panel, so nothing from the previous port can be connected by mistake.
		/// </summary>
		private void cbDevPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!this.IsLoaded)
				return;
			// Close opened combobox list:
            cbDevPort.IsDropDownOpen = false;
            btOK.IsEnabled = false;
			this.demo = false;
			this.isBluetooth = false;
			this.isANT = false;
			this.deviceID = -1;
			this.comDevID = "";
			enablePanel(false, false, false);
			this.panelPortNeeded = false;

			// Items.Clear also raises this event with nothing selected; the state is reset, but no
			// check starts.
			if (cbDevPort.SelectedItem == null)
				return;

			// Start waiting:
            GARVATROModel.Instance.WaitingControl.showWaiting((cbDevPort.SelectedItem as ComboBoxItem).Content as string);
            Mouse.OverrideCursor = Cursors.Wait;

			// check port...
			int checkPort = (int)(cbDevPort.SelectedItem as ComboBoxItem).Tag;
            // The "-" entry carries Tag -1 and is not checked. During a scan the next entry is
            // selected; otherwise the wait ends here.
            if (checkPort > -1)
            {
                checkDevicePort(checkPort);
            }
            else
            {
                if (this.inSearchDevice)
                {
                    // select next device:
                    if (!selectNextDevice())
                    {
                        GARVATROModel.Instance.WaitingControl.hideWaiting();
                        Mouse.OverrideCursor = null;
                        inSearchDevice = false;
                    }
                }
                else
                {
                    // Finish searching for device:
                    GARVATROModel.Instance.WaitingControl.hideWaiting();
                    Mouse.OverrideCursor = null;
                }
            }

		}


		/// <summary>
		/// The count check skips events raised while the list is empty, for example right after
		/// Items.Clear.
		/// </summary>
		private void cbDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cbDevice.Items.Count > 0)
			{
				deviceID = (int)(cbDevice.SelectedItem as ComboBoxItem).Tag;
                setImagePreview(deviceID);
				lbDevNumber.Content = deviceID.ToString();
			}
		}


		/// <summary>
		/// Bluetooth counterpart of cbDevice_SelectionChanged, keeping btDeviceID in step with the
		/// chosen candidate.
		/// </summary>
		private void CbDeviceBT_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cbDeviceBT.Items.Count > 0)
			{
				btDeviceID = (int)(cbDeviceBT.SelectedItem as ComboBoxItem).Tag;
				setImagePreview(btDeviceID);
				lbDevNumber.Content = btDeviceID.ToString();
			}
		}
		

		/// <summary>
		/// One panel port combo serves the COM, Bluetooth and ANT+ tabs; curView decides which
		/// tab's port, ID and OK flag are updated. The "-" entry has Tag 0 and fails the &gt; 0
		/// test, so choosing it clears the panel without checking any port.
		/// </summary>
		private void cbPanelPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            if (!this.IsLoaded)
                return;
            cbPanelPort.IsDropDownOpen = false;

            // A newly chosen port starts with no key marks, so all four keys must be pressed again
            // before the panel counts as OK.
            Down1 = Down2 = Down3 = Down4 = Checked1 = Checked2 = Checked3 = Checked4 = false;

			if (curView == tiCOM)
			{
				this.panelPort = -1;
				this.comPanelOK = false;
				this.panelID = -1;
				if (cbPanelPort.SelectedItem != null)
					this.panelPort = (int)(cbPanelPort.SelectedItem as ComboBoxItem).Tag;
				// Test Panel/Port
				if (panelPort > 0)
				{
					// checkPanelPort returns the panel ID, 0 or more, when a panel answers; a
					// success starts key polling and enables direction.
					panelID = DeviceFactory.Instance.checkPanelPort(panelPort);
					if (panelID >= 0)
					{
						 panelTimerActive = true;
						enablePanel(true, true, true);
						panelPortNeeded = true;
						lbSearchFailed.Visibility = System.Windows.Visibility.Collapsed;
					}
					else
					{
						panelTimerActive = false;
						lbSearchFailed.Visibility = System.Windows.Visibility.Visible;
					}
				}

				// Search mode: incrementing SelectedIndex re-raises this handler for the next
				// port, until a panel answers or the last entry is reached. Example: with entries
				// "-", COM 4 and COM 7, "-" is skipped, COM 4 fails, and COM 7 is the last entry,
				// so the search stops there.
				if (inSearchPanel)
				{
					if (panelID >= 0 || cbPanelPort.SelectedIndex == cbPanelPort.Items.Count - 1)
						inSearchPanel = false;
					else
						cbPanelPort.SelectedIndex++;
				}
			}
			else if (curView == tiBT)
			{
				this.btPanelPort = -1;
				this.btPanelOK = false;
				this.btPanelID = -1;
				if (cbPanelPort.SelectedItem != null)
					this.btPanelPort = (int)(cbPanelPort.SelectedItem as ComboBoxItem).Tag;
				// Test Panel/Port
				if (btPanelPort > 0)
				{
					btPanelID = DeviceFactory.Instance.checkPanelPort(btPanelPort);
					if (btPanelID >= 0)
					{
						panelTimerActive = true;
						enablePanel(true, true, true);
						panelPortNeeded = true;
						lbSearchFailed.Visibility = System.Windows.Visibility.Collapsed;
					}
					else
					{
						panelTimerActive = false;
						lbSearchFailed.Visibility = System.Windows.Visibility.Visible;
					}
				}

				if (inSearchPanel)
				{
					if (btPanelID >= 0 || cbPanelPort.SelectedIndex == cbPanelPort.Items.Count - 1)
						inSearchPanel = false;
					else
						cbPanelPort.SelectedIndex++;
				}
			}
            else if (curView == tiANT)
            {
                this.antPanelPort = -1;
                this.antPanelOK = false;
                this.antPanelID = -1;
                if (cbPanelPort.SelectedItem != null)
                    this.antPanelPort = (int)(cbPanelPort.SelectedItem as ComboBoxItem).Tag;
                // Test Panel/Port
                if (antPanelPort > 0)
                {
                    antPanelID = DeviceFactory.Instance.checkPanelPort(antPanelPort);
                    if (antPanelID >= 0)
                    {
                        panelTimerActive = true;
                        enablePanel(true, true, true);
                        panelPortNeeded = true;
                        lbSearchFailed.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        panelTimerActive = false;
                        lbSearchFailed.Visibility = System.Windows.Visibility.Visible;
                    }
                }

                if (inSearchPanel)
                {
                    if (antPanelID >= 0 || cbPanelPort.SelectedIndex == cbPanelPort.Items.Count - 1)
                        inSearchPanel = false;
                    else
                        cbPanelPort.SelectedIndex++;
                }
            }

        }


		/// <summary>
		/// Handle set by btOK_Click; read by detectDevice after the dialog closes.
		/// </summary>
		public int getDeviceHandle()
		{
			return deviceHandle;
		}


		/// <summary>
		/// Rotates the panel preview to match the chosen direction: index 0 is 0°, 1 is 270°, 2 is
		/// 90° and 3 is 180°. This expects canvasPanel's LayoutTransform to be a RotateTransform.
		/// </summary>
		private void cbPanelDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!this.IsLoaded)
				return;
			double rotation = 0;
			if (cbPanelDirection.SelectedIndex == 1)
			{
				rotation = 270;
			}
			else if (cbPanelDirection.SelectedIndex == 2)
			{
				rotation = 90;
			}
			else if (cbPanelDirection.SelectedIndex == 3)
			{
				rotation = 180;
			}

			(canvasPanel.LayoutTransform as RotateTransform).Angle = rotation;
		}

        /// <summary>
        /// Connects the device of the selected tab. The tab's flag and device ID must be set, and
        /// the panel ID and port are passed only when that tab's panel is OK, otherwise 0. On
        /// success the direction and gear panel settings are stored for the handle, the handle is
        /// saved as LastUsedDevice and the dialog closes.
        /// </summary>
        private void btOK_Click(object sender, RoutedEventArgs e)
        {
			this.deviceHandle = -1;
			if (tcDeviceType.SelectedItem == tiDEMO)
			{
				// Demo devices come from AddDemoDevice and get no panel configuration.
				if (this.demo && this.demoDeviceID > -1)
				{
					DeviceBase dev = DeviceFactory.Instance.AddDemoDevice(this.demoDeviceID);
					if (dev != null)
						deviceHandle = dev.Handle;
				}
			}
			else if (tcDeviceType.SelectedItem == tiBT)
			{
				if (this.isBluetooth && this.btDeviceID > -1)
				{
					// Example: with btPanelOK false the call receives panel ID 0 and port 0,
					// whatever btPanelID holds.
					deviceHandle = DeviceFactory.Instance.connectBTDevice(this.btDeviceID, this.devBTAddress, (this.btPanelOK ? this.btPanelID : 0), (this.btPanelOK ? this.btPanelPort : 0), this.isBTSmart);
					if (deviceHandle > 0)
					{
						GARVATROModel.Instance.DataModel.PanelConfiguration.SetPanelDirection(deviceHandle, getPanelDirection());
                        GARVATROModel.Instance.DataModel.PanelConfiguration.SetGearPanel(deviceHandle, GearPanelType);
                        GARVATROModel.Instance.DataModel.PanelConfiguration.SetReverseGearPanel(deviceHandle, cbReverseGearPanel.IsChecked.Value);
                    }
				}
			}
			else if (tcDeviceType.SelectedItem == tiANT)
			{
				if (this.isANT && this.antDeviceID > -1)
				{
					deviceHandle = DeviceFactory.Instance.connectANTDevice(this.antDeviceID, this.antDeviceNumber, (this.antPanelOK ? this.antPanelID : 0), (this.antPanelOK ? this.antPanelPort : 0), this.antCADDeviceNumber);
					if (deviceHandle > 0)
					{
						GARVATROModel.Instance.DataModel.PanelConfiguration.SetPanelDirection(deviceHandle, getPanelDirection());
                        GARVATROModel.Instance.DataModel.PanelConfiguration.SetGearPanel(deviceHandle, GearPanelType);
                        GARVATROModel.Instance.DataModel.PanelConfiguration.SetReverseGearPanel(deviceHandle, cbReverseGearPanel.IsChecked.Value);
                    }
                }
			}
			else if (tcDeviceType.SelectedItem == tiCOM)
			{
				if (this.deviceID > -1)
				{
					deviceHandle = DeviceFactory.Instance.connectDevice(this.deviceID, this.devPort, (this.comPanelOK ? this.panelID : 0), (this.comPanelOK ? this.panelPort : 0));
					if (deviceHandle > 0)
                    {
						GARVATROModel.Instance.DataModel.PanelConfiguration.SetPanelDirection(deviceHandle, getPanelDirection());
                        GARVATROModel.Instance.DataModel.PanelConfiguration.SetGearPanel(deviceHandle, GearPanelType);
                        GARVATROModel.Instance.DataModel.PanelConfiguration.SetReverseGearPanel(deviceHandle, cbReverseGearPanel.IsChecked.Value);

                    }
                }
			}

			// Only a handle above 0 counts as connected; 0 or a negative value shows
			// Msg_ErrorDetecting and keeps the dialog open.
			if (deviceHandle > 0)
			{
				panelTimerActive = false;
				keyTimer.Stop();
				this.modalResult = true;

				// Remember the used device:
				GARVATROModel.Instance.Configuration.LastUsedDevice = deviceHandle;

				// Wait until the connection is established, then check the firmware version:
                try
                {
                    // Blocks the UI thread for one second before the device is read back.
                    System.Threading.Thread.Sleep(1000);

                    

                    GARVATRO.Device.DeviceBase dev = GARVATRO.Device.DeviceFactory.Instance.getDeviceByHandle(deviceHandle);
                    // Devices whose DetectionID starts with SI, SJ or SK and whose DetectionVE is
                    // below 3298 get a warning with a link. Example: "3100" gives 3100, which
                    // shows the warning; "3300" shows none. A DetectionVE that Convert.ToInt32
                    // cannot parse throws, and the empty catch skips the check.
                    if (dev.DetectionID.StartsWith("SI") || dev.DetectionID.StartsWith("SJ") || dev.DetectionID.StartsWith("SK"))
                    {
                        int dveVal = Convert.ToInt32(dev.DetectionVE);
                        if (dveVal < 3298)
                        {
                            // old firmware
                            GARVATROModel.Instance.MessageBox.setButtons(MessageBoxControl.MessageButtons.OK);
                            GARVATROModel.Instance.MessageBox.setMessage((string)Application.Current.Resources["Msg_DetectionNewFirmware"]);
                            GARVATROModel.Instance.MessageBox.setMessageIcon(MessageBoxControl.MessageIcon.Warning);
                            GARVATROModel.Instance.MessageBox.setLink((string)Application.Current.Resources["Link_DetectionNewFirmware"]);
                            GARVATROModel.Instance.MessageBox.setWithDoNotAskAgain(false);
                            GARVATROModel.Instance.MessageBox.ShowBox(true);

                        }
                    }
                }
                catch (Exception)
                {

                }
				

				// The frame ends only after any warning box, so detectDevice returns after the
				// user has seen it.
				if (dispFrame != null)
					dispFrame.Continue = false;
			}
			else
			{
                GARVATRO.Controls.MessageBoxControl.Show((string)Application.Current.Resources["Msg_ErrorDetecting"]);
			}
        }

		/// <summary>
		/// Stops polling, returns false from detectDevice and ends the nested frame.
		/// </summary>
		private void btCancel_Click(object sender, RoutedEventArgs e)
		{
			panelTimerActive = false;
			keyTimer.Stop();
			this.modalResult = false;
			if (dispFrame != null)
				dispFrame.Continue = false;
		}

		/// <summary>
		/// Lists each candidate type by name with its ID as Tag. Selecting index 0 raises
		/// cbDevice_SelectionChanged, so deviceID follows the first entry.
		/// </summary>
		private void fillPossible(int[] devIDs)
		{
			cbDevice.Items.Clear();
			cbDevice.IsEnabled = true;
            foreach(int dev in devIDs)
			{
				cbDevice.Items.Add(new ComboBoxItem() { Content = DeviceFactory.Instance.getTypeName(dev), Tag = dev });
			}

			if (devIDs.Length > 0)
			{
				cbDevice.SelectedIndex = 0;
				setImagePreview(devIDs[0]);
			}
		}

		/// <summary>
		/// Bluetooth counterpart of fillPossible, feeding cbDeviceBT.
		/// </summary>
		private void fillPossibleBT(int[] devIDs)
		{
			cbDeviceBT.Items.Clear();
			cbDeviceBT.IsEnabled = true;
			foreach (int dev in devIDs)
			{
				cbDeviceBT.Items.Add(new ComboBoxItem() { Content = DeviceFactory.Instance.getTypeName(dev), Tag = dev });
			}

			if (devIDs.Length > 0)
			{
				cbDeviceBT.SelectedIndex = 0;
				setImagePreview(devIDs[0]);
			}
		}

        /// <summary>
        /// ANT+ counterpart of fillPossible, feeding cbDeviceANT.
        /// </summary>
        private void fillPossibleANT(int[] devIDs)
        {
            cbDeviceANT.Items.Clear();
            cbDeviceANT.IsEnabled = true;
            foreach (int dev in devIDs)
            {
                cbDeviceANT.Items.Add(new ComboBoxItem() { Content = DeviceFactory.Instance.getTypeName(dev), Tag = dev });
            }

            if (devIDs.Length > 0)
            {
                cbDeviceANT.SelectedIndex = 0;
                setImagePreview(devIDs[0]);
            }
        }

        /// <summary>
        /// The leading "-" entry with Tag -1 is preselected, so no demo device is chosen and OK
        /// stays off until the user picks one.
        /// </summary>
        private void fillDemo(int[] devIDs)
		{
			cbDemoDevice.Items.Clear();
			cbDemoDevice.IsEnabled = true;
			cbDemoDevice.Items.Add(new ComboBoxItem() { Content = "-", Tag = -1 });
			foreach (int dev in devIDs)
			{
				cbDemoDevice.Items.Add(new ComboBoxItem() { Content = DeviceFactory.Instance.getTypeName(dev), Tag = dev });
			}

			cbDemoDevice.SelectedIndex = 0;
		}

		/// <summary>
		/// Looks for "..\Media\pre{ID}.png", a path resolved against the process's current
		/// directory. Example: ID 27 gives "..\Media\pre27.png". If the file is missing, the
		/// preview button is hidden.
		/// </summary>
		private void setImagePreview(int devID)
		{
			FileInfo fi = new FileInfo("..\\Media\\pre" + devID + ".png");
			if (fi.Exists)
			{
				BitmapImage src = new BitmapImage(new Uri(fi.FullName, UriKind.Absolute));
				imgPreview.Source = src;
				btPreview.Visibility = Visibility.Visible;
			}
			else
				btPreview.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Prepares manual panel selection after a detection. It ends a running port scan, looks up
		/// the device of the active transport and explains panel use when its keyboard is invalid
		/// or needs a panel. It then enables the panel with port and direction and refills
		/// cbPanelPort.
		/// </summary>
		private void enablePanelPort()
		{
			if (this.inSearchDevice)
			{
				GARVATROModel.Instance.WaitingControl.hideWaiting();
				Mouse.OverrideCursor = null;
				this.inSearchDevice = false;
			}
			// isBluetooth takes precedence over isANT; with neither set, the COM-tab deviceID is
			// used.
			GARVATRO.DeviceList.Device dev = DeviceFactory.DeviceList.getDeviceByID((this.isBluetooth ? this.btDeviceID : (this.isANT ? this.antDeviceID : this.deviceID)));
			if (dev.Valid)
			{
				GARVATRO.DeviceList.DeviceKeyboard keyb = DeviceFactory.DeviceList.getKeyboardByName(dev.KeyboardName);
				bool keybHasUSB = false;
				if (keyb.Valid)
				{
					if (keyb.CanUseWithoutPanel)
					{
						// Reads the first character of RSID, so it needs RSID to be non-empty.
						if (this.isBluetooth && dev.RSID.Substring(0, 1) == "E")
						{
							// show panel usage info for preExpert @ BT:
							DeviceInfo.showInfo();
						}
						keybHasUSB = true;
					}
				}
				// Also reached when the keyboard entry is not Valid, so the message shows in that
				// case too.
				if (!keybHasUSB)
				{
					// Show information message:
					if (this.isBluetooth || this.isANT)
						GARVATRO.Controls.MessageBoxControl.Show((string)Application.Current.Resources["Msg_PanelBluetooth"]);
					else
						GARVATRO.Controls.MessageBoxControl.Show((string)Application.Current.Resources["Msg_PanelUSB"]);
				}
			}
			enablePanel(true, true, true);
			this.panelPortNeeded = true;
			cbPanelPort.Items.Clear();
			// Tag 0 keeps "-" below the > 0 test in cbPanelPort_SelectionChanged, so it triggers
			// no panel check.
			cbPanelPort.Items.Add(new ComboBoxItem() { Content = "-", Tag = 0 });
			foreach(int p in DeviceFactory.Instance.panelPorts(this.devPort))
			{
				cbPanelPort.Items.Add(new ComboBoxItem() { Content = "COM " + p, Tag = p });
			}
			
		}

		/// <summary>
		/// Casts the selected index directly to PanelDirection, so the order of cbPanelDirection's
		/// items must match the enum; with no selection the index is -1.
		/// </summary>
		public GARVATRO.Device.Common.PanelDirection getPanelDirection()
		{
			return (GARVATRO.Device.Common.PanelDirection)cbPanelDirection.SelectedIndex;
		}


		/// <summary>
		/// Stops key polling when the application closes; the dialog itself only pauses it.
		/// </summary>
		public void appClosed()
		{
			keyTimer.Stop();
		}

		/// <summary>
		/// Replaces btDevices with the paired device list when the enumeration completes. It binds
		/// only if the control is already loaded; otherwise UserControl_Loaded binds the list.
		/// </summary>
		private async void initBT()
		{
			this.btDevices = await GARVATRO.Device.Common.GetBlueToothDevicesAsync();
			if (this.IsLoaded)
				cbBTDevice.ItemsSource = this.btDevices;
		}

		/// <summary>
		/// Sets the start state each time the control loads: panel, OK and device combos disabled,
		/// the port list rebuilt with "-" first, demo types listed, and key polling started.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Panel initially disabled:
			enablePanel(false, false, false);
			this.panelPortNeeded = false;

			btOK.IsEnabled = false;
			cbDevice.IsEnabled = false;
			cbDeviceBT.IsEnabled = false;
			cbDeviceANT.IsEnabled = false;

            // COM-Ports:
            cbDevPort.Items.Clear();
			cbDevPort.Items.Add(new ComboBoxItem() { Content = "-", Tag = -1 });
            foreach (int port in DeviceFactory.Instance.devicePorts())
            {
                cbDevPort.Items.Add(new ComboBoxItem() { Content = "COM " + port, Tag = port });
            }


            // Demo-Devices:
            int[] demoDevs = { 27, 30, 46, 75, 63 };
            fillDemo(demoDevs);

            cbDevPort.SelectedIndex = 0;
            lbNoDeviceError.Visibility = Visibility.Collapsed;
            this.comNoDeviceVisible = false;
			this.antNoDeviceVisible = false;
			this.btNoDeviceVisible = false;
            // Assigning the properties to themselves runs their setters now that IsLoaded is true,
            // applying visuals that were skipped before loading.
            this.GearPanelType = this.GearPanelType;
			this.PanelType = this.PanelType;
			keyTimer.Start();

			// BT-Devices:
			this.cbBTDevice.ItemsSource = this.btDevices;
		}

        /// <summary>
        /// Runs on each timer tick. While panelTimerActive is set and keyPanelPressed reports keys,
        /// it reads which keys are down and which have been checked, marks the current tab's panel
        /// OK once all four are checked, and redraws the key images.
        /// </summary>
        private void keytrigger(object sender, EventArgs e)
        {
            if (this.panelTimerActive)
            {
				// read pressed buttons:
                bool keyTopDown = false;
                bool keyLeftDown = false;
                bool keyRightDown = false;
                bool keyBottomDown = false;
                if (DeviceFactory.Instance.keyPanelPressed(ref keyTopDown, ref keyLeftDown, ref keyRightDown, ref keyBottomDown))
                {
                    bool keyTopChecked = false;
                    bool keyLeftChecked = false;
                    bool keyRightChecked = false;
                    bool keyBottomChecked = false;
                    DeviceFactory.Instance.keyPanelChecked(ref keyTopChecked, ref keyLeftChecked, ref keyRightChecked, ref keyBottomChecked);
					// All four must be checked at the same time. Example: top, left and right
					// checked with bottom still unchecked changes nothing; the tick after bottom
					// is checked sets the tab's panel OK flag and enables OK if that tab has a
					// device.
					if (keyTopChecked && keyLeftChecked && keyRightChecked && keyBottomChecked)
					{
						if (curView == tiCOM)
						{
							this.comPanelOK = true;
							btOK.IsEnabled = (this.deviceID > -1);
						}
						else if (curView == tiBT)
						{
							this.btPanelOK = true;
							btOK.IsEnabled = (this.btDeviceID > -1);
						}
						else if (curView == tiANT)
						{
							this.antPanelOK = true;
							btOK.IsEnabled = (this.antDeviceID > -1);
						}
					}

                    // Maps panel keys to fields: left to 1, right to 2, top to 3 and bottom to 4,
                    // matching the images in refreshView.
                    Down1 = keyLeftDown;
                    Down2 = keyRightDown;
                    Down3 = keyTopDown;
                    Down4 = keyBottomDown;
                    Checked1 = keyLeftChecked;
                    Checked2 = keyRightChecked;
                    Checked3 = keyTopChecked;
                    Checked4 = keyBottomChecked;

                    this.refreshView();
                }
            }
        }


        /// <summary>
        /// Shows the red image for each checked key and the yellow image for each key currently
        /// down.
        /// </summary>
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
        /// Opens the large preview "..\Media\pre{ID}big.png" for the selected tab's device; any tab
        /// other than COM, Bluetooth or ANT+ uses the demo ID. A missing file does nothing.
        /// </summary>
        private void btPreview_Click(object sender, RoutedEventArgs e)
        {
			int devID = -1;
			if (tcDeviceType.SelectedItem == tiCOM)
				devID = this.deviceID;
			else if (tcDeviceType.SelectedItem == tiBT)
				devID = this.btDeviceID;
			else if (tcDeviceType.SelectedItem == tiANT)
				devID = this.antDeviceID;
			else
				devID = this.demoDeviceID;
			FileInfo fi = new FileInfo("..\\Media\\pre" + devID + "big.png");
            if (fi.Exists)
            {
				ImageViewer.ShowImage(fi.FullName);
            }
        }

		/// <summary>
		/// Starts a panel port search from the first entry; cbPanelPort_SelectionChanged then walks
		/// the list until a panel answers.
		/// </summary>
		private void btSearchPanelPort_Click(object sender, RoutedEventArgs e)
		{
			if (cbPanelPort.Items.Count == 0)
				return;
			// Searching for the first successful panel port:
			inSearchPanel = true;
			this.cbPanelPort.SelectedIndex = 0;
		}

		/// <summary>
		/// Needs at least one real port besides "-". The reset to index 0 happens before the wait
		/// starts and before inSearchDevice is set, so a handler run for "-" neither continues a
		/// scan nor hides this wait.
		/// </summary>
		private void btSearchDevicePort_Click(object sender, RoutedEventArgs e)
		{
			if (cbDevPort.Items.Count <= 1)
				return;
			this.cbDevPort.SelectedIndex = 0;

			// Start waiting:
            GARVATROModel.Instance.WaitingControl.showWaiting("");
            Mouse.OverrideCursor = Cursors.Wait;

			// Search for first successful device port:
			this.inSearchDevice = true;
			// selectNextDevice moves to index 1, whose SelectionChanged starts the first port
			// check. Example: entries "-" and COM 3 check COM 3 at once.
			if (!selectNextDevice())
			{
				// Finish cycle:
				GARVATROModel.Instance.WaitingControl.hideWaiting();
				Mouse.OverrideCursor = null;
				this.inSearchDevice = false;
			}
		}


		/// <summary>
		/// Routes the user's abort to the search that is running. checkANTDevice sets isANT before
		/// it starts, so an abort during an ANT+ search aborts ANT+; otherwise the Bluetooth check
		/// is aborted.
		/// </summary>
		private void WaitingControl_WaitingAborted(object sender, EventArgs e)
		{
			// GARVATRO-Detection abgebrochen
			if (isANT)
				DeviceFactory.Instance.abortCheckANTDevice();
            else
                DeviceFactory.Instance.abortCheckBTDevice();
        }
		

		/// <summary>
		/// Handles a Bluetooth check result in the same res scheme as searchDeviceEnd. On success
		/// it stores the address and smart flag and fills the Bluetooth candidates. Unlike the COM
		/// path there is no USB split: a panel port list is always offered through enablePanelPort.
		/// At the end it always removes the abort handler added when the search started.
		/// </summary>
		private void searchBTDeviceEnd(int res, ulong btaddr, bool isSmart)
		{
			int result = res;
			this.btDevID = DeviceFactory.Instance.getGeraeteIDInfo();
			lbDevID.Text = this.btDevID.Replace("\t", " ");
			this.panelPort = 0;


			if (result == 0)
			{
				// One possible device or more was detected:
				this.demo = false;
				// Marks Bluetooth as the active transport, so enablePanelPort looks up btDeviceID
				// and the abort handler targets Bluetooth.
				this.isBluetooth = true;
				this.isANT = false;
				this.isBTSmart = isSmart;
				this.devBTAddress = btaddr;
				// COM-Port not used for BT:
				// Get possible devices:
				int[] possibleDevices = DeviceFactory.Instance.getPossibleTypes();
				lbDevNumber.Content = "0";

				// At least one possible device was there...
				if (possibleDevices.Length > 0)
				{
					// ... take the first one:
					lbNoDeviceError.Visibility = Visibility.Collapsed;
					this.btNoDeviceVisible = false;
					btDeviceID = possibleDevices[0];
					// Bluetooth candidates go into cbDeviceBT; selecting the first entry sets
					// btDeviceID through CbDeviceBT_SelectionChanged.
					fillPossibleBT(possibleDevices);
					bool canEnableOK = true;

					GARVATRO.DeviceList.Device dev = DeviceFactory.DeviceList.getDeviceByID(this.btDeviceID);
					if (dev.Valid)
					{
						{
							GARVATRO.DeviceList.DeviceKeyboard keyb = DeviceFactory.DeviceList.getKeyboardByName(dev.KeyboardName);
							if (keyb.CanUseWithoutPanel)
							{
								if (keyb.HasGearPanels)
                                {
                                    if (keyb.Name == "KRE2")
                                    {
                                        this.GearPanelType = GearPanelTypes.None;
                                        this.PanelType = PanelTypes.KRE_2_Panel;
                                    }
                                    else
                                    {
                                        this.GearPanelType = GearPanelTypes.Campa;
                                        this.PanelType = PanelTypes.Premium_E;
                                    }
                                }
                                else
                                {
                                    this.GearPanelType = GearPanelTypes.None;
                                    if (keyb.Name == "SIKR")
										this.PanelType = PanelTypes.SK;
									if (keyb.Name == "ZALVEVEX1")
										this.PanelType = PanelTypes.Zalvevex;

                                    // LBKR: STB1 = Run711, STC1 = Zalvevex
                                    if (keyb.Name == "LBKR")
                                    {                                        
                                        if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STB1"))
                                        {
                                            this.PanelType = PanelTypes.Run711;
                                        }
                                        else if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STC1"))
                                        {
                                            this.PanelType = PanelTypes.Zalvevex;
                                        }
                                    }

                                    // KRE:
                                    if (keyb.Name == "KRE")
                                    {
                                        this.PanelType = PanelTypes.KRE_Unit;
                                    }
                                    else if (keyb.Name == "KRE2")
                                    {
                                        this.PanelType = PanelTypes.KRE_2_Panel;
                                    }

                                }
                                canEnableOK = true;
								this.btPanelOK = true;
							}
							else
							{
                                this.PanelType = PanelTypes.None;
                                this.GearPanelType = GearPanelTypes.None;
                                this.btPanelOK = false;
							}
                        }

                    }




					// Finish Detection Cycle:
					GARVATROModel.Instance.WaitingControl.hideWaiting();
					Mouse.OverrideCursor = null;

					// Enable OK button:
					btOK.IsEnabled = canEnableOK;
					// Fills the shared panel port list; for a keyboard that needs a panel,
					// btPanelOK stays false until all four keys are checked.
					enablePanelPort();
				}
				else
				{
					// no device there:
					lbNoDeviceError.Visibility = Visibility.Visible;
					this.btNoDeviceVisible = true;
					GARVATROModel.Instance.WaitingControl.hideWaiting();
					Mouse.OverrideCursor = null;
				}
			}
			else if (result > 0)
			{
				// One possible Devices was detected:
				this.demo = false;
				this.isBluetooth = true;
				this.isANT = false;
				this.isBTSmart = isSmart;
				this.devBTAddress = btaddr;
				lbNoDeviceError.Visibility = Visibility.Collapsed;
				this.btNoDeviceVisible = false;
				btDeviceID = result;
				cbDeviceBT.Items.Clear();
				cbDeviceBT.Items.Add(new ComboBoxItem() { Content = DeviceFactory.Instance.getTypeName(result), Tag = result });
				cbDeviceBT.SelectedIndex = 0;
				lbDevNumber.Content = btDeviceID.ToString();
				bool canEnableOK = true;

				GARVATRO.DeviceList.Device dev = DeviceFactory.DeviceList.getDeviceByID(this.btDeviceID);
				if (dev.Valid)
				{
					{
						GARVATRO.DeviceList.DeviceKeyboard keyb = DeviceFactory.DeviceList.getKeyboardByName(dev.KeyboardName);
						if (keyb.CanUseWithoutPanel)
						{
							if (keyb.HasGearPanels)
                            {
                                if (keyb.Name == "KRE2")
                                {
                                    this.GearPanelType = GearPanelTypes.None;
                                    this.PanelType = PanelTypes.KRE_2_Panel;
                                }
                                else
                                {
                                    this.GearPanelType = GearPanelTypes.Campa;
                                    this.PanelType = PanelTypes.Premium_E;
                                }
                            }
                            else
                            {
                                this.GearPanelType = GearPanelTypes.None;
                                if (keyb.Name == "SIKR")
									this.PanelType = PanelTypes.SK;
								if (keyb.Name == "ZALVEVEX1")
									this.PanelType = PanelTypes.Zalvevex;

                                // LBKR: STB1 = Run711, STC1 = Zalvevex
                                if (keyb.Name == "LBKR")
                                {
                                    if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STB1"))
                                    {
                                        this.PanelType = PanelTypes.Run711;
                                    }
                                    else if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STC1"))
                                    {
                                        this.PanelType = PanelTypes.Zalvevex;
                                    }
                                }

                                // KRE:
                                if (keyb.Name == "KRE")
                                {
                                    this.PanelType = PanelTypes.KRE_Unit;
                                }
                                else if (keyb.Name == "KRE2")
                                {
                                    this.PanelType = PanelTypes.KRE_2_Panel;
                                }

                            }
                            canEnableOK = true;
                            this.btPanelOK = true;
                        }
                        else
                        {
                            this.btPanelOK = false;
                            this.PanelType = PanelTypes.None;
                            this.GearPanelType = GearPanelTypes.None;
                        }
                    }
				}

				


				btOK.IsEnabled = canEnableOK;
				// Finish Detection Cycle:
				GARVATROModel.Instance.WaitingControl.hideWaiting();
				Mouse.OverrideCursor = null;
				enablePanelPort();
			}
			else
			{
				// No Device detected...
				lbNoDeviceError.Visibility = Visibility.Visible;
				this.btNoDeviceVisible = true;
				enablePanel(false, false, false);
				btOK.IsEnabled = false;
				// Clearing the transport flags means enablePanelPort and the abort handler no
				// longer treat Bluetooth as active.
				this.isBluetooth = false;
				this.isANT = false;
				this.isBTSmart = false;
				lbDevNumber.Content = "";
				cbDeviceBT.IsEnabled = false;
				panelTimerActive = false;
				// Finish Detection Cycle:
				GARVATROModel.Instance.WaitingControl.hideWaiting();
				Mouse.OverrideCursor = null;

				// -15 and -14 show the same update messages as on the COM tab.
				if (result == -15)
				{
					bool canUpdate = true;
					int lastID = DeviceFactory.Instance.getLastDeviceID();
					if (lastID > 0)
					{
						GARVATRO.DeviceList.Device dev = DeviceFactory.DeviceList.getDeviceByID(lastID);
						if (dev.Valid)
							canUpdate = true;
					}
					if (canUpdate)
						GARVATRO.Controls.MessageBoxControl.Show((string)Application.Current.Resources["Msg_FirmwareUpdateNeeded"]);
				}
				else if (result == -14)
				{
					GARVATRO.Controls.MessageBoxControl.Show((string)Application.Current.Resources["Msg_GARVATROUpdateNeeded"]);
				}
			}
			// Removing a new delegate of the same method removes the one added in
			// cbBTDevice_SelectionChanged, because delegates compare by target and method.
			GARVATROModel.Instance.WaitingControl.WaitingAborted -= new EventHandler(WaitingControl_WaitingAborted);

		}

		/// <summary>
		/// Starts the Bluetooth check for one address. A nonzero start result resets the Bluetooth
		/// state, ends the wait and removes the abort handler right here.
		/// </summary>
		private void checkBTDevice(ulong btAddr, bool isSmart)
		{
			this.isBTSmart = isSmart;
			int res = DeviceFactory.Instance.startCheckBTBluetoothDevice(btAddr, isSmart);
			// Check for valid result:
			if (res != 0)
			{
				// No BT-Device there...
				lbNoDeviceError.Visibility = Visibility.Visible;
				this.btNoDeviceVisible = true;
				enablePanel(false, false, false);
				btOK.IsEnabled = false;
				this.isBluetooth = false;
				this.isANT = false;
				lbDevID.Text = "";
				this.btDevID = "";
				lbDevNumber.Content = "";
				cbDeviceBT.IsEnabled = false;
				panelTimerActive = false;

				// Finish Detection Cycle:
				GARVATROModel.Instance.WaitingControl.hideWaiting();
				Mouse.OverrideCursor = null;

				GARVATROModel.Instance.WaitingControl.WaitingAborted -= new EventHandler(WaitingControl_WaitingAborted);
			}
		}

		/// <summary>
		/// Moves cbDevPort one entry down and reports whether there was one. Setting SelectedIndex
		/// raises cbDevPort_SelectionChanged synchronously, so the next port check runs before this
		/// returns. Example: with three entries, index 1 goes to 2 and returns true; at index 2 it
		/// returns false.
		/// </summary>
		private bool selectNextDevice()
		{
			// We are in the middle of the cycle, and started detecting device type id at current port...
			bool retval = false;
			int newIndex = cbDevPort.SelectedIndex + 1;
			if (newIndex < cbDevPort.Items.Count)
			{
				cbDevPort.SelectedIndex = newIndex;
				retval = true;
			}
			return retval;
		}

        /// <summary>
        /// The "-" entry has Tag -1 and disables OK; any ID above 0 selects that demo device and
        /// enables OK.
        /// </summary>
        private void cbDemoDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			if (cbDemoDevice.Items.Count > 0)
			{
				demoDeviceID = (int)(cbDemoDevice.SelectedItem as ComboBoxItem).Tag;
				if (demoDeviceID > 0)
				{
					setImagePreview(demoDeviceID);
					lbDevNumber.Content = demoDeviceID.ToString();
					lbDevID.Text = "";
					this.demo = true;
					btOK.IsEnabled = true;
				}
				else
					btOK.IsEnabled = false;
			}
		}

		/// <summary>
		/// Restores the shared labels from the new tab's saved state. OK and panel enabling are
		/// recomputed only on a real tab change, since curView still holds the previous tab until
		/// the last line. On the COM tab, OK needs both a device and comPanelOK; direction is
		/// enabled only when the tab's panel ID is above 0.
		/// </summary>
		private void tcDeviceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (tcDeviceType.SelectedItem == tiDEMO)
			{
				setImagePreview(this.demoDeviceID);
				lbDevNumber.Content = this.demoDeviceID > -1 ? this.demoDeviceID.ToString() : "";
				lbDevID.Text = "";
				panelTimerActive = false;
				lbNoDeviceError.Visibility = Visibility.Collapsed;
				if (this.curView != tiDEMO)
				{
					btOK.IsEnabled = (this.demoDeviceID > -1);
					// The demo tab never uses a panel, so the panel is disabled and polling stops.
					enablePanel(false, false, false);
				}
			}
			else if (tcDeviceType.SelectedItem == tiCOM)
			{
				setImagePreview(this.deviceID);
				lbDevNumber.Content = this.deviceID > -1 ? this.deviceID.ToString() : "";
				lbDevID.Text = this.comDevID;
				lbNoDeviceError.Visibility = comNoDeviceVisible ? Visibility.Visible : Visibility.Collapsed;
				if (this.curView != tiCOM)
				{
					btOK.IsEnabled = (this.deviceID > -1 && this.comPanelOK);
					enablePanel(this.deviceID > -1, this.panelPortNeeded, this.panelID > 0);
				}
			}
			else if (tcDeviceType.SelectedItem == tiBT)
			{
				setImagePreview(this.btDeviceID);
				lbDevNumber.Content = this.btDeviceID > -1 ? this.btDeviceID.ToString() : "";
				lbDevID.Text = this.btDevID;
				lbNoDeviceError.Visibility = btNoDeviceVisible ? Visibility.Visible : Visibility.Collapsed;
				if (this.curView != tiBT)
				{
					btOK.IsEnabled = (this.btDeviceID > -1 && this.btPanelOK);
					// Bluetooth and ANT+ always allow port selection, because their panels sit on
					// a separate COM port.
					enablePanel(this.btDeviceID > -1, true, this.btPanelID > 0);
				}
			}
            else if (tcDeviceType.SelectedItem == tiANT)
            {
                setImagePreview(this.antDeviceID);
                lbDevNumber.Content = this.antDeviceID > -1 ? this.antDeviceID.ToString() : "";
                lbDevID.Text = this.antDevID;
                lbNoDeviceError.Visibility = antNoDeviceVisible ? Visibility.Visible : Visibility.Collapsed;
                if (this.curView != tiANT)
                {
                    btOK.IsEnabled = (this.antDeviceID > -1 && this.antPanelOK);
                    enablePanel(this.antDeviceID > -1, true, this.antPanelID > 0);
                }
            }
            // Updated last so that the checks above compare against the tab the user left.
            curView = tcDeviceType.SelectedItem as TabItem;
		}

        /// <summary>
        /// User choice of gear panel; ignored while the GearPanelType setter is checking the
        /// buttons itself.
        /// </summary>
        private void rbCampa_Checked(object sender, RoutedEventArgs e)
        {
            if (internGearChange)
                return;
            this.GearPanelType = GearPanelTypes.Campa;
        }

        private void rbChangYow_Checked(object sender, RoutedEventArgs e)
        {
            if (internGearChange)
                return;
            this.GearPanelType = GearPanelTypes.ChangYou;
        }

        private void rbChampaErgoPower_Checked(object sender, RoutedEventArgs e)
        {
            if (internGearChange)
                return;
            this.GearPanelType = GearPanelTypes.ErgoPower;
        }

		/// <summary>
		/// Opens the help topic named by the Help_PCConnection resource.
		/// </summary>
		private void linkPCConnectionHelp_Click(object sender, RoutedEventArgs e)
		{
			HelpProvider.OpenHelp((string) Application.Current.Resources["Help_PCConnection"]);
		}

		/// <summary>
		/// Lists paired Bluetooth devices again; the combo is rebound when the list arrives.
		/// </summary>
		private void btRefreshDevices_Click(object sender, RoutedEventArgs e)
		{
			this.initBT();
		}

		/// <summary>
		/// Starts checking the chosen paired Bluetooth device. The abort handler is added before
		/// the abortable wait is shown and is removed by searchBTDeviceEnd or by checkBTDevice's
		/// failure path.
		/// </summary>
		private void cbBTDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cbBTDevice.SelectedItem != null && cbBTDevice.SelectedItem is GARVATRO.Device.Common.BTDevice)
			{
				GARVATRO.Device.Common.BTDevice dev = cbBTDevice.SelectedItem as GARVATRO.Device.Common.BTDevice;
				GARVATROModel.Instance.WaitingControl.WaitingAborted += new EventHandler(WaitingControl_WaitingAborted);
				GARVATROModel.Instance.WaitingControl.showWithAbort("Bluetooth");
				this.checkBTDevice((ulong)dev.PortAddress, dev.IsBTSmartDevice);
			}
		}

		/// <summary>
		/// Starts the ANT+ device search with an abortable wait, using the same abort handler as
		/// Bluetooth.
		/// </summary>
		private void BtSearchANT_Click(object sender, RoutedEventArgs e)
		{
			GARVATROModel.Instance.WaitingControl.WaitingAborted += new EventHandler(WaitingControl_WaitingAborted);
			GARVATROModel.Instance.WaitingControl.showWithAbort("ANT+");
			this.checkANTDevice();
		}

		/// <summary>
		/// ANT+ counterpart of cbDevice_SelectionChanged, keeping antDeviceID in step with the
		/// chosen candidate.
		/// </summary>
		private void CbDeviceANT_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cbDeviceANT.Items.Count > 0)
			{
				antDeviceID = (int)(cbDeviceANT.SelectedItem as ComboBoxItem).Tag;
				setImagePreview(antDeviceID);
				lbDevNumber.Content = antDeviceID.ToString();
			}
		}

		/// <summary>
		/// Starts the ANT+ search. isANT is set first so that an abort is routed to ANT+; a nonzero
		/// start result resets the ANT+ state and ends the wait here.
		/// </summary>
		private void checkANTDevice()
		{
			this.isANT = true;
			int res = DeviceFactory.Instance.startCheckANTDevice();
			// Check for valid result:
			if (res != 0)
			{
				// No ANT-Device there...
				lbNoDeviceError.Visibility = Visibility.Visible;
				this.antNoDeviceVisible = true;
				enablePanel(false, false, false);
				btOK.IsEnabled = false;
				this.isANT = false;
				lbDevID.Text = "";
				this.antDevID = "";
				lbDevNumber.Content = "";
				cbDeviceANT.IsEnabled = false;
				panelTimerActive = false;

				// Finish Detection Cycle:
				GARVATROModel.Instance.WaitingControl.hideWaiting();
				Mouse.OverrideCursor = null;

				GARVATROModel.Instance.WaitingControl.WaitingAborted -= new EventHandler(WaitingControl_WaitingAborted);
			}
		}

		/// <summary>
		/// Handles an ANT+ search result in the same res scheme as the Bluetooth handler. The
		/// device number is stored before the result is checked, so it is overwritten even when
		/// nothing was found. At the end it always removes the abort handler.
		/// </summary>
		private void searchANTDeviceEnd(int res, ushort deviceNumber)
		{
			int result = res;
			antDeviceNumber = deviceNumber;
			this.antDevID = DeviceFactory.Instance.getGeraeteIDInfo();
			lbDevID.Text = this.antDevID.Replace("\t", " ");
			this.panelPort = 0;


			if (result == 0)
			{
				// One possible device or more was detected:
				this.demo = false;
				this.isBluetooth = false;
				// Marks ANT+ as the active transport, so enablePanelPort looks up antDeviceID.
				this.isANT = true;
				this.isBTSmart = false;
				// COM-Port not used:
				// Get possible devices:
				int[] possibleDevices = DeviceFactory.Instance.getPossibleTypes();
				lbDevNumber.Content = "0";

				// At least one possible device was there...
				if (possibleDevices.Length > 0)
				{
					// ... take the first one:
					lbNoDeviceError.Visibility = Visibility.Collapsed;
					this.antNoDeviceVisible = false;
					antDeviceID = possibleDevices[0];
					// ANT+ candidates go into cbDeviceANT; selecting the first entry sets
					// antDeviceID through CbDeviceANT_SelectionChanged.
					fillPossibleANT(possibleDevices);
					bool canEnableOK = true;

					GARVATRO.DeviceList.Device dev = DeviceFactory.DeviceList.getDeviceByID(this.antDeviceID);
					if (dev.Valid)
					{
						{
							GARVATRO.DeviceList.DeviceKeyboard keyb = DeviceFactory.DeviceList.getKeyboardByName(dev.KeyboardName);
							if (keyb.CanUseWithoutPanel)
							{
								if (keyb.HasGearPanels)
                                {
                                    if (keyb.Name == "KRE2")
                                    {
                                        this.GearPanelType = GearPanelTypes.None;
                                        this.PanelType = PanelTypes.KRE_2_Panel;
                                    }
                                    else
                                    {
                                        this.GearPanelType = GearPanelTypes.Campa;
                                        this.PanelType = PanelTypes.Premium_E;
                                    }
                                }
                                else
                                {
                                    this.GearPanelType = GearPanelTypes.None;
                                    if (keyb.Name == "SIKR")
										this.PanelType = PanelTypes.SK;
									if (keyb.Name == "ZALVEVEX1")
										this.PanelType = PanelTypes.Zalvevex;

                                    // LBKR: STB1 = Run711, STC1 = Zalvevex
                                    if (keyb.Name == "LBKR")
                                    {
                                        if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STB1"))
                                        {
                                            this.PanelType = PanelTypes.Run711;
                                        }
                                        else if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STC1"))
                                        {
                                            this.PanelType = PanelTypes.Zalvevex;
                                        }
                                    }

                                    // KRE:
                                    if (keyb.Name == "KRE")
                                    {
                                        this.PanelType = PanelTypes.KRE_Unit;
                                    }
                                    else if (keyb.Name == "KRE2")
                                    {
                                        this.PanelType = PanelTypes.KRE_2_Panel;
                                    }

                                }
                                canEnableOK = true;
								this.antPanelOK = true;
							}
                            else
                            {
                                this.PanelType = PanelTypes.None;
                                this.GearPanelType = GearPanelTypes.None;
                                this.antPanelOK = false;
                            }
                        }
                    }




					// Finish Detection Cycle:
					GARVATROModel.Instance.WaitingControl.hideWaiting();
					Mouse.OverrideCursor = null;

					// Enable OK button:
					btOK.IsEnabled = canEnableOK;
					// Fills the shared panel port list; antPanelOK stays false until keys are
					// checked if the keyboard needs a panel.
					enablePanelPort();
				}
				else
				{
					// no device there:
					lbNoDeviceError.Visibility = Visibility.Visible;
					this.antNoDeviceVisible = true;
					GARVATROModel.Instance.WaitingControl.hideWaiting();
					Mouse.OverrideCursor = null;
				}
			}
			else if (result > 0)
			{
				// One possible Devices was detected:
				this.demo = false;
				this.isBluetooth = false;
				this.isANT = true;
				this.isBTSmart = false;
				lbNoDeviceError.Visibility = Visibility.Collapsed;
				this.antNoDeviceVisible = false;
				antDeviceID = result;
				cbDeviceANT.Items.Clear();
				cbDeviceANT.Items.Add(new ComboBoxItem() { Content = DeviceFactory.Instance.getTypeName(result), Tag = result });
				cbDeviceANT.SelectedIndex = 0;
				lbDevNumber.Content = antDeviceID.ToString();
				bool canEnableOK = true;

				GARVATRO.DeviceList.Device dev = DeviceFactory.DeviceList.getDeviceByID(this.antDeviceID);
				if (dev.Valid)
				{
					{
						GARVATRO.DeviceList.DeviceKeyboard keyb = DeviceFactory.DeviceList.getKeyboardByName(dev.KeyboardName);
						if (keyb.CanUseWithoutPanel)
						{
							if (keyb.HasGearPanels)
                            {
                                if (keyb.Name == "KRE2")
                                {
                                    this.GearPanelType = GearPanelTypes.None;
                                    this.PanelType = PanelTypes.KRE_2_Panel;
                                }
                                else
                                {
                                    this.GearPanelType = GearPanelTypes.Campa;
                                    this.PanelType = PanelTypes.Premium_E;
                                }
                            }
                            else
                            {
                                this.GearPanelType = GearPanelTypes.None;
                                if (keyb.Name == "SIKR")
									this.PanelType = PanelTypes.SK;
								if (keyb.Name == "ZALVEVEX1")
									this.PanelType = PanelTypes.Zalvevex;

                                // LBKR: STB1 = Run711, STC1 = Zalvevex
                                if (keyb.Name == "LBKR")
                                {
                                    if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STB1"))
                                    {
                                        this.PanelType = PanelTypes.Run711;
                                    }
                                    else if ((DeviceFactory.Instance).getLastDetectionID().StartsWith("STC1"))
                                    {
                                        this.PanelType = PanelTypes.Zalvevex;
                                    }
                                }

                                // KRE:
                                if (keyb.Name == "KRE")
                                {
                                    this.PanelType = PanelTypes.KRE_Unit;
                                }
                                else if (keyb.Name == "KRE2")
                                {
                                    this.PanelType = PanelTypes.KRE_2_Panel;
                                }

                            }
                            canEnableOK = true;
                            this.antPanelOK = true;
                        }
                        else
                        {
                            this.antPanelOK = false;
                            this.PanelType = PanelTypes.None;
                            this.GearPanelType = GearPanelTypes.None;
                        }
                    }
				}





				btOK.IsEnabled = canEnableOK;
				// Finish Detection Cycle:
				GARVATROModel.Instance.WaitingControl.hideWaiting();
				Mouse.OverrideCursor = null;
				enablePanelPort();
			}
			else
			{
				// No Device detected...
				lbNoDeviceError.Visibility = Visibility.Visible;
				this.antNoDeviceVisible = true;
				enablePanel(false, false, false);
				btOK.IsEnabled = false;
				this.isBluetooth = false;
				this.isANT = false;
				this.isBTSmart = false;
				lbDevNumber.Content = "";
				cbDeviceANT.IsEnabled = false;
				panelTimerActive = false;
				// Finish Detection Cycle:
				GARVATROModel.Instance.WaitingControl.hideWaiting();
				Mouse.OverrideCursor = null;
			}
			// Removes the handler added by BtSearchANT_Click.
			GARVATROModel.Instance.WaitingControl.WaitingAborted -= new EventHandler(WaitingControl_WaitingAborted);

		}

		/// <summary>
		/// Searches for an ANT+ cadence sensor. This uses a separate abort handler so that an abort
		/// reaches the sensor search, not the device search. The previous number is cleared first,
		/// so connectANTDevice receives 0 unless this search finds a sensor. Example label: no
		/// manufacturer and device number 12345 gives "Cadence Sensor: 12345".
		/// </summary>
		private async void BtSearchANT_CAD_Click(object sender, RoutedEventArgs e)
		{

			this.antCADDeviceNumber = 0;

			lbCADResult.Content = "";

			GARVATROModel.Instance.WaitingControl.WaitingAborted += new EventHandler(WaitingControl_WaitingAborted1);
			GARVATROModel.Instance.WaitingControl.showWithAbort("ANT+ Cadence Sensor");

			// A new search object each time; WaitingControl_WaitingAborted1 aborts whichever one
			// is current.
			this.cadDevice = new GARVATRO.Device.ANT.CADDevice();
			await this.cadDevice.GetANTCADSensors();

			GARVATROModel.Instance.WaitingControl.hideWaiting();
			GARVATROModel.Instance.WaitingControl.WaitingAborted -= new EventHandler(WaitingControl_WaitingAborted1);

			if (this.cadDevice.FoundSensor)
			{
				this.antCADDeviceNumber = this.cadDevice.DeviceNumber;
				this.lbCADResult.Content = "Cadence Sensor: " + (this.cadDevice.Manufacturer.HasValue ? this.cadDevice.Manufacturer.Value.ToString() + " " : "") + this.cadDevice.DeviceNumber.ToString();
			}
			else
			{
				this.lbCADResult.Content = "Kein Sensor gefunden";
			}

		}

		/// <summary>
		/// Forwards the abort to the running cadence search; the null check covers an abort before
		/// any search object exists.
		/// </summary>
		private void WaitingControl_WaitingAborted1(object sender, EventArgs e)
		{
			// ANT+ Sensor-Suche abgebrochen
			if (this.cadDevice != null)
				this.cadDevice.AbortANTCADSearch();
		}
	}

        #endregion
}
