/*
 * Search box for a Map set as DataContext. The query is run by a SearchCommand supplied from
 * outside, the result list box is refreshed when the map's selected search result changes, and two
 * menu actions hand the selection back to the host through events that carry no data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PELLERIX.Maps;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for SearchControl.xaml
    /// </summary>
    public partial class SearchControl : UserControl
    {
        public SearchControl()
        {
            InitializeComponent();
            DataContextChanged +=new DependencyPropertyChangedEventHandler(SearchControl_DataContextChanged);
        }

        private void SearchControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Removing before adding keeps a single subscription when the same Map is assigned
            // again, since removing a handler that is not attached does nothing.
            if (DataContext is Map)
            {
                (DataContext as Map).SelectedSearchResultChanged -= new EventHandler(SearchControl_SelectedSearchResultChanged);
                (DataContext as Map).SelectedSearchResultChanged += new EventHandler(SearchControl_SelectedSearchResultChanged);
            }
        }

        /// <summary>
        /// Makes the handler ignore a selection change raised while the list box is already
        /// refreshing.
        /// </summary>
        bool inChanged = false;

        private void SearchControl_SelectedSearchResultChanged(object sender, EventArgs e)
        {
            if (inChanged)
                return;
            inChanged = true;
            lbSearchResult.Items.Refresh();
            inChanged = false;
        }


        /// <summary>
        /// Letzte Suchanfrage
        /// </summary>
        public string QueryText
        {
            get { return tbSearch.Text; }
            set { tbSearch.Text = value; }
        }

        /// <summary>
        /// Kommando das ausgeführt wird beim starten der Suche
        /// </summary>
        public System.Windows.Input.ICommand SearchCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Ausgewählten GeoObject wurde "Übernehmen" (bzw Search.SelectedObject)
        /// </summary>
        public event EventHandler TakeObject;

        /// <summary>
        /// Ausgewählten GeoObject soll als Routenpunkt genutzt werden (bzw Search.SelectedObject)
        /// </summary>
        public event EventHandler ObjectForRoute;


        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only text never runs the command; the command gets a null
            // parameter and must take the query from elsewhere, such as QueryText.
            if (SearchCommand != null && tbSearch.Text.Trim() != "")
                SearchCommand.Execute(null);
        }

        private void tbSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return runs the same command as the button, under the same non-blank rule; other
            // keys pass through unhandled.
            if (tbSearch.Text.Trim() != "")
            {
                if (e.Key == Key.Return || e.Key == Key.Return)
                {
                    if (SearchCommand != null)
                        SearchCommand.Execute(null);
                }
            }
        }

        private void miTake_Click(object sender, RoutedEventArgs e)
        {
            // Both events pass this control as sender and null arguments, so handlers must look up
            // the selected object themselves.
            if (TakeObject != null)
                TakeObject(this, null);
        }

        private void miRoute_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectForRoute != null)
                ObjectForRoute(this, null);
        }

    }
}
