using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARVATRO.OnlineClient;
using Stubs.RaceServer;
using Xunit;

namespace GARVATRO.Tests
{
    /// <summary>The race client (014) against the race server stand-in on 127.0.0.1.</summary>
    public class RaceClientTests : IDisposable
    {
        private readonly RaceServer server = new RaceServer();
        private readonly List<Racer> racers = new List<Racer>();

        public RaceClientTests()
        {
            Client.Platform = new PELLERIX.Platform.Platform();
            server.AddAccount("alice", "pw-alice");
            server.AddAccount("bob", "pw-bob");
            server.Start();
        }

        public void Dispose()
        {
            foreach (Racer r in racers)
                r.Client.Dispose();
            server.Dispose();
        }

        /// <summary>A race client with everything its three events delivered.</summary>
        private class Racer
        {
            public readonly Client Client = new Client();
            private readonly List<(string Channel, ClientMessageType Typ, long Id, string Text)> seen = new List<(string, ClientMessageType, long, string)>();

            public Racer()
            {
                Client.MainMessage += e => Record("main", e);
                Client.RaceMessage += e => Record("race", e);
                Client.RunningRaceMessage += e => Record("running", e);
            }

            private void Record(string channel, ClientEventArgs e)
            {
                long id = 0;
                string text = null;
                if (e.Typ == ClientMessageType.mtChat)
                {
                    e.Message.reset();
                    id = e.Message.getInt64Value();
                    text = e.Message.getStringValue();
                }
                else if (e.Typ == ClientMessageType.mtError)
                {
                    id = e.Message.getMessageType();
                }
                lock (seen)
                    seen.Add((channel, e.Typ, id, text));
            }

            public int Count(ClientMessageType typ, string channel = null)
            {
                lock (seen)
                    return seen.Count(s => s.Typ == typ && (channel == null || s.Channel == channel));
            }

            public (string Channel, ClientMessageType Typ, long Id, string Text) Last(ClientMessageType typ)
            {
                lock (seen)
                    return seen.Last(s => s.Typ == typ);
            }

            public void Clear()
            {
                lock (seen)
                    seen.Clear();
            }
        }

        private static void WaitFor(Func<bool> condition, string what)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
                Thread.Sleep(10);
            }
        }

        private Racer Connect()
        {
            Racer r = new Racer();
            racers.Add(r);
            r.Client.connect(server.Host, server.Port);
            WaitFor(() => r.Count(ClientMessageType.mtOpen, "main") == 1, "open");
            return r;
        }

        private Racer LoggedIn(string name)
        {
            Racer r = Connect();
            r.Client.sendVersion(100);
            WaitFor(() => r.Count(ClientMessageType.mtVersionOk) == 1, "version ok");
            r.Client.login(name, "pw-" + name);
            // after the login the client loads the group, race and user lists one after the other
            WaitFor(() => r.Count(ClientMessageType.mtUserList) == 1, "lobby lists");
            return r;
        }

        private static int CreateRace(Racer r, string title)
        {
            r.Client.createRace(title, RaceTypeEnum.rtAdHoc, OnlineDeviceType.odtRadErgo, 77UL, 4, "test race", "", 20,
                OnlineGearSet.ogsRennrad, OnlineAutomatic.oaOff, -1, -1, false, -1f, -1f, -1, -1, -1f, -1f, false);
            WaitFor(() => r.Client.JoinedRace != null && r.Client.JoinedRace.UserList.Count == 1, "own race joined");
            return r.Client.JoinedRace.ID;
        }

        private static void Join(Racer r, int raceID, Racer creator)
        {
            r.Client.joinRace(raceID, "");
            WaitFor(() => r.Client.JoinedRace != null && r.Client.JoinedRace.UserList.Count == 2, "race joined");
            WaitFor(() => creator.Client.JoinedRace.UserList.Count == 2, "creator sees the new member");
        }

        [Fact]
        public void Connect_SendVersion_Login()
        {
            Racer alice = Connect();
            Assert.True(alice.Client.isConnected());
            alice.Client.sendVersion(100);
            WaitFor(() => alice.Count(ClientMessageType.mtVersionOk, "main") == 1, "version ok");
            alice.Client.login("alice", "pw-alice");
            WaitFor(() => alice.Count(ClientMessageType.mtLoggedIn, "main") == 1, "logged in");
            Assert.Equal("alice", alice.Client.getMyUsername());
            Assert.True(alice.Client.getMyID() > 0);
            WaitFor(() => alice.Count(ClientMessageType.mtUserList) == 1, "user list");
            Assert.Equal(1, alice.Count(ClientMessageType.mtGroupList));
            Assert.Equal(1, alice.Count(ClientMessageType.mtRaceList));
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
            Assert.Equal(MessageTypes.ERROR_TYPE_LOGIN, alice.Last(ClientMessageType.mtError).Id);
            Assert.Equal(0, alice.Count(ClientMessageType.mtLoggedIn));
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
            bob.Client.refreshRaceList();
            WaitFor(() => bob.Count(ClientMessageType.mtRaceList) == 2, "race list");
            Race listed = bob.Client.getRaceByID(raceID);
            Assert.NotNull(listed);
            Assert.Equal("alice", listed.CreatorName);
            Assert.Equal(77UL, listed.CourseID);
            Assert.Equal(1U, bob.Client.getRaceCount());

            Join(bob, raceID, alice);
            Assert.True(bob.Client.isInRace());
            Assert.Equal(1, alice.Count(ClientMessageType.mtJoined, "race"));
            Assert.NotNull(alice.Client.JoinedRace.getMemberByID(bob.Client.getMyID()));

            bob.Client.leaveRace();
            WaitFor(() => bob.Client.JoinedRace == null, "bob out of the race");
            WaitFor(() => alice.Count(ClientMessageType.mtLeaved, "race") == 1, "alice told");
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
            me.isRunning = true;
            me.Distance = 1234.5;
            me.speed = 31.5;
            me.xpos = 7.25;
            me.ypos = 50.5;
            alice.Client.sendMyRaceData2();

            WaitFor(() => bob.Count(ClientMessageType.mtRaceData2, "running") == 1, "race data");
            RaceUser aliceAtBob = bob.Client.JoinedRace.getMemberByID(alice.Client.getMyID());
            Assert.Equal(1234.5, aliceAtBob.Distance);
            Assert.Equal(31.5, aliceAtBob.speed);
            Assert.Equal(7.25, aliceAtBob.xpos);
            Assert.Equal(50.5, aliceAtBob.ypos);
            Assert.True(aliceAtBob.isRunning);
            Assert.Equal(0, alice.Count(ClientMessageType.mtRaceData2));
        }

        [Fact]
        public void Chat_InRace_ReachesAllMembers()
        {
            Racer alice = LoggedIn("alice");
            Racer bob = LoggedIn("bob");
            Join(bob, CreateRace(alice, "Chat race"), alice);
            alice.Client.sendChatMessage("Ready in 5 minutes");
            WaitFor(() => bob.Count(ClientMessageType.mtChat, "race") == 1 && alice.Count(ClientMessageType.mtChat, "race") == 1, "chat");
            Assert.Equal("Ready in 5 minutes", bob.Last(ClientMessageType.mtChat).Text);
            Assert.Equal(alice.Client.getMyID(), bob.Last(ClientMessageType.mtChat).Id);
        }

        [Fact]
        public void Disconnect_AndReconnect_RejoinsTheRace()
        {
            Racer alice = LoggedIn("alice");
            Racer bob = LoggedIn("bob");
            int raceID = CreateRace(alice, "Reconnect race");
            Join(bob, raceID, alice);

            bob.Client.disconnect();
            Assert.False(bob.Client.isConnected());
            WaitFor(() => alice.Count(ClientMessageType.mtLeaved, "race") == 1, "server saw bob go");

            bob.Clear();
            bob.Client.reconnect();
            Assert.True(bob.Client.isReconnecting());
            WaitFor(() => bob.Count(ClientMessageType.mtOpen, "main") == 1, "open again");
            bob.Client.sendVersion(100);
            bob.Client.login("bob", "pw-bob");
            // the client rejoins its race by itself and ends the reconnect when it is ready again
            WaitFor(() => !bob.Client.isReconnecting(), "reconnect finished");
            Assert.True(bob.Client.isConnected());
            Assert.Equal(raceID, bob.Client.JoinedRace.ID);
            Assert.True(bob.Client.JoinedRace.ReadyForRace);
            WaitFor(() => alice.Count(ClientMessageType.mtRejoined, "running") == 1, "alice sees bob back");
        }

        [Fact]
        public void ServerClosingTheConnection_IsReported()
        {
            Racer alice = LoggedIn("alice");
            server.Dispose();
            WaitFor(() => alice.Count(ClientMessageType.mtClose, "main") == 1, "close");
            Assert.False(alice.Client.isConnected());
            Assert.False(alice.Client.connectionState());
        }
    }
}
