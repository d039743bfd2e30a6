using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using GARVATRO.DataModel;
using GARVATRO.Controls;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for KWTremote.xaml
    /// </summary>
    public partial class KWTremote : UserControl
    {
        // controls of caption
        private Button btClose2 = null;
        private TextBlock tbCaption = null;
        private Border bCaptionBorder = null;

        private System.Windows.Threading.DispatcherFrame frame;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public KWTremote()
        {
            InitializeComponent();
            // The resource must hold an absolute URI string. A missing resource or a relative
            // address makes the Uri constructor throw while the control is being built.
            this.hlAdditionalInfo.NavigateUri = new Uri((string)Application.Current.Resources["Link_KWTremote"], UriKind.Absolute);

            // every thing is ready to accept new connections and new clients
            RemoteControl.Instance.OnNewClientWantConnection += new NewClientWantConnection(NewClientWantConnection);
        }

        /// <summary>
        /// Method is called when template is applied to the control and this overided method add special behaviour for him
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must supply PART_CloseButton, PART_Caption and PART_CaptionBorder. If
            // the close button or caption is missing, the lines that use it throw.
            this.btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            this.btClose2.Click += new RoutedEventHandler(BtClose_Click);

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_KWTremote");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        /// <summary>
        /// Event handler for close button to close full windows
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BtClose_Click(object sender, RoutedEventArgs e)
        {
            // When the control is not shown through show(), frame is null and the close button has
            // no effect.
            if (this.frame != null)
                frame.Continue = false;
        }

        /// <summary>
        /// Method is called when new client want to connect to the remote control
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        void NewClientWantConnection(string id, string name)
        {
            // Question blocks until the user answers. Only an explicit Yes accepts the client, and
            // any other result rejects it.
            if (MessageBoxControl.Question(string.Format((string)Application.Current.Resources["Msg_KWTremoteApp"],name), true) == MessageBoxControl.MessageResult.Yes)
            {
                RemoteControl.Instance.AcceptClient(id);
                // Re-reads the bound client collection so the list shows the newly accepted
                // device.
                lbClients.Items.Refresh();
            }
            else
                RemoteControl.Instance.RejectClient(id);
        }

        /// <summary>
        /// Blocking method for displaying this control in modal mode. 
        /// </summary>
        public static void show()
        {
            GARVATROModel.Instance.showModal(GARVATROModel.Instance.KWTremoteControl, false);

            // Order matters. The frame must exist before PushFrame so the close button has a frame
            // to stop, and PushFrame blocks here until Continue is set to false.
            GARVATROModel.Instance.KWTremoteControl.frame = new System.Windows.Threading.DispatcherFrame(true);
            GARVATROModel.Instance.KWTremoteControl.Init();
            System.Windows.Threading.Dispatcher.PushFrame(GARVATROModel.Instance.KWTremoteControl.frame);
            // These steps run only after the frame ends. The frame is cleared so later close
            // clicks do nothing, then discovery is switched off.
            GARVATROModel.Instance.removeModal(GARVATROModel.Instance.KWTremoteControl,false);
            GARVATROModel.Instance.KWTremoteControl.frame = null;
            GARVATROModel.Instance.KWTremoteControl.UnInit();
        }

        /// <summary>
        /// Method is called when close window
        /// </summary>
        private void UnInit()
        {
            // disconnect items source
            this.lbClients.ItemsSource = null;

            // turn off discovery
            RemoteControl.Instance.DiscoveryActive = false;
        }

        /// <summary>
        /// method is called when load window and init it
        /// </summary>
        private void Init()
        {
            // get network adapters and all its IPs
            string ips = "";
            // Only interfaces that are up and are Ethernet or Wi-Fi are listed, and only their
            // IPv4 addresses. Each address becomes its own line in the form "name: address".
            foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in
                System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                if ((networkInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up) &&
                    ((networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet) ||
                    (networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211)))
                    foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in networkInterface.GetIPProperties().UnicastAddresses)
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            // The separator goes between entries only, so there is no leading line
                            // break. With no matching address the label stays empty.
                            if (ips != "")
                                ips += "\r\n";
                            ips += networkInterface.Name + ": " + ip.Address.ToString();
                        }
            // These steps run each time the panel opens, so the address list reflects the current
            // network state.
            this.lbIP.Content = ips;

            // set ItemsSource property
            this.lbClients.ItemsSource = RemoteControl.Instance.Clients;

            // turn on discovery
            RemoteControl.Instance.DiscoveryActive = true;
        }

        /// <summary>
        /// Event handler for close button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            if (this.frame != null)
                frame.Continue = false;
        }

        /// <summary>
        /// Event handler for remove button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btRemove_Click(object sender, RoutedEventArgs e)
        {
            // Only a selected RemoteClient is removed. With no selection the button does nothing.
            if (this.lbClients.SelectedItem != null && this.lbClients.SelectedItem is RemoteClient)
            {
                RemoteClient client = this.lbClients.SelectedItem as RemoteClient;
                if (client != null)
                {
                    // The removal is written to the configuration at once, so the device stays
                    // removed after a restart.
                    RemoteControl.Instance.Clients.Remove(client);
                    RemoteControl.Instance.SaveConfig();
                    this.lbClients.Items.Refresh();
                }
            }
        }

        /// <summary>
        /// Event handler for hyperlinks
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Any failure to start the external handler is ignored. The event is still marked
                // handled, so the hyperlink does no navigation of its own.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch { }
            e.Handled = true;
        }
    }
}
