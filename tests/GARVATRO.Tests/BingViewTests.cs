using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GARVATRO.BingView;
using Microsoft.MapPoint.Geometry.Geometry2;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Utility;
using Xunit;
using MPVector3D = Microsoft.MapPoint.Geometry.VectorMath.Vector3D;

namespace GARVATRO.Tests
{
    /// <summary>
    /// Elevation tile server on 127.0.0.1 for ElevationData. A tile is 257 x 257 samples in the
    /// stand-in codec's layout; sample (row, col) is offset + row + 2 * col, the offset being 100
    /// unless set per quad key. A quad key listed in NoTile is answered with X-VE-Tile-Info: no-tile.
    /// </summary>
    public sealed class ElevationTileServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;
        public readonly List<string> Requests = new List<string>();
        public readonly Dictionary<string, int> Offsets = new Dictionary<string, int>();
        public readonly HashSet<string> NoTile = new HashSet<string>();

        public ElevationTileServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
            ElevationData.TileServerURL = Url;
        }

        public string Url { get; }

        public int RequestCount(string quadKey)
        {
            lock (Requests)
                return Requests.FindAll(r => r == quadKey).Count;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                string path = ctx.Request.Url.AbsolutePath;
                string key = path.StartsWith("/tiles/d") && path.EndsWith(".elv") ? path.Substring(8, path.Length - 12) : null;
                lock (Requests)
                    Requests.Add(key);
                byte[] body = new byte[0];
                if (key == null)
                    ctx.Response.StatusCode = 404;
                else if (NoTile.Contains(key))
                    ctx.Response.Headers["X-VE-Tile-Info"] = "no-tile";
                else
                {
                    int offset;
                    if (!Offsets.TryGetValue(key, out offset))
                        offset = 100;
                    var ms = new MemoryStream();
                    var w = new BinaryWriter(ms);
                    w.Write(257);
                    w.Write(257);
                    for (int row = 0; row < 257; row++)
                        for (int col = 0; col < 257; col++)
                            w.Write((short)(offset + row + 2 * col));
                    body = ms.ToArray();
                }
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }

    /// <summary>ElevationData: tiles downloaded by quad key from 127.0.0.1, decoded and interpolated.</summary>
    public class BingViewElevationTests : IClassFixture<ElevationTileServer>
    {
        private readonly ElevationTileServer server;

        public BingViewElevationTests(ElevationTileServer server)
        {
            this.server = server;
        }

        private static LatLon Centre(string quadKey)
        {
            return new TileId(quadKey).GetCenterLatLong();
        }

        /// <summary>A point lying fraction of a pixel west of the tile's east border, at the tile's middle row.</summary>
        private static LatLon NearEastBorder(string quadKey, double fraction)
        {
            Box2 box = new TileId(quadKey).GetLatLongBoundingBox();
            double east = box.MaxCoordinate.X;
            double lon = east - fraction * (east - box.MinCoordinate.X) / 256.0;
            return LatLon.CreateUsingDegrees(Centre(quadKey).LatitudeDegrees, lon);
        }

        [Fact]
        public void HeightAtTileCentreIsDecodedFromTheServedTile()
        {
            double? h = ElevationData.Instance.getHeightValue(Centre("120203012312"), 12);

            // Sample (128, 128) of a tile with offset 100: 100 + 128 + 256.
            Assert.Equal(484.0, h.Value, 6);
            Assert.Equal(1, server.RequestCount("120203012312"));
        }

        [Fact]
        public void RequestedTileIsNamedByTheQuadKeyOfThePoint()
        {
            // Latitude -55, longitude -22.5 lies in tile x 3, y 5 of level 3, whose quad key is 213.
            ElevationData.Instance.getHeightValue(LatLon.CreateUsingDegrees(-55.0, -22.5), 3);

            Assert.Equal(1, server.RequestCount("213"));
        }

        [Fact]
        public void PointAtTileBorderIsInterpolatedWithTheNeighbourTile()
        {
            // 0.3 pixel west of the border between 1202030123120 and its east neighbour
            // 1202030123121: that neighbour holds the point, the west tile gives the
            // samples left of it (column 256, offset 100), the neighbour column 0 (offset 1000).
            server.Offsets["1202030123121"] = 1000;

            double? h = ElevationData.Instance.getHeightValue(NearEastBorder("1202030123120", 0.3), 13);

            Assert.Equal(0.3 * (100 + 128 + 512) + 0.7 * (1000 + 128), h.Value, 3);
            Assert.Equal(1, server.RequestCount("1202030123120"));
            Assert.Equal(1, server.RequestCount("1202030123121"));
        }

        [Fact]
        public void MissingNeighbourTileCountsAsZero()
        {
            server.NoTile.Add("12020301231220");
            server.Offsets["12020301231221"] = 1000;

            double? h = ElevationData.Instance.getHeightValue(NearEastBorder("12020301231220", 0.3), 14);

            Assert.Equal(0.7 * (1000 + 128), h.Value, 3);
        }

        [Fact]
        public void NoTileAnswerGivesNoHeightAndIsNotAskedForAgain()
        {
            server.NoTile.Add("12020301231");

            double? first = ElevationData.Instance.getHeightValue(Centre("12020301231"), 11);
            double? second = ElevationData.Instance.getHeightValue(Centre("12020301231"), 11);

            Assert.Null(first);
            Assert.Null(second);
            Assert.Equal(1, server.RequestCount("12020301231"));
        }

        [Fact]
        public void HeightValuesKeepTheOrderWithNullWhereNoTileExists()
        {
            server.NoTile.Add("120203011");

            List<double?> heights = ElevationData.Instance.getHeightValues(new List<LatLon> { Centre("120203012"), Centre("120203011"), Centre("120203013") }, 9);

            Assert.Equal(3, heights.Count);
            Assert.Equal(484.0, heights[0].Value, 6);
            Assert.Null(heights[1]);
            Assert.Equal(484.0, heights[2].Value, 6);
        }
    }

    /// <summary>
    /// LinePlugIn's route line without its window: loadLine builds the LineActor points on a
    /// background task, and the height along the line is read from them. loadGPXFile and
    /// saveGPXFile show their errors in a Windows Forms message box: the tests run them with a
    /// recording one (tests/FormsMessageBox).
    /// </summary>
    public class BingViewLineTests
    {
        private static MPVector3D Vector(double lat, double lon, double alt)
        {
            return LatLonAlt.CreateUsingDegrees(lat, lon, alt).GetVector();
        }

        // A straight line eastwards, one point every 0.0001 degrees.
        private static MPVector3D[] StraightLine(int count)
        {
            var points = new MPVector3D[count];
            for (int i = 0; i < points.Length; i++)
                points[i] = Vector(47.0, 11.0 + i * 0.0001, 600);
            return points;
        }

        private static LineActor Load(LinePlugIn plugin, MPVector3D[] points, bool[] render, double[] distances)
        {
            plugin.loadLine(0, points, render, distances, "Route");
            LineActor actor = WaitForPoints(plugin, points.Length);
            Assert.Equal(points.Length, actor.Points.Count);
            return actor;
        }

        private static LineActor WaitForPoints(LinePlugIn plugin, int count)
        {
            for (int i = 0; i < 500 && (plugin.Actors.Count == 0 || plugin.Actors[0].Points.Count < count); i++)
                Thread.Sleep(10);
            return plugin.Actors[0];
        }

        private static List<System.Drawing.Color> DrawnColours(LineActor actor)
        {
            var scene = new Microsoft.MapPoint.Rendering3D.Scene.SceneState();
            actor.Render(scene);
            return scene.GetData<Microsoft.MapPoint.Rendering3D.GraphicsProxy.RenderQueues>().AlphaRenderables
                .ConvertAll(r => ((Microsoft.MapPoint.Rendering3D.GraphicsProxy.LineGraphicsObject)r.Value).Color);
        }

        [Fact]
        public void LoadedLineHoldsItsPointsAndUtmDistances()
        {
            var plugin = new LinePlugIn(new Host());
            int updates = 0;
            plugin.OnUpdated += (s, e) => updates++;

            LineActor actor = Load(plugin, new[] { Vector(47.0, 11.0, 600), Vector(47.0, 11.01, 610), Vector(47.01, 11.01, 620) }, null, null);

            Assert.Equal("Route", actor.Name);
            Assert.Equal(47.01, actor.Points[2].Position.LatitudeDegrees, 9);
            Assert.Equal(11.01, actor.Points[2].Position.LongitudeDegrees, 9);
            Assert.Equal(620.0, actor.Points[2].Position.Altitude, 6);
            // UTM zone 32 distances: 0.01 degree of longitude at 47 N is about 760 m, 0.01 degree
            // of latitude about 1112 m.
            Assert.Equal(0.0, actor.Points[0].DistanceFromStart);
            Assert.InRange(actor.Points[1].DistanceFromStart, 755.0, 765.0);
            Assert.InRange(actor.Points[2].DistanceFromStart - actor.Points[1].DistanceFromStart, 1105.0, 1118.0);
            Assert.Equal(1, updates);
        }

        // A route is saved as a GPX 1.1 track and loaded again: the points keep their place, and
        // a loaded point sits 5 m above the surface.
        [Fact]
        public void RouteIsSavedAndLoadedAsGpx()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gpx");
            try
            {
                var plugin = new LinePlugIn(new Host());
                Load(plugin, new[] { Vector(47.0, 11.0, 600), Vector(47.0, 11.01, 610) }, null, null);
                plugin.saveGPXFile(file);

                var gpx = new System.Xml.XmlDocument();
                gpx.Load(file);
                Assert.Equal("1.1", gpx.DocumentElement.GetAttribute("version"));
                var points = gpx.GetElementsByTagName("trkpt");
                Assert.Equal(2, points.Count);
                Assert.Equal("11.01", ((System.Xml.XmlElement)points[1]).GetAttribute("lon"));
                Assert.Equal(610.0, double.Parse(points[1]["ele"].InnerText, System.Globalization.CultureInfo.InvariantCulture), 6);

                var reloaded = new LinePlugIn(new Host());
                reloaded.loadGPXFile(file);
                LineActor actor = WaitForPoints(reloaded, 2);
                Assert.Equal("LinePlugIn", actor.Name);
                Assert.Equal(2, actor.Points.Count);
                Assert.Equal(47.0, actor.Points[1].Position.LatitudeDegrees, 9);
                Assert.Equal(11.01, actor.Points[1].Position.LongitudeDegrees, 9);
                Assert.Equal(5.0, actor.Points[1].Position.Altitude, 6);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // A track point without coordinates is reported in a message box and leaves the line as
        // it was; an empty line saves nothing.
        [Fact]
        public void BrokenGpxIsReportedAndEmptyRouteIsNotSaved()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gpx");
            try
            {
                var plugin = new LinePlugIn(new Host());
                plugin.saveGPXFile(file);
                Assert.False(File.Exists(file));

                File.WriteAllText(file, "<gpx><trk><name>R</name><trkseg><trkpt lat=\"47.0\"/></trkseg></trk></gpx>");
                int shown = System.Windows.Forms.MessageBox.Shown.Count;
                Load(plugin, new[] { Vector(47.0, 11.0, 600), Vector(47.0, 11.01, 610) }, null, null);
                plugin.loadGPXFile(file);
                Assert.Equal(shown + 1, System.Windows.Forms.MessageBox.Shown.Count);
                Assert.Equal("Route", plugin.Actors[0].Name);
                Assert.Equal(2, plugin.Actors[0].Points.Count);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // Evaluation segments added while the line is being built and right after get their
        // points once, from the build or from AddEvaluationSegment, and all of them are drawn.
        [Fact]
        public void EvaluationSegmentsAddedDuringLoadGetTheirPointsOnce()
        {
            var plugin = new LinePlugIn(new Host());
            var points = StraightLine(2000);
            plugin.loadLine(0, points, null, null, "Route");
            LineActor actor = plugin.Actors[0];
            var watch = System.Diagnostics.Stopwatch.StartNew();
            long built = -1;
            int added = 0;
            for (; watch.ElapsedMilliseconds < 5000 && (built < 0 || watch.ElapsedMilliseconds < built + 50); added++)
            {
                actor.AddEvaluationSegment(System.Drawing.Color.Green, 0, 9);
                if (built < 0 && actor.Points.Count == points.Length)
                    built = watch.ElapsedMilliseconds;
            }

            var drawn = new List<Microsoft.MapPoint.Rendering3D.GraphicsProxy.LineGraphicsObject>();
            for (int i = 0; i < 100 && drawn.Count < added; i++)
            {
                if (i > 0)
                    Thread.Sleep(10);
                var scene = new Microsoft.MapPoint.Rendering3D.Scene.SceneState();
                actor.Render(scene);
                drawn = scene.GetData<Microsoft.MapPoint.Rendering3D.GraphicsProxy.RenderQueues>().AlphaRenderables
                    .ConvertAll(r => (Microsoft.MapPoint.Rendering3D.GraphicsProxy.LineGraphicsObject)r.Value)
                    .FindAll(line => line.Color == System.Drawing.Color.Green);
            }
            Assert.Equal(added, drawn.Count);
            Assert.All(drawn, line => Assert.Equal(10, line.Points.Count));
        }

        // The progress is moved while long lines are still being built; a few threads moving it
        // make the reads of points that are being added frequent enough to be seen.
        [Fact]
        public void ProgressMovesWhileTheLineIsBuilt()
        {
            var plugin = new LinePlugIn(new Host());
            var points = StraightLine(20000);
            for (int run = 0; run < 10; run++)
            {
                plugin.loadLine(run, points, null, null, "Route");
                LineActor actor = plugin.Actors[run];
                System.Threading.Tasks.Parallel.For(0, 4, k =>
                {
                    for (int i = 0; actor.Points.Count < points.Length; i++)
                        actor.ProgressValue = 1e9 + i % 2;
                });
            }
        }

        // A line cleared while it is still being built is left out of the world engine.
        [Fact]
        public void LineClearedWhileBuiltStaysUnregistered()
        {
            var host = new Host();
            var plugin = new LinePlugIn(host);
            var points = StraightLine(20000);
            plugin.loadLine(0, points, null, null, "Route");
            LineActor actor = plugin.Actors[0];
            plugin.Clear();
            // The build takes well under a second here.
            for (int i = 0; i < 100 && !host.WorldEngine.LocationListeners.Contains(actor); i++)
                Thread.Sleep(10);
            Assert.DoesNotContain(actor, host.WorldEngine.LocationListeners);
        }

        // Progress past the last point draws the whole line travelled, progress back at the start
        // the whole line untravelled.
        [Fact]
        public void ProgressPastTheEndOrAtTheStartColoursTheWholeLine()
        {
            var plugin = new LinePlugIn(new Host());
            LineActor actor = Load(plugin, new[] { Vector(47.0, 11.0, 600), Vector(47.0, 11.01, 610), Vector(47.01, 11.01, 620) }, null, null);
            actor.ProgressValue = 1000.0;
            actor.ProgressValue = 5000.0;
            Assert.Equal(new[] { actor.ProgressColor }, DrawnColours(actor));
            actor.ProgressValue = 0.0;
            Assert.Equal(new[] { actor.LineColor }, DrawnColours(actor));
        }

        // Switched to one colour, a line split by its progress is drawn in the line colour alone.
        [Fact]
        public void OneColourLineDropsTheTravelledPart()
        {
            var plugin = new LinePlugIn(new Host());
            LineActor actor = Load(plugin, new[] { Vector(47.0, 11.0, 600), Vector(47.0, 11.01, 610), Vector(47.01, 11.01, 620) }, null, null);
            actor.ProgressValue = 1000.0;
            actor.UseTwoColor = false;
            Assert.Equal(new[] { actor.LineColor }, DrawnColours(actor));
        }

        [Fact]
        public void HeightAlongLineInterpolatesBetweenRenderPoints()
        {
            var plugin = new LinePlugIn(new Host());
            // The point at 150 m is no render point and is skipped.
            Load(plugin, new[] { Vector(47.0, 11.0, 10), Vector(47.0, 11.001, 500), Vector(47.0, 11.002, 30) },
                new[] { true, false, true }, new[] { 100.0, 150.0, 200.0 });

            Assert.Equal(20.0, plugin.getHeightAt2(0, 150.0), 6);
            Assert.Equal(20.0, plugin.getHeightAt(150.0), 6);
        }

        [Fact]
        public void HeightAlongLineOutsideTheLine()
        {
            var plugin = new LinePlugIn(new Host());
            Assert.True(double.IsNaN(plugin.getHeightAt(10.0)));

            Load(plugin, new[] { Vector(47.0, 11.0, 10), Vector(47.0, 11.001, 30) }, null, new[] { 100.0, 200.0 });

            Assert.True(double.IsNaN(plugin.getHeightAt2(1, 150.0)));
            Assert.Equal(0.0, plugin.getHeightAt2(0, 250.0));
        }
    }
}
