/*
 * Shows a modal dialog offering an application update and blocks the caller until the user or the
 * download ends it. ShowBox puts the control on the modal layer and runs a nested dispatcher
 * frame. The close button, No, Escape, a download error and the end of the download each stop that
 * frame, and the control then leaves the modal layer. Accepting hooks this control's handlers into
 * the shared updater and starts the download; when it completes, the downloaded file is launched
 * and the application shuts down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Interop;
using PELLERIX.Common;
using System.Diagnostics;


namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für Update.xaml
    /// </summary>
    public partial class Update : UserControl
    {
        #region Member
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        /// <summary>
        /// Nested message loop of the open dialog; setting Continue to false makes ShowBox return.
        /// It stays null until ShowBox first runs.
        /// </summary>
        private System.Windows.Threading.DispatcherFrame dispFrame;
        #endregion

        #region Constructor
        public Update()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(App.Current.Resources);

            this.Loaded += new RoutedEventHandler(onLoaded);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must provide these named parts; a missing close button leaves null
            // here, and the Click subscription then throws.
            btClose2 = (Button)this.GetTemplateChild("PART_CloseButton");
            btClose2.Click += new RoutedEventHandler(BtClose_Click);
            tbCaption = (TextBlock)this.GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_Update");
            bCaptionBorder = (Border)this.GetTemplateChild("PART_CaptionBorder");

        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            if (dispFrame != null) dispFrame.Continue = false;
        }
        #endregion

        #region Private Methods
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            btYes.Focus();
        }
        public void ShowBox(String msg, String infoUrl)
        {
            setMessage(msg, infoUrl);
            ShowBox();
        }
        /// <summary>
        /// Static entry point that routes to the model's shared Update control.
        /// </summary>
        public static void Show(String msg, String infoUrl)
        {
            GARVATROModel.Instance.UpdateControl.ShowBox(msg, infoUrl);
        }
        public void ShowBox()
        {
            // only show to ModalCanvas
            GARVATROModel.Instance.showModal(this, false);
            btYes.Focus();
            pbDownload.Visibility = Visibility.Collapsed;

            // PushFrame keeps processing messages, so the dialog stays responsive while this call
            // waits for a handler to clear Continue.
            dispFrame = new System.Windows.Threading.DispatcherFrame(true);
            System.Windows.Threading.Dispatcher.PushFrame(dispFrame);

            GARVATROModel.Instance.removeModal(this, false);

        }
        private void setMessage(String msg, String infoUrl)
        {
            lbMessage.Text = msg;
            // infoUrl must be an absolute URI; a null or malformed string throws from the Uri
            // constructor before the dialog opens.
            linkInfoPage.NavigateUri = new Uri(infoUrl);
        }

        #endregion

        #region Events

        private void onUpdateDownloaded(object sender, EventArgs e)
        {
            try
            {
                // Starts the downloaded file through the shell with the /startApp argument, then
                // ends the dialog and shuts the application down unless shutdown is already under
                // way. If starting fails, the dialog closes and an update error message is shown
                // instead.
                Process p = new Process();
                p.StartInfo.FileName = GARVATROModel.Instance.Update.DownloadedFile;
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.Verb = "open";
                p.StartInfo.Arguments = "/startApp";
                p.Start();
                if (dispFrame != null) dispFrame.Continue = false;
                if (!System.Windows.Threading.Dispatcher.CurrentDispatcher.HasShutdownStarted)
                {
                    App.Current.Shutdown();
                }
            }
            catch (Exception) 
            {
                if (dispFrame != null) dispFrame.Continue = false;
                GARVATRO.Controls.MessageBoxControl.ShowError((String)App.Current.Resources["Msg_ErrorUpdate"]);
            }
        }

        private void onDownloadError(Exception ex)
        {
            MessageBox.Show(App.Current.MainWindow, ex.Message);
            if (dispFrame != null) dispFrame.Continue = false;
        }

        private void onDownloadProgress(int p)
        {
            // Percentage of TotalBytes received so far: 512 of 2048 bytes gives 25.
            pbDownload.Value = (p / (Double)GARVATROModel.Instance.Update.TotalBytes) * 100d;
        }
        private void btYes_Click(object sender, RoutedEventArgs e)
        {
            lbMessage.Text = (String)this.Resources["Msg_DownloadingUpdate"];
            btYes.Visibility = btNo.Visibility = Visibility.Collapsed;
            pbDownload.Visibility = Visibility.Visible;
            lbInfoLink.Visibility = Visibility.Hidden;
            // Plain assignment replaces any handlers set earlier on the shared updater, so only
            // this dialog receives completion, progress and errors.
            GARVATROModel.Instance.Update.DownloadCompleted = new EventHandler(onUpdateDownloaded);
            GARVATROModel.Instance.Update.ProgressEvent = new Updater.DownloadProgress(onDownloadProgress);
            GARVATROModel.Instance.Update.DownloadErrorEvent = new Updater.DownloadError(onDownloadError);
            // The update is downloaded into the local application data folder.
            GARVATROModel.Instance.Update.downloadUpdate(KnownFolders.GetPath(PELLERIX.Common.KnownFolder.LocalAppData));

        }

        private void btNo_Click(object sender, RoutedEventArgs e)
        {
            if (dispFrame != null) dispFrame.Continue = false;
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btNo_Click(this, null);
                e.Handled = true;
            }
        }

        private void linkInfoPage_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                // Opens the link through the shell. Launch failures are ignored, and the event is
                // marked handled either way.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception) { }
            e.Handled = true;
        }


        #endregion
    }
}
