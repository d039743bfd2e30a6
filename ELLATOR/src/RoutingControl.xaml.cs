/*
 * Lets the user build a route on a Map set as DataContext, either by placing waypoints with the
 * mouse or by searching a start and an end place by name, and then turns the finished route into
 * ordinary map objects. When the DataContext becomes a Map, the control listens to the routing's
 * changes to refresh its list and binds the map's walking and shortest-way options to two menu
 * items. Ending the route copies the route line and the waypoints into the map's object list,
 * clears the routing and raises EndRouting.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using PELLERIX.Maps;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for RoutingControl.xaml
    /// </summary>
    public partial class RoutingControl : UserControl
    {
        public RoutingControl()
        {
            InitializeComponent();
            DataContextChanged += new DependencyPropertyChangedEventHandler(RoutingControl_DataContextChanged);
        }

        private void RoutingControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null && DataContext is Map)
            { 
                Map m = DataContext as Map;
                m.Routing.ObjectChanged += new EventHandler(Routing_ObjectChanged);
                m.Routing.WayPoints.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(WayPoints_CollectionChanged);
                // Two-way bindings are set on the Map with the menu items as source, so toggling a
                // menu item changes the map option, and a change on the map updates the check
                // mark.
                m.SetBinding(Map.UseWalkingModeProperty, new Binding() { Path = new PropertyPath("IsChecked"), Source = miWalkingMode, Mode = BindingMode.TwoWay });
                m.SetBinding(Map.UseShortestWayProperty, new Binding() { Path = new PropertyPath("IsChecked"), Source = miShortestWay, Mode = BindingMode.TwoWay });
                m.Routing.SelectedObjectChanged += new EventHandler(Routing_SelectedObjectChanged);
            }
        }

        /// <summary>
        /// Guards against re-entry while the list box refreshes in response to a selection change.
        /// </summary>
        bool inChanged = false;
        private void Routing_SelectedObjectChanged(object sender, EventArgs e)
        {
            if (inChanged)
                return;
            inChanged = true;
            lbRouting.Items.Refresh();
            inChanged = false;
        }

        /// <summary>
        /// Adding or removing a waypoint, and any routing object change, simply refresh the list
        /// box.
        /// </summary>
        private void WayPoints_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            lbRouting.Items.Refresh();
        }

        /// <summary>
        /// Ordert die Liste neu
        /// </summary>
        public void Refresh()
        {
            lbRouting.Items.Refresh();
        }

        private void Routing_ObjectChanged(object sender, EventArgs e)
        {
            lbRouting.Items.Refresh();
        }

        /// <summary>
        /// Beendet den Punkt setzen Modus
        /// </summary>
        public void uncheckNewPointAction()
        {
            // If the button was checked, this fires btNewPoint_Unchecked, which sets the map's
            // mouse action back to None.
            btNewPoint.IsChecked = false;
        }

        private void btNewPoint_Checked(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
                (DataContext as Map).CurrentMouseAction = Map.MouseAction.CreateRouteWayPoint;
         }

        private void btNewPoint_Unchecked(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
                (DataContext as Map).CurrentMouseAction = Map.MouseAction.None;
        }

        private void btDeletePoint_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                // Leaves waypoint placement mode before acting, as the other actions of this
                // control do.
                uncheckNewPointAction();
                Map m = DataContext as Map;
                GeoObject go = m.Routing.SelectedObject;
                // Only a selected waypoint is removed; any other selected routing object, or no
                // selection, leaves the list unchanged.
                if (go != null && go is RouteWayPointObject)
                {
                    m.Routing.WayPoints.Remove(go as RouteWayPointObject);
                }
            }
        }

        public event EventHandler EndRouting;

        private void btEndRouting_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                uncheckNewPointAction();
                Map m = DataContext as Map;
                // Needs at least two waypoints and a route that is not waiting for recalculation;
                // otherwise the click only leaves placement mode.
                if (m.Routing.WayPoints.Count > 1 && !m.Routing.NeedRouting)
                {
                    LineObject lo = new LineObject();
                    lo.Name = "Routing";
                    // Points of all segments are appended in segment order, giving one line for
                    // the whole route.
                    foreach (RouteSegment seg in m.Routing.RouteSegments)
                    {
                        for (int i = 0; i < seg.PointCount; i++)
                        {
                            lo.addPoint(seg.getPoint(i));
                        }
                    }
                    // The bounding box is computed before the line is added and is reused for the
                    // final zoom; resetHeightData runs on the finished line.
                    lo.calculateBoundingBox();
                    m.resetHeightData(lo);
                    m.GeoObjectList.Add(lo);
                    // Each waypoint becomes a separate POI point object with its name and
                    // position, copied before Routing.Clear runs.
                    foreach (RouteWayPointObject poi in m.Routing.WayPoints)
                    {
                        PointObject p = new PointObject(PointObject.PointType.POI);
                        p.Name = poi.Name;
                        p.Point = poi.Point;
                        p.calculateBoundingBox();
                        m.GeoObjectList.Add(p);
                    }
                    // Clearing happens only after all data has been copied, and EndRouting is
                    // raised with null arguments before the zoom.
                    m.Routing.Clear();
                    if (EndRouting != null)
                        EndRouting(this, null);
                    m.zoomTo(lo.BoundingBox);
                }
            }
        }


        private void tbRoute_Click(object sender, RoutedEventArgs e)
        {
            // Both fields must hold non-blank text; the searches run synchronously, and the end
            // place is searched only when the start was found.
            if (DataContext != null && tbStart.Text.Trim() != "" && tbEnd.Text.Trim() != "")
            {
                uncheckNewPointAction();
                Map m = DataContext as Map;
                // Any earlier route is cleared even if a search below fails.
                m.Routing.Clear();
                
                List<PointObject> startList = m.SearchLocationsSync(tbStart.Text.Trim());
                if (startList.Count > 0)
                {
                    List<PointObject> endList = m.SearchLocationsSync(tbEnd.Text.Trim());
                    if (endList.Count > 0)
                    {
                        RouteWayPointObject wpo = new RouteWayPointObject();
                        // Only the first search result of each list is used; when elevation data
                        // is available, Z is replaced by the terrain height at the point's X and
                        // Y.
                        WMGeo.Point3D P = startList[0].Point;
                        if (m.Elevation != null)
                            P.Z = m.Elevation.GetHeightValue(new WMGeo.Point2D(P.X, P.Y));
                        wpo.Point = P;
                        wpo.calculateBoundingBox();
                        wpo.Name = startList[0].Name;

                        m.Routing.WayPoints.Add(wpo);

                        wpo = new RouteWayPointObject();
                        P = endList[0].Point;
                        if (m.Elevation != null)
                            P.Z = m.Elevation.GetHeightValue(new WMGeo.Point2D(P.X, P.Y));
                        wpo.Point = P;
                        wpo.calculateBoundingBox();
                        wpo.Name = endList[0].Name;

                        m.Routing.WayPoints.Add(wpo);
                        // Zooms to a box that covers both new waypoints.
                        m.Routing.calculateBoundingBox();
                        m.zoomTo(m.Routing.BoundingBox);
                    }
                    else
                    {
                        GARVATRO.Controls.MessageBoxControl.ShowError("Ziel nicht gefunden");
                    }
                }
                else
                {
                    GARVATRO.Controls.MessageBoxControl.ShowError("Start nicht gefunden");
                }
            }
        }

        private void tbStart_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return in the start field moves focus to the end field when the start text is not
            // blank.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                if (tbStart.Text.Trim() != "")
                    tbEnd.Focus();
            }
        }

        private void tbEnd_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                if (tbEnd.Text.Trim() != "")
                {
                    // Return in the end field focuses an empty start field, or otherwise starts
                    // the search; tbRoute_Click ignores its null arguments.
                    if (tbStart.Text.Trim() == "")
                        tbStart.Focus();
                    else
                       tbRoute_Click(null, null);
                }
            }

        }

        private void lbRouting_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DataContext != null)
            {
                // Double-click also leaves placement mode, then zooms only when the selection is a
                // waypoint.
                uncheckNewPointAction();
                Map m = DataContext as Map;
                GeoObject go = m.Routing.SelectedObject;
                if (go != null && go is RouteWayPointObject)
                {
                    m.zoomTo(go.BoundingBox);
                }
            }
            
        }

    }
}
