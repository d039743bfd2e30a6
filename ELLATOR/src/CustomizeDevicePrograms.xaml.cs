/*
 * Code-behind for a view where the user picks a device, reads its stored courses, edits or marks
 * them, loads or saves them as files and writes them back to the device. Every button delegates to
 * a CustomizeViewModel and reports through the shared waiting control on the GARVATROModel
 * singleton. initForm has to run first: it selects a device, wires the model's callbacks and
 * subscribes to DeviceFactory progress, which btClose_Click removes again. Device reads switch the
 * waiting bar to determinate, and loadFromDeviceEnded switches it back and rebuilds the course
 * tree.
 */
using GARVATRO.CourseManager;
using GARVATRO.Device;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for CustomizeDevicePrograms.xaml
    /// </summary>
    public partial class CustomizeDevicePrograms : UserControl
    {
        /// <summary>
        /// Created before InitializeComponent so that Model already returns an instance while the
        /// XAML is being loaded.
        /// </summary>
        private CustomizeViewModel _model;
        public CustomizeDevicePrograms()
        {
            _model = new CustomizeViewModel();
            InitializeComponent();
        }

        public CustomizeViewModel Model {
            get {
                return _model;
            }
        }

        /// <summary>
        /// Forwards DeviceFactory progress values into the shared waiting bar while the
        /// subscription made in initForm is active.
        /// </summary>
        private void onProgress(int p)
        {
            GARVATROModel.Instance.WaitingControl.setProgress(p);
        }

        private void waitingChanged(object sender, EventArgs e)
        {
            GARVATROModel.Instance.WaitingControl.setMessage(Model.WaitingMessage);
        }

        /// <summary>
        /// Finishes a device read by hiding the overlay and restoring the indeterminate mode that
        /// btReadDevice_Click turned off, then rebuilding the tree from the loaded data.
        /// </summary>
        void loadFromDeviceEnded(object sender, EventArgs e)
        {
            GARVATROModel.Instance.WaitingControl.hideWaiting();
            GARVATROModel.Instance.WaitingControl.SetIsIndeterminate(true);
            Model.updateBaseNode();
        }

        public void initForm()
        {
            Model.updateDeviceList();

            // With an empty device list, SelectedDevice is left as it was.
            if (Model.DeviceList.Count > 0)
            {
                Model.SelectedDevice = Model.DeviceList[0];
            }

            Model.WaitingMessageChanged = waitingChanged;
            Model.LoadFromDeviceEnded = loadFromDeviceEnded;
            // Clears the previous session's tree and selection before updateBaseNode rebuilds it.
            Model.BaseNode.RootFolder.Clear();
            Model.BaseNode.SelectedItem = null;

            DeviceFactory.Instance.OnProgress += new ProgressEvent(onProgress);
            
            Model.updateBaseNode();
        }

        /// <summary>
        /// Called when the editor closes; the list is refreshed only if the course was changed.
        /// </summary>
        public void returnFromEdit(bool changed)
        {
            if (changed)
            {
                Model.updateSelected();
                Model.updateBaseNode();
            }
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Detaches the handler added in initForm, so the singleton factory stops updating this
            // view's waiting bar.
            DeviceFactory.Instance.OnProgress -= new ProgressEvent(onProgress);

            GARVATROModel.Instance.Controller.ShowStartmenu();
        }

        private void btReadDevice_Click(object sender, RoutedEventArgs e)
        {
            // Determinate mode lets onProgress values show as a filling bar.
            GARVATROModel.Instance.WaitingControl.SetIsIndeterminate(false);
            GARVATROModel.Instance.WaitingControl.showWaiting(Model.WaitingMessage);
            Model.loadFromDevice();
        }

        private void btEditCourse_Click(object sender, RoutedEventArgs e)
        {
            // Without a course object and a selected device, the click does nothing.
            if (Model.SelectedCourse != null && Model.SelectedCourse.CourseObj != null && Model.SelectedDevice != null)
            {
                GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.EditProgramControl);

                int workload_limit = -1;
                int resistance_limit = -1;
                bool ioType = false;
                bool convertLbtoKG = false;

                // For example, a non-speed/incline device gets limits of 60 and 20 with both flags
                // false, and an ErgoSelect_CT speed/incline device gets 90 and 20 with both flags
                // true.
                if (Model.SelectedDevice.getIOType() != TypeKursDaten.IO_TYP_ERG_RES_SPEED_INCL)
                {
                    workload_limit = 60;
                    resistance_limit = 20;
                }
                else
                {
                    ioType = true;
                    convertLbtoKG = true;

                    if (Model.SelectedDevice.getDisplayType() == GARVATRO.Device.Common.DeviceDisplayType.ErgoSelect_CT)
                        workload_limit = 90;
                    else
                        workload_limit = 120;

                    resistance_limit = 20;
                }

                double maxPower = Model.SelectedDevice.MaxValue;
                bool isCrossErgometer = Model.SelectedDevice.IsCrossErgometerWithInclination;

                GARVATROModel.Instance.EditProgramControl.loadDeviceCourse(Model.SelectedCourse.CourseObj, workload_limit,
                    resistance_limit, maxPower, isCrossErgometer, ioType, convertLbtoKG);
            }
        }

        private void btMarkCourse_Click(object sender, RoutedEventArgs e)
        {
            Model.changedMarked();
        }

        private void btReadFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // Open and save share the same filter resource, so the saved files can be read back
            // with the same dialog filter.
            dialog.Filter = (String)Application.Current.Resources["FileFilter_DK"];
            if (dialog.ShowDialog() == true)
            {
                Model.loadFromFile(dialog.FileName);
            }
        }

        private void btSaveFile_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = (String)Application.Current.Resources["FileFilter_DK"];
            if (dialog.ShowDialog() == true)
            {
                Model.saveToFile(dialog.FileName);
            }
        }

        private void btWriteDevice_Click(object sender, RoutedEventArgs e)
        {
            // Same waiting setup as a device read, before the model starts the write.
            GARVATROModel.Instance.WaitingControl.SetIsIndeterminate(false);
            GARVATROModel.Instance.WaitingControl.showWaiting(Model.WaitingMessage);
            Model.writeToDevice();
        }

    }
}
