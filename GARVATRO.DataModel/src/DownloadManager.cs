/*
 * Runs downloads one at a time from a shared queue on a background loop that the singleton's
 * constructor starts. AddTask and LookupInfoFiles enqueue DownloadTask objects. Every 500 ms the
 * loop takes the next task when none is current, subscribes to its finish and fail events, and
 * starts it. A task that fails or refuses to start goes to the back of the queue, and a finished
 * one is dropped. Shutdown ends the loop and stops the running task.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using PELLERIX.CommonPCL;
using static GARVATRO.DataModel.GARVATRODataModel;

namespace GARVATRO.DataModel
{
    public class DownloadManager
         : PropertyNotifyBase
    {

        private static DownloadManager _instance;

        public static DownloadManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DownloadManager();
                }

                return _instance;
            }
        }


        /// <summary>
        /// Checked by the loop on each pass; once Shutdown sets it, the loop exits after its
        /// current sleep and is not restarted.
        /// </summary>
        private bool terminate = false;

        private ConcurrentQueue<DownloadTask> _tasks = new ConcurrentQueue<DownloadTask>();

        private DownloadManager()
        {
            System.Threading.Tasks.Task.Factory.StartNew(execute, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Only queues the task; it starts when the loop reaches it, after any tasks already
        /// waiting.
        /// </summary>
        public void AddTask(string guid, string source, string target, long size)
        {
            DownloadTask task = new DownloadTask(guid, source, target, size);
            _tasks.Enqueue(task);
        }

        public bool Contains(string guid)
        {
            if (CurrentTask != null && CurrentTask.GUID == guid)
            {
                return true;
            }

            // Enumerating a ConcurrentQueue works on a snapshot, so enqueues or dequeues happening
            // meanwhile do not disturb this search.
            foreach (DownloadTask t in _tasks)
            {
                if (t.GUID == guid) return true;
            }

            return false;
        }

        /// <summary>
        /// Queues one DownloadTask per *.info file in folder. A file whose task cannot be
        /// constructed is skipped, and a missing folder adds nothing.
        /// </summary>
        public void LookupInfoFiles(string folder)
        {
            IDirectoryInfo fi = Platform.GetDirectoryInfo(folder);
            if (fi.Exists)
            {
                foreach (IFileInfo fitemp in fi.GetFiles("*.info"))
                {
                    try
                    {
                        DownloadTask newTask = new DownloadTask(fitemp.FullName);
                        _tasks.Enqueue(newTask);
                    }
                    catch (Exception)
                    {
                        // ignore it
                    }
                }
            }
        }

        public static void Shutdown()
        {
            // Reads _instance directly rather than through Instance, so the manager must already
            // have been created.
            _instance.terminate = true;
            if (_instance.CurrentTask != null)
            {
                _instance.CurrentTask.Stop();
            }
        }

        private DownloadTask _currentTask;

        private void execute()
        {
            while (!terminate)
            {
                // Starts a new task only when none is current, which keeps downloads strictly one
                // at a time.
                if (_tasks.Count > 0 && _currentTask == null)
                {
                    DownloadTask task = null;

                    if (_tasks.TryDequeue(out task))
                    {
                        task.DownloadFailed += Task_DownloadFailed;
                        task.DownloadFinished += Task_DownloadFinished;
                        CurrentTask = task;
                        // If Start returns false, the handlers are removed and the task goes to
                        // the back of the queue for a later pass.
                        if (!task.Start())
                        {
                            task.DownloadFailed -= Task_DownloadFailed;
                            task.DownloadFinished -= Task_DownloadFinished;
                            _tasks.Enqueue(task);
                            CurrentTask = null;
                        }
                    }
                }

                Platform.Sleep(500);
            }

        }

        void Task_DownloadFinished(object sender, EventArgs e)
        {
            // remove reference
            CurrentTask.DownloadFailed -= Task_DownloadFailed;
            CurrentTask.DownloadFinished -= Task_DownloadFinished;
            CurrentTask = null;
        }

        void Task_DownloadFailed(object sender, EventArgs e)
        {
            // Enqueue again
            _tasks.Enqueue(sender as DownloadTask);
            // remove reference
            CurrentTask.DownloadFailed -= Task_DownloadFailed;
            CurrentTask.DownloadFinished -= Task_DownloadFinished;
            CurrentTask = null;
        }

        public DownloadTask CurrentTask
        {
            get
            {
                return _currentTask;
            }
            private set
            {
                _currentTask = value;
                OnPropertyChanged("CurrentTask");
            }
        }

    }
}
