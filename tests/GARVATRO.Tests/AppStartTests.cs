/*
 * Tests the window-free start-up steps of the ELLATOR App against the real libraries. Each test
 * instance records every library static in field initializers and gets its own temporary folder.
 * Dispose writes the statics back and deletes that folder. The tests cover three things: the
 * hand-over of one platform object to the libraries followed by a config save and reload, an error
 * report sent to a local portal server, and the language chosen from lang.* marker files.
 */
extern alias ELLATOR;
using System;
using System.IO;
using System.Xml.Linq;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using GARVATRO.DataModel;
using GARVATRO.Device;
using PELLERIX.CommonPCL;
using Xunit;
using ELLATOR::GARVATRO;
using ELLATOR::GARVATRO.ErrorReport;
using Stubs.Portal;

namespace GARVATRO.Tests
{
    /// <summary>
    /// The steps of App's start that need no window (AppStart in ELLATOR's App.cs): the platform is
    /// handed to every library before anything loads through it, the config loads through it, and
    /// without a saved config the lang.* marker files choose the language. The libraries' statics
    /// are put back afterwards, so the other tests of the collection keep their own.
    /// </summary>
    [Collection("DB.Instance")]
    public class AppStartTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder; the "N"
        /// format gives 32 hex digits with no hyphens.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "AppStartTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so these nine fields hold the values
        /// from before any test in this class ran.
        /// </summary>
        private readonly IPlatform helperPlatform = PELLERIX.CommonPCL.Helper.Platform;
        private readonly IPlatform managerPlatform = Manager.Platform;
        private readonly IPlatform dataModelPlatform = GARVATRODataModel.Platform;
        private readonly PELLERIX.BinaryPCL.ICryptor cryptor = RemoteControl.Cryptor;
        private readonly IPlatform dbPlatform = DB.Platform;
        private readonly IConnectionInterfaces connectionInterfaces = DeviceFactory.ConnectionInterfaces;
        private readonly IPlatform devicePlatform = DeviceFactory.Platform;
        private readonly IPlatform controllerPlatform = GARVATRO.TrainingController.Controller.Platform;
        private readonly IPlatform clientPlatform = GARVATRO.OnlineClient.Client.Platform;

        public AppStartTests()
        {
            Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Writes each of the nine recorded statics back, then deletes the folder recursively,
        /// which also removes the config file saved into it.
        /// </summary>
        public void Dispose()
        {
            PELLERIX.CommonPCL.Helper.Platform = helperPlatform;
            Manager.Platform = managerPlatform;
            GARVATRODataModel.Platform = dataModelPlatform;
            RemoteControl.Cryptor = cryptor;
            DB.Platform = dbPlatform;
            DeviceFactory.ConnectionInterfaces = connectionInterfaces;
            DeviceFactory.Platform = devicePlatform;
            GARVATRO.TrainingController.Controller.Platform = controllerPlatform;
            GARVATRO.OnlineClient.Client.Platform = clientPlatform;
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PlatformIsHandedToEveryLibraryAndTheConfigLoadsThroughIt()
        {
            IPlatform pl = new PELLERIX.Platform.Platform();
            // The seven assertions below show that one object ends up in every one of these
            // statics.
            AppStart.handOverPlatform(pl);

            Assert.Same(pl, PELLERIX.CommonPCL.Helper.Platform);
            Assert.Same(pl, Manager.Platform);
            Assert.Same(pl, GARVATRODataModel.Platform);
            Assert.Same(pl, DB.Platform);
            Assert.Same(pl, DeviceFactory.Platform);
            Assert.Same(pl, GARVATRO.TrainingController.Controller.Platform);
            Assert.Same(pl, GARVATRO.OnlineClient.Client.Platform);
            // Cryptor and ConnectionInterfaces are only checked to be set, not compared with any
            // instance.
            Assert.NotNull(RemoteControl.Cryptor);
            Assert.NotNull(DeviceFactory.ConnectionInterfaces);

            // as App() does after the hand-over: the config file is read through the platform
            string file = Path.Combine(dir, "GARVATRO3Config.xml");
            // Config.Instance is shared across the collection, so its language is recorded here
            // and put back in the finally block even when an assertion fails.
            string language = Config.Instance.Language;
            try
            {
                // Saving "fr" and then changing the live value to "it" means the check for "fr"
                // can pass only if loadConfig really read the file.
                Config.Instance.Language = "fr";
                Config.saveConfig(file);
                Config.Instance.Language = "it";
                Config.loadConfig(file);
                Assert.True(Config.Loaded);
                Assert.Equal("fr", Config.Instance.Language);
            }
            finally
            {
                Config.Instance.Language = language;
            }
        }

        [Fact]
        public void ErrorReport_ReachesThePortalOfTheSettings()
        {
            // The portal is started before its BaseAddress is read for the settings.
            PortalServer portal = new PortalServer();
            portal.Start();
            string address = Config.Instance.PortalAddress;
            try
            {
                // App.sendReport's client, with the portal host of the settings
                Config.Instance.PortalAddress = portal.BaseAddress.TrimEnd('/');
                Report report = new Report
                {
                    Application = new AppInfo { Name = "ELNERIO WORLD TOURS", Version = "3.4" },
                    ProblemDate = DateTime.Now,
                    Exception = new ExceptionInfo { ExceptionType = "InvalidOperationException", Message = "broken", InnerException = new ExceptionInfo { Message = "inner" } }
                };
                new ReportServiceSoapClient().reportProblem(report);

                // Assert.Single fails on zero or on several received reports and returns the only
                // one.
                XElement got = Assert.Single(portal.Reports.Reports);
                XNamespace ns = ReportService.Namespace;
                Assert.Equal("3.4", got.Element(ns + "Application").Element(ns + "Version").Value);
                Assert.Equal("broken", got.Element(ns + "Exception").Element(ns + "Message").Value);
                Assert.Equal("inner", got.Element(ns + "Exception").Element(ns + "InnerException").Element(ns + "Message").Value);
            }
            finally
            {
                // The address is restored before the portal is disposed.
                Config.Instance.PortalAddress = address;
                portal.Dispose();
            }
        }

        [Fact]
        public void LanguageComesFromTheFirstLangFileInOrderAndIsEnglishWithoutOne()
        {
            string cwd = Environment.CurrentDirectory;
            try
            {
                // With the current directory set to the test folder, "..\" resolves to its parent,
                // the system temp folder.
                Environment.CurrentDirectory = dir;
                // With no marker file present, the result is "en".
                Assert.Equal("en", AppStart.langFileLanguage());

                // the names as App looks for them, relative to the program's folder
                File.WriteAllText(@"..\lang.ru", "");
                Assert.Equal("ru", AppStart.langFileLanguage());
                File.WriteAllText(@"..\lang.it", "");
                File.WriteAllText(@"..\lang.fr", "");
                // With ru, it and fr all present, fr wins, so the choice does not follow the order
                // the files were written in.
                Assert.Equal("fr", AppStart.langFileLanguage());
                File.WriteAllText(@"..\lang.de", "");
                // Adding de makes it win over all three earlier files.
                Assert.Equal("de", AppStart.langFileLanguage());
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                foreach (string lang in new[] { "ru", "it", "fr", "de" })
                {
                    // Path.Combine with "..\" points at the same parent-folder files that were
                    // written above, and File.Delete does not throw for a file that never got
                    // created.
                    File.Delete(Path.Combine(dir, @"..\lang." + lang));
                }
            }
        }
    }
}
