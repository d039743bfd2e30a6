/*
 * Lists the geo objects of a Map that is set as the control's DataContext, and lets the user zoom
 * to the selected one or ask for its deletion. When the DataContext becomes a Map, the control
 * subscribes to the map's selection changes and refreshes its list box. Zooming reads
 * Map.SelectedObject directly, while deletion is only announced through an event for the host to
 * carry out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PELLERIX.Maps;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for ObjectList.xaml
    /// </summary>
    public partial class ObjectList : UserControl
    {
        public ObjectList()
        {
            InitializeComponent();
            DataContextChanged += new DependencyPropertyChangedEventHandler(ObjectList_DataContextChanged);
        }

        /// <summary>
        /// Any DataContext that is not a Map leaves the control without selection updates.
        /// </summary>
        private void ObjectList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is Map)
            {
                (DataContext as Map).SelectedObjectChanged += new EventHandler(ObjectList_SelectedObjectChanged);
            }
        }

        /// <summary>
        /// Blocks re-entry: a selection change raised while the list box is refreshing returns at
        /// once instead of starting another refresh.
        /// </summary>
        bool inChanged = false;
        private void ObjectList_SelectedObjectChanged(object sender, EventArgs e)
        {
            if (inChanged)
                return;
            inChanged = true;
            lbObjects.Items.Refresh();
            inChanged = false;
        }

        /// <summary>
        /// Ordert die Liste neu
        /// </summary>
        public void Refresh()
        {
            lbObjects.Items.Refresh();
        }

        /// <summary>
        /// Löscht das GeoObject
        /// </summary>
        public event EventHandler DeleteObject;


        private void miDelete_Click(object sender, RoutedEventArgs e)
        {
            // The event carries null arguments, so handlers must find the object to delete
            // themselves; the control removes nothing on its own.
            if (DeleteObject != null)
                DeleteObject(this, null);
        }

        /// <summary>
        /// Double-click and the zoom button behave the same: the map zooms to the selected object's
        /// bounding box, and nothing happens when no object is selected.
        /// </summary>
        private void lbObjects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is Map)
            { 
                Map m = DataContext as Map;
                GeoObject go = m.SelectedObject;
                if (go != null)
                {
                    m.zoomTo(go.BoundingBox);
                }
            }
        }

        private void btZoomToObject_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is Map)
            {
                Map m = DataContext as Map;
                GeoObject go = m.SelectedObject;
                if (go != null)
                {
                    m.zoomTo(go.BoundingBox);
                }
            }
        }
    }
}
