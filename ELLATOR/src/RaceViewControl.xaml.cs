/*
 * Displays one race: a results grid of race members, a list of race announcements, a course graph,
 * and the shared map from the animation control placed inside this control's grid. initRace is the
 * entry point. It records where to return to, configures the shared animation control, requests
 * members and announcements, and takes the course either from the course manager or by asking the
 * services to load it. Results come back as PropertyChanged notifications on the services object,
 * and the handler applies them only while this control is the current online view. Grid column
 * customizations are loaded at construction and saved at application shutdown under the table name
 * "RaceViewControl".
 */
using Infragistics.Windows.DataPresenter.Events;
using GARVATRO.CourseManager;
using GARVATRO.DataModel;
using EvvoVan.Race;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PELLERIX.Common;
using PELLERIX.CommonPCL;
using PELLERIX.Controls;
using PELLERIX.Maps;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO {
    /// <summary>
    /// Interaktionslogik für RaceViewControl.xaml
    /// </summary>
    public partial class RaceViewControl : System.Windows.Controls.UserControl {
        /// <summary>
        /// View to return to on Back, or when the race disappears from the group races; initRace
        /// sets it, and null falls back to the group list.
        /// </summary>
        private UserControl prevControl = null;
        /// <summary>
        /// Course drawn on the map and the graph. initRace resets it, then fills it either from the
        /// course manager or later from the LoadedCourse notification.
        /// </summary>
        Course _course = null;
        /// <summary>
        /// Backing list for lbAnnouncements, bound to this same instance on Loaded. A plain List
        /// raises no change events, so updates clear and refill it and then call Items.Refresh.
        /// </summary>
        List<UserObjectView> _announcements = new List<UserObjectView>();
        /// <summary>
        /// Set by initRace and when the map finishes loading, and cleared on the next render.
        /// </summary>
        bool needFirstRefresh = true;
        /// <summary>
        /// Subscribes to the model singletons for shutdown, service data and map loading, and
        /// restores column customizations before any data arrives.
        /// </summary>
        public RaceViewControl() {
            InitializeComponent();
            LoadColumnWidths();
            GARVATROModel.Instance.OnShutDown += Instance_OnShutDown;

            GARVATROModel.Instance.DataModel.Services.PropertyChanged += Services_PropertyChanged;

            Loaded += RaceViewControl_Loaded;
            GARVATROModel.Instance.AnimationControl.DoneLoading += AnimationControl_DoneLoading;
        }

        void Instance_OnShutDown(object sender, EventArgs e) {
            SaveColumnWidths();
        }

        private void LoadColumnWidths() {
            try {
                // A null result means no layout was saved, and the grid keeps its default columns.
                // Exceptions are only traced, so a bad stored layout cannot stop the control from
                // being created.
                GARVATRO.DataModel.TableConfig? tc = GARVATRO.DataModel.Config.Instance.GetTableConfig("RaceViewControl");
                if (tc.HasValue) {
                    lvHiScore.LoadCustomizations(tc.Value.Customization, Infragistics.Windows.DataPresenter.CustomizationType.None);
                }
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("RaceViewControl::loadColumnWidths: " + e.Message);
            }

        }

        private void SaveColumnWidths() {
            try {
                GARVATRO.DataModel.TableConfig tc = new GARVATRO.DataModel.TableConfig();
                tc.TableName = "RaceViewControl";
                // Stored under the same table name that LoadColumnWidths reads, so the next start
                // restores this layout.
                tc.Customization = lvHiScore.SaveCustomizations(false);
                GARVATRO.DataModel.Config.Instance.SetTableConfig(tc);
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("RaceViewControl::loadColumnWidths: " + e.Message);
            }
        }

        protected override void OnRender(DrawingContext drawingContext) {
            base.OnRender(drawingContext);
            if (needFirstRefresh) {
                needFirstRefresh = false;

            }
        }

        /// <summary>
        /// Only acts while this control is displayed. Once loading is done it switches to the 2D
        /// map if one exists, matching the choice initRace makes for a finished load.
        /// </summary>
        void AnimationControl_DoneLoading(object sender, EventArgs e) {
            if (GARVATROModel.Instance.OnlineView.CurrentView == this) {
                if (GARVATROModel.Instance.AnimationControl.Map2D != null) {
                    GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map2D;
                }
                needFirstRefresh = true;
            }
        }

        void RaceViewControl_Loaded(object sender, RoutedEventArgs e) {
            lbAnnouncements.ItemsSource = _announcements;
        }

        void Services_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Notifications that arrive while another view is current are not applied here.
            if (GARVATROModel.Instance.OnlineView.CurrentView != this)
                return;
            if (e.PropertyName == "RaceMembers") {
                // Clearing DataSource first makes the grid rebuild its records even if RaceMembers
                // holds the same collection object as before.
                lvHiScore.DataSource = null;
                lvHiScore.DataSource = GARVATROModel.Instance.DataModel.Services.RaceMembers;
            }
            if (e.PropertyName == "LoadedCourse") {
                _course = GARVATROModel.Instance.DataModel.Services.LoadedCourse;
                if (_course != null) {
                    // Route-network courses take their start and end points from the current race
                    // and compute the route before the course is handed to the map, the same steps
                    // initRace runs for a cached course.
                    if (_course.CourseType == CourseTypes.ctRouteNetwork) {
                        RaceObject ro = GARVATROModel.Instance.OnlineView.CurrentRaceObject;
                        if (ro != null) {
                            _course.StartPointID = ro.RouteStartPointID;
                            _course.EndPointID = ro.RouteEndPointID;
                            _course.calculateRoute(_course.StartPointID, _course.EndPointID);
                        }
                    }
                    GARVATROModel.Instance.AnimationControl.CourseChanged(_course);
                    GARVATROModel.Instance.AnimationControl.showPath2D(_course.getBox2DGeo(), _course.getMaxHeight());
                }
                // Runs even when the loaded course is null, which passes null on to the course
                // graph.
                initGraphs();
            }
            if (e.PropertyName == "RaceAnnouncements") {
                _announcements.Clear();
                foreach (UserObject uo in GARVATROModel.Instance.DataModel.Services.RaceAnnouncements) {
                    _announcements.Add(new UserObjectView(uo));
                }
                lbAnnouncements.Items.Refresh();
            }
            if (e.PropertyName == "GroupRaces") {
                // Looks for the currently selected race among the refreshed group races by ID. A
                // match replaces the current race object with the fresh instance and reruns
                // initRace with the same prevControl, so the back target is kept. With no match,
                // the selection is cleared and the view leaves this control.
                bool found = false;
                RaceObject selected = GARVATROModel.Instance.OnlineView.CurrentRaceObject;
                foreach (RaceObject ro in GARVATROModel.Instance.DataModel.Services.GroupRaces) {
                    if (ro.ID == selected.ID) {
                        found = true;
                        GARVATROModel.Instance.OnlineView.CurrentRaceObject = ro;
                        initRace(prevControl);
                        break;
                    }
                }
                if (!found) {
                    GARVATROModel.Instance.OnlineView.CurrentRaceObject = null;
                    GARVATROModel.Instance.OnlineView.CurrentView = prevControl ?? GARVATROModel.Instance.OnlineView.GroupListControl;
                }
            }
        }

        private void btBack_Click(object sender, RoutedEventArgs e) {
            // With no recorded previous view, Back goes to the group list.
            if (prevControl == null) {
                GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupListControl;
            } else {
                GARVATROModel.Instance.OnlineView.CurrentView = prevControl;
            }
        }

        /// <summary>
        /// Expects OnlineView.CurrentRaceObject to be set before the call; when it is null, only
        /// the binding refresh at the end runs. pc becomes the Back target.
        /// </summary>
        public void initRace(UserControl pc) {
            prevControl = pc;
            _course = null;
            RaceObject currentRaceObject = GARVATROModel.Instance.OnlineView.CurrentRaceObject;
            if (currentRaceObject != null) {
                // The shared animation control is moved into this control's animationGrid, with
                // input on and route point selection off.
                GARVATROModel.Instance.AnimationControl.ParentGrid = animationGrid;
                GARVATROModel.Instance.AnimationControl.EnableInput = true;
                GARVATROModel.Instance.AnimationControl.EnableRoutePointSelection = false;

                // Uses the 2D map when loading has finished or no 3D map exists, and otherwise the
                // 3D map. For example, a load still in progress with a 3D map available selects
                // 3D.
                if (GARVATROModel.Instance.AnimationControl.IsDoneLoaded || GARVATROModel.Instance.AnimationControl.Map3D == null) {
                    GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map2D;
                } else {
                    GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map3D;
                }
                GARVATROModel.Instance.AnimationControl.CurrentMapStyle = GARVATROModel.Instance.Configuration.LastUsedMapStyle;
                GARVATROModel.Instance.AnimationControl.CurrentCameraVisibility = Visibility.Collapsed;
                GARVATROModel.Instance.AnimationControl.CurrentUserVisibility = Visibility.Collapsed;
                GARVATROModel.Instance.AnimationControl.DeviceTextVisibility = Visibility.Collapsed;
                GARVATROModel.Instance.AnimationControl.compass.Visibility = Visibility.Collapsed;

                // The handler above applies the RaceMembers and RaceAnnouncements notifications
                // that carry these results.
                GARVATROModel.Instance.DataModel.Services.loadRaceMembers(currentRaceObject.ID);
                GARVATROModel.Instance.DataModel.Services.loadRaceAnnouncements(currentRaceObject.ID);

                // A course already held by the manager is set up at once; otherwise loadCourse is
                // requested, and the LoadedCourse branch of the handler does the setup.
                if (Manager.Instance.hasCourse(currentRaceObject.TrackID)) {
                    _course = Manager.Instance.getCourse(currentRaceObject.TrackID);
                    if (_course != null) {
                        if (_course.CourseType == CourseTypes.ctRouteNetwork) {
                            _course.StartPointID = currentRaceObject.RouteStartPointID;
                            _course.EndPointID = currentRaceObject.RouteEndPointID;
                            _course.calculateRoute(_course.StartPointID, _course.EndPointID);
                        }
                        GARVATROModel.Instance.AnimationControl.CourseChanged(_course);
                        GARVATROModel.Instance.AnimationControl.showPath2D(_course.getBox2DGeo(), _course.getMaxHeight());

                    }
                } else {
                    GARVATROModel.Instance.DataModel.Services.loadCourse(currentRaceObject.TrackID);
                }
                needFirstRefresh = true;
                initGraphs();
                initFields();
            }
            // Refreshes the DataContext, Visibility and Content bindings of this control, whether
            // or not a race is selected.
            PELLERIX.Common.Helper.UpdateBindingSources(this, FrameworkElement.DataContextProperty, UserControl.VisibilityProperty, ContentControl.ContentProperty);
        }

        /// <summary>
        /// Changes the coordinate system of a non-null course through the manager before handing it
        /// to the graph; a null course is passed on as is.
        /// </summary>
        private void initGraphs() {
            if (_course != null) {
                Manager.changeCoordSystem(_course);
            }
            courseGraph.Course = _course;
        }

        /// <summary>
        /// Acts only once the grid has a field layout; FieldLayoutInitialized calls it again later.
        /// It clears sorting and summaries, hides the four optional columns, then shows columns by
        /// DeviceType: 2 or 3 shows AveragePower, 4 shows all four, and 1 or any other value leaves
        /// them hidden.
        /// </summary>
        private void initFields() {
            if (lvHiScore.FieldLayouts.Count > 0) {
                Infragistics.Windows.DataPresenter.FieldLayout fl = lvHiScore.FieldLayouts[0];
                fl.SortedFields.Clear();
                fl.SummaryDefinitions.Clear();
                fl.Fields["Strokes"].Visibility = Visibility.Collapsed;
                fl.Fields["AverageBrakeLevel"].Visibility = Visibility.Collapsed;
                fl.Fields["AverageMaxPower"].Visibility = Visibility.Collapsed;
                fl.Fields["AveragePower"].Visibility = Visibility.Collapsed;
                if (GARVATROModel.Instance.OnlineView.CurrentRaceObject != null) {
                    switch (GARVATROModel.Instance.OnlineView.CurrentRaceObject.DeviceType) {
                        case 1:
                            break;
                        case 2:
                        case 3:
                            fl.Fields["AveragePower"].Visibility = Visibility.Visible;
                            break;
                        case 4:
                            fl.Fields["AveragePower"].Visibility = Visibility.Visible;
                            fl.Fields["Strokes"].Visibility = Visibility.Visible;
                            fl.Fields["AverageBrakeLevel"].Visibility = Visibility.Visible;
                            fl.Fields["AverageMaxPower"].Visibility = Visibility.Visible;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// initRace may run before the grid has built its layout, so the columns are set again
        /// here.
        /// </summary>
        private void lvHiScore_FieldLayoutInitialized(object sender, FieldLayoutInitializedEventArgs e) {
            initFields();
        }

        private void lvHiScore_InitializeRecord(object sender, InitializeRecordEventArgs e) {
            if (e.Record is Infragistics.Windows.DataPresenter.DataRecord) {
                Infragistics.Windows.DataPresenter.DataRecord record = e.Record as Infragistics.Windows.DataPresenter.DataRecord;
                EvvoVan.Race.RaceMemberObject rm = record.DataItem as RaceMemberObject;
                if (rm != null) {
                    // Prefixes the username with the team short name in brackets when TeamID is
                    // above -1. For example, team "AB" and user "rider" give "[AB]rider"; TeamID
                    // -1 gives "rider".
                    record.Cells["Person"].Value = ((rm.Person.TeamID > -1 ? "[" + rm.Person.TeamShortName + "]" : "") + rm.Person.Username);
                }
            }
        }

        private void linkAnnounce_Click(object sender, RoutedEventArgs e) {
            // The hyperlink's Tag must hold the race; any other Tag is ignored.
            if (sender is Hyperlink && (sender as Hyperlink).Tag is RaceObject) {
                RaceObject o = (sender as Hyperlink).Tag as RaceObject;
                GARVATROModel.Instance.DataModel.Services.addAnnouncement(o);
            }
        }

        private void linkRemoveAnnouncement_Click(object sender, RoutedEventArgs e) {
            if (sender is Hyperlink && (sender as Hyperlink).Tag is RaceObject) {
                RaceObject o = (sender as Hyperlink).Tag as RaceObject;
                GARVATROModel.Instance.DataModel.Services.removeAnnouncement(o);
            }
        }

        /// <summary>
        /// Callback that UserObjectView passes to getAvatar. It forwards the downloaded stream to
        /// the view the request was made for and ignores other objects.
        /// </summary>
        public void setAvatarImage(object User, MemoryStream ms) {
            if (User is UserObjectView) {
                (User as UserObjectView).AvatarReady(ms);
            }
        }
    }
}
