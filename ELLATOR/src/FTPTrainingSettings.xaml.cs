/*
 * A modal settings panel that builds an FTP-based training course from a base course.
 * GetFTPTrainingCourse fills in the base course and the user's FTP for the current device type,
 * shows the shared control instance as a modal, and blocks in a nested dispatcher frame until the
 * OK or close handler ends that frame. Changes to FTP, Difficulty or Repeatation call
 * UpdateCourse, which recomputes the zone bounds from FTP, shows or hides the length selector, and
 * regenerates the course into the graph. The method returns the last generated course, or null
 * when the panel was closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using GARVATRO.CourseManager;
using System.Windows.Threading;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for FTPTrainingSettings.xaml
    /// </summary>
    public partial class FTPTrainingSettings : UserControl
    {
        #region dependency properties

        /// <summary>
        /// Default 25; every change re-runs UpdateCourse, so the zones and the generated course
        /// follow the FTP value.
        /// </summary>
        public static readonly DependencyProperty FTPProperty = DependencyProperty.Register("FTP", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25, (o, e) => { (o as FTPTrainingSettings).UpdateCourse(); }));

        public int FTP
        {
            get { return (int)GetValue(FTPProperty); }
            set { SetValue(FTPProperty, value); }
        }

        /// <summary>
        /// Default 0; a change regenerates the course through UpdateCourse, like FTP.
        /// </summary>
        public static readonly DependencyProperty DifficultyProperty = DependencyProperty.Register("Difficulty", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(0, (o, e) => { (o as FTPTrainingSettings).UpdateCourse(); }));

        public int Difficulty
        {
            get { return (int)GetValue(DifficultyProperty); }
            set { SetValue(DifficultyProperty, value); }
        }

        /// <summary>
        /// Default 0; a change regenerates the course through UpdateCourse, like FTP and
        /// Difficulty.
        /// </summary>
        public static readonly DependencyProperty RepeatationProperty = DependencyProperty.Register("Repeatation", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(0, (o, e) => { (o as FTPTrainingSettings).UpdateCourse(); }));

        public int Repeatation
        {
            get { return (int)GetValue(RepeatationProperty); }
            set { SetValue(RepeatationProperty, value); }
        }

        /// <summary>
        /// This and the zone properties below only hold values that UpdateCourse writes. They have
        /// no change callback, so setting them never regenerates the course. They keep the default
        /// 25 until the first update.
        /// </summary>
        public static readonly DependencyProperty ActiveRecoveryProperty = DependencyProperty.Register("ActiveRecovery", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int ActiveRecovery
        {
            get { return (int)GetValue(ActiveRecoveryProperty); }
            set { SetValue(ActiveRecoveryProperty, value); }
        }

        public static readonly DependencyProperty EnduranceMinProperty = DependencyProperty.Register("EnduranceMin", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int EnduranceMin
        {
            get { return (int)GetValue(EnduranceMinProperty); }
            set { SetValue(EnduranceMinProperty, value); }
        }

        public static readonly DependencyProperty EnduranceMaxProperty = DependencyProperty.Register("EnduranceMax", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int EnduranceMax
        {
            get { return (int)GetValue(EnduranceMaxProperty); }
            set { SetValue(EnduranceMaxProperty, value); }
        }

        public static readonly DependencyProperty TempoMinProperty = DependencyProperty.Register("TempoMin", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int TempoMin
        {
            get { return (int)GetValue(TempoMinProperty); }
            set { SetValue(TempoMinProperty, value); }
        }

        public static readonly DependencyProperty TempoMaxProperty = DependencyProperty.Register("TempoMax", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int TempoMax
        {
            get { return (int)GetValue(TempoMaxProperty); }
            set { SetValue(TempoMaxProperty, value); }
        }

        public static readonly DependencyProperty LactateThresholdMinProperty = DependencyProperty.Register("LactateThresholdMin", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int LactateThresholdMin
        {
            get { return (int)GetValue(LactateThresholdMinProperty); }
            set { SetValue(LactateThresholdMinProperty, value); }
        }

        public static readonly DependencyProperty LactateThresholdMaxProperty = DependencyProperty.Register("LactateThresholdMax", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int LactateThresholdMax
        {
            get { return (int)GetValue(LactateThresholdMaxProperty); }
            set { SetValue(LactateThresholdMaxProperty, value); }
        }

        public static readonly DependencyProperty VO2MaxMinProperty = DependencyProperty.Register("VO2MaxMin", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int VO2MaxMin
        {
            get { return (int)GetValue(VO2MaxMinProperty); }
            set { SetValue(VO2MaxMinProperty, value); }
        }

        public static readonly DependencyProperty VO2MaxMaxProperty = DependencyProperty.Register("VO2MaxMax", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int VO2MaxMax
        {
            get { return (int)GetValue(VO2MaxMaxProperty); }
            set { SetValue(VO2MaxMaxProperty, value); }
        }

        public static readonly DependencyProperty AnaerobicCapacityMinProperty = DependencyProperty.Register("AnaerobicCapacityMin", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int AnaerobicCapacityMin
        {
            get { return (int)GetValue(AnaerobicCapacityMinProperty); }
            set { SetValue(AnaerobicCapacityMinProperty, value); }
        }

        public static readonly DependencyProperty AnaerobicCapacityMaxProperty = DependencyProperty.Register("AnaerobicCapacityMax", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int AnaerobicCapacityMax
        {
            get { return (int)GetValue(AnaerobicCapacityMaxProperty); }
            set { SetValue(AnaerobicCapacityMaxProperty, value); }
        }


        /// <summary>
        /// A single value with the same 1.5 factor as AnaerobicCapacityMax.
        /// </summary>
        public static readonly DependencyProperty NeuromuscularPowerProperty = DependencyProperty.Register("NeuromuscularPower", typeof(int), typeof(FTPTrainingSettings),
            new PropertyMetadata(25));

        public int NeuromuscularPower
        {
            get { return (int)GetValue(NeuromuscularPowerProperty); }
            set { SetValue(NeuromuscularPowerProperty, value); }
        }
        #endregion

        /// <summary>
        /// Set only while GetFTPTrainingCourse waits in PushFrame. Both button handlers set
        /// Continue to false on it to end the wait.
        /// </summary>
        private DispatcherFrame frame;
        /// <summary>
        /// Set true by the close button and false by OK. It is read after the frame ends to choose
        /// between resultCourse and null.
        /// </summary>
        private bool cancel = false;

        private Button btClose;
        
        private TextBlock tbCaption;        
        private Border bCaptionBorder;

        /// <summary>
        /// baseCourse is the input given to GetFTPTrainingCourse, and resultCourse is the latest
        /// FTPGenerator output. Both live on the shared instance and persist between calls.
        /// </summary>
        private Course baseCourse;
        private Course resultCourse;

        public FTPTrainingSettings()
        {
            InitializeComponent();
            // UpdateCourse does nothing before IsLoaded is true. Values set before the control is
            // shown therefore take effect here. Loaded can fire again each time the control
            // re-enters the visual tree.
            Loaded += FTPTrainingSettings_Loaded;
        }

        private void FTPTrainingSettings_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateCourse();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The control template must supply parts with these names. A missing part makes the
            // cast yield null, and the following member access throws.
            btClose = (Button)GetTemplateChild("PART_CloseButton");
            btClose.Click += BtClose_Click;            
            
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            // The caption text is looked up by resource key rather than set in the template.
            tbCaption.Text = GARVATROModel.GetResource("Caption_FTPTrainingSettings");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (frame != null) frame.Continue = false;
        }

        /// <summary>
        /// Uses the one control instance held by the model, so fields from a previous call carry
        /// over. If the device is none of the three types, FTP keeps its previous value. Difficulty
        /// and Repeatation are reset to 0 on every call. Each of these assignments triggers
        /// UpdateCourse, which only acts if the control is already loaded.
        /// </summary>
        public static Course GetFTPTrainingCourse(Course baseCourse)
        {
            var cnt = GARVATROModel.Instance.FTPTrainingSettingsControl;
            cnt.baseCourse = baseCourse;
            
            if (GARVATROModel.Instance.DataModel.CurrentDevice.IsWheelErgometer)
            {
                cnt.FTP = GARVATROModel.Instance.DataModel.CurrentUser.FunctionalThresholdPowerErgo;
            }
            else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometer)
            {
                cnt.FTP = GARVATROModel.Instance.DataModel.CurrentUser.FunctionalThresholdPowerCross;
            }
            else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
            {
                cnt.FTP = GARVATROModel.Instance.DataModel.CurrentUser.FunctionalThresholdPowerRower;
            }                        

            cnt.Difficulty = 0;
            cnt.Repeatation = 0;
            GARVATROModel.Instance.showModal(cnt, false);
            // The frame field is assigned before PushFrame so the button handlers can end it.
            // PushFrame blocks here while still pumping UI messages, and returns once Continue is
            // set to false. Clearing the field afterwards stops a later click from touching a
            // finished frame.
            cnt.frame = new DispatcherFrame(true);
            Dispatcher.PushFrame(cnt.frame);
            cnt.frame = null;
            GARVATROModel.Instance.removeModal(cnt, false);
            // OK returns the course generated for the last settings. Close returns null, even if a
            // course was generated.
            return cnt.cancel == false ? cnt.resultCourse : null;
        }

        #region event handling

        /// <summary>
        /// Clears cancel before ending the frame, so GetFTPTrainingCourse returns resultCourse.
        /// </summary>
        private void btOk_Click(object sender, RoutedEventArgs e)
        {
            cancel = false;
            if (frame != null) frame.Continue = false;
        }

        #endregion

        #region private methods

        private void UpdateCourse()
        {
            // Without this guard, property callbacks fired during setup would touch controls and
            // generate courses before the panel is shown. A null baseCourse also skips all work.
            if (!IsLoaded) return;
            if (baseCourse != null)
            {
                // Each zone bound is FTP times a fixed factor, rounded with Math.Round, which by
                // default rounds midpoints to even. For FTP 200 the bounds are: ActiveRecovery
                // 110; Endurance 112–150; Tempo 152–180; LactateThreshold 182–210; VO2Max 212–240;
                // AnaerobicCapacity 242–300; NeuromuscularPower 300.
                double ftp = FTP;

                ActiveRecovery = (int)Math.Round(ftp * 0.55);
                EnduranceMin = (int)Math.Round(ftp * 0.56);
                EnduranceMax = (int)Math.Round(ftp * 0.75);
                TempoMin = (int)Math.Round(ftp * 0.76);
                TempoMax = (int)Math.Round(ftp * 0.9);
                LactateThresholdMin = (int)Math.Round(ftp * 0.91);
                LactateThresholdMax = (int)Math.Round(ftp * 1.05);
                VO2MaxMin = (int)Math.Round(ftp * 1.06);
                VO2MaxMax = (int)Math.Round(ftp * 1.2);
                AnaerobicCapacityMin = (int)Math.Round(ftp * 1.21);
                AnaerobicCapacityMax = (int)Math.Round(ftp * 1.5);
                NeuromuscularPower = (int)Math.Round(ftp * 1.5); 

                // The length label and combo box are shown for Classic and collapsed for Dynamic.
                // Any other training type leaves their visibility as it was.
                if ((Course.ErgoFitnessFTPTrainingType)baseCourse.FTPTrainingType == Course.ErgoFitnessFTPTrainingType.Classic)
                {
                    lbLength.Visibility = Visibility.Visible;
                    cbLength.Visibility = Visibility.Visible;
                }
                else if ((Course.ErgoFitnessFTPTrainingType)baseCourse.FTPTrainingType == Course.ErgoFitnessFTPTrainingType.Dynamic)
                {
                    lbLength.Visibility = Visibility.Collapsed;
                    cbLength.Visibility = Visibility.Collapsed;
                }

                // A new generator is built on each update from the current FTP, Difficulty and
                // Repeatation. Its result is stored as the return value and also shown in the
                // course graph.
                FTPGenerator ftpGenerator = new FTPGenerator(baseCourse, FTP, Difficulty, Repeatation);
                resultCourse = ftpGenerator.Generate();
                courseGraph.Course = resultCourse;
            }
        }
        #endregion
    }
}
