/*
 * A modal dialog for creating a user group or renaming an existing one. initForm or initEditForm
 * fill the name box and caption, then showForm shows the control as modal and blocks in a nested
 * dispatcher frame. That frame ends when Apply succeeds or when Cancel, the template close button
 * or Escape is used. Apply writes to the database before ending the frame, so the caller gets a
 * bool result and can then read the group from getNewGroup. The cancel flag and dispFrame are
 * state shared between showForm and the button handlers.
 */
using GARVATRO.Database;
using GARVATRO.Controls;
using GARVATRO.TrainingController;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for DBUserGroupMask.xaml
    /// </summary>
    public partial class DBUserGroupMask : UserControl
    {
        private UserGroup newGroup;
        private UserGroup _parent;
        private bool editMode;
        private DispatcherFrame dispFrame;
        private bool cancel;
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public DBUserGroupMask()
        {
            InitializeComponent();

            // Merging the application resources lets this.Resources supply the root group name and
            // the empty-name message used in btApply_Click.
            this.Resources.MergedDictionaries.Add(Application.Current.Resources);
        }

        public bool initForm(UserGroup parent)
        {
            editMode = false;
            _parent = parent;
            newGroup = null;
            tbGroupName.Text = "";
            // tbCaption is null until the template is applied; in that case OnApplyTemplate sets
            // the caption later from the same editMode value.
            if (tbCaption != null) tbCaption.Text = editMode ? GARVATROModel.GetResource("Caption_DBUserGroupMask_Edit") : GARVATROModel.GetResource("Caption_DBUserGroupMask_Create");
            return showForm();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain PART_CloseButton and PART_Caption, or the cast or the
            // following member access throws.
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += BtClose_Click;

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = editMode ? GARVATROModel.GetResource("Caption_DBUserGroupMask_Edit") : GARVATROModel.GetResource("Caption_DBUserGroupMask_Create");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (dispFrame != null) dispFrame.Continue = false;
        }

        public bool initEditForm(UserGroup group)
        {
            editMode = true;
            _parent = null;
            newGroup = group;

            // group must be non-null; its current name prefills the box and Apply renames this
            // same object.
            tbGroupName.Text = newGroup.Name;

            if (tbCaption != null) tbCaption.Text = editMode ? GARVATROModel.GetResource("Caption_DBUserGroupMask_Edit") : GARVATROModel.GetResource("Caption_DBUserGroupMask_Create");

            return showForm();
        }

        private bool showForm()
        {
            GARVATROModel.Instance.showModal(this,false);
            tbGroupName.Focus();
            // PushFrame keeps pumping messages while it waits, so the click and key handlers still
            // run and end the wait by setting Continue to false.
            dispFrame = new DispatcherFrame(true);
            Dispatcher.PushFrame(dispFrame);

            // Runs only after a handler has stopped the frame, so the modal overlay is removed
            // once the dialog is finished.
            GARVATROModel.Instance.removeModal(this, false);

            return !cancel;
        }

        public UserGroup getNewGroup()
        {
            return newGroup;
        }

        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            cancel = false;
            // An empty name leaves the frame running and the dialog open. A name of only spaces is
            // not empty and is accepted.
            if (tbGroupName.Text != "")
            {
                if (editMode)
                {
                    newGroup.Name = tbGroupName.Text;
                    newGroup.update();
                }
                else
                {
                    newGroup = new UserGroup();
                    if (_parent != null)
                    {
                        newGroup.create(tbGroupName.Text, _parent);
                    }
                    else
                    {
                        // With no parent given, the group is created under the root group whose
                        // name comes from the RootGroupName resource.
                        newGroup.create(tbGroupName.Text, GARVATRO.Database.DB.Instance.getRoot((string)this.Resources["RootGroupName"]));
                    }
                }
                if (dispFrame != null) dispFrame.Continue = false;
    		}
            else
            {
                GARVATROModel.Instance.MessageBox.ShowBox((string)this.Resources["Msg_UserGroupMask_EnterName"], MessageBoxControl.MessageIcon.Information, MessageBoxControl.MessageButtons.OK);                                
                tbGroupName.Focus();
            }
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (dispFrame != null) dispFrame.Continue = false;
        }

        private void UserControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                // Null event args are passed because the cancel handler does not read them.
                btCancel_Click(this, null);
                e.Handled = true;
            }
        }

        private void tbGroupName_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == Key.Return)
            {
                // Enter runs the same path as the Apply button, including the empty-name check.
                btApply_Click(sender, null);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbGroupName.Focus();
        }
    }
}
