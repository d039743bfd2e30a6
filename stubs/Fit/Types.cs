// Stand-in for the Garmin FIT SDK (Dynastream.Fit): the FIT date/time and the profile enums with
// the members GARVATRO's exporter and importer use, numbered as in the FIT profile.

namespace Dynastream.Fit
{
    public enum ProtocolVersion { V10, V20 }

    public enum File : byte { Device = 1, Settings = 2, Sport = 3, Activity = 4 }

    public enum Sport : byte { Generic = 0, Running = 1, Cycling = 2, FitnessEquipment = 4, Rowing = 15 }

    public enum SubSport : byte { Generic = 0, VirtualActivity = 58 }

    public enum Event : byte { Timer = 0, Lap = 9, Activity = 26 }

    public enum EventType : byte { Start = 0, Stop = 1 }

    public enum SessionTrigger : byte { ActivityEnd = 0 }

    public enum LapTrigger : byte { Manual = 0, Time = 1, Distance = 2, SessionEnd = 7 }

    public enum Activity : byte { Manual = 0, AutoMultiSport = 1 }

    public enum Gender : byte { Female = 0, Male = 1 }

    public enum DisplayMeasure : byte { Metric = 0, Statute = 1 }

    public enum DisplayPower : byte { Watts = 0, PercentFtp = 1 }

    public enum ActivityType : byte { Generic = 0, Running = 1, Cycling = 2, FitnessEquipment = 4 }

    /// <summary>
    /// A FIT time stamp: whole seconds since 1989-12-31 00:00:00 UTC.
    /// </summary>
    public class DateTime
    {
        private static readonly System.DateTime epoch = new System.DateTime(1989, 12, 31, 0, 0, 0, System.DateTimeKind.Utc);
        private readonly uint timeStamp;

        public DateTime(uint timeStamp)
        {
            this.timeStamp = timeStamp;
        }

        public DateTime(System.DateTime dateTime)
        {
            timeStamp = (uint)(dateTime.ToUniversalTime() - epoch).TotalSeconds;
        }

        public uint GetTimeStamp()
        {
            return timeStamp;
        }

        public System.DateTime GetDateTime()
        {
            return epoch.AddSeconds(timeStamp);
        }
    }

    public class FitException : System.Exception
    {
        public FitException(string message) : base(message) { }
    }
}
