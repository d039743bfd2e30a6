/*
 * Lists the teams the user has not joined whose name or short name matches the typed words, and
 * lets the user join a team or create a new one. initSearch resets the form, disables searching
 * and asks the services to refresh all teams. The "AllTeams" change notice then enables the button
 * and runs the search. Each search rebuilds teamList, which is bound to the list box on load, and
 * then refreshes the box by hand.
 */
using System.Windows;
using GARVATRO.OnlineClient;
using EvvoVan.Team;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GARVATRO.Controls;

namespace GARVATRO
{
    /// <summary>
    /// all in one search element
    /// </summary>
    public partial class SearchTeam
    {
        /// <summary>
        /// list with result of search
        /// </summary>
        private List<TeamObject> teamList = new List<TeamObject>();

        /// <summary>
        /// Init Element
        /// </summary>
        public SearchTeam()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(SearchTeam_Loaded);
            // The handler is attached to the shared services object, so it sees every change the
            // services announce. Only "AllTeams" is acted on.
            GARVATROModel.Instance.DataModel.Services.PropertyChanged += new PropertyChangedEventHandler(Services_PropertyChanged);
        }

        private void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AllTeams")
            {
                this.btSearch.IsEnabled = true;
                // Null arguments are enough because btSearch_Click reads neither.
                this.btSearch_Click(null, null);
            }
        }

        /// <summary>
        /// Clear Element of result
        /// </summary>
        public void initSearch()
        {
            this.teamList.Clear();
            this.lbSearchTeams.Items.Refresh();
            this.tbTeamName.Text = "";
            this.cbOnlyOpen.IsChecked = false;
            this.btSearch.IsEnabled = false;
            GARVATROModel.Instance.DataModel.Services.updateAllTeams();
        }

        /// <summary>
        /// Initialisation onload event
        /// </summary>
        /// <param name="sender">objects this event</param>
        /// <param name="e">arg</param>
        private void SearchTeam_Loaded(object sender, RoutedEventArgs e)
        {
            this.lbSearchTeams.ItemsSource = this.teamList;
        }

        /// <summary>
        /// Searching for teams
        /// </summary>
        /// <param name="sender">objects this event</param>
        /// <param name="e">arg</param>
        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.teamList.Clear();
                // Every typed word must appear, ignoring case, in either the name or the short
                // name. For example, the query "ab gam" matches a team named "Gamma" with the
                // short name "AB": "ab" is found in the short name and "gam" in the name.
                String searchname = tbTeamName.Text.ToLower();
                String[] names = searchname.Split(' ');
                foreach (TeamObject team in GARVATROModel.Instance.DataModel.Services.AllTeams)
                {
                    bool ok = true;
                    // Teams the user already belongs to are never listed.
                    if (GARVATROModel.Instance.DataModel.Services.isTeamJoined(team.ID))
                        ok = false;
                    if (searchname != "" && ok)
                    {
                        foreach (String n in names)
                        {
                            if (!team.Name.ToLower().Contains(n) && !team.ShortName.ToLower().Contains(n))
                            {
                                ok = false;
                                break;
                            }
                        }
                    }

                    // A null check box state counts as unticked, so open and agreement-only teams
                    // are both kept.
                    if (cbOnlyOpen.IsChecked != null)
                        if ((bool)cbOnlyOpen.IsChecked && team.RequireAgreement)
                            ok = false;

                    if (ok)
                    {
                        this.teamList.Add(team);
                    }
                }

                this.lbSearchTeams.Items.Refresh();
            }
            catch (Exception ex)
            {
                // Any failure during the search is only written to the trace output. The refresh
                // inside the try is then skipped, so the box may not show the partly rebuilt list.
                System.Diagnostics.Trace.WriteLine("GARVATRO::SearchTeam::btSearch_Click: " + ex.Message);
                System.Diagnostics.Trace.WriteLine(ex.StackTrace);
            }
        }

        private void linkJoinTeam_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Documents.Hyperlink &&
                    (sender as System.Windows.Documents.Hyperlink).Tag is TeamObject)
            {
                TeamObject tref = ((sender as System.Windows.Documents.Hyperlink).Tag as TeamObject);
                // Unlike the group search, joining a team does not change the current view.
                GARVATROModel.Instance.DataModel.Services.joinTeam(tref);
            }
        }

        private void btCreateTeam_Click(object sender, RoutedEventArgs e)
        {
            EvvoVan.Team.TeamObject tobj = new EvvoVan.Team.TeamObject();
            // The empty team is filled in by the edit dialog. createTeam is called only if the
            // dialog returns true, and a false result from it shows the resource error message.
            if (EditTeamControl.editTeam(tobj))
            {
                if (!GARVATROModel.Instance.DataModel.Services.createTeam(tobj))
                    MessageBoxControl.ShowError((String)Application.Current.Resources["Msg_ErrorCreatingTeam"]);
            }
        }
    }
}
