/*
 * Shows the user's groups in two lists: lbMyGroups holds the groups whose creator ID matches the
 * own user, and lbGroups holds all the others. The two List fields become the ItemsSource once, on
 * Loaded. After that, loadGroups refills them in place on Loaded and whenever the services report
 * a "UserGroups" change. Links and double-clicks open a group by switching the online view to the
 * group control, storing the group and calling initGroup(false). Creating and leaving a group go
 * through the services. Two converters turn a GroupObject into a Visibility based on whether the
 * current user created it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using EvvoVan.Group;
using System.ComponentModel;
using GARVATRO.Controls;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for GroupList.xaml
    /// </summary>
    public partial class GroupList : UserControl
    {
        /// <summary>
        /// Both lists are mutated in place and never replaced, because the ListBoxes hold these
        /// exact instances as ItemsSource from GroupList_Loaded on.
        /// </summary>
        private List<GroupObject> leaderGroups = new List<GroupObject>();
        private List<GroupObject> memberGroups = new List<GroupObject>();

        public GroupList()
        {
            InitializeComponent();
            GARVATROModel.Instance.DataModel.Services.PropertyChanged += Services_PropertyChanged;
            this.Loaded += GroupList_Loaded;
        }

        private void GroupList_Loaded(object sender, RoutedEventArgs e)
        {
            lbMyGroups.ItemsSource = leaderGroups;
            lbGroups.ItemsSource = memberGroups;

            loadGroups();
        }

        private void loadGroups()
        {
            // The lists are emptied first so that each rebuild reflects only the current
            // UserGroups, with no duplicates.
            leaderGroups.Clear();
            memberGroups.Clear();

            // An exception during the loop is swallowed. The lists keep whatever was added before
            // it, and the refresh below still runs.
            try
            {
                foreach (GroupObject go in GARVATROModel.Instance.DataModel.Services.UserGroups)
                {
                    // A group goes to the leader list only when both the own user and the creator
                    // are known and their IDs match. A missing own user or creator puts it in the
                    // member list.
                    if (GARVATROModel.Instance.DataModel.Services.OwnUser != null && go.Creator != null && go.Creator.ID == GARVATROModel.Instance.DataModel.Services.OwnUser.ID)
                    {
                        leaderGroups.Add(go);
                    }
                    else
                    {
                        memberGroups.Add(go);
                    }
                }
            }
            catch (Exception)
            {

            }

            // A plain List raises no collection-change notifications, so the ListBoxes must be
            // told to re-read their items.
            lbMyGroups.Items.Refresh();
            lbGroups.Items.Refresh();
        }

        void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UserGroups")
            {
                loadGroups();
            }
        }

        private void btSearchGroup_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.SearchGroupControl;
            // The view is switched before initSearch is called on the search control.
            GARVATROModel.Instance.OnlineView.SearchGroupControl.initSearch();
        }

        private void linkShowGroup_Click(object sender, RoutedEventArgs e)
        {
            // Each link carries its GroupObject in Tag. Clicks from links whose Tag is anything
            // else are ignored.
            if (sender is Hyperlink && (sender as Hyperlink).Tag is GroupObject)
            {
                GroupObject go = (sender as Hyperlink).Tag as GroupObject;

                GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupControl;
                // The group is stored on OnlineView before initGroup(false) runs. The same three
                // steps are repeated for both double-click handlers.
                GARVATROModel.Instance.OnlineView.CurrentGroupObject = go;
                GARVATROModel.Instance.OnlineView.GroupControl.initGroup(false);
            }
        }

        private void btCreateGroup_Click(object sender, RoutedEventArgs e)
        {
            GroupObject go = new GroupObject();
            // Only an explicit true continues. A false or null result ends the action without
            // contacting the services.
            bool? retVal = EditGroupControl.editGroup(go);
            if (retVal == true)
            {
                // On failure an error text from the application resources is shown. The lists are
                // not touched here.
                if (!GARVATROModel.Instance.DataModel.Services.createGroup(go))
                {
                    MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_ErrorCreatingGroup"]);
                }
            }
        }

        private void lbMyGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lbMyGroups.SelectedItem != null && lbMyGroups.SelectedItem is GroupObject)
            {
                GroupObject go = lbMyGroups.SelectedItem as GroupObject;

                GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupControl;
                GARVATROModel.Instance.OnlineView.CurrentGroupObject = go;
                GARVATROModel.Instance.OnlineView.GroupControl.initGroup(false);
            }
        }

        private void linkLeaveGroup_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink && (sender as Hyperlink).Tag is GroupObject)
            {
                GroupObject go = (sender as Hyperlink).Tag as GroupObject;

                // The confirmation text is the resource "Msg_LeaveGroup" formatted with the group
                // title, and only a Yes answer calls leaveGroup.
                MessageBoxControl.MessageResult result = MessageBoxControl.Question(String.Format((String)Application.Current.Resources["Msg_LeaveGroup"], go.Title), true);
                if (result == MessageBoxControl.MessageResult.Yes)
                {
                    GARVATROModel.Instance.DataModel.Services.leaveGroup(go);
                }
            }
        }

        private void lbGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lbGroups.SelectedItem != null && lbGroups.SelectedItem is GroupObject)
            {
                GroupObject go = lbGroups.SelectedItem as GroupObject;

                GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupControl;
                GARVATROModel.Instance.OnlineView.CurrentGroupObject = go;
                GARVATROModel.Instance.OnlineView.GroupControl.initGroup(false);
            }
        }
    }

    #region MIData converters
    /// <summary>
    /// Returns Visible only when the group's creator ID equals the services' UserID. A null value
    /// or a missing creator yields Collapsed.
    /// </summary>
    [ValueConversion(typeof(GroupObject), typeof(Visibility))]
    public class IsGroupCreatorConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            GroupObject go = value as GroupObject;

            if (go.Creator == null)
            {
                return Visibility.Collapsed;
            }
            
            if (go.Creator.ID == GARVATROModel.Instance.DataModel.Services.UserID)
            {
                return Visibility.Visible;
            }
            
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both converters work one way only, from the group to a Visibility.
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// The exact inverse of IsGroupCreatorConverter: it returns Collapsed only for the current
    /// user's own groups, and Visible for null values or a missing creator.
    /// </summary>
    [ValueConversion(typeof(GroupObject), typeof(Visibility))]
    public class IsNotGroupCreatorConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Visible;
            }

            GroupObject go = value as GroupObject;

            if (go.Creator == null)
            {
                return Visibility.Visible;
            }

            if (go.Creator.ID == GARVATROModel.Instance.DataModel.Services.UserID)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
    #endregion
}
