/*
 * Runs a modal export dialog for a list of trainings. initForm loads the trainings and remembered
 * settings into the shared ControlsModel.Instance.Exporter, shows the option panel for the current
 * export type, then blocks in a nested dispatcher loop until close, cancel or a successful apply
 * clears frame.Continue. The path button fills Exporter.Filename with a file (single mode) or a
 * folder. Apply creates the target directory, stores it on the trainings' parent user, runs
 * Exporter.Export and saves the chosen type and lap setting back into Config.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using GARVATRO.Database;
using GARVATRO.DataModel;
using Microsoft.Win32;

namespace GARVATRO.Controls
{
    public partial class ExportTraining : UserControl
    {
        /// <summary>
        /// Nested message loop of the open dialog; it stays null until initForm pushes it, so the
        /// button handlers change nothing before then.
        /// </summary>
        private DispatcherFrame frame;
        private Button btClose = null;
        private TextBlock tbCaption = null;
        public ExportTraining()
        {
            // Required to initialize variables
            InitializeComponent();
            // Merging the application resources lets the Resources[...] lookups below (file
            // filters, failure message) find entries defined at application level.
            Resources.MergedDictionaries.Add(Application.Current.Resources);
        }

        /// <summary>
        /// Returns true once the dialog has been shown and closed, whatever the outcome of the
        /// export. Returns false without showing anything when the first training's parent user is
        /// not valid; t must hold at least one training, since t[0] is read.
        /// </summary>
        public bool initForm(List<Training> t)
        {

           ControlsModel.Instance.Exporter.Trainings = t;
           // the options list is refilled in place for these trainings
           lbOptions.Items.Refresh();

           // stelle den zuletzt ausgewählten Exporttyp ein
           ControlsModel.Instance.Exporter.ExportType = (ExportTypeEnum)Config.Instance.LastExportType;

           // gibt es eine benutzer Rundenzeit ?
           if (Config.Instance.ExportLaps > 0)
           {
              // A stored lap distance of 0 or less leaves the exporter's lap settings as they are.
              ControlsModel.Instance.Exporter.AutoLap = true;
              ControlsModel.Instance.Exporter.LapEveryKM = Config.Instance.ExportLaps;
           }

           // Only the panel matching the export type is shown, and XML and zipped XML share lbXML;
           // cbExportType_SelectionChanged repeats the same mapping.
           lbOptions.Visibility = ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etCSV ? Visibility.Visible : Visibility.Collapsed;
           lbTCX.Visibility = ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etTCX ? Visibility.Visible : Visibility.Collapsed;
           lbHRM.Visibility = ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etHRM ? Visibility.Visible : Visibility.Collapsed;
           lbXML.Visibility = ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etXML || ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etZippedXML ? Visibility.Visible : Visibility.Collapsed;
           lbFIT.Visibility = ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etFIT ? Visibility.Visible : Visibility.Collapsed;

           if (t[0].Parent.Valid)
           {
              // showModal and closeModal bracket the nested loop. PushFrame does not return until
              // a handler sets frame.Continue to false, so closeModal runs only after the dialog
              // has been dismissed.
              ControlsModel.Instance.showModal(this, false);
              {
                 frame = new DispatcherFrame(true);
                 Dispatcher.PushFrame(frame);
              }
              ControlsModel.Instance.closeModal(this, false);

              return true;
           }
           return false;

        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The caption and close button come from the control template, so they can only be
            // wired here, after the template has been applied.
            btClose = this.GetTemplateChild("PART_CloseButton") as Button;
            btClose.Click += new RoutedEventHandler(BtClose_Click);
            tbCaption = this.GetTemplateChild("PART_Caption") as TextBlock;
            tbCaption.Text = ControlsModel.GetResource("Caption_ExportTraining");
        }
        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            if (frame != null)
            {
                frame.Continue = false;
            }
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            if (frame != null)
            {
                frame.Continue = false;
            }
        }

        /// <summary>
        /// In single mode Filename is a file path; otherwise it is the target folder, and a folder
        /// browser is used instead of a save dialog.
        /// </summary>
        private void btSearchPath_Click(object sender, RoutedEventArgs e)
        {
           if (ControlsModel.Instance.Exporter.SingleMode)
           {
              SaveFileDialog dlg = new SaveFileDialog();

              // Export types outside these six leave the filter unset.
              switch (ControlsModel.Instance.Exporter.ExportType)
              {
                 case ExportTypeEnum.etCSV: dlg.Filter = (string)Resources["FileFilter_CSV"]; break;
                 case ExportTypeEnum.etTCX: dlg.Filter = (string)Resources["FileFilter_TCX"]; break;
                 case ExportTypeEnum.etHRM: dlg.Filter = (string)Resources["FileFilter_HRM"]; break;
                 case ExportTypeEnum.etXML: dlg.Filter = (string)Resources["FileFilter_XML"]; break;
                 case ExportTypeEnum.etZippedXML: dlg.Filter = (string)Resources["FileFilter_ZIP"]; break;
                 case ExportTypeEnum.etFIT: dlg.Filter = (string)Resources["FileFilter_FIT"]; break;
              }
              // Any failure in this block, including a null Filename, is swallowed and leaves
              // Filename unchanged.
              try
              {
                 // entferne bestimmte Sonderzeichen die bei Windows in Dateinamen nicht erlaubt sind
                 string f = ControlsModel.Instance.Exporter.Filename;

                 // Every path segment except the first is cleaned, so a drive such as C: keeps its
                 // colon: "C:/Runs/Day:1" splits into C:, Runs and Day:1 and is rejoined as
                 // C:\Runs\Day1.
                 string[] s = f.Split(new char[] { '/', '\\' });
                 for (int i = 1; i < s.Length; i++)
                 {
                    string orgFname = s[i];
                    foreach (char c in System.IO.Path.GetInvalidFileNameChars()) { orgFname = orgFname.Replace(new string(c, 1), ""); }
                    s[i] = orgFname;
                 }
                 f = "";
                 for (int i = 0; i < s.Length; i++)
                 {
                    f += (i > 0 ? "\\" : "") + s[i];
                 }

                 // The cleaned path only seeds the dialog; Filename changes only when the user
                 // confirms.
                 dlg.FileName = f;
                 if (dlg.ShowDialog() == true)
                 {
                    ControlsModel.Instance.Exporter.Filename = dlg.FileName;
                 }
                 // else export was abborted ...
              }
              catch (Exception)
              {
              }
           }
           else
           {
              System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();

              dlg.ShowNewFolderButton = true;
              dlg.Description = "";
              dlg.SelectedPath = ControlsModel.Instance.Exporter.Filename;

              if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
              {
                 ControlsModel.Instance.Exporter.Filename = dlg.SelectedPath;
              }
           }
        }


        /// <summary>
        /// If the parent user is not valid, the dialog simply closes without exporting.
        /// </summary>
        private void btApply_Click(object sender, RoutedEventArgs e)
        {
           User me = ControlsModel.Instance.Exporter.Trainings[0].Parent;
           if (me != null && me.Valid)
           {
              bool exported = false;
              try
              {
                 DirectoryInfo dir = null;
                 // The directory is the file's parent in single mode and the path itself
                 // otherwise.
                 if (ControlsModel.Instance.Exporter.SingleMode)
                 {
                    dir = new FileInfo(tbExportPath.Text).Directory;
                 }
                 else
                 {
                    dir = new DirectoryInfo(tbExportPath.Text);
                 }
                 try
                 {
                    if (!dir.Exists)
                    {
                       // A failure to create the directory is only traced; the export is still
                       // attempted, and its own result decides success.
                       dir.Create();
                    }
                 }
                 catch (Exception ex)
                 {
                    Trace.WriteLine("ExportTraining::btApply_click: " + ex.Message);
                 }
                 // modifiziere das Export Verzeichnis
                 me.ExportDir = dir.FullName;
                 // The directory is saved on the user before exporting, so it is kept even when
                 // the export then fails.
                 me.update();
                 exported = ControlsModel.Instance.Exporter.Export();
              }
              catch (Exception)
              {
              }
              // On failure the method returns before clearing frame.Continue, so the dialog stays
              // open for another try; an exception from any step above also ends up here as a
              // failure.
              if (!exported)
              {
                 MessageBoxControl.Show(string.Format((string)Resources["Msg_ExportFailed"], tbExportPath.Text), MessageBoxControl.MessageIcon.miError, MessageBoxControl.MessageButtons.mbOK, true);
                 return;
              }
              // Settings are remembered only after a successful export. The lap distance is
              // written back only for FIT exports, with 0 meaning no automatic laps, and initForm
              // reads it on the next opening.
              Config.Instance.LastExportType = (int)ControlsModel.Instance.Exporter.ExportType;
              if (ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etFIT)
              {
                 if (ControlsModel.Instance.Exporter.AutoLap)
                 {
                    Config.Instance.ExportLaps = ControlsModel.Instance.Exporter.LapEveryKM;
                 }
                 else
                 {
                    Config.Instance.ExportLaps = 0;
                 }
              }
           }
           if (frame != null)
           {
              frame.Continue = false;
           }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           tbExportPath.Focus();
        }

        private void cbExportType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           // Selection changes raised while the control is still loading are ignored, because
           // initForm has already set the panels for the initial type. The panels follow
           // Exporter.ExportType, not the combo box value.
           if (!IsLoaded) { return; }

           lbOptions.Visibility = ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etCSV ? Visibility.Visible : Visibility.Collapsed;
           lbTCX.Visibility = ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etTCX ? Visibility.Visible : Visibility.Collapsed;
           lbHRM.Visibility = ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etHRM ? Visibility.Visible : Visibility.Collapsed;
           lbXML.Visibility = ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etXML || ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etZippedXML ? Visibility.Visible : Visibility.Collapsed;
           lbFIT.Visibility = ControlsModel.Instance.Exporter.ExportType == ExportTypeEnum.etFIT ? Visibility.Visible : Visibility.Collapsed;
        }

    }
}
