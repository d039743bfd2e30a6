/*
 * Serves as the shared state hub for the application's user controls, reached through the lazily
 * created static Instance. It holds dialog controls that are built on first access and then
 * reused, ICommand slots and modal or waiting delegates that other code assigns, and shared data
 * such as users, trainings and the active data source. Components talk through it by raising
 * OnNeedSync, calling showModal or ShowWaiting, or subscribing to OnShutdown. initControls is
 * meant to run at startup and shutdown at exit, where shutdown raises the shutdown event and then
 * disposes the importer.
 */
using System;
using System.Collections.Generic;
using PELLERIX.Common;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using GARVATRO.Database;
using GARVATRO.DataModel;

namespace GARVATRO.Controls
{
  /// <summary>
  /// Diese Klasse stellt Methoden und Variablen für die UserControls
  /// zur Verfügung.
  /// Singleton
  /// </summary>
  public class ControlsModel : PropertyNotifyBase
  {
    /// <summary>
    /// Returns the same object as the Instance property, creating it on first use.
    /// </summary>
    public static ControlsModel getInstance()
    {
      return Instance;
    }

    /// <summary>
    /// Casts the resource directly: a missing key yields null, and a resource that is not a string
    /// throws InvalidCastException.
    /// </summary>
    public static String GetResource(String key)
    {
      return (string)Application.Current.Resources[key];
    }

    #region ControlsModelEvents

    /// <summary>
    /// Explicit accessors store handlers in the private _onShutdown delegate, which shutdown
    /// invokes.
    /// </summary>
    public event EventHandler OnShutdown
    {
      add { _onShutdown += value; }
      remove { _onShutdown -= value; }
    }

    private EventHandler _onShutdown = null;

    static ControlsModel()
    {
    }

    /// <summary>
    /// Created on the first read of Instance and never replaced afterwards, so every caller shares
    /// one model.
    /// </summary>
    private static ControlsModel _instance;
    public static ControlsModel Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new ControlsModel();
        }
        return _instance;
      }
    }

    #endregion

    #region Simple Properties

    /// <summary>
    /// Assigned by whatever hosts the modal layer; showModal passes its control and animation flag
    /// to it, and does nothing while it is unset.
    /// </summary>
    private ShowModalControl _ShowModal;
    public ShowModalControl ShowModalControlEvent
    {
      get { return _ShowModal; }
      set { _ShowModal = value; }
    }

    private CloseModalControl _CloseModal;

    public CloseModalControl CloseModalControlEvent
    {
      get { return _CloseModal; }
      set { _CloseModal = value; }
    }


    #endregion

    #region events for globale things

    /// <summary>
    /// Raised by ShowWaiting with the visibility flag and the message to show.
    /// </summary>
    public event ShowWaitingHandler ShowWaitingEvent; 

    #endregion

    #region NeedSync
    public event EventHandler OnNeedSync
    {
      add { _onNeedSync += value; }
      remove { _onNeedSync -= value; }
    }

    private EventHandler _onNeedSync = null;

    /// <summary>
    /// Raises OnNeedSync with a null sender and null arguments, so handlers must not rely on
    /// either.
    /// </summary>
    public void emitNeedSync()
    {
      if (_onNeedSync != null)
      {
        _onNeedSync(null, null);
      }
    }
    #endregion

    #region ShowModal

    /// <summary>
    /// Does nothing unless ShowModalControlEvent was assigned; withoutAnimation is passed through
    /// unchanged for the host to interpret.
    /// </summary>
    public void showModal(UserControl ctrl, bool withoutAnimation = false)
    {
      if (_ShowModal != null)
      {
        _ShowModal(ctrl, withoutAnimation);
      }
    }

    public void closeModal(UserControl ctrl, bool withoutAnimation = false)
    {
      if (_CloseModal != null)
      {
        _CloseModal(ctrl, withoutAnimation);
      }
    }

    #endregion

    #region Show Waiting

    /// <summary>
    /// A silent no-op when nothing listens, so a caller cannot tell whether a waiting indicator
    /// appeared.
    /// </summary>
    public void ShowWaiting(bool show, String msg)
    {
      if (ShowWaitingEvent != null)
      {
        ShowWaitingEvent(show, msg);
      }
    }

    #endregion

    #region inits and shutdown

    /// <summary>
    /// Reading MessageBoxControl here forces the lazy getter to build the message box at startup;
    /// the local variable is otherwise not used.
    /// </summary>
    public void initControls()
    {
      ZendaNix.ErgoStick.StickData.initializeStick();

      // MessageBox soll beim Start geladen werden....
      MessageBoxControl ctrlMessageBox = MessageBoxControl; 
    }

    /// <summary>
    /// Shutdown handlers run first, through Helper.callDelegateSync with this model as sender,
    /// before the importer is disposed.
    /// </summary>
    public void shutdown()
    {
      if (_onShutdown != null)
      {
        Helper.callDelegateSync(_onShutdown, this, null);
      }

      // Setting the field to null after Dispose means a later read of Importer builds a new
      // instance rather than returning the disposed one.
      if(_importer != null)
      {
        _importer.Dispose();
        _importer = null;
      }
    }

    #endregion


    #region new Members

    /// <summary>
    /// Each control property below follows the same pattern: create on first read, then return that
    /// same instance, so a control keeps its state between showings.
    /// </summary>
    private EditTrainingNotice _EditTrainingNoticeControl;

    public EditTrainingNotice EditTrainingNoticeControl
    {
      get
      {
        if (_EditTrainingNoticeControl == null)
        {
          _EditTrainingNoticeControl = new EditTrainingNotice();
        }
        return _EditTrainingNoticeControl;
      }
    }

    private RenameTraining _RenameTrainingControl;

    public RenameTraining RenameTrainingControl
    {
      get
      {
        if (_RenameTrainingControl == null)
        {
          _RenameTrainingControl = new RenameTraining();
        }
        return _RenameTrainingControl;
      }
    }
    private EvaluateTraining2 _EvaluateTrainingControl;

    public EvaluateTraining2 EvaluateTraining2Control
    {
      get
      {
        if (_EvaluateTrainingControl == null)
        {
          _EvaluateTrainingControl = new EvaluateTraining2();
        }
        return _EvaluateTrainingControl;
      }
    }

    private Evaluation _EvaluationControl;

    public Evaluation EvaluationControl
    {
      get
      {
        if (_EvaluationControl == null)
        {
          _EvaluationControl = new Evaluation();
        }
        return _EvaluationControl;
      }
    }

    private EvaluationList _EvaluationListControl;

    public EvaluationList EvaluationListControl
    {
      get
      {
        if (_EvaluationListControl == null)
        {
          _EvaluationListControl = new EvaluationList();
        }
        return _EvaluationListControl;
      }
    }

    private PacerList _PacerListControl;

    public PacerList PacerListControl
    {
      get
      {
        if (_PacerListControl == null)
        {
          _PacerListControl = new PacerList();
        }
        return _PacerListControl;
      }
    }


    private ExportTraining _ExportTrainingControl;

    public ExportTraining ExportTrainingControl
    {
      get
      {
        if (_ExportTrainingControl == null)
        {
          _ExportTrainingControl = new ExportTraining();
        }
        return _ExportTrainingControl;
      }
    }

    private ImportTraining _ImportTrainingControl;

    public ImportTraining ImportTrainingControl
    {
      get
      {
        if (_ImportTrainingControl == null)
        {
          _ImportTrainingControl = new ImportTraining();
        }
        return _ImportTrainingControl;
      }
    }

    private ReportControl _ReportControl;

    public ReportControl ReportControl
    {
      get
      {
        if (_ReportControl == null)
        {
          _ReportControl = new ReportControl();
        }
        return _ReportControl;
      }
    }

    private ReportSettings _ReportSettingsControl;

    public ReportSettings ReportSettingsControl
    {
      get
      {
        if (_ReportSettingsControl == null)
        {
          _ReportSettingsControl = new ReportSettings();
        }
        return _ReportSettingsControl;
      }
    }

    private TrainingZones _TrainingZonesControl;

    public TrainingZones TrainingZonesControl
    {
      get
      {
        if (_TrainingZonesControl == null)
        {
          _TrainingZonesControl = new TrainingZones();
        }
        return _TrainingZonesControl;
      }
    }

    /// <summary>
    /// Also created eagerly by initControls, so the message box already exists before any code
    /// needs it.
    /// </summary>
    private MessageBoxControl _MessageBoxControl;

    public MessageBoxControl MessageBoxControl
    {
      get
      {
        if (_MessageBoxControl == null)
        {
          _MessageBoxControl = new MessageBoxControl();
        }
        return _MessageBoxControl;
      }
    }

    private SerialInput _SerialInputControl;

    public SerialInput SerialInputControl
    {
      get
      {
        if (_SerialInputControl == null)
        {
          _SerialInputControl = new SerialInput();
        }
        return _SerialInputControl;
      }
    }

    private CardDataControl _CardDataControl;

    public CardDataControl CardDataControl
    {
      get
      {
        if (_CardDataControl == null)
        {
          _CardDataControl = new CardDataControl();
        }
        return _CardDataControl;
      }
    }

    private Programs _ProgramsControl;

    public Programs ProgramsControl
    {
      get
      {
        if (_ProgramsControl == null)
        {
          _ProgramsControl = new Programs();
        }
        return _ProgramsControl;
      }
    }

    private TrainingSessionControl _TrainingSessionControl;

    public TrainingSessionControl TrainingSessionControl
    {
      get
      {
        if (_TrainingSessionControl == null)
        {
          _TrainingSessionControl = new TrainingSessionControl();
        }
        return _TrainingSessionControl;
      }
    }

    private StickDataSource _StickDataSourceControl;

    public StickDataSource StickDataSourceControl
    {
      get
      {
        if (_StickDataSourceControl == null)
        {
          _StickDataSourceControl = new StickDataSource();
        }
        return _StickDataSourceControl;
      }
    }

    private UserData _UserDataControl;

    public UserData UserDataControl
    {
      get
      {
        if (_UserDataControl == null)
        {
          _UserDataControl = new UserData();
        }
        return _UserDataControl;
      }
    }

    private SendTrainingData _SendTrainingDataControl;

    public SendTrainingData SendTrainingDataControl
    {
      get
      {
        if (_SendTrainingDataControl == null)
        {
          _SendTrainingDataControl = new SendTrainingData();
        }
        return _SendTrainingDataControl;
      }
    }

    private UserTrainings _UserTrainingsControl;

    public UserTrainings UserTrainingsControl
    {
      get
      {
        if (_UserTrainingsControl == null)
        {
          _UserTrainingsControl = new UserTrainings();
        }
        return _UserTrainingsControl;
      }
    }

    /// <summary>
    /// The command properties are plain slots with no default; they stay null until other code
    /// assigns them, and nothing here raises change notification when they are set.
    /// </summary>
    private ICommand _EvaluateTrainingCommand;
    public ICommand EvaluateTrainingCommand
    {
      get { return _EvaluateTrainingCommand; }
      set { _EvaluateTrainingCommand = value; }
    }

    private ICommand _TrainingReportCommand;
    public ICommand TrainingReportCommand
    {
      get { return _TrainingReportCommand; }
      set { _TrainingReportCommand = value; }
    }

    private ICommand _BackCommand;
    public ICommand BackCommand
    {
      get { return _BackCommand; }
      set { _BackCommand = value; }
    }

    private ICommand _ImportUSBCommand;
    public ICommand ImportUSBCommand
    {
      get { return _ImportUSBCommand; }
      set { _ImportUSBCommand = value; }
    }

    private ICommand _ImportCardCommand;
    public ICommand ImportCardCommand
    {
      get { return _ImportCardCommand; }
      set { _ImportCardCommand = value; }
    }

    private ICommand _ShowUserDataCommand;
    public ICommand ShowUserDataCommand
    {
      get { return _ShowUserDataCommand; }
      set { _ShowUserDataCommand = value; }
    }

    private ICommand _ShowProgramsCommand;
    public ICommand ShowProgramsCommand
    {
      get { return _ShowProgramsCommand; }
      set { _ShowProgramsCommand = value; }
    }

    private ICommand _ShowTrainingSessionsCommand;
    public ICommand ShowTrainingSessionsCommand
    {
      get { return _ShowTrainingSessionsCommand; }
      set { _ShowTrainingSessionsCommand = value; }
    }

    private ICommand _EditProgramCommand;
    public ICommand EditProgramCommand
    {
      get { return _EditProgramCommand; }
      set { _EditProgramCommand = value; }
    }

    private ICommand _CreateUserFromStickCommand;
    public ICommand CreateUserFromStickCommand
    {
      get { return _CreateUserFromStickCommand; }
      set { _CreateUserFromStickCommand = value; }
    }

    private ICommand _SaveTrainingZones;
    public ICommand SaveTrainingZones
    {
      get { return _SaveTrainingZones; }
      set { _SaveTrainingZones = value; }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Both lists exist from construction and only have getters, so callers change their contents
    /// rather than replacing them.
    /// </summary>
    private List<User> _users = new List<User>();
    private List<ZoneConfig> _zoneConfig = new List<ZoneConfig>();

    public List<User> Users
    {
      get { return _users; }
    }

    /// <summary>
    /// The first entry of Users is treated as the current user; an empty list yields null.
    /// </summary>
    public User CurrentUser
    {
      get
      {
        if (_users.Count > 0)
        {
          return _users[0];
        }
        else
        {
          return null;
        }
      }
    }

    /// <summary>
    /// Backed by _trainings, which has no initialiser and so is null until something assigns it.
    /// </summary>
    public List<Training> Trainings
    {
      get { return _trainings; }
      set { _trainings = value; }
    }

    public List<ZoneConfig> ZoneConfig
    {
      get { return _zoneConfig; }
    }

    private ChartSettings _chartSettings;
    internal ChartSettings ChartSettings
    {
      get { return _chartSettings; }
      set { _chartSettings = value; }
    }

    private ReportType _reportType;
    public ReportType ReportType
    {
      get { return _reportType; }
      set { _reportType = value; }
    }

    private List<Training> _trainings;

    private ZendaNix.ErgoStick.StickData _currentStickData;
    public ZendaNix.ErgoStick.StickData CurrentStickData
    {
      get { return _currentStickData; }
      set { _currentStickData = value; }
    }

    private ZendaNix.ErgoStick.CardData _currentCardData;
    public ZendaNix.ErgoStick.CardData CurrentCardData
    {
      get { return _currentCardData; }
      set { _currentCardData = value; }
    }

    private DataSourceType _dataSourceType;

    /// <summary>
    /// The setter raises change notification for the two derived flags, IsUSBStick and
    /// IsCardioCard, but not for DataSourceType itself.
    /// </summary>
    public DataSourceType DataSourceType
    {
      get { return _dataSourceType; }
      set
      {
        _dataSourceType = value;
        OnPropertyChanged("IsUSBStick");
        OnPropertyChanged("IsCardioCard");
      }
    }

    /// <summary>
    /// True for both stick variants, dstStick and dstStickV2, so bindings treat them the same.
    /// </summary>
    public bool IsUSBStick
    {
      get
      {
        return _dataSourceType == DataSourceType.dstStick || _dataSourceType == DataSourceType.dstStickV2;
      }
    }

    /// <summary>
    /// True only for dstCard; both flags are false for any other DataSourceType value.
    /// </summary>
    public bool IsCardioCard
    {
      get
      {
        return _dataSourceType == DataSourceType.dstCard;
      }
    }

    private CourseManager.Course _courseToEdit;

    public CourseManager.Course CourseToEdit
    {
      get { return _courseToEdit; }
      set { _courseToEdit = value; }
    }


    /// <summary>
    /// A plain slot with no notification; its value stays until something overwrites it.
    /// </summary>
    private User _createdUser;

    public User CreatedUser
    {
      get { return _createdUser; }
      set { _createdUser = value; }
    }

    /// <summary>
    /// Starts empty, and changes are not announced, so bindings read only the value present when
    /// they first evaluate.
    /// </summary>
    private String _AppTitle = "";

    public String AppTitle
    {
      get { return _AppTitle; }
      set { _AppTitle = value; }
    }

    #endregion

    #region Exports and Imports
    private Exporter _exporter;

    /// <summary>
    /// Created on first access and kept for the life of the model; shutdown does not touch it.
    /// </summary>
    public Exporter Exporter
    {
      get
      {
        if (_exporter == null)
        {
          _exporter = new Exporter();
        }
        return _exporter;
      }
    }

    private Importer _importer;

    /// <summary>
    /// Created on first access; shutdown disposes it and clears the field.
    /// </summary>
    public Importer Importer
    {
      get
      {
        if (_importer == null)
        {
          _importer = new Importer();
        }
        return _importer;
      }
    }

    #endregion

    #region DataModel
    /// <summary>
    /// Reads GARVATRODataModel.Instance on every access; no reference is stored here.
    /// </summary>
    public GARVATRODataModel DataModel
    {
      get { return GARVATRO.DataModel.GARVATRODataModel.Instance; }
    }
    #endregion
  }
}
