// Stand-in for the online race server that GARVATRO.OnlineClient talks to over TCP.
// A plain server on 127.0.0.1: it reads the client's BinMsgIO messages (MessageTypes of GARVATRO.OnlineClient), keeps
// the logged-in users (and the studio users logged in on a connection) and their races, answers the
// lists, and relays joins, leaves, kicks, race updates, bots, countdowns, chat and race data to the
// other clients in the same formats that GARVATRO.OnlineClient's MessageDispatcher reads. Logins are checked against the
// accounts of AddAccount and those FindAccount finds (the portal stand-in's users).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PELLERIX.BinaryPCL;

namespace Stubs.RaceServer
{
    public class RaceServer : IDisposable
    {
        public const int ProtocolVersion = 2100;

        private class Account
        {
            public long ID;
            public string Username, Password;
        }

        private class Connection
        {
            public TcpClient Tcp;
            public NetworkStream Stream;
            public bool Versioned;
            public Account User;
            public GameRace Race;
            public bool Ready;
            public long Birth;
            public double Height, Weight;
            public bool Gender;
            public List<Account> Studio = new List<Account>();
        }

        private class Member
        {
            public Account User;
            public Connection Conn;     // null while the user is away from a started race, and for a bot
            public bool Finished;
            public bool Bot;
        }

        private class GameRace
        {
            public int ID;
            public long DBID;
            public Account Creator;
            public string Title, Description, Password;
            public int RaceType, DeviceType, MaxUsers, Reality, GearSet, Automatic, TargetPulse;
            public ulong CourseID;
            public long GroupID;
            public bool FixTargetPulse, DisableWindShadow, Started;
            public float StartDistance, TargetDistance, HeadwindDirection, HeadwindSpeed;
            public int RouteStartPointID, RouteEndPointID;
            public DateTime StartTime;
            public List<Member> Members = new List<Member>();
        }

        /// <summary>The port the program connects to (ServiceModel.GARVATROServerPort).</summary>
        public const int DefaultPort = 9009;
        private const long FirstBotID = 1000000;

        private readonly object sync = new object();
        private readonly TcpListener listener;
        private readonly List<Connection> connections = new List<Connection>();
        private readonly List<Account> accounts = new List<Account>();
        private readonly List<GameRace> races = new List<GameRace>();
        private int nextRaceID = 1;
        private long nextBotID = FirstBotID;
        private bool stopped;

        public RaceServer() : this(DefaultPort)
        {
        }

        /// <summary>Listens on the port given, or on a free one (0).</summary>
        public RaceServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get; private set; }

        /// <summary>
        /// Finds an account that AddAccount did not add: user name to ID, name and password, or null
        /// (e.g. PortalStore.FindAccount).
        /// </summary>
        public Func<string, Tuple<long, string, string>> FindAccount { get; set; }

        public string Host { get { return "127.0.0.1"; } }

        public void AddAccount(string username, string password)
        {
            lock (sync)
                accounts.Add(new Account { ID = 1000 + accounts.Count, Username = username, Password = password });
        }

        public void Start()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "RaceServer" }.Start();
        }

        /// <summary>Stops listening and closes every client connection.</summary>
        public void Dispose()
        {
            List<Connection> all;
            lock (sync)
            {
                stopped = true;
                all = connections.ToList();
            }
            listener.Stop();
            foreach (Connection c in all)
                c.Tcp.Close();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Connection c = new Connection { Tcp = tcp, Stream = tcp.GetStream() };
                lock (sync)
                {
                    if (stopped)
                    {
                        tcp.Close();
                        return;
                    }
                    connections.Add(c);
                }
                new Thread(() => ReadLoop(c)) { IsBackground = true }.Start();
            }
        }

        /// <summary>Splits the stream into messages: 8 byte magic, then type, length (of type+length+data) and data.</summary>
        private void ReadLoop(Connection c)
        {
            byte[] pending = new byte[0];
            byte[] buf = new byte[4096];
            try
            {
                while (true)
                {
                    int n = c.Stream.Read(buf, 0, buf.Length);
                    if (n <= 0)
                        break;
                    pending = pending.Concat(buf.Take(n)).ToArray();
                    while (pending.Length >= 12)
                    {
                        int len = BitConverter.ToInt16(pending, 10);
                        if (len < 4)
                            throw new IOException("bad message length");
                        if (pending.Length < 8 + len)
                            break;
                        byte[] body = pending.Skip(8).Take(len).ToArray();
                        pending = pending.Skip(8 + len).ToArray();
                        BinMsgIO msg = new BinMsgIO();
                        msg.setBuffer(body, len);
                        msg.reset();
                        lock (sync)
                            Handle(c, msg);
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (sync)
                Drop(c);
        }

        private static BinMsgIO New(short type)
        {
            BinMsgIO m = new BinMsgIO();
            m.initWriter();
            m.writeMessageType(type);
            return m;
        }

        /// <summary>The message with magic and length, as sent; BinMsgIO.getBuffer may be called only once per message.</summary>
        private static byte[] Frame(BinMsgIO m)
        {
            byte[] buf;
            int len = m.getBuffer(out buf, true);
            return buf.Take(len).ToArray();
        }

        private static void Send(Connection c, BinMsgIO m)
        {
            Send(c, Frame(m));
        }

        private static void Send(Connection c, byte[] frame)
        {
            if (c == null)
                return;
            try
            {
                c.Stream.Write(frame, 0, frame.Length);
            }
            catch (Exception)
            {
            }
        }

        private static void SendAll(IEnumerable<Connection> to, BinMsgIO m)
        {
            byte[] frame = Frame(m);
            foreach (Connection c in to.ToList())
                Send(c, frame);
        }

        private static void Error(Connection c, short code, string detail)
        {
            BinMsgIO m = New(code);
            m.writeStringValue(detail);
            Send(c, m);
        }

        private IEnumerable<Connection> LoggedIn()
        {
            return connections.Where(x => x.User != null);
        }

        private static void ToMembers(GameRace r, BinMsgIO m, Connection except = null)
        {
            SendAll(r.Members.Where(mb => mb.Conn != null && mb.Conn != except).Select(mb => mb.Conn).Distinct(), m);
        }

        private static string PasswordHash(string user, string password)
        {
            byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.Unicode.GetBytes(password + "_" + password + "-" + user.ToLower()));
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }

        private void Handle(Connection c, BinMsgIO msg)
        {
            short type = msg.getMessageType();
            if (type == 39)
            {
                int protocol = msg.getIntValue();
                if (protocol != ProtocolVersion)
                {
                    Error(c, -11, "protocol " + protocol + " expected " + ProtocolVersion);
                    return;
                }
                c.Versioned = true;
                Send(c, New(40));
                return;
            }
            if (!c.Versioned)
            {
                Error(c, -12, "send the version first");
                return;
            }
            if (type == 1)
            {
                Login(c, msg.getStringValue(), msg.getStringValue());
                return;
            }
            if (c.User == null)
            {
                Error(c, -4, "not logged in");
                return;
            }
            switch (type)
            {
                case 3:     // group list: this server knows no groups
                    Send(c, New(4));
                    Send(c, New(47));
                    break;
                case 31:
                    Send(c, New(32));
                    foreach (GameRace r in races)
                        Send(c, RaceLine(33, r));
                    Send(c, New(34));
                    break;
                case 44:
                    UserList(c, LoggedIn().Select(x => new Member { User = x.User, Conn = x }));
                    break;
                case 35:
                    if (c.Race == null)
                        Error(c, -8, "not in a race");
                    else
                        UserList(c, c.Race.Members.Where(m => m.Conn != null || m.Bot));
                    break;
                case 58:
                    c.Birth = msg.getInt64Value();
                    c.Gender = msg.getBoolValue();
                    c.Height = msg.getDoubleValue();
                    c.Weight = msg.getDoubleValue();
                    break;
                case 5:
                    CreateRace(c, msg);
                    break;
                case 7:
                    Join(c, msg.getIntValue(), msg.getStringValue());
                    break;
                case 9:
                    if (c.Race == null)
                        Error(c, -8, "not in a race");
                    else
                        Leave(c);
                    break;
                case 15:
                {
                    BinMsgIO m = New(16);
                    m.writeInt64Value(c.User.ID);
                    m.writeStringValue(msg.getStringValue());
                    if (c.Race != null)
                        ToMembers(c.Race, m);
                    else
                        SendAll(LoggedIn().Where(x => x.Race == null), m);
                    break;
                }
                case 49:
                    if (c.Race == null)
                    {
                        Error(c, -8, "not in a race");
                        break;
                    }
                    c.Ready = true;
                    {
                        BinMsgIO m = New(49);
                        m.writeInt64Value(c.User.ID);
                        m.writeBoolValue(true);
                        Send(c, m);
                    }
                    if (c.Race.Members.All(m => m.Conn == null || m.Conn.Ready))
                    {
                        Member creator = c.Race.Members.FirstOrDefault(m => m.User == c.Race.Creator);
                        BinMsgIO m = New(48);
                        m.writeBoolValue(true);
                        if (creator != null)
                            Send(creator.Conn, m);
                    }
                    break;
                case 19:
                    if (c.Race == null)
                        Error(c, -8, "not in a race");
                    else if (c.Race.Creator != c.User)
                        Error(c, -9, "only the creator starts the race");
                    else
                    {
                        c.Race.Started = true;
                        c.Race.StartTime = DateTime.UtcNow;
                        c.Race.DBID = 50000 + c.Race.ID;
                        BinMsgIO m = New(20);
                        m.writeInt64Value(c.Race.DBID);
                        m.writeBoolValue(c.Race.StartDistance > 0);
                        ToMembers(c.Race, m);
                    }
                    break;
                case 65:
                case 66:
                case 67:
                case 68:
                    RaceData(c, msg, type);
                    break;
                case 11:
                    UpdateRace(c, msg);
                    break;
                case 13:
                    Kick(c, msg.getInt64Value());
                    break;
                case 60:
                    CallBot(c, msg.getIntValue(), msg.getStringValue(), msg.getInt64Value());
                    break;
                case 61:
                    StudioLogin(c, msg.getStringValue(), msg.getStringValue());
                    break;
                case 69:
                    CountDown(c);
                    break;
                case 70:
                    ChatV2(c, (sbyte)msg.getByteValue(), msg.getInt64Value(), msg.getStringValue());
                    break;
                case 23:
                    Finished(c, msg.getInt64Value());
                    break;
                case 50:
                case 57:
                case 59:
                    break;
                default:
                    Error(c, -3, "message type " + type + " not served");
                    break;
            }
        }

        /// <summary>The account of a login, or null when the user is unknown or the password hash is wrong.</summary>
        private Account Check(string user, string hash)
        {
            Account acc;
            Tuple<long, string, string> found = FindAccount != null ? FindAccount(user) : null;
            if (found != null)
            {
                // kept, so that every login of the user is the same account
                acc = accounts.FirstOrDefault(a => a.ID == found.Item1);
                if (acc == null)
                    accounts.Add(acc = new Account { ID = found.Item1 });
                acc.Username = found.Item2;
                acc.Password = found.Item3;
            }
            else
                acc = accounts.FirstOrDefault(a => string.Equals(a.Username, user, StringComparison.OrdinalIgnoreCase));
            if (acc == null || !string.Equals(PasswordHash(acc.Username, acc.Password), hash, StringComparison.OrdinalIgnoreCase))
                return null;
            return acc;
        }

        private bool InUse(Connection c, Account acc)
        {
            return connections.Any(x => x != c && (x.User == acc || x.Studio.Contains(acc)));
        }

        private void Login(Connection c, string user, string hash)
        {
            Account acc = Check(user, hash);
            if (acc == null)
            {
                Error(c, -2, "login failed");
                return;
            }
            if (InUse(c, acc))
            {
                Error(c, -13, "name in use");
                return;
            }
            c.User = acc;
            BinMsgIO m = New(2);
            m.writeInt64Value(acc.ID);
            m.writeStringValue(acc.Username);
            m.writeInt64Value(-1);
            m.writeStringValue("");
            m.writeStringValue("");
            Send(c, m);
            BinMsgIO nu = New(45);
            nu.writeInt64Value(acc.ID);
            nu.writeStringValue(acc.Username);
            nu.writeInt64Value(c.Birth);
            nu.writeDoubleValue(c.Height);
            nu.writeDoubleValue(c.Weight);
            nu.writeBoolValue(c.Gender);
            nu.writeInt64Value(0);
            nu.writeInt64Value(-1);
            nu.writeStringValue("");
            nu.writeStringValue("");
            SendAll(LoggedIn().Where(x => x != c), nu);
        }

        private static void UserList(Connection c, IEnumerable<Member> users)
        {
            Send(c, New(36));
            foreach (Member mb in users.ToList())
            {
                Connection u = mb.Conn ?? new Connection { Ready = true };      // a bot is always ready
                BinMsgIO m = New(37);
                m.writeInt64Value(mb.User.ID);
                m.writeStringValue(mb.User.Username);
                m.writeBoolValue(u.Ready);
                m.writeInt64Value(u.Birth);
                m.writeDoubleValue(u.Height);
                m.writeDoubleValue(u.Weight);
                m.writeBoolValue(u.Gender);
                m.writeInt64Value(0);
                m.writeInt64Value(-1);
                m.writeStringValue("");
                m.writeStringValue("");
                Send(c, m);
            }
            Send(c, New(38));
        }

        private static BinMsgIO RaceLine(short type, GameRace r)
        {
            BinMsgIO m = New(type);
            m.writeIntValue(r.ID);
            m.writeInt64Value(r.DBID);
            m.writeStringValue(r.Creator.Username);
            m.writeStringValue(r.Title);
            m.writeIntValue(r.RaceType);
            m.writeInt64Value(r.GroupID);
            m.writeIntValue(r.DeviceType);
            m.writeUInt64Value(r.CourseID);
            m.writeIntValue(r.MaxUsers);
            m.writeStringValue(r.Description);
            m.writeBoolValue(r.Password != "");
            m.writeIntValue(r.Reality);
            m.writeIntValue(r.Members.Count);
            m.writeBoolValue(r.Started);
            m.writeIntValue(0);
            m.writeIntValue(r.GearSet);
            m.writeIntValue(r.Automatic);
            m.writeIntValue(r.TargetPulse);
            m.writeInt64Value(0);
            m.writeBinMsgIOValue(Course(r));
            m.writeInt64Value(r.DBID);
            m.writeBoolValue(r.FixTargetPulse);
            m.writeFloatValue(r.StartDistance);
            m.writeFloatValue(r.TargetDistance);
            m.writeInt64Value(r.StartTime.Ticks);
            m.writeIntValue(r.RouteStartPointID);
            m.writeIntValue(r.RouteEndPointID);
            m.writeFloatValue(r.HeadwindDirection);
            m.writeFloatValue(r.HeadwindSpeed);
            m.writeBoolValue(r.DisableWindShadow);
            return m;
        }

        private static BinMsgIO Course(GameRace r)
        {
            BinMsgIO course = new BinMsgIO();
            course.initWriter();
            course.writeMessageType(52);
            course.writeInt64Value((long)r.CourseID);
            course.writeInt64Value(r.Creator.ID);
            course.writeStringValue("");
            course.writeIntValue(0);
            course.writeDoubleValue(0);
            course.writeStringValue("");
            course.writeStringValue("");
            course.writeDoubleValue(0);
            course.writeDoubleValue(0);
            course.writeStringValue("");
            course.writeDoubleValue(0);
            course.writeDoubleValue(0);
            course.writeDoubleValue(0);
            return course;
        }

        private void CreateRace(Connection c, BinMsgIO msg)
        {
            if (c.Race != null)
            {
                Error(c, -17, "already in a race");
                return;
            }
            GameRace r = new GameRace { Creator = c.User, DBID = -1, StartTime = DateTime.UtcNow };
            r.Title = msg.getStringValue();
            r.RaceType = msg.getIntValue();
            r.DeviceType = msg.getIntValue();
            r.CourseID = msg.getUInt64Value();
            r.MaxUsers = msg.getIntValue();
            r.Description = msg.getStringValue();
            r.Password = msg.getStringValue();
            r.Reality = msg.getIntValue();
            r.GearSet = msg.getIntValue();
            r.Automatic = msg.getIntValue();
            r.TargetPulse = msg.getIntValue();
            r.GroupID = msg.getInt64Value();
            r.FixTargetPulse = msg.getBoolValue();
            r.StartDistance = msg.getFloatValue();
            r.TargetDistance = msg.getFloatValue();
            r.RouteStartPointID = msg.getIntValue();
            r.RouteEndPointID = msg.getIntValue();
            r.HeadwindDirection = msg.getFloatValue();
            r.HeadwindSpeed = msg.getFloatValue();
            r.DisableWindShadow = msg.getBoolValue();
            if (r.Title == "" || r.MaxUsers < 1)
            {
                Error(c, -6, "cannot create race");
                return;
            }
            if (races.Any(x => x.Title == r.Title))
            {
                Error(c, -16, "race name in use");
                return;
            }
            r.ID = nextRaceID++;
            races.Add(r);
            BinMsgIO created = New(6);
            created.writeIntValue(r.ID);
            Send(c, created);
            SendAll(LoggedIn().Where(x => x != c), RaceLine(41, r));
            Join(c, r.ID, r.Password);
        }

        private void Join(Connection c, int raceID, string password)
        {
            GameRace r = races.FirstOrDefault(x => x.ID == raceID);
            if (r == null)
            {
                Error(c, -7, "race not found");
                return;
            }
            if (c.Race != null)
            {
                Error(c, -17, "already in a race");
                return;
            }
            if (r.Password != "" && r.Password != password)
            {
                Error(c, -15, "wrong password");
                return;
            }
            Member m = r.Members.FirstOrDefault(x => x.User == c.User);
            bool rejoin = m != null;
            if (!rejoin)
            {
                if (r.Started)
                {
                    Error(c, -17, "race already started");
                    return;
                }
                if (r.Members.Count >= r.MaxUsers)
                {
                    Error(c, -18, "race full");
                    return;
                }
                m = new Member { User = c.User };
                r.Members.Add(m);
            }
            // the studio users of the connection ride along
            foreach (Account s in c.Studio.Where(s => !r.Members.Any(x => x.User == s)))
                r.Members.Add(new Member { User = s });
            foreach (Member x in r.Members.Where(x => x.User == c.User || c.Studio.Contains(x.User)))
                x.Conn = c;
            c.Race = r;
            c.Ready = false;
            BinMsgIO joined = New(rejoin ? (short)56 : (short)8);
            joined.writeIntValue(r.ID);
            joined.writeInt64Value(c.User.ID);
            joined.writeStringValue(c.User.Username);
            ToMembers(r, joined);
        }

        private void Leave(Connection c)
        {
            GameRace r = c.Race;
            c.Race = null;
            c.Ready = false;
            BinMsgIO left = New(10);
            left.writeInt64Value(c.User.ID);
            left.writeStringValue(c.User.Username);
            ToMembers(r, left);
            foreach (Member m in r.Members.Where(x => x.Conn == c).ToList())
            {
                if (r.Started)
                    m.Conn = null;          // keeps the place in the results and for a rejoin
                else
                    r.Members.Remove(m);
            }
            DeleteIfEmpty(r);
        }

        private void DeleteIfEmpty(GameRace r)
        {
            if (r.Members.All(x => x.Conn == null))
            {
                races.Remove(r);
                BinMsgIO deleted = New(43);
                deleted.writeIntValue(r.ID);
                SendAll(LoggedIn(), deleted);
            }
        }

        private void Drop(Connection c)
        {
            if (!connections.Remove(c))
                return;
            if (c.User != null)
            {
                if (c.Race != null)
                {
                    // a dropped client keeps its place, so it can come back (reconnect)
                    GameRace r = c.Race;
                    foreach (Member m in r.Members.Where(x => x.Conn == c))
                        m.Conn = null;
                    c.Race = null;
                    BinMsgIO left = New(10);
                    left.writeInt64Value(c.User.ID);
                    left.writeStringValue(c.User.Username);
                    ToMembers(r, left);
                    DeleteIfEmpty(r);
                }
                BinMsgIO del = New(42);
                del.writeInt64Value(c.User.ID);
                SendAll(LoggedIn(), del);
            }
            c.Tcp.Close();
        }

        private int RaceTimeMS(GameRace r)
        {
            return r.Started ? (int)(DateTime.UtcNow - r.StartTime).TotalMilliseconds : 0;
        }

        /// <summary>
        /// Race data of the connection's user (65; 67 from a rower) or of one of its studio users (66; 68
        /// from a rower), relayed as 65 (67 from a rower) to the other members.
        /// </summary>
        private void RaceData(Connection c, BinMsgIO msg, short type)
        {
            GameRace r = c.Race;
            if (r == null || !r.Started)
            {
                Error(c, -8, "no running race");
                return;
            }
            bool rower = type == 67 || type == 68;
            long userID = type == 66 || type == 68 ? msg.getInt64Value() : c.User.ID;
            Member me = r.Members.FirstOrDefault(m => m.Conn == c && m.User.ID == userID);
            if (me == null)
            {
                Error(c, -8, "not in the race");
                return;
            }
            bool running = msg.getByteValue() != 0;
            if (!rower)
                msg.getByteValue();             // average
            msg.getIntValue();                  // device time
            float distance = msg.getFloatValue();
            float speed = msg.getFloatValue();
            if (rower)
            {
                msg.getShortValue();            // average power
                msg.getShortValue();            // max power
                msg.getShortValue();            // strokes per minute
                msg.getByteValue();             // brake level
                msg.getShortValue();            // strokes
                msg.getShortValue();            // energy
                msg.getShortValue();            // pulse
            }
            else
            {
                msg.getShortValue();            // power
                msg.getShortValue();            // energy
                msg.getFloatValue();            // grade
                msg.getShortValue();            // rpm
                msg.getShortValue();            // pulse
                msg.getByteValue();             // gear
            }
            msg.getFloatValue();                // pulse percent
            double x = msg.getDoubleValue();
            double y = msg.getDoubleValue();
            bool inShadow = !rower && msg.getByteValue() != 0;
            short rangeType = msg.getShortValue();
            BinMsgIO m2 = New(rower ? (short)67 : (short)65);
            m2.writeInt64Value(userID);
            m2.writeBoolValue(running);
            m2.writeBoolValue(false);
            m2.writeBoolValue(me.Finished);
            m2.writeDoubleValue(distance);
            m2.writeDoubleValue(speed);
            m2.writeDoubleValue(x);
            m2.writeDoubleValue(y);
            m2.writeIntValue(rangeType);
            if (!rower)
                m2.writeBoolValue(inShadow);
            m2.writeIntValue(0);
            m2.writeIntValue(RaceTimeMS(r));
            ToMembers(r, m2, c);
        }

        private void Finished(Connection c, long userID)
        {
            GameRace r = c.Race;
            if (r == null || !r.Started)
            {
                Error(c, -8, "no running race");
                return;
            }
            long id = userID == -1 ? c.User.ID : userID;
            Member m = r.Members.FirstOrDefault(x => x.User.ID == id);
            if (m == null)
            {
                Error(c, -8, "not in the race");
                return;
            }
            m.Finished = true;
            BinMsgIO fin = New(23);
            fin.writeInt64Value(id);
            fin.writeInt64Value(0);
            fin.writeInt64Value(0);
            fin.writeIntValue(RaceTimeMS(r));
            ToMembers(r, fin);
            if (r.Members.All(x => x.Finished || x.Bot))
                ToMembers(r, New(26));
        }

        /// <summary>The connection's race when its user created it; else an error goes back and null.</summary>
        private GameRace OwnRace(Connection c)
        {
            if (c.Race == null)
                Error(c, -8, "not in a race");
            else if (c.Race.Creator != c.User)
                Error(c, -9, "only the creator may do this");
            else
                return c.Race;
            return null;
        }

        /// <summary>The creator changes the race (11): told to everybody as 12 (group and race type stay on the server).</summary>
        private void UpdateRace(Connection c, BinMsgIO msg)
        {
            GameRace r = OwnRace(c);
            if (r == null)
                return;
            string title = msg.getStringValue();
            string description = msg.getStringValue();
            int maxUsers = msg.getIntValue();
            if (r.Started || title == "" || maxUsers < r.Members.Count || races.Any(x => x != r && x.Title == title))
            {
                Error(c, -10, "cannot update race");
                return;
            }
            r.Title = title;
            r.Description = description;
            r.MaxUsers = maxUsers;
            r.CourseID = msg.getUInt64Value();
            r.Reality = msg.getIntValue();
            r.GearSet = msg.getIntValue();
            r.Automatic = msg.getIntValue();
            r.TargetPulse = msg.getIntValue();
            r.FixTargetPulse = msg.getBoolValue();
            r.GroupID = msg.getInt64Value();
            r.RaceType = msg.getIntValue();
            r.HeadwindDirection = msg.getFloatValue();
            r.HeadwindSpeed = msg.getFloatValue();
            r.DisableWindShadow = msg.getBoolValue();
            BinMsgIO m = New(12);
            m.writeIntValue(r.ID);
            m.writeStringValue(r.Title);
            m.writeStringValue(r.Description);
            m.writeIntValue(r.MaxUsers);
            m.writeUInt64Value(r.CourseID);
            m.writeIntValue(r.Reality);
            m.writeIntValue(r.Members.Count);
            m.writeBoolValue(r.Started);
            m.writeIntValue(0);
            m.writeIntValue(r.GearSet);
            m.writeIntValue(r.Automatic);
            m.writeIntValue(r.TargetPulse);
            m.writeInt64Value(0);
            m.writeBinMsgIOValue(Course(r));
            m.writeInt64Value(r.DBID);
            m.writeBoolValue(r.FixTargetPulse);
            m.writeFloatValue(r.StartDistance);
            m.writeFloatValue(r.TargetDistance);
            m.writeInt64Value(r.StartTime.Ticks);
            m.writeFloatValue(r.HeadwindDirection);
            m.writeFloatValue(r.HeadwindSpeed);
            m.writeBoolValue(r.DisableWindShadow);
            SendAll(LoggedIn(), m);
        }

        /// <summary>The creator sends a member out (13), with the other users of the member's connection.</summary>
        private void Kick(Connection c, long userID)
        {
            GameRace r = OwnRace(c);
            if (r == null)
                return;
            Member m = r.Members.FirstOrDefault(x => x.User.ID == userID);
            if (m == null)
            {
                Error(c, -8, "not in the race");
                return;
            }
            if (m.Conn == c)
            {
                Error(c, -14, "no self kick");
                return;
            }
            BinMsgIO kicked = New(14);
            kicked.writeInt64Value(userID);
            kicked.writeStringValue(m.User.Username);
            ToMembers(r, kicked);
            if (m.Conn != null)
            {
                Connection k = m.Conn;
                r.Members.RemoveAll(x => x.Conn == k);
                k.Race = null;
                k.Ready = false;
            }
            else
                r.Members.Remove(m);
        }

        /// <summary>
        /// The creator calls a bot (60) into a race that is no group race and not started: "default" (its
        /// level) or "recorder" (a recorded ride, dataID). It joins as a member that is always ready.
        /// </summary>
        private void CallBot(Connection c, int level, string botType, long dataID)
        {
            GameRace r = OwnRace(c);
            if (r == null)
                return;
            if (r.GroupID > 0)
                Error(c, -24, "no bot in a group race");
            else if (r.Members.Count >= r.MaxUsers)
                Error(c, -25, "no more bots");
            else if (r.Started || (botType != "default" && botType != "recorder"))
                Error(c, -23, "cannot call bot " + botType);
            else
            {
                Account bot = new Account { ID = nextBotID++, Username = botType == "recorder" ? "Recording " + dataID : "Bot level " + level };
                r.Members.Add(new Member { User = bot, Bot = true });
                BinMsgIO joined = New(8);
                joined.writeIntValue(r.ID);
                joined.writeInt64Value(bot.ID);
                joined.writeStringValue(bot.Username);
                ToMembers(r, joined);
            }
        }

        /// <summary>A studio user logs in on the connection (61); it rides in the races the connection joins.</summary>
        private void StudioLogin(Connection c, string user, string hash)
        {
            Account acc = Check(user, hash);
            if (acc == null || InUse(c, acc))
            {
                BinMsgIO error = New(acc == null ? (short)-26 : (short)-27);
                error.writeStringValue(acc == null ? "studio login failed" : "name in use");
                error.writeInt64Value(c.User.ID);
                error.writeStringValue(user);
                Send(c, error);
                return;
            }
            if (!c.Studio.Contains(acc))
                c.Studio.Add(acc);
            BinMsgIO m = New(62);
            m.writeInt64Value(acc.ID);
            m.writeStringValue(acc.Username);
            m.writeInt64Value(-1);
            m.writeStringValue("");
            m.writeStringValue("");
            Send(c, m);
        }

        /// <summary>The creator counts the race down (69): 3, 2, 1, 0 a second apart, without starting it.</summary>
        private void CountDown(Connection c)
        {
            GameRace r = OwnRace(c);
            if (r == null)
                return;
            new Thread(() =>
            {
                for (int n = 3; n >= 0; n--)
                {
                    BinMsgIO m = New(55);
                    m.writeIntValue(n);
                    lock (sync)
                        ToMembers(r, m);
                    if (n > 0)
                        Thread.Sleep(1000);
                }
            }) { IsBackground = true, Name = "RaceServer countdown" }.Start();
        }

        /// <summary>
        /// Chat with a target (70), sent on as 71 (sender, target type, target, text): to the target user
        /// (targetID > 0) and the sender, else like chat (15) to the race or the lobby.
        /// </summary>
        private void ChatV2(Connection c, sbyte targetType, long targetID, string text)
        {
            BinMsgIO m = New(71);
            m.writeInt64Value(c.User.ID);
            m.writeByteValue((byte)targetType);
            m.writeInt64Value(targetID);
            m.writeStringValue(text);
            if (targetID > 0)
                SendAll(LoggedIn().Where(x => x == c || x.User.ID == targetID || x.Studio.Any(s => s.ID == targetID)), m);
            else if (c.Race != null)
                ToMembers(c.Race, m);
            else
                SendAll(LoggedIn().Where(x => x.Race == null), m);
        }
    }
}
