/*
 * Checks the shared XML helpers the way the TCX exporter, importer and stick data use them:
 * building a document with default-namespace and prefixed elements, saving it, and reading values
 * back by name. The read helpers are also checked for their defaults on missing or non-numeric
 * input, for number parsing that ignores the thread culture, and for taking only direct children.
 * A second class runs the updater against a local portal server stub: it publishes a release,
 * checks with the same and an older version, and downloads the installer through the events the
 * updater raises.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using PELLERIX.Common;
using Stubs.Portal;
using Xunit;

namespace GARVATRO.Tests
{
    /// <summary>
    /// PELLERIX.Common.Helper's XML helpers, as the TCX exporter and importer and the stick
    /// data use them.
    /// </summary>
    public class HelperXmlTests
    {
        /// <summary>
        /// Default namespace of the TCX elements; V2A is the namespace of the prefixed TPX
        /// extension elements.
        /// </summary>
        private const string V2 = "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2";
        private const string V2A = "http://www.garmin.com/xmlschemas/ActivityExtension/v2";

        /// <summary>
        /// The saved bytes may begin with a byte-order mark, which the callers trim before
        /// comparing or parsing.
        /// </summary>
        private static string save(XmlDocument doc)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                doc.Save(ms);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// A document written the exporter's way reads back the importer's way.
        /// </summary>
        [Fact]
        public void WrittenTcxReadsBack()
        {
            XmlDocument doc = Helper.createEmptyDocument();
            XmlElement root = doc.CreateElement("TrainingCenterDatabase", V2);
            // Declares the ns2 prefix on the root, so the TPX and Speed elements below are written
            // as ns2:TPX and ns2:Speed under that one declaration.
            Helper.addAttribute(doc, root, "xmlns:ns2", V2A);
            doc.AppendChild(root);
            // The empty prefix puts the element in the V2 default namespace without a prefix, so
            // the reader can find it by its plain name.
            XmlElement activities = Helper.addElement(doc, root, "", "Activities", V2);
            XmlElement activity = Helper.addElement(doc, activities, "", "Activity", V2);
            Helper.addAttribute(doc, activity, "Sport", "Biking");
            XmlElement lap = Helper.addElement(doc, activity, "", "Lap", V2);
            Helper.addElement(doc, lap, "", "TotalTimeSeconds", V2, "3600");
            Helper.addElement(doc, lap, "", "DistanceMeters", V2, "25400.5");
            XmlElement track = Helper.addElement(doc, lap, "", "Track", V2);
            for (int i = 0; i < 3; i++)
            {
                XmlElement tp = Helper.addElement(doc, track, "", "Trackpoint", V2);
                Helper.addElement(doc, tp, "", "Cadence", V2, (80 + i).ToString());
                XmlElement ext = Helper.addElement(doc, tp, "", "Extensions", V2);
                // Prefixed with ns2, so when read back these are found only by local name, as the
                // next test shows.
                XmlElement tpx = Helper.addElement(doc, ext, "ns2", "TPX", V2A);
                Helper.addElement(doc, tpx, "ns2", "Speed", V2A, "8.5");
            }

            string text = save(doc);
            // The saved text starts with an XML declaration that names UTF-8.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", text.TrimStart('\uFEFF'));

            XmlDocument read = new XmlDocument();
            read.LoadXml(text.TrimStart('\uFEFF'));
            // false looks up the plain name, which matches here because the default-namespace
            // elements carry no prefix.
            XmlElement rActivity = Helper.getElement(Helper.getElement(read.DocumentElement, "Activities", false), "Activity", false);
            Assert.Equal("Biking", rActivity.GetAttribute("Sport"));
            XmlElement rLap = Helper.getElement(rActivity, "Lap", false);
            // The value is read as a double and cast, so 3600 comes back as 3600.0 first.
            Assert.Equal(3600, (int)Helper.getElementDoubleValue(rLap, "TotalTimeSeconds", false));
            Assert.Equal(25400.5, Helper.getElementDoubleValue(rLap, "DistanceMeters", false));
            List<XmlElement> points = Helper.getElements(Helper.getElement(rLap, "Track", false), "Trackpoint");
            Assert.Equal(3, points.Count);
            Assert.Equal(new[] { 80, 81, 82 }, points.ConvertAll(p => Helper.getElementIntValue(p, "Cadence")).ToArray());
            // TPX is ns2:TPX in the text, so only the local-name lookup (true) finds it, and the
            // same holds for Speed.
            XmlElement rTpx = Helper.getElement(Helper.getElement(points[0], "Extensions", false), "TPX", true);
            Assert.Equal(8.5, Helper.getElementDoubleValue(rTpx, "Speed", true));
        }

        /// <summary>
        /// With a prefix in the file, only the local-name search finds the element.
        /// </summary>
        [Fact]
        public void PrefixedElementIsFoundOnlyByLocalName()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<a xmlns:ns3='urn:x'><ns3:TPX><ns3:Speed>2.5</ns3:Speed></ns3:TPX></a>");

            // By plain name TPX does not match ns3:TPX; the qualified name with its prefix does.
            Assert.Null(Helper.getElement(doc.DocumentElement, "TPX", false));
            Assert.NotNull(Helper.getElement(doc.DocumentElement, "ns3:TPX", false));
            XmlElement tpx = Helper.getElement(doc.DocumentElement, "TPX", true);
            Assert.NotNull(tpx);
            // Speed is ns3:Speed too, so the plain-name lookup gives the empty string rather than
            // null.
            Assert.Equal("", Helper.getElementValue(tpx, "Speed", false));
            Assert.Equal(2.5, Helper.getElementDoubleValue(tpx, "Speed", true));
        }

        /// <summary>
        /// Missing parents and elements give null, "" and 0; text that is no number gives 0.
        /// </summary>
        [Fact]
        public void MissingOrInvalidValuesGiveDefaults()
        {
            XmlDocument doc = new XmlDocument();
            // Each child fails a different way: text that is no number, only whitespace, and a
            // comma as decimal separator.
            doc.LoadXml("<lap><Cadence>fast</Cadence><Pulse> </Pulse><Calories>12,5</Calories></lap>");
            XmlElement lap = doc.DocumentElement;

            // A null parent gives null or an empty list instead of throwing.
            Assert.Null(Helper.getElement(null, "Lap", false));
            Assert.Empty(Helper.getElements(null, "Trackpoint"));
            Assert.Equal("", Helper.getElementValue(lap, "Time", false));
            Assert.Equal(0, Helper.getElementIntValue(lap, "Cadence"));
            // Whitespace-only text counts as no number and gives 0.
            Assert.Equal(0, Helper.getElementIntValue(lap, "Pulse"));
            Assert.Equal(0, Helper.getElementIntValue(lap, "Missing"));
            Assert.Equal(0.0, Helper.getElementDoubleValue(lap, "Missing", false));
            // "," is no decimal separator in the files, so "12,5" is no number either.
            Assert.Equal(0.0, Helper.getElementDoubleValue(lap, "Calories", false));
        }

        /// <summary>
        /// Numbers are read with '.' whatever the user's culture is.
        /// </summary>
        [Fact]
        public void NumbersIgnoreTheCurrentCulture()
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a comma as decimal separator, so a culture-bound parse would misread
                // 48.137154; the culture is restored in finally so later tests on this thread are
                // not affected.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<p><LatitudeDegrees>48.137154</LatitudeDegrees><Value>-7</Value></p>");
                Assert.Equal(48.137154, Helper.getElementDoubleValue(doc.DocumentElement, "LatitudeDegrees", false));
                Assert.Equal(-7, Helper.getElementIntValue(doc.DocumentElement, "Value"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        /// <summary>
        /// getElements takes the direct children of that name in document order, not other names
        /// nor deeper elements of the same name.
        /// </summary>
        [Fact]
        public void GetElementsTakesOnlyDirectChildrenInOrder()
        {
            XmlDocument doc = new XmlDocument();
            // The Other element and the comment sit between the matches and Trackpoint 'x' is a
            // grandchild; none of them may appear, leaving ids 1, 2, 3.
            doc.LoadXml("<t><Trackpoint id='1'/><Other/><Trackpoint id='2'><Trackpoint id='x'/></Trackpoint><!-- c --><Trackpoint id='3'/></t>");
            List<XmlElement> list = Helper.getElements(doc.DocumentElement, "Trackpoint");
            Assert.Equal(new[] { "1", "2", "3" }, list.ConvertAll(e => e.GetAttribute("id")).ToArray());
        }
    }

    /// <summary>
    /// PELLERIX.Common.Updater made as the program makes it (update key, program version) asks the
    /// update server beside the portal stand-in on 127.0.0.1 (the program: Config.UpdateAddress).
    /// </summary>
    public class UpdaterTests
    {
        /// <summary>
        /// A newer release of the key gives its download address, and the installer downloads from
        /// it; the same version, or no address in the settings, gives none.
        /// </summary>
        [Fact]
        public async Task NewerVersionGivesTheDownloadAddressTheSameVersionNone()
        {
            // A fresh temp folder receives the downloaded installer and is removed in finally even
            // when an assert fails.
            string folder = Path.Combine(Path.GetTempPath(), "UpdaterTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (PortalServer server = new PortalServer())
            {
                try
                {
                    server.Start();
                    byte[] installer = Encoding.UTF8.GetBytes("installer of 3.5");
                    server.Updates.Publish("<update-key>", "3.5.0.0", "Setup.exe", installer);
                    string address = server.BaseAddress + UpdateService.Path;

                    // Same version as published, so no update and no download address.
                    Updater current = new Updater("<update-key>", "3.5.0.0");
                    Assert.False(await current.checkUpdate(address));
                    Assert.Null(current.DownloadUrl);
                    // An empty address, as with no address in the settings, gives false.
                    Assert.False(await current.checkUpdate(""));

                    Updater old = new Updater("<update-key>", "3.4.0.0");
                    Assert.True(await old.checkUpdate(address));
                    Assert.Equal("3.5.0.0", old.NewVersion);
                    Assert.Equal(server.BaseAddress + "update/0/Setup.exe", old.DownloadUrl);
                    Assert.True(Uri.IsWellFormedUriString(old.InfoUrl, UriKind.Absolute));

                    // The completion source ends on the first of the two events, and WaitAsync
                    // turns a missing event into a timeout after ten seconds instead of hanging
                    // the test.
                    TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
                    old.DownloadCompleted = (sender, e) => done.TrySetResult(true);
                    old.DownloadErrorEvent = ex => done.TrySetException(ex);
                    old.downloadUpdate(folder);
                    await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
                    // The file the updater saved must hold exactly the published installer bytes.
                    Assert.Equal(installer, File.ReadAllBytes(old.DownloadedFile));
                }
                finally
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
