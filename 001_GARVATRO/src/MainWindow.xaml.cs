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
        /// given it closes.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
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
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GARVATROModel.Instance.Controller.closeApp();
        }

        private void ccMain_OnAnimationDone(object sender, EventArgs e)
        {
            GARVATROModel.Instance.View.MainAnimationDone(sender, e);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys configured in the keyboard settings come first, then the arrow and +/- keys.
            if (Config.Instance.Keyboard.Activate &&
                !Config.Instance.Keyboard.BlockGlobalLeft &&
                e.Key == KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeLeft))
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardLeft(true, true);
                return;
            }
            if (Config.Instance.Keyboard.Activate &&
                !Config.Instance.Keyboard.BlockGlobalRight &&
                e.Key == KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeRight))
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardRight(true, true);
                return;
            }
            if (Config.Instance.Keyboard.Activate &&
                !Config.Instance.Keyboard.BlockGlobalUp &&
                e.Key == KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeUp))
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardUp(true, true);
                return;
            }
            if (Config.Instance.Keyboard.Activate &&
                !Config.Instance.Keyboard.BlockGlobalDown &&
                e.Key == KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeDown))
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardDown(true, true);
                return;
            }

            if (e.Key == Key.Left)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardLeft(true, false);
            else if (e.Key == Key.Right)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardRight(true, false);
            else if (e.Key == Key.Up)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardUp(true, false);
            else if (e.Key == Key.Down)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardDown(true, false);
            else if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardMinus(true);
            else if (e.Key == Key.OemPlus || e.Key == Key.Add)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardPlus(true);
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (Config.Instance.Keyboard.Activate &&
                !Config.Instance.Keyboard.BlockGlobalLeft &&
                e.Key == KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeLeft))
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardLeft(false, true);
                return;
            }
            if (Config.Instance.Keyboard.Activate &&
                !Config.Instance.Keyboard.BlockGlobalRight &&
                e.Key == KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeRight))
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardRight(false, true);
                return;
            }
            if (Config.Instance.Keyboard.Activate &&
                !Config.Instance.Keyboard.BlockGlobalUp &&
                e.Key == KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeUp))
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardUp(false, true);
                return;
            }
            if (Config.Instance.Keyboard.Activate &&
                !Config.Instance.Keyboard.BlockGlobalDown &&
                e.Key == KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeDown))
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardDown(false, true);
                return;
            }
            if (Config.Instance.Keyboard.Activate &&
                !Config.Instance.Keyboard.BlockGlobalFullscreen &&
                e.Key == KeyInterop.KeyFromVirtualKey(Config.Instance.Keyboard.KeyCodeFullscreen))
            {
                e.Handled = GARVATROModel.Instance.Controller.FullscreenView(false);
                return;
            }

            if (e.Key == Key.Left)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardLeft(false, false);
            else if (e.Key == Key.Right)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardRight(false, false);
            else if (e.Key == Key.Up)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardUp(false, false);
            else if (e.Key == Key.Down)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardDown(false, false);
            else if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardMinus(false);
            else if (e.Key == Key.OemPlus || e.Key == Key.Add)
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardPlus(false);
        }
    }
}
