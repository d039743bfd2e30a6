using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GARVATRO
{
    /// <summary>
    /// Editor for a message on the pinboard of a group or team. writeMessage shows it modally;
    /// after it returned true, getMessage gives the text written.
    /// </summary>
    public partial class WriteGroupMessageControl : UserControl
    {
        private DispatcherFrame frame;
        private bool cancel = true;
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public WriteGroupMessageControl()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_WriteGroupMessage");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        /// <summary>
        /// Shows the editor, empty, and returns true when the message is to be sent.
        /// </summary>
        public static bool writeMessage()
        {
            WriteGroupMessageControl w = GARVATROModel.Instance.OnlineView.WriteGroupMessageControl;
            w.tbMessage.Text = "";
            w.cancel = true;

            GARVATROModel.Instance.showModal(w, false);
            w.frame = new DispatcherFrame(true);
            w.tbMessage.Focus();
            Dispatcher.PushFrame(w.frame);
            GARVATROModel.Instance.removeModal(w, false);
            w.frame = null;

            return !w.cancel;
        }

        /// <summary>
        /// The text of the last message written.
        /// </summary>
        public string getMessage()
        {
            return tbMessage.Text.Trim();
        }

        private void close(bool cancelled)
        {
            cancel = cancelled;
            if (frame != null)
                frame.Continue = false;
        }

        private void tbMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A blank message cannot be sent.
            btSend.IsEnabled = tbMessage.Text.Trim() != "";
        }

        private void btSend_Click(object sender, RoutedEventArgs e)
        {
            close(false);
        }

        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            close(true);
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            close(true);
        }
    }
}
