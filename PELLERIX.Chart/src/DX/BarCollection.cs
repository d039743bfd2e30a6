/*
 * Keeps a MultiBarSeries in step with this list of bars. Adds, removes and replaces become addBar
 * and removeBar calls on the owning series, and each change then ends in one DoAutoRefresh. Moves
 * and resets only trigger the refresh, so Clear detaches the bars itself first.
 */
namespace PELLERIX.Chart.DX
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    using SharpDX;
    using System.Windows.Media.Media3D;

    public class BarCollection : ObservableCollection<Bar>
    {
        /// <summary>
        /// When null, changes are not forwarded and no refresh runs.
        /// </summary>
        MultiBarSeries _parent;

        internal BarCollection(MultiBarSeries p)
        {
            _parent = p;
            // Subscribing here means even the Reset raised by Clear reaches the handler.
            CollectionChanged += _BarCollection_CollectionChanged;
        }

        private void _BarCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_parent != null)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (Bar ee in e.NewItems)
                        {
                            _parent.addBar(ee);
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (Bar ee in e.OldItems)
                        {
                            _parent.removeBar(ee);
                        }
                        break;
                    // Old bars go first, so setting this[0] removes the previous bar before adding
                    // its replacement.
                    case NotifyCollectionChangedAction.Replace:
                        foreach (Bar ee in e.OldItems)
                        {
                            _parent.removeBar(ee);
                        }
                        foreach (Bar ee in e.NewItems)
                        {
                            _parent.addBar(ee);
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        break;
                }
                // Runs once per event, after all bars in it are forwarded.
                _parent.DoAutoRefresh();
            }
        }

        public void Clear()
        {
            if (_parent != null)
            {
                // Bars must leave the series before base.Clear, because its Reset event carries no
                // OldItems.
                foreach (var ee in this.Items)
                {
                    _parent.removeBar(ee);
                }
            }
            // The Reset raised here runs the single refresh.
            base.Clear();
        }
    }
}
