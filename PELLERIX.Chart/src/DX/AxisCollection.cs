/*
 * Keeps the owning Graph in step with the axis list. Add and replace events call AddAxis for the
 * new axes, remove and replace events call RemoveAxis for the old ones, and a reset calls
 * ClearAxis. Move events leave the graph unchanged.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Controls;
using PELLERIX.Chart.DX.Elements2D;

namespace PELLERIX.Chart.DX
{
  /// <summary>
  /// collection of axis controls used
  /// </summary>
  public class AxisCollection : System.Collections.ObjectModel.ObservableCollection<Axis>
  {
    #region implemnentation
    private Graph _parent;
    internal Graph ParentGraph { get { return _parent; } set { _parent = value; } }

    internal AxisCollection(Graph parent)
    {
      _parent = parent;
      CollectionChanged += AxisCollection_CollectionChanged;
    }

    #endregion
    /// <summary>
    /// clears all axis
    /// </summary>
    new public void Clear()
    {
      // Calling Clear through this type reaches ClearAxis twice: once here and once through the
      // Reset event that base.Clear raises. A Clear called through a base-type reference takes
      // only the event path.
      _parent.ClearAxis();
      base.Clear();
    }

    private void AxisCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      if (_parent == null) return;
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          foreach (var it in e.NewItems)
          {
            _parent.AddAxis((Axis)it);
          }
          break;

        case NotifyCollectionChangedAction.Remove:
          foreach (var it in e.OldItems)
          {
            _parent.RemoveAxis((Axis)it);
          }
          break;

        case NotifyCollectionChangedAction.Replace:
          // Replace removes the old axes before adding the new ones.
          foreach (var it in e.OldItems)
          {
            _parent.RemoveAxis((Axis)it);
          }
          foreach (var it in e.NewItems)
          {
            _parent.AddAxis((Axis)it);
          }
          break;

        case NotifyCollectionChangedAction.Reset:
          _parent.ClearAxis();
          break;

        default:
          break;
      }

    }
  }
}
