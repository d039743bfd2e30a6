using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using PELLERIX.Common;

namespace GARVATRO
{
    /// <summary>
    /// The program's navigation: the screen shown in the main window (CurrentView, with ViewStack
    /// for Back) and, while the user menu is shown, the screen inside it (CurrentUserView, with
    /// UserViewStack). The screen shown owns the key panel. The commands hand the buttons of the
    /// screens and of GARVATROControls to the Controller.
    /// </summary>
    public class ViewModel : PropertyNotifyBase
    {
        private UserControl _currentView;
        private UserControl _currentUserView;
        private List<UserControl> _viewStack = new List<UserControl>();
        private List<UserControl> _userViewStack = new List<UserControl>();

        public ViewModel()
        {
            TrainingReportCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.TrainingReport());
            EvaluateTrainingCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.EvaluateTraining());
            UserViewBackCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.UserViewBack());
            ImportCardCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.importCard());
            ImportUSBCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.importUSB());
            ShowUserDataCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.showUserData());
            ShowProgramsCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.showPrograms());
            ShowTrainingSessionsCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.showTrainingSessions());
            EditExternProgramCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.editExternProgram());
            SaveTrainingZones = new RelayCommand(param => GARVATROModel.Instance.Controller.SaveTrainingZones());
            StartTrainingCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.StartTraining(GARVATRO.Device.OperationMode.Last),
                param => GARVATROModel.Instance.DataModel.SelectedCourse != null);
            TextModusCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.TextModusView());
            NormalViewCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.NormalTrainingView());
            FullscreenCommand = new RelayCommand(param => GARVATROModel.Instance.Controller.FullscreenView(false));
            ShowUserInfoCommand = new RelayCommand(param => ShowUserView(GARVATROModel.Instance.UserInfoControl));
        }

        #region commands

        public ICommand TrainingReportCommand { get; private set; }
        public ICommand EvaluateTrainingCommand { get; private set; }
        public ICommand UserViewBackCommand { get; private set; }
        public ICommand ImportCardCommand { get; private set; }
        public ICommand ImportUSBCommand { get; private set; }
        public ICommand ShowUserDataCommand { get; private set; }
        public ICommand ShowProgramsCommand { get; private set; }
        public ICommand ShowTrainingSessionsCommand { get; private set; }
        public ICommand EditExternProgramCommand { get; private set; }
        public ICommand SaveTrainingZones { get; private set; }
        public ICommand StartTrainingCommand { get; private set; }
        public ICommand TextModusCommand { get; private set; }
        public ICommand NormalViewCommand { get; private set; }
        public ICommand FullscreenCommand { get; private set; }
        public ICommand ShowUserInfoCommand { get; private set; }

        #endregion

        /// <summary>
        /// The first screen after the start: the start menu. It may run before the main window
        /// exists; the window shows CurrentView when it is made.
        /// </summary>
        public void startUp()
        {
            ShowView(GARVATROModel.Instance.StartmenuControl);
        }

        #region views

        public UserControl CurrentView
        {
            get { return _currentView; }
        }

        /// <summary>
        /// The screens shown before the current one, the last one on top. ShowView puts the screen
        /// it replaces here; Back (Controller.UserViewBack) shows the top one again.
        /// </summary>
        public List<UserControl> ViewStack
        {
            get { return _viewStack; }
        }

        public UserControl CurrentUserView
        {
            get { return _currentUserView; }
        }

        public List<UserControl> UserViewStack
        {
            get { return _userViewStack; }
        }

        /// <summary>
        /// Shows a screen in the main window. The screen it replaces is put on ViewStack and gives
        /// up the key panel; the new screen takes it (inside the user menu, its current screen
        /// too).
        /// </summary>
        public void ShowView(UserControl view)
        {
            if (_currentView != null && _currentView != view)
            {
                if (_currentView == GARVATROModel.Instance.UserMenuControl && _currentUserView != null)
                {
                    setKeyPanelInactive(_currentUserView);
                }
                setKeyPanelInactive(_currentView);
                _viewStack.Add(_currentView);
            }
            _currentView = view;
            // the panel keys drive the training only while its view is shown
            GARVATROModel.Instance.DataModel.ViewIsInTraining = view is Training2 || view is TextModus;
            setKeyPanelActive(view);
            if (view == GARVATROModel.Instance.UserMenuControl && _currentUserView != null)
            {
                setKeyPanelActive(_currentUserView);
            }
            OnPropertyChanged("CurrentView");
            updateBindings();
        }

        /// <summary>
        /// Shows a screen inside the user menu. The screen it replaces is put on UserViewStack.
        /// </summary>
        public void ShowUserView(UserControl view)
        {
            if (_currentUserView != null && _currentUserView != view)
            {
                setKeyPanelInactive(_currentUserView);
                _userViewStack.Add(_currentUserView);
            }
            _currentUserView = view;
            GARVATROModel.Instance.UserMenuControl.ccContent.Content = view;
            setKeyPanelActive(view);
            OnPropertyChanged("CurrentUserView");
        }

        /// <summary>
        /// The screens that take the key panel of the devices (and the keyboard) while they are
        /// shown, in the main window, in the user menu or as a modal control.
        /// </summary>
        public void setKeyPanelActive(UserControl control)
        {
            if (control is Startmenu) ((Startmenu)control).SetPanelActive();
            else if (control is UserMenu) ((UserMenu)control).SetPanelActive();
            else if (control is TrainingSelection) ((TrainingSelection)control).SetPanelActive();
            else if (control is Training2) ((Training2)control).SetPanelActive();
            else if (control is TextModus) ((TextModus)control).SetPanelActive();
            else if (control is RaceView) ((RaceView)control).SetPanelActive();
            else if (control is UserSelection) ((UserSelection)control).SetPanelActive();
            else if (control is RLVDownloader) ((RLVDownloader)control).SetPanelActive();
            else if (control is PanelMenu) ((PanelMenu)control).SetPanelActive();
        }

        public void setKeyPanelInactive(UserControl control)
        {
            if (control is Startmenu) ((Startmenu)control).SetPanelInactive();
            else if (control is UserMenu) ((UserMenu)control).SetPanelInactive();
            else if (control is TrainingSelection) ((TrainingSelection)control).SetPanelInactive();
            else if (control is Training2) ((Training2)control).SetPanelInactive();
            else if (control is TextModus) ((TextModus)control).SetPanelInactive();
            else if (control is RaceView) ((RaceView)control).SetPanelInactive();
            else if (control is UserSelection) ((UserSelection)control).SetPanelInactive();
            else if (control is RLVDownloader) ((RLVDownloader)control).SetPanelInactive();
            else if (control is PanelMenu) ((PanelMenu)control).SetPanelInactive();
        }

        #endregion

        #region training views

        public bool IsFullscreenActive
        {
            get { return GARVATROModel.Instance.DataModel.InFullscreen; }
        }

        /// <summary>
        /// Fullscreen is offered under the conditions Controller.FullscreenView enters it: a
        /// running training (in studio mode an animation) whose course has a map and a valid Bing
        /// licence, or an RLV video.
        /// </summary>
        public bool CanFullscreen
        {
            get
            {
                GARVATRO.CourseManager.Course course = GARVATROModel.Instance.TrainingController.CurrentCourse;
                if (course == null || !GARVATROModel.Instance.TrainingController.IsRunning)
                    return false;
                if (!GARVATROModel.Instance.TrainingController.IsAnimation && GARVATROModel.Instance.DataModel.StudioModus)
                    return false;
                return (GARVATROModel.Instance.DataModel.IsBingLicenseValid && !course.NoMap) || course.HasRLV;
            }
        }

        /// <summary>
        /// Text mode shows the values of the single user of a running training.
        /// </summary>
        public bool CanTextView
        {
            get { return GARVATROModel.Instance.TrainingController.IsRunning && !GARVATROModel.Instance.DataModel.StudioModus; }
        }

        /// <summary>
        /// Tells the bindings on the view state that the training view changed (normal, text mode,
        /// fullscreen).
        /// </summary>
        public void updateBindings()
        {
            OnPropertyChanged("IsFullscreenActive");
            OnPropertyChanged("CanFullscreen");
            OnPropertyChanged("CanTextView");
        }

        #endregion

        #region animations

        private EventHandler _onMainAnimationDone;
        /// <summary>
        /// The main window finished showing a screen; sender is that screen.
        /// </summary>
        public event EventHandler OnMainAnimationDone
        {
            add { _onMainAnimationDone += value; }
            remove { _onMainAnimationDone -= value; }
        }

        private EventHandler _onUserViewAnimationDone;
        /// <summary>
        /// The user menu finished showing a screen; sender is that screen.
        /// </summary>
        public event EventHandler OnUserViewAnimationDone
        {
            add { _onUserViewAnimationDone += value; }
            remove { _onUserViewAnimationDone -= value; }
        }

        public void MainAnimationDone(object sender, EventArgs e)
        {
            if (_onMainAnimationDone != null)
                _onMainAnimationDone(_currentView, e);
        }

        public void UserViewAnimationDone(object sender, EventArgs e)
        {
            if (_onUserViewAnimationDone != null)
                _onUserViewAnimationDone(_currentUserView, e);
        }

        #endregion
    }
}
