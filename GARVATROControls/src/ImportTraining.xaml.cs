/*
 * Runs a modal import of training files for the current user. initForm subscribes to the
 * importer's Done event, clears the importer, shows this control as a modal and lets the user pick
 * files. If files were picked, it blocks in a nested dispatcher frame until Close, Cancel or a
 * finished import ends that frame. Apply starts the import, and only a Done that follows Apply
 * makes initForm return true. The Done handler is removed again before initForm returns.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GARVATRO.DataModel;
using Microsoft.Win32;
using PELLERIX.Common;

namespace GARVATRO.Controls
{
    public partial class ImportTraining : UserControl
    {
        /// <summary>
        /// Nested message loop that initForm blocks in; setting Continue to false on it returns
        /// control to initForm.
        /// </summary>
        private DispatcherFrame frame;
        private bool result = false;
        /// <summary>
        /// Set by Apply and reset by searchFile, so only a Done that arrives after Apply counts as
        /// a finished import.
        /// </summary>
        private bool import;
        private Button btClose;
        private TextBlock tbCaption;

        public ImportTraining()
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(Application.Current.Resources);
        }

        public bool initForm()
        {
            result = false;

            ControlsModel.Instance.Importer.Done += Importer_Done;
            ControlsModel.Instance.Importer.Clear();
            ControlsModel.Instance.showModal(this, false);

            frame = new DispatcherFrame(true);
            // If the file dialog is cancelled, no frame is pushed and the modal closes at once
            // with false.
            if (searchFile())
                Dispatcher.PushFrame(frame);

            ControlsModel.Instance.closeModal(this, false);

            ControlsModel.Instance.Importer.Done -= Importer_Done;

            return result; //return true if Import was successful.
        }

        void Importer_Done(object sender, EventArgs e)
        {
            // The waiting indicator is hidden on every Done, whether it ends a file load or an
            // import.
            ControlsModel.Instance.ShowWaiting(false, "");
            if (import)
            {
                result = true;
                if (frame != null)
                    frame.Continue = false;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose = (Button)GetTemplateChild("PART_CloseButton");
            btClose.Click += BtClose_Click;

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = ControlsModel.GetResource("Caption_ImportTraining");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            // frame is null until initForm has run, so a click before then does nothing.
            if (frame != null)
                frame.Continue = false;
        }

        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            import = true;
            ControlsModel.Instance.ShowWaiting(true, "Importing...");
            ControlsModel.Instance.Importer.DoImportToUser(ControlsModel.Instance.CurrentUser);
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            if (frame != null)
                frame.Continue = false;
        }

        private bool searchFile()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = (string)Resources["FileFilter_Import"];
            ofd.Multiselect = true;

            if (ofd.ShowDialog() == true)
            {
                import = false;
                ControlsModel.Instance.ShowWaiting(true, "Loading files...");
                ControlsModel.Instance.Importer.LoadFiles(ofd.FileNames.ToList());
                return true;
            }
            return false;
        }

        private void btSearchPath_Click(object sender, RoutedEventArgs e)
        {
            searchFile();
        }
    }
}
