/*
 * Modal registration form, reused as the model's single RegisterUserControl instance. registerUser
 * clears the fields, shows the control as modal, and blocks in a nested dispatcher frame until a
 * registration succeeds or Close or Abort ends the frame. It then removes the modal and returns
 * whether a user was registered. Register validates input locally in a fixed order and shows the
 * first failure in the error label, then calls the services and maps the returned code to a
 * message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using PELLERIX.Common;

namespace GARVATRO {
    public partial class RegisterUser : System.Windows.Controls.UserControl {
        /// <summary>
        /// Nested frame run by registerUser, non-null only while the dialog is open. Setting
        /// Continue to false makes PushFrame return.
        /// </summary>
        DispatcherFrame frame = null;
        Button btClose;
        TextBlock tbCaption;
        Border bCaptionBorder;
        /// <summary>
        /// Value registerUser returns; it becomes true only when the service returns 1.
        /// </summary>
        bool result = false;

        public RegisterUser() {
            InitializeComponent();
            this.Loaded += RegisterUser_Loaded;
        }

        /// <summary>
        /// The control template must supply these three named parts.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            btClose = (Button)GetTemplateChild("PART_CloseButton");
            btClose.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_RegisterUser");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e) {
            result = false;
            if (frame != null) {
                frame.Continue = false;
            }
        }

        void RegisterUser_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            tbName.Focus();
        }

        public string Username {
            get {
                return tbUsername.Text;
            }
        }

        public string Password {
            get {
                return pbPassword.Password;
            }
        }

        public static bool registerUser() {
            RegisterUser ru = GARVATROModel.Instance.RegisterUserControl;
            ru.tbName.Text = "";
            ru.tbUsername.Text = "";
            ru.tbEmail.Text = "";
            ru.pbPassword.Password = "";
            ru.pbRepeatPassword.Password = "";
            ru.lbError.Content = "";
            ru.cbAgreement.IsChecked = false;

            // Passing true makes the frame also exit when the dispatcher is asked to shut down.
            // PushFrame blocks here while still pumping messages, so the button handlers run
            // inside it and end it.
            ru.frame = new DispatcherFrame(true);
            GARVATROModel.Instance.showModal(ru, false);
            ru.tbName.Focus();
            Dispatcher.PushFrame(ru.frame);
            GARVATROModel.Instance.removeModal(ru, false);
            ru.frame = null;
            return ru.result;
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            try {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            } catch (Exception) {
            }
            e.Handled = true;
        }

        /// <summary>
        /// Lowercases the name, then requires at least 3 characters, a first character from a to z,
        /// and every character from letters, digits, '_', '.' or '-'. For example, "Bob_1" passes,
        /// while "1bob" and "ab" fail.
        /// </summary>
        private bool CheckUsername(string username) {
            string u = username.ToLower();
            string allowedChars = "abcdefghijklmnopqrstuvwxyz0123456789_.-";

            if (u.Length < 3)
                return false;

            if ("abcdefghijklmnopqrstuvwxyz".IndexOf(u[0]) < 0)
                return false;

            for (int i = 0; i < u.Length; i++) {
                if (allowedChars.IndexOf(u[i]) < 0)
                    return false;
            }

            return true;
        }

        private void btRegister_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Checks run in order, and each one writes its message and returns, so only the first
            // problem is shown.
            if (tbName.Text.Trim() == "") {
                lbError.Content = (string)Application.Current.Resources["Msg_EnterName"];
                return;
            }

            if (tbUsername.Text.Trim() == "" || !CheckUsername(tbUsername.Text.Trim())) {
                lbError.Content = (string)Application.Current.Resources["Msg_EnterUsername"];
                return;
            }

            if (tbEmail.Text.Trim() == "" || !PELLERIX.Common.Helper.isEmail(tbEmail.Text.Trim())) {
                lbError.Content = (string)Application.Current.Resources["Msg_EnterMail"];
                return;
            }

            // A single message covers both a password shorter than 6 characters and a repeat that
            // differs.
            if (pbPassword.Password.Length < 6 || pbPassword.Password != pbRepeatPassword.Password) {
                lbError.Content = (string)Application.Current.Resources["Msg_PasswordTooShortOrNotEqual"];
                return;
            }

            if (cbAgreement.IsChecked != true) {
                lbError.Content = (string)Application.Current.Resources["Msg_AcceptTerms"];
                return;
            }
            // Name, username and email are sent trimmed; the password is sent as typed.
            int res = GARVATROModel.Instance.DataModel.Services.registerNewUser(tbUsername.Text.Trim(), pbPassword.Password, tbName.Text.Trim(), tbEmail.Text.Trim());
            // Only 1 counts as success: it shows a confirmation, sets the result and ends the
            // frame. -1 and any unlisted code both show the common server error.
            switch (res) {
                case -1:
                    lbError.Content = (string)Application.Current.Resources["Msg_CommonServerError"];
                    break;
                case -99:
                    lbError.Content = (string)Application.Current.Resources["Msg_NoServerConnection"];
                    break;
                case -10:
                    lbError.Content = (string)Application.Current.Resources["Msg_PasswordTooShort"];
                    break;
                case -11:
                    lbError.Content = (string)Application.Current.Resources["Msg_UsernameInUse"];
                    break;
                case -12:
                    lbError.Content = (string)Application.Current.Resources["Msg_NoMailSent"];
                    break;
                case -13:
                    lbError.Content = (string)Application.Current.Resources["Msg_UserNotRegistered"];
                    break;
                case 1:
                    GARVATRO.Controls.MessageBoxControl.Show((string)Application.Current.Resources["Msg_UserRegistered"]);
                    result = true;
                    if (frame != null) {
                        frame.Continue = false;
                    }
                    break;
                default:
                    lbError.Content = (string)Application.Current.Resources["Msg_CommonServerError"];
                    break;
            }
        }

        /// <summary>
        /// Ends the dialog with a false result, like the Close button.
        /// </summary>
        private void btAbort_Click(object sender, RoutedEventArgs e) {
            result = false;
            if (frame != null) {
                frame.Continue = false;
            }
        }
    }
}
