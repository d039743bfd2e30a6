/*
 * A modal dialog that gathers the current user's fitness level, idle pulse and weight before a
 * test. While it is open, every input change recomputes the target pulse and step height through
 * an IPNTest object. Show runs a nested dispatcher frame that blocks until Start or Close ends it.
 * Only after Start does it write the inputs back to CurrentUser and return true.
 */
using System.Windows;
using System.Windows.Controls;
using static GARVATRO.Database.Common;
using GARVATRO.DataModel;
using GARVATRO.Database;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for StartIPNTestControl.xaml
    /// </summary>
    public partial class StartIPNTestControl : UserControl
    {
        /// <summary>
        /// Template parts, looked up in OnApplyTemplate.
        /// </summary>
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;
        /// <summary>
        /// Non-null only while Show is blocked inside PushFrame. Both button handlers check for
        /// null before ending it.
        /// </summary>
        private System.Windows.Threading.DispatcherFrame frame;
        /// <summary>
        /// Set by the Start and Close handlers and read by Show after the frame ends.
        /// </summary>
        bool cancel;

        /// <summary>
        /// Created in init and cleared at the end of Show. updateTargetPulse calls into it.
        /// </summary>
        GARVATRO.TrainingController.IPNTest ipnTest;


        public StartIPNTestControl()
        {
            InitializeComponent();
            // updateTargetPulse returns early until IsLoaded is true, so it runs again once the
            // control has loaded.
            this.Loaded += StartIPNTestControl_Loaded;
        }


        /// <summary>
        /// The casts and the Click subscription expect the template to provide parts with these
        /// names.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_StartIPNTest");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        /// <summary>
        /// Ending the frame makes PushFrame in Show return, with cancel set so that nothing is
        /// saved.
        /// </summary>
        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (frame != null)
                frame.Continue = false;
        }

        /// <summary>
        /// Uses the single StartIPNTestControl instance held by GARVATROModel. The steps run in
        /// this order: init, show modal, block in PushFrame while messages keep being processed,
        /// then remove the modal. The result is true only when Start ended the frame.
        /// </summary>
        public static bool Show()
        {
            StartIPNTestControl mnu = GARVATROModel.Instance.StartIPNTestControl;
            mnu.init();
            GARVATROModel.Instance.showModal(mnu, false);
            mnu.frame = new System.Windows.Threading.DispatcherFrame(true);
            System.Windows.Threading.Dispatcher.PushFrame(mnu.frame);
            GARVATROModel.Instance.removeModal(mnu, false);
            mnu.frame = null;

            if (!mnu.cancel)
            {
                // Treats the combo box index as a SportTypeEnum value, so the item order must
                // follow the enum's order.
                GARVATROModel.Instance.DataModel.CurrentUser.SportType = (SportTypeEnum)mnu.cbFitnessLevel.SelectedIndex;
                GARVATROModel.Instance.DataModel.CurrentUser.IdlePulse = (int)mnu.sbIdlePulse.Value;
                double w = 0;
                // Parses with the current culture. Unparsable text leaves the weight unchanged,
                // and a new weight entry is added only when the value differs from the stored one.
                if (double.TryParse(mnu.tbWeight.Text, out w))
                {
                    if (w != GARVATROModel.Instance.DataModel.CurrentUser.Weight)
                        GARVATROModel.Instance.DataModel.CurrentUser.addUserWeight(w);
                    GARVATROModel.Instance.DataModel.CurrentUser.Weight = w;
                }
                // Runs on every confirmed Start, even when the weight text did not parse.
                GARVATROModel.Instance.DataModel.CurrentUser.update();
            }
            mnu.ipnTest = null;
            return !mnu.cancel;
        }

        private void init()
        {
            // The test object is created before the controls are filled, because filling them
            // raises change handlers that call updateTargetPulse, which uses ipnTest.
            ipnTest = new GARVATRO.TrainingController.IPNTest(GARVATROModel.Instance.DataModel.CurrentDevice, GARVATROModel.Instance.DataModel.CurrentUser, "test");
            sbIdlePulse.Value = GARVATROModel.Instance.DataModel.CurrentUser.IdlePulse;
            tbWeight.Text = GARVATROModel.Instance.DataModel.CurrentUser.Weight.ToString();
            cbFitnessLevel.SelectedIndex = (int)GARVATROModel.Instance.DataModel.CurrentUser.SportType;
            updateTargetPulse();
        }

        private void StartIPNTestControl_Loaded(object sender, RoutedEventArgs e)
        {
            updateTargetPulse();
        }

        private void updateTargetPulse()
        {
            if (!IsLoaded)
                return;
            int tp = ipnTest.calculateTargetPulse((SportTypeEnum)cbFitnessLevel.SelectedIndex, GARVATROModel.Instance.DataModel.CurrentUser.Age, (int)sbIdlePulse.Value);
            lbTargetPulse.Content = tp.ToString();

            // Falls back to the stored weight while the text does not parse, for example a
            // half-typed "7.", so the step height still shows a value.
            double w = GARVATROModel.Instance.DataModel.CurrentUser.Weight;
            double parsed;
            if (double.TryParse(tbWeight.Text, out parsed))
                w = parsed;
            int sh = ipnTest.getStepHeight((SportTypeEnum)cbFitnessLevel.SelectedIndex, GARVATROModel.Instance.DataModel.CurrentUser.Age, (int)sbIdlePulse.Value, GARVATROModel.Instance.DataModel.CurrentUser.Gender, w);
            lbStepHeight.Content = sh.ToString();
        }

        private void CbFitnessLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateTargetPulse();
        }

        private void SbIdlePulse_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            updateTargetPulse();
        }

        private void TbWeight_TextChanged(object sender, TextChangedEventArgs e)
        {
            updateTargetPulse();
        }

        /// <summary>
        /// Clears cancel and ends the frame, so Show saves the inputs and returns true.
        /// </summary>
        private void BtStart_Click(object sender, RoutedEventArgs e)
        {
            cancel = false;
            if (frame != null)
                frame.Continue = false;
        }
    }
}
