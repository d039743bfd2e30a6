/*
 * Holds a graph's axes and asks the owning Graph to refresh its axes after any change to the
 * collection; with no parent, changes are only stored.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace PELLERIX.Chart
{
    /// <summary>
    /// Represents the collection of <see cref="Axis"/> items.
    /// </summary>
    public class AxisCollection : ObservableCollection<Axis>
    {
        private Graph _parent = null;
        internal Graph ParentGraph
        {
            get { return _parent; }
            set { _parent = value; }
        }

        internal AxisCollection(Graph parent)
        {
            this._parent = parent;
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(AxisCollection_CollectionChanged);
        }

        /// <summary>
        /// Clears the current collection. 
        /// </summary>
        public new void Clear()
        {
            // Declared with new, so this runs only when called through an AxisCollection
            // reference; base.Clear then raises a Reset, and the handler forwards that to
            // UpdateAxis as well.
            if (this._parent != null)
                this._parent.UpdateAxis();
            base.Clear();
        }

        void AxisCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_parent == null)
                return;

            this._parent.UpdateAxis();
        }
    }
}
