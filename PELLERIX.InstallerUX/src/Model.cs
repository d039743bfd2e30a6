/*
 * Wraps the Burn bootstrapper so the UI classes share one place for its command, engine, XAML
 * resources, chosen language, product version and some engine string variables. Version is read
 * once from the engine's ProductVersion variable and cached. InstallFolder reads the engine's
 * InstallFolder variable, and unless a value was set through its setter, it formats that variable
 * and rewrites a [ProgramFilesFolder] token to the 32-bit Program Files path, saving the result
 * back into the engine. CreateWebRequest puts that version into each request's user agent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace PELLERIX.InstallerUX
{
    public class Model
    {
        public Model(BootstrapperApplication bootstrapper)
        {
            Bootstrapper = bootstrapper;
        }

        public ResourceDictionary Resources
        {
            get { return resources; }
            set { resources = value; }
        }

        public string Language
        {
            get { return language; }
            set { language = value; }
        }

        public BootstrapperApplication Bootstrapper { get; private set; }

        public Command Command
        {
            get { return Bootstrapper.Command; }
        }

        public Engine Engine
        {
            get { return Bootstrapper.Engine; }
        }

        public Version Version
        {
            get
            {
                if (null == this.version)
                {
                    FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                    this.version = new Version(fileInfo.FileVersion);
                    // The cached version is the engine's ProductVersion variable.
                    this.version = Engine.VersionVariables["ProductVersion"];
                }

                return this.version;
            }
        }

        public string LaunchTarget
        {
            get
            {
                // FormatString expands variable references in the stored value. A missing variable
                // yields an empty string.
                if (this.Engine.StringVariables.Contains("LaunchTarget"))
                {
                    return this.Engine.FormatString(Engine.StringVariables["LaunchTarget"]);
                }

                return "";
            }
        }

        public string LaunchTargetX64
        {
            get
            {
                if (this.Engine.StringVariables.Contains("LaunchTargetX64"))
                {
                    return this.Engine.FormatString(Engine.StringVariables["LaunchTargetX64"]);
                }

                return "";
            }
        }

        public string InstallFolder
        {
            get
            {
                if (this.Engine.StringVariables.Contains("InstallFolder"))
                {
                    // After the setter has run, the raw stored value is returned as it is, without
                    // formatting or path rewriting.
                    if (changedFromOutside)
                    {
                        return Engine.StringVariables["InstallFolder"];
                    }
                    var installFolder = this.Engine.FormatString(Engine.StringVariables["InstallFolder"]);
                    var progFilesX86 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86);
                    // On systems with no separate 32-bit folder the x86 lookup gives an empty
                    // string, so the plain Program Files path is used.
                    if (progFilesX86 == "")
                    {
                        progFilesX86 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
                    }
                    // The length test stops Substring from throwing. The prefix check ignores
                    // case. Example: with "C:\Program Files (x86)" and a formatted value of
                    // "C:\Program Files\App", the prefixes differ, so a raw
                    // "[ProgramFilesFolder]App" becomes "C:\Program Files (x86)\App".
                    if (installFolder.Length < progFilesX86.Length ||
                        installFolder.Substring(0, progFilesX86.Length).ToLower() != progFilesX86.ToLower())
                    {
                        installFolder = Engine.StringVariables["InstallFolder"].Replace("[ProgramFilesFolder]", progFilesX86 + "\\");
                        // Writing the value back means later reads pass the prefix check and skip
                        // the rewrite.
                        Engine.StringVariables["InstallFolder"] = installFolder;
                    }

                    return installFolder;
                }

                return "";
            }

            set
            {
                    Engine.StringVariables["InstallFolder"] = value;
                    // Switches the getter to returning the stored value unchanged.
                    changedFromOutside = true;
            }
        }

        public HttpWebRequest CreateWebRequest(string uri)
        {
            var rq = (HttpWebRequest)HttpWebRequest.Create(uri);
            rq.UserAgent = "WixInstall" + Version.ToString();
            return rq;
        }

        private Version version = null;
        private ResourceDictionary resources;
        private string language;
        private bool changedFromOutside = false;
    }
}
