using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GARVATRO
{
    /// <summary>
    /// The details of the heart rate sensor in use (DataModel.CurrentHeartRate): name, current
    /// heart rate, device information and battery, kept up to date while shown.
    /// </summary>
    public partial class HeartRateInfoControl : UserControl
    {
        private DispatcherFrame frame;
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public HeartRateInfoControl()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_HeartRateInfo");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        /// <summary>
        /// Shows the sensor details modally and returns when they are closed.
        /// </summary>
        public static void ShowInfo()
        {
            HeartRateInfoControl hri = GARVATROModel.Instance.HeartRateInfoControl;
            // The sensor may have changed since the last showing.
            hri.GetBindingExpression(UserControl.DataContextProperty).UpdateTarget();
            GARVATROModel.Instance.showModal(hri, false);
            hri.frame = new DispatcherFrame(true);
            hri.btOK.Focus();
            Dispatcher.PushFrame(hri.frame);
            GARVATROModel.Instance.removeModal(hri, false);
            hri.frame = null;
        }

        private void close()
        {
            if (frame != null)
                frame.Continue = false;
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            close();
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            close();
        }

        private void HeartRateInfoControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                close();
                e.Handled = true;
            }
        }
    }
}
