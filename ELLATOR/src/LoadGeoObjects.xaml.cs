/*
 * Modal dialog for choosing how a tour is created: a new empty one, one based on an existing
 * course, or one imported from a GPX or FIT file, optionally with an RLV file and a video.
 * showControl resets the control, shows it as a modal, and pushes a nested dispatcher frame. That
 * frame keeps the UI running until Next, Abort or Close sets Continue to false. The caller then
 * reads the choice through the read-only properties. When a video is picked and VLC is available,
 * the video is opened in a player to read its frame rate and length. Its length is then compared
 * with the imported track's duration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GARVATRO.Controls;
using GARVATRO.CourseManager;
using PELLERIX.VideoWrapper;
using System.IO;

namespace GARVATRO
{
    public partial class LoadGeoObjects : UserControl
    {
        /// <summary>
        /// Non-null only while showControl's nested loop is running. The buttons end that loop by
        /// clearing Continue.
        /// </summary>
        DispatcherFrame frame;

        CourseManager.Course _selectedCourse = null;
        CourseManager.ImportFileContent _importedFile = null;

        RLV.RLVCourse _importedRLV = null;

        string _importedVideo = null;
        /// <summary>
        /// Frame rate used when the video's rate cannot be read.
        /// </summary>
        double _fps = 25;

        /// <summary>
        /// Read by showControl after the loop ends. True means the dialog was aborted or closed.
        /// </summary>
        bool cancel = false;

        /// <summary>
        /// A length of zero means unknown. The timeline warnings only compare lengths that exceed 1
        /// second.
        /// </summary>
        TimeSpan videoLength = TimeSpan.FromSeconds(0);
        TimeSpan gpxLength = TimeSpan.FromSeconds(0);

        Button btClose;
        TextBlock tbCaption;
        Border bCaptionBorder;

        /// <summary>
        /// Created on the first video selection and reused for later ones.
        /// </summary>
        PELLERIX.VideoWrapper.Presentation.MediaElement vlc = null;

        #region Construktor

        public LoadGeoObjects()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The template must supply PART_CloseButton and PART_Caption. If either is missing, the
        /// Click subscription or the Text assignment throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            btClose = (Button)GetTemplateChild("PART_CloseButton");
            btClose.Click += BtClose_Click;

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_CreateTour");

            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        #endregion

        /// <summary>
        /// Same effect as Abort: showControl returns false.
        /// </summary>
        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (frame != null)
            {
                frame.Continue = false;
            }
        }


        /// <summary>
        /// The control is the shared instance held by GARVATROModel, so every field and label is
        /// reset before each showing. checkForm then enables Next, because "new" is checked.
        /// </summary>
        public void init()
        {
            cancel = false;
            rbNew.IsChecked = true;
            _selectedCourse = null;
            _importedFile = null;
            _importedRLV = null;
            _importedVideo = null;
            videoLength = TimeSpan.FromSeconds(0);
            gpxLength = TimeSpan.FromSeconds(0);
            _fps = 25;
            lbSelectedFile.Content = "";
            lbSelectedCourse.Content = "";
            lbRLVFile.Content = "";
            lbVideoFile.Content = "";

            tbFPS.Text = "";
            tbFPS.IsReadOnly = true;

            checkForm();
        }

        public bool NewCourse
        {
            get { return rbNew.IsChecked.Value; }
        }
        public bool NewFromCourse
        {
            get { return rbFromCourse.IsChecked.Value; }
        }
        public bool NewFromExternal
        {
            get { return rbFromExternal.IsChecked.Value; }
        }
        public Course SelectedCourse
        {
            get { return _selectedCourse; }
        }
        public ImportFileContent SelectedFileContent
        {
            get { return _importedFile; }
        }

        public RLV.RLVCourse SelectedRLVCourse
        {
            get { return _importedRLV; }
        }
        public string SelectedVideo
        {
            get { return _importedVideo; }
        }
        public double VideoFPS
        {
            get { return _fps; }
        }

        /// <summary>
        /// Blocks in PushFrame until a button clears frame.Continue. The frame reference is cleared
        /// and the modal removed before the result is returned. Returns true only when Next ended
        /// the loop.
        /// </summary>
        public static bool showControl()
        {
            LoadGeoObjects ctrl = GARVATROModel.Instance.LoadGeoObjectsControl;
            ctrl.init();
            GARVATROModel.Instance.showModal(ctrl, false);
            ctrl.frame = new DispatcherFrame(true);
            Dispatcher.PushFrame(ctrl.frame);
            ctrl.frame = null;
            GARVATROModel.Instance.removeModal(ctrl, false);

            return (ctrl.cancel == false);
        }

        
        private void btSelectCourse_Click(object sender, RoutedEventArgs e)
        {
            // The dialog removes itself from the modal layer while the course selection is open,
            // then shows itself again afterwards.
            GARVATROModel.Instance.removeModal(this, false);

            double length, curve;
            CourseHeader ch = TrainingSelection.selectAnimationCourse(false, out length, out curve);

            GARVATROModel.Instance.showModal(this, false);

            // A null header, meaning nothing was selected, leaves the previous course and the Next
            // state unchanged.
            if (ch != null)
            {
                lbSelectedCourse.Content = ch.Name;
                _selectedCourse = ch.CourseObj;

                checkForm();
            }
        }

        private void btSelectFile_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = (string)Application.Current.Resources["FileFilter_Geo"];

            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                // Reset before import, so a failed or unsupported import leaves the track duration
                // unknown.
                gpxLength = TimeSpan.FromSeconds(0);

                ImportFileContent content = null;
                FileInfo finfo = new FileInfo(dlg.FileName);
                // The extension is compared case-insensitively. Any extension other than .gpx or
                // .fit leaves content null, and nothing further changes.
                if (finfo.Extension.ToLower() == ".gpx")
                {
                    content = Import.importGPX(finfo.FullName);
                }
                else if (finfo.Extension.ToLower() == ".fit")
                {
                    content = Import.importFIT(finfo.FullName);
                }

                // Only a file that imports without error replaces the earlier import.
                if (content != null && content.Error == ImportFileContent.ReadError.None)
                {
                    _importedFile = content;

                    if (_importedFile.Tracks.Count > 0)
                    {
                        gpxLength = _importedFile.Tracks[0].TimeLength;

                        // Warns when a video is already chosen, the first track has no timestamps,
                        // and no RLV file supplies timing.
                        if (_importedVideo != null && _importedVideo != "" && _importedFile.Tracks[0].HasTimeData == false && _importedRLV == null)
                        {
                            MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_VideoWithoutTimestamps"]);
                        }

                        // For example, a 600 s video and a 590 s track differ by 10 s, which is
                        // over the 5 s limit, so the difference is shown.
                        if (gpxLength.TotalSeconds > 1 && videoLength.TotalSeconds > 1)
                        {
                            double diffTime = Math.Abs(videoLength.TotalSeconds - gpxLength.TotalSeconds);
                            if (diffTime > 5)
                            {
                                MessageBoxControl.Show((string)string.Format((string)Application.Current.Resources["Msg_TimelineHasDifference"], diffTime));
                            }
                        }
                    }

                    lbSelectedFile.Content = _importedFile.Filename;
                    checkForm();
                }
            }
        }

        /// <summary>
        /// Next is enabled for "new", for "from course" once a course is chosen, or for "external"
        /// once a file is imported. The RLV file and the video are optional and do not affect it.
        /// </summary>
        private void checkForm()
        {
            bool accept = false;
            if (rbNew.IsChecked.Value)
            {
                accept = true;
            }
            else if (rbFromCourse.IsChecked.Value && _selectedCourse != null)
            {
                accept = true;
            }
            else if (rbFromExternal.IsChecked.Value && _importedFile != null)
            {
                accept = true;
            }

            btNext.IsEnabled = accept;
        }

        private void btNext_Click(object sender, RoutedEventArgs e)
        {
            // showControl then returns true.
            cancel = false;
            if (frame != null)
            {
                frame.Continue = false;
            }
        }

        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (frame != null)
            {
                frame.Continue = false;
            }
        }

        private void rbNew_Checked(object sender, RoutedEventArgs e)
        {
            checkForm();
        }

        // add rlv for timing
        private void btSelectRLV_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = (string)Application.Current.Resources["FileFilter_RLV"];

            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                FileInfo finfo = new FileInfo(dlg.FileName);

                RLV.RLVCourse rlvObj = new RLV.RLVCourse();
                rlvObj.load(finfo.FullName);

                // An invalid RLV file is ignored, and any earlier valid one stays selected.
                if (rlvObj.Valid)
                {
                    _importedRLV = rlvObj;

                    lbRLVFile.Content = finfo.FullName;
                }
            }
        }



        // add video
        private void btSelectVideo_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = (string)Application.Current.Resources["FileFilter_Video"];

            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                _importedVideo = dlg.FileName;
                lbVideoFile.Content = _importedVideo;
                // Unknown until the player reports the length in _mediaElement_Opened.
                videoLength = TimeSpan.FromSeconds(0);

                // The player is opened and played only to read the video's metadata. A waiting
                // overlay with an abort button stays up until cleanPlayer hides it.
                if (LibVLC.canUseVLC())
                {
                    if (vlc == null)
                    {
                        vlc = new PELLERIX.VideoWrapper.Presentation.MediaElement();
                    }

                    GARVATROModel.Instance.WaitingControl.WaitingAborted += WaitingControl_WaitingAborted;
                    GARVATROModel.Instance.WaitingControl.showWithAbort((string)Application.Current.Resources["Msg_OpeningVideo"]);

                    // These handlers are added on every selection and removed in cleanPlayer. The
                    // error, abort and opened paths each end in cleanPlayer, which keeps a single
                    // subscription.
                    vlc.Opened += _mediaElement_Opened;
                    vlc.EncounteredError += _mediaElement_EncounteredError;

                    vlc.Stop();
                    vlc.Source = new Uri(dlg.FileName);
                    vlc.Play();
                }
                else
                {
                    // Without VLC, the frame rate falls back to 25 and the field becomes editable.
                    tbFPS.Text = "25";
                    _fps = 25;
                    tbFPS.IsReadOnly = false;

                    MessageBoxControl.Show((string)Application.Current.Resources["Msg_FramerateNotFound"]);
                }

            }
        }

        /// <summary>
        /// Undoes everything btSelectVideo set up: the handlers, playback, the waiting overlay and
        /// the abort subscription.
        /// </summary>
        private void cleanPlayer()
        {
            vlc.Opened -= _mediaElement_Opened;
            vlc.EncounteredError -= _mediaElement_EncounteredError;

            vlc.Stop();
            vlc.Source = null;
            GARVATROModel.Instance.WaitingControl.hideWaiting();
            GARVATROModel.Instance.WaitingControl.WaitingAborted -= WaitingControl_WaitingAborted;
        }

        private void WaitingControl_WaitingAborted(object sender, EventArgs e)
        {
            // The selection is cleared to an empty string rather than null. The timestamp check in
            // btSelectFile treats both as "no video".
            _importedVideo = "";
            _fps = 25;
            lbVideoFile.Content = "";
            tbFPS.Text = "";
            tbFPS.IsReadOnly = true;
            cleanPlayer();
        }

        private void _mediaElement_EncounteredError(object sender, RoutedEventArgs e)
        {
            MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_ErrorLoadingVideo"]);
            _importedVideo = "";
            _fps = 25;
            lbVideoFile.Content = "";
            tbFPS.Text = "";
            tbFPS.IsReadOnly = true;

            cleanPlayer();
        }


        private void _mediaElement_Opened(object sender, RoutedEventArgs e)
        {
            // A known rate is shown with three decimals, for example 29.97 appears as "29.970",
            // and the field stays read-only.
            if (vlc.FPS != null)
            {
                _fps = (double)vlc.FPS;
                tbFPS.Text = _fps.ToString("F3");
                tbFPS.IsReadOnly = true;

                cleanPlayer();
            }
            else
            {
                tbFPS.Text = "25";
                _fps = 25;
                tbFPS.IsReadOnly = false;

                cleanPlayer();
                MessageBoxControl.Show((string)Application.Current.Resources["Msg_FramerateNotFound"]);
            }

            if (vlc.Length != null)
            {
                videoLength = (TimeSpan)vlc.Length;

                // Same 5 s comparison as in btSelectFile, so the warning appears whichever of
                // track or video is chosen second.
                if (gpxLength.TotalSeconds > 1)
                {
                    double diffTime = Math.Abs(videoLength.TotalSeconds - gpxLength.TotalSeconds);
                    if (diffTime > 5)
                    {
                        MessageBoxControl.Show((string)string.Format((string)Application.Current.Resources["Msg_TimelineHasDifference"], diffTime));
                    }
                }
            }

            // Mirrors the warning in btSelectFile, so it appears no matter whether the untimed
            // track or the video is chosen first.
            if (_importedFile != null && _importedFile.Tracks.Count > 0 && _importedFile.Tracks[0].HasTimeData == false && _importedRLV == null)
            {
                MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_VideoWithoutTimestamps"]);
            }
        }
    }
}
