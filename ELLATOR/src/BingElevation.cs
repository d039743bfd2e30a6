/*
 * Looks up ground height for map points from the Bing elevation data singleton. Each lookup starts
 * at detail level 14, or at a level the caller gives, and steps down one level at a time until a
 * height comes back. If no level answers, the result is WMGeo.NO_ELEVATION_VALUE. The Point3D
 * overloads ignore Z and delegate to the Point2D versions. The batch method picks one level from
 * the first point and writes heights into Z in place. The async method runs that batch on the 3D
 * map's dispatcher, or on a task when there is no map, and then passes the list and state to the
 * callback.
 */
using System;
using System.Collections.Generic;
using Microsoft.MapPoint.Rendering3D;
using System.Threading.Tasks;
using PELLERIX.Maps;
using PELLERIX.Common;

namespace GARVATRO
{
    /// <summary>
    /// implementation of ElevationProvider based on BingMaps
    /// </summary>
    public class BingElevation : ElevationProvider
    {
        public override double GetHeightValue(WMGeo.Point2D p)
        {
            // Stays NO_ELEVATION_VALUE unless some level returns a height.
            double res = WMGeo.WMGeo.NO_ELEVATION_VALUE;

            int level = 14;
            bool found = false;
            // Level 0 is never queried. For example, if levels 14 and 13 return null and 12
            // returns a value, level is decremented twice and the height comes from level 12.
            while (!found && level > 0)
            {
                double? h = null;
                try
                {
                    // Y is passed first and X second. An exception is treated the same as a
                    // missing value, so the loop falls through to the next coarser level.
                    h = BingView.ElevationData.Instance.getHeightValue(LatLon.CreateUsingDegrees(p.Y, p.X), level);
                }
                catch (Exception)
                {
                }

                if (h != null)
                {
                    res = (double)h;
                    // The raw height is wrapped as a LatLonAlt at the same position, and its
                    // AltitudeAboveSeaLevel is what gets returned.
                    res = LatLonAlt.CreateUsingDegrees(p.Y, p.X, res).AltitudeAboveSeaLevel;
                    found = true;
                }
                else
                {
                    level--;
                }
            }
            return res;
        }

        public override double GetHeightValue(WMGeo.Point3D p)
        {
            return GetHeightValue(new WMGeo.Point2D(p.X, p.Y));
        }

        /// <summary>
        /// Same descent as the level-14 overload, but it starts at the caller's level. A level of 0
        /// or less queries nothing and returns NO_ELEVATION_VALUE.
        /// </summary>
        public override double GetHeightValue(WMGeo.Point2D p, int level)
        {
            double res = WMGeo.WMGeo.NO_ELEVATION_VALUE;

            bool found = false;
            while (!found && level > 0)
            {
                double? h = null;
                try
                {
                    h = BingView.ElevationData.Instance.getHeightValue(LatLon.CreateUsingDegrees(p.Y, p.X), level);
                }
                catch (Exception)
                {
                }

                if (h != null)
                {
                    res = (double)h;
                    res = LatLonAlt.CreateUsingDegrees(p.Y, p.X, res).AltitudeAboveSeaLevel;
                    found = true;
                }
                else
                {
                    level--;
                }
            }
            return res;
        }

        public override double GetHeightValue(WMGeo.Point3D p, int level)
        {
            return GetHeightValue(new WMGeo.Point2D(p.X, p.Y), level);
        }

        /// <summary>
        /// Finds the first level, from 14 downward, that has data for the point, and returns 0 if
        /// none has. Unlike the height lookups, there is no try/catch here, so a lookup exception
        /// reaches the caller.
        /// </summary>
        public override int GetLevel(WMGeo.Point2D p)
        {
            int level = 14;
            bool found = false;
            while (!found && level > 0)
            {
                double? h = BingView.ElevationData.Instance.getHeightValue(LatLon.CreateUsingDegrees(p.Y, p.X), level);

                if (h != null)
                {
                    found = true;
                }
                else
                {
                    level--;
                }
            }
            return level;
        }

        public override int GetLevel(WMGeo.Point3D p)
        {
            return GetLevel(new WMGeo.Point2D(p.X, p.Y));
        }

        public override void GetHeightValues(ref List<WMGeo.Point3D> points)
        {
            if (points.Count <= 0) return; // nothing to do

            // The whole batch uses the level that answers for the first point. GetLevel is called
            // outside the try, so an exception from it is not swallowed here.
            int level = GetLevel(points[0]);

            try
            {
                List<LatLon> coord = new List<LatLon>();
                foreach (WMGeo.Point3D point in points)
                {
                    coord.Add(LatLon.CreateUsingDegrees(point.Y, point.X));
                }
                List<double?> res = BingView.ElevationData.Instance.getHeightValues(coord, level);
                // Heights are written only when one result exists per input point. On a count
                // mismatch, or on any exception, the points keep their existing Z values.
                if (points.Count == res.Count)
                {
                    for (int i = 0; i < points.Count; ++i)
                    {
                        WMGeo.Point3D p = points[i];
                        // A null entry becomes NO_ELEVATION_VALUE. The modified element is stored
                        // back at index i so the list holds the updated Z.
                        p.Z = res[i] != null ? (double)res[i] : WMGeo.WMGeo.NO_ELEVATION_VALUE;
                        points[i] = p;
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        public override void GetHeightValuesAsync(List<WMGeo.Point3D> points, object state, ElevationProvider.GetHeightValuesCallback callback)
        {
            // With a 3D map, the lookup runs on its dispatcher. Otherwise a background task is
            // started. In both branches the callback receives the list, which may be unchanged if
            // the lookup failed.
            if (GARVATROModel.Instance.AnimationControl.Map3D != null)
            {
                GARVATROModel.Instance.AnimationControl.Map3D.CallOnDispatcher(() =>
                {
                    List<WMGeo.Point3D> pSend = points;
                    try
                    {
                        GetHeightValues(ref pSend);
                    }
                    catch (Exception)
                    {
                    }
                    Helper.callDispatcherDelegate(callback, pSend, state);
                });
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    List<WMGeo.Point3D> pSend = points;
                    try
                    {
                        GetHeightValues(ref pSend);
                    }
                    catch (Exception)
                    {
                    }
                    Helper.callDispatcherDelegate(callback, pSend, state);
                });
            }
        }


    }
}
