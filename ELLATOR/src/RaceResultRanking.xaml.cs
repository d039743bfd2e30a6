/*
 * Shows the full race result as one RaceResultRankingItem row per entry in the shared RaceRankings
 * list, including the first place. It refreshes when the model reports a RaceRankings change while
 * the control is visible. Rows are rebuilt only when their count changes and otherwise reloaded in
 * place, all under the rankings reader lock.
 */
using GARVATRO.DataModel;
using System;
using System.Diagnostics;
using System.Windows.Controls;
namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für RaceResultRanking.xaml
    /// </summary>
    public partial class RaceResultRanking : UserControl
    {
        public RaceResultRanking()
        {
            InitializeComponent();

            GARVATROModel.Instance.DataModel.PropertyChanged += DataModel_PropertyChanged;
        }

        private void DataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RaceRankings" && IsVisible)
                updateList();
        }

        public void InitView()
        {
            // Empties the list; rows come back on the next updateList call.
            spList.Children.Clear();
        }

        public void updateList()
        {
            // A timeout of -1 waits without limit; exceptions are caught and traced, so the
            // release below is reached either way.
            GARVATROModel.Instance.DataModel.RaceRankingsMutex.AcquireReaderLock(-1);
            try
            {
                // Unlike the live ranking, row i maps directly to entry i, so the row count must
                // equal the full entry count.
                if (spList.Children.Count != GARVATROModel.Instance.DataModel.RaceRankings.Count)
                {
                    spList.Children.Clear();
                    for (int i = 0; i < GARVATROModel.Instance.DataModel.RaceRankings.Count; i++)
                    {
                        RaceResultRankingItem rri = new RaceResultRankingItem();
                        spList.Children.Add(rri);
                    }
                }
                for (int i = 0; i < GARVATROModel.Instance.DataModel.RaceRankings.Count; i++)
                {
                    RaceResultRankingItem rri = spList.Children[i] as RaceResultRankingItem;
                    rri.load(GARVATROModel.Instance.DataModel.RaceRankings[i]);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("RaceResultRanking::updateList: " + e.Message);
            }
            GARVATROModel.Instance.DataModel.RaceRankingsMutex.ReleaseReaderLock();
        }
    }
}
