/*
 * Modal dialog that renames a Training. initForm shows the control through ControlsModel and
 * blocks in a nested dispatcher frame until Apply or Close ends that frame. It then closes the
 * modal and returns true unless Close or Escape cancelled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using GARVATRO.Database;

namespace GARVATRO.Controls
{
    public partial class RenameTraining : UserControl
    {
        private Training _training;

        private DispatcherFrame dispFrame;
        private bool cancel = false;

        private Button btClose;
        private TextBlock tbCaption;

        public RenameTraining()
        {
            InitializeComponent();
        }

        public bool initForm(Training t)
        {
            cancel = false;
            _training = t;
            tbNewName.Text = t.Name;

            ControlsModel.Instance.showModal(this, false);
            tbNewName.Focus();

            // PushFrame keeps processing UI messages but does not return until a handler sets
            // Continue to false.
            dispFrame = new DispatcherFrame(true);
            Dispatcher.PushFrame(dispFrame);

            ControlsModel.Instance.closeModal(this, false);

            // Apply leaves cancel false; by then the name has already been saved.
            return !cancel;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The close button and caption are template parts, so they can only be found once the
            // template is applied.
            btClose = (Button)GetTemplateChild("PART_CloseButton");
            btClose.Click += new RoutedEventHandler(BtClose_Click);

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = ControlsModel.GetResource("Caption_RenameTraining");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (dispFrame != null)
                dispFrame.Continue = false;
        }

        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            // Saves at once by setting the name, zeroing SyncVersion and calling update, then ends
            // the frame so initForm returns true.
            _training.Name = tbNewName.Text;
            _training.SyncVersion = 0;
            ((QueueObject)_training).update();
            
            if (dispFrame != null)
                dispFrame.Continue = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbNewName.Focus();
        }

        /// <summary>
        /// Escape cancels the same way as the close button and is marked handled so it goes no
        /// further.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                BtClose_Click(sender, null);
                e.Handled = true;
            }
        }

    }
}
