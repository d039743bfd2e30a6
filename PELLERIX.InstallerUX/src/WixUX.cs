/*
 * Entry point that Burn runs. Run creates the shared Model and, unless the display is embedded,
 * picks a language from a command-line switch, then from a lang.xx marker file in the install
 * folder, then from the picker dialog. It applies that language to the thread cultures, the
 * LanguageID engine variable and the Model. It then builds the view model and window, refreshes,
 * and blocks in the window's dispatcher loop until the window closes, after which it asks the
 * engine to quit with code 0. The static Model and View properties are how the other classes reach
 * this shared state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Windows.Threading;

// Burn loads the class named here as the bootstrapper application.
[assembly: BootstrapperApplication(typeof(PELLERIX.InstallerUX.WixUX))]

namespace PELLERIX.InstallerUX
{
    public enum InstallationState
    {
        Initializing,
        DetectedAbsent,
        DetectedPresent,
        DetectedNewer,
        Applying,
        Applied,
        Failed,
    }

    public class WixUX : BootstrapperApplication
    {
        public static Model Model { get; private set; }
        public static RootView View { get; private set; }

        /// <summary>
        /// Shows the wait cursor while the shell opens the target. The finally block puts the
        /// cursor back even if Start throws, and the exception still propagates.
        /// </summary>
        public static void LaunchUrl(string uri)
        {
            Cursor cur = View.Cursor;
            View.Cursor = Cursors.Wait;
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = uri;
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.Verb = "open";
                Uri parsed;
                // A web address parses as an absolute non-file URI and gets no working directory.
                // A relative path, or an absolute local path, gets its containing folder as the
                // working directory.
                if (!Uri.TryCreate(uri, UriKind.Absolute, out parsed) || parsed.IsFile)
                {
                    p.StartInfo.WorkingDirectory = new FileInfo(uri).DirectoryName;
                }
                p.Start();
            }
            finally
            {
                View.Cursor = cur;
            }
        }

        private string getUserLang()
        {
            string cmdl = Model.Command.CommandLine;
            if (cmdl != null && cmdl != "")
            {
                // Splitting on single spaces means only exact tokens match: "/fr" is recognized,
                // but "/FR" or "-fr" is not. The switches are tested in a fixed order, so "/fr
                // /de" gives "de".
                string[] cmdlSplit = cmdl.Split(' ');
                if (cmdlSplit.Length > 0)
                {
                    List<string> cmdLColl = new List<string>();
                    cmdLColl.InsertRange(0, cmdlSplit);
                    if (cmdLColl.Contains("/de"))
                    {
                        return "de";
                    }
                    if (cmdLColl.Contains("/en"))
                    {
                        return "en";
                    }
                    if (cmdLColl.Contains("/fr"))
                    {
                        return "fr";
                    }
                    if (cmdLColl.Contains("/it"))
                    {
                        return "it";
                    }
                    if (cmdLColl.Contains("/nl"))
                    {
                        return "nl";
                    }
                    if (cmdLColl.Contains("/el"))
                    {
                        return "el";
                    }
                    if (cmdLColl.Contains("/ru"))
                    {
                        return "ru";
                    }
                }
            }

            // Marker files are also checked in a fixed order, and "en" wins if several exist.
            string instdir = Model.InstallFolder;
            if (File.Exists(instdir + "\\lang.en"))
            {
                return "en";
            }
            if (File.Exists(instdir + "\\lang.de"))
            {
                return "de";
            }
            if (File.Exists(instdir + "\\lang.fr"))
            {
                return "fr";
            }
            if (File.Exists(instdir + "\\lang.it"))
            {
                return "it";
            }
            if (File.Exists(instdir + "\\lang.nl"))
            {
                return "nl";
            }
            if (File.Exists(instdir + "\\lang.el"))
            {
                return "el";
            }
            if (File.Exists(instdir + "\\lang.ru"))
            {
                return "ru";
            }

            // An empty string tells Run to ask the user.
            return "";
        }

        protected override void Run()
        {
            Model = new Model(this);
            Dispatcher.CurrentDispatcher.UnhandledException += Current_DispatcherUnhandledException;
            // In embedded display mode no language is chosen, so the thread cultures are left
            // unchanged and Model.Language stays null.
            if (Model.Command.Display != Display.Embedded)
            {
                var language = getUserLang();
                if (language == "")
                {
                    language = LangSelection.selectLanguage();
                }
                // The codes used here are neutral culture names such as "de", so CultureInfo
                // accepts them.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
                Engine.StringVariables["LanguageID"] = language;
                Model.Language = language;
            }
            RootViewModel viewModel = new RootViewModel();
            View = new RootView(viewModel);

            // Refresh runs before the loop starts, so the view opens with current state.
            viewModel.Refresh();
            View.Run();

            // Try to quit the Engine if we're still here.
            this.Engine.Quit(0);
        }

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
            // Marking the exception handled keeps the dispatcher loop alive after the message is
            // shown.
            e.Handled = true;
        }
    }
}
