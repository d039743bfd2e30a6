extern alias ELLATOR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using EvvoVan.Group;
using EvvoVan.Race;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using GARVATRO.DataModel;
using Xunit;
using ELLATOR::GARVATRO;
using static GARVATRO.Tests.TestDB;

namespace GARVATRO.Tests
{
    /// <summary>
    /// A fresh users database (DB.Instance) in a folder of its own for each test of the online screens.
    /// </summary>
    public abstract class OnlineDatabaseTests : IDisposable
    {
        protected readonly DataModelFixture fx;
        protected readonly string dir;
        protected readonly DB db;

        protected OnlineDatabaseTests(DataModelFixture fixture)
        {
            fx = fixture;
            dir = Path.Combine(fx.Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Manager.SetNativeImplementation(new DataModelNativeProvider());
            Manager.DataFolder = dir;
            db = DB.Instance;
            Close(db);
            db.DatabaseFilename = Path.Combine(dir, "users.db");
            db.openDB();
        }

        public void Dispose()
        {
            GARVATRODataModel.Instance.CurrentUser = null;
            Close(db);
        }

        protected static void WaitFor(Func<bool> condition, string what)
        {
            for (int i = 0; i < 1000 && !condition(); i++)
                Thread.Sleep(10);
            Assert.True(condition(), what);
        }
    }

    /// <summary>
    /// ELLATOR's online screens: the lists that GARVATRO.DataModel's ServiceModel loads from the portal (the stand-in
    /// on 127.0.0.1, Config.PortalAddress) are handed to OnlineModel. The screens themselves
    /// (GroupList, GroupControl, GroupRaces) are WPF controls and do not run here: the test makes
    /// their hand-over (the chosen group and race become OnlineModel's current ones) without them.
    /// </summary>
    [Collection("DB.Instance")]
    public class OnlineModelTests : OnlineDatabaseTests, IClassFixture<DataModelFixture>
    {
        public OnlineModelTests(DataModelFixture fx) : base(fx)
        {
        }

        [Fact]
        public void GroupListAndRaceList_FromThePortal_ReachOnlineModel()
        {
            GARVATRODataModel dm = GARVATRODataModel.Instance;
            ServiceModel services = dm.Services;
            string name = "rider-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(1, services.registerNewUser(name, "pw-" + name, name, name + "@example.invalid"));

            // the user's portal account logs in when the user becomes the current one
            User u = new User();
            u.create("Ben", db.getRoot());
            u.PortalUsername = name;
            u.PortalPassword = "pw-" + name;
            dm.CurrentUser = u;
            WaitFor(() => services.IsLoggedIn, "portal login");

            // GroupList's "create group": the list of the user's groups is loaded again
            Assert.True(services.createGroup(new GroupObject { Title = "Tuesday riders", Description = "hills" }));
            WaitFor(() => services.UserGroups.Any(g => g.Title == "Tuesday riders"), "group list");

            // OnlineModel's constructor only sets its view fields (WPF controls) to null, which
            // needs PresentationFramework; an object made without it has them null all the same.
            OnlineModel online = (OnlineModel)RuntimeHelpers.GetUninitializedObject(typeof(OnlineModel));
            List<string> changed = new List<string>();
            online.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // GroupList's double click: the group becomes the current one, GroupControl loads its races
            GroupObject group = services.UserGroups.Single(g => g.Title == "Tuesday riders");
            online.CurrentGroupObject = group;
            Assert.Equal(services.UserID, online.CurrentGroupObject.Creator.ID);
            Assert.True(online.CurrentGroupObject.CurrentUserIsGroupMember);

            // GroupRaces' "create race" for the current group, then the group's races are loaded
            DateTime start = DateTime.Now.AddHours(2).ToUniversalTime();
            Assert.True(services.createGroupRace(new RaceObject
            {
                Title = "Evening race",
                Author = new EvvoVan.Race.UserObject { ID = services.UserID },
                GroupID = online.CurrentGroupObject.ID,
                MaxMembers = 99,
                StartTime = start,
                RaceType = RaceType.GroupRace
            }));
            services.loadGroupRaces(online.CurrentGroupObject.ID);
            WaitFor(() => services.GroupRaces.Count == 1, "race list");

            // GroupRaces' "show race": the race becomes the current one
            online.CurrentRaceObject = services.GroupRaces[0];
            Assert.Equal("Evening race", online.CurrentRaceObject.Title);
            Assert.Equal(group.ID, online.CurrentRaceObject.GroupID);
            Assert.Equal(name, online.CurrentRaceObject.Author.Username);
            Assert.Equal(start, online.CurrentRaceObject.StartTime.ToUniversalTime());
            Assert.Equal(new[] { "CurrentGroupObject", "CurrentRaceObject" }, changed);
        }
    }
}
