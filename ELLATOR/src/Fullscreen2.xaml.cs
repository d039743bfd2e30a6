/*
 * Runs the full-screen training window. It places itself on the configured monitor and lays out
 * either a program view or an animated course view, depending on the training controller. Device
 * panel and controller input comes in through a KeyMapperExecuter built once in the constructor.
 * Keyboard input goes to the preview handlers, which forward it to the shared key panel mapper or
 * the training controller. Input is enabled by SetPanelActive, which showFullscreen calls at its
 * end, and disabled by SetPanelInactive. The window will not close until AppClosed has set the
 * closing flag, and it forces itself back to maximized whenever it moves.
 */
using GARVATRO.DataModel;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;

namespace GARVATRO
{
    public partial class Fullscreen2 : Window
    {
        /// <summary>
        /// Maps device panel keys for this window under the name "FullScreen". It is created once
        /// in the constructor and then only switched on and off by SetPanelActive and
        /// SetPanelInactive.
        /// </summary>
        KeyMapperExecuter keyExec = null;
        /// <summary>
        /// Read by OnClosing to decide whether a close may proceed; only AppClosed sets it, and
        /// nothing resets it.
        /// </summary>
        bool closing = false;

        /// <summary>
        /// Layout and visibility state for this window only. It is separate from the DataContext,
        /// which is the shared GARVATROModel instance.
        /// </summary>
        private FullscreenModel _model = new FullscreenModel();
        public FullscreenModel Model
        {
            get
            {
                return _model;
            }
        }

        /// <summary>
        /// Wires everything once: the key mapper with the menu symbol in the third position of both
        /// symbol sets and None elsewhere, its four handlers, window move and load events, and
        /// course changes on the shared training controller.
        /// </summary>
        public Fullscreen2()
        {
            InitializeComponent();
            this.DataContext = GARVATROModel.Instance;

            keyExec = new KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper, "FullScreen");
            keyExec.setSymbols(KeySymbols.None, KeySymbols.None, KeySymbols.ksMENU, KeySymbols.None, false, false);
            keyExec.setControllerSymbols(KeySymbols.None, KeySymbols.None, KeySymbols.ksMENU, KeySymbols.None, KeySymbols.None);
            keyExec.ButtonDownPressed += new ButtonPressEvent(keyExec_ButtonDownPressed);
            keyExec.OnControllerEvent += new DeviceControllerEvent(keyExec_OnControllerEvent);
            keyExec.ButtonMinusPressed += new ButtonPressEvent(keyExec_ButtonMinusPressed);
            keyExec.ButtonPlusPressed += new ButtonPressEvent(keyExec_ButtonPlusPressed);

            this.LocationChanged += new EventHandler(FullScreen_LocationChanged);
            this.Loaded += new RoutedEventHandler(FullScreen_Loaded);
            GARVATROModel.Instance.TrainingController.PropertyChanged += TrainingController_PropertyChanged;

            // Topmost is set only when the data model reports Windows 10; on other systems the
            // window keeps normal z-order.
            if (GARVATRODataModel.IsWindows10)
            {
                Topmost = true;
            }
        }

        /// <summary>
        /// Reloads only the order of values in the user status panel, without placing, showing or
        /// re-laying out the window.
        /// </summary>
        public void ReloadUserStatusValueOrder()
        {
            userStatus.loadValueOrder();
        }

        /// <summary>
        /// The order of steps matters: value order is reloaded, the window is placed, it is shown,
        /// and only then are margins computed from userStatus and clockBorder ActualHeight, so
        /// those elements must already be measured for the margins to be right.
        /// </summary>
        public void showFullscreen()
        {
            userStatus.loadValueOrder();
            // A negative or out-of-range screen index skips placement and the window stays where
            // it is. Otherwise the window is set to Normal so the position can change; for a
            // working area starting at left 1920, Left becomes 1925, and the LocationChanged
            // handler then maximizes it on that screen.
            if (GARVATROModel.Instance.Configuration.FullScreenIndex >= 0 &&
                GARVATROModel.Instance.Configuration.FullScreenIndex < Screen.AllScreens.Length)
            {
                Screen screen = Screen.AllScreens[GARVATROModel.Instance.Configuration.FullScreenIndex];
                this.WindowState = WindowState.Normal;
                this.Left = screen.WorkingArea.Left + 5;
                this.Top = screen.WorkingArea.Top + 5;
            }
            if (!this.IsVisible)
            {
                // A failure to show is only traced, and the method still goes on to lay out and
                // activate input.
                try
                {
                    Show();
                }
                catch (Exception e)
                {
                    Trace.WriteLine("FullScreen::showFullscrenn(): " + e.Message);
                }
            }
            this.BringIntoView();

            // The program grid is used when no animation runs; otherwise the animation control
            // takes over the root grid.
            if (!GARVATROModel.Instance.TrainingController.IsAnimation)
            {
                gridProgram.Visibility = Visibility.Visible;
                Model.SetProgramActive();
                // Margins keep the program grid clear of the status panel and clock. Example: user
                // status docked at the top with height 60 and a clock docked anywhere but bottom
                // centre with height 40 gives a top margin of 60 + 30 + 40 = 130 and a bottom
                // margin of 0.
                double marginTop = 0;
                double marginBottom = 0;
                if(Model.UserStatusVisibleByConfig)
                {
                    if(Model.UserStatusDock == FullscreenUserStatusDockType.dtTop)
                    {
                        marginTop = userStatus.ActualHeight + 30;
                    }
                    else
                        marginBottom = userStatus.ActualHeight + 30;
                }

                if (Model.ClockVisibleByConfig)
                {
                    // Any clock dock other than dtBottomCenter is counted against the top margin.
                    if (Model.ClockDock == FullscreenLayoutDockType.dtBottomCenter)
                        marginBottom += clockBorder.ActualHeight;
                    else
                        marginTop += clockBorder.ActualHeight;
                }
                gridProgram.Margin = new Thickness(0, marginTop, 0, marginBottom);
            }
            else
            {
                // The animation is moved into gridRoot with input and route point selection turned
                // off, so it only displays while the key mapper keeps control of input.
                gridProgram.Visibility = Visibility.Hidden;
                GARVATROModel.Instance.AnimationControl.ParentGrid = gridRoot;
                GARVATROModel.Instance.AnimationControl.EnableInput = false;
                GARVATROModel.Instance.AnimationControl.EnableRoutePointSelection = false;
                GARVATROModel.Instance.AnimationControl.DeviceTextVisibility = Visibility.Visible;

                Model.CourseGraphActive = true;
                Model.UsernameActive = true;
                Model.CameraActive = true;
                Model.CompassActive = true;
                // Race ranking is shown only in online or studio mode.
                Model.RaceRankingActive = GARVATROModel.Instance.DataModel.OnlineModus || GARVATROModel.Instance.DataModel.StudioModus;

                Model.MiniMapActive = true;
                Model.VideoOverlayActive = GARVATROModel.Instance.DataModel.HasVideo;
                // Reads CurrentCourse.NoMap, so a course must be set whenever the animation branch
                // runs; the map also needs a valid license.
                Model.MapOverlayActive = GARVATROModel.Instance.DataModel.IsBingLicenseValid && !GARVATROModel.Instance.TrainingController.CurrentCourse.NoMap;

                raceRanking.updateList();
            }
            // Reached on both branches, so every call re-enables panel input and the remote
            // full-screen menu.
            SetPanelActive();
        }

        /// <summary>
        /// Reacts only to CurrentCourse changes and keeps both course graphs on the same range. The
        /// defaults are start 0 and the course length: the step-length based length for time-based
        /// courses, the meter length otherwise. Controller start and target values then override
        /// them when set. For a distance course, a CourseStartPosition of 3 becomes 3000 on the
        /// graphs, while a time-based course uses the value unchanged. A null course leaves the
        /// graphs as they were.
        /// </summary>
        private void TrainingController_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentCourse")
            {
                GARVATRO.CourseManager.Course currentCourse = GARVATROModel.Instance.TrainingController.CurrentCourse;
                if (currentCourse != null)
                {
                    if (currentCourse.IsTimeBased)
                        this.courseGraph.StartPosition = this.courseGraphPrograms.StartPosition = 0;
                    else
                        this.courseGraph.StartPosition = this.courseGraphPrograms.StartPosition = 0;

                    if (currentCourse.IsTimeBased)
                        this.courseGraph.TargetPosition = this.courseGraphPrograms.TargetPosition = currentCourse.getLengthFromStepLength();
                    else
                        this.courseGraph.TargetPosition = this.courseGraphPrograms.TargetPosition = currentCourse.getLengthInMeter();

                    // -1 means no override; any value above it, including 0, replaces the default.
                    if (GARVATROModel.Instance.TrainingController.CourseStartPosition > -1)
                    {
                        if (currentCourse.IsTimeBased)
                            this.courseGraph.StartPosition = this.courseGraphPrograms.StartPosition = GARVATROModel.Instance.TrainingController.CourseStartPosition;
                        else
                            this.courseGraph.StartPosition = this.courseGraphPrograms.StartPosition = GARVATROModel.Instance.TrainingController.CourseStartPosition*1000;
                    }
                    if (GARVATROModel.Instance.TrainingController.CourseTargetPosition > -1)
                    {
                        if (currentCourse.IsTimeBased)
                            this.courseGraph.TargetPosition = this.courseGraphPrograms.TargetPosition = GARVATROModel.Instance.TrainingController.CourseTargetPosition;
                        else
                            this.courseGraph.TargetPosition = this.courseGraphPrograms.TargetPosition = GARVATROModel.Instance.TrainingController.CourseTargetPosition*1000;
                    }
                }
            }
        }

        /// <summary>
        /// Every close request before AppClosed is cancelled, so the window stays open.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!closing)
            {
                e.Cancel = true;
                return;
            }
            base.OnClosing(e);
        }
        
        /// <summary>
        /// Shuts down both course graphs and then allows closing; the window itself is not closed
        /// here, so a later Close call is still needed.
        /// </summary>
        public void AppClosed()
        {
            courseGraphPrograms.AppClosed();
            courseGraph.AppClosed();
            closing = true;
        }

        /// <summary>
        /// The HWND exists only once the window is loaded, which is why the message hook is added
        /// here and not in the constructor.
        /// </summary>
        void FullScreen_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            if (handle != null && handle != IntPtr.Zero)
            {
                HwndSource source = HwndSource.FromHwnd(handle);
                source.AddHook(WndProc);
            }
        }

        //  block screensaver and monitor power-off while training runs
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Messages are filtered only while a training is running; at all other times every
            // message passes through.
            if (GARVATROModel.Instance.TrainingController.IsRunning)
            {
                if (msg == 0x112) // WM_SYSCOMMAND
                {
                    switch (wParam.ToInt32())
                    {
                        // Swallowed by marking it handled and returning zero, so default
                        // processing of this command is skipped.
                        case 0xF140:
                            handled = true;
                            return IntPtr.Zero;

                        case 0xF170:
                            // For this command an lParam of -1 is let through and falls to the
                            // unhandled return; any other value is swallowed.
                            if (lParam.ToInt32() != -1)
                            {
                                handled = true;
                                return IntPtr.Zero;
                            }
                            break;
                    }
                }
            }

            // Marking the message unhandled lets WPF and Windows process it as usual.
            handled = false;
            return new IntPtr(-1);
        }

        /// <summary>
        /// Any move that leaves the window non-maximized maximizes it again. Together with the
        /// placement in showFullscreen, this makes the window fill the chosen screen.
        /// </summary>
        void FullScreen_LocationChanged(object sender, EventArgs e)
        {
            if (this.WindowState != System.Windows.WindowState.Maximized)
                this.WindowState = System.Windows.WindowState.Maximized;
        }

        /// <summary>
        /// Paired with SetPanelInactive; these two are the only places that switch the key mapper
        /// and the remote menu.
        /// </summary>
        public void SetPanelActive()
        {
            keyExec.setActive();
            PanelMenu.setRemoteTrainingMenuFullScreen();
        }

        public void SetPanelInactive()
        {
            keyExec.setInactive();
            PanelMenu.clearRemoteMenu();
        }

        /// <summary>
        /// A state of 0 is ignored. Left and right panel keys from either side are forwarded to the
        /// same minus and plus handlers with press false.
        /// </summary>
        void keyExec_OnControllerEvent(int handle, ControllerKeys key, int state)
        {
            if (state != 0)         //  nur beim druecken
            {
                switch (key)
                {
                    case ControllerKeys.ckOk:
                    case ControllerKeys.ckInfo:    //  ok
                        // The menu action runs only when showTrainingMenuFullScreen reports that
                        // the menu was shown in gridModal.
                        if (PanelMenu.showTrainingMenuFullScreen(gridModal))
                        {
                            GARVATROModel.Instance.PanelMenuControl.executeAction();
                        }
                        break;

                    case ControllerKeys.ckLeftPanelLeft:
                    case ControllerKeys.ckRightPanelLeft:
                        keyExec_ButtonMinusPressed(false);
                        break;

                    case ControllerKeys.ckLeftPanelRight:
                    case ControllerKeys.ckRightPanelRight:
                        keyExec_ButtonPlusPressed(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Acts on release (press false), not on the initial press.
        /// </summary>
        private void keyExec_ButtonDownPressed(bool press)
        {
            if (!press)
            {
                if (PanelMenu.showTrainingMenuFullScreen(gridModal))
                    GARVATROModel.Instance.PanelMenuControl.executeAction();
            }
        }

        /// <summary>
        /// Minus and plus reach the training controller only while the view is in training;
        /// otherwise they are ignored.
        /// </summary>
        private void keyExec_ButtonMinusPressed(bool press)
        {
            if (GARVATROModel.Instance.DataModel.ViewIsInTraining)
            {
                GARVATROModel.Instance.TrainingController.ButtonMinusPressed(press);
            }
        }

        private void keyExec_ButtonPlusPressed(bool press)
        {
            if (GARVATROModel.Instance.DataModel.ViewIsInTraining)
            {
                GARVATROModel.Instance.TrainingController.ButtonPlusPressed(press);
            }
        }

        /// <summary>
        /// Clears only the race ranking markers; nothing else on the window is reset.
        /// </summary>
        public void reinitMarkers()
        {
            raceRanking.clearMarkers();
        }

        /// <summary>
        /// The configured keys are checked first, each only when keyboard support is on and that
        /// direction is not blocked. They pass true as the second argument and return at once. If a
        /// configured key is also an arrow key, this path wins. Fixed keys come next: arrow keys
        /// with false, main and numpad minus and plus, and Page Down and Page Up for scaling.
        /// e.Handled takes whatever the callee returns.
        /// </summary>
        internal void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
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
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardLeft(true, false);
            }
            else if (e.Key == Key.Right)
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardRight(true, false);
            }
            else if (e.Key == Key.Up)
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardUp(true, false);
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardDown(true, false);
            }
            else if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardMinus(true);
            }
            else if (e.Key == Key.OemPlus || e.Key == Key.Add)
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardPlus(true);
            }
            else if (e.Key == Key.Next) //PgDown
            {
                e.Handled = GARVATROModel.Instance.TrainingController.ScaleDownKeyPress();
            }
            else if (e.Key == Key.Prior) //PgUp 
            {
                e.Handled = GARVATROModel.Instance.TrainingController.ScaleUpKeyPress();
            }
        }

        /// <summary>
        /// Mirrors the key-down handler with press false. It also adds the configured full-screen
        /// key and the C, F, Escape and Space keys, which act only on key-up.
        /// </summary>
        internal void Window_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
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

            if (e.Key == Key.C)
            {
                e.Handled = GARVATROModel.Instance.TrainingController.CoolDownKeyPress();
            }
            else if (e.Key == Key.F)
            {
                e.Handled = GARVATROModel.Instance.Controller.FullscreenView(false);
            }
            else if (e.Key == Key.Escape)
            {
                // Returns to the normal training view only when the data model says full screen is
                // active.
                if (GARVATROModel.Instance.DataModel.InFullscreen)
                {
                    GARVATROModel.Instance.Controller.NormalTrainingView();
                    e.Handled = true;
                }
                e.Handled = false;
            }
            else if (e.Key == Key.Space)
            {
                e.Handled = GARVATROModel.Instance.TrainingController.DemoStartKeyPress();
            }
            else if (e.Key == Key.Left)
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardLeft(false, false);
            }
            else if (e.Key == Key.Right)
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardRight(false, false);
            }
            else if (e.Key == Key.Up)
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardUp(false, false);
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardDown(false, false);
            }
            else if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardMinus(false);
            }
            else if (e.Key == Key.OemPlus || e.Key == Key.Add)
            {
                e.Handled = GARVATROModel.Instance.DataModel.KeyPanelMapper.keyboardPlus(false);
            }
        }

        /// <summary>
        /// Mouse and touch on the status panel both open the same touch panel.
        /// </summary>
        private void PanelStatus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            showTouchPanel();
        }

        private void PanelStatus_TouchDown(object sender, TouchEventArgs e)
        {
            showTouchPanel();
        }

        /// <summary>
        /// Places the touch panel at the same edge as the docked user status: 50 from that edge and
        /// 20 from the right.
        /// </summary>
        private void showTouchPanel()
        {
            if(_model.UserStatusDock == FullscreenUserStatusDockType.dtTop)
            {
                touchPanel.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                touchPanel.Margin = new Thickness(0, 50, 20, 0);
            }
            else
            {
                touchPanel.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                touchPanel.Margin = new Thickness(0, 0, 20, 50);
            }
            touchPanel.showPanel();
        }

    }
}
