/*
 * Edits a training course in a WPF view where a data grid and two charts, a main chart you can
 * edit and a preview chart with hidden axes, share one EditDataPointCollection of rows. loadCourse
 * (free courses) or loadDeviceCourse (device and XML programs) set the static EditDataPoint limits
 * and which controls show, then loadCourseIntern fills the rows from the Course and builds the bar
 * series for the course type. Before the control is loaded, loadCourseIntern only stores the
 * course, and OnControlLoaded repeats it once the axes are in the charts. saveCourse copies the
 * rows back into the Course and is called by CloseControl, the type conversion and the program
 * length slider. Pulse courses keep two course points per row, so loading, saving and length
 * limits all work with a factor of two.
 */
namespace GARVATRO.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Diagnostics;
    using Infragistics.Windows.DataPresenter;
    using PELLERIX.Chart;
    using Infragistics.Controls;
    using PELLERIX.Controls;
    using GARVATRO.CourseManager;
    using CourseTypes = GARVATRO.Database.Common.CourseType;

    /// <summary>
    /// Interaction logic for EditProgram.xaml
    /// </summary>
    public partial class EditProgram : UserControl
    {
        /// <summary>
        /// Raised when the user close the view.
        /// </summary>
        public System.EventHandler OnClose;
        /// <summary>
        /// Raised when the user save the current user.
        /// </summary>
        public System.EventHandler OnSave;

        /// <summary>
        /// Rows shared by the grid, _series, the RPM series and the preview series; its Course
        /// property holds the course being edited, and its CollectionChanged event rescales the X
        /// axes.
        /// </summary>
        private EditDataPointCollection dataSource;

        /// <summary>
        /// Gets the current courses.
        /// </summary>
        /// <returns>Current course of the edit program view.</returns>
        public GARVATRO.CourseManager.Course getCourse()
        {
          return dataSource.Course;
        }

        /// <summary>
        /// Runs once the visual tree exists; the code-built axes must be in the charts' Axes
        /// collections before loadCourseIntern points series at them.
        /// </summary>
        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            this.dgValues.Focus();
            // Only one X axis of each chart is visible at a time, because loadCourseIntern
            // collapses the time or the distance axis depending on the course type.
            this.mainGraph.Axes.Add(this._xTimeAxis);
            this.mainGraph.Axes.Add(this._xDistAxis);
            this.mainGraph.Axes.Add(this._yAxis);
            this.mainGraph.Axes.Add(this._yAxis2);
            this.mainGraph.Axes.Add(this._yAxis3);
            this.previewGraph.Axes.Add(this._pxTimeAxis);
            this.previewGraph.Axes.Add(this._pxDistAxis);
            this.previewGraph.Axes.Add(this._pyAxis);
            this.previewGraph.Axes.Add(this._pyAxis2);
            // A course passed in before loading was only stored by loadCourseIntern, so it is
            // filled and drawn here.
            if (dataSource.Course != null)
            {
                this.loadCourseIntern(dataSource.Course);
            }
        }

        #region Private Member
        /// <summary>
        /// Main X axis for distance-based courses, with ticks every 1000; loadCourseIntern sets its
        /// Maximum and visibility, and the zoom handlers move its Minimum and Maximum.
        /// </summary>
        private PELLERIX.Chart.Axis _xDistAxis = new PELLERIX.Chart.Axis()
        {
            Orientation = PELLERIX.Chart.Axis.OrientationEnum.X,
            Minimum = 0.0,
            Interval = 1000.0,
            GridBrush = System.Windows.Media.Brushes.LightGray,
            ShowGrid = true,
            MainStrokesBrush = System.Windows.Media.Brushes.White,
            MinorStrokesBrush = System.Windows.Media.Brushes.LightGray
        };
        /// <summary>
        /// Main X axis for time-based courses, with ticks every 300; it is handled the same way as
        /// _xDistAxis, and _TimeBase chooses which of the two is used.
        /// </summary>
        private PELLERIX.Chart.Axis _xTimeAxis = new PELLERIX.Chart.TimeAxis()
        {
            Orientation = PELLERIX.Chart.Axis.OrientationEnum.X,
            Minimum = 0.0,
            Interval = 300.0,
            GridBrush = System.Windows.Media.Brushes.LightGray,
            ShowGrid = true,
            MainStrokesBrush = System.Windows.Media.Brushes.White,
            MinorStrokesBrush = System.Windows.Media.Brushes.LightGray
        };
        /// <summary>
        /// First value axis; loadCourseIntern sets its Maximum, Interval and format per type:
        /// maxWatt for power, 20 for speed, 200 for pulse, 30 for brake level.
        /// </summary>
        private PELLERIX.Chart.Axis _yAxis = new PELLERIX.Chart.Axis()
        {
            Orientation = PELLERIX.Chart.Axis.OrientationEnum.Y,
            Minimum = 0.0,
            GridBrush = System.Windows.Media.Brushes.LightGray,
            ShowGrid = true,
            MainStrokesBrush = System.Windows.Media.Brushes.White,
            MinorStrokesBrush = System.Windows.Media.Brushes.LightGray
        };
        /// <summary>
        /// Axis for the inclination bars; it is set to -10..10 for power courses with inclination
        /// and 0..20 for speed courses, and is hidden for other types.
        /// </summary>
        private PELLERIX.Chart.Axis _yAxis2 = new PELLERIX.Chart.Axis()
        {
            Orientation = PELLERIX.Chart.Axis.OrientationEnum.Z,
            Minimum = 0.0,
            ValueStringFormat = "F1",
            GridBrush = System.Windows.Media.Brushes.LightGray,
            ShowGrid = true,
            MainStrokesBrush = System.Windows.Media.Brushes.White,
            MinorStrokesBrush = System.Windows.Media.Brushes.LightGray
        };
        /// <summary>
        /// Axis with a fixed range of 0..200 for the RPM line series; it is visible only while
        /// cbRPM is checked.
        /// </summary>
        private PELLERIX.Chart.Axis _yAxis3 = new PELLERIX.Chart.Axis()
        {
            Orientation = PELLERIX.Chart.Axis.OrientationEnum.Z,
            Minimum = 0.0,
            Maximum = 200.0,
            Interval = 25.0,
            ValueStringFormat = "F0",
            GridBrush = System.Windows.Media.Brushes.LightGray,
            ShowGrid = true,
            MainStrokesBrush = System.Windows.Media.Brushes.White,
            MinorStrokesBrush = System.Windows.Media.Brushes.LightGray
        };

        /// <summary>
        /// The preview axes are hidden and always span the whole course:
        /// dataSource_CollectionChanged sets their Maximum to the course length, and zoom never
        /// changes them.
        /// </summary>
        private PELLERIX.Chart.Axis _pxDistAxis = new PELLERIX.Chart.Axis()
        {
            Orientation = PELLERIX.Chart.Axis.OrientationEnum.X,
            Minimum = 0.0,
            Interval = 1000.0,
            Visibility = Visibility.Hidden
        };
        private PELLERIX.Chart.Axis _pxTimeAxis = new PELLERIX.Chart.TimeAxis()
        {
            Orientation = PELLERIX.Chart.Axis.OrientationEnum.X,
            Minimum = 0.0,
            Interval = 300.0,
            Visibility = Visibility.Hidden
        };
        /// <summary>
        /// Value axes of the preview, with Maximum and Minimum matched to the main axes in
        /// loadCourseIntern.
        /// </summary>
        private PELLERIX.Chart.Axis _pyAxis = new PELLERIX.Chart.Axis()
        {
            Orientation = PELLERIX.Chart.Axis.OrientationEnum.Y,
            Minimum = 0.0,
            Visibility = Visibility.Hidden
        };
        private PELLERIX.Chart.Axis _pyAxis2 = new PELLERIX.Chart.Axis()
        {
            Orientation = PELLERIX.Chart.Axis.OrientationEnum.Z,
            Minimum = 0.0,
            Visibility = Visibility.Hidden
        };
        #endregion

        /// <summary>
        /// Editable bar series of the main chart, rebuilt on every loadCourseIntern with new mouse
        /// and delete handlers.
        /// </summary>
        private PELLERIX.Chart.MultiBarSeries _series;
        /// <summary>
        /// Built only for power courses while programType is ptGARVATRO; CbRPM_Checked checks it
        /// for null before use.
        /// </summary>
        private PELLERIX.Chart.WideLineSeries _rpmSeries;
        /// <summary>
        /// loadCourseIntern clears all four flags and sets at most one of them, the one matching
        /// the course type; the increase and decrease buttons use them to pick the value they
        /// shift.
        /// </summary>
        private bool isPowerCourse = false;
        private bool isPulseCourse = false;
        private bool isSpeedCourse = false;
        private bool isBrakeLevelCourse = false;
        /// <summary>
        /// True for every course type except power-distance and speed-distance; it chooses between
        /// the time and the distance X axes.
        /// </summary>
        private bool _TimeBase = true;
        /// <summary>
        /// Picks how rows map to course points: ptGARVATRO rebuilds the point list freely,
        /// ptXMLProgram maps through GetStageIndex, and ptDevProgram maps rows to stages one to
        /// one.
        /// </summary>
        private enum ProgramType
        {
            ptGARVATRO = 0,
            ptXMLProgram = 1,
            ptDevProgram = 2
        };
        /// <summary>
        /// Set by loadCourse (ptGARVATRO) or loadDeviceCourse (the other two), and read by
        /// fillDataSource, saveCourse and the length slider.
        /// </summary>
        private ProgramType programType = ProgramType.ptGARVATRO;
        /// <summary>
        /// When true, power courses show and save inclination next to watt.
        /// </summary>
        private bool hasPitch = false;
        /// <summary>
        /// Set only by loadDeviceCourse; it controls the warm-up/cool-down slider and its use in
        /// CloseControl.
        /// </summary>
        private bool hasWarmUpCoolDown = false;
        /// <summary>
        /// Guard for sliderProgramLength_ValueChanged: code that sets the slider itself turns it on
        /// so the handler does not rescale the program in response.
        /// </summary>
        private bool inSliderChange = false;
        /// <summary>
        /// Smallest span the main X axis covers and the width the zoom opens with; loadCourseIntern
        /// sets it to 900, 5000 or 2000 depending on the base and type.
        /// </summary>
        private double _MinSelection = 900.0; // minimum selected length.
        /// <summary>
        /// Top of the watt axis and of EditDataPoint.MaxWatt for power courses.
        /// </summary>
        private double maxWatt = 400;
        /// <summary>
        /// Upper bound for the stage index that GetStageIndex returns.
        /// </summary>
        private const int MAX_PROGRAM_STAGES = 120;
        /// <summary>
        /// Handed to _series.StepLengthChangable; it is false for device programs and for pulse and
        /// brake-level courses.
        /// </summary>
        bool stepLengthChangable = true;

        /// <summary>
        /// Builds the editor with an empty row collection; the course comes later through
        /// loadCourse or loadDeviceCourse.
        /// </summary>
        public EditProgram()
        {
            this.InitializeComponent();
            // Merging the application resources lets the axes, which are created in code rather
            // than XAML, resolve "LightTextBrush".
            this.Resources.MergedDictionaries.Add(Application.Current.Resources);

            // SetResourceReference keeps the axis text colour tied to the resource, so a later
            // change of the resource also updates the axes.
            this._xDistAxis.SetResourceReference(Axis.ForegroundProperty, "LightTextBrush");
            this._xTimeAxis.SetResourceReference(Axis.ForegroundProperty, "LightTextBrush");
            this._yAxis.SetResourceReference(Axis.ForegroundProperty, "LightTextBrush");
            this._yAxis2.SetResourceReference(Axis.ForegroundProperty, "LightTextBrush");
            this._yAxis3.SetResourceReference(Axis.ForegroundProperty, "LightTextBrush");
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

            // The collection lives as long as the control; loads refill it rather than replace it,
            // so the grid and series can keep pointing at it.
            this.dataSource = new EditDataPointCollection();
            this.dataSource.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(dataSource_CollectionChanged);
            // The axes are added to the charts only on Loaded, never in the constructor.
            this.Loaded += OnControlLoaded;
        }

        /// <summary>
        /// Keeps the X axes in line with the course length after rows are added, removed or
        /// resized. The zoom range is a fraction of the length, so the visible window keeps its
        /// relative position as the course grows or shrinks.
        /// </summary>
        void dataSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            double len = this.dataSource.Length;
            // Short courses are treated as _MinSelection long. With a length of 600 on a time
            // base, len becomes 900, and a zoom range of 0.5..1.0 shows 450..900.
            if (len < _MinSelection) len = _MinSelection;
            (_TimeBase ? this._pxTimeAxis : this._pxDistAxis as Axis).Maximum = len;
            (_TimeBase ? this._xTimeAxis : this._xDistAxis as Axis).Minimum = len * zoombar.Range.Minimum;
            (_TimeBase ? this._xTimeAxis : this._xDistAxis as Axis).Maximum = len * zoombar.Range.Maximum;
            // Both charts are refreshed explicitly after the axis change.
            this.mainGraph.Refresh();
            this.previewGraph.Refresh();
        }

        public void ShowControl()
        {
            this.dgValues.Focus();
        }

        /// <summary>
        /// Writes the edited rows back into dataSource.Course according to programType, and marks
        /// the course as changed. Only the value that belongs to the course type is copied to each
        /// point. The inclination of power courses is copied when the editor shows it (hasPitch), or
        /// when the current device is a cross ergometer with inclination.
        /// </summary>
        private void saveCourse()
        {
            // IsChanged is set before any branch, so the course counts as changed even if the rows
            // equal the stored points.
            dataSource.Course.IsChanged = true;
            bool hasWattProgram = hasPitch;
            if (!this.dataSource.Course.IsDeviceCourse &&
              GARVATROModel.Instance.DataModel.CurrentDevice != null)
            {
              if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination)
              {
                hasWattProgram = true;
              }
            }

            // Pulse rows each stand for two course points, so factor 2 writes every row twice.
            int factor = 1;
            if (this.dataSource.Course.CourseType == CourseTypes.ctPulse)
            {
              factor = 2;
            }
            // Free courses drop all stored points and rebuild the list from the rows, in order.
            if (programType == ProgramType.ptGARVATRO)
            {
              dataSource.Course.clearPoints();
              foreach (EditDataPoint edp in dataSource)
              {
                // The trailing add point has no course point.
                if (!edp.IsAddPoint)
                {
                  for (int i = 0; i < factor; i++)
                  {
                    CoursePoint p = new CoursePoint();
                    if (this.dataSource.Course.CourseType == CourseTypes.ctPulse)
                    {
                      p.Pulse = (short)edp.Pulse;
                    }
                    else if (this.dataSource.Course.CourseType == CourseTypes.ctFitness ||
                      this.dataSource.Course.CourseType == CourseTypes.ctPowerDistance ||
                      this.dataSource.Course.CourseType == CourseTypes.ctSport)
                    {
                      p.Watt = (short)edp.Watt;
                      if (hasWattProgram)
                      {
                        p.Inclination = (float)edp.Inclination;
                      }
                      // RPM limits are written only while the RPM option is on; otherwise the new
                      // points keep whatever CoursePoint sets by default.
                      if (cbRPM.IsChecked.Value)
                      {
                        p.MinRPM = (short)edp.RPMRangeMinimum;
                        p.MaxRPM = (short)edp.RPMRangeMaximum;
                      }
                    }
                    else if (this.dataSource.Course.CourseType == CourseTypes.ctRunning ||
                      this.dataSource.Course.CourseType == CourseTypes.ctSpeedDistance ||
                      this.dataSource.Course.CourseType == CourseTypes.ctWalking)
                    {
                      p.Speed = (float)edp.Speed;
                      p.Inclination = (float)edp.Inclination;
                    }
                    else if (this.dataSource.Course.CourseType == CourseTypes.ctBrakeLevel)
                    {
                      p.BrakeLevel = (sbyte)edp.BrakeLevel;
                    }
                    // Pulse rows are split into equal halves: a row of 120 gives two points of 60.
                    // Other types keep factor 1 and the full length.
                    p.StepLength = (float)(edp.StepLength / factor);
                    dataSource.Course.addPoint(p);
                  }
                }
              }
              // With a positive MaxLength, points beyond MaxLength * factor are removed from the
              // end; for pulse and MaxLength 30 that leaves at most 60 points.
              if (EditDataPoint.MaxLength > 0)
              {
                while (dataSource.Course.getNumberOfPoints(0) > EditDataPoint.MaxLength * factor)
                {
                  dataSource.Course.removePoint(dataSource.Course.getNumberOfPoints(0) - 1);
                }
              }
            }
            else if (programType == ProgramType.ptXMLProgram)
            {
              // n counts course stages, not rows, so a pulse row advances it twice.
              int n = 0;
              foreach (EditDataPoint edp in dataSource)
              {
                for (int i = 0; i < factor; i++)
                {
                  // XML programs keep their full stage table; the n-th edited value goes to the
                  // stage GetStageIndex picks, and stages that the scaling leaves out keep their
                  // stored values.
                  int idx = GetStageIndex(dataSource.Course, n);
                  CoursePoint p = dataSource.Course.getPoint(0, idx);
                  if (dataSource.Course.CourseType == CourseTypes.ctPulse)
                  {
                    p.Pulse = (short)edp.Pulse;
                  }
                  else if (dataSource.Course.CourseType == CourseTypes.ctFitness ||
                    dataSource.Course.CourseType == CourseTypes.ctPowerDistance ||
                    dataSource.Course.CourseType == CourseTypes.ctSport)
                  {
                    p.Watt = (short)edp.Watt;
                    if (hasWattProgram)
                    {
                      p.Inclination = (float)edp.Inclination;
                    }
                  }
                  else if (dataSource.Course.CourseType == CourseTypes.ctRunning ||
                    dataSource.Course.CourseType == CourseTypes.ctSpeedDistance ||
                    dataSource.Course.CourseType == CourseTypes.ctWalking)
                  {
                    p.Speed = (float)edp.Speed;
                    p.Inclination = (float)edp.Inclination;
                  }
                  p.StepLength = (float)(edp.StepLength / factor);
                  // An index at or past the stored count appends the point; otherwise the point at
                  // idx is overwritten.
                  if (idx >= dataSource.Course.getNumberOfPoints(0))
                    dataSource.Course.addPoint(p);
                  else
                    dataSource.Course.Points[idx] = p;
                  n++;
                }
              }
            }
            else if (programType == ProgramType.ptDevProgram)
            {
              // Device programs write rows straight into the same stage index, counting both
              // halves of a pulse row.
              int n = 0;
              foreach (EditDataPoint edp in dataSource)
              {
                for (int i = 0; i < factor; i++)
                {
                  int idx = n;
                  CoursePoint p = dataSource.Course.getPoint(0, idx);
                  if (dataSource.Course.CourseType == CourseTypes.ctPulse)
                  {
                    p.Pulse = (short)edp.Pulse;
                  }
                  else if (dataSource.Course.CourseType == CourseTypes.ctFitness ||
                    dataSource.Course.CourseType == CourseTypes.ctPowerDistance ||
                    dataSource.Course.CourseType == CourseTypes.ctSport)
                  {
                    p.Watt = (short)edp.Watt;
                    if (hasWattProgram)
                    {
                      p.Inclination = (float)edp.Inclination;
                    }
                  }
                  else if (dataSource.Course.CourseType == CourseTypes.ctRunning ||
                    dataSource.Course.CourseType == CourseTypes.ctSpeedDistance ||
                    dataSource.Course.CourseType == CourseTypes.ctWalking)
                  {
                    p.Speed = (float)edp.Speed;
                    p.Inclination = (float)edp.Inclination;
                  }
                  p.StepLength = (float)(edp.StepLength / factor);
                  if (idx >= dataSource.Course.getNumberOfPoints(0))
                    dataSource.Course.addPoint(p);
                  else
                    dataSource.Course.Points[idx] = p;
                  n++;
                }
              }
            }
            // Distances from the start are recomputed from the new step lengths after every
            // branch.
            dataSource.Course.calculateDistances();
        }

        public void FocusControl()
        {
            this.dgValues.Focus();
        }

        /// <summary>
        /// This function close the view.
        /// </summary>
        /// <returns>Flag, if the view was closed.</returns>
        public bool CloseControl()
        {
            // ret false keeps the editor open; refresh reaches
            // CustomizeDeviceProgramsControl.returnFromEdit on the device path.
            bool ret = true;
            bool refresh = false;
            // Check, if a changed [Recording] program should be saved before
            if (dataSource.Changed)
            {
                // For device courses the edits are only written into the Course object here; free
                // courses go through the info dialog and are stored for the current user.
                if (dataSource.Course.IsDeviceCourse)
                {
                    // Device programs are saved direkt in GARVATRO
                    GARVATRO.Controls.MessageBoxControl.MessageResult res = GARVATRO.Controls.MessageBoxControl.Show(
                        (string)Application.Current.Resources["Msg_EditProgram_SaveChanges"],
                        GARVATRO.Controls.MessageBoxControl.MessageIcon.Question,
                        GARVATRO.Controls.MessageBoxControl.MessageButtons.YesNoCancel, true);
                    if (res == GARVATRO.Controls.MessageBoxControl.MessageResult.Yes)
                    {
                        this.saveCourse();
                        if (this.hasWarmUpCoolDown)
                        {
                            // The slider splits ten extra stages: a value of 3 gives 3 warm-up and
                            // 7 cool-down stages.
                            dataSource.Course.WarmUpStages = (int)this.sliderWarmupCooldown.Value;
                            dataSource.Course.CoolDownStages = 10 - (int)this.sliderWarmupCooldown.Value;
                        }
                        refresh = true;
                    }
                    else if (res != GARVATRO.Controls.MessageBoxControl.MessageResult.No)
                    {
                        // Any answer other than Yes or No keeps the editor open without saving.
                        ret = false;
                    }
                }
                else
                {
                    // learner programs can be saved!
                    string name = dataSource.Course.Name;
                    string vd = dataSource.Course.VirtualDirectory;
                    string Comment1 = dataSource.Course.Comment1;
                    string Comment2 = dataSource.Course.Comment2;
                    string url = dataSource.Course.URLToVideo;
                    string player = "";

                    // getInfo edits the name, folder, comments and video URL through its ref
                    // arguments; only when it returns true are the rows and the new header values
                    // saved.
                    if (GARVATRO.EditProgramInfo.getInfo(ref name, ref vd, ref Comment1, ref Comment2, dataSource.Course.HasRLV, ref url, false, ref player))
                    {
                        refresh = true;
                        // saveCourse runs before the header fields are set, so the points and the
                        // new header go into the single SaveUserCourse call that follows.
                        this.saveCourse();
                        dataSource.Course.Name = name;
                        dataSource.Course.VirtualDirectory = vd;
                        dataSource.Course.Comment1 = Comment1;
                        dataSource.Course.Comment2 = Comment2;
                        dataSource.Course.URLToVideo = url;
                        dataSource.Course.LangStrings.Clear();
                        GARVATRO.CourseManager.Manager.Instance.SaveUserCourse(dataSource.Course, GARVATRO.GARVATROModel.Instance.DataModel.CurrentUser);
                    }
                    else
                    {
                        // If the info dialog is declined, a second prompt asks whether to drop the
                        // changes: No stays in the editor, Yes closes without saving.
                        GARVATRO.Controls.MessageBoxControl.MessageResult res = GARVATRO.Controls.MessageBoxControl.Show(
                            (string)Application.Current.Resources["Msg_EditProgram_RecardChanges"],
                            GARVATRO.Controls.MessageBoxControl.MessageIcon.Question,
                            GARVATRO.Controls.MessageBoxControl.MessageButtons.YesNo, true);
                        if (res == GARVATRO.Controls.MessageBoxControl.MessageResult.No)
                        {
                            ret = false;
                        }
                    }
                }
            }

            // Navigation happens only when the editor is really closing, whether or not anything
            // was saved.
            if (ret)
            {
                if (dataSource.Course.IsDeviceCourse)
                {
                    // A device course that is ControlsModel.CourseToEdit returns through the user
                    // menu to ProgramsControl; any other device course returns to the device
                    // program customisation view, which is told whether it was saved.
                    if (dataSource.Course == ControlsModel.Instance.CourseToEdit)
                    {
                        GARVATRO.GARVATROModel.Instance.View.ShowView(GARVATRO.GARVATROModel.Instance.UserMenuControl);
                        ControlsModel.Instance.ProgramsControl.returnFromEdit();
                    }
                    else
                    {
                        GARVATRO.GARVATROModel.Instance.View.ShowView(GARVATRO.GARVATROModel.Instance.CustomizeDeviceProgramsControl);
                        GARVATRO.GARVATROModel.Instance.CustomizeDeviceProgramsControl.returnFromEdit(refresh);
                    }
                }
                else
                {
                    // Free courses return to training selection, and its form is initialised
                    // again.
                    GARVATRO.GARVATROModel.Instance.View.ShowView(GARVATRO.GARVATROModel.Instance.UserMenuControl);
                    GARVATRO.GARVATROModel.Instance.Controller.ShowTrainingSelection();
                    GARVATRO.GARVATROModel.Instance.TrainingSelectionControl.initForm();
                }
            }
            return ret;
        }

        /// <summary>
        /// This function load a [Preprogrammed], [Recorded] course or a [XML-Program] or a command program .
        /// </summary>
        /// <param name="c">The course.</param>
        /// <param name="maxLen">Maximum length of the course.</param>
        /// <param name="minLen">Minimum length of the course.</param>
        /// <param name="maxY">Maximum watt value.</param>
        /// <param name="hasPitch">Flag, if course has inclination.</param>
        /// <param name="withWarmUpCoolDown">Flag, if additional warmup and cooldown stages can be set.</param>
        /// <param name="xmlProgram">Flag, if course is a [XML-Program].</param>
        public void loadDeviceCourse(GARVATRO.CourseManager.Course c, int maxLen, int minLen, double maxY, bool hasPitch, bool withWarmUpCoolDown, bool xmlProgram)
        {
            // Both device kinds share the same row layout; they differ only in how rows map to
            // stages in fillDataSource and saveCourse.
            if (xmlProgram)
                programType = ProgramType.ptXMLProgram;
            else
                programType = ProgramType.ptDevProgram;
            // The course starts unchanged; the close prompt itself depends on dataSource.Changed,
            // which loadCourseIntern clears.
            c.IsChanged = false;
            maxWatt = maxY;
            this.hasPitch = hasPitch;
            // Device programs keep the step lengths of their stages, so the chart may not resize
            // bars.
            stepLengthChangable = false;
            // Pulse rows stand for two stages each, so the stage limits are halved with integer
            // division: minLen 20 and maxLen 121 become 10 and 60 rows.
            if (c.CourseType == CourseTypes.ctPulse)
            {
                EditDataPoint.MinLength = (minLen / 2);
            }
            else
            {
            EditDataPoint.MinLength = minLen;
            }
            if (c.CourseType == CourseTypes.ctPulse)
            {
                EditDataPoint.MaxLength = (maxLen / 2);
            }
            else
            {
            EditDataPoint.MaxLength = maxLen;
            }
            hasWarmUpCoolDown = withWarmUpCoolDown;
            // The program length slider is shown only for device programs; it sets the number of
            // scaled stages in steps of ten.
            this.spDeviceProgramLength.Visibility = Visibility.Visible;
            // Raising the slider Maximum can move its Value, so the guard stops the handler from
            // rescaling the program during load.
            inSliderChange = true;
            this.sliderProgramLength.Maximum = maxLen;
            inSliderChange = false;
            // With CanChangeLength false, the chart delete keys and grid record deletion refuse,
            // so only the slider changes the stage count.
            EditDataPoint.CanChangeLength = false;
            this.gridWarmUpCoolDown.Visibility = hasWarmUpCoolDown ? Visibility.Visible : Visibility.Collapsed;
            if (hasWarmUpCoolDown)
            {
                // The slider shows the stored warm-up count; CloseControl turns it back into
                // warm-up and cool-down counts that add up to ten.
                this.sliderWarmupCooldown.Value = c.WarmUpStages;
            }
            this.btConvert.Visibility = Visibility.Collapsed;
            // Step lengths are fixed for device programs, so their column is hidden; RPM, import
            // and type conversion are turned off as well.
            this.dgValues.FieldLayouts[0].Fields["StepLength"].Visibility = Visibility.Collapsed;
            this.gridRPM.Visibility = Visibility.Collapsed;
            this.cbRPM.IsChecked = false;
            this.btImport.Visibility = Visibility.Collapsed;
            this.loadCourseIntern(c);
        }

        /// <summary>
        /// This function load a course.
        /// </summary>
        /// <param name="c">The course.</param>

        public void loadCourse(GARVATRO.CourseManager.Course c)
        {
            // Free courses have no length limit, can change length, and use the device only for
            // the watt ceiling and inclination.
            programType = ProgramType.ptGARVATRO;
            c.IsChanged = false;
            maxWatt = 400;
            // Inclination is shown when any stored point has one, and always on a cross ergometer
            // with inclination.
            hasPitch = c.AnyPointsWithInclination;
            EditDataPoint.MinLength = 1;
            // -1 means no row limit: fillDataSource and the ERG import treat MaxLength <= 0 as
            // int.MaxValue and then always add the add point.
            EditDataPoint.MaxLength = -1;
            hasWarmUpCoolDown = false;
            EditDataPoint.CanChangeLength = true;

            this.spDeviceProgramLength.Visibility = Visibility.Collapsed;
            this.gridWarmUpCoolDown.Visibility = Visibility.Collapsed;

            // The watt ceiling is 400 without a device; with one it is the device maximum capped
            // at 600, so a device maximum of 800 still gives 600.
            if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
            {
                if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometerWithInclination)
                {
                    hasPitch = true;
                }
                maxWatt = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                if (maxWatt > 600)
                {
                    maxWatt = 600;
                }
            }
            // Type conversion and step resizing in the chart are offered only for types that have
            // a time/distance counterpart; pulse and brake-level courses get neither.
            if (c.CourseType != CourseTypes.ctPulse && c.CourseType != CourseTypes.ctBrakeLevel)
            {
                this.btConvert.Visibility = Visibility.Visible;
                stepLengthChangable = true;
            }
            else
            {
                this.btConvert.Visibility = Visibility.Collapsed;
                stepLengthChangable = false;
            }
            // Free courses can edit step length in the grid, even for pulse and brake-level types
            // whose bars cannot be resized in the chart.
            this.dgValues.FieldLayouts[0].Fields["StepLength"].Visibility = Visibility.Visible;
            this.gridRPM.Visibility = Visibility.Collapsed;
            // The RPM option starts on when any stored point carries a min/max RPM range, but its
            // grid becomes visible only for power types.
            this.cbRPM.IsChecked = c.AnyPointsWithMinMaxRPM;
            this.btImport.Visibility = Visibility.Visible;
            if (c.CourseType == CourseTypes.ctFitness || c.CourseType == CourseTypes.ctSport || c.CourseType == CourseTypes.ctPowerDistance)
            {
                this.gridRPM.Visibility = Visibility.Visible;
            }
            this.loadCourseIntern(c);
        }

        /// <summary>
        /// Maps the n-th stage shown for an XML program to its index in the full stage table of
        /// prg. Stages before firstPart map to themselves; later ones skip the TotalStages -
        /// ScaledStages stages that the scaled program leaves out. Example: TotalStages 120,
        /// ScaledStages 40, WarmUpStages 5, CoolDownStages 5 gives t = 30 and firstPart = 25, so
        /// stage 10 stays 10, while stage 30 gives firstRest 80, l2 105 and index 30 - 25 + 105 =
        /// 110.
        /// </summary>
        private int GetStageIndex(GARVATRO.CourseManager.Course prg, int stageIndex)
        {
            // Indexes past the table are first pulled back to its last stage.
            if (stageIndex >= prg.TotalStages)
            {
                stageIndex = prg.TotalStages - 1;
            }
            // t is the number of scaled stages between warm-up and cool-down, never below zero.
            int t = prg.ScaledStages - (prg.WarmUpStages + prg.CoolDownStages);
            if (t < 0)
            {
                t = 0;
            }
            // (t + 10) / 20 rounds t / 20 to the nearest whole number, halves going up, and * 10
            // makes it a multiple of ten: t = 30 gives 20, t = 29 gives 10, t = 0 gives 0. The
            // warm-up stages are then added on top.
            int firstPart = ((t + 10) / 20 * 10);
            firstPart += prg.WarmUpStages;
            int idx;
            if (stageIndex < firstPart)
            {
                idx = stageIndex;
            }
            else
            {
                int l2, firstRest;
                firstRest = (prg.TotalStages - prg.ScaledStages);
                l2 = firstPart + firstRest;
                idx = stageIndex - firstPart + l2;
            }
            // The result is clamped to 0 .. MAX_PROGRAM_STAGES - 1, so an index of 130 becomes
            // 119.
            if (idx < 0)
            {
                idx = 0;
            }
            else if (idx >= MAX_PROGRAM_STAGES)
            {
                idx = MAX_PROGRAM_STAGES - 1;
            }
            return idx;
        }

        /// <summary>
        /// Rebuilds the rows of dataSource from course c according to programType. Each row takes
        /// one course point, or two for pulse courses, and values of zero or less become the
        /// EditDataPoint minimum so every row starts with a value in range. programType and the
        /// static limits must be set first by loadCourse or loadDeviceCourse.
        /// </summary>
        private void fillDataSource(GARVATRO.CourseManager.Course c)
        {
            this.dataSource.Clear();
            // The length check is switched on again here, because the ERG import switches it off
            // while building rows itself.
            this.dataSource.DisableLengthCheck = false;
            // A MaxLength of zero or less means unlimited and is replaced by int.MaxValue for the
            // loop bounds below.
            int dataSourceMaxLen = EditDataPoint.MaxLength;
            if (dataSourceMaxLen <= 0)
            {
                dataSourceMaxLen = int.MaxValue;
            }
            // StopDataChanged stays set for the whole fill and is cleared at the end, before one
            // DataChanged call covers all rows.
            this.dataSource.StopDataChanged = true;

            // Pulse courses read only every second point (index 0, 2, 4, ...) and double its step
            // length, so two points of 60 become one row of 120, which saveCourse splits back.
            if (c.CourseType == CourseTypes.ctPulse)
            {
                if (programType == ProgramType.ptXMLProgram)
                {
                    // The slider is set to the stored stage count under the guard, so its
                    // ValueChanged handler does not start a rescale during the fill.
                    inSliderChange = true;
                    sliderProgramLength.Value = c.ScaledStages;
                    inSliderChange = false;

                    // Even stage numbers are mapped through GetStageIndex, so the point read is
                    // the one saveCourse writes for the first half of the row.
                    for (int i = 0; i < c.ScaledStages; i += 2)
                    {
                        int stageIndex = GetStageIndex(c, i);
                        CoursePoint p = c.getPoint(0, stageIndex);
                        EditDataPoint edp = new EditDataPoint(this.dataSource, p.StepLength * 2);
                        edp.setPulseRaw(p.Pulse > 0 ? p.Pulse : EditDataPoint.MinPulse);
                        edp.Distance = p.DistanceFromStart;
                        this.dataSource.Add(edp);
                    }
                }
                else if (programType == ProgramType.ptDevProgram)
                {
                    inSliderChange = true;
                    sliderProgramLength.Value = c.ScaledStages;
                    inSliderChange = false;
                    for (int i = 0; i < c.ScaledStages; i += 2)
                    {
                        int j = i;
                        CoursePoint p = c.getPoint(0, j);
                        EditDataPoint edp = new EditDataPoint(this.dataSource, p.StepLength * 2);
                        edp.setPulseRaw(p.Pulse > 0 ? p.Pulse : EditDataPoint.MinPulse);
                        edp.Distance = p.DistanceFromStart;
                        this.dataSource.Add(edp);
                    }
                }
                else if (programType == ProgramType.ptGARVATRO)
                {
                    // i counts course points, two per row; with MaxLength 30 at most 60 points,
                    // that is 30 rows, are read. The int.MaxValue test comes first so the doubling
                    // is not evaluated in the unlimited case, where it would overflow.
                    for (int i = 0; i < c.getNumberOfPoints(0) && (dataSourceMaxLen == int.MaxValue || i < dataSourceMaxLen * 2); i += 2)
                    {
                        CoursePoint p = c.getPoint(0, i);
                        EditDataPoint edp = new EditDataPoint(this.dataSource, p.StepLength * 2);
                        edp.setPulseRaw(p.Pulse > 0 ? p.Pulse : EditDataPoint.MinPulse);
                        edp.Distance = p.DistanceFromStart;
                        this.dataSource.Add(edp);
                    }
                }
            }
            else if (programType == ProgramType.ptXMLProgram)
            {
                inSliderChange = true;
                sliderProgramLength.Value = c.ScaledStages;
                inSliderChange = false;
                // Watt, speed and inclination are copied whatever the course type; the grid shows
                // only the columns of the course's type.
                for (int i = 0; i < c.ScaledStages; i++)
                {
                    int stageIndex = GetStageIndex(c, i);
                    CoursePoint p = c.getPoint(0, stageIndex);
                    EditDataPoint edp = new EditDataPoint(this.dataSource, p.StepLength);
                    edp.setWattRaw(p.Watt > 0 ? p.Watt : EditDataPoint.MinWatt);
                    edp.setSpeedRaw(p.Speed > 0 ? p.Speed : EditDataPoint.MinSpeed);
                    edp.setInclinationRaw(p.Inclination);
                    edp.Distance = p.DistanceFromStart;
                    this.dataSource.Add(edp);
                }
            }
            else if (programType == ProgramType.ptDevProgram)
            {
                inSliderChange = true;
                sliderProgramLength.Value = c.ScaledStages;
                inSliderChange = false;
                for (int i = 0; i < c.ScaledStages; i++)
                {
                    int j = i;
                    CoursePoint p = c.getPoint(0, j);
                    EditDataPoint edp = new EditDataPoint(this.dataSource, p.StepLength);
                    edp.setWattRaw(p.Watt > 0 ? p.Watt : EditDataPoint.MinWatt);
                    edp.setSpeedRaw(p.Speed > 0 ? p.Speed : EditDataPoint.MinSpeed);
                    edp.setInclinationRaw(p.Inclination);
                    edp.Distance = p.DistanceFromStart;
                    this.dataSource.Add(edp);
                }
            }
            else if (programType == ProgramType.ptGARVATRO)
            {
                // Free courses read points in order up to the row limit; brake level and RPM are
                // read only in this branch.
                for (int i = 0; i < c.getNumberOfPoints(0) && i < dataSourceMaxLen; i++)
                {
                    CoursePoint p = c.getPoint(0, i);
                    EditDataPoint edp = new EditDataPoint(this.dataSource, p.StepLength);
                    edp.setWattRaw(p.Watt > 0 ? p.Watt : EditDataPoint.MinWatt);
                    edp.setSpeedRaw(p.Speed > 0 ? p.Speed : EditDataPoint.MinSpeed);
                    edp.setInclinationRaw(p.Inclination);
                    edp.setBrakeLevelRaw(p.BrakeLevel > 0 ? p.BrakeLevel : EditDataPoint.MinBrakeLevel);
                    // Only a point with both limits set gets an RPM value, the midpoint of its
                    // range: 80 and 100 give 90, and integer division makes 80 and 95 give 87.
                    if((p.MinRPM > 0) && (p.MaxRPM > 0))
                    {
                      edp.setRPMRaw(p.MinRPM + (p.MaxRPM - p.MinRPM)/2);
                    }
                    edp.Distance = p.DistanceFromStart;
                    this.dataSource.Add(edp);
                }
            }
            // The trailing add point, which saveCourse, the exports and the value buttons skip, is
            // added only while the row limit is not reached or there is no limit.
            if ((dataSource.Count < EditDataPoint.MaxLength) ||
              (EditDataPoint.MaxLength <= 0))
            {
                dataSource.addEditPoint();
            }
            this.dataSource.StopDataChanged = false;
            this.dataSource.DataChanged();
        }

        /// <summary>
        /// Binds course c to the grid and both charts. It picks time or distance as the X base,
        /// fills the rows, then sets axis ranges, grid columns, EditDataPoint limits and chart bars
        /// for the course type. Callers that need the course marked as changed must set
        /// dataSource.Changed after calling it, because it clears that flag at the end.
        /// </summary>
        private void loadCourseIntern(GARVATRO.CourseManager.Course c)
        {
            this.dataSource.Course = c;
            // Before the control is loaded only the course is stored; OnControlLoaded calls this
            // again once the axes are in the charts.
            if (!this.IsLoaded)
            {
                return;
            }
            isPowerCourse = false;
            isPulseCourse = false;
            isSpeedCourse = false;
            isBrakeLevelCourse = false;
            this._TimeBase = true;
            // Only power-distance and speed-distance use the distance axis; every other type,
            // including ones not handled below, uses the time axis.
            if (c.CourseType == CourseTypes.ctPowerDistance ||
                c.CourseType == CourseTypes.ctSpeedDistance)
            {
                this._TimeBase = false;
            }
            // The course type is set on the collection before the fill, so the rows are created
            // for the new type.
            this.dataSource.CourseType = c.CourseType;
            fillDataSource(c);
            dataSource.recalculateDistance();
            this.dgValues.DataSource = this.dataSource;
            // The preview axis gets the same Maximum as the main axis, so before any zoom both
            // show the whole length.
            if (this._TimeBase)
            {
                this._xTimeAxis.Maximum = this.dataSource.Length;
                this._xTimeAxis.Interval = 300;
                this._pxTimeAxis.Maximum = _xTimeAxis.Maximum;
                this._pxTimeAxis.Interval = 300;

                this._xTimeAxis.Visibility = Visibility.Visible;
                this._xDistAxis.Visibility = Visibility.Collapsed;
                // Step limits and the initial zoom width depend on the base: time uses steps of
                // 5..300 and a 900-wide window, distance 50..3000 and 5000. Speed courses override
                // both further down.
                EditDataPoint.MinStepLength = 5;
                EditDataPoint.MaxStepLength = 300;
                _MinSelection = 900.0;
                this.dgValues.FieldLayouts[0].Fields["Time"].Visibility = Visibility.Visible;
                this.dgValues.FieldLayouts[0].Fields["Distance"].Visibility = Visibility.Collapsed;
            }
            else
            {
                this._xDistAxis.Maximum = this.dataSource.Length;
                this._xDistAxis.Interval = 1000;
                this._pxDistAxis.Maximum = _xDistAxis.Maximum;
                this._pxDistAxis.Interval = 1000;

                this._xTimeAxis.Visibility = Visibility.Collapsed;
                this._xDistAxis.Visibility = Visibility.Visible;
                EditDataPoint.MinStepLength = 50;
                EditDataPoint.MaxStepLength = 3000;
                _MinSelection = 5000.0;
                this.dgValues.FieldLayouts[0].Fields["Time"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["Distance"].Visibility = Visibility.Visible;
            }
            // The old series are removed first, so reloading after a conversion or import does not
            // stack series.
            this.mainGraph.Series.Clear();
            this.previewGraph.Series.Clear();

            // Each row is drawn at its Distance as the X start, with StepLength as the bar width,
            // on whichever main X axis the base selected.
            this._series = new PELLERIX.Chart.MultiBarSeries();
            this._series.Data = this.dataSource;
            this._series.XMember = "Distance";
            this._series.LengthMember = "StepLength";
            this._series.XAxis = this._TimeBase ? this._xTimeAxis : this._xDistAxis;
            this._series.EditMode = true;
            this._series.StepLengthChangable = stepLengthChangable;
            // ff shades value bars from lime at 0 through yellow to red at each bar's GradientMax;
            // fi shades inclination bars from white to purple. Both are frozen before being shared
            // by the main and preview bars.
            LinearGradientBrush ff = new LinearGradientBrush();
            ff.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Lime, 0.0));
            ff.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Yellow, 0.5));
            ff.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Red, 1.0));
            ff.Freeze();
            LinearGradientBrush fi = new LinearGradientBrush();
            fi.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.White, 0.0));
            fi.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Purple, 1.0));
            fi.Freeze();

            // The handlers are attached to the new series object created on this load.
            this._series.MouseOverChanged += new System.EventHandler(this._series_MouseOverChanged);
            this._series.DeleteKeyPressed += new System.EventHandler(this._series_DeleteKeyPressed);
            this._series.ShiftDeleteKeyPressed += new System.EventHandler(this._series_ShiftDeleteKeyPressed);

            // The preview series uses the same rows on the hidden preview axes and is not put in
            // edit mode.
            MultiBarSeries previewSeries = new MultiBarSeries();
            previewSeries.Data = this.dataSource;
            previewSeries.XMember = "Distance";
            previewSeries.LengthMember = "StepLength";
            previewSeries.XAxis = _TimeBase ? this._pxTimeAxis : this._pxDistAxis;
            // Power courses show watt, optional inclination and optional RPM, with RPM visibility
            // following the checkbox.
            if (c.CourseType == CourseTypes.ctFitness || c.CourseType == CourseTypes.ctSport || c.CourseType == CourseTypes.ctPowerDistance)
            {
                this.isPowerCourse = true;
                this.dgValues.FieldLayouts[0].Fields["Speed"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["Watt"].Visibility = Visibility.Visible;
                this.dgValues.FieldLayouts[0].Fields["Pulse"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["BrakeLevel"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["RPM"].Visibility = cbRPM.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
                this._yAxis3.Visibility = cbRPM.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
                // Watt entries are limited to maxWatt: 400 by default, the device maximum capped
                // at 600 for free courses, or maxY for device programs.
                EditDataPoint.MaxWatt = (int)this.maxWatt;
                // With inclination, the watt bars take 0.7 of each step and inclination 0.3. The
                // inclination limits start at -10..10 and are replaced by the device range when a
                // device is present.
                if (hasPitch)
                {
                    previewSeries.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._pyAxis, BarFillBrush = ff, GradientMax = maxWatt, GradientMin = 0.0, BarWidth = 0.7, ValueMember = "Watt" });
                    previewSeries.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._pyAxis2, BarFillBrush = fi, GradientMax = 15, GradientMin = -15, BarWidth = 0.3, ValueMember = "Inclination" });
                    this._series.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._yAxis, BarFillBrush = ff, GradientMax = maxWatt, GradientMin = 0.0, BarWidth = 0.7, ValueMember = "Watt" });
                    this._series.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._yAxis2, BarFillBrush = fi, GradientMax = 15, GradientMin = -15, BarWidth = 0.3, ValueMember = "Inclination" });
                    this._yAxis.Maximum = maxWatt;
                    this._yAxis.Interval = 50;
                    this._yAxis.ValueStringFormat = "F0";
                    this._yAxis2.Maximum = 10;
                    this._yAxis2.Minimum = -10;
                    this._yAxis2.Visibility = Visibility.Visible;
                    this._pyAxis.Maximum = maxWatt;
                    this._pyAxis2.Maximum = 10;
                    this._pyAxis2.Minimum = -10;
                    this.dgValues.FieldLayouts[0].Fields["Inclination"].Visibility = Visibility.Visible;
                    EditDataPoint.MinInclination = -10;
                    EditDataPoint.MaxInclination = 10;
                    if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                    {
                        EditDataPoint.MinInclination = (int)GARVATROModel.Instance.DataModel.CurrentDevice.MinInclination;
                        EditDataPoint.MaxInclination = (int)GARVATROModel.Instance.DataModel.CurrentDevice.MaxInclination;
                    }
                }
                else
                {
                    previewSeries.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._pyAxis, BarFillBrush = ff, GradientMax = maxWatt, GradientMin = 0.0, BarWidth = 1.0, ValueMember = "Watt" });
                    this._series.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._yAxis, BarFillBrush = ff, GradientMax = maxWatt, GradientMin = 0.0, BarWidth = 1.0, ValueMember = "Watt" });
                    this._yAxis.Maximum = maxWatt;
                    this._yAxis.Interval = 50;
                    this._yAxis.ValueStringFormat = "F0";
                    this._yAxis2.Visibility = Visibility.Hidden;
                    this._pyAxis.Maximum = maxWatt;
                    this.dgValues.FieldLayouts[0].Fields["Inclination"].Visibility = Visibility.Collapsed;
                }
                // The RPM band is drawn only when editing free courses; it shows each row's RPM
                // with its min/max range on the fixed 0..200 axis.
                if (this.programType == ProgramType.ptGARVATRO)
                {
                    // A frozen, partly transparent brush is used, so the RPM band does not fully
                    // cover the bars behind it.
                    System.Windows.Media.Brush rpmBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x91, 0xaa, 0xaa, 0xff));
                    rpmBrush.Freeze();
                    this._rpmSeries = new PELLERIX.Chart.WideLineSeries();
                    this._rpmSeries.Data = this.dataSource;
                    this._rpmSeries.XMember = "Distance";
                    this._rpmSeries.YMember = "RPM";
                    this._rpmSeries.LengthMember = "StepLength";
                    this._rpmSeries.MinMember = "RPMRangeMinimum";
                    this._rpmSeries.MaxMember = "RPMRangeMaximum";
                    this._rpmSeries.XAxis = this._TimeBase ? this._xTimeAxis : this._xDistAxis;
                    this._rpmSeries.YAxis = this._yAxis3;
                    this._rpmSeries.BarFillBrush = rpmBrush;
                    this._rpmSeries.BarBorderThickness = 0;
                    this._rpmSeries.Visibility = cbRPM.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
                    this._rpmSeries.EditMode = true;
                    this.mainGraph.Series.Add(this._rpmSeries);
                }
            }
            else if (c.CourseType == CourseTypes.ctRunning || c.CourseType == CourseTypes.ctWalking || c.CourseType == CourseTypes.ctSpeedDistance)
            {
                // Speed courses show speed and inclination side by side; the bar gradients span
                // 0..20 and 0..15, while the axes run 0..20.
                this.isSpeedCourse = true;
                previewSeries.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._pyAxis, BarFillBrush = ff, GradientMax = 20.0, GradientMin = 0.0, BarWidth = 0.7, ValueMember = "Speed" });
                previewSeries.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._pyAxis2, BarFillBrush = fi, GradientMax = 15, GradientMin = 0.0, BarWidth = 0.3, ValueMember = "Inclination" });
                this._series.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._yAxis, BarFillBrush = ff, GradientMax = 20.0, GradientMin = 0.0, BarWidth = 0.7, ValueMember = "Speed" });
                this._series.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._yAxis2, BarFillBrush = fi, GradientMax = 15, GradientMin = 0.0, BarWidth = 0.3, ValueMember = "Inclination" });
                this._yAxis.Maximum = 20.0;
                this._yAxis.Interval = 5;
                this._yAxis.ValueStringFormat = "F1";
                this._yAxis2.Maximum = 20;
                this._yAxis2.Minimum = 0;
                this._yAxis2.Visibility = Visibility.Visible;
                this._pyAxis.Maximum = 20.0;
                this._pyAxis2.Maximum = 20;
                this._pyAxis2.Minimum = 0;
                this.dgValues.FieldLayouts[0].Fields["Inclination"].Visibility = Visibility.Visible;
                this.dgValues.FieldLayouts[0].Fields["Speed"].Visibility = Visibility.Visible;
                this.dgValues.FieldLayouts[0].Fields["Watt"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["Pulse"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["BrakeLevel"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["RPM"].Visibility = Visibility.Collapsed;
                this._yAxis3.Visibility = Visibility.Collapsed;
                // Speed and inclination default to 1..15 and are replaced by the current device's
                // ranges when a device is present.
                EditDataPoint.MaxSpeed = 15.0;
                EditDataPoint.MinSpeed = 1;
                EditDataPoint.MaxInclination = 15;
                EditDataPoint.MinInclination = 1;
                if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                {
                    EditDataPoint.MaxSpeed = GARVATROModel.Instance.DataModel.CurrentDevice.MaxValue;
                    EditDataPoint.MinSpeed = GARVATROModel.Instance.DataModel.CurrentDevice.MinValue;
                    EditDataPoint.MaxInclination = (int)GARVATROModel.Instance.DataModel.CurrentDevice.MaxInclination;
                    EditDataPoint.MinInclination = (int)GARVATROModel.Instance.DataModel.CurrentDevice.MinInclination;
                }
                // Speed courses override the limits chosen by the X base: steps of 25..1000 and a
                // 2000-wide initial window, on either axis.
                EditDataPoint.MinStepLength = 25;
                EditDataPoint.MaxStepLength = 1000;
                _MinSelection = 2000.0;
            }
            else if (c.CourseType == CourseTypes.ctPulse)
            {
                // Pulse courses show a single full-width bar on a 0..200 axis, with no inclination
                // or RPM.
                this.isPulseCourse = true;
                previewSeries.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._pyAxis, BarFillBrush = ff, GradientMax = 200.0, GradientMin = 0.0, BarWidth = 1.0, ValueMember = "Pulse" });
                this._series.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._yAxis, BarFillBrush = ff, GradientMax = 200.0, GradientMin = 0.0, BarWidth = 1.0, ValueMember = "Pulse" });
                this._yAxis.Maximum = 200;
                this._yAxis.Interval = 50;
                this._pyAxis.Maximum = 200;
                this._yAxis2.Visibility = Visibility.Hidden;
                this.dgValues.FieldLayouts[0].Fields["Inclination"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["Speed"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["Watt"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["Pulse"].Visibility = Visibility.Visible;
                this.dgValues.FieldLayouts[0].Fields["BrakeLevel"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["RPM"].Visibility = Visibility.Collapsed;
                this._yAxis3.Visibility = Visibility.Collapsed;
            }
            else if (c.CourseType == CourseTypes.ctBrakeLevel)
            {
                // Brake-level courses show a single full-width bar on a 0..30 axis with ticks
                // every 5.
                this.isBrakeLevelCourse = true;
                previewSeries.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._pyAxis, BarFillBrush = ff, GradientMax = 30, GradientMin = 0.0, BarWidth = 1.0, ValueMember = "BrakeLevel" });
                this._series.Bars.Add(new PELLERIX.Chart.Bar() { YAxis = this._yAxis, BarFillBrush = ff, GradientMax = 30, GradientMin = 0.0, BarWidth = 1.0, ValueMember = "BrakeLevel" });
                this._yAxis.Maximum = 30;
                this._yAxis.Interval = 5;
                this._pyAxis.Maximum = 30;
                this._yAxis2.Visibility = Visibility.Hidden;
                this.dgValues.FieldLayouts[0].Fields["Inclination"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["Speed"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["Watt"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["Pulse"].Visibility = Visibility.Collapsed;
                this.dgValues.FieldLayouts[0].Fields["BrakeLevel"].Visibility = Visibility.Visible;
                this.dgValues.FieldLayouts[0].Fields["RPM"].Visibility = Visibility.Collapsed;
                this._yAxis3.Visibility = Visibility.Collapsed;
            }
            // fillDataSource made the rows before the step limits of this type were set above, so
            // they take its minimum step length only now, and their distances follow.
            foreach (EditDataPoint edp in dataSource) edp.MinimumStepLength = EditDataPoint.MinStepLength;
            dataSource.recalculateDistance();

            // The series are added only after their bars and axes are set up.
            this.mainGraph.Series.Add(this._series);
            this.previewGraph.Series.Add(previewSeries);
            // The loaded course counts as unchanged, so CloseControl prompts only after a real
            // edit; conversion and CSV import set Changed again after reloading.
            dataSource.Changed = false;
            // The zoom opens at the left edge and shows _MinSelection of the course: 900 of a
            // 3600-long time course gives a range of 0 to 0.25.
            this.zoombar.Range = new Infragistics.Controls.Range() { Minimum = 0.0, Maximum = _MinSelection / dataSource.Length };
            this.mainGraph.Refresh();
            this.previewGraph.Refresh();
        }

        /// <summary>
        /// Shift+Delete over a bar removes that row and every row after it, add point included,
        /// then re-creates the add point. Nothing happens while lengths are fixed (device
        /// programs).
        /// </summary>
        void _series_ShiftDeleteKeyPressed(object sender, System.EventArgs e)
        {
            if ((sender != null) && (sender is PELLERIX.Chart.MultiBarSeries) && 
              (EditDataPoint.CanChangeLength)
              )
            {
                PELLERIX.Chart.MultiBarSeries mbs = (sender as PELLERIX.Chart.MultiBarSeries);
                if (mbs.MouseOverDataIndex > -1 && mbs.MouseOverDataIndex < dataSource.Count)
                {
                    // cnt counts the rows after the hovered one. With 10 rows and index 6, cnt = 3
                    // and the test compares 7 with MinLength; the loop then removes indexes 6 to 9
                    // and leaves 6 rows.
                    int cnt = this.dataSource.Count - (mbs.MouseOverDataIndex + 1);
                    if (dataSource.Count - cnt > EditDataPoint.MinLength)
                    {
                      dataSource.StopDataChanged = true;
                      // Each RemoveAt shifts the following rows down, so removing at the same
                      // index repeatedly cuts off the tail.
                      while (dataSource.Count > mbs.MouseOverDataIndex)
                      {
                        dataSource.RemoveAt(mbs.MouseOverDataIndex);
                      }
                      dataSource.StopDataChanged = false;
                      this.dataSource.DataChanged();
                      // Distances are recomputed after removal so the remaining bars stay where
                      // they are and the tail simply disappears.
                      dataSource.recalculateDistance();

                      if (!dataSource.hasAddPoint())
                      {
                        dataSource.addEditPoint();
                      }
                    }
                }
            }
        }

        /// <summary>
        /// Hovering a bar scrolls the grid to its row and activates the cell of the value under the
        /// pointer.
        /// </summary>
        void _series_MouseOverChanged(object sender, System.EventArgs e)
        {
            if ((sender != null) && (sender is PELLERIX.Chart.MultiBarSeries))
            {
                PELLERIX.Chart.MultiBarSeries mbs = (sender as PELLERIX.Chart.MultiBarSeries);
                if (mbs.MouseOverDataIndex > -1 && mbs.MouseOverBar != null)
                {
                    this.dgValues.BringRecordIntoView(this.dgValues.Records[mbs.MouseOverDataIndex]);
                    this.dgValues.SelectedItems.Records.Clear();
                    // The active cell is the column named by the hovered bar's ValueMember, so
                    // hovering a row's inclination bar activates its Inclination cell instead of
                    // its Watt cell.
                    this.dgValues.ActiveCell = ((this.dgValues.Records[mbs.MouseOverDataIndex] as DataRecord).Cells[mbs.MouseOverBar.ValueMember]);
                }
            }
        }

        /// <summary>
        /// Delete over a bar removes only that row; the add point cannot be deleted, and a delete
        /// that would leave no more than MinLength + 1 rows is refused.
        /// </summary>
        void _series_DeleteKeyPressed(object sender, System.EventArgs e)
        {
            if ((sender != null) && (sender is PELLERIX.Chart.MultiBarSeries) && 
              EditDataPoint.CanChangeLength)
            {
                PELLERIX.Chart.MultiBarSeries mbs = (sender as PELLERIX.Chart.MultiBarSeries);
                if (mbs.MouseOverDataIndex > -1 &&
                    mbs.MouseOverDataIndex < dataSource.Count &&
                    !dataSource[mbs.MouseOverDataIndex].IsAddPoint &&
                    (dataSource.Count - 1) > EditDataPoint.MinLength)
                {
                    dataSource.RemoveAt(mbs.MouseOverDataIndex);
                    // Removing a row shifts all later rows left, so distances are recomputed from
                    // the step lengths, and the add point is re-created if it is gone.
                    dataSource.recalculateDistance();
                    if (!dataSource.hasAddPoint())
                    {
                      dataSource.addEditPoint();
                    }
                }
            }
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseControl();
        }

        /// <summary>
        /// Raises every row by one step of the course's value, but only if the highest row still
        /// fits under the maximum, so the shape of the profile is kept.
        /// </summary>
        private void btIncreaseProgram_Click(object sender, RoutedEventArgs e)
        {
            // min works as a running maximum: after the loop it holds the largest value of the
            // edited quantity, or double.MinValue when there are no real rows.
            double min = double.MinValue;
            foreach (EditDataPoint edp in dataSource)
            {
                if (!edp.IsAddPoint)
                {
                    if (this.isPowerCourse && (edp.Watt > min))
                    { min = edp.Watt; }
                    if (this.isPulseCourse && (edp.Pulse > min))
                    { min = edp.Pulse; }
                    if (this.isSpeedCourse && (edp.Speed > min))
                    { min = edp.Speed; }
                    if (this.isBrakeLevelCourse && (edp.BrakeLevel > min))
                    { min = edp.BrakeLevel; }
                }
            }
            // Watt defaults apply unless the course is pulse (step 1), brake level or speed; at
            // most one flag is set, so the order of the overrides does not matter.
            double step = EditDataPoint.WattValueStep;
            double max = EditDataPoint.MaxWatt;
            if (this.isPulseCourse)
            {
              step = 1.0;
              max = EditDataPoint.MaxPulse;
            }
            if (this.isBrakeLevelCourse)
            {
              step = EditDataPoint.BrakeLevelStep;
              max = EditDataPoint.MaxBrakeLevel;
            }
            if (this.isSpeedCourse)
            {
              step = EditDataPoint.SpeedValueStep;
              max = EditDataPoint.MaxSpeed;
            }
            // With a maximum of 400 and a step of 10, a highest row of 390 lets every row rise by
            // 10, while 395 blocks the whole shift.
            if (min <= (max - step))
            {
                foreach (EditDataPoint edp in dataSource)
                {
                    if (!edp.IsAddPoint)
                    {
                        // The watt, pulse and brake-level steps are cast to int; speed keeps its
                        // fractional step.
                        if (this.isPowerCourse)
                        { edp.setWattRaw(edp.Watt + (int)step); }
                        if (this.isPulseCourse)
                        { edp.setPulseRaw(edp.Pulse + (int)step); }
                        if (this.isSpeedCourse)
                        { edp.setSpeedRaw(edp.Speed + step); }
                        if (this.isBrakeLevelCourse)
                        { edp.setBrakeLevelRaw(edp.BrakeLevel + (int)step); }
                    }
                }
                this.dataSource.DataChanged();
            }
        }

        /// <summary>
        /// Mirror of the increase button: every row drops by one step, but only if the lowest row
        /// stays at or above the minimum.
        /// </summary>
        private void btDecreaseProgram_Click(object sender, RoutedEventArgs e)
        {
            // max works as a running minimum: after the loop it holds the smallest value of the
            // edited quantity, or double.MaxValue when there are no real rows.
            double max = double.MaxValue;
            foreach (EditDataPoint edp in dataSource)
            {
                if (!edp.IsAddPoint)
                {
                    if (this.isPowerCourse && (edp.Watt < max))
                    { max = edp.Watt; }
                    if (this.isPulseCourse && (edp.Pulse < max))
                    { max = edp.Pulse; }
                    if (this.isSpeedCourse && (edp.Speed < max))
                    { max = edp.Speed; }
                    if (this.isBrakeLevelCourse && (edp.BrakeLevel < max))
                    { max = edp.BrakeLevel; }
                }
            }
            double step = EditDataPoint.WattValueStep;
            double min = EditDataPoint.MinWatt;
            if (this.isPulseCourse)
            {
              step = 1.0;
              min = EditDataPoint.MinPulse;
            }
            if (this.isBrakeLevelCourse)
            {
              step = EditDataPoint.BrakeLevelStep;
              min = EditDataPoint.MinBrakeLevel;
            }
            if (this.isSpeedCourse)
            {
              step = EditDataPoint.SpeedValueStep;
              min = EditDataPoint.MinSpeed;
            }
            // With a minimum of 25 and a step of 5, a lowest row of 30 lets every row drop by 5,
            // while 28 blocks the whole shift.
            if (max >= (min + step))
            {
                foreach (EditDataPoint edp in dataSource)
                {
                    if (!edp.IsAddPoint)
                    {
                        if (this.isPowerCourse)
                        { edp.setWattRaw(edp.Watt - (int)step); }
                        if (this.isPulseCourse)
                        { edp.setPulseRaw(edp.Pulse - (int)step); }
                        if (this.isSpeedCourse)
                        { edp.setSpeedRaw(edp.Speed - step); }
                        if (this.isBrakeLevelCourse)
                        { edp.setBrakeLevelRaw(edp.BrakeLevel - (int)step); }
                    }
                }
                this.dataSource.DataChanged();
            }
        }

        /// <summary>
        /// Moves the main X axis to the new zoom fraction, with the same length clamp as
        /// dataSource_CollectionChanged; errors during a drag are only traced.
        /// </summary>
        private void zoombar_ZoomChanging(object sender, Infragistics.Controls.ZoomChangeEventArgs e)
        {
            try
            {
                double len = dataSource.Length;
                if (len < _MinSelection) len = _MinSelection;
                (_TimeBase ? this._xTimeAxis : this._xDistAxis as Axis).Minimum = len * e.NewRange.Minimum;
                (_TimeBase ? this._xTimeAxis : this._xDistAxis as Axis).Maximum = len * e.NewRange.Maximum;
                this.mainGraph.Refresh();
                this.previewGraph.Refresh();
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("zoombar_ZoomChanging: " + ex.Message);
            }
        }

        /// <summary>
        /// Switches a course between its time-based and distance-based variant by rescaling every
        /// step length, then reloads the editor with the new type.
        /// </summary>
        private void btConvert_Click(object sender, RoutedEventArgs e)
        {
            // The rows are saved first, so the conversion works on the current edits.
            saveCourse();
            if (this.dataSource.Course.CourseType == CourseTypes.ctPowerDistance)
            {
                this.dataSource.Course.CourseType = CourseTypes.ctFitness;
                for (int i = 0; i < this.dataSource.Course.getNumberOfPoints(0); i++)
                {
                    CoursePoint point = this.dataSource.Course.getPoint(0, i);
                    // Power-distance to fitness divides each step by 10 and rounds: 1250 becomes
                    // 125, and 1254 also becomes 125.
                    point.StepLength = (float)(System.Math.Round(point.StepLength / 10.0));
                    this.dataSource.Course.replacePoint(i, point);
                }
            }
            else if (this.dataSource.Course.CourseType == CourseTypes.ctFitness ||
              this.dataSource.Course.CourseType == CourseTypes.ctSport)
            {
                this.dataSource.Course.CourseType = CourseTypes.ctPowerDistance;
                for (int i = 0; i < this.dataSource.Course.getNumberOfPoints(0); i++)
                {
                    CoursePoint point = this.dataSource.Course.getPoint(0, i);
                    // Fitness or sport to power-distance multiplies each step by 10 without
                    // rounding, so 125 becomes 1250; a later conversion back returns 125.
                    point.StepLength = (float)(point.StepLength * 10.0);
                    this.dataSource.Course.replacePoint(i, point);
                }
            }
            else if (this.dataSource.Course.CourseType == CourseTypes.ctSpeedDistance)
            {
                this.dataSource.Course.CourseType = CourseTypes.ctWalking;
                for (int i = 0; i < this.dataSource.Course.getNumberOfPoints(0); i++)
                {
                    CoursePoint point = this.dataSource.Course.getPoint(0, i);
                    // Speed / 3.6 turns km/h into metres per second, so a 500-long step at speed
                    // 10 becomes 500 / 2.78 ≈ 180; results under 5 are raised to 5.
                    double newLength = point.StepLength / (point.Speed / 3.6);
                    if (newLength < 5) newLength = 5;
                    point.StepLength = (float)(System.Math.Round(newLength));
                    this.dataSource.Course.replacePoint(i, point);
                }
            }
            else if (this.dataSource.Course.CourseType == CourseTypes.ctWalking ||
              this.dataSource.Course.CourseType == CourseTypes.ctRunning)
            {
                this.dataSource.Course.CourseType = CourseTypes.ctSpeedDistance;
                for (int i = 0; i < this.dataSource.Course.getNumberOfPoints(0); i++)
                {
                    CoursePoint point = this.dataSource.Course.getPoint(0, i);
                    // The reverse: 180 at speed 10 gives 10 / 3.6 × 180 = 500, and results under
                    // 10 are raised to 10.
                    double newLength = point.Speed / 3.6 * point.StepLength;
                    if (newLength < 10) newLength = 10;
                    point.StepLength = (float)(System.Math.Round(newLength));
                    this.dataSource.Course.replacePoint(i, point);
                }
            }
            // Reloading picks up the new type's axis, limits and columns; Changed is set
            // afterwards because loading clears it.
            this.loadCourse(this.dataSource.Course);
            dataSource.Changed = true;

        }

        /// <summary>
        /// Keeps the warm-up slider on whole stages; assigning the truncated value raises the event
        /// again, but then the value is already whole.
        /// </summary>
        private void sliderWarmupCooldown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            (sender as Slider).Value = (int)(sender as Slider).Value;
        }

        /// <summary>
        /// Blocks grid deletion while lengths are fixed, when the add point is among the selected
        /// records, or when too few rows would remain.
        /// </summary>
        private void dgValues_RecordsDeleting(object sender, Infragistics.Windows.DataPresenter.Events.RecordsDeletingEventArgs e)
        {
            if (!EditDataPoint.CanChangeLength)
            {
              e.Cancel = true;
              return;
            }
            foreach (Infragistics.Windows.DataPresenter.Record r in e.Records)
            {
                if (r is DataRecord)
                {
                    DataRecord dr = (r as DataRecord);
                    if ((dr.DataItem is GARVATRO.Controls.EditDataPoint) &&
                      ((dr.DataItem as GARVATRO.Controls.EditDataPoint).IsAddPoint))
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            // The count includes the add point, so MinLength + 1 rows must remain: with 5 rows,
            // MinLength 3 and 2 selected, 3 < 4 cancels.
            if ((this.dataSource.Count - e.Records.Count) < EditDataPoint.MinLength + 1)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// After a grid delete, distances are recomputed and the add point is restored if it went
        /// with the deleted rows.
        /// </summary>
        private void dgValues_RecordsDeleted(object sender, Infragistics.Windows.DataPresenter.Events.RecordsDeletedEventArgs e)
        {
            dataSource.recalculateDistance();
            if (!dataSource.hasAddPoint())
            {
                dataSource.addEditPoint();
            }
        }

        /// <summary>
        /// Rescales an XML or device program to the slider's stage count in steps of ten, keeping
        /// the edited values through saveCourse and a refill.
        /// </summary>
        private void sliderProgramLength_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (inSliderChange)
            {
                return;
            }
            else if (!this.IsLoaded)
            {
                return;
            }
            else if (dataSource.Course == null)
            {
                return;
            }
            // The guard is set before the slider value is rounded, because assigning Value raises
            // this handler again.
            inSliderChange = true;
            (sender as Slider).Value = (int)((System.Math.Round((sender as Slider).Value / 10)) * 10);
            // Math.Round rounds halves to even: 47 becomes 50, 45 becomes 40 and 55 becomes 60.
            int newValue = (int)(sender as Slider).Value;

            if (this.programType == ProgramType.ptXMLProgram)
            {
                if (newValue != dataSource.Course.ScaledStages)
                {
                    // The rows are saved before ScaledStages changes, so the refill reads the
                    // current values back through the new stage mapping.
                    saveCourse();
                    dataSource.Course.ScaledStages = newValue;
                    fillDataSource(dataSource.Course);
                    dataSource.recalculateDistance();
                    // refillDataSource and keep values
                }
            }
            else if (this.programType == ProgramType.ptDevProgram)
            {
                if (newValue != dataSource.Course.ScaledStages)
                {
                    saveCourse();
                    dataSource.Course.ScaledStages = newValue;
                    fillDataSource(dataSource.Course);
                    dataSource.recalculateDistance();
                }
            }
            inSliderChange = false;
        }

        /// <summary>
        /// Shows or hides the RPM column, line series and axis together; the series exists only for
        /// free power courses.
        /// </summary>
        private void CbRPM_Checked(object sender, RoutedEventArgs e)
        {
            if (cbRPM.IsChecked.Value)
            {
                this.dgValues.FieldLayouts[0].Fields["RPM"].Visibility = Visibility.Visible;
                if (this._rpmSeries != null)
                {
                  this._rpmSeries.Visibility = Visibility.Visible;
                }
                this._yAxis3.Visibility = Visibility.Visible;
            }
            else
            {
                this.dgValues.FieldLayouts[0].Fields["RPM"].Visibility = Visibility.Collapsed;
                if (this._rpmSeries != null)
                {
                  this._rpmSeries.Visibility = Visibility.Collapsed;
                }
                this._yAxis3.Visibility = Visibility.Collapsed;
            }
            this.mainGraph.Refresh();
        }

        /// <summary>
        /// Replaces the edited course with one read from an ERG or CSV file chosen by the user.
        /// </summary>
        private void BtImport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "GARVATRO Programm CSV (*.csv)|*.csv|ERG Datei (*.erg)|*.erg";
            bool? ret = dlg.ShowDialog();
            if (ret == true)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(dlg.FileName);
                // The extension is compared in lower case, so ".ERG" and ".erg" both match.
                if (fi.Extension.ToLower() == ".erg")
                {
                    GARVATRO.CourseManager.ERGFile erg = new GARVATRO.CourseManager.ERGFile();
                    if (erg.Load(dlg.FileName))
                    {
                        try
                        {
                            // An ERG file becomes a new fitness course named after the file, with
                            // its description as the first comment; the rows are built here
                            // directly rather than through loadCourseIntern.
                            this.dataSource.Clear();
                            // The length check is off while the rows are built here;
                            // fillDataSource turns it on again on the next load.
                            this.dataSource.DisableLengthCheck = true;
                            this.dataSource.Course = new GARVATRO.CourseManager.Course();
                            this.dataSource.Course.ID = (long)GARVATRO.CourseManager.Manager.GenerateID();
                            this.dataSource.Course.CourseType = CourseTypes.ctFitness;
                            this.dataSource.CourseType = CourseTypes.ctFitness;
                            this.dataSource.Course.Name = fi.Name;
                            this.dataSource.Course.Comment1 = erg.Header.Description;
                            this.dataSource.Course.Comment2 = "";
                            this.dataSource.Course.VirtualDirectory = "";
                            int dataSourceMaxLen = EditDataPoint.MaxLength;
                            if (dataSourceMaxLen <= 0)
                            {
                              dataSourceMaxLen = int.MaxValue;
                            }
                            this.dataSource.StopDataChanged = true;
                            // ERG entries are read in pairs, with entry i as the start and i + 1
                            // as the end of one segment, matching the two entries per row that
                            // BtExport_Click writes.
                            for (int i = 0; i < erg.Data.Count && (i < dataSourceMaxLen); i += 2)
                            {
                                GARVATRO.CourseManager.ERGData fromData = erg.Data[i];
                                GARVATRO.CourseManager.ERGData toData = erg.Data[i + 1];

                                // The segment length is the gap between the start and end seconds.
                                int diff = (int)(toData.Seconds - fromData.Seconds);
                                float fromWatt = fromData.Watt / EditDataPoint.WattValueStep * EditDataPoint.WattValueStep;
                                if (fromWatt < EditDataPoint.MinWatt) fromWatt = EditDataPoint.MinWatt;
                                if (fromWatt > EditDataPoint.MaxWatt) fromWatt = EditDataPoint.MaxWatt;
                                float toWatt = toData.Watt / EditDataPoint.WattValueStep * EditDataPoint.WattValueStep;
                                if (toWatt < EditDataPoint.MinWatt) toWatt = EditDataPoint.MinWatt;
                                if (toWatt > EditDataPoint.MaxWatt) toWatt = EditDataPoint.MaxWatt;
                                // Segments longer than 60 are halved until each piece is at most
                                // 60, doubling the count each time: 150 gives 75 × 2, then 37 × 4.
                                if (diff > 60)
                                {
                                    int count = 1;
                                    int step = diff;
                                    while (step > 60)
                                    {
                                        step /= 2;
                                        count *= 2;
                                    }
                                    // Integer halving can lose length, so rest = 150 - 148 = 2
                                    // goes onto the last piece, giving 37, 37, 37, 39.
                                    int rest = (diff - (step * count));
                                    for (int j = 0; j < count; j++)
                                    {
                                        EditDataPoint p = new EditDataPoint(this.dataSource, step + ((j == (count - 1)) ? rest : 0));
                                        // Watt ramps linearly over the pieces: from 100 to 200
                                        // with step 37 and diff 150, the pieces start at 100,
                                        // about 124.7, 149.3 and 174.
                                        p.setWattRaw((fromWatt + ((toWatt - fromWatt) * (j * ((float)step / (float)diff)))));
                                        // Rows are placed at the ERG second where each piece
                                        // begins.
                                        p.Distance = fromData.Seconds + (j * step);
                                        this.dataSource.Add(p);
                                    }
                                }
                                else
                                {
                                    // A segment of 60 or less becomes one row with its length
                                    // clamped to the step limits and the start watt.
                                    diff = System.Math.Min(System.Math.Max(diff, EditDataPoint.MinStepLength), EditDataPoint.MaxStepLength);
                                    EditDataPoint p = new EditDataPoint(this.dataSource, diff);
                                    p.setWattRaw(fromWatt);
                                    p.Distance = fromData.Seconds;
                                    this.dataSource.Add(p);
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        // The add point is appended under the same rule as in fillDataSource, and
                        // notification is resumed with one DataChanged call.
                        if ((dataSource.Count < EditDataPoint.MaxLength) ||
                          (EditDataPoint.MaxLength <= 0))
                        {
                            dataSource.addEditPoint();
                        }
                        this.dataSource.StopDataChanged = false;
                        this.dataSource.DataChanged();
                    }
                    else
                    {
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)GARVATRO.GARVATROModel.GetResource("Msg_ErrorEditProgramCaption"),
                          string.Format((string)GARVATRO.GARVATROModel.GetResource("Msg_ErrorLoadERG"), dlg.FileName) + ((erg.LastException != null) ? ("\r\n" + erg.LastException.Message) : "")
                          );
                    }
                }
                else if (fi.Extension.ToLower() == ".csv")
                {
                    // A CSV file carries its own header and course type; its points go into a new
                    // course, which is then loaded like any free course.
                    GARVATRO.CourseManager.ProgramFile pf = new GARVATRO.CourseManager.ProgramFile();
                    if (pf.Load(dlg.FileName))
                    {
                        this.dataSource.Course = new GARVATRO.CourseManager.Course();
                        this.dataSource.Course.ID = (long)GARVATRO.CourseManager.Manager.GenerateID();
                        this.dataSource.Course.Name = pf.Header.Name;
                        this.dataSource.Course.Comment1 = pf.Header.Description1;
                        this.dataSource.Course.Comment2 = pf.Header.Description2;
                        this.dataSource.Course.VirtualDirectory = pf.Header.VirtualFolder;
                        this.dataSource.Course.CourseType = pf.Header.CourseType;
                        this.dataSource.CourseType = this.dataSource.Course.CourseType;
                        // Loading the still empty course sets the step limits of its type, as the
                        // conversion does, so that the clamp below does not use the limits of the
                        // course that was loaded before.
                        this.loadCourse(dataSource.Course);
                        foreach (GARVATRO.CourseManager.ProgramData pd in pf.Data)
                        {
                            CoursePoint p = new CoursePoint();
                            // Step lengths are clamped to the limits of the imported type, so with
                            // time steps of 5..300 a CSV step of 400 becomes 300.
                            p.StepLength = (float)(System.Math.Min(System.Math.Max(pd.StepLength, EditDataPoint.MinStepLength), EditDataPoint.MaxStepLength));
                            switch (dataSource.Course.CourseType)
                            {
                                case CourseTypes.ctFitness:
                                case CourseTypes.ctPowerDistance:
                                case CourseTypes.ctSport:
                                    // Integer division rounds power down to a multiple of
                                    // WattValueStep before clamping: with a step of 5, 237 becomes
                                    // 235.
                                    int watt = ((int)pd.Power / EditDataPoint.WattValueStep) * EditDataPoint.WattValueStep;
                                    if (watt < EditDataPoint.MinWatt) watt = EditDataPoint.MinWatt;
                                    if (watt > EditDataPoint.MaxWatt) watt = EditDataPoint.MaxWatt;
                                    p.Watt = (short)watt;
                                    // Cadence is stored as a ±5 range around the given RPM: 90
                                    // becomes 85..95, which fillDataSource turns back into 90.
                                    if (pf.Header.IncludeCadence)
                                    {
                                        p.MinRPM = (short)(pd.RPM - 5);
                                        p.MaxRPM = (short)(pd.RPM + 5);
                                    }
                                    if (pf.Header.IncludeInclination)
                                    { p.Inclination = (float)pd.Inclination; }
                                    break;
                                case CourseTypes.ctRunning:
                                case CourseTypes.ctSpeedDistance:
                                case CourseTypes.ctWalking:
                                    p.Speed = (float)pd.Speed;
                                    p.Inclination = (float)pd.Inclination;
                                    break;
                                case CourseTypes.ctBrakeLevel:
                                    p.BrakeLevel = (sbyte)pd.BrakeLevel;
                                    break;
                                default:
                                    break;
                            }
                            dataSource.Course.addPoint(p);
                        }
                        // Changed is set after the second load, because loading clears it, so
                        // closing asks whether to save the imported course.
                        this.loadCourse(dataSource.Course);
                        dataSource.Changed = true;
                    }
                    else
                    {
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)GARVATRO.GARVATROModel.GetResource("Msg_ErrorEditProgramCaption"),
                          string.Format((string)GARVATRO.GARVATROModel.GetResource("Msg_ErrorLoadCSV"), dlg.FileName) + ((pf.LastException != null) ? ("\r\n" + pf.LastException.Message) : "")
                          );
                    }
                }
            }
        }

        /// <summary>
        /// Writes the current rows, not the stored course points, to a CSV or ERG file; the add
        /// point is skipped.
        /// </summary>
        private void BtExport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "GARVATRO Programm CSV (*.csv)|*.csv";
            // ERG export is offered only for fitness and sport courses, whose rows are time steps
            // with watt values.
            if ((dataSource.CourseType == CourseTypes.ctFitness) ||
                (dataSource.CourseType == CourseTypes.ctSport))
            {
              dlg.Filter += "|ERG Datei (*.erg)|*.erg";
            }
            dlg.FileName = dataSource.Course.Name + ".csv";
            bool? ret = dlg.ShowDialog();
            if (ret == true)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(dlg.FileName);
                if (fi.Extension.ToLower() == ".erg")
                {
                    // ERG-Datei
                    GARVATRO.CourseManager.ERGFile erg = new GARVATRO.CourseManager.ERGFile();
                    erg.Header.Description = dataSource.Course.Name;
                    // Each row becomes two entries with the same watt at its start and end second:
                    // rows of 60 at 100 and 120 at 150 give (0,100), (60,100), (60,150),
                    // (180,150). On import, the 120 row comes back as two rows of 60, because
                    // pieces longer than 60 are split.
                    int sec = 0;
                    foreach (EditDataPoint edp in dataSource)
                    {
                        if (!edp.IsAddPoint)
                        {
                            erg.Data.Add(new GARVATRO.CourseManager.ERGData(sec, (int)edp.Watt));
                            sec += (int)edp.StepLength;
                            erg.Data.Add(new GARVATRO.CourseManager.ERGData(sec, (int)edp.Watt));
                        }
                    }
                    if (!erg.Save(fi.FullName))
                    {
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)GARVATRO.GARVATROModel.GetResource("Msg_ErrorEditProgramCaption"),
                          string.Format((string)GARVATRO.GARVATROModel.GetResource("Msg_ErrorSaveERG"), dlg.FileName) + ((erg.LastException != null) ? ("\r\n" + erg.LastException.Message) : "")
                          );
                    }
                }
                else if (fi.Extension.ToLower() == ".csv")
                {
                    // Elements-Datei
                    GARVATRO.CourseManager.ProgramFile pf = new GARVATRO.CourseManager.ProgramFile();
                    // The header records the type, texts and whether inclination and cadence
                    // apply; each row exports all value fields whatever the course type.
                    pf.Header.CourseType = this.dataSource.CourseType;
                    pf.Header.Description1 = this.dataSource.Course.Comment1;
                    pf.Header.Description2 = this.dataSource.Course.Comment2;
                    pf.Header.Name = this.dataSource.Course.Name;
                    pf.Header.VirtualFolder = this.dataSource.Course.VirtualDirectory;
                    pf.Header.IncludeInclination = hasPitch;
                    pf.Header.IncludeCadence = cbRPM.IsChecked.Value;
                    foreach (EditDataPoint edp in dataSource)
                    {
                        if (!edp.IsAddPoint)
                        {
                            GARVATRO.CourseManager.ProgramData pd = new GARVATRO.CourseManager.ProgramData();
                            pd.StepLength = edp.StepLength;
                            pd.BrakeLevel = (int)edp.BrakeLevel;
                            pd.Inclination = edp.Inclination;
                            pd.Power = edp.Watt;
                            pd.Pulse = edp.Pulse;
                            pd.RPM = edp.RPM;
                            pd.Speed = edp.Speed;
                            pf.Data.Add(pd);
                        }
                    }
                    if (!pf.Save(fi.FullName))
                    {
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)GARVATRO.GARVATROModel.GetResource("Msg_ErrorEditProgramCaption"),
                          string.Format((string)GARVATRO.GARVATROModel.GetResource("Msg_ErrorSaveCSV"), dlg.FileName) + ((pf.LastException != null) ? ("\r\n" + pf.LastException.Message) : "")
                          );
                    }
                }
            }
        }
    }
}
