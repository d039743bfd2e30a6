/*
 * Produces course thumbnail PNGs and serves them through a background queue. RenderCourseThumb
 * lays out a WPF Canvas off-screen and encodes it to PNG bytes. Map-based courses get downloaded
 * map tiles from GetMapImage with the route drawn over them; other courses get bar charts of
 * per-point values. Enqueue puts a tree item on a shared concurrent queue and starts up to
 * maxThreads loader threads. Each loader builds a cache key and checks the temp-file cache; on a
 * miss it fetches a portal thumbnail, uses a stored course image or renders one, then caches the
 * bytes and passes them to the item's callback. Remove and Clear only affect items still waiting
 * in the queue, and a loader retires once the queue is empty and it has handled no active item for
 * ten seconds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GARVATRO.Database;
using System.Collections.Concurrent;
using WMGeo;
using System.Linq;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Process-wide singleton that owns the render queue and its loader threads; the rendering and
    /// download helpers are static and need no instance.
    /// </summary>
    public class CourseThumbRenderer
    {
        /// <summary>
        /// URL template for map tiles; GetMapImage fills {subdomain} and {quadkey}, and also {z},
        /// {x}, {y} and {culture}, so templates that use those placeholders work as well.
        /// </summary>
        public static string BaseURI = "http://ecn.{subdomain}.tiles.virtualearth.net/tiles/a{quadkey}.jpeg?g=6483";
        /// <summary>
        /// Rotating subdomain index shared by all calls, cycling 0, 1, 2, 3, 0, … so consecutive
        /// tile requests go to different "t0".."t3" hosts.
        /// </summary>
        private static int sdomain = 0;
        /// <summary>
        /// Downloads one tile, decodes it and returns a frozen bitmap, or null when the server
        /// reports no tile or any step throws; the response is closed in every case.
        /// </summary>
        private static ImageSource GetMapImage(string baseUri, string culture, ulong tileID)
        {
            System.Net.HttpWebResponse response = null;
            try
            {
                // Loads the 64-bit tile handle so it can be turned both into a quadkey name and
                // into x/y/level values for the URL placeholders.
                WMGeo.QuadTile64 QT = new WMGeo.QuadTile64();
                QT.setUInt(tileID);
                int x, y;
                int level = 0;
                WMGeo.QuadTile64.convertMM2XYZ(WMGeo.QuadTile64.getMMStringFromID(WMGeo.QuadTile64.convertBing2ID(QT.getName())), out x, out y, out level);

                // Each placeholder is replaced only if the template contains it, so one method
                // serves both quadkey-style and z/x/y-style templates.
                string png_query = baseUri.Replace("{z}", level.ToString()).Replace("{x}", x.ToString()).Replace("{y}", y.ToString()).Replace("{subdomain}", "t" + sdomain.ToString()).Replace("{quadkey}", QT.getName()).Replace("{culture}", culture);
                // Advance the rotation after building this URL, so the next call uses the next
                // subdomain and wraps back to 0 after 3.
                sdomain++;
                if (sdomain > 3)
                    sdomain = 0;

                // A 3000 ms timeout bounds how long one missing or slow tile can stall a
                // thumbnail.
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(png_query);
                request.Timeout = 3000;
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; rv:10.0) Gecko/20100101 Firefox/10.0";
                response = (System.Net.HttpWebResponse)request.GetResponse();
                // The server marks empty areas with this header value; such responses yield null,
                // and the caller skips that tile.
                if (response.Headers["X-VE-Tile-Info"] != "no-tile")
                {
                    // The body is read using the declared Content-Length, so the byte count comes
                    // from that header, not from the end of the stream.
                    long File_Size = response.ContentLength;
                    System.IO.Stream Stream_Response = response.GetResponseStream();
                    System.IO.BinaryReader BinReader = new System.IO.BinaryReader(Stream_Response);
                    byte[] fileBytes = BinReader.ReadBytes((int)File_Size);
                    BinReader.Dispose();
                    System.IO.MemoryStream fileStream = new System.IO.MemoryStream(fileBytes);
                    // The decoded bytes are expected to hold exactly one frame; Single() throws
                    // otherwise, and the catch turns that into a null result.
                    BitmapFrame bf = BitmapDecoder.Create(fileStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames.Single();
                    WriteableBitmap ws = new WriteableBitmap(bf);
                    // Freezing makes the bitmap read-only and usable from threads other than the
                    // one that created it.
                    ws.Freeze();
                    Stream_Response.Dispose();
                    fileStream.Dispose();
                    return ws;
                }
            }
            catch (System.Exception ex)
            {
                // Failures are only traced; callers see null and leave that tile out.
                Trace.WriteLine(ex.Message);
            }
            finally
            {
                // Runs on success, failure and the no-tile path alike, so the connection is always
                // released.
                if (response != null)
                    response.Close();
            }
            // Reached on the no-tile header and after any exception.
            return null;
        }

        /// <summary>
        /// Fetches raw bytes from a URL, with this class's own user agent and a 3000 ms timeout;
        /// returns null on any exception. The loader uses it for stored course images that have a
        /// content URL.
        /// </summary>
        public static byte[] GetImage(string uri)
        {
            System.Net.HttpWebResponse response = null;
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uri);
                request.Timeout = 3000;
                // Unlike tile requests, which send a fixed browser-style string, this request
                // identifies itself with UserAgent().
                request.UserAgent = UserAgent();
                response = (System.Net.HttpWebResponse)request.GetResponse();
                long File_Size = response.ContentLength;
                System.IO.Stream bs = response.GetResponseStream();
                System.IO.BinaryReader BinReader = new System.IO.BinaryReader(bs);
                // The length comes from Content-Length, as in GetMapImage.
                byte[] fileBytes = BinReader.ReadBytes((int)File_Size);
                BinReader.Dispose();
                bs.Dispose();
                return fileBytes;
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
            return null;
        }

        /// <summary>
        /// Builds a width×height canvas for the course and returns it as PNG bytes. It returns null
        /// when a map course produced no elements or anything throws. Map courses draw tiles plus
        /// route; ctHeightProfile2 draws one polyline per route segment; every other course draws
        /// bar charts.
        /// </summary>
        public static byte[] RenderCourseThumb(GARVATRO.CourseManager.Course c, int width, int height, string baseUri, string culture, double strokeThickness = 1, bool inclLogo = false)
        {
            try
            {
                // ClipToBounds crops tiles and bars that extend past the edges, since several
                // steps below place elements partly outside the canvas.
                Canvas controlCanvas = new Canvas();
                controlCanvas.ClipToBounds = true;
                controlCanvas.Width = width;
                controlCanvas.Height = height;

                double containerHeight = height;
                double containerWidth = width;
                // Route-network and height-profile courses get a map unless NoMap is set; with
                // NoMap they fall through to the chart branch.
                if ((c.CourseType == CourseTypes.ctHeightProfile || c.CourseType == CourseTypes.ctRouteNetwork) && !c.NoMap)
                {
                    // Works in Mercator units so that tile boxes, route points and the view all
                    // share one planar coordinate system.
                    WMGeo.Box2D boxMerc = c.getBox2DGeo();
                    boxMerc = WMGeo.CoordConvert.GeoToMercator(boxMerc);

                    // Adds a 10% margin so the route does not touch the thumbnail edges.
                    double boxBingWidth = boxMerc.Width * 1.1;
                    double boxBingHeight = boxMerc.Height * 1.1;

                    // bScale is pixels per Mercator unit. The longer side of the padded box fits
                    // its container side, and the other side is widened to match the container's
                    // aspect ratio. Example: a 2.0×1.0 box in 128×128 pads to 2.2×1.1, so bScale =
                    // 128/2.2 ≈ 58.18 and the height becomes 128/58.18 = 2.2.
                    double bScale = 1;
                    if (boxBingWidth > boxBingHeight)
                    {
                        bScale = containerWidth / boxBingWidth;
                        boxBingHeight = containerHeight / bScale;
                    }
                    else
                    {
                        bScale = containerHeight / boxBingHeight;
                        boxBingWidth = containerWidth / bScale;
                    }

                    // Centre of the unpadded box; the view is rebuilt around it so any extra space
                    // added for the aspect ratio is split evenly on both sides.
                    WMGeo.Point2D bingCenter = new WMGeo.Point2D(boxMerc.XMin + boxMerc.Width / 2, boxMerc.YMin + boxMerc.Height / 2);

                    boxMerc = new WMGeo.Box2D(new WMGeo.Point2D(bingCenter.X - boxBingWidth / 2, bingCenter.Y - boxBingHeight / 2), new WMGeo.Point2D(bingCenter.X + boxBingWidth / 2, bingCenter.Y + boxBingHeight / 2));

                    // The tile pyramid is treated as spanning -180..180 on both axes in these
                    // Mercator units.
                    double min = -180, max = 180;
                    WMGeo.Box2D tileGeoBox = new WMGeo.Box2D(new WMGeo.Point2D(min, min), new WMGeo.Point2D(max, max));
                    // Chooses the tile level. At level n a tile spans l = 360/2^n units and covers
                    // 256 px, so it has 256/l pixels per unit. The level goes up until that figure
                    // reaches bScale, which means tiles are only ever shrunk, never enlarged. For
                    // bScale ≈ 58.18: l goes 180, 90, 45, 22.5, 11.25, 5.625, 2.8125, where
                    // 256/2.8125 ≈ 91 ≥ 58.18, giving level 7.
                    int clevel = 1;
                    double l = 180;
                    double pixScale = 256.0 / l;
                    while (pixScale < bScale)
                    {
                        l /= 2;
                        pixScale = 256.0 / l;
                        clevel++;
                    }
                    // Each tile overlapping the view is fetched one by one over HTTP, so a
                    // thumbnail takes about one request per covered tile.
                    foreach (ulong tileID in WMGeo.QuadTile64.getHandlesFromBox(tileGeoBox, boxMerc, clevel))
                    {
                        // Tiles that fail or do not exist are skipped and leave transparent gaps.
                        ImageSource img = GetMapImage(baseUri, culture, tileID);
                        if (img != null)
                        {
                            WMGeo.QuadTile64 cqt = new WMGeo.QuadTile64();
                            cqt.setUInt(tileID);
                            // The tile's extent in the same -180..180 units gives its on-canvas
                            // size and position.
                            WMGeo.Box2D qtbox = WMGeo.QuadTile64.getBBox(tileGeoBox, cqt);

                            Image imgCtrl = new Image();
                            imgCtrl.Source = img;
                            // Adding 0.4999 before rounding rounds any fraction up, for example
                            // 22.3 → 23 while 22.0 stays 22, so neighbouring tiles overlap
                            // slightly instead of leaving hairline seams.
                            imgCtrl.Width = System.Math.Round(qtbox.Width * bScale + 0.4999);
                            imgCtrl.Height = System.Math.Round(qtbox.Height * bScale + 0.4999);
                            controlCanvas.Children.Add(imgCtrl);
                            // Left offset is the distance from the view's west edge scaled to
                            // pixels.
                            Canvas.SetLeft(imgCtrl, System.Math.Round(bScale * (qtbox.XMin - boxMerc.XMin)));
                            // Screen y grows downward while Mercator y grows north, so the offset
                            // is measured from the view's top (YMax).
                            Canvas.SetTop(imgCtrl, System.Math.Round(bScale * (boxMerc.YMax - qtbox.YMax)));
                        }
                    }
                    
                    //********************************
                    //  draw GPS-Route
                    //********************************

                    WMGeo.Box2D boxWGSBing = WMGeo.CoordConvert.MercatorToGeo(boxMerc);
                    // One UTM zone, taken from the view's minimum corner, is used for every point,
                    // so the whole route lies in a single metric plane even if it crosses zone
                    // borders.
                    int gpsZone = WMGeo.CoordConvert.GetZoneFromGeo(boxWGSBing.Min);
                    WMGeo.Box2D boxCourseGPSInUTM = WMGeo.CoordConvert.GeoToUTM(boxWGSBing, gpsZone);

                    // Points are projected to UTM so that route simplification works in metres.
                    List<WMGeo.Point3D> courseGPSPointsInUTM = new List<WMGeo.Point3D>();
                    foreach (var fp in c.Points)
                    {
                        courseGPSPointsInUTM.Add(WMGeo.CoordConvert.GeoToUTM(fp.GeoPosition3D, gpsZone));
                    }
                    // Tolerance of about one pixel in metres: the view's UTM width divided by its
                    // pixel width. Detail finer than a pixel is what simplification may drop.
                    double epsilon = boxCourseGPSInUTM.Width / containerWidth;
                    // The same list is drawn afterwards, so simplification affects the drawing
                    // only through changes the call makes to that list.
                    WMGeo.WMGeo.simplifyShape(courseGPSPointsInUTM, epsilon, new List<int>(), 9999999);

                    // Round joins keep sharp turns from producing spikes at thicker strokes.
                    Polyline line = new Polyline();
                    line.StrokeLineJoin = PenLineJoin.Round;
                    line.Stroke = System.Windows.Media.Brushes.Red;
                    line.StrokeThickness = strokeThickness;

                    // Each point goes UTM → geographic → Mercator, then to pixels with the same
                    // bScale and y-flip used for the tiles, so the line sits on the map.
                    foreach (var p in courseGPSPointsInUTM)
                    {
                        var geop = WMGeo.CoordConvert.GeoToMercator(WMGeo.CoordConvert.UTMToGeo(new Point2D(p.X, p.Y), gpsZone));
                        line.Points.Add(new Point(bScale*(geop.X-boxMerc.XMin), bScale*(boxMerc.YMax - geop.Y)));
                    }

                    // Always added in this branch, so a map course here always reaches PNG
                    // encoding even if every tile failed.
                    controlCanvas.Children.Add(line);
                }
                else if (c.CourseType == CourseTypes.ctHeightProfile2)
                {
                    // Same view fitting as the branch above, with two differences: a 5% margin
                    // instead of 10%, and tile sizes and offsets left unrounded.
                    WMGeo.Box2D boxMerc = c.getBox2DGeo();
                    boxMerc = WMGeo.CoordConvert.GeoToMercator(boxMerc);

                    double boxBingWidth = boxMerc.Width * 1.05;
                    double boxBingHeight = boxMerc.Height * 1.05;

                    double bScale = 1;
                    if (boxBingWidth > boxBingHeight)
                    {
                        bScale = containerWidth / boxBingWidth;
                        boxBingHeight = containerHeight / bScale;
                    }
                    else
                    {
                        bScale = containerHeight / boxBingHeight;
                        boxBingWidth = containerWidth / bScale;
                    }

                    // Centres the widened view on the route box, as above.
                    WMGeo.Point2D bingCenter = new WMGeo.Point2D(boxMerc.XMin + boxMerc.Width / 2, boxMerc.YMin + boxMerc.Height / 2);

                    boxMerc = new WMGeo.Box2D(new WMGeo.Point2D(bingCenter.X - boxBingWidth / 2, bingCenter.Y - boxBingHeight / 2), new WMGeo.Point2D(bingCenter.X + boxBingWidth / 2, bingCenter.Y + boxBingHeight / 2));

                    // Chooses the tile level the same way as the branch above.
                    double min = -180, max = 180;
                    WMGeo.Box2D tileGeoBox = new WMGeo.Box2D(new WMGeo.Point2D(min, min), new WMGeo.Point2D(max, max));
                    int clevel = 1;
                    double l = 180;
                    double pixScale = 256.0 / l;
                    while (pixScale < bScale)
                    {
                        l /= 2;
                        pixScale = 256.0 / l;
                        clevel++;
                    }
                    foreach (ulong tileID in WMGeo.QuadTile64.getHandlesFromBox(tileGeoBox, boxMerc, clevel))
                    {
                        ImageSource img = GetMapImage(baseUri, culture, tileID);
                        if (img != null)
                        {
                            WMGeo.QuadTile64 cqt = new WMGeo.QuadTile64();
                            cqt.setUInt(tileID);
                            WMGeo.Box2D qtbox = WMGeo.QuadTile64.getBBox(tileGeoBox, cqt);

                            Image imgCtrl = new Image();
                            imgCtrl.Source = img;
                            // Fractional sizes and positions are used here, so seams between tiles
                            // depend on how WPF renders the edges.
                            imgCtrl.Width = qtbox.Width * bScale;
                            imgCtrl.Height = qtbox.Height * bScale;
                            controlCanvas.Children.Add(imgCtrl);
                            Canvas.SetLeft(imgCtrl, bScale * (qtbox.XMin - boxMerc.XMin));
                            Canvas.SetTop(imgCtrl, bScale * (boxMerc.YMax - qtbox.YMax));
                        }
                    }

                    //********************************
                    //  draw GPS-Route
                    //********************************

                    WMGeo.Box2D boxWGSBing = WMGeo.CoordConvert.MercatorToGeo(boxMerc);
                    // One UTM zone for all segments, taken from the view's minimum corner.
                    int gpsZone = WMGeo.CoordConvert.GetZoneFromGeo(boxWGSBing.Min);
                    WMGeo.Box2D boxCourseGPSInUTM = WMGeo.CoordConvert.GeoToUTM(boxWGSBing, gpsZone);

                    // One tolerance, about a pixel in metres, shared by all segments.
                    double epsilon = boxCourseGPSInUTM.Width / containerWidth;

                    // Each route segment becomes its own polyline, so segments are not joined
                    // across gaps. With no segments and no tiles, the canvas stays empty and the
                    // method returns null.
                    foreach (var sg in c.RouteSegments)
                    {
                        List<WMGeo.Point3D> segGPSPointsInUTM = new List<WMGeo.Point3D>();
                        foreach (var fp in sg.Points)
                        {
                            segGPSPointsInUTM.Add(WMGeo.CoordConvert.GeoToUTM(fp.GeoPosition3D, gpsZone));
                        }
                        
                        WMGeo.WMGeo.simplifyShape(segGPSPointsInUTM, epsilon, new List<int>(), 9999999);

                        Polyline line = new Polyline();
                        line.Stroke = System.Windows.Media.Brushes.Red;
                        // This branch always uses a thickness of 2 and ignores the strokeThickness
                        // argument.
                        line.StrokeThickness = 2;
                        foreach (var p in segGPSPointsInUTM)
                        {
                            var geop = WMGeo.CoordConvert.GeoToMercator(WMGeo.CoordConvert.UTMToGeo(new Point2D(p.X, p.Y), gpsZone));
                            line.Points.Add(new Point(bScale * (geop.X - boxMerc.XMin), bScale * (boxMerc.YMax - geop.Y)));
                        }

                        controlCanvas.Children.Add(line);
                    }
                }
                else
                {
                    // A transparent full-size rectangle guarantees at least one child. Chart
                    // thumbnails therefore always encode, full size, even when no data branch
                    // below applies, in which case the PNG is blank.
                    Rectangle rect = new Rectangle();
                    rect.Fill = System.Windows.Media.Brushes.Transparent;
                    rect.Width = containerWidth;
                    rect.Height = containerHeight;
                    controlCanvas.Children.Add(rect);

                    // Divides step lengths before scaling: 60 by default, 1000 for the
                    // power-distance and speed-distance course types.
                    double lengthDivisor = 60;
                    if (c.CourseType == CourseTypes.ctPowerDistance || c.CourseType == CourseTypes.ctSpeedDistance)
                        lengthDivisor = 1000;

                    // The branches are tried in order and only the first match draws: watt only,
                    // watt with inclination, brake level, pulse, then speed.
                    if (c.AllPointsWithWatt && !c.AllPointsWithInclination)
                    {
                        double max2 = c.maxWatt();
                        // Buckets the peak power into a fixed vertical scale: above 400 → 600,
                        // above 200 → 500, otherwise 300. Example: a peak of 350 uses 500, so a
                        // 250 W point on a 128 px canvas is 64 px tall.
                        max2 = max2 > 400 ? 600 : max2 > 200 ? 500 : 300;
                        double dLength = c.getLengthFromStepLength() / lengthDivisor;
                        // Capping the total length at half the width makes each length unit at
                        // least 2 px wide. Short courses are stretched to fill the width; long
                        // courses show only their start. Example: width 128 and total length 50
                        // gives 2.56 px per unit, while total length 200 is capped to 64, giving 2
                        // px per unit.
                        if (dLength > containerWidth / 2)
                            dLength = containerWidth / 2;
                        // Pixels per divided length unit.
                        double ratioWidthLength = containerWidth / dLength;
                        double posX = 0;
                        foreach (var p in c.Points)
                        {
                            Rectangle rectWatt = new Rectangle();
                            // Bars stand on the bottom edge; values above max2 overflow the top
                            // and are clipped.
                            rectWatt.Height = containerHeight / max2 * p.Watt;
                            // Bar width is proportional to the point's own step length.
                            rectWatt.Width = ratioWidthLength * (p.StepLength / lengthDivisor);
                            rectWatt.Fill = System.Windows.Media.Brushes.Lime;
                            rectWatt.Stroke = null;
                            rectWatt.StrokeThickness = 0;
                            controlCanvas.Children.Add(rectWatt);
                            Canvas.SetLeft(rectWatt, posX);
                            Canvas.SetBottom(rectWatt, 0);
                            posX += rectWatt.Width;
                            // Stops once the bars pass the right edge; the last bar may stick out
                            // and is clipped.
                            if (posX > width)
                                break;
                        }
                    }
                    else if (c.AllPointsWithWatt && c.AllPointsWithInclination)
                    {
                        // Same power buckets as the watt-only chart.
                        int max2 = (int)c.maxWatt();
                        max2 = max2 > 400 ? 600 : max2 > 200 ? 500 : 300;
                        double dLength = c.getLengthFromStepLength() / lengthDivisor;
                        // The cap is a third of the width here because each point draws two bars,
                        // watt at 60% and inclination at 40% of the point's width.
                        if (dLength > containerWidth / 3)
                            dLength = containerWidth / 3;
                        double ratioWidthLength = containerWidth / dLength;
                        double posX = 0;
                        foreach (var p in c.Points)
                        {
                            Rectangle rectWatt = new Rectangle();
                            rectWatt.Height = containerHeight / max2 * p.Watt;
                            rectWatt.Width = ratioWidthLength * (p.StepLength / lengthDivisor) * 0.6;
                            rectWatt.Fill = System.Windows.Media.Brushes.Lime;
                            rectWatt.Stroke = null;
                            rectWatt.StrokeThickness = 0;
                            controlCanvas.Children.Add(rectWatt);
                            Canvas.SetLeft(rectWatt, posX);
                            Canvas.SetBottom(rectWatt, 0);
                            posX += rectWatt.Width;

                            Rectangle rectInc = new Rectangle();
                            // Scaled so that an inclination of 10 (either sign) spans the full
                            // height. Example: on a 128 px canvas, 5 gives 64 px.
                            rectInc.Height = containerHeight / 10 * System.Math.Abs(p.Inclination);
                            rectInc.Width = ratioWidthLength * (p.StepLength / lengthDivisor) * 0.4;
                            rectInc.Fill = System.Windows.Media.Brushes.Purple;
                            rectInc.Stroke = null;
                            rectInc.StrokeThickness = 0;
                            controlCanvas.Children.Add(rectInc);
                            Canvas.SetLeft(rectInc, posX);
                            // Positive inclination grows upward from the midline and negative
                            // downward from it, so the midline is zero and a magnitude of 5
                            // reaches the top or bottom edge.
                            if (p.Inclination >= 0)
                                Canvas.SetBottom(rectInc, containerHeight / 2);
                            else
                                Canvas.SetTop(rectInc, containerHeight / 2);
                            posX += rectInc.Width;

                            // Checked after both bars of a point, so a watt bar and its
                            // inclination bar are never split.
                            if (posX > width)
                                break;
                        }
                    }
                    else if (c.AllPointsWithBrakeLevel)
                    {
                        // Brake levels use a fixed scale where 25 fills the height.
                        int max2 =25;
                        double dLength = c.getLengthFromStepLength() / lengthDivisor;
                        if (dLength > containerWidth / 2)
                            dLength = containerWidth / 2;
                        double ratioWidthLength = containerWidth / dLength;
                        double posX = 0;
                        foreach (var p in c.Points)
                        {
                            Rectangle rectBLevel = new Rectangle();
                            rectBLevel.Height = containerHeight / max2 * p.BrakeLevel;
                            rectBLevel.Width = ratioWidthLength * (p.StepLength / lengthDivisor);
                            rectBLevel.Fill = System.Windows.Media.Brushes.Lime;
                            rectBLevel.Stroke = null;
                            rectBLevel.StrokeThickness = 0;
                            controlCanvas.Children.Add(rectBLevel);
                            Canvas.SetLeft(rectBLevel, posX);
                            Canvas.SetBottom(rectBLevel, 0);
                            posX += rectBLevel.Width;
                            if (posX > width)
                                break;
                        }
                    }
                    else if (c.AllPointsWithPulse)
                    {
                        // Pulse uses a fixed scale where 250 fills the height.
                        int max2 = 250;
                        double dLength = c.getLengthFromStepLength() / lengthDivisor;
                        if (dLength > containerWidth / 2)
                            dLength = containerWidth / 2;
                        double ratioWidthLength = containerWidth / dLength;
                        double posX = 0;
                        foreach (var p in c.Points)
                        {
                            Rectangle rectPulse = new Rectangle();
                            rectPulse.Height = containerHeight / max2 * p.Pulse;
                            rectPulse.Width = ratioWidthLength * (p.StepLength / lengthDivisor);
                            rectPulse.Fill = System.Windows.Media.Brushes.Red;
                            rectPulse.Stroke = null;
                            rectPulse.StrokeThickness = 0;
                            controlCanvas.Children.Add(rectPulse);
                            Canvas.SetLeft(rectPulse, posX);
                            Canvas.SetBottom(rectPulse, 0);
                            posX += rectPulse.Width;
                            if (posX > width)
                                break;
                        }
                    }
                    else if (c.AllPointsWithSpeed)
                    {
                        // Speed and positive inclination share this fixed scale of 25, and like
                        // the watt-and-inclination chart each point gets 60% and 40% bars.
                        int max2 = 25;
                        double dLength = c.getLengthFromStepLength() / lengthDivisor;
                        if (dLength > containerWidth / 3)
                            dLength = containerWidth / 3;
                        double ratioWidthLength = containerWidth / dLength;
                        double posX = 0;
                        foreach (var p in c.Points)
                        {
                            Rectangle rectSpeed = new Rectangle();
                            // Speed bar rises from the bottom edge; values above 25 are clipped.
                            rectSpeed.Height = containerHeight / max2 * p.Speed;
                            rectSpeed.Width = ratioWidthLength * (p.StepLength / lengthDivisor) * 0.6;
                            rectSpeed.Fill = System.Windows.Media.Brushes.Lime;
                            rectSpeed.Stroke = null;
                            rectSpeed.StrokeThickness = 0;
                            controlCanvas.Children.Add(rectSpeed);
                            Canvas.SetLeft(rectSpeed, posX);
                            Canvas.SetBottom(rectSpeed, 0);
                            posX += rectSpeed.Width;
                            
                            Rectangle rectInc = new Rectangle();
                            // Negative inclination is drawn as zero height, so only climbs are
                            // visible.
                            rectInc.Height = containerHeight / max2 * System.Math.Max(0, p.Inclination);
                            rectInc.Width = ratioWidthLength * (p.StepLength / lengthDivisor) * 0.4;
                            rectInc.Fill = System.Windows.Media.Brushes.Purple;
                            rectInc.Stroke = null;
                            rectInc.StrokeThickness = 0;
                            controlCanvas.Children.Add(rectInc);
                            Canvas.SetLeft(rectInc, posX);
                            Canvas.SetBottom(rectInc, 0);
                            posX += rectInc.Width;

                            if (posX > width)
                                break;
                        }
                    }
                }

                // Only a map course with no elements reaches the null return; chart courses always
                // have the transparent background.
                if (controlCanvas.Children.Count > 0)
                {
                    // The logo is added last so it draws above tiles, route and bars.
                    if (inclLogo)
                    {
                        Image imgLogo = new Image();
                        BitmapImage bitmapLogo = new BitmapImage();
                        bitmapLogo.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                        bitmapLogo.CacheOption = BitmapCacheOption.None;
                        bitmapLogo.BeginInit();
                        // Logo size follows the thumbnail width: under 256 → 32 px, under 512 → 64
                        // px, otherwise 128 px.
                        double iconSize = 32;
                        if (width < 256)
                        {
                            bitmapLogo.UriSource = new Uri(@"pack://application:,,,/GARVATRORes;component/res/GARVATROIcon_32.png", UriKind.Absolute);
                        }
                        else if (width < 512)
                        {
                            bitmapLogo.UriSource = new Uri(@"pack://application:,,,/GARVATRORes;component/res/GARVATROIcon_64.png", UriKind.Absolute);
                            iconSize = 64;
                        }
                        else
                        {
                            bitmapLogo.UriSource = new Uri(@"pack://application:,,,/GARVATRORes;component/res/GARVATROIcon_128.png", UriKind.Absolute);
                            iconSize = 128;
                        }
                        bitmapLogo.EndInit();
                        WriteableBitmap wbLogo = new WriteableBitmap(bitmapLogo);

                        imgLogo.Source = wbLogo;
                        imgLogo.Width = iconSize;
                        imgLogo.Height = iconSize;
                        controlCanvas.Children.Add(imgLogo);
                        // Inset by 10% of the icon size, so a 32 px logo sits at (3.2, 3.2).
                        Canvas.SetLeft(imgLogo, iconSize * 0.1);
                        Canvas.SetTop(imgLogo, iconSize*0.1);
                    }


                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    Size size = new Size(width, height);
                    // The canvas is never shown in a window, so Measure and Arrange must run here;
                    // without them its children would have no layout and would not appear when
                    // rendered.
                    controlCanvas.Measure(size);
                    Rect arrangeSize = new Rect(0, 0, size.Width, size.Height);
                    controlCanvas.Arrange(arrangeSize);
                    PngBitmapEncoder pe = new PngBitmapEncoder();
                    // Renders the arranged canvas at 96 dpi into a bitmap of the thumbnail size
                    // and adds it as the single PNG frame.
                    pe.Frames.Add(BitmapFrame.Create(PositionMarkerRenderer.CreateBitmapFromVisual(controlCanvas, 96, 96, arrangeSize.Width, arrangeSize.Height)));
                    pe.Save(ms);
                    // Rewinds the stream before copying, since Save leaves the position at the
                    // end.
                    ms.Position = 0;
                    byte[] data = new byte[ms.Length];
                    ms.Read(data, 0, (int)ms.Length);
                    ms.Dispose();
                    // Detaches the elements, including tile bitmaps, from the canvas before it is
                    // dropped.
                    controlCanvas.Children.Clear();
                    return data;
                }
            }
            catch (System.Exception ex){
                // Any failure during layout, download or encoding is logged to both traces and
                // yields null.
                Trace.WriteLine("CourseThumbRenderer::RenderCourseThumb -> " + ex.Message);
                PELLERIX.Trace.Tracer.Error("CourseThumbRenderer::RenderCourseThumb -> " + ex.Message, ex.StackTrace);
            }
            return null;
        }
        /// <summary>
        /// Example on Windows NT 6.3: "GARVATRO30 (Windows NT 6.3; rv:30420)".
        /// </summary>
        public static string UserAgent()
        {
            // Reports the running OS major and minor version, so the string differs per machine.
            return "GARVATRO30 (Windows NT " + Environment.OSVersion.Version.Major.ToString() + "." + Environment.OSVersion.Version.Minor.ToString() + "; rv:" + 30420.ToString() + ")";
        }
        /// <summary>
        /// Asks the course portal to render a thumbnail for a GUID with the given size, map type
        /// and culture. It returns the body only for HTTP 200 and null otherwise, including
        /// timeouts after 3000 ms.
        /// </summary>
        public static byte[] GetOnlineCourseThumb(string courseGUID, int width, int height, string mapType, string culture)
        {
            System.Net.HttpWebResponse response = null;
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(string.Format("http://course.portal.example/renderthumb.ashx?courseGUID={0}&width={1}&height={2}&map={3}&Culture={4}",
                    courseGUID, width, height, mapType, culture));
                request.Timeout = 3000;
                request.UserAgent = UserAgent();
                response = (System.Net.HttpWebResponse)request.GetResponse();
                // Status codes that GetResponse does not throw on, other than 200, fall through to
                // the null return.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    long File_Size = response.ContentLength;
                    System.IO.Stream bs = response.GetResponseStream();
                    System.IO.BinaryReader BinReader = new System.IO.BinaryReader(bs);
                    byte[] fileBytes = BinReader.ReadBytes((int)File_Size);
                    BinReader.Dispose();
                    bs.Dispose();
                    return fileBytes;
                }
            }
            catch (System.Net.WebException ex)
            {
                Trace.WriteLine(ex.Message);
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
            // Reached on any non-200 status and after any exception.
            return null;
        }

        /// <summary>
        /// Culture and MapTypeString are read by loaders when each item is processed, not when it
        /// is enqueued. Changes apply to items still waiting, and the map type is part of map
        /// thumbnails' cache keys.
        /// </summary>
        public static string Culture = "en-US";
        public static string MapTypeString = "BingAerial";

        /// <summary>
        /// Size of every queued thumbnail; part of the cache key and the only sizes (128 or 256
        /// square) for which stored course thumbnails are used.
        /// </summary>
        public static Size ImageSize = new Size(128, 128);
        /// <summary>
        /// Created on first access of Instance; every static queue method goes through it.
        /// </summary>
        private static CourseThumbRenderer _instance = null;
        public static CourseThumbRenderer Instance {
            get
            {
                if (_instance == null)
                    _instance = new CourseThumbRenderer();
                return _instance;
            }
        }

        /// <summary>
        /// One queued request: the tree item, the callback to receive its bytes, and a flag that
        /// Remove clears to cancel it.
        /// </summary>
        class RendererItem
        {
            public GARVATRO.CourseManager.CourseTreeItem Item { get; set; }
            public CourseThumbRendererHandler CallbackEvent { get; set; }
            /// <summary>
            /// Starts true; once false, the loader skips both the work and the callback.
            /// </summary>
            public bool Active { get; set; } = true;
        }
        /// <summary>
        /// Shared between Enqueue, Remove, Clear and every loader; a ConcurrentQueue lets them
        /// touch it without a lock.
        /// </summary>
        ConcurrentQueue<RendererItem> _queue = new ConcurrentQueue<RendererItem>();
        /// <summary>
        /// Upper limit on concurrent loaders; Enqueue only starts a new one while fewer are
        /// registered in threads.
        /// </summary>
        int maxThreads = 2;
        /// <summary>
        /// One background worker. It drains the shared queue until it has been idle long enough,
        /// then unregisters itself from the parent's threads list.
        /// </summary>
        class LoaderThread
        {
            CourseThumbRenderer _parent;
            /// <summary>
            /// Set only by the loader itself, under the threads lock, once it decides to retire.
            /// </summary>
            bool Terminate = false;
            public LoaderThread(CourseThumbRenderer parent)
            {
                _parent = parent;

                // Runs the loop as a long-running task on an STA scheduler, because WPF controls
                // and rendering in RenderCourseThumb require an STA thread.
                System.Threading.Tasks.Task.Factory.StartNew(executeLoader, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.LongRunning, System.Threading.Tasks.Schedulers.StaTaskScheduler.Scheduler);
            }
            void executeLoader()
            {
                // Counts items processed since the last idle pass, so the forced collection below
                // runs only after real work.
                int cnt = 0;
                // Time of the last active item; the retirement check measures idleness from here.
                long lastTick = DateTime.UtcNow.Ticks;
                while (!Terminate)
                {
                    RendererItem item = null;
                    if (_parent._queue.TryDequeue(out item))
                    {
                        byte[] result = null;
                        try
                        {
                            // A cancelled item skips all work and its callback.
                            if (item.Active)
                            {
                                lastTick = DateTime.UtcNow.Ticks;
                                cnt++;
                                var c = item.Item.Item;
                                // Cache key example: a non-map course with CourseID 255 at 128×128
                                // becomes "CourseThumb_000000FF_128x128.png". A course with a GUID
                                // uses the lowercase GUID instead.
                                string tempKey = "CourseThumb_";
                                if (c.GUID != Guid.Empty)
                                    tempKey += c.GUID.ToString().ToLower();
                                else
                                    tempKey += c.CourseID.ToString("X8");
                                // Only map-based types add the map type, since chart thumbnails do
                                // not depend on it.
                                if (c.CourseType == CourseTypes.ctHeightProfile || c.CourseType == CourseTypes.ctRouteNetwork || c.CourseType == CourseTypes.ctHeightProfile2)
                                    tempKey += "_" + MapTypeString;
                                // Size goes last, so the same course cached at different ImageSize
                                // values gets separate entries.
                                tempKey += "_"+((int)ImageSize.Width).ToString()+"x"+((int)ImageSize.Height).ToString()+".png";
                                // A cache hit skips all downloading and rendering.
                                var img = MapDB.Instance.getTempFile(tempKey);
                                if (img == null)
                                {
                                    // Portal courses are rendered by the server from their GUID;
                                    // only local courses are rendered here.
                                    if (c.FromPortal)
                                    {
                                        img = GetOnlineCourseThumb(c.GUID.ToString().ToLower(), (int)ImageSize.Width, (int)ImageSize.Height, MapTypeString, Culture);
                                    }
                                    else
                                    {
                                        GARVATRO.CourseManager.Course fullCourse = null;
                                        bool deleteFullCourse = false;
                                        // Uses the course object already attached to the tree
                                        // item; otherwise loads it through the course manager and
                                        // marks it for clearing afterwards.
                                        if (c.CourseObj != null)
                                            fullCourse = c.CourseObj;
                                        else
                                        {
                                            // getCourse may return null; in that case nothing is
                                            // rendered, img stays null and the callback receives
                                            // null.
                                            fullCourse = GARVATRO.CourseManager.Manager.Instance.getCourse(c.CourseID);
                                            deleteFullCourse = true;
                                        }
                                        if (fullCourse != null)
                                        {
                                            if (fullCourse.Images != null)
                                            {
                                                // Stored thumbnails are used only when ImageSize
                                                // exactly matches 128×128 or 256×256. If several
                                                // images match, the last one read wins.
                                                foreach (var im in fullCourse.Images)
                                                {
                                                    // A content URL takes priority over embedded bytes;
                                                    // a failed download leaves img null for that image.
                                                    if (im.IsThumb128 && (int)ImageSize.Width == 128 && (int)ImageSize.Height == 128)
                                                    {
                                                        if (!string.IsNullOrEmpty(im.ContentURL))
                                                            img = GetImage(im.ContentURL);
                                                        else
                                                            img = im.Content;
                                                    }
                                                    else if (im.IsThumb256 && (int)ImageSize.Width == 256 && (int)ImageSize.Height == 256)
                                                    {
                                                        if (!string.IsNullOrEmpty(im.ContentURL))
                                                            img = GetImage(im.ContentURL);
                                                        else
                                                            img = im.Content;
                                                    }
                                                }
                                            }
                                            // Renders only when no stored thumbnail gave bytes,
                                            // with stroke 2 and no logo.
                                            if (img == null)
                                                img = RenderCourseThumb(fullCourse, (int)ImageSize.Width, (int)ImageSize.Height, BaseURI, Culture, 2, false);
                                        }
                                        // Clears CourseObj on the tree item's course when the full
                                        // course was loaded here rather than taken from it.
                                        if (deleteFullCourse)
                                            c.CourseObj = null;
                                    }
                                    if (img != null)
                                    {
                                        // Only successful results are cached, so a failed item is
                                        // tried again the next time it is queued.
                                        MapDB.Instance.setTempFile(tempKey, img);
                                    }
                                }
                                if (img != null)
                                    result = img;
                            }
                        }
                        catch (Exception)
                        {
                            result = null;
                        }
                        // Any exception above has already become a null result. The callback gets
                        // the item with either bytes or null, unless the item was cancelled while
                        // being processed.
                        if (item.Active && item.CallbackEvent != null)
                        {
                            PELLERIX.Common.Helper.callDelegate(item.CallbackEvent, item.Item, result);
                        }
                    }
                    else
                    {
                        // The queue has just run empty after work. The loader forces one full
                        // collection and runs finalizers to release images and courses from that
                        // batch, then resets the counter so idle loops do not repeat it.
                        if (cnt > 0)
                        {
                            System.GC.Collect();
                            System.GC.WaitForPendingFinalizers();
                            cnt = 0;
                        }
                        // Short sleep keeps the idle loop from spinning.
                        System.Threading.Thread.Sleep(10);
                    }
                    // 100,000,000 ticks of 100 ns is 10 seconds without an active item. Dequeuing
                    // cancelled items does not refresh lastTick.
                    if (DateTime.UtcNow.Ticks - lastTick > 100000000)
                    {
                        // Shares the lock with Enqueue, which adds to the queue before taking the
                        // lock. A loader therefore retires only if the queue is still empty; if it
                        // retires just before an Enqueue, that Enqueue sees the lower count and
                        // starts a new loader.
                        lock (_parent.threads)
                        {
                            if (_parent._queue.IsEmpty)
                            {
                                Terminate = true;
                                if (_parent.threads.Contains(this))
                                    _parent.threads.Remove(this);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Registry of running loaders, also used as the lock object that keeps the count check and
        /// the retirement step consistent.
        /// </summary>
        List<LoaderThread> threads = new List<LoaderThread>();
        public CourseThumbRenderer()
        {

        }
        /// <summary>
        /// Queues a thumbnail request and makes sure a loader exists. The callback later receives
        /// the item and the PNG bytes, or null, on a loader thread.
        /// </summary>
        public static void Enqueue(GARVATRO.CourseManager.CourseTreeItem item, CourseThumbRendererHandler callback)
        {
            RendererItem ritem = new RendererItem();
            ritem.Item = item;
            ritem.CallbackEvent = callback;
            // Queued before the lock, so any loader that later finds the queue non-empty under the
            // lock stays alive to handle it.
            Instance._queue.Enqueue(ritem);
            // Starts a loader only while fewer than maxThreads are registered; otherwise the
            // existing loaders pick the item up.
            lock (Instance.threads)
            {
                if (Instance.threads.Count < Instance.maxThreads)
                    Instance.threads.Add(new LoaderThread(Instance));
            }
        }
        /// <summary>
        /// Cancels every still-queued request for this item, so those requests get neither
        /// rendering nor a callback.
        /// </summary>
        public static void Remove(GARVATRO.CourseManager.CourseTreeItem item)
        {
            // Enumerating a ConcurrentQueue walks a snapshot. A request a loader has already
            // dequeued is not in it and still finishes, unless that loader reads Active only after
            // this change.
            foreach (RendererItem ri in Instance._queue)
            {
                if (ri.Item == item)
                    ri.Active = false;
            }
        }
        /// <summary>
        /// Drops all waiting requests without calling their callbacks; requests already taken by a
        /// loader still complete.
        /// </summary>
        public static void Clear()
        {
            while (!Instance._queue.IsEmpty)
            {
                RendererItem item = null;
                Instance._queue.TryDequeue(out item);
            }
        }
    }
}
