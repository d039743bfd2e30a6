// Stand-in for the Garmin FIT SDK (Dynastream.Fit): a FIT message with its fields and the profile
// of the messages and fields that GARVATRO writes and reads (numbers, base types, scale, offset as
// in the FIT profile).

using System;
using System.Collections.Generic;

namespace Dynastream.Fit
{
    /// <summary>
    /// FIT base types: the low five bits number the type, 0x80 marks multi-byte (endian) types.
    /// </summary>
    public static class BaseType
    {
        /// <summary>
        /// Only these thirteen types are defined. The FIT SDK's BaseType also has the 64-bit
        /// Sint64, Uint64, Uint64z and Float64, which are 8 bytes wide; Size here would give 1 for
        /// any of them.
        /// </summary>
        public const byte Enum = 0x00, Sint8 = 0x01, Uint8 = 0x02, Sint16 = 0x83, Uint16 = 0x84,
            Sint32 = 0x85, Uint32 = 0x86, String = 0x07, Float32 = 0x88, Uint8z = 0x0A, Uint16z = 0x8B, Uint32z = 0x8C, Byte = 0x0D;

        public static int Size(byte type)
        {
            switch (type)
            {
                case Sint16: case Uint16: case Uint16z: return 2;
                case Sint32: case Uint32: case Uint32z: case Float32: return 4;
                default: return 1;
            }
        }

        public static bool Signed(byte type)
        {
            return type == Sint8 || type == Sint16 || type == Sint32;
        }
    }

    public class Field
    {
        internal object value;

        internal Field(byte num, string name, byte type, double scale, double offset)
        {
            Num = num;
            Name = name;
            Type = type;
            Scale = scale;
            Offset = offset;
        }

        internal Field(Field field) : this(field.Num, field.Name, field.Type, field.Scale, field.Offset)
        {
            value = field.value;
        }

        public byte Num { get; }
        public string Name { get; }
        public byte Type { get; }
        public double Scale { get; }
        public double Offset { get; }

        /// <summary>
        /// The value in the profile's units: a string, a long for unscaled numbers, else a double.
        /// </summary>
        public object GetValue()
        {
            return value;
        }
    }

    public class Mesg
    {
        private readonly List<Field> fields = new List<Field>();

        public Mesg(string name, ushort num)
        {
            Name = name;
            Num = num;
        }

        public Mesg(Mesg mesg) : this(mesg.Name, mesg.Num)
        {
            foreach (Field f in mesg.fields)
                fields.Add(new Field(f));
        }

        public string Name { get; }
        public ushort Num { get; }
        public List<Field> Fields { get { return fields; } }

        public bool HasField(byte num)
        {
            return GetField(num) != null;
        }

        public Field GetField(byte num)
        {
            return fields.Find(f => f.Num == num);
        }

        public object GetFieldValue(byte num)
        {
            Field f = GetField(num);
            return f == null ? null : f.value;
        }

        /// <summary>
        /// A null value leaves the field unset, as the SDK's setters do for null.
        /// </summary>
        public void SetFieldValue(byte num, object value)
        {
            if (value == null)
                return;
            Field f = GetField(num);
            if (f == null)
            {
                f = Profile.CreateField(Num, num, BaseType.Uint8);
                fields.Add(f);
            }
            if (f.Type == BaseType.String)
                f.value = value.ToString();
            else if (f.Scale != 1 || f.Offset != 0 || f.Type == BaseType.Float32)
                f.value = Convert.ToDouble(value);
            else
                f.value = Convert.ToInt64(value);
        }

        protected T? Get<T>(byte num) where T : struct
        {
            object v = GetFieldValue(num);
            if (v == null)
                return null;
            if (typeof(T).IsEnum)
                return (T)Enum.ToObject(typeof(T), Convert.ToInt64(v));
            return (T)Convert.ChangeType(v, typeof(T));
        }

        protected DateTime GetTime(byte num)
        {
            object v = GetFieldValue(num);
            return v == null ? null : new DateTime(Convert.ToUInt32(v));
        }

        protected void SetTime(byte num, DateTime value)
        {
            if (value != null)
                SetFieldValue(num, value.GetTimeStamp());
        }
    }

    /// <summary>
    /// The messages and fields this stand-in knows, by global message number.
    /// </summary>
    public static class Profile
    {
        private class FieldDef
        {
            public byte Num, Type;
            public string Name;
            public double Scale = 1, Offset;
        }

        private static readonly Dictionary<ushort, string> mesgNames = new Dictionary<ushort, string>();
        private static readonly Dictionary<ushort, List<FieldDef>> mesgFields = new Dictionary<ushort, List<FieldDef>>();

        public const ushort FileId = 0, UserProfile = 3, Sport = 12, Session = 18, Lap = 19, Record = 20, Activity = 34, FileCreator = 49;

        static Profile()
        {
            // Only these eight messages, each with part of its fields, are known here, while the
            // FIT SDK's profile covers every global message and field. Anything not listed comes
            // out named "unknown" with scale 1 and offset 0, and a field keeps the base type it
            // was read with.
            Add(FileId, "FileId", "0 Type enum; 1 Manufacturer uint16; 4 TimeCreated uint32; 8 ProductName string");
            Add(FileCreator, "FileCreator", "0 SoftwareVersion uint16");
            Add(UserProfile, "UserProfile", "1 Gender enum; 2 Age uint8; 3 Height uint8 100; 4 Weight uint16 10; 6 ElevSetting enum; "
                + "13 SpeedSetting enum; 14 DistSetting enum; 16 PowerSetting enum; 30 HeightSetting enum");
            Add(Session, "Session", "253 Timestamp uint32; 254 MessageIndex uint16; 0 Event enum; 1 EventType enum; 2 StartTime uint32; "
                + "5 Sport enum; 6 SubSport enum; 7 TotalElapsedTime uint32 1000; 8 TotalTimerTime uint32 1000; 9 TotalDistance uint32 100; "
                + "11 TotalCalories uint16; 28 Trigger enum; 34 NormalizedPower uint16; 35 TrainingStressScore uint16 10; "
                + "36 IntensityFactor uint16 1000; 45 ThresholdPower uint16; 110 SportProfileName string");
            Add(Lap, "Lap", "253 Timestamp uint32; 0 Event enum; 1 EventType enum; 2 StartTime uint32; 3 StartPositionLat sint32; "
                + "4 StartPositionLong sint32; 5 EndPositionLat sint32; 6 EndPositionLong sint32; 7 TotalElapsedTime uint32 1000; "
                + "9 TotalDistance uint32 100; 11 TotalCalories uint16; 15 AvgHeartRate uint8; 16 MaxHeartRate uint8; 17 AvgCadence uint8; "
                + "18 MaxCadence uint8; 21 TotalAscent uint16; 22 TotalDescent uint16; 24 LapTrigger enum; 25 Sport enum; "
                + "110 EnhancedAvgSpeed uint32 1000; 111 EnhancedMaxSpeed uint32 1000; 113 EnhancedMinAltitude uint32 5 500; "
                + "114 EnhancedMaxAltitude uint32 5 500");
            Add(Record, "Record", "253 Timestamp uint32; 0 PositionLat sint32; 1 PositionLong sint32; 2 Altitude uint16 5 500; "
                + "3 HeartRate uint8; 4 Cadence uint8; 5 Distance uint32 100; 6 Speed uint16 1000; 7 Power uint16; 9 Grade sint16 100; "
                + "42 ActivityType enum; 73 EnhancedSpeed uint32 1000; 78 EnhancedAltitude uint32 5 500");
            Add(Sport, "Sport", "0 Sport enum; 1 SubSport enum");
            Add(Activity, "Activity", "253 Timestamp uint32; 0 TotalTimerTime uint32 1000; 1 NumSessions uint16; 2 Type enum; "
                + "3 Event enum; 4 EventType enum");
        }

        /// <summary>
        /// fields: "num Name type [scale [offset]]" separated by ';'.
        /// </summary>
        private static void Add(ushort num, string name, string fields)
        {
            List<FieldDef> defs = new List<FieldDef>();
            foreach (string item in fields.Split(';'))
            {
                string[] p = item.Trim().Split(' ');
                FieldDef d = new FieldDef { Num = byte.Parse(p[0]), Name = p[1] };
                d.Type = (byte)typeof(BaseType).GetField(char.ToUpper(p[2][0]) + p[2].Substring(1)).GetValue(null);
                if (p.Length > 3) d.Scale = double.Parse(p[3], System.Globalization.CultureInfo.InvariantCulture);
                if (p.Length > 4) d.Offset = double.Parse(p[4], System.Globalization.CultureInfo.InvariantCulture);
                defs.Add(d);
            }
            mesgNames[num] = name;
            mesgFields[num] = defs;
        }

        public static Mesg CreateMesg(ushort num)
        {
            string name;
            return new Mesg(mesgNames.TryGetValue(num, out name) ? name : "unknown", num);
        }

        /// <summary>
        /// A field of the profile; a field it does not know keeps the type it was read with.
        /// </summary>
        internal static Field CreateField(ushort mesgNum, byte fieldNum, byte type)
        {
            List<FieldDef> defs;
            if (mesgFields.TryGetValue(mesgNum, out defs))
            {
                FieldDef d = defs.Find(x => x.Num == fieldNum);
                if (d != null)
                    return new Field(d.Num, d.Name, d.Type, d.Scale, d.Offset);
            }
            return new Field(fieldNum, "unknown", type, 1, 0);
        }
    }
}
