using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GARVATRO
{
    /// <summary>
    /// Password prompt: asks for a password (pmEnterPassword), or for a new one entered twice
    /// (pmCreatePassword). The single shared instance is shown modally; Cancel, Escape or the close
    /// button give null.
    /// </summary>
    public partial class Password : UserControl
    {
        public enum PasswordMode
        {
            pmEnterPassword,
            pmCreatePassword
        }

        private DispatcherFrame frame;
        private bool cancel = true;
        private PasswordMode mode = PasswordMode.pmEnterPassword;
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public Password()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_Password");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        /// <summary>
        /// The repeat box is shown only while a new password is created.
        /// </summary>
        public PasswordMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                Visibility repeat = (mode == PasswordMode.pmCreatePassword) ? Visibility.Visible : Visibility.Collapsed;
                lbRepeat.Visibility = repeat;
                pbRepeat.Visibility = repeat;
            }
        }

        /// <summary>
        /// Shows the dialog in the current Mode and waits for the answer: the password entered, or
        /// null when the dialog was cancelled. In pmCreatePassword an empty entry ("") means no
        /// password.
        /// </summary>
        public string ShowBox()
        {
            pbPassword.Password = "";
            pbRepeat.Password = "";
            lbError.Content = "";
            cancel = true;

            GARVATROModel.Instance.showModal(this, false);
            frame = new DispatcherFrame(true);
            pbPassword.Focus();
            Dispatcher.PushFrame(frame);
            GARVATROModel.Instance.removeModal(this, false);
            frame = null;

            string result = cancel ? null : pbPassword.Password;
            pbPassword.Password = "";
            pbRepeat.Password = "";
            return result;
        }

        /// <summary>
        /// Asks for a password; null when cancelled.
        /// </summary>
        public static string getPassword()
        {
            GARVATROModel.Instance.PasswordControl.Mode = PasswordMode.pmEnterPassword;
            return GARVATROModel.Instance.PasswordControl.ShowBox();
        }

        /// <summary>
        /// Asks for a new password twice; null when cancelled, "" for no password.
        /// </summary>
        public static string createPassword()
        {
            GARVATROModel.Instance.PasswordControl.Mode = PasswordMode.pmCreatePassword;
            return GARVATROModel.Instance.PasswordControl.ShowBox();
        }

        private void close(bool cancelled)
        {
            cancel = cancelled;
            if (frame != null)
                frame.Continue = false;
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            if (mode == PasswordMode.pmCreatePassword && pbPassword.Password != pbRepeat.Password)
            {
                lbError.Content = (string)Application.Current.Resources["Msg_PasswordTooShortOrNotEqual"];
                pbRepeat.Password = "";
                pbRepeat.Focus();
                return;
            }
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

        private void Password_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                close(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                btOK_Click(this, null);
                e.Handled = true;
            }
        }
    }
}
