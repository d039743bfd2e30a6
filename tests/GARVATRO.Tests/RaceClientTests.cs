/*
 * Runs the online race client end to end against an in-process race server on the local host. Each
 * test opens real connections, drives the client through its public calls and polls until the
 * events it raises have arrived. The constructor sets the client's static platform, adds two
 * accounts and starts the server; Dispose closes every client made during the test, then the
 * server. Racer wraps one client and records, under a lock, each message from its three event
 * channels, because events arrive on other threads while the test thread polls. Tests keep the
 * order the server expects: connect and wait for open, send the version, log in, then wait for the
 * lobby lists before any race call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using EvvoVan.User;
using GARVATRO.OnlineClient;
using Stubs.Portal;
using Stubs.RaceServer;
using Xunit;

namespace GARVATRO.Tests
{
    /// <summary>The race client against the race server stand-in on 127.0.0.1.</summary>
    public class RaceClientTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets its own
        /// server and accounts; Connect takes host and port from this object instead of fixed
        /// values.
        /// </summary>
        private readonly RaceServer server = new RaceServer(0);
        /// <summary>
        /// Connect adds every Racer here, so Dispose closes its client even when an assertion fails
        /// halfway through a test.
        /// </summary>
        private readonly List<Racer> racers = new List<Racer>();

        public RaceClientTests()
        {
            // Platform is static on Client, so it is set before any Client is created; each test
            // instance assigns it again.
            Client.Platform = new PELLERIX.Platform.Platform();
            // Passwords are "pw-" plus the name, the pattern LoggedIn and Register use to build
            // them.
            server.AddAccount("alice", "pw-alice");
            server.AddAccount("bob", "pw-bob");
            // Started only after the accounts are added, so both exist before any client can
            // connect.
            server.Start();
        }

        public void Dispose()
        {
            // Clients are closed first, then the server; in ServerClosingTheConnection_IsReported
            // the server has already been disposed once and is disposed again here.
            foreach (Racer r in racers)
                r.Client.Dispose();
            server.Dispose();
        }

        /// <summary>A race client with everything its three events delivered.</summary>
        private class Racer
        {
            public readonly Client Client = new Client();
            /// <summary>
            /// One entry per event: channel name ("main", "race" or "running"), message type, and
            /// an id and text decoded from the message for chat and error types; otherwise id stays
            /// 0 and text null.
            /// </summary>
            private readonly List<(string Channel, ClientMessageType Typ, long Id, string Text)> seen = new List<(string, ClientMessageType, long, string)>();

            public Racer()
            {
                // The channel is kept as a string so Count can tell where a message came in, e.g.
                // a join is expected on "race" and race data on "running".
                Client.MainMessage += e => Record("main", e);
                Client.RaceMessage += e => Record("race", e);
                Client.RunningRaceMessage += e => Record("running", e);
            }

            /// <summary>
            /// Runs on whichever thread raises the client event, not on the test thread.
            /// </summary>
            private void Record(string channel, ClientEventArgs e)
            {
                long id = 0;
                string text = null;
                if (e.Typ == ClientMessageType.mtChat)
                {
                    // reset moves the reader back to the start, so the positional reads below
                    // begin at the first field whatever was read before.
                    e.Message.reset();
                    // For mtChat the first field is the sender's id, which
                    // Chat_InRace_ReachesAllMembers compares with getMyID, followed by the text.
                    id = e.Message.getInt64Value();
                    text = e.Message.getStringValue();
                }
                else if (e.Typ == ClientMessageType.mtChatV2)
                {
                    e.Message.reset();
                    id = e.Message.getInt64Value();
                    // mtChatV2 holds a byte and a second int64 between sender id and text; both
                    // are read only to step past them.
                    e.Message.getByteValue();
                    e.Message.getInt64Value();
                    text = e.Message.getStringValue();
                }
                else if (e.Typ == ClientMessageType.mtError)
                {
                    // For errors the id slot holds the message type code, which tests compare with
                    // MessageTypes.ERROR_TYPE_LOGIN or ERROR_TYPE_NOTRACECREATOR.
                    id = e.Message.getMessageType();
                }
                // The lock is needed because Count, Last and Clear run on the test thread while
                // events add records from other threads.
                lock (seen)
                    seen.Add((channel, e.Typ, id, text));
            }

            /// <summary>
            /// A null channel counts across all channels; e.g. Count(mtUserList) finds the user
            /// list whichever event delivered it.
            /// </summary>
            public int Count(ClientMessageType typ, string channel = null)
            {
                lock (seen)
                    return seen.Count(s => s.Typ == typ && (channel == null || s.Channel == channel));
            }

            /// <summary>
            /// LINQ Last throws InvalidOperationException when no record of that type exists, so
            /// callers use it only after WaitFor has seen one.
            /// </summary>
            public (string Channel, ClientMessageType Typ, long Id, string Text) Last(ClientMessageType typ)
            {
                lock (seen)
                    return seen.Last(s => s.Typ == typ);
            }

            /// <summary>
            /// Empties the history so counts start from zero again; the reconnect test needs this
            /// to wait for a second mtOpen as if it were the first.
            /// </summary>
            public void Clear()
            {
                lock (seen)
                    seen.Clear();
            }
        }

        /// <summary>
        /// Polls every 10 ms for up to 10 seconds; on timeout Assert.True fails the test with the
        /// given description instead of hanging.
        /// </summary>
        private static void WaitFor(Func<bool> condition, string what)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                // The deadline is checked only after the condition is false, so a condition
                // already true returns at once without sleeping.
                Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
                Thread.Sleep(10);
            }
        }

        private Racer Connect()
        {
            Racer r = new Racer();
            // Added before connect, so Dispose still closes the client if connect or the wait
            // fails.
            racers.Add(r);
            r.Client.connect(server.Host, server.Port);
            // The count must be exactly 1; a doubled open event would make the wait run into the
            // timeout.
            WaitFor(() => r.Count(ClientMessageType.mtOpen, "main") == 1, "open");
            return r;
        }

        private Racer LoggedIn(string name)
        {
            Racer r = Connect();
            // The version has to be accepted before login is sent, hence the wait for mtVersionOk.
            r.Client.sendVersion(100);
            WaitFor(() => r.Count(ClientMessageType.mtVersionOk) == 1, "version ok");
            // The password is rebuilt from the name, matching both the constructor's accounts and
            // those Register creates.
            r.Client.login(name, "pw-" + name);
            // after the login the client loads the group, race and user lists one after the other
            WaitFor(() => r.Count(ClientMessageType.mtUserList) == 1, "lobby lists");
            return r;
        }

        private static int CreateRace(Racer r, string title)
        {
            // Course id 77 comes back as CourseID of the listed race in
            // RaceList_Create_Join_Leave; the other arguments stay the same in every test.
            r.Client.createRace(title, RaceTypeEnum.rtAdHoc, OnlineDeviceType.odtRadErgo, 77UL, 4, "test race", "", 20,
                OnlineGearSet.ogsRennrad, OnlineAutomatic.oaOff, -1, -1, false, -1f, -1f, -1, -1, -1f, -1f, false);
            // The creator joins its own race, so exactly one member must be listed before the ID
            // is read.
            WaitFor(() => r.Client.JoinedRace != null && r.Client.JoinedRace.UserList.Count == 1, "own race joined");
            // The ID is taken from the client's JoinedRace, i.e. the value the server assigned.
            return r.Client.JoinedRace.ID;
        }

        private static void Join(Racer r, int raceID, Racer creator)
        {
            r.Client.joinRace(raceID, "");
            // Waiting on both sides matters: checking only the joiner would let a test read the
            // creator's list before the server's notice reaches it.
            WaitFor(() => r.Client.JoinedRace != null && r.Client.JoinedRace.UserList.Count == 2, "race joined");
            WaitFor(() => creator.Client.JoinedRace.UserList.Count == 2, "creator sees the new member");
        }

        [Fact]
        public void Connect_SendVersion_Login()
        {
            Racer alice = Connect();
            // The client counts as connected as soon as mtOpen has arrived, before version or
            // login.
            Assert.True(alice.Client.isConnected());
            alice.Client.sendVersion(100);
            WaitFor(() => alice.Count(ClientMessageType.mtVersionOk, "main") == 1, "version ok");
            alice.Client.login("alice", "pw-alice");
            WaitFor(() => alice.Count(ClientMessageType.mtLoggedIn, "main") == 1, "logged in");
            Assert.Equal("alice", alice.Client.getMyUsername());
            // A positive id after login; without a login it stays -1, as
            // Login_WithWrongPassword_ReportsLoginError shows.
            Assert.True(alice.Client.getMyID() > 0);
            WaitFor(() => alice.Count(ClientMessageType.mtUserList) == 1, "user list");
            // Group and race lists come before the user list, so once mtUserList is there they can
            // be checked without waiting.
            Assert.Equal(1, alice.Count(ClientMessageType.mtGroupList));
            Assert.Equal(1, alice.Count(ClientMessageType.mtRaceList));
            // Only this account is logged in, so the lobby lists just itself.
            Assert.Equal(new[] { "alice" }, alice.Client.LobbyUserList.Select(u => u.Username));
        }

        [Fact]
        public void Login_WithWrongPassword_ReportsLoginError()
        {
            Racer alice = Connect();
            alice.Client.sendVersion(100);
            WaitFor(() => alice.Count(ClientMessageType.mtVersionOk) == 1, "version ok");
            alice.Client.login("alice", "wrong");
            WaitFor(() => alice.Count(ClientMessageType.mtError, "main") == 1, "error");
            // Record put the error's type code into Id, so this checks the kind of error, not just
            // that one arrived.
            Assert.Equal(MessageTypes.ERROR_TYPE_LOGIN, alice.Last(ClientMessageType.mtError).Id);
            Assert.Equal(0, alice.Count(ClientMessageType.mtLoggedIn));
            // A failed login leaves the own id at -1.
            Assert.Equal(-1, alice.Client.getMyID());
        }

        [Fact]
        public void RaceList_Create_Join_Leave()
        {
            Racer alice = LoggedIn("alice");
            Racer bob = LoggedIn("bob");
            int raceID = CreateRace(alice, "Sunday ride");
            Assert.Equal("Sunday ride", alice.Client.JoinedRace.Title);
            // bob is told about the new race and finds it in a fresh race list as well
            WaitFor(() => bob.Count(ClientMessageType.mtNewRace) == 1, "new race");
            // The login already brought one race list, so the wait below is for a count of 2.
            bob.Client.refreshRaceList();
            WaitFor(() => bob.Count(ClientMessageType.mtRaceList) == 2, "race list");
            Race listed = bob.Client.getRaceByID(raceID);
            Assert.NotNull(listed);
            Assert.Equal("alice", listed.CreatorName);
            Assert.Equal(77UL, listed.CourseID);
            // getRaceCount returns an unsigned value, hence 1U; one race exists on the server.
            Assert.Equal(1U, bob.Client.getRaceCount());

            Join(bob, raceID, alice);
            Assert.True(bob.Client.isInRace());
            // The creator is told of the join once, on the "race" channel.
            Assert.Equal(1, alice.Count(ClientMessageType.mtJoined, "race"));
            Assert.NotNull(alice.Client.JoinedRace.getMemberByID(bob.Client.getMyID()));

            bob.Client.leaveRace();
            // After leaving, the client drops JoinedRace to null.
            WaitFor(() => bob.Client.JoinedRace == null, "bob out of the race");
            WaitFor(() => alice.Count(ClientMessageType.mtLeaved, "race") == 1, "alice told");
            // The notice and the updated member list are waited for separately; the count can lag
            // the mtLeaved event.
            WaitFor(() => alice.Client.JoinedRace.UserList.Count == 1, "member list without bob");
        }

        [Fact]
        public void RaceData_FromOneClient_ReachesTheOther()
        {
            Racer alice = LoggedIn("alice");
            Racer bob = LoggedIn("bob");
            int raceID = CreateRace(alice, "Data race");
            Join(bob, raceID, alice);
            alice.Client.startRace();
            WaitFor(() => bob.Client.JoinedRace.IsStarted && alice.Client.JoinedRace.IsStarted, "race started");

            RaceUser me = alice.Client.getMyRaceUser();
            // The fields are set on the client's own RaceUser; sendMyRaceData2 sends what that
            // object holds.
            me.isRunning = true;
            me.Distance = 1234.5;
            me.speed = 31.5;
            me.xpos = 7.25;
            me.ypos = 50.5;
            alice.Client.sendMyRaceData2();

            // Race data reaches the other member on the "running" channel.
            WaitFor(() => bob.Count(ClientMessageType.mtRaceData2, "running") == 1, "race data");
            RaceUser aliceAtBob = bob.Client.JoinedRace.getMemberByID(alice.Client.getMyID());
            Assert.Equal(1234.5, aliceAtBob.Distance);
            Assert.Equal(31.5, aliceAtBob.speed);
            Assert.Equal(7.25, aliceAtBob.xpos);
            Assert.Equal(50.5, aliceAtBob.ypos);
            Assert.True(aliceAtBob.isRunning);
            // The sender gets no copy of its own data, unlike chat, where the sender's copy is
            // awaited too.
            Assert.Equal(0, alice.Count(ClientMessageType.mtRaceData2));
        }

        [Fact]
        public void Chat_InRace_ReachesAllMembers()
        {
            Racer alice = LoggedIn("alice");
            Racer bob = LoggedIn("bob");
            Join(bob, CreateRace(alice, "Chat race"), alice);
            alice.Client.sendChatMessage("Ready in 5 minutes");
            // Sender and receiver both get the chat on "race", so both counts are awaited.
            WaitFor(() => bob.Count(ClientMessageType.mtChat, "race") == 1 && alice.Count(ClientMessageType.mtChat, "race") == 1, "chat");
            Assert.Equal("Ready in 5 minutes", bob.Last(ClientMessageType.mtChat).Text);
            Assert.Equal(alice.Client.getMyID(), bob.Last(ClientMessageType.mtChat).Id);
        }

        /// <summary>Registers a user at the portal stand-in with the portal client, as RegisterUser does.</summary>
        private static void Register(PortalServer portal, string name)
        {
            // The portal client speaks SOAP over BasicHttpBinding to the portal's userportal.asmx
            // address.
            UserPortalSoapClient users = new UserPortalSoapClient(new BasicHttpBinding(), portal.Address("userportal.asmx"));
            ManualResetEventSlim done = new ManualResetEventSlim();
            int code = 0;
            // The handler is attached before registerUserAsync so the completion cannot be missed;
            // the event hands the result back to the test thread.
            users.registerUserCompleted += (s, e) =>
            {
                // A failed call becomes -100, so Assert.Equal below fails with a visible code
                // instead of an exception inside the handler; success must give 1.
                code = e.Error == null ? e.Result.ResultCode : -100;
                done.Set();
            };
            users.registerUserAsync(new RegisterUserRequest { Username = name, Password = "pw-" + name, Name = name, Email = name + "@example.invalid" });
            // Registration gets 15 seconds, longer than WaitFor's 10.
            Assert.True(done.Wait(TimeSpan.FromSeconds(15)), "no answer to the registration");
            Assert.Equal(1, code);
        }

        [Fact]
        public void Race_OfPortalUsers_RelaysUpdateChatStudioBotCountdownStudioAndRowerDataAndKick()
        {
            // The using block disposes the portal server when the test ends, including on a failed
            // assertion.
            using (PortalServer portal = new PortalServer())
            {
                portal.Start();
                // From here the race server looks accounts up in the portal's store, so the three
                // registered users can log in.
                server.FindAccount = portal.Store.FindAccount;
                foreach (string name in new[] { "carol", "dave", "erin" })
                    Register(portal, name);
                Racer carol = LoggedIn("carol");
                Racer dave = LoggedIn("dave");

                // studio mode: dave's client also rides for erin (61)
                dave.Client.loginStudioUser("erin", "pw-erin");
                // The studio login is reported on "main" of the client that sent it; erin's id is
                // then read from that client.
                WaitFor(() => dave.Count(ClientMessageType.mtStudioLoggedIn, "main") == 1, "studio login");
                long erin = dave.Client.getLoginUserIDByUsername("erin");
                Assert.True(dave.Client.hasStudioUser(erin));
                dave.Client.loginStudioUser("carol", "pw-carol");
                // A studio login for an account already logged in on its own client yields
                // mtStudioError.
                WaitFor(() => dave.Count(ClientMessageType.mtStudioError, "main") == 1, "carol is logged in elsewhere");

                int raceID = CreateRace(carol, "Relay race");
                dave.Client.joinRace(raceID, "");
                // Joining brings the studio user in with dave's client, so both lists show 3
                // members.
                WaitFor(() => carol.Client.JoinedRace.UserList.Count == 3 && dave.Client.JoinedRace != null && dave.Client.JoinedRace.UserList.Count == 3, "dave and erin joined");
                Assert.NotNull(carol.Client.JoinedRace.getMemberByID(erin));

                // the creator changes the race (11)
                carol.Client.JoinedRace.Title = "Relay race, 5 riders";
                // The creator edits its local JoinedRace and updateRace sends it; the other
                // member's copy must show both changes.
                carol.Client.JoinedRace.MaxUsers = 5;
                carol.Client.updateRace();
                WaitFor(() => dave.Count(ClientMessageType.mtRaceUpdate, "race") == 1, "race update");
                Assert.Equal("Relay race, 5 riders", dave.Client.JoinedRace.Title);
                Assert.Equal(5, dave.Client.JoinedRace.MaxUsers);

                // chat to the race (70)
                dave.Client.sendChatMessageV2(0, -1, "Hello riders");
                WaitFor(() => carol.Count(ClientMessageType.mtChatV2, "race") == 1 && dave.Count(ClientMessageType.mtChatV2, "race") == 1, "chat");
                Assert.Equal("Hello riders", carol.Last(ClientMessageType.mtChatV2).Text);
                Assert.Equal(dave.Client.getMyID(), carol.Last(ClientMessageType.mtChatV2).Id);

                // a bot rides along (60)
                carol.Client.callBot("default", 2, -1);
                // The bot adds one member, so both lists grow to 4.
                WaitFor(() => carol.Client.JoinedRace.UserList.Count == 4 && dave.Client.JoinedRace.UserList.Count == 4, "bot joined");
                Assert.Contains("Bot level 2", dave.Client.JoinedRace.UserList.Select(u => u.Username));

                // countdown without a start (69)
                carol.Client.startCountDown();
                // Four countdown messages and a countdown of 0 are awaited; the race still has to
                // be started separately.
                WaitFor(() => dave.Count(ClientMessageType.mtRaceCountDown) == 4 && dave.Client.JoinedRace.CountDown == 0, "countdown 3 2 1 0");
                Assert.True(dave.Client.JoinedRace.InCountDown);
                Assert.False(dave.Client.JoinedRace.IsStarted);

                carol.Client.startRace();
                WaitFor(() => dave.Client.JoinedRace.IsStarted && carol.Client.JoinedRace.IsStarted, "race started");

                // dave's client sends erin's ride (66) and dave's own on a rower (67)
                RaceUser erinRides = dave.Client.getStudioRaceUser(erin);
                // This RaceUser belongs to the studio user; sendStudioRaceData2 sends it by that
                // user's id.
                erinRides.isRunning = true;
                erinRides.Distance = 250.5;
                erinRides.speed = 20.25;
                dave.Client.sendStudioRaceData2(erin);
                WaitFor(() => carol.Count(ClientMessageType.mtRaceData2, "running") == 1, "studio race data");
                Assert.Equal(250.5, carol.Client.JoinedRace.getMemberByID(erin).Distance);
                Assert.Equal(20.25, carol.Client.JoinedRace.getMemberByID(erin).speed);
                RaceUser daveRows = dave.Client.getMyRaceUser();
                daveRows.isRunning = true;
                daveRows.Distance = 480.25;
                daveRows.speed = 12.5;
                // Rower data is sent from the own RaceUser as its own message type,
                // mtRaceDataRower.
                dave.Client.sendMyRaceDataRower();
                WaitFor(() => carol.Count(ClientMessageType.mtRaceDataRower, "running") == 1, "rower data");
                Assert.Equal(480.25, carol.Client.JoinedRace.getMemberByID(dave.Client.getMyID()).Distance);

                // the creator sends dave out (13); only the creator may
                dave.Client.kickRaceUser(carol.Client.getMyID());
                // A kick from a non-creator yields an error on "main"; the member stays in the
                // race.
                WaitFor(() => dave.Count(ClientMessageType.mtError, "main") == 1, "not the creator");
                Assert.Equal(MessageTypes.ERROR_TYPE_NOTRACECREATOR, dave.Last(ClientMessageType.mtError).Id);
                carol.Client.kickRaceUser(dave.Client.getMyID());
                // The kicked client loses JoinedRace and gets mtKicked; the creator is told with
                // mtKicked as well.
                WaitFor(() => dave.Client.JoinedRace == null && dave.Count(ClientMessageType.mtKicked, "race") == 1, "dave kicked");
                WaitFor(() => carol.Count(ClientMessageType.mtKicked, "race") == 1, "carol told");
            }
        }

        [Fact]
        public void Disconnect_AndReconnect_RejoinsTheRace()
        {
            Racer alice = LoggedIn("alice");
            Racer bob = LoggedIn("bob");
            int raceID = CreateRace(alice, "Reconnect race");
            Join(bob, raceID, alice);

            // After disconnect the server removes bob from the race, so the creator sees mtLeaved.
            bob.Client.disconnect();
            Assert.False(bob.Client.isConnected());
            WaitFor(() => alice.Count(ClientMessageType.mtLeaved, "race") == 1, "server saw bob go");

            // Clears the first mtOpen so the wait below counts only the new one.
            bob.Clear();
            bob.Client.reconnect();
            // reconnect switches the state at once, before the connection is open again.
            Assert.True(bob.Client.isReconnecting());
            WaitFor(() => bob.Count(ClientMessageType.mtOpen, "main") == 1, "open again");
            bob.Client.sendVersion(100);
            // Unlike LoggedIn, login is sent without waiting for mtVersionOk.
            bob.Client.login("bob", "pw-bob");
            // the client rejoins its race by itself and ends the reconnect when it is ready again
            WaitFor(() => !bob.Client.isReconnecting(), "reconnect finished");
            Assert.True(bob.Client.isConnected());
            // Rejoining puts the client back into the same race and marks it ready.
            Assert.Equal(raceID, bob.Client.JoinedRace.ID);
            Assert.True(bob.Client.JoinedRace.ReadyForRace);
            // The creator sees the return as mtRejoined on "running".
            WaitFor(() => alice.Count(ClientMessageType.mtRejoined, "running") == 1, "alice sees bob back");
        }

        [Fact]
        public void ServerClosingTheConnection_IsReported()
        {
            Racer alice = LoggedIn("alice");
            // Disposing the server mid-test closes its connections; Dispose disposes it again
            // afterwards.
            server.Dispose();
            WaitFor(() => alice.Count(ClientMessageType.mtClose, "main") == 1, "close");
            Assert.False(alice.Client.isConnected());
            // connectionState also reports false after the server closed the connection.
            Assert.False(alice.Client.connectionState());
        }
    }
}
