/*
 * Drives the course selection screen shown before a training. It mirrors the global model's course
 * type, selected course, device and user into toggle buttons, filter controls, a course graph and
 * a map or video preview, and it writes user choices back into the model and the current course
 * tree. Input arrives from the model's PropertyChanged events, from key-panel and controller
 * events routed through a key mapper, and from XAML handlers; many of these paths end in
 * courseChanged, initButtons, changeMapType or updateWorldMarkers. The internalChange flag is
 * raised around programmatic control updates so that the shared handlers ignore the events those
 * updates fire. initForm prepares the screen for normal use, while the static
 * selectAnimationCourse reuses the same control as a modal picker by running a nested dispatcher
 * frame until select or abort ends it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using GARVATRO.Controls;
using GARVATRO.CourseManager;
using GARVATRO.DataModel;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using EvvoVan.Track;
using Microsoft.MapPoint.Rendering3D;
using PELLERIX.CommonPCL;
using PELLERIX.Controls;
using GARVATRO.BingView;
using CourseTypes = GARVATRO.Database.Common.CourseType;


namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for TrainingSelection.xaml
    /// </summary>
    public partial class TrainingSelection : UserControl
    {
        /// <summary>
        /// Items of the country filter combo box, rebuilt by fillCountries. The first two entries
        /// are fixed placeholders and the rest come from the service's full country list.
        /// </summary>
        internal ObservableCollection<CountryInfo> Countries = new ObservableCollection<CountryInfo>();
        /// <summary>
        /// Key mapper for this panel; its button and controller events drive course navigation,
        /// training start and the modal pick.
        /// </summary>
        private DataModel.KeyMapperExecuter keyExec;
        /// <summary>
        /// Inputs of the last queued tour check. UpdateCourseWarning compares the current course,
        /// user, device, gear set, power factors and power limits with these fields and queues a
        /// new check only when one of them differs.
        /// </summary>
        private int lastPowerFactor = -1;
        private int lastUser = -1;
        private int lastDeviceHandle = -1;
        private int lastCrossPowerFactor = -1;
        private int lastPowerLimit = -1;
        private int lastPowerLimitCross = -1;
        private Guid lastCourseID = Guid.Empty;
        private GearSet lastGearset = (GearSet)(-1);
        /// <summary>
        /// Set when a course without video is chosen while the video entry (index 6) of
        /// cbVisualisation is selected. courseChanged then reselects the video entry for the next
        /// course that has one.
        /// </summary>
        private bool videowasselected = false;
        /// <summary>
        /// Non-null only while selectAnimationCourse runs its nested dispatcher frame. The key,
        /// button and double-click handlers test it so that they confirm or abort the modal pick
        /// instead of starting a training or showing user info.
        /// </summary>
        private DispatcherFrame frame = null;
        /// <summary>
        /// Outcome of the modal pick: written by btSelect_Click and btAbort_Click and read by
        /// selectAnimationCourse after the frame ends.
        /// </summary>
        private bool cancel;
        /// <summary>
        /// Raised while this code sets toggle buttons, menu items, combo boxes or filter text
        /// itself. The change handlers that share the flag then return early instead of treating
        /// the update as user input.
        /// </summary>
        private bool internalChange;
        /// <summary>
        /// Raised only by initMapType while it sets cbVisualisation, so the resulting selection
        /// change does not make changeMapType switch the active map control.
        /// </summary>
        private bool stopChangeVisualization;

        /// <summary>
        /// Wires the control to the global model's events, the course graph, the key mapper and its
        /// own sliders and combo boxes. Handlers that depend on layout test IsLoaded, because model
        /// events can arrive before the control is shown.
        /// </summary>
        public TrainingSelection()
        {
            InitializeComponent();
            Loaded += TrainingSelection_Loaded;
            // Merging the application resources lets lookups made from this control find the
            // application-wide styles and strings.
            Resources.MergedDictionaries.Add(Application.Current.Resources);
            GARVATROModel.Instance.DataModel.PropertyChanged += DataModel_PropertyChanged;
            GARVATROModel.Instance.DataModel.Services.PropertyChanged += Services_PropertyChanged;
            GARVATROModel.Instance.AnimationControl.DoneLoading += Animation_DoneLoading;
            GARVATROModel.Instance.PropertyChanged += Instance_PropertyChanged;
            courseGraph.ChartMousePosition += courseGraph_ChartMousePosition;
            courseGraph.StartPositionChanged += courseGraph_StartPositionChanged;
            courseGraph.TargetPositionChanged += courseGraph_TargetPositionChanged;
            // Lets the user drag the start and target markers on the graph; the two position
            // handlers pass each new point on to the animation control.
            courseGraph.EditStartTargetPositions = true;

            keyExec = new DataModel.KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper, "TrainingSelection");
            // Each button handler registered below defines what its mapped button does on this
            // screen; all of them act on release.
            keyExec.setSymbols((KeySymbols)6, (KeySymbols)7, (KeySymbols)5, (KeySymbols)1, false, false);
            keyExec.setControllerSymbols((KeySymbols)1, (KeySymbols)0, (KeySymbols)5, (KeySymbols)7, (KeySymbols)6);
            keyExec.ButtonDownPressed += keyExec_ButtonDownPressed;
            keyExec.ButtonLeftPressed += keyExec_ButtonLeftPressed;
            keyExec.ButtonRightPressed += keyExec_ButtonRightPressed;
            keyExec.ButtonUpPressed += keyExec_ButtonUpPressed;
            keyExec.OnControllerEvent += keyExec_OnControllerEvent;
            CourseTree.ItemExpandedChanged += CourseTree_ItemExpandedChanged;
            GARVATROModel.Instance.AnimationControl.CourseSelected += AnimationControl_CourseSelected;
            sbPowerFactor.ValueChanged += sbPowerFactor_ValueChanged;
            sbPowerFactorCross.ValueChanged += sbPowerFactorCross_ValueChanged;
            cbGearset.SelectionChanged += cbGearset_SelectionChanged;
            sbStudioPowerFactor.ValueChanged += sbStudioPowerFactor_ValueChanged;

            // These icons are assigned on CourseThumbImage and CourseTileListViewPanel each time a
            // TrainingSelection is constructed, loaded from the application's resource assemblies
            // through pack URIs.
            CourseThumbImage.pulseImage = new WriteableBitmap(new BitmapImage(new Uri("pack://application:,,,/GARVATRORes;component/res/EKG_Herz_s_24.png", UriKind.Absolute)));
            CourseThumbImage.powerImage = new WriteableBitmap(new BitmapImage(new Uri("pack://application:,,,/GARVATRORes;component/res/power_course.png", UriKind.Absolute)));
            CourseThumbImage.camImage = new WriteableBitmap(new BitmapImage(new Uri("pack://application:,,,/GARVATRORes;component/res/App-camcorder-icon_64.png", UriKind.Absolute)));
            CourseThumbImage.worldImage = new WriteableBitmap(new BitmapImage(new Uri("pack://application:,,,/GARVATRORes;component/res/world-icon_32.png", UriKind.Absolute)));
            CourseTileListViewPanel._expanderImageSource = new WriteableBitmap(new BitmapImage(new Uri("pack://application:,,,/PELLERIX.Controls;component/res/plus.png", UriKind.Absolute)));
            CourseTileListViewPanel._imploderImageSource = new WriteableBitmap(new BitmapImage(new Uri("pack://application:,,,/PELLERIX.Controls;component/res/minus.png", UriKind.Absolute)));
            CourseTileListViewPanel._folderImageSource = new WriteableBitmap(new BitmapImage(new Uri("pack://application:,,,/GARVATRORes;component/res/folder-icon.png", UriKind.Absolute)));
        }

        /// <summary>
        /// When the whole configuration object changes, the studio gear set combo box is
        /// resynchronised. Its index is the stored gear set plus one, so a stored value of 0
        /// selects the second item.
        /// </summary>
        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Configuration")
            {
                cbStudioGearset.SelectedIndex = GARVATROModel.Instance.Configuration.StudioGearSet + 1;
            }
        }

        /// <summary>
        /// Rebuilds Countries from the two service lists, or does nothing while either list is
        /// still loading; Services_PropertyChanged calls it again once the lists change. Only
        /// countries from the full list whose ISO code is in the local course countries or in the
        /// service's country list are added, in the order of the full list.
        /// </summary>
        private void fillCountries()
        {
            // Returning early keeps the previous entries instead of showing a half-filled list.
            if (!GARVATROModel.Instance.DataModel.Services.CountriesLoading && !GARVATROModel.Instance.DataModel.Services.AllCountriesLoading)
            {
                Countries.Clear();
                // A null code means no country filter (the blank entry), while an empty code is
                // the "not set" entry. cbCountry_SelectionChanged copies the code into
                // FilterCountry, so these two entries select different filters.
                Countries.Add(new CountryInfo() { cn_iso_2 = null, cn_short_de = "", cn_short_en = "" });
                Countries.Add(new CountryInfo() { cn_iso_2 = "", cn_short_de = "Ohne Angabe", cn_short_en = "Not set" });

                var localCountries = CourseManager.Manager.Instance.GetLocalCountries();
                // The codes of the service's own country list are collected first, so each entry
                // of the full list can be checked against them.
                var tmpList = new List<string>();

                foreach (var country in GARVATROModel.Instance.DataModel.Services.Countries)
                {
                    tmpList.Add(country.cn_iso_2);
                }

                foreach (var country in GARVATROModel.Instance.DataModel.Services.AllCountries)
                {
                    if (localCountries.Contains(country.cn_iso_2) || tmpList.Contains(country.cn_iso_2))
                    {
                        Countries.Add(country);
                    }
                }
            }
        }
        private void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Until the control is loaded the list is left alone; loadFilterValues calls
            // fillCountries as well when the filters are shown.
            if (this.IsLoaded)
            {
                if (e.PropertyName == "Countries" || e.PropertyName == "AllCountries")
                {
                    fillCountries();
                }
            }
        }

        /// <summary>
        /// Expanding or collapsing a tree node changes which courses are visible, so the map
        /// markers are rebuilt.
        /// </summary>
        private void CourseTree_ItemExpandedChanged(object sender, EventArgs e)
        {
            updateWorldMarkers();
        }


        /// <summary>
        /// initMapType runs first, so cbVisualisation already matches the animation control's state
        /// when courseChanged decides whether to show the map.
        /// </summary>
        private void TrainingSelection_Loaded(object sender, RoutedEventArgs e)
        {
            initMapType();
            cbCountry.ItemsSource = Countries;
            initButtons();
            courseChanged();
        }


        /// <summary>
        /// Activates the key mapper for this panel so that key-panel and controller input reaches
        /// the handlers below; SetPanelInactive switches it off again.
        /// </summary>
        public void SetPanelActive()
        {
            keyExec.setActive();
        }


        public void SetPanelInactive()
        {
            keyExec.setInactive();
        }


        /// <summary>
        /// Each key-panel handler acts on release (press == false). Up aborts the modal pick while
        /// a frame is running; otherwise it opens the user info view.
        /// </summary>
        void keyExec_ButtonUpPressed(bool press)
        {
            if (!press)
            {
                if (frame != null)
                    btAbort_Click(null, null);
                else
                    GARVATROModel.Instance.View.ShowUserInfoCommand.Execute(null);
            }

        }

        /// <summary>
        /// Right and left step through the current course tree and refresh the tree list. Both are
        /// ignored when there is no tree or when the coaching type is selected.
        /// </summary>
        void keyExec_ButtonRightPressed(bool press)
        {
            if (!press && GARVATROModel.Instance.DataModel.CurrentCourseTree != null && GARVATROModel.Instance.DataModel.SelectedCourseType != CourseTypes.ctCoaching)
            {
                GARVATROModel.Instance.DataModel.CurrentCourseTree.selectNextCourse();
                tlvCourses.UpdateContent();
            }
        }

        void keyExec_ButtonLeftPressed(bool press)
        {
            if (!press && GARVATROModel.Instance.DataModel.CurrentCourseTree != null && GARVATROModel.Instance.DataModel.SelectedCourseType != CourseTypes.ctCoaching)
            {
                GARVATROModel.Instance.DataModel.CurrentCourseTree.selectPrevCourse();
                tlvCourses.UpdateContent();
            }
        }

        /// <summary>
        /// Down confirms the modal pick, or otherwise starts a training when a course is selected.
        /// </summary>
        void keyExec_ButtonDownPressed(bool press)
        {
            if (!press)
            {
                if (frame != null)
                    btSelect_Click(null, null);
                else if (GARVATROModel.Instance.DataModel.SelectedCourse != null)
                    GARVATROModel.Instance.View.StartTrainingCommand.Execute(null);
            }
        }

        /// <summary>
        /// Maps controller keys onto the same actions as the key-panel buttons. Ok and
        /// left-panel-left confirm or start, back and left-panel-right abort or show user info, and
        /// the right panel and the wheel move through the courses.
        /// </summary>
        void keyExec_OnControllerEvent(int handle, ControllerKeys key, int state)
        {
            // A state of 0 is a release or no change. For the wheel, the sign gives the direction and
            // the magnitude gives the number of steps.
            if (state == 0)
                return;
            switch (key)
            {
                case ControllerKeys.ckOk:
                case ControllerKeys.ckLeftPanelLeft:
                    if (frame != null)
                        btSelect_Click(null, null);
                    else if (GARVATROModel.Instance.DataModel.SelectedCourse != null)
                        GARVATROModel.Instance.View.StartTrainingCommand.Execute(null);
                    break;
                case ControllerKeys.ckBack:
                case ControllerKeys.ckLeftPanelRight:
                    if (frame != null)
                        btAbort_Click(null, null);
                    else
                        GARVATROModel.Instance.View.ShowUserInfoCommand.Execute(null);
                    break;
                case ControllerKeys.ckRightPanelLeft:
                    if (GARVATROModel.Instance.DataModel.CurrentCourseTree != null && GARVATROModel.Instance.DataModel.SelectedCourseType != CourseTypes.ctCoaching)
                    {
                        GARVATROModel.Instance.DataModel.CurrentCourseTree.selectPrevCourse();
                        tlvCourses.UpdateContent();
                    }
                    break;
                case ControllerKeys.ckRightPanelRight:
                    if (GARVATROModel.Instance.DataModel.CurrentCourseTree != null && GARVATROModel.Instance.DataModel.SelectedCourseType != CourseTypes.ctCoaching)
                    {
                        GARVATROModel.Instance.DataModel.CurrentCourseTree.selectNextCourse();
                        tlvCourses.UpdateContent();
                    }
                    break;
                case ControllerKeys.ckWheel:
                    if (GARVATROModel.Instance.DataModel.CurrentCourseTree != null && GARVATROModel.Instance.DataModel.SelectedCourseType != CourseTypes.ctCoaching)
                    {
                        // With the wheel, a state of 3 moves three courses forward and -2 moves
                        // two back; UpdateContent is called once afterwards.
                        if (state > 0)
                            GARVATROModel.Instance.DataModel.CurrentCourseTree.selectNextCourse(state);
                        else if (state < 0)
                            GARVATROModel.Instance.DataModel.CurrentCourseTree.selectPrevCourse(-state);
                        tlvCourses.UpdateContent();
                    }
                    break;
            }
        }

        /// <summary>
        /// Moving the target marker on the graph moves the target label on the map to the matching
        /// point; the distance argument is not used.
        /// </summary>
        private void courseGraph_TargetPositionChanged(double distance, WMGeo.Point2D point)
        {
            GARVATROModel.Instance.AnimationControl.SetTargetLabelPosition(point);
        }

        private void courseGraph_StartPositionChanged(double distance, WMGeo.Point2D point)
        {
            GARVATROModel.Instance.AnimationControl.SetStartLabelPosition(point);
        }

        /// <summary>
        /// The map's position marker follows the mouse over the graph only while this control is
        /// the current user view.
        /// </summary>
        private void courseGraph_ChartMousePosition(object sender, WMGeo.Point2D point)
        {
            if (GARVATROModel.Instance.View.CurrentUserView == this)
                GARVATROModel.Instance.AnimationControl.ShowPositionMarker(point);
        }

        /// <summary>
        /// The chosen start distance, or -1 when the graph is missing or its start is 0 or less.
        /// For example, a start left at 0 by courseChanged returns -1.
        /// </summary>
        public double StartPosition
        {
            get
            {
                if (courseGraph != null && courseGraph.StartPosition > 0)
                    return courseGraph.StartPosition;
                else
                    return -1;
            }
        }

        /// <summary>
        /// The chosen target distance, or -1 when there is no graph or course, or when the target
        /// is not strictly between 0 and the course end. Time-based courses use
        /// getLengthFromStepLength as the end; other courses use the length in meters rounded to a
        /// multiple of 10 by Math.Round, which rounds halves to even.
        /// </summary>
        public double TargetPosition
        {
            get
            {
                if (courseGraph != null && courseGraph.Course != null)
                {
                    if (courseGraph.Course.IsTimeBased)
                    {
                        if (courseGraph.TargetPosition < courseGraph.Course.getLengthFromStepLength() && courseGraph.TargetPosition > 0)
                            return courseGraph.TargetPosition;
                    }
                    else
                    {
                        // For a 12,346 m course the bound is 12,350, so an untouched target of
                        // 12,346 is returned; for 12,344 m the bound is 12,340 and -1 comes back.
                        if (courseGraph.TargetPosition < Math.Round(courseGraph.Course.getLengthInMeter() / 10.0) * 10.0 && courseGraph.TargetPosition > 0)
                            return courseGraph.TargetPosition;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Once the animation control reports that it has finished loading, the map type, the
        /// course preview and the course markers are applied to it.
        /// </summary>
        private void Animation_DoneLoading(object sender, EventArgs e)
        {
            changeMapType();
            courseChanged();
            updateWorldMarkers();
        }

        public void appClosed()
        {
        }

        /// <summary>
        /// Reacts to model changes only once the control is loaded. A new course refreshes the
        /// preview and scrolls the tile list to it. A new course tree checks the all-courses filter
        /// item and copies the tree's filters into the controls. A new device re-evaluates the
        /// toggles, and a new user triggers a warning check.
        /// </summary>
        void DataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            if (e.PropertyName == "SelectedCourse")
            {
                courseChanged();
                if (GARVATROModel.Instance.DataModel.CurrentCourseTree != null && GARVATROModel.Instance.DataModel.CurrentCourseTree.FlatSelectedItem != null)
                    lvTileCourseList.ScrollToSelected(GARVATROModel.Instance.DataModel.CurrentCourseTree.FlatSelectedItem);
            }
            else if (e.PropertyName == "CurrentCourseTree")
            {
                miFilterAll.IsChecked = true;
                // Passing false keeps the tree's existing filter values and only copies them into
                // the filter controls.
                loadFilterValues(false);
                initButtons();
                updateWorldMarkers();
            }
            else if (e.PropertyName == "CurrentDevice")
            {
                initButtons();
            }
            else if (e.PropertyName == "CurrentUser")
            {
                UpdateCourseWarning();
            }
            else if (e.PropertyName == "SelectedCourseType")
            {
                // The toggles are set under internalChange so that ToggleButton_Checked and
                // ToggleButton_Unchecked do not write the type back to the model.
                internalChange = true;
                tbAnimation.IsChecked = (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctHeightProfile);
                tbVideoAnimation.IsChecked = (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctVideoTour);
                tbFitness.IsChecked = (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctFitness);
                tbPulse.IsChecked = (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctPulse);
                tbBrakeLevel.IsChecked = (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctBrakeLevel);
                tbWalking.IsChecked = (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctWalking);
                tbCoaching.IsChecked = (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctCoaching);

                if (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctHeightProfile || GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctVideoTour)
                    miFilter.Visibility = Visibility.Visible;
                else
                    miFilter.Visibility = Visibility.Collapsed;

                internalChange = false;

                // Only height-profile and video-tour lists get the map preview; for other types
                // the list row spans both grid columns.
                if (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctHeightProfile || GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctVideoTour)
                {
                    this.previewMap.Visibility = System.Windows.Visibility.Visible;
                    cbVisualisation.Visibility = GARVATROModel.Instance.DataModel.IsBingLicenseValid ? Visibility.Visible : Visibility.Collapsed;
                    Grid.SetColumnSpan(gridRow1, 1);
                    changeMapType();
                }
                else
                {
                    this.previewMap.Visibility = System.Windows.Visibility.Collapsed;
                    Grid.SetColumnSpan(gridRow1, 2);
                }
            }
        }

        /// <summary>
        /// Brings the course graph and preview in line with the selected course, first resetting
        /// the graph's start and target to the whole course. For height-profile, second
        /// height-profile and route-network courses, the animation control gets the course and its
        /// path. The map is shown only if Bing is licensed, the course has a map, and 2D or 3D maps
        /// are enabled; a course with a video shows the preview regardless. Without a course, a
        /// globe is shown in animation selection mode or when a map-based type is checked.
        /// </summary>
        private void courseChanged()
        {
            bool showMap = false;
            bool enable3d = true;
            if (GARVATROModel.Instance.DataModel.SelectedCourse != null)
            {
                Course course = GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj;
                if (course != null)
                {
                    UpdateCourseWarning();
                    if (course.IsTimeBased)
                    {
                        courseGraph.StartPosition = 0;
                        courseGraph.TargetPosition = course.getLengthFromStepLength();
                    }
                    else
                    {
                        courseGraph.StartPosition = 0;
                        courseGraph.TargetPosition = course.getLengthInMeter();
                    }
                    if (course.CourseType == CourseTypes.ctHeightProfile || course.CourseType == CourseTypes.ctHeightProfile2 || course.CourseType == CourseTypes.ctRouteNetwork)
                    {
                        // The coordinate system is switched to this course before the animation
                        // control receives the course and its path.
                        Manager.changeCoordSystem(course);
                        showMap = true;
                        // enable3d only decides whether the visualisation combo box is offered;
                        // see the end of this method.
                        enable3d = !course.NoMap;
                        if (!GARVATROModel.Instance.DataModel.IsBingLicenseValid || course.NoMap || (!GARVATRO.DataModel.Config.Instance.EnableBingMaps2D && !GARVATRO.DataModel.Config.Instance.EnableBingMaps3D))
                            showMap = false;
                        GARVATROModel.Instance.AnimationControl.HidePositionMarker();
                        GARVATROModel.Instance.AnimationControl.CourseChanged(course);
                        GARVATROModel.Instance.AnimationControl.showPath2D(course.getBox2DGeo(), course.getMaxHeight());
                        // Courses with a video expose the video entry, which is index 6;
                        // changeMapType uses the video control for that index.
                        if (course.HasRLV)
                        {
                            cbiVideo.Visibility = System.Windows.Visibility.Visible;
                            // The video entry is picked when it was chosen before or when no map
                            // can be shown; otherwise the current map entry stays.
                            if (videowasselected || !GARVATROModel.Instance.DataModel.IsBingLicenseValid || course.NoMap || (!GARVATRO.DataModel.Config.Instance.EnableBingMaps2D && !GARVATRO.DataModel.Config.Instance.EnableBingMaps3D))
                                cbVisualisation.SelectedIndex = 6;
                            showMap = true;
                            // When the index was already 6, setting it again fires no selection
                            // change, so the video preview is started here directly.
                            if (cbVisualisation.SelectedIndex == 6)
                                GARVATROModel.Instance.AnimationControl.VideoControl.Preview();
                        }
                        else
                        {
                            // A course without video cannot stay on the video entry. The choice is
                            // remembered in videowasselected and the entry matching the current
                            // map style is selected: a 3D entry when 3D maps are enabled, else a
                            // 2D one, else the video entry stays.
                            if (cbVisualisation.SelectedIndex == 6)
                            {
                                videowasselected = true;

                                if (GARVATRO.DataModel.Config.Instance.EnableBingMaps3D)
                                {
                                    switch (GARVATROModel.Instance.AnimationControl.CurrentMapStyle)
                                    {
                                        // Style 0 maps to index 3 in 3D and 2 in 2D, style 1 to 1
                                        // and 0, and style 2 to 5 and 4; changeMapType reverses
                                        // this mapping.
                                        case 0: cbVisualisation.SelectedIndex = 3; break;
                                        case 1: cbVisualisation.SelectedIndex = 1; break;
                                        case 2: cbVisualisation.SelectedIndex = 5; break;
                                    }
                                }
                                else if (GARVATRO.DataModel.Config.Instance.EnableBingMaps2D)
                                {
                                    switch (GARVATROModel.Instance.AnimationControl.CurrentMapStyle)
                                    {
                                        case 0: cbVisualisation.SelectedIndex = 2; break;
                                        case 1: cbVisualisation.SelectedIndex = 0; break;
                                        case 2: cbVisualisation.SelectedIndex = 4; break;
                                    }
                                }
                                else
                                    cbVisualisation.SelectedIndex = 6;

                            }
                            cbiVideo.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
            }
            else
            {
                // No course is selected: the globe is shown while picking for an animation, or
                // when a height-profile or video-tour toggle is checked and the course type panel
                // is visible.
                if (AnimationSelection || ((tbVideoAnimation.IsChecked.Value || tbAnimation.IsChecked.Value) && spCourseTypes.Visibility == System.Windows.Visibility.Visible))
                {
                    if (GARVATROModel.Instance.DataModel.IsBingLicenseValid && GARVATROModel.Instance.AnimationControl.Map3D != null)
                    {
                        showMap = true;
                        if (GARVATROModel.Instance.AnimationControl.Map3D != null)
                            GARVATROModel.Instance.AnimationControl.Map3D.ShowGlobe();
                    }
                }
            }
            // Showing the map narrows the list row to one column and applies the chosen map type;
            // hiding the map lets the row span both columns.
            if(showMap)
            {
                this.previewMap.Visibility = System.Windows.Visibility.Visible;
                cbVisualisation.Visibility = GARVATROModel.Instance.DataModel.IsBingLicenseValid && enable3d ? Visibility.Visible : Visibility.Collapsed;
                Grid.SetColumnSpan(gridRow1, 1);
                changeMapType();
            }
            else
            {
                this.previewMap.Visibility = System.Windows.Visibility.Collapsed;
                Grid.SetColumnSpan(gridRow1, 2);
            }
        }

        /// <summary>
        /// Prepares the control for normal course selection before a training. It resets the
        /// animation control for selection use and offers only the map entries enabled in the
        /// configuration. It shows the training settings and normal buttons, clears all filters and
        /// headwind settings, and reapplies buttons and preview when the control is already loaded.
        /// </summary>
        public void initForm()
        {
            // A pending request to load the previous slot is consumed once: the flag is cleared
            // before the IPN result is recomputed.
            if (CourseTree.LoadPreviousSlot)
            {
                CourseTree.LoadPreviousSlot = false;
                GARVATROModel.Instance.DataModel.updateIPNResult();
            }

            // Turns off the modal animation-pick mode that selectAnimationCourse switches on.
            AnimationSelection = false;
            GARVATROModel.Instance.AnimationControl.ParentGrid = gridAnimation;
            GARVATROModel.Instance.AnimationControl.InTrainingSelection = true;
            GARVATROModel.Instance.AnimationControl.EnableInput = true;
            GARVATROModel.Instance.AnimationControl.EnableRoutePointSelection = true;
            // The 3D map becomes the active control when 3D maps are enabled, and the 2D map
            // otherwise; changeMapType can later switch to another control.
            if (GARVATRO.DataModel.Config.Instance.EnableBingMaps3D)
            {
                cbiRoad3D.Visibility = System.Windows.Visibility.Visible;
                cbiAerial3D.Visibility = System.Windows.Visibility.Visible;
                cbiHybrid3D.Visibility = System.Windows.Visibility.Visible;
                GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map3D;
            }
            else
            {
                cbiRoad3D.Visibility = System.Windows.Visibility.Collapsed;
                cbiAerial3D.Visibility = System.Windows.Visibility.Collapsed;
                cbiHybrid3D.Visibility = System.Windows.Visibility.Collapsed;
                GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map2D;
            }
            if (GARVATRO.DataModel.Config.Instance.EnableBingMaps2D)
            {
                cbiRoad2D.Visibility = System.Windows.Visibility.Visible;
                cbiAerial2D.Visibility = System.Windows.Visibility.Visible;
                cbiHybrid2D.Visibility = System.Windows.Visibility.Visible;
            }
            else 
            {
                cbiRoad2D.Visibility = System.Windows.Visibility.Collapsed;
                cbiAerial2D.Visibility = System.Windows.Visibility.Collapsed;
                cbiHybrid2D.Visibility = System.Windows.Visibility.Collapsed;
            }
            GARVATROModel.Instance.AnimationControl.CurrentCameraVisibility = System.Windows.Visibility.Collapsed;
            GARVATROModel.Instance.AnimationControl.CurrentUserVisibility = System.Windows.Visibility.Collapsed;
            GARVATROModel.Instance.AnimationControl.DeviceTextVisibility = System.Windows.Visibility.Collapsed;
            GARVATROModel.Instance.AnimationControl.compass.Visibility = System.Windows.Visibility.Collapsed;
            courseGraph.ShowStartTargetPositions = true;

            gridNormalButtons.Visibility = System.Windows.Visibility.Visible;
            // Studio mode gets a back button, a taller bottom row (170 instead of 130) and no
            // pacer start button.
            btBackButton.Visibility = GARVATROModel.Instance.DataModel.StudioModus ? Visibility.Visible : Visibility.Collapsed;
            gridRow3.Height = GARVATROModel.Instance.DataModel.StudioModus ? 170 : 130;
            btStartWithPacer.Visibility = !GARVATROModel.Instance.DataModel.StudioModus ? Visibility.Visible : Visibility.Collapsed;
            gridSelectionButtons.Visibility = System.Windows.Visibility.Collapsed;

            gridTrainingSettings.Visibility = System.Windows.Visibility.Visible;
            // An unknown type falls back to height profile; a known type is written back
            // unchanged, so the model's setter runs again with it.
            if (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctUnknown)
                GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctHeightProfile;
            else
                GARVATROModel.Instance.DataModel.SelectedCourseType = GARVATROModel.Instance.DataModel.SelectedCourseType;

            GARVATROModel.Instance.DataModel.UpdateBindings();
            if (GARVATROModel.Instance.AnimationControl.Map3D != null)
                GARVATROModel.Instance.AnimationControl.Map3D.ShowGlobe();
            // All of the following resets happen under internalChange, so the filter menu,
            // headwind and gear set handlers ignore them.
            internalChange = true;
            cbStudioGearset.SelectedIndex = GARVATROModel.Instance.Configuration.StudioGearSet + 1;

            miFilterAll.IsChecked = true;
            miFilterContinuable.IsChecked = false;
            miFilterOnline.IsChecked = false;
            miFilterUser.IsChecked = false;
            miFilterTrainingCount.IsChecked = false;
            miFilterRLVPresent.IsChecked = false;
            cbUseHeadwind.IsChecked = false;
            dHeadwindDirection.Value = 0;
            sbHeadwindSpeed.Value = 0;
            internalChange = false;


            // Passing true clears every filter in the course tree to null, empty or NaN before
            // copying the filters into the controls.
            loadFilterValues(true);

            // Before the first Loaded event, TrainingSelection_Loaded does this work instead.
            if (this.IsLoaded)
            {
                initButtons();
                courseChanged();
            }

        }

        /// <summary>
        /// Headwind settings as the user left them in the training settings panel; initForm resets
        /// them to off and 0.
        /// </summary>
        public bool UseHeadwind
        {
            get
            {
                return cbUseHeadwind.IsChecked.Value;
            }
        }

        public double HeadwindDirection
        {
            get
            {
                return dHeadwindDirection.Value;
            }
        }

        public double HeadwindSpeed
        {
            get
            {
                return sbHeadwindSpeed.Value;
            }
        }

        /// <summary>
        /// True while the control serves as the modal picker of selectAnimationCourse;
        /// courseChanged shows the globe in this mode even without a course.
        /// </summary>
        public Boolean AnimationSelection
        {
            get { return (Boolean)GetValue(AnimationSelectionProperty); }
            set { SetValue(AnimationSelectionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for AnimationSelection.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AnimationSelectionProperty =
            DependencyProperty.Register("AnimationSelection", typeof(bool), typeof(TrainingSelection), new PropertyMetadata(false));

        /// <summary>
        /// Shows the shared selection control as a modal course picker and blocks until the user
        /// confirms or aborts. It configures the animation control and selection buttons, forces
        /// the height-profile type and remembers the current view. It then pushes a nested
        /// dispatcher frame that keeps handling input until btSelect_Click or btAbort_Click ends
        /// it. Afterwards it reads the start and target distances (each -1 when unset), restores
        /// the previous view, clears the markers, and returns the selected course, or null on
        /// abort.
        /// </summary>
        public static CourseHeader selectAnimationCourse(bool startTargetSelection, out double startDistance, out double targetDistance)
        {
            var ts = GARVATROModel.Instance.TrainingSelectionControl;

            ts.AnimationSelection = true;
            GARVATROModel.Instance.AnimationControl.ParentGrid = ts.gridAnimation;
            GARVATROModel.Instance.AnimationControl.InTrainingSelection = true;
            GARVATROModel.Instance.AnimationControl.EnableInput = true;
            GARVATROModel.Instance.AnimationControl.EnableRoutePointSelection = true;
            // Unlike initForm, the map entries here depend on whether the map controls exist, not
            // on the configuration flags.
            if (GARVATROModel.Instance.AnimationControl.Map3D != null)
            {
                ts.cbiRoad3D.Visibility = System.Windows.Visibility.Visible;
                ts.cbiAerial3D.Visibility = System.Windows.Visibility.Visible;
                ts.cbiHybrid3D.Visibility = System.Windows.Visibility.Visible;
                GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map3D;
            }
            else
            {
                ts.cbiRoad3D.Visibility = System.Windows.Visibility.Collapsed;
                ts.cbiAerial3D.Visibility = System.Windows.Visibility.Collapsed;
                ts.cbiHybrid3D.Visibility = System.Windows.Visibility.Collapsed;
                GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map2D;
            }
            if (GARVATROModel.Instance.AnimationControl.Map2D != null)
            {
                ts.cbiRoad2D.Visibility = System.Windows.Visibility.Visible;
                ts.cbiAerial2D.Visibility = System.Windows.Visibility.Visible;
                ts.cbiHybrid2D.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ts.cbiRoad2D.Visibility = System.Windows.Visibility.Collapsed;
                ts.cbiAerial2D.Visibility = System.Windows.Visibility.Collapsed;
                ts.cbiHybrid2D.Visibility = System.Windows.Visibility.Collapsed;
            }
            GARVATROModel.Instance.AnimationControl.CurrentCameraVisibility = System.Windows.Visibility.Collapsed;
            GARVATROModel.Instance.AnimationControl.CurrentUserVisibility = System.Windows.Visibility.Collapsed;
            GARVATROModel.Instance.AnimationControl.DeviceTextVisibility = System.Windows.Visibility.Collapsed;
            GARVATROModel.Instance.AnimationControl.compass.Visibility = System.Windows.Visibility.Collapsed;
            // When startTargetSelection is false, the start and target markers are hidden, but the
            // distances are still read and returned.
            ts.courseGraph.ShowStartTargetPositions = startTargetSelection;

            ts.gridNormalButtons.Visibility = System.Windows.Visibility.Collapsed;
            ts.gridSelectionButtons.Visibility = System.Windows.Visibility.Visible;
            ts.gridRow3.Height = 130;
            ts.gridTrainingSettings.Visibility = System.Windows.Visibility.Collapsed;
            // The picker always starts on height-profile courses, whatever type was selected
            // before.
            GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctHeightProfile;
            // The current view is saved here so it can be shown again after the pick.
            UserControl userControl = GARVATROModel.Instance.View.CurrentView;
            GARVATROModel.Instance.View.ShowView(ts);
            ts.loadFilterValues(true);
            if (GARVATROModel.Instance.AnimationControl.Map3D != null)
                GARVATROModel.Instance.AnimationControl.Map3D.ShowGlobe();
            // PushFrame does not return until frame.Continue is set to false. Meanwhile the
            // dispatcher keeps processing events, so handlers that see a non-null frame can
            // confirm or abort. The true argument lets the frame end when the dispatcher shuts
            // down.
            ts.frame = new DispatcherFrame(true);
            System.Windows.Threading.Dispatcher.PushFrame(ts.frame);
            // The frame is cleared before the view changes, so the handlers go back to their
            // normal actions.
            ts.frame = null;
            // The positions are read before the previous view is shown again.
            startDistance = ts.StartPosition;
            targetDistance = ts.TargetPosition;
            GARVATROModel.Instance.View.ShowView(userControl);
            GARVATROModel.Instance.AnimationControl.HidePositionMarker();
            ts.removeWorldMarkers();
            // cancel holds the last button pressed. On confirm, the model's selected course is
            // returned, which may itself be null.
            if (ts.cancel)
                return null;
            else
                return GARVATROModel.Instance.DataModel.SelectedCourse;
        }


        /// <summary>
        /// Shared handler of the course-type toggle buttons. The sender decides the new type, which
        /// is written to the model, and every other toggle is unchecked so exactly one stays on. An
        /// unknown sender sets ctUnknown.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            if (internalChange)
                return;
            internalChange = true;
            CourseTypes type = CourseTypes.ctUnknown;
            if (sender == tbFitness)
                type = CourseTypes.ctFitness;
            else if (sender == tbBrakeLevel)
                type = CourseTypes.ctBrakeLevel;
            else if (sender == tbAnimation)
                type = CourseTypes.ctHeightProfile;
            else if (sender == tbVideoAnimation)
                type = CourseTypes.ctVideoTour;
            else if (sender == tbWalking)
                type = CourseTypes.ctWalking;
            else if (sender == tbPulse)
                type = CourseTypes.ctPulse;
            else if (sender == tbCoaching)
                type = CourseTypes.ctCoaching;

            GARVATROModel.Instance.DataModel.SelectedCourseType = type;

            // These assignments fire the checked and unchecked events again; internalChange makes
            // those calls return at once.
            tbAnimation.IsChecked = tbAnimation == sender;
            tbVideoAnimation.IsChecked = tbVideoAnimation == sender;
            tbFitness.IsChecked = tbFitness == sender;
            tbBrakeLevel.IsChecked = tbBrakeLevel == sender;
            tbPulse.IsChecked = tbPulse == sender;
            tbWalking.IsChecked = tbWalking == sender;
            tbCoaching.IsChecked = tbCoaching == sender;
            internalChange = false;
        }

        /// <summary>
        /// Clicking the checked toggle would turn it off, so it is checked again and one course
        /// type always stays selected.
        /// </summary>
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            if (internalChange)
                return;
            internalChange = true;
            (sender as ToggleButton).IsChecked = true;
            internalChange = false;
        }


        /// <summary>
        /// Adjusts the selected course type to the current device and syncs the toggles. An
        /// ergometer cannot keep walking, running or speed-distance and is switched to fitness; a
        /// treadmill cannot keep fitness, sport or power-distance and is switched to walking. The
        /// pulse toggle is offered only for ergometers and treadmills; if it is hidden while pulse
        /// is selected, the type falls back to height profile.
        /// </summary>
        private void initButtons()
        {
            // The pulse toggle is hidden first, so the check further down also covers a missing
            // device.
            tbPulse.Visibility = System.Windows.Visibility.Collapsed;
            if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
            {
                if (GARVATROModel.Instance.DataModel.SelectedCourseType != CourseTypes.ctUnknown)
                {
                    // For example, an ergometer with walking selected ends with fitness, and a
                    // treadmill with sport selected ends with walking.
                    if (GARVATROModel.Instance.DataModel.CurrentDevice.IsErgometer && (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctWalking || GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctRunning || GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctSpeedDistance))
                    {
                        GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctFitness;
                    }
                    else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                    {
                        if (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctFitness
                            || GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctSport
                            || GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctPowerDistance)
                        {
                            GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctWalking;
                        }
                    }
                }

                if (GARVATROModel.Instance.DataModel.CurrentDevice.IsErgometer || GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                {
                    tbPulse.Visibility = System.Windows.Visibility.Visible;
                }
            }

            if (tbPulse.Visibility == System.Windows.Visibility.Collapsed && GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctPulse)
                GARVATROModel.Instance.DataModel.SelectedCourseType = CourseTypes.ctHeightProfile;

            internalChange = true;
            tbAnimation.IsChecked = GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctHeightProfile;
            tbVideoAnimation.IsChecked = GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctVideoTour;
            tbFitness.IsChecked = GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctFitness;
            tbBrakeLevel.IsChecked = GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctBrakeLevel;
            tbPulse.IsChecked = GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctPulse;
            tbWalking.IsChecked = GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctWalking;

            if (GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctHeightProfile || GARVATROModel.Instance.DataModel.SelectedCourseType == CourseTypes.ctVideoTour)
                miFilter.Visibility = Visibility.Visible;
            else
                miFilter.Visibility = Visibility.Collapsed;

            internalChange = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            initButtons();
        }

        /// <summary>
        /// Confirms the modal pick. Setting Continue to false makes PushFrame in
        /// selectAnimationCourse return; without a frame, only the cancel flag changes.
        /// </summary>
        private void btSelect_Click(object sender, RoutedEventArgs e)
        {
            cancel = false;
            if (frame != null)
                frame.Continue = false;
        }

        /// <summary>
        /// Aborts the modal pick the same way, but leaves cancel set so selectAnimationCourse
        /// returns null.
        /// </summary>
        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (frame != null)
                frame.Continue = false;
        }

        /// <summary>
        /// Selects the cbVisualisation entry matching the animation control's active control and
        /// map style, without letting changeMapType act on it. Even indices are 2D entries and odd
        /// ones 3D entries: styles 0, 1 and 2 give 2/3, 0/1 and 4/5. With no active control the 3D
        /// entries are used, and an active control that is neither map gives the video entry 6. An
        /// unmatched style leaves index 0.
        /// </summary>
        private void initMapType()
        {
            int i = 0;

            if (GARVATROModel.Instance.AnimationControl.ActiveControl != null)
            {
                if (GARVATROModel.Instance.AnimationControl.ActiveControl == GARVATROModel.Instance.AnimationControl.Map2D)
                {
                    switch (GARVATROModel.Instance.AnimationControl.CurrentMapStyle)
                    {
                        case 0: i = 2; break;
                        case 1: i = 0; break;
                        case 2: i = 4; break;
                    }
                }
                else if (GARVATROModel.Instance.AnimationControl.ActiveControl == GARVATROModel.Instance.AnimationControl.Map3D)
                {
                    switch (GARVATROModel.Instance.AnimationControl.CurrentMapStyle)
                    {
                        case 0: i = 3; break;
                        case 1: i = 1; break;
                        case 2: i = 5; break;
                    }
                }
                else
                    i = 6;
            }
            else
            {
                switch (GARVATROModel.Instance.AnimationControl.CurrentMapStyle)
                {
                    case 0: i = 3; break;
                    case 1: i = 1; break;
                    case 2: i = 5; break;
                }
            }
            stopChangeVisualization = true;
            cbVisualisation.SelectedIndex = i;
            stopChangeVisualization = false;
        }

        /// <summary>
        /// Applies the cbVisualisation entry to the animation control. The map style follows the
        /// index pair: 0-1 give style 1, 2-3 style 0, 4-5 style 2, and 6 leaves the style
        /// unchanged. The active control follows parity: even indices select the 2D map, odd ones
        /// the 3D map, and 6 selects the video wrapper and starts its preview. Choosing a map stops
        /// any video, and the selected course's path is drawn at the end.
        /// </summary>
        private void changeMapType()
        {
            if (stopChangeVisualization || !this.IsLoaded)
                return;
            int type = cbVisualisation.SelectedIndex;
            switch (type)
            {
                case 0:
                case 1: GARVATROModel.Instance.AnimationControl.CurrentMapStyle = 1; break;
                case 2:
                case 3: GARVATROModel.Instance.AnimationControl.CurrentMapStyle = 0; break;
                case 4:
                case 5: GARVATROModel.Instance.AnimationControl.CurrentMapStyle = 2; break;
            }

            // For example, index 3 gives style 0 and the 3D map, while index 4 gives style 2 and
            // the 2D map.
            if (cbVisualisation.SelectedIndex == 6)
                type = 2;
            else if (cbVisualisation.SelectedIndex % 2 == 0)
                type = 0;
            else
                type = 1;
            switch (type)
            {
                case 0:
                    GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map2D;
                    if(GARVATROModel.Instance.AnimationControl.VideoControl != null)
                        GARVATROModel.Instance.AnimationControl.VideoControl.Stop();
                    break;
                case 1:
                    GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map3D;
                    if (GARVATROModel.Instance.AnimationControl.VideoControl != null)
                        GARVATROModel.Instance.AnimationControl.VideoControl.Stop();
                    break;
                case 2:
                    
                    // Without a video control, the video entry leaves the active control
                    // unchanged.
                    if (GARVATROModel.Instance.AnimationControl.VideoControl != null)
                    {
                        GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.VideoControl.Wrapper;
                        GARVATROModel.Instance.AnimationControl.VideoControl.Preview();
                    }

                    break;
            }

            // The path is drawn again because the active control may just have changed.
            if (GARVATROModel.Instance.DataModel.SelectedCourse != null && GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj != null)
            {
                Course course = GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj;
                GARVATROModel.Instance.AnimationControl.showPath2D(course.getBox2DGeo(), course.getMaxHeight());
            }
        }

        /// <summary>
        /// changeMapType also checks stopChangeVisualization, so selections made by initMapType are
        /// ignored.
        /// </summary>
        private void cbVisualisation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded)
                changeMapType();
        }

        private void removeWorldMarkers()
        {
            if (GARVATROModel.Instance.AnimationControl.Map3D != null)
                GARVATROModel.Instance.AnimationControl.Map3D.ClearCourseMarker();
        }

        /// <summary>
        /// Clicking a course marker on the map selects that course in the tree by its ID and
        /// refreshes the tree list.
        /// </summary>
        void AnimationControl_CourseSelected(CourseMarkerData data)
        {
            if (GARVATROModel.Instance.DataModel.CurrentCourseTree != null)
            {
                GARVATROModel.Instance.DataModel.CurrentCourseTree.selectCourse(data.CourseID);
                tlvCourses.UpdateContent();
            }
        }

        /// <summary>
        /// Rebuilds the map markers from the courses visible in the current tree. This happens only
        /// when the 3D map exists and this control is on screen, either as the current view or as
        /// the current user view behind the user menu; otherwise all markers are removed.
        /// </summary>
        private void updateWorldMarkers()
        {
            if (GARVATROModel.Instance.DataModel.CurrentCourseTree != null && GARVATROModel.Instance.AnimationControl.Map3D != null &&
                ((GARVATROModel.Instance.View.CurrentUserView == this && GARVATROModel.Instance.View.CurrentView == GARVATROModel.Instance.UserMenuControl)
                || GARVATROModel.Instance.View.CurrentView == this))
            {
                // Each visible tree item becomes one marker carrying its course ID, so
                // AnimationControl_CourseSelected can select it again.
                var id = GARVATROModel.Instance.DataModel.CurrentCourseTree.getVisibleItems();
                var courseMarkers = new List<CourseMarkerData>();
                foreach (CourseTreeItem item in id)
                {
                    var data = new CourseMarkerData();
                    data.Description = item.Item.Comment1 + " " + item.Item.Comment2;
                    data.FileName = item.Item.Filename;
                    data.CourseID = item.Item.CourseID;
                    data.isOnlineCourse = item.Item.OnlineCourse;
                    // CreateUsingDegrees takes latitude first, so the start point's Y is used as
                    // latitude and X as longitude, with altitude 0.
                    data.Position = LatLonAlt.CreateUsingDegrees(item.Item.Start.Y, item.Item.Start.X, 0);
                    data.Title = item.Name;
                    courseMarkers.Add(data);
                }

                GARVATROModel.Instance.AnimationControl.Map3D.ShowCourseMarker(courseMarkers);
            }
            else
                removeWorldMarkers();
        }

        /// <summary>
        /// The search word is applied to both list views and the markers; with no course tree, the
        /// text is ignored.
        /// </summary>
        private void tbSearchCourse_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (GARVATROModel.Instance.DataModel.CurrentCourseTree != null)
            {
                GARVATROModel.Instance.DataModel.CurrentCourseTree.SearchWord = tbSearchCourse.Text;
                tlvCourses.UpdateContent();
                lvTileCourseList.UpdateContent();
                updateWorldMarkers();
            }
        }

        /// <summary>
        /// Shared handler of the filter menu items. The sender decides which single filter flag is
        /// set, with all others cleared; the all item clears every flag. After the views and
        /// markers are refreshed, only the sender stays checked.
        /// </summary>
        private void miFilterAll_Checked(object sender, RoutedEventArgs e)
        {
            if(!this.IsLoaded)
                return;
            if (internalChange)
                return;
            if (GARVATROModel.Instance.DataModel.CurrentCourseTree == null)
                return;
            // Without this flag, unchecking the other items below would call
            // miFilterAll_Unchecked, which would check them again.
            internalChange = true;
            if (sender == miFilterAll)
            {
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterContinuable = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterOnline = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterUserDefined = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterTrainingCount = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterRLVPresent = false;
            }
            else if (sender == miFilterUser)
            {
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterContinuable = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterOnline = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterUserDefined = true;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterTrainingCount = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterRLVPresent = false;
            }
            else if (sender == miFilterOnline)
            {
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterContinuable = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterOnline = true;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterUserDefined = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterTrainingCount = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterRLVPresent = false;
            }
            else if (sender == miFilterContinuable)
            {
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterContinuable = true;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterOnline = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterUserDefined = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterTrainingCount = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterRLVPresent = false;
            }
            else if (sender == miFilterRLVPresent)
            {
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterContinuable = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterOnline = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterUserDefined = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterRLVPresent = true;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterTrainingCount = false;
            }
            else if (sender == miFilterTrainingCount)
            {
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterContinuable = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterOnline = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterUserDefined = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterRLVPresent = false;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterTrainingCount = true;
            }
            this.tlvCourses.UpdateContent();
            this.lvTileCourseList.UpdateContent();
            updateWorldMarkers();
            miFilterAll.IsChecked = miFilterAll == sender;
            miFilterUser.IsChecked = miFilterUser == sender;
            miFilterOnline.IsChecked = miFilterOnline == sender;
            miFilterContinuable.IsChecked = miFilterContinuable == sender;
            miFilterTrainingCount.IsChecked = miFilterTrainingCount == sender;
            miFilterRLVPresent.IsChecked = miFilterRLVPresent == sender;
            internalChange = false;
        }

        /// <summary>
        /// Clicking a checked filter item would clear it, so it is checked again and one filter
        /// item always stays active.
        /// </summary>
        private void miFilterAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            if (internalChange)
                return;
            internalChange = true;
            (sender as MenuItem).IsChecked = true;
            internalChange = false;
        }

        /// <summary>
        /// Requires the pointer to be over the selected tree item, so a double click elsewhere in
        /// the list does nothing. In modal mode it confirms the pick; otherwise it starts a
        /// training when the command allows it.
        /// </summary>
        private void tlvCourses_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (tlvCourses.SelectedItem != null && tlvCourses.SelectedItem is CourseTreeItem && tlvCourses.MouseOverItem == tlvCourses.SelectedItem && GARVATROModel.Instance.DataModel.SelectedCourse != null)
            {
                if (frame != null)
                    btSelect_Click(null, null);
                else if (GARVATROModel.Instance.View.StartTrainingCommand.CanExecute(null))
                    GARVATROModel.Instance.View.StartTrainingCommand.Execute(null);
            }
        }

        /// <summary>
        /// The tile list only needs a selected course, with the same confirm-or-start choice as the
        /// tree list.
        /// </summary>
        private void lvTileCourseList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (GARVATROModel.Instance.DataModel.SelectedCourse != null)
            {
                if (frame != null)
                    btSelect_Click(null, null);
                else if (GARVATROModel.Instance.View.StartTrainingCommand.CanExecute(null))
                    GARVATROModel.Instance.View.StartTrainingCommand.Execute(null);
            }
        }

        /// <summary>
        /// Changes the coaching chain type after a confirmation question. On yes, the new index
        /// goes to CourseTree.CoachingChainType. The user's latest IPN test, if any, then stores
        /// the index with LastSlot set to -1, and the IPN result is recomputed. The course type is
        /// written back to itself. On no, the model's chain type is assigned its own value instead
        /// of the new index.
        /// </summary>
        private void cbChainType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (internalChange)
                return;
            if (!this.IsLoaded)
                return;
            internalChange = true;
            var i = cbChainType.SelectedIndex;
            // An index of -1 means no item, and choosing the current chain type asks nothing.
            if (i > -1 && i != GARVATROModel.Instance.DataModel.IPN.ChainType)
            {
                if (GARVATRO.Controls.MessageBoxControl.Question((string)Application.Current.Resources["Msg_CoachingChanged"], true) == MessageBoxControl.MessageResult.Yes)
                {
                    CourseTree.CoachingChainType = i;
                    Training training = DB.Instance.getLatestIPNTest(GARVATROModel.Instance.DataModel.CurrentUser.ID);
                    if (training != null)
                    {
                        IPNTestResult data = training.IPN;
                        data.ChainType = i;
                        data.LastSlot = -1;
                        training.updateIPN();
                        GARVATROModel.Instance.DataModel.updateIPNResult();
                    }
                    GARVATROModel.Instance.DataModel.SelectedCourseType = GARVATROModel.Instance.DataModel.SelectedCourseType;
                }
                else
                {
                    GARVATROModel.Instance.DataModel.IPN.ChainType = GARVATROModel.Instance.DataModel.IPN.ChainType;
                }
            }

            internalChange = false;
        }

        /// <summary>
        /// The selected item's Tag string is parsed as the coaching scale factor (a Tag of "2"
        /// gives 2), and the course type is then written back to itself.
        /// </summary>
        private void cbScaleFactor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            if (cbScaleFactor.SelectedItem != null)
            {
                CourseTree.CoachingScaleFactor = Convert.ToInt32((cbScaleFactor.SelectedItem as ComboBoxItem).Tag as string);
                GARVATROModel.Instance.DataModel.SelectedCourseType = GARVATROModel.Instance.DataModel.SelectedCourseType;
            }
        }

        /// <summary>
        /// Opens the link through the shell's default handler. Failures are ignored, and the event
        /// is marked handled so the element does not navigate itself.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception)
            {
            }
            e.Handled = true;
        }
        /// <summary>
        /// Clears all filters and the search word, fills the controls again, and refreshes both
        /// views and the markers.
        /// </summary>
        private void btClearFilter_Click(object sender, RoutedEventArgs e)
        {
            loadFilterValues(true);
            tlvCourses.UpdateContent();
            lvTileCourseList.UpdateContent();
            updateWorldMarkers();
        }

        /// <summary>
        /// The tunnelling event is handled only when it started on the filter element itself. This
        /// also stops the matching bubbling event from reaching parent elements, while presses on
        /// controls inside the element pass through.
        /// </summary>
        private void bFilter_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if(sender == e.Source)
                e.Handled = true;
        }

        private void bFilter_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender == e.Source)
                e.Handled = true;
        }

        /// <summary>
        /// Applies the chosen country's code as the tree's country filter, where a null code clears
        /// it. Nothing is refreshed when the code equals the current filter, and selections made by
        /// loadFilterValues are ignored.
        /// </summary>
        private void cbCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (internalChange)
                return;
            if (cbCountry.SelectedItem != null && cbCountry.SelectedItem is CountryInfo)
            {
                var country = cbCountry.SelectedItem as CountryInfo;
                if(GARVATROModel.Instance.DataModel.CurrentCourseTree != null && GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterCountry != country.cn_iso_2)
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterCountry = country.cn_iso_2;
                    this.tlvCourses.UpdateContent();
                    this.lvTileCourseList.UpdateContent();
                    updateWorldMarkers();
                }
            }
        }

        /// <summary>
        /// A yard is 0.9144 m, so 100 m gives about 109.36 yd.
        /// </summary>
        private double MeterToYard(double meter)
        {
            return meter / 0.9144;
        }

        private double YardToMeter(double yard)
        {
            return yard * 0.9144;
        }

        /// <summary>
        /// Uses 0.621 miles per kilometre in both directions, so converting there and back returns
        /// the input.
        /// </summary>
        private double KMToMiles(double km)
        {
            return km * 0.621;
        }

        private double MilesToKM(double miles)
        {
            return miles / 0.621;
        }
        /// <summary>
        /// Lengths are shown in kilometres when there is no user or the user's route unit is
        /// kilometres, and in miles for any other unit. For example, 5000 m shows as 5, or as 3.105
        /// in miles.
        /// </summary>
        private double MeterToLengthView(double meter)
        {
            if (GARVATROModel.Instance.DataModel.CurrentUser == null || GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Kilometer)
                return meter / 1000;
            else
                return KMToMiles(meter / 1000);
        }

        /// <summary>
        /// Inverse of MeterToLengthView: 10 miles gives 10 / 0.621 km, about 16,103 m.
        /// </summary>
        private double LengthViewToMeter(double length)
        {
            if (GARVATROModel.Instance.DataModel.CurrentUser == null || GARVATROModel.Instance.DataModel.CurrentUser.RouteUnit == RouteUnit.Kilometer)
                return length * 1000;
            else
                return MilesToKM(length) * 1000;
        }

        /// <summary>
        /// Heights are shown in meters unchanged, matching the meter unit labels set in
        /// loadFilterValues.
        /// </summary>
        private double MeterToHeightView(double meter)
        {
            return meter;
        }

        private double HeightToMeter(double height)
        {
            return height;
        }


        /// <summary>
        /// Copies the course tree's filter values into the filter controls, clearing them first
        /// when clear is true. NaN means no limit and shows as an empty box. Lengths are shown with
        /// one decimal in the user's unit, heights with no decimals, and grades with one decimal.
        /// </summary>
        private void loadFilterValues(bool clear)
        {
            if (GARVATROModel.Instance.DataModel.CurrentCourseTree == null)
                return;
            if (clear)
            {
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterCountry = null;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.SearchWord = "";
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinLength = double.NaN;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxLength = double.NaN;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightDown = double.NaN;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightDown = double.NaN;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightUp = double.NaN;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightUp = double.NaN;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinGrade = double.NaN;
                GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxGrade = double.NaN;
            }
            // Everything below changes controls whose handlers would write back to the tree, so
            // internalChange is raised around it.
            internalChange = true;
            fillCountries();
            tbSearchCourse.Text = GARVATROModel.Instance.DataModel.CurrentCourseTree.SearchWord;
            // The entry whose code equals FilterCountry is selected. A null filter matches the
            // blank first entry, and a code not in the list leaves no selection.
            cbCountry.SelectedItem = null;
            foreach (var country in Countries)
            {
                if (country.cn_iso_2 == GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterCountry)
                {
                    cbCountry.SelectedItem = country;
                    break;
                }
            }

            lbHeightUpUnit.Content = (string)Application.Current.Resources["DataUnit_Distance_Meter"];
            lbHeightDownUnit.Content = (string)Application.Current.Resources["DataUnit_Distance_Meter"];
            lbLengthUnit.Content = (string)Application.Current.Resources["DataUnit_Distance"];

            
            // For example, a minimum length of 2500 m shows as 2.5 when kilometres are used.
            tbMinLen.Text = !double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinLength) ? MeterToLengthView(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinLength).ToString("F1") : "";
            tbMaxLen.Text = !double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxLength) ? MeterToLengthView(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxLength).ToString("F1") : "";
            tbMinHeightUp.Text = !double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightUp) ? MeterToHeightView(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightUp).ToString("F0") : "";
            tbMaxHeightUp.Text = !double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightUp) ? MeterToHeightView(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightUp).ToString("F0") : "";
            tbMinHeightDown.Text = !double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightDown) ? MeterToHeightView(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightDown).ToString("F0") : "";
            tbMaxHeightDown.Text = !double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightDown) ? MeterToHeightView(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightDown).ToString("F0") : "";
            tbMinGrade.Text = !double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinGrade) ? GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinGrade.ToString("F1") : "";
            tbMaxGrade.Text = !double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxGrade) ? GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxGrade.ToString("F1") : "";
            
            internalChange = false;
        }

        /// <summary>
        /// Reads all eight filter boxes back into the course tree. Each box that parses as a number
        /// sets its filter, converted to meters for lengths; an empty or unparsable box sets NaN.
        /// The views and markers are refreshed only when at least one value actually changed.
        /// </summary>
        private void FilterValueChanged(object sender, RoutedEventArgs e)
        {
            if (internalChange || GARVATROModel.Instance.DataModel.CurrentCourseTree == null)
                return;
            double val = double.NaN;
            var expChanged = false;
            if (double.TryParse(tbMinLen.Text, out val))
            {
                // A NaN filter never equals the parsed value, so a first entry always counts as a
                // change. Both sides use the same conversion, so retyping the same text does not
                // count as one.
                if (GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinLength != LengthViewToMeter(val))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinLength = LengthViewToMeter(val);
                    expChanged = true;
                }
            }
            else
            {
                if (!double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinLength))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinLength = double.NaN;
                    expChanged = true;
                }
            }

            if (double.TryParse(tbMaxLen.Text, out val))
            {
                if (GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxLength != LengthViewToMeter(val))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxLength = LengthViewToMeter(val);
                    expChanged = true;
                }
            }
            else
            {
                if (!double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxLength))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxLength = double.NaN;
                    expChanged = true;
                }
            }

            if (double.TryParse(tbMinHeightUp.Text, out val))
            {
                if (GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightUp != HeightToMeter(val))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightUp = HeightToMeter(val);
                    expChanged = true;
                }
            }
            else
            {
                if (!double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightUp))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightUp = double.NaN;
                    expChanged = true;
                }
            }

            if (double.TryParse(tbMaxHeightUp.Text, out val))
            {
                if (GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightUp != HeightToMeter(val))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightUp = HeightToMeter(val);
                    expChanged = true;
                }
            }
            else
            {
                if (!double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightUp))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightUp = double.NaN;
                    expChanged = true;
                }
            }

            if (double.TryParse(tbMinHeightDown.Text, out val))
            {
                if (GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightDown != HeightToMeter(val))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightDown = HeightToMeter(val);
                    expChanged = true;
                }
            }
            else
            {
                if (!double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightDown))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinHeightDown = double.NaN;
                    expChanged = true;
                }
            }

            if (double.TryParse(tbMaxHeightDown.Text, out val))
            {
                if (GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightDown != HeightToMeter(val))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightDown = HeightToMeter(val);
                    expChanged = true;
                }
            }
            else
            {
                if (!double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightDown))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxHeightDown = double.NaN;
                    expChanged = true;
                }
            }

            // Grades are stored exactly as entered, without any unit conversion.
            if (double.TryParse(tbMinGrade.Text, out val))
            {
                if (GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinGrade != val)
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinGrade = val;
                    expChanged = true;
                }
            }
            else
            {
                if (!double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinGrade))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMinGrade = double.NaN;
                    expChanged = true;
                }
            }

            if (double.TryParse(tbMaxGrade.Text, out val))
            {
                if (GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxGrade != val)
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxGrade = val;
                    expChanged = true;
                }
            }
            else
            {
                if (!double.IsNaN(GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxGrade))
                {
                    GARVATROModel.Instance.DataModel.CurrentCourseTree.FilterMaxGrade = double.NaN;
                    expChanged = true;
                }
            }

            if (expChanged)
            {
                this.tlvCourses.UpdateContent();
                this.lvTileCourseList.UpdateContent();
                updateWorldMarkers();
            }
        }

        /// <summary>
        /// Collapses every node of the tree, then refreshes the tree list and rebuilds the markers
        /// from the items still visible.
        /// </summary>
        private void btCollapse_Click(object sender, RoutedEventArgs e)
        {
            if (GARVATROModel.Instance.DataModel.CurrentCourseTree == null)
                return;
            GARVATROModel.Instance.DataModel.CurrentCourseTree.CollapseAll(null);
            tlvCourses.UpdateContent();
            updateWorldMarkers();
        }

        /// <summary>
        /// The selected item's Tag string is parsed as the studio gear set and saved in the
        /// configuration, which is one of the studio inputs of the warning check.
        /// </summary>
        private void cbStudioGearset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (internalChange)
                return;
            if (cbStudioGearset.SelectedItem != null && cbStudioGearset.SelectedItem is ComboBoxItem)
            {
                var gearset = Convert.ToInt32((cbStudioGearset.SelectedItem as ComboBoxItem).Tag as string);
                GARVATROModel.Instance.Configuration.StudioGearSet = gearset;
                UpdateCourseWarning();
            }
        }


        /// <summary>
        /// Each power or gear setting change can alter the warning, so the check is requested
        /// again; UpdateCourseWarning skips it when its cached inputs are unchanged.
        /// </summary>
        private void sbStudioPowerFactor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateCourseWarning();
        }
        private void cbGearset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateCourseWarning();
        }

        private void sbPowerFactorCross_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateCourseWarning();
        }

        private void sbPowerFactor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateCourseWarning();
        }

        /// <summary>
        /// The last queued tour check, kept so that a still pending one can be aborted when a newer
        /// one is queued.
        /// </summary>
        private DispatcherOperation checkTourOperation;

        /// <summary>
        /// Recomputes the selected course's warning through the training controller's tour check,
        /// queued on the dispatcher at Background priority so it runs after pending input and
        /// rendering work. Studio mode uses the first studio user and device with the configured
        /// gear set and power factor. Otherwise the current user and device are used with the
        /// user's gear set and power factor. A check is queued only when a cached input differs.
        /// </summary>
        private void UpdateCourseWarning()
        {
            if (GARVATROModel.Instance.DataModel.SelectedCourse != null)
            {
                var course = GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj;
                if (GARVATROModel.Instance.DataModel.StudioModus)
                {
                    // With no studio users, nothing is checked and the previous warning stays.
                    if (GARVATROModel.Instance.DataModel.StudioUsers.Count > 0)
                    {
                        var u = GARVATROModel.Instance.DataModel.StudioUsers[0].UserData;
                        var device = GARVATROModel.Instance.DataModel.StudioUsers[0].Device;
                        // In studio mode both cached power factors are compared with, and stored
                        // from, the single configured studio power factor.
                        if (course != null && u != null && device != null && (course.GUID != lastCourseID ||
                            lastUser != u.ID || lastPowerFactor != GARVATROModel.Instance.Configuration.StudioPowerFactor ||
                            lastCrossPowerFactor != GARVATROModel.Instance.Configuration.StudioPowerFactor ||
                            lastGearset != (GearSet)GARVATROModel.Instance.Configuration.StudioGearSet ||
                            lastDeviceHandle != device.Handle))
                        {
                            lastDeviceHandle = device.Handle;
                            lastCourseID = course.GUID;
                            lastUser = u.ID;
                            lastPowerFactor = GARVATROModel.Instance.Configuration.StudioPowerFactor;
                            lastCrossPowerFactor = GARVATROModel.Instance.Configuration.StudioPowerFactor;
                            lastGearset = (GearSet)GARVATROModel.Instance.Configuration.StudioGearSet;
                            // At most one pending check at a time; a newer change replaces a
                            // queued one. The queued lambda reads the configuration again
                            // when it runs, so it still uses the newest gear set and factor.
                            if (checkTourOperation != null && checkTourOperation.Status == DispatcherOperationStatus.Pending)
                                checkTourOperation.Abort();
                            checkTourOperation = this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                GARVATROModel.Instance.DataModel.SelectedCourseWarning = GARVATROModel.Instance.TrainingController.checkTour(course, device, u, (GearSet)GARVATROModel.Instance.Configuration.StudioGearSet, GARVATROModel.Instance.Configuration.StudioPowerFactor);
                            }), DispatcherPriority.Background);
                        }
                    }
                }
                else
                {
                    if (course != null && GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentDevice != null &&
                     (course.GUID != lastCourseID ||
                        lastUser != GARVATROModel.Instance.DataModel.CurrentUser.ID ||
                        lastPowerFactor != GARVATROModel.Instance.DataModel.CurrentUser.PowerFactor ||
                        lastCrossPowerFactor != GARVATROModel.Instance.DataModel.CurrentUser.PowerFactorCross ||
                        lastGearset != GARVATROModel.Instance.DataModel.CurrentUser.GearSet ||
                        lastDeviceHandle != GARVATROModel.Instance.DataModel.CurrentDevice.Handle ||
                        lastPowerLimit != GARVATROModel.Instance.DataModel.CurrentUser.LimitPower ||
                        lastPowerLimitCross != GARVATROModel.Instance.DataModel.CurrentUser.LimitPowerCross
                        ))
                        {
                            lastDeviceHandle = GARVATROModel.Instance.DataModel.CurrentDevice.Handle;
                            lastCourseID = course.GUID;
                            lastUser = GARVATROModel.Instance.DataModel.CurrentUser.ID;
                            lastPowerFactor = GARVATROModel.Instance.DataModel.CurrentUser.PowerFactor;
                            lastCrossPowerFactor = GARVATROModel.Instance.DataModel.CurrentUser.PowerFactorCross;
                            lastGearset = GARVATROModel.Instance.DataModel.CurrentUser.GearSet;
                            lastPowerLimit = GARVATROModel.Instance.DataModel.CurrentUser.LimitPower;
                            lastPowerLimitCross = GARVATROModel.Instance.DataModel.CurrentUser.LimitPowerCross;

                            // Cross ergometers use the cross power factor and other devices the
                            // normal one. The value is captured here, while the device and user
                            // are read again when the lambda runs.
                            int powerFactor = GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometer ? lastCrossPowerFactor : lastPowerFactor;

                            if (checkTourOperation != null && checkTourOperation.Status == DispatcherOperationStatus.Pending)
                                checkTourOperation.Abort();
                            checkTourOperation = this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                GARVATROModel.Instance.DataModel.SelectedCourseWarning = GARVATROModel.Instance.TrainingController.checkTour(course, GARVATROModel.Instance.DataModel.CurrentDevice, GARVATROModel.Instance.DataModel.CurrentUser, GARVATROModel.Instance.DataModel.CurrentUser.GearSet, powerFactor);
                            }), DispatcherPriority.Background);
                        }
                }
            }
        }

        /// <summary>
        /// Guards the tile and tree view buttons, separately from internalChange.
        /// </summary>
        bool internChange = false;
        /// <summary>
        /// Makes the two view buttons act as a pair: the sender stays checked and the other button
        /// is unchecked.
        /// </summary>
        private void btTileView_Checked(object sender, RoutedEventArgs e)
        {
            if (internChange)
                return;
            if(!IsLoaded)
                return;
            internChange = true;
            btTileView.IsChecked = sender == btTileView ? true : false;
            btTreeView.IsChecked = sender == btTileView ? false : true;
            internChange = false;

        }

        /// <summary>
        /// Asks the coaching data to use the previous slot: the flag is set, the IPN result is
        /// recomputed, and the course type is written back to itself. initForm clears the flag
        /// again.
        /// </summary>
        private void hlPreviousSlot_Click(object sender, RoutedEventArgs e)
        {
            if(!IsLoaded)
                return;
            CourseTree.LoadPreviousSlot = true;
            GARVATROModel.Instance.DataModel.updateIPNResult();
            GARVATROModel.Instance.DataModel.SelectedCourseType = GARVATROModel.Instance.DataModel.SelectedCourseType;
        }

        /// <summary>
        /// With no leg selected, the graph shows the whole course from 0 to its length in meters,
        /// or 0 without a course. A selected leg limits the graph to its own start and target
        /// distances.
        /// </summary>
        private void cbCourseLegs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(cbCourseLegs.SelectedItem == null)
            {
                courseGraph.StartPosition = 0;
                courseGraph.TargetPosition = GARVATROModel.Instance.DataModel.SelectedCourse != null && GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj != null ? GARVATROModel.Instance.DataModel.SelectedCourse.CourseObj.getLengthInMeter() : 0;
            }
            else if(cbCourseLegs.SelectedItem is CourseLeg leg)
            {
                courseGraph.StartPosition = leg.StartDistance;
                courseGraph.TargetPosition = leg.TargetDistance;
            }
        }
    }
}
