using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PELLERIX.CommonPCL;

namespace GARVATRO.OnlineClient
{
#if PCL_PELLERIX
    public class Race : PropertyNotifyBase
    {
        int id;
        long dbID;
        string title;
        bool started;
        long creator;
        string desc;
        DateTime startTime;
        uint maxUsers;
        string password;
        ulong courseID;
        RaceTypeEnum raceType;
        long groupID;
        string groupName;
        OnlineDeviceType devType;
        int reality;
        OnlineCourse course;
        OnlineGearSet gearset;
        OnlineAutomatic automatic;
        int targetPulse;
        bool fixtargetpulse;

        int raceProgress;
        int raceTimeMS;
        bool inCountDown;
        int countdown;
        
        List<RaceUser> members;

        string creatorName;
        bool hasPW;
        bool canStartRace;
        bool readyForRace;
        int memberCount;

        float startDistance;
        float targetDistance;
        int routeStartPointID;
        int routeEndPointID;
        float headwindDirection;
        float headwindSpeed;
        bool waitForLeaderStart;		// when StartDistance is set, Race only starts when leader have reached startDistance

        bool _DisableWindShadow;

        public Race(long creator, string title, RaceTypeEnum typ, OnlineDeviceType dtyp, ulong course, int maxUsers)
        {
            started = false;
            raceProgress = 0;
            raceTimeMS = 0;

            this.creator = creator;
            this.title = title;
            this.maxUsers = (uint)maxUsers;
            raceType = typ;
            devType = dtyp;
            courseID = course;
            dbID = -1;
            countdown = 0;
            inCountDown = false;
            gearset = OnlineGearSet.ogsNone;
            automatic = OnlineAutomatic.oaNone;
            targetPulse = -1;
            fixtargetpulse = false;
            startTime = DateTime.UtcNow;
            reality = 20;
            inCountDown = true;
            canStartRace = false;
            hasPW = false;
            readyForRace = false;
            members = new List<RaceUser>();
            startDistance = -1f;
            targetDistance = -1f;
            waitForLeaderStart = false;
            routeEndPointID = -1;
            routeStartPointID = -1;
            headwindDirection = -1f;
            headwindSpeed = -1f;
            _DisableWindShadow = false;
        }

        public RaceUser getMember(uint index)
        {
            if (index < members.Count)
                return members[(int)index];
            return null;
        }

        public RaceUser getMemberByID(long userID)
        {
            for (int i = 0; i < members.Count; i++)
                if (members[i].id == userID)
                    return members[i];
            return null;
        }

        public bool isMemberInRace(long userID)
        {
            for (int i = 0; i < members.Count; i++)
                if (members[i].id == userID)
                    return true;
            return false;
        }

        public int getMemberIndex(RaceUser ru)
        {
            for (int i = 0; i < members.Count; i++)
                if (members[i] == ru)
                    return i;
            return -1;
        }

        public void calcPlaces()
        {
            for (int i = 0; i < members.Count; i++)
            {
                int place = 1;
                for (int j = 0; j < members.Count; j++)
                    if (j != i)
                    {                        
                        if (members[j].finished)
                        {
                            if (members[i].finished)
                            {
                                if (members[i].raceTimeMS > members[j].raceTimeMS)
                                    place++;
                            }
                            else
                                place++;
                        }
                        else
                        {
                            if (!members[i].finished && members[j].RecalculatedDistance > members[i].RecalculatedDistance)
                                place++;
                        }
                    }
                members[i].place = place;
            }
        }

        public bool addMember(RaceUser ru)
        {
            members.Add(ru);
            OnPropertyChanged("UserList");
            return true;
        }

        public bool removeMember(long id)
        {
            for (int i = 0; i < members.Count; i++)
                if (members[i].id == id)
                {
                    members.RemoveAt(i);
                    OnPropertyChanged("UserList");
                    return true;
                }
            return false;
        }

        public void clearMembers()
        {
            members.Clear();
            OnPropertyChanged("UserList");
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public long DBID
        {
            get { return dbID; }
            set { dbID = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Description
        {
            get { return desc; }
            set { desc = value; }
        }

        public string CreatorName
        {
            get { return creatorName; }
            set { creatorName = value; }
        }

        public OnlineDeviceType DeviceType
        {
            get { return devType; }
        }

        public OnlineCourse Course
        {
            get { return course; }
            set { course = value; }
        }

        public DateTime StartTime
        {
            get { return startTime;}
            set { startTime = value; }
        }

        public int ServerMemberCount
        {
            get { return memberCount; }
            set { memberCount = value; }
        }

        public bool IsStarted
        {
            get{return started;}
            set{started = value;}
        }

        public long CreatorID
        {
            get{return creator;}
        }

        public int MaxUsers
        {
            get{return (int)maxUsers;}
            set{ maxUsers = (uint)value;}
        }

        public string Password
        {
            get
            {
                return password;
            }
            set { password = value; }
        }

        public ulong CourseID
        {
            get
            {
                return courseID;
            }
            set { courseID = value; }
        }

        public RaceTypeEnum RaceType
        {
            get { return raceType; }
            set { raceType = value; }
        }

        public long GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }

        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        public int Reality
        {
            get { return reality; }
            set { reality = value; }
        }
        
        public int MemberCount
        {
            get
            {
                return members.Count;
            }
        }

        public int ActiveMemberCount
        {
            get
            {
                return (int)getActiveMemberCount();
            }
        }

        public bool IsFinished
        {
            get
            {
                return isFinished();
            }
        }

        public bool AllMembersFinished
        {
            get
            {
                return allMembersFinished();
            }
        }

        public bool AllMembersStarted
        {
            get
            {
                return allMembersStarted();
            }
        }

        public bool AllReadyForRace
        {
            get
            {
                return allReadyForRace();
            }
        }

        public int RaceProgress
        {
            get{ return raceProgress; }
            set { raceProgress = value; }
        }

        public int RaceTimeMS
        {
            get { return raceTimeMS; }
            set { raceTimeMS = value; }
        }

        public bool InCountDown
        {
            get { return inCountDown; }
            set { inCountDown = value; }
        }

        public int CountDown
        {
            get { return countdown; }
            set { countdown = value; }
        }

        public OnlineGearSet GearSet
        {
            get { return gearset; }
            set { gearset = value; }
        }

        public OnlineAutomatic Automatic
        {
            get { return automatic; }
            set { automatic = value; }
        }

        public int TargetPulse
        {
            get { return targetPulse; }
            set { targetPulse = value; }
        }

        public bool HasPW
        {
            get { return hasPW;}
            set { hasPW = value; }
        }

        public bool CanStart
        {
            get { return canStartRace; }
            set { canStartRace = value; }
        }
        
        public bool ReadyForRace
        {
            get { return readyForRace; }
            set { readyForRace = value; }
        }

        public List<RaceUser> UserList
        {
            get { return this.members; }
        }

        public bool FixTargetPulse
        {
            get { return fixtargetpulse; }
            set { fixtargetpulse = value; }
        }

        public float StartDistance
        {
            get { return startDistance; }
            set { startDistance = value; }
        }

        public float TargetDistance
        {
            get { return targetDistance; }
            set { targetDistance = value; }
        }

        public int RouteStartPointID
        {
            get { return routeStartPointID; }
            set { routeStartPointID = value; }
        }

        public int RouteEndPointID
        {
            get { return routeEndPointID; }
            set { routeEndPointID = value; }
        }

        public float HeadwindDirection
        {
            get
            {
                return headwindDirection;
            }
            set
            {
                headwindDirection = value;
            }
        }

        public float HeadwindSpeed
        {
            get
            {
                return headwindSpeed;
            }
            set
            {
                headwindSpeed = value;
            }
        }

        public bool DisableWindShadow
        {
            get
            {
                return _DisableWindShadow;
            }
            set
            {
                _DisableWindShadow = value;
            }
        }

        public bool WaitForLeaderStart
        {
            get
            {
                return waitForLeaderStart;
            }
            set
            {
                waitForLeaderStart = value;
            }
        }

        uint getActiveMemberCount()
        {
            uint cnt = 0;
            for (int i = 0; i < members.Count; i++)
                if (!members[i].raceLeaved)
                    cnt++;
            return cnt;
        }

        bool isFinished()
        {
            if (members.Count <= 1)
                return false;

            for (int i = 0; i < members.Count; i++)
                if (!members[i].raceLeaved && !members[i].finished)
                    return false;
            return true;
        }

        bool allMembersFinished()
        {
            if (members.Count <= 1)
                return false;

            for (int i = 0; i < members.Count; i++)
                if (!members[i].finished)
                    return false;
            return true;
        }

        bool allMembersStarted()
        {
            if (members.Count <= 1)
                return false;

            return true;
        }

        bool allReadyForRace()
        {
            if (members.Count <= 1)
                return false;

            for (int i = 0; i < members.Count; i++)
                if (!members[i].readyForRace && !members[i].raceLeaved)
                    return false;
            return true;
        }
    }
#endif
}
