extern alias ELLATOR;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using GARVATRO.DataModel;
using GARVATRO.Device;
using PELLERIX.CommonPCL;
using Stubs.Portal;
using WMGeo;
using Xunit;
using static GARVATRO.Device.Common;
using DBCommon = GARVATRO.Database.Common;
using static GARVATRO.Tests.TestDB;

namespace GARVATRO.Tests
{
    /// <summary>
    /// The platform the data model gets in the tests: the portable one, but with only the loopback
    /// interface (so the remote control's UDP services listen on 127.0.0.1 only), with timers
    /// that run only when a test ticks them, and with the test coder (DataModelTestCryptor) in
    /// place of the program's coder (ELLATOR's Win32PlatformImpl.Encrypt/Decrypt).
    /// </summary>
    public class DataModelTestPlatform : DispatchProxy
    {
        /// <summary>
        /// The real portable platform; every interface call that Invoke does not answer itself is
        /// forwarded to it by reflection.
        /// </summary>
        private static readonly IPlatform inner = new PELLERIX.Platform.Platform();
        /// <summary>
        /// Static and shared by every proxy instance. It keeps each callback handed to CreateTimer
        /// in creation order, so the fixture can pick out a timer by the index it had when that
        /// timer was created.
        /// </summary>
        public static readonly List<PELLERIX.CommonPCL.TimerCallback> Timers = new List<PELLERIX.CommonPCL.TimerCallback>();

        /// <summary>
        /// Returned for every CreateTimer call. Change claims success but schedules nothing, so a
        /// recorded callback runs only when a test invokes it from Timers.
        /// </summary>
        private class ManualTimer : PELLERIX.CommonPCL.ITimer
        {
            public bool Change(int dueTime, int period) { return true; }
            public void Dispose() { }
        }

        /// <summary>
        /// Dispatches on the method name alone, so every overload of a name listed below gets the
        /// same replacement answer.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            switch (targetMethod.Name)
            {
                // Both the local and the broadcast address lists hold only 127.0.0.1. Discovery
                // replies and listeners therefore stay on the loopback interface.
                case "GetLocalIPAddresses":
                case "GetBroadcastIPAddresses":
                    return new IIPAddress[] { inner.CreateIPAddress("127.0.0.1") };
                case "CreateTimer":
                    // Locked because timers can be created from several threads while the model
                    // starts up.
                    lock (Timers)
                        Timers.Add((PELLERIX.CommonPCL.TimerCallback)args[0]);
                    return new ManualTimer();
                // Encrypt and Decrypt give the same XOR result. Applying it twice restores the
                // input, so whatever Encrypt wrote, Decrypt reads back.
                case "Encrypt":
                case "Decrypt":
                    byte[] data = (byte[])args[0];
                    return new DataModelTestCryptor().encrypt(data, 0, data.Length);
            }
            // Calls not matched above reach the real platform through MethodInfo.Invoke, which
            // wraps any exception thrown inside.
            try
            {
                return targetMethod.Invoke(inner, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the inner exception, so callers see the platform's own exception type
                // rather than the reflection wrapper.
                throw e.InnerException;
            }
        }
    }

    /// <summary>
    /// The program's native provider (ELLATOR's NativeProvider_Windows) for the tests: deflate for zip,
    /// coders that leave the data as it is.
    /// </summary>
    public class DataModelNativeProvider : INativeProvider
    {
        /// <summary>
        /// Compresses with raw deflate into ms. leaveOpen is true so the stream is still readable
        /// after the DeflateStream is disposed, and disposal is what flushes the last compressed
        /// block.
        /// </summary>
        public byte[] zip(byte[] src, out int resultLen)
        {
            MemoryStream ms = new MemoryStream();
            using (DeflateStream d = new DeflateStream(ms, CompressionMode.Compress, true)) d.Write(src, 0, src.Length);
            // GetBuffer hands back the stream's whole internal array, which can be longer than the
            // data written. resultLen is the count of bytes that belong to the output.
            resultLen = (int)ms.Length;
            return ms.GetBuffer();
        }
        /// <summary>
        /// Inflates src completely into ms. As with zip, only the first resultLen bytes of the
        /// returned buffer are data.
        /// </summary>
        public byte[] unzip(byte[] src, out int resultLen)
        {
            MemoryStream ms = new MemoryStream();
            using (DeflateStream d = new DeflateStream(new MemoryStream(src), CompressionMode.Decompress)) d.CopyTo(ms);
            resultLen = (int)ms.Length;
            return ms.GetBuffer();
        }
        /// <summary>
        /// Base64-encodes only the first n compressed bytes, so the spare capacity of the GetBuffer
        /// array never reaches the text.
        /// </summary>
        public byte[] writezippedCDATA(byte[] data) { int n; byte[] z = zip(data, out n); return Encoding.ASCII.GetBytes(Convert.ToBase64String(z, 0, n)); }
        /// <summary>
        /// Reverses writezippedCDATA. The inflated buffer is resized to n because the internal
        /// array can be larger than the data.
        /// </summary>
        public byte[] readzippedCDATA(byte[] data) { int n; byte[] u = unzip(Convert.FromBase64String(Encoding.ASCII.GetString(data)), out n); Array.Resize(ref u, n); return u; }
        /// <summary>
        /// The coders below ignore their handle and key, so setting up and releasing one needs no
        /// state.
        /// </summary>
        public void initCoder(string handle, byte[] key, byte[] iv) { }
        /// <summary>
        /// A copy of the requested range, unchanged. With offset 2 and length 3 on a 10-byte array,
        /// it returns bytes 2, 3 and 4.
        /// </summary>
        public byte[] encrypt(string handle, byte[] data, int offset, int length) { return data.Skip(offset).Take(length).ToArray(); }
        public byte[] decrypt(string handle, byte[] data, int offset, int length) { return data.Skip(offset).Take(length).ToArray(); }
        /// <summary>
        /// The ECB variants go through the same pass-through as the plain ones.
        /// </summary>
        public byte[] encrypt_ECB(string handle, byte[] data, int offset, int length) { return encrypt(handle, data, offset, length); }
        public byte[] decrypt_ECB(string handle, byte[] data, int offset, int length) { return decrypt(handle, data, offset, length); }
        public void uninitCoder(string handle) { }
        public void ClearCourseThumbRequest() { }
    }

    /// <summary>
    /// The remote control's coder (ELLATOR's RemoteControlCryptor) for the tests: xor with one byte.
    /// </summary>
    public class DataModelTestCryptor : PELLERIX.BinaryPCL.ICryptor
    {
        public void setKey(byte[] key, byte[] iv) { }
        /// <summary>
        /// XORs each byte of the range with 0x5A. For example, 0x41 gives 0x1B, and 0x1B gives 0x41
        /// again.
        /// </summary>
        public byte[] encrypt(byte[] data, int offset, int length) { return data.Skip(offset).Take(length).Select(b => (byte)(b ^ 0x5A)).ToArray(); }
        /// <summary>
        /// XOR is its own inverse, so decryption is the same operation as encryption.
        /// </summary>
        public byte[] decrypt(byte[] data, int offset, int length) { return encrypt(data, offset, length); }
    }

    /// <summary>
    /// One data model for the test class, made the way App does it (Platform first, then
    /// initializeDataModel), with the portals set to the portal stand-in on 127.0.0.1 and a voice
    /// string file in its folder.
    /// </summary>
    public class DataModelFixture : IDisposable
    {
        /// <summary>
        /// The portal server the whole model talks to. It runs for the fixture's lifetime, and its
        /// BaseAddress is what the tests restore into the settings.
        /// </summary>
        public readonly PortalServer Portal = new PortalServer();
        /// <summary>
        /// A per-fixture temporary folder made unique by a GUID. Each test makes its own subfolder
        /// inside it.
        /// </summary>
        public readonly string Folder;
        /// <summary>
        /// The timer callback recorded first during initializeDataModel. Tests call it once per
        /// tick, treating each call as one second of the auto-logout countdown.
        /// </summary>
        public PELLERIX.CommonPCL.TimerCallback AutoLogoutTick;

        /// <summary>
        /// The order matters. The portal, native provider, data folder, platform proxy and
        /// remote-control coder must all be in place before initializeDataModel runs, because the
        /// model picks them up while it is built.
        /// </summary>
        public DataModelFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "garvatro-datamodel-" + Guid.NewGuid().ToString("N"));
            string tc = Path.Combine(Folder, "ELNERIO", "TourConcept");
            Directory.CreateDirectory(tc);
            // Writes the voice table the model loads. The de and en "Distance" messages differ in
            // language. The English message with an empty Identifier carries the time, minute,
            // power and name segments used by the build test, and there is no German counterpart.
            File.WriteAllText(Path.Combine(tc, "VoiceStrings.xml"),
                "<ElnerioVoiceStrings>" +
                "<Message><Language>de</Language><Identifier>Distance</Identifier>" +
                "<Segment index=\"0\"><Type>stDistance</Type><Prefix>Noch</Prefix><Postfix>Kilometer</Postfix></Segment></Message>" +
                "<Message><Language>en</Language><Identifier>Distance</Identifier>" +
                "<Segment index=\"0\"><Type>stDistance</Type><Prefix>Still</Prefix><Postfix>kilometres</Postfix></Segment></Message>" +
                "<Message><Language>en</Language><Identifier>SpeakTest</Identifier>" +
                "<Segment index=\"0\"><Type>stName</Type><Prefix>This is a test</Prefix><Postfix></Postfix></Segment></Message>" +
                "<Message><Language>en</Language><Identifier></Identifier>" +
                "<Segment index=\"0\"><Type>stTimeBase</Type><Prefix>Time</Prefix><Postfix></Postfix></Segment>" +
                "<Segment index=\"1\"><Type>stTimeMinute</Type><Prefix>lasting</Prefix><Postfix>minutes</Postfix></Segment>" +
                "<Segment index=\"2\"><Type>stPower</Type><Prefix>power</Prefix><Postfix>watts</Postfix></Segment>" +
                "<Segment index=\"3\"><Type>stName</Type><Prefix>Go</Prefix><Postfix></Postfix></Segment></Message>" +
                "</ElnerioVoiceStrings>");

            Portal.Start();
            Manager.SetNativeImplementation(new DataModelNativeProvider());
            Manager.DataFolder = Folder;
            // Both the model and the online client use the same proxy, so every timer, address
            // list and coder call passes through DataModelTestPlatform.Invoke.
            GARVATRODataModel.Platform = DispatchProxy.Create<IPlatform, DataModelTestPlatform>();
            GARVATRO.OnlineClient.Client.Platform = GARVATRODataModel.Platform;
            RemoteControl.Cryptor = new DataModelTestCryptor();
            // The count before initialization marks where the model's own timers begin in the
            // shared static list.
            int timers = DataModelTestPlatform.Timers.Count;
            GARVATRODataModel.initializeDataModel(Folder);
            // Takes the first callback registered during initializeDataModel. If the model created
            // its timers in another order, this would hold a different timer.
            AutoLogoutTick = DataModelTestPlatform.Timers[timers];
            // as in App: the settings are loaded after the model is made
            Config.Instance.PortalAddress = Portal.BaseAddress;
        }

        /// <summary>
        /// Disposes the model's services before stopping the portal they talk to.
        /// </summary>
        public void Dispose()
        {
            GARVATRODataModel.Instance.Services.Dispose();
            Portal.Dispose();
            try
            {
                // Removes the folder recursively. An IOException, for example from a file still
                // held open, is ignored so tear-down does not fail the run.
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// Puts this class in the "DB.Instance" collection, so xUnit does not run it at the same time
    /// as other classes in that collection that use the same database singleton.
    /// </summary>
    [Collection("DB.Instance")]
    public class DataModelTests : IClassFixture<DataModelFixture>, IDisposable
    {
        private readonly DataModelFixture fx;
        private readonly string dir;
        /// <summary>
        /// The shared DB.Instance singleton, pointed at a fresh file in this test's folder.
        /// </summary>
        private readonly DB db;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and database
        /// file while sharing the fixture's model.
        /// </summary>
        public DataModelTests(DataModelFixture fixture)
        {
            fx = fixture;
            dir = Path.Combine(fx.Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Points the provider and the data folder at this test's folder, replacing the
            // fixture's values, so files written by one test are not seen by the next.
            Manager.SetNativeImplementation(new DataModelNativeProvider());
            Manager.DataFolder = dir;
            // Zone 32 is the zone the test courses' coordinates (easting 500000, northing around
            // 5320000) are built for.
            CoordConvert.CurrentUTMZone = 32;
            db = DB.Instance;
            // Close runs before the file name changes, so the next openDB starts on this test's
            // own users.db.
            Close(db);
            db.DatabaseFilename = Path.Combine(dir, "users.db");
            db.openDB();
        }

        /// <summary>
        /// Closes the database after each test, so the next constructor can switch the file.
        /// </summary>
        public void Dispose()
        {
            Close(db);
        }

        /// <summary>
        /// Waits while the database reports queued work, up to 500 × 10 ms, about 5 s. It then
        /// sleeps another 20 ms because an item already taken off the queue no longer counts as
        /// work but may still be running.
        /// </summary>
        private static void Drain(DB d)
        {
            for (int i = 0; i < 500 && d.HasWork; i++)
                Thread.Sleep(10);
            // an item taken from the queue runs under the connection mutex
            Thread.Sleep(20);
        }

        /// <summary>
        /// Polls the condition every 10 ms for up to about 5 s. It then asserts it once more, so a
        /// timeout fails with the given text instead of hanging.
        /// </summary>
        private static void WaitFor(Func<bool> condition, string what)
        {
            for (int i = 0; i < 500 && !condition(); i++)
                Thread.Sleep(10);
            Assert.True(condition(), what);
        }

        /// <summary>
        /// Creates and stores a user directly under the database's root entry.
        /// </summary>
        private User NewUser(string name)
        {
            User u = new User();
            u.create(name, db.getRoot());
            return u;
        }

        #region config

        [Fact]
        public void Config_SavedAndLoadedBack_WithAdminPassword()
        {
            // The settings file goes into this test's folder, so saving does not touch another
            // test's file.
            string file = Path.Combine(dir, "GARVATRO3Config.xml");
            Config.Instance.AutoLogoutTime = 12;
            Config.Instance.Language = "de";
            Config.Instance.OnlineServerAddress = "127.0.0.1";
            Config.Instance.setAdminPassword("secret");
            // Saves the values set above, then changes them in memory. Only a real load from the
            // file can bring the saved values back.
            Config.saveConfig(file);

            Config.Instance.AutoLogoutTime = 1;
            Config.Instance.setAdminPassword("");
            Config.loadConfig(file);

            Assert.True(Config.Loaded);
            Assert.Equal(12, Config.Instance.AutoLogoutTime);
            Assert.Equal("de", Config.Instance.Language);
            Assert.True(Config.Instance.HasAdminPassword);
            // The test expects the admin password check to be case-sensitive: "secret" matches and
            // "Secret" does not.
            Assert.True(Config.Instance.compareAdminPassword("secret"));
            Assert.False(Config.Instance.compareAdminPassword("Secret"));
            // the race server is the host of the settings
            Assert.Equal("127.0.0.1", GARVATRODataModel.Instance.Services.GARVATROServer);

            // An empty admin password clears it. The test expects an empty string to match nothing
            // afterwards.
            Config.Instance.setAdminPassword("");
            Assert.False(Config.Instance.HasAdminPassword);
            Assert.False(Config.Instance.compareAdminPassword(""));
        }

        [Fact]
        public void Config_UnreadableFile_GivesDefaultsAndTheDefaultCameras()
        {
            string file = Path.Combine(dir, "broken.xml");
            // A cut-off XML document that cannot be parsed. AutoLogoutTime is set to 30 first, so
            // a 5 after the load can only come from the defaults.
            File.WriteAllText(file, "<Config><AutoLogoutTime>x");
            Config.Instance.AutoLogoutTime = 30;

            try
            {
                Config.loadConfig(file);

                Assert.Equal(5, Config.Instance.AutoLogoutTime);
                Assert.False(Config.Instance.HasAdminPassword);
                // The test expects the defaults to list four numbered cameras followed by "Ego",
                // and the model's camera names to follow them.
                Assert.Equal(new[] { "Cam 1", "Cam 2", "Cam 3", "Cam 4", "Ego" }, Config.Instance.CameraPositions.Select(c => c.Name));
                Assert.Equal("Ego", GARVATRODataModel.Instance.Cameras[4]);
            }
            finally
            {
                // Puts the fixture's portal address back after the defaults were loaded, so later
                // tests still reach the portal.
                Config.Instance.PortalAddress = fx.Portal.BaseAddress;
            }
        }

        #endregion

        #region sync

        [Fact]
        public void Sync_UserTrainingAndTrack_ThroughThePortal()
        {
            SyncService sync = GARVATRODataModel.Instance.SyncService;
            User u = NewUser("Anna");

            // Upload calls report success with a positive result. The user then carries the
            // version the portal gave it.
            Assert.True(sync.UploadUser(u) > 0);
            Assert.True(u.SyncVersion > 0);
            Assert.Contains(sync.GetUsers(), s => s.GUID == u.GUID);
            // Changes the name only locally. UpdateLocalUser is expected to overwrite it with the
            // portal's copy, so "Anna" comes back.
            u.Name = "changed here";
            Assert.True(sync.UpdateLocalUser(u) > 0);
            Assert.Equal("Anna", u.Name);

            Training t = new Training();
            t.Duration = 3;
            t.create("Ride", u);
            // Three samples at 0, 1 and 2 s with power 100, 200 and 300 W. These are the values
            // expected back from the portal.
            for (int i = 0; i < 3; i++)
                t.addPoint(new TrainingData() { PointInTime = i, Power = 100 * (i + 1), Distance = 0.1 * i });
            // Waits for the queued writes of the training and its points before uploading, so the
            // upload reads them from the database.
            Drain(db);
            Assert.True(sync.UploadTraining(t) > 0);
            int trainings, tracks;
            long version;
            // After one training upload, the test expects the portal to report one training for
            // this user.
            Assert.True(sync.GetUserSyncStatus(u, out trainings, out version, out tracks) > 0);
            Assert.Equal(1, trainings);
            Training back = sync.GetTrainingData(t.GUID);
            Assert.NotNull(back);
            Assert.Equal(new[] { 100.0, 200.0, 300.0 }, back.ImportedPoints.Select(p => p.Power));
            Assert.Contains(sync.GetTrainingSyncStatus(u), s => s.GUID == t.GUID);

            Course c = new Course();
            c.ID = Manager.GenerateID();
            c.Name = "Hill";
            c.CourseType = DBCommon.CourseType.ctHeightProfile;
            // Three points 100 m apart northwards at heights 0, 10 and 20 m. The course is saved
            // for the user before it is uploaded as a track.
            for (int i = 0; i < 3; i++)
                c.addPoint(new CoursePoint() { Position2D = new Point2D(500000, 5320000 + 100 * i), Height = 10 * i });
            Manager.Instance.SaveUserCourse(c, u);
            long trackVersion;
            Assert.True(sync.UploadTrack(u, c, out trackVersion) > 0);
            Assert.True(trackVersion > 0);
            DateTime fileDate;
            long gotVersion;
            Course got = sync.GetTrack(c.GUID.ToString(), out fileDate, out gotVersion);
            Assert.Equal("Hill", got.Name);
            Assert.Equal(3, got.Points.Count);
            // The test expects the track's date to be the course file's last write time in UTC,
            // and its version to match the one returned by the upload.
            Assert.Equal(File.GetLastWriteTimeUtc(c.Filename), fileDate);
            Assert.Equal(trackVersion, gotVersion);
        }

        [Fact]
        public void Sync_UnknownTraining_GivesNothing_AndUnreachablePortal_GivesMinus100()
        {
            SyncService sync = GARVATRODataModel.Instance.SyncService;
            Assert.Null(sync.GetTrainingData(Guid.NewGuid().ToString()));

            // a request the worker cannot make (no such method) ends the wait with the error
            ServiceModel services = GARVATRODataModel.Instance.Services;
            // ServiceUserState is not public, so the test creates it and calls its members through
            // reflection.
            object state = Activator.CreateInstance(typeof(ServiceModel).Assembly.GetType("GARVATRO.DataModel.ServiceUserState"));
            // Asks the worker to call a method the sync client does not have. The test expects
            // WaitFor to return and Error to hold the failure instead of waiting forever.
            services.addServiceRequest(services.SyncClient, "NoSuchMethodAsync", new EvvoVan.Sync.GetUsersRequest(), state);
            typeof(ServiceModel).Assembly.GetType("GARVATRO.DataModel.ServiceUserState").GetMethod("WaitFor").Invoke(state, null);
            Assert.NotNull(state.GetType().GetProperty("Error").GetValue(state));
        }

        [Fact]
        public void Services_UnreachablePortal_AnswersMinus99_TheCodeOfTheDialogs()
        {
            // Binding to port 0 makes the system pick a free port. The listener is stopped again
            // at once, so nothing answers on that port and connections to it are refused.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Config.Instance.PortalAddress = "http://127.0.0.1:" + port + "/";
            // A new ServiceModel picks up the portal address just set. The fixture's own services
            // are not touched.
            ServiceModel services = new ServiceModel();
            try
            {
                // ForgotPassword and RegisterUser show "no server connection" for -99
                Assert.Equal(-99, services.forgotPassword("anna@example.invalid"));
            }
            finally
            {
                // Restores the fixture's portal address, so the following tests reach the working
                // portal again.
                services.Dispose();
                Config.Instance.PortalAddress = fx.Portal.BaseAddress;
            }
        }

        /// <summary>
        /// Starts listener on a free port of 127.0.0.1 and hands its requests, one after another, to
        /// answer on a thread of its own; returns its base address.
        /// </summary>
        private static string Listen(HttpListener listener, Action<HttpListenerContext> answer)
        {
            // Gets a free port the same way as above: bind to port 0, read the port, release it,
            // then hand it to the HttpListener.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(address);
            listener.Start();
            // One background thread takes the requests one after another. GetContext throws once
            // the listener is closed, which ends the thread.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try
                    {
                        ctx = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // Runs on the listener thread, so the next request is accepted only after this
                    // one returns, unless answer hands the work off.
                    answer(ctx);
                }
            }) { IsBackground = true }.Start();
            return address;
        }

        /// <summary>
        /// Passes the portal requests on to the portal stand-in, holding those that name the ID 1
        /// until Release is set.
        /// </summary>
        private sealed class HoldingProxy : IDisposable
        {
            /// <summary>
            /// Accepts requests on its own loopback port. Every request is forwarded to target with
            /// the same path.
            /// </summary>
            private readonly HttpListener listener = new HttpListener();
            private readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();
            private readonly string target;
            /// <summary>
            /// Requests that are held wait on this event. Dispose sets it, so no held thread waits
            /// past the test.
            /// </summary>
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim(false);
            /// <summary>
            /// Counts held requests whose answer has been sent back. It is changed only with
            /// Interlocked, because it is updated from thread-pool threads.
            /// </summary>
            public int HeldAnswered;
            public string Address;

            public HoldingProxy(string target)
            {
                this.target = target;
                // Each request is handed to the thread pool. A held request therefore does not
                // block the listener thread, and later requests pass while earlier ones wait.
                Address = Listen(listener, ctx => ThreadPool.QueueUserWorkItem(_ => Pass(ctx)));
            }

            /// <summary>
            /// Reads the whole body first, because the hold decision and the forwarded request both
            /// need it.
            /// </summary>
            private void Pass(HttpListenerContext ctx)
            {
                try
                {
                    MemoryStream body = new MemoryStream();
                    ctx.Request.InputStream.CopyTo(body);
                    // ">1<" matches an element whose text is exactly 1 and whose name ends in
                    // "ID", such as a group or user ID of 1. A value such as 10 does not match.
                    bool held = Encoding.UTF8.GetString(body.ToArray()).Contains("ID>1<");
                    if (held)
                        Release.Wait(10000);
                    // Forwards as a POST to target plus the request path. Content-Type and
                    // SOAPAction are copied, so the portal can tell which operation is meant.
                    System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, target + ctx.Request.Url.AbsolutePath.TrimStart('/'));
                    request.Content = new System.Net.Http.ByteArrayContent(body.ToArray());
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", ctx.Request.ContentType);
                    request.Headers.TryAddWithoutValidation("SOAPAction", ctx.Request.Headers["SOAPAction"]);
                    System.Net.Http.HttpResponseMessage response = http.Send(request);
                    byte[] answer = response.Content.ReadAsByteArrayAsync().Result;
                    // Sends back the portal's status, content type and body as they came.
                    ctx.Response.StatusCode = (int)response.StatusCode;
                    ctx.Response.ContentType = response.Content.Headers.ContentType.ToString();
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                    // Counted only after the answer has been written and closed, so a test that
                    // sees the count can rely on the client having the reply.
                    if (held)
                        Interlocked.Increment(ref HeldAnswered);
                }
                catch (Exception)
                {
                }
            }

            public void Dispose()
            {
                Release.Set();
                listener.Close();
                http.Dispose();
            }
        }

        [Fact]
        public void Services_AnOlderAnswerArrivingLast_DoesNotReplaceTheNewestOne()
        {
            // accounts 1 and 2 exist
            ServiceModel fixtureServices = GARVATRODataModel.Instance.Services;
            // Registers two accounts, so requests naming 1 and 2 both have someone to answer for.
            for (int i = 0; i < 2; i++)
            {
                string name = "rider-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                Assert.Equal(1, fixtureServices.registerNewUser(name, "pw-" + name, name, name + "@example.invalid"));
            }
            HoldingProxy proxy = new HoldingProxy(fx.Portal.BaseAddress);
            Config.Instance.PortalAddress = proxy.Address;
            ServiceModel services = new ServiceModel();
            int groupRacesChanged = 0;
            // Counts every GroupRaces change notification, including ones raised later by an
            // older, delayed answer.
            services.PropertyChanged += (s, e) => { if (e.PropertyName == "GroupRaces") Interlocked.Increment(ref groupRacesChanged); };
            try
            {
                // the answers for group 1 and user 1 are held back until those for 2 were applied
                services.loadGroupRaces(1);
                services.loadUserProfile(1);
                services.loadGroupRaces(2);
                services.loadUserProfile(2);
                // Waits until the answers for 2 have been applied: exactly one GroupRaces change
                // and a loaded profile.
                WaitFor(() => groupRacesChanged == 1 && services.UserProfile != null && !services.UserProfileLoading, "newest answers");
                List<EvvoVan.Race.RaceObject> races = services.GroupRaces;
                EvvoVan.User.UserProfileObject profile = services.UserProfile;

                proxy.Release.Set();
                // Releases the held answers for ID 1 and waits until both have reached the client.
                // The 500 ms sleep gives the model time to apply them.
                WaitFor(() => proxy.HeldAnswered == 2, "older answers");
                Thread.Sleep(500);
                // The test expects the late answers to change nothing: no second notification, and
                // the very same list and profile objects.
                Assert.Equal(1, groupRacesChanged);
                Assert.Same(races, services.GroupRaces);
                Assert.Same(profile, services.UserProfile);
                Assert.False(services.UserProfileLoading);
            }
            finally
            {
                services.Dispose();
                proxy.Dispose();
                Config.Instance.PortalAddress = fx.Portal.BaseAddress;
            }
        }

        /// <summary>
        /// Logs the sync account out, then registers the named account with password "pw-" + name
        /// and sets it in the settings. A null name leaves the settings with no account.
        /// </summary>
        private static void UseSyncAccount(string name)
        {
            ServiceModel services = GARVATRODataModel.Instance.Services;
            services.logoutSyncUser();
            if (name != null)
                services.registerNewUser(name, "pw-" + name, name, name + "@example.invalid");
            Config.Instance.SyncUserAccount = name ?? "";
            Config.Instance.SetSyncPassword(name != null ? "pw-" + name : "");
        }

        [Fact]
        public void SyncManager_SyncsAnActivatedUser_AndASecondComputerTakesItOver()
        {
            SyncManager sm = GARVATRODataModel.Instance.SyncManager;
            SyncService sync = GARVATRODataModel.Instance.SyncService;
            UseSyncAccount("sync-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            try
            {
                User u = NewUser("Ben");
                // A portal user name makes the user eligible for sync. Combined with the sync
                // account set above, this gives the CanActivate status.
                u.PortalUsername = "ben";
                u.update();
                Training t = new Training();
                t.Duration = 3;
                t.create("Ride", u);
                for (int i = 0; i < 3; i++)
                    t.addPoint(new TrainingData() { PointInTime = i, Power = 100 * (i + 1), Distance = 0.1 * i });
                Course c = new Course();
                c.ID = Manager.GenerateID();
                c.Name = "Hill";
                c.CourseType = DBCommon.CourseType.ctHeightProfile;
                for (int i = 0; i < 3; i++)
                    c.addPoint(new CoursePoint() { Position2D = new Point2D(500000, 5320000 + 100 * i), Height = 10 * i });
                Manager.Instance.SaveUserCourse(c, u);
                // Waits for the queued writes of the user, training and points before the sync
                // reads them.
                Drain(db);

                sm.CurrentUser = u;
                sm.UpdateStatus();
                Assert.Equal(SyncManagerState.CanActivate, sm.Status);
                // A null GUID activates the sync for the current local user instead of linking it
                // to an online one.
                sm.ActivateSync(null);
                WaitFor(() => !sm.IsSyncing, "sync ends");
                Assert.Equal(SyncManagerState.Active, sm.Status);

                Assert.Contains(sync.GetUsers(), s => s.GUID == u.GUID);
                Assert.Contains(sync.GetTrainingSyncStatus(u), s => s.GUID == t.GUID);
                Assert.Contains(sync.GetTrackSyncStatus(u), s => s.GUID == c.GUID.ToString());
                Assert.True(db.getTrainingByGUID(t.GUID).SyncVersion > 0);
                Assert.Single(db.getTrackSync(u.ID));
                // nothing changed: the portal saw everything there is
                int trainings, tracks;
                long version;
                // Right after a full sync, the test expects the portal to report no changed
                // trainings or tracks.
                sync.GetUserSyncStatus(u, out trainings, out version, out tracks);
                Assert.Equal(0, trainings);
                Assert.Equal(0, tracks);

                // while a training runs the sync waits until it has ended
                sm.TrainingControllerIsRunning = true;
                Training later = new Training();
                later.create("Later", u);
                Drain(db);
                Assert.True(sm.DoSync().IsCompleted);
                Assert.DoesNotContain(sync.GetTrainingSyncStatus(u), s => s.GUID == later.GUID);
                sm.TrainingControllerIsRunning = false;
                WaitFor(() => !sm.IsSyncing, "sync ends");
                Assert.Contains(sync.GetTrainingSyncStatus(u), s => s.GUID == later.GUID);

                // another computer: its own database, a user linked to the online one
                Close(db);
                db.DatabaseFilename = Path.Combine(dir, "second.db");
                db.openDB();
                // Another user is created first, so the linked user is not the only user in the
                // new database.
                NewUser("someone else");
                User linked = NewUser("new here");
                sm.CurrentUser = linked;
                // Links the new local user to Ben's online GUID. The test expects the online name
                // to be taken over at once, before the sync finishes.
                sm.ActivateSync(u.GUID);
                Assert.Equal("Ben", linked.Name);
                WaitFor(() => !sm.IsSyncing, "sync ends");
                Drain(db);

                Training got = db.getTrainingByGUID(t.GUID);
                Assert.NotNull(got);
                // The downloaded training must belong to the local user it was linked to, with its
                // three power values intact.
                Assert.Equal(linked.ID, got.ParentID);
                Assert.Equal(new[] { 100.0, 200.0, 300.0 }, got.getPoints().Select(p => p.Power));
                Assert.Contains(Manager.Instance.getUserCourses(DBCommon.CourseType.ctHeightProfile, linked, DBCommon.PulseType.ptByNone), h => h.GUID == c.GUID);
                Assert.Single(db.getTrackSync(linked.ID));
            }
            finally
            {
                // Resets the running flag, the current user and the sync account, so later sync
                // tests start without an account.
                sm.TrainingControllerIsRunning = false;
                sm.CurrentUser = null;
                UseSyncAccount(null);
            }
        }

        [Fact]
        public void RaceRankings_FromTheRace_ByPlace_WithTheGapsToTheLeader()
        {
            GARVATRO.OnlineClient.Race race = new GARVATRO.OnlineClient.Race(1, "Race", GARVATRO.OnlineClient.RaceTypeEnum.rtAdHoc,
                GARVATRO.OnlineClient.OnlineDeviceType.odtRadErgo, 1, 4);
            // Relative times are taken from one "now", so the gap computed from the leader's
            // samples is about 10 s.
            DateTime now = DateTime.UtcNow;
            // Distances are in km: Ahead 2.0, Behind 1.6, Last 1.0.
            GARVATRO.OnlineClient.RaceUser ahead = new GARVATRO.OnlineClient.RaceUser { id = 10, Username = "Ahead", Distance = 2.0, isRunning = true };
            // the leader was at 1.5 km 20 s ago and at 1.8 km 10 s ago
            ahead.timeDist.Add(new GARVATRO.OnlineClient.RaceUserTimeDist { distance = 1.5, Time = now.AddSeconds(-20) });
            ahead.timeDist.Add(new GARVATRO.OnlineClient.RaceUserTimeDist { distance = 1.8, Time = now.AddSeconds(-10) });
            GARVATRO.OnlineClient.RaceUser behind = new GARVATRO.OnlineClient.RaceUser { id = 11, Username = "Behind", Distance = 1.6, isRunning = true };
            GARVATRO.OnlineClient.RaceUser last = new GARVATRO.OnlineClient.RaceUser { id = 12, Username = "Last", Distance = 1.0, isRunning = true };
            // Members are added in the order Last, Behind, Ahead. The index i passed below comes
            // from UserList, whose order gives the player numbers checked later.
            race.addMember(last);
            race.addMember(behind);
            race.addMember(ahead);
            race.calcPlaces();

            List<RaceRanking> rankings = new List<RaceRanking>();
            for (int i = 0; i < race.UserList.Count; i++)
            {
                RaceRanking r = new RaceRanking();
                // Each ranking is measured against the leader, Ahead.
                r.readFromRaceUser(i, race.UserList[i], ahead);
                rankings.Add(r);
            }
            rankings.Sort(RaceRanking.compare);

            Assert.Equal(new[] { "Ahead", "Behind", "Last" }, rankings.Select(r => r.Username));
            Assert.Equal(new[] { 1, 2, 3 }, rankings.Select(r => r.Place));
            // After sorting by place, the player numbers run 3, 2, 1. That is the position in
            // UserList plus one: Ahead was added third.
            Assert.Equal(new[] { 3, 2, 1 }, rankings.Select(r => r.PlayerNumber));
            Assert.Equal(0, rankings[0].DistanceToFirst);
            Assert.Equal(0, rankings[0].TimeToFirstMS);
            // Behind trails by 2.0 − 1.6 = 0.4 km.
            Assert.Equal(0.4, rankings[1].DistanceToFirst, 6);
            // 1.6 km: the first point of the leader at or beyond it is 10 s ago
            Assert.InRange(rankings[1].TimeToFirstMS, 9500, 11000);
            Assert.Equal(10, rankings[1].TimeToFirst);
        }

        [Fact]
        public void PanelConfiguration_SavedAndLoadedBack_PerDevice()
        {
            string file = Path.Combine(dir, "GARVATRO3PanelConfig.xml");
            PanelConfiguration pc = GARVATRODataModel.Instance.PanelConfiguration;
            // Loads from a file that does not exist yet, so every handle starts with its defaults.
            pc.Load(file);
            // a device without settings
            Assert.Equal(PanelDirection.pdTop, pc.GetPanelDirection(3));
            Assert.Equal(GearPanelTypes.None, pc.GetGearPanel(3));
            Assert.False(pc.GetReverseGearPanel(3));

            pc.SetPanelDirection(3, PanelDirection.pdLeft);
            pc.SetGearPanel(3, GearPanelTypes.ChangYowGearPanel);
            pc.SetReverseGearPanel(3, true);
            // Handle 4 only gets a gear panel. Its reverse flag stays at the default, checked as
            // false after reloading.
            pc.SetGearPanel(4, GearPanelTypes.Campa);
            pc.Save();
            // Dropping handle 3 clears only the loaded copy. The saved file keeps its settings,
            // which the next Load brings back.
            pc.DeleteHandle(3);
            Assert.Equal(GearPanelTypes.None, pc.GetGearPanel(3));

            pc.Load(file);
            Assert.Equal(PanelDirection.pdLeft, pc.GetPanelDirection(3));
            Assert.Equal(GearPanelTypes.ChangYou, pc.GetGearPanel(3));
            Assert.True(pc.GetReverseGearPanel(3));
            Assert.Equal(GearPanelTypes.CampaGearPanel, pc.GetGearPanel(4));
            Assert.False(pc.GetReverseGearPanel(4));
        }

        [Fact]
        public void SyncManager_Status_AndDeactivation()
        {
            SyncManager sm = GARVATRODataModel.Instance.SyncManager;
            // No sync account is configured, so no status beyond NoPortalUser or NotPossible is
            // reachable at first.
            UseSyncAccount(null);
            try
            {
                User u = NewUser("Cleo");
                sm.CurrentUser = u;
                sm.UpdateStatus();
                Assert.Equal(SyncManagerState.NoPortalUser, sm.Status);
                u.PortalUsername = "cleo";
                sm.UpdateStatus();
                // no sync account can log in
                Assert.Equal(SyncManagerState.NotPossible, sm.Status);
                // a user whose sync is not activated is not synchronised
                Assert.True(sm.DoSync().IsCompleted);
                // GetTrainingSyncStatus may give null here, so null is treated as an empty list.
                Assert.Empty(GARVATRODataModel.Instance.SyncService.GetTrainingSyncStatus(u) ?? new List<EvvoVan.Sync.TrainingSyncStatus>());

                // Marks the user as synced and adds one track sync row. Both must be cleared again
                // by DeactivateSync.
                u.SyncUser = true;
                u.SyncVersion = 5;
                u.update();
                db.addTrackSync(new TrackSync { PID = u.ID, GUID = "g-1", Version = 2, Modified = DateTime.UtcNow });
                sm.UpdateStatus();
                Assert.Equal(SyncManagerState.Active, sm.Status);
                // Deactivation is expected to reset the flag and the version, delete the track
                // sync rows and store the change. The reload into back checks the stored flag.
                sm.DeactivateSync();
                Assert.False(u.SyncUser);
                Assert.Equal(0, u.SyncVersion);
                Assert.Empty(db.getTrackSync(u.ID));
                User back = new User();
                back.getUser(u.ID);
                Assert.False(back.SyncUser);
                Assert.Equal(SyncManagerState.NotPossible, sm.Status);
            }
            finally
            {
                sm.CurrentUser = null;
            }
        }

        #endregion

        #region licence

        /// <summary>
        /// Only a licence that save() wrote (encrypted with the program's coder) for this computer
        /// activates; a plain hand-written file or one of another computer activates nothing; the
        /// activation portal refuses every activation.
        /// </summary>
        [Fact]
        public void Licence_OnlyASavedLicenceOfThisComputerActivates_PortalRefuses()
        {
            GARVATRODataModel dm = GARVATRODataModel.Instance;
            LicenseConfiguration lc = dm.LicenseConfiguration;
            // The computer's hardware ID as UTF-8 bytes, the form the activation calls take.
            byte[] hwid = Encoding.UTF8.GetBytes(lc.HWID);
            DateTime expiration = DateTime.MinValue;
            // The portal refuses every activation with a negative result, leaves expiration at
            // MinValue and keeps the program in demo mode.
            Assert.True(dm.Services.activateSoftware(hwid, "AAAA-BBBB", "3.0", ref expiration) < 0);
            Assert.True(dm.Services.activateBing(hwid, "AAAA-BBBB", "3.0", ref expiration) < 0);
            Assert.True(dm.Services.activateDemo(hwid, "3.0", ref expiration) < 0);
            Assert.True(dm.Services.extendDemo(hwid, "AAAA-BBBB", "3.0", ref expiration) < 0);
            Assert.Equal(DateTime.MinValue, expiration);
            Assert.True(GARVATRODataModel.DemoVersion);

            string file = Path.Combine(dir, "GARVATRO3License.xml");
            // The licence body after the HWID element. It marks the software and the map licence
            // as active until 2999, far beyond any test run.
            string tail = "<SoftwareActive>true</SoftwareActive><SoftwareKey>AAAA-BBBB</SoftwareKey>" +
                "<SoftwareExpiration>2999-01-01T00:00:00Z</SoftwareExpiration><BingActive>true</BingActive>" +
                "<BingExpiration>2999-01-01T00:00:00Z</BingExpiration></License>";
            try
            {
                // Loads a file that does not exist yet, then sets the fields and saves. The file
                // now on disk was written by save itself.
                lc.load(file);
                lc.SoftwareActive = true;
                lc.SoftwareKey = "AAAA-BBBB";
                lc.SoftwareExpiration = new DateTime(2999, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                lc.save();
                lc.load(file);
                // Bindings are refreshed after each load, because DemoVersion and
                // IsBingLicenseValid are read from the model, not from the licence object.
                dm.updateLicenseBindings();
                Assert.False(GARVATRODataModel.DemoVersion);
                Assert.Equal("AAAA-BBBB", lc.SoftwareKey);

                // any well-formed file loads, also one without whitespace between the elements
                foreach (string computer in new[] { lc.HWID, "another-computer" })
                {
                    // Writes the licence bytes through the same Encrypt that the proxy routes to
                    // the XOR coder. The contents are therefore encrypted the way save writes
                    // them.
                    File.WriteAllBytes(file, GARVATRODataModel.Platform.Encrypt(Encoding.UTF8.GetBytes("<License><HWID>" + computer + "</HWID>" + tail)));
                    lc.load(file);
                    dm.updateLicenseBindings();
                    // The licence is expected to count only when its HWID is this computer's. The
                    // other computer's file leaves it inactive.
                    Assert.Equal(computer == lc.HWID, lc.SoftwareActive && lc.SoftwareKey == "AAAA-BBBB" && dm.IsBingLicenseValid);
                }

                // The same licence as plain text, not encrypted. The test expects it to activate
                // nothing and to fall back to demo mode.
                File.WriteAllText(file, "<License><HWID>" + lc.HWID + "</HWID>" + tail);
                lc.load(file);
                dm.updateLicenseBindings();
                Assert.False(lc.SoftwareActive);
                Assert.True(GARVATRODataModel.DemoVersion);
                Assert.True(dm.NeedDemoActivation);
                Assert.False(dm.IsBingLicenseValid);
            }
            finally
            {
                // Loads a file that does not exist, so the licence settings are back at their
                // defaults for later tests.
                lc.load(Path.Combine(dir, "none.xml"));
                dm.updateLicenseBindings();
            }
        }

        #endregion

        #region remote control

        [Fact]
        public void Remote_DiscoverPairLoginAndPanelCommand_OverUdp()
        {
            RemoteControl host = RemoteControl.Instance;
            host.MyName = "Trainer";
            // Pairing requests are answered only while discovery is active. The handler accepts
            // every client that asks.
            host.DiscoveryActive = true;
            NewClientWantConnection accept = (id, name) => host.AcceptClient(id);
            host.OnNewClientWantConnection += accept;
            // The "Test" executer becomes the active key target. Panel commands from the app
            // should reach its left button.
            KeyMapperExecuter exec = new KeyMapperExecuter(GARVATRODataModel.Instance.KeyPanelMapper, "Test");
            List<bool> left = new List<bool>();
            exec.ButtonLeftPressed += press => { lock (left) left.Add(press); };
            exec.setActive();
            try
            {
                // The client uses the same XOR coder as the trainer, so each side can read the
                // other's packets.
                RemoteControlClient.Initialize(RemoteControl.Cryptor);
                RemoteControlClient app = RemoteControlClient.Instance;
                app.MyID = Guid.NewGuid().ToString();
                string foundID = null, foundName = null, acceptedBy = null;
                IIPEndPoint trainer = null;
                bool status = false;
                app.OnDiscovery += (ep, id, name) => { trainer = ep; foundID = id; foundName = name; };
                app.OnAccept += (ep, id) => acceptedBy = id;
                app.OnStatus += ep => status = true;

                app.Discovery(GARVATRODataModel.Platform.CreateIPAddress("127.0.0.1"));
                WaitFor(() => foundName != null, "no discovery reply");
                Assert.Equal("Trainer", foundName);
                Assert.Equal(host.MyID, foundID);

                // Connects to the endpoint the discovery reply came from.
                app.RemoteIP = trainer;
                app.Connect();
                WaitFor(() => acceptedBy != null, "not paired");
                Assert.Equal(host.MyID, acceptedBy);

                app.Login();
                // Needs both the login flag and a status packet before the trainer is checked for
                // a connected client.
                WaitFor(() => app.LoggedIn && status, "not logged in");
                Assert.True(host.HasConnectedClient());
                Assert.Equal("Test", GARVATRODataModel.Instance.KeyPanelMapper.ActiveObject.Name);

                // A press and a release of the left panel key must arrive as true and then false
                // at the active executer.
                app.PanelCommand(RemotePanelCommands.rpcLeft, true);
                WaitFor(() => { lock (left) return left.Count == 1; }, "no panel command");
                Assert.True(left[0]);
                app.PanelCommand(RemotePanelCommands.rpcLeft, false);
                WaitFor(() => { lock (left) return left.Count == 2; }, "no release");
                Assert.False(left[1]);
            }
            finally
            {
                // Deactivates the executer, removes the handler and ends discovery, so other
                // remote tests start with no pairing open.
                exec.setInactive();
                host.OnNewClientWantConnection -= accept;
                host.DiscoveryActive = false;
            }
        }

        [Fact]
        public void Remote_ConnectWhileTrainerIsNotPairing_IsRefused()
        {
            RemoteControl host = RemoteControl.Instance;
            // With discovery off, the trainer is not pairing, so a connect attempt must be
            // refused.
            host.DiscoveryActive = false;
            RemoteControlClient.Initialize(RemoteControl.Cryptor);
            RemoteControlClient app = RemoteControlClient.Instance;
            app.MyID = Guid.NewGuid().ToString();
            string refusedBy = null;
            bool? loginOk = null;
            ConnectErrorEvent onError = (ep, id) => refusedBy = id;
            LoginEvent onLogin = (ep, ok) => loginOk = ok;
            app.OnConnectError += onError;
            app.OnLogin += onLogin;
            try
            {
                // Talks to the trainer directly on port 9007 of the loopback address, without
                // discovery.
                app.RemoteIP = GARVATRODataModel.Platform.CreateIPEndPoint(GARVATRODataModel.Platform.CreateIPAddress("127.0.0.1"), 9007);
                app.Connect();
                WaitFor(() => refusedBy != null, "no refusal");
                Assert.Equal(host.MyID, refusedBy);
                Assert.DoesNotContain(host.Clients, c => c.GUID == app.MyID);

                // a client that is not paired may not log in
                app.Login();
                WaitFor(() => loginOk != null, "no login answer");
                Assert.False(loginOk.Value);
                Assert.False(app.LoggedIn);
            }
            finally
            {
                app.OnConnectError -= onError;
                app.OnLogin -= onLogin;
            }
        }

        [Fact]
        public void Remote_PairingSurvivesANewStart_OverTheSameConfigFile()
        {
            // as App's start loads it: no file yet
            string file = Path.Combine(dir, "GARVATRO3Remote.dat");
            RemoteControl host = RemoteControl.Instance;
            // Loads a file that does not exist yet, as on a first start. The trainer's ID read
            // afterwards is the one the file should keep.
            host.LoadConfig(file);
            string trainerID = host.MyID;
            host.DiscoveryActive = true;
            NewClientWantConnection accept = (id, name) => host.AcceptClient(id);
            host.OnNewClientWantConnection += accept;
            RemoteControlClient.Initialize(RemoteControl.Cryptor);
            RemoteControlClient app = RemoteControlClient.Instance;
            app.MyID = Guid.NewGuid().ToString();
            string acceptedBy = null;
            AcceptEvent onAccept = (ep, id) => acceptedBy = id;
            app.OnAccept += onAccept;
            try
            {
                app.RemoteIP = GARVATRODataModel.Platform.CreateIPEndPoint(GARVATRODataModel.Platform.CreateIPAddress("127.0.0.1"), 9007);
                app.Connect();
                // The test expects the accepted pairing to be in the config file once this wait
                // ends.
                WaitFor(() => acceptedBy != null, "not paired");
            }
            finally
            {
                app.OnAccept -= onAccept;
                host.OnNewClientWantConnection -= accept;
                host.DiscoveryActive = false;
            }

            // the next start: a new ID and no apps until the same file is loaded
            RemoteControl restarted = (RemoteControl)Activator.CreateInstance(typeof(RemoteControl), true);
            Assert.NotEqual(trainerID, restarted.MyID);
            restarted.LoadConfig(file);
            Assert.Equal(trainerID, restarted.MyID);
            // After loading, the single known client is the app paired earlier, still marked as
            // paired.
            RemoteClient paired = Assert.Single(restarted.Clients);
            Assert.Equal(app.MyID, paired.GUID);
            Assert.True(paired.Paired);
        }

        #endregion

        #region download

        /// <summary>
        /// A file server on 127.0.0.1 that honours Range; the first answer breaks off after
        /// breakAfter bytes once released.
        /// </summary>
        private sealed class FileServer : IDisposable
        {
            /// <summary>
            /// Answers on the listener thread one request at a time, so the request counter needs
            /// no locking.
            /// </summary>
            private readonly HttpListener listener = new HttpListener();
            private readonly byte[] data;
            private readonly int breakAfter;
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim(false);
            /// <summary>
            /// The Range header of each request in arrival order. An empty string means the request
            /// had none.
            /// </summary>
            public readonly List<string> Ranges = new List<string>();
            public string Address;
            private int request;

            public FileServer(byte[] data, int breakAfter)
            {
                this.data = data;
                this.breakAfter = breakAfter;
                // The address of a single file under the server's base address.
                Address = Listen(listener, Answer) + "video.rlv";
            }

            private void Answer(HttpListenerContext ctx)
            {
                // Counts requests, so the first can be treated differently from every later one.
                request++;
                string range = ctx.Request.Headers["Range"];
                lock (Ranges) Ranges.Add(range ?? "");
                try
                {
                    int from = 0;
                    if (range != null)
                    {
                        // Skips the six characters of "bytes=" and reads the start offset before
                        // the dash. "bytes=49999-200000" gives 49999. The answer becomes 206
                        // Partial Content.
                        from = int.Parse(range.Substring(6).Split('-')[0]);
                        ctx.Response.StatusCode = 206;
                    }
                    // Announces the whole remainder from the start offset, even though the first
                    // answer sends less.
                    ctx.Response.ContentLength64 = data.Length - from;
                    // The first answer sends breakAfter bytes, flushes them, waits until released
                    // (at most 5 s) and then aborts. The client sees a download that broke off
                    // after receiving data.
                    if (request == 1)
                    {
                        ctx.Response.OutputStream.Write(data, from, breakAfter);
                        ctx.Response.OutputStream.Flush();
                        Release.Wait(5000);
                        ctx.Response.Abort();
                    }
                    else
                    {
                        ctx.Response.OutputStream.Write(data, from, data.Length - from);
                        ctx.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }

            public void Dispose()
            {
                Release.Set();
                listener.Close();
            }
        }

        [Fact]
        public void Download_BrokenOff_IsResumedFromItsInfoFile()
        {
            // 200000 bytes from a fixed seed, so every run downloads the same content.
            byte[] video = new byte[200000];
            new Random(7).NextBytes(video);
            string target = Path.Combine(dir, "video.rlv");
            using (FileServer server = new FileServer(video, 50000))
            {
                DownloadTask first = new DownloadTask("rlv-1", server.Address, target, video.Length);
                // The task writes its info file when it is created, before any data arrives.
                Assert.True(File.Exists(target + ".info"));
                bool failed = false;
                first.DownloadFailed += (s, e) => failed = true;
                first.DownloadFinished += (s, e) => { };
                Assert.True(first.Start());
                WaitFor(() => first.TotalRead >= 50000, "nothing arrived");
                // Stops the task once at least the first 50000 bytes are in, then releases the
                // server so it aborts the connection.
                first.Stop();
                server.Release.Set();
                WaitFor(() => failed, "no failure reported");
                Assert.True(File.Exists(target + ".info"));

                // as after a restart: the task is rebuilt from the info file
                DownloadTask resumed = new DownloadTask(target + ".info");
                Assert.Equal("rlv-1", resumed.GUID);
                Assert.Equal(video.Length, resumed.FileSize);
                bool finished = false;
                resumed.DownloadFinished += (s, e) => finished = true;
                resumed.DownloadFailed += (s, e) => { };
                Assert.True(resumed.Start());
                // the task reports the end before it closes the file: wait for its last bytes too
                WaitFor(() => finished && new FileInfo(target).Length == video.Length, "resumed download did not finish");

                long partial = new FileInfo(target).Length;
                // The test expects the resumed request to start from the offset shown and to run
                // to the full size.
                Assert.Equal("bytes=49999-200000", server.Ranges[1]);
                Assert.Equal(video, File.ReadAllBytes(target));
                Assert.Equal(100.0, resumed.Progress, 3);
                // The info file is expected to be deleted once the download has completed.
                WaitFor(() => !File.Exists(target + ".info"), "info file kept");
            }
        }

        [Fact]
        public void Download_EmptyTargetFile_IsRequestedFromTheStart()
        {
            byte[] video = new byte[1000];
            string target = Path.Combine(dir, "empty.rlv");
            // An existing empty target file. The task is expected to ask from byte 0 rather than
            // skip the range.
            File.WriteAllBytes(target, new byte[0]);
            // breakAfter is the whole length, so the first answer carries all the data before it
            // waits for release, which Dispose gives.
            using (FileServer server = new FileServer(video, video.Length))
            {
                DownloadTask task = new DownloadTask("rlv-2", server.Address, target, video.Length);
                task.DownloadFailed += (s, e) => { };
                task.DownloadFinished += (s, e) => { };
                Assert.True(task.Start());
                WaitFor(() => server.Ranges.Count > 0, "nothing requested");
                Assert.Equal("bytes=0-1000", server.Ranges[0]);
            }
        }

        #endregion

        #region voice

        [Fact]
        public void Voice_MessagesFromTheStringTable()
        {
            // The table the model loaded from the fixture's VoiceStrings.xml.
            VoiceStringTable table = GARVATRODataModel.Instance.VoiceTable;
            Assert.NotNull(table);

            table.ActiveLanguage = "de";
            // The German message formats 12.34 with one decimal and a comma. Prefix, value and
            // postfix are joined by spaces and end with a full stop.
            Assert.Equal("Noch 12,3 Kilometer.", table.getMessageByKey("Distance", 12.34));
            table.ActiveLanguage = "en";
            Assert.Equal("Still 12.3 kilometres.", table.getMessageByKey("Distance", 12.34));
            Assert.Equal("This is a test", table.getMessageByKey("SpeakTest"));
            // An unknown key gives an empty string, not an exception.
            Assert.Equal("", table.getMessageByKey("NoSuchMessage"));

            // Building uses the English message with the empty Identifier, whose segments are
            // added in the order called.
            Assert.True(table.startBuild());
            table.addString(SegmentType.stTimeBase);
            // The test expects 12.9 minutes to be spoken as 12 and 150.6 W as 150, so values are
            // cut to whole numbers, not rounded.
            table.addString(SegmentType.stTimeMinute, 12.9);
            table.addString(SegmentType.stPower, 150.6);
            table.addString(SegmentType.stName, 0, "Anna");
            // The message has no pulse segment, so this value adds nothing to the result.
            table.addString(SegmentType.stPulse, 99);
            Assert.Equal("Time lasting 12 minutes power 150 watts Go Anna", table.endBuild());

            table.ActiveLanguage = "de";
            // German has no message with segments to build from, so startBuild fails and endBuild
            // gives an empty string.
            Assert.False(table.startBuild());
            table.addString(SegmentType.stPower, 1);
            Assert.Equal("", table.endBuild());
        }

        #endregion

        #region auto-logout

        [Fact]
        public void AutoLogout_AfterTheConfiguredMinutesWithoutInteraction()
        {
            AutoLogout a = GARVATRODataModel.Instance.AutoLogoutObject;
            int logouts = 0;
            EventHandler onLogout = (s, e) => logouts++;
            a.Logout += onLogout;
            // One minute of auto-logout. With one tick per second, the countdown starts at 60.
            Config.Instance.AutoLogout = true;
            Config.Instance.AutoLogoutTime = 1;
            try
            {
                // Setting Active to false and then true restarts the countdown from the configured
                // time.
                a.Active = false;
                a.Active = true;
                Assert.Equal(60, a.Timeout);
                // 59 ticks take 60 down to 1, one short of a logout.
                for (int i = 0; i < 59; i++)
                    fx.AutoLogoutTick(null);
                Assert.Equal(1, a.Timeout);
                Assert.Equal(0, logouts);

                // Any interaction puts the countdown back to 60. It then takes all 60 ticks to
                // reach the logout.
                a.userInteraction();
                Assert.Equal(60, a.Timeout);
                for (int i = 0; i < 59; i++)
                    fx.AutoLogoutTick(null);
                Assert.Equal(0, logouts);
                fx.AutoLogoutTick(null);
                Assert.Equal(1, logouts);

                // switched off in the settings or inactive: no countdown
                a.Active = false;
                a.Active = true;
                // With auto-logout switched off in the settings, ticks leave the countdown at 60.
                // An inactive object also does not count down.
                Config.Instance.AutoLogout = false;
                for (int i = 0; i < 100; i++)
                    fx.AutoLogoutTick(null);
                Assert.Equal(60, a.Timeout);
                Config.Instance.AutoLogout = true;
                a.Active = false;
                for (int i = 0; i < 100; i++)
                    fx.AutoLogoutTick(null);
                Assert.Equal(1, logouts);
            }
            finally
            {
                a.Logout -= onLogout;
                a.Active = false;
                Config.Instance.AutoLogout = false;
            }
        }

        [Fact]
        public void AutoLogout_AsAppJoinsIt_LogsTheUserOutOnce_AndADeviceKeyRestartsTheCountdown()
        {
            AutoLogout a = GARVATRODataModel.Instance.AutoLogoutObject;
            int logouts = 0;
            // Joins the model's auto-logout the way the application does at startup, with a
            // callback that counts logouts.
            ELLATOR::GARVATRO.AppStart.joinAutoLogout(() => logouts++);
            Config.Instance.AutoLogout = true;
            Config.Instance.AutoLogoutTime = 1;
            try
            {
                a.Active = false;
                a.Active = true;
                for (int i = 0; i < 59; i++)
                    fx.AutoLogoutTick(null);
                // A press and release of panel key 1 on device 5. The test expects this device
                // input to count as interaction and reset the countdown to 60.
                DeviceFactory.Instance.emitKeyPanelEvent(new KeyPanelEventArgs(5, 1, true, true, 1, KeyEventSource.kesPanel));
                DeviceFactory.Instance.emitKeyPanelEvent(new KeyPanelEventArgs(5, 1, false, false, 0, KeyEventSource.kesPanel));
                Assert.Equal(60, a.Timeout);
                for (int i = 0; i < 59; i++)
                    fx.AutoLogoutTick(null);
                Assert.Equal(0, logouts);

                fx.AutoLogoutTick(null);
                Assert.Equal(1, logouts);
                // logged out once: the countdown has ended
                Assert.False(a.Active);
                for (int i = 0; i < 100; i++)
                    fx.AutoLogoutTick(null);
                Assert.Equal(1, logouts);
            }
            finally
            {
                a.Active = false;
                Config.Instance.AutoLogout = false;
            }
        }

        #endregion

        #region key mapper

        [Fact]
        public void KeyMapper_PanelKeysGoToTheActiveScreen()
        {
            KeyMapper mapper = GARVATRODataModel.Instance.KeyPanelMapper;
            KeyMapperExecuter menu = new KeyMapperExecuter(mapper, "Menu");
            KeyMapperExecuter training = new KeyMapperExecuter(mapper, "Training");
            List<string> got = new List<string>();
            menu.ButtonLeftPressed += p => got.Add("menu left " + p);
            training.ButtonLeftPressed += p => got.Add("training left " + p);
            training.ButtonPlusPressed += p => got.Add("training plus " + p);
            // The executer activated last receives the keys. The menu stays underneath and takes
            // over when the training screen is deactivated.
            menu.setActive();
            training.setActive();
            try
            {
                // device panel: buttons 1..6 are left, right, up, down, minus, plus
                DeviceFactory.Instance.emitKeyPanelEvent(new KeyPanelEventArgs(5, 1, true, true, 1, KeyEventSource.kesPanel));
                DeviceFactory.Instance.emitKeyPanelEvent(new KeyPanelEventArgs(5, 6, true, true, 1, KeyEventSource.kesPanel));
                Assert.Equal(new[] { "training left True", "training plus True" }, got);
                // The active executer records which device handle sent the left key.
                Assert.Equal(5, training.HandleLeft);

                training.setInactive();
                Assert.Same(menu, mapper.ActiveObject);
                // The release after the training screen went away reaches the menu.
                DeviceFactory.Instance.emitKeyPanelEvent(new KeyPanelEventArgs(5, 1, false, false, 0, KeyEventSource.kesPanel));
                Assert.Equal("menu left False", got.Last());
            }
            finally
            {
                training.setInactive();
                menu.setInactive();
            }
        }

        [Fact]
        public void KeyMapper_HeldKeyRepeatsAfterADelay_AndArrowKeysNeedASymbol()
        {
            KeyMapper mapper = GARVATRODataModel.Instance.KeyPanelMapper;
            KeyMapperExecuter exec = new KeyMapperExecuter(mapper, "Keys");
            int presses = 0;
            exec.ButtonUpPressed += p => { if (p) presses++; };
            exec.setActive();
            try
            {
                // a default arrow key is taken only when the screen shows a symbol for it
                Assert.False(mapper.keyboardUp(true, false));
                Assert.Equal(0, presses);
                exec.setSymbols(KeySymbols.ksNone, KeySymbols.ksNone, KeySymbols.ksNone, KeySymbols.ksUp, false, false);
                Assert.Equal(KeySymbols.ksUp, mapper.SymbolUp);
                // Minus has no symbol either, so it stays unhandled.
                Assert.False(mapper.keyboardMinus(true));

                // held: the 2nd and 3rd press raise nothing, from the 4th on it repeats
                for (int i = 0; i < 5; i++)
                    Assert.True(mapper.keyboardUp(true, false));
                Assert.Equal(3, presses);
                Assert.Equal(5, exec.UpCounter);
                // Releasing resets the counter. The next press counts as new and raises an event
                // at once.
                mapper.keyboardUp(false, false);
                Assert.Equal(0, exec.UpCounter);
                Assert.True(mapper.keyboardUp(true, false));
                Assert.True(exec.UpNewEvent);
                Assert.Equal(4, presses);
            }
            finally
            {
                exec.setInactive();
            }
        }

        #endregion

        #region training data filter

        /// <summary>
        /// Five samples, one per second and 0.1 km apart, with a single 100 W peak in the middle
        /// and a constant pulse of 120.
        /// </summary>
        private static List<TrainingData> Spike()
        {
            List<TrainingData> data = new List<TrainingData>();
            double[] power = { 0, 0, 100, 0, 0 };
            for (int i = 0; i < power.Length; i++)
                data.Add(new TrainingData() { PointInTime = i, Distance = 0.1 * i, Power = power[i], Pulse = 120 });
            return data;
        }

        [Fact]
        public void TrainingDataFilter_ByTimeAndByDistance_SmoothAPeak()
        {
            // neighbours half the span away weigh exp(-2) against 1 for the sample itself
            double w = Math.Exp(-2.0);
            double p1 = 100 * w / (1 + 2 * w);
            // Sample 2 uses the already smoothed p1 on its left and the original 0 on its right:
            // (100 + 10.65·w)/(1+2w) ≈ 79.83 W. The filter is expected to run in place from left
            // to right.
            double p2 = (100 + p1 * w) / (1 + 2 * w);

            List<TrainingData> input = Spike();
            TrainingDataFilter byTime = new TrainingDataFilter(input);
            byTime.FilterByTime(2);
            Assert.Equal(p1, byTime.Data[1].Power, 6);
            Assert.Equal(p2, byTime.Data[2].Power, 6);
            Assert.Equal(120, byTime.Data[2].Pulse, 6);
            // The input list keeps its 100 W peak, so the filter works on its own copy.
            Assert.Equal(100, input[2].Power);

            TrainingDataFilter byDist = new TrainingDataFilter(input);
            // At 0.1 km per second, a span of 0.2 km covers the same neighbours as 2 s, so the
            // results must match within 1e-6.
            byDist.FilterByDist(0.2);
            Assert.Equal(byTime.Data.Select(d => d.Power), byDist.Data.Select(d => d.Power), new Close6());

            TrainingDataFilter none = new TrainingDataFilter(input);
            // A span of zero leaves every value unchanged.
            none.FilterByTime(0);
            none.FilterByDist(0);
            Assert.Equal(input.Select(d => d.Power), none.Data.Select(d => d.Power));
        }

        /// <summary>
        /// Compares doubles within 1e-6. The hash code is constant, so any two values fall in the
        /// same bucket and Equals alone decides.
        /// </summary>
        private class Close6 : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) { return Math.Abs(a - b) < 1e-6; }
            public int GetHashCode(double d) { return 0; }
        }

        [Fact]
        public void TrainingDataFilter_SpreadsEqualDistances_AndMergesEqualSeconds()
        {
            List<TrainingData> data = new List<TrainingData>();
            foreach (double d in new[] { 10.0, 10.0, 10.0, 10.3, 10.5, 10.5 })
                data.Add(new TrainingData() { Distance = d });
            TrainingDataFilter f = new TrainingDataFilter(data);
            // The three equal 10.0 distances are spread evenly up to the next distinct value,
            // 10.3, in steps of 0.1. The pair of 10.5 at the end has no later value and stays as
            // it is.
            f.AverageFilterByDistance();
            Assert.Equal(new[] { 10.0, 10.1, 10.2, 10.3, 10.5, 10.5 }, f.Data.Select(d => Math.Round(d.Distance, 6)));

            data = new List<TrainingData>();
            int[] times = { 0, 1, 1, 1, 2 };
            double[] power = { 50, 90, 120, 150, 80 };
            for (int i = 0; i < times.Length; i++)
                data.Add(new TrainingData() { PointInTime = times[i], Power = power[i], BrakeLevel = 2 + (i % 2) });
            f = new TrainingDataFilter(data);
            // The three samples in second 1 merge into one with their mean power: (90 + 120 + 150)
            // / 3 = 120.
            f.AverageFilteringOneSec();
            Assert.Equal(new[] { 50.0, 120.0, 80.0 }, f.Data.Select(d => d.Power));
            Assert.Equal(new[] { 0, 1, 2 }, f.Data.Select(d => (int)d.PointInTime));
        }

        #endregion

        #region training values

        [Fact]
        public void TrainingValues_SetForAUser_AndOrderSavedForTheUser()
        {
            GARVATRODataModel dm = GARVATRODataModel.Instance;
            TrainingValueList values = dm.TrainingValues;
            User u = NewUser("Ben");
            dm.CurrentUser = u;
            try
            {
                // With two users, index 0 is User1 and index 1 is User2.
                values.setUserValueCount(2);
                values.setDoubleValue(DBCommon.ValueKey.vkDistance, 1, 12.345);
                // 3725 s is 1 h 2 min 5 s, shown as "01:02:05".
                values.setTimeValue(DBCommon.ValueKey.vkTime, 0, 3725);
                values.setLimit(DBCommon.ValueKey.vkPulse, 1, (int)TrainingValueLimit.Down);
                values.setIntValue(DBCommon.ValueKey.vkPower, 5, 300);
                // 12.345 km is shown with two decimals as "12.35".
                Assert.Equal("12.35", values.getValue(DBCommon.ValueKey.vkDistance).User2.Value);
                Assert.Equal("01:02:05", values.getValue(DBCommon.ValueKey.vkTime).User1.Value);
                Assert.True(values.PulseValue.User2.UnderMinLimit);
                Assert.False(values.PulseValue.User2.OverMaxLimit);

                // Moves pulse to the front and hides RPM before saving the view for the current
                // user.
                values.ValueOrder.Remove(DBCommon.ValueKey.vkPulse);
                values.ValueOrder.Insert(0, DBCommon.ValueKey.vkPulse);
                values.getValue(DBCommon.ValueKey.vkRPM).VisibleBySettings = false;
                values.saveView();
                // loadView(true) is expected to give the default order and visibility, and
                // loadView(false) the view saved for this user.
                values.loadView(true);
                Assert.NotEqual(DBCommon.ValueKey.vkPulse, values.ValueOrder[0]);
                Assert.True(values.RPMValue.VisibleBySettings);
                values.loadView(false);
                Assert.Equal(DBCommon.ValueKey.vkPulse, values.ValueOrder[0]);
                Assert.False(values.RPMValue.VisibleBySettings);
            }
            finally
            {
                // Restores the default view and clears the current user, so later tests do not
                // start from this user's view.
                values.loadView(true);
                dm.CurrentUser = null;
            }
        }

        [Fact]
        public void Settings_OfAUserWithoutStoredOnes_AreTheDefaultsNotThePreviousUsers()
        {
            GARVATRODataModel dm = GARVATRODataModel.Instance;
            User ann = NewUser("Ann");
            ann.TrainingSettings = new UserTrainingSettings();
            ann.TrainingSettings.MaxPulseValue = 175;
            ann.updateTrainingSettings();
            // Waits until Ann's stored settings are written before switching users.
            Drain(db);
            User bob = NewUser("Bob");
            try
            {
                dm.CurrentUser = ann;
                Assert.Equal(175, dm.Settings.MaxPulseValue);
                dm.CurrentUser = bob;
                // Bob has no stored settings, so he must get the default 0, not Ann's 175 still
                // held by the model.
                Assert.Equal(0, dm.Settings.MaxPulseValue);
            }
            finally
            {
                dm.CurrentUser = null;
            }
        }

        #endregion

        #region course selection

        /// <summary>
        /// Saves a three-point course of the given type as &lt;ID&gt;.xml in a Courses folder under
        /// this test's data folder. The index rebuild that follows is expected to find it there.
        /// </summary>
        private Course SavedCourse(string name, DBCommon.CourseType type)
        {
            Course c = new Course();
            c.ID = Manager.GenerateID();
            c.Name = name;
            c.CourseType = type;
            for (int i = 0; i < 3; i++)
            {
                CoursePoint p = new CoursePoint();
                p.Position2D = new Point2D(500000, 5320000 + 100 * i);
                p.StepLength = 60;
                p.Watt = 100;
                c.addPoint(p);
            }
            string folder = Path.Combine(dir, "Courses");
            Directory.CreateDirectory(folder);
            Assert.True(CourseLoader.savePath(c, Path.Combine(folder, c.ID + ".xml")));
            return c;
        }

        [Fact]
        public void SelectingACourseType_BuildsTheCourseTreeOfThatType()
        {
            // what the panel menu and the course selection do: set the type, then list it
            SavedCourse("Alpe", DBCommon.CourseType.ctHeightProfile);
            SavedCourse("Intervals", DBCommon.CourseType.ctFitness);
            // Rebuilds the course index and waits until indexing ends, so both saved courses are
            // listed.
            Manager.Instance.ReloadCourseInformations();
            WaitFor(() => !Manager.Instance.Indexing, "courses indexed");
            GARVATRODataModel dm = GARVATRODataModel.Instance;

            // Setting the type builds the course tree. Each type is expected to list only its own
            // course.
            dm.SelectedCourseType = DBCommon.CourseType.ctHeightProfile;
            Assert.Equal("Alpe", Assert.Single(dm.CurrentCourseTree.getItems(null, true)).Name);

            dm.SelectedCourseType = DBCommon.CourseType.ctFitness;
            Assert.Equal("Intervals", Assert.Single(dm.CurrentCourseTree.getItems(null, true)).Name);
            // Clears the tree, so no later test sees these courses through it.
            dm.CurrentCourseTree = null;
        }

        #endregion
    }
}
