/*
 * Builds request addresses for the Bing Maps REST services, sends them through one shared
 * HttpClient and turns the JSON answers into imagery metadata, named points or a route course.
 * Every request gets its client and cancellation token together from client(), which makes the
 * client on first use. Shutdown cancels that token, disposes the client and starts a new token
 * source, so the next request builds a new client. The parsers all read resourceSets, then
 * resources, through resources(); firstResource keeps only the first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using WMGeo;

namespace PELLERIX.Maps
{
    /// <summary>The web services the map asks for imagery, places and routes.</summary>
    public enum RestServiceBackend
    {
        Bing
    }

    /// <summary>
    /// The map's calls to the Bing Maps REST services: imagery metadata (tile addresses), location
    /// search and routes. The address of the services is a setting (BingRestUrl); the key is
    /// Map.BingMapsKey. Shutdown cancels what is still running.
    /// </summary>
    public static class RestServices
    {
        /// <summary>
        /// Guards both _client and _cts, so Shutdown's swap of the two and client()'s reading of
        /// them never interleave.
        /// </summary>
        private static readonly object _lock = new object();
        private static HttpClient _client;
        /// <summary>
        /// Token source for the requests started since the last Shutdown; it is replaced rather
        /// than reused because a cancelled source stays cancelled.
        /// </summary>
        private static CancellationTokenSource _cts = new CancellationTokenSource();

        static RestServices()
        {
            Backend = RestServiceBackend.Bing;
            BingRestUrl = "https://dev.virtualearth.net/REST/v1/";
        }

        public static RestServiceBackend Backend { get; set; }

        /// <summary>Setting: base address of the Bing Maps REST services (ends with '/').</summary>
        public static string BingRestUrl { get; set; }

        /// <summary>Cancels the running requests and closes the connection.</summary>
        public static void Shutdown()
        {
            lock (_lock)
            {
                // Cancel comes before Dispose so running requests see the cancellation, and the
                // new source gives later requests a token that is not cancelled.
                _cts.Cancel();
                _cts.Dispose();
                _cts = new CancellationTokenSource();
                // Setting the field to null makes client() create a fresh client with the
                // 30-second timeout on the next request.
                if (_client != null)
                {
                    _client.Dispose();
                    _client = null;
                }
            }
        }

        /// <summary>
        /// Hands out the shared client and, through token, the current token, which each request
        /// must pass so that Shutdown can cancel it.
        /// </summary>
        private static HttpClient client(out CancellationToken token)
        {
            lock (_lock)
            {
                if (_client == null)
                {
                    _client = new HttpClient();
                    _client.Timeout = TimeSpan.FromSeconds(30);
                }
                token = _cts.Token;
                return _client;
            }
        }

        internal static async Task<string> getString(string url)
        {
            CancellationToken token;
            HttpClient c = client(out token);
            using (HttpResponseMessage r = await c.GetAsync(url, token).ConfigureAwait(false))
            {
                // Any status outside 200 to 299 throws HttpRequestException, so callers of
                // getString get an exception instead of an error body.
                r.EnsureSuccessStatusCode();
                return await r.Content.ReadAsStringAsync(token).ConfigureAwait(false);
            }
        }

        /// <summary>The content at url; null when the server has nothing there (404, 204).</summary>
        internal static async Task<byte[]> getBytes(string url)
        {
            CancellationToken token;
            HttpClient c = client(out token);
            using (HttpResponseMessage r = await c.GetAsync(url, token).ConfigureAwait(false))
            {
                // Checked before EnsureSuccessStatusCode: 404 would throw there, and 204 counts as
                // success and would give an empty array instead of null.
                if (r.StatusCode == HttpStatusCode.NotFound || r.StatusCode == HttpStatusCode.NoContent)
                    return null;
                r.EnsureSuccessStatusCode();
                return await r.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
            }
        }

        internal class ImageryMetadata
        {
            public string ImageUrl;
            public string[] Subdomains;
            public int ZoomMin;
            public int ZoomMax;
        }

        internal static async Task<ImageryMetadata> getImageryMetadata(string imagerySet, string culture, string key)
        {
            // A null culture or key becomes an empty string; every part is escaped, the imagery
            // set as a path segment.
            string url = BingRestUrl + "Imagery/Metadata/" + Uri.EscapeDataString(imagerySet)
                + "?uriScheme=https&culture=" + Uri.EscapeDataString(culture ?? "")
                + "&key=" + Uri.EscapeDataString(key ?? "");
            return parseImageryMetadata(await getString(url).ConfigureAwait(false));
        }

        /// <summary>
        /// Returns null when the answer holds no resource at all; a field that is missing or of the
        /// wrong kind keeps its default, so ImageUrl stays null, Subdomains is an empty array and
        /// ZoomMin and ZoomMax stay 0.
        /// </summary>
        internal static ImageryMetadata parseImageryMetadata(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement res;
                if (!firstResource(doc.RootElement, out res))
                    return null;
                ImageryMetadata md = new ImageryMetadata();
                JsonElement e;
                if (res.TryGetProperty("imageUrl", out e) && e.ValueKind == JsonValueKind.String)
                    md.ImageUrl = e.GetString();
                List<string> subs = new List<string>();
                if (res.TryGetProperty("imageUrlSubdomains", out e) && e.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement s in e.EnumerateArray())
                        subs.Add(s.GetString());
                }
                md.Subdomains = subs.ToArray();
                if (res.TryGetProperty("zoomMin", out e) && e.ValueKind == JsonValueKind.Number)
                    md.ZoomMin = e.GetInt32();
                if (res.TryGetProperty("zoomMax", out e) && e.ValueKind == JsonValueKind.Number)
                    md.ZoomMax = e.GetInt32();
                return md;
            }
        }

        /// <summary>Places found for the query, best first, as points named after them.</summary>
        internal static async Task<List<PointObject>> findLocations(string query, string culture, string key)
        {
            // maxResults=10 caps the answer, so the list never holds more than ten places.
            string url = BingRestUrl + "Locations?query=" + Uri.EscapeDataString(query)
                + "&culture=" + Uri.EscapeDataString(culture ?? "")
                + "&maxResults=10&key=" + Uri.EscapeDataString(key ?? "");
            return parseLocations(await getString(url).ConfigureAwait(false));
        }

        internal static List<PointObject> parseLocations(string json)
        {
            List<PointObject> list = new List<PointObject>();
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (JsonElement res in resources(doc.RootElement))
                {
                    JsonElement point, coords, name;
                    // Resources without a point, or whose coordinates are not an array of at least
                    // two numbers, are skipped, so the list can be shorter than the answer or
                    // empty.
                    if (!res.TryGetProperty("point", out point) || !point.TryGetProperty("coordinates", out coords)
                        || coords.ValueKind != JsonValueKind.Array || coords.GetArrayLength() < 2)
                        continue;
                    PointObject p = new PointObject(PointObject.PointType.POI);
                    p.Name = res.TryGetProperty("name", out name) && name.ValueKind == JsonValueKind.String ? name.GetString() : "";
                    // Bing gives latitude first
                    p.Point = new Point3D(coords[1].GetDouble(), coords[0].GetDouble(), WMGeo.WMGeo.NO_ELEVATION_VALUE);
                    list.Add(p);
                }
            }
            return list;
        }

        /// <summary>The course of the route from one place to another (geographic positions).</summary>
        internal static async Task<List<Point2D>> calculateRoute(Point2D from, Point2D to, bool walking, bool shortest, string key)
        {
            // walking picks the Walking or Driving route, shortest makes Bing optimise distance
            // instead of time, and routeAttributes=routePath asks for the course that parseRoute
            // reads.
            string url = BingRestUrl + "Routes/" + (walking ? "Walking" : "Driving")
                + "?wp.0=" + latLon(from) + "&wp.1=" + latLon(to)
                + "&optimize=" + (shortest ? "distance" : "time")
                + "&routeAttributes=routePath&key=" + Uri.EscapeDataString(key ?? "");
            return parseRoute(await getString(url).ConfigureAwait(false));
        }

        private static string latLon(Point2D p)
        {
            // Latitude (Y) comes first, as Bing expects; the invariant culture and round-trip "R"
            // format keep '.' as the decimal sign and lose no digits, so X=8.5, Y=47.25 becomes
            // "47.25,8.5".
            return p.Y.ToString("R", CultureInfo.InvariantCulture) + "," + p.X.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>The route path of the first route in a Bing route answer; null when there is none.</summary>
        internal static List<Point2D> parseRoute(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement res, path, line, coords;
                // Any missing link of resource, routePath, line and coordinates, or coordinates
                // that are not an array, gives null instead of an empty list.
                if (!firstResource(doc.RootElement, out res)
                    || !res.TryGetProperty("routePath", out path)
                    || !path.TryGetProperty("line", out line)
                    || !line.TryGetProperty("coordinates", out coords)
                    || coords.ValueKind != JsonValueKind.Array)
                    return null;
                List<Point2D> pts = new List<Point2D>();
                foreach (JsonElement c in coords.EnumerateArray())
                    pts.Add(new Point2D(c[1].GetDouble(), c[0].GetDouble()));
                return pts;
            }
        }

        /// <summary>
        /// Yields every resource of every resource set in answer order; a missing or non-array
        /// resourceSets yields nothing, and a set without a resources array is passed over.
        /// </summary>
        private static IEnumerable<JsonElement> resources(JsonElement root)
        {
            JsonElement sets;
            if (!root.TryGetProperty("resourceSets", out sets) || sets.ValueKind != JsonValueKind.Array)
                yield break;
            foreach (JsonElement set in sets.EnumerateArray())
            {
                JsonElement res;
                if (!set.TryGetProperty("resources", out res) || res.ValueKind != JsonValueKind.Array)
                    continue;
                foreach (JsonElement r in res.EnumerateArray())
                    yield return r;
            }
        }

        /// <summary>
        /// Stops the enumeration at the first resource; when there is none, res is the default
        /// element and the result is false.
        /// </summary>
        private static bool firstResource(JsonElement root, out JsonElement res)
        {
            foreach (JsonElement r in resources(root))
            {
                res = r;
                return true;
            }
            res = default(JsonElement);
            return false;
        }
    }
}
