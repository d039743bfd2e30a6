using System;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace PELLERIX.Common
{
    /// <summary>
    /// Element that shows a T built and drawn on a thread of its own (an STA thread of
    /// StaTaskScheduler.Scheduler, or of a private scheduler while none is set), so a busy chart does
    /// not hold up the UI thread. Visual may only be touched on that thread (VisualDispatcher).
    /// LoadedVisual is raised on the UI thread once the visual exists; the visual follows the size
    /// of this element. Dispose ends the thread's dispatcher.
    /// </summary>
    public class ThreadedVisual<T> : VisualWrapper, IDisposable where T : FrameworkElement, new()
    {
        private readonly HostVisual hostVisual;
        private StaTaskScheduler ownScheduler;
        private Dispatcher visualDispatcher;
        private T visual;
        private volatile bool visualIsLoaded;
        private volatile bool disposed;

        public event EventHandler LoadedVisual;

        public ThreadedVisual()
        {
            hostVisual = new HostVisual();
            Child = hostVisual;

            StaTaskScheduler scheduler = StaTaskScheduler.Scheduler;
            if (scheduler == null)
            {
                ownScheduler = new StaTaskScheduler(1);
                scheduler = ownScheduler;
            }
            Dispatcher uiDispatcher = Dispatcher;
            Task.Factory.StartNew(() => run(uiDispatcher), CancellationToken.None, TaskCreationOptions.LongRunning, scheduler);
            SizeChanged += ThreadedVisual_SizeChanged;
        }

        /// <summary>
        /// Body of the visual's thread: builds the visual under the host and pumps the thread's
        /// dispatcher until Dispose shuts it down.
        /// </summary>
        private void run(Dispatcher uiDispatcher)
        {
            visualDispatcher = Dispatcher.CurrentDispatcher;
            // Disposed before the thread came to run: nothing is built.
            if (disposed)
                return;
            VisualTargetPresentationSource source = new VisualTargetPresentationSource(hostVisual);
            visual = new T();
            source.RootVisual = visual;
            visualIsLoaded = true;
            uiDispatcher.BeginInvoke((Action)(() =>
            {
                resize(RenderSize);
                if (LoadedVisual != null)
                    LoadedVisual(this, EventArgs.Empty);
            }));
            Dispatcher.Run();
        }

        /// <summary>The visual; to be used on VisualDispatcher only.</summary>
        public T Visual
        {
            get { return visual; }
        }

        /// <summary>Dispatcher of the visual's thread (null until the thread runs).</summary>
        public Dispatcher VisualDispatcher
        {
            get { return visualDispatcher; }
        }

        public bool VisualIsLoaded
        {
            get { return visualIsLoaded; }
        }

        private void ThreadedVisual_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            resize(e.NewSize);
        }

        private void resize(Size size)
        {
            if (!visualIsLoaded || visualDispatcher == null)
                return;
            visualDispatcher.BeginInvoke((Action)(() =>
            {
                visual.Width = size.Width;
                visual.Height = size.Height;
                visual.Measure(size);
                visual.Arrange(new Rect(size));
            }));
        }

        public void Dispose()
        {
            disposed = true;
            SizeChanged -= ThreadedVisual_SizeChanged;
            if (visualDispatcher != null)
            {
                visualDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
            }
            visualIsLoaded = false;
            if (ownScheduler != null)
            {
                // The private thread ends once its dispatcher has shut down.
                StaTaskScheduler s = ownScheduler;
                ownScheduler = null;
                Task.Run(() => s.Dispose());
            }
        }
    }
}
