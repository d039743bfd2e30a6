/*
 * Plays a course video in step with a rider's distance and speed, and draws a see-through red 3D
 * path line and rider markers over it, seen through a perspective camera that follows the course.
 * CreatePlayer builds the visual tree in one of two ways. It can build it on a dedicated STA
 * thread with its own Dispatcher and host it in the caller's tree through a HostVisual, or build
 * it directly on the calling thread. The private constructor sets useOwnDispatcher to true, so the
 * threaded way is the one taken. Each public command checks that flag, marshals onto
 * threadDispatcher and runs a private underscore method that touches the elements. LoadVideo must
 * come before Trigger, AddMarker and SetMarkerPosition, because it sets Course and minCoords, the
 * offset shared by the line, the markers and the camera.
 */
using System;
using System.Threading;

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using System.IO;

using System.Collections.Generic;
using PELLERIX.Common;
using WMGeo;
using GARVATRO.DataModel;
using Point3D = WMGeo.Point3D;
using Vector3D = WMGeo.Vector3D;

namespace GARVATRO
{
    /// <summary>
    /// Derives from PropertyNotifyBase so the display properties below can be bound; Dispose ends
    /// the render thread.
    /// </summary>
    public class VideoPlayerControl : PropertyNotifyBase, IDisposable
    {
        /// <summary>
        /// At most one of _mediaElement and _vlcmediaElement is created, chosen by videoPlayer.
        /// Every playback method tests _mediaElement first and then the other, and both stay null
        /// if the configured value matches neither case.
        /// </summary>
        private System.Windows.Controls.MediaElement _mediaElement;
        private PELLERIX.VideoWrapper.Presentation.MediaElement _vlcmediaElement;
        /// <summary>
        /// Set to true by the constructor; decides whether public calls are marshalled to
        /// threadDispatcher or run in place.
        /// </summary>
        private bool useOwnDispatcher;

        /// <summary>
        /// Static, so all instances share it. StartThread blocks on it until executer has built the
        /// tree and set threadDispatcher; being auto-reset, each Set releases one waiter.
        /// </summary>
        private static AutoResetEvent s_event = new AutoResetEvent(false);
        private FrameworkElement _wrapper;
        /// <summary>
        /// Root that receives the render thread's content through VisualTargetPresentationSource;
        /// StartThread places it inside the VisualWrapper.
        /// </summary>
        private HostVisual _hostVisual;
        /// <summary>
        /// Holds a scheduler only when StartThread created one itself, so Dispose never disposes
        /// the shared static scheduler.
        /// </summary>
        private System.Threading.Tasks.Schedulers.StaTaskScheduler _staScheduler;
        private System.Threading.Tasks.Task _executionTask;
        private Dispatcher threadDispatcher;

        /// <summary>
        /// Overlay scene objects, created once per instance and reused across loads; lineModel gets
        /// new geometry on each load.
        /// </summary>
        private Viewport3D v3d;
        private PerspectiveCamera camera;
        private Model3DGroup modelGroup;
        private GeometryModel3D lineModel;
        private PolyLineMesh3D lineModelGeometry;
        /// <summary>
        /// Markers now in the scene; each one has two models in modelGroup.
        /// </summary>
        private List<Video3DMarker> markers;
        private Border border;

        /// <summary>
        /// Per-axis minimum of the course points, computed in _loadVideo. Every course, marker and
        /// camera position is shifted by it so the 3D scene stays near the origin.
        /// </summary>
        private WMGeo.Point3D minCoords;

        /// <summary>
        /// Null until executer has started; the marshalling methods do nothing while it is null.
        /// </summary>
        public Dispatcher ThreadDispatcher { get { return threadDispatcher; } }

        /// <summary>
        /// In threaded mode this is a VisualWrapper whose child is _hostVisual, otherwise the
        /// Border itself; this is the element the host UI places in its tree.
        /// </summary>
        public FrameworkElement Wrapper
        {
            get
            {
                return _wrapper;
            }
        }

        private string _ErrorMessage;


        /// <summary>
        /// On the own-dispatcher path this returns only after the render thread has signalled
        /// s_event, so ThreadDispatcher is already set.
        /// </summary>
        public static VideoPlayerControl CreatePlayer(bool vlcPresent)
        {
            VideoPlayerControl ret = new VideoPlayerControl(vlcPresent);
            if (ret.useOwnDispatcher)
            {
                ret.StartThread();
            }
            else
            {
                ret.InitControls();
            }
            return ret;
        }
        /// <summary>
        /// Raised after either player reports a failure and the control has unloaded; the event
        /// args are null.
        /// </summary>
        public event EventHandler OnMediaFailed;

        /// <summary>
        /// Shuts down the render thread's dispatcher, which makes Dispatcher.Run in executer return
        /// and ends the long-running task. Only a scheduler created by this instance is disposed,
        /// and nothing happens in non-threaded mode.
        /// </summary>
        public void Dispose()
        {
            if (useOwnDispatcher)
            {
                if (threadDispatcher != null)
                {
                    threadDispatcher.InvokeShutdown();
                }
                if (_staScheduler != null)
                    _staScheduler.Dispose();

            }
        }

        private void StartThread()
        {
            // Created before the task starts, because executer attaches its presentation source to
            // this HostVisual.
            _hostVisual = new HostVisual();
            System.Threading.Tasks.Schedulers.StaTaskScheduler sched;
            // Reuses the static scheduler when one exists; otherwise it builds a private one with
            // the argument 2 and keeps it for Dispose.
            if (System.Threading.Tasks.Schedulers.StaTaskScheduler.Scheduler == null)
            {
                _staScheduler = new System.Threading.Tasks.Schedulers.StaTaskScheduler(2);
                sched = _staScheduler;
            }
            else
            {
                sched = System.Threading.Tasks.Schedulers.StaTaskScheduler.Scheduler;
            }
            // LongRunning on an STA scheduler gives a dedicated STA thread, which WPF elements and
            // the dispatcher loop require.
            _executionTask = System.Threading.Tasks.Task.Factory.StartNew(executer,
                                System.Threading.CancellationToken.None,
                                System.Threading.Tasks.TaskCreationOptions.LongRunning,
                                sched);

            // Blocks until executer has connected the HostVisual and built the tree; only then is
            // it put into the wrapper, and threadDispatcher is set by the time this returns.
            s_event.WaitOne();
            ((VisualWrapper)_wrapper).Child = _hostVisual;
        }

        /// <summary>
        /// Body of the render thread. It takes this thread's Dispatcher and builds the same Border,
        /// Grid, media element and Viewport3D tree as InitControls. It then connects the tree to
        /// _hostVisual and runs the dispatcher loop until Dispose shuts it down.
        /// </summary>
        private void executer()
        {
            threadDispatcher = Dispatcher.CurrentDispatcher;
            threadDispatcher.Thread.Priority = System.Threading.ThreadPriority.AboveNormal;
            // Exceptions not handled on this thread are logged and marked handled so the loop
            // keeps running.
            threadDispatcher.UnhandledException += threadDispatcher_UnhandledException;
            // Bridges the content built here to _hostVisual, which sits in the caller's tree; its
            // RootVisual is set only after the tree is complete.
            VisualTargetPresentationSource source = new VisualTargetPresentationSource(_hostVisual);
            border = new Border();
            border.HorizontalAlignment = HorizontalAlignment.Stretch;
            border.VerticalAlignment = VerticalAlignment.Stretch;
            border.BorderThickness = new Thickness(0);

            Grid g = new Grid();
            border.Child = g;

            // The media element goes into the Grid first, so the Viewport3D added later draws on
            // top of the video.
            switch (videoPlayer)
            {
                case VideoPlayer.MediaPlayer:
                    _mediaElement = new MediaElement();
                    _mediaElement.BeginInit();
                    _mediaElement.HorizontalAlignment = HorizontalAlignment.Center;
                    _mediaElement.Margin = new Thickness(0);
                    _mediaElement.VerticalAlignment = VerticalAlignment.Center;
                    // Manual loaded behaviour means playback starts only through explicit Play
                    // calls, as in SetMediaSource and _preview.
                    _mediaElement.UnloadedBehavior = System.Windows.Controls.MediaState.Stop;
                    _mediaElement.LoadedBehavior = System.Windows.Controls.MediaState.Manual;
                    _mediaElement.Stretch = Stretch.Uniform;
                    _mediaElement.MediaFailed += _mediaElement_MediaFailed;
                    _mediaElement.MediaOpened += _mediaElement_MediaOpened;
                    _mediaElement.EndInit();

                    g.Children.Add(_mediaElement);
                    break;
                case VideoPlayer.VLCPlayer:
                    _vlcmediaElement = new PELLERIX.VideoWrapper.Presentation.MediaElement()
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(0),
                        VerticalAlignment = VerticalAlignment.Center,
                        StretchMode = Stretch.Uniform
                    };
                    _vlcmediaElement.Opened += _mediaElement_Opened;
                    _vlcmediaElement.EncounteredError += _mediaElement_EncounteredError;
                    // Watches the ActualFPS dependency property through a property descriptor,
                    // since it is observed here rather than through a normal event.
                    DependencyPropertyDescriptor.FromProperty(
                        PELLERIX.VideoWrapper.Presentation.MediaElement.ActualFPSProperty, typeof(PELLERIX.VideoWrapper.Presentation.MediaElement))
                    .AddValueChanged(_vlcmediaElement, new EventHandler(video_ActualFPSChanged));
                    g.Children.Add(_vlcmediaElement);
                    break;
            }

            v3d = new Viewport3D();
            g.Children.Add(v3d);
            // Clipping keeps the overlay inside the video area, and disabling hit testing keeps
            // the overlay from being an input target.
            v3d.ClipToBounds = true;
            v3d.IsHitTestVisible = false;

            // Field of view of 100 degrees and far plane at 250 units; geometry farther than that
            // from the camera is not drawn.
            camera = new PerspectiveCamera();
            camera.FieldOfView = 100;
            camera.FarPlaneDistance = 250;
            v3d.Camera = camera;

            // Add the input device.
            ModelVisual3D device1 = new ModelVisual3D();
            v3d.Children.Add(device1);

            // Create the model.
            modelGroup = new Model3DGroup();
            device1.Content = modelGroup;

            // Light
            modelGroup.Children.Add(new AmbientLight(Colors.White));

            lineModel = new GeometryModel3D();
            modelGroup.Children.Add(lineModel);

            // Alpha 96 of 255 makes the red fence translucent over the video; BackMaterial uses
            // the same colour so triangles seen from behind still show.
            lineModel.Material = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(96, 255, 0, 0)));
            lineModel.BackMaterial = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(96, 255, 0, 0)));

            // Setting RootVisual attaches the tree to _hostVisual. s_event.Set then releases
            // StartThread, and Dispatcher.Run blocks here running queued work until
            // InvokeShutdown.
            source.RootVisual = border;
            s_event.Set();
            Dispatcher.Run();
        }

        private void video_ActualFPSChanged(object sender, EventArgs e)
        { }

        /// <summary>
        /// Writes the exception message and stack, plus those of the inner exception, to trace
        /// output. Setting Handled keeps the render thread's dispatcher running.
        /// </summary>
        private void threadDispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("VideoPlayerControl::Dispatcher -> " + e.Exception.Message);
            System.Diagnostics.Trace.WriteLine("    Stack: " + e.Exception.StackTrace);
            if (e.Exception.InnerException != null)
            {
                System.Diagnostics.Trace.WriteLine("      InnerException: " + e.Exception.InnerException.Message);
                System.Diagnostics.Trace.WriteLine("        Stack: " + e.Exception.InnerException.StackTrace);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Builds the same tree as executer on the calling thread, with the Border itself as
        /// wrapper; no presentation source or signal is involved.
        /// </summary>
        private void InitControls()
        {
            border = new Border();
            _wrapper = border;
            border.HorizontalAlignment = HorizontalAlignment.Stretch;
            border.VerticalAlignment = VerticalAlignment.Stretch;
            border.BorderThickness = new Thickness(0);

            Grid g = new Grid();
            border.Child = g;

            switch (videoPlayer)
            {
                case VideoPlayer.MediaPlayer:
                    _mediaElement = new MediaElement()
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(0),
                        VerticalAlignment = VerticalAlignment.Center,
                        UnloadedBehavior = System.Windows.Controls.MediaState.Stop,
                        LoadedBehavior = System.Windows.Controls.MediaState.Manual,
                        Stretch = Stretch.Uniform
                    };
                    _mediaElement.MediaFailed += _mediaElement_MediaFailed;
                    _mediaElement.MediaOpened += _mediaElement_MediaOpened;
                    g.Children.Add(_mediaElement);
                    break;
                case VideoPlayer.VLCPlayer:
                    _vlcmediaElement = new PELLERIX.VideoWrapper.Presentation.MediaElement()
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(0),
                        VerticalAlignment = VerticalAlignment.Center,
                        StretchMode = Stretch.Uniform
                    };
                    _vlcmediaElement.Opened += _mediaElement_Opened;
                    _vlcmediaElement.EncounteredError += _mediaElement_EncounteredError;
                    DependencyPropertyDescriptor.FromProperty(
                        PELLERIX.VideoWrapper.Presentation.MediaElement.ActualFPSProperty, typeof(PELLERIX.VideoWrapper.Presentation.MediaElement))
                    .AddValueChanged(_vlcmediaElement, new EventHandler(video_ActualFPSChanged));
                    g.Children.Add(_vlcmediaElement);
                    break;
            }

            v3d = new Viewport3D();
            g.Children.Add(v3d);
            v3d.ClipToBounds = true;
            v3d.IsHitTestVisible = false;

            camera = new PerspectiveCamera();
            camera.FieldOfView = 100;
            camera.FarPlaneDistance = 250;
            v3d.Camera = camera;

            // Add the input device.
            ModelVisual3D device1 = new ModelVisual3D();
            v3d.Children.Add(device1);

            // Create the model.
            modelGroup = new Model3DGroup();
            device1.Content = modelGroup;

            // Light
            modelGroup.Children.Add(new AmbientLight(Colors.White));

            lineModel = new GeometryModel3D();
            modelGroup.Children.Add(lineModel);

            lineModel.Material = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(96, 255, 0, 0)));
            lineModel.BackMaterial = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(96, 255, 0, 0)));
        }

        /// <summary>
        /// The initial value is replaced in the constructor by the configured player.
        /// </summary>
        private GARVATRO.DataModel.VideoPlayer videoPlayer = GARVATRO.DataModel.VideoPlayer.VLCPlayer;

        /// <summary>
        /// LookForward is the gap between camera target and look target in _trigger. CameraHeight
        /// is added to both points' Z, and CameraPitch is a percentage of their distance applied to
        /// the target height.
        /// </summary>
        public double LookForward { get; set; } = 5.0;
        public double CameraHeight { get; set; } = 2.0;
        public double CameraPitch { get; set; } = -8.0;


        /// <summary>
        /// Resets the bound display state. A sync tolerance of 10 frames and a maximum drift of 5
        /// seconds feed the rate correction in _trigger.
        /// </summary>
        private VideoPlayerControl(bool vlcPresent)
        {
            markers = new List<Video3DMarker>();
            videoPlayer = GARVATROModel.Instance.Configuration.MediaPlayer;
            useOwnDispatcher = true;
            _wrapper = new VisualWrapper();
            _wrapper.HorizontalAlignment = HorizontalAlignment.Stretch;
            _wrapper.VerticalAlignment = VerticalAlignment.Stretch;
            FrameSync = 0;
            CurrentVideoFrame = 0;
            SyncTolerance = 10;
            VideoSpeed = 0;
            FrameCount = 0;
            _maxDiffTime = 5;
            InfoBox = "";
            _lastInfoIndex = -1;
            SpeedRatio = 1;
        }

        /// <summary>
        /// In threaded mode it sizes the Border on its own thread without waiting, and does nothing
        /// before threadDispatcher exists. Otherwise it sizes the wrapper, which is then that same
        /// Border.
        /// </summary>
        public void SetSize(double Width, double Height)
        {
            if (useOwnDispatcher)
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action(() => { border.Width = Width; border.Height = Height; }));
            }
            else
            {
                _wrapper.Width = Width;
                _wrapper.Height = Height;
            }
        }


        /// <summary>
        /// Reads a Version value from a fixed registry key and turns commas into dots; any failure,
        /// including an absent key or a non-string value, ends in an empty string.
        /// </summary>
        public string MediaPlayerVersion()
        {
            try
            {
                return  ((string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Active Setup\Installed Components\{22d6f312-b0f6-11d0-94ab-0080c74c7e95}", "Version", "")).Replace(",",".");
            }
            catch (Exception)
            { }
            return "";
        }

        /// <summary>
        /// Error path for _vlcmediaElement. The message is set before _unload, which clears Course
        /// but keeps ErrorMessage, so OnMediaFailed listeners can still read it.
        /// </summary>
        void _mediaElement_EncounteredError(object sender, RoutedEventArgs e)
        {
            ErrorMessage = "Failed to open media";
            _unload();
            if (OnMediaFailed != null)
            {
                PELLERIX.Common.Helper.callDelegate(OnMediaFailed, this, null);
            }
        }

        /// <summary>
        /// Mutes the opened media and deselects its audio stream. Course is checked because an
        /// unload may have cleared it, and exceptions are swallowed so they stay out of the
        /// dispatcher's handler.
        /// </summary>
        void _mediaElement_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                _vlcmediaElement.Volume = 0;
                _vlcmediaElement.CurrentAudioStream = null;
                if (Course != null)
                    ErrorMessage = "Opened '" + Course.RLVCourse.VideoFileName + "' with VLC " + _vlcmediaElement.Version;
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Same as the handler above, for _mediaElement, with the version text from
        /// MediaPlayerVersion.
        /// </summary>
        void _mediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                _mediaElement.Volume = 0;
                if (Course != null)
                    ErrorMessage = "Opened '" + Course.RLVCourse.VideoFileName + "' with Media Player " + MediaPlayerVersion();
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Takes the message from the failure's exception and marks the event handled before
        /// unloading and raising OnMediaFailed directly.
        /// </summary>
        void _mediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            ErrorMessage = e.ErrorException.Message;
            e.Handled = true;
            _unload();
            if (OnMediaFailed != null)
            {
                OnMediaFailed(this, null);
            }
        }

        /// <summary>
        /// Runs _loadVideo on the render thread and waits for it, so this returns only after the
        /// load attempt has finished; nothing happens while threadDispatcher is null.
        /// </summary>
        public void LoadVideo(GARVATRO.CourseManager.Course rlv)
        {
            if (useOwnDispatcher)
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action<GARVATRO.CourseManager.Course>(_loadVideo), rlv).Wait();
            }
            else
            {
                _loadVideo(rlv);
            }
        }

        /// <summary>
        /// Assigns the file, holds playback at rate 0 and calls Play, so the media is open but
        /// still; _trigger later sets the real rate.
        /// </summary>
        private void SetMediaSource(String filename)
        {
            if (_mediaElement != null)
            {
                    _mediaElement.Source = new Uri(filename, UriKind.Absolute);
                    _mediaElement.SpeedRatio = 0.0;
                    _mediaElement.Play();
            }
            else if (_vlcmediaElement != null)
            { 
                _vlcmediaElement.Source = new Uri(filename);
                _vlcmediaElement.Volume = 0;
                _vlcmediaElement.Rate = 0;
                _vlcmediaElement.Play();
            }
            OnPropertyChanged("HasVideo", false);
        }

        /// <summary>
        /// Clears the previous video, resets the info box and rate, then builds the fence mesh and
        /// searches for the file. A found file returns early; every other exit ends in _unload,
        /// which sets Course back to null so HasVideo turns false.
        /// </summary>
        private void _loadVideo(GARVATRO.CourseManager.Course rlv)
        {
            _unload();
            ErrorMessage = "";
            Course = rlv;
            _lastInfoIndex = -1;
            InfoBox = "";
            SpeedRatio = 1;
            if (Course != null && Course.RLVCourse != null)
            {
                try
                {
                    if (!Course.NoMap)
                    {
                        // Seeded with double.MaxValue so the first point sets every axis. Points
                        // (1000, 2000, 50) and (1010, 2005, 48) give minimum (1000, 2000, 48) and
                        // offsets (0, 0, 2) and (10, 5, 0). With no points it stays at MaxValue.
                        minCoords = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
                        foreach (GARVATRO.CourseManager.CoursePoint p in Course.Points)
                        {
                            if (p.Position3D.X < minCoords.X)
                                minCoords.X = p.Position3D.X;
                            if (p.Position3D.Y < minCoords.Y)
                                minCoords.Y = p.Position3D.Y;
                            if (p.Position3D.Z < minCoords.Z)
                                minCoords.Z = p.Position3D.Z;
                        }

                        List<PolyLineMesh3DPoint> vpoints = new List<PolyLineMesh3DPoint>();
                        foreach (GARVATRO.CourseManager.CoursePoint p in Course.Points)
                        {
                            // Each shifted position keeps the point's distance from start
                            // alongside it.
                            vpoints.Add(new PolyLineMesh3DPoint(new Point3D(p.Position3D.X - minCoords.X, p.Position3D.Y - minCoords.Y, p.Position3D.Z - minCoords.Z), p.DistanceFromStart));
                        }
                        lineModelGeometry = new PolyLineMesh3D(vpoints, 3);
                        MeshGeometry3D mesh = new MeshGeometry3D();
                        // The mesh's Positions and TriangleIndices are bound to the Points and
                        // TriangleIndices of the PolyLineMesh3D, so the mesh follows whatever that
                        // object publishes.
                        Binding bind = new Binding("Points");
                        bind.Source = lineModelGeometry;
                        BindingOperations.SetBinding(mesh, MeshGeometry3D.PositionsProperty, bind);
                        bind = new Binding("TriangleIndices");
                        bind.Source = lineModelGeometry;
                        BindingOperations.SetBinding(mesh, MeshGeometry3D.TriangleIndicesProperty, bind);
                        lineModel.Geometry = mesh;
                    }
                    // Overlay visibility follows the AR settings for the current mode; _trigger
                    // applies it again on every call.
                    v3d.Visibility = UseAR ? Visibility.Visible : Visibility.Collapsed;

                    Course.RLVCourse.calculateInfoAvMinMax();

                    // Search order is each configured video folder in turn, then a fixed folder
                    // under the common application data directory; the first existing file wins.
                    List<String> folders = new List<string>();
                    foreach (VideoFolder fol in GARVATRO.DataModel.VideoConfig.Instance.Folders)
                    {
                        folders.Add(fol.Path);
                    }
                    folders.Add(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ELNERIO\TourConcept\Video\");

                    foreach (String folder in folders)
                    {
                        FileInfo pf = new FileInfo(System.IO.Path.Combine(folder, Course.RLVCourse.VideoFileName));
                        if (pf.Exists)
                        {
                            SetMediaSource(pf.FullName);
                            return;
                        }
                    }
                    // Then, on each CD-ROM drive, three places are tried in turn: two fixed
                    // subfolders and the drive root.
                    DriveInfo[] drives = DriveInfo.GetDrives();
                    foreach (DriveInfo drive in drives)
                    {
                        if (drive.DriveType == DriveType.CDRom)
                        {
                            FileInfo pf = new FileInfo(System.IO.Path.Combine(System.IO.Path.Combine(drive.RootDirectory.FullName, @"FortiusInstall\Video\"), Course.RLVCourse.VideoFileName));
                            if (pf.Exists)
                            {
                                SetMediaSource(pf.FullName);
                                return;
                            }
                            pf = new FileInfo(System.IO.Path.Combine(System.IO.Path.Combine(drive.RootDirectory.FullName, @"INSTALL\"), Course.RLVCourse.VideoFileName));
                            if (pf.Exists)
                            {
                                SetMediaSource(pf.FullName);
                                return;
                            }
                            pf = new FileInfo(System.IO.Path.Combine(drive.RootDirectory.FullName, Course.RLVCourse.VideoFileName));
                            if (pf.Exists)
                            {
                                SetMediaSource(pf.FullName);
                                return;
                            }
                        }
                    }
                    // Reached only when no location holds the file; the message is a localised
                    // format string filled with the file name.
                    ErrorMessage = string.Format(GARVATROModel.Instance.DataModel.getSR("Error_VideoNotFound"), Course.RLVCourse.VideoFileName);
                }
                catch (Exception ex)
                {
                    // Any exception during mesh building or the search ends here and then falls
                    // through to _unload.
                    ErrorMessage = ex.Message;
                }
            }
            _unload();
        }

        /// <summary>
        /// Returns the control to the empty state: Course null, playback stopped and source
        /// cleared, fence geometry and markers removed. ErrorMessage is left unchanged.
        /// </summary>
        private void _unload()
        {
            Course = null;
            if (_mediaElement != null)
            {
                _mediaElement.Stop();
                _mediaElement.Source = null;
            }
            else if (_vlcmediaElement != null)
            {
                _vlcmediaElement.Stop();
                _vlcmediaElement.Source = null;
            }
            lineModel.Geometry = null;
            _clearMarkers();
            OnPropertyChanged("HasVideo", false);
        }

        /// <summary>
        /// Queued on the render thread and not awaited.
        /// </summary>
        public void Unload()
        {
            if (useOwnDispatcher)
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke((Action)_unload);
            }
            else
            {
                _unload();
            }
        }

        /// <summary>
        /// Gives the decoded frame size for _mediaElement but the element's rendered size for
        /// _vlcmediaElement, and 0 by 0 when neither exists.
        /// </summary>
        private Size getVideoHeight()
        {
            if (_mediaElement != null)
                return new Size(_mediaElement.NaturalVideoWidth, _mediaElement.NaturalVideoHeight);
            else if (_vlcmediaElement != null)
                return new Size(_vlcmediaElement.ActualWidth, _vlcmediaElement.ActualHeight);
            return new Size(0, 0);
            
        }

        public Size VideoSize
        {
            get
            {
                if (useOwnDispatcher)
                {
                    if (threadDispatcher != null)
                    {
                        // Send priority puts the call ahead of other queued work. The getter
                        // blocks until it has run and gives 0 by 0 if the operation did not
                        // complete.
                        DispatcherOperation ret = threadDispatcher.BeginInvoke(new Func<Size>(getVideoHeight), DispatcherPriority.Send);
                        ret.Wait();
                        if (ret.Status == DispatcherOperationStatus.Completed)
                            return (Size)ret.Result;
                    }
                    return new Size(0, 0);
                }
                else
                {
                    return getVideoHeight();
                }
            }
        }

        public Boolean HasVLCPlayer
        {
            get
            {
                return (_vlcmediaElement != null);
            }
        }

        /// <summary>
        /// For _mediaElement only the rate is set to 0, so it stays in the playing state but
        /// frozen; _vlcmediaElement is also paused.
        /// </summary>
        private void _stop()
        {
            if (_mediaElement != null)
            {
                _mediaElement.SpeedRatio = 0.0; // stop
            }
            else if (_vlcmediaElement != null)
            {
                _vlcmediaElement.Rate = 0; // stop
                _vlcmediaElement.Pause();
            }
        }

        public void Stop()
        {
            if (useOwnDispatcher)
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke((Action)_stop);
            }
            else
            {
                _stop();
            }
        }

        /// <summary>
        /// Plays at normal rate whatever the rider's speed, until a throttled _trigger step
        /// computes a rate other than 1.
        /// </summary>
        private void _preview()
        {
            SpeedRatio = 1;
            if (_mediaElement != null)
            {
                _mediaElement.SpeedRatio = SpeedRatio;
                _mediaElement.Play();
            }
            else if (_vlcmediaElement != null)
            {
                _vlcmediaElement.Rate = SpeedRatio;
                _vlcmediaElement.Play();
            }
        }

        public void Preview()
        {
            if (useOwnDispatcher)
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke((Action)_preview);
            }
            else
            {
                _preview();
            }
        }

        /// <summary>
        /// True while a course is loaded; _loadVideo leaves Course set only when a video file was
        /// found.
        /// </summary>
        public Boolean HasVideo
        {
            get
            {
                return (Course != null);
            }
        }

        /// <summary>
        /// Raises ErrorMessage and ErrorMessageVisible only when the value really changes.
        /// </summary>
        public String ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }
            set
            {
                if (_ErrorMessage != value)
                {
                    _ErrorMessage = value;
                    OnPropertyChanged("ErrorMessage", false);
                    OnPropertyChanged("ErrorMessageVisible", false);
                }
            }
        }

        /// <summary>
        /// Collapsed only for the exact empty string.
        /// </summary>
        public Visibility ErrorMessageVisible
        {
            get
            {
                return (_ErrorMessage == "" ? Visibility.Collapsed : Visibility.Visible);
            }
        }

        /// <summary>
        /// In online mode the online-race AR setting decides, otherwise the offline one; &amp;&amp;
        /// binds tighter than ||, so only one setting is consulted.
        /// </summary>
        private Boolean UseAR
        {
            get
            {
                return (GARVATRODataModel.Instance.OnlineModus && Config.Instance.ShowARVideoContentOnlineRace || !GARVATRODataModel.Instance.OnlineModus && Config.Instance.ShowARVideoContent);
            }
        }

        /// <summary>
        /// Queued on the render thread without waiting; the marker is added only when the loaded
        /// course has a map.
        /// </summary>
        public void AddMarker(int number, string name, Point3D initPosition, long onlinePlayerId, bool ownDriver, long teamID, GARVATRO.Device.Common.DeviceType devType, string avatar, GARVATRO.Database.User user)
        {
            if (useOwnDispatcher)
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action<int, string, Point3D, long, bool, long, GARVATRO.Device.Common.DeviceType, string, GARVATRO.Database.User>(_addMarker), number, name, initPosition, onlinePlayerId, ownDriver, teamID, devType, avatar, user);
            }
            else
            {
                _addMarker(number, name, initPosition, onlinePlayerId, ownDriver, teamID, devType, avatar, user);
            }
        }

        /// <summary>
        /// Positions are shifted by minCoords like the fence line, so the marker lines up with it.
        /// Both the model and its text join modelGroup so _clearMarkers can remove them.
        /// </summary>
        private void _addMarker(int number, string name, Point3D initPosition, long onlinePlayerId, bool ownDriver, long teamID, GARVATRO.Device.Common.DeviceType devType, string avatar, GARVATRO.Database.User user)
        {
            if (!Course.NoMap)
            {
                Video3DMarker marker = new Video3DMarker(this, number, name, new Point3D(initPosition.X - minCoords.X, initPosition.Y - minCoords.Y, initPosition.Z - minCoords.Z), onlinePlayerId, ownDriver, teamID, devType, avatar, user);
                markers.Add(marker);
                modelGroup.Children.Add(marker.Model);
                modelGroup.Children.Add(marker.ModelText);
            }
        }

        /// <summary>
        /// Reads the list directly without marshalling, so queued AddMarker or ClearMarkers calls
        /// may not be counted yet.
        /// </summary>
        public int GetMarkerCount()
        {
            return markers.Count;
        }

        public void ClearMarkers()
        {
            if (useOwnDispatcher)
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke((Action)_clearMarkers);
            }
            else
            {
                _clearMarkers();
            }
        }

        /// <summary>
        /// Removes each marker's two models from the scene before clearing the list; _unload calls
        /// it too.
        /// </summary>
        private void _clearMarkers()
        {
            foreach (Video3DMarker marker in markers)
            {
                modelGroup.Children.Remove(marker.Model);
                modelGroup.Children.Remove(marker.ModelText);
            }
            markers.Clear();
        }

        public void SetMarkerPosition(int number, Point3D position)
        {
            if (useOwnDispatcher)
            {
                if (threadDispatcher != null)
                    threadDispatcher.BeginInvoke(new Action<int, Point3D>(_SetMarkerPosition), number, position);
            }
            else
            {
                _SetMarkerPosition(number, position);
            }
        }
        /// <summary>
        /// Updates only the first marker with the given number; an unknown number is ignored.
        /// </summary>
        private void _SetMarkerPosition(int number, Point3D position)
        {
            foreach (Video3DMarker marker in markers)
            {
                if (marker.Number == number)
                {
                    marker.Position = new Point3D(position.X - minCoords.X, position.Y - minCoords.Y, position.Z - minCoords.Z);
                    return;
                }
            }
        }

        /// <summary>
        /// Tick count of the last throttled sync step in _trigger.
        /// </summary>
        private long LastTrigger = 0;

        /// <summary>
        /// Last queued _trigger operation, kept so a newer Trigger can abort it while it is still
        /// pending.
        /// </summary>
        DispatcherOperation TriggerOp = null;
        /// <summary>
        /// Aborting the pending call means that, when calls arrive faster than the render thread
        /// handles them, only the newest distance and speed get processed.
        /// </summary>
        public void Trigger(double curDistance, double curSpeed)
        {
            if (useOwnDispatcher)
            {
                if (TriggerOp != null)
                    if (TriggerOp.Status == DispatcherOperationStatus.Pending)
                        TriggerOp.Abort();
                if (threadDispatcher != null)
                    TriggerOp = threadDispatcher.BeginInvoke(new Action<double, double>(_trigger), curDistance, curSpeed);
            }
            else
            {
                _trigger(curDistance, curSpeed);
            }
        }
        /// <summary>
        /// Distance of the camera behind the look target along the view line. It stays 0 unless
        /// set, which puts the camera on the look target.
        /// </summary>
        public double CameraDistance { get; set; }

        /// <summary>
        /// The camera and marker update runs on every call; the playback sync after the throttle
        /// runs at most once per interval.
        /// </summary>
        private void _trigger(double curDistance, double curSpeed)
        {
            // 10,000,000 ticks of 100 ns each make one second.
            long interval = 10000000;
            if (Course != null && !Course.NoMap)
            {
                // When curDistance is more than 150 past the fence's CameraDistance, that value is
                // moved up to curDistance.
                if (lineModelGeometry != null && curDistance - lineModelGeometry.CameraDistance > 150)
                {
                    // reset 3d-fence
                    lineModelGeometry.CameraDistance = curDistance;
                }

                int dPointNumber; GARVATRO.CourseManager.CoursePoint dPoint; double dNormDistance; Vector2D dDirectionVector;
                // Both lookups take the distance divided by 1000. Normally the target sits
                // LookForward behind curDistance and looks toward curDistance. Before LookForward
                // is reached, the target sits at curDistance and looks LookForward ahead. With
                // curDistance 1200 and LookForward 5 the targets are 1.195 and 1.2; with
                // curDistance 3 they are 0.003 and 0.008. At exactly LookForward both use the same
                // point. The camera moves only if the first lookup succeeds.
                if (_course.calculatePathPoint(0, curDistance / 1000 - ((curDistance - LookForward) > 0 ? LookForward / 1000 : 0), out dPointNumber, out dPoint, out dNormDistance, out dDirectionVector))
                {
                    Point3D target = new Point3D(dPoint.Position3D.X - minCoords.X, dPoint.Position3D.Y - minCoords.Y, dPoint.Position3D.Z - minCoords.Z + CameraHeight);
                    _course.calculatePathPoint(0, curDistance / 1000 + ((curDistance - LookForward) < 0 ? LookForward / 1000 : 0), out dPointNumber, out dPoint, out dNormDistance, out dDirectionVector);
                    Point3D looktarget = new Point3D(dPoint.Position3D.X - minCoords.X, dPoint.Position3D.Y - minCoords.Y, dPoint.Position3D.Z - minCoords.Z + CameraHeight);
                    Vector3D direction = looktarget - target; // Blickrichtung
                    double dist = direction.getNorm();
                    // direction mit Kamerawinkel strecken
                    // !!! Korrektur dieser veraenderung nicht moeglich !!!
                    target.Z += dist * CameraPitch / 100;

                    // Blickrichtung von Kameraposition aus
                    direction = looktarget - target;

                    // umgekehrte Blickrichtung vergroessern -> Kameraposition
                    direction = -direction;
                    direction.normalize();

                    // The camera sits CameraDistance back from the look target, along the reversed
                    // unit direction.
                    Point3D cameraPos = looktarget + (direction * CameraDistance);
                    camera.Position = new System.Windows.Media.Media3D.Point3D(cameraPos.X, cameraPos.Y, cameraPos.Z);
                    // wieder richtige Blickrichtung
                    direction = -direction;
                    camera.LookDirection = new System.Windows.Media.Media3D.Vector3D(direction.X, direction.Y, direction.Z);
                    Vector3D upDirection = new Vector3D(0, 0, 1);  // Oben: z
                    // The up vector starts from world Z, is combined twice with the view direction
                    // through the Vector3D ^ operator, and is negated before it goes to the
                    // camera.
                    upDirection = upDirection ^ direction ^ direction;
                    upDirection = -upDirection;
                    camera.UpDirection = new System.Windows.Media.Media3D.Vector3D(upDirection.X, upDirection.Y, upDirection.Z);

                    // Fenceautomatik
                    foreach (Video3DMarker marker in markers)
                    {
                        if (marker != null)
                            marker.UpdateGeometry(direction);
                    }
                }
            }
            v3d.Visibility = UseAR ? Visibility.Visible : Visibility.Collapsed;

            // Everything below runs at most once per interval; earlier calls return after the
            // camera update.
            if ((DateTime.Now.Ticks - LastTrigger) < interval)
                return;

            LastTrigger = DateTime.Now.Ticks;
            if (Course != null)
            {
                // Sync needs a known media length; until the player reports one, nothing below
                // changes.
                if (((_vlcmediaElement != null && _vlcmediaElement.Length.HasValue) || (_mediaElement != null && _mediaElement.NaturalDuration.HasTimeSpan)))
                {
                    ErrorMessage = "";
                    if (_mediaElement != null)
                    {
                        // Frames equal milliseconds times frame rate divided by 1000, truncated:
                        // 120,000 ms at 30 fps gives 3600 frames.
                        FrameCount = (int)(_mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds * Course.RLVCourse.FrameRate / 1000);
                        CurrentVideoFrame = (int)(_mediaElement.Position.TotalMilliseconds * Course.RLVCourse.FrameRate / 1000);
                    }
                    else if (_vlcmediaElement != null)
                    {
                        FrameCount = (int)(_vlcmediaElement.Length.Value.TotalMilliseconds * Course.RLVCourse.FrameRate / 1000);
                        CurrentVideoFrame = (int)(_vlcmediaElement.Position.Value.TotalMilliseconds * Course.RLVCourse.FrameRate / 1000);
                    }

                    float videoSpeed = Course.RLVCourse.getSpeed((float)curDistance);
                    int destFrame = Course.RLVCourse.getFrameNumber((float)curDistance);

                    VideoSpeed = videoSpeed * Course.RLVCourse.FrameRate;
                    // For example, destFrame 1000 and a current frame of 985 give a FrameSync of
                    // 15.
                    FrameSync = destFrame - this.CurrentVideoFrame; // positiv videospieler zu langsam frueh-daheim

                    double speedCorrect = 1;
                    double cs = 0;

                    // Drift beyond _maxDiffTime seconds of frames (150 frames at 30 fps) is fixed
                    // by seeking to the target time plus 500 ms, with the factor left at 1. With
                    // SyncTolerance 10, smaller drift changes the rate instead: -25 gives 0.75,
                    // -15 gives 0.85, 25 gives 1.25, 15 gives 1.15, and within ±10 the factor
                    // stays 1.
                    if (Math.Abs(FrameSync) > Course.RLVCourse.FrameRate * _maxDiffTime) // Sync / do not correct more than 5 seconds
                    {
                        //synchronize 
                        if (_mediaElement != null)
                            _mediaElement.Position = TimeSpan.FromMilliseconds((destFrame / Course.RLVCourse.FrameRate) * 1000 + 500);
                        else if (_vlcmediaElement != null)
                            _vlcmediaElement.Position = TimeSpan.FromMilliseconds((destFrame / Course.RLVCourse.FrameRate) * 1000 + 500);
                    }
                    else if (FrameSync < -(SyncTolerance * 2))
                    {
                        speedCorrect = 0.75;
                    }
                    else if (FrameSync < -SyncTolerance)
                    {
                        speedCorrect = 0.85;
                    }
                    else if (FrameSync > (SyncTolerance * 2))
                    {
                        speedCorrect = 1.25;
                    }
                    else if (FrameSync > SyncTolerance)
                    {
                        speedCorrect = 1.15;
                    }

                    // Rate is rider speed over video speed times the correction, rounded to 3
                    // places: 8 over 10 with 1.15 gives 0.92. With VideoSpeed 0 the rate stays 0
                    // and the video stops. A negative speed also keeps 0 and leaves AverageSpeed
                    // unchanged.
                    if (curSpeed >= 0)
                    {
                        if (curSpeed >= 0 && VideoSpeed > 0)
                        {
                            cs = Math.Round(
                                curSpeed / VideoSpeed
                                * speedCorrect, 3);
                        }
                        // Scaled by 3.6, the same factor VideoSpeedKMH uses.
                        AverageSpeed = curSpeed * 3.6;
                    }
                    Distance = curDistance;
                    CurrentSpeed = curSpeed;

                    // The players are only touched when the rate changes, and SpeedRatio records
                    // the rate that was applied.
                    if (SpeedRatio != cs)
                    {
                        if (_mediaElement != null)
                        {
                            _mediaElement.SpeedRatio = cs;
                        }
                        else if (_vlcmediaElement != null)
                        {
                            // For VLC, Play is called when it is not Playing and cs is above 0.
                            // Volume is then forced back to 0 after that call. A rate of 0 is
                            // followed by Pause.
                            if (cs > 0 && _vlcmediaElement.State != PELLERIX.VideoWrapper.Presentation.MediaElementState.Playing)
                            {
                                _vlcmediaElement.Play();
                                _vlcmediaElement.Volume = 0;
                            }
                            _vlcmediaElement.Rate = cs;
                            if (cs == 0)
                            {
                                _vlcmediaElement.Pause();
                            }
                        }
                        SpeedRatio = cs;
                    }

                    int dPointNumber = -1; int ip = -1; float idist = -1; int irep = 0; String inam = null; String cilo = null; String icode = null;
                    // getInfoBox returns the text for the current distance and frame and reports
                    // its index through dPointNumber.
                    String ibox = Course.RLVCourse.getInfoBox((float)curDistance, destFrame,
                        out dPointNumber, out ip, out idist, out irep);
                    if (!String.IsNullOrWhiteSpace(inam))
                    {
                        cilo = icode; // the RLV info block stores no box name or code
                    }
                    // A text is shown only when its index differs from the last one shown;
                    // _loadVideo resets the index to -1 so the first box appears. Literal
                    // backslash-n sequences become real line breaks.
                    if (_lastInfoIndex != dPointNumber && cilo != "onlyaudio")
                    {
                        InfoBox = ibox.Replace("\\n", Environment.NewLine);
                        _lastInfoIndex = dPointNumber;
                        _infoStart = DateTime.Now.Ticks;
                    }
                    // A shown box is cleared after 60,000,000 ticks, which is six seconds. Because
                    // this part runs once a second, the check happens only at that pace.
                    if (InfoBox != "")
                    {
                        if ((DateTime.Now.Ticks - _infoStart) > 60000000)
                        {
                            InfoBox = "";
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Index of the info box last shown, and the tick count at which it appeared.
        /// </summary>
        int _lastInfoIndex = -1;
        long _infoStart = 0;

        /// <summary>
        /// These setters raise change notifications on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public int FrameSync
        {
            get
            {
                return _frameSync;
            }
            private set
            {
                _frameSync = value;
                OnPropertyChanged("FrameSync", false);
            }
        }

        public int SyncTolerance
        {
            get
            {
                return _syncTolerance;
            }
            set
            {
                _syncTolerance = value;
                OnPropertyChanged("SyncTolerance", false);
            }
        }

        public String InfoBox
        {
            get
            {
                return _infobox;
            }
            private set
            {
                _infobox = value;
                OnPropertyChanged("InfoBox", false);
            }
        }

        public int CurrentVideoFrame
        {
            get
            {
                return _curVideoFrame;
            }
            private set
            {
                _curVideoFrame = value;
                OnPropertyChanged("CurrentVideoFrame", false);
            }
        }
        /// <summary>
        /// Also raises VideoSpeedKMH, which is derived from the same field.
        /// </summary>
        public double VideoSpeed
        {
            get
            {
                return _videoSpeed;
            }
            private set
            {
                _videoSpeed = value;
                OnPropertyChanged("VideoSpeed", false);
                OnPropertyChanged("VideoSpeedKMH", false);
            }
        }
        public double VideoSpeedKMH
        {
            get
            {
                return _videoSpeed * 3.6;
            }
        }
        public int FrameCount
        {
            get
            {
                return _frameCount;
            }
            private set
            {
                _frameCount = value;
                OnPropertyChanged("FrameCount", false);
            }
        }
        public double Distance
        {
            get
            {
                return _distance;
            }
            private set
            {
                _distance = value;
                OnPropertyChanged("Distance", false);
            }
        }
        public double CurrentSpeed
        {
            get
            {
                return _curSpeed;
            }
            private set
            {
                _curSpeed = value;
                OnPropertyChanged("CurrentSpeed", false);
            }
        }
        public double AverageSpeed
        {
            get
            {
                return _avgSpeed;
            }
            private set
            {
                _avgSpeed = value;
                OnPropertyChanged("AverageSpeed", false);
            }
        }
        /// <summary>
        /// Last rate applied to the player; _trigger compares against it so an unchanged rate is
        /// not set again.
        /// </summary>
        public double SpeedRatio
        {
            get
            {
                return _speedRatio;
            }
            private set
            {
                _speedRatio = value;
                OnPropertyChanged("SpeedRatio", false);
            }
        }
        private String _infobox;
        private int _frameSync;
        private int _syncTolerance;
        private int _curVideoFrame;
        private double _videoSpeed;
        private int _frameCount;
        private double _distance;
        private double _curSpeed;
        private double _avgSpeed;
        private Double _speedRatio;
        /// <summary>
        /// Largest drift in seconds that _trigger corrects by rate before it seeks instead; the
        /// constructor sets it to 5.
        /// </summary>
        private int _maxDiffTime;
        private GARVATRO.CourseManager.Course _course;
        /// <summary>
        /// Null when nothing is loaded. The setter raises only Course; SetMediaSource and _unload
        /// raise HasVideo separately.
        /// </summary>
        public GARVATRO.CourseManager.Course Course
        {
            get { return _course; }
            private set
            {
                _course = value;
                OnPropertyChanged("Course", false);
            }
        }
    }
}
