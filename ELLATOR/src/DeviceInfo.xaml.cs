using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GARVATRO
{
    /// <summary>
    /// Hint shown after detecting a device over Bluetooth whose control panel can also be used
    /// without its own connection: how the panel is used with that device.
    /// </summary>
    public partial class DeviceInfo : UserControl
    {
        private DispatcherFrame frame;
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public DeviceInfo()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_DeviceInfo");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        /// <summary>
        /// Shows the hint modally and returns when it is confirmed or closed.
        /// </summary>
        public static void showInfo()
        {
            DeviceInfo di = GARVATROModel.Instance.DeviceInfoControl;
            GARVATROModel.Instance.showModal(di, false);
            di.frame = new DispatcherFrame(true);
            di.btOK.Focus();
            Dispatcher.PushFrame(di.frame);
            GARVATROModel.Instance.removeModal(di, false);
            di.frame = null;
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

        private void DeviceInfo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                close();
                e.Handled = true;
            }
        }
    }
}
