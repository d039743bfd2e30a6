/*
 * Shows the current team's profile: agreed and pending members, a pinboard paged ten messages at a
 * time, the top seven highscore entries, and actions to edit, leave or delete the team, accept or
 * decline members and post messages. Pinboard and highscore data arrive through the shared
 * services' PropertyChanged event, which refills the bound lists. A "UserTeam" notice makes that
 * team the current one and re-runs initTeam. initTeam compares the current team with lastTeam to
 * decide how much to reload. updatePager rebuilds the page links from the team's message count.
 * All lists are plain Lists, so each change is followed by Items.Refresh.
 */
using System.Windows;
using System.Windows.Media;
using GARVATRO.OnlineClient;
using EvvoVan.Team;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Windows.Documents;
using GARVATRO.Controls;
using System.Windows.Controls;

namespace GARVATRO
{
    /// <summary>
    /// Element of team profile
    /// </summary>
    public partial class TeamControl
    {
        /// <summary>
        /// Last used team
        /// </summary>
        private TeamObject lastTeam = null;

        /// <summary>
        /// Current pinboardpage
        /// </summary>
        private int currentPage = 0;

        /// <summary>
        /// entries for highscore
        /// </summary>
        private List<TeamHighScore> _highscoreList = new List<TeamHighScore>();
        /// <summary>
        /// MEmberlist with objects of members
        /// </summary>
        private List<GroupMemberView> _members = new List<GroupMemberView>();
        /// <summary>
        /// list of members waiting for agreement
        /// </summary>
        private List<GroupMemberView> _nomembers = new List<GroupMemberView>();
        /// <summary>
        /// entries for pinboard
        /// </summary>
        private List<PinboardMessageView> _pinboard = new List<PinboardMessageView>();

        /// <summary>
        /// Init Element
        /// </summary>
        public TeamControl()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(TeamControl_Loaded);
            // The handler is attached to the shared services object and reacts only to the three
            // property names it checks.
            GARVATROModel.Instance.DataModel.Services.PropertyChanged += new PropertyChangedEventHandler(Services_PropertyChanged);
        }

        /// <summary>
        /// Returns the list box's ScrollViewer by assuming its first visual child is a Grid whose
        /// second child is that viewer. It returns null before the control is loaded, when the tree
        /// has another shape, or when looking it up throws.
        /// </summary>
        private System.Windows.Controls.ScrollViewer FindScroll(ListBox lb)
        {
            if (!IsLoaded)
                return null;
            try
            {
                // GetChild throws when the box has no visual children yet; the empty catch turns
                // that into a null result.
                Object g = VisualTreeHelper.GetChild(lb, 0);
                if (g != null && (g is Grid))
                {
                    Grid gr = g as Grid;
                    if (gr.Children.Count > 1)
                    {
                        UIElement u = gr.Children[1];
                        if (u != null && u is System.Windows.Controls.ScrollViewer)
                            return u as System.Windows.Controls.ScrollViewer;
                    }
                }
            }
            catch (Exception)
            { }

            return null;
        }


        private void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The pinboard is rebuilt in full from the services' message list, wrapping each
            // message in a PinboardMessageView for display.
            if (e.PropertyName == "TeamPinboardMessages")
            {
                _pinboard.Clear();
                foreach (EvvoVan.Team.TeamPinboardMessage tpm in GARVATROModel.Instance.DataModel.Services.TeamPinboardMessages)
                    _pinboard.Add(new PinboardMessageView(tpm));

                this.lbPinboard.Items.Refresh();

                // After a refill, the list scrolls back to its top. This is skipped when there are
                // no messages or no viewer can be found.
                if (_pinboard.Count > 0)
                {
                    System.Windows.Controls.ScrollViewer sv = FindScroll(lbPinboard);
                    if (sv != null)
                        sv.ScrollToHome();
                }
            }
            else
                if (e.PropertyName == "TeamHighscore")
                {
                    _highscoreList.Clear();
                    // Only the first seven entries are copied. With three entries, all three are
                    // shown.
                    for (int i = 0; i < GARVATROModel.Instance.DataModel.Services.TeamHighscore.Count && i < 7; i++)
                        _highscoreList.Add(GARVATROModel.Instance.DataModel.Services.TeamHighscore[i]);

                    this.lbHiscore.Items.Refresh();
                }
                else
                    if (e.PropertyName == "UserTeam")
                    {
                        // The services' team becomes the current team, and initTeam(true) treats
                        // this as an update.
                        GARVATROModel.Instance.OnlineView.CurrentTeamObject = GARVATROModel.Instance.DataModel.Services.UserTeam;
                        this.initTeam(true);
                    }

        }

        /// <summary>
        /// Initialisation onload event
        /// </summary>
        /// <param name="sender">objects this event</param>
        /// <param name="e">arg</param>
        private void TeamControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This request is what later brings the "UserTeam" notice that fills the view.
            GARVATROModel.Instance.DataModel.Services.updateMyTeam();

            // Binding happens once on load; later updates refill these same List instances.
            this.lbPinboard.ItemsSource = this._pinboard;
            this.lbHiscore.ItemsSource = this._highscoreList;
            this.lbMembers.ItemsSource = this._members;
            this.lbNoMembers.ItemsSource = this._nomembers;
        }

        /// <summary>
        /// initalize the Team view
        /// </summary>
        /// <param name="updater">is a normal update only</param>
        public void initTeam(bool updater)
        {
            // The full path runs when there is no previous team, no current team, or the team ID
            // has changed. The else path handles a refresh of the same team.
            if (lastTeam == null || GARVATROModel.Instance.OnlineView.CurrentTeamObject == null || lastTeam.ID != GARVATROModel.Instance.OnlineView.CurrentTeamObject.ID)
            {
                this._members.Clear();
                this._nomembers.Clear();
                if (GARVATROModel.Instance.OnlineView.CurrentTeamObject != null)
                    foreach (TeamMember member in GARVATROModel.Instance.OnlineView.CurrentTeamObject.Members)
                    {
                        // Members are split by MembershipAgreed: agreed members go to _members,
                        // pending ones to _nomembers, where linkAccept and linkDecline act on
                        // them.
                        if (member.MembershipAgreed)
                            this._members.Add(new GroupMemberView(member));
                        else
                            this._nomembers.Add(new GroupMemberView(member));
                    }
                this.lbMembers.Items.Refresh();
                this.lbNoMembers.Items.Refresh();

                // For a new team, the pinboard goes back to page 0 and loads its first ten
                // messages, unless this is an update while another page is shown. In that case the
                // page and pager are kept as they are.
                if (!updater || this.currentPage == 0)
                {
                    this.currentPage = 0;
                    if (GARVATROModel.Instance.OnlineView.CurrentTeamObject != null)
                        GARVATROModel.Instance.DataModel.Services.loadTeamPinboard(GARVATROModel.Instance.OnlineView.CurrentTeamObject.ID, 0, 10);
                    this.updatePager();
                }

                if (GARVATROModel.Instance.OnlineView.CurrentTeamObject != null)
                    GARVATROModel.Instance.DataModel.Services.loadTeamHighscore(GARVATROModel.Instance.OnlineView.CurrentTeamObject.ID);
            }
            else
            {
                this._members.Clear();
                this._nomembers.Clear();
                if (GARVATROModel.Instance.OnlineView.CurrentTeamObject != null)
                    foreach (TeamMember member in GARVATROModel.Instance.OnlineView.CurrentTeamObject.Members)
                    {
                        if (member.MembershipAgreed)
                            this._members.Add(new GroupMemberView(member));
                        else
                            this._nomembers.Add(new GroupMemberView(member));
                    }
                this.lbMembers.Items.Refresh();
                this.lbNoMembers.Items.Refresh();

                // For the same team, the first ten pinboard messages are reloaded only when the
                // message count differs from lastTeam's. currentPage and the pager are left
                // unchanged.
                if (GARVATROModel.Instance.OnlineView.CurrentTeamObject.PinboardMessageCount != lastTeam.PinboardMessageCount)
                    GARVATROModel.Instance.DataModel.Services.loadTeamPinboard(GARVATROModel.Instance.OnlineView.CurrentTeamObject.ID, 0, 10);

                // The highscore is reloaded on every call in both branches.
                GARVATROModel.Instance.DataModel.Services.loadTeamHighscore(GARVATROModel.Instance.OnlineView.CurrentTeamObject.ID);
            }

            // Stored after both branches so the next call can compare IDs and message counts.
            lastTeam = GARVATROModel.Instance.OnlineView.CurrentTeamObject;
        }

        /// <summary>
        /// update the pinboard pager
        /// </summary>
        private void updatePager()
        {
            // The pager is cleared first, so with no team, or a single page, it stays empty.
            this.spPinboardPager.Children.Clear();

            if (GARVATROModel.Instance.OnlineView.CurrentTeamObject == null)
                return;
            // Rounds up to whole pages of ten. With 23 messages, 2.3 rounds to 2, which is less
            // than 2.3, so maxCount is 3. With 20 messages, 2.0 gives exactly 2. With 0 messages,
            // maxCount is 0.
            double messageCount = (double)(GARVATROModel.Instance.OnlineView.CurrentTeamObject.PinboardMessageCount) / (double)10;
            if (messageCount > Math.Round(messageCount))
                messageCount = Math.Round(messageCount) + 1;
            else
                messageCount = Math.Round(messageCount);
            int maxCount = (int)(messageCount);

            // Keeps currentPage inside 0 to maxCount-1. With maxCount 0 it first becomes -1, then
            // the next check sets it back to 0.
            if (this.currentPage >= maxCount)
                this.currentPage = maxCount - 1;
            if (this.currentPage < 0)
                this.currentPage = 0;

            // Links are shown only for more than one page. The selected page gets a Navy
            // background.
            if (maxCount > 1)
            {
                TextBlock tb = new TextBlock();
                if (this.currentPage == 0)
                    tb.Background = System.Windows.Media.Brushes.Navy;

                tb.Margin = new Thickness(10, 0, 10, 0);
                Hyperlink hb = new Hyperlink();
                hb.Inlines.Add(new Run((String)Application.Current.Resources["Pager_Begin"]));
                hb.Tag = 0;
                hb.Click += new RoutedEventHandler(this.link_Click);
                tb.Inlines.Add(hb);
                this.spPinboardPager.Children.Add(tb);

                // Begin and End links always cover pages 0 and maxCount-1, so the loop shows only
                // the pages in between. With 5 pages it gives begin 1 and end 4, labelled "2" to
                // "4". With 20 pages and currentPage 10, begin is 6 and end is 15, so the links
                // read "7" to "15".
                int begin = 1;
                int end = maxCount - 1;
                if (maxCount > 9)
                {
                    begin = this.currentPage - 4;
                    if (begin < 1)
                        begin = 1;
                    end = begin + 9;

                    if (end > maxCount - 1)
                        end = maxCount - 1;
                }

                // end is exclusive, so at most nine numbered links appear between Begin and End.
                for (int i = begin; i < end; i++)
                {

                    tb = new TextBlock();
                    if (i == this.currentPage)
                        tb.Background = System.Windows.Media.Brushes.Navy;

                    tb.Margin = new Thickness(10, 0, 10, 0);
                    hb = new Hyperlink();
                    hb.Inlines.Add(new Run((i + 1).ToString()));
                    // The zero-based page index is stored in Tag, and link_Click reads it back.
                    hb.Tag = i;
                    hb.Click += new RoutedEventHandler(this.link_Click);
                    tb.Inlines.Add(hb);
                    this.spPinboardPager.Children.Add(tb);

                }

                tb = new TextBlock();
                if (this.currentPage == maxCount - 1)
                    tb.Background = System.Windows.Media.Brushes.Navy;
                tb.Margin = new Thickness(10, 0, 10, 0);
                hb = new Hyperlink();
                hb.Inlines.Add(new Run((String)Application.Current.Resources["Pager_End"]));
                // The End link points to the last page, index maxCount-1.
                hb.Tag = maxCount - 1;
                hb.Click += new RoutedEventHandler(this.link_Click);
                tb.Inlines.Add(hb);
                this.spPinboardPager.Children.Add(tb);
            }
        }

        private void link_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the page that is already shown does nothing. Any other page loads ten
            // messages starting at that page index and redraws the pager.
            int page = (int)(sender as Hyperlink).Tag;
            if (page != this.currentPage)
            {
                this.currentPage = page;
                GARVATROModel.Instance.DataModel.Services.loadTeamPinboard(GARVATROModel.Instance.OnlineView.CurrentTeamObject.ID, this.currentPage, 10);
                this.updatePager();
            }
        }

        /// <summary>
        /// edit the team
        /// </summary>
        /// <param name="sender">objects this event</param>
        /// <param name="e">arg</param>
        private void btEditTeam_Click(object sender, RoutedEventArgs e)
        {
            EvvoVan.Team.TeamObject ot = GARVATROModel.Instance.OnlineView.CurrentTeamObject;
            if (ot != null)
            {
                // The dialog edits a copy, so the shown team is changed only after the dialog is
                // confirmed and updateTeam succeeds.
                EvvoVan.Team.TeamObject t = new EvvoVan.Team.TeamObject();
                t.Name = ot.Name;
                t.ShortName = ot.ShortName;
                t.Description = ot.Description;
                t.RequireAgreement = ot.RequireAgreement;
                t.ID = ot.ID;
                t.CreationDate = ot.CreationDate;
                t.Owner = ot.Owner;
                if (EditTeamControl.editTeam(t))
                {
                    if (GARVATROModel.Instance.DataModel.Services.updateTeam(t))
                    {

                        // Only the four editable fields are copied back. ID, CreationDate and
                        // Owner stay as they were.
                        ot.Name = t.Name;
                        ot.ShortName = t.ShortName;
                        ot.Description = t.Description;
                        ot.RequireAgreement = t.RequireAgreement;
                        // Assigning null first means the second assignment replaces a different
                        // value, even though ot is the same object.
                        GARVATROModel.Instance.OnlineView.CurrentTeamObject = null;
                        GARVATROModel.Instance.OnlineView.CurrentTeamObject = ot;
                        // The DataContext, description and title bindings are pushed again so the
                        // edited values appear.
                        this.GetBindingExpression(FrameworkElement.DataContextProperty).UpdateTarget();
                        this.tbDesc.GetBindingExpression(System.Windows.Controls.TextBlock.TextProperty).UpdateTarget();
                        this.lbTitle.GetBindingExpression(System.Windows.Controls.Label.ContentProperty).UpdateTarget();
                    }
                    else
                        MessageBoxControl.ShowError((String)Application.Current.Resources["Msg_ChangesNotSaved"]);
                }
            }
        }

        /// <summary>
        /// Clicked leave button
        /// </summary>
        /// <param name="sender">objects this event</param>
        /// <param name="e">arg</param>
        private void btLeaveTeam_Click(object sender, RoutedEventArgs e)
        {
            if (GARVATROModel.Instance.OnlineView.CurrentTeamObject != null)
            {
                // The team owner is asked whether to delete the team; any other member is asked
                // whether to leave it. Nothing happens unless the answer is Yes.
                if ((GARVATROModel.Instance.OnlineView.CurrentTeamObject as TeamObject).Owner.ID == GARVATROModel.Instance.DataModel.Services.UserID)
                {
                    if (MessageBoxControl.Question((String)Application.Current.Resources["Msg_DeleteTeam"], true) == MessageBoxControl.MessageResult.Yes)
                        GARVATROModel.Instance.DataModel.Services.deleteTeam(GARVATROModel.Instance.OnlineView.CurrentTeamObject);
                }
                else
                {
                    if (MessageBoxControl.Question((String)Application.Current.Resources["Msg_LeaveTeam"], true) == MessageBoxControl.MessageResult.Yes)
                        GARVATROModel.Instance.DataModel.Services.leaveTeam(GARVATROModel.Instance.OnlineView.CurrentTeamObject);
                }
            }
        }

        /// <summary>
        /// Clicked on highscore
        /// </summary>
        /// <param name="sender">objects this event</param>
        /// <param name="e">arg</param>
        private void linkOverallHighscore_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the overall highscore view and then initialises it.
            GARVATROModel.Instance.OnlineView.CurrentTeamView = GARVATROModel.Instance.OnlineView.TeamHighScoreControl;
            GARVATROModel.Instance.OnlineView.TeamHighScoreControl.initHighscore();
        }

        private void linkAccept_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Documents.Hyperlink &&
                    (sender as System.Windows.Documents.Hyperlink).Tag is GroupMemberView)
            {
                GroupMemberView tmoref = ((sender as System.Windows.Documents.Hyperlink).Tag as GroupMemberView);
                // Accepts the pending member by MemberID; linkDecline below sends the same call
                // with false.
                GARVATROModel.Instance.DataModel.Services.agreeTeamMembership(tmoref.MemberID, true);
            }
        }

        private void linkDecline_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Documents.Hyperlink &&
                    (sender as System.Windows.Documents.Hyperlink).Tag is GroupMemberView)
            {
                GroupMemberView tmoref = ((sender as System.Windows.Documents.Hyperlink).Tag as GroupMemberView);
                // Declines the pending member by MemberID.
                GARVATROModel.Instance.DataModel.Services.agreeTeamMembership(tmoref.MemberID, false);
            }
        }

        private void linkWriteMessage_Click(object sender, RoutedEventArgs e)
        {
            TeamObject group = GARVATROModel.Instance.OnlineView.CurrentTeamObject;
            if (group != null)
            {
                if (WriteGroupMessageControl.writeMessage())
                {
                    String text = GARVATROModel.Instance.OnlineView.WriteGroupMessageControl.getMessage();
                    // Each line break gets "<br />" placed before it, so "a", newline, "b" becomes
                    // "a<br />", newline, "b".
                    text = text.Replace(Environment.NewLine, "<br />" + Environment.NewLine);
                    if (GARVATROModel.Instance.DataModel.Services.addTeamPinboardMessage(group, text))
                    {
                        // After a successful post, the view jumps to page 0, reloads its first ten
                        // messages and redraws the pager.
                        this.currentPage = 0;
                        GARVATROModel.Instance.DataModel.Services.loadTeamPinboard(GARVATROModel.Instance.OnlineView.CurrentTeamObject.ID, this.currentPage, 10);
                        this.updatePager();
                    }
                }
            }
        }
    }
}
