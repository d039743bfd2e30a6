/*
 * Gives the client and server protocol its shared integer codes: negative values for errors,
 * positive values for message types, and one object type. It also keeps a static table from each
 * error code to the name of its constant, as text. That table starts empty and is filled only when
 * initErrorMapping runs, so lookups made before that call find no entry. The constants are
 * compile-time values and need no setup.
 */
using System.Collections.Generic;

namespace GARVATRO.OnlineClient
{
    /// <summary>
    /// Holds only constants and static members, so an instance carries no state of its own.
    /// </summary>
    public class MessageTypes
    {
        /// <summary>
        /// The error codes run from -1 to -28 with none repeated, and every one is below zero. That
        /// keeps them apart from the message types, which are all positive.
        /// </summary>
        public const int ERROR_TYPE_COMMON = -1;
        public const int ERROR_TYPE_LOGIN = -2;
        public const int ERROR_TYPE_PACKET = -3;
        public const int ERROR_TYPE_NOTLOGGEDIN = -4;
        public const int ERROR_TYPE_NOTENOUGHPARAMETER = -5;
        public const int ERROR_TYPE_CANNOTCREATERACE = -6;
        public const int ERROR_TYPE_RACENOTFOUND = -7;
        public const int ERROR_TYPE_NOTINRACE = -8;
        public const int ERROR_TYPE_NOTRACECREATOR = -9;
        public const int ERROR_TYPE_CANNOTUPDATERACE = -10;
        public const int ERROR_TYPE_WRONGVERSION = -11;
        public const int ERROR_TYPE_FIRSTSETVERSION = -12;
        public const int ERROR_TYPE_NAMEINUSE = -13;
        public const int ERROR_TYPE_NOSELFKICK = -14;
        public const int ERROR_TYPE_WRONGPASSWORD = -15;
        public const int ERROR_TYPE_RACENAMEINUSE = -16;
        public const int ERROR_TYPE_INRACE = -17;
        public const int ERROR_TYPE_RACEFULL = -18;
        public const int ERROR_TYPE_NOTALLUSERSSTARTED = -19;
        public const int ERROR_TYPE_NOTENOUGHMEMBERS = -20;
        public const int ERROR_TYPE_DATABASE = -21;
        public const int ERROR_TYPE_NOTREADY = -22;
        public const int ERROR_TYPE_BOTERROR = -23;
        public const int ERROR_TYPE_NOBOTINGROUPRACE = -24;
        public const int ERROR_TYPE_NOMOREBOTS = -25;
        /// <summary>
        /// Declared out of numeric order: -26 and -27 follow below, so read the values and not the
        /// position.
        /// </summary>
        public const int ERROR_TYPE_KWTTOOLD = -28;
        
        public const int ERROR_TYPE_STUDIOLOGIN = -26;
        public const int ERROR_TYPE_STUDIONAMEINUSE = -27;

        /// <summary>
        /// The value 52 is not used by any message type below, so it cannot collide with one.
        /// </summary>
        public const int OBJECT_TYPE_COURSE = 52;

        public const int MESSAGE_TYPE_LOGIN = 1;
        public const int MESSAGE_TYPE_LOGGEDIN = 2;

        public const int MESSAGE_TYPE_LISTMYGROUPS = 3;
        /// <summary>
        /// These three codes are not consecutive (4, 46, 47), so a related code cannot be derived
        /// by adding one to its neighbour.
        /// </summary>
        public const int MESSAGE_TYPE_MYGROUPLIST_BEGIN = 4;
        public const int MESSAGE_TYPE_MYGROUPLIST_LINE = 46;
        public const int MESSAGE_TYPE_MYGROUPLIST_END = 47;

        public const int MESSAGE_TYPE_CREATERACE = 5;
        public const int MESSAGE_TYPE_RACECREATED = 6;

        public const int MESSAGE_TYPE_JOINRACE = 7;
        public const int MESSAGE_TYPE_RACEJOINED = 8;
        public const int MESSAGE_TYPE_LEAVERACE = 9;
        public const int MESSAGE_TYPE_RACELEAVED = 10;

        public const int MESSAGE_TYPE_UPDATERACE = 11;
        public const int MESSAGE_TYPE_RACEUPDATED = 12;

        public const int MESSAGE_TYPE_KICKUSER = 13;
        public const int MESSAGE_TYPE_USERKICKED = 14;

        public const int MESSAGE_TYPE_CHAT = 15;
        public const int MESSAGE_TYPE_CHATMSG = 16;

        public const int MESSAGE_TYPE_RACECANSTART = 17;
        /// <summary>
        /// Code 18 is not assigned anywhere in this class.
        /// </summary>
        public const int MESSAGE_TYPE_STARTRACE = 19;
        public const int MESSAGE_TYPE_RACESTARTED = 20;

        public const int MESSAGE_TYPE_RACEDATA = 21;
        public const int MESSAGE_TYPE_USERFINISHED = 23;
        public const int MESSAGE_TYPE_RACEFINISHED = 26;
        public const int MESSAGE_TYPE_RACEINFO = 28;

        public const int MESSAGE_TYPE_GETCOURSE = 29;
        public const int MESSAGE_TYPE_COURSE = 30;
        public const int MESSAGE_TYPE_HASCOURSE = 53;

        public const int MESSAGE_TYPE_LISTRACES = 31;
        /// <summary>
        /// Codes 32 to 34 are consecutive, but NEWRACEINLIST and RACEDELETED further down use 41
        /// and 43.
        /// </summary>
        public const int MESSAGE_TYPE_RACELIST_BEGIN = 32;
        public const int MESSAGE_TYPE_RACELIST_LINE = 33;
        public const int MESSAGE_TYPE_RACELIST_END = 34;
        public const int MESSAGE_TYPE_NEWRACEINLIST = 41;
        public const int MESSAGE_TYPE_RACEDELETED = 43;

        public const int MESSAGE_TYPE_LISTUSEROFRACE = 35;
        /// <summary>
        /// LISTUSERS sits at 44, away from the 35 to 38 block around it.
        /// </summary>
        public const int MESSAGE_TYPE_LISTUSERS = 44;
        public const int MESSAGE_TYPE_USERLIST_BEGIN = 36;
        public const int MESSAGE_TYPE_USERLIST_LINE = 37;
        public const int MESSAGE_TYPE_USERLIST_END = 38;
        public const int MESSAGE_TYPE_NEWUSER = 45;
        public const int MESSAGE_TYPE_DELUSER = 42;

        public const int MESSAGE_TYPE_VERSION = 39;
        public const int MESSAGE_TYPE_VERSIONOK = 40;

        public const int MESSAGE_TYPE_CREATORCANSTART = 48;
        public const int MESSAGE_TYPE_READYFORRACE = 49;
        
        public const int MESSAGE_TYPE_PING = 50;

        public const int MESSAGE_TYPE_RACE_TIME = 54;
        public const int MESSAGE_TYPE_RACE_COUNTDOWN = 55;
        public const int MESSAGE_TYPE_RACEREJOINED = 56;

        public const int MESSAGE_TYPE_USERDEVICE = 57;
        public const int MESSAGE_TYPE_USERDATA = 58;
        public const int MESSAGE_TYPE_RACEUSERDATA = 59;
        public const int MESSAGE_TYPE_CALLBOT = 60;

        public const int MESSAGE_TYPE_STUDIOLOGIN = 61;
        public const int MESSAGE_TYPE_STUDIOLOGGEDIN = 62;
        /// <summary>
        /// Code 63 is skipped between STUDIOLOGGEDIN (62) and this value (64).
        /// </summary>
        public const int MESSAGE_TYPE_STUDIORACEDATA = 64;
        public const int MESSAGE_TYPE_RACEDATA2 = 65;
        public const int MESSAGE_TYPE_STUDIORACEDATA2 = 66;

        public const int MESSAGE_TYPE_RACEDATA_ROWER = 67;
        public const int MESSAGE_TYPE_STUDIORACEDATA_ROWER = 68;

        public const int MESSAGE_TYPE_STARTCOUNTDOWN = 69;

        /// <summary>
        /// The V2 chat pair (70 and 71) has separate codes from the older CHAT and CHATMSG pair (15
        /// and 16), so the two formats can be told apart by number.
        /// </summary>
        public const int MESSAGE_TYPE_CHAT_V2 = 70;
        public const int MESSAGE_TYPE_CHATMSG_V2 = 71;

        /// <summary>
        /// The key is an error code and the value is the name of its constant as text, for example
        /// -7 maps to "ERROR_TYPE_RACENOTFOUND". Reading an absent key with the indexer throws
        /// KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static Dictionary<int, string> ErrorMapping = new Dictionary<int, string>();        

        /// <summary>
        /// Adds one entry for each of the 28 ERROR_TYPE constants. It assigns through the indexer,
        /// so a repeated key would overwrite its entry instead of throwing as Add would.
        /// </summary>
        public static void initErrorMapping()
        {
            // Clearing first means that calling the method again leaves the same 28 entries. It
            // also drops any entry added to the public table from elsewhere since the last call.
            ErrorMapping.Clear();
            ErrorMapping[ERROR_TYPE_COMMON] = "ERROR_TYPE_COMMON";
            ErrorMapping[ERROR_TYPE_LOGIN] = "ERROR_TYPE_LOGIN";
            ErrorMapping[ERROR_TYPE_PACKET] = "ERROR_TYPE_PACKET";
            ErrorMapping[ERROR_TYPE_NOTLOGGEDIN] = "ERROR_TYPE_NOTLOGGEDIN";
            ErrorMapping[ERROR_TYPE_NOTENOUGHPARAMETER] = "ERROR_TYPE_NOTENOUGHPARAMETER";
            ErrorMapping[ERROR_TYPE_CANNOTCREATERACE] = "ERROR_TYPE_CANNOTCREATERACE";
            ErrorMapping[ERROR_TYPE_RACENOTFOUND] = "ERROR_TYPE_RACENOTFOUND";
            ErrorMapping[ERROR_TYPE_NOTINRACE] = "ERROR_TYPE_NOTINRACE";
            ErrorMapping[ERROR_TYPE_NOTRACECREATOR] = "ERROR_TYPE_NOTRACECREATOR";
            ErrorMapping[ERROR_TYPE_CANNOTUPDATERACE] = "ERROR_TYPE_CANNOTUPDATERACE";
            ErrorMapping[ERROR_TYPE_WRONGVERSION] = "ERROR_TYPE_WRONGVERSION";
            ErrorMapping[ERROR_TYPE_FIRSTSETVERSION] = "ERROR_TYPE_FIRSTSETVERSION";
            ErrorMapping[ERROR_TYPE_NAMEINUSE] = "ERROR_TYPE_NAMEINUSE";
            ErrorMapping[ERROR_TYPE_NOSELFKICK] = "ERROR_TYPE_NOSELFKICK";
            ErrorMapping[ERROR_TYPE_WRONGPASSWORD] = "ERROR_TYPE_WRONGPASSWORD";
            ErrorMapping[ERROR_TYPE_RACENAMEINUSE] = "ERROR_TYPE_RACENAMEINUSE";
            ErrorMapping[ERROR_TYPE_INRACE] = "ERROR_TYPE_INRACE";
            ErrorMapping[ERROR_TYPE_RACEFULL] = "ERROR_TYPE_RACEFULL";
            ErrorMapping[ERROR_TYPE_NOTALLUSERSSTARTED] = "ERROR_TYPE_NOTALLUSERSSTARTED";
            ErrorMapping[ERROR_TYPE_NOTENOUGHMEMBERS] = "ERROR_TYPE_NOTENOUGHMEMBERS";
            ErrorMapping[ERROR_TYPE_DATABASE] = "ERROR_TYPE_DATABASE";
            ErrorMapping[ERROR_TYPE_NOTREADY] = "ERROR_TYPE_NOTREADY";
            ErrorMapping[ERROR_TYPE_BOTERROR] = "ERROR_TYPE_BOTERROR";
            ErrorMapping[ERROR_TYPE_NOBOTINGROUPRACE] = "ERROR_TYPE_NOBOTINGROUPRACE";
            ErrorMapping[ERROR_TYPE_NOMOREBOTS] = "ERROR_TYPE_NOMOREBOTS";
            // The order of insertion has no effect on lookups. The studio codes (-26 and -27) go
            // in before -28 here, just as they are declared.
            ErrorMapping[ERROR_TYPE_STUDIOLOGIN] = "ERROR_TYPE_STUDIOLOGIN";
            ErrorMapping[ERROR_TYPE_STUDIONAMEINUSE] = "ERROR_TYPE_STUDIONAMEINUSE";
            ErrorMapping[ERROR_TYPE_KWTTOOLD] = "ERROR_TYPE_KWTTOOLD";

        }
    }
}
