/*
 * Shows the route download dialog as a modal that blocks its caller. DownloadRLV puts a fresh
 * RLVDownloadModel on the shared control, shows it, and runs a nested dispatcher frame. The frame
 * runs until a button or key handler sets result and stops it. The close button, the panel key and
 * the controller keys all end with result false; only the download button ends with true.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using PELLERIX.Common;

namespace GARVATRO
{
    public partial class RLVDownloader : UserControl
    {
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public RLVDownloader()
        {
            InitializeComponent();
            // Routes panel and controller keys to the two handlers below. In each symbol set, the
            // ESC symbol is the only one not hidden.
            keyExec = new DataModel.KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper, "ContinueTraining");
            keyExec.setSymbols(Device.Common.KeySymbols.Hide, Device.Common.KeySymbols.Hide, Device.Common.KeySymbols.Hide, Device.Common.KeySymbols.ksESC, false, false);
            keyExec.setControllerSymbols(Device.Common.KeySymbols.ksESC, Device.Common.KeySymbols.Hide, Device.Common.KeySymbols.Hide, Device.Common.KeySymbols.Hide, Device.Common.KeySymbols.Hide);
            keyExec.ButtonUpPressed += KeyExec_ButtonUpPressed;
            keyExec.OnControllerEvent += KeyExec_OnControllerEvent;
        }

        /// <summary>RLV Downloader-Modell</summary>
        public RLVDownloadModel Model
        {
            get { return (RLVDownloadModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(
                "Model",
                typeof(RLVDownloadModel),
                typeof(RLVDownloader),
                new PropertyMetadata(null)
                );

        /// <summary>
        /// Show download dialog.
        /// </summary>
        /// <param name="item">item to download</param>
        /// <returns>If the user pressed start download</returns>
        public static bool DownloadRLV(EvvoVan.RLV.RLVItem item)
        {
            // One control instance is shared across calls, so the model, result and frame are
            // replaced on every call.
            RLVDownloader d = GARVATROModel.Instance.RLVDownloaderControl;
            d.Model = new RLVDownloadModel(item);
            // Reset so that a result left over from an earlier session cannot be returned.
            d.result = false;
            GARVATROModel.Instance.showModal(d, false);

            d.frame = new DispatcherFrame(true);
            // PushFrame returns only once a handler sets frame.Continue to false. The handlers
            // check frame for null in case they run while no frame exists.
            Dispatcher.PushFrame(d.frame);

            // The modal is removed only after the frame ends, and the result is read after that.
            GARVATROModel.Instance.removeModal(d, false);
            return d.result;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += new RoutedEventHandler(BtClose_Click);
            btClose2.Visibility = System.Windows.Visibility.Visible;

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_RLVDownloader");

            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            result = false;
            if (frame != null)
                frame.Continue = false;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Opens the link's absolute URI through the shell. Any failure is swallowed.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception)
            {
            }
            // Marked handled even if starting the process failed, so the hyperlink does not
            // navigate on its own.
            e.Handled = true;
        }

        #region KeyMapper Stuff

        private DataModel.KeyMapperExecuter keyExec;
        private DispatcherFrame frame;
        private bool result;

        public void SetPanelActive()
        {
            keyExec.setActive();
        }

        public void SetPanelInactive()
        {
            keyExec.setInactive();
        }

        /// <summary>
        /// The back key and the left panel's right key both close the dialog without a download; key-up
        /// states are ignored so one press ends it once.
        /// </summary>
        private void KeyExec_OnControllerEvent(int handle, Device.ControllerKeys key, int state)
        {
            if (state != (int)Device.ControllerKeyState.UP)
            {
                if (key == Device.ControllerKeys.ckBack || key == Device.ControllerKeys.ckLeftPanelRight)
                {
                    result = false;

                    if (frame != null)
                        frame.Continue = false;
                }
            }
        }

        private void KeyExec_ButtonUpPressed(bool press)
        {
            // Only the release, with press false, closes the dialog; the press itself is ignored.
            if (!press)
            {
                result = false;

                if (frame != null)
                    frame.Continue = false;
            }
        }

        #endregion

        /// <summary>
        /// The only handler that ends the dialog with true.
        /// </summary>
        private void btDownload_Click(object sender, RoutedEventArgs e)
        {
            result = true;

            if (frame != null)
                frame.Continue = false;
        }
    }
}
