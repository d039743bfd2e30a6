/*
 * Modal dialog that asks for an e-mail address and requests a password reset from the data model's
 * services. resetPassword prepares the shared instance, shows it and blocks in a nested dispatcher
 * frame. The reset button validates the address and calls the service; it either shows an error in
 * lbError while staying open or, on success, confirms with a message box and ends the frame. Close
 * and Abort end it with a false result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace GARVATRO
{
    public partial class ForgotPassword : UserControl
    {
        private DispatcherFrame frame;
        /// <summary>
        /// Stays false unless the service reported success; each closing path sets it before ending
        /// the frame.
        /// </summary>
        private Boolean result = false;
        /// <summary>
        /// Konstruktor
        /// </summary>
        public ForgotPassword()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ForgotPassword_Loaded);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            btClose = (Button)this.GetTemplateChild("PART_CloseButton");
            btClose.Click += new RoutedEventHandler(BtClose_Click);
            tbCaption = (TextBlock)this.GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_ForgotPassword");
            bCaptionBorder = (Border)this.GetTemplateChild("PART_CaptionBorder");
        }

        private Button btClose;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            result = false;
            if (frame != null)
            {
                frame.Continue = false;
            }
        }

        void ForgotPassword_Loaded(object sender, RoutedEventArgs e)
        {
            tbEmail.Focus();
        }

        public static Boolean resetPassword()
        {
            ForgotPassword facp = GARVATROModel.Instance.ForgotPasswordControl;
            // Clearing input and error first means the reused instance shows nothing left from a
            // previous use.
            facp.tbEmail.Text = "";
            facp.lbError.Content = "";
            facp.frame = new DispatcherFrame(true);
            GARVATROModel.Instance.showModal(facp);
            facp.tbEmail.Focus();
            Dispatcher.PushFrame(facp.frame);
            GARVATROModel.Instance.removeModal(facp);
            facp.frame = null;
            // True only when the reset succeeded, i.e. the service returned 1.
            return facp.result;
            
        }

        private void btResetPassword_Click(object sender, RoutedEventArgs e)
        {
            if (tbEmail.Text.Trim() == "" || !PELLERIX.Common.Helper.isEmail(tbEmail.Text.Trim()))
            {
                lbError.Content = (String)Application.Current.Resources["Msg_EnterMail"]; 
                return;
            }
            int retVal = GARVATROModel.Instance.DataModel.Services.forgotPassword(tbEmail.Text.Trim());
            // Negative codes map to error messages and keep the dialog open for another try; a
            // code not listed here changes nothing and also keeps it open.
            switch (retVal)
            {
                case -1: lbError.Content = (String)Application.Current.Resources["Msg_CommonServerError"]; break;
                case -22: lbError.Content = (String)Application.Current.Resources["Msg_PasswordNotResetted"]; break;
                case -21: lbError.Content = (String)Application.Current.Resources["Msg_NoMailSent"]; break;
                case -23: lbError.Content = (String)Application.Current.Resources["Msg_Addressunknown"]; break;
                // Only this case ends the frame from the reset button, after the success message
                // has been shown.
                case 1:
                    GARVATRO.Controls.MessageBoxControl.Show((String)Application.Current.Resources["Msg_ForgotPasswordSuccess"]);
                    result = true;
                    if (frame != null)
                        frame.Continue = false;
                    break;
                case -99: lbError.Content = (String)Application.Current.Resources["Msg_NoServerConnection"]; break;
            }
        }

        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            result = false;
            if (frame != null)
                frame.Continue = false;
        }
    }
}
