/*
 * Keeps an observable list of series and passes each change on to its parent graph. Added items go
 * to Graph.AddSeries with their index in the list, removed items go to RemoveSeries, and a reset
 * calls ClearSeries. Moves are not passed on. With no parent graph set, the list changes without
 * telling any graph.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace PELLERIX.Chart.DX
{
	public class SeriesCollection : ObservableCollection<Series>
	{
		Graph _parentGraph = null;

		internal Graph ParentGraph
		{
			get
			{
				return _parentGraph;
			}
			set
			{
				_parentGraph = value;

			}
		}

		internal SeriesCollection(Graph parent)
		{
			_parentGraph = parent;
			this.CollectionChanged += SeriesCollection_CollectionChanged;
		}

		/// <summary>
		/// Hides the base Clear, so it runs only when called through a SeriesCollection reference.
		/// The Reset event raised by base.Clear leads to a second ClearSeries call.
		/// </summary>
		public new void Clear()
		{
			if (_parentGraph != null)
			{
				_parentGraph.ClearSeries();
			}
			base.Clear();
		}

		void SeriesCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_parentGraph != null)
			{
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
						// Indices follow the list positions; for example, two items added at
						// NewStartingIndex 2 go to the graph at 2 and 3.
						for (var i = 0; i < e.NewItems.Count; i++)
						{
							_parentGraph.AddSeries(e.NewItems[i] as Series, e.NewStartingIndex + i);
						}
						break;
					case NotifyCollectionChangedAction.Move:
						break;
					case NotifyCollectionChangedAction.Remove:
						foreach (var series in e.OldItems)
						{
							_parentGraph.RemoveSeries(series as Series);
						}
						break;
					case NotifyCollectionChangedAction.Replace:
						// Old series are removed from the graph before the new ones are added at
						// the same index.
						foreach (var series in e.OldItems)
						{
							_parentGraph.RemoveSeries(series as Series);
						}
						for (var i = 0; i < e.NewItems.Count; i++)
						{
							_parentGraph.AddSeries(e.NewItems[i] as Series, e.NewStartingIndex + i);
						}
						break;
					case NotifyCollectionChangedAction.Reset:
						_parentGraph.ClearSeries();
						break;
					default:
						break;
				}
			}
		}
	}
}
