/*
 * Shows a modal dialog that asks whether to continue, restart or continue with a new training, and
 * returns that choice or an abort. ShowDialog builds the control, hands it to the model's modal
 * display and then blocks in a nested dispatcher frame. Key panel and controller input arrive
 * through a KeyMapperExecuter. The handlers either move the selection among three radio buttons or
 * confirm or abort. Confirming or aborting writes the static result and stops the frame, so
 * ShowDialog can remove the control and return that value.
 */
using GARVATRO.Device;
using static GARVATRO.Device.Common;
using System.Windows;
using System.Windows.Controls;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for ContinueTraining.xaml
    /// </summary>
    public partial class ContinueTraining : UserControl
    {
        /// <summary>
        /// Values returned by ShowDialog; crAbort is the default, and the close button and the
        /// abort paths also set it.
        /// </summary>
        public enum ContinueResult
        {
            crAbort,
            crContinue,
            crRestart,
            crContinueWithNewTraining
        }

        /// <summary>
        /// Turns device key panel and controller input into the events the constructor subscribes
        /// to, under the name "ContinueTraining" in the model's key panel mapper.
        /// </summary>
        GARVATRO.DataModel.KeyMapperExecuter keyExec;
        System.Windows.Controls.Button btClose2;

        System.Windows.Controls.TextBlock tbCaption;
        System.Windows.Controls.Border bCaptionBorder;

        /// <summary>
        /// Static, so ShowDialog and the instance handlers share them: ShowDialog blocks on frame,
        /// and any handler that sets Continue to false ends the wait; only one dialog can be
        /// pending at a time.
        /// </summary>
        private static System.Windows.Threading.DispatcherFrame frame;
        private static ContinueResult result;
        public ContinueTraining()
        {
            InitializeComponent();
            this.keyExec = new GARVATRO.DataModel.KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper,"ContinueTraining"); 
            this.keyExec.setSymbols(
                GARVATRO.Device.Common.KeySymbols.ksLeft,
                GARVATRO.Device.Common.KeySymbols.ksRight,
                GARVATRO.Device.Common.KeySymbols.ksReturn,
                GARVATRO.Device.Common.KeySymbols.ksESC, false, false);
            this.keyExec.setControllerSymbols(
                GARVATRO.Device.Common.KeySymbols.ksESC,
               GARVATRO.Device.Common.KeySymbols.ksUp,
               GARVATRO.Device.Common.KeySymbols.ksReturn,
               GARVATRO.Device.Common.KeySymbols.ksRight,
               GARVATRO.Device.Common.KeySymbols.ksLeft);

            // The four button handlers act only on release, when press is false, so one press
            // triggers a single action.
            keyExec.ButtonDownPressed += new GARVATRO.DataModel.ButtonPressEvent(keyExec_ButtonDownPressed);
            keyExec.ButtonLeftPressed += new GARVATRO.DataModel.ButtonPressEvent(keyExec_ButtonLeftPressed);
            keyExec.ButtonRightPressed += new GARVATRO.DataModel.ButtonPressEvent(keyExec_ButtonRightPressed);
            keyExec.ButtonUpPressed += new GARVATRO.DataModel.ButtonPressEvent(keyExec_ButtonUpPressed);
            keyExec.OnControllerEvent += new DataModel.DeviceControllerEvent(keyExec_OnControllerEvent);
            this.Loaded += new RoutedEventHandler(ContinueTraining_Loaded);
        }

        void ContinueTraining_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts initial keyboard focus on the OK button once the control is in the visual tree.
            this.btOK.Focus();
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Template parts are looked up by name; the close button in the template acts like
            // abort, and the caption comes from the resource string.
            this.btClose2 = ((Button)GetTemplateChild("PART_CloseButton"));
            this.btClose2.Click += new RoutedEventHandler(BtClose_Click);
            this.tbCaption = ((TextBlock)GetTemplateChild("PART_Caption"));
            this.tbCaption.Text = GARVATROModel.GetResource("Caption_ContinueTraining");
            this.bCaptionBorder = ((Border)GetTemplateChild("PART_CaptionBorder"));
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing the window counts as an abort.
            result = ContinueResult.crAbort;
            if (frame != null)
                frame.Continue = false;

        }
        public void SetPanelActive()
        {
            // Forwards to keyExec so the dialog's key handling can be switched on or off by the
            // caller.
            keyExec.setActive();
        }
        public void SetPanelInactive()
        {
            this.keyExec.setInactive();
        }

        void keyExec_OnControllerEvent(int handle, ControllerKeys key, int state)
        {
            // Events with state 0 are ignored; for the wheel a non-zero state also carries the
            // direction.
            if (state != 0)
            {
                switch (key)
                {
                    // Back and the left panel's right key abort, while Ok and the left panel's
                    // left key confirm the current selection.
                    case ControllerKeys.ckBack:
                    case ControllerKeys.ckLeftPanelRight:
                        btAbort_Click(null, null);
                        break;
                    case ControllerKeys.ckOk:
                    case ControllerKeys.ckLeftPanelLeft:
                        btOK_Click(null, null);
                        break;
                    // For the wheel the sign of state gives the direction: positive moves from
                    // Restart to Continue to Continue with new training, negative moves back.
                    case ControllerKeys.ckWheel:
                        if (state > 0)
                        {
                            if (this.rbRestart.IsChecked.Value == true)
                            {
                                this.rbContinue.IsChecked = true;
                            }
                            else
                            {
                                this.rbContinueWithNewTraining.IsChecked = true;
                            }
                        }
                        else
                        {
                            if (this.rbContinueWithNewTraining.IsChecked.Value == true)
                            {
                                this.rbContinue.IsChecked = true;
                            }
                            else
                            {
                                this.rbRestart.IsChecked = true;
                            }
                        }
                        break;
                    // Steps one option back, like the left key: from Continue with new training to
                    // Continue, and from any other state to Restart.
                    case ControllerKeys.ckRightPanelLeft:
                        if (this.rbContinueWithNewTraining.IsChecked.Value == true)
                        {
                            this.rbContinue.IsChecked = true;
                        }
                        else
                        {
                            this.rbRestart.IsChecked = true;
                        }

                        break;
                    // Steps one option forward, like the right key: from Restart to Continue, and
                    // from any other state to Continue with new training.
                    case ControllerKeys.ckRightPanelRight:
                        if (this.rbRestart.IsChecked.Value == true)
                        {
                            this.rbContinue.IsChecked = true;
                        }
                        else
                        {
                            this.rbContinueWithNewTraining.IsChecked = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Releasing the up button aborts the dialog.
        /// </summary>
        void keyExec_ButtonUpPressed(bool press)
        {
            if (press == false)
            {
                btAbort_Click(null, null);

            }
        }

        void keyExec_ButtonRightPressed(bool press)
        {
            if (press == false)
            {
                // From Restart the selection moves to Continue; from Continue or the last option
                // it moves to Continue with new training, so the last option stays selected.
                if (this.rbRestart.IsChecked.Value == true)
                {
                    this.rbContinue.IsChecked = true;
                }
                else
                {
                    this.rbContinueWithNewTraining.IsChecked = true;
                }

            }

        }

        void keyExec_ButtonLeftPressed(bool press)
        {
            if (press == false)
            {
                // Mirrors the right button: from Continue with new training the selection moves to
                // Continue, otherwise to Restart.
                if (this.rbContinueWithNewTraining.IsChecked.Value == true)
                {
                    this.rbContinue.IsChecked = true;
                }
                else
                {
                    this.rbRestart.IsChecked = true;
                }

            }

        }

        /// <summary>
        /// Releasing the down button confirms the current selection.
        /// </summary>
        void keyExec_ButtonDownPressed(bool press)
        {
            if (press == false)
            {
                btOK_Click(null, null);

            }
        }
        public static ContinueResult ShowDialog()
        {
            // Reset first, so that a stopped frame that no handler assigned still returns an
            // abort.
            result = ContinueResult.crAbort;
            ContinueTraining tmpDlg = new ContinueTraining();
            
            GARVATROModel.Instance.showModal(tmpDlg, false);
            tmpDlg.btOK.Focus();
            // Created after showModal, so any handler that runs before this has a null frame; the
            // null checks in the handlers depend on this.
            frame = new System.Windows.Threading.DispatcherFrame(true);

            // Runs a nested message loop: input still reaches the handlers while this call waits
            // until a handler sets frame.Continue to false.
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            GARVATROModel.Instance.removeModal(tmpDlg, false);
            return result;
        }

         
        /// <summary>
        /// Maps the checked radio button to a result; if none is checked, result keeps the crAbort
        /// set in ShowDialog, and the frame is still stopped.
        /// </summary>
        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.rbContinue.IsChecked.Value== true)
            {
                result = ContinueResult.crContinue;
            }
            else if (this.rbRestart.IsChecked.Value == true)
            {
                result = ContinueResult.crRestart;
            }
            else if (this.rbContinueWithNewTraining.IsChecked.Value == true)
            {
                result = ContinueResult.crContinueWithNewTraining;
            }

            if (frame != null)
                frame.Continue = false;
        }



        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            result = ContinueResult.crAbort;

            if (frame != null)
                frame.Continue = false;
        }

    }
}
