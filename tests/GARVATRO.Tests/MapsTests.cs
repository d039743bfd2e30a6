/*
 * Exercises the map geometry without the WPF map control. The courseLine helper sets the static
 * CoordConvert.CurrentUTMZone from the first point and copies it to the line before adding points,
 * so every point is projected into that one zone. The tests then edit lines by inserting,
 * removing, reversing, simplifying and splitting, and check that ranges, legs and end IDs follow
 * their points. They also build route networks from segments or junction edits, drive a Routing
 * between stale and answered states, read search and route answers given as JSON text, and write
 * GPX.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using PELLERIX.Maps;
using WMGeo;
using Xunit;

namespace GARVATRO.Tests
{
    /// <summary>
    /// The geometry of PELLERIX.Maps as the map editor uses it (lines of course points, ranges,
    /// legs, route networks, routing, search answers, GPX). The Map control itself is WPF and is not
    /// built here; its edits are the internal line and network operations tested below.
    /// </summary>
    public class MapsTests
    {
        /// <summary>
        /// The no-elevation marker: location parsing gives it to points that have no height, and
        /// GPX writing leaves out the ele element for it.
        /// </summary>
        private const double NoHeight = WMGeo.WMGeo.NO_ELEVATION_VALUE;

        /// <summary>A line loaded the way MapEditor loads a course: zone first, then one point after the other.</summary>
        private static LineObject courseLine(params Point3D[] pts)
        {
            LineObject line = new LineObject();
            // The zone is set before any point is created because createWaypointGeo projects into
            // the line's zone. CurrentUTMZone is static, so each call to this helper changes it
            // for whatever runs next.
            CoordConvert.CurrentUTMZone = CoordConvert.GetZoneFromGeo(pts[0]);
            line.UTMZone = CoordConvert.CurrentUTMZone;
            foreach (Point3D p in pts)
                line.addPoint(PointObject.createWaypointGeo(p, null, line));
            return line;
        }

        /// <summary>n points going north from 9 E 48 N, step degrees of latitude apart.</summary>
        private static Point3D[] north(int n, double step)
        {
            // Heights rise by one metre per point (400, 401, …), so an interpolated height shows
            // where an inserted point lies.
            Point3D[] pts = new Point3D[n];
            for (int i = 0; i < n; i++)
                pts[i] = new Point3D(9.0, 48.0 + i * step, 400 + i);
            return pts;
        }

        [Fact]
        public void CourseLine_LengthAndBoxFromItsPoints()
        {
            // 0.01 degrees of latitude at 48 N are about 1112 m
            LineObject line = courseLine(north(3, 0.01));

            // All three points are kept as given.
            Assert.Equal(3, line.PointCount);
            // Two steps of about 1112 m give about 2.224 km, which the range 2.21–2.23 accepts.
            Assert.InRange(line.LengthKM, 2.21, 2.23);
            Assert.Equal(48.0, line.BoundingBox.YMin, 9);
            Assert.Equal(48.02, line.BoundingBox.YMax, 9);
            // Points added through the helper get the line as their parent.
            Assert.Same(line, line.getPoint(1).Parent);
        }

        [Fact]
        public void Point_IsProjectedIntoTheZoneOfItsLine()
        {
            // 11.9 E lies in zone 32; a line set to zone 33 measures its points in zone 33
            Point3D geo = new Point3D(11.9, 48.0, 0);
            LineObject line = new LineObject();
            line.UTMZone = 33;
            PointObject p = PointObject.createWaypointGeo(geo, null, line);
            // The expected values come from converting the same geo point into zone 33 directly,
            // so the test does not depend on exact UTM numbers.
            Point2D in33 = CoordConvert.GeoToUTM(new Point2D(11.9, 48.0), 33);
            Assert.Equal(in33.X, p.PointUTM2D.X, 3);
            Assert.Equal(in33.Y, p.PointUTM2D.Y, 3);

            // a point without line uses its own zone; re-setting Point after giving it the line
            // (as the editor does for rasterized points) moves it into the line's zone
            PointObject loose = new PointObject();
            loose.Point = geo;
            Point2D in32 = CoordConvert.GeoToUTM(new Point2D(11.9, 48.0), 32);
            Assert.Equal(in32.X, loose.PointUTM2D.X, 3);
            loose.Parent = line;
            // Setting Parent alone is not checked here. Assigning Point to itself re-runs the
            // projection, now with the line's zone 33.
            loose.Point = loose.Point;
            Assert.Equal(in33.X, loose.PointUTM2D.X, 3);
        }

        [Fact]
        public void Rasterize_InsertsParentlessPointObjectsAndMovesRanges()
        {
            // the height profile and the course export resample copies of the line's points
            LineObject line = courseLine(north(3, 0.001)); // about 111 m apart
            // The range covers points 1 to 2, which is the second stretch.
            line.addRange(new LineRange() { Start = 1, End = 2, Type = 1 });
            List<object> points = new List<object>();
            for (int i = 0; i < line.PointCount; i++)
                points.Add(new PointObject(line.getPoint(i)));
            // Indices into the list; rasterize shifts them as it inserts points.
            List<int> rangeIndex = new List<int>() { 1, 2 };

            // With a spacing of 40, each 111 m stretch is cut into 3 parts of 37 m. That inserts 2
            // points per stretch, so 3 + 2 + 2 = 7.
            WMGeo.WMGeo.rasterize(points, "Point", 40, true, rangeIndex);

            Assert.Equal(7, points.Count); // 3 parts of 37 m on each of the two stretches
            // Index 1 moves past the 2 points inserted before it to 3. Index 2 moves past 4 points
            // to 6.
            Assert.Equal(new List<int>() { 3, 6 }, rangeIndex);
            PointObject inserted = (PointObject)points[1];
            Assert.Null(inserted.Parent);
            Assert.Same(line, ((PointObject)points[0]).Parent);
            // The first inserted point lies a third of the way along the first stretch, so its
            // height is a third of the way from 400 to 401.
            Assert.Equal(400 + 1.0 / 3, inserted.Point.Z, 6);
        }

        [Fact]
        public void InsertAndRemovePoint_KeepRangesOnTheirPoints()
        {
            LineObject line = courseLine(north(6, 0.001));
            LineRange tunnel = new LineRange() { Start = 1, End = 3, Type = 1 };
            LineRange sprint = new LineRange() { Start = 4, End = 5, Type = 3 };
            line.addRange(tunnel);
            line.addRange(sprint);

            // a point added between 2 and 3 lies inside the tunnel
            line.insertPoint(3, PointObject.createWaypointGeo(new Point3D(9.0, 48.0025, 0), null, line));
            Assert.Equal(1, tunnel.Start);
            Assert.Equal(4, tunnel.End);
            Assert.Equal(5, sprint.Start);
            Assert.Equal(6, sprint.End);
            Assert.Same(tunnel, line.getRangeFromPoint(3));
            Assert.Null(line.getRangeFromPoint(0));

            // removing the sprint's points one by one drops it once it has none left
            line.removePoint(6);
            line.removePoint(5);
            Assert.Equal(1, line.getRangeCount());
            Assert.Same(tunnel, line.getRange(0));
            // removing the tunnel's first point moves its end back
            line.removePoint(1);
            Assert.Equal(1, tunnel.Start);
            Assert.Equal(3, tunnel.End);
        }

        [Fact]
        public void Reverse_TurnsPointsRangesLegsAndEnds()
        {
            LineObject line = courseLine(north(5, 0.01));
            line.StartPointID = 7;
            line.EndPointID = 9;
            line.addRange(new LineRange() { Start = 0, End = 1, Type = 2 });
            double len = line.LengthKM;
            line.Legs.Add(new LineLeg(0, 1.0, "first"));
            Point3D first = line.getPoint(0).Point;

            // Reversal mirrors index i to 4 − i, so the range 0–1 becomes 3–4. Leg distances are
            // measured from the other end, so 0–1 km becomes len − 1 to len. The start and end IDs
            // swap.
            line.Reverse();

            Assert.Equal(first, line.getPoint(4).Point);
            Assert.Equal(3, line.getRange(0).Start);
            Assert.Equal(4, line.getRange(0).End);
            Assert.Equal(len - 1.0, line.Legs[0].StartDistance, 9);
            Assert.Equal(len, line.Legs[0].TargetDistance, 9);
            Assert.Equal(9, line.StartPointID);
            Assert.Equal(7, line.EndPointID);
        }

        [Fact]
        public void Simplify_DropsStraightPointsButKeepsRangeEnds()
        {
            // 11 points on a straight meridian: only the ends and the range ends are needed
            LineObject line = courseLine(north(11, 0.001));
            PointObject rangeStart = line.getPoint(4);
            PointObject rangeEnd = line.getPoint(6);
            line.addRange(new LineRange() { Start = 4, End = 6, Type = 1 });

            // With tolerance 1, the points strictly inside a straight run go away, but range ends
            // are pinned. Points 0, 4, 6 and 10 remain, and the range is renumbered to 1–2 while
            // still holding the same point objects.
            line.Simplify(1);

            Assert.Equal(4, line.PointCount);
            Assert.Same(rangeStart, line.getPoint(line.getRange(0).Start));
            Assert.Same(rangeEnd, line.getPoint(line.getRange(0).End));
            Assert.Equal(1, line.getRange(0).Start);
            Assert.Equal(2, line.getRange(0).End);
        }

        [Fact]
        public void SplitAt_ShareRangesAndLegsBetweenTheHalves()
        {
            LineObject line = courseLine(north(5, 0.01));
            line.EndPointID = 4;
            line.addRange(new LineRange() { Start = 1, End = 3, Type = 2 });
            line.addRange(new LineRange() { Start = 3, End = 4, Type = 3 });
            line.Legs.Add(new LineLeg(0, 3.3, "across"));
            // The northing difference between point 0 and the cut point 2, in km, is the distance
            // along this meridian line up to the cut.
            double cutKm = line.getPoint(0).PointUTM2D.Y;
            cutKm = (line.getPoint(2).PointUTM2D.Y - cutKm) / 1000.0;

            // Point 2 becomes the last point of this line, and a separate copy of it becomes the
            // first point of the returned line, so each half has 3 points.
            LineObject second = line.splitAt(2);

            Assert.Equal(3, line.PointCount);
            Assert.Equal(3, second.PointCount);
            Assert.Equal(line.getPoint(2).Point, second.getPoint(0).Point);
            Assert.NotSame(line.getPoint(2), second.getPoint(0));
            Assert.Same(second, second.getPoint(2).Parent);
            // the hill across the cut is kept on both sides, the sprint behind it moves over
            Assert.Equal(1, line.getRangeCount());
            Assert.Equal(2, line.getRange(0).End);
            Assert.Equal(2, second.getRangeCount());
            Assert.Equal(0, second.getRange(0).Start);
            Assert.Equal(1, second.getRange(0).End);
            Assert.Equal(1, second.getRange(1).Start);
            Assert.Equal(2, second.getRange(1).End);
            // The leg 0–3.3 km that crosses the cut is clipped to cutKm on this side, and the
            // rest, 3.3 − cutKm, goes to the second half.
            Assert.Equal(cutKm, line.Legs[0].TargetDistance, 6);
            Assert.Equal(3.3 - cutKm, second.Legs[0].TargetDistance, 6);
            // The far-end ID moves with the second half, and the first half's end ID becomes 0.
            Assert.Equal(4, second.EndPointID);
            Assert.Equal(0, line.EndPointID);

            // On the now 3-point line, cutting at the first point or at the last point yields
            // null.
            Assert.Null(line.splitAt(0));
            Assert.Null(line.splitAt(2));
        }

        [Fact]
        public void GenerateRoutePoints_FromSegmentIDs()
        {
            // a course network: two roads 1-2 and 2-3
            RouteNetwork net = new RouteNetwork();
            LineObject a = courseLine(new Point3D(9.0, 48.0, 0), new Point3D(9.0, 48.01, 0));
            a.StartPointID = 1;
            a.EndPointID = 2;
            LineObject b = courseLine(new Point3D(9.0, 48.01, 0), new Point3D(9.01, 48.01, 0));
            b.StartPointID = 2;
            b.EndPointID = 3;
            net.RouteSegments.Add(a);
            net.RouteSegments.Add(b);

            // End IDs are turned into junction points, and the shared ID 2 yields one point, so
            // IDs 1, 2 and 3 give three route points. Here the network's start and end come out as
            // 1 and 3, and the box covers all the segments.
            net.GenerateRoutePointsFromSegments();

            Assert.Equal(3, net.RoutePoints.Count);
            Assert.Equal(new Point3D(9.0, 48.01, 0), net.getRoutePoint(2).Point);
            Assert.Same(net, net.getRoutePoint(3).Parent);
            Assert.Equal(1, net.StartPointID);
            Assert.Equal(3, net.EndPointID);
            Assert.Equal(48.0, net.BoundingBox.YMin, 9);
            Assert.Equal(9.01, net.BoundingBox.XMax, 9);
        }

        [Fact]
        public void GenerateRoutePoints_EndsWithoutIDsMeetWithinAMetre()
        {
            RouteNetwork net = new RouteNetwork();
            LineObject a = courseLine(new Point3D(9.0, 48.0, 0), new Point3D(9.0, 48.01, 0));
            // b starts 0.5 m north of a's end, c 5 m east of it
            LineObject b = courseLine(new Point3D(9.0, 48.0100045, 0), new Point3D(9.01, 48.01, 0));
            LineObject c = courseLine(new Point3D(9.0000673, 48.01, 0), new Point3D(9.0, 48.02, 0));
            c.StartPointID = 10;
            net.RouteSegments.Add(a);
            net.RouteSegments.Add(b);
            net.RouteSegments.Add(c);

            // Ends without IDs that lie within a metre of each other get one new shared ID. c
            // keeps its given 10, and its start, 5 m away, is not merged. The five points are a's
            // start, the a/b joint, b's end, c's start and c's end.
            net.GenerateRoutePointsFromSegments();

            Assert.Equal(a.EndPointID, b.StartPointID);
            Assert.Equal(10, c.StartPointID);
            Assert.NotEqual(a.EndPointID, c.StartPointID);
            // new IDs follow the highest one given
            Assert.True(a.StartPointID > 10 && a.EndPointID > 10);
            Assert.Equal(5, net.RoutePoints.Count);
        }

        [Fact]
        public void NetworkEdits_JunctionsCarryTheirSegments()
        {
            RouteNetwork net = new RouteNetwork();
            // Junctions are numbered 1, 2, 3 in the order they are added.
            PointObject p1 = net.addJunction(new Point3D(9.0, 48.0, 0));
            PointObject p2 = net.addJunction(new Point3D(9.0, 48.01, 0));
            PointObject p3 = net.addJunction(new Point3D(9.01, 48.01, 0));
            LineObject s12 = net.connect(p1, p2);
            // Segments are numbered from 1 as well, so the second connection gets ID 2.
            LineObject s23 = net.connect(p2, p3);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { p1.ID, p2.ID, p3.ID });
            Assert.Equal(2, s23.ID);

            // moving a junction takes the segment ends with it
            net.moveJunction(p2, new Point3D(9.005, 48.012, 0));
            Assert.Equal(p2.Point, s12.getPoint(1).Point);
            Assert.Equal(p2.Point, s23.getPoint(0).Point);

            // cutting a segment makes a junction there, joined to both halves
            s12.insertPoint(1, PointObject.createWaypointGeo(new Point3D(9.002, 48.005, 0), null, s12));
            // The cut gets the next free junction ID, 4. s12 now ends at 4, and the new segment
            // 4→2 takes position 1 in the list.
            PointObject cut = net.splitSegment(s12, 1);
            Assert.Equal(4, cut.ID);
            Assert.Equal(3, net.RouteSegments.Count);
            Assert.Equal(4, s12.EndPointID);
            Assert.Equal(4, net.RouteSegments[1].StartPointID);
            Assert.Equal(2, net.RouteSegments[1].EndPointID);

            // removing a junction removes the segments that end there
            net.removeJunction(p2);
            Assert.Equal(1, net.RouteSegments.Count);
            Assert.Same(s12, net.RouteSegments[0]);
            Assert.Equal(3, net.RoutePoints.Count);
        }

        [Fact]
        public void Routing_IsStaleUntilARouteForEveryLegArrives()
        {
            Routing r = new Routing();
            int changes = 0;
            r.ObjectChanged += (s, e) => changes++;
            RouteWayPointObject a = new RouteWayPointObject() { Point = new Point3D(9.0, 48.0, 0) };
            RouteWayPointObject b = new RouteWayPointObject() { Point = new Point3D(9.1, 48.1, 0) };
            r.WayPoints.Add(a);
            // A single way point gives no leg, so nothing needs routing. The second way point
            // makes the one leg from a to b.
            Assert.False(r.NeedRouting);
            r.WayPoints.Add(b);
            Assert.True(r.NeedRouting);
            Assert.Single(r.getLegs());
            Assert.Equal(a.PointGeo2D, r.getLegs()[0].Key);

            // an answer for other way points (two legs) is not taken
            List<Point2D> leg = new List<Point2D>() { new Point2D(9.0, 48.0), new Point2D(9.05, 48.02), new Point2D(9.1, 48.1) };
            // setRoute rejects an answer whose number of legs differs from the way points' legs,
            // and the routing stays stale.
            Assert.False(r.setRoute(new List<List<Point2D>>() { leg, leg }));
            Assert.True(r.NeedRouting);
            Assert.True(r.setRoute(new List<List<Point2D>>() { leg }));
            Assert.False(r.NeedRouting);
            Assert.Equal(3, r.RouteSegments[0].PointCount);
            Assert.Equal(48.1, r.BoundingBox.YMax, 9);

            r.SelectedObject = b;
            // Removing the selected way point also clears the selection and discards the route
            // segments that no longer fit.
            r.WayPoints.Remove(b);
            Assert.Null(r.SelectedObject);
            Assert.Empty(r.RouteSegments);
            r.Clear();
            Assert.Empty(r.WayPoints);
            // changes counts ObjectChanged events, and only a lower bound is asserted.
            Assert.True(changes >= 4);
        }

        [Fact]
        public void SearchAndRouteAnswers_GiveLongitudeAsX()
        {
            // Bing writes latitude first
            string locations = "{\"resourceSets\":[{\"resources\":[" +
                "{\"name\":\"Stuttgart, Germany\",\"point\":{\"type\":\"Point\",\"coordinates\":[48.7784,9.18]}}," +
                "{\"name\":\"no point\"}]}]}";
            // The resource without a point is skipped, and latitude-first coordinates are swapped
            // so that X is longitude and Y is latitude.
            List<PointObject> found = RestServices.parseLocations(locations);
            Assert.Single(found);
            Assert.Equal("Stuttgart, Germany", found[0].Name);
            Assert.Equal(9.18, found[0].Point.X, 9);
            Assert.Equal(48.7784, found[0].Point.Y, 9);
            Assert.Equal(NoHeight, found[0].Point.Z);
            Assert.Equal(PointObject.PointType.POI, found[0].Type);

            string route = "{\"resourceSets\":[{\"resources\":[{\"routePath\":{\"line\":{\"coordinates\":[[48.0,9.0],[48.5,9.5]]}}}]}]}";
            List<Point2D> path = RestServices.parseRoute(route);
            Assert.Equal(new Point2D(9.0, 48.0), path[0]);
            Assert.Equal(new Point2D(9.5, 48.5), path[1]);
            // A route answer without resources gives null, and a location answer without
            // resourceSets gives an empty list.
            Assert.Null(RestServices.parseRoute("{\"resourceSets\":[{\"resources\":[]}]}"));
            Assert.Empty(RestServices.parseLocations("{\"statusCode\":401}"));
        }

        [Fact]
        public void SaveGpx_WaypointsFirstThenTracks()
        {
            // The second point has no height, so its trkpt is written without an ele element.
            LineObject line = courseLine(new Point3D(9.0, 48.0, 410.5), new Point3D(9.0, 48.01, NoHeight));
            line.Name = "Tour";
            line.getPoint(0).Time = new DateTime(2020, 5, 1, 10, 0, 0, DateTimeKind.Utc);
            PointObject poi = new PointObject(PointObject.PointType.POI) { Name = "Hut", Point = new Point3D(9.005, 48.005, 0) };
            // Invisible objects are not written, so only Hut and the track appear.
            PointObject hidden = new PointObject(PointObject.PointType.POI) { Name = "Hidden", Point = new Point3D(9.0, 48.0, 0), Visible = false };
            StringWriter sw = new StringWriter();

            // Waypoints are written before tracks even though the track comes first in the input,
            // the element order GPX 1.1 requires.
            GpxFile.Write(new List<GeoObject>() { line, poi, hidden }, sw);

            XNamespace ns = "http://www.topografix.com/GPX/1/1";
            XElement gpx = XDocument.Parse(sw.ToString()).Root;
            List<XElement> children = new List<XElement>(gpx.Elements());
            Assert.Equal(2, children.Count);
            Assert.Equal("wpt", children[0].Name.LocalName);
            Assert.Equal("Hut", (string)children[0].Element(ns + "name"));
            Assert.Equal("trk", children[1].Name.LocalName);
            List<XElement> pts = new List<XElement>(children[1].Element(ns + "trkseg").Elements(ns + "trkpt"));
            // Coordinates are written without trailing zeros, and times as UTC with a Z suffix.
            Assert.Equal("48", (string)pts[0].Attribute("lat"));
            Assert.Equal("9", (string)pts[0].Attribute("lon"));
            Assert.Equal("410.5", (string)pts[0].Element(ns + "ele"));
            Assert.Equal("2020-05-01T10:00:00Z", (string)pts[0].Element(ns + "time"));
            Assert.Null(pts[1].Element(ns + "ele"));
        }
    }
}
