/*
 * Wraps a Task<TResult> so bindings can watch its completion. The status properties read the task
 * live, and Result yields default(TResult) until the task has run to completion. If the task is
 * still running at construction, a continuation raises PropertyChanged for IsCompleted and for the
 * names matching the outcome. It does so on the captured synchronization context when there is
 * one. An already finished task gets no continuation, and the notifier raises no events for it.
 */
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;


namespace GARVATRO.Controls
{
    public sealed class TaskCompletionNotifier<TResult> : INotifyPropertyChanged
    {
        public Task<TResult> Task { get; private set; }
        /// <summary>
        /// Returns default for a pending, faulted or cancelled task, so reading it never blocks or
        /// throws the way Task.Result can.
        /// </summary>
        public TResult Result { get { return (Task.Status == TaskStatus.RanToCompletion) ? Task.Result : default(TResult); } }
        public bool IsCompleted { get { return Task.IsCompleted; } }
        public bool IsSuccessfullyCompleted { get { return Task.Status == TaskStatus.RanToCompletion; } }
        public bool IsCanceled { get { return Task.IsCanceled; } }
        public bool IsFaulted { get { return Task.IsFaulted; } }

        public event PropertyChangedEventHandler PropertyChanged;

        public TaskCompletionNotifier(Task<TResult> task)
        {
            Task = task;

            if(!task.IsCompleted)
            {
                // The scheduler is captured at construction. Created on the WPF UI thread, the
                // notifier raises its events there; with no context it falls back to
                // TaskScheduler.Current.
                var scheduler = (SynchronizationContext.Current == null) ? TaskScheduler.Current : TaskScheduler.FromCurrentSynchronizationContext();

                task.ContinueWith(t =>
                        {
                            // The handler is copied to a local so an unsubscribe between the null
                            // check and the call cannot make it null.
                            var propertyChanged = PropertyChanged;
                            if(propertyChanged != null)
                            {
                                propertyChanged(this, new PropertyChangedEventArgs("IsCompleted"));
                                if(t.IsCanceled) propertyChanged(this, new PropertyChangedEventArgs("IsCanceled"));
                                else if(t.IsFaulted)
                                {
                                    propertyChanged(this, new PropertyChangedEventArgs("IsFaulted"));
                                    propertyChanged(this, new PropertyChangedEventArgs("ErrorMessage"));
                                }
                                else
                                {
                                    propertyChanged(this, new PropertyChangedEventArgs("IsSuccessfullyCompleted"));
                                    propertyChanged(this, new PropertyChangedEventArgs("Result"));
                                }
                            };
                    }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, scheduler);
            }
        }
    }
}
