/*
 * Drives the online race lobby screen. It shows a joined race's settings, course preview, chat and
 * member list, and lets the race creator edit and start the race. Server messages arrive in
 * OnlineClient_RaceMessage, which writes chat lines, navigates when this user is kicked, and calls
 * syncRace to copy the Race object into the controls. Edits work the other way: control handlers
 * set needUpdate, and a one-second timer turns that flag into a single updateRace call that sends
 * the settings to the server. The inSync flag stops the controls that syncRace fills from being
 * sent back as edits. courseChanged, initMapType and changeMapType keep the map, video preview and
 * visualisation combo box consistent with the shared AnimationControl.
 */
using GARVATRO.Controls;
using GARVATRO.CourseManager;
using GARVATRO.DataModel;
using static GARVATRO.Device.Common;
using GARVATRO.OnlineClient;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WMGeo;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO {
  /// <summary>
  /// Interaktionslogik für RaceView.xaml
  /// </summary>
  public partial class RaceView : UserControl {

    /// <summary>
    /// Signature of the no-argument callback that is queued on the dispatcher to rebuild the member
    /// list.
    /// </summary>
    public delegate void RefreshUserListEvent();
    /// <summary>
    /// Last queued member-list refresh. Callers queue a new one only if this is null or no longer
    /// Pending, so a burst of ready or user-list messages results in a single refreshUserList run.
    /// </summary>
    private DispatcherOperation RefreshUserListOp;
    /// <summary>
    /// Wired to refreshUserList in the constructor, so that Dispatcher.BeginInvoke has a delegate
    /// instance to queue.
    /// </summary>
    private event RefreshUserListEvent RefreshUserList;
    /// <summary>
    /// Fires every second on this view's dispatcher and flushes pending edits through updateRace.
    /// </summary>
    private DispatcherTimer updateTimer;
    /// <summary>
    /// Dirty flag set by the edit handlers and cleared by the timer tick. Several edits within one
    /// second therefore produce one server update.
    /// </summary>
    private bool needUpdate = false;
    /// <summary>
    /// Binds the key panel mapper to this view under the name "RaceView". SetPanelActive and
    /// SetPanelInactive switch it on and off.
    /// </summary>
    private KeyMapperExecuter keyExec;
    /// <summary>
    /// Backing list for lbUsers. refreshUserList edits this same instance in place, so the
    /// ItemsSource binding set in RaceView_Loaded stays valid.
    /// </summary>
    private List<RaceUserView> _users = new List<RaceUserView>();
    /// <summary>
    /// Remembers that the video item was selected before a course without video forced a map item.
    /// The next course that has video switches back to index 6.
    /// </summary>
    private bool videowasselected = false;

    #region initializing
    /// <summary>
    /// Subscribes to the shared singleton model, so these handlers stay attached for the lifetime
    /// of the model, not just while the view is visible.
    /// </summary>
    public RaceView() {
      InitializeComponent();

      GARVATROModel.Instance.AnimationControl.DoneLoading += AnimationControl_DoneLoading;
      GARVATROModel.Instance.DataModel.OnlineClient.RaceMessage += new OnlineClient.ClientMessageEvent(OnlineClient_RaceMessage);
      GARVATROModel.Instance.DataModel.PropertyChanged += DataModel_PropertyChanged;
      Loaded += new RoutedEventHandler(RaceView_Loaded);
      GARVATROModel.Instance.DataModel.Services.PropertyChanged += Services_PropertyChanged;
      this.RefreshUserList += new RefreshUserListEvent(refreshUserList);

      // One-second interval at Input priority, bound to this control's Dispatcher so that
      // updateTimer_Event runs on the UI thread and can read controls directly.
      updateTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Input, updateTimer_Event, this.Dispatcher);

      this.keyExec = new KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper, "RaceView");
      // Every key and controller symbol is NONE, so no hardware key labels are shown while this
      // view has the panel.
      this.keyExec.setSymbols(KeySymbols.NONE, KeySymbols.NONE, KeySymbols.NONE, KeySymbols.NONE, false, false);
      this.keyExec.setControllerSymbols(GARVATRO.Device.Common.KeySymbols.NONE, GARVATRO.Device.Common.KeySymbols.NONE, GARVATRO.Device.Common.KeySymbols.NONE, GARVATRO.Device.Common.KeySymbols.NONE, GARVATRO.Device.Common.KeySymbols.NONE);

      // The headwind dial raises its own event, not a routed one, so it is subscribed in code
      // here. Its changes then mark the race dirty like the other edit controls.
      this.dHeadwindDirection.OnDialValueChanged += DHeadwindDirection_OnDialValueChanged;
    }

    /// <summary>
    /// Called from outside when this view takes the key panel; it forwards to the key mapper
    /// executer.
    /// </summary>
    public void SetPanelActive() {
      keyExec.setActive();
    }

    public void SetPanelInactive() {
      keyExec.setInactive();
    }

    /// <summary>
    /// Once the animation control has loaded, re-applies the selected visualisation and replays the
    /// last course and start/target values cached in the cur* fields. This covers a course that
    /// arrived before the maps were ready.
    /// </summary>
    private void AnimationControl_DoneLoading(object sender, EventArgs e) {
      changeMapType();
      courseChanged(curCourse, curStart, curTarget, curRouteStartPointID, curRouteEndPointID);
    }

    #endregion

    /// <summary>
    /// Sends at most one update per tick, and only while gridEditMask is visible. initJoinedRace
    /// shows that mask only to the creator, so other members' edits are never sent. The flag is
    /// cleared even when the mask is hidden.
    /// </summary>
    private void updateTimer_Event(object sender, EventArgs e) {
      if (needUpdate) {
        this.needUpdate = false;
        if (this.gridEditMask.Visibility == Visibility.Visible) {
          this.updateRace();
        }
      }
    }

    /// <summary>
    /// Last arguments passed to courseChanged. Services_PropertyChanged and
    /// AnimationControl_DoneLoading reuse them. -1 in any of these means "not set": the distances
    /// then fall back to course start and course length.
    /// </summary>
    private Course curCourse = null;
    private double curStart = -1;
    private double curTarget = -1;
    private int curRouteStartPointID = -1;
    private int curRouteEndPointID = -1;
    /// <summary>
    /// Set by initMapType while it sets the combo index itself, so that the SelectionChanged
    /// handler does not switch the active map control.
    /// </summary>
    private bool stopChangeVisualization = false;
    /// <summary>
    /// True after initRejoinedRace. syncRace then always shows the start button, and btStart_Click
    /// starts training in rejoin mode.
    /// </summary>
    private bool Rejoined = false;
    /// <summary>
    /// True in the result view. syncRace then leaves the start button alone.
    /// </summary>
    private bool ShowResult = false;

    /// <summary>
    /// Caches its arguments first, so later replays see them even when the course is null or of
    /// another type. Only height-profile and route-network courses update the map. Any other
    /// course, or null, leaves show3DMap false and only hides previewMap.
    /// </summary>
    private void courseChanged(Course c, double startDistance, double targetDistance, int routeStartPointID, int routeEndPointID) {

      bool show3DMap = false;

      curCourse = c;
      curStart = startDistance;
      curTarget = targetDistance;
      curRouteStartPointID = routeStartPointID;
      curRouteEndPointID = routeEndPointID;

      bool allowVisualizationChange = true;
      if (c != null && (c.CourseType == CourseTypes.ctHeightProfile || c.CourseType == CourseTypes.ctHeightProfile2 || c.CourseType == CourseTypes.ctRouteNetwork)) {
        if (c.CourseType == CourseTypes.ctRouteNetwork) {
          // A route-network course is recalculated only when the race's route endpoint IDs differ
          // from the ones stored on the course. Repeated syncs with the same IDs therefore skip
          // calculateRoute.
          if (curRouteStartPointID != c.StartPointID || curRouteEndPointID != c.EndPointID) {
            c.StartPointID = curRouteStartPointID;
            c.EndPointID = curRouteEndPointID;
            c.calculateRoute(c.StartPointID, c.EndPointID);
          }
        }
        show3DMap = true;
        // Courses flagged NoMap keep the preview panel but hide the visualisation combo box
        // further down.
        allowVisualizationChange = !c.NoMap;

        // Without a valid license flag, with NoMap, or with both 2D and 3D maps disabled in
        // Config, no map is shown. A course with video sets show3DMap true again below, so the
        // panel can host the video.
        if (!GARVATROModel.Instance.DataModel.IsBingLicenseValid || c.NoMap || (!Config.Instance.EnableBingMaps2D && !Config.Instance.EnableBingMaps3D)) {
          show3DMap = false;
        }

        GARVATROModel.Instance.AnimationControl.HidePositionMarker();
        GARVATROModel.Instance.AnimationControl.CourseChanged(c);
        GARVATROModel.Instance.AnimationControl.showPath2D(c.getBox2DGeo(), c.getMaxHeight());

        // Distances are multiplied by 1000 into the meter scale used by getLengthInMeter. For
        // example, start 2.5 gives position 2500. Without a start the graph begins at 0, and
        // without a target it ends at the full course length.
        this.courseGraph.StartPosition = startDistance > -1 ? startDistance * 1000 : 0;
        if (startDistance > -1) {
          // The start label on the map is placed only when the distance resolves to a point.
          // getPointFromDistance may return null, and the label is then left where it was.
          Point2D? p = CourseGraph.getPointFromDistance(curCourse, startDistance);
          if (p != null) {
            GARVATROModel.Instance.AnimationControl.SetStartLabelPosition((Point2D)p);
          }
        }
        this.courseGraph.TargetPosition = targetDistance > -1 ? targetDistance * 1000 : c.getLengthInMeter();
        if (targetDistance > -1) {
          Point2D? p = CourseGraph.getPointFromDistance(curCourse, targetDistance);
          if (p != null) {
            GARVATROModel.Instance.AnimationControl.SetTargetLabelPosition((Point2D)p);
          }
        }
        // Courses with video expose the video combo item. Index 6 is forced when video was chosen
        // earlier or when no map can be shown, so the preview panel always has something to
        // display.
        if (c.HasRLV) {
          this.cbiVideo.Visibility = Visibility.Visible;
          if (videowasselected || !GARVATROModel.Instance.DataModel.IsBingLicenseValid || c.NoMap || (!Config.Instance.EnableBingMaps2D && !Config.Instance.EnableBingMaps3D)) {
            this.cbVisualisation.SelectedIndex = 6;
          }
          show3DMap = true;

          // The video preview starts only when index 6 is actually selected and a video control
          // exists.
          if (this.cbVisualisation.SelectedIndex == 6 && GARVATROModel.Instance.AnimationControl.VideoControl != null) {
            GARVATROModel.Instance.AnimationControl.VideoControl.Preview();
          }
        }
        else {
          // The course has no video but video is selected. The choice is remembered, and the
          // selection falls back to the map item whose index maps to the current style. 3D is
          // preferred, so style 0 becomes index 3 and style 2 becomes index 5. With neither map
          // enabled the index stays 6.
          if (this.cbVisualisation.SelectedIndex == 6) {
            videowasselected = true;
            if (Config.Instance.EnableBingMaps3D) {
              switch (GARVATROModel.Instance.AnimationControl.CurrentMapStyle) {
                case 0:
                  this.cbVisualisation.SelectedIndex = 3;
                  break;
                case 1:
                  this.cbVisualisation.SelectedIndex = 1;
                  break;
                case 2:
                  this.cbVisualisation.SelectedIndex = 5;
                  break;
              }
            }
            else if (Config.Instance.EnableBingMaps2D) {
              switch (GARVATROModel.Instance.AnimationControl.CurrentMapStyle) {
                case 0:
                  this.cbVisualisation.SelectedIndex = 2;
                  break;
                case 1:
                  this.cbVisualisation.SelectedIndex = 0;
                  break;
                case 2:
                  this.cbVisualisation.SelectedIndex = 4;
                  break;
              }
            } else {
              this.cbVisualisation.SelectedIndex = 6;
            }
          }
          // Hides the video item for courses without video, so it cannot be chosen manually.
          this.cbiVideo.Visibility = Visibility.Collapsed;
        }
      }

      if (show3DMap) {
        this.previewMap.Visibility = Visibility.Visible;
        // The combo box is offered only with a valid license and a course that allows a map.
        // Either way, changeMapType applies whatever index is now selected.
        this.cbVisualisation.Visibility = GARVATROModel.Instance.DataModel.IsBingLicenseValid && allowVisualizationChange ? Visibility.Visible : Visibility.Collapsed;
        changeMapType();
      }
      else {
        this.previewMap.Visibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Shows the 2D and 3D combo items according to Config, then selects the index that matches the
    /// animation control's current state. The mapping is the inverse of changeMapType: for Map2D,
    /// style 0→2, 1→0, 2→4; for Map3D, style 0→3, 1→1, 2→5; any other active control gives 6.
    /// </summary>
    private void initMapType() {
      cbiRoad2D.Visibility = (Config.Instance.EnableBingMaps2D == true) ? Visibility.Visible : Visibility.Collapsed;
      cbiAerial2D.Visibility = (Config.Instance.EnableBingMaps2D == true) ? Visibility.Visible : Visibility.Collapsed;
      cbiHybrid2D.Visibility = (Config.Instance.EnableBingMaps2D == true) ? Visibility.Visible : Visibility.Collapsed;

      cbiRoad3D.Visibility = (Config.Instance.EnableBingMaps3D == true) ? Visibility.Visible : Visibility.Collapsed;
      cbiAerial3D.Visibility = (Config.Instance.EnableBingMaps3D == true) ? Visibility.Visible : Visibility.Collapsed;
      cbiHybrid3D.Visibility = (Config.Instance.EnableBingMaps3D == true) ? Visibility.Visible : Visibility.Collapsed;

      // Default when no case matches. Index 3 maps back to Map3D with style 0.
      int selected = 3;
      if (GARVATROModel.Instance.AnimationControl.ActiveControl != null) {
        if (GARVATROModel.Instance.AnimationControl.ActiveControl == GARVATROModel.Instance.AnimationControl.Map2D) {
          switch(GARVATROModel.Instance.AnimationControl.CurrentMapStyle) {
            case 0:
              selected = 2;
              break;
            case 1:
              selected = 0;
              break;
            case 2:
              selected = 4;
              break;
          }
        } else if (GARVATROModel.Instance.AnimationControl.ActiveControl == GARVATROModel.Instance.AnimationControl.Map3D) {
          switch (GARVATROModel.Instance.AnimationControl.CurrentMapStyle) {
            case 0:
              selected = 3;
              break;
            case 1:
              selected = 1;
              break;
            case 2:
              selected = 5;
              break;
          }
        } else {
          selected = 6;
        }
      } else {
        // With no active control yet, Map3D becomes active, and the index is chosen from the 3D
        // column of the mapping.
        GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map3D;
        switch(GARVATROModel.Instance.AnimationControl.CurrentMapStyle) {
          case 0:
            selected = 3;
            break;
          case 1:
            selected = 1;
            break;
          case 2:
            selected = 5;
            break;
          default:
            break;
        }
      }
      // Setting SelectedIndex raises SelectionChanged. The guard makes changeMapType return at
      // once, so the state just read is not written back.
      stopChangeVisualization = true;
      this.cbVisualisation.SelectedIndex = selected;
      stopChangeVisualization = false;
    }

    /// <summary>
    /// Turns the combo index into map settings in two steps. First the style from the index pair
    /// (0/1→1, 2/3→0, 4/5→2), then the control: 6 is video, even indices are Map2D, odd ones Map3D.
    /// For example, index 5 sets style 2 and Map3D. It does nothing before Loaded or while
    /// initMapType holds the guard.
    /// </summary>
    private void changeMapType() {
      if (stopChangeVisualization || !IsLoaded)
        return;

      int sel = this.cbVisualisation.SelectedIndex;

      switch (sel) {
        case 0: case 1:
          GARVATROModel.Instance.AnimationControl.CurrentMapStyle = 1;
          break;
        case 2: case 3:
          GARVATROModel.Instance.AnimationControl.CurrentMapStyle = 0;
          break;
        case 4: case 5:
          GARVATROModel.Instance.AnimationControl.CurrentMapStyle = 2;
          break;
      }

      // Index 6 leaves the style untouched because it matches no case above. An index of -1 also
      // matches no style case, and since -1 % 2 is -1 in C# it selects Map3D.
      if (this.cbVisualisation.SelectedIndex == 6) {
        sel = 2;
      }
      else if (this.cbVisualisation.SelectedIndex % 2 == 0) {
        sel = 0;
      }
      else {
        sel = 1;
      }

      switch (sel) {
        case 0:
          // Switching to a map stops any running video.
          GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map2D;
          if (GARVATROModel.Instance.AnimationControl.VideoControl != null)
            GARVATROModel.Instance.AnimationControl.VideoControl.Stop();
          break;
        case 1:
          GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map3D;
          if (GARVATROModel.Instance.AnimationControl.VideoControl != null)
            GARVATROModel.Instance.AnimationControl.VideoControl.Stop();
          break;
        case 2:
          // Without a video control, index 6 leaves the active control unchanged.
          if (GARVATROModel.Instance.AnimationControl.VideoControl != null) {
            GARVATROModel.Instance.AnimationControl.VideoControl.Preview();
            GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.VideoControl.Wrapper;
          }
          break;
      }
    }

    /// <summary>
    /// Reacts only while this view is the current main or user view, so course loads started
    /// elsewhere do not change the race preview.
    /// </summary>
    private void Services_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      if (GARVATROModel.Instance.View.CurrentUserView != this && GARVATROModel.Instance.View.CurrentView != this) {
        return;
      }
      // LoadedCourse is set after syncRace asks Services.loadCourse for a course that Manager does
      // not have yet. This completes that request.
      if (e.PropertyName == "LoadedCourse") {
        Course loadedCourse = GARVATROModel.Instance.DataModel.Services.LoadedCourse;
        if (loadedCourse != null) {
          // The course is stored with Manager and converted before display. The next syncRace then
          // finds it through hasCourse and skips the download.
          Manager.Instance.SaveOnlineCourse(loadedCourse);
          Manager.changeCoordSystem(loadedCourse);
          // Uses the cached start, target and route point values, which syncRace set before it
          // requested the course.
          courseChanged(loadedCourse, curStart, curTarget, curRouteStartPointID, curRouteEndPointID);
          this.courseGraph.Course = loadedCourse;
          // Shows the length in kilometres with one decimal. For example, 42195 m shows as "42.2"
          // followed by the distance unit resource.
          this.tbCourseInfo.Text = loadedCourse.Name + " (" + (loadedCourse.getLengthInMeter() / 1000.0).ToString("F1") + " " + (string)Application.Current.Resources["DataUnit_Distance"] + ")";
        } else {
          if (loadedCourse == null) {
            // A null course means the load failed, so an error box is shown.
            MessageBoxControl.ShowError(GARVATROModel.GetResource("Msg_OnlineTourNotLoadedCaption"), GARVATROModel.GetResource("Msg_OnlineTourNotLoaded"));
          }
        }
      }
    }

    /// <summary>
    /// Brings _users in line with the joined race's UserList by id, in two passes: first add views
    /// for new ids, then remove views whose id has left. Existing views are kept, not rebuilt. When
    /// there is no joined race the list is left as is, but lbUsers is still refreshed.
    /// </summary>
    private void refreshUserList() {
      Race r = GARVATROModel.Instance.DataModel.OnlineClient.JoinedRace;

      if (r != null) {
        foreach (RaceUser cUser in r.UserList) {
          bool found = false;
          foreach (RaceUserView rView in this._users) {
            if (rView.id == cUser.id) {
              found = true;
              break;
            }
          }
          if (!found) {
            this._users.Add(new RaceUserView(cUser, true));
          }
        }

        // Removals are collected first and applied after the loop, because removing from a List
        // inside its own foreach throws.
        List<RaceUserView> remUsers = new List<RaceUserView>();
        foreach (RaceUserView rView in this._users) {
          bool found = false;
          foreach (RaceUser cUser in r.UserList) {
            if (cUser.id == rView.id) {
              found = true;
              break;
            }
          }
          if (!found) {
            remUsers.Add(rView);
          }
        }
        foreach (RaceUserView rView in remUsers) {
          this._users.Remove(rView);
        }
      }
      // A plain List raises no change notifications, so the ListBox has to be refreshed by hand
      // after each reconciliation.
      this.lbUsers.Items.Refresh();
    }

    /// <summary>
    /// Runs after the visual tree exists, so IsLoaded is true for the calls below.
    /// updateTargetPulse and changeMapType return early before this point.
    /// </summary>
    private void RaceView_Loaded(object sender, RoutedEventArgs e) {
      this.courseGraph.ShowStartTargetPositions = true;
      this.courseGraph.EditStartTargetPositions = false;
      this.courseGraph.BindToTraining = false;
      this.courseGraph.ShowPositions = false;
      // The combo box must reflect the animation control before the first syncRace, which may call
      // courseChanged and changeMapType.
      this.initMapType();

      this.lbUsers.ItemsSource = this._users;

      this.updateTargetPulse();

      // The edit flush starts only after loading, so no update reaches the server before the
      // controls have been filled.
      updateTimer.Start();

      this.syncRace();
    }

    private void DataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      // Rankings are redrawn only while the ranking grid is actually visible, so the lobby phase
      // does not pay for them.
      if (e.PropertyName == "RaceRankings") {
        if (this.IsVisible && this.gridRanking.IsVisible) {
          this.updateList();
        }
      }
    }

    private void updateList() {
      this.raceRanking.updateList();
    }

    /// <summary>
    /// Each case reads the payload with typed getters in the fixed order of that message type, so
    /// the order of the get calls must not change. reset is called before any getter.
    /// </summary>
    private void OnlineClient_RaceMessage(ClientEventArgs e) {
      try {
        Client cl = GARVATROModel.Instance.DataModel.OnlineClient;

        if (e.Message != null) {
          e.Message.reset();
        }

        switch (e.Typ) {
          case ClientMessageType.mtError:
            int errorMsgType = e.Message.getMessageType();
            String detail = e.Message.getStringValue();
            // Errors are suppressed while the client is reconnecting. Codes known to ErrorMapping
            // show their resource text; any other code shows the raw number and detail string.
            if (!cl.isReconnecting()) {
              if (MessageTypes.ErrorMapping.ContainsKey(errorMsgType)) {
                string resKey = MessageTypes.ErrorMapping[errorMsgType];
                this.chat.addErrorMessage("ERROR: " + (string)Application.Current.Resources[resKey]);
              } else {
                this.chat.addErrorMessage("ERROR " + errorMsgType + ": " + detail);
              }
            }
            break;
          case ClientMessageType.mtJoined: {
              // The payload starts with an int and an id ahead of the username, so both are read
              // to reach the name.
              int studioUser = e.Message.getIntValue();
              Int64 userID = e.Message.getInt64Value();
              string username = e.Message.getStringValue();
              this.chat.addJoinMessage(username);
            }
            break;
          case ClientMessageType.mtLeaved: {
              Int64 userID = e.Message.getInt64Value();
              string username = e.Message.getStringValue();
              this.chat.addLeaveRaceMessage(username);
            }
            break;
          case ClientMessageType.mtKicked: {
              Int64 userID = e.Message.getInt64Value();
              string username = e.Message.getStringValue();
              this.chat.addKickMessage(username);
              // Only a kick of this user leaves the screen. In studio mode the lobby becomes the
              // main view; otherwise the user menu is shown with the lobby as the user view.
              if (userID == cl.getMyID()) {
                if (GARVATROModel.Instance.DataModel.StudioModus) {
                  GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.LobbyControl);
                } else {
                  GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.UserMenuControl);
                  GARVATROModel.Instance.View.ShowUserView(GARVATROModel.Instance.LobbyControl);
                }
              }
            }
            break;
          case ClientMessageType.mtChat: {
              Int64 userID = e.Message.getInt64Value();
              string line = e.Message.getStringValue();
              Race gr = cl.JoinedRace;
              // Chat lines from ids that are not members of the joined race are dropped.
              if (gr != null) {
                RaceUser gu = gr.getMemberByID(userID);
                if (gu != null) {
                  this.chat.addChatLine(gu.Username, line);
                }
              }
            }
            break;
          case ClientMessageType.mtReadyForRace:
            Int64 fromUserID = e.Message.getInt64Value();
            bool ready = e.Message.getBoolValue();
            // The ready text is written only for this user's own state. The member list is still
            // refreshed for everyone, through the coalesced dispatcher call.
            if (fromUserID == cl.getMyID()) {
              if (ready) {
                this.chat.addSystemMessage((string)Application.Current.Resources["Lobby_ReadyToStart"]);
              } else {
                this.chat.addSystemMessage((string)Application.Current.Resources["Lobby_NotReadyToStart"]);
              }
            }
            if (RefreshUserListOp == null || RefreshUserListOp.Status != DispatcherOperationStatus.Pending) {
              RefreshUserListOp = this.Dispatcher.BeginInvoke(RefreshUserList, DispatcherPriority.Input, null);
            }
            break;
          case ClientMessageType.mtCreatorCanStart:
            bool canStart = e.Message.getBoolValue();
            if (canStart) {
              this.chat.addSystemMessage((string)Application.Current.Resources["Lobby_CanStartRace"]);
            }
            // The creator's start permission lives on the Race object, so syncRace re-reads it and
            // updates the start button.
            this.syncRace();
            break;
          case ClientMessageType.mtRaceUpdate:
            this.syncRace();
            break;
          case ClientMessageType.mtRaceUserList:
            if (RefreshUserListOp == null || RefreshUserListOp.Status != DispatcherOperationStatus.Pending) {
              RefreshUserListOp = this.Dispatcher.BeginInvoke(RefreshUserList, DispatcherPriority.Input, null);
            }
            break;
          case ClientMessageType.mtRaceStarted:
            this.chat.addSystemMessage((string)Application.Current.Resources["Lobby_RaceStarted"]);
            // Starts training as a fresh start, not a rejoin.
            GARVATROModel.Instance.Controller.startOnlineTraining(false);
            break;
          default:
            break;
        }
      } catch (Exception exp) {
        Trace.WriteLine("RaceView::OnlineClient_RaceMessage: " + exp.Message);
      }
      if (e.Typ != ClientMessageType.mtNoMessage) {
        e.Dispose();
      }
    }

    /// <summary>
    /// True while syncRace writes into the controls. The change handlers then store needUpdate =
    /// false, so values received from the server are not sent straight back as edits.
    /// </summary>
    private bool inSync = false;

    /// <summary>
    /// Copies the joined race into every control, and also mirrors its start, target and route
    /// point values into the cur* cache. If the race course differs from the one in the graph, it
    /// is shown from Manager or requested from Services; the requested course is displayed later by
    /// Services_PropertyChanged.
    /// </summary>
    private void syncRace() {
      this.inSync = true;
      Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
      Race r = cl.JoinedRace;

      if (r != null) {
        // The bot and downgrade buttons are only switched here for the creator. Ad hoc races offer
        // the bot button; other race types offer the downgrade.
        if (r.CreatorID == cl.getMyID()) {
          if (r.RaceType == RaceTypeEnum.rtAdHoc) {
            this.btCallBot.Visibility = Visibility.Visible;
            this.btDownGrade.Visibility = Visibility.Collapsed;
          } else {
            this.btCallBot.Visibility = Visibility.Collapsed;
            this.btDownGrade.Visibility = Visibility.Visible;
          }
        }

        // A negative value for either direction or speed means headwind is off. updateRace writes
        // -1 for both when the box is unchecked.
        bool useHeadwind = (r.HeadwindDirection >= 0) && (r.HeadwindSpeed >= 0);

        // show reality, headwind and gearsets only if devicetype is smarttrainer or ergometer
        if (r.DeviceType == OnlineDeviceType.DT_SMARTTRAINER || r.DeviceType == OnlineDeviceType.DT_ERGOMETER) {
          this.lbReality.Visibility = Visibility.Visible;
          this.lbRealityInfo.Visibility = Visibility.Visible;
          this.lbRealityInfoLabel.Visibility = Visibility.Visible;
          this.lbRealityUnit.Visibility = Visibility.Visible;
          this.cbReality.Visibility = Visibility.Visible;
          this.sbReality.Visibility = Visibility.Visible;
          this.lbHeadwind.Visibility = Visibility.Visible;
          this.cbUseHeadwind.Visibility = Visibility.Visible;
          this.cbUseHeadwind.IsChecked = useHeadwind;
          if (useHeadwind) {
            this.lbHeadwindInfo.Visibility = Visibility.Visible;
            this.lbUseHeadwindInfo.Visibility = Visibility.Visible;
            this.gridHeadwindInfo.Visibility = Visibility.Visible;

            this.dHeadwindDirectionInfo.Value = r.HeadwindDirection;
            this.lbHeadwindSpeedInfo.Content = r.HeadwindSpeed.ToString("F0");
          } else {
            this.lbHeadwindInfo.Visibility = Visibility.Collapsed;
            this.lbUseHeadwindInfo.Visibility = Visibility.Collapsed;
            this.gridHeadwindInfo.Visibility = Visibility.Collapsed;
          }
        }
        else {
          this.lbReality.Visibility = Visibility.Collapsed;
          this.lbRealityInfo.Visibility = Visibility.Collapsed;
          this.lbRealityInfoLabel.Visibility = Visibility.Collapsed;
          this.lbRealityUnit.Visibility = Visibility.Collapsed;
          this.cbReality.Visibility = Visibility.Collapsed;
          this.sbReality.Visibility = Visibility.Collapsed;
          this.lbHeadwind.Visibility = Visibility.Collapsed;
          this.cbUseHeadwind.Visibility = Visibility.Collapsed;
          this.cbUseHeadwind.IsChecked = false;
          useHeadwind = false;

          this.lbHeadwindInfo.Visibility = Visibility.Collapsed;
          this.lbUseHeadwindInfo.Visibility = Visibility.Collapsed;
          this.gridHeadwindInfo.Visibility = Visibility.Collapsed;
        }
        // Gear sets are shown only for smart trainers.
        if (r.DeviceType == OnlineDeviceType.DT_SMARTTRAINER) {
          this.lbGearset.Visibility = Visibility.Visible;
          this.lbGearsetInfo.Visibility = Visibility.Visible;
          this.lbGearsetInfoLabel.Visibility = Visibility.Visible;
          this.cbGearset.Visibility = Visibility.Visible;
        }
        else {
          this.lbGearset.Visibility = Visibility.Collapsed;
          this.lbGearsetInfo.Visibility = Visibility.Collapsed;
          this.lbGearsetInfoLabel.Visibility = Visibility.Collapsed;
          this.cbGearset.Visibility = Visibility.Collapsed;
        }

        this.tbTitel.Text = r.Title;
        this.tbTitleInfo.Text = r.Title;
        this.tbDesc.Text = r.Description;
        this.tbDescInfo.Text = r.Description;
        // A reality of 0 means off. The checkbox follows that, and the info label shows the off
        // text in that case.
        this.cbReality.IsChecked = r.Reality > 0;
        this.sbReality.Value = r.Reality;
        if (useHeadwind) {
          this.dHeadwindDirection.Value = r.HeadwindDirection;
          this.sbHeadwindSpeed.Value = r.HeadwindSpeed;
        }

        this.lbRealityInfo.Content = r.Reality > 0 ? r.Reality.ToString() + " " + (string)Application.Current.Resources["RealityFactorUnit"] : (string)Application.Current.Resources["RealityFactorUnitOff"];
        // The gear set enum value is used directly as the combo index, matching the cast back in
        // updateRace.
        this.cbGearset.SelectedIndex = (int)r.GearSet;
        OnlineGearSetToStringConverter conv = new OnlineGearSetToStringConverter();
        this.lbGearsetInfo.Content = (String)conv.Convert(r.GearSet, null, null, null);
        this.cbTargetPulse.IsChecked = r.TargetPulse > 0;
        this.cbFixTargetPulse.IsChecked = r.FixTargetPulse;
        this.lbFixTargetPulse.Visibility = r.FixTargetPulse ? Visibility.Visible : Visibility.Collapsed;
        this.sbTargetPulse.Value = r.TargetPulse;
        OnlineTargetPulseToStringConverter conv2 = new OnlineTargetPulseToStringConverter();
        this.lbTargetPulseInfo.Content = (String)conv2.Convert(r.TargetPulse, null, r.FixTargetPulse ? "true" : "false", null);
        updateTargetPulse();
        // The cache is filled before any course request, so that Services_PropertyChanged can
        // later call courseChanged with the race's distances.
        curStart = r.StartDistance;
        curTarget = r.TargetDistance;
        curRouteStartPointID = r.RouteStartPointID;
        curRouteEndPointID = r.RouteEndPointID;
        // The course is reloaded only when the graph shows no course or a different ID. Repeated
        // syncs for the same course skip courseChanged and only move the markers below.
        if (this.courseGraph.Course == null || (this.courseGraph.Course != null && this.courseGraph.Course.ID != (long)r.CourseID)) {
          if (Manager.Instance.hasCourse(r.CourseID)) {
            Course loadCourse = Manager.Instance.getCourse(r.CourseID);
            courseChanged(loadCourse, r.StartDistance, r.TargetDistance, r.RouteStartPointID, r.RouteEndPointID);
            this.courseGraph.Course = loadCourse;
            this.tbCourseInfo.Text = loadCourse.Name + " (" + (loadCourse.getLengthInMeter() / 1000.0).ToString("F1") + " " + (string)Application.Current.Resources["DataUnit_Distance"] + ")";
          } else {
            GARVATROModel.Instance.DataModel.Services.loadCourse(r.CourseID);
          }
        }

        // Repeats the positioning from courseChanged, so start and target changes on an already
        // displayed course still move the graph and map labels.
        this.courseGraph.StartPosition = r.StartDistance > -1 ? r.StartDistance * 1000 : 0;
        if (this.courseGraph.Course != null) {
          if (r.StartDistance > -1) {
            Point2D? p = CourseGraph.getPointFromDistance(curCourse, r.StartDistance);
            if (p != null) {
              GARVATROModel.Instance.AnimationControl.SetStartLabelPosition((Point2D)p);
            }
          }
          if (r.TargetDistance > -1) {
            Point2D? p = CourseGraph.getPointFromDistance(curCourse, r.TargetDistance);
            if (p != null) {
              GARVATROModel.Instance.AnimationControl.SetTargetLabelPosition((Point2D)p);
            }
          }

          this.courseGraph.TargetPosition = r.TargetDistance > -1 ? r.TargetDistance * 1000 : this.courseGraph.Course.getLengthInMeter();
        }
        // Ad hoc races have no scheduled start time, so the start info is hidden for them.
        if (r.RaceType == RaceTypeEnum.rtAdHoc) {
          this.lbStartInfo.Visibility = Visibility.Collapsed;
          this.lbStartInfoCaption.Visibility = Visibility.Collapsed;
        }
        else {
          this.lbStartInfo.Visibility = Visibility.Visible;
          this.lbStartInfoCaption.Visibility = Visibility.Visible;

          // StartTime is converted to local time for display.
          DateTime dt = r.StartTime.ToLocalTime();

          this.lbStartInfo.Content = dt.ToShortDateString() + " " + dt.ToLongTimeString();
        }
        this.lbCreatorInfo.Content = r.CreatorName;
        if (!ShowResult) { // wenn nicht in Ergebnisansicht
          // A creator who has not rejoined gets a start button that is enabled only when the
          // server reports CanStart. Everyone else sees it only after a rejoin or once the race
          // has started, and then it is always enabled.
          if (r.CreatorID == cl.getMyID() && !this.Rejoined) {
            this.btStart.IsEnabled = r.CanStart;
            this.btStart.Visibility = Visibility.Visible;
          }
          else {
            this.btStart.IsEnabled = true;
            this.btStart.Visibility = (this.Rejoined || r.IsStarted) ? Visibility.Visible : Visibility.Collapsed;
          }
        }
        // The member list is rebuilt on every sync through the coalesced dispatcher call.
        if (RefreshUserListOp == null || RefreshUserListOp.Status != DispatcherOperationStatus.Pending) {
          RefreshUserListOp = this.Dispatcher.BeginInvoke(RefreshUserList, DispatcherPriority.Input, null);
        }
      }

      this.inSync = false;
    }

    /// <summary>
    /// Switches the view to the result layout. Rankings and positions are shown and the edit, info
    /// and settings panels are hidden. ShowResult is set before syncRace so the sync leaves the
    /// disabled start button alone.
    /// </summary>
    public void initRaceResult() {
      this.raceRanking.InitView();
      this.initMapType();
      GARVATROModel.Instance.AnimationControl.ParentGrid = this.animationGrid;
      GARVATROModel.Instance.AnimationControl.EnableInput = true;
      GARVATROModel.Instance.AnimationControl.EnableRoutePointSelection = false;
      // Uses Map3D when it exists and Map2D otherwise.
      if (GARVATROModel.Instance.AnimationControl.Map3D != null) {
        GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map3D;
      } else {
        GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map2D;
      }
      GARVATROModel.Instance.AnimationControl.CurrentCameraVisibility = Visibility.Collapsed;
      GARVATROModel.Instance.AnimationControl.CurrentUserVisibility = Visibility.Collapsed;
      GARVATROModel.Instance.AnimationControl.DeviceTextVisibility = Visibility.Collapsed;
      GARVATROModel.Instance.AnimationControl.compass.Visibility = Visibility.Collapsed;
      
      this.ShowResult = true;

      Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
      Race r = cl.JoinedRace;

      this.chat.OwnUsername = cl.getMyUsername();

      this.courseGraph.ShowPositions = true;
      this.courseGraph.BindToTraining = true;

      this.gridRaceInfo.Visibility = Visibility.Collapsed;
      this.gridEditMask.Visibility = Visibility.Collapsed;
      this.UserSettings.Visibility = Visibility.Collapsed;

      this.gridRanking.Visibility = Visibility.Visible;

      this.btStart.IsEnabled = false;

      // updateList runs after syncRace and redraws the rankings in the now visible ranking grid.
      this.syncRace();
      this.updateList();
    }

    /// <summary>
    /// Prepares the view for rejoining a race already under way. Rejoined makes syncRace show the
    /// start button and makes btStart_Click pass the rejoin flag. The edit mask stays hidden even
    /// for the creator, so no settings are sent from this state.
    /// </summary>
    public void initRejoinedRace() {
      this.initMapType();
      chat.Clear();
      GARVATROModel.Instance.AnimationControl.ParentGrid = this.animationGrid;
      GARVATROModel.Instance.AnimationControl.EnableInput = true;
      GARVATROModel.Instance.AnimationControl.EnableRoutePointSelection = false;
      if (GARVATROModel.Instance.AnimationControl.Map3D != null) {
        GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map3D;
      } else {
        GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map2D;
      }
      GARVATROModel.Instance.AnimationControl.CurrentCameraVisibility = Visibility.Collapsed;
      GARVATROModel.Instance.AnimationControl.CurrentUserVisibility = Visibility.Collapsed;
      GARVATROModel.Instance.AnimationControl.DeviceTextVisibility = Visibility.Collapsed;
      GARVATROModel.Instance.AnimationControl.compass.Visibility = Visibility.Collapsed;

      this.ShowResult = false;

      Rejoined = true;
      Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
      Race r = cl.JoinedRace;

      this.chat.OwnUsername = cl.getMyUsername();

      // Without a joined race only the map and chat setup above apply, and the panels keep their
      // previous visibility.
      if (r != null) {
        this.courseGraph.ShowPositions = true;
        this.courseGraph.BindToTraining = true;
        if (RefreshUserListOp == null || RefreshUserListOp.Status != DispatcherOperationStatus.Pending) {
          RefreshUserListOp = this.Dispatcher.BeginInvoke(RefreshUserList, DispatcherPriority.Input, null);
        }

        this.gridEditMask.Visibility = Visibility.Collapsed;
        this.gridRaceInfo.Visibility = Visibility.Visible;
        this.UserSettings.Visibility = Visibility.Visible;

        this.gridRanking.Visibility = Visibility.Collapsed;

        this.syncRace();
      }
    }

    /// <summary>
    /// Prepares the lobby for a freshly joined race. Only the creator gets the edit mask, which is
    /// also the condition updateTimer_Event checks before sending edits. Other members see the
    /// read-only info grid.
    /// </summary>
    public void initJoinedRace() {
      this.initMapType();
      chat.Clear();
      GARVATROModel.Instance.AnimationControl.ParentGrid = this.animationGrid;
      GARVATROModel.Instance.AnimationControl.EnableInput = true;
      GARVATROModel.Instance.AnimationControl.EnableRoutePointSelection = false;
      // Unlike the other two init methods, Map2D is checked for null too, so the active control is
      // left alone when neither map exists.
      if (GARVATROModel.Instance.AnimationControl.Map3D != null) {
        GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map3D;
      }
      else if (GARVATROModel.Instance.AnimationControl.Map2D != null) {
        GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map2D;
      }
      GARVATROModel.Instance.AnimationControl.CurrentCameraVisibility = Visibility.Collapsed;
      GARVATROModel.Instance.AnimationControl.CurrentUserVisibility = Visibility.Collapsed;
      GARVATROModel.Instance.AnimationControl.DeviceTextVisibility = Visibility.Collapsed;
      GARVATROModel.Instance.AnimationControl.compass.Visibility = Visibility.Collapsed;

      this.ShowResult = false;

      Rejoined = false;
      Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
      Race r = cl.JoinedRace;

      this.chat.OwnUsername = cl.getMyUsername();

      if (r != null) {
        this.courseGraph.BindToTraining = false;
        this.courseGraph.ShowPositions = false;
        if (RefreshUserListOp == null || RefreshUserListOp.Status != DispatcherOperationStatus.Pending) {
          RefreshUserListOp = this.Dispatcher.BeginInvoke(RefreshUserList, DispatcherPriority.Input, null);
        }

        if (r.CreatorID == cl.getMyID()) {
          this.gridEditMask.Visibility = Visibility.Visible;
          if (r.RaceType == RaceTypeEnum.rtAdHoc) {
            this.btCallBot.Visibility = Visibility.Visible;
            this.btDownGrade.Visibility = Visibility.Collapsed;
          } else {
            this.btCallBot.Visibility = Visibility.Collapsed;
            this.btDownGrade.Visibility = Visibility.Visible;
          }
          this.gridRaceInfo.Visibility = Visibility.Collapsed;
        }
        else {
          this.gridEditMask.Visibility = Visibility.Collapsed;
          this.gridRaceInfo.Visibility = Visibility.Visible;
        }

        this.UserSettings.Visibility = Visibility.Visible;

        this.gridRanking.Visibility = Visibility.Collapsed;
        
        this.syncRace();
      }
    }

    /// <summary>
    /// Kicks the selected member by id. The result comes back as an mtKicked message.
    /// </summary>
    private void btKickUser_Click(object sender, RoutedEventArgs e) {
      if (lbUsers.SelectedItem != null && lbUsers.SelectedItem is RaceUserView) {
        GARVATROModel.Instance.DataModel.OnlineClient.kickRaceUser((lbUsers.SelectedItem as RaceUserView).id);
      }
    }

    /// <summary>
    /// After a rejoin, or once the race has started, training starts locally right away. Otherwise
    /// only the creator can ask the server to start; the mtRaceStarted reply then starts training
    /// for everyone. Other members' clicks do nothing in that state.
    /// </summary>
    private void btStart_Click(object sender, RoutedEventArgs e) {
      Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
      Race r = cl.JoinedRace;

      if (r == null)
        return;

      if (this.Rejoined || r.IsStarted) {
        GARVATROModel.Instance.Controller.startOnlineTraining(this.Rejoined);
      } else {
        if (r.CreatorID == cl.getMyID()) {
          cl.startRace();
        }
      }
    }

    /// <summary>
    /// Leaves the race and then resets the shared race state. Positions and rankings are cleared
    /// under their writer locks (a -1 timeout waits indefinitely), bindings are refreshed, and the
    /// map view and all marker image caches are emptied before the lobby is shown.
    /// </summary>
    private void btAbort_Click(object sender, RoutedEventArgs e) {
      GARVATROModel.Instance.DataModel.OnlineClient.leaveRace();
      GARVATROModel.Instance.DataModel.UserPositionsMutex.AcquireWriterLock(-1);
      GARVATROModel.Instance.DataModel.UserPositions.Clear();
      GARVATROModel.Instance.DataModel.UserPositionsMutex.ReleaseWriterLock();
      GARVATROModel.Instance.DataModel.UpdatePositionBindings();
      GARVATROModel.Instance.DataModel.UpdateUserDataBindings();
      GARVATROModel.Instance.DataModel.RaceRankingsMutex.AcquireWriterLock(-1);
      GARVATROModel.Instance.DataModel.RaceRankings.Clear();
      GARVATROModel.Instance.DataModel.RaceRankingsMutex.ReleaseWriterLock();
      GARVATROModel.Instance.AnimationControl.ClearView();
      this.courseGraph.Course = null;
      this.updateList();
      PositionMarkerRenderer.ImageCache24.Clear();
      PositionMarkerRenderer.ImageCache30.Clear();
      PositionMarkerRenderer.ImageCache36.Clear();
      PositionMarkerRenderer.ImageCache48.Clear();
      PositionMarkerRenderer.ImageOwnCache24.Clear();
      PositionMarkerRenderer.ImageOwnCache30.Clear();
      PositionMarkerRenderer.ImageOwnCache36.Clear();
      PositionMarkerRenderer.ImageOwnCache48.Clear();
      if (GARVATROModel.Instance.DataModel.StudioModus) {
        GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.LobbyControl);
      } else {
        GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.UserMenuControl);
        GARVATROModel.Instance.View.ShowUserView(GARVATROModel.Instance.LobbyControl);
      }
    }

    private void chat_OnSendChatLine(string line) {
      GARVATROModel.Instance.DataModel.OnlineClient.sendChatMessage(line);
    }

    /// <summary>
    /// Writes the editable controls into the joined race and sends it. Sentinels mark disabled
    /// options: reality 0, target pulse -1, headwind direction and speed -1. A gear set index of -1
    /// becomes 0. It returns during syncRace or before loading.
    /// </summary>
    private void updateRace() {
      if (inSync || !IsLoaded)
        return;

      Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
      Race r = cl.JoinedRace;

      if (r != null) {
        r.Title = this.tbTitel.Text;
        r.Description = this.tbDesc.Text;
        r.Reality = this.cbReality.IsChecked.Value == true ? (int)this.sbReality.Value : 0;
        r.GearSet = this.cbGearset.SelectedIndex >= 0 ? (OnlineGearSet)this.cbGearset.SelectedIndex : 0;
        r.TargetPulse = this.cbTargetPulse.IsChecked.Value == true ? (int)this.sbTargetPulse.Value : -1;
        r.FixTargetPulse = this.cbFixTargetPulse.IsChecked.Value;
        r.HeadwindDirection = (float)(this.cbUseHeadwind.IsChecked.Value ? this.dHeadwindDirection.Value : -1);
        r.HeadwindSpeed = (float)(this.cbUseHeadwind.IsChecked.Value ? this.sbHeadwindSpeed.Value : -1);
        cl.updateRace();
      }
    }

    /// <summary>
    /// Shows the target pulse as a percentage of a maximum. The maximum is 200 when the pulse is
    /// fixed or there is no current user; otherwise it is the user's custom or regular maximum. For
    /// example, 75% of 190 gives 142.5, which Math.Round's default to-even rounding turns into 142.
    /// </summary>
    private void updateTargetPulse() {
      if (!IsLoaded)
        return;

      if (this.cbTargetPulse.IsChecked.Value) {
        int max = 200;
        bool fix = this.cbFixTargetPulse.IsChecked.Value;
        if (GARVATROModel.Instance.DataModel.CurrentUser != null && !fix) {
          max = GARVATROModel.Instance.DataModel.CurrentUser.HasCustomMaxPulse ? GARVATROModel.Instance.DataModel.CurrentUser.CustomMaxPulse : GARVATROModel.Instance.DataModel.CurrentUser.MaxPulse;
        }
        this.lbTargetPulse.Content = (int)Math.Round(this.sbTargetPulse.Value * max / 100.0) + "";
      } else {
        this.lbTargetPulse.Content = (string)Application.Current.Resources["RealityFactorUnitOff"];
      }
    }

    /// <summary>
    /// Like the other edit handlers below, this only marks the race dirty, and only outside
    /// syncRace. The timer sends the change later.
    /// </summary>
    private void tbTitel_TextChanged(object sender, TextChangedEventArgs e) {
      this.needUpdate = !inSync;
    }

    private void tbDesc_TextChanged(object sender, TextChangedEventArgs e) {
      this.needUpdate = !inSync;
    }

    private void cbReality_Checked(object sender, RoutedEventArgs e) {
      this.needUpdate = !inSync;
    }

    private void cbReality_Unchecked(object sender, RoutedEventArgs e) {
      this.needUpdate = !inSync;
    }

    private void sbReality_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
      this.needUpdate = !inSync;
    }

    private void cbGearset_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      this.needUpdate = !inSync;
    }

    /// <summary>
    /// The target pulse handlers also refresh the computed pulse label at once, without waiting for
    /// the timer.
    /// </summary>
    private void cbTargetPulse_Checked(object sender, RoutedEventArgs e) {
      this.needUpdate = !inSync;
      this.updateTargetPulse();
    }

    private void cbTargetPulse_Unchecked(object sender, RoutedEventArgs e) {
      this.needUpdate = !inSync;
      this.updateTargetPulse();
    }

    private void sbTargetPulse_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
      this.needUpdate = !inSync;
      this.updateTargetPulse();
    }

    /// <summary>
    /// Refreshes the possible bot list only when the course, device type, reality or distances
    /// differ from the last request. It then picks a bot for the device type mapped from the race.
    /// An empty result, which is also what unmapped device types give, sends no call.
    /// </summary>
    private void btCallBot_Click(object sender, RoutedEventArgs e) {
      Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
      Race r = cl.JoinedRace;

      if (r != null) {

        if (
          GARVATROModel.Instance.DataModel.Services.LastPossibleBotsCourseID != r.CourseID ||
          GARVATROModel.Instance.DataModel.Services.LastPossibleBotsDeviceType != (int)r.DeviceType ||
          GARVATROModel.Instance.DataModel.Services.LastPossibleBotsReality != r.Reality ||
          GARVATROModel.Instance.DataModel.Services.LastPossibleBotsStartDistance != r.StartDistance ||
          GARVATROModel.Instance.DataModel.Services.LastPossibleBotsTargetDistance != r.TargetDistance
        ) {
          GARVATROModel.Instance.DataModel.Services.LoadPossibleBots(r.CourseID, (int)r.DeviceType, r.Reality, r.StartDistance, r.TargetDistance);
        }

        int devicetype = -1;
        long deviceid = -1;
        string bot = "";
        if (r.DeviceType == OnlineDeviceType.DT_SMARTTRAINER) {
          bot = CallBot.GetBot(DeviceType.ST, out devicetype, out deviceid);
        }
        else if (r.DeviceType == OnlineDeviceType.DT_ERGOMETER) {
          bot = CallBot.GetBot(DeviceType.BIKE2, out devicetype, out deviceid);
        }
        else if (r.DeviceType == OnlineDeviceType.DT_HRM) {
          bot = CallBot.GetBot(DeviceType.HRM, out devicetype, out deviceid);
        }
        else if (r.DeviceType == OnlineDeviceType.DT_SPEEDCADENCE) {
          bot = CallBot.GetBot(DeviceType.BIKE1, out devicetype, out deviceid);
        }
        if (bot != "") {
          cl.callBot(bot, devicetype, deviceid);
        }
      }
    }

    /// <summary>
    /// changeMapType checks IsLoaded and the initMapType guard itself; this handler only adds the
    /// loaded check.
    /// </summary>
    private void cbVisualisation_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      if (IsLoaded) {
        changeMapType();
      }
    }

    /// <summary>
    /// After confirmation, turns the race into an ad hoc race with group 0 and sends it
    /// immediately, bypassing the timer. The next syncRace then swaps the downgrade button for the
    /// bot button.
    /// </summary>
    private void btDownGrade_Click(object sender, RoutedEventArgs e) {
      if (inSync || !IsLoaded)
        return;

      Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
      Race r = cl.JoinedRace;
      if (r != null) {
        if (GARVATROModel.Instance.MessageBox.ShowBox((string)Application.Current.Resources["Msg_DowngradeRace"], MessageBoxControl.MessageIcon.QUESTION, MessageBoxControl.MessageButtons.YesNo) == MessageBoxControl.MessageResult.Yes) {
          r.GroupID = 0;
          r.RaceType = RaceTypeEnum.rtAdHoc;
          cl.updateRace();
        }
      }
    }

    /// <summary>
    /// Checking headwind marks the race dirty, so the timer sends the dial and speed values.
    /// </summary>
    private void cbUseHeadwind_Checked(object sender, RoutedEventArgs e) {
      this.needUpdate = !inSync;
    }

    private void sbHeadwindSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
      this.needUpdate = !inSync;
    }

    /// <summary>
    /// Raised by the dial's own event, subscribed in the constructor. Like the other edit handlers,
    /// it is ignored while syncRace sets the dial.
    /// </summary>
    private void DHeadwindDirection_OnDialValueChanged(object sender, double value) {
      this.needUpdate = !inSync;
    }
  }
}
