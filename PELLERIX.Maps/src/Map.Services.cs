/*
 * Connects the map to its outside services: place search, route calculation between way points,
 * and heights of points. Each request reads the settings it needs on the calling thread and runs
 * the service call on a worker task. The answer comes back to the UI thread through
 * Dispatcher.BeginInvoke, where collections and points are changed and the surface is redrawn.
 * Routing answers carry a run number, so only the latest request is shown. Heights are written
 * into the same PointObject instances that were asked for, matched by position in the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using WMGeo;

namespace PELLERIX.Maps
{
    public partial class Map
    {
        #region Search

        /// <summary>
        /// Looks the query up with the location service in the background; the places found
        /// become SearchResultList, the best one SelectedSearchResult, and the map shows them.
        /// </summary>
        public void SearchLocations(string query)
        {
            // The static settings are read before the task starts, so the worker uses the values
            // in force at the time of the call.
            string culture = MapCulture;
            string key = BingMapsKey;
            Task.Run(() => RestServices.findLocations(query, culture, key)).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    Trace.WriteLine("Map::SearchLocations: " + t.Exception.GetBaseException().Message);
                // A failed or cancelled lookup is shown as an empty result, which clears the list
                // and the selected result.
                List<PointObject> found = t.IsFaulted || t.IsCanceled ? new List<PointObject>() : t.Result;
                // The result list and the view belong to the UI thread, so showing the result is
                // sent back through the dispatcher.
                Dispatcher.BeginInvoke(new Action(() => showSearchResult(found)));
            });
        }

        /// <summary>
        /// Replaces the results with found and fits the view. A single place is centred at zoom 14
        /// or more: zoom 16 stays 16, zoom 5 becomes 14. Several places are fitted by their
        /// bounding box. With none, the view stays as it is. The first place becomes
        /// SelectedSearchResult, or null when nothing was found.
        /// </summary>
        private void showSearchResult(List<PointObject> found)
        {
            SearchResultList.Clear();
            Box2D box = new Box2D();
            foreach (PointObject p in found)
            {
                SearchResultList.Add(p);
                box.expand(p.PointGeo2D);
            }
            SelectedSearchResult = found.Count > 0 ? found[0] : null;
            if (found.Count == 1)
                moveTo(found[0].PointGeo2D, Math.Max(_zoom, 14));
            else if (found.Count > 1)
                zoomToGeo(box);
        }

        /// <summary>The places found for the query (waits for the answer); empty when none or on failure.</summary>
        public List<PointObject> SearchLocationsSync(string query)
        {
            string culture = MapCulture;
            string key = BingMapsKey;
            // Blocks the caller until the service answers. An exception from the lookup is logged
            // and turned into an empty list instead of reaching the caller.
            try
            {
                return Task.Run(() => RestServices.findLocations(query, culture, key)).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Map::SearchLocationsSync: " + ex.Message);
                return new List<PointObject>();
            }
        }

        /// <summary>Puts the chosen search result on the map as a point of interest.</summary>
        public void TakeSearchPoint()
        {
            // Only a PointObject selection can be taken; any other selection, or none, does
            // nothing.
            PointObject r = SelectedSearchResult as PointObject;
            if (r == null)
                return;
            // A new POI instance gets the result's name and position, so the search list and the
            // object list never hold the same object.
            PointObject p = new PointObject(PointObject.PointType.POI);
            p.Name = r.Name;
            p.Point = r.Point;
            GeoObjectList.Add(p);
            SelectedObject = p;
            // Adding to GeoObjectList has already subscribed the point and stored an undo step.
            // The height is fetched without raising HeightDataLoaded.
            requestHeights(new List<PointObject>() { p }, false);
        }

        #endregion

        #region Routing

        /// <summary>
        /// Counts routing requests. Each request keeps its number, and its answer is dropped on
        /// arrival if a newer request was started in the meantime.
        /// </summary>
        private int _routingRun;

        /// <summary>
        /// Any change to the way point list asks for a new route; startRouting decides whether one
        /// is needed.
        /// </summary>
        private void WayPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            startRouting();
        }

        private void routingOptionChanged()
        {
            // With fewer than two way points there is no leg to route, so the option only takes
            // effect at the next routing.
            if (Routing.WayPoints.Count > 1)
            {
                // The route is marked stale first so that the NeedRouting check in startRouting
                // lets the new request through.
                Routing.invalidateRoute();
                startRouting();
            }
        }

        /// <summary>Asks the route service for the legs between the way points when the route is stale.</summary>
        private void startRouting()
        {
            if (!Routing.NeedRouting)
                return;
            // Example: a request gets run 3. If a way point changes and run 4 starts before run 3
            // answers, run 3's route is thrown away on the UI thread.
            int run = ++_routingRun;
            // Legs and options are read here on the UI thread, because the dependency properties
            // may not be read from the worker.
            List<KeyValuePair<Point2D, Point2D>> legs = Routing.getLegs();
            bool walking = UseWalkingMode;
            bool shortest = UseShortestWay;
            string key = BingMapsKey;
            Task.Run(async () =>
            {
                List<List<Point2D>> res = new List<List<Point2D>>();
                foreach (KeyValuePair<Point2D, Point2D> leg in legs)
                {
                    // Legs are asked for one after another. A null path for any leg abandons the
                    // whole route, so a partial route is never set.
                    List<Point2D> path = await RestServices.calculateRoute(leg.Key, leg.Value, walking, shortest, key).ConfigureAwait(false);
                    if (path == null)
                        return null;
                    res.Add(path);
                }
                return res;
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    Trace.WriteLine("Map::startRouting: " + t.Exception.GetBaseException().Message);
                // A fault, a cancellation or an abandoned leg all give null, which leaves the
                // current route unchanged.
                List<List<Point2D>> res = t.IsFaulted || t.IsCanceled ? null : t.Result;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (run != _routingRun || res == null)
                        return;
                    Routing.setRoute(res);
                    _surface.InvalidateVisual();
                }));
            });
        }

        #endregion

        #region Heights

        /// <summary>
        /// Flattens a geo object into the PointObjects that carry heights. A route network gives
        /// the points of its segments, followed by its route points. A line gives its vertices in
        /// order, and a point gives itself. Any other type adds nothing. The order matters because
        /// heightsArrived pairs answers with points by index.
        /// </summary>
        private static void collectPoints(GeoObject g, List<PointObject> points)
        {
            if (g is RouteNetwork)
            {
                RouteNetwork net = (RouteNetwork)g;
                foreach (LineObject l in net.RouteSegments)
                    collectPoints(l, points);
                points.AddRange(net.RoutePoints);
            }
            else if (g is LineObject)
            {
                LineObject l = (LineObject)g;
                for (int i = 0; i < l.PointCount; i++)
                    points.Add(l.getPoint(i));
            }
            else if (g is PointObject)
            {
                points.Add((PointObject)g);
            }
        }

        /// <summary>
        /// Forgets the heights of the object's points and asks Elevation for new ones; they arrive
        /// later (HeightDataLoaded). False when there is nothing to ask for or no Elevation.
        /// </summary>
        public bool resetHeightData(GeoObject g)
        {
            List<PointObject> points = new List<PointObject>();
            // A null object gives no points, so the method returns false.
            if (g != null)
                collectPoints(g, points);
            if (points.Count == 0 || Elevation == null)
                return false;
            foreach (PointObject p in points)
            {
                // Point is read, changed and written back as a whole. Z becomes the no-elevation
                // marker, and it stays that way if no answer arrives.
                Point3D q = p.Point;
                q.Z = WMGeo.WMGeo.NO_ELEVATION_VALUE;
                p.Point = q;
            }
            return requestHeights(points, true);
        }

        /// <summary>Asks Elevation for the heights of the points and sets them when they arrive.</summary>
        private bool requestHeights(List<PointObject> points, bool raiseLoaded)
        {
            // Elevation is read once, so the null check and the request use the same provider.
            ElevationProvider el = Elevation;
            if (el == null || points.Count == 0)
                return false;
            // The positions are copied in the same order as points; heightsArrived pairs the
            // answers with points by this order.
            List<Point3D> pts = new List<Point3D>(points.Count);
            foreach (PointObject p in points)
                pts.Add(p.Point);
            try
            {
                // The callback's thread is not assumed, so writing the heights is sent to the UI
                // thread.
                el.GetHeightValuesAsync(pts, points, (res, state) =>
                {
                    Dispatcher.BeginInvoke(new Action(() => heightsArrived(points, res, raiseLoaded)));
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Map::requestHeights: " + ex.Message);
                // Only an exception thrown while starting the request is caught here. The caller
                // then gets false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes each arrived height into the point at the same index; X and Y stay as they are.
        /// With a null result, or fewer answers than points, the remaining points keep their
        /// current Z. The view is redrawn and SelectedObjectGeoChanged is raised in every case.
        /// HeightDataLoaded is raised only for requests from resetHeightData.
        /// </summary>
        private void heightsArrived(List<PointObject> points, List<Point3D> res, bool raiseLoaded)
        {
            if (res != null)
            {
                for (int i = 0; i < points.Count && i < res.Count; i++)
                {
                    Point3D p = points[i].Point;
                    p.Z = res[i].Z;
                    points[i].Point = p;
                }
            }
            _surface.InvalidateVisual();
            if (raiseLoaded)
                raise(HeightDataLoaded);
            raise(SelectedObjectGeoChanged);
        }

        #endregion

        /// <summary>Writes the visible objects of the map to a GPX file.</summary>
        public void SaveGPXFile(string fileName)
        {
            // Writes UTF-8 without a byte order mark and overwrites an existing file. The writer
            // is closed even if GpxFile.Write throws, and the exception goes on to the caller.
            using (StreamWriter w = new StreamWriter(fileName, false, new System.Text.UTF8Encoding(false)))
            {
                GpxFile.Write(GeoObjectList, w);
            }
        }
    }
}
