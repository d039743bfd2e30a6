/*
 * Keeps a parent Graph in step with an observable list of series: its own CollectionChanged
 * handler turns adds, removals, replacements and resets into AddSeries, RemoveSeries and
 * ClearSeries calls on that Graph. Without a parent, changes affect only the list itself.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace PELLERIX.Chart.Helix
{
    public class SeriesCollection : ObservableCollection<Series>
    {
        private Graph _parentGraph;
        internal Graph ParentGraph
        {
            get { return _parentGraph; }
            set { _parentGraph = value; }
        }

        internal SeriesCollection(Graph parent) : base()
        {
            _parentGraph = parent;
            this.CollectionChanged += SeriesCollection_CollectionChanged;
        }

        /// <summary>
        /// Hides Collection&lt;T&gt;.Clear rather than overriding it, so a call through a
        /// base-typed reference skips this method; base.Clear then raises Reset, which the handler
        /// also maps to ClearSeries.
        /// </summary>
        public void Clear()
        {
            if( _parentGraph != null )
                _parentGraph.ClearSeries();

            base.Clear();
        }

        private void SeriesCollection_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            if( _parentGraph != null )
            {
                switch( e.Action )
                {
                case NotifyCollectionChangedAction.Add:
                    foreach( Series series in e.NewItems )
                        _parentGraph.AddSeries( series );

                    break;

                // Reordering leaves the Graph untouched.
                case NotifyCollectionChangedAction.Move:
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach( Series series in e.OldItems )
                        _parentGraph.RemoveSeries( series );

                    break;

                // Old series are removed before new ones are added, so a series replaced by itself
                // ends up added to the Graph.
                case NotifyCollectionChangedAction.Replace:
                    foreach( Series series in e.OldItems )
                        _parentGraph.RemoveSeries( series );

                    foreach( Series series in e.NewItems )
                        _parentGraph.AddSeries( series );

                    break;

                case NotifyCollectionChangedAction.Reset:
                    _parentGraph.ClearSeries();
                    break;
                }
            }
        }
    }
}
