/*
 * Downloads a file from a URL into a target path through an asynchronous HTTP response callback.
 * It keeps a side file next to the target so an interrupted download can be rebuilt and resumed. A
 * task is built either from its parameters, which writes that side file, or from an existing side
 * file, which restores them. Start issues the request and resumes from the bytes already on disk,
 * and the callback streams the body into the target while updating TotalRead and Progress. Stop
 * sets the shared abortDownload flag to end the copy loop, and the outcome is reported through
 * DownloadFinished or DownloadFailed.
 */
using GARVATRO.DataModel;
using System;
using System.IO;
using System.Net;
using PELLERIX.BinaryPCL;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public class DownloadTask : PropertyNotifyBase
    {
        string _guid;
        string _source;
        string _target;
        double progress;
        private EventHandler _DownloadFinished;
        private EventHandler _DownloadFailed;
        /// <summary>
        /// Expected total byte count; it is the divisor for Progress and the threshold totalRead
        /// must reach for the callback to report success.
        /// </summary>
        private long fileSize;
        private long totalRead;
        /// <summary>
        /// Stop sets this and Start clears it; the callback checks it only after each chunk, so a
        /// stop takes effect at the next chunk boundary.
        /// </summary>
        private bool abortDownload;

        /// <summary>
        /// Progress is set from the response callback, so PropertyChanged fires on that callback's
        /// thread, not necessarily the one that called Start.
        /// </summary>
        public double Progress {
            get
            {
                return progress;
            }
            private set
            {
                progress = value;
                OnPropertyChanged("Progress");
            }
        }
        public long FileSize {
            get
            {
                return fileSize;
            }
            private set
            {
                fileSize = value;
                OnPropertyChanged("FileSize");
            }
        }

        public long TotalRead
        {
            get
            {
                return totalRead;
            }
            private set
            {
                totalRead = value;
                OnPropertyChanged("TotalRead");
            }
        }
        /// <summary>
        /// Explicit add/remove over private delegate fields lets the callback test for subscribers
        /// and pass the delegate itself to Helper.CallDelegate.
        /// </summary>
        public event EventHandler DownloadFinished
        {
            add { _DownloadFinished += value; }
            remove { _DownloadFinished -= value; }
        }
        public event EventHandler DownloadFailed
        {
            add { _DownloadFailed += value; }
            remove { _DownloadFailed -= value; }
        }

        public string GUID
        {
            get
            {
                return _guid;
            }
        }

        public DownloadTask(string guid, string source, string target,long totalLength)
        {
            _guid = guid;
            _source = source;
            _target = target;
            // Assigns the field rather than FileSize, so no PropertyChanged is raised during
            // construction.
            fileSize = totalLength;

            // The side file is written only after all four fields are set, since they are exactly
            // what it stores.
            writeInfoFile();
        }
        public DownloadTask(string infoFile)
        {
            if (!readInfoFile(infoFile)) throw new Exception("Read error");
        }

        void writeInfoFile()
        {
            BinMsgIOV4 writer = null;
            Stream outStream = null;
            // Any failure here is swallowed, so the constructor still succeeds even if no side
            // file was written.
            try
            {
                writer = new BinMsgIOV4();
                writer.initWriter();
                // Message type 100 is the tag readInfoFile checks first; the four values must be
                // read back in this same order.
                writer.writeMessageType(100);
                writer.writeStringValue(_guid);
                writer.writeStringValue(_source);
                writer.writeStringValue(_target);
                writer.writeInt64Value(fileSize);
                writer.Cryptor = RemoteControl.Cryptor;
                byte[] buffer = null;
                writer.getBuffer(out buffer, false, true);
                // The side file is the target path plus ".info"; the callback deletes it only
                // after a successful finish.
                outStream = GARVATRODataModel.Platform.OpenFileForWriting(_target + ".info");
                outStream.Write(buffer, 0, buffer.Length);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                if (writer != null)
                    writer.Dispose();
                if (outStream != null)
                    outStream.Dispose();
            }
        }

        bool readInfoFile(string filename)
        {
            Stream inStream = null;
            BinMsgIOV4 reader = null;
            try
            {
                inStream = GARVATRODataModel.Platform.OpenFileForReading(filename);

                byte[] buffer = new byte[inStream.Length];
                inStream.Read(buffer, 0, (int)inStream.Length);
                reader = new BinMsgIOV4();
                reader.Cryptor = RemoteControl.Cryptor;
                reader.initReader();
                reader.setBuffer(buffer, buffer.Length, true);
                reader.reset();
                // Any other message type falls through to return false, as does any exception, and
                // the constructor then throws.
                if (reader.getMessageType() == 100)
                {
                    _guid = reader.getStringValue();
                    _source = reader.getStringValue();
                    _target = reader.getStringValue();
                    // FileSize goes through its property here, so unlike the other constructor
                    // this one raises PropertyChanged.
                    FileSize = reader.getInt64Value();
                    return true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (inStream != null)
                    inStream.Dispose();

                if (reader != null)
                    reader.Dispose();
            }
            return false;
        }

        public bool Start()
        {
            // Cleared first so a task stopped earlier can be started again.
            abortDownload = false;
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(_source);
                req.Method = "GET";
                GARVATRODataModel.Platform.SetUserAgent(ref req);
                // With 1000 bytes already on disk, TotalRead becomes 999 and the range starts
                // there, so the last byte is fetched again and overwritten; an empty file gives
                // Math.Max(0, -1) = 0.
                if (GARVATRODataModel.Platform.FileExists(_target))
                {
                    IFileInfo fi = GARVATRODataModel.Platform.GetFileInfo(_target);
                    TotalRead = Math.Max(0L, fi.Length - 1);
                    GARVATRODataModel.Platform.SetAddRange(ref req, totalRead, fileSize);
                }

                // Returns at once, so true only means the request was issued; later errors arrive
                // as DownloadFailed.
                req.BeginGetResponse(new AsyncCallback(getDownloadResponseCallback), req);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        void getDownloadResponseCallback(IAsyncResult asynchronousResult)
        {
            Stream myStream = null;
            Stream responseStream = null;
            try
            {
                HttpWebRequest myReq = (HttpWebRequest)asynchronousResult.AsyncState;
                HttpWebResponse myResp = (HttpWebResponse)myReq.EndGetResponse(asynchronousResult);
                responseStream = myResp.GetResponseStream();

                myStream = GARVATRODataModel.Platform.OpenFile(_target, false, false, true, true, false);

                // Positioning at totalRead makes a resumed download write from the same offset the
                // range request started at.
                myStream.Position = totalRead;
                int count = 0;
                do
                {
                    byte[] buf = new byte[8096];
                    // The final Read returns 0, which writes nothing and leaves TotalRead
                    // unchanged before the loop exits.
                    count = responseStream.Read(buf, 0, 8096);

                    myStream.Write(buf, 0, count);
                    TotalRead += count;
                    // Example: 4048 of 8096 bytes gives 4048 / 8096 * 100 = 50.0.
                    Progress = (((double)totalRead) / (double)fileSize) * 100.0;

                } while (count > 0 && !abortDownload);

                // Success needs a DownloadFinished subscriber, no stop request and at least
                // fileSize bytes; otherwise, including after Stop or a short body, DownloadFailed
                // is raised if it has subscribers.
                if (_DownloadFinished != null && !abortDownload && totalRead >= fileSize)
                {
                    Helper.CallDelegate(_DownloadFinished, new object[] { this, null });
                    try
                    {
                        // A failure to delete the side file is ignored and does not turn the
                        // result into a failure.
                        GARVATRODataModel.Platform.DeleteFile(_target + ".info");
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    if (_DownloadFailed != null)
                        Helper.CallDelegate(_DownloadFailed, new object[] { this, null });
                }
            }
            catch (Exception)
            {
                // Request, response or file errors from anywhere above are reported the same way
                // as an incomplete download.
                if (_DownloadFailed != null)
                    Helper.CallDelegate(_DownloadFailed, new object[] { this, null });
            }
            finally
            {
                if (myStream != null)
                    myStream.Dispose();
                if (responseStream != null)
                    responseStream.Dispose();
            }

        }
        public void Stop()
        {
            // Only sets the flag; the running callback sees it after its current Read and then
            // reports DownloadFailed.
            abortDownload = true;
        }
    }
}
