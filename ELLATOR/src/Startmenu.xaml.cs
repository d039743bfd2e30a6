/*
 * A user control that reacts to a key panel and a remote controller by opening the start menu and
 * running the chosen action, and forwards its button clicks to the shared model's controller. Key
 * input only flows while the panel is active: SetPanelActive and SetPanelInactive switch the key
 * executer and set or clear the remote menu together.
 */
using System.Windows;
using System.Windows.Controls;
using PELLERIX.Controls;
using PELLERIX.Common;
using GARVATRO.DataModel;

namespace GARVATRO {
    /// <summary>
    /// Interaction logic for Startmenu.xaml
    /// </summary>
    public partial class Startmenu : UserControl {
        /// <summary>
        /// Created once in the constructor and registered under the name "Startmenu"; it raises the
        /// button and controller events handled below.
        /// </summary>
        private KeyMapperExecuter keyExec;

        public Startmenu() {
            InitializeComponent();

            keyExec = new KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper, "Startmenu");
            // Only the down slot gets a real symbol and every other slot is ksNone, so the down
            // key is the only button this panel reacts to.
            keyExec.setSymbols(GARVATRO.Device.Common.KeySymbols.ksNone, GARVATRO.Device.Common.KeySymbols.ksNone,
                GARVATRO.Device.Common.KeySymbols.ksDown, GARVATRO.Device.Common.KeySymbols.ksNone, false, false);
            keyExec.setControllerSymbols(GARVATRO.Device.Common.KeySymbols.ksNone, GARVATRO.Device.Common.KeySymbols.ksNone,
                GARVATRO.Device.Common.KeySymbols.ksDown, GARVATRO.Device.Common.KeySymbols.ksNone, GARVATRO.Device.Common.KeySymbols.ksNone);
            keyExec.ButtonDownPressed += new ButtonPressEvent(keyExec_ButtonDownPressed);
            keyExec.OnControllerEvent += new DeviceControllerEvent(keyExec_OnControllerEvent);
        }

        public void SetPanelActive() {
            // Activation and the remote start menu are switched together; SetPanelInactive undoes
            // both.
            keyExec.setActive();
            PanelMenu.setRemoteStartMenu();
        }

        public void SetPanelInactive() {
            keyExec.setInactive();
            PanelMenu.clearRemoteMenu();
        }

        private void keyExec_OnControllerEvent(int handle, GARVATRO.Device.ControllerKeys key, int state) {
            // A state of 0 is ignored, so only a nonzero state reaches the OK check.
            if (state == 0) {
                return;
            }
            // The OK key (the one that shows the menu symbol) opens the start menu; the action runs
            // only when showStartMenu reports it was shown.
            if (key == GARVATRO.Device.ControllerKeys.ckOk) {
                if (PanelMenu.showStartMenu()) {
                    GARVATROModel.Instance.PanelMenuControl.executeAction();
                }
            }
        }

        private void keyExec_ButtonDownPressed(bool press) {
            // The action runs when press is false, so it fires on release, not on the initial
            // press.
            if (!press) {
                if (PanelMenu.showStartMenu()) {
                    GARVATROModel.Instance.PanelMenuControl.executeAction();
                }
            }
        }

        private void btRender_Click(object sender, RoutedEventArgs e) {
        }

        private void btLogin_Click(object sender, RoutedEventArgs e) {
            // The login request goes through the shared model's controller with the fixed argument
            // -1.
            GARVATROModel.Instance.Controller.LoginUser(-1);
        }

        private void btStudioMode_Click(object sender, RoutedEventArgs e) {
            GARVATROModel.Instance.Controller.StudioModus();
        }

        private void btEvaluation_Click(object sender, RoutedEventArgs e) {
            GARVATROModel.Instance.Controller.MultiUserEvaluation();
        }

        private void btDevicePrograms_Click(object sender, RoutedEventArgs e) {
            GARVATROModel.Instance.Controller.CustomizeDevicePrograms();
        }

        private void btSettings_Click(object sender, RoutedEventArgs e) {
            GARVATROModel.Instance.Controller.ShowGeneralSettings();
        }

        private void btInfo_Click(object sender, RoutedEventArgs e) {
            GARVATROInfo.showInfo();
        }
    }
}
