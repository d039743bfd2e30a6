/*
 * Keeps each StripItem's ParentSeries pointing at the owning Strips while the item is in the
 * collection, and sets it to null once the item leaves. After every change, the collection asks
 * the series to refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace PELLERIX.Chart.DX
{
    public class StripsItemCollection : ObservableCollection<StripItem>
    {
        private Strips _parent;
        internal StripsItemCollection(Strips p)
        {
            _parent = p;
            CollectionChanged += StripsItemCollection_CollectionChanged;
        }

        private void StripsItemCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only null when the collection was built with a null series; in that case no item is
            // touched.
            if (_parent == null)
                return;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var i in e.NewItems)
                    {
                        ((StripItem)i).ParentSeries = _parent;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var i in e.OldItems)
                    {
                        ((StripItem)i).ParentSeries = null;
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (var i in e.OldItems)
                    {
                        ((StripItem)i).ParentSeries = null;
                    }
                    foreach (var i in e.NewItems)
                    {
                        ((StripItem)i).ParentSeries = _parent;
                    }
                    break;
                // Moves and resets change no membership links here. For a reset raised by Clear,
                // the items are unlinked before the event is raised.
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
            }

            _parent.DoAutoRefresh();
        }

        /// <summary>
        /// Declared without override, so it runs only when called through a StripsItemCollection
        /// reference. It unlinks the items first because the Reset event carries no OldItems to
        /// unlink.
        /// </summary>
        public void Clear()
        {
            if (_parent != null)
            {
                foreach (StripItem i in Items)
                {
                    i.ParentSeries = null;
                }
                _parent.DoAutoRefresh();
            }
            base.Clear();
        }
    }
}
