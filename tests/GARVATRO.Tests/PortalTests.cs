using System;
using System.ComponentModel;
using System.ServiceModel;
using System.Threading.Tasks;
using EvvoVan.Activation;
using EvvoVan.Message;
using EvvoVan.Sync;
using EvvoVan.Track;
using EvvoVan.User;
using Stubs.Portal;
using Xunit;

namespace GARVATRO.Tests
{
    /// <summary>The generated portal clients (016) against the portal stand-in on 127.0.0.1.</summary>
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

        private static async Task<TArgs> Completed<TArgs>(Action<EventHandler<TArgs>> subscribe, Action call) where TArgs : AsyncCompletedEventArgs
        {
            TaskCompletionSource<TArgs> done = new TaskCompletionSource<TArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe((s, e) => done.TrySetResult(e));
            call();
            Task first = await Task.WhenAny(done.Task, Task.Delay(TimeSpan.FromSeconds(15)));
            Assert.True(first == done.Task, "no Completed event");
            return done.Task.Result;
        }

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
            Assert.Null(e.Error);
            Assert.True(e.Result.ResultCode < 0);
            Assert.Equal(DateTime.MinValue, e.Result.Expiration);
        }

        [Fact]
        public async Task Completed_ReportsError_WhenPortalIsUnreachable()
        {
            string address = server.BaseAddress;
            server.Dispose();
            SyncPortalSoapClient sync = new SyncPortalSoapClient(new BasicHttpBinding(), new EndpointAddress(address + "SyncPortal.asmx"));
            var e = await Completed<GetUsersCompletedEventArgs>(h => sync.GetUsersCompleted += h, () => sync.GetUsersAsync(new GetUsersRequest()));
            Assert.NotNull(e.Error);
            Assert.Throws<System.Reflection.TargetInvocationException>(() => e.Result);
        }
    }
}
