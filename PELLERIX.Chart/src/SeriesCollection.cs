/*
 * Keeps a Graph in step with an observable list of series. Each Add, Remove or Replace
 * notification becomes AddSeries and RemoveSeries calls on the parent graph, and on Replace the
 * old series are removed before the new ones are added. A Reset is ignored by the handler, so
 * Clear calls the graph's ClearSeries itself before emptying the list. Nothing is forwarded while
 * the parent graph is null.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;


namespace PELLERIX.Chart
{
    public class SeriesCollection : System.Collections.ObjectModel.ObservableCollection<Series>
    {

        internal SeriesCollection(Graph parent)
            : base()
        {
            _parentGraph = parent;
            // Subscribes to its own notifications so that every later change to the list reaches
            // the graph.
            this.CollectionChanged += this.SeriesCollection_CollectionChanged;
        }

        private Graph _parentGraph;
        internal Graph ParentGraph
        {
            get { return _parentGraph; }
            set { _parentGraph = value; }
        }

        /// <summary>
        /// Has the same signature as the inherited non-virtual Clear and so hides it. A caller
        /// holding this object as an ObservableCollection reaches the base Clear, which skips
        /// ClearSeries.
        /// </summary>
        public void Clear()
        {
            if (_parentGraph != null)
                _parentGraph.ClearSeries();

            base.Clear();
        }

        void SeriesCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_parentGraph != null)
            {
                switch (e.Action)
                {
                    // Move leaves the set of series unchanged, and a Reset from Clear follows the
                    // ClearSeries call already made there.
                    case NotifyCollectionChangedAction.Move:
                    case NotifyCollectionChangedAction.Reset:
                        break;

                    case NotifyCollectionChangedAction.Add:
                        foreach (Series s in e.NewItems)
                        {
                            _parentGraph.AddSeries(s);
                        }

                        break;

                    case NotifyCollectionChangedAction.Remove:
                        foreach (Series s in e.OldItems)
                        {
                            _parentGraph.RemoveSeries(s);
                        }

                        break;

                    case NotifyCollectionChangedAction.Replace:
                        foreach (Series s in e.OldItems)
                        {
                            _parentGraph.RemoveSeries(s);
                        }
                        foreach (Series s in e.NewItems)
                        {
                            _parentGraph.AddSeries(s);
                        }

                        break;

                }
            }

        }

    }
}
