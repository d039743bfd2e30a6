/*
 * Declares constants for messages and for a display with keys, rings and brightness levels: public
 * enums and delegates for display elements, key codes and brightness, and internal tables of
 * message types, message positions, sub-message kinds, key masks and percentage levels. Nothing
 * here holds state or runs code, so callers combine the values themselves. Several tables mirror
 * each other: KEYMASKS repeats the eight single-bit KeyMasks values, and BRIGHTNESS repeats
 * DisplayBrightness, whose levels match PROC steps (255 = PROC_100, 125 = PROC_050, 50 = PROC_020,
 * 25 = PROC_010, 12 = PROC_005).
 */
namespace GARVATRO.ZalvevexIF {
    /// <summary>
    /// Five color targets numbered 0–4. The ring members share names with DisplayLevelElements but
    /// not numbers (ExternRingUpper is 1 here and 10 there), so convert between the two enums by
    /// name, never by casting the integer.
    /// </summary>
    public enum DisplayColorElements {
        ColorKey1,
        ExternRingUpper,
        ExternRingLower,
        InternRingUpper,
        InternRingLower
    }

    /// <summary>
    /// Fourteen members numbered 0–13 in declaration order; Button1 to Button8 take 0–7, so button
    /// n has value n-1.
    /// </summary>
    public enum DisplayLevelElements {
        Button1,
        Button2,
        Button3,
        Button4,
        Button5,
        Button6,
        Button7,
        Button8,
        ElnerioLogo,
        DisplayText,
        ExternRingUpper,
        ExternRingLower,
        InternRingUpper,
        InternRingLower

    }

    /// <summary>
    /// Each event signature carries one raw value: a byte for a read byte, the keys and the wheel,
    /// and an int for progress and for the result.
    /// </summary>
    public delegate void ByteReadEvent(byte c);
    public delegate void KeysEvent(byte keys);
    public delegate void WheelEvent(byte wheel);
    public delegate void UpdateProgressEvent(int progress);
    public delegate void UpdateDoneEvent(int result);

    /// <summary>
    /// The first eight values are single bits that together fill one byte and may be OR-ed, for
    /// example Power|RPM = 6. The wheel values 129–132 are plain codes, not bits, and 129 already
    /// contains the Plus and PulseHold bits, so test them by equality rather than with a mask.
    /// </summary>
    public enum KeyMasks
    {
        PulseHold   = 1,
        Power       = 2,
        RPM         = 4, 
        Time        = 8, 
        Pulse       = 16,
        Minus       = 32,
        OK          = 64,
        Plus        = 128,
        WheelUp     = 129,
        WheelDown   = 130,
        WheelLeft   = 131,
        WheelRight  = 132
    }

    /// <summary>
    /// Levels sit on a 0–255 scale. NotSet is -1, outside that range, so check for it before
    /// converting to a byte: an unchecked cast of -1 gives 255, the same as High.
    /// </summary>
    public enum DisplayBrightness
    {
        High = 255,
        Medium = 125,
        Low = 50,
        Lowest = 12,
        No = 0,
        Display = 25,
        LittleBit = Lowest,
        NotSet = -1
    }

    /// <summary>
    /// STX, ETX and DLE equal the ASCII control codes of those names; FALSE and TRUE are the
    /// integers 0 and 1.
    /// </summary>
    internal static class VALUES {
      public const int FALSE            =    0;
      public const int TRUE             =    1;
      public const int NO_KEY           =    0;
      public const int MAX_PACKET_SIZE  =  128;
      public const int STX              =    2;
      public const int ETX              =    3;
      public const int DLE              =   16;
    }

    /// <summary>
    /// Codes are explicit and grouped with gaps (1–38, 60, 70–72, 80, 90, 100–140, 192–225,
    /// 240–247); every value is below 256, so each fits in one byte.
    /// </summary>
    internal enum MSGTYPES {
      MSG_AUTHENTICATION          =    1,
      MSG_FIRMWARE_VERSION        =    2, 
      MSG_DEVICE_VERSION          =    3, 
      MSG_DEVICE_ID               =    4, 
      MSG_IDENTIFIER              =    5, 
      MSG_DEVICE_STATE            =    6, 
      MSG_BRAKE_MODE              =    7, 
      MSG_PULSE                   =    8, 
      MSG_RPM                     =    9, 
      MSG_POWER                   =   10, 
      MSG_CURRENT                 =   11, 
      MSG_MIN_POWER               =   12, 
      MSG_MAX_POWER               =   13, 
      MSG_SPEED                   =   14, 
      MSG_DISTANCE                =   15, 
      MSG_ENERGY                  =   16, 
      MSG_TIME                    =   17, 
      MSG_TIME_MODE               =   18, 
      MSG_FIRMWARE_MODE           =   19, 
      MSG_DEVICE_NAME             =   20, 
      MSG_SERIAL_NUMBER           =   21, 
      MSG_ARTICLE_NUMBER          =   22, 
      MSG_CALIBRATION_VERSION     =   23, 
      MSG_DEVICE_TYPE             =   24, 
      MSG_ELNERIO_DEVICE_IDENTIFIER = 25, 
      

      /// <summary>
      /// Numbering continues from 25 without a gap across the blank line.
      /// </summary>
      MSG_IN_POWER_RANGE          =   26, 
      MSG_BRAKE_LEVEL             =   27, 
      MSG_BRAKE_LEVEL_MIN         =   28, 
      MSG_BRAKE_LEVEL_MAX         =   29, 
      
      TREAD_INCLINATION_TARGET    =   30,
      TREAD_INCLINATION_CURRENT   =   31,
      TREAD_INCLINATION_MIN       =   32,
      TREAD_INCLINATION_MAX       =   33,
      TREAD_SPEED_TARGET          =   34,
      TREAD_SPEED_CURRENT         =   35,
      TREAD_SPEED_MIN             =   36,
      TREAD_SPEED_MAX             =   37,
      TREAD_SPEED_START_STOP      =   38,
        
      MSG_RPM_TRESHOLD            =   60,

      MSG_SERIAL_NO               =   70,
      MSG_BT_NAME                 =   71,
      MSG_ALT_BT_NAME             =   72,
      
      MSG_TOUCH_STATE             =   80,
      
      MSG_SWITCH_TO_GARVATRO_MODE      =   90,

       // BRAKE CONTROL  MESSAGES
      MSG_SET_BRAKE_P                   =     100,
      /// <summary>
      /// Brake-control codes run from 100 to 140; MSG_SET_BRAKE_DA at 107 comes after the request
      /// codes 101–106, so set and request codes are not separated by parity in this range.
      /// </summary>
      MSG_RQ_BRAKE_P                    =     101,
      MSG_RQ_BRAKE_DA                   =     102,
      MSG_RQ_BRAKE_RPM                  =     103,
      MSG_RQ_BRAKE_STATUSINFO           =     104,
      MSG_RQ_BRAKE_I                    =     105,
      MSG_RQ_BRAKE_SPU                  =     106,

      MSG_SET_BRAKE_DA                  =     107,
      MSG_UPDATE_VERSIONS               =     108,
      MSG_RQ_BOOT_SVN_REV               =     109,
      MSG_RQ_HW_PLAT                    =     110,
      MSG_RQ_HW_REV                     =     111,
      MSG_RQ_APP_REV                    =     112,
      MSG_RQ_SENDER                     =     113,
      MSG_SET_BRAKE_SLEEP               =     114,
      
      MSG_UPDATE_BRAKE_INFO_VALUES_0    =     115,
      MSG_UPDATE_BRAKE_INFO_VALUES_1    =     116,
      MSG_UPDATE_BRAKE_INFO_VALUES_2    =     117,
      MSG_UPDATE_BRAKE_INFO_VALUES_3    =     118,


      MSG_RQ_BRAKE_INFO_0_CAL_TYPE      =     119,
      MSG_RQ_BRAKE_INFO_0_SW_TYPE       =     120,
                                        
      MSG_RQ_BRAKE_INFO_0_MIN_WATT      =     121,
      MSG_RQ_BRAKE_INFO_0_MAX_WATT      =     122,
      MSG_RQ_BRAKE_INFO_0_STD_ENERGY    =     123,
      MSG_RQ_BRAKE_INFO_0_STD_METRIC    =     124,
      
      MSG_RQ_BRAKE_INFO_0_ROT_ALLOWED   =     125,
      
      MSG_RQ_BRAKE_INFO_1               =     126,
      MSG_RQ_BRAKE_INFO_2               =     127,
                                        
      MSG_RQ_BRAKE_INFO_3_TRANS_SPU     =     128,
      MSG_RQ_BRAKE_INFO_3_TRANS_ENC     =     129,
      MSG_RQ_BRAKE_INFO_3_RPM2MM        =     130,
      MSG_RQ_BRAKE_INFO_3_PHYSIC2PHYSIO =     131,
      MSG_RQ_BRAKE_INFO_3_WATT_PER_SECOND = 132,
      MSG_RQ_BRAKE_INFO_3_DA_PER_SECOND   = 133,

      /// <summary>
      /// From 134 to 139 the codes form update/request pairs: each update code is even and its
      /// request is the next odd value.
      /// </summary>
      MSG_UPDATE_IMAX                   =     134,
      MSG_RQ_IMAX                       =     135,

      MSG_UPDATE_I_KORR                 =     136,
      MSG_RQ_I_KORR                     =     137,

      /// <summary>
      /// These serial-number codes are distinct from MSG_SERIAL_NO at 70.
      /// </summary>
      MSG_UPDATE_SERIAL_NO              =     138,
      MSG_RQ_SERIAL_NO                  =     139,
      
      MSG_RESET                         =     140,
      
      
      /// <summary>
      /// Rower codes occupy three blocks: 192–193, 208–213 and 224–225.
      /// </summary>
      MSG_ROWER_RW_BRAKE_LEVEL          =     192,
      MSG_ROWER_RW_SETUP                =     193,

      MSG_ROWER_R_MIN_BRAKE_LEVEL       =     208,
      MSG_ROWER_R_MAX_BRAKE_LEVEL       =     209,
      
      MSG_ROWER_R_VERSIONS              =     210,
      MSG_ROWER_R_AUX_VALUES            =     211,
      MSG_ROWER_R_RESP_INFO_0           =     212,
      MSG_ROWER_R_RESP_INFO_3           =     213,
                                        
      MSG_ROWER_R_STATUS                =     224,
      MSG_ROWER_R_GRAPHDATA             =     225,

      // SLINE COMMANDS
      SLINE_W_CHARS             =     240,
      /// <summary>
      /// The SLINE write codes run consecutively from 240 to 247, the highest MSGTYPES value.
      /// </summary>
      SLINE_W_UNITS             =     241,
      SLINE_W_KEY_LEVELS        =     242,
      SLINE_W_KEY_COLORS        =     243,
      SLINE_W_RING_LEVELS       =     244,
      SLINE_W_RING_COLORS       =     245,
      SLINE_W_MISC_LEVELS       =     246,
      SLINE_W_MISC_COLORS       =     247,


    }


    /// <summary>
    /// Consecutive positions 0–5: the two ID entries, the sub-type and the two PL entries take 0–4,
    /// so the payload starts at 5.
    /// </summary>
    internal enum MSGIDX {
      MSGIDX_ID1                =       0,
      MSGIDX_ID2                =       1,
      MSGIDX_SUB                =       2,
      MSGIDX_PL1                =       3,
      MSGIDX_PL2                =       4,
      MSGIDX_PAYLOAD            =       5
    }

    /// <summary>
    /// Numbering starts at 1, so default(SUBMSGTYPES), which is 0, matches no named kind.
    /// </summary>
    internal enum SUBMSGTYPES {
      SUBMSG_READ               =       1,
      SUBMSG_WRITE              =       2,
      SUBMSG_ANSWER             =       3,
      SUBMSG_STATUS             =       4,
      SUBMSG_ERROR              =       5,
      SUBMSG_RESET              =       6
    }

    /// <summary>
    /// Holds the same numbers as DisplayBrightness without NotSet, under internal names.
    /// </summary>
    internal enum BRIGHTNESS {
      HIGH_BRIGHTNESS              =     255,
      MED_BRIGHTNESS               =     125,
      LOW_BRIGHTNESS               =      50,
      LOWEST_BRIGHTNESS            =      12,
      NO_BRIGHTNESS                =       0,
      DISPLAY_BRIGHTNESS           =      25,
    }
    
    /// <summary>
    /// Repeats the single-bit KeyMasks values. The combined masks are POWER_RPM_MASK = 2|4 = 6 and
    /// TIME_PULSE_MASK = 8|16 = 24, so one AND tests for either key of the pair.
    /// </summary>
    internal enum KEYMASKS {
      PULSEHOLD_MASK               =     1,
      POWER_MASK                   =     2,
      RPM_MASK                     =     4, 
      TIME_MASK                    =     8, 
      PULSE_MASK                   =    16,
      MINUS_MASK                   =    32,
      OK_MASK                      =    64,
      PLUS_MASK                    =   128,
      
      POWER_RPM_MASK               =     POWER_MASK | RPM_MASK,
      TIME_PULSE_MASK              =     TIME_MASK | PULSE_MASK,
    } 
    
    /// <summary>
    /// Percentage steps on a 0–255 scale: each ten percent adds 25 (PROC_040 = 4 × 25 = 100), five
    /// percent is half a step rounded down to 12, and 100 percent is 255 rather than 250, the
    /// largest byte value.
    /// </summary>
    internal static class PROC {
      internal const int PROC_100 = 255;
      internal const int PROC_090 = 225;
      internal const int PROC_080 = 200;
      internal const int PROC_070 = 175;
      internal const int PROC_060 = 150;
      internal const int PROC_050 = 125;
      internal const int PROC_040 = 100;
      internal const int PROC_030 =  75;
      internal const int PROC_020 =  50;
      internal const int PROC_010 =  25;
      internal const int PROC_005 =  12;
      internal const int PROC_000 =   0;
    }
    
    /// <summary>
    /// NO_EVENT is 0, the enum's default, so an unset value reads as no event.
    /// </summary>
    internal enum EVENTTYPES {
      NO_EVENT                     =     0,
      PACKET_EVENT                 =     1
    }
    
}
