/*
 * Asks the user for a free training step in a modal dialog. getFreeStep creates a new dialog,
 * pushes a nested dispatcher frame, and after the frame ends copies the name, tbFolder text and
 * the three slider values into its parameters, whatever the result. Next accepts only a non-blank
 * name; close and abort return false. On a treadmill, each power change shows an estimated speed
 * and pitch pair.
 */
using GARVATRO.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GARVATRO
{
    public partial class SelectFreeStep : UserControl
    {
        private DispatcherFrame dispFrame = null;
        private Boolean modalResult = false;

        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public static Boolean getFreeStep(ref String name, out String virtDir, out Int32 power, out Int32 len, out Int32 pulse)
        {
            SelectFreeStep freeStepDlg = new SelectFreeStep();
            freeStepDlg.tbName.Text = name;
            // This returns at once, because the control is not loaded yet; the Loaded handler runs
            // it again.
            freeStepDlg.updateTreadmillPower();

            GARVATROModel.Instance.showModal(freeStepDlg, false);

            freeStepDlg.dispFrame = new DispatcherFrame(true);
            Dispatcher.PushFrame(freeStepDlg.dispFrame);

            // The fields are read even after an abort, so callers must check the return value
            // before using them.
            name = freeStepDlg.tbName.Text;
            virtDir = freeStepDlg.tbFolder.Text;
            // Slider values are truncated toward zero by the casts, so 149.9 becomes 149.
            power = (Int32)freeStepDlg.sbPower.Value;
            len = (Int32)freeStepDlg.sbLength.Value;
            pulse = (Int32)freeStepDlg.sbPulse.Value;

            GARVATROModel.Instance.removeModal(freeStepDlg, false);

            return freeStepDlg.modalResult;
        }



        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += new RoutedEventHandler(BtClose_Click);

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_SelectFreeStep");

            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            modalResult = false;
            if (dispFrame != null)
                dispFrame.Continue = false;
        }

        public SelectFreeStep()
        {
            modalResult = false;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SelectFreeStep_Loaded);
        }

        void SelectFreeStep_Loaded(object sender, RoutedEventArgs e)
        {
            updateTreadmillPower();
        }

        private void btNext_Click(object sender, RoutedEventArgs e)
        {
            // A name of only spaces shows an error and leaves the frame running.
            if (tbName.Text.Trim() != "")
            {
                modalResult = true;
                if (dispFrame != null)
                    dispFrame.Continue = false;
            }
            else
                MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_EnterName"]);
        }
        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            modalResult = false;
            if (dispFrame != null)
                dispFrame.Continue = false;
        }

        private void updateTreadmillPower()
        {
            // Does nothing until the control is loaded; the Loaded handler then calls it once.
            if (!this.IsLoaded)
                return;

            // Shows an estimate only when there is a current device that is a treadmill and a
            // current user. Otherwise the label is cleared below.
            if (GARVATROModel.Instance.DataModel.CurrentDevice != null && GARVATROModel.Instance.DataModel.CurrentUser != null &&
                GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
            {
                int power = (int)this.sbPower.Value;
                TrainingController.TreadmillPower tp = new TrainingController.TreadmillPower(GARVATROModel.Instance.DataModel.CurrentUser, GARVATROModel.Instance.DataModel.CurrentDevice);
                // The second argument is picked by power band. For example, power 150 gives 3.0,
                // power 300 gives 7.0, and power 99 gives 1.0.
                TrainingController.SpeedPitchPair? estimSp = tp.GetLowestSpeedPitchPair(power,
                    power < 100 ? 1.0 :
                    power < 200 ? 3.0 :
                    power < 300 ? 5.0 : 7.0);
                // A null result means no pair was found, so execution falls through to clearing
                // the label.
                if (estimSp != null)
                {
                    lbThreadmillStep.Text = String.Format((string)Application.Current.Resources["SelectFreeStep_Treadmill"], estimSp.Value.Speed, estimSp.Value.Pitch);
                    return;
                }
            }
            lbThreadmillStep.Text = "";
        }

        private void sbPower_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            updateTreadmillPower();
        }
    }
}
