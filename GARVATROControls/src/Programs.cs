/*
 * Shows and edits the training programs stored in a user profile, which comes from a card, a stick
 * or a second-generation stick depending on ControlsModel.Instance.DataSourceType. initForm picks
 * the profile and sets which device-type and default-program selectors apply. loadPrograms then
 * shows one edit button and length label for each program slot that the profile reports as valid
 * for the chosen device type. An edit button turns the program's stages into a Course and hands it
 * over through CourseToEdit and EditProgramCommand. returnFromEdit later copies a changed course
 * back into the program and saves it, reusing the maxPulse worked out when the edit began, so it
 * relies on an edit started through btEdit1_Click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

using ZendaNix.ErgoStick;

using GARVATRO.CourseManager;
using GARVATRO.Database;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{
    public partial class Programs : UserControl
    {
        /// <summary>
        /// Profile currently shown; initForm sets it, and btApply_Click, btEdit1_Click and
        /// loadPrograms do nothing with it while it is null.
        /// </summary>
        private UserProfile profile;
        /// <summary>
        /// Set only in onLoaded; until then loadPrograms returns at once, so calls from the
        /// constructor, initForm or a device-type change before loading have no effect and the
        /// first real fill happens in onLoaded.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Maximum pulse used to convert between stage levels, as percentages, and pulse values;
        /// set in btEdit1_Click and read again in returnFromEdit.
        /// </summary>
        private int maxPulse;

        public Programs()
        {
            InitializeComponent();
            // Merging the application resources lets the direct Resources["ProgramLengthFormat"]
            // lookup in loadPrograms find keys defined at application level.
            Resources.MergedDictionaries.Add(Application.Current.Resources);
            // Selecting the first device type up front gives getDevType a SelectedItem to read;
            // the SelectionChanged this raises reaches loadPrograms while isLoaded is still false,
            // so nothing is drawn yet.
            cbDevType.SelectedIndex = 0;

            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.VerticalAlignment = VerticalAlignment.Center;

            Loaded += new RoutedEventHandler(onLoaded);
        }
        /// <summary>
        /// Marks the control loaded and fills the program rows that earlier calls skipped. It then
        /// focuses the first edit button on a second-generation stick, where the default-program
        /// selector is hidden, and the default-program selector otherwise.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            isLoaded = true;
            loadPrograms();

            if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
            {
                btEdit1.Focus();
            }
            else
            { 
                cbDefaultProgram.Focus();
            }
        }

        /// <summary>
        /// Repeats the focus choice of onLoaded without reloading anything.
        /// </summary>
        public void ShowControl()
        {
            if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
            {
                btEdit1.Focus();
            }
            else
            {
                cbDefaultProgram.Focus();
            }
        }

        /// <summary>
        /// Same focus rule as ShowControl.
        /// </summary>
        public void FocusControl()
        {
            if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
            {
                btEdit1.Focus();
            }
            else
            {
                cbDefaultProgram.Focus();
            }
        }

        /// <summary>
        /// Leaves through the model's back command and always reports success.
        /// </summary>
        public bool CloseControl()
        {
            ControlsModel.Instance.BackCommand.Execute(null);
            return true;
        }

        /// <summary>
        /// Only the card source shows the device-type selector; for either stick source getDevType
        /// returns Unknown. The profile field is not cleared first, so a profile from an earlier
        /// call is kept when the current source yields none.
        /// </summary>
        public void initForm()
        {
            if (ControlsModel.Instance.DataSourceType == DataSourceType.dstCard)
            {
                if (ControlsModel.Instance.CurrentCardData != null)
                    profile = ControlsModel.Instance.CurrentCardData.ProfileData;

                lbDevType.Visibility = Visibility.Visible;
                cbDevType.Visibility = Visibility.Visible;

                // Without a card profile this returns before the default-program selector and the
                // program rows are touched.
                if (profile == null)
                    return;

                // With no programs at all, every device type is made visible first; the
                // getDeviceTypes checks below then set each item again.
                if (profile.Programs.Count == 0)
                {
                    cbiWheelErgo.Visibility = Visibility.Visible;
                    cbiCrossErgo.Visibility = Visibility.Visible;
                    cbiSyncV3.Visibility = Visibility.Visible;
                    cbiSyncV3.Visibility = Visibility.Visible;
                }

                // Each device-type item is shown only if getDeviceTypes lists its type.
                List<ProgramDeviceType> dt = profile.getDeviceTypes();

                if (dt.Contains(ProgramDeviceType.WheelErgo))
                {
                    cbiWheelErgo.Visibility = Visibility.Visible;
                }
                else
                {
                    cbiWheelErgo.Visibility = Visibility.Collapsed;
                }

                if (dt.Contains(ProgramDeviceType.CrossErgo))
                {
                    cbiCrossErgo.Visibility = Visibility.Visible;
                }
                else
                {
                    cbiCrossErgo.Visibility = Visibility.Collapsed;
                }

                if (dt.Contains(ProgramDeviceType.SyncV3))
                {
                    cbiSyncV3.Visibility = Visibility.Visible;
                }
                else
                {
                    cbiSyncV3.Visibility = Visibility.Collapsed;
                }

                // Selects the first visible device type; a changed selection raises
                // cbDevType_SelectionChanged, which reloads the rows for that type. If no item is
                // visible, the previous selection stays.
                for (int i = 0; i < cbDevType.Items.Count; i++)
                {
                    if ((cbDevType.Items[i] as ComboBoxItem).Visibility == Visibility.Visible)
                    {
                        cbDevType.SelectedIndex = i;
                        break;
                    }
                }

            }
            else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStick)
            {
                if (ControlsModel.Instance.CurrentStickData != null)
                    profile = ControlsModel.Instance.CurrentStickData.getUserProfile();

                lbDevType.Visibility = Visibility.Collapsed;
                cbDevType.Visibility = Visibility.Collapsed;
            }
            else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
            {
                if (ControlsModel.Instance.CurrentStickData != null)
                    profile = ControlsModel.Instance.CurrentStickData.getUserProfileV2();

                lbDevType.Visibility = Visibility.Collapsed;
                cbDevType.Visibility = Visibility.Collapsed;
            }

            if (profile != null)
            {
                // For the second-generation stick the default-program selector and label are
                // hidden, and btApply_Click leaves DefaultProgram unchanged.
                if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
                {
                    cbDefaultProgram.Visibility = Visibility.Collapsed;
                    lbDefaultProgram.Visibility = Visibility.Collapsed;
                }
                else
                {
                    cbDefaultProgram.Visibility = Visibility.Visible;
                    lbDefaultProgram.Visibility = Visibility.Visible;

                    // Selects the item whose Tag, read as an integer, equals
                    // profile.DefaultProgram; with no match the selection is left as it was.
                    for (int i = 0; i < cbDefaultProgram.Items.Count; i++)
                    {
                        if (Convert.ToInt32((cbDefaultProgram.Items[i] as ComboBoxItem).Tag) == profile.DefaultProgram)
                        {
                            cbDefaultProgram.SelectedIndex = i;
                            break;
                        }
                    }
                }

                // Has no effect before Loaded; see isLoaded.
                loadPrograms();
            }
        }

        /// <summary>
        /// Reads the device type from the selected item's Tag while the selector is visible (card
        /// source); when it is hidden, Unknown is passed on to getProgram.
        /// </summary>
        private ProgramDeviceType getDevType()
        {
            if (cbDevType.Visibility == System.Windows.Visibility.Visible)
            {
                return (ProgramDeviceType)Convert.ToInt32((cbDevType.SelectedItem as ComboBoxItem).Tag);
            }
            else
            {
                return ProgramDeviceType.Unknown;
            }
        }
        /// <summary>
        /// Shows or hides the button and label for each slot: 128 to 133 are the fitness rows and
        /// 160 to 162 the HRC rows, each looked up with the current device type. A valid slot's
        /// label formats the program's ScaledStages with ProgramLengthFormat, and an invalid slot
        /// hides both controls.
        /// </summary>
        private void loadPrograms()
        {
            if (!isLoaded)
                return;

            ProgramDeviceType devType = getDevType();

            if (profile != null)
            {
                string progname = (string)Resources["ProgramLengthFormat"];
                // Fixed value, 2 * 60 = 120, shown instead of ScaledStages when getProgram returns
                // a program whose ID differs from the slot asked for.
                string strLength = string.Format(progname, (2 * 60));
                bool progValid = false;
                // progValid is set by slots 128 to 132 and shows the lbFitness heading;
                // hrProgValid is set by 160 to 162 and shows lbHRC.
                bool hrProgValid = false;

                Program prog = profile.getProgram(128, devType);
                if (prog.Valid)
                {
                    btEdit1.Visibility = Visibility.Visible;
                    lbEdit1.Visibility = Visibility.Visible;
                    progValid = true;
                    if (prog.ID == 128)
                    {
                        lbEdit1.Content = string.Format(progname, prog.ScaledStages);
                    }
                    else
                    {
                        lbEdit1.Content = strLength;
                    }
                }
                else
                {
                    btEdit1.Visibility = Visibility.Collapsed;
                    lbEdit1.Visibility = Visibility.Collapsed;
                }

                prog = profile.getProgram(129, devType);
                if (prog.Valid)
                {
                    btEdit2.Visibility = Visibility.Visible;
                    lbEdit2.Visibility = Visibility.Visible;
                    progValid = true;
                    if (prog.ID == 129)
                    {
                        lbEdit2.Content = string.Format(progname, prog.ScaledStages);
                    }
                    else
                    {
                        lbEdit2.Content = strLength;
                    }
                }
                else
                {
                    btEdit2.Visibility = Visibility.Collapsed;
                    lbEdit2.Visibility = Visibility.Collapsed;
                }

                prog = profile.getProgram(130, devType);
                if (prog.Valid)
                {
                    btEdit3.Visibility = Visibility.Visible;
                    lbEdit3.Visibility = Visibility.Visible;
                    progValid = true;
                    if (prog.ID == 130)
                    {
                        lbEdit3.Content = string.Format(progname, prog.ScaledStages);
                    }
                    else
                    {
                        lbEdit3.Content = strLength;
                    }
                }
                else
                {
                    btEdit3.Visibility = Visibility.Collapsed;
                    lbEdit3.Visibility = Visibility.Collapsed;
                }

                prog = profile.getProgram(131, devType);
                if (prog.Valid)
                {
                    btEdit4.Visibility = Visibility.Visible;
                    lbEdit4.Visibility = Visibility.Visible;
                    progValid = true;
                    if (prog.ID == 131)
                    {
                        lbEdit4.Content = string.Format(progname, prog.ScaledStages);
                    }
                    else
                    {
                        lbEdit4.Content = strLength;
                    }
                }
                else
                {
                    btEdit4.Visibility = Visibility.Collapsed;
                    lbEdit4.Visibility = Visibility.Collapsed;
                }

                prog = profile.getProgram(132, devType);
                if (prog.Valid)
                {
                    btEdit5.Visibility = Visibility.Visible;
                    lbEdit5.Visibility = Visibility.Visible;
                    progValid = true;
                    if (prog.ID == 132)
                    {
                        lbEdit5.Content = string.Format(progname, prog.ScaledStages);
                    }
                    else
                    {
                        lbEdit5.Content = strLength;
                    }
                }
                else
                {
                    btEdit5.Visibility = Visibility.Collapsed;
                    lbEdit5.Visibility = Visibility.Collapsed;
                }

                prog = profile.getProgram(133, devType);
                // Slot 133 toggles its own lbFitnessManual heading and does not set progValid, so
                // lbFitness stays hidden when only this slot is valid.
                if (prog.Valid)
                {
                    btEdit6.Visibility = Visibility.Visible;
                    lbEdit6.Visibility = Visibility.Visible;
                    lbFitnessManual.Visibility = Visibility.Visible;

                    if (prog.ID == 133)
                    {
                        lbEdit6.Content = string.Format(progname, prog.ScaledStages);
                    }
                    else
                    {
                        lbEdit6.Content = strLength;
                    }
                }
                else
                {
                    btEdit6.Visibility = Visibility.Collapsed;
                    lbEdit6.Visibility = Visibility.Collapsed;
                    lbFitnessManual.Visibility = Visibility.Collapsed;
                }

                prog = profile.getProgram(160, devType);
                if (prog.Valid)
                {
                    lbEditHRC1.Visibility = Visibility.Visible;
                    btEditHRC1.Visibility = Visibility.Visible;
                    hrProgValid = true;
                    if (prog.ID == 160)
                    {
                        lbEditHRC1.Content = string.Format(progname, prog.ScaledStages);
                    }
                    else
                    {
                        lbEditHRC1.Content = strLength;
                    }
                }
                else
                {
                    lbEditHRC1.Visibility = Visibility.Collapsed;
                    btEditHRC1.Visibility = Visibility.Collapsed;
                }


                prog = profile.getProgram(161, devType);
                if (prog.Valid)
                {
                    lbEditHRC2.Visibility = Visibility.Visible;
                    btEditHRC2.Visibility = Visibility.Visible;
                    hrProgValid = true;
                    if (prog.ID == 161)
                    {
                        lbEditHRC2.Content = string.Format(progname, prog.ScaledStages);
                    }
                    else
                    {
                        lbEditHRC2.Content = strLength;
                    }
                }
                else
                {
                    lbEditHRC2.Visibility = Visibility.Collapsed;
                    btEditHRC2.Visibility = Visibility.Collapsed;
                }

                prog = profile.getProgram(162, devType);
                if (prog.Valid)
                {
                    lbEditHRC3.Visibility = Visibility.Visible;
                    btEditHRC3.Visibility = Visibility.Visible;
                    hrProgValid = true;
                    if (prog.ID == 162)
                    {
                        lbEditHRC3.Content = string.Format(progname, prog.ScaledStages);
                    }
                    else
                    {
                        lbEditHRC3.Content = strLength;
                    }
                }
                else
                {
                    lbEditHRC3.Visibility = Visibility.Collapsed;
                    btEditHRC3.Visibility = Visibility.Collapsed;
                }

                lbFitness.Visibility = progValid ? Visibility.Visible : Visibility.Collapsed;
                lbHRC.Visibility = hrProgValid ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Stores the chosen default program (except on the second-generation stick), writes the
        /// profile to file only for database or local sources, then closes. An exception is traced
        /// and skips CloseControl, so the control stays open.
        /// </summary>
        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (profile != null)
                {
                    if (ControlsModel.Instance.DataSourceType != DataSourceType.dstStickV2)
                    {
                        profile.DefaultProgram = Convert.ToInt32((cbDefaultProgram.SelectedItem as ComboBoxItem).Tag);
                    }

                    if (profile.DataSource == DataSourceEnum.dsDatabase || profile.DataSource == DataSourceEnum.dsLocal)
                    {
                        profile.saveToFile();
                    }
                }
                CloseControl();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Programs::btApply_Click: " + ex.Message);
            }
        }

        /// <summary>
        /// Makes the control visible again and redraws the rows from the profile.
        /// </summary>
        private void onCloseEdit(object sender, EventArgs e)
        {
            Visibility = System.Windows.Visibility.Visible;
            loadPrograms();
        }

        /// <summary>
        /// A changed CourseToEdit is written back into the profile's program with the same ID for
        /// the current device type. CourseToEdit is cleared whether or not anything changed, and
        /// profile must already be set.
        /// </summary>
        public void returnFromEdit()
        {
            if (ControlsModel.Instance.CourseToEdit != null)
            {
                Course course = ControlsModel.Instance.CourseToEdit;
                if (course.IsChanged)
                {
                    ProgramDeviceType devType = getDevType();
                    Program prog = profile.getProgram((int)course.ID, devType);
                    prog.WarmUpStages = course.WarmUpStages;
                    prog.CoolDownStages = course.CoolDownStages;

                    prog.Stages.Clear();
                    prog.ScaledStages = course.ScaledStages;
                    // Takes at most TotalStages points from track 0, and never more than that
                    // track holds.
                    for (int i = 0; i < course.TotalStages && i < course.getNumberOfPoints(0); i++)
                    {
                        Stage stage = new Stage();
                        CoursePoint point = course.getPoint(0, i);
                        if (prog.IsHRC)
                        {
                            // HRC stages store pulse as a percentage of maxPulse: pulse 136 with
                            // maxPulse 170 gives round(80.0) = 80.
                            stage.Level = (int)Math.Round((point.Pulse / (double)maxPulse) * 100);
                        }
                        else
                        {
                            // The second-generation stick stores watts directly as the level.
                            // Other sources store watts divided by 5 with integer division, so 153
                            // W becomes 30.
                            if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
                            {
                                stage.Level = (int)point.Watt;
                            }
                            else
                            {
                                stage.Level = (int)point.Watt / 5;
                            }

                            // SyncV3 stores elevation as inclination plus 11, so inclination 4
                            // gives 15; btEdit1_Click subtracts 11 again.
                            if (prog.DeviceType == ProgramDeviceType.SyncV3)
                                stage.Elevation = (int)point.Inclination + 11;
                        }

                        prog.Stages.Add(stage);
                    }

                    profile.setProgram(prog);
                    // Saved to file only for database or local sources, as in btApply_Click, then
                    // the rows are redrawn.
                    if (profile.DataSource == DataSourceEnum.dsDatabase || profile.DataSource == DataSourceEnum.dsLocal)
                    {
                        profile.saveToFile();
                    }
                    loadPrograms();
                }

                ControlsModel.Instance.CourseToEdit = null;
            }
        }

        /// <summary>
        /// Shared click handler for the edit buttons, whose Tag carries the program ID. It turns
        /// the program into a Course with one 60-second point per stage, publishes it in
        /// CourseToEdit, then starts the editor through EditProgramCommand.
        /// </summary>
        private void btEdit1_Click(object sender, RoutedEventArgs e)
        {
            if (profile == null)
                return;

            int progId = Convert.ToInt32((sender as Button).Tag);
            ProgramDeviceType devType = getDevType();
            Program prog = profile.getProgram(progId, devType);

            Course course = new Course();
            course.IsDeviceCourse = true;
            course.ID = progId;
            course.WarmUpStages = prog.WarmUpStages;
            course.CoolDownStages = prog.CoolDownStages;
            if (prog.IsHRC)
            {
                course.CourseType = CourseTypes.PulsePreset;
            }
            else
            {
                course.CourseType = CourseTypes.Program;
            }

            // Default maximum pulse when the profile gives neither MaxPulse nor a birth date.
            maxPulse = 170;
            UserProfile uProfile = null;
            if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStick)
            {
                if (ControlsModel.Instance.CurrentStickData != null)
                    uProfile = ControlsModel.Instance.CurrentStickData.getUserProfile();
            }
            else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstCard)
            {
                if (ControlsModel.Instance.CurrentCardData != null)
                    uProfile = ControlsModel.Instance.CurrentCardData.ProfileData;
            }
            else if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
            {
                if (ControlsModel.Instance.CurrentStickData != null)
                    uProfile = ControlsModel.Instance.CurrentStickData.getUserProfileV2();
            }

            // If the current source yields no profile, the one shown in this control is used.
            if (uProfile == null)
                uProfile = profile;

            if (uProfile != null)
            {
                if (uProfile.MaxPulse > 0)
                {
                    maxPulse = uProfile.MaxPulse;
                }
                else if (uProfile.Birthdate != null)
                {
                    // If this year's birthday is still ahead, the year difference is one too high
                    // and is reduced: a difference of 40 with the birthday ahead gives age 39 and
                    // maxPulse 220 - 39 = 181.
                    int age = DateTime.Now.Year - ((DateTime)uProfile.Birthdate).Year;
                    DateTime bd = ((DateTime)uProfile.Birthdate).Date.AddYears(age);
                    if ((DateTime.Now - bd).TotalDays < 0)
                        age--;

                    maxPulse = 220 - age;
                }
            }

            course.TotalStages = prog.TotalStages;
            course.ScaledStages = prog.ScaledStages;
            for (int i = 0; i < prog.Stages.Count; i++)
            {
                CoursePoint point = new CoursePoint();
                point.StepLength = 60;

                // Local profiles keep watts directly in Level; others keep a fifth of the watts,
                // so level 20 becomes 100 W. returnFromEdit chooses its reverse conversion by
                // DataSourceType rather than by DataSource.
                if (uProfile.DataSource == DataSourceEnum.dsLocal)
                {
                    point.Watt = (Int16)prog.Stages[i].Level;
                }
                else
                {
                    point.Watt = (Int16)(prog.Stages[i].Level * 5);
                }
                // Pulse is filled for every stage as Level percent of maxPulse: level 80 with
                // maxPulse 170 gives 136.
                point.Pulse = (Int16)Math.Round(maxPulse * (prog.Stages[i].Level / 100.0));
                if (prog.DeviceType == ProgramDeviceType.SyncV3)
                    point.Inclination = prog.Stages[i].Elevation - 11;

                course.addPoint(point);
            }

            // CourseToEdit is set before EditProgramCommand runs; returnFromEdit later reads and
            // clears it.
            ControlsModel.Instance.CourseToEdit = course;
            ControlsModel.Instance.EditProgramCommand.Execute(null);
        }

        private void cbDevType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reloads the rows for the newly selected device type.
            loadPrograms();
        }

    }
}
