/*
 * Shows the user menu, forwards key-panel and controller input to the logged-in panel menu, and
 * manages ANT+ heart-rate sensors. The constructor shows the heart-rate grid when needed, merges
 * the application resources and sets up a key executer for the "UserMenu" panel. It then
 * subscribes to button, controller and data-model events. SetPanelActive and SetPanelInactive
 * switch that executer on or off together with the remote menu. The sensor search shows a waiting
 * overlay and awaits an ANT scan. If it succeeds, it replaces the stored sensor config, saves it,
 * refreshes the sensor list and selects the last sensor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GARVATRO;
using GARVATRO.DataModel;
using GARVATRO.Database;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using GARVATRO.Controls;
using System.Windows.Controls.Primitives;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für UserMenu.xaml
    /// </summary>
    public partial class UserMenu : UserControl
    {
        /// <summary>
        /// Turns key-panel and controller input into the events handled below; SetPanelActive and
        /// SetPanelInactive switch it on and off.
        /// </summary>
        KeyMapperExecuter keyExec;
        bool intern;

        #region Life and Death

        public UserMenu()
        {
            InitializeComponent();

            // The sensor grid is shown if heart-rate devices are turned on in the data model or if
            // ANT hardware is present.
            gridHeartRateSensor.Visibility = GARVATRODataModel.ActivateHeartRateDevices || ANTManager.Instance.ANTPresent  ? Visibility.Visible : Visibility.Collapsed; 
            Resources.MergedDictionaries.Add(Application.Current.Resources);
            keyExec = new KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper, "UserMenu");
            // Only the third slot is given a symbol, the menu symbol; the same layout is used for
            // the controller symbols below.
            keyExec.setSymbols(KeySymbols.NoSymbol, KeySymbols.NoSymbol, KeySymbols.ksMENU, KeySymbols.NoSymbol, false, false);
            keyExec.setControllerSymbols(KeySymbols.NoSymbol, KeySymbols.NoSymbol, KeySymbols.ksMENU, KeySymbols.NoSymbol, KeySymbols.NoSymbol);
            keyExec.ButtonDownPressed += new ButtonPressEvent(keyExec_ButtonDownPressed);
            keyExec.OnControllerEvent += new DeviceControllerEvent(keyExec_OnControllerEvent); 
            GARVATROModel.Instance.DataModel.PropertyChanged += new PropertyChangedEventHandler(DataModel_PropertyChanged);
            Loaded += new RoutedEventHandler(UserMenu_Loaded);
        }

        void UserMenu_Loaded(object sender, RoutedEventArgs e)
        {
            GARVATRODataModel.Instance.updateHeartRateSensors();
        }

        public void SetPanelActive()
        {
            keyExec.setActive();
            PanelMenu.setRemoteLoggedInMenu();
        }

        public void SetPanelInactive()
        {
            keyExec.setInactive();
            PanelMenu.clearRemoteMenu();
        }

        #endregion Life and Death

        // Controller event occured
        void keyExec_OnControllerEvent(int handle, ControllerKeys key, int state)
        {
            // Down pressed
            if (state != 0)
            {
                // OK and Info both open the logged-in menu, but only while a key is pressed,
                // not on release.
                if (key == ControllerKeys.ckOk || key == ControllerKeys.ckInfo)
                {
                    // executeAction runs only if showLoggedInMenu returns true.
                    if (PanelMenu.showLoggedInMenu())
                        GARVATROModel.Instance.PanelMenuControl.executeAction();
                }
            }

        }

        void keyExec_ButtonDownPressed(bool press)
        {
            // This handler acts only when press is false, whereas the controller handler acts
            // while the key is held.
            if (!press)
            {
                if (PanelMenu.showLoggedInMenu())
                    GARVATROModel.Instance.PanelMenuControl.executeAction();
            }
        }

        private void ccContent_OnAnimationDone(object sender, EventArgs e)
        {
            GARVATROModel.Instance.View.UserViewAnimationDone(sender, e);
        }

        private void DataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void linkHRInfo_Click(object sender, RoutedEventArgs e)
        {
            // The info dialog opens only when a current heart rate exists; otherwise the click
            // does nothing.
            if (GARVATROModel.Instance.DataModel.CurrentHeartRate != null)
                HeartRateInfoControl.ShowInfo();
        }

        private void CbHeartRateDeviceAsSingleSource_Checked(object sender, RoutedEventArgs e)
        {
            // Toggling the checkbox updates the current user, and does nothing when no user is
            // logged in.
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                GARVATROModel.Instance.DataModel.CurrentUser.update();
            }
        }

        private async void LinkHRSearch_Click(object sender, RoutedEventArgs e)
        {
            // The handler is attached before the wait starts so that an abort during the scan
            // stops the ANT search. It is detached afterwards so that repeated clicks don't stack
            // handlers.
            GARVATROModel.Instance.WaitingControl.WaitingAborted += new EventHandler(WaitingControl_WaitingAborted);
            GARVATROModel.Instance.ShowWaiting(true, GARVATROModel.GetResource("Msg_WaitingANTHR"), true);

            List<HeartRateInfo> devices = await HeartRateTracker.Instance.GetANTHeartRateSensors();

            GARVATROModel.Instance.ShowWaiting(false);
            GARVATROModel.Instance.WaitingControl.WaitingAborted -= new EventHandler(WaitingControl_WaitingAborted);

            // If the user aborted, the scan result is dropped and no message appears.
            if (!GARVATROModel.Instance.WaitingControl.Aborted)
            {
                if (devices.Count > 0)
                {
                    // Each successful search replaces all stored ANT+ sensor entries instead of
                    // adding to them.
                    Config.Instance.AntPlusHeartRate.Clear();
                    foreach (var d in devices)
                    {
                        GARVATRO.DataModel.ANTPlusHeartRateConfig conf = new ANTPlusHeartRateConfig();
                        conf.DeviceName = d.Name;
                        // The device number is taken from the ID after its first four characters.
                        // For example, if those characters are "1234", the number is 1234. Text
                        // that is not a number, or a value above 65535, makes Convert throw.
                        conf.DeviceNumber = Convert.ToUInt16(d.ID.Substring(4));
                        Config.Instance.AntPlusHeartRate.Add(conf);
                    }
                    Config.saveConfig();
                    GARVATRODataModel.Instance.updateHeartRateSensors();
                    // LastOrDefault selects the last listed sensor, or null if the refreshed list
                    // is empty.
                    GARVATRODataModel.Instance.SelectedHeartRateSensor = GARVATRODataModel.Instance.HeartRateSensors.LastOrDefault();
                    // The message names only the first device found, even when several were
                    // stored.
                    MessageBoxControl.Show(GARVATROModel.GetResource("Msg_ANTHR_Caption"), string.Format(GARVATROModel.GetResource("Msg_ANTHR_Found"), devices[0].Name));
                }
                else
                {
                    MessageBoxControl.ShowError(GARVATROModel.GetResource("Msg_ANTHR_Caption"), GARVATROModel.GetResource("Msg_ANTHR_NotFound"));
                }
            }
        }

        void WaitingControl_WaitingAborted(object sender, EventArgs e)
        {
            // Runs when the waiting overlay is aborted and stops the ANT scan that
            // LinkHRSearch_Click is awaiting.
            HeartRateTracker.Instance.AbortANTHeartRateSearch();
        }
    }
    
}
