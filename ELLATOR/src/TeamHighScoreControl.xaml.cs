/*
 * Shows the team highscore of the Services model in a data grid. The constructor rebinds the grid
 * on every "TeamHighscore" property change, restores the grid layout stored in the configuration
 * under "TeamHighScoreControl" and registers to save it at shutdown. initHighscore binds on
 * demand. Each data record shows the member's user name in its Member cell, and Back returns the
 * team view to TeamControl.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using EvvoVan.Team;

namespace GARVATRO
{
    /// <summary>
    /// The whole highscore of the user's team (the team screen shows only its first entries).
    /// </summary>
    public partial class TeamHighScoreControl : UserControl
    {
        public TeamHighScoreControl()
        {
            InitializeComponent();

            GARVATROModel.Instance.DataModel.Services.PropertyChanged += Services_PropertyChanged;
            LoadColumnWidths();
            // The column layout is written back at shutdown, as in the group highscore.
            GARVATROModel.Instance.OnShutDown += Instance_OnShutDown;
        }

        private void Instance_OnShutDown(object sender, EventArgs e)
        {
            SaveColumnWidths();
        }

        void LoadColumnWidths()
        {
            try
            {
                // Without a stored entry the grid keeps its default layout; any failure is only
                // traced, so the constructor still completes.
                DataModel.TableConfig? tableConfig = DataModel.Config.Instance.GetTableConfig("TeamHighScoreControl");
                if (tableConfig.HasValue)
                {
                    lvHiScore.LoadCustomizations(tableConfig.Value.Customization);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("TeamHighScoreControl::LoadColumnWidths: " + ex.Message);
            }
        }

        void SaveColumnWidths()
        {
            try
            {
                DataModel.TableConfig tableConfig = new DataModel.TableConfig();
                // This name must match the one read in LoadColumnWidths, or the saved layout is
                // never found again.
                tableConfig.TableName = "TeamHighScoreControl";
                tableConfig.Customization = lvHiScore.SaveCustomizations(false);
                DataModel.Config.Instance.SetTableConfig(tableConfig);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("TeamHighScoreControl::SaveColumnWidths: " + ex.Message);
            }
        }

        void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TeamHighscore")
            {
                // Cleared first, so the grid rebuilds its records for a new list.
                lvHiScore.DataSource = null;
                lvHiScore.DataSource = GARVATROModel.Instance.DataModel.Services.TeamHighscore;
            }
        }

        public void initHighscore()
        {
            // Set to null first, as in Services_PropertyChanged, so the grid rebuilds its records
            // even for the same list.
            lvHiScore.DataSource = null;
            lvHiScore.DataSource = GARVATROModel.Instance.DataModel.Services.TeamHighscore;
        }

        private void btBack_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.OnlineView.CurrentTeamView = GARVATROModel.Instance.OnlineView.TeamControl;
        }

        private void lvHiScore_InitializeRecord(object sender, Infragistics.Windows.DataPresenter.Events.InitializeRecordEventArgs e)
        {
            // Only data records carry a TeamHighScore item.
            if (e.Record is DataRecord)
            {
                DataRecord record = e.Record as DataRecord;
                TeamHighScore item = record.DataItem as TeamHighScore;
                if (item != null && item.Member != null)
                {
                    // A record without a member keeps the cell's bound value.
                    record.Cells["Member"].Value = item.Member.Username;
                }
            }
        }
    }
}
