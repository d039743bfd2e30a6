/*
 * Shows a live race ranking, with the leader in a separate row (rriFirstUser) and every later
 * entry in a stacked list (spList). The control listens for changes to the shared RaceRankings
 * list and refreshes only while it is visible. updateList reads the list under a reader lock and
 * loads each RaceRanking2Item with its entry. It also remembers which row is the own user and, in
 * training, scrolls that row into view. ForegroundBlack switches the header and border brushes
 * between the light and normal text resources.
 */
using GARVATRO.Controls;
using GARVATRO.Database;
using GARVATRO.DataModel;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PELLERIX.CommonPCL;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für RaceRanking2.xaml
    /// </summary>
    public partial class RaceRanking2 : UserControl
    {
        private RaceRanking2Item _myUser;
        public static readonly DependencyProperty ForegroundBlackProperty = DependencyProperty.Register("ForegroundBlack", typeof(Boolean), typeof(RaceRanking2), new PropertyMetadata(false, ForegroundBlackChanged));
        public bool ForegroundBlack
        {
            get { return (bool)GetValue(ForegroundBlackProperty); }
            set { SetValue(ForegroundBlackProperty, value); }
        }
        private static void ForegroundBlackChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Repaints only when the value really changes; the sender is always a RaceRanking2
            // because the property is registered on that type.
            if ((bool)e.NewValue != (bool)e.OldValue)
                (sender as RaceRanking2).updateColor();
        }

        public RaceRanking2()
        {
            InitializeComponent();

            // Subscribes to the shared model singletons at construction, so updates arrive for as
            // long as those objects hold the handler.
            GARVATROModel.Instance.DataModel.PropertyChanged += DataModel_PropertyChanged;
            GARVATROModel.Instance.FontSizes.PropertyChanged += FontSizes_PropertyChanged;
        }

        private void FontSizes_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Factor")
                clearMarkers();
        }

        private void DataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The IsVisible check skips list rebuilding while the control is hidden, so a view
            // shown later needs an explicit updateList or InitView call.
            if (e.PropertyName == "RaceRankings" && IsVisible)
                updateList();
        }

        public void InitView()
        {
            // Resets the view to empty: the list loses all rows and the leader row drops its
            // ranking, so its data properties can't be read until the next load.
            clearMarkers();
            spList.Children.Clear();
            rriFirstUser.clear();
        }

        private void updateColor()
        {
             // Picks the light text brush by default and the normal text brush when
             // ForegroundBlack is set, then applies it to the header labels and both borders.
             Brush b = (Application.Current.Resources["LightTextBrush"] as Brush);
             if (ForegroundBlack)
                 b = (Application.Current.Resources["NormalTextBrush"] as Brush);
            lbPlace.Foreground = b;
            lbName.Foreground = b;
            lbToFirst.Foreground = b;
            borderFirst.BorderBrush = b;
            lbRanking.BorderBrush = b;
        }

        public void clearMarkers()
        {
        }

        public void updateList()
        {
            // Clears the own-user row and drops every row's marker bitmap first, because load
            // renders a fresh marker for each row below.
            _myUser = null;
            rriFirstUser.freeMarker();
            foreach (RaceRanking2Item r in spList.Children)
            {
                r.freeMarker();
            }
            double offsetToMe = 0.0;
            // A timeout of -1 waits without limit for the reader lock; because every exception in
            // the body is caught and only traced, the release after the catch is reached on both
            // success and failure.
            GARVATROModel.Instance.DataModel.RaceRankingsMutex.AcquireReaderLock(-1);
            try
            {
                if (GARVATROModel.Instance.DataModel.RaceRankings.Count > 0)
                {
                    rriFirstUser.load(GARVATROModel.Instance.DataModel.RaceRankings[0], true, ForegroundBlack);
                    if (rriFirstUser.OwnUser)
                        _myUser = rriFirstUser;
                }
                // Rows are rebuilt only when their count no longer matches the entries after the
                // leader; otherwise they are reused. With an empty rankings list the target is -1,
                // which never matches, so the list is cleared and stays empty.
                if (spList.Children.Count != GARVATROModel.Instance.DataModel.RaceRankings.Count - 1)
                {
                    spList.Children.Clear();
                    for (int i = 1; i < GARVATROModel.Instance.DataModel.RaceRankings.Count; i++)
                    {
                        RaceRanking2Item rri = new RaceRanking2Item();
                        spList.Children.Add(rri);
                    }
                }
                for (int i = 1; i < GARVATROModel.Instance.DataModel.RaceRankings.Count; i++)
                {
                    // Entry i (from 1) goes into row i - 1, because entry 0 is shown in
                    // rriFirstUser.
                    RaceRanking2Item rri = spList.Children[i - 1] as RaceRanking2Item;
                    rri.load(GARVATROModel.Instance.DataModel.RaceRankings[i], false, ForegroundBlack);
                    if (rri.OwnUser)
                    {
                        _myUser = rri;
                        // The scroll offset is the entry index times the row height, e.g. own user
                        // at i = 3 with 30-pixel rows gives 90.
                        offsetToMe = i * rri.ActualHeight;
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("RaceRanking2::updateList: " + e.Message);
            }
            GARVATROModel.Instance.DataModel.RaceRankingsMutex.ReleaseReaderLock();
            // Subtracts half the viewport height to centre the own row: 90 - 200 / 2 = -10, which
            // the clamp below turns into 0.
            offsetToMe -= lbRanking.ActualHeight / 2.0;
            if (GARVATROModel.Instance.DataModel.TrainingValues.InTraining)
            {
                lbRanking.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                if (_myUser != null)
                    lbRanking.ScrollToVerticalOffset(offsetToMe > 0.0 ? offsetToMe : 0.0);
            }
            else
                lbRanking.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // Reapplies the header brushes after every refresh.
            updateColor();

        }


    }
}
