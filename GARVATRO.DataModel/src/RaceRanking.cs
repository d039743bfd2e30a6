using System;
using GARVATRO.OnlineClient;
using static GARVATRO.Device.Common;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// One line of the race ranking (online race or studio): the participant, its place, how far
    /// it is and how far (km) and how long behind the leader. The training controller fills the
    /// lists GARVATRODataModel.RaceRankings and RaceResultRankings with them.
    /// </summary>
    public class RaceRanking
    {
        /// <summary>
        /// 1-based number of the participant; its position marker shows it.
        /// </summary>
        public int PlayerNumber { get; set; }
        public int Place { get; set; }
        public long UserID { get; set; }
        public string Username { get; set; }
        public long TeamID { get; set; }
        public DeviceType DeviceType { get; set; }
        public bool Running { get; set; }
        public bool Finished { get; set; }
        public bool Leaved { get; set; }
        public bool IsInShadow { get; set; }
        /// <summary>
        /// km
        /// </summary>
        public double Distance { get; set; }
        /// <summary>
        /// km/h
        /// </summary>
        public double Speed { get; set; }
        public int RaceTimeMS { get; set; }
        /// <summary>
        /// km behind the leader.
        /// </summary>
        public double DistanceToFirst { get; set; }
        public int TimeToFirstMS { get; set; }

        /// <summary>
        /// Whole seconds behind the leader (TimeToFirstMS in seconds).
        /// </summary>
        public int TimeToFirst
        {
            get { return TimeToFirstMS / 1000; }
            set { TimeToFirstMS = value * 1000; }
        }

        public RaceRanking()
        {
            Username = "";
        }

        /// <summary>
        /// Takes the values of the race user at index of the race's user list. The gap to the
        /// leader is its distance ahead; the time gap is how long ago the leader was where the user
        /// is now (from the leader's time/distance history), up to the user's finish when finished.
        /// </summary>
        public void readFromRaceUser(int index, RaceUser user, RaceUser leader)
        {
            PlayerNumber = index + 1;
            Place = user.place;
            UserID = user.id;
            Username = user.Username ?? "";
            TeamID = user.TeamID;
            Running = user.isRunning;
            Finished = user.finished;
            Leaved = user.raceLeaved;
            IsInShadow = user.inShadow;
            Distance = user.RecalculatedDistance;
            Speed = user.speed;
            RaceTimeMS = user.raceTimeMS;

            DistanceToFirst = user.finished ? 0 : Math.Abs(leader.RecalculatedDistance - Distance);
            TimeToFirstMS = 0;
            if (leader.id != user.id)
            {
                DateTime reference = user.finished ? user.FinishTime : DateTime.UtcNow;
                foreach (RaceUserTimeDist td in leader.timeDist)
                {
                    if (td.distance >= Distance)
                    {
                        TimeToFirstMS = Math.Max(0, (int)Math.Round((reference - td.Time).TotalMilliseconds));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// By place; null sorts first.
        /// </summary>
        public static int compare(RaceRanking r1, RaceRanking r2)
        {
            if (r1 == null)
                return r2 == null ? 0 : -1;
            if (r2 == null)
                return 1;
            return r1.Place.CompareTo(r2.Place);
        }
    }
}
