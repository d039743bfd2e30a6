/*
 * Implements the activation dialog. Activate shows the shared control as a modal and then blocks
 * the caller inside a nested dispatcher frame, so the UI keeps processing input while the method
 * waits. The button handlers record the result and end the frame. After that the modal is removed
 * and the result returned. The result is reset on every call because the same control instance is
 * reused.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GARVATRO
{
    public partial class ActivationControl : UserControl
    {
        /// <summary>
        /// Non-null only while Activate is waiting; handlers check it before ending the loop.
        /// </summary>
        DispatcherFrame frame;
        bool result;

        Button btClose;
        TextBlock tbCaption;
        Border bCaptionBorder;

        public ActivationControl()
        {
            InitializeComponent();
            this.linkDemo.NavigateUri = new Uri((string)Application.Current.Resources["Msg_LinkDemoInfo"]);
            this.linkFullversion.NavigateUri = new Uri((string)Application.Current.Resources["License_LinkFullversion"]);
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must supply all three named parts; the casts assume they exist. The
            // close button is hidden as soon as the template is applied.
            this.btClose = (Button)this.GetTemplateChild("PART_CloseButton");
            this.btClose.Click += BtClose_Click;
            this.btClose.Visibility = Visibility.Collapsed;

            this.tbCaption = (TextBlock)this.GetTemplateChild("PART_Caption");
            this.tbCaption.Text = GARVATROModel.GetResource("Caption_ActivationControl");

            this.bCaptionBorder = (Border)this.GetTemplateChild("PART_CaptionBorder");
        }

        /// <summary>
        /// zeigt das Aktivierungsfenster an
        /// </summary>
        /// <returns> TRUE wenn die Software aktiviert wurde </returns>
        public static bool Activate()
        {
            ActivationControl ac = GARVATROModel.Instance.ActivationControl;
            // Resets the flag first, since the instance keeps its value from the previous
            // activation.
            ac.result = false;
            GARVATROModel.Instance.showModal(ac, false);

            ac.frame = new DispatcherFrame(true);
            // Blocks here until a handler sets Continue to false. Dispatcher messages are still
            // pumped meanwhile, so the dialog's buttons stay responsive.
            System.Windows.Threading.Dispatcher.PushFrame(ac.frame);
            ac.frame = null;

            GARVATROModel.Instance.removeModal(ac, false);

            return ac.result;
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            this.result = false;
            if (null != frame)
            {
                frame.Continue = false;
            }
        }

        /// <summary>
        /// The frame ends only when activation succeeds. On failure the dialog stays open so the
        /// user can try again.
        /// </summary>
        private void btActivateSoftware_Click(object sender, RoutedEventArgs e)
        {
            if (GARVATROModel.Instance.Controller.activateSoftware())
            {
                this.result = true;
                if (null != frame)
                {
                    frame.Continue = false;
                }
            }
        }

        private void btActivateDemo_Click(object sender, RoutedEventArgs e)
        {
            if (GARVATROModel.Instance.Controller.activateDemo())
            {
                this.result = true;
                if (null != frame)
                {
                    frame.Continue = false;
                }
            }
        }

        /// <summary>
        /// Opens the link with the system's default handler and ignores launch failures. Handled is
        /// set so the control does not try to navigate itself.
        /// </summary>
        private void linkFullversion_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception)
            {
            }
            e.Handled = true;
        }
    }
}
