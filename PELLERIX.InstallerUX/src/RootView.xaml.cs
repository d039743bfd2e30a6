/*
 * Main installer window, bound to a RootViewModel. It loads background.png into the MainBackground
 * brush, hands its resources to the shared Model, and gives the InstallationViewModel a callback
 * that closes it. Closing the window shuts down the dispatcher, which ends Dispatcher.Run inside
 * Run and lets WixUX.Run go on to quit the engine.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace PELLERIX.InstallerUX
{
    public partial class RootView : Window
    {
        public RootView(RootViewModel viewModel)
        {
            this.DataContext = viewModel;
            this.Loaded += (sender, e) =>
            {
                WixUX.Model.Engine.CloseSplashScreen();                
            };

            // Ends the dispatcher loop that Run started.
            Closed += (sender, e) =>
                this.Dispatcher.InvokeShutdown();

            InitializeComponent();
            try
            {
                if (Resources.Contains("MainBackground") &&
                    Resources["MainBackground"] is System.Windows.Media.ImageBrush)
                {

                    var image = (System.Windows.Media.ImageBrush)Resources["MainBackground"];
                    var fname = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                        "background.png");
                    if (File.Exists(fname))
                    {
                        var src = new System.Windows.Media.Imaging.BitmapImage(new Uri(fname, UriKind.Absolute));
                        image.ImageSource = src;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // This runs after InitializeComponent, so the shared Model receives the resources
            // defined in XAML.
            WixUX.Model.Resources = Resources;
            viewModel.InstallationViewModel.closeInstaller = closeView;
        }

        private void closeView(object sender, EventArgs e)
        {
            this.Close();
        }

        public void Run()
        {
            // With no display the window stays hidden, but the dispatcher loop still runs until
            // something closes the view or shuts the dispatcher down.
            if (WixUX.Model.Command.Display != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.None)
            {
                this.Show();
            }
            System.Windows.Threading.Dispatcher.Run();
        }


        private void TitleControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the user drag the window by its title area.
            this.DragMove();
        }

    }
}
