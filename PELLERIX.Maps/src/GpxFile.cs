/*
 * Writes the visible map objects as GPX 1.1 XML to a TextWriter. Point objects become wpt elements
 * as they are met. Lines and networks are collected first and written afterwards as trk elements,
 * so all waypoints come before the tracks. Each track holds one trkseg per LineObject: the line
 * itself, or each of a network's segments. Every vertex goes through writePoint, which writes the
 * coordinates, an optional height and an optional UTC time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using WMGeo;

namespace PELLERIX.Maps
{
    /// <summary>
    /// GPX 1.1 writer of the map's objects: points of interest and signs as waypoints, a line as a
    /// track with one segment, a network as a track with a segment per road. Heights and times are
    /// written where known.
    /// </summary>
    internal static class GpxFile
    {
        private const string Ns = "http://www.topografix.com/GPX/1/1";

        internal static void Write(IEnumerable<GeoObject> objects, TextWriter output)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Disposing the writer at the end of the using block flushes it into output; with
            // default settings the TextWriter itself stays open for the caller.
            using (XmlWriter w = XmlWriter.Create(output, settings))
            {
                w.WriteStartDocument();
                w.WriteStartElement("gpx", Ns);
                w.WriteAttributeString("version", "1.1");
                w.WriteAttributeString("creator", "PELLERIX.Maps");
                List<GeoObject> tracks = new List<GeoObject>();
                foreach (GeoObject g in objects)
                {
                    if (!g.Visible)
                        continue;
                    // Objects that are neither points nor lines nor networks are not written.
                    if (g is PointObject)
                        writePoint(w, "wpt", (PointObject)g, true);
                    else if (g is LineObject || g is RouteNetwork)
                        tracks.Add(g);
                }
                // GPX wants all waypoints before the tracks
                foreach (GeoObject g in tracks)
                {
                    w.WriteStartElement("trk", Ns);
                    if (!string.IsNullOrEmpty(g.Name))
                        w.WriteElementString("name", Ns, g.Name);
                    if (g is RouteNetwork)
                    {
                        // A network gives one trkseg per entry in RouteSegments, so a network
                        // without segments gives an empty trk.
                        foreach (LineObject l in ((RouteNetwork)g).RouteSegments)
                            writeSegment(w, l);
                    }
                    else
                    {
                        writeSegment(w, (LineObject)g);
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndDocument();
            }
        }

        private static void writeSegment(XmlWriter w, LineObject l)
        {
            w.WriteStartElement("trkseg", Ns);
            for (int i = 0; i < l.PointCount; i++)
                writePoint(w, "trkpt", l.getPoint(i), false);
            w.WriteEndElement();
        }

        private static void writePoint(XmlWriter w, string element, PointObject p, bool withName)
        {
            Point3D pt = p.Point;
            w.WriteStartElement(element, Ns);
            // GPX takes latitude from Y and longitude from X. The round-trip format with the
            // invariant culture keeps full double precision and a dot separator in every locale.
            w.WriteAttributeString("lat", pt.Y.ToString("R", CultureInfo.InvariantCulture));
            w.WriteAttributeString("lon", pt.X.ToString("R", CultureInfo.InvariantCulture));
            // A height is written only when it is neither the library's no-elevation marker nor
            // NaN.
            if (pt.Z != WMGeo.WMGeo.NO_ELEVATION_VALUE && !double.IsNaN(pt.Z))
                w.WriteElementString("ele", Ns, pt.Z.ToString("R", CultureInfo.InvariantCulture));
            // Times are converted to UTC and written to whole seconds with a literal Z. For
            // example, a local 14:05:30 at UTC+2 becomes 12:05:30Z.
            if (p.Time.HasValue)
                w.WriteElementString("time", Ns, p.Time.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
            // Only waypoints carry names; track points are written with withName false.
            if (withName && !string.IsNullOrEmpty(p.Name))
                w.WriteElementString("name", Ns, p.Name);
            w.WriteEndElement();
        }
    }
}
