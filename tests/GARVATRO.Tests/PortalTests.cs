using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using EvvoVan.Activation;
using EvvoVan.Group;
using EvvoVan.Message;
using EvvoVan.Race;
using EvvoVan.Sync;
using EvvoVan.Team;
using EvvoVan.Track;
using EvvoVan.User;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using GARVATRO.DataModel;
using Stubs.Portal;
using Xunit;

namespace GARVATRO.Tests
{
    /// <summary>The generated portal clients against the portal stand-in on 127.0.0.1.</summary>
    public class PortalTests : IDisposable
    {
        private readonly PortalServer server = new PortalServer();

        public PortalTests()
        {
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// The handler is subscribed before the call starts, so a quick completion cannot be
        /// missed; the test fails unless the event fires within 15 seconds.
        /// </summary>
        private static async Task<TArgs> Completed<TArgs>(Action<EventHandler<TArgs>> subscribe, Action call) where TArgs : AsyncCompletedEventArgs
        {
            // Continuations run asynchronously, so the awaiting test does not resume on the
            // client's thread inside the event handler.
            TaskCompletionSource<TArgs> done = new TaskCompletionSource<TArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult rather than SetResult: handlers from earlier calls stay subscribed to
            // the same event, as in the HasTrack test, and fire again on later completions without
            // throwing.
            subscribe((s, e) => done.TrySetResult(e));
            call();
            Task first = await Task.WhenAny(done.Task, Task.Delay(TimeSpan.FromSeconds(15)));
            Assert.True(first == done.Task, "no Completed event");
            // The task has already completed here, so Result does not block.
            return done.Task.Result;
        }

        /// <summary>
        /// Registers and logs in one account whose password derives from the name; the returned
        /// session ID authorizes later portal calls.
        /// </summary>
        private static async Task<Guid> Login(UserPortalSoapClient users, string name)
        {
            RegisterUserRequest reg = new RegisterUserRequest { Username = name, Password = "pw-" + name, Name = name, Email = name + "@mail.test" };
            var registered = await Completed<registerUserCompletedEventArgs>(h => users.registerUserCompleted += h, () => users.registerUserAsync(reg));
            Assert.True(registered.Result.ResultCode > 0);
            var login = await Completed<loginCompletedEventArgs>(h => users.loginCompleted += h, () => users.loginAsync(new LoginRequest { Username = name, Password = "pw-" + name }));
            Assert.Equal(1, login.Result.ResultCode);
            Assert.Equal(name, login.Result.User.Username);
            return login.Result.SessionID;
        }

        [Fact]
        public async Task Sync_SetUserData_ThenGetUserData_ReturnsStoredDataAndVersion()
        {
            SyncPortalSoapClient sync = new SyncPortalSoapClient(new BasicHttpBinding(), server.Address("SyncPortal.asmx"));
            byte[] data = { 1, 2, 3, 250 };
            // The user state passed with the call must come back as UserState, and a successful
            // store answers code 1 with a positive version.
            var set = await Completed<SetUserDataCompletedEventArgs>(h => sync.SetUserDataCompleted += h,
                () => sync.SetUserDataAsync(new SetUserDataRequest { API_KEY = "k", GUID = "user-1", PortalUsername = "alice", Data = data }, "state"));
            Assert.Null(set.Error);
            Assert.Equal("state", set.UserState);
            Assert.Equal(1, set.Result.ResultCode);
            Assert.True(set.Result.Version > 0);

            var get = await Completed<GetUserDataCompletedEventArgs>(h => sync.GetUserDataCompleted += h,
                () => sync.GetUserDataAsync(new GetUserDataRequest { GUID = "user-1" }));
            Assert.Equal(1, get.Result.ResultCode);
            Assert.Equal(data, get.Result.Data);
            // The version read back equals the one reported by the store, so the data was not
            // rewritten in between.
            Assert.Equal(set.Result.Version, get.Result.Version);
        }

        [Fact]
        public async Task Track_Upload_ThenHasTrackAndTrackData()
        {
            TrackPortalSoapClient track = new TrackPortalSoapClient(new BasicHttpBinding(), server.Address("trackportal.asmx"));
            var has = await Completed<HasTrackCompletedEventArgs>(h => track.HasTrackCompleted += h, () => track.HasTrackAsync(new HasTrackRequest { TrackID = 4711UL }));
            Assert.False(has.Result.HasTrack);

            byte[] course = System.Text.Encoding.UTF8.GetBytes("<course/>");
            var up = await Completed<UploadTrackCompletedEventArgs>(h => track.UploadTrackCompleted += h, () => track.UploadTrackAsync(new UploadTrackRequest { TrackID = 4711UL, Data = course }));
            Assert.Equal(1, up.Result.ResultCode);

            has = await Completed<HasTrackCompletedEventArgs>(h => track.HasTrackCompleted += h, () => track.HasTrackAsync(new HasTrackRequest { TrackID = 4711UL }));
            Assert.True(has.Result.HasTrack);
            var data = await Completed<GetTrackDataCompletedEventArgs>(h => track.GetTrackDataCompleted += h, () => track.GetTrackDataAsync(new GetTrackDataRequest { TrackID = 4711UL }));
            Assert.Equal(course, data.Result.Data);
        }

        [Fact]
        public async Task Message_SendToOtherUser_ArrivesInTheirInbox()
        {
            UserPortalSoapClient users = new UserPortalSoapClient(new BasicHttpBinding(), server.Address("userportal.asmx"));
            // Both accounts need a session: alice's to send, bob's to read his inbox.
            Guid alice = await Login(users, "alice");
            Guid bob = await Login(users, "bob");

            MessagePortalSoapClient messages = new MessagePortalSoapClient(new BasicHttpBinding(), server.Address("messageportal.asmx"));
            MessageObject msg = new MessageObject { Username = "bob", Subject = "Race", Message = "Sunday 10:00?" };
            var sent = await Completed<SendMessageCompletedEventArgs>(h => messages.SendMessageCompleted += h,
                () => messages.SendMessageAsync(new SendMessageRequest { SessionID = alice, Message = msg }));
            Assert.Equal(1, sent.Result.ResultCode);

            var unread = await Completed<GetUnreadMessageCountCompletedEventArgs>(h => messages.GetUnreadMessageCountCompleted += h,
                () => messages.GetUnreadMessageCountAsync(new GetUnreadMessageCountRequest { SessionID = bob }));
            Assert.Equal(1, unread.Result.Count);
            // Listing type 0 returns the message with alice as counterpart and still unread, even
            // though the unread count was queried first.
            var inbox = await Completed<GetMessagesCompletedEventArgs>(h => messages.GetMessagesCompleted += h,
                () => messages.GetMessagesAsync(new GetMessagesRequest { SessionID = bob, Type = 0 }));
            MessageObject got = Assert.Single(inbox.Result.Messages);
            Assert.Equal("alice", got.Username);
            Assert.Equal("Race", got.Subject);
            Assert.Equal("Sunday 10:00?", got.Message);
            Assert.False(got.Read);
        }

        [Fact]
        public async Task Activation_IsRefused()
        {
            ActivationPortalSoapClient activation = new ActivationPortalSoapClient(new BasicHttpBinding(), server.Address("activationPortal.asmx"));
            var e = await Completed<ActivateSoftwareCompletedEventArgs>(h => activation.ActivateSoftwareCompleted += h,
                () => activation.ActivateSoftwareAsync(new ActivateSoftwareRequest { HWID = new byte[] { 1, 2 }, SerialNumber = "AAAA-BBBB", Version = "1.0" }));
            // Refusal is a normal answer, not a transport error: Error is null, the code is
            // negative and no expiration is given.
            Assert.Null(e.Error);
            Assert.True(e.Result.ResultCode < 0);
            Assert.Equal(DateTime.MinValue, e.Result.Expiration);
        }

        [Fact]
        public async Task Completed_ReportsError_WhenPortalIsUnreachable()
        {
            // The address is kept and the server stopped, so the call goes to a port where nothing
            // listens.
            string address = server.BaseAddress;
            server.Dispose();
            SyncPortalSoapClient sync = new SyncPortalSoapClient(new BasicHttpBinding(), new EndpointAddress(address + "SyncPortal.asmx"));
            var e = await Completed<GetUsersCompletedEventArgs>(h => sync.GetUsersCompleted += h, () => sync.GetUsersAsync(new GetUsersRequest()));
            Assert.NotNull(e.Error);
            // For a failed call the generated event args throw on Result, wrapping Error in a
            // TargetInvocationException.
            Assert.Throws<System.Reflection.TargetInvocationException>(() => e.Result);
        }
    }

    /// <summary>
    /// The portal's jobs as the online screens call them: GARVATRO.DataModel's ServiceModel (the data model's
    /// Services) against the portal stand-in of DataModelFixture (Config.PortalAddress), each user
    /// logged in by becoming the current user, as the user menu does.
    /// </summary>
    [Collection("DB.Instance")]
    public class PortalServiceTests : OnlineDatabaseTests, IClassFixture<DataModelFixture>
    {
        /// <summary>
        /// The data model is a singleton; its Services object carries the login state across the
        /// LogIn calls of a test.
        /// </summary>
        private readonly ServiceModel services = GARVATRODataModel.Instance.Services;

        public PortalServiceTests(DataModelFixture fixture) : base(fixture)
        {
        }

        /// <summary>A new portal account (RegisterUser) for a user of the program.</summary>
        private User Register(string name)
        {
            // Six hex characters of a new GUID make the name unique, so no run hits the
            // duplicate-name code.
            name += "-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Assert.Equal(1, services.registerNewUser(name, "pw-" + name, name, name + "@example.invalid"));
            User u = new User();
            // The local user is created under the database root and carries the portal credentials
            // that login will use.
            u.create(name, db.getRoot());
            u.PortalUsername = name;
            u.PortalPassword = "pw-" + name;
            return u;
        }

        /// <summary>The user becomes the current one; its portal account logs in and loads its lists.</summary>
        private void LogIn(User u)
        {
            // Assigning CurrentUser starts the portal login; WaitFor polls until the service
            // reports that account as its own user.
            GARVATRODataModel.Instance.CurrentUser = u;
            WaitFor(() => services.IsLoggedIn && services.OwnUser.Username == u.PortalUsername, "portal login of " + u.PortalUsername);
        }

        [Fact]
        public void RegisterAndForgotPassword_AnswerTheCodesTheScreensShow()
        {
            User anna = Register("anna");
            // A taken username yields -11; a fresh name with the password "short" yields -10.
            Assert.Equal(-11, services.registerNewUser(anna.PortalUsername, "another-pw", "Anna", "other@example.invalid"));
            Assert.Equal(-10, services.registerNewUser("new-" + anna.PortalUsername, "short", "Anna", "new@example.invalid"));
            // forgotPassword looks up the e-mail given at registration: 1 when found, -23 for an
            // unknown address.
            Assert.Equal(1, services.forgotPassword(anna.PortalUsername + "@example.invalid"));
            Assert.Equal(-23, services.forgotPassword("nobody-" + anna.PortalUsername + "@example.invalid"));
        }

        [Fact]
        public void Groups_SearchJoinAgreePinboardHighscoreAndLeave()
        {
            User alice = Register("alice");
            User bob = Register("bob");
            LogIn(alice);
            string title = "Hill climbers " + alice.PortalUsername;
            // With RequireAgreement a join stays pending until the creator agrees.
            Assert.True(services.createGroup(new GroupObject { Title = title, Description = "steep", RequireAgreement = true }));
            WaitFor(() => services.UserGroups.Any(g => g.Title == title), "alice's groups");

            // SearchGroup: bob finds the group and asks to join it
            LogIn(bob);
            services.updateAllGroups();
            WaitFor(() => services.AllGroups.Any(g => g.Title == title), "all groups");
            GroupObject found = services.AllGroups.Single(g => g.Title == title);
            Assert.False(found.CurrentUserIsGroupMember);
            services.joinGroup(found);
            WaitFor(() => services.isGroupJoined(found.ID), "bob's groups");
            // Before agreement the group already appears among bob's groups, but he is not a
            // member and may not post on the pinboard.
            Assert.False(services.UserGroups.Single(g => g.ID == found.ID).CurrentUserIsGroupMember);
            Assert.False(services.addPinboardMessage(found, "let me in"));

            // GroupControl: alice agrees, renames the group, writes on the pinboard, announces for a race
            LogIn(alice);
            // Members already lists two entries, one not agreed; MemberCount reaching 2 afterwards
            // is what shows the agreement was processed.
            WaitFor(() => services.UserGroups.Any(g => g.ID == found.ID && g.Members.Length == 2), "alice's groups with bob");
            GroupMember pending = services.UserGroups.Single(g => g.ID == found.ID).Members.Single(m => !m.MembershipAgreed);
            Assert.Equal(bob.PortalUsername, pending.User.Username);
            services.agreeMembership(pending.MemberID, true);
            WaitFor(() => services.UserGroups.Single(g => g.ID == found.ID).MemberCount == 2, "bob agreed");
            GroupObject group = services.UserGroups.Single(g => g.ID == found.ID);
            // the edit dialog works on a copy
            Assert.True(services.updateGroup(new GroupObject { ID = group.ID, Title = title + " (renamed)", Description = group.Description, RequireAgreement = false, Creator = group.Creator }));
            WaitFor(() => services.UserGroups.Any(g => g.Title == title + " (renamed)" && !g.RequireAgreement), "renamed");
            Assert.True(services.addPinboardMessage(group, "Sunday 9:00 at the bridge"));
            services.loadPinboard(group.ID, 0, 10);
            WaitFor(() => services.PinboardMessages.Count == 1, "pinboard");
            Assert.Equal("Sunday 9:00 at the bridge", services.PinboardMessages[0].Message);
            Assert.Equal(alice.PortalUsername, services.PinboardMessages[0].Author.Username);
            // Alice's announcement for this race is what orders the highscore alice then bob, with
            // race counts 1 and 0.
            Assert.True(services.createGroupRace(new RaceObject { Title = "Hill race", GroupID = group.ID, StartTime = DateTime.UtcNow.AddDays(1), RaceType = RaceType.GroupRace }));
            services.loadGroupRaces(group.ID);
            WaitFor(() => services.GroupRaces.Count == 1, "group races");
            services.addAnnouncement(services.GroupRaces[0]);
            services.loadGroupHighscore(group.ID);
            WaitFor(() => services.GroupHighscore.Count == 2, "highscore");
            Assert.Equal(new[] { alice.PortalUsername, bob.PortalUsername }, services.GroupHighscore.Select(h => h.Member.Username));
            Assert.Equal(new[] { 1, 0 }, services.GroupHighscore.Select(h => h.RaceCount));

            // GroupList: bob leaves; the creator cannot
            LogIn(bob);
            WaitFor(() => services.isGroupJoined(group.ID), "bob's groups");
            services.leaveGroup(group);
            WaitFor(() => !services.isGroupJoined(group.ID), "bob left");
            LogIn(alice);
            WaitFor(() => services.isGroupJoined(group.ID), "alice's groups");
            // The creator's leave request has no effect: the group still lists her as its one
            // member.
            services.leaveGroup(group);
            services.updateAllGroups();
            WaitFor(() => services.AllGroups.Any(g => g.ID == group.ID && g.CurrentUserIsGroupMember && g.MemberCount == 1), "alice still in the group");
        }

        [Fact]
        public void Teams_CreateJoinAgreePinboardHighscoreLeaveAndDelete()
        {
            User alice = Register("alice");
            User bob = Register("bob");
            LogIn(alice);
            string name = "Red Rockets " + alice.PortalUsername;
            Assert.True(services.createTeam(new TeamObject { Name = name, ShortName = "RR", RequireAgreement = true }));
            WaitFor(() => services.UserTeam != null && services.UserTeam.Name == name, "alice's team");
            // A second createTeam fails while alice already owns a team.
            Assert.False(services.createTeam(new TeamObject { Name = "second " + name, ShortName = "R2" }));

            // SearchTeam: bob joins
            LogIn(bob);
            services.updateAllTeams();
            WaitFor(() => services.AllTeams.Any(t => t.Name == name), "all teams");
            TeamObject found = services.AllTeams.Single(t => t.Name == name);
            services.joinTeam(found);
            WaitFor(() => services.isTeamJoined(found.ID), "bob's team");
            // As with groups, a member still pending may not post on the pinboard.
            Assert.False(services.addTeamPinboardMessage(found, "hello"));

            // TeamControl: alice agrees, edits, writes on the pinboard
            LogIn(alice);
            WaitFor(() => services.UserTeam != null && services.UserTeam.Members.Length == 2, "alice's team with bob");
            TeamMember pending = services.UserTeam.Members.Single(m => !m.MembershipAgreed);
            services.agreeTeamMembership(pending.ID, true);
            WaitFor(() => services.UserTeam.Members.All(m => m.MembershipAgreed), "bob agreed");
            TeamObject team = services.UserTeam;
            // the edit dialog works on a copy
            Assert.True(services.updateTeam(new TeamObject { ID = team.ID, Name = team.Name, ShortName = "RRK", Description = "fast", RequireAgreement = team.RequireAgreement, Owner = team.Owner }));
            WaitFor(() => services.UserTeam.ShortName == "RRK" && services.UserTeam.Description == "fast", "edited");
            Assert.True(services.addTeamPinboardMessage(team, "Training on Tuesday"));
            services.loadTeamPinboard(team.ID, 0, 10);
            WaitFor(() => services.TeamPinboardMessages.Count == 1, "team pinboard");
            Assert.Equal(alice.PortalUsername, services.TeamPinboardMessages[0].Author.Username);
            services.loadTeamHighscore(team.ID);
            WaitFor(() => services.TeamHighscore.Count == 2, "team highscore");

            // bob leaves, then alice deletes the team
            LogIn(bob);
            WaitFor(() => services.isTeamJoined(team.ID), "bob's team");
            services.leaveTeam(team);
            // Leaving clears UserTeam at once, without waiting for the portal.
            Assert.Null(services.UserTeam);
            LogIn(alice);
            WaitFor(() => services.isTeamJoined(team.ID), "alice's team");
            services.deleteTeam(team);
            Assert.Null(services.UserTeam);
            services.updateAllTeams();
            WaitFor(() => !services.AllTeams.Any(t => t.ID == team.ID), "team deleted");
        }

        [Fact]
        public void Races_AnnounceNextRacesMembersDelete_AndBotsOfTheCourse()
        {
            User alice = Register("alice");
            User bob = Register("bob");
            LogIn(alice);
            string title = "Racers " + alice.PortalUsername;
            Assert.True(services.createGroup(new GroupObject { Title = title }));
            WaitFor(() => services.UserGroups.Any(g => g.Title == title), "alice's groups");
            GroupObject group = services.UserGroups.Single(g => g.Title == title);
            // Only the race with TrackID 4711 lies in the future; the ride sent below also uses
            // course 4711, for the bot search later.
            Assert.True(services.createGroupRace(new RaceObject { Title = "Tomorrow", GroupID = group.ID, StartTime = DateTime.UtcNow.AddDays(1), TrackID = 4711, RaceType = RaceType.GroupRace }));
            Assert.True(services.createGroupRace(new RaceObject { Title = "Yesterday", GroupID = group.ID, StartTime = DateTime.UtcNow.AddDays(-1), RaceType = RaceType.GroupRace }));
            // a ride on the race's course, sent to bob, can ride along as a bot
            Assert.True(services.sendUserTraining(bob.PortalUsername, "my ride", "try to beat it", 4711, new byte[] { 1, 2, 3 }));

            // GroupRaces and the race view: bob joins the group and announces for the race to come
            LogIn(bob);
            services.joinGroup(group);
            WaitFor(() => services.isGroupJoined(group.ID), "bob's groups");
            services.loadGroupRaces(group.ID);
            WaitFor(() => services.GroupRaces.Count == 2, "group races");
            RaceObject race = services.GroupRaces.Single(r => r.Title == "Tomorrow");
            Assert.False(race.IsAnnounced);
            // addAnnouncement marks the race object immediately; the announcement lists follow
            // asynchronously.
            services.addAnnouncement(race);
            Assert.True(race.IsAnnounced);
            // NextRaces holds only the race still to come, not yesterday's.
            WaitFor(() => services.RaceAnnouncements.Count == 1 && services.NextRaces.Count == 1 && services.NextRaces[0].IsAnnounced, "announced");
            Assert.Equal(bob.PortalUsername, services.RaceAnnouncements[0].Username);
            services.loadRaceMembers(race.ID);
            WaitFor(() => services.RaceMembers.Count == 1, "race members");
            Assert.Equal(bob.PortalUsername, services.RaceMembers[0].Person.Username);
            // A racer without a team shows TeamID -1.
            Assert.Equal(-1, services.RaceMembers[0].Person.TeamID);
            services.removeAnnouncement(race);
            WaitFor(() => services.RaceAnnouncements.Count == 0 && !services.NextRaces[0].IsAnnounced, "announcement removed");

            // RaceView's "call bot": the rides of the race's course
            services.LoadPossibleBots(4711, 1, 20, -1, -1);
            // The ride alice sent on course 4711 is the one possible bot; course 4712 has none.
            WaitFor(() => !services.PossibleBotsLoading && services.PossibleBots.Count == 1, "bots of the course");
            services.LoadPossibleBots(4712, 1, 20, -1, -1);
            WaitFor(() => !services.PossibleBotsLoading && services.PossibleBots.Count == 0, "no bots of another course");

            // only its author deletes a race
            services.deleteRace(race);
            LogIn(alice);
            // Bob's delete had no effect: alice still sees the race, her own delete removes it,
            // and only yesterday's race remains.
            WaitFor(() => services.NextRaces.Count == 1, "alice's next races");
            services.deleteRace(race);
            WaitFor(() => services.NextRaces.Count == 0 && services.GroupRaces.Count == 1, "race deleted");
            Assert.Equal("Yesterday", services.GroupRaces[0].Title);
        }

        [Fact]
        public void TrainingSentToAnotherUser_IsListedAndDownloadedThere()
        {
            User alice = Register("alice");
            User bob = Register("bob");
            LogIn(alice);
            // The training is sent as zipped course-export bytes, and bob must receive exactly
            // these bytes.
            byte[] data = CourseLoader.zip(System.Text.Encoding.UTF8.GetBytes("<KWTDBExport><Users/></KWTDBExport>"));
            Assert.True(services.sendUserTraining(bob.PortalUsername, "Tuesday", "my ride", 77, data));
            // Sending to a username that does not exist fails.
            Assert.False(services.sendUserTraining("nobody-" + bob.PortalUsername, "Tuesday", "my ride", 77, data));

            LogIn(bob);
            WaitFor(() => services.UserTrainings.Count == 1, "bob's trainings");
            EvvoVan.UserTraining.UserTrainingObject got = services.UserTrainings[0];
            Assert.Equal(77UL, got.CourseID);
            Assert.False(got.Downloaded);
            // Loading returns the data even though the list entry is marked not downloaded; the
            // subject then also appears as a message from alice in bob's inbox.
            Assert.Equal(data, services.loadUserTrainingSync(got.ID));
            services.updateInbox();
            WaitFor(() => services.Inbox.Any(m => m.Subject == "Tuesday" && m.Username == alice.PortalUsername), "message with the training");

            // alice cannot fetch bob's training
            LogIn(alice);
            // Only the recipient can load a training; for alice the call returns null.
            Assert.Null(services.loadUserTrainingSync(got.ID));
        }

        [Fact]
        public void RLV_ListedFromTheVideoFolder_AndDownloaded()
        {
            string videos = Path.Combine(dir, "videos");
            Directory.CreateDirectory(videos);
            string guid = Guid.NewGuid().ToString();
            // A 300000-byte file named by a GUID in the store's video folder becomes the single
            // entry of carl's list.
            byte[] video = new byte[300000];
            new Random(3).NextBytes(video);
            File.WriteAllBytes(Path.Combine(videos, guid + ".avi"), video);
            // The store is shared through the class fixture, so the folder setting is reset in
            // finally for the other tests.
            fx.Portal.Store.RLVFolder = videos;
            try
            {
                LogIn(Register("carl"));
                WaitFor(() => !services.RLVListLoading && services.RLVList.Count == 1, "video list");
                EvvoVan.RLV.RLVItem item = services.RLVList[0];
                // the course of the video is found by its GUID (lower case)
                Assert.Equal(guid.ToLower(), item.GUID);
                Assert.Equal((ulong)video.Length, item.FileSize);

                // Controller.DownloadRLV: the portal agrees, then the download manager fetches the file
                Assert.False(services.DownloadRLV(item.ID + 1));
                Assert.True(services.DownloadRLV(item.ID));
                string target = Path.Combine(dir, "Video", "ride.avi");
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // The download manager fetches item.VideoFile into the target path, given the
                // expected size.
                DownloadManager.Instance.AddTask(item.GUID, item.VideoFile, target, (long)item.FileSize);
                // the task removes the info file before it closes the file: wait for its last bytes too
                WaitFor(() => File.Exists(target) && !File.Exists(target + ".info") && new FileInfo(target).Length == video.Length, "download finished");
                Assert.Equal(video, File.ReadAllBytes(target));
            }
            finally
            {
                fx.Portal.Store.RLVFolder = null;
            }
        }
    }
}
