/*
 * Shows the group high-score list in an Infragistics data presenter and keeps it in step with the
 * shared model. The constructor subscribes to the services' PropertyChanged event and to the
 * model's shutdown event, then restores any saved grid customizations. At shutdown the current
 * customizations are written back under the same table name. When the "GroupHighscore" property
 * changes, or initHighscore is called, the grid is rebound. Each record's Member cell is then
 * rewritten with the display name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using EvvoVan.Group;
using ANT_Managed_Library;
using System.ComponentModel;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for GroupHighScoreControl.xaml
    /// </summary>
    public partial class GroupHighScoreControl : UserControl
    {
        public GroupHighScoreControl()
        {
            InitializeComponent();

            GARVATROModel.Instance.DataModel.Services.PropertyChanged += Services_PropertyChanged;
            // This runs after InitializeComponent because it needs lvHiScore to exist.
            LoadColumnWidths();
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
                // This key must match the TableName written in SaveColumnWidths, or a saved layout
                // is never found again. When nothing is stored, the XAML default layout stays.
                DataModel.TableConfig? tableConfig = DataModel.Config.Instance.GetTableConfig("GroupHighScoreControl");
                if (tableConfig.HasValue)
                {
                    lvHiScore.LoadCustomizations(tableConfig.Value.Customization);
                }
            }
            catch (Exception ex)
            {
                // Any failure is traced and swallowed, so a bad stored layout cannot stop the
                // control from being constructed.
                System.Diagnostics.Trace.WriteLine("GroupHighScoreControl::loadColumnWidths: " + ex.Message);
            }
        }

        void SaveColumnWidths()
        {
            try
            {
                DataModel.TableConfig tableConfig = new DataModel.TableConfig();
                tableConfig.TableName = "GroupHighScoreControl";
                tableConfig.Customization = lvHiScore.SaveCustomizations(false);
                DataModel.Config.Instance.SetTableConfig(tableConfig);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GroupHighScoreControl::loadColumnWidths: " + ex.Message);
            }
        }

        void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GroupHighscore")
            {
                // The source is set to null first so the grid rebuilds its records even when the
                // services hand back the same collection object.
                lvHiScore.DataSource = null;
                lvHiScore.DataSource = GARVATROModel.Instance.DataModel.Services.GroupHighscore;
            }
        }

        public void initHighscore()
        {
            lvHiScore.DataSource = null;
            lvHiScore.DataSource = GARVATROModel.Instance.DataModel.Services.GroupHighscore;
        }

        private void btBack_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.OnlineView.CurrentView = GARVATROModel.Instance.OnlineView.GroupControl;
        }

        private void lvHiScore_InitializeRecord(object sender, Infragistics.Windows.DataPresenter.Events.InitializeRecordEventArgs e)
        {
            if (e.Record is DataRecord)
            {
                DataRecord record = e.Record as DataRecord;
                GroupHighScore item = record.DataItem as GroupHighScore;
                if (item != null)
                {
                    // A member in a team gets the team short name in brackets before the username.
                    // For example, TeamID 3, "ABC" and "bob" give "[ABC]bob", while TeamID -1
                    // gives "bob".
                    record.Cells["Member"].Value = (item.Member.TeamID > -1 ? "[" + item.Member.TeamShortName + "]" : "") + item.Member.Username;
                }
            }
        }

        private void lvHiScore_FieldLayoutInitialized(object sender, Infragistics.Windows.DataPresenter.Events.FieldLayoutInitializedEventArgs e)
        {
        }
    }
}
