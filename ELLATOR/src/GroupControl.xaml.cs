/*
 * Code-behind for a WPF control that shows one group: its pinboard with a pager, the top seven
 * high scores, the next race, agreed members and pending applicants, plus the value converters its
 * bindings use. The control's state lives in plain lists that are bound as ItemsSource once in
 * Loaded and then refilled in place, so every refill must be followed by Items.Refresh. initGroup
 * starts the loads on the shared Services object, and the results come back through
 * Services_PropertyChanged, keyed by property name. Most methods read
 * GARVATROModel.Instance.OnlineView.CurrentGroupObject, so it must be set before initGroup, the
 * pager or the race and message links run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using GARVATRO.Controls;
using EvvoVan.Group;
using EvvoVan.Race;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für GroupControl.xaml
    /// </summary>
    public partial class GroupControl : UserControl
    {
        /// <summary>
        /// Backing lists for the ListBoxes. Because List raises no change notifications, each one
        /// is cleared and refilled in place rather than replaced, and the bound box is refreshed by
        /// hand. _raceList holds at most one race.
        /// </summary>
        List<RaceObject> _raceList = new List<RaceObject>();
        List<GroupHighScore> _highscoreList = new List<GroupHighScore>();
        List<GroupMemberView> _members = new List<GroupMemberView>();
        List<GroupMemberView> _nomembers = new List<GroupMemberView>();
        List<PinboardMessageView> _pinboard = new List<PinboardMessageView>();
        /// <summary>
        /// Zero-based index of the pinboard page on screen. It is passed to loadPinboard with a
        /// page size of 10 and clamped into range by updatePager.
        /// </summary>
        int currentPage;

        public GroupControl()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(GroupControl_Loaded);
            // The handler is attached to the shared Services object, so it runs on every property
            // change there, whether or not this control is the current view.
            GARVATROModel.Instance.DataModel.Services.PropertyChanged += new PropertyChangedEventHandler(Services_PropertyChanged);
        }

        /// <summary>
        /// Returns null unless the ListBox's template puts a Grid first in the visual tree with a
        /// ScrollViewer as that Grid's second child. Any exception, for example from GetChild
        /// before the template is applied and the box has no visual children, is swallowed and also
        /// yields null.
        /// </summary>
        private ScrollViewer FindScroll(ListBox lb)
        {
            try
            {
                object obj = VisualTreeHelper.GetChild(lb, 0);
                if(obj != null && (obj is Grid))
                {
                    Grid grd = (obj as Grid);
                    if(grd.Children.Count > 1)
                    {
                        UIElement elem = grd.Children[1];
                        if(elem != null && elem is ScrollViewer)
                        {
                            return (elem as ScrollViewer);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Each branch rebuilds one bound list from the matching Services collection. Property
        /// names that are not handled are ignored.
        /// </summary>
        void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "PinboardMessages")
            {
                _pinboard.Clear();
                foreach(PinboardMessage msg in GARVATROModel.Instance.DataModel.Services.PinboardMessages)
                {
                    _pinboard.Add(new PinboardMessageView(msg));
                }
                lbPinboard.Items.Refresh();

                // Moves the pinboard back to its first message after a page load. This is skipped
                // when the page is empty or the scroll viewer cannot be found.
                if (_pinboard.Count > 0)
                {
                    ScrollViewer scroll = FindScroll(lbPinboard);
                    if (scroll != null)
                    {
                        scroll.ScrollToHome();
                    }
                }
                    
            }
            else if (e.PropertyName == "GroupHighscore")
            {
                _highscoreList.Clear();
                // Copies at most the first seven entries in the service's order. For example, 12
                // scores show entries 0 to 6, and 3 scores show all three.
                for (int i = 0; i < GARVATROModel.Instance.DataModel.Services.GroupHighscore.Count && i < 7; i++)
                {
                    _highscoreList.Add(GARVATROModel.Instance.DataModel.Services.GroupHighscore[i]);
                }
                lbHiscore.Items.Refresh();
            }
            else if (e.PropertyName == "GroupRaces")
            {
                _raceList.Clear();
                foreach (RaceObject race in GARVATROModel.Instance.DataModel.Services.GroupRaces)
                {
                    // Since && binds tighter than ||, the test is either a type 2 race with no end
                    // time, or a type 3 race whose end time is set and later than local
                    // DateTime.Now. The break keeps only the first match in the service's order.
                    if ((race.RaceType == 2 && !race.EndTime.HasValue) || race.RaceType == 3 && race.EndTime.HasValue && race.EndTime.Value > DateTime.Now)
                    {
                        _raceList.Add(race);
                        break;
                    }
                }
                lbNextRaces.Items.Refresh();
            }
            else if (e.PropertyName == "UserGroups")
            {
                // Runs only while this control is shown and a group is selected. It swaps in the
                // freshly loaded object with the same ID and rebuilds the view with updater true,
                // which keeps the current pinboard page. If no group has that ID, nothing changes.
                if (GARVATROModel.Instance.OnlineView.CurrentView == this && GARVATROModel.Instance.OnlineView.CurrentGroupObject != null)
                {
                    long id = GARVATROModel.Instance.OnlineView.CurrentGroupObject.ID;
                    foreach(GroupObject group in GARVATROModel.Instance.DataModel.Services.UserGroups)
                    {
                        if(id == group.ID)
                        {
                            GARVATROModel.Instance.OnlineView.CurrentGroupObject = group;
                            initGroup(true);
                            return;
                        }
                    }
                }
            }
        }

        void GroupControl_Loaded(object sender, RoutedEventArgs e)
        {
            // These assignments happen once. The refill code relies on the bound lists staying the
            // same instances.
            lbPinboard.ItemsSource = _pinboard;
            lbHiscore.ItemsSource = _highscoreList;
            lbNextRaces.ItemsSource = _raceList;
            lbMembers.ItemsSource = _members;
            lbNoMembers.ItemsSource = _nomembers;
        }

        /// <summary>
        /// CurrentGroupObject is dereferenced without a check, so it must be non-null. Members are
        /// split on MembershipAgreed into the two bound lists. High scores and races are always
        /// reloaded, and their data arrives later through Services_PropertyChanged.
        /// </summary>
        public void initGroup(bool updater)
        {
            _members.Clear();
            _nomembers.Clear();

            foreach (GroupMember member in GARVATROModel.Instance.OnlineView.CurrentGroupObject.Members)
            {
                if (member.MembershipAgreed)
                {
                    _members.Add(new GroupMemberView(member));
                }
                else
                {
                    _nomembers.Add(new GroupMemberView(member));
                }
            }

            lbMembers.Items.Refresh();
            lbNoMembers.Items.Refresh();
            // When updater is false, the view resets to page 0 and reloads the pinboard. When
            // updater is true, the pinboard is reloaded only if it is already on page 0, so a user
            // on page 3 keeps that page and its pager untouched.
            if (!updater || currentPage == 0)
            {
                currentPage = 0;
                GARVATROModel.Instance.DataModel.Services.loadPinboard(GARVATROModel.Instance.OnlineView.CurrentGroupObject.ID, 0, 10);
                updatePager();
            }
            GARVATROModel.Instance.DataModel.Services.loadGroupHighscore(GARVATROModel.Instance.OnlineView.CurrentGroupObject.ID);
            GARVATROModel.Instance.DataModel.Services.loadGroupRaces(GARVATROModel.Instance.OnlineView.CurrentGroupObject.ID);
        }

        /// <summary>
        /// Rebuilds the pager links from PinboardMessageCount at 10 messages per page.
        /// </summary>
        private void updatePager()
        {
            spPinboardPager.Children.Clear();
            // The page count is the ceiling of count/10. Math.Round gives either the floor or the
            // ceiling, and adding 1 applies only when it rounded down. For 25 messages, 2.5 rounds
            // to 2 (banker's rounding) and is below 2.5, so the count is 3. For 35 messages, 3.5
            // rounds to 4, so the count is 4. For 30 messages it is 3, and for 0 it is 0.
            double d = (double)GARVATROModel.Instance.OnlineView.CurrentGroupObject.PinboardMessageCount / 10;
            if (d > Math.Round(d))
            {
                d = Math.Round(d) + 1;
            }
            else
            {
                d = Math.Round(d);
            }
            int totalpages = (int)d;
            // Keeps currentPage inside 0 to totalpages-1. With zero pages the first clamp gives
            // -1, and the second lifts it to 0.
            if(currentPage >= totalpages)
            {
                currentPage = totalpages - 1;
            }
            if(currentPage < 0)
            {
                currentPage = 0;
            }
            // Links appear only when there are at least two pages: a Begin link for page 0, the
            // middle page numbers, and an End link for the last page. The link for the current
            // page gets a navy background.
            if (totalpages > 1)
            {
                TextBlock tb = new TextBlock();
                if (currentPage == 0)
                {
                    tb.Background = Brushes.Navy;
                }
                tb.Margin = new Thickness(10, 0, 10, 0);
                Hyperlink h = new Hyperlink();
                h.Inlines.Add(new Run(Application.Current.Resources["Pager_Begin"] as string));
                h.Tag = 0;
                h.Click += new RoutedEventHandler(link_Click);
                tb.Inlines.Add(h);
                spPinboardPager.Children.Add(tb);
                // By default, every page strictly between the first and the last gets a numbered
                // link, because the loop stops before end. With 5 pages that is indices 1 to 3,
                // labelled 2 to 4.
                int start = 1;
                int end = totalpages-1;
                // Beyond 9 pages, a window of up to 9 numbered links starts 4 before the current
                // page. It is clamped so it never covers the first or last page, which already
                // have Begin and End links. With 20 pages and current 10, indices 6 to 14 are
                // shown (labels 7 to 15). With current 18, the end clamps to 19, giving indices 14
                // to 18. With current 0, the start clamps to 1, giving indices 1 to 9.
                if(totalpages > 9)
                {
                    start = currentPage - 4;
                    if(start < 1)
                    {
                        start = 1;
                    }
                    end = start + 9;
                    if(end > totalpages -1)
                    {
                        end = totalpages -1;
                    }
                }
                for (int i = start; i < end; i++)
                {
                    tb = new TextBlock();
                    if (i == currentPage)
                    {
                        tb.Background = Brushes.Navy;
                    }
                    tb.Margin = new Thickness(10, 0, 10, 0);
                    h = new Hyperlink();
                    // Labels are one-based. The Tag holds the zero-based page index that
                    // link_Click reads back.
                    h.Inlines.Add(new Run((i+1).ToString()));
                    h.Tag = i;
                    h.Click += new RoutedEventHandler(link_Click);
                    tb.Inlines.Add(h);
                    spPinboardPager.Children.Add(tb);
                }
                tb = new TextBlock();
                if (currentPage == totalpages-1)
                {
                    tb.Background = Brushes.Navy;
                }
                tb.Margin = new Thickness(10, 0, 10, 0);
                h = new Hyperlink();
                h.Inlines.Add(new Run(Application.Current.Resources["Pager_End"] as string));
                h.Tag = totalpages-1;
                h.Click += new RoutedEventHandler(link_Click);
                tb.Inlines.Add(h);
                spPinboardPager.Children.Add(tb);
            }
        }

        void link_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is the boxed int set in updatePager. Clicking the page already shown does
            // nothing, and any other page is loaded and the pager rebuilt around it.
            int a = (int)((sender as Hyperlink).Tag);
            if (a != currentPage)
            {
                currentPage = a;
                GARVATROModel.Instance.DataModel.Services.loadPinboard(GARVATROModel.Instance.OnlineView.CurrentGroupObject.ID, currentPage, 10);
                updatePager();
            }

        }

        private void btBack_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the group list by switching the shared current view.
            GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupListControl;
        }

        /// <summary>
        /// The dialog edits a copy, so cancelling it or a failed save leaves the shown group
        /// unchanged. Only Title, Description and RequireAgreement are written back to the
        /// original, and only after updateGroup reports success.
        /// </summary>
        private void btEditGroup_Click(object sender, RoutedEventArgs e)
        {
            GroupObject g = GARVATROModel.Instance.OnlineView.CurrentGroupObject;
            if (g != null)
            {
                GroupObject edit = new GroupObject();
                edit.Title = g.Title;
                edit.Description = g.Description;
                edit.RequireAgreement = g.RequireAgreement;
                edit.ID = g.ID;
                edit.CreationDate = g.CreationDate;
                edit.Creator = g.Creator;
                if (EditGroupControl.editGroup(edit))
                {
                    if (GARVATROModel.Instance.DataModel.Services.updateGroup(edit))
                    {
                        g.Title = edit.Title;
                        g.Description = edit.Description;
                        g.RequireAgreement = edit.RequireAgreement;
                        // The group is cleared and then reassigned, so the second assignment is a
                        // change of value rather than the same reference. The explicit
                        // UpdateTarget calls then re-read the DataContext, description and title
                        // bindings from the edited object.
                        GARVATROModel.Instance.OnlineView.CurrentGroupObject = null;
                        GARVATROModel.Instance.OnlineView.CurrentGroupObject = g;
                        this.GetBindingExpression(UserControl.DataContextProperty).UpdateTarget();
                        tbDesc.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
                        lbTitle.GetBindingExpression(Label.ContentProperty).UpdateTarget();
                    }
                    else
                    {
                        MessageBoxControl.ShowError(Application.Current.Resources["Msg_ChangesNotSaved"] as string);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing happens without a selected group or when the message dialog is not confirmed.
        /// </summary>
        private void linkWriteMessage_Click(object sender, RoutedEventArgs e)
        {
            GroupObject g = GARVATROModel.Instance.OnlineView.CurrentGroupObject;
            if (g != null)
            {
                if(WriteGroupMessageControl.writeMessage())
                {
                    string msg = GARVATROModel.Instance.OnlineView.WriteGroupMessageControl.getMessage();
                    // Each line break is kept and prefixed with an HTML break tag, so "a\r\nb" is
                    // sent as "a<br />\r\nb".
                    msg = msg.Replace(Environment.NewLine, "<br />" + Environment.NewLine);
                    if (GARVATROModel.Instance.DataModel.Services.addPinboardMessage(g, msg))
                    {
                        // After a successful post, the view jumps to the first pinboard page and
                        // rebuilds the pager around it.
                        currentPage = 0;
                        GARVATROModel.Instance.DataModel.Services.loadPinboard(GARVATROModel.Instance.OnlineView.CurrentGroupObject.ID, currentPage, 10);
                        updatePager();
                    }
                }
            }
        }

        private void linkOverallHighscore_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupHighScoreControl;
            GARVATROModel.Instance.OnlineView.GroupHighScoreControl.initHighscore();
        }

        private void linkCreateRace_Click(object sender, RoutedEventArgs e)
        {
            // The shared race dialog is reset to defaults before it opens: no title or password,
            // reality off with factor 20, no gear set, and target pulse off with value 65.
            CreateRace cc = GARVATROModel.Instance.CreateRaceControl;
            cc.Title = "";
            cc.Description = "";
            cc.Password = "";
            cc.Reality = false;
            cc.RealityFactor = 20;
            cc.Gearset = GARVATRO.OnlineClient.OnlineGearSet.ogsNone;
            cc.TargetPulse = false;
            cc.TargetPulseValue = 65;
            cc.FixTargetPulseValue = false;
            if (CreateRace.createGroupRace())
            {
                // Device type
                GARVATRO.OnlineClient.OnlineDeviceType dt = (GARVATRO.OnlineClient.OnlineDeviceType)(-1);
                if (GARVATROModel.Instance.DataModel.StudioModus)
                {
                    switch (GARVATROModel.Instance.DataModel.StudioDeviceType)
                    {
                        case GARVATRO.Device.Common.DeviceType.dtErgoMeter:
                            dt = GARVATRO.OnlineClient.OnlineDeviceType.odtRadErgo;
                            break;
                        case GARVATRO.Device.Common.DeviceType.dtLaufband:
                            dt = GARVATRO.OnlineClient.OnlineDeviceType.odtLaufband;
                            break;
                        case GARVATRO.Device.Common.DeviceType.dtPitchCrossTrainer:
                            dt = GARVATRO.OnlineClient.OnlineDeviceType.odtCrossErgo;
                            break;
                        case GARVATRO.Device.Common.DeviceType.dtRuderGeraet:
                            dt = GARVATRO.OnlineClient.OnlineDeviceType.odtRower;
                            break;
                    }
                }
                else if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
                {
                    if (GARVATROModel.Instance.DataModel.CurrentDevice.IsWheelErgometer)
                    {
                        dt = GARVATRO.OnlineClient.OnlineDeviceType.odtRadErgo;
                    }
                    else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometer)
                    {
                        dt = GARVATRO.OnlineClient.OnlineDeviceType.odtCrossErgo;
                    }
                    else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                    {
                        dt = GARVATRO.OnlineClient.OnlineDeviceType.odtLaufband;
                    }
                    else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
                    {
                        dt = GARVATRO.OnlineClient.OnlineDeviceType.odtRower;
                    }
                }

                // Reality
                int reality = cc.Reality ? cc.RealityFactor : 0;
                // TargetPulse
                int targetpulse = cc.TargetPulse ? cc.TargetPulseValue : -1;

                // Create Race
                RaceObject group = new RaceObject();
                group.Title = cc.Title;
                group.Author = new EvvoVan.Race.UserObject();
                group.Author.ID = GARVATROModel.Instance.DataModel.Services.UserID;
                group.Automatic = 0;
                group.Description = cc.Description;
                group.DeviceType = (int)dt;
                group.GearSet = (int)cc.Gearset;
                group.GroupID = GARVATROModel.Instance.OnlineView.CurrentGroupObject.ID;
                // A member limit of 99 and Automatic 0 are fixed. The start time from the dialog
                // is converted to UTC before sending.
                group.MaxMembers = 99;
                group.Password = cc.Password;
                group.RealityFactor = reality;
                group.StartTime = cc.StartTime.ToUniversalTime();
                group.TargetPulse = targetpulse;
                group.TrackID = (ulong)cc.SelectedCourse.ID;
                group.FixTargetPulse = cc.FixTargetPulseValue;
                group.StartDistance = (float)cc.StartDistance;
                group.TargetDistance = (float)cc.TargetDistance;
                group.RouteStartPointID = cc.SelectedCourse.StartPointID;
                group.RouteEndPointID = cc.SelectedCourse.EndPointID;
                group.HeadwindDirection = (float)(cc.UseHeadwind ? cc.HeadwindDirection : -1);
                group.HeadwindSpeed = (float)(cc.UseHeadwind ? cc.HeadwindSpeed : -1);

                // If the server lacks the selected track, the local course is uploaded first. A
                // missing local course or a failed upload shows an error and returns before any
                // race is created. The waiting indicator is hidden on both outcomes of the upload.
                if (!GARVATROModel.Instance.DataModel.Services.hasTrack((ulong)cc.SelectedCourse.ID))
                {
                    GARVATRO.CourseManager.Course course = GARVATRO.CourseManager.Manager.Instance.getCourse((ulong)cc.SelectedCourse.ID);
                    if (course != null)
                    {
                        GARVATROModel.Instance.ShowWaiting(true, Application.Current.Resources["Lobby_SendingTour"] as string, false);
                        if (!GARVATROModel.Instance.DataModel.Services.uploadTrack(course))
                        {
                            GARVATROModel.Instance.ShowWaiting(false);
                            MessageBoxControl.ShowError(Application.Current.Resources["Lobby_SendingTourFailed"] as string);
                            return;
                        }
                        else
                        {
                            GARVATROModel.Instance.ShowWaiting(false);
                        }
                    }
                    else
                    {
                        MessageBoxControl.ShowError(Application.Current.Resources["Lobby_TourNotFound"] as string);
                        return;
                    }
                }

                if (!GARVATROModel.Instance.DataModel.Services.createGroupRace(group))
                {
                    MessageBoxControl.ShowError(Application.Current.Resources["Msg_ErrorCreatingRace"] as string);
                }
                else
                {
                    // The new race is not added here. Reloading group races lets it arrive through
                    // the GroupRaces branch of Services_PropertyChanged.
                    GARVATROModel.Instance.DataModel.Services.loadGroupRaces(GARVATROModel.Instance.OnlineView.CurrentGroupObject.ID);
                }
            }
        }

        private void linkShowRaces_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the full race list and starts its load.
            GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupRacesControl;
            GARVATROModel.Instance.OnlineView.GroupRacesControl.initRaces();
        }

        private void linkShowRace_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is expected to carry the RaceObject of the clicked item. Other senders or
            // tags are ignored.
            if (sender is Hyperlink && (sender as Hyperlink).Tag is RaceObject)
            {
                RaceObject r = (sender as Hyperlink).Tag as RaceObject;
                GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.RaceViewControl;
                GARVATROModel.Instance.OnlineView.CurrentRaceObject = r;
                // This control is passed to initRace, so the race view receives a reference back
                // to it.
                GARVATROModel.Instance.OnlineView.RaceViewControl.initRace(this);
            }
        }

        /// <summary>
        /// Routes a loaded avatar stream to the view object it was requested for. Objects of any
        /// other type are ignored, and the stream is not used here.
        /// </summary>
        public void setAvatarImage(object User, System.IO.MemoryStream ms)
        {
            if (User is GroupMemberView)
            {
                (User as GroupMemberView).AvatarReady(ms);
            }
            else if (User is PinboardMessageView)
            {
                (User as PinboardMessageView).AvatarReady(ms);
            }
            else if (User is RaceUserView)
            {
                (User as RaceUserView).AvatarReady(ms);
            }
        }

        private void linkRemoveAnnouncement_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink && (sender as Hyperlink).Tag is RaceObject)
            {
                RaceObject r = (sender as Hyperlink).Tag as RaceObject;
                // Only the service call is made here. No list in this control is refreshed.
                GARVATROModel.Instance.DataModel.Services.removeAnnouncement(r);
            }
        }

        private void linkAnnounce_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink && (sender as Hyperlink).Tag is RaceObject)
            {
                RaceObject r = (sender as Hyperlink).Tag as RaceObject;
                // This mirrors the remove handler, using addAnnouncement with the race from the
                // link's Tag.
                GARVATROModel.Instance.DataModel.Services.addAnnouncement(r);
            }
        }

        private void linkAccept_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink && (sender as Hyperlink).Tag is GroupMemberView)
            {
                GroupMemberView m = (sender as Hyperlink).Tag as GroupMemberView;
                // True approves the pending member by MemberID. The decline handler below passes
                // false.
                GARVATROModel.Instance.DataModel.Services.agreeMembership(m.MemberID, true);
            }
        }

        private void linkDecline_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink && (sender as Hyperlink).Tag is GroupMemberView)
            {
                GroupMemberView m = (sender as Hyperlink).Tag as GroupMemberView;
                GARVATROModel.Instance.DataModel.Services.agreeMembership(m.MemberID, false);
            }
        }

        private void lbPinboard_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }

    /// <summary>
    /// Shows an element only when the current user is a member of the bound group with an agreed
    /// membership. A null group gives Collapsed.
    /// </summary>
    [ValueConversion(typeof(GroupObject), typeof(Visibility))]
    public class HasAgreementToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            foreach (GroupMember member in (value as GroupObject).Members)
            {
                if (member.User.ID == GARVATROModel.Instance.DataModel.Services.UserID && member.MembershipAgreed)
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(GroupObject), typeof(Visibility))]
    public class NotHasAgreementToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// This is the exact inverse of HasAgreementToVisibilityConverter, except that a null group
        /// gives Visible.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Visible;
            }
            foreach (GroupMember member in (value as GroupObject).Members)
            {
                if (member.User.ID == GARVATROModel.Instance.DataModel.Services.UserID && member.MembershipAgreed)
                {
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps the numeric device type codes 1 to 4 to localized resource strings. Any other code
    /// gives an empty string.
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class OnlineDeviceTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int t = (int)value;
            switch (t)
            {
                case 1:
                    return Application.Current.Resources["DeviceType_Treadmill"] as string;
                case 2:
                    return Application.Current.Resources["DeviceType_CrossErgo"] as string;
                case 3:
                    return Application.Current.Resources["DeviceType_WheelErgo"] as string;
                case 4:
                    return Application.Current.Resources["DeviceType_RUDER"] as string;
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(int), typeof(string))]
    public class OnlineGearSetToStringConverter : IValueConverter
    {
        /// <summary>
        /// Maps gear set codes 0 to 4 to localized names, where 0 means "not set". Any other code
        /// gives an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int t = (int)value;
            switch (t)
            {
                case 0:
                    return Application.Current.Resources["GearSet_NotSet"] as string;
                case 1:
                    return Application.Current.Resources["GearSet_Rennrad"] as string;
                case 2:
                    return Application.Current.Resources["GearSet_Tourenrad"] as string;
                case 3:
                    return Application.Current.Resources["GearSet_MTB"] as string;
                case 4:
                    return Application.Current.Resources["GearSet_Racer"] as string;
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(int), typeof(string))]
    public class OnlineTargetPulseToStringConverter : IValueConverter
    {
        /// <summary>
        /// Treats the value as a target pulse percentage and shows it together with beats per
        /// minute. Zero or less, such as the -1 sent when target pulse is off, shows the "off"
        /// text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int p = (int)value;
            string e = "false";
            if (parameter != null && parameter is string)
            {
                // A string parameter of "true" forces the default maximum of 200, even when a user
                // is logged in.
                e = (string)parameter;
            }
            if (p > 0)
            {
                int maxpulse = 200;
                bool i = (e == "true");
                if (GARVATROModel.Instance.DataModel.CurrentUser != null && !i)
                {
                    // A user's custom maximum pulse takes precedence over their standard MaxPulse.
                    maxpulse = GARVATROModel.Instance.DataModel.CurrentUser.HasCustomMaxPulse ? GARVATROModel.Instance.DataModel.CurrentUser.CustomMaxPulse : GARVATROModel.Instance.DataModel.CurrentUser.MaxPulse;
                }
                // Beats per minute are the percentage times the maximum pulse over 100, rounded.
                // For 65% and a maximum of 180, 117 is shown. For 65% with the default of 200, 130
                // is shown.
                return String.Format(Application.Current.Resources["Race_TargetPulse"] as string, p, (int)Math.Round(p * maxpulse / 100.0));
            }
            else
            {
                return Application.Current.Resources["Race_TargetPulseOff"] as string;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
