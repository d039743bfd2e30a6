using System;
using System.Windows;
using System.Windows.Controls;

namespace GARVATRO
{
    /// <summary>
    /// The waiting overlay of the main window: a message with a progress bar (running without a
    /// known progress unless SetIsIndeterminate(false)), optionally with an abort button that
    /// raises WaitingAborted.
    /// </summary>
    public partial class Waiting : UserControl
    {
        private bool aborted = false;

        /// <summary>
        /// Raised when the user pressed the abort button.
        /// </summary>
        public event EventHandler WaitingAborted;

        public Waiting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True after the abort button was pressed, until the overlay is shown again.
        /// </summary>
        public bool Aborted
        {
            get { return aborted; }
        }

        public void showWaiting(string message)
        {
            show(message, false);
        }

        public void showWithAbort(string message)
        {
            show(message, true);
        }

        private void show(string message, bool withAbort)
        {
            aborted = false;
            tbMessage.Text = message;
            btAbort.Visibility = withAbort ? Visibility.Visible : Visibility.Collapsed;
            btAbort.IsEnabled = true;
            this.Visibility = Visibility.Visible;
        }

        public void hideWaiting()
        {
            this.Visibility = Visibility.Collapsed;
        }

        public void setMessage(string message)
        {
            tbMessage.Text = message;
        }

        /// <summary>
        /// Progress in percent (0 to 100); shown while the bar is not indeterminate.
        /// </summary>
        public void setProgress(int percent)
        {
            pbProgress.Value = percent;
        }

        public void SetIsIndeterminate(bool indeterminate)
        {
            pbProgress.IsIndeterminate = indeterminate;
        }

        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            aborted = true;
            btAbort.IsEnabled = false;
            if (WaitingAborted != null)
                WaitingAborted(this, EventArgs.Empty);
        }
    }
}
