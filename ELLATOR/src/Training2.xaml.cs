/*
 * Runs the training screen. It arranges a user-status strip and two rows of panels (training
 * graph, course graph, status, ranking and the shared animation grid), routes panel keys and
 * controller buttons to the training controller and menu, and keeps the course graph and animation
 * in step with the controller's current course. InitView must run before saveView has any effect:
 * it loads the saved layout for the current user and view mode from DB, or builds a default one,
 * and decides which panels are active. Drag-and-drop then rearranges panels within a row or
 * between the two rows. Any drop that gets past the early checks calls saveView, which writes the
 * layout back under the same user id and view mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WMGeo;
using GARVATRO.DataModel;
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using GARVATRO.CourseManager;
using PELLERIX.Common;
using PELLERIX.CommonPCL;
using PropertyNotifyBase = PELLERIX.CommonPCL.PropertyNotifyBase;
using GARVATRO.Database;
using System.ComponentModel;
using System.Diagnostics;
using Infragistics.DragDrop;
using static GARVATRO.Database.Common;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO {
	/// <summary>
	/// Interaction logic for Training2.xaml
	/// </summary>
	public partial class Training2 : UserControl {
		#region Member
		/// <summary>
		/// Key mapper registered under "Training"; SetPanelActive and SetPanelInactive switch it on
		/// and off, and its button and controller events are wired in the constructor.
		/// </summary>
		private KeyMapperExecuter keyExec;
        private TrainingModel2 _trainingModel;
        /// <summary>
        /// Course last handled by TrainingController_PropertyChanged; it lets a repeated
        /// "CurrentCourse" notice for the same NoEnd course (or for null) skip reinitialising the
        /// graphs.
        /// </summary>
        private Course lastChangedCourse;
        /// <summary>
        /// True only while InitView runs, so model change notices raised by InitView's own flag
        /// updates can be told apart from other changes.
        /// </summary>
        private bool inInitView;
        /// <summary>
        /// Set once InitView has finished; saveView does nothing until then, so a layout is never
        /// persisted before one has been loaded or built.
        /// </summary>
        private bool initViewDone;
		#endregion

		#region Constructor
		public Training2() {
            // The model is created before InitializeComponent, so TrainingModel is already
            // non-null while the XAML loads.
            _trainingModel = new TrainingModel2();
            InitializeComponent();

			((PropertyNotifyBase)GARVATROModel.Instance.DataModel).PropertyChanged += new PropertyChangedEventHandler(DataModel_PropertyChanged);
			((PropertyNotifyBase)GARVATROModel.Instance.TrainingController).PropertyChanged += new PropertyChangedEventHandler(TrainingController_PropertyChanged);
            _trainingModel.PropertyChanged += new PropertyChangedEventHandler(_trainingModel_PropertyChanged);

            // The course graph shows the start and target markers but the user cannot drag them;
            // the positions are set from the training controller in
            // TrainingController_PropertyChanged.
            this.courseGraph.EditStartTargetPositions = false;
            this.courseGraph.ShowStartTargetPositions = true;
            // Marker moves on the course graph are forwarded to the animation's start and target
            // labels, so both views show the same points.
            courseGraph.StartPositionChanged += new CourseGraph2.PositionChangedHandler(courseGraph_StartPositionChanged);
            courseGraph.TargetPositionChanged += new CourseGraph2.PositionChangedHandler(courseGraph_TargetPositionChanged);

			keyExec = new KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper, "Training");
			keyExec.setSymbols(KeySymbols.NoSymbol, KeySymbols.NoSymbol, KeySymbols.ksMENU, KeySymbols.NoSymbol, false, false);
			keyExec.setControllerSymbols(KeySymbols.NoSymbol, KeySymbols.NoSymbol, KeySymbols.ksMENU, KeySymbols.NoSymbol, KeySymbols.NoSymbol);
			keyExec.ButtonDownPressed +=new GARVATRO.DataModel.ButtonPressEvent(keyExec_ButtonDownPressed);
			keyExec.ButtonMinusPressed +=new GARVATRO.DataModel.ButtonPressEvent(keyExec_ButtonMinusPressed);
			keyExec.ButtonPlusPressed +=new GARVATRO.DataModel.ButtonPressEvent(keyExec_ButtonPlusPressed);
			// Controller buttons arrive here as raw key codes and are mapped in
			// keyExec_OnControllerEvent onto the same handlers the panel buttons use.
			keyExec.OnControllerEvent += new DeviceControllerEvent(keyExec_OnControllerEvent);
			GARVATROModel.Instance.TrainingController.ShowMenuEvent+=new EventHandler(TrainingController_ShowMenuEvent);
            // OnMainAnimationDone is shared by all views, so the handler checks the sender before
            // acting.
            GARVATROModel.Instance.View.OnMainAnimationDone += new EventHandler(View_OnMainAnimationDone);
		}
        #endregion
        /// <summary>
        /// Hides the animation's position marker only when the finished main animation belongs to
        /// this control; notices for other views are ignored.
        /// </summary>
        private void View_OnMainAnimationDone(object sender, EventArgs e) {
            if (sender == this) {
                GARVATROModel.Instance.AnimationControl.HidePositionMarker();
            }
        }

		/// <summary>
		/// The training controller can ask for the menu; it opens only if
		/// PanelMenu.showTrainingMenu returns true, and the chosen action then runs at once.
		/// </summary>
		private void TrainingController_ShowMenuEvent(object sender, EventArgs e) {
			if (PanelMenu.showTrainingMenu()) {
					GARVATROModel.Instance.PanelMenuControl.executeAction();
			}
		}
		
		/**************************************************************************/
		/**************************************************************************/
		// keys

		private void keyExec_ButtonMinusPressed(bool press) {
			// Minus and plus are forwarded only while the view is in training, so these keys do
			// nothing on this panel otherwise.
			if (GARVATROModel.Instance.DataModel.ViewIsInTraining) {
				GARVATROModel.Instance.TrainingController.ButtonMinusPressed(press);
			}
		}

		private void keyExec_ButtonPlusPressed(bool press) {
			if (GARVATROModel.Instance.DataModel.ViewIsInTraining) {
				GARVATROModel.Instance.TrainingController.ButtonPlusPressed(press);
			}
		}

		private void keyExec_ButtonDownPressed(bool press) {
			// The menu opens on key release (press false), not on key down.
			if (!press) {
				if (PanelMenu.showTrainingMenu()) {
						GARVATROModel.Instance.PanelMenuControl.executeAction();
				}
			}
		}

		private void keyExec_OnControllerEvent(Int32 handle, ControllerKeys key, Int32 state) {
			// A non-zero state is a key down; releases (state 0) are ignored, so each controller
			// press fires its action once.
			if (state != 0) {
				// key down
				switch (key) {
					case ControllerKeys.ckLeftPanelLeft:
					case ControllerKeys.ckRightPanelLeft:
						// The left key of either panel calls the minus handler, and the right
						// key of either panel the plus handler. All of them pass press as false.
						keyExec_ButtonMinusPressed(false);
						break;
					case ControllerKeys.ckLeftPanelRight:
					case ControllerKeys.ckRightPanelRight:
						keyExec_ButtonPlusPressed(false);
						break;
					// Ok and Info open the training menu the same way the down key and the
					// controller's ShowMenuEvent do.
					case ControllerKeys.ckOk:
					case ControllerKeys.ckInfo:
						if (PanelMenu.showTrainingMenu()) {
							GARVATROModel.Instance.PanelMenuControl.executeAction();
						}
						break;
				}
			}
		}

		/// <summary>
		/// Activates this panel's key mapping and switches the remote menu to the training menu;
		/// SetPanelInactive undoes both.
		/// </summary>
		public void SetPanelActive() {
			keyExec.setActive();
			PanelMenu.setRemoteTrainingMenu();
		}

		public void SetPanelInactive() {
			keyExec.setInactive();
			PanelMenu.clearRemoteMenu();
		}

        private void courseGraph_TargetPositionChanged(Double distance, Point2D point) {
            GARVATROModel.Instance.AnimationControl.SetTargetLabelPosition(point);
        }

        private void courseGraph_StartPositionChanged(Double distance, Point2D point) {
            GARVATROModel.Instance.AnimationControl.SetStartLabelPosition(point);
        }

        private void _trainingModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (this.inInitView) {
                return;
            }
        }

        // Fullscreen
        public void inFullscreen(bool fs) {
            // Only records the fullscreen state on the model; moving the animation into or out of
            // a fullscreen host is handled elsewhere.
            _trainingModel.FullscreenActive = fs;
        }

        public TrainingModel2 TrainingModel {
            get {
                return _trainingModel;
            }
        }

        /// <summary>
        /// When the training is an animation, the shared animation control is put back into this
        /// control's grid before fullscreen is marked off and the remote training menu is restored.
        /// </summary>
        public void returnFromFullscreen() {
            if (GARVATROModel.Instance.TrainingController.IsAnimation) {
                GARVATROModel.Instance.AnimationControl.ParentGrid = this.gridAnimation;
            }
            inFullscreen(false);
            PanelMenu.setRemoteTrainingMenu();
        }

		private void TrainingController_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// The graphs are reinitialised when the course reference changes, or when the current
			// course is non-null and not NoEnd. A NoEnd course that is announced again, or null
			// announced twice, is skipped.
			if (e.PropertyName == "CurrentCourse") {
                if (GARVATROModel.Instance.TrainingController.CurrentCourse != this.lastChangedCourse || (GARVATROModel.Instance.TrainingController.CurrentCourse != null && !GARVATROModel.Instance.TrainingController.CurrentCourse.NoEnd)) {
                    this.lastChangedCourse = GARVATROModel.Instance.TrainingController.CurrentCourse;
                    trainingGraph.initForm();
                    GARVATROModel.Instance.AnimationControl.CourseChanged(GARVATROModel.Instance.TrainingController.CurrentCourse);
                    if (this.lastChangedCourse != null) {
                        // Time-based courses keep start and target in step-length units. The
                        // target defaults to getLengthFromStepLength, and controller positions
                        // above -1.0 override the defaults; -1.0 or less keeps them.
                        if (this.lastChangedCourse.IsTimeBased) {
                            this.courseGraph.StartPosition = 0.0;
                            this.courseGraph.TargetPosition = GARVATROModel.Instance.TrainingController.CurrentCourse.getLengthFromStepLength();
                            if (GARVATROModel.Instance.TrainingController.CourseStartPosition > -1.0) {
                                this.courseGraph.StartPosition = GARVATROModel.Instance.TrainingController.CourseStartPosition;
                            }
                            if (GARVATROModel.Instance.TrainingController.CourseTargetPosition > -1.0) {
                                this.courseGraph.TargetPosition = GARVATROModel.Instance.TrainingController.CourseTargetPosition;
                            }
                        } else {
                            // Distance courses default to 0 through getLengthInMeter. An override
                            // is multiplied by 1000 for the graph, for example 2.5 becomes 2500,
                            // while getPointFromDistance gets the unscaled value to place the
                            // animation label.
                            this.courseGraph.StartPosition = 0;
                            this.courseGraph.TargetPosition = GARVATROModel.Instance.TrainingController.CurrentCourse.getLengthInMeter();
                            if (GARVATROModel.Instance.TrainingController.CourseStartPosition > -1.0) {
                                this.courseGraph.StartPosition = GARVATROModel.Instance.TrainingController.CourseStartPosition * 1000.0;
                                Point2D? p = CourseGraph.getPointFromDistance(GARVATROModel.Instance.TrainingController.CurrentCourse, GARVATROModel.Instance.TrainingController.CourseStartPosition);
                                // No label is moved when the distance does not resolve to a point
                                // on the course.
                                if (p.HasValue) {
                                    GARVATROModel.Instance.AnimationControl.SetStartLabelPosition(p.Value);
                                }
                            }
                            if (GARVATROModel.Instance.TrainingController.CourseTargetPosition > -1.0) {
                                this.courseGraph.TargetPosition = GARVATROModel.Instance.TrainingController.CourseTargetPosition * 1000.0;
                                Point2D? p = CourseGraph.getPointFromDistance(GARVATROModel.Instance.TrainingController.CurrentCourse, GARVATROModel.Instance.TrainingController.CourseTargetPosition);
                                if (p.HasValue) {
                                    GARVATROModel.Instance.AnimationControl.SetTargetLabelPosition(p.Value);
                                }
                            }
                        }
                    }
                }
			}
		}

        /// <summary>
        /// Passes the application-close notice on to the two graph controls this view owns.
        /// </summary>
        public void appClosed() {
            this.courseGraph.AppClosed();
            this.trainingGraph.AppClosed();
        }

        /// <summary>
        /// Maps a stored element type to the control it stands for. All four animation types share
        /// gridAnimation, and any other type gives null, which InitView skips.
        /// </summary>
        private UIElement ElementTypeToElement(ElementType t) {
            switch (t) {
                case ElementType.TrainingGraph: return this.trainingGraph;
                case ElementType.CourseGraph: return this.courseGraph;
                case ElementType.TrainingStatus: return this.trainingStatus;
                case ElementType.RaceRanking: return this.raceRanking;
                case ElementType.TrainingUserStatus: return this.userStatus;
                case ElementType.Animation: return this.gridAnimation;
                case ElementType.AnimationPosition: return this.gridAnimation;
                case ElementType.AnimationLink: return this.gridAnimation;
                case ElementType.AnimationMap: return this.gridAnimation;
            }
            return null;
        }

        /// <summary>
        /// Reverse of ElementTypeToElement, used by saveView. Any of the graph variants maps to the
        /// same type, and the animation grid or either map control maps to Animation only, so a
        /// saved layout never holds the other animation types. Anything else becomes Unknown.
        /// </summary>
        private ElementType ElementToElementType(UIElement e) {
            if (e is TrainingGraph2 || e is VirtualTrainingGraph || e is TrainingGraph) {
                return ElementType.TrainingGraph;
            }
            if (e is CourseGraph2 || e is VirtualCourseGraph || e is CourseGraph) {
                return ElementType.CourseGraph;
            }
            if (e is TrainingStatus) {
                return ElementType.TrainingStatus;
            }
            if (e is RaceRanking2) {
                return ElementType.RaceRanking;
            }
            if (e is TrainingUserStatus) {
                return ElementType.TrainingUserStatus;
            }
            if (e == this.gridAnimation || e is PELLERIX.Maps.Map || e is BingViewWPF.VEMap2) {
                return ElementType.Animation;
            }
            return ElementType.Unknown;
        }
        
        /// <summary>
        /// Writes the configured visibility for one element type into the model; types with no
        /// case, such as Unknown, are ignored.
        /// </summary>
        private void setVisibility(ElementType t, bool v) {
            switch (t) {
                case ElementType.TrainingGraph: _trainingModel.TrainingGraphVisibleByConfig = v; break;
                case ElementType.CourseGraph: _trainingModel.CourseGraphVisibleByConfig = v; break;
                case ElementType.TrainingStatus: _trainingModel.TrainingStatusVisibleByConfig = v; break;
                case ElementType.RaceRanking: _trainingModel.RaceRankingVisibleByConfig = v; break;
                case ElementType.TrainingUserStatus: _trainingModel.TrainingUserStatusVisibleByConfig = v; break;
                case ElementType.Animation: 
                    _trainingModel.AnimationVisibleByConfig = v; 
                    break;
            }
        }

        /// <summary>
        /// Reads back what setVisibility stored, matched by control class rather than element type,
        /// so it agrees with ElementToElementType. Unmatched controls report false.
        /// </summary>
        private bool getVisibility(UIElement t) {
            if (t is TrainingGraph2 || t is VirtualTrainingGraph || t is TrainingGraph) {
                return _trainingModel.TrainingGraphVisibleByConfig;
            }
            if (t is CourseGraph2 || t is VirtualCourseGraph || t is CourseGraph) {
                return _trainingModel.CourseGraphVisibleByConfig;
            }
            if (t is TrainingStatus) {
                return _trainingModel.TrainingStatusVisibleByConfig;
            }
            if (t is RaceRanking2) {
                return _trainingModel.RaceRankingVisibleByConfig;
            }
            if (t is TrainingUserStatus) {
                return _trainingModel.TrainingUserStatusVisibleByConfig;
            }
            if ((t == this.gridAnimation || t is PELLERIX.Maps.Map || t is BingViewWPF.VEMap2) && _trainingModel.AnimationVisibleByConfig) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The shared animation control is moved into this grid and reset for training: input and
        /// route-point selection off, camera, user and compass shown, device text hidden. This
        /// happens before the layout is rebuilt.
        /// </summary>
        public void InitView(bool defaultView) {
            this.raceRanking.InitView();
            this.raceRanking.clearMarkers();
            GARVATROModel.Instance.FullScreenWindow.reinitMarkers();
            GARVATROModel.Instance.AnimationControl.ParentGrid = this.gridAnimation;
            GARVATROModel.Instance.AnimationControl.EnableInput = false;
            GARVATROModel.Instance.AnimationControl.EnableRoutePointSelection = false;
            GARVATROModel.Instance.AnimationControl.CurrentCameraVisibility = Visibility.Visible;
            GARVATROModel.Instance.AnimationControl.CurrentUserVisibility = Visibility.Visible;
            GARVATROModel.Instance.AnimationControl.compass.Visibility = Visibility.Visible;
            GARVATROModel.Instance.AnimationControl.DeviceTextVisibility = Visibility.Collapsed;
            GARVATROModel.Instance.AnimationControl.HidePositionMarker();
            // Set from here to the end of the method so model change notices caused by the flag
            // updates below are recognised as coming from InitView.
            this.inInitView = true;
			this.userStatus.loadValueOrder();
			List<UserView> l = null;
            // -1 is the user id in studio mode or when no user is logged in, so those cases share
            // one stored layout; saveView uses the same rule.
            int userId = -1;
            if (!GARVATROModel.Instance.DataModel.StudioModus) {
                if (GARVATROModel.Instance.DataModel.CurrentUser != null) {
                    userId = GARVATROModel.Instance.DataModel.CurrentUser.ID;
                }
            }
            // Defaults before the course is checked: race ranking and animation off, training
            // status and graph on.
            _trainingModel.RaceRankingActive = false; _trainingModel.AnimationActive = false; _trainingModel.TrainingStatusActive = true; _trainingModel.TrainingGraphActive = true;

            // forest mode and no map -> deactivate animation and raceRanking
            bool isBingLicenseValid = GARVATROModel.Instance.DataModel.IsBingLicenseValid;
            bool hasNoMap = false;
            bool hasRLV = false;
            if (GARVATROModel.Instance.TrainingController.CurrentCourse != null) {
                hasNoMap = GARVATROModel.Instance.TrainingController.CurrentCourse.NoMap;
                hasRLV = GARVATROModel.Instance.TrainingController.CurrentCourse.HasRLV && GARVATROModel.Instance.AnimationControl.VideoControl.HasVideo;
            }

            if (GARVATROModel.Instance.TrainingController.CurrentCourse != null) {
                if (GARVATROModel.Instance.TrainingController.CurrentCourse.CourseType == CourseTypes.ctHeightProfile
                    || GARVATROModel.Instance.TrainingController.CurrentCourse.CourseType == CourseTypes.ctHeightProfile2
                    || GARVATROModel.Instance.TrainingController.CurrentCourse.CourseType == CourseTypes.ctRouteNetwork) {
                    // Animation is on if maps are usable (Bing license valid, course not NoMap, 2D
                    // or 3D enabled) or if hasRLV is true. For example, an invalid license with
                    // hasRLV true still gives true.
                    _trainingModel.AnimationActive = (isBingLicenseValid && !hasNoMap && (GARVATRO.DataModel.Config.Instance.EnableBingMaps3D || GARVATRO.DataModel.Config.Instance.EnableBingMaps2D)) || hasRLV;
					_trainingModel.RaceRankingActive = GARVATROModel.Instance.DataModel.OnlineModus || GARVATROModel.Instance.DataModel.StudioModus;
                    // Height-profile, height-profile-2 and route-network courses read the
                    // VirtualTraining layout; every other course, or no course, reads the Training
                    // layout, matching saveView.
                    l = DB.Instance.getUserView(userId, ViewMode.VirtualTraining);
                }
                else {
                    l = DB.Instance.getUserView(userId, ViewMode.Training);
                }
            } else {
                l = DB.Instance.getUserView(userId, ViewMode.Training);
            }
            // Studio mode turns off the training status and graph whatever the course type.
            if (GARVATROModel.Instance.DataModel.StudioModus) {
                _trainingModel.TrainingStatusActive = false;
                _trainingModel.TrainingGraphActive = false;
            }

            // A saved layout is applied only if one exists and defaultView is false; otherwise the
            // default layout below is built.
            if (l.Count > 0 && !defaultView) {
                foreach (UserView t in l) {
                    // The user-status strip is placed first, at index LineNum of rowsPanel; only
                    // the first such entry is used.
                    if (t.ElementType == ElementType.TrainingUserStatus) {
                        this.rowsPanel.Children.Remove(this.userStatus);
                        this.rowsPanel.Children.Insert(t.LineNum, this.userStatus);
                        setVisibility(t.ElementType, t.Visible);
                        break;
                    }
                }
                // Every other element is first taken out of both rows and then added to row1Panel
                // when LineNum is 1, or to row3Panel for any other value, so the order of entries
                // sets the column order.
                foreach (UserView t in l) {
                    if (t.ElementType != ElementType.TrainingUserStatus) {
                        UIElement el = ElementTypeToElement(t.ElementType);
                        if (el != null) {
                            if (this.row1Panel.Children.Contains(el)) {
                                this.row1Panel.Children.Remove(el);
                            }
                            if (this.row3Panel.Children.Contains(el)) {
                                this.row3Panel.Children.Remove(el);
                            }
                            if (t.LineNum == 1) {
                                this.row1Panel.Children.Add(el);
                                // Column weight applies only to stretchable elements. The row
                                // weight is set by every entry in that row, so the last entry's
                                // LineHeight wins.
                                if (!FillStretchPanel.GetHasFixedSize(el)) {
                                    FillStretchPanel.SetWeight(el, t.ColWidth);
                                }
                                FillStretchPanel.SetWeight(this.row1Panel, t.LineHeight);
                            }
                            else {
                                this.row3Panel.Children.Add(el);
                                if (!FillStretchPanel.GetHasFixedSize(el)) {
                                    FillStretchPanel.SetWeight(el, t.ColWidth);
                                }
                                FillStretchPanel.SetWeight(this.row3Panel, t.LineHeight);
                            }
                            setVisibility(t.ElementType, t.Visible);
                        }
                    }
                }
            }
            else {
                // Default layout: user status at index 1 of rowsPanel; race ranking, course graph
                // and animation in the first row; training graph and status in the third. Both
                // rows get weight 50 and every element is marked visible.
                this.rowsPanel.Children.Remove(this.userStatus);
                this.rowsPanel.Children.Insert(1, this.userStatus);
                this.row1Panel.Children.Clear();
                this.row3Panel.Children.Clear();
                this.row1Panel.Children.Add(this.raceRanking);
                this.row1Panel.Children.Add(this.courseGraph);
                this.row1Panel.Children.Add(this.gridAnimation);
                this.row3Panel.Children.Add(this.trainingGraph);
                this.row3Panel.Children.Add(this.trainingStatus);
                FillStretchPanel.SetWeight(this.row1Panel, 50.0);
                FillStretchPanel.SetWeight(this.row3Panel, 50.0);
                FillStretchPanel.SetWeight(this.courseGraph, 30.0);
                FillStretchPanel.SetWeight(this.gridAnimation, 30.0);
                FillStretchPanel.SetWeight(this.trainingGraph, 30.0);
                _trainingModel.AnimationVisibleByConfig = true; _trainingModel.CourseGraphVisibleByConfig = true; _trainingModel.RaceRankingVisibleByConfig = true; _trainingModel.TrainingGraphVisibleByConfig = true; _trainingModel.TrainingStatusVisibleByConfig = true; _trainingModel.TrainingUserStatusVisibleByConfig = true;
            }
            this.inInitView = false;
            this.initViewDone = true;
        }
        
        /// <summary>
        /// Skipped while fullscreen is active and before the first InitView, so a temporary or
        /// unloaded arrangement is never stored.
        /// </summary>
        public void saveView() {
            if (GARVATROModel.Instance.View.IsFullscreenActive || !this.initViewDone) {
                return;
            }
            try {
                List<UserView> l = new List<UserView>();                
                // The user-status entry records its index in rowsPanel, which InitView reads back
                // as LineNum to reinsert it there.
                l.Add(new UserView(ElementType.TrainingUserStatus, 0, this.rowsPanel.Children.IndexOf(this.userStatus), 0, 0, _trainingModel.TrainingUserStatusVisibleByConfig, 1.0));
                for (int i = 0; i < this.row1Panel.Children.Count; i++) {
                    UIElement r = this.row1Panel.Children[i];
                    // Row elements record the row number (1 or 3), their column index, the row and
                    // element weights and their configured visibility, in the order InitView needs
                    // to rebuild them.
                    l.Add(new UserView(this.ElementToElementType(r), FillStretchPanel.GetWeight(this.row1Panel), 1, i, FillStretchPanel.GetWeight(r) ,this.getVisibility(r), 1.0));
                }
                for (int i = 0; i < this.row3Panel.Children.Count; i++) {
                    UIElement r = this.row3Panel.Children[i];
                    l.Add(new UserView(this.ElementToElementType(r), FillStretchPanel.GetWeight(this.row3Panel), 3, i, FillStretchPanel.GetWeight(r) , this.getVisibility(r), 1.0));
                }
                Int32 userId = -1;
                if (!GARVATROModel.Instance.DataModel.StudioModus) {
                    if (GARVATROModel.Instance.DataModel.CurrentUser != null) {
                        userId = GARVATROModel.Instance.DataModel.CurrentUser.ID;
                    }
                }
                // The view mode is chosen by the same course-type rule as in InitView, so the
                // layout is saved under the same key it is loaded from.
                if (GARVATROModel.Instance.TrainingController.CurrentCourse != null) {
                    if (GARVATROModel.Instance.TrainingController.CurrentCourse.CourseType == CourseTypes.ctHeightProfile
                        || GARVATROModel.Instance.TrainingController.CurrentCourse.CourseType == CourseTypes.ctHeightProfile2
                        || GARVATROModel.Instance.TrainingController.CurrentCourse.CourseType == CourseTypes.ctRouteNetwork) {
                        GARVATRO.Database.DB.Instance.setUserView(userId, GARVATRO.Database.Common.ViewMode.VirtualTraining, l);
                    } else {
                        GARVATRO.Database.DB.Instance.setUserView(userId, GARVATRO.Database.Common.ViewMode.Training, l);
                    }
                } else {
                    GARVATRO.Database.DB.Instance.setUserView(userId, GARVATRO.Database.Common.ViewMode.Training, l);
                }
            }
            catch (Exception e) {
                // Any failure while building or storing the layout is only traced; the drop or
                // caller carries on.
                Trace.WriteLine("Training::saveView: " + e.Message + "\r\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Passes user position updates to the animation, but only while the training runs as an
        /// animation.
        /// </summary>
        private void DataModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "UserPositions") {
                if (GARVATROModel.Instance.TrainingController.IsAnimation) {
                    GARVATROModel.Instance.AnimationControl.UserPositionsChanged();
                }
            }
        }

        /// <summary>
        /// Drops refused by DragOver, drops onto the dragged element itself and drops onto the
        /// user-status strip change nothing and are not saved.
        /// </summary>
        private void DragSource_Drop(object sender, Infragistics.DragDrop.DropEventArgs e) {
            if (e.OperationType == OperationType.DropNotAllowed) {
                return;
            }
            UIElement item = e.DragSource;
            UIElement target = e.DropTarget;
            if (item == target || target == this.userStatus) {
                return;
            }

            // The user-status strip only moves between positions in rowsPanel. At index 0 a drop
            // on a row1 element moves it to 1, and at index 1 it moves to 0. Over a row3 element,
            // index 2 moves to 1; any other index is removed and then appended.
            if (item == this.userStatus) {
                Int32 index = this.rowsPanel.Children.IndexOf(this.userStatus);
                this.rowsPanel.Children.Remove(this.userStatus);
                if (this.row1Panel.Children.Contains(target)) {
                    this.rowsPanel.Children.Insert(index == 0 ? 1 : 0, this.userStatus);
                } else if (this.row3Panel.Children.Contains(target)) {
                    if (index == 2) {
                        this.rowsPanel.Children.Insert(1, this.userStatus);
                    } else {
                        this.rowsPanel.Children.Add(this.userStatus);
                    }
                }
                saveView();
                return;
            }

            // Fixed-size elements can always move: across rows they are inserted before the
            // target, and within a row they take the target's place.
            Boolean isFixedSize = FillStretchPanel.GetHasFixedSize(item);
            if (isFixedSize) {
                if (this.row1Panel.Children.Contains(item) && this.row3Panel.Children.Contains(target)) {
                    this.row1Panel.Children.Remove(item);
                    this.row3Panel.Children.Insert(this.row3Panel.Children.IndexOf(target), item);
                } else if (this.row3Panel.Children.Contains(item) && this.row1Panel.Children.Contains(target)) {
                    this.row3Panel.Children.Remove(item);
                    this.row1Panel.Children.Insert(this.row1Panel.Children.IndexOf(target), item);
                } else if (this.row1Panel.Children.Contains(item)) {
                    // Same-row move. If the item was before the target it goes after the target,
                    // otherwise before it. With [A,B,C], dragging A onto C removes A to give [B,C]
                    // and inserts at 2, giving [B,C,A]; dragging C onto A gives [C,A,B].
                    Int32 itemIndex = this.row1Panel.Children.IndexOf(item);
                    Int32 targetIndex = this.row1Panel.Children.IndexOf(target);
                    this.row1Panel.Children.Remove(item);
                    if (itemIndex < targetIndex) {
                        this.row1Panel.Children.Insert(this.row1Panel.Children.IndexOf(target)+1, item);
                    } else {
                        this.row1Panel.Children.Insert(this.row1Panel.Children.IndexOf(target), item);
                    }
                } else if (this.row3Panel.Children.Contains(item)) {
                    Int32 itemIndex = this.row3Panel.Children.IndexOf(item);
                    Int32 targetIndex = this.row3Panel.Children.IndexOf(target);
                    this.row3Panel.Children.Remove(item);
                    if (itemIndex < targetIndex) {
                        this.row3Panel.Children.Insert(this.row3Panel.Children.IndexOf(target) + 1, item);
                    } else {
                        this.row3Panel.Children.Insert(this.row3Panel.Children.IndexOf(target), item);
                    }
                }
            }
            else {
                // For a stretchable item, can stays true only if no other visible stretchable
                // element is in the item's row.
                Boolean can = true;
                if (this.row1Panel.Children.Contains(item)) {
                    foreach (UIElement i in this.row1Panel.Children) {
                        if (i == item) {
                            continue;
                        }
                        if (!FillStretchPanel.GetHasFixedSize(i) && i.Visibility == Visibility.Visible) {
                            can = false;
                            break;
                        }
                    }
                }
                else if (this.row3Panel.Children.Contains(item)) {
                    foreach (UIElement i in this.row3Panel.Children) {
                        if (i == item) {
                            continue;
                        }
                        if (!FillStretchPanel.GetHasFixedSize(i) && i.Visibility == Visibility.Visible) {
                            can = false;
                            break;
                        }
                    }
                }
                // When can is true and the target is stretchable, the two swap places, so the row
                // the item leaves gets a stretchable element back. A fixed-size target leaves the
                // layout as it was. When can is false, the item just moves before the target.
                if (this.row1Panel.Children.Contains(item) && this.row3Panel.Children.Contains(target)) {
                    if (can) {
                        // tausche in fixed + und in not fixed +
                        if (!FillStretchPanel.GetHasFixedSize(target)) {
                            Int32 targetIndex = this.row3Panel.Children.IndexOf(target);
                            Int32 itemIndex = this.row1Panel.Children.IndexOf(item);
                            this.row1Panel.Children.Remove(item);
                            this.row3Panel.Children.Remove(target);
                            this.row1Panel.Children.Insert(itemIndex, target);
                            this.row3Panel.Children.Insert(targetIndex, item);
                        }
                    }
                    else {
                        this.row1Panel.Children.Remove(item);
                        this.row3Panel.Children.Insert(this.row3Panel.Children.IndexOf(target), item);
                    }
                }
                else if (this.row3Panel.Children.Contains(item) && this.row1Panel.Children.Contains(target)) {
                    if (can) {
                        // tausche in fixed + und in not fixed +
                        if (!FillStretchPanel.GetHasFixedSize(target)) {
                            Int32 targetIndex = this.row1Panel.Children.IndexOf(target);
                            Int32 itemIndex = this.row3Panel.Children.IndexOf(item);
                            this.row3Panel.Children.Remove(item);
                            this.row1Panel.Children.Remove(target);
                            this.row3Panel.Children.Insert(itemIndex, target);
                            this.row1Panel.Children.Insert(targetIndex, item);
                        }
                    }
                    else {
                        this.row3Panel.Children.Remove(item);
                        this.row1Panel.Children.Insert(this.row1Panel.Children.IndexOf(target), item);
                    }
                }
                else if (this.row1Panel.Children.Contains(item)) {
                    Int32 itemIndex = this.row1Panel.Children.IndexOf(item);
                    Int32 targetIndex = this.row1Panel.Children.IndexOf(target);
                    this.row1Panel.Children.Remove(item);
                    if (itemIndex < targetIndex) {
                        this.row1Panel.Children.Insert(this.row1Panel.Children.IndexOf(target) + 1, item);
                    } else {
                        this.row1Panel.Children.Insert(this.row1Panel.Children.IndexOf(target), item);
                    }
                }
                else if (this.row3Panel.Children.Contains(item)) {
                    Int32 itemIndex = this.row3Panel.Children.IndexOf(item);
                    Int32 targetIndex = this.row3Panel.Children.IndexOf(target);
                    this.row3Panel.Children.Remove(item);
                    if (itemIndex < targetIndex) {
                        this.row3Panel.Children.Insert(this.row3Panel.Children.IndexOf(target) + 1, item);
                    } else {
                        this.row3Panel.Children.Insert(this.row3Panel.Children.IndexOf(target), item);
                    }
                }
            }
            // Every drop that reaches this point is saved, whether or not the layout changed.
            saveView();
        }

        /// <summary>
        /// Decides the cursor feedback during a drag and mirrors the cases in DragSource_Drop, so
        /// drops marked not allowed never reach the layout code.
        /// </summary>
        private void DragSource_DragOver(object sender, DragDropMoveEventArgs e) {
            UIElement item = e.DragSource;
            UIElement target = e.DropTarget;
            if (target == this.userStatus || item == target) {
                e.OperationType = OperationType.DropNotAllowed;
                return;
            }
            else {
                e.OperationType = OperationType.Move;
            }

            // The user-status strip may be dropped on any row element other than itself.
            if (item == this.userStatus) {
                return;
            }

            Boolean isFixedSize = FillStretchPanel.GetHasFixedSize(item);
            // Only a stretchable item dragged to the other row can be refused. It is refused when
            // no other visible stretchable element is left in its row and the target is
            // fixed-size, because such a drop would have nothing to swap with. Same-row drags set
            // can to false and stay allowed.
            if (!isFixedSize) {
                Boolean can = true;
                if (this.row1Panel.Children.Contains(item) && this.row3Panel.Children.Contains(target)) {
                    foreach (UIElement i in this.row1Panel.Children) {
                        if (i == item) {
                            continue;
                        }
                        if (!FillStretchPanel.GetHasFixedSize(i) && i.Visibility == Visibility.Visible) {
                            can = false;
                        }
                    }
                }
                else if (this.row3Panel.Children.Contains(item) && this.row1Panel.Children.Contains(target)) {
                    foreach (UIElement i in this.row3Panel.Children) {
                        if (i == item) {
                            continue;
                        }
                        if (!FillStretchPanel.GetHasFixedSize(i) && i.Visibility == Visibility.Visible) {
                            can = false;
                        }
                    }
                }
                else {
                    can = false;
                }
                if (can) {
                    if (FillStretchPanel.GetHasFixedSize(target)) {
                        e.OperationType = OperationType.DropNotAllowed;
                    }
                }
            }
        }

        private void DragSource_DragCancel(object sender, DragDropEventArgs e) {
		}

		/// <summary>
		/// Layout cannot be rearranged while a training is running; the drag is cancelled before it
		/// starts.
		/// </summary>
		private void DragSource_DragStart(object sender, Infragistics.DragDrop.DragDropStartEventArgs e) {
			if (GARVATRODataModel.Instance.TrainingValues.InTraining) {
				e.Cancel = true;
			}
		}
	}
}
