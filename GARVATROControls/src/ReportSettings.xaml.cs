/*
 * Shows a modal dialog in which the user picks which report parts and chart series to print and
 * how the charts are laid out. initForm builds a tree of ReportSettingsItem categories and entries
 * from the flags of a ReportData and the stored ChartSettings. It then sets the other controls and
 * blocks in a nested dispatcher loop until a button or Escape ends it. The apply handler copies
 * every control back into ReportData.ChartSettings and into the evaluation section of the
 * configuration. Close, cancel and Escape only end the loop with a negative result. The category
 * tags "Common", "LineTypes", "HistoTypes" and "PieTypes" tie the way the tree is built to the way
 * the apply handler reads it back.
 */
using Infragistics.Controls.Menus;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace GARVATRO.Controls
{
	/// <summary>
	/// Report-Optionen setzen
	/// </summary>
	public partial class ReportSettings : UserControl
	{
        /// <summary>
		/// Struktur mit Reportdaten
		/// </summary>
		private ReportData reportData;
        /// <summary>
		/// Ausfuehrung registrieren und Hauptfenster sperren
		/// </summary>
		private DispatcherFrame dispFrame;
        /// <summary>
		/// Abgebrochen?
		/// </summary>
        private bool cancel;
        /// <summary>
		/// Daten für den xamTreeView
		/// </summary>
		private ObservableCollection<ReportSettingsItem> rsItems;
        /// <summary>
		/// Dialog schliessen (Button)
		/// </summary>
		private System.Windows.Controls.Button btClose;
        /// <summary>
		/// Titel des Dialogs
		/// </summary>
		private System.Windows.Controls.TextBlock tbCaption;

		/// <summary>
		/// The application-wide resources are merged into the control's own dictionary so that the
		/// this.Resources lookups in initForm find the text keys. The item collection is created
		/// once and refilled on each initForm call, so the tree always gets the same collection
		/// instance.
		/// </summary>
		public ReportSettings()
        {
            this.InitializeComponent();
            Resources.MergedDictionaries.Add(Application.Current.Resources);
            rsItems = new ObservableCollection<ReportSettingsItem>();
        }

        /// <summary>
		/// Optionen-Formular initialisieren
		/// </summary>
		/// <param name="rd">Struktur mit Reportdaten</param>
		internal bool initForm(ReportData rd)
        {
            // rd must not be null. It is kept in a field because the apply handler writes the
            // chosen options back into its ChartSettings while this method is still waiting.
            reportData = rd;
            // Items für den xamTreeView initialisieren
            rsItems.Clear();
            // The Common category holds exactly one report entry: PWC when a single training with
            // PWC is shown, otherwise TrainingData. Its checked state comes from ShowPWC or
            // ShowTrainingData, not from the type lists.
            ReportSettingsItem report = new ReportSettingsItem((string)this.Resources["Report_CommonCategory"], "Common")
            {
                IsCategory = true
            };
            rsItems.Add(report);
            // SingleData being present means a single training is evaluated. Only then is the
            // combined-diagram option enabled and the training zone category offered.
            bool singleData = false;
            if (rd.SingleData != null)
            {
                singleData = true;
                cbAllInOne.IsEnabled = true;
                if (rd.SingleData.Training.WithPWC)
                {
                    report.Children.Add(new ReportSettingsItem((string)this.Resources["Report_PWCReport"], "PWC", reportData.ChartSettings.ShowPWC)
                    {
                        IsReport = true
                    });
                }
                else
                {
                    report.Children.Add(new ReportSettingsItem((string)this.Resources["Report_TrainingDataReport"], "TrainingData", reportData.ChartSettings.ShowTrainingData)
                    {
                        IsReport = true
                    });
                }
            }
            else
            {
                report.Children.Add(new ReportSettingsItem((string)this.Resources["Report_TrainingDataReport"], "TrainingData", reportData.ChartSettings.ShowTrainingData)
                {
                    IsReport = true
                });
                // Without single data the combined-diagram option is switched off here, but its
                // IsChecked is set again from the settings further down.
                cbAllInOne.IsEnabled = false;
                cbAllInOne.IsChecked = false;
            }
            ReportSettingsItem ls = new ReportSettingsItem((string)this.Resources["Report_LineCategory"], "LineTypes")
            {
                IsCategory = true
            };
            rsItems.Add(ls);
            ReportSettingsItem hs = new ReportSettingsItem((string)this.Resources["Report_HistogramCategory"], "HistoTypes")
            {
                IsCategory = true
            };
            rsItems.Add(hs);
            // The zone category is always created, but it is filled and added to the tree only
            // when single data is present. Only then does the apply handler see it.
            ReportSettingsItem pe = new ReportSettingsItem((string)this.Resources["Report_TrainingZoneCategory"], "PieTypes")
            {
                IsCategory = true
            };
            if (singleData)
            {
                rsItems.Add(pe);
            }
            // LineChart
            if (rd.HasPower)
            {
                // From here on each series is offered only when the data has it. Pulse,
                // PulseAverage, Speed, SpeedAverage, Energy, Distance and PointInTime are always
                // offered as lines, and Pulse and Speed always as histograms. The order of the Add
                // calls is the order in the tree.
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Power"], "Power")
                {
                    IsLineChart = true
                });
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_PowerAverage"], "PowerAverage")
                {
                    IsLineChart = true
                });
                hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Power"], "Power")
                {
                    IsBarChart = true
                });
            }
            if (rd.HasBrakeLevel)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_BrakeLevel"], "BrakeLevel")
                {
                    IsLineChart = true
                });
                hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_BrakeLevel"], "BrakeLevel")
                {
                    IsBarChart = true
                });
            }
            if (rd.HasAvPower)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_AvPower"], "AvPower")
                {
                    IsLineChart = true
                });
                hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_AvPower"], "AvPower")
                {
                    IsBarChart = true
                });
            }
            if (rd.HasMaxPower)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_MaxPower"], "MaxPower")
                {
                IsLineChart = true
                });
                hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_MaxPower"], "MaxPower")
                {
                    IsBarChart = true
                });
            }
            ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Pulse"], "Pulse")
            {
                IsLineChart = true
            });
            ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_PulseAverage"], "PulseAverage")
            {
                IsLineChart = true
            });
            hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Pulse"], "Pulse")
            {
                IsBarChart = true
            });
            if (singleData)
            {
                // Pulse is the only entry in the training zone category.
                pe.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Pulse"], "Pulse")
                {
                    IsPieChart = true
                });
            }
            if (rd.HasRPM)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_RPM"], "RPM")
                {
                    IsLineChart = true
                });
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_RPMAverage"], "RPMAverage")
                {
                    IsLineChart = true
                });
                hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_RPM"], "RPM")
                {
                    IsBarChart = true
                });
            }
            if (rd.HasSPM)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_StrokesPerMinute"], "StrokesPerMinute")
                {
                    IsLineChart = true
                });
                hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_StrokesPerMinute"], "StrokesPerMinute")
                {
                    IsBarChart = true
                });
            }
            ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Speed"], "Speed")
            {
                IsLineChart = true
            });
            ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_SpeedAverage"], "SpeedAverage")
            {
                IsLineChart = true
            });
            hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Speed"], "Speed")
            {
                IsBarChart = true
            });
            if (rd.HasGrade)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Grade"], "Grade")
                {
                    IsLineChart = true
                });
                hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Grade"], "Grade")
                {
                    IsBarChart = true
                });
            }
            if (rd.HasHeight)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Height"], "Height")
                {
                    IsLineChart = true
                });
            }
            ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Energy"], "Energy")
            {
                IsLineChart = true
            });
            if (rd.HasGear)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Gear"], "Gear")
                {
                    IsLineChart = true
                });
                hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Gear"], "Gear")
                {
                    IsBarChart = true
                });
            }
            if (rd.HasPulsePercent)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_PulsePercent"], "PulsePercent")
                {
                    IsLineChart = true
                });
                hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_PulsePercent"], "PulsePercent")
                {
                    IsBarChart = true
                });
            }
            if (rd.HasAutoPower)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_AutoPower"], "AutoPower")
                {
                    IsLineChart = true
                });
                hs.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_AutoPower"], "AutoPower")
                {
                    IsBarChart = true
                });

            }
            ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Distance"], "Distance")
            {
                IsLineChart = true
            });
            ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_PointInTime"], "PointInTime")
            {
                IsLineChart = true
            });
            // Strokes depends on the same HasSPM flag as StrokesPerMinute but is added here, so it
            // is listed after PointInTime.
            if (rd.HasSPM)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_Strokes"], "Strokes")
                {
                    IsLineChart = true
                });
            }
            if(rd.HasMaxPulse)
            {
                ls.Children.Add(new ReportSettingsItem((string)this.Resources["DataLabel_MaxPulse"], "MaxPulse")
                {
                    IsLineChart = true
                });
            }
            // _isChecked bei erstellten Punkten setzen
            foreach (ReportSettingsItem ch in ls.Children)
            {
                // Only entries whose Tag is in the stored list get checked; all others keep the
                // false set by the two-argument constructor. Stored tags with no entry in the tree
                // are ignored here and are dropped on apply, because the lists are rebuilt from
                // the tree.
                if (reportData.ChartSettings.LineTypes.Contains(ch.Tag))
                {
                    ch.IsChecked = true;
                }
            }
            foreach (ReportSettingsItem ch in hs.Children)
            {
                if (reportData.ChartSettings.HistoTypes.Contains(ch.Tag))
                {
                    ch.IsChecked = true;
                }
            }
            if (singleData)
            {
                foreach (ReportSettingsItem ch in pe.Children)
                {
                    if (reportData.ChartSettings.PieTypes.Contains(ch.Tag))
                    {
                        ch.IsChecked = true;
                    }
                }
            }
            // ReportSettingsItem raises no change notifications, so all entries and checked states
            // are complete before the tree receives them.
            dtSettings.ItemsSource = rsItems;
            // Puls- und RPM-Bereich nur anzeigen, wenn vorhanden
            if (rd.HasPulseArea) cbPulseArea.Visibility = Visibility.Visible;
            else cbPulseArea.Visibility = Visibility.Collapsed;
            if (rd.HasRPMArea) cbRPMArea.Visibility = Visibility.Visible;
            else cbRPMArea.Visibility = Visibility.Collapsed;

            // This runs after the single-data check, so the checkbox shows the stored
            // AllLinesInOne even where it was disabled above.
            cbAllInOne.IsChecked = reportData.ChartSettings.AllLinesInOne;
            // Maps the stored page count to a combo box position: 1, 2, 3, 4 and 6 give indexes 0
            // to 4. Any other value, such as 5, falls back to index 0, which the apply handler
            // turns back into 1.
            switch (reportData.ChartSettings.DiagramsPerPage)
            {
                case 1:
                    cbDiagramsPerPage.SelectedIndex = 0;
                    break;
                case 2:
                    cbDiagramsPerPage.SelectedIndex = 1;
                    break;
                case 3:
                    cbDiagramsPerPage.SelectedIndex = 2;
                    break;
                case 4:
                    cbDiagramsPerPage.SelectedIndex = 3;
                    break;
                case 6:
                    cbDiagramsPerPage.SelectedIndex = 4;
                    break;
                default:
                    cbDiagramsPerPage.SelectedIndex = 0;
                    break;
            }
            if (reportData.ChartSettings.TimeAsX)
            {
                rbTime.IsChecked = true;
            }
            else
            {
                rbDistance.IsChecked = true;
            }
            cbAverageLines.IsChecked = reportData.ChartSettings.ShowAverageLines;
            // The area checkboxes get their stored state even when they were hidden above.
            cbPulseArea.IsChecked = reportData.ChartSettings.ShowPulseArea;
            cbRPMArea.IsChecked = reportData.ChartSettings.ShowRPMArea;
            nsFilterDistance.Value = reportData.ChartSettings.DistanceFiltering;
            nsFilterTime.Value = reportData.ChartSettings.TimeFiltering;

            // cancel is reset before each run, so a cancel from an earlier call does not carry
            // over.
            cancel = false;
            // The dialog is shown through ControlsModel before the wait and closed after it, so it
            // stays visible for as long as the nested loop runs.
            ControlsModel.Instance.showModal(this, false);
            cbAllInOne.Focus();
            // Ausfuehrung registrieren und Hauptfenster sperren
            dispFrame = new DispatcherFrame(true);
            Dispatcher.PushFrame(dispFrame);
            ControlsModel.Instance.closeModal(this, false);
            // True means the apply button ended the loop. Close, cancel and Escape set cancel and
            // give false.
            return (!cancel);
        }

        /// <summary>
		/// Schliessen-Button und Titel aus dem Template verbinden
		/// </summary>
		public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Expects the template to contain a Button named PART_CloseButton and a TextBlock
            // named PART_Caption; if the button is missing, the event subscription throws.
            btClose = (Button)GetTemplateChild("PART_CloseButton");
            btClose.Click += new RoutedEventHandler(BtClose_Click);
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = ControlsModel.GetResource("Caption_ReportSettings");
        }
        /// <summary>
		/// Dialog ohne Übernahme der Einstellungen beenden
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            // The close button acts like cancel: nothing is written back, and initForm returns
            // false.
            cancel = true;
            // dispFrame is null until initForm first starts waiting. A click before that only sets
            // the flag, which the next initForm call resets.
            if (dispFrame != null)
            {
                dispFrame.Continue = false;
            }
        }

        /// <summary>
		/// OK
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btApply_Click(object sender, RoutedEventArgs e)
        {
            // Every option goes into the report's ChartSettings first, and the configuration
            // values are then copied from there.
            reportData.ChartSettings.TimeFiltering = (int)nsFilterTime.Value;
            reportData.ChartSettings.DistanceFiltering = nsFilterDistance.Value;
            DataModel.Config.Instance.Evaluation.DistanceFiltering = reportData.ChartSettings.DistanceFiltering;
            DataModel.Config.Instance.Evaluation.TimeFiltering = reportData.ChartSettings.TimeFiltering;
            // IsChecked.Value requires each checkbox to hold true or false; a null state throws
            // InvalidOperationException.
            reportData.ChartSettings.ShowRPMArea = cbRPMArea.IsChecked.Value;
            reportData.ChartSettings.ShowPulseArea = cbPulseArea.IsChecked.Value;
            // This dialog has no control for training zone visibility. The value comes from the
            // configuration, which the training zones button can change.
            reportData.ChartSettings.ShowTrainingZones = DataModel.Config.Instance.Evaluation.ShowTrainingZones;
            reportData.ChartSettings.ShowAverageLines = cbAverageLines.IsChecked.Value;
            DataModel.Config.Instance.Evaluation.ShowAverageLines = cbAverageLines.IsChecked.Value;
            // Legend, markers and pace are fixed here, whatever they were set to before.
            reportData.ChartSettings.ShowLegend = true;
            reportData.ChartSettings.ShowMarker = false;
            reportData.ChartSettings.TimeAsX = rbTime.IsChecked.Value;
            reportData.ChartSettings.UsePace = false;
            // Indexes 0 to 4 become 1, 2, 3, 4 and 6 diagrams per page. Any other index, such as
            // -1 when nothing is selected, leaves DiagramsPerPage unchanged.
            switch(cbDiagramsPerPage.SelectedIndex)
            {
                case 0:
                    reportData.ChartSettings.DiagramsPerPage = 1;
                    break;
                case 1:
                    reportData.ChartSettings.DiagramsPerPage = 2;
                    break;
                case 2:
                    reportData.ChartSettings.DiagramsPerPage = 3;
                    break;
                case 3:
                    reportData.ChartSettings.DiagramsPerPage = 4;
                    break;
                case 4:
                    reportData.ChartSettings.DiagramsPerPage = 6;
                    break;
            }
            reportData.ChartSettings.AllLinesInOne = cbAllInOne.IsChecked.Value;
            //Liste mit gewählten Werten erstellen
            reportData.ChartSettings.ShowTrainingData = false;
            reportData.ChartSettings.ShowPWC = false;
            reportData.ChartSettings.LineTypes.Clear();
            reportData.ChartSettings.HistoTypes.Clear();
            reportData.ChartSettings.PieTypes.Clear();
            // The category tag decides where a child goes. Under Common, the child's checked state
            // sets ShowTrainingData or ShowPWC directly. In the other categories, checked children
            // append their Tag in tree order.
            foreach (ReportSettingsItem rp in rsItems)
            {
                foreach (ReportSettingsItem ch in rp.Children)
                {
                    if(rp.Tag == "Common")
                    {
                        if (ch.Tag == "TrainingData")
                        {
                            reportData.ChartSettings.ShowTrainingData = ch.IsChecked;
                        }
                        else if (ch.Tag == "PWC")
                        {
                            reportData.ChartSettings.ShowPWC = ch.IsChecked;
                        }
                    }
                    else if (rp.Tag == "LineTypes")
                    {
                        if(ch.IsChecked)
                        {
                            reportData.ChartSettings.LineTypes.Add(ch.Tag);
                        }
                    }
                    else if(rp.Tag == "HistoTypes")
                    {
                        if (ch.IsChecked)
                        {
                            reportData.ChartSettings.HistoTypes.Add(ch.Tag);
                        }
                    }
                    else if (rp.Tag == "PieTypes")
                    {
                        if (ch.IsChecked)
                        {
                            reportData.ChartSettings.PieTypes.Add(ch.Tag);
                        }
                    }
                }
            }
            // The report summary counts as on when either report entry was checked.
            DataModel.Config.Instance.Evaluation.ReportSummary = reportData.ChartSettings.ShowTrainingData || reportData.ChartSettings.ShowPWC;
            DataModel.Config.Instance.Evaluation.AllLinesInOneDiagram = reportData.ChartSettings.AllLinesInOne;
            DataModel.Config.Instance.Evaluation.DiagramsPerPage = reportData.ChartSettings.DiagramsPerPage;
            DataModel.Config.Instance.Evaluation.DistanceFiltering = reportData.ChartSettings.DistanceFiltering;
            DataModel.Config.Instance.Evaluation.ShowAverageLines = reportData.ChartSettings.ShowAverageLines;
            DataModel.Config.Instance.Evaluation.ShowLegend = reportData.ChartSettings.ShowLegend;
            DataModel.Config.Instance.Evaluation.ShowMarker = reportData.ChartSettings.ShowMarker;
            DataModel.Config.Instance.Evaluation.ShowPulseArea = reportData.ChartSettings.ShowPulseArea;
            DataModel.Config.Instance.Evaluation.ShowRPMArea = reportData.ChartSettings.ShowRPMArea;
            DataModel.Config.Instance.Evaluation.ShowTrainingZones = reportData.ChartSettings.ShowTrainingZones;
            DataModel.Config.Instance.Evaluation.TimeAsX = reportData.ChartSettings.TimeAsX;
            DataModel.Config.Instance.Evaluation.TimeFiltering = reportData.ChartSettings.TimeFiltering;
            // Ending the frame lets initForm continue. cancel is still false from initForm, so
            // initForm returns true.
            if (dispFrame != null)
            {
                dispFrame.Continue = false;
            }
        }

        /// <summary>
		/// Abbrechen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            // Also reached through Escape from the PreviewKeyDown handler.
            cancel = true;
            if (dispFrame != null)
            {
                dispFrame.Continue = false;
            }
        }

        /// <summary>
		/// alle Nodes im Tree expandieren
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dtSettings_InitializeNode(object sender, InitializeNodeEventArgs e)
        {
            // Every node is opened as it is initialized, so categories appear with their entries
            // visible.
            e.Node.IsExpanded = true;
        }

        /// <summary>
        /// Trainingzonen bearbeiten
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btTrainingZones_Click(object sender, RoutedEventArgs e)
        {
            // The current zone setting is passed in before initForm and read back after it. Then
            // the SaveTrainingZones command, if one is set, runs with a null parameter. The value
            // reaches ChartSettings only when this dialog is applied.
            ControlsModel.Instance.TrainingZonesControl.ShowZones = DataModel.Config.Instance.Evaluation.ShowTrainingZones;
            ControlsModel.Instance.TrainingZonesControl.initForm(false);
            DataModel.Config.Instance.Evaluation.ShowTrainingZones = ControlsModel.Instance.TrainingZonesControl.ShowZones;
            if (ControlsModel.Instance.SaveTrainingZones != null)
            {
                ControlsModel.Instance.SaveTrainingZones.Execute(null);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the combined-diagram checkbox both when the control loads and each
            // time initForm opens the dialog.
            cbAllInOne.Focus();
        }

        private void UserControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape is caught in the preview phase, before child controls see it, and cancels the
            // dialog the same way as the cancel button. Marking it handled stops it from reaching
            // those controls.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                btCancel_Click(sender, null);
                e.Handled = true;
            }
        }
    }

}
