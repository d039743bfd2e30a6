namespace GARVATRO.OnlineClient
{
#if PCL_PELLERIX
    public delegate void ClientMessageEvent(ClientEventArgs e);

    public enum OnlineDeviceType
    {
        odtInvalid = -1,
        odtLaufband = 1,
        odtCrossErgo = 2,
        odtRadErgo = 3,
        odtRower = 4,
        // names the program uses
        Undefined = odtInvalid, Treadmill = odtLaufband, CrossTrainer = odtCrossErgo, WheelErgometer = odtRadErgo, Rower = odtRower,
        DT_SMARTTRAINER = odtRadErgo, DT_ERGOMETER = odtCrossErgo, DT_HRM = odtLaufband, DT_SPEEDCADENCE = odtRower
    }

    public enum RaceTypeEnum
    {
        rtAdHoc = 1,
        rtGroup = 2,
        rtTimeDriving = 3
    };

    public enum OnlineGearSet
    {
        ogsNone = 0,
        ogsRennrad = 1,
        ogsTourenrad = 2,
        ogsMTB = 3,
        ogsRacer = 4,
        UseProfile = ogsNone,
    };

    public enum OnlineAutomatic
    {
        oaNone = 0,
        oaOff = 1,
        oaOn = 2
    };

    public enum ClientMessageType
    {
        mtNoMessage = 0,
        mtOpen = 1,
        mtClose = 2,
        mtMessage = 3,
        mtRaceList = 4,
        mtLoggedIn = 5,
        mtStudioLoggedIn = 6,
        mtJoined = 7,
        mtRejoined = 8,
        mtLeaved = 9,
        mtKicked = 10,
        mtChat = 11,
        mtCanStart = 12,
        mtRaceUpdate = 13,
        mtRaceUserList = 14,

        mtError = 15,
        mtStudioError = 16,
        mtPacketError = 17,
        mtVersionOk = 18,
        mtNewRace = 19,
        mtRaceClosed = 20,
        mtRaceDeleted = 21,
        
        mtUserList = 22,
        mtNewUser = 23,
        mtDelUser = 24,

        mtCreatorCanStart = 25,

        mtRaceData = 26,
        mtRaceData2 = 27,
        mtRaceStarted = 28,
        mtUserFinished = 29,
        mtRaceFinished = 30,

        mtReadyForRace = 31,
        mtGroupList = 32,
        mtHasCourse = 33,
        mtRaceCountDown = 34,
        mtRaceTime = 35,
        mtPing = 36,
        mtRaceDataRower = 37,
        mtChatV2 = 38

    }
#endif
}
