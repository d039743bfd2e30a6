/*
 * Lets the user edit a training's notice text in a modal overlay. initForm shows the control
 * through ControlsModel, then blocks in a nested DispatcherFrame so the UI keeps running while the
 * caller waits. Apply, cancel, the close button or Escape end the frame by setting Continue to
 * false. The modal is then closed and the outcome returned. Apply saves the text before leaving,
 * and the other paths set cancel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GARVATRO.Database;
using GARVATRO.Device;
using System.Windows.Threading;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Interaction logic for EditTrainingNotice.xaml
    /// </summary>
    public partial class EditTrainingNotice : UserControl
    {
        private Training _training;
        private DispatcherFrame dispFrame;
        private bool cancel = false;
        private Button btClose;
        private TextBlock tbCaption;

        public EditTrainingNotice()
        {
            InitializeComponent();
        }

        public bool initForm(Training t)
        {
            cancel = false;
            _training = t;
            tbNotice.Text = "";
            if(_training.Notice != null) tbNotice.Text = _training.Notice;

            // The modal is shown before PushFrame and closed after it returns, so it stays up
            // exactly as long as the frame runs.
            ControlsModel.Instance.showModal(this, false);
            tbNotice.Focus();

            // PushFrame does not return until a button handler sets dispFrame.Continue to false.
            dispFrame = new DispatcherFrame(true);
            Dispatcher.PushFrame(dispFrame);

            ControlsModel.Instance.closeModal(this, false);

            // True only when Apply ended the frame.
            return(!cancel);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template lacking PART_CloseButton or PART_Caption causes an exception here.
            btClose = (Button)GetTemplateChild("PART_CloseButton");
            btClose.Click += BtClose_Click;

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = ControlsModel.GetResource("Caption_EditTrainingNotice");
        }

        void BtClose_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if(dispFrame != null) dispFrame.Continue = false;
        }

        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            _training.Notice = tbNotice.Text; 
            // SyncVersion is set to 0 before update() on every apply, even when the text is
            // unchanged.
            _training.SyncVersion = 0;
            _training.update();
            if(dispFrame != null) dispFrame.Continue = false;
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if(dispFrame != null) dispFrame.Continue = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbNotice.Focus();
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
            {
                // Escape goes through the cancel path. That handler does not use its event
                // argument, so null is passed. Marking the key Handled stops further processing.
                btCancel_Click(sender, null);
                e.Handled = true;
            }
        }
    }
}
