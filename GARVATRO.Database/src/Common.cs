//-----------------------------------------------------------------------------
using System;
using System.Resources;
using System.Runtime.CompilerServices;

using PELLERIX.BinaryPCL;
using PELLERIX.DAL;
//-----------------------------------------------------------------------------

namespace GARVATRO.Database
{
    /// <summary>
    /// Holds the shared constants and enums; TrainingValueList imports its members with a using
    /// static directive, so nested types such as ValueKey are used there without the Common prefix.
    /// </summary>
    public class Common
    {
        //---------------------------------------------------------------------
        public static bool StringToBool(string str)
        {
            // Any text that parses as an integer decides by that number alone: "5" and "-1" give
            // true, "0" gives false, and " 7 " also parses because the default integer style
            // allows surrounding white space.
            int _intVal = 0;
            // A null string fails this parse and then throws at the ToLower call below.
            if (int.TryParse(str, out _intVal))
                return _intVal != 0;
            // Only reached for text that is not an integer, so "TRUE" or "True" gives true after
            // lowering.
            if ((str.ToLower() == "true") || (str == "1"))
                return true;

            // Everything else, such as "yes" or an empty string, counts as false.
            return false;
        }
        //---------------------------------------------------------------------
        public static string EMPTY_PASSWORD = "emptyPassword";
        /// <summary>
        /// A UInt16 tops out at 65535, so with the five-digit layout the main version part can be
        /// at most 65.
        /// </summary>
        public static UInt16 BinaryExportVersion = 10007; // wichtig: nur 2 stellen Hauptversion, 3 stellen Unterversion
        //---------------------------------------------------------------------
        public enum BinaryExportTypes : int
        {
            /// <summary>
            /// These numbers identify record kinds in the binary export, and BinaryMsgType,
            /// BinaryMessageType and GARVATROBinaryCmds copy them by cast, so changing a value here
            /// changes those constants too.
            /// </summary>
            betUser = 0,
            betUserDetail = 1,
            betUserTrainingSettings = 2,
            betUserZone = 3,
            betUserWeight = 4,

            /// <summary>
            /// The training records follow the user records without a gap, from 5 to 10.
            /// </summary>
            betTraining = 5,
            betTrainingDetail = 6,
            betTrainingData = 7,
            betTrainingIPN = 8,
            betTrainingContinue = 9,
            betTrainingCoolDown = 10,

            /// <summary>
            /// The sync kinds run from 11 to 18, in pairs of a single item and its list.
            /// </summary>
            betSyncUser = 11,
            betSyncUserList = 12,
            betSyncTraining = 13,
            betSyncTrainingList = 14,
            betSyncTrack = 15,
            betSyncTrackList = 16,
            betSyncStorage = 17,
            betSyncStorageList = 18
        };
        //---------------------------------------------------------------------
        public enum BinaryExportTrainingData : int
        {
            /// <summary>
            /// Each member is a single bit, so a training data mask combines them with OR; for
            /// example betdPower | betdRPM gives 0x0003 and betdPulseArea | betdMaxPulse gives
            /// 0x1800.
            /// </summary>
            betdPower = 0x0001,
            betdRPM = 0x0002,
            betdGrade = 0x0004,
            betdGear = 0x0008,
            betdPulsePercent = 0x0010,
            betdPosition = 0x0020,

            /// <summary>
            /// These two bits sit in the same low byte as the six above, filling it up to 0x0080.
            /// </summary>
            betdAutoPower = 0x0040,
            betdRower = 0x0080,

            /// <summary>
            /// The upper flags start at 0x0800, so no member here uses 0x0100, 0x0200 or 0x0400.
            /// </summary>
            betdPulseArea = 0x0800,
            betdMaxPulse = 0x1000,
            betdRPMArea = 0x2000,
            betdRangeType = 0x4000,
            betdShadow = 0x8000
        };
        //---------------------------------------------------------------------
        // bits of the training data mask, by position (the values of BinaryExportTrainingData)
        public const uint Bit_00000000_00000001 = (uint)BinaryExportTrainingData.betdPower;
        /// <summary>
        /// Each name spells the low sixteen bits of its value in binary, high byte first; a flag is
        /// tested with (mask &amp; constant) != 0.
        /// </summary>
        public const uint Bit_00000000_00000010 = (uint)BinaryExportTrainingData.betdRPM;
        public const uint Bit_00000000_00000100 = (uint)BinaryExportTrainingData.betdGrade;
        public const uint Bit_00000000_00001000 = (uint)BinaryExportTrainingData.betdGear;
        public const uint Bit_00000000_00010000 = (uint)BinaryExportTrainingData.betdPulsePercent;
        public const uint Bit_00000000_00100000 = (uint)BinaryExportTrainingData.betdPosition;
        public const uint Bit_00000000_01000000 = (uint)BinaryExportTrainingData.betdAutoPower;
        public const uint Bit_00000000_10000000 = (uint)BinaryExportTrainingData.betdRower;
        /// <summary>
        /// The name reads 0x0800, the same bit as betdPulseArea.
        /// </summary>
        public const uint Bit_00001000_00000000 = (uint)BinaryExportTrainingData.betdPulseArea;
        public const uint Bit_00010000_00000000 = (uint)BinaryExportTrainingData.betdMaxPulse;
        public const uint Bit_00100000_00000000 = (uint)BinaryExportTrainingData.betdRPMArea;
        public const uint Bit_01000000_00000000 = (uint)BinaryExportTrainingData.betdRangeType;
        public const uint Bit_10000000_00000000 = (uint)BinaryExportTrainingData.betdShadow;
        //---------------------------------------------------------------------
        public static class BinaryMsgType
        {
            /// <summary>
            /// Evaluates to 7, the betTrainingData kind, as a short.
            /// </summary>
            public const short mtTrainingPointData = (short)BinaryExportTypes.betTrainingData;
        }
        //---------------------------------------------------------------------
        public enum BinaryMessageType : short
        {
            /// <summary>
            /// The values are 2 and 4, taken from the export kinds so that message and record
            /// numbers stay the same.
            /// </summary>
            UserTrainingSettings = (short)BinaryExportTypes.betUserTrainingSettings,
            UserWeight = (short)BinaryExportTypes.betUserWeight
        }
        //---------------------------------------------------------------------
        public enum ValueKey : int
        {
            /// <summary>
            /// TrainingValueList keeps only keys above zero and below vkLastDummy, so the camera
            /// view and device status never get a TrainingValue.
            /// </summary>
            vkCameraView = -1,
            vkDeviceStatus = -2,
            /// <summary>
            /// TrainingValueList builds each label key by cutting the first two characters of the
            /// name, so vkRPM looks up "DataLabel_RPM"; a new key needs the two-letter prefix for
            /// this to work.
            /// </summary>
            vkName = 1,
            vkTime = 2,
            vkDistance = 3,
            vkPower = 4,
            vkSpeed = 5,
            vkEnergy = 6,
            vkRPM = 7,
            vkPulse = 8,
            vkPitch = 9,
            vkGear = 10,
            vkStrokes = 11,
            vkAvPower = 12,
            vkMaxPower = 13,
            vkPulsePercent = 14,
            vkPlacement = 15,
            /// <summary>
            /// No member has the value 16, so the list of shown values holds 25 keys: 1 to 15 and
            /// 17 to 26.
            /// </summary>
            vkAutoGearPower = 17,
            vkHeight = 18,
            vkCurrentTime = 19,
            vkCurrentPower = 20,
            vkHeightUp = 21,
            vkCurrentSpeed = 22,
            vkCurrentPitch = 23,
            vkStrokesPerMinute = 24,
            vkBrakeLevel = 25,
            vkRLVSpeed = 26,

            // immer am ende halten
            vkLastDummy = 27
        }
        //---------------------------------------------------------------------
        public enum EnergyUnit : int
        {
            /// <summary>
            /// Several names share one value; Enum.Parse accepts each of them, but ToString on such
            /// a value may return any of the names that share it.
            /// </summary>
            euJ = 0,
            euKCal = 1,
            KCal = euKCal,
            // names the program uses
            kJ = euJ, Kilojoule = euJ, kCal = euKCal
        }
        //---------------------------------------------------------------------
        public enum SpeedUnit : int
        {
            /// <summary>
            /// The kmh, minkm and rev aliases map onto these three values, so code may compare
            /// either spelling.
            /// </summary>
            suRoutePerHour = 0,
            suMinutePerRoute = 1,
            suSecondsPerRoute = 2,
            // names the program uses
            kmh = suRoutePerHour, minkm = suMinutePerRoute, rev = suSecondsPerRoute
        }
        //---------------------------------------------------------------------
        public enum RouteUnit : int
        {
            /// <summary>
            /// Seven names resolve to ruKM and four to ruMeilen, so any of them can be parsed from
            /// text.
            /// </summary>
            ruKM = 0,
            ruMeilen = 1,
            KM = ruKM,
            kilometer = ruKM,
            // names the program uses
            Kilometer = ruKM, km = ruKM, Metric = ruKM, Miles = ruMeilen, miles = ruMeilen, mile = ruMeilen, Imperial = ruMeilen
        }
        //---------------------------------------------------------------------        
        public enum CourseType : int
        {
            /// <summary>
            /// Because most of the later names are aliases, a switch may not have two case labels
            /// with the same value, such as Speed and ctRunning, in one switch; the compiler
            /// rejects the duplicate.
            /// </summary>
            ctUnknown = -1,
            ctFitness = 1,
            ctHeightProfile = 2,
            ctRunning = 3,
            ctPulse = 4,
            ctSport = 5,
            ctWalking = 6,
            ctPowerDistance = 7,
            ctSpeedDistance = 8,
            ctOnline = 10,
            ctCoaching = 11,
            ctHeightProfile2 = 12,
            ctVideoTour = 13,
            ctBrakeLevel = 14,
            ctRouteNetwork = 15,
            // kinds the course library tells apart besides the ones above
            Gradient = ctSpeedDistance, GradientNoEnd = ctPowerDistance, Virtual = ctRouteNetwork, Rower = ctOnline, RowerVirtual = ctVideoTour /* the video tours of the course selection */, FreeRide = ctHeightProfile2,
            /// <summary>
            /// Aliases here point at different kinds than their names suggest, such as Graviton at
            /// ctWalking; the code uses them only as numbers.
            /// </summary>
            Program = ctFitness, CrossInterval = ctSport, Graviton = ctWalking, PulsePreset = ctPulse, PulseRange = ctSpeedDistance,
            /// <summary>
            /// The values 30 to 32 are new kinds that no ct member shares.
            /// </summary>
            Speed = ctRunning, Watt = ctPowerDistance, ActiveSlideShow = 30, AnimationTourRLV = 31, AnimationTourRLRV = 32,
            // device program files (ProgramFile)
            CT_SMART = 33, CT_EXERGAMER_2 = 34, CT_EXERGAMER_2_1 = 35, CT_EXERGAMER_3 = 36, CT_PULSEGAMER = 37,
            /// <summary>
            /// These three close the device program file range at 40.
            /// </summary>
            CT_ERGOSTECH = 38, CT_ERGOFIT = 39, CT_ERGOMETER = 40,
            // names the training controller uses for the kinds above
            FitnessTest = ctFitness,
            IPN = ctCoaching,
            COACHING = ctCoaching,
            Test = ctRouteNetwork,
            rampenCourse = ctBrakeLevel,
            IPN_SpeedTest = ctSpeedDistance,
            WalkingTest = ctRunning,
            Profile = ctRunning,
            trinomial = ctRunning,
            SpeedCheck = ctRunning,
            Walking = ctWalking,
            Compact = ctWalking,
            classicCourse = ctWalking,
            PulseStress = ctPulse,
            HeartrateControlled = ctPulse,
            Hartpunkte = ctPulse,
            PowerMapFree = ctPowerDistance,
            glockenCourse = ctPowerDistance,
            SpeedMapFree = ctSpeedDistance,
            profil = ctSpeedDistance,
            inclineCourse = ctFitness,
            freeRampenCourse = ctSport,
            GradeMapFree = ctHeightProfile,
            VIDEO = ctHeightProfile,
            Distance = ctHeightProfile,
            GPS = ctHeightProfile,
            DistanceBased = ctHeightProfile,
            CourseTypeErgometerDistance = ctHeightProfile,
            virtualCourse = ctHeightProfile,
            HillClimbing = ctHeightProfile,
            Training = ctHeightProfile,
            PowerMapFixed = ctHeightProfile2,
            SIMVIDEO = ctHeightProfile2,
            Floating = ctHeightProfile2,
            GPS3D = ctHeightProfile2,
            IntervalTraining = ctHeightProfile2,
            CourseTypeShortDistances = ctHeightProfile2,
            virtualCourseB = ctHeightProfile2,
            Race = ctHeightProfile2,
            DistanceTrsh = ctRouteNetwork,
            MOVIE = ctRouteNetwork,
            DistanceWithTimelimit = ctRouteNetwork,
            RouteBased = ctRouteNetwork,
            CourseTypeRoute = ctRouteNetwork,
            free = ctRouteNetwork,
            WindCourse = ctRouteNetwork,
            WORLDMAP = ctPowerDistance,
            GOOGLEEARTH = ctSpeedDistance,
            BrakeLevel = ctBrakeLevel,
            WBalanceTest = ctBrakeLevel,
            RowerProfile = ctFitness,
            RowerGradient = ctSport,
            RowerCompact = ctPowerDistance,
            SpeedInterval = ctWalking,
            PulseInterval = ctPowerDistance,
            /// <summary>
            /// Resolves through CrossInterval to ctSport, so Interval is 5.
            /// </summary>
            Interval = CrossInterval,
        };
        //---------------------------------------------------------------------
        public enum ElementType : int
        {
            /// <summary>
            /// The names after etCompass are aliases only; every value stays between 0 and 16.
            /// </summary>
            etUnknown = 0,
            etUserStatus = 1,
            etTraining = 2,
            etTrainingStatus = 3,
            etTrainingOverview = 4,
            etWin2D = 5,
            etWin3D = 6,
            etWinVE = 7,
            etTrainingUsers = 8,
            etWinBingMaps = 9,
            etMiniMap = 10,
            etVideoOverlay = 11,
            etMapOverlay = 12,
            etUsername = 13,
            etCameraName = 14,
            etClock = 15,
            etCompass = 16,
            // names the program uses
            Unknown = etUnknown, TrainingUserStatus = etUserStatus, TrainingGraph = etTraining, TrainingStatus = etTrainingStatus,
            /// <summary>
            /// Both the et-prefixed and the plain names resolve to the same values, for example
            /// RaceRanking and etRaceRanking are both 8.
            /// </summary>
            CourseGraph = etTrainingOverview, etCourseGraph = etTrainingOverview, RaceRanking = etTrainingUsers, etRaceRanking = etTrainingUsers,
            AnimationPosition = etWin2D, Animation = etWin3D, AnimationLink = etWinVE, AnimationMap = etWinBingMaps,
            etUserName = etUsername, etCamera = etCameraName
        }
        //---------------------------------------------------------------------
        public enum ExecuteMode : int
        {
            emNormal = 1,
            emStudioMode = 2,
            emOnlineMode = 3,
            emOnlineStudioMode = 4
        };
        //---------------------------------------------------------------------
        public enum ViewMode : int
        {
            /// <summary>
            /// The modes come in groups of three kinds, repeated at 1, 11 and 21, so within a group
            /// the last digit gives the kind.
            /// </summary>
            vmUnknown = 0,
            vmNormalTraining = 1,
            vmAnimationTraining = 2,
            vmOnlineTraining = 3,

            vmNormalTrainingV2 = 11,
            vmAnimationTrainingV2 = 12,
            vmOnlineTrainingV2 = 13,

            vmNormalTrainingV3 = 21,
            vmAnimationTrainingV3 = 22,
            vmOnlineTrainingV3 = 23,

            /// <summary>
            /// vmFullscreen takes 24, the number after the third group, and StartView is an alias
            /// for it.
            /// </summary>
            vmFullscreen = 24,
            // names the program uses
            Training = vmNormalTraining, VirtualTraining = vmAnimationTraining, StartView = vmFullscreen
        };
        //---------------------------------------------------------------------
        public enum TourConceptMode : int
        {
            tcmUnknown = 0,
            tcmNormal = 1,
            tcmLite = 2,
            tcmDemo = 3,
            tcmLiteDemo = 4,
            tcmLiteBeta = 5
        };
        //---------------------------------------------------------------------
        public enum GearSet : int
        {
            /// <summary>
            /// gsNotSet is -1 so it stays apart from the gear sets numbered from 0.
            /// </summary>
            gsNotSet = -1,
            gsRennrad = 0,
            gsTourenrad = 1,
            gsMTB = 2,
            gsRacer2014 = 3,
            gsMagnetTrainer = 4,
            gsSwingTrainer = 5,
            gsSpinbike = 6,
            gsPROFT400X = 7,
            // names the training controller uses
            NoGear = gsNotSet,
            /// <summary>
            /// These names all resolve to -1, the same as gsNotSet.
            /// </summary>
            Disabled = gsNotSet,
            Big = gsNotSet,
            Cross = gsNotSet,
            cross = gsNotSet,
            // names the program uses
            Rennrad = gsRennrad, Tourenrad = gsTourenrad, MTB = gsMTB, Racer = gsRacer2014
        };
        //---------------------------------------------------------------------
        public enum RangeTypes : int
        {
            /// <summary>
            /// TrainLengthType reuses these values by cast; rtTunnel has no counterpart there.
            /// </summary>
            rtNone = 0,
            rtTunnel = 1,
            rtHill = 2,
            rtSprint = 3,
            rtWarmUp = 4,
            rtCoolDown = 5,
            rtRecover = 6
        }
        //---------------------------------------------------------------------
        public enum BridgeMode : int
        {
            /// <summary>
            /// Values are plain positions from 0 to 4 with no aliases.
            /// </summary>
            bridge_out = 0,
            bridge_in = 1,
            bridge_edge = 2,
            bridge_edge_left = 3,
            bridge_edge_right = 4
        }
        //---------------------------------------------------------------------
        public enum UserGender : int
        {
            /// <summary>
            /// The upper-case and lower-case aliases resolve to the same two values.
            /// </summary>
            ugFemale = 0,
            ugMale = 1,
            MALE = ugMale,
            ForMan = ugMale,
            female = ugFemale, male = ugMale
        }
        //---------------------------------------------------------------------
        public enum MemorySlot : int
        {
            /// <summary>
            /// Slot 0 is the guest, then four numbered slots.
            /// </summary>
            msGuest = 0,
            msP1 = 1,
            msP2 = 2,
            msP3 = 3,
            msP4 = 4
        }
        //---------------------------------------------------------------------
        public enum FTPTrainingTypes : int
        {
            ttNone = 0,
            ttSteadyState = 1,
            ttVO2Max = 2
        }
        //---------------------------------------------------------------------
        public enum SportTypeEnum : int
        {
            stNone = 0,
            stLow = 1,
            stMid = 2,
            stHigh = 3,
            stVeryHigh = 4
        }
        //---------------------------------------------------------------------
        public enum PWCResultMode : int
        {
            /// <summary>
            /// The later PWCRM names are aliases for these four values in the same order.
            /// </summary>
            rm130 = 0,
            rm150 = 1,
            rm170 = 2,
            rmAusbelastung = 3,
            // names the training controller uses
            PWCRMUnderThreshold = rm130,
            PWCRMWholeThreshold = rm150,
            PWCRMOverThreshold = rm170,
            PWCRMMaxPulse = rmAusbelastung
        }
        //---------------------------------------------------------------------
        public enum PulseType : int
        {
            /// <summary>
            /// ptByNone is 0, so a zero value reads as no pulse type.
            /// </summary>
            ptByNone = 0,
            ptByPower = 1,
            ptBySpeed = 2,
            ptByBrakeLevel = 3
        }
        //---------------------------------------------------------------------
    }
    //---------------------------------------------------------------------
    public enum GARVATROBinaryCmds : short
    {
        /// <summary>
        /// Takes the value 3 from betUserZone as a short, so the command number matches the export
        /// record kind.
        /// </summary>
        CMD_DB_USER_ZONE = (short)Common.BinaryExportTypes.betUserZone
    }
    //---------------------------------------------------------------------
    // range types of course and training points (the values of Common.RangeTypes)
    public enum TrainLengthType : int
    {
        /// <summary>
        /// Each member is cast from RangeTypes, so MainPhase is 0 and HillEval is 2, and changing
        /// RangeTypes changes these too.
        /// </summary>
        MainPhase = (int)Common.RangeTypes.rtNone,
        HillEval = (int)Common.RangeTypes.rtHill,
        SprintEval = (int)Common.RangeTypes.rtSprint,
        WarmUp = (int)Common.RangeTypes.rtWarmUp,
        CoolDown = (int)Common.RangeTypes.rtCoolDown,
        Recover = (int)Common.RangeTypes.rtRecover
    }
}
//-----------------------------------------------------------------------------
