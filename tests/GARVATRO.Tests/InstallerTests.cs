/*
 * Tests the installer UI's language choice by wiring a WixUX to an in-memory engine through
 * reflection and calling its non-public getUserLang. Each test gets its own install folder, and
 * UserLang fills the engine variables, writes an optional lang file, and sets Engine, Command and
 * the static Model in that order before the call. The cases show that a lower-case /xx switch wins
 * over the lang file and that anything else yields an empty string. One more test follows the host
 * configuration beside the UI assembly to WixUX.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using PELLERIX.InstallerUX;
using Xunit;

namespace GARVATRO.Tests
{
    /// <summary>
    /// The installer's language choice: WixUX.getUserLang through the real Model and the real
    /// BootstrapperCore Engine. Burn is not here: a small engine behind IBootstrapperEngine holds
    /// the variables, and the bootstrapper is wired the way Burn's factory does it (Engine and
    /// Command set on the BootstrapperApplication, Model created as WixUX.Run does). Run itself
    /// opens WPF windows, so the test calls the language lookup it makes first.
    /// </summary>
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// One folder per test instance, created only when a lang file is needed; Dispose removes
        /// it if it exists.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "garvatro-installer-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Lang files written by UserLang, deleted one by one because on non-Windows systems the
        /// backslash path lies beside the folder, not in it.
        /// </summary>
        private readonly List<string> created = new List<string>();

        public void Dispose()
        {
            foreach (var f in created)
            {
                File.Delete(f);
            }
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Language_FromCommandLineSwitch()
        {
            // The /de token follows another switch, so it need not come first on the command line.
            Assert.Equal("de", UserLang("/passive /de", null));
        }

        [Fact]
        public void Language_FromLangFileInInstallFolder()
        {
            // An empty command line leaves the lang.fr file as the only source.
            Assert.Equal("fr", UserLang("", "fr"));
        }

        [Fact]
        public void Language_CommandLineWinsOverLangFile()
        {
            // Both a switch and a lang file are present; the switch decides.
            Assert.Equal("it", UserLang("/it", "de"));
        }

        [Fact]
        public void Language_SwitchMustBeWholeLowerCaseToken_ElseEmptySoUserIsAsked()
        {
            // Upper case, a value after = and a dash prefix each fail to match, and with no lang
            // file the result is the empty string.
            Assert.Equal("", UserLang("/FR /fr=1 -de", null));
        }

        /// <summary>
        /// Burn's managed host reads wix.bootstrapper/host from the BootstrapperCore.config beside the
        /// UI assembly, loads the assembly it names and creates the class its attribute names.
        /// </summary>
        [Fact]
        public void Host_ConfigBesideAssemblyNamesIt_AndItsAttributeNamesWixUX()
        {
            // The config is read from the folder of the assembly holding WixUX, as the host would
            // find it.
            var dir = Path.GetDirectoryName(typeof(WixUX).Assembly.Location);
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(dir, "BootstrapperCore.config") };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            var host = (HostSection)config.GetSection("wix.bootstrapper/host");

            // Loads the assembly by the name in the config; its BootstrapperApplication attribute
            // must name WixUX.
            var assembly = Assembly.Load(host.AssemblyName);
            Assert.Equal(typeof(WixUX), assembly.GetCustomAttribute<BootstrapperApplicationAttribute>().BootstrapperApplicationType);
        }

        /// <summary>
        /// Wires a WixUX to an engine whose InstallFolder is a fresh folder (with a lang.xx file
        /// there if given) and returns what getUserLang picks.
        /// </summary>
        private string UserLang(string commandLine, string langFile)
        {
            var engine = new TestEngine();
            // getUserLang reads InstallFolder through the engine, which answers from this
            // dictionary.
            engine.Strings["InstallFolder"] = folder;
            if (langFile != null)
            {
                // The code joins folder and file with a backslash, as on Windows.
                // (On Linux that names a file beside the folder.)
                var path = folder + "\\lang." + langFile;
                Directory.CreateDirectory(folder);
                File.WriteAllText(path, "");
                created.Add(path);
            }

            var ba = new WixUX();
            var bf = BindingFlags.Instance | BindingFlags.NonPublic;
            // Engine's constructor is not public; it wraps the in-memory engine so all variable
            // reads go through TestEngine.
            var eng = (Engine)Activator.CreateInstance(typeof(Engine), bf, null, new object[] { engine }, null);
            // Held as object so both SetValue calls change the same boxed instance, which matters
            // if Command is a value type; that instance is then passed to the Command setter.
            object cmd = new Command();
            typeof(Command).GetField("wzCommandLine", bf).SetValue(cmd, commandLine);
            typeof(Command).GetField("display", bf).SetValue(cmd, Display.Full);
            // Engine and Command have non-public setters, hence GetSetMethod(true); both are set
            // before the Model is created from ba.
            typeof(BootstrapperApplication).GetProperty("Engine").GetSetMethod(true).Invoke(ba, new object[] { eng });
            typeof(BootstrapperApplication).GetProperty("Command").GetSetMethod(true).Invoke(ba, new object[] { cmd });
            // Model is static on WixUX (invoked with a null target), so each call replaces the one
            // from the previous test.
            typeof(WixUX).GetProperty("Model").GetSetMethod(true).Invoke(null, new object[] { new Model(ba) });

            return (string)typeof(WixUX).GetMethod("getUserLang", bf).Invoke(ba, null);
        }

        /// <summary>Burn's variable store as IBootstrapperEngine hands it out.</summary>
        private class TestEngine : IBootstrapperEngine
        {
            private const int S_OK = 0;
            private const int E_NOTFOUND = unchecked((int)0x80070490);
            private const int E_MOREDATA = unchecked((int)0x800700EA);

            public readonly Dictionary<string, string> Strings = new Dictionary<string, string>();

            /// <summary>
            /// Follows the size-query protocol: an unknown name gives E_NOTFOUND; a null buffer or
            /// one too small for the value plus its terminator sets pcchValue to the needed size
            /// and gives E_MOREDATA. For a 40-character folder, a caller passing 40 gets 41 back,
            /// and a second call with 41 copies the chars and the trailing NUL.
            /// </summary>
            public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
            {
                string value;
                if (!Strings.TryGetValue(wzVariable, out value))
                {
                    return E_NOTFOUND;
                }
                if (wzValue == IntPtr.Zero || pcchValue <= value.Length)
                {
                    pcchValue = value.Length + 1;
                    return E_MOREDATA;
                }
                Marshal.Copy((value + "\0").ToCharArray(), 0, wzValue, value.Length + 1);
                return S_OK;
            }

            public void SetVariableString(string wzVariable, IntPtr wzValue)
            {
                // Reads a NUL-terminated UTF-16 string from the pointer and stores it under the
                // name.
                Strings[wzVariable] = Marshal.PtrToStringUni(wzValue);
            }

            public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut)
            {
                // Replaces each [Name] with its variable, or with nothing if it is unset.
                wzOut.Append(Regex.Replace(wzIn, @"\[(\w+)\]", m => Strings.TryGetValue(m.Groups[1].Value, out var v) ? v : ""));
                return S_OK;
            }

            /// <summary>
            /// Calls the tests do not expect throw, so any new engine use in getUserLang fails the
            /// test instead of getting a silent default; Log and CloseSplashScreen do nothing.
            /// </summary>
            public void GetPackageCount(out int pcPackages) { throw new NotSupportedException(); }
            public int GetVariableNumeric(string wzVariable, out long pllValue) { throw new NotSupportedException(); }
            public int GetVariableVersion(string wzVariable, out long pqwValue) { throw new NotSupportedException(); }
            public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) { throw new NotSupportedException(); }
            public void EvaluateCondition(string wzCondition, out bool pf) { throw new NotSupportedException(); }
            public void Log(LogLevel level, string wzMessage) { }
            public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) { throw new NotSupportedException(); }
            public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) { throw new NotSupportedException(); }
            public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) { throw new NotSupportedException(); }
            public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) { throw new NotSupportedException(); }
            public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) { throw new NotSupportedException(); }
            public void SetVariableNumeric(string wzVariable, long llValue) { throw new NotSupportedException(); }
            public void SetVariableVersion(string wzVariable, long qwValue) { throw new NotSupportedException(); }
            public void CloseSplashScreen() { }
            public void Detect(IntPtr hwndParent) { throw new NotSupportedException(); }
            public void Plan(LaunchAction action) { throw new NotSupportedException(); }
            public int Elevate(IntPtr hwndParent) { throw new NotSupportedException(); }
            public void Apply(IntPtr hwndParent) { throw new NotSupportedException(); }
            public void Quit(int dwExitCode) { throw new NotSupportedException(); }
            public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) { throw new NotSupportedException(); }
        }
    }
}
