/*
 * Lists the groups the user has not joined whose titles match the typed words, and lets the user
 * join one. initSearch clears the results and the form, disables the search button and asks the
 * services to refresh all groups. When the services then announce an "AllGroups" change, the
 * button is enabled and the search runs. Each search rebuilds groupList, which is bound to the
 * list box on load. The box is then refreshed by hand because a plain List sends no change
 * notices.
 */
using System.Windows;
using GARVATRO.OnlineClient;
using EvvoVan.Group;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GARVATRO.Controls;

namespace GARVATRO
{
    /// <summary>
    /// all in one search element
    /// </summary>
    public partial class SearchGroup
    {
        /// <summary>
        /// list with result of search
        /// </summary>
        private List<GroupObject> groupList = new List<GroupObject>();

        /// <summary>
        /// Init Element
        /// </summary>
        public SearchGroup()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(SearchGroup_Loaded);
            // The handler is attached to the shared services object, so it runs for every property
            // change the services announce. Only "AllGroups" is acted on.
            GARVATROModel.Instance.DataModel.Services.PropertyChanged += new PropertyChangedEventHandler(Services_PropertyChanged);
        }

        private void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AllGroups")
            {
                this.btSearch.IsEnabled = true;
                // Null sender and args are enough here because btSearch_Click reads neither.
                this.btSearch_Click(null, null);
            }
        }

        /// <summary>
        /// Clear Element of result
        /// </summary>
        public void initSearch()
        {
            this.groupList.Clear();
            this.lbSearchGroups.Items.Refresh();
            this.tbGroupName.Text = "";
            this.cbOnlyOpen.IsChecked = false;
            // The button stays disabled until the "AllGroups" notice arrives, so no search runs
            // against a stale group list.
            this.btSearch.IsEnabled = false;
            GARVATROModel.Instance.DataModel.Services.updateAllGroups();
        }

        /// <summary>
        /// Initialisation onload event
        /// </summary>
        /// <param name="sender">objects this event</param>
        /// <param name="e">arg</param>
        private void SearchGroup_Loaded(object sender, RoutedEventArgs e)
        {
            // groupList is bound once here and refilled in place afterwards, so the binding stays
            // valid.
            this.lbSearchGroups.ItemsSource = this.groupList;
        }

        /// <summary>
        /// Searching for groups
        /// </summary>
        /// <param name="sender">objects this event</param>
        /// <param name="e">arg</param>
        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            this.groupList.Clear();
            // Matching ignores case, because the query and each title are both lowered. The query
            // is split on single spaces, so "red fox" needs a title containing both "red" and
            // "fox", in any order. Two spaces in a row give an empty term, which every title
            // contains.
            String searchname = tbGroupName.Text.ToLower();
            String[] names = searchname.Split(' ');
            foreach (GroupObject group in GARVATROModel.Instance.DataModel.Services.AllGroups)
            {
                bool ok = true;
                // Groups the user already belongs to are never listed.
                if (GARVATROModel.Instance.DataModel.Services.isGroupJoined(group.ID))
                    ok = false;
                // An empty query skips the word test, so every group that is not joined passes it.
                if (searchname != "" && ok)
                {
                    foreach (String n in names)
                    {
                        if (!group.Title.ToLower().Contains(n))
                        {
                            ok = false;
                            break;
                        }
                    }
                }

                // With the only-open box ticked, groups that require agreement are dropped.
                if ((bool)cbOnlyOpen.IsChecked && group.RequireAgreement)
                    ok = false;

                if (ok)
                {
                    this.groupList.Add(group);
                }
            }

            this.lbSearchGroups.Items.Refresh();
        }

        /// <summary>
        /// Clicked on back button
        /// </summary>
        /// <param name="sender">objects this event</param>
        /// <param name="e">arg</param>
        private void btBack_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupListControl;
        }

        private void linkJoinGroup_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Documents.Hyperlink &&
                (sender as System.Windows.Documents.Hyperlink).Tag is GroupObject)
            {
                GroupObject goref = ((sender as System.Windows.Documents.Hyperlink).Tag as GroupObject);
                // After the join request, the view goes back to the group list whatever the
                // outcome.
                GARVATROModel.Instance.DataModel.Services.joinGroup(goref);
                GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupListControl;
            }
        }
    }
}
