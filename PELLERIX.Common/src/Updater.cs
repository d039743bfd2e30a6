using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace PELLERIX.Common
{
    /// <summary>
    /// Downloads the installer of a program update. The product's update key and version identify
    /// the installation; DownloadUrl names the installer to fetch. Progress, errors and the end of
    /// the download are reported on the application's main thread.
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

        /// <summary>Full path of the downloaded installer, once the download has completed.</summary>
        public string DownloadedFile { get; private set; }

        /// <summary>Size of the installer as the server announced it (0 while unknown).</summary>
        public long TotalBytes { get; private set; }

        public EventHandler DownloadCompleted { get; set; }
        public DownloadProgress ProgressEvent { get; set; }
        public DownloadError DownloadErrorEvent { get; set; }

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
                using (HttpClient client = new HttpClient())
                {
                    if (!string.IsNullOrEmpty(UserAgent))
                        client.DefaultRequestHeaders.UserAgent.ParseAdd(UserAgent);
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
