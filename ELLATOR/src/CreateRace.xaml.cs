/*
 * Modal dialog for entering an online race: the title, description, password, course with an
 * optional start and target distance, reality and pulse settings, headwind, and either a group or
 * a start time. A single instance kept by the model is reused, and both static entry points reset
 * every input, show or hide rows by mode and device, show the control modally and block in a
 * nested DispatcherFrame until Create, Abort or the close button ends the frame. They return true
 * only when Create accepted the input, and the caller then reads the values through the
 * properties. The Create button is enabled only when the title is not blank, a course is chosen
 * and StartValid passes, and this check is repeated in each change handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using GARVATRO.OnlineClient;

namespace GARVATRO
{
    public partial class CreateRace : UserControl
    {
        /// <summary>
        /// Set only by btSelectCourse_Click; while it is null the Create button stays disabled.
        /// </summary>
        private Course _selectedCourse = null;
        /// <summary>
        /// Non-null only while the dialog is blocking in PushFrame, so the button handlers end the
        /// loop only when one is running.
        /// </summary>
        private DispatcherFrame frame = null;
        /// <summary>
        /// Both distances are in kilometres and use -1 for "not set"; the course chooser supplies
        /// them in metres.
        /// </summary>
        private double _startDistance = -1;
        private double _targetDistance = -1;
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;
        /// <summary>
        /// Starts as true and only btCreate_Click sets it to false, so closing, aborting or any
        /// other exit reports a cancel.
        /// </summary>
        private bool _cancel = true;

        #region initialization

        public CreateRace()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(CreateRace_Loaded);
        }

        private void CreateRace_Loaded(object sender, RoutedEventArgs e)
        {
            tbTitle.Focus();
        }

        /// <summary>
        /// The template must supply PART_CloseButton and PART_Caption as a Button and a TextBlock;
        /// otherwise the as-casts give null and the following member access throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            btClose2 = this.GetTemplateChild("PART_CloseButton") as Button;
            btClose2.Click += new RoutedEventHandler(BtClose_Click);

            tbCaption = this.GetTemplateChild("PART_Caption") as TextBlock;
            tbCaption.Text = GARVATROModel.GetResource("Caption_CreateRace");

            bCaptionBorder = this.GetTemplateChild("PART_CaptionBorder") as Border;
        }

        /// <summary>
        /// The template close button ends the dialog the same way as Abort.
        /// </summary>
        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            _cancel = true;
            if (frame != null) frame.Continue = false;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Plain race mode shows the group chooser and hides the schedule, so StartValid is always
        /// true and the start time never blocks Create.
        /// </summary>
        public static bool createRace()
        {
            CreateRace cr = GARVATROModel.Instance.CreateRaceControl;
            cr._selectedCourse = null;
            cr._startDistance = -1;
            cr._targetDistance = -1;
            cr._cancel = true;
            cr.btCreate.IsEnabled = false;
            cr.tbTitle.Text = "";
            cr.tbDesc.Text = "";
            cr.pbPassword.Password = "";

            // The default start is 15 minutes ahead with seconds cut off, for example 10:07:42
            // becomes 10:22:00.
            DateTime start = DateTime.Now.AddMinutes(15);
            start = new DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, 0);
            cr.dpStart.Value = start;

            cr.gridSchedule.Visibility = Visibility.Collapsed;
            cr.lbSchedule.Visibility = Visibility.Collapsed;
            cr.lbCreateGroupRace.Visibility = Visibility.Visible;
            cr.gridGroupRace.Visibility = Visibility.Visible;

            cr.tbCourseName.Text = "";
            // Every device-specific row is hidden first and shown again below only for a matching
            // device, so no row stays visible from an earlier use of the shared instance.
            cr.cbReality.IsChecked = true;
            cr.lbGearset.Visibility = Visibility.Collapsed;
            cr.cbGearset.Visibility = Visibility.Collapsed;
            cr.lbReality.Visibility = Visibility.Collapsed;
            cr.spReality.Visibility = Visibility.Collapsed;
            cr.lbHeadwind.Visibility = Visibility.Collapsed;
            cr.cbUseHeadwind.Visibility = Visibility.Collapsed;
            cr.cbUseHeadwind.IsChecked = false;
            cr.dHeadwindDirection.Value = 0;
            cr.sbHeadwindSpeed.Value = 0;

            // In studio mode, Bike and CrossBike show the reality and headwind rows, only Bike
            // also shows the gearset, and the reality factor comes from the configured studio
            // power factor.
            if (GARVATROModel.Instance.DataModel.StudioModus)
            {
                if (GARVATROModel.Instance.DataModel.StudioDeviceType == GARVATRO.Device.Common.DeviceType.Bike ||
                    GARVATROModel.Instance.DataModel.StudioDeviceType == GARVATRO.Device.Common.DeviceType.CrossBike)
                {
                    cr.lbReality.Visibility = Visibility.Visible;
                    cr.spReality.Visibility = Visibility.Visible;
                    cr.lbHeadwind.Visibility = Visibility.Visible;
                    cr.cbUseHeadwind.Visibility = Visibility.Visible;

                    if (GARVATROModel.Instance.DataModel.StudioDeviceType == GARVATRO.Device.Common.DeviceType.Bike)
                    {
                        cr.lbGearset.Visibility = Visibility.Visible;
                        cr.cbGearset.Visibility = Visibility.Visible;
                    }

                    cr.sbReality.Value = GARVATROModel.Instance.Configuration.StudioPowerFactor;
                }
            }
            else if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentDevice.IsErgometer)
            {
                // This branch runs only outside studio mode with a logged-in user whose current
                // device is an ergometer; a wheel ergometer adds the gearset row, and a cross
                // ergometer takes the user's cross power factor instead of the normal one.
                cr.lbReality.Visibility = Visibility.Visible;
                cr.spReality.Visibility = Visibility.Visible;
                cr.lbHeadwind.Visibility = Visibility.Visible;
                cr.cbUseHeadwind.Visibility = Visibility.Visible;

                if (GARVATROModel.Instance.DataModel.CurrentDevice.IsWheelErgometer)
                {
                    cr.lbGearset.Visibility = Visibility.Visible;
                    cr.cbGearset.Visibility = Visibility.Visible;
                }

                if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometer)
                {
                    cr.sbReality.Value = GARVATROModel.Instance.DataModel.CurrentUser.PowerFactorCross;
                }
                else
                {
                    cr.sbReality.Value = GARVATROModel.Instance.DataModel.CurrentUser.PowerFactor;
                }
            }

            // The first item is the "no group" entry, tagged with a boxed long 0, because GroupID
            // unboxes Tag as long and reads 0 as no group.
            cr.cbGroup.Items.Clear();
            cr.cbGroup.Items.Add(new ComboBoxItem()
            {
                Content = (string)Application.Current.Resources["NoGroup"],
                Tag = (long)0
            });

            // Only groups that are not null and whose creator is the current user are offered;
            // each is tagged with its group ID.
            for (int i = 0; i < GARVATROModel.Instance.DataModel.OnlineClient.getGroupCount(); i++)
            {
                GARVATRO.OnlineClient.UserGroup _ug = GARVATROModel.Instance.DataModel.OnlineClient.getUserGroup(i);

                if (_ug != null && _ug.getCreatorID() == GARVATROModel.Instance.DataModel.OnlineClient.getMyID())
                {
                    cr.cbGroup.Items.Add(new ComboBoxItem()
                    {
                        Content = _ug.getTitle(),
                        Tag = _ug.getGroupID()
                    });
                }
            }
            // Preselects the "no group" entry.
            cr.cbGroup.SelectedIndex = 0;

            // PushFrame blocks here and keeps the UI running until a handler sets frame.Continue
            // to false; the frame is assigned before pushing so those handlers can end it, and it
            // is cleared afterwards.
            GARVATROModel.Instance.showModal(cr, false);
            cr.tbTitle.Focus();
            cr.frame = new DispatcherFrame(true);
            Dispatcher.PushFrame(cr.frame);
            GARVATROModel.Instance.removeModal(cr, false);
            cr.frame = null;

            // True only when btCreate_Click accepted the input.
            return !cr._cancel;
        }

        /// <summary>
        /// Scheduled mode shows the start time and hides the group chooser, so StartValid requires
        /// a start time that has not passed yet.
        /// </summary>
        public static bool createGroupRace()
        {
            CreateRace cr = GARVATROModel.Instance.CreateRaceControl;
            cr._selectedCourse = null;
            cr._startDistance = -1;
            cr._targetDistance = -1;
            cr._cancel = true;
            cr.btCreate.IsEnabled = false;
            cr.tbTitle.Text = "";
            cr.tbDesc.Text = "";
            cr.pbPassword.Password = "";

            // Unlike createRace, the seconds are kept here.
            cr.dpStart.Value = DateTime.Now.AddMinutes(15);

            cr.gridSchedule.Visibility = Visibility.Visible;
            cr.lbSchedule.Visibility = Visibility.Visible;
            cr.lbCreateGroupRace.Visibility = Visibility.Collapsed;
            cr.gridGroupRace.Visibility = Visibility.Collapsed;

            cr.tbCourseName.Text = "";
            cr.cbReality.IsChecked = true;
            cr.lbGearset.Visibility = Visibility.Collapsed;
            cr.cbGearset.Visibility = Visibility.Collapsed;
            cr.lbReality.Visibility = Visibility.Collapsed;
            cr.spReality.Visibility = Visibility.Collapsed;
            cr.lbHeadwind.Visibility = Visibility.Collapsed;
            cr.cbUseHeadwind.Visibility = Visibility.Collapsed;
            cr.cbUseHeadwind.IsChecked = false;
            cr.dHeadwindDirection.Value = 0;
            cr.sbHeadwindSpeed.Value = 0;

            if (GARVATROModel.Instance.DataModel.StudioModus)
            {
                if (GARVATROModel.Instance.DataModel.StudioDeviceType == GARVATRO.Device.Common.DeviceType.Bike ||
                    GARVATROModel.Instance.DataModel.StudioDeviceType == GARVATRO.Device.Common.DeviceType.CrossBike)
                {
                    cr.lbHeadwind.Visibility = Visibility.Visible;
                    cr.cbUseHeadwind.Visibility = Visibility.Visible;

                    cr.lbReality.Visibility = Visibility.Visible;
                    cr.spReality.Visibility = Visibility.Visible;

                    if (GARVATROModel.Instance.DataModel.StudioDeviceType == GARVATRO.Device.Common.DeviceType.Bike)
                    {
                        cr.lbGearset.Visibility = Visibility.Visible;
                        cr.cbGearset.Visibility = Visibility.Visible;
                    }

                    cr.sbReality.Value = GARVATROModel.Instance.Configuration.StudioPowerFactor;
                }
            }
            else if (GARVATROModel.Instance.DataModel.CurrentUser != null && GARVATROModel.Instance.DataModel.CurrentDevice.IsErgometer)
            {
                cr.lbHeadwind.Visibility = Visibility.Visible;
                cr.cbUseHeadwind.Visibility = Visibility.Visible;
                
                cr.lbReality.Visibility = Visibility.Visible;
                cr.spReality.Visibility = Visibility.Visible;

                if (GARVATROModel.Instance.DataModel.CurrentDevice.IsWheelErgometer)
                {
                    cr.lbGearset.Visibility = Visibility.Visible;
                    cr.cbGearset.Visibility = Visibility.Visible;
                }

                if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometer)
                {
                    cr.sbReality.Value = GARVATROModel.Instance.DataModel.CurrentUser.PowerFactorCross;
                }
                else
                {
                    cr.sbReality.Value = GARVATROModel.Instance.DataModel.CurrentUser.PowerFactor;
                }
            }

            // Same blocking modal sequence as in createRace.
            GARVATROModel.Instance.showModal(cr, false);
            cr.tbTitle.Focus();
            cr.frame = new DispatcherFrame(true);
            Dispatcher.PushFrame(cr.frame);
            GARVATROModel.Instance.removeModal(cr, false);
            cr.frame = null;

            return !cr._cancel;
        }

        #endregion

        #region properties

        public string Title
        {
            get { return tbTitle.Text; }
            set { tbTitle.Text = value; }
        }

        public string Description
        {
            get { return tbDesc.Text; }
            set { tbDesc.Text = value; }
        }

        public string Password
        {
            get { return pbPassword.Password; }
            set { pbPassword.Password = value; }
        }

        /// <summary>
        /// An empty picker yields the current time instead of null.
        /// </summary>
        public DateTime StartTime
        {
            get { return dpStart.Value == null ? DateTime.Now : (DateTime)dpStart.Value; }
            set { dpStart.Value = value; }
        }

        public Course SelectedCourse
        {
            get { return _selectedCourse; }
        }

        public double StartDistance
        {
            get { return _startDistance; }
        }

        public double TargetDistance
        {
            get { return _targetDistance; }
        }

        /// <summary>
        /// IsChecked.Value throws if the checkbox is in the indeterminate (null) state.
        /// </summary>
        public bool Reality
        {
            get { return cbReality.IsChecked.Value; }
            set { cbReality.IsChecked = value; }
        }

        public int RealityFactor
        {
            get { return (int)sbReality.Value; }
            set { sbReality.Value = value; }
        }

        /// <summary>
        /// The combo box index is cast straight to OnlineGearSet, so the item order must match the
        /// enum values; with nothing selected the cast gives -1.
        /// </summary>
        public OnlineGearSet Gearset
        {
            get { return (OnlineGearSet)cbGearset.SelectedIndex; }
            set { cbGearset.SelectedIndex = (int)value; }
        }

        public bool TargetPulse
        {
            get { return cbTargetPulse.IsChecked.Value; }
            set { cbTargetPulse.IsChecked = value; }
        }

        public int TargetPulseValue
        {
            get { return (int)sbTargetPulse.Value; }
            set { sbTargetPulse.Value = value; }
        }

        public bool FixTargetPulseValue
        {
            get { return cbFixTargetPulse.IsChecked.Value; }
            set { cbFixTargetPulse.IsChecked = value; }
        }

        #region group race

        /// <summary>
        /// Returns the long Tag of the selected item, where 0 is the "no group" entry, or 0 when
        /// nothing is selected.
        /// </summary>
        public long GroupID
        {
            get
            {
                if (cbGroup.SelectedItem != null && cbGroup.SelectedItem is ComboBoxItem)
                    return (long)(cbGroup.SelectedItem as ComboBoxItem).Tag;
                else return 0;
            }
        }

        #endregion

        #region wind

        public bool UseHeadwind
        {
            get { return cbUseHeadwind.IsChecked.Value; }
        }

        public double HeadwindDirection
        {
            get { return dHeadwindDirection.Value; }
        }

        public double HeadwindSpeed
        {
            get { return sbHeadwindSpeed.Value; }
        }

        #endregion

        #endregion

        #region events

        /// <summary>
        /// The IsLoaded check skips the test while the control is not in the visual tree, for
        /// example during the resets in the static entry points.
        /// </summary>
        private void tbTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded) return;

            if (tbTitle.Text.Trim() != "" && _selectedCourse != null && StartValid())
            {
                btCreate.IsEnabled = true;
            }
            else btCreate.IsEnabled = false;
        }

        /// <summary>
        /// The dialog is taken off the modal stack while the course chooser runs and shown again
        /// afterwards. Given distances are turned from metres into kilometres; if only a target is
        /// given the start becomes 0, and if only a start is given the target becomes the course
        /// length. For example, sdist 2500, tdist -1 and a length of 42000 give a start of 2.5 and
        /// a target of 42.
        /// </summary>
        private void btSelectCourse_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.removeModal(this, false);
            double sdist = -1;
            double tdist = -1;
            CourseHeader _ch = TrainingSelection.selectAnimationCourse(true, out sdist, out tdist);
            GARVATROModel.Instance.showModal(this, false);

            if (_ch != null)
            {
                // Any earlier course and distance range is replaced only when a course was chosen;
                // a cancelled chooser leaves them as they were.
                _selectedCourse = _ch.CourseObj;

                if (sdist > -1)
                    _startDistance = sdist / 1000;
                else _startDistance = -1;

                if (tdist > -1)
                {
                    _targetDistance = tdist / 1000;

                    if (_startDistance < 0) _startDistance = 0;
                }
                else _targetDistance = -1;

                if (_startDistance > -1 && _targetDistance < 0)
                    _targetDistance = _ch.Length / 1000;

                // The length is shown in kilometres with two decimals, for example 42000 becomes
                // "42.00 km".
                tbCourseName.Text = _ch.Name + " (" + (_ch.Length / 1000).ToString("F2") + " km)";

                // After the steps above, start and target are either both set or both -1, so this
                // second line appears exactly when a range was chosen.
                if (_startDistance > -1 && _targetDistance > -1)
                    tbCourseName.Text += "\r\n" + (_startDistance > -1 ? _startDistance.ToString("F2") : "0") + " km - " + (_targetDistance > -1 ? _targetDistance.ToString("F2") : (_ch.Length / 1000).ToString("F2")) + " km" +
                                        "\r\n" + (string)Application.Current.Resources["Info_StartTargetDistance"];

                // An empty title takes the course name; setting Text raises tbTitle_TextChanged.
                if (string.IsNullOrEmpty(tbTitle.Text))
                {
                    tbTitle.Text = _selectedCourse.Name;
                }
            }

            // Checked again even when the chooser was cancelled, because the dialog was re-shown.
            if (tbTitle.Text.Trim() != "" && _selectedCourse != null && StartValid())
            {
                btCreate.IsEnabled = true;
            }
            else btCreate.IsEnabled = false;
        }

        private void sbTargetPulse_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.IsLoaded) return;

            // The slider value is read as a percentage of 200, so 75 is shown as 150.
            lbTargetPulse.Content = Math.Round(sbTargetPulse.Value / 100 * 200).ToString("F0");
        }

        /// <summary>
        /// The input is checked again before accepting, since the scheduled start may have passed
        /// since the last check; if it fails, Create is disabled and the dialog stays open.
        /// </summary>
        private void btCreate_Click(object sender, RoutedEventArgs e)
        {
            if (tbTitle.Text.Trim() != "" && _selectedCourse != null && StartValid())
            {
                btCreate.IsEnabled = true;
            }
            else
            {
                btCreate.IsEnabled = false;
                return;
            }

            _cancel = false;
            if (frame != null) frame.Continue = false;
        }

        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            _cancel = true;
            if (frame != null) frame.Continue = false;
        }

        /// <summary>
        /// When the schedule grid is hidden (plain race mode) any start passes; otherwise the
        /// picker must hold a DateTime that is not earlier than now.
        /// </summary>
        private bool StartValid()
        {
            if (gridSchedule.Visibility == Visibility.Visible)
            {
                if (dpStart.Value == null) return false;

                if (dpStart.Value is DateTime)
                {
                    if ((DateTime)dpStart.Value < DateTime.Now)
                        return false;
                    return true;
                }
                return false;
            }
            else return true;
        }

        /// <summary>
        /// A new start time can make the schedule valid or invalid, so Create's enabled state is
        /// checked again.
        /// </summary>
        private void dpStart_ValueChanged(object sender, EventArgs e)
        {
            if (!this.IsLoaded) return;

            if (tbTitle.Text.Trim() != "" && _selectedCourse != null && StartValid())
            {
                btCreate.IsEnabled = true;
            }
            else btCreate.IsEnabled = false;
        }

        #endregion
    }
}
