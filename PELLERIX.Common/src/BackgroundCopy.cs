using System;
using System.IO;
using System.Threading;

namespace PELLERIX.Common
{
    /// <summary>
    /// Copies a file on a background thread; progress (percent) and the end are reported on the
    /// application's main thread.
    /// </summary>
    public class BackgroundCopy
    {
        public delegate void CopyFinished();
        public delegate void CopyProgress(int percent);

        private const int BufferSize = 1024 * 1024;

        /// <summary>
        /// Starts copying source to target (overwriting it) and returns at once. finished is called
        /// when the copy has ended, also when it failed; a failed copy leaves no partial target.
        /// </summary>
        public static void copyFile(string source, string target, CopyFinished finished, CopyProgress progress)
        {
            Thread t = new Thread(() => copy(source, target, finished, progress));
            t.IsBackground = true;
            t.Name = "BackgroundCopy";
            t.Start();
        }

        private static void copy(string source, string target, CopyFinished finished, CopyProgress progress)
        {
            try
            {
                using (FileStream input = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (FileStream output = new FileStream(target, FileMode.Create, FileAccess.Write))
                {
                    long length = input.Length;
                    long done = 0;
                    int lastPercent = -1;
                    byte[] buffer = new byte[BufferSize];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        done += read;
                        int percent = length > 0 ? (int)(done * 100 / length) : 100;
                        if (percent != lastPercent && progress != null)
                        {
                            lastPercent = percent;
                            Helper.callDelegate(progress, percent);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("BackgroundCopy::copyFile: " + ex.Message);
                try
                {
                    if (File.Exists(target))
                        File.Delete(target);
                }
                catch (Exception)
                {
                }
            }
            Helper.callDelegate(finished);
        }
    }
}
