/*
 * Lets the operator pick one or several users from the user database and manage users and groups.
 * In multi-select mode it shows a checkable tree; otherwise it shows tiles grouped into sections.
 * The static getSingleUser and getMultipleUsers show the shared instance, call initForm, then
 * block in a nested dispatcher frame until CloseControl ends it, and read Apply and the selection
 * afterwards. The tree, tile and key-panel handlers all write selectedUser and selectedGroup, and
 * the apply button's enabled state follows them. Create, edit and delete actions ask for a
 * password first when one is configured, then rebuild both views through updateTree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Infragistics.Collections;
using Infragistics.Controls.Charts;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Menus;

using PELLERIX.Controls;
using PELLERIX.Common;


using GARVATRO.DataModel;
using GARVATRO.Database;

namespace GARVATRO
{
    public partial class UserSelection : UserControl
    {
        /// <summary>
        /// Raised by CloseControl only when the control is not modal, with this control as sender
        /// and null event arguments; OnApply follows a confirmed choice, OnCancel anything else.
        /// </summary>
        public EventHandler OnApply;
        public EventHandler OnCancel;

        /// <summary>
        /// Top-level nodes bound to the tree. getSelectedUsers walks this collection to find
        /// checked users, so it has to be rebuilt together with the tree in updateTree.
        /// </summary>
        private ObservableCollection<BaseNode> itemSource = new ObservableCollection<BaseNode>();

        /// <summary>
        /// Sections of the tile view, filled by AddGroups in pre-order, so a parent section always
        /// comes before its nested sections.
        /// </summary>
        private List<TileUserGroup> tileUserGroups = new List<TileUserGroup>();

        /// <summary>
        /// One tile section: a group and the users shown under it, which can include users of
        /// nested groups folded into the section.
        /// </summary>
        public class TileUserGroup
        {
            public string Name { get; set; } = "";

            public int GroupID { get; set; }

            public UserGroup Group { get; set; }

            /// <summary>
            /// Enclosing section, or null for the root section; Fullname walks this chain.
            /// </summary>
            public TileUserGroup Parent { get; set; }

            public bool IsSelected { get; set; }

            public bool IsExpanded { get; set; } = true;

            public List<GARVATRO.Database.User> Children { get; set; } = new List<GARVATRO.Database.User>();

            /// <summary>
            /// Builds the path by prepending each ancestor's name with a slash, e.g. root "All",
            /// child "Lab", grandchild "A" gives "All/Lab/A"; a section with no Parent returns just
            /// its Name.
            /// </summary>
            public string Fullname
            {
                get
                {
                    TileUserGroup pp = Parent;
                    string name = Name;
                    while (pp != null)
                    {
                        name = pp.Name + "/" + name;
                        pp = pp.Parent;
                    }
                    return name;
                }
            }

        }

        /// <summary>
        /// Result flag. initForm clears it, the apply paths set it before CloseControl, and the
        /// static helpers read it once the frame has ended.
        /// </summary>
        private bool Apply=false;
        private GARVATRO.DataModel.KeyMapperExecuter keyExec;
        /// <summary>
        /// Set by the static helpers only after initForm, because initForm resets it to false. It
        /// makes CloseControl end the dispatcher frame instead of raising events.
        /// </summary>
        private bool modal = false;
        private bool multiselect = false;
        /// <summary>
        /// Static, so there is a single nested message loop for all instances; CloseControl ends
        /// whichever frame was pushed last.
        /// </summary>
        private static System.Windows.Threading.DispatcherFrame dispFrame;

        /// <summary>
        /// The highlighted user, set by tree or tile selection, key navigation or double click. In
        /// multi-select mode it also counts as the result when no user is checked.
        /// </summary>
        private User selectedUser = null;
        /// <summary>
        /// Group that new users or groups are created under; when it is null, the root group is
        /// used instead.
        /// </summary>
        private UserGroup selectedGroup = null;

        public UserSelection()
        {
            InitializeComponent();

            // B Auch den Application.Current.Resources noch hinzufuegen ==> 
            //    Dort sind allgemeine (auch von Infragistics) Umsetzungstexte
            Resources.MergedDictionaries.Add(Application.Current.Resources);
            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.VerticalAlignment = VerticalAlignment.Center;

            // Assigned on the UserNode type, so a check change on any user node reaches this
            // instance and re-evaluates whether Apply can be enabled.
            UserNode.OnCheckStateChanged = OnCheckStateChanged;

            
            // Registered under the name "UserSelection"; the handlers below make up cancel, down
            // apply, and left/right step the highlighted user through the tree.
            keyExec = new GARVATRO.DataModel.KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper, "UserSelection");
            keyExec.setSymbols(Device.Common.KeySymbols.ksUp, Device.Common.KeySymbols.ksDown, Device.Common.KeySymbols.ksReturn, Device.Common.KeySymbols.ksESC, false, false);
            keyExec.setControllerSymbols(Device.Common.KeySymbols.ksESC, Device.Common.KeySymbols.ksMinus, Device.Common.KeySymbols.ksReturn, Device.Common.KeySymbols.ksDown, Device.Common.KeySymbols.ksUp);
            keyExec.ButtonDownPressed += new ButtonPressEvent(keyExec_ButtonDownPressed);
            keyExec.ButtonLeftPressed += new ButtonPressEvent(keyExec_ButtonLeftPressed);
            keyExec.ButtonRightPressed += new ButtonPressEvent(keyExec_ButtonRightPressed);
            keyExec.ButtonUpPressed += new ButtonPressEvent(keyExec_ButtonUpPressed);
            keyExec.OnControllerEvent += new DeviceControllerEvent(keyExec_OnControllerEvent);
        }

        /// <summary>
        /// Lets the key mapper deliver panel and controller events to this control;
        /// SetPanelInactive stops them.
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
        /// Acts on release only (press false), treating the button as Cancel.
        /// </summary>
        private void keyExec_ButtonUpPressed(bool press)
        {
            if (!press)
            {
                btCancel_Click(null, null);
            }
        }

        /// <summary>
        /// Flattens the tree depth-first in display order. User nodes are collected without looking
        /// below them, and every other node is descended into, so group nodes themselves never
        /// appear in the result.
        /// </summary>
        private List<Infragistics.Controls.Menus.XamDataTreeNode> getUserNodes(XamDataTreeNodesCollection nodes)
        {
            List<Infragistics.Controls.Menus.XamDataTreeNode> ll = new List<Infragistics.Controls.Menus.XamDataTreeNode>();
            
            foreach (Infragistics.Controls.Menus.XamDataTreeNode n in nodes)
            {
                if (n.Data is UserNode)
                {
                    ll.Add(n);
                }
                else
                {
                    ll.AddRange(getUserNodes(n.Nodes));
                }
            }
            return ll;
        }

        /// <summary>
        /// A state of 0 is ignored and any other value counts as a press. For the wheel, state is a
        /// signed step count: 3 gives three Right steps and -2 gives two Left steps.
        /// </summary>
        private void keyExec_OnControllerEvent(int handle, Device.ControllerKeys key, int state)
        {
            if (state != 0)
            {
                switch (key)
                {
                    case Device.ControllerKeys.ckBack:
                        keyExec_ButtonUpPressed(false);
                        break;
                    case Device.ControllerKeys.ckRightPanelLeft:
                        keyExec_ButtonLeftPressed(false);
                        break;
                    case Device.ControllerKeys.ckRightPanelRight:
                        keyExec_ButtonRightPressed(false);
                        break;
                    case Device.ControllerKeys.ckOk:
                        keyExec_ButtonDownPressed(false);
                        break;
                    case Device.ControllerKeys.ckLeftPanelRight:
                        keyExec_ButtonUpPressed(false);
                        break;
                    case Device.ControllerKeys.ckLeftPanelLeft:
                        keyExec_ButtonDownPressed(false);
                        break;
                    case Device.ControllerKeys.ckWheel:
                        if (state > 0)
                        {
                            for (int i = 0; i < state; ++i)
                            {
                                keyExec_ButtonRightPressed(false);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < -state; ++i)
                            {
                                keyExec_ButtonLeftPressed(false);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Moves the highlight to the user after selectedUser in display order. If nothing is
        /// highlighted yet, the first user is taken. Users are matched by ID, so this keeps working
        /// after updateTree has recreated the node objects.
        /// </summary>
        private void keyExec_ButtonRightPressed(bool press)
        {
            if (!press)
            {
                List<Infragistics.Controls.Menus.XamDataTreeNode> ll = getUserNodes(userTree.Nodes);
                if (ll.Count == 0) return;
                if (selectedUser == null)
                {
                    ll[0].IsSelected = true;
                    userTree.ScrollNodeIntoView(ll[0]);
                    selectedUser = ((UserNode)ll[0].Data).UserObject;
                    return;
                }

                // found is set when the current user is reached, and the next non-matching node
                // becomes the new selection. With users [A, B, C] and B highlighted, C is chosen;
                // with C highlighted the loop ends and nothing changes.
                Infragistics.Controls.Menus.XamDataTreeNode found = null;
                for (int i = 0; i < ll.Count; i++)
                {
                    if (((UserNode)ll[i].Data).UserObject.ID == selectedUser.ID)
                    {
                        found = ll[i];
                    }
                    else if (found != null)
                    {
                        // The old node is deselected explicitly so the tree never shows two
                        // highlighted users.
                        found.IsSelected = false;
                        ll[i].IsSelected = true;
                        userTree.ScrollNodeIntoView(ll[i]);
                        selectedUser = ((UserNode)ll[i].Data).UserObject;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the Right handler that walks the list backwards. With the first user
        /// highlighted, nothing changes.
        /// </summary>
        private void keyExec_ButtonLeftPressed(bool press)
        {
            if (!press)
            {
                List<Infragistics.Controls.Menus.XamDataTreeNode> ll = getUserNodes(userTree.Nodes);
                if (ll.Count == 0) return;
                if (selectedUser == null)
                {
                    ll[0].IsSelected = true;
                    userTree.ScrollNodeIntoView(ll[0]);
                    selectedUser = ((UserNode)ll[0].Data).UserObject;
                    return;
                }

                Infragistics.Controls.Menus.XamDataTreeNode found = null;
                // Iterating from the end makes found mean the current user, and the next node
                // visited is the one before it in display order.
                for (int i = ll.Count-1; i >= 0; i--)
                {
                    if (((UserNode)ll[i].Data).UserObject.ID == selectedUser.ID)
                    {
                        found = ll[i];
                    }
                    else if (found != null)
                    {
                        found.IsSelected = false;
                        ll[i].IsSelected = true;
                        userTree.ScrollNodeIntoView(ll[i]);
                        selectedUser = ((UserNode)ll[i].Data).UserObject;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Goes through btApply.IsEnabled so key input obeys the same enabling rule as the mouse.
        /// </summary>
        private void keyExec_ButtonDownPressed(bool press)
        {
            if (!press)
            {
                if (btApply.IsEnabled)
                {
                    btApply_Click(null, null);
                }
            }
        }

        /// <summary>
        /// In modal mode it only ends the nested frame and raises no event, because the static
        /// helper reads Apply itself. Otherwise it raises OnApply or OnCancel depending on Apply.
        /// It returns true on every path.
        /// </summary>
        public bool CloseControl()
        {
            if (modal)
            {
                if (dispFrame != null)
                    dispFrame.Continue = false;
                return true;
            }

            if (Apply)
            {
                if (OnApply != null)
                    OnApply(this, null);
            }
            else
            {
                if (OnCancel != null)
                    OnCancel(this, null);
            }
            return true;
        }

        /// <summary>
        /// Shows the single-select tile view with create, edit and import controls. multiselect
        /// must be set before initForm, which picks the view from it, and modal after it. PushFrame
        /// blocks here while messages keep being pumped until CloseControl. Returns the highlighted
        /// user, or null when cancelled.
        /// </summary>
        public static GARVATRO.Database.User getSingleUser()
        {
            GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.UserSelectionControl);
            GARVATROModel.Instance.UserSelectionControl.multiselect = false;
            GARVATROModel.Instance.UserSelectionControl.initForm(true);
            GARVATROModel.Instance.UserSelectionControl.modal = true;
            // Passing true lets the frame exit when the dispatcher asks it to, besides
            // CloseControl setting Continue to false.
            dispFrame = new System.Windows.Threading.DispatcherFrame(true);
            System.Windows.Threading.Dispatcher.PushFrame(dispFrame);
            if (GARVATROModel.Instance.UserSelectionControl.Apply)
            {
                return GARVATROModel.Instance.UserSelectionControl.getSelectedUser();
            }
            return null;
        }

        /// <summary>
        /// Shows the checkable tree without management controls. Returns the checked users; if none
        /// are checked but a user is highlighted, that user alone, e.g. nothing checked and B
        /// highlighted gives [B]. Returns null when cancelled.
        /// </summary>
        public static List<GARVATRO.Database.User> getMultipleUsers()
        {
            GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.UserSelectionControl);
            GARVATROModel.Instance.UserSelectionControl.multiselect = true;
            GARVATROModel.Instance.UserSelectionControl.initForm(false);
            GARVATROModel.Instance.UserSelectionControl.modal = true;
            dispFrame = new System.Windows.Threading.DispatcherFrame(true);
            System.Windows.Threading.Dispatcher.PushFrame(dispFrame);
            if (GARVATROModel.Instance.UserSelectionControl.Apply)
            {
                List<GARVATRO.Database.User> lusers = GARVATROModel.Instance.UserSelectionControl.getSelectedUsers(null);
                // Falls back to the highlighted user only when the checked list is empty, so
                // checked users always take precedence over the highlight.
                if (lusers == null || (lusers.Count == 0 &&
                    GARVATROModel.Instance.UserSelectionControl.selectedUser != null))
                {
                    lusers = new List<User>();
                    lusers.Add(GARVATROModel.Instance.UserSelectionControl.selectedUser);
                }
                return lusers;
            }
            return null;
        }

        /// <summary>
        /// Apply is allowed when at least one user is checked or a user is highlighted; the
        /// context-menu Select item mirrors the button.
        /// </summary>
        private void OnCheckStateChanged(object sender, EventArgs e)
        {
            
            if (getSelectedUsers(null).Count > 0 || selectedUser!=null)
            {
                btApply.IsEnabled = true;
            }
            else
            {
                btApply.IsEnabled = false;
            }
            miSelect.IsEnabled = btApply.IsEnabled;
        }

        /// <summary>
        /// Adds the users of a group and of all groups nested below it to a single section, so
        /// those groups do not get sections of their own.
        /// </summary>
        private void AddUsers(UserGroup root, TileUserGroup tileGroup)
        {
            tileGroup.Children.AddRange(root.getUsers());
            foreach (UserGroup subGroup in root.SubGroups)
            {
                AddUsers(subGroup, tileGroup);
            }
        }

        /// <summary>
        /// Creates a section for the group, seeded with its direct users. Sub-groups whose ID is -2
        /// get their own section recursively, linked through Parent; any other sub-group only
        /// contributes its users, via AddUsers, to this section.
        /// </summary>
        private void AddGroups(UserGroup root, TileUserGroup parent)
        {
            TileUserGroup tileGroup = new TileUserGroup();
            tileGroup.Parent = parent;
            tileGroup.Name = root.Name;
            tileGroup.GroupID = root.ID;
            tileGroup.Group = root;
            tileGroup.Children = root.getUsers();
            tileUserGroups.Add(tileGroup);
            foreach (UserGroup subGroup in root.SubGroups)
            {
                if (subGroup.ID == -2)
                {
                    AddGroups(subGroup, tileGroup);
                }
                else
                {
                    AddUsers(subGroup, tileGroup);
                }
            }
        }

        /// <summary>
        /// Rebuilds both views from the database. Apply and Edit are disabled first because the old
        /// selection goes away with the old nodes. The root group gets no node of its own; its
        /// children become the top-level items. A load failure is swallowed and leaves the view
        /// empty or partly filled.
        /// </summary>
        private void updateTree()
        {
            btApply.IsEnabled = false;
            miSelect.IsEnabled = btApply.IsEnabled;
            btEdit.IsEnabled = false;
            // The tree is detached before the collection is cleared and refilled, then bound again
            // once the collection is complete.
            userTree.ItemsSource = null;
            itemSource.Clear();

            try
            {
                // The root group is looked up by the name stored in the RootGroupName resource;
                // the tile view below repeats the same lookup.
                GARVATRO.Database.UserGroup root = GARVATRO.Database.DB.Instance.getRoot((string)Resources["RootGroupName"]);
                GroupNode gn = new GroupNode(root);
                foreach (BaseNode n in gn.Children)
                {
                    itemSource.Add(n);
                }
            }
            catch (Exception)
            {
            }

            userTree.ItemsSource = itemSource;

            // The tile view is rebuilt the same way: detached, its sections cleared and
            // regenerated from the root, then bound again.
            userTileView.ItemsSource = null;
            tileUserGroups.Clear();
            try
            {
                GARVATRO.Database.UserGroup root = GARVATRO.Database.DB.Instance.getRoot((string)Resources["RootGroupName"]);
                AddGroups(root, null);
            }
            catch (Exception)
            {
            }
            userTileView.ItemsSource = tileUserGroups;
        }

        /// <summary>
        /// Resets Apply and modal, so a caller that needs modal mode must set it after this call.
        /// withCreate shows or hides the management controls, and multiselect chooses between the
        /// checkable tree and the tile view.
        /// </summary>
        public void initForm(bool withCreate)
        {
            modal = false;
            Apply = false;
            if (withCreate)
            {
                treeContextMenu.Visibility = Visibility.Visible;
                btCreateUser.Visibility = Visibility.Visible;
                btEdit.Visibility = Visibility.Visible;
                btImportSync.Visibility = Visibility.Visible;
            }
            else
            {
                treeContextMenu.Visibility = Visibility.Collapsed;
                btCreateUser.Visibility = Visibility.Collapsed;
                btEdit.Visibility = Visibility.Collapsed;
                btImportSync.Visibility = Visibility.Collapsed;
            }
            if (multiselect)
            {
                userTree.CheckBoxSettings.CheckBoxVisibility = System.Windows.Visibility.Visible;
                userTree.Visibility = Visibility.Visible;
                userTileView.Visibility = Visibility.Collapsed;
            }
            else
            {
                userTree.CheckBoxSettings.CheckBoxVisibility = System.Windows.Visibility.Collapsed;
                userTree.Visibility = Visibility.Collapsed;
                userTileView.Visibility = Visibility.Visible;
            }

            userTileView.SelectedItem = null;

            // Queued on the dispatcher, so the reload runs after the current work. When called
            // from the static helpers, it runs inside the pushed frame.
            this.Dispatcher.BeginInvoke(
            new Action(() => {
                updateTree();
            }));
            // If the control is not loaded yet, UserControl_Loaded hides the wait indicator
            // instead.
            if (IsLoaded)
            {
                GARVATROModel.ShowWait(false);
            }
        }

        public User getSelectedUser()
        {
            return selectedUser;
        }

        /// <summary>
        /// Collects checked users depth-first, starting from the top-level items when bn is null or
        /// from bn's children otherwise. Only user nodes' isChecked counts; a group's own check
        /// state is never read. Returns an empty list when nothing is checked.
        /// </summary>
        public List<GARVATRO.Database.User> getSelectedUsers(BaseNode bn)
        {
            List<GARVATRO.Database.User> selected = new List<User>();

            if (bn == null)
            {
                foreach (BaseNode b in itemSource)
                {
                    if (b.isGroup)
                    {
                        List<GARVATRO.Database.User> lu1 = getSelectedUsers(b);
                        selected.AddRange(lu1);
                    }
                    else if (b.isUser)
                    {
                        if (b.isChecked)
                        {
                            selected.Add((b as UserNode).UserObject);
                        }
                    }
                }
            }
            else
            {
                foreach (BaseNode b in bn.Children)
                {
                    if (b.isGroup)
                    {
                        List<GARVATRO.Database.User> lu1 = getSelectedUsers(b);
                        selected.AddRange(lu1);
                    }
                    else if (b.isUser)
                    {
                        if (b.isChecked)
                        {
                            selected.Add((b as UserNode).UserObject);
                        }
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Sets the expansion state on every node in the collection and, recursively, on all of
        /// their descendants.
        /// </summary>
        void SetNodeExpandedState(IEnumerable<Infragistics.Controls.Menus.XamDataTreeNode> nodes, bool expandNode)
        {
            foreach (Infragistics.Controls.Menus.XamDataTreeNode node in nodes)
            {
                node.IsExpanded = expandNode;
                SetNodeExpandedState(node.Nodes, expandNode);
            }
        }

        /// <summary>
        /// Clears selectedUser as well, so getSelectedUser returns null after a cancel.
        /// </summary>
        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            Apply = false;
            selectedUser = null;
            CloseControl();
        }

        /// <summary>
        /// In multi-select mode, checked users or a highlighted user close the control without any
        /// password prompt. Otherwise a highlighted user is required, and one with a password must
        /// pass the prompt loop. Any exception is only traced, and the control stays open with
        /// Apply unchanged.
        /// </summary>
        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (multiselect)
                {
                    if (getSelectedUsers(null).Count > 0)
                    {
                        Apply = true;
                        CloseControl();
                        return;
                    }
                    else if (selectedUser != null)
                    {
                        Apply = true;
                        CloseControl();
                        return;
                    }
                }
                if (selectedUser == null)
                    return;

                
                // The prompt repeats after each wrong password. A null result from the box, which
                // is not checked until comparePassword has been tried, leaves the loop with
                // pwValid false, so the control stays open.
                if (!selectedUser.emptyPassword())
                {
                    bool pwValid = false;
                    do
                    {
                        GARVATROModel.Instance.PasswordControl.Mode = GARVATRO.Password.PasswordMode.pmEnterPassword;
                        string pw = GARVATROModel.Instance.PasswordControl.ShowBox();
                        if (selectedUser.comparePassword(pw))
                        {
                            pwValid = true;
                            break;
                        }
                        if (pw == null)
                            break;
                        GARVATRO.Controls.MessageBoxControl.Show((string)Resources["Msg_WrongPassword"], GARVATRO.Controls.MessageBoxControl.MessageIcon.miError, GARVATRO.Controls.MessageBoxControl.MessageButtons.mbOK, true);
                    } while (pwValid == false);
                    if (pwValid)
                    {
                        Apply = true;
                        CloseControl();
                    }
                }
                else
                {
                    Apply = true;
                    CloseControl();
                }
            }
            catch(Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GARVATRO::UserSelection::btApply_Click: " + ex.Message);
                System.Diagnostics.Trace.WriteLine(ex.StackTrace);
            }
                
        }

        /// <summary>
        /// Each node is expanded as it is created, so the whole tree is visible after every
        /// updateTree.
        /// </summary>
        private void userTree_InitializeNode(object sender, Infragistics.Controls.Menus.InitializeNodeEventArgs e)
        {
            e.Node.IsExpanded = true;
        }

        /// <summary>
        /// Recomputes everything from the first selected node. A user node sets selectedUser, plus
        /// selectedGroup from its parent when it has one. A group node sets only selectedGroup,
        /// enabling Edit but not Apply.
        /// </summary>
        private void userTree_SelectedNodesCollectionChanged(object sender, Infragistics.Controls.Menus.NodeSelectionEventArgs e)
        {
            selectedUser = null;
            selectedGroup = null;
            btApply.IsEnabled = false;
            miSelect.IsEnabled = btApply.IsEnabled;
            btEdit.IsEnabled = false;
            if (e.CurrentSelectedNodes.Count > 0)
            {
                Infragistics.Controls.Menus.XamDataTreeNode n = e.CurrentSelectedNodes[0];
                if (n.Data is UserNode)
                {
                    selectedUser = ((UserNode)n.Data).UserObject;
                    btApply.IsEnabled = true;
                    miSelect.IsEnabled = btApply.IsEnabled;
                    btEdit.IsEnabled = true;
                    if (n.Manager.ParentNode != null)
                    {
                        selectedGroup = ((GroupNode)(n.Manager.ParentNode.Data)).GroupObject;
                    }
                }
                else if (n.Data is GroupNode)
                {
                    selectedGroup = ((GroupNode)(n.Data)).GroupObject;
                    btEdit.IsEnabled = true;
                }
            }
            // In multi-select mode, checked users keep Apply enabled even when the selection is a
            // group or empty.
            if (multiselect)
            {
                if (getSelectedUsers(null).Count > 0)
                {
                    btApply.IsEnabled = true;
                    miSelect.IsEnabled = btApply.IsEnabled;
                }
            }
        }

        /// <summary>
        /// When an admin password is required and set, a cancelled prompt (null) returns silently
        /// and a wrong one shows an error. The control is disabled while the user dialog is open,
        /// and the views are reloaded only if initNew reports true.
        /// </summary>
        private void btCreateUser_Click(object sender, RoutedEventArgs e)
        {
            if (Config.Instance.ManageUserNeedsAdmin && Config.Instance.hasAdminPassword())
            {
                string pw = Password.getPassword();
                if (!Config.Instance.compareAdminPassword(pw))
                {
                    if (pw != null)
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)Resources["Msg_WrongPassword"]);
                    return;
                }
            }

            this.IsEnabled = false;
            UserGroup initGroup = selectedGroup;
            if (initGroup == null)
            {
                initGroup = GARVATRO.Database.DB.Instance.getRoot((string)Resources["RootGroupName"]);
            }
            if (GARVATROModel.Instance.DBUserMaskControl.initNew(initGroup))
            {
                updateTree();
            }
            this.IsEnabled = true;
        }

        /// <summary>
        /// Acts only for a left-button double click on the active node when it is a user node under
        /// the mouse. That user becomes the highlight and is applied by the same rules as the Apply
        /// button, including the password loop.
        /// </summary>
        private void userTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (userTree.ActiveNode != null)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (userTree.ActiveNode.Data is UserNode)
                    {
                        if (userTree.ActiveNode.IsMouseOver)
                        {
                            selectedUser = ((UserNode)userTree.ActiveNode.Data).UserObject;
                            if (multiselect)
                            {
                                if (getSelectedUsers(null).Count > 0)
                                {
                                    Apply = true;
                                    CloseControl();
                                    return;
                                }
                                else if (selectedUser != null)
                                {
                                    Apply = true;
                                    CloseControl();
                                    return;
                                }
                            }
                            if (selectedUser != null)
                            {

                                if (!selectedUser.emptyPassword())
                                {
                                    bool pwValid = false;
                                    do
                                    {
                                        GARVATROModel.Instance.PasswordControl.Mode = GARVATRO.Password.PasswordMode.pmEnterPassword;
                                        string pw = GARVATROModel.Instance.PasswordControl.ShowBox();
                                        if (selectedUser.comparePassword(pw))
                                        {
                                            pwValid = true;
                                            break;
                                        }
                                        if (pw == null)
                                            break;
                                        GARVATROModel.Instance.MessageBox.ShowBox((string)Resources["Msg_WrongPassword"], GARVATRO.Controls.MessageBoxControl.MessageIcon.miError, GARVATRO.Controls.MessageBoxControl.MessageButtons.mbOK);
                                    } while (pwValid == false);
                                    if (pwValid)
                                    {
                                        Apply = true;
                                        CloseControl();
                                        return;
                                    }
                                }
                                else
                                {
                                    Apply = true;
                                    CloseControl();
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups with a negative ID cannot be dragged; users and all other groups can.
        /// </summary>
        private void userTree_NodeDraggingStart(object sender, Infragistics.DragDrop.DragDropStartEventArgs e)
        {
            e.Data.GetType();
            if (e.Data is Infragistics.Controls.Menus.XamDataTreeNode)
            {
                Infragistics.Controls.Menus.XamDataTreeNode n = (Infragistics.Controls.Menus.XamDataTreeNode)e.Data;
                if (n.Data is GroupNode)
                {
                    if (((GroupNode)n.Data).GroupObject.ID < 0)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Dropping onto a user node is marked handled and nothing is changed. Otherwise the target
        /// is taken as a group, and the dragged group or user gets it as its new Parent and is
        /// saved with update().
        /// </summary>
        private void userTree_NodeDragDrop(object sender, Infragistics.Controls.Menus.TreeDropEventArgs e)
        {
            e.DragDropEventArgs.DropTarget.GetType();
            if (e.DragDropEventArgs.DropTarget is Infragistics.Controls.Menus.XamDataTreeNodeControl)
            {
                Infragistics.Controls.Menus.XamDataTreeNodeControl n = (Infragistics.Controls.Menus.XamDataTreeNodeControl)e.DragDropEventArgs.DropTarget;
                if (n.Node.Data is UserNode)
                {
                    e.Handled = true;
                    return;
                }

                GARVATRO.Database.UserGroup ug = ((GroupNode)n.Node.Data).GroupObject;

                if (e.DragDropEventArgs.Data is Infragistics.Controls.Menus.XamDataTreeNode)
                {
                    Infragistics.Controls.Menus.XamDataTreeNode dragnode = (Infragistics.Controls.Menus.XamDataTreeNode)e.DragDropEventArgs.Data;
                    if (dragnode.Data is GroupNode)
                    {
                        GARVATRO.Database.UserGroup ug1 = ((GroupNode)dragnode.Data).GroupObject;
                        ug1.Parent = ug;

                        ug1.update();
                    }
                    else if (dragnode.Data is UserNode)
                    {
                        GARVATRO.Database.User u = ((UserNode)dragnode.Data).UserObject;
                        u.Parent = ug;
                        u.update();
                    }
                }
            }
        }

        /// <summary>
        /// Same admin-password gate as creating a user. The new group is placed under
        /// selectedGroup, or under the root when no group is selected.
        /// </summary>
        private void miCreateGroup_Click(object sender, RoutedEventArgs e)
        {
            if (Config.Instance.ManageUserNeedsAdmin && Config.Instance.hasAdminPassword())
            {
                string pw = Password.getPassword();
                if (!Config.Instance.compareAdminPassword(pw))
                {
                    if (pw != null)
                        GARVATRO.Controls.MessageBoxControl.ShowError((string)Resources["Msg_WrongPassword"]);
                    return;
                }
            }
            UserGroup initGroup = selectedGroup;
            if (initGroup == null)
            {
                initGroup = GARVATRO.Database.DB.Instance.getRoot((string)Resources["RootGroupName"]);
            }
            this.IsEnabled = false;
            if (GARVATROModel.Instance.DBUserGroupMaskControl.initForm(initGroup))
            {
                updateTree();
            }
            this.IsEnabled = true;
        }

        /// <summary>
        /// Editing a group needs the admin password when one is configured. Editing a user prompts
        /// when the user has a password or an admin password is required, and either the user's or
        /// the admin password is accepted. A user with no password and no admin rule opens
        /// directly.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (userTree.ActiveNode != null)
            {
                if (userTree.ActiveNode.Data is GroupNode)
                {
                    if (Config.Instance.ManageUserNeedsAdmin && Config.Instance.hasAdminPassword())
                    {
                        string pw = Password.getPassword();
                        if (!Config.Instance.compareAdminPassword(pw))
                        {
                            if (pw != null)
                                GARVATRO.Controls.MessageBoxControl.ShowError((string)Resources["Msg_WrongPassword"]);
                            return;
                        }
                    }

                    GARVATRO.Database.UserGroup ug = ((GroupNode)userTree.ActiveNode.Data).GroupObject;
                    this.IsEnabled = false;
                    if (GARVATROModel.Instance.DBUserGroupMaskControl.initEditForm(ug))
                    {
                        updateTree();
                    }
                    this.IsEnabled = true;

                }
                else if (userTree.ActiveNode.Data is UserNode)
                {
                    GARVATRO.Database.User u = ((UserNode)userTree.ActiveNode.Data).UserObject;
                    if (!u.emptyPassword() ||
                        (Config.Instance.ManageUserNeedsAdmin && Config.Instance.hasAdminPassword()))
                    {
                        bool pwValid = false;
                        do
                        {
                            GARVATROModel.Instance.PasswordControl.Mode = GARVATRO.Password.PasswordMode.pmEnterPassword;
                            string pw = GARVATROModel.Instance.PasswordControl.ShowBox();
                            if (u.comparePassword(pw) ||
                                (Config.Instance.ManageUserNeedsAdmin && Config.Instance.hasAdminPassword() && Config.Instance.compareAdminPassword(pw)))
                            {
                                pwValid = true;
                                break;
                            }
                            if (pw == null)
                                break;
                            GARVATROModel.Instance.MessageBox.ShowBox((string)Resources["Msg_WrongPassword"], GARVATRO.Controls.MessageBoxControl.MessageIcon.miError, GARVATRO.Controls.MessageBoxControl.MessageButtons.mbOK);
                        } while (pwValid == false);
                        if (!pwValid)
                            return;
                    }
                    this.IsEnabled = false;
                    if (GARVATROModel.Instance.DBUserMaskControl.initEditForm(u))
                    {
                        updateTree();
                    }
                    this.IsEnabled = true;

                }
            }
        }

        /// <summary>
        /// The menu is suppressed unless the pointer is over the active node; userTree_MouseDown
        /// has already made the node under the pointer active.
        /// </summary>
        private void userTree_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (userTree.ActiveNode == null || !userTree.ActiveNode.IsMouseOver)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles both the context menu and the Delete key. The admin check runs before the
        /// confirmation dialog for groups and users alike, and deleting a user also refreshes the
        /// model's record of whether users exist.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            if (userTree.ActiveNode != null)
            {
                if (Config.Instance.ManageUserNeedsAdmin && Config.Instance.hasAdminPassword())
                {
                    string pw = Password.getPassword();
                    if (!Config.Instance.compareAdminPassword(pw))
                    {
                        if (pw != null)
                            GARVATRO.Controls.MessageBoxControl.ShowError((string)Resources["Msg_WrongPassword"]);
                        return;
                    }
                }
                if (userTree.ActiveNode.Data is GroupNode)
                {
                    GARVATRO.Database.UserGroup ug = ((GroupNode)userTree.ActiveNode.Data).GroupObject;
                    if (GARVATROModel.Instance.MessageBox.ShowBox(string.Format((string)Resources["Msg_DeleteUserGroup"], ug.Name),
                        GARVATRO.Controls.MessageBoxControl.MessageIcon.miSecurity,
                        GARVATRO.Controls.MessageBoxControl.MessageButtons.mbYesNo) == GARVATRO.Controls.MessageBoxControl.MessageResult.mrYes)
                    {
                        ug.deleteGroup();
                        updateTree();
                    }
                }
                else if (userTree.ActiveNode.Data is UserNode)
                {
                    GARVATRO.Database.User u1 = ((UserNode)userTree.ActiveNode.Data).UserObject;
                    if (GARVATROModel.Instance.MessageBox.ShowBox(string.Format((string)Resources["Msg_DeleteUser"], u1.ToString()),
                        GARVATRO.Controls.MessageBoxControl.MessageIcon.miSecurity,
                        GARVATRO.Controls.MessageBoxControl.MessageButtons.mbYesNo) == GARVATRO.Controls.MessageBoxControl.MessageResult.mrYes)
                    {
                        u1.deleteUser();
                        updateTree();
                        GARVATROModel.Instance.DataModel.updateHasUsers();
                    }
                }
            }
        }

        /// <summary>
        /// Hides the wait indicator and focuses whichever view initForm made visible, so keyboard
        /// input reaches it.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            GARVATROModel.ShowWait(false);
            if (userTree.Visibility == Visibility.Visible)
            {
                userTree.Focus();
            }
            else
            {
                userTileView.Focus();
            }
        }

        /// <summary>
        /// Pre-order search for a node reporting IsMouseOver, making it active and selected. The
        /// return only ends the current level, so the outer levels keep scanning.
        /// </summary>
        private void checkMouseOverNode(XamDataTreeNodesCollection nodes)
        {
            foreach (Infragistics.Controls.Menus.XamDataTreeNode n in nodes)
            {
                if (n.IsMouseOver) {
                    userTree.ActiveNode = n;
                    n.IsSelected = true;
                    return;
                }
                checkMouseOverNode(n.Nodes);
            }
        }

        /// <summary>
        /// Runs before the context menu or a double click is handled, so they act on the node under
        /// the pointer.
        /// </summary>
        private void userTree_MouseDown(object sender, MouseButtonEventArgs e)
        {
            checkMouseOverNode(userTree.Nodes);
        }

        private void userTree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                MenuItem_Click_1(null, null);
            }
        }

        /// <summary>
        /// In multi-select mode it edits the active tree node; otherwise it edits the selected
        /// tile.
        /// </summary>
        private void btEdit_Click(object sender, RoutedEventArgs e)
        {
            if (multiselect)
            {
                MenuItem_Click(null, null);
            }
            else
            {
                miEditTileView_Click(null, null);
            }
        }

        /// <summary>
        /// Runs only when a sync account is configured; otherwise it shows the error text. The
        /// control is disabled during the import, and the views are reloaded afterwards in any
        /// case.
        /// </summary>
        private void btImportSync_Click(object sender, RoutedEventArgs e)
        {
            if (Config.Instance.HasSyncAccount())
            {
                this.IsEnabled = false;
                ImportSyncUser.ImportUser();
                updateTree();
                this.IsEnabled = true;
            }
            else
            {
                GARVATRO.Controls.MessageBoxControl.ShowError("Für diese Funktion muss in den Einstellungen unter Benutzerverwaltung ein Speicherkonto eingerichtet werden!");
            }
        }

        /// <summary>
        /// Same password rule as editing a user from the tree: the user's own password or, when
        /// required, the admin password.
        /// </summary>
        private void miEditTileView_Click(object sender, RoutedEventArgs e)
        {
            if (userTileView.SelectedItem != null)
            {
                GARVATRO.Database.User u = (userTileView.SelectedItem as FrameworkElement).DataContext as GARVATRO.Database.User;
                if (!u.emptyPassword() ||
                    (Config.Instance.ManageUserNeedsAdmin && Config.Instance.hasAdminPassword()))
                {
                    bool pwValid = false;
                    do
                    {
                        GARVATROModel.Instance.PasswordControl.Mode = GARVATRO.Password.PasswordMode.pmEnterPassword;
                        string pw = GARVATROModel.Instance.PasswordControl.ShowBox();
                        if (u.comparePassword(pw) ||
                            (Config.Instance.ManageUserNeedsAdmin && Config.Instance.hasAdminPassword() && Config.Instance.compareAdminPassword(pw)))
                        {
                            pwValid = true;
                            break;
                        }
                        if (pw == null)
                            break;
                        GARVATROModel.Instance.MessageBox.ShowBox((string)Resources["Msg_WrongPassword"], GARVATRO.Controls.MessageBoxControl.MessageIcon.miError, GARVATRO.Controls.MessageBoxControl.MessageButtons.mbOK);
                    } while (pwValid == false);
                    if (!pwValid)
                        return;
                }
                this.IsEnabled = false;
                if (GARVATROModel.Instance.DBUserMaskControl.initEditForm(u))
                {
                    updateTree();
                }
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same flow as deleting from the tree, applied to the user behind the selected tile.
        /// </summary>
        private void miDeleteTileView_Click(object sender, RoutedEventArgs e)
        {
            if (userTileView.SelectedItem != null)
            {
                if (Config.Instance.ManageUserNeedsAdmin && Config.Instance.hasAdminPassword())
                {
                    string pw = Password.getPassword();
                    if (!Config.Instance.compareAdminPassword(pw))
                    {
                        if (pw != null)
                            GARVATRO.Controls.MessageBoxControl.ShowError((string)Resources["Msg_WrongPassword"]);
                        return;
                    }
                }
                GARVATRO.Database.User u1 = (userTileView.SelectedItem as FrameworkElement).DataContext as GARVATRO.Database.User;
                if (GARVATROModel.Instance.MessageBox.ShowBox(string.Format((string)Resources["Msg_DeleteUser"], u1.ToString()),
                    GARVATRO.Controls.MessageBoxControl.MessageIcon.miSecurity,
                    GARVATRO.Controls.MessageBoxControl.MessageButtons.mbYesNo) == GARVATRO.Controls.MessageBoxControl.MessageResult.mrYes)
                {
                    u1.deleteUser();
                    updateTree();
                    GARVATROModel.Instance.DataModel.updateHasUsers();
                }
            }
        }

        /// <summary>
        /// The tile's DataContext is taken as the user, and that user's Parent becomes
        /// selectedGroup, so Create adds to the same group. Both context-menu Select items follow
        /// the Apply button.
        /// </summary>
        private void userTileView_SelectionChanged(object sender, TileListViewSelectionChangedEventArgs e)
        {
            selectedUser = null;
            selectedGroup = null;
            btApply.IsEnabled = false;
            btEdit.IsEnabled = false;
            if (e.NewSelection != null)
            {
                selectedUser = (e.NewSelection as FrameworkElement).DataContext as GARVATRO.Database.User;
                btApply.IsEnabled = true;
                btEdit.IsEnabled = true;
                selectedGroup = selectedUser.Parent;
            }
            miSelect.IsEnabled = btApply.IsEnabled;
            miSelectTileView.IsEnabled = btApply.IsEnabled;
        }

        /// <summary>
        /// The menu is suppressed only when a tile is selected but not under the pointer; with no
        /// tile selected it opens normally.
        /// </summary>
        private void userTileView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (userTileView.SelectedItem != null)
            {
                if (!(userTileView.SelectedItem as FrameworkElement).IsMouseOver)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Same apply rules as a double click in the tree, taken from the selected tile when it is
        /// under the pointer.
        /// </summary>
        private void userTileView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (userTileView.SelectedItem != null)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if ((userTileView.SelectedItem as FrameworkElement).IsMouseOver)
                    {
                        selectedUser = (userTileView.SelectedItem as FrameworkElement).DataContext as GARVATRO.Database.User;
                        if (multiselect)
                        {
                            if (getSelectedUsers(null).Count > 0)
                            {
                                Apply = true;
                                CloseControl();
                                return;
                            }
                            else if (selectedUser != null)
                            {
                                Apply = true;
                                CloseControl();
                                return;
                            }
                        }
                        if (selectedUser != null)
                        {

                            if (!selectedUser.emptyPassword())
                            {
                                bool pwValid = false;
                                do
                                {
                                    GARVATROModel.Instance.PasswordControl.Mode = GARVATRO.Password.PasswordMode.pmEnterPassword;
                                    string pw = GARVATROModel.Instance.PasswordControl.ShowBox();
                                    if (selectedUser.comparePassword(pw))
                                    {
                                        pwValid = true;
                                        break;
                                    }
                                    if (pw == null)
                                        break;
                                    GARVATROModel.Instance.MessageBox.ShowBox((string)Resources["Msg_WrongPassword"], GARVATRO.Controls.MessageBoxControl.MessageIcon.miError, GARVATRO.Controls.MessageBoxControl.MessageButtons.mbOK);
                                } while (pwValid == false);
                                if (pwValid)
                                {
                                    Apply = true;
                                    CloseControl();
                                    return;
                                }
                            }
                            else
                            {
                                Apply = true;
                                CloseControl();
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void userTileView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                miDeleteTileView_Click(null, null);
            }
        }

        /// <summary>
        /// Choosing a section clears the highlighted user and sets selectedGroup from the section's
        /// group, so Create places new entries there; Edit is enabled whenever a group is known.
        /// </summary>
        private void userTileView_SelectedSectionChanged(object sender, TileListViewSelectedSectionChangedEventArgs e)
        {
            selectedUser = null;
            if (e.NewSelection != null)
            {
                TileUserGroup tileGroup = (e.NewSelection as FrameworkElement).DataContext as TileUserGroup;
                selectedGroup = tileGroup != null ? tileGroup.Group : null;
            }
            else
            {
                selectedGroup = null;
            }
            btEdit.IsEnabled = selectedGroup != null;
        }

    }

    
}
