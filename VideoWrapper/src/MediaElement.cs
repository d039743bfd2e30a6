/*
 * Plays a video through libvlc inside a WPF element. The control members (Source, Play, Pause,
 * Stop, Rate, Volume, Position) update the element's own fields at once and queue the matching
 * libvlc calls onto one ordered background chain through run. libvlc decodes each frame into an
 * unmanaged buffer guarded by _frameLock. videoDisplay then posts one copy at a time to the
 * dispatcher, where showFrame writes it into the WriteableBitmap shown by the single Image child.
 * Player events are posted back to the dispatcher before they touch _state, _length or _opened or
 * raise Opened and EncounteredError. A Source only opens once LibVLC.initializeVideoWrapper has
 * loaded libvlc; otherwise EncounteredError is raised.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using VLC = LibVLCSharp.Shared;

namespace PELLERIX.VideoWrapper.Presentation
{
    /// <summary>The state the player was asked for (or ended in).</summary>
    public enum MediaElementState
    {
        Stopped,
        Playing,
        Paused,
        Ended,
        Error
    }

    /// <summary>
    /// A video element played by libvlc: the decoded frames are copied into a bitmap shown in the
    /// element (StretchMode). Source opens a file; Opened is raised once it plays (Length and FPS
    /// are then known and stay known until another Source opens), EncounteredError when it cannot
    /// be played. A Rate of 0 holds the picture (the player pauses), a Rate above 0 plays at that
    /// speed. ActualFPS counts the frames shown per second.
    /// </summary>
    public class MediaElement : FrameworkElement
    {
        public static readonly RoutedEvent OpenedEvent =
            EventManager.RegisterRoutedEvent("Opened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MediaElement));

        public static readonly RoutedEvent EncounteredErrorEvent =
            EventManager.RegisterRoutedEvent("EncounteredError", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MediaElement));

        public static readonly DependencyProperty ActualFPSProperty =
            DependencyProperty.Register("ActualFPS", typeof(double), typeof(MediaElement), new PropertyMetadata(0.0));

        /// <summary>
        /// The element's only visual child; the bitmap built in videoFormat becomes its Source, and
        /// StretchMode is its Stretch.
        /// </summary>
        private readonly Image _image = new Image();
        private readonly DispatcherTimer _fpsTimer;
        private VLC.MediaPlayer _player;
        private VLC.Media _media;
        private Uri _source;
        private double _rate = 1;
        /// <summary>
        /// True when the player is paused because Rate is 0 rather than by Pause; a later positive
        /// Rate resumes only in that case, and playerPlaying uses it to pause again once playback
        /// starts.
        /// </summary>
        private bool _heldByRate;
        /// <summary>
        /// Whether Opened was raised for the current media; openMedia and closeMedia reset it, so
        /// each opened Source raises Opened once.
        /// </summary>
        private bool _opened;
        private MediaElementState _state = MediaElementState.Stopped;
        private TimeSpan? _length;
        private double? _fps;
        private int? _audioStream;

        // the frame buffer libvlc decodes into, and its bitmap on the UI thread
        private readonly object _frameLock = new object();
        private IntPtr _buffer = IntPtr.Zero;
        private int _width, _height, _pitch;
        private WriteableBitmap _bitmap;
        /// <summary>
        /// 0 or 1; 1 while a showFrame is posted and not yet finished.
        /// </summary>
        private int _framePending;
        /// <summary>
        /// Counted up by showFrame and taken back to 0 each second by the FPS timer.
        /// </summary>
        private int _framesShown;

        /// <summary>
        /// The delegates are kept in fields because libvlc holds native pointers to them; a
        /// delegate only passed to native code could be collected while libvlc still calls it.
        /// </summary>
        private VLC.MediaPlayer.LibVLCVideoFormatCb _formatCb;
        private VLC.MediaPlayer.LibVLCVideoCleanupCb _cleanupCb;
        private VLC.MediaPlayer.LibVLCVideoLockCb _lockCb;
        private VLC.MediaPlayer.LibVLCVideoUnlockCb _unlockCb;
        private VLC.MediaPlayer.LibVLCVideoDisplayCb _displayCb;

        public MediaElement()
        {
            _image.Stretch = Stretch.Uniform;
            AddVisualChild(_image);
            AddLogicalChild(_image);
            // Each second the count of copied frames is swapped for 0 and published, so 25 frames
            // written during one second give ActualFPS 25.
            _fpsTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, (s, e) =>
            {
                SetValue(ActualFPSProperty, (double)Interlocked.Exchange(ref _framesShown, 0));
            }, Dispatcher);
            // This DispatcherTimer constructor starts the timer, so it is stopped here and only
            // runs between Play and Stop or Unloaded.
            _fpsTimer.Stop();
            Unloaded += (s, e) => _fpsTimer.Stop();
        }

        public event RoutedEventHandler Opened
        {
            add { AddHandler(OpenedEvent, value); }
            remove { RemoveHandler(OpenedEvent, value); }
        }

        public event RoutedEventHandler EncounteredError
        {
            add { AddHandler(EncounteredErrorEvent, value); }
            remove { RemoveHandler(EncounteredErrorEvent, value); }
        }

        #region Properties

        /// <summary>The file played; null closes it.</summary>
        public Uri Source
        {
            get { return _source; }
            set
            {
                // The old media's stop and dispose are queued before the new media is set, and run
                // keeps that order.
                closeMedia();
                _source = value;
                if (value != null)
                    openMedia(value);
            }
        }

        public Stretch StretchMode
        {
            get { return _image.Stretch; }
            set { _image.Stretch = value; }
        }

        /// <summary>Frames shown during the last second.</summary>
        public double ActualFPS
        {
            get { return (double)GetValue(ActualFPSProperty); }
        }

        /// <summary>Playing speed (1 = normal); 0 holds the picture.</summary>
        public double Rate
        {
            get { return _rate; }
            set
            {
                _rate = value;
                // resume must be worked out before _heldByRate is cleared: Rate 0 while Playing
                // and then Rate 1.5 sets the rate and unpauses, while after Pause the flag is
                // false and a new Rate only changes the speed.
                bool resume = value > 0 && _heldByRate && _state == MediaElementState.Playing;
                if (value > 0)
                    _heldByRate = false;
                run(p =>
                {
                    if (value <= 0)
                    {
                        // A player that is already paused is not marked as held, so an explicit
                        // Pause stays in force.
                        if (p.IsPlaying)
                        {
                            _heldByRate = true;
                            p.SetPause(true);
                        }
                    }
                    else
                    {
                        p.SetRate((float)value);
                        if (resume)
                            p.SetPause(false);
                    }
                });
            }
        }

        /// <summary>Loudness 0..100.</summary>
        public int Volume
        {
            // Read straight from the player rather than through the queue, so right after a set it
            // may still show the old value.
            get { return _player != null ? _player.Volume : 0; }
            set { run(p => p.Volume = value); }
        }

        /// <summary>ID of the audio track played; null plays no sound.</summary>
        public int? CurrentAudioStream
        {
            get { return _audioStream; }
            set
            {
                _audioStream = value;
                // null becomes track -1, which libvlc takes as no audio track.
                run(p => p.SetAudioTrack(value ?? -1));
            }
        }

        /// <summary>Version of libvlc.</summary>
        public string Version
        {
            get
            {
                VLC.LibVLC vlc = LibVLC.Instance;
                return vlc != null ? vlc.Version : "";
            }
        }

        /// <summary>Duration of the opened video; null until known.</summary>
        public TimeSpan? Length
        {
            get { return _length; }
        }

        /// <summary>Frame rate of the opened video; null when it does not say.</summary>
        public double? FPS
        {
            get { return _fps; }
        }

        /// <summary>Playing position; null while nothing is open.</summary>
        public TimeSpan? Position
        {
            get
            {
                if (_player == null || _media == null)
                    return null;
                long t = _player.Time;
                // libvlc reports a negative time while it has none; that becomes null.
                return t < 0 ? null : TimeSpan.FromMilliseconds(t);
            }
            set
            {
                if (_media != null && value.HasValue)
                {
                    // Whole milliseconds only; 1.5 s becomes 1500 and the seek is queued.
                    long ms = (long)value.Value.TotalMilliseconds;
                    run(p => p.Time = ms);
                }
            }
        }

        public MediaElementState State
        {
            get { return _state; }
        }

        #endregion

        #region Control

        // libvlc's calls go to one worker in the order they were made: some of them (stop) wait
        // for libvlc's threads, which in turn post to the UI thread
        private Task _queue = Task.CompletedTask;
        private readonly object _queueLock = new object();

        /// <summary>
        /// The player is taken at call time; before the first Source there is none and the call is
        /// dropped. Each action is chained with ContinueWith onto the previous task, so the actions
        /// run one after another in call order on the thread pool, and the lock keeps two callers
        /// from chaining onto the same task. Exceptions are traced and swallowed, so one failing
        /// call does not end the chain.
        /// </summary>
        private void run(Action<VLC.MediaPlayer> action)
        {
            VLC.MediaPlayer p = _player;
            if (p == null)
                return;
            lock (_queueLock)
            {
                _queue = _queue.ContinueWith(t =>
                {
                    try
                    {
                        action(p);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("MediaElement: " + ex.Message);
                    }
                }, TaskScheduler.Default);
            }
        }

        public void Play()
        {
            // Without an open media, Play changes nothing, not even State.
            if (_player == null || _media == null)
                return;
            _state = MediaElementState.Playing;
            _fpsTimer.Start();
            // The rate is read now, so the queued action uses the value Play saw even if Rate
            // changes before it runs.
            double rate = _rate;
            if (rate <= 0)
                _heldByRate = true;
            else
                _heldByRate = false;
            run(p =>
            {
                // A playing player only gets the new rate; a paused one is unpaused, any other one
                // is started.
                if (rate > 0)
                {
                    p.SetRate((float)rate);
                    if (p.IsPlaying)
                        return;
                    if (p.State == VLC.VLCState.Paused)
                        p.SetPause(false);
                    else
                        p.Play();
                }
                else if (!p.IsPlaying && p.State != VLC.VLCState.Paused)
                {
                    // rate 0: start, so the first picture comes; it is held when playing begins
                    p.Play();
                }
            });
        }

        public void Pause()
        {
            // Clearing the flag keeps a later positive Rate from resuming.
            _state = MediaElementState.Paused;
            _heldByRate = false;
            run(p => p.SetPause(true));
        }

        public void Stop()
        {
            _state = MediaElementState.Stopped;
            _heldByRate = false;
            _fpsTimer.Stop();
            run(p => p.Stop());
        }

        #endregion

        #region Media

        private void openMedia(Uri uri)
        {
            VLC.LibVLC vlc = LibVLC.Instance;
            if (vlc == null)
            {
                // Raised through the dispatcher after the Source setter has returned, not inside
                // it.
                raiseLater(EncounteredErrorEvent);
                return;
            }
            try
            {
                // The player is made on the first open and kept for every later Source.
                if (_player == null)
                    createPlayer(vlc);
                // Length, FPS and Opened belong to each media and are found again after it plays.
                _opened = false;
                _length = null;
                _fps = null;
                // File URIs are given to libvlc as a local path, other URIs as they are.
                VLC.Media m = uri.IsFile ? new VLC.Media(vlc, uri.LocalPath, VLC.FromType.FromPath) : new VLC.Media(vlc, uri);
                _media = m;
                run(p => p.Media = m);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("MediaElement::openMedia: " + ex.Message);
                _state = MediaElementState.Error;
                raiseLater(EncounteredErrorEvent);
            }
        }

        private void closeMedia()
        {
            if (_media == null)
                return;
            // The field is cleared at once so Play and Position see nothing open, while stop,
            // detach and dispose run later on the queue in that order.
            VLC.Media m = _media;
            _media = null;
            _opened = false;
            run(p =>
            {
                p.Stop();
                p.Media = null;
                m.Dispose();
            });
        }

        private void createPlayer(VLC.LibVLC vlc)
        {
            _player = new VLC.MediaPlayer(vlc);
            _formatCb = videoFormat;
            _cleanupCb = videoCleanup;
            _lockCb = videoLock;
            _unlockCb = videoUnlock;
            _displayCb = videoDisplay;
            _player.SetVideoFormatCallbacks(_formatCb, _cleanupCb);
            _player.SetVideoCallbacks(_lockCb, _unlockCb, _displayCb);
            // libvlc raises these events on its own threads; each handler posts its work to the
            // dispatcher.
            _player.Playing += (s, e) => Dispatcher.BeginInvoke(new Action(playerPlaying));
            _player.LengthChanged += (s, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                // A length of 0 or less is ignored, so a length already known is kept.
                if (e.Length > 0)
                    _length = TimeSpan.FromMilliseconds(e.Length);
            }));
            _player.EncounteredError += (s, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                _state = MediaElementState.Error;
                RaiseEvent(new RoutedEventArgs(EncounteredErrorEvent, this));
            }));
            _player.EndReached += (s, e) => Dispatcher.BeginInvoke(new Action(() => _state = MediaElementState.Ended));
        }

        private void playerPlaying()
        {
            if (_player == null || _media == null)
                return;
            // Play with Rate 0 had to start the player for the first picture; once it plays, it is
            // paused here.
            if (_heldByRate && _rate <= 0)
                run(p => p.SetPause(true));
            // Later Playing events, such as after an unpause, only do the hold check above.
            if (_opened)
                return;
            _opened = true;
            long len = _player.Length;
            if (len > 0)
                _length = TimeSpan.FromMilliseconds(len);
            _fps = frameRate();
            RaiseEvent(new RoutedEventArgs(OpenedEvent, this));
        }

        private double? frameRate()
        {
            // The player's own rate comes first; else the first video track with a positive
            // numerator and denominator, e.g. 30000/1001 gives about 29.97; else null.
            float f = _player.Fps;
            if (f > 0)
                return f;
            foreach (VLC.MediaTrack t in _media.Tracks)
            {
                if (t.TrackType == VLC.TrackType.Video && t.Data.Video.FrameRateDen > 0 && t.Data.Video.FrameRateNum > 0)
                    return (double)t.Data.Video.FrameRateNum / t.Data.Video.FrameRateDen;
            }
            return null;
        }

        private void raiseLater(RoutedEvent ev)
        {
            Dispatcher.BeginInvoke(new Action(() => RaiseEvent(new RoutedEventArgs(ev, this))));
        }

        #endregion

        #region Frames (called on libvlc's threads)

        /// <summary>
        /// libvlc asks for the frame layout here. The answer is RV32 with 4 bytes per pixel, pitch
        /// width times 4 and one plane of pitch times height bytes; 1920x1080 gives pitch 7680 and
        /// 8,294,400 bytes. The buffer is replaced under the lock, so showFrame never copies from a
        /// freed one. Returning 1 is the count of picture buffers.
        /// </summary>
        private uint videoFormat(ref IntPtr opaque, IntPtr chroma, ref uint width, ref uint height, ref uint pitches, ref uint lines)
        {
            byte[] rv32 = { (byte)'R', (byte)'V', (byte)'3', (byte)'2' };
            Marshal.Copy(rv32, 0, chroma, 4);
            lock (_frameLock)
            {
                if (_buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(_buffer);
                _width = (int)width;
                _height = (int)height;
                _pitch = _width * 4;
                _buffer = Marshal.AllocHGlobal(_pitch * _height);
            }
            pitches = (uint)_pitch;
            lines = (uint)_height;
            int w = _width, h = _height;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The bitmap is replaced later on the dispatcher; until then showFrame skips
                // frames whose size differs from the old bitmap.
                _bitmap = new WriteableBitmap(w, h, 96, 96, PixelFormats.Bgr32, null);
                _image.Source = _bitmap;
            }));
            return 1;
        }

        private void videoCleanup(ref IntPtr opaque)
        {
            lock (_frameLock)
            {
                // showFrame skips copying while the buffer is IntPtr.Zero.
                if (_buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(_buffer);
                _buffer = IntPtr.Zero;
            }
        }

        private IntPtr videoLock(IntPtr opaque, IntPtr planes)
        {
            // The lock is held from here until videoUnlock while libvlc writes the frame, so
            // showFrame cannot copy a half-written picture. The single buffer is the only plane.
            Monitor.Enter(_frameLock);
            Marshal.WriteIntPtr(planes, _buffer);
            return IntPtr.Zero;
        }

        private void videoUnlock(IntPtr opaque, IntPtr picture, IntPtr planes)
        {
            Monitor.Exit(_frameLock);
        }

        private void videoDisplay(IntPtr opaque, IntPtr picture)
        {
            // one copy to the bitmap at a time; frames arriving meanwhile are skipped
            if (Interlocked.Exchange(ref _framePending, 1) == 1)
                return;
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(showFrame));
        }

        private void showFrame()
        {
            try
            {
                lock (_frameLock)
                {
                    WriteableBitmap b = _bitmap;
                    // The size check skips frames decoded for a new size before its bitmap exists.
                    if (b != null && _buffer != IntPtr.Zero && b.PixelWidth == _width && b.PixelHeight == _height)
                    {
                        b.WritePixels(new Int32Rect(0, 0, _width, _height), _buffer, _pitch * _height, _pitch);
                        // Only copied frames are counted, so ActualFPS counts shown frames, not
                        // decoded ones.
                        Interlocked.Increment(ref _framesShown);
                    }
                }
            }
            finally
            {
                // Cleared in finally so that a failed copy does not stop every later frame from
                // being posted.
                Interlocked.Exchange(ref _framePending, 0);
            }
        }

        #endregion

        #region Layout

        protected override int VisualChildrenCount
        {
            // The Image is the only child; GetVisualChild returns it for any index.
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _image;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Measure and arrange are left to the Image, whose Stretch fits the bitmap into the
            // space.
            _image.Measure(availableSize);
            return _image.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _image.Arrange(new Rect(finalSize));
            return finalSize;
        }

        #endregion
    }
}
