using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GARVATRO
{
    /// <summary>
    /// Reminder prompt for the user's current weight, shown at login when the last entry is older
    /// than the user's reminder interval. The body mass index follows the entry.
    /// </summary>
    public partial class WeightInput : UserControl
    {
        private DispatcherFrame frame;
        private bool cancel = true;
        private double height;
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public WeightInput()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_WeightInput");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        /// <summary>
        /// Shows the prompt with the last weight (kg) filled in; height (cm) is used for the BMI.
        /// Returns the weight entered, or 0 when the prompt was cancelled.
        /// </summary>
        public static double getWeight(double weight, double height)
        {
            WeightInput wi = GARVATROModel.Instance.WeightInputControl;
            wi.height = height;
            wi.cancel = true;
            wi.sbWeight.Value = weight;
            wi.showBMI();

            GARVATROModel.Instance.showModal(wi, false);
            wi.frame = new DispatcherFrame(true);
            wi.sbWeight.Focus();
            Dispatcher.PushFrame(wi.frame);
            GARVATROModel.Instance.removeModal(wi, false);
            wi.frame = null;

            return wi.cancel ? 0 : Math.Round(wi.sbWeight.Value, 1);
        }

        /// <summary>
        /// BMI = weight / (height in m)²; left empty while no height is known.
        /// </summary>
        private void showBMI()
        {
            // ValueChanged already fires while the XAML sets the limits, before tbBMI exists.
            if (tbBMI == null)
                return;
            if (height > 0)
            {
                double m = height / 100.0;
                tbBMI.Text = (sbWeight.Value / (m * m)).ToString("F1");
            }
            else
            {
                tbBMI.Text = "";
            }
        }

        private void close(bool cancelled)
        {
            cancel = cancelled;
            if (frame != null)
                frame.Continue = false;
        }

        private void sbWeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            showBMI();
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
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

        private void WeightInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                close(true);
                e.Handled = true;
            }
        }
    }
}
