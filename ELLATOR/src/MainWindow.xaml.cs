using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GARVATRO.DataModel;

namespace GARVATRO
{
    /// <summary>
    /// The program's window (App.xaml's StartupUri). It shows the view model's current screen, the
    /// modal controls above it (GARVATROModel.ModalContent), the waiting overlay and the touch
    /// panel, and passes the keyboard to the key panel mapper as the fullscreen window does.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            GARVATROModel.Instance.MainWindow = this;
            GARVATROModel.Instance.ModalContent = this.gridModal;
            GARVATROModel.Instance.WaitingControl = this.waitingControl;
            this.DataContext = GARVATROModel.Instance;
        }

        /// <summary>
        /// Shows or hides the waiting overlay; withAbort offers its abort button.
        /// </summary>
        public void ShowWaiting(bool show, string message = "", bool withAbort = false)
        {
            if (show)
            {
                if (withAbort)
                    this.waitingControl.showWithAbort(message);
                else
                    this.waitingControl.showWaiting(message);
            }
            else
            {
                this.waitingControl.hideWaiting();
            }
        }

        /// <summary>
        /// Makes the screens that are kept for the whole run, then asks for the licence: without a
        /// valid software licence the program runs only as an activated demo, and when neither is
        /// given it closes. Then it asks the update server of the settings for a newer version;
        /// the update dialog offers one.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.initControls();

            if (GARVATRODataModel.DemoVersion)
            {
                bool licensed;
                if (GARVATROModel.Instance.DataModel.NeedDemoActivation)
                    licensed = ActivationControl.Activate();
                else
                    licensed = GARVATROModel.Instance.Controller.activateDemo();
                if (!licensed)
                {
                    Application.Current.Shutdown();
                    return;
                }
            }
            if (await GARVATROModel.Instance.Update.checkUpdate(Config.Instance.UpdateAddress))
                Update.Show(String.Format(GARVATROModel.GetResource("Msg_UpdateAvailable"), GARVATROModel.Instance.Update.NewVersion), GARVATROModel.Instance.Update.InfoUrl);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GARVATROModel.Instance.Controller.closeApp();
        }

        private void ccMain_OnAnimationDone(object sender, EventArgs e)
        {
            GARVATROModel.Instance.View.MainAnimationDone(sender, e);
        }

        // The same keys as the fullscreen window: configured keys, key panel and training keys.
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            GARVATROModel.Instance.FullScreenWindow.Window_PreviewKeyDown(sender, e);
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            GARVATROModel.Instance.FullScreenWindow.Window_PreviewKeyUp(sender, e);
        }
    }
}
