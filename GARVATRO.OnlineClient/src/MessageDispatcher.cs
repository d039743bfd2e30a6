/*
 * Decodes server messages on a background task and turns each one into state changes on the parent
 * Client plus ClientEventArgs posted to its main, race or running-race channel. Producers call
 * addMessage from any thread, and execute polls the concurrent queue, rewinds each BinMsgIO,
 * switches on its short type and reads fields in the exact order they were written. Group, race
 * and user lists arrive as start, item and end message sequences: the start takes a writer lock or
 * clears a staging list, items add entries, and the end publishes the list and, for groups and
 * races, requests the next list. A periodic check releases list locks whose end message is more
 * than ten seconds late. setParent must run before messages are queued, since the handlers read
 * and write parent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using PELLERIX.BinaryPCL;

namespace GARVATRO.OnlineClient
{
    public class MessageDispatcher : IDisposable
    {
        /// <summary>
        /// Client whose state the handlers change and whose post methods deliver events; null until
        /// setParent is called.
        /// </summary>
        private Client parent;
        /// <summary>
        /// Set by the task when its loop exits and polled by closeDispatcher on another thread,
        /// hence volatile.
        /// </summary>
        private volatile bool terminated;
        /// <summary>
        /// Requested by closeDispatcher; the loop checks it once per iteration, so a message
        /// already being handled is finished first.
        /// </summary>
        private volatile bool terminate;
        private Task thread;
        /// <summary>
        /// Local DateTime.Now ticks taken when a list's start message was handled, or -1 while no
        /// transfer is open; the timeout check measures against these.
        /// </summary>
        private long updateRaceListStart;
        private long updateGroupListStart;
        private long updateUserListStart;

        /// <summary>
        /// Lets network threads enqueue while the dispatcher task dequeues, preserving arrival
        /// order.
        /// </summary>
        private ConcurrentQueue<ClientMessage> msgQueue;
        /// <summary>
        /// Staging list for a user-list transfer: filled by type 37, published and cleared by type
        /// 38. Only the dispatcher task touches it.
        /// </summary>
        private List<RaceUser> tmpUserList;

        public MessageDispatcher()
        {
            // Runs before the task is started below, so it has completed before any message is
            // decoded.
            MessageTypes.initErrorMapping();

            terminate = false;
            // Starts true so that a closeDispatcher call made before execute begins returns at
            // once; execute then finds terminate already set and leaves its loop immediately.
            terminated = true;

            updateUserListStart = -1;
            updateRaceListStart = -1;
            updateGroupListStart = -1;
            tmpUserList = new List<RaceUser>();

            msgQueue = new ConcurrentQueue<ClientMessage>();

            Action action = execute;
            // LongRunning hints that the scheduler should give this endless polling loop its own
            // thread instead of occupying a pool thread.
            thread = Task.Factory.StartNew(action, TaskCreationOptions.LongRunning);
        }

        public void Dispose()
        {
            // Blocks until the dispatcher loop has exited.
            closeDispatcher();
        }

        /// <summary>
        /// Callable from any thread; messages are handled one at a time in the order they were
        /// added.
        /// </summary>
        public void addMessage(ClientMessage msg)
        {
            msgQueue.Enqueue(msg);
        }

        public void setParent(Client parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Runs on the caller's thread, not the dispatcher task. Main and race channels each get
        /// their own args instance, then parent refreshes its connected state.
        /// </summary>
        public void handle_open()
        {
            ClientEventArgs cmArgs = new ClientEventArgs(ClientMessageType.mtOpen);
            parent.postMainMessage(cmArgs);
            cmArgs = new ClientEventArgs(ClientMessageType.mtOpen);
            parent.postRaceMessage(cmArgs);

            parent.updateConnectedState();
        }

        public void handle_close()
        {
            // The connection is closed before any listener receives mtClose.
            parent.tcpClient.close();

            ClientEventArgs cmArgs = new ClientEventArgs(ClientMessageType.mtClose);
            parent.postMainMessage(cmArgs);
            cmArgs = new ClientEventArgs(ClientMessageType.mtClose);
            parent.postRaceMessage(cmArgs);

            parent.updateConnectedState();
        }

        /// <summary>
        /// Polls every 10 ms until execute sets terminated. It must not be called from the
        /// dispatcher task itself, because that thread would then wait for its own loop to end.
        /// </summary>
        public void closeDispatcher()
        {
            terminate = true;
            while (!terminated)
            {
                Client.Platform.Sleep(10);
            }
        }

        /// <summary>
        /// Body of the background task. Each pass either handles one queued message or sleeps 10
        /// ms, then checks list timeouts at most once every five seconds.
        /// </summary>
        protected void execute()
        {
            terminated = false;
            // Uses UTC here, while the list start markers use local time.
            DateTime lastUpdateStartCheck = DateTime.UtcNow;
            while (!terminate)
            {
                ClientMessage cmsg = null;

                if (msgQueue.TryDequeue(out cmsg))
                {
                    try
                    {
                        BinMsgIO msg = cmsg.Message;
                        // Rewinds before reading the type, so the result does not depend on how
                        // far earlier code read this message.
                        msg.reset();
                        short msgType = msg.getMessageType();
                        switch (msgType)
                        {
                            // These error codes change no state; the message is rewound and
                            // forwarded to the main channel as mtError.
                            case -1:
                            case -2:
                            case -3:
                            case -4:
                            case -5:
                            case -7:
                            case -8:
                            case -9:
                            case -10:
                            case -11:
                            case -12:
                            case -13:
                            case -14:
                            case -15:
                            case -17:
                            case -18:
                            case -19:
                            case -20:
                            case -21:
                            case -22:
                                msg.reset();
                                ClientEventArgs errCmArgs = new ClientEventArgs(ClientMessageType.mtError, msg, cmsg.Incoming);
                                parent.postMainMessage(errCmArgs);
                                break;
                            // These errors also drop the pending CreatedRace, so a later type 6
                            // reply finds nothing to register and is ignored.
                            case -16:
                            case -6:
                                msg.reset();
                                parent.CreatedRace = null;
                                ClientEventArgs errCmArgs2 = new ClientEventArgs(ClientMessageType.mtError, msg, cmsg.Incoming);
                                parent.postMainMessage(errCmArgs2);
                                break;

                            // Errors tied to the current race go to the race channel instead of
                            // the main channel.
                            case -23:
                            case -24:
                            case -25:
                                msg.reset();
                                ClientEventArgs errCmArgs3 = new ClientEventArgs(ClientMessageType.mtError, msg, cmsg.Incoming);
                                parent.postRaceMessage(errCmArgs3);
                                break;

                            // The name and id are read only to reach the username. The first
                            // waiting studio login whose name matches, ignoring case under the
                            // current culture, is removed, and the error is then posted as
                            // mtStudioError.
                            case -26:
                            case -27:
                                msg.reset();
                                string name = msg.getStringValue();
                                long StudioSingleLoginID = msg.getInt64Value();
                                string username = msg.getStringValue();

                                foreach (Client.LoginData loginData in parent.WaitingStudioLogins.ToArray())
                                {
                                    if (username.ToLower() == loginData.Username.ToLower())
                                    {
                                        parent.WaitingStudioLogins.Remove(loginData);
                                        break;
                                    }
                                }
                                ClientEventArgs errCmArgs4 = new ClientEventArgs(ClientMessageType.mtStudioError, msg, cmsg.Incoming);
                                parent.postMainMessage(errCmArgs4);
                                break;

                            // Marks the joined race as no longer running before notifying the
                            // running-race channel.
                            case 26:
                                parent.JoinedRace.IsStarted = false;
                                ClientEventArgs cm4Args = new ClientEventArgs(ClientMessageType.mtRaceFinished, msg, cmsg.Incoming);
                                parent.postRunningRaceMessage(cm4Args);
                                break;

                            // Forwarded to the main channel unchanged as mtMessage.
                            case 28:
                            case 30:
                                ClientEventArgs cm5Args = new ClientEventArgs(ClientMessageType.mtMessage, msg, cmsg.Incoming);
                                parent.postMainMessage(cm5Args);
                                break;
                            // A user finished. Nothing is posted if no race is joined or the id is
                            // not a member. Otherwise the member gets a local UTC finish time and
                            // the race time read after two skipped int64 fields. Type 54 leaves
                            // that time unchanged afterwards.
                            case 23:
                                msg.reset();

                                long userFinishedID = msg.getInt64Value();
                                Race raceFin = parent.JoinedRace;
                                if (raceFin == null)
                                    break;
                                RaceUser realuserFin = raceFin.getMemberByID(userFinishedID);
                                if (realuserFin == null)
                                    break;
                                realuserFin.finished = true;
                                realuserFin.FinishTime = DateTime.UtcNow;
                                msg.getInt64Value();
                                msg.getInt64Value();
                                realuserFin.raceTimeMS = msg.getIntValue();
                                ClientEventArgs cmFinArgs = new ClientEventArgs(ClientMessageType.mtUserFinished, msg, cmsg.Incoming);
                                parent.postRunningRaceMessage(cmFinArgs);
                                break;
                            // Types 21, 65 and 67 pass the whole ClientMessage, with its arrival
                            // ticks, to parent after rewinding it; parent does the decoding.
                            case 21:
                                msg.reset();
                                parent.updateRaceUserData(cmsg);
                                break;
                            case 65:
                                msg.reset();
                                parent.updateRaceUserData2(cmsg);
                                break;
                            case 67:
                                msg.reset();
                                parent.updateRaceUserDataRower(cmsg);
                                break;

                            // The args object is built before the fields are read, but it shares
                            // this msg instance. The trailing bool is read only if present, so a
                            // shorter message still parses and WaitForLeaderStart keeps its
                            // previous value.
                            case 20:
                                msg.reset();
                                parent.JoinedRace.IsStarted = true;
                                ClientEventArgs cmStartArgs = new ClientEventArgs(ClientMessageType.mtRaceStarted, msg, cmsg.Incoming);
                                parent.JoinedRace.DBID = msg.getInt64Value();
                                if (!msg.eof())
                                {
                                    parent.JoinedRace.WaitForLeaderStart = msg.getBoolValue();
                                }
                                parent.postRaceMessage(cmStartArgs);
                                break;

                            // Ends the countdown that type 55 started. While reconnecting, this
                            // only clears DoReconnect and posts nothing, so listeners see no
                            // second ready event for a race they were already in.
                            case 49:
                                parent.JoinedRace.ReadyForRace = true;
                                parent.JoinedRace.InCountDown = false;

                                if (parent.isReconnecting())
                                {
                                    parent.DoReconnect = false;
                                }
                                else
                                {
                                    ClientEventArgs cmAargs = new ClientEventArgs(ClientMessageType.mtReadyForRace, msg, cmsg.Incoming);
                                    parent.postRunningRaceMessage(cmAargs);
                                }
                                break;

                            case 40:
                                ClientEventArgs cmVerArgs = new ClientEventArgs(ClientMessageType.mtVersionOk, msg, cmsg.Incoming);
                                parent.postMainMessage(cmVerArgs);
                                break;

                            // Login confirmed: the own login data is filled in wire order and
                            // mtLoggedIn is posted before any follow-up request is sent.
                            case 2:
                                msg.reset();
                                parent.SingleLoginData.ID = msg.getInt64Value();
                                parent.SingleLoginData.Username = msg.getStringValue();
                                parent.SingleLoginData.TeamID = msg.getInt64Value();
                                parent.SingleLoginData.TeamShortName = msg.getStringValue();
                                parent.SingleLoginData.Avatar = msg.getStringValue();

                                ClientEventArgs loginCmArgs = new ClientEventArgs(ClientMessageType.mtLoggedIn, msg, cmsg.Incoming);
                                parent.postMainMessage(loginCmArgs);

                                // On reconnect, studio users are logged in again with their stored
                                // credentials and StudioLoginData is emptied; type 62 re-adds each
                                // confirmed user. With no studio users, the race is rejoined
                                // directly.
                                if (parent.isReconnecting())
                                {
                                    if (parent.StudioLoginData.Count > 0)
                                    {
                                        for (int i = 0; i < parent.StudioLoginData.Count; i++)
                                        {
                                            parent.loginStudioUser(parent.StudioLoginData[i].Username, parent.StudioLoginData[i].Password);
                                        }

                                        parent.clearStudioLoginData();
                                    }
                                    else
                                    {
                                        parent.joinRace(parent.ReconnectToRace, parent.RacePWforReconnect);
                                    }
                                }
                                else
                                {
                                    // Normal login starts a chain of requests: the end of the
                                    // group list (47) calls refreshRaceList, and the end of the
                                    // race list (34) calls refreshUserList.
                                    parent.refreshGroupList();
                                }
                                break;

                            // Studio login confirmed. The team fields follow the username and are
                            // read only when a waiting entry matches; that entry moves from
                            // WaitingStudioLogins to StudioLoginData. mtStudioLoggedIn is posted
                            // even when nothing matched.
                            case 62:
                                msg.reset();
                                long ID = msg.getInt64Value();
                                string theusername = msg.getStringValue();
                                foreach (Client.LoginData loginData in parent.WaitingStudioLogins.ToArray())
                                {
                                    if (theusername.ToLower() == loginData.Username.ToLower())
                                    {
                                        loginData.ID = ID;
                                        loginData.Username = theusername;
                                        loginData.TeamID = msg.getInt64Value();
                                        loginData.TeamShortName = msg.getStringValue();
                                        loginData.Avatar = msg.getStringValue();

                                        parent.StudioLoginData.Add(loginData);
                                        parent.WaitingStudioLogins.Remove(loginData);
                                        break;
                                    }
                                }

                                // Example: with waiting logins A and B, A's reply leaves a count
                                // of 1 and nothing happens. B's reply leaves 0, so the race is
                                // rejoined.
                                if (parent.isReconnecting() && parent.WaitingStudioLogins.Count == 0)
                                {
                                    parent.joinRace(parent.ReconnectToRace, parent.RacePWforReconnect);
                                }

                                ClientEventArgs loginStudioCmArgs = new ClientEventArgs(ClientMessageType.mtStudioLoggedIn, msg, cmsg.Incoming);
                                parent.postMainMessage(loginStudioCmArgs);
                                break;

                            // Race list start: the writer lock is held across all following type
                            // 33 items until type 34, so readers never see a partly rebuilt list.
                            // The start marker arms the ten-second timeout in case 34 never
                            // arrives.
                            case 32:
                                updateRaceListStart = DateTime.Now.Ticks;
                                parent.raceListMutex.AcquireWriterLock(-1);
                                parent.raceListFinished = false;
                                parent.raceList.Clear();
                                break;

                            // Adds without locking because the writer lock taken at type 32 is
                            // still held by this thread.
                            case 33:
                                msg.reset();
                                Race race = readRace(msg);
                                parent.raceList.Add(race);
                                break;

                            // Publishes the list, releases the lock from type 32, disarms the
                            // timeout and requests the user list next.
                            case 34:
                                parent.raceListFinished = true;
                                parent.raceListMutex.ReleaseWriterLock();
                                updateRaceListStart = -1;

                                ClientEventArgs raceListCmArgs = new ClientEventArgs(ClientMessageType.mtRaceList, msg, cmsg.Incoming);
                                parent.postMainMessage(raceListCmArgs);
                                parent.refreshUserList();
                                break;

                            // Join. When the joining id is the own user or a studio user, the race
                            // is looked up in the race list. An unknown id sets JoinedRace to null
                            // and posts nothing. Another user's join refreshes the race's member
                            // list and is posted to the race channel.
                            case 8:
                                msg.reset();
                                int raceID = msg.getIntValue();
                                long userID = msg.getInt64Value();
                                if (userID == parent.SingleLoginData.ID || parent.hasStudioUser(userID))
                                {
                                    parent.JoinedRace = parent.getRaceByID(raceID);
                                    if (parent.JoinedRace == null)
                                        break;
                                    parent.refreshRaceUserList();
                                    ClientEventArgs joinedCmArgs = new ClientEventArgs(ClientMessageType.mtJoined, msg, cmsg.Incoming);
                                    parent.postMainMessage(joinedCmArgs);
                                }
                                else
                                {
                                    parent.refreshRaceUserList();
                                    ClientEventArgs joinedCmArgs2 = new ClientEventArgs(ClientMessageType.mtJoined, msg, cmsg.Incoming);
                                    parent.postRaceMessage(joinedCmArgs2);
                                }
                                break;

                            // Rejoin. The own user's rejoin during a reconnect updates JoinedRace
                            // without posting, because type 38 then continues the reconnect.
                            case 56:
                                msg.reset();
                                int rejoinedRaceID = msg.getIntValue();
                                long rejoinedUserID = msg.getInt64Value();
                                if (rejoinedUserID == parent.SingleLoginData.ID || parent.hasStudioUser(rejoinedUserID))
                                {
                                    parent.JoinedRace = parent.getRaceByID(rejoinedRaceID);
                                    if (parent.JoinedRace == null)
                                        break;
                                    parent.refreshRaceUserList();
                                    if (!parent.isReconnecting())
                                    {
                                        ClientEventArgs rejoinedCmArgs = new ClientEventArgs(ClientMessageType.mtRejoined, msg, cmsg.Incoming);
                                        parent.postMainMessage(rejoinedCmArgs);
                                    }
                                }
                                else
                                {
                                    // Another user's rejoin clears the raceLeaved flag that type
                                    // 10 set, found by scanning members by index.
                                    if (parent.JoinedRace != null)
                                    {
                                        for (int i = 0; i < parent.JoinedRace.MemberCount; i++)
                                        {
                                            RaceUser member = parent.JoinedRace.getMember((uint)i);
                                            if (member != null && member.id == rejoinedUserID)
                                            {
                                                member.raceLeaved = false;
                                                break;
                                            }
                                        }
                                    }

                                    ClientEventArgs rejoinedCmArgs = new ClientEventArgs(ClientMessageType.mtRejoined, msg, cmsg.Incoming);
                                    parent.postRunningRaceMessage(rejoinedCmArgs);
                                }


                                break;

                            // Leave. When the own user or a studio user leaves, JoinedRace is
                            // cleared and the group list requested. The null check below then ends
                            // the case, so such a leave, and any leave received outside a race,
                            // posts nothing.
                            case 10:
                                msg.reset();
                                long lUserID = msg.getInt64Value();
                                if (lUserID == parent.SingleLoginData.ID || parent.hasStudioUser(lUserID))
                                {
                                    parent.JoinedRace = null;
                                    parent.refreshGroupList();
                                }
                                if (parent.JoinedRace == null)
                                    break;
                                // During or after a race the leaver stays in the member list,
                                // marked as left and not running, so results keep them. Before the
                                // start, the member list is requested again instead.
                                if (parent.JoinedRace.IsStarted || parent.JoinedRace.IsFinished)
                                {
                                    RaceUser lUser = parent.JoinedRace.getMemberByID(lUserID);
                                    if (lUser != null)
                                    {
                                        lUser.raceLeaved = true;
                                        lUser.isRunning = false;
                                    }
                                    ClientEventArgs leavedCmArgs = new ClientEventArgs(ClientMessageType.mtLeaved, msg, cmsg.Incoming);
                                    parent.postRunningRaceMessage(leavedCmArgs);
                                }
                                else
                                {
                                    parent.refreshRaceUserList();
                                    ClientEventArgs leavedCmArgs = new ClientEventArgs(ClientMessageType.mtLeaved, msg, cmsg.Incoming);
                                    parent.postRaceMessage(leavedCmArgs);
                                }
                                break;

                            // Kick. mtKicked always goes to the race channel, even after the own
                            // kick has just cleared JoinedRace.
                            case 14:
                                msg.reset();
                                long kUserID = msg.getInt64Value();
                                if (kUserID == parent.SingleLoginData.ID || parent.hasStudioUser(kUserID))
                                {
                                    parent.JoinedRace = null;
                                    parent.refreshGroupList();
                                }
                                else
                                {
                                    parent.refreshRaceUserList();
                                }
                                ClientEventArgs kickedCmArgs = new ClientEventArgs(ClientMessageType.mtKicked, msg, cmsg.Incoming);
                                parent.postRaceMessage(kickedCmArgs);
                                break;

                            // Chat goes to the race channel while in a race and to the main
                            // channel otherwise.
                            case 16:
                                msg.reset();
                                if (parent.JoinedRace != null)
                                {
                                    ClientEventArgs chatCmArgs = new ClientEventArgs(ClientMessageType.mtChat, msg, cmsg.Incoming);
                                    parent.postRaceMessage(chatCmArgs);
                                }
                                else
                                {
                                    ClientEventArgs chatCmArgs = new ClientEventArgs(ClientMessageType.mtChat, msg, cmsg.Incoming);
                                    parent.postMainMessage(chatCmArgs);
                                }
                                break;
                            // This chat variant is dropped entirely when no race is joined.
                            case 71:
                                msg.reset();
                                if (parent.JoinedRace != null)
                                {
                                    ClientEventArgs chatCmArgs2 = new ClientEventArgs(ClientMessageType.mtChatV2, msg, cmsg.Incoming);
                                    parent.postRaceMessage(chatCmArgs2);
                                }
                                break;
                            // The creator's permission to start is stored only while a race is
                            // joined; otherwise the message is dropped.
                            case 48:
                                msg.reset();
                                bool ok = msg.getBoolValue();
                                if (parent.JoinedRace != null)
                                {
                                    parent.JoinedRace.CanStart = ok;
                                    ClientEventArgs cmCanStart = new ClientEventArgs(ClientMessageType.mtCreatorCanStart, msg, cmsg.Incoming);
                                    parent.postRaceMessage(cmCanStart);
                                }
                                break;
                            // Race update for an existing race, applied in wire order; an unknown
                            // id is ignored. One int64 is skipped before the nested course
                            // message.
                            case 12:
                                msg.reset();
                                int raceID2 = msg.getIntValue();
                                Race race2 = parent.getRaceByID(raceID2);
                                if (race2 == null)
                                    break;

                                race2.Title = msg.getStringValue();
                                race2.Description = msg.getStringValue();
                                race2.MaxUsers = msg.getIntValue();
                                race2.CourseID = msg.getUInt64Value();
                                race2.Reality = msg.getIntValue();
                                race2.ServerMemberCount = msg.getIntValue();
                                race2.IsStarted = msg.getBoolValue();
                                race2.RaceProgress = msg.getIntValue();
                                race2.GearSet = (OnlineGearSet)msg.getIntValue();
                                race2.Automatic = (OnlineAutomatic)msg.getIntValue();
                                race2.TargetPulse = msg.getIntValue();
                                msg.getInt64Value();

                                // The course arrives as a nested message with its own read
                                // position; it is rewound, read fully, then disposed.
                                BinMsgIO msgCourse = msg.getBinMsgIOValue();
                                msgCourse.reset();
                                OnlineCourse course = new OnlineCourse();
                                course.setCourseID(msgCourse.getInt64Value());
                                course.setAuthorID(msgCourse.getInt64Value());
                                course.Title = msgCourse.getStringValue();
                                course.setType((GARVATRO.Database.Common.CourseType)msgCourse.getIntValue());
                                course.setLength(msgCourse.getDoubleValue());
                                course.setDescription(msgCourse.getStringValue());
                                course.setCourseFile(msgCourse.getStringValue());
                                // C# evaluates arguments left to right, so the first double read
                                // becomes the first Point2D argument.
                                course.setStart(new WMGeo.Point2D(msgCourse.getDoubleValue(), msgCourse.getDoubleValue()));
                                course.setCountry(msgCourse.getStringValue());
                                course.setHeightDiff(msgCourse.getDoubleValue());
                                course.setMaxGrade(msgCourse.getDoubleValue());
                                course.setMinGrade(msgCourse.getDoubleValue());
                                msgCourse.Dispose();
                                race2.Course = course;
                                race2.DBID = msg.getInt64Value();
                                race2.FixTargetPulse = msg.getBoolValue();
                                race2.StartDistance = msg.getFloatValue();
                                race2.TargetDistance = msg.getFloatValue();
                                // Built from raw ticks, so the resulting DateTime has Unspecified
                                // kind.
                                race2.StartTime = new DateTime(msg.getInt64Value());
                                race2.HeadwindDirection = msg.getFloatValue();
                                race2.HeadwindSpeed = msg.getFloatValue();
                                race2.DisableWindShadow = msg.getBoolValue();


                                // Goes to the race channel while in a race and to the main channel
                                // otherwise.
                                ClientEventArgs raceUpdateEvent = new ClientEventArgs(ClientMessageType.mtRaceUpdate, msg, cmsg.Incoming);
                                if (parent.JoinedRace != null)
                                {
                                    parent.postRaceMessage(raceUpdateEvent);
                                }
                                else
                                {
                                    parent.postMainMessage(raceUpdateEvent);
                                }
                                break;

                            // User list start. In the lobby, the list is marked unfinished and
                            // staging starts empty. Before a joined race starts, staging is
                            // cleared. Once the race is running, staging is seeded with the
                            // current members, so members the server no longer sends stay in the
                            // list published at type 38.
                            case 36:
                                updateUserListStart = DateTime.Now.Ticks;
                                if (parent.JoinedRace != null)
                                {
                                    if (!parent.JoinedRace.IsStarted)
                                    {
                                        tmpUserList.Clear();
                                    }
                                    else
                                    {
                                        tmpUserList.AddRange(parent.JoinedRace.UserList);
                                    }
                                }
                                else
                                {
                                    parent.userListFinished = false;
                                    tmpUserList.Clear();
                                }
                                break;

                            // User item. The two braced blocks read values only to advance past
                            // them.
                            case 37:
                                msg.reset();
                                RaceUser user = new RaceUser();
                                user.id = msg.getInt64Value();
                                user.Username = msg.getStringValue();
                                {
                                    bool unknown = msg.getBoolValue();
                                }
                                user.birth = msg.getInt64Value();
                                user.height = msg.getDoubleValue();
                                user.weight = msg.getDoubleValue();
                                user.gender = msg.getBoolValue();
                                {
                                    long pbpTime = msg.getInt64Value();
                                }
                                user.TeamID = msg.getInt64Value();
                                user.TeamShortName = msg.getStringValue();
                                user.Avatar = msg.getStringValue();
                                // Inside a race, an id already in staging is skipped, so a seeded
                                // member keeps its existing RaceUser with its race state. For
                                // example, a member already marked finished stays finished rather
                                // than being replaced by a fresh entry.
                                if (parent.JoinedRace != null)
                                {
                                    bool found = false;
                                    for (int i = 0; i < tmpUserList.Count; i++)
                                    {
                                        if (tmpUserList[i].id == user.id)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (found)
                                        break;
                                    tmpUserList.Add(user);
                                }
                                else
                                {
                                    tmpUserList.Add(user);
                                }
                                break;

                            // User list end. For a joined race, the member list is replaced and,
                            // during a reconnect, readyForRace is called; type 49 then clears
                            // DoReconnect. In the lobby, the shared list is swapped under its
                            // writer lock. Both paths disarm the timeout and empty staging.
                            case 38:
                                if (parent.JoinedRace != null)
                                {
                                    parent.JoinedRace.UserList.Clear();
                                    parent.JoinedRace.UserList.AddRange(tmpUserList);

                                    parent.waitForRaceUserList = false;
                                    ClientEventArgs userListCmArgs = new ClientEventArgs(ClientMessageType.mtRaceUserList, msg, cmsg.Incoming);
                                    parent.postRaceMessage(userListCmArgs);

                                    if (parent.isReconnecting())
                                    {
                                        parent.readyForRace();
                                    }
                                }
                                else
                                {
                                    parent.userListMutex.AcquireWriterLock(-1);
                                    parent.userList.Clear();
                                    parent.userList.AddRange(tmpUserList);
                                    parent.userListMutex.ReleaseWriterLock();
                                    parent.userListFinished = true;
                                    ClientEventArgs userListCmArgs = new ClientEventArgs(ClientMessageType.mtUserList, msg, cmsg.Incoming);
                                    parent.postMainMessage(userListCmArgs);
                                }
                                updateUserListStart = -1;
                                tmpUserList.Clear();
                                break;

                            // Group list start: same pattern as type 32, with the writer lock held
                            // until type 47.
                            case 4:
                                updateGroupListStart = DateTime.Now.Ticks;
                                parent.groupListMutex.AcquireWriterLock(-1);
                                parent.groupListFinished = false;
                                parent.groupList.Clear();
                                break;

                            // Adds under the lock taken at type 4.
                            case 46:
                                UserGroup grp = new UserGroup();
                                grp.setGroupID(msg.getInt64Value());
                                grp.setCreatorID(msg.getInt64Value());
                                grp.setCreatorName(msg.getStringValue());
                                grp.setTitle(msg.getStringValue());
                                parent.groupList.Add(grp);
                                break;

                            // Releases the lock from type 4 and continues the chain by requesting
                            // the race list.
                            case 47:
                                parent.groupListFinished = true;
                                parent.groupListMutex.ReleaseWriterLock();
                                updateGroupListStart = -1;

                                ClientEventArgs groupListCmArgs = new ClientEventArgs(ClientMessageType.mtGroupList, msg, cmsg.Incoming);
                                parent.postMainMessage(groupListCmArgs);
                                parent.refreshRaceList();
                                break;

                            // Server-assigned id for the race this client created. It is ignored
                            // when no CreatedRace is pending, for example after error -6 or -16.
                            // Otherwise the race is added under the lock and the pending slot is
                            // cleared.
                            case 6:
                                msg.reset();
                                if (parent.CreatedRace == null)
                                    break;
                                int id = msg.getIntValue();

                                parent.CreatedRace.ID = id;
                                parent.raceListMutex.AcquireWriterLock(-1);
                                parent.raceList.Add(parent.CreatedRace);
                                parent.raceListMutex.ReleaseWriterLock();

                                parent.CreatedRace = null;
                                break;

                            // Another race was created; it is parsed with the same layout as the
                            // race list items.
                            case 41:
                                msg.reset();
                                Race nwRace = readRace(msg);
                                parent.raceListMutex.AcquireWriterLock(-1);
                                parent.raceList.Add(nwRace);
                                parent.raceListMutex.ReleaseWriterLock();

                                ClientEventArgs newRaceCmArgs = new ClientEventArgs(ClientMessageType.mtNewRace, msg, cmsg.Incoming);
                                parent.postMainMessage(newRaceCmArgs);
                                break;

                            case 43:
                                msg.reset();
                                int rID = msg.getIntValue();
                                parent.deleteRace(rID);
                                ClientEventArgs dra = new ClientEventArgs(ClientMessageType.mtRaceDeleted, msg, cmsg.Incoming);
                                parent.postMainMessage(dra);
                                break;

                            // New user: same layout as type 37 except there is no discarded bool
                            // after the username. The user is added to the lobby list under its
                            // writer lock.
                            case 45:
                                msg.reset();
                                long uID = msg.getInt64Value();
                                string newUsername = msg.getStringValue();
                                RaceUser nwUser = new RaceUser();
                                nwUser.id = uID;
                                nwUser.Username = newUsername;
                                nwUser.birth = msg.getInt64Value();
                                nwUser.height = msg.getDoubleValue();
                                nwUser.weight = msg.getDoubleValue();
                                nwUser.gender = msg.getBoolValue();
                                {
                                    long pbpTime = msg.getInt64Value();
                                }
                                nwUser.TeamID = msg.getInt64Value();
                                nwUser.TeamShortName = msg.getStringValue();
                                nwUser.Avatar = msg.getStringValue();
                                parent.userListMutex.AcquireWriterLock(-1);
                                parent.userList.Add(nwUser);
                                parent.userListMutex.ReleaseWriterLock();

                                ClientEventArgs newUserCmArgs = new ClientEventArgs(ClientMessageType.mtNewUser, msg, cmsg.Incoming);
                                parent.postMainMessage(newUserCmArgs);
                                break;

                            case 42:
                                msg.reset();
                                long ID2 = msg.getInt64Value();
                                parent.deleteUser(ID2);

                                ClientEventArgs delUserCmArgs = new ClientEventArgs(ClientMessageType.mtDelUser, msg, cmsg.Incoming);
                                parent.postMainMessage(delUserCmArgs);
                                break;

                            // Countdown start: clears any wait for the leader and stores the
                            // count. Type 49 later clears InCountDown.
                            case 55:
                                msg.reset();
                                int countDown = msg.getIntValue();
                                if (parent.JoinedRace == null)
                                    break;
                                parent.JoinedRace.WaitForLeaderStart = false;
                                parent.JoinedRace.CountDown = countDown;
                                parent.JoinedRace.InCountDown = true;
                                ClientEventArgs cmCDArgs = new ClientEventArgs(ClientMessageType.mtRaceCountDown, msg, cmsg.Incoming);
                                parent.postRunningRaceMessage(cmCDArgs);
                                break;

                            // Race time: the first int is skipped. The time is copied to the own
                            // user and each studio user only while they are unfinished, so a
                            // finished user keeps the time set by type 23.
                            case 54:
                                msg.reset();
                                msg.getIntValue();
                                int raceTime = msg.getIntValue();
                                if (parent.JoinedRace == null)
                                    break;
                                parent.JoinedRace.RaceTimeMS = raceTime;

                                RaceUser user2 = parent.getMyRaceUser();
                                if (user2 != null)
                                {
                                    if (!user2.finished)
                                    {
                                        user2.raceTimeMS = raceTime;
                                    }
                                }
                                if (parent.StudioLoginData.Count > 0)
                                    for (int i = 0; i < parent.StudioLoginData.Count; i++)
                                    {
                                        user2 = parent.getUserByID(parent.StudioLoginData[i].ID);

                                        if (user2 != null)
                                        {
                                            if (!user2.finished)
                                            {
                                                user2.raceTimeMS = raceTime;
                                            }
                                        }
                                    }
                                ClientEventArgs cmtimeras = new ClientEventArgs(ClientMessageType.mtRaceTime, msg, cmsg.Incoming);
                                parent.postRunningRaceMessage(cmtimeras);
                                break;

                            // The ping is answered with the ticks elapsed since this message was
                            // wrapped, including its queue wait, before the event is posted.
                            case 50:
                                parent.sendPing(cmsg.ElapsedTime);
                                ClientEventArgs cmPingArgs = new ClientEventArgs(ClientMessageType.mtPing, msg, cmsg.Incoming);
                                parent.postMainMessage(cmPingArgs);
                                break;

                            // These types are consumed without any effect.
                            case 17:
                            case 53:
                                break;
                            // Any type not listed is reported to the main channel as
                            // mtPacketError.
                            default:
                                ClientEventArgs packetErrorCmArgs = new ClientEventArgs(ClientMessageType.mtPacketError, msg, cmsg.Incoming);
                                parent.postMainMessage(packetErrorCmArgs);
                                break;
                        }

                        // This runs only after a message has been dequeued, so while the queue
                        // stays empty no timeout fires until the next message arrives.
                        if ((DateTime.UtcNow - lastUpdateStartCheck).TotalMilliseconds > 5000)
                        {
                            // timeout check:
                            if (updateGroupListStart > -1)
                            {
                                var now = DateTime.Now;
                                // 100,000,000 ticks of 100 ns each is ten seconds. A list started
                                // at tick T and checked at T + 120,000,000 (12 s) is released and
                                // requested again; at T + 80,000,000 it keeps waiting.
                                if (now.Ticks - updateGroupListStart > 100000000)
                                {
                                    // The marker is reset before the new request, so the next
                                    // start message arms a fresh timeout.
                                    updateGroupListStart = -1;
                                    // Releases the writer lock that this dispatcher thread took at
                                    // type 4.
                                    parent.groupListMutex.ReleaseLock();
                                    parent.refreshGroupList();
                                }
                            }
                            if (updateRaceListStart > -1)
                            {
                                var now = DateTime.Now;
                                if (now.Ticks - updateRaceListStart > 100000000)
                                {
                                    updateRaceListStart = -1;
                                    // Releases the writer lock that this thread took at type 32.
                                    parent.raceListMutex.ReleaseLock();
                                    parent.refreshRaceList();
                                }
                            }
                            if (updateUserListStart > -1)
                            {
                                var now = DateTime.Now;
                                if (now.Ticks - updateUserListStart > 100000000)
                                {
                                    updateUserListStart = -1;
                                    parent.userListMutex.ReleaseLock();
                                    parent.refreshUserList();
                                }
                            }

                            // Restarts the five-second throttle window.
                            lastUpdateStartCheck = DateTime.UtcNow;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception while handling a message is traced and that message is
                        // dropped; the loop goes on. A list lock held at that moment stays held
                        // until the timeout releases it.
                        Client.Platform.TraceWriteLine("MessageDispatcher.execute: " + e.Message);
                    }
                }
                else
                {
                    // Idle polling interval while the queue is empty.
                    Client.Platform.Sleep(10);
                }
            }
            // Signals closeDispatcher that the loop has exited.
            terminated = true;
        }

        /// <summary>
        /// Parses a full race description, used by type 33 items and type 41 new-race broadcasts.
        /// It rewinds and reads a fixed field order, skipping one int64 before the nested course
        /// message.
        /// </summary>
        protected Race readRace(BinMsgIO msg)
        {
            msg.reset();
            int raceID = msg.getIntValue();
            long dbid = msg.getInt64Value();
            string creatorName = msg.getStringValue();
            string title = msg.getStringValue();
            RaceTypeEnum raceType = (RaceTypeEnum)msg.getIntValue();
            long groupID = msg.getInt64Value();
            OnlineDeviceType racedevice = (OnlineDeviceType)msg.getIntValue();
            ulong deviceID = msg.getUInt64Value();
            int maxUsers = msg.getIntValue();
            string description = msg.getStringValue();
            bool hasPW = msg.getBoolValue();
            int reality = msg.getIntValue();
            int memberCount = msg.getIntValue();
            bool isRunning = msg.getBoolValue();
            int p = msg.getIntValue();
            OnlineGearSet gearSet = (OnlineGearSet)msg.getIntValue();
            OnlineAutomatic auto = (OnlineAutomatic)msg.getIntValue();
            int targetPulse = msg.getIntValue();

            msg.getInt64Value();

            {
                // Same nested course layout as in the type 12 update.
                BinMsgIO msgCourse = msg.getBinMsgIOValue();
                msgCourse.reset();
                OnlineCourse course = new OnlineCourse();
                course.setCourseID(msgCourse.getInt64Value());
                course.setAuthorID(msgCourse.getInt64Value());
                course.Title = msgCourse.getStringValue();
                course.setType((GARVATRO.Database.Common.CourseType)msgCourse.getIntValue());
                course.setLength(msgCourse.getDoubleValue());
                course.setDescription(msgCourse.getStringValue());
                course.setCourseFile(msgCourse.getStringValue());
                course.setStart(new WMGeo.Point2D(msgCourse.getDoubleValue(), msgCourse.getDoubleValue()));
                course.setCountry(msgCourse.getStringValue());
                course.setHeightDiff(msgCourse.getDoubleValue());
                course.setMaxGrade(msgCourse.getDoubleValue());
                course.setMinGrade(msgCourse.getDoubleValue());
                msgCourse.Dispose();
                Race race = new Race(dbid, title, raceType, racedevice, deviceID, maxUsers);
                race.CreatorName = creatorName;
                race.GroupID = groupID;
                race.Description = description;
                race.Reality = reality;
                race.ID = raceID;
                race.HasPW = hasPW;
                race.ServerMemberCount = memberCount;
                race.Course = course;
                race.IsStarted = isRunning;
                race.RaceProgress = p;
                race.GearSet = gearSet;
                race.Automatic = auto;
                race.TargetPulse = targetPulse;
                // Replaces the dbid passed to the constructor above with this later value.
                race.DBID = msg.getInt64Value();
                race.FixTargetPulse = msg.getBoolValue();
                race.StartDistance = msg.getFloatValue();
                race.TargetDistance = msg.getFloatValue();
                race.StartTime = new DateTime(msg.getInt64Value());
                // The two route point ids appear only in this layout, not in the type 12 update.
                race.RouteStartPointID = msg.getIntValue();
                race.RouteEndPointID = msg.getIntValue();
                race.HeadwindDirection = msg.getFloatValue();
                race.HeadwindSpeed = msg.getFloatValue();
                race.DisableWindShadow = msg.getBoolValue();
                return race;
            }
        }

        private void trace(short msgType, string s)
        {
            traceStr(msgType, s);
        }

        private void traceStr(short msgType, string s)
        {
        }
    }
}
