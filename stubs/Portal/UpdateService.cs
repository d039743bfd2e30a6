// Stand-in for the program's update server, beside the portal on the same 127.0.0.1 listener (under
// update/). It answers the updater's question (PELLERIX.Common.Updater.checkUpdate: GET
// update?key=...&version=...) from the releases published to it: for a release of that update key
// with a newer version than the one sent, three lines (its version, the installer's address, the
// address of its info page); else nothing. It serves the installers and their info pages too.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Stubs.Portal
{
    public class UpdateService
    {
        /// <summary>Path of the update server under the portal's base address.</summary>
        public const string Path = "update";

        private class Release
        {
            public string Key;
            public Version Version;
            public string File;
            public byte[] Installer;
        }

        private readonly List<Release> releases = new List<Release>();

        /// <summary>Publishes version of the program with the update key; its installer is named file.</summary>
        public void Publish(string updateKey, string version, string file, byte[] installer)
        {
            lock (releases)
                releases.Add(new Release { Key = updateKey, Version = new Version(version), File = file, Installer = installer });
        }

        /// <summary>
        /// Answers a request under Path: the question (Path itself), an info page (Path/n/) or an
        /// installer (Path/n/file). False when the request is not the update server's.
        /// </summary>
        public bool Answer(HttpListenerContext ctx, string baseAddress)
        {
            string[] parts = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).Trim('/').Split('/');
            if (parts[0] != Path)
                return false;
            byte[] body = new byte[0];
            lock (releases)
            {
                if (parts.Length == 1)
                {
                    // the newest release of the key, if newer than the version sent
                    Release newest = null;
                    Version current = new Version(ctx.Request.QueryString["version"]);
                    foreach (Release r in releases)
                        if (r.Key == ctx.Request.QueryString["key"] && r.Version > current && (newest == null || r.Version > newest.Version))
                            newest = r;
                    if (newest != null)
                    {
                        string folder = baseAddress + Path + "/" + releases.IndexOf(newest) + "/";
                        body = Encoding.UTF8.GetBytes(newest.Version + "\n" + folder + newest.File + "\n" + folder + "\n");
                    }
                }
                else
                {
                    int n;
                    if (!int.TryParse(parts[1], out n) || n < 0 || n >= releases.Count || (parts.Length > 2 && parts[2] != releases[n].File))
                        ctx.Response.StatusCode = 404;
                    else if (parts.Length > 2)
                        body = releases[n].Installer;
                    else
                        body = Encoding.UTF8.GetBytes("Version " + releases[n].Version + ": " + releases[n].File);
                }
            }
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
            return true;
        }
    }
}
