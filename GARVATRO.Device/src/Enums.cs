using System;

namespace GARVATRO.Device
{
    /// <summary>
    /// Values read with getData; the number is the index into Connection.fGetData.
    /// </summary>
    public enum TrainingsDataType
    {
        TDG_NONE = 0,
        TDG_Pulse = 1,
        TDG_RPM = 2,
        TDG_Speed = 3,
        TDG_ActSpeed = 4,
        TDG_Dist = 5,
        TDG_Power = 6,
        TDG_ActPower = 7,
        TDG_Joule = 8,
        TDG_Time = 9,
        TDG_Pitch = 10,
        TDG_ActPitch = 11,
        TDG_Strokes = 12,
        TDG_MaxPower = 13,
        TDG_AvPower = 14,
        TDG_PowerRange = 20,
        TDG_HasFitness = 21,
        TDG_GetFitness = 22,
        TDG_FitMaxPuls = 23,
        TDG_FitMinPuls = 24,
        TDG_SPM = 25
    }

    /// <summary>
    /// Values written with setData; the number is the index into Connection.iSetData.
    /// </summary>
    public enum TrainingsSetDataType
    {
        TDS_NONE = 0,
        TDS_Power = 1,
        TDS_Pitch = 2,
        TDS_Speed = 3,
        TDS_Dist = 5,
        TDS_Joule = 6,
        TDS_Time = 7,
        TDS_Strokes = 8,
        TDS_SpeedOverride = 9,
        TDS_FTPanlernen = 11
    }

    /// <summary>
    /// Below 10 the device table is read; from 10 on a live connection (ErgoDevice2.TSIT_*).
    /// </summary>
    public enum TrainerStringInfoType
    {
        TSIT_NONE = 0,
        TSIT_TrainerBez = 1,
        TSIT_ClassBez = 2,
        TSIT_GruppenBez = 3,
        TSIT_TrainerFlags = 4,
        TSIT_HANDLE_INFOS = 10,
        TSIT_HANDLE_SAVED_INFOS = 11
    }

    public enum TrainerInfoType
    {
        TIT_NONE = 0,
        TIT_TrainerID,
        TIT_MinValue,
        TIT_MaxValue,
        TIT_ValueStep,
        TIT_MinInclination,
        TIT_MaxInclination,
        TIT_DeviceType,
        TIT_DeviceClassIdx,
        TIT_SPEED60RPM,
        TIT_PowerFaktor,
        TIT_kJFaktor,
        TIT_sGeraetFailID
    }

    public enum GeraeteHandleInfoType
    {
        TGH_NONE = 0,
        TGH_GERAETPORT,
        TGH_GERAETID,
        TGH_TASTERPORT,
        TGH_TASTERINFOS,
        TGH_TASTERAKT,
        TGH_TASTERCHECKED,
        TGH_TASTERDONGLEOK,
        TGH_G_KIFALLBACK,
        TGH_GNEUEDATEN,
        TGH_GONLINESTATUS,
        TGH_GID_AKT,
        TGH_GRUNNING,
        TGH_GRECOVERY,
        TGH_GPASSIV
    }

    /// <summary>
    /// Functions of GeraeteFunktion: 1 reset, 2 treadmill standstill test, 3 recovery.
    /// </summary>
    public enum GeraeteFunktionsInfoType
    {
        TGF_NONE = 0,
        TGF_RESET = 1,
        TGF_TESTLB = 2,
        TGF_RECOVERY = 3
    }

    public enum TypeKursDaten
    {
        TKD_NONE = 0,
        TKD_ERGO,
        TKD_TRAINER,
        TKD_XML,
        // the name the program uses for devices with XML course data
        IO_TYP_ERG_RES_SPEED_INCL = TKD_XML
    }

    /// <summary>
    /// Device ID of the device table (1..254); any ID is cast into it.
    /// </summary>
    public enum eTypErgo
    {
        eNONE = 0
    }

    /// <summary>
    /// Command queue slots of PivotObject; the slot number is the priority (2..6 are the init
    /// sequence).
    /// </summary>
    internal enum eRsAF
    {
        EAF_NONE = 0,
        EAF_TEST = 1,
        EAF_INIT1 = 2,
        EAF_INIT2 = 3,
        EAF_INIT3 = 4,
        EAF_INIT4 = 5,
        EAF_INIT5 = 6,
        EAF_TESTnoCNT = 7,
        EAF_BD9600 = 8,
        EAF_RECOVERY = 9,
        EAF_ABFRAGE = 10,
        EAF_ABFR_ES3 = 11,
        EAF_ABFR_ES4 = 12,
        EAF_ABFR_ES1 = 13,
        EAF_ABFRRPM = 14,
        EAF_ABFR_KR = 15
    }

    /// <summary>
    /// Result of a queue slot. The order matters: results before ER_ACK are still pending, and
    /// only results after ER_DATENTOMUCH carry reply text.
    /// </summary>
    internal enum eRsACK
    {
        ER_WAIT = 0,
        ER_BUSY,
        ER_NOTOPEN,
        ER_ERRSPEZ,
        ER_DATENERR1,
        ER_DATENERR2,
        ER_DATENTOMUCH,
        ER_ACK,
        ER_NONE,
        ER_TO,
        ER_ERROR,
        ER_DATEN
    }

    internal enum eRSUsing
    {
        RS_FREE = 0,
        RS_USED,
        RS_FIXED
    }

    internal enum TSteuerMode
    {
        eSTintern = 0,
        eSTextern,
        eSTinternExtern,
        eSTinternPassiv
    }

    internal enum TPassivMode
    {
        ePwait4Start = 0,
        ePwait4Move,
        ePaktiv,
        ePpassiv,
        ePfree
    }

    /// <summary>
    /// One slot of the PivotObject command queue.
    /// </summary>
    internal struct tPivotAF
    {
        public string sAFSend;
        public string sAFEmpfang;
        public bool bAFBusy;
        public bool bAFisActive;
        public eRsACK eAFAck;
        public int iAFretry;
    }

    /// <summary>
    /// Keys of the premium controller panels (KRE).
    /// </summary>
    public enum ControllerKeys
    {
        ckBack,
        ckInfo,
        ckOk,
        ckLeftPanelLeft,
        ckLeftPanelRight,
        ckRightPanelLeft,
        ckRightPanelRight,
        ckWheel
    }

    public enum HeartRateDeviceType
    {
        BluetoothSmart,
        AntPlus
    }

    /// <summary>
    /// Commands of the ELNERIO BLE service that need the secured command characteristic.
    /// </summary>
    public enum ELNERIOSecuredCommands : byte
    {
        EnableWriteOperations = 1
    }

    internal static class Consts
    {
        /// <summary>
        /// Serial rates of the BR command; index 0 is the start rate.
        /// </summary>
        public static readonly int[] iBaudArr = { 9600, 19200, 38400, 57600 };

        /// <summary>
        /// Treadmill status line (pulse, speed, distance, incline, energy, mm:ss, actual speed,
        /// actual incline) to FWerte; -1 drops the value.
        /// </summary>
        public static readonly int[] cRSMAPPING_LB = { 0, 2, 3, 11, 5, 6, 7, 14, 13, -1 };

        /// <summary>
        /// Rower ES3 line (pulse, strokes per minute, distance, energy, mm:ss, actual power,
        /// strokes, average power, maximum power) to FWerte.
        /// </summary>
        public static readonly int[] cRSMAPPING_RUDER = { 0, 21, 3, 5, 6, 7, 8, 18, 19, 20 };
    }

    public delegate void CallbackProgress(int progress);
    public delegate void CallbackSearchDevice(int result, int port);
    public delegate void CallbackSearchDeviceBT(int result, long btAddr, bool isSmart);
    public delegate void CallbackSearchDeviceANT(int result, ushort deviceNumber);

    public delegate void ProgressEvent(int progress);
    public delegate void SearchDeviceEndEvent(int result, int port);
    public delegate void SearchBTDeviceEndEvent(int result, ulong btAddr, bool isSmart);
    public delegate void SearchANTDeviceEndEvent(int result, ushort deviceNumber);
    public delegate void KeyPanelEvent(KeyPanelEventArgs args);
    public delegate void ControllerEvent(ControllerEventArgs args);
    public delegate void DeviceOnlineStatusEvent(DeviceOnlineStatusEventArgs args);
    public delegate void ANTDeviceNeedsCalibrationEvent(GARVATRO.Device.ANT.ANTDevice device);
    public delegate void CommunicationLogEvent(string port, long address, bool output, string text);
}
