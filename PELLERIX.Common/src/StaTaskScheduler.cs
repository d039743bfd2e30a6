using System.Collections.Concurrent;
using System.Collections.Generic;

namespace System.Threading.Tasks.Schedulers
{
    /// <summary>
    /// Runs tasks on a fixed set of STA threads, as WPF render threads and COM need. Scheduler is the
    /// shared instance the program sets at start (App.Main: 10 threads); a control that finds it null
    /// makes its own and disposes it itself. A task that pumps a dispatcher holds its thread until
    /// that dispatcher shuts down.
    /// </summary>
    public sealed class StaTaskScheduler : TaskScheduler, IDisposable
    {
        private BlockingCollection<Task> tasks;
        private readonly List<Thread> threads;

        /// <summary>The program-wide scheduler, or null while none was set.</summary>
        public static StaTaskScheduler Scheduler { get; set; }

        public StaTaskScheduler(int numberOfThreads)
        {
            if (numberOfThreads < 1)
                throw new ArgumentOutOfRangeException(nameof(numberOfThreads));
            tasks = new BlockingCollection<Task>();
            threads = new List<Thread>();
            for (int i = 0; i < numberOfThreads; i++)
            {
                Thread thread = new Thread(() =>
                {
                    foreach (Task task in tasks.GetConsumingEnumerable())
                        TryExecuteTask(task);
                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                threads.Add(thread);
            }
            foreach (Thread thread in threads)
                thread.Start();
        }

        public override int MaximumConcurrencyLevel
        {
            get { return threads.Count; }
        }

        protected override void QueueTask(Task task)
        {
            tasks.Add(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return tasks.ToArray();
        }

        /// <summary>Inline only on one of this scheduler's STA threads.</summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return threads.Contains(Thread.CurrentThread) && TryExecuteTask(task);
        }

        /// <summary>Takes no more tasks and waits for the threads to finish the queued ones.</summary>
        public void Dispose()
        {
            if (tasks != null)
            {
                tasks.CompleteAdding();
                foreach (Thread thread in threads)
                    thread.Join();
                tasks.Dispose();
                tasks = null;
            }
        }
    }
}
