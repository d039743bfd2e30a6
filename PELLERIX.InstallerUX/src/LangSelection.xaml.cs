/*
 * Shows a language picker and blocks the caller until a choice is made, by pumping messages in a
 * nested dispatcher frame instead of calling ShowDialog. Each button handler stores a culture code
 * in the static result field and ends that frame, after which selectLanguage closes the window if
 * it is still open and returns the code. The constructor puts background.png from the assembly's
 * folder into the MainBackground brush when both exist, and closes the engine's splash screen once
 * the window has loaded. Because the state is static, only one picker can run at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PELLERIX.InstallerUX
{
    /// <summary>
    /// Logique d'interaction pour LangSelection.xaml
    /// </summary>
    public partial class LangSelection : Window
    {
        /// <summary>
        /// Default answer when the window is closed without a button. It is never reset, so a
        /// second call starts from the previous choice.
        /// </summary>
        private static string result = "en";
        /// <summary>
        /// Set by selectLanguage before the frame is pushed, so the click handlers below can end
        /// it.
        /// </summary>
        private static DispatcherFrame dispFrame = null;

        /// <summary>
        /// Constructeur
        /// </summary>
        public LangSelection()
        {
            InitializeComponent();
            try
            {
                if (Resources.Contains("MainBackground") &&
                    Resources["MainBackground"] is ImageBrush)
                {

                    var image = (ImageBrush)Resources["MainBackground"];
                    var fname = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                        "background.png");
                    // Without the file, the brush keeps whatever the XAML resource defines.
                    if (File.Exists(fname))
                    {
                        var src = new BitmapImage(new Uri(fname, UriKind.Absolute));
                        image.ImageSource = src;
                        image.Viewport = new Rect(0, 0, (double)src.PixelWidth, (double)src.PixelHeight);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed image load is only reported, and the picker still opens.
                MessageBox.Show(ex.Message);
            }
            base.Loaded += delegate(object sender, RoutedEventArgs e)
            {
                WixUX.Model.Engine.CloseSplashScreen();
            };
        }

        public static string selectLanguage()
        {
            var dialog = new LangSelection();
            dialog.Show();
            // With exitWhenRequested set to true, the frame also exits if the dispatcher is asked
            // to shut down.
            dispFrame = new DispatcherFrame(true);
            // Closing the window with its close button ends the loop too; the code stays as it was.
            dialog.Closed += delegate { dispFrame.Continue = false; };
            // Blocks here while still processing window messages, until a handler sets Continue to
            // false.
            Dispatcher.PushFrame(dispFrame);
            // The buttons end the frame but leave the window open, so it is closed here.
            if (dialog.IsVisible)
            {
                dialog.Close();
            }
            return result;
        }

        /// <summary>
        /// Every button handler follows the same pattern: store the code, then release the frame in
        /// selectLanguage.
        /// </summary>
        private void btFR_Click(object sender, RoutedEventArgs e)
        {
            result = "fr";
            dispFrame.Continue = false;
        }

        private void btIT_Click(object sender, RoutedEventArgs e)
        {
            result = "it";
            dispFrame.Continue = false;
        }

        private void btNL_Click(object sender, RoutedEventArgs e)
        {
            result = "nl";
            dispFrame.Continue = false;
        }

        private void btEL_Click(object sender, RoutedEventArgs e)
        {
            result = "el";
            dispFrame.Continue = false;
        }

        private void btDE_Click(object sender, RoutedEventArgs e)
        {
            result = "de";
            dispFrame.Continue = false;
        }

        private void btEN_Click(object sender, RoutedEventArgs e)
        {
            result = "en";
            dispFrame.Continue = false;
        }

        private void btRU_Click(object sender, RoutedEventArgs e)
        {
            result = "ru";
            dispFrame.Continue = false;
        }
    }
}
