using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARVATRO.DataModel;
using GARVATRO.Device;
using GARVATRO.Database;
using GARVATRO.CourseManager;
using GARVATRO.OnlineClient;
using PELLERIX.CommonPCL;

namespace GARVATRO.TrainingController
{
	public partial class Controller : PropertyNotifyBase, IDisposable
	{
		#region Public Constants
		
		/// <summary>
		/// Training start successful
		/// </summary>
		public const Int32 START_SUCCESS = 1;

		/// <summary>
		/// Training start failed due to mising device
		/// </summary>
		public const Int32 START_DEVICE = -1;

		/// <summary>
		/// Training start failed due to missing remote control
		/// </summary>
		public const Int32 START_REMOTE = -2;

		/// <summary>
		/// Training start failed due to missing/corrupted course data
		/// </summary>
		public const Int32 START_COURSE = -3;

		/// <summary>
		/// Training start failed due to wrong parameter
		/// </summary>
		public const Int32 START_PARAM = -4;

		/// <summary>
		/// Training start failed due to empty race
		/// </summary>
		public const Int32 START_RACE = -5;
  #endregion

    #region Cooldown
    private Boolean inCooldown = false;
    private int coolDownStartTime;
    private int coolDownCurrentPower;
    private int coolDownDuration;
    private int coolDownLastTime;

    #endregion

    #region Private Properties

    private Boolean useRealistic = false;

    private int _powerFactor;
  
    private int minPowerLimit = 0;

    private Boolean baseIsPulse;
    private Boolean baseIsPower;
    private Boolean baseIsSpeed;
    private Boolean baseIsBrakeLevel;

    private int normMaxPower;
    private Double normSpeedAt60RPM;
    private Double normMaxSpeed;

    #endregion

    #region StudioCountdown
    private Boolean studioInCountDown;
    private Boolean studioCountDownStarted;
    private int studioCountDownValue;
    private long studioCountDownStart;
    #endregion


    #region VoiceMessenger

    private long textModeTimer;
    private Boolean isSpeaking;
    private String currentVoiceText;
    private Int64 voiceReadyTime;
    private Int64 voiceWaitMS;

    private Int64 voiceTimer;
    private Int64 rankingTimer;

    private String voiceReplayIdentifier;
    private String voiceMessageOverride;

    #endregion

    #region Performance calcualtion

    private int diffPositionsPerSecondCounter;
    private int realPositionsPerSecondCounter;
    private int diffPositionsPerSecond;
    private int realPositionsPerSecond;
    private DateTime calculationsPerSecondUpdate;

    #endregion

    /// <summary>
    /// List of users for current training
    /// </summary>
    private List<TrainingUser> _users = null;

    /// <summary>
    /// List of ghost trainings for this training
    /// </summary>
    private List<Training> _ghostTrainings = null;

    private int maxPowerForDisplay;

    private Boolean courseChanged = false;

    private Boolean trainingContinued = false;
    private double startTimeForContinue = 0;

    #region trainingEnded
		/// <summary>
		/// Current/last training is ended? 
		/// </summary>
		private Boolean trainingEnd = false;

    private Boolean testInvalid = false;

    // IPN Temporary Pause
    private Boolean ipnTPFirstStep = false;
    private Boolean ipnNotReached = false;
    #endregion

  #region Public Properties

    /// <summary>
		/// Is set to the selected and setupped course
		/// </summary>
		private GARVATRO.CourseManager.Course _course = null;
		private Double _courseStartPosition;
		private Double _courseTargetPosition;
		private Double _courseStartHeightUp;
		private Double _courseTargetHeightUp;

    private Boolean _useHeadwind_;
    private Double _headwindDir_;
    private Double _headwindSpeed_;


    private Boolean _isRunning;

  #endregion

  #region Private Fields		
    /// <summary>
    /// Current running main task
    /// </summary>
    private Task _executionThread = null;
    /// <summary>
    /// Terminating running tasks?
    /// </summary>
    private Boolean terminate = false;

    /// <summary>
    /// Remote interaction
    /// </summary>
    private KeyMapperExecuter keyExec;

		private EventHandler changeViewEvent;
		private EventHandler showMenuEvent;
		private NewDataEventHandler newDataEvent;

		private UserIsAtEndEventHandler userIsAtEndEvent;		
  #endregion

  #region Public Constructor
  /// <summary>
  /// Subscribes to the remote control, key panel, online client and voice events, then starts the
  /// long-running execute task. Dispose unsubscribes these handlers again.
  /// </summary>
  public Controller() {
      // The remote control handler is attached only when remote control is activated at
      // construction time. Changing that setting later does not attach or detach it.
      if (GARVATRODataModel.ActivateRemoteControl) {
          // Subscribe to activity events
          RemoteControl.Instance.OnUserAction += RemoteControl_UserAction;
      }

      // The user and ghost lists are created here and never left null, so the work loop can go
      // through them without null checks.
      _users = new List<TrainingUser>();

      IsRunning = false;
      terminate = false;
      // A value of -1 marks the course start and target positions as not yet set. Any code that
      // reads them must treat a negative value as unset.
      _courseStartPosition = -1;
      rankingTimer = 0;
      diffPositionsPerSecondCounter = 0;
      realPositionsPerSecondCounter = 0;
      diffPositionsPerSecond = 0;
      realPositionsPerSecond = 0;
      _courseTargetPosition = -1;

      UseHeadwind = false;
      // A headwind direction and speed of -1 mean no headwind is configured. UseHeadwind is also
      // false here, so these values only matter once it is switched on.
      HeadwindDirection = -1;
      HeadwindSpeed = -1;

      studioInCountDown = false;
      studioCountDownStarted = false;

      // The "TrainingController" string is passed to the key mapper together with the panel mapper
      // from the data model. The buttons and the controller event are then wired to the handlers
      // of this class.
      keyExec = new KeyMapperExecuter(GARVATRODataModel.Instance.KeyPanelMapper, "TrainingController");

      keyExec.ButtonDownPressed += new ButtonPressEvent(ButtonDownPressed);
      keyExec.ButtonLeftPressed += new ButtonPressEvent(ButtonLeftPressed);
      keyExec.ButtonRightPressed += new ButtonPressEvent(ButtonRightPressed);
      keyExec.ButtonUpPressed += new ButtonPressEvent(ButtonUpPressed);
      keyExec.ButtonMinusPressed += new ButtonPressEvent(ButtonMinusPressed);
      keyExec.ButtonPlusPressed += new ButtonPressEvent(ButtonPlusPressed);
      keyExec.OnControllerEvent += new DeviceControllerEvent(ControllerEvent);

      GARVATRODataModel.Instance.OnlineClient.RunningRaceMessage += new GARVATRO.OnlineClient.ClientMessageEvent(RaceClientEvents);

      courseChanged = false;
      _ghostTrainings = new List<Training>();

      // Start execution task
      _executionThread = Task.Factory.StartNew(execute, TaskCreationOptions.LongRunning);

      GARVATRODataModel.Instance.Voice.SpeakCompleted += speakCompleted;
  }    
  
  /// <summary>
  /// Sets the flag that execute polls and unsubscribes the event handlers. It does not wait for
  /// the task to finish.
  /// </summary>
  public void Dispose() {
      terminate = true;

      if (GARVATRODataModel.ActivateRemoteControl) {
          RemoteControl.Instance.OnUserAction -= RemoteControl_UserAction;
      }

      if (keyExec != null) {
          keyExec.ButtonDownPressed -= new ButtonPressEvent(ButtonDownPressed);
          keyExec.ButtonLeftPressed -= new ButtonPressEvent(ButtonLeftPressed);
          keyExec.ButtonRightPressed -= new ButtonPressEvent(ButtonRightPressed);
          keyExec.ButtonUpPressed -= new ButtonPressEvent(ButtonUpPressed);
          keyExec.ButtonMinusPressed -= new ButtonPressEvent(ButtonMinusPressed);
          keyExec.ButtonPlusPressed -= new ButtonPressEvent(ButtonPlusPressed);
          keyExec.OnControllerEvent -= new DeviceControllerEvent(ControllerEvent);
      }

      GARVATRODataModel.Instance.OnlineClient.RunningRaceMessage -= new GARVATRO.OnlineClient.ClientMessageEvent(RaceClientEvents);

      GARVATRODataModel.Instance.Voice.SpeakCompleted -= speakCompleted;
  }
  #endregion
  
  #region Device Parameter
  /// <summary>
  /// These are fixed device parameters for the training maths: the weight of 10.0, a wheel diameter
  /// of 0.7 and a gear ratio of 1.0, which leaves the speed unscaled.
  /// </summary>
  internal const Double DeviceWeight = 10.0;
  internal const Double DeviceWheelDiameter = 0.7;
  internal const Double DeviceGearRatio = 1.0;
  #endregion
	}
}
