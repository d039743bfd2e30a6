using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace PELLERIX.Common
{
    /// <summary>
    /// Asks the update server for a program update and downloads its installer. The product's
    /// update key and version identify the installation; checkUpdate sets DownloadUrl, the
    /// installer to fetch. Progress, errors and the end of the download are reported on the
    /// application's main thread.
    /// </summary>
    public class Updater
    {
        public delegate void DownloadProgress(int bytesReceived);
        public delegate void DownloadError(Exception ex);

        private readonly string updateKey;
        private readonly string version;

        public Updater(string updateKey, string version)
        {
            this.updateKey = updateKey;
            this.version = version;
        }

        public string UpdateKey
        {
            get { return updateKey; }
        }

        public string Version
        {
            get { return version; }
        }

        /// <summary>User agent sent with the download.</summary>
        public string UserAgent { get; set; }

        /// <summary>Address of the installer to download.</summary>
        public string DownloadUrl { get; set; }

        /// <summary>Version the update server offers (set by checkUpdate).</summary>
        public string NewVersion { get; private set; }

        /// <summary>Address of the page that describes the update (set by checkUpdate).</summary>
        public string InfoUrl { get; private set; }

        /// <summary>Full path of the downloaded installer, once the download has completed.</summary>
        public string DownloadedFile { get; private set; }

        /// <summary>Size of the installer as the server announced it (0 while unknown).</summary>
        public long TotalBytes { get; private set; }

        public EventHandler DownloadCompleted { get; set; }
        public DownloadProgress ProgressEvent { get; set; }
        public DownloadError DownloadErrorEvent { get; set; }

        private HttpClient newClient()
        {
            HttpClient client = new HttpClient();
            if (!string.IsNullOrEmpty(UserAgent))
                client.DefaultRequestHeaders.UserAgent.ParseAdd(UserAgent);
            return client;
        }

        /// <summary>
        /// Asks the update server at address (GET address?key=UpdateKey&amp;version=Version) whether a
        /// newer version exists. Its answer is empty when there is none, else three lines: the new
        /// version, the installer's address and the address of the page that describes it; they set
        /// NewVersion, DownloadUrl and InfoUrl. True when there is an update; an empty address, an
        /// unreachable server or an error answer give false.
        /// </summary>
        public async Task<bool> checkUpdate(string address)
        {
            DownloadUrl = NewVersion = InfoUrl = null;
            if (string.IsNullOrEmpty(address))
                return false;
            try
            {
                using (HttpClient client = newClient())
                {
                    string answer = await client.GetStringAsync(address + "?key=" + Uri.EscapeDataString(updateKey) + "&version=" + Uri.EscapeDataString(version));
                    string[] lines = answer.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    if (lines.Length < 3)
                        return false;
                    NewVersion = lines[0];
                    DownloadUrl = lines[1];
                    InfoUrl = lines[2];
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Updater::checkUpdate: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Starts downloading the installer into folder and returns at once.
        /// </summary>
        public void downloadUpdate(string folder)
        {
            Task.Run(() => download(folder));
        }

        private async Task download(string folder)
        {
            try
            {
                if (string.IsNullOrEmpty(DownloadUrl))
                    throw new InvalidOperationException("No update to download.");
                Uri uri = new Uri(DownloadUrl);
                string file = Path.Combine(folder, Path.GetFileName(uri.LocalPath));
                using (HttpClient client = newClient())
                {
                    using (HttpResponseMessage response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();
                        TotalBytes = response.Content.Headers.ContentLength ?? 0;
                        using (Stream input = await response.Content.ReadAsStreamAsync())
                        using (FileStream output = new FileStream(file, FileMode.Create, FileAccess.Write))
                        {
                            byte[] buffer = new byte[64 * 1024];
                            int received = 0;
                            int read;
                            while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                output.Write(buffer, 0, read);
                                received += read;
                                Helper.callDelegate(ProgressEvent, received);
                            }
                        }
                    }
                }
                DownloadedFile = file;
                Helper.callDelegate(DownloadCompleted, this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Helper.callDelegate(DownloadErrorEvent, ex);
            }
        }
    }
}
