// Stand-in for the Garmin FIT SDK (Dynastream.Fit): the typed messages with the setters and
// getters GARVATRO's exporter and importer call. Values are in the profile's units (s, m, m/s,
// kg, degrees of grade in percent); positions are semicircles.

namespace Dynastream.Fit
{
    public class FileIdMesg : Mesg
    {
        public FileIdMesg() : base(Profile.CreateMesg(Profile.FileId)) { }
        public FileIdMesg(Mesg mesg) : base(mesg) { }
        public void SetType(File? value) { SetFieldValue(0, value); }
        public void SetManufacturer(ushort? value) { SetFieldValue(1, value); }
        public void SetTimeCreated(DateTime value) { SetTime(4, value); }
        public void SetProductName(string value) { SetFieldValue(8, value); }
    }

    public class FileCreatorMesg : Mesg
    {
        public FileCreatorMesg() : base(Profile.CreateMesg(Profile.FileCreator)) { }
        public FileCreatorMesg(Mesg mesg) : base(mesg) { }
        public void SetSoftwareVersion(ushort? value) { SetFieldValue(0, value); }
    }

    public class UserProfileMesg : Mesg
    {
        public UserProfileMesg() : base(Profile.CreateMesg(Profile.UserProfile)) { }
        public UserProfileMesg(Mesg mesg) : base(mesg) { }
        public void SetGender(Gender? value) { SetFieldValue(1, value); }
        public void SetAge(byte? value) { SetFieldValue(2, value); }
        public byte? GetAge() { return Get<byte>(2); }
        public void SetHeight(float? value) { SetFieldValue(3, value); }
        public void SetWeight(float? value) { SetFieldValue(4, value); }
        public float? GetWeight() { return Get<float>(4); }
        public void SetElevSetting(DisplayMeasure? value) { SetFieldValue(6, value); }
        public void SetSpeedSetting(DisplayMeasure? value) { SetFieldValue(13, value); }
        public void SetDistSetting(DisplayMeasure? value) { SetFieldValue(14, value); }
        public void SetPowerSetting(DisplayPower? value) { SetFieldValue(16, value); }
        public void SetHeightSetting(DisplayMeasure? value) { SetFieldValue(30, value); }
    }

    public class SessionMesg : Mesg
    {
        public SessionMesg() : base(Profile.CreateMesg(Profile.Session)) { }
        public SessionMesg(Mesg mesg) : base(mesg) { }
        public void SetTimestamp(DateTime value) { SetTime(253, value); }
        public void SetMessageIndex(ushort? value) { SetFieldValue(254, value); }
        public void SetEvent(Event? value) { SetFieldValue(0, value); }
        public void SetEventType(EventType? value) { SetFieldValue(1, value); }
        public void SetStartTime(DateTime value) { SetTime(2, value); }
        public DateTime GetStartTime() { return GetTime(2); }
        public void SetSport(Sport? value) { SetFieldValue(5, value); }
        public Sport? GetSport() { return Get<Sport>(5); }
        public void SetSubSport(SubSport? value) { SetFieldValue(6, value); }
        public void SetTotalElapsedTime(float? value) { SetFieldValue(7, value); }
        public float? GetTotalElapsedTime() { return Get<float>(7); }
        public void SetTotalTimerTime(float? value) { SetFieldValue(8, value); }
        public void SetTotalDistance(float? value) { SetFieldValue(9, value); }
        public float? GetTotalDistance() { return Get<float>(9); }
        public void SetTotalCalories(ushort? value) { SetFieldValue(11, value); }
        public ushort? GetTotalCalories() { return Get<ushort>(11); }
        public void SetTrigger(SessionTrigger? value) { SetFieldValue(28, value); }
        public void SetNormalizedPower(ushort? value) { SetFieldValue(34, value); }
        public void SetTrainingStressScore(float? value) { SetFieldValue(35, value); }
        public void SetIntensityFactor(float? value) { SetFieldValue(36, value); }
        public void SetThresholdPower(ushort? value) { SetFieldValue(45, value); }
        public ushort? GetThresholdPower() { return Get<ushort>(45); }

        /// <summary>
        /// The field is cast straight to string here, so a stored value of any other type throws
        /// InvalidCastException and an unset field gives null. The FIT SDK instead reads this field
        /// as UTF-8 bytes and decodes them into the string.
        /// </summary>
        public string GetSportProfileNameAsString()
        {
            return (string)GetFieldValue(110);
        }
    }

    public class LapMesg : Mesg
    {
        public LapMesg() : base(Profile.CreateMesg(Profile.Lap)) { }
        public LapMesg(Mesg mesg) : base(mesg) { }
        public void SetTimestamp(DateTime value) { SetTime(253, value); }
        public void SetEvent(Event? value) { SetFieldValue(0, value); }
        public void SetEventType(EventType? value) { SetFieldValue(1, value); }
        public void SetStartTime(DateTime value) { SetTime(2, value); }
        public void SetStartPositionLat(int? value) { SetFieldValue(3, value); }
        public void SetStartPositionLong(int? value) { SetFieldValue(4, value); }
        public void SetEndPositionLat(int? value) { SetFieldValue(5, value); }
        public void SetEndPositionLong(int? value) { SetFieldValue(6, value); }
        public void SetTotalElapsedTime(float? value) { SetFieldValue(7, value); }
        public void SetTotalDistance(float? value) { SetFieldValue(9, value); }
        public void SetTotalCalories(ushort? value) { SetFieldValue(11, value); }
        public void SetAvgHeartRate(byte? value) { SetFieldValue(15, value); }
        public void SetMaxHeartRate(byte? value) { SetFieldValue(16, value); }
        public void SetAvgCadence(byte? value) { SetFieldValue(17, value); }
        public void SetMaxCadence(byte? value) { SetFieldValue(18, value); }
        public void SetTotalAscent(ushort? value) { SetFieldValue(21, value); }
        public void SetTotalDescent(ushort? value) { SetFieldValue(22, value); }
        public void SetLapTrigger(LapTrigger? value) { SetFieldValue(24, value); }
        public void SetSport(Sport? value) { SetFieldValue(25, value); }
        public void SetEnhancedAvgSpeed(float? value) { SetFieldValue(110, value); }
        public void SetEnhancedMaxSpeed(float? value) { SetFieldValue(111, value); }
        public void SetEnhancedMinAltitude(float? value) { SetFieldValue(113, value); }
        public void SetEnhancedMaxAltitude(float? value) { SetFieldValue(114, value); }
    }

    public class RecordMesg : Mesg
    {
        public RecordMesg() : base(Profile.CreateMesg(Profile.Record)) { }
        public RecordMesg(Mesg mesg) : base(mesg) { }
        public void SetTimestamp(DateTime value) { SetTime(253, value); }
        public DateTime GetTimestamp() { return GetTime(253); }
        public void SetPositionLat(int? value) { SetFieldValue(0, value); }
        public int? GetPositionLat() { return Get<int>(0); }
        public void SetPositionLong(int? value) { SetFieldValue(1, value); }
        public int? GetPositionLong() { return Get<int>(1); }
        public void SetAltitude(float? value) { SetFieldValue(2, value); }
        public float? GetAltitude() { return Get<float>(2); }
        public void SetHeartRate(byte? value) { SetFieldValue(3, value); }
        public byte? GetHeartRate() { return Get<byte>(3); }
        public void SetCadence(byte? value) { SetFieldValue(4, value); }
        public byte? GetCadence() { return Get<byte>(4); }
        public void SetDistance(float? value) { SetFieldValue(5, value); }
        public float? GetDistance() { return Get<float>(5); }
        public void SetSpeed(float? value) { SetFieldValue(6, value); }
        public float? GetSpeed() { return Get<float>(6); }
        public void SetPower(ushort? value) { SetFieldValue(7, value); }
        public ushort? GetPower() { return Get<ushort>(7); }
        public void SetGrade(float? value) { SetFieldValue(9, value); }
        public float? GetGrade() { return Get<float>(9); }
        public void SetActivityType(ActivityType? value) { SetFieldValue(42, value); }
        public void SetEnhancedSpeed(float? value) { SetFieldValue(73, value); }
        public float? GetEnhancedSpeed() { return Get<float>(73); }
        public void SetEnhancedAltitude(float? value) { SetFieldValue(78, value); }
        public float? GetEnhancedAltitude() { return Get<float>(78); }
    }

    public class SportMesg : Mesg
    {
        public SportMesg() : base(Profile.CreateMesg(Profile.Sport)) { }
        public SportMesg(Mesg mesg) : base(mesg) { }
        public void SetSport(Sport? value) { SetFieldValue(0, value); }
        public Sport? GetSport() { return Get<Sport>(0); }
        public void SetSubSport(SubSport? value) { SetFieldValue(1, value); }
    }

    public class ActivityMesg : Mesg
    {
        public ActivityMesg() : base(Profile.CreateMesg(Profile.Activity)) { }
        public ActivityMesg(Mesg mesg) : base(mesg) { }
        public void SetTimestamp(DateTime value) { SetTime(253, value); }
        public void SetTotalTimerTime(float? value) { SetFieldValue(0, value); }
        public void SetNumSessions(ushort? value) { SetFieldValue(1, value); }
        public void SetType(Activity? value) { SetFieldValue(2, value); }
        public void SetEvent(Event? value) { SetFieldValue(3, value); }
        public void SetEventType(EventType? value) { SetFieldValue(4, value); }
    }
}
