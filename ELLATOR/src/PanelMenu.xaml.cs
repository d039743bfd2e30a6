/*
 * A modal menu of toggle buttons that behave as a radio group, shown on one shared instance taken
 * from GARVATROModel.Instance.PanelMenuControl. Each static show method chooses which buttons are
 * visible and which one is preselected. It then runs a nested dispatcher frame until a key,
 * controller, close button or remote action ends it, and returns result, which is true only when
 * the run was confirmed while a visible button was checked. The matching setRemote methods publish
 * the same choice of items to RemoteControl as MenuItemTypes. executeAction later acts on
 * whichever visible button is still checked, and remote actions are run directly from
 * remoteControl_OnExecuteAction.
 */
using System;
using System.Collections.Generic;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using GARVATRO.DataModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using GARVATRO.Database;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO
{
    public partial class PanelMenu : UserControl
    {
        /// <summary>
        /// Template parts looked up in OnApplyTemplate; they stay null until the template has been
        /// applied.
        /// </summary>
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        #region private variables
        /// <summary>
        /// Turns panel keys and controller input into the handlers below; the fullscreen run turns
        /// it on and off itself through SetPanelActive and SetPanelInactive.
        /// </summary>
        private KeyMapperExecuter keyExec;
        /// <summary>
        /// Non-null only while a menu run's nested frame is pushed; handlers end the run by setting
        /// Continue to false, and the null checks make them do nothing outside a run.
        /// </summary>
        private DispatcherFrame frame;
        /// <summary>
        /// Set to true only by btOK_Click when a visible button is checked; reset to false at the
        /// start of each run and by abort, close or remote actions.
        /// </summary>
        private bool result;
        /// <summary>
        /// The grid that hosts the control during showTrainingMenuFullScreen, and null otherwise.
        /// </summary>
        private Grid fsParent;
        /// <summary>
        /// While true, the Checked and Unchecked handlers return at once, so code can change
        /// IsChecked on several buttons without the radio-group logic undoing it.
        /// </summary>
        private bool internChange;
        #endregion
        /// <summary>
        /// Handle of the device key that confirmed the menu, passed to LoginUser; it stays -1 when
        /// the run was confirmed without a controller or panel key.
        /// </summary>
        private int exeHandle = -1;
        /// <summary>
        /// Initializes a new instance of the PanelMenu class.
        /// </summary>
        public PanelMenu()
            :base()
        {
            // Wires up the key and controller handlers: up release closes the menu, down release
            // confirms, left and right move the selection.
            this.InitializeComponent();
            this.keyExec = new KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper, "PanelMenu");
            this.keyExec.ButtonDownPressed += new ButtonPressEvent(this.keyExec_ButtonDownPressed);
            this.keyExec.ButtonLeftPressed += new ButtonPressEvent(this.keyExec_ButtonLeftPressed);
            this.keyExec.ButtonRightPressed += new ButtonPressEvent(this.keyExec_ButtonRightPressed);
            this.keyExec.ButtonUpPressed += new ButtonPressEvent(this.keyExec_ButtonUpPressed);
            this.keyExec.OnControllerEvent += new DeviceControllerEvent(keyExec_OnControllerEvent);
            // The symbol bindings decide which physical keys raise each of the handler events
            // registered above.
            this.keyExec.setSymbols(KeySymbols.ksUp, KeySymbols.ksDown,
                KeySymbols.ksReturn, KeySymbols.ksESC, false, false);
            this.keyExec.setControllerSymbols(KeySymbols.ksESC, KeySymbols.None, KeySymbols.ksReturn, KeySymbols.ksDown, KeySymbols.ksUp);

            // The remote-control subscription is made once here and is never removed. The control
            // is used as one shared instance through GARVATROModel.Instance.PanelMenuControl.
            if (GARVATRODataModel.ActivateRemoteControl)
                RemoteControl.Instance.OnExecuteAction += new ExecuteAction(this.remoteControl_OnExecuteAction);
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The close button and caption come from the control template, so they can only be
            // fetched here and not in the constructor.
            this.btClose2 = (Button)this.GetTemplateChild("PART_CloseButton");
            this.btClose2.Click += new RoutedEventHandler(BtClose_Click);
            this.tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            this.tbCaption.Text = GARVATROModel.GetResource("Caption_PanelMenu");
            this.bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }
        /// <summary>
        /// Ends the run without touching result, so the show method returns the false it set at the
        /// start.
        /// </summary>
        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            if (frame != null)
                frame.Continue = false;
        }
        /// <summary>
        /// Only showTrainingMenuFullScreen calls these here, around its own frame.
        /// </summary>
        public void SetPanelActive()
        {
            this.keyExec.setActive();
        }
        public void SetPanelInactive()
        {
            this.keyExec.setInactive();

        }
        /// <summary>
        /// Runs one modal pass: it detaches the control from a fullscreen grid if it is still a
        /// child, because a WPF element can have only one visual parent, then hands it to
        /// showModal. PushFrame blocks but keeps pumping messages, so the key, remote and click
        /// handlers run inside it until one of them sets Continue to false. Clearing frame
        /// afterwards makes late events harmless.
        /// </summary>
        private void showMenu()
        {
            if (this.fsParent != null && this.fsParent.Children.Contains(this))
                this.fsParent.Children.Remove(this);
            GARVATROModel.Instance.showModal(this, false);

            this.exeHandle = -1;
            this.result = false;
            this.frame = new DispatcherFrame(true);
            Dispatcher.PushFrame(this.frame);
            this.frame = null;
            GARVATROModel.Instance.removeModal(this, false);
        }
        /// <summary>
        /// An empty array leaves the remote side with no menu items at all.
        /// </summary>
        public static void clearRemoteMenu()
        {
            if (GARVATRODataModel.ActivateRemoteControl)
                RemoteControl.Instance.CurrentMenuItems = new MenuItemTypes[] { };
        }
        /// <summary>
        /// Mirrors the buttons that showStartMenu makes visible.
        /// </summary>
        public static void setRemoteStartMenu()
        {
            if (GARVATRODataModel.ActivateRemoteControl)
            {
                List<MenuItemTypes> list = new List<MenuItemTypes>();
                list.Add(MenuItemTypes.LOGIN);
                list.Add(MenuItemTypes.EXIT);
                RemoteControl.Instance.CurrentMenuItems = list.ToArray();
            }
        }

        /// <summary>
        /// Hides every button, shows Login and Exit, and preselects Login. Under internChange it
        /// first unchecks all, so tbLogin_Unchecked does not check them again. The casts assume
        /// every child of spButtons is a ToggleButton.
        /// </summary>
        public static bool showStartMenu()
        {
            PanelMenu control = GARVATROModel.Instance.PanelMenuControl;
            control.result = false;
            foreach (var item in control.spButtons.Children)
                (item as UIElement).Visibility = Visibility.Collapsed;
            control.tbLogin.Visibility = Visibility.Visible;
            control.tbExit.Visibility = Visibility.Visible;
            control.internChange = true;
            foreach (var item in control.spButtons.Children)
                (item as ToggleButton).IsChecked = false;
            control.tbLogin.IsChecked = true;
            control.internChange = false;

            control.showMenu();
            return control.result;
        }
        /// <summary>
        /// Mirrors showLoggedInMenu. For example, a current device that is a treadmill and not an
        /// ergometer gives LOGOUT, ANIMATION_TRAINING, ATHLETES_TOUR, TREADMILL, EXIT, because
        /// FITNESS_TRAINING is added and then removed. With no current device the list is LOGOUT,
        /// ANIMATION_TRAINING, ATHLETES_TOUR, FITNESS_TRAINING, EXIT.
        /// </summary>
        public static void setRemoteLoggedInMenu()
        {
            if (GARVATRODataModel.ActivateRemoteControl)
            {
                List<MenuItemTypes> list = new List<MenuItemTypes>();
                list.Add(MenuItemTypes.LOGOUT);
                list.Add(MenuItemTypes.ANIMATION_TRAINING);
                list.Add(MenuItemTypes.ATHLETES_TOUR);
                list.Add(MenuItemTypes.FITNESS_TRAINING);
                if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                {
                    if (GARVATROModel.Instance.DataModel.CurrentDevice.IsErgometer)
                    {
                        list.Add(MenuItemTypes.PULSE_TRAINING);
                        if (GARVATROModel.Instance.DataModel.CanCoaching)
                            list.Add(MenuItemTypes.COACHING);
                    }
                    // The ergometer check is separate from this one, so a device with both flags
                    // gets pulse training and its treadmill or rower entry together.
                    if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                    {
                        list.Add(MenuItemTypes.TREADMILL);
                        list.Remove(MenuItemTypes.FITNESS_TRAINING);
                    }
                    else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
                    {
                        list.Add(MenuItemTypes.ROWER);
                        list.Remove(MenuItemTypes.FITNESS_TRAINING);
                    }
                }
                list.Add(MenuItemTypes.EXIT);
                RemoteControl.Instance.CurrentMenuItems = list.ToArray();
            }
        }

        /// <summary>
        /// Same pattern as showStartMenu with Logout preselected. A treadmill swaps Fitness for
        /// Walking and a rower swaps it for BrakeLevel, and Pulse and Coaching appear only for
        /// ergometers.
        /// </summary>
        public static bool showLoggedInMenu()
        {
            PanelMenu control = GARVATROModel.Instance.PanelMenuControl;
            control.result = false;
            foreach (var item in control.spButtons.Children)
                (item as UIElement).Visibility = Visibility.Collapsed;
            control.tbLogout.Visibility = Visibility.Visible;
            control.tbAnimation.Visibility = Visibility.Visible;
            control.tbVideoTour.Visibility = Visibility.Visible;
            control.tbFitness.Visibility = Visibility.Visible;
            if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
            {
                if (GARVATROModel.Instance.DataModel.CurrentDevice.IsErgometer)
                {
                    control.tbPulse.Visibility = Visibility.Visible;
                    if (GARVATROModel.Instance.DataModel.CanCoaching)
                        control.tbCoaching.Visibility = Visibility.Visible;
                }
                if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                {
                    control.tbWalking.Visibility = Visibility.Visible;
                    control.tbFitness.Visibility = Visibility.Collapsed;
                }
                else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
                {
                    control.tbFitness.Visibility = Visibility.Collapsed;
                    control.tbBrakeLevel.Visibility = Visibility.Visible;
                }
            }
            control.tbExit.Visibility = Visibility.Visible;
            control.internChange = true;
            foreach (var item in control.spButtons.Children)
                (item as ToggleButton).IsChecked = false;
            control.tbLogout.IsChecked = true;
            control.internChange = false;

            control.showMenu();
            return control.result;
        }
        /// <summary>
        /// Mirrors showTrainingMenu; FULLSCREEN_VIEW and TEXTMODE_VIEW depend on what the view
        /// currently allows.
        /// </summary>
        public static void setRemoteTrainingMenu()
        {
            if (GARVATRODataModel.ActivateRemoteControl)
            {
                List<MenuItemTypes> list = new List<MenuItemTypes>();
                list.Add(MenuItemTypes.END_TRAINING);
                list.Add(MenuItemTypes.NORMAL_VIEW);
                if (GARVATROModel.Instance.View.CanFullscreen)
                    list.Add(MenuItemTypes.FULLSCREEN_VIEW);
                if (GARVATROModel.Instance.View.CanTextView)
                    list.Add(MenuItemTypes.TEXTMODE_VIEW);
                RemoteControl.Instance.CurrentMenuItems = list.ToArray();
            }
        }

        /// <summary>
        /// Preselects End training, so an immediate confirm stops the training.
        /// </summary>
        public static bool showTrainingMenu()
        {
            PanelMenu control = GARVATROModel.Instance.PanelMenuControl;
            control.result = false;
            foreach (var item in control.spButtons.Children)
                (item as UIElement).Visibility = Visibility.Collapsed;
            control.tbNormalView.Visibility = Visibility.Visible;
            if (GARVATROModel.Instance.View.CanFullscreen)
                control.tbFullscreen.Visibility = Visibility.Visible;
            if (GARVATROModel.Instance.View.CanTextView)
                control.tbTextmode.Visibility = Visibility.Visible;
            control.tbEndTraining.Visibility = Visibility.Visible;
            control.internChange = true;
            foreach (var item in control.spButtons.Children)
                (item as ToggleButton).IsChecked = false;
            control.tbEndTraining.IsChecked = true;
            control.internChange = false;

            control.showMenu();
            return control.result;
        }

        /// <summary>
        /// Unlike the normal training menu, FULLSCREEN_VIEW is always listed here, matching
        /// tbFullscreen always being visible in showTrainingMenuFullScreen.
        /// </summary>
        public static void setRemoteTrainingMenuFullScreen()
        {
            if (GARVATRODataModel.ActivateRemoteControl)
            {
                List<MenuItemTypes> list = new List<MenuItemTypes>();
                list.Add(MenuItemTypes.END_TRAINING);
                list.Add(MenuItemTypes.NORMAL_VIEW);
                list.Add(MenuItemTypes.FULLSCREEN_VIEW);
                if (GARVATROModel.Instance.View.CanTextView)
                    list.Add(MenuItemTypes.TEXTMODE_VIEW);
                RemoteControl.Instance.CurrentMenuItems = list.ToArray();
            }
        }

        /// <summary>
        /// Hosts the menu inside the given fullscreen grid instead of through showModal. It first
        /// removes the control from the modal host and from parent, in case it is still attached
        /// from an earlier run. Then it enables the key mapper and pushes its own frame, and
        /// afterwards it disables the mapper, detaches the control and clears fsParent.
        /// </summary>
        public static bool showTrainingMenuFullScreen(Grid parent)
        {
            PanelMenu control = GARVATROModel.Instance.PanelMenuControl;
            control.result = false;
            // This step and the next one must come before parent.Children.Add, which fails if the
            // control still has another parent.
            GARVATROModel.Instance.removeModal(control, false);
            parent.Children.Remove(control);
            foreach (var item in control.spButtons.Children)
                (item as UIElement).Visibility = Visibility.Collapsed;
            control.tbNormalView.Visibility = Visibility.Visible;
            control.tbFullscreen.Visibility = Visibility.Visible;
            if (GARVATROModel.Instance.View.CanTextView)
                control.tbTextmode.Visibility = Visibility.Visible;
            control.tbEndTraining.Visibility = Visibility.Visible;
            control.internChange = true;
            foreach (var item in control.spButtons.Children)
                (item as ToggleButton).IsChecked = false;
            control.tbEndTraining.IsChecked = true;
            control.internChange = false;

            control.exeHandle = -1;
            control.fsParent = parent;
            parent.Children.Add(control);
            control.SetPanelActive();
            control.frame = new DispatcherFrame(true);
            Dispatcher.PushFrame(control.frame);
            control.frame = null;
            control.SetPanelInactive();
            parent.Children.Remove(control);
            control.fsParent = null;
            return control.result;
        }
        /// <summary>
        /// Returns the index within all children, hidden ones included, of the first checked button
        /// that is visible, or -1 if none is. A checked but hidden button is ignored.
        /// </summary>
        private int getCheckedIndex()
        {
            for (int i = 0; i < this.spButtons.Children.Count; i++)
            {
                ToggleButton tb = this.spButtons.Children[i] as ToggleButton;
                if (tb.Visibility == Visibility.Visible)
                {
                    if (tb.IsChecked.Value == true)
                        return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Same search as getCheckedIndex but returns the button itself, or null.
        /// </summary>
        private ToggleButton getCheckedButton()
        {
            for (int i = 0; i < this.spButtons.Children.Count; i++)
            {
                ToggleButton tb = this.spButtons.Children[i] as ToggleButton;
                if (tb.Visibility == Visibility.Visible)
                {
                    if (tb.IsChecked.Value == true)
                        return tb;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches forward from start and wraps around to index 0; a start past the end begins at
        /// 0. For example, with five buttons of which only 1 and 3 are visible and 3 checked,
        /// getNextVisible(4) finds nothing at 4 and wraps to 1. It returns -1 only when no button
        /// is visible.
        /// </summary>
        private int getNextVisible(int start)
        {
            if (start >= this.spButtons.Children.Count)
                start = 0;
            for (int i = start; i < this.spButtons.Children.Count; i++)
            {
                if ((this.spButtons.Children[i] as ToggleButton).Visibility == Visibility.Visible)
                    return i;
            }
            start = 0;
            for (int i = start; i < this.spButtons.Children.Count; i++)
            {
                if ((this.spButtons.Children[i] as ToggleButton).Visibility == Visibility.Visible)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Mirror of getNextVisible: it searches backward and wraps to the last index, and a
        /// negative start begins there. With 1 and 3 visible and 1 checked, getPrevVisible(0) finds
        /// nothing at 0, restarts at 4 and returns 3.
        /// </summary>
        private int getPrevVisible(int start)
        {
            if (start < 0)
                start = this.spButtons.Children.Count - 1;

            for (int i = start; i >= 0; i--)
            {
                if ((this.spButtons.Children[i] as ToggleButton).Visibility == Visibility.Visible)
                    return i;
            }
            start = this.spButtons.Children.Count - 1;

            for (int i = start; i >= 0; i--)
            {
                if ((this.spButtons.Children[i] as ToggleButton).Visibility == Visibility.Visible)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Ignores releases. Left and right on the right panel, and the wheel, move the selection.
        /// Back and left-panel-right close the menu, and OK and left-panel-left confirm it.
        /// </summary>
        private void keyExec_OnControllerEvent(int handle, ControllerKeys key, int state)
        {
            // state 0 means release. For the wheel, state holds the signed step count, and its
            // sign sets the direction.
            if (state != 0)
            {
                switch (key)
                {
                    // The right panel's left key moves to a lower index, which is higher on screen.
                    case ControllerKeys.ckRightPanelLeft:
                        {
                            int idx = this.getCheckedIndex();
                            if (idx == -1)
                                idx = this.getPrevVisible(0);
                            else
                                idx = this.getPrevVisible(idx - 1);
                            if (idx != -1)
                                (this.spButtons.Children[idx] as ToggleButton).IsChecked = true;
                        }
                        break;
                    case ControllerKeys.ckRightPanelRight:
                        {
                            int idx = this.getCheckedIndex();
                            if (idx == -1)
                                idx = this.getNextVisible(0);
                            else
                                idx = this.getNextVisible(idx + 1);
                            if (idx != -1)
                                (this.spButtons.Children[idx] as ToggleButton).IsChecked = true;
                        }
                        break;
                    // A wheel step jumps by state places before searching. With five buttons, all
                    // visible, and 3 checked, state 4 gives start 7, which is past the end and
                    // restarts at 0, so 0 is chosen.
                    case ControllerKeys.ckWheel:
                        if (state > 0)
                        {
                            int idx = this.getCheckedIndex();
                            if (idx == -1)
                                idx = this.getNextVisible(0);
                            else
                                idx = this.getNextVisible(idx + state);
                            if (idx != -1)
                                (this.spButtons.Children[idx] as ToggleButton).IsChecked = true;
                        }
                        else
                        {
                            int idx = this.getCheckedIndex();
                            if (idx == -1)
                                idx = this.getPrevVisible(0);
                            else
                                idx = this.getPrevVisible(idx + state);
                            if (idx != -1)
                                (this.spButtons.Children[idx] as ToggleButton).IsChecked = true;
                        }
                        break;
                    // Closing this way leaves result false, so the show method reports no choice.
                    case ControllerKeys.ckBack:
                    case ControllerKeys.ckLeftPanelRight:
                        if (this.frame != null)
                            this.frame.Continue = false;
                        break;
                    case ControllerKeys.ckOk:
                    case ControllerKeys.ckLeftPanelLeft:
                        // The handle of the pressing device is stored before confirming, so
                        // executeAction can pass it to LoginUser.
                        this.exeHandle = this.keyExec.HandleDown;
                        this.btOK_Click(null, null);
                        break;
                }
            }
        }
        /// <summary>
        /// Acts on release (press false) like the other panel handlers; it closes the run without a
        /// choice.
        /// </summary>
        private void keyExec_ButtonUpPressed(bool press)
        {
            if (!press && this.frame != null)
                this.frame.Continue = false;
        }

        /// <summary>
        /// Right release moves to the next visible button and left release to the previous one,
        /// both wrapping around as in getNextVisible and getPrevVisible.
        /// </summary>
        private void keyExec_ButtonRightPressed(bool press)
        {
            if (!press)
            {
                int idx = this.getCheckedIndex();
                if (idx == -1)
                    idx = this.getNextVisible(0);
                else
                    idx = this.getNextVisible(idx + 1);
                if (idx != -1)
                    (this.spButtons.Children[idx] as ToggleButton).IsChecked = true;
            }
        }

        private void keyExec_ButtonLeftPressed(bool press)
        {
            if (!press)
            {
                int idx = this.getCheckedIndex();
                if (idx == -1)
                    idx = this.getPrevVisible(0);
                else
                    idx = this.getPrevVisible(idx - 1);
                if (idx != -1)
                    (this.spButtons.Children[idx] as ToggleButton).IsChecked = true;
            }
        }

        /// <summary>
        /// Down release confirms the current selection and records the key's device handle.
        /// </summary>
        private void keyExec_ButtonDownPressed(bool press)
        {
            if (!press)
            {
                exeHandle = keyExec.HandleDown;
                btOK_Click(null, null);
            }
        }

        /// <summary>
        /// Uses sender rather than tbLogin, so it serves any button it is attached to: it unchecks
        /// every other child to keep a single selection. It does nothing while code is changing the
        /// state under internChange, or before the control has loaded.
        /// </summary>
        private void tbLogin_Checked(object sender, RoutedEventArgs e)
        {
            if (this.internChange || !IsLoaded)
                return;
            this.internChange = true;
            foreach (UIElement cont in this.spButtons.Children)
            {
                if (cont != sender)
                    (cont as ToggleButton).IsChecked = false;
            }
            this.internChange = false;
        }

        /// <summary>
        /// Checks the sender again when the user tries to uncheck it, so clicking the selected
        /// button cannot leave nothing selected. Unchecks made under internChange are let through.
        /// </summary>
        private void tbLogin_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.internChange || !IsLoaded)
                return;
            this.internChange = true;
            (sender as ToggleButton).IsChecked = true;
            this.internChange = false;
        }

        /// <summary>
        /// Ends any running menu with result false, so the show method returns without a choice.
        /// The action is queued with BeginInvoke instead of being run inside this handler. The
        /// mapping of items to actions and course types matches executeAction, except that login
        /// passes -1 as the device handle.
        /// </summary>
        private void remoteControl_OnExecuteAction(MenuItemTypes menuItem)
        {
            this.result = false;
            if (this.frame != null)
                this.frame.Continue = false;
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    switch (menuItem)
                    {
                        case MenuItemTypes.LOGIN:
                            GARVATROModel.Instance.Controller.LoginUser(-1);
                            break;
                        case MenuItemTypes.LOGOUT:
                            GARVATROModel.Instance.Controller.LogoutUser();
                            break;
                        case MenuItemTypes.EXIT:
                            GARVATROModel.Instance.MainWindow.Close();
                            break;
                        case MenuItemTypes.FITNESS_TRAINING:
                            GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctFitness;
                            GARVATROModel.Instance.Controller.ShowTrainingSelection();
                            break;
                        case MenuItemTypes.TREADMILL:
                            GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctWalking;
                            GARVATROModel.Instance.Controller.ShowTrainingSelection();
                            break;
                        case MenuItemTypes.ROWER:
                            GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctBrakeLevel;
                            GARVATROModel.Instance.Controller.ShowTrainingSelection();
                            break;
                        case MenuItemTypes.PULSE_TRAINING:
                            GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctPulse;
                            GARVATROModel.Instance.Controller.ShowTrainingSelection();
                            break;
                        case MenuItemTypes.ANIMATION_TRAINING:
                            GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctHeightProfile;
                            GARVATROModel.Instance.Controller.ShowTrainingSelection();
                            break;
                        case MenuItemTypes.ATHLETES_TOUR:
                            GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctVideoTour;
                            GARVATROModel.Instance.Controller.ShowTrainingSelection();
                            break;
                        case MenuItemTypes.COACHING:
                            GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctCoaching;
                            GARVATROModel.Instance.Controller.ShowTrainingSelection();
                            break;
                        case MenuItemTypes.END_TRAINING:
                            GARVATROModel.Instance.Controller.StopTraining(false);
                            break;
                        case MenuItemTypes.NORMAL_VIEW:
                            GARVATROModel.Instance.View.NormalViewCommand.Execute(null);
                            break;
                        case MenuItemTypes.FULLSCREEN_VIEW:
                            GARVATROModel.Instance.View.FullscreenCommand.Execute(null);
                            break;
                        case MenuItemTypes.TEXTMODE_VIEW:
                            GARVATROModel.Instance.View.TextModusCommand.Execute(null);
                            break;
                    }

                }));
        }

        /// <summary>
        /// Acts on the checked visible button as left by the last run, and does nothing when none
        /// is checked. Each training item sets SelectedCourseType before calling
        /// ShowTrainingSelection.
        /// </summary>
        public void executeAction()
        {
            ToggleButton tb = this.getCheckedButton();
            if (tb != null)
            {
                if (tb == this.tbLogin)
                {
                    GARVATROModel.Instance.Controller.LoginUser(exeHandle);
                }
                else if (tb == this.tbLogout)
                {
                    GARVATROModel.Instance.Controller.LogoutUser();
                }
                else if (tb == this.tbExit)
                {
                    GARVATROModel.Instance.MainWindow.Close();
                }
                else if (tb == this.tbFitness)
                {
                    GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctFitness;
                    GARVATROModel.Instance.Controller.ShowTrainingSelection();
                }
                else if (tb == this.tbWalking)
                {
                    GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctWalking;
                    GARVATROModel.Instance.Controller.ShowTrainingSelection();
                }
                else if (tb == this.tbBrakeLevel)
                {
                    GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctBrakeLevel;
                    GARVATROModel.Instance.Controller.ShowTrainingSelection();
                }
                else if (tb == this.tbPulse)
                {
                    GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctPulse;
                    GARVATROModel.Instance.Controller.ShowTrainingSelection();
                }
                else if (tb == this.tbAnimation)
                {
                    GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctHeightProfile;
                    GARVATROModel.Instance.Controller.ShowTrainingSelection();
                }
                else if (tb == this.tbVideoTour)
                {
                    GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctVideoTour;
                    GARVATROModel.Instance.Controller.ShowTrainingSelection();
                }
                else if (tb == this.tbCoaching)
                {
                    GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctCoaching;
                    GARVATROModel.Instance.Controller.ShowTrainingSelection();
                }
                else if (tb == this.tbEndTraining)
                {
                    GARVATROModel.Instance.Controller.StopTraining(false);
                }
                else if (tb == this.tbNormalView)
                {
                    GARVATROModel.Instance.View.NormalViewCommand.Execute(null);
                }
                else if (tb == this.tbFullscreen)
                {
                    GARVATROModel.Instance.View.FullscreenCommand.Execute(null);
                }
                else if (tb == this.tbTextmode)
                {
                    GARVATROModel.Instance.View.TextModusCommand.Execute(null);
                }
            }
        }
        /// <summary>
        /// Confirms only when a visible button is checked; otherwise the menu stays open. Key
        /// handlers call it with null arguments.
        /// </summary>
        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.getCheckedButton() != null)
            {
                this.result = true;
                if (this.frame != null)
                    this.frame.Continue = false;
            }
        }
        /// <summary>
        /// Explicitly resets result before ending the run, so a cancel always reports no choice.
        /// </summary>
        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            this.result = false;
            if (this.frame != null)
                this.frame.Continue = false;
        }




    }
}
