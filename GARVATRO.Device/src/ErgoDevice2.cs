/*
 * Exposes a flat, handle-based API over the shared ConnectionList and the DeviceFactory device
 * table, through one lazily created instance. Most public methods follow one pattern: InitFkt
 * clears the global code in Globals and validates the handle. The body then stores either an error
 * (negative) or a result (zero or positive) with Globals.SetError. ExitFkt or bExitFkt reads that
 * code back as the return value. Handles are positions in ConnectionList.list. Position 0 is
 * created by the constructor and serves as the search slot, so configured devices start at handle
 * 1, and changes to them are persisted with SaveKonfig.
 */
using System;
using System.Threading;

using GARVATRO.DeviceList;

namespace GARVATRO.Device
{
    /// <summary>
    /// Implementation of a DLLDevice
    /// </summary>
    internal class ErgoDevice2
    {
        //====================================================================
        // Diverses
        //====================================================================
        //=== Untergrenze einer Fehlermeldung ================================
        public const int ERR_OK      = 0;	// kein Fehler aufgetreten
        /// <summary>
        /// Negative values are failures. Globals holds a single code that doubles as the result
        /// channel, so methods returning ExitFkt can also yield a count, handle or value that is
        /// zero or positive.
        /// </summary>
        public const int ERR_COMMON = -1;	// Fehler (allgemein)
        public const int ERR_HANDLE = -2;   // Gerätehandle ungültig
        public const int ERR_PAR1	= -3;	// ungültiger Wert im 1.Parameter
        public const int ERR_PAR2 	= -4;   // ungültiger Wert im 2.Parameter
        public const int ERR_PAR3 	= -23;  // ungültiger Wert im 3.Parameter
        public const int ERR_GLISTE = -5;   // Gerätetabelle: 
        public const int ERR_VLISTE = -6;   // Inhalt Konfigurationsdatei (teilweise) ungültig
        public const int ERR_ABORT  = -10;  // Abbruch selbst auslösen;

        public const int ERR_NOPORT	 = -11;	// Com-Port nicht frei
        public const int ERR_USEDPORT  = -12;	// hängt an irgend einem
        public const int ERR_NOELNERIO = -13;	// kein Gerät des Herstellers
        public const int ERR_ILLELNERIO= -14;	// kein bekanntes Gerät des Herstellers
        public const int ERR_OLDELNERIO= -15;	// Firmware veraltet

        public const int ERR_GOFFLINE= -20;     // Gerät antwortet nicht
        public const int ERR_GWRONG  = -21;   	// anderes Gerät 
        public const int ERR_GNOPORT = -22;     // Port nicht verfügbar

        public const int ERR_SUCCESS	=-30;	// Kommando Erfolgreich

        // Optionen für Training
        public const int TSTOPT_SPEEDEXT = 0x0002; // Daten kommen von externem Geschwindigkeitssensor
        /// <summary>
        /// Single bits, so they can be ORed together; AttachToConnected ORs TSTOPT_SPEEDEXT into
        /// the panel flags of handle 0.
        /// </summary>
        public const int TSTOPT_PITCHEXT = 0x0004; // Daten kommen von externem Tretfrequenzsensor

        // Informationsoptionen mit Rückgabe als String
        public const int TSIT_GeraetIDinfo = 10;  // IDs (ECP) vom Trainer
        public const int TSIT_GeraetIDinfoStored = 11;  // IDs (ECP) vom Trainer aus Speicher
        public const int TSIT_GeraetIDDetection = 12;  // Gerätedetektion durchführen

        #region Variable

        // Zur Fehlereingrenzung
        private string sAktFkt;
        /// <summary>
        /// Name and handle of the call in progress, written by InitFkt on every entry.
        /// </summary>
        private int iAktHandle;

        /// <summary>
        /// Created on the first getSingleton. killSingleton drops the reference, so the next
        /// getSingleton builds a new instance and runs the constructor, with its ErzeugeVerbindung
        /// call, again.
        /// </summary>
        protected static ErgoDevice2 singleton; // one and only instance

        /// <summary>
        /// Sentinel for calls without a handle: InitFkt skips the range check when it sees this
        /// value, so it must stay outside the handle range 0..list.Count-1.
        /// </summary>
        public const int cNOHANDLE = 12345678;
        public const int cKursDatenBlockSizeXML = 99999;    // any big number equal to both, TP2250 and TP2270 (official value for XML courses)

        /// <summary>
        /// Returned by getTrainerInfoListe and getTrainerInfoID when the index or info type is
        /// rejected, or when TIT_NONE is asked for.
        /// </summary>
        public const double cNOVALUE = -1.0;    // for TrainerInfo

        #endregion Variable

        #region Main Functions

        /// <summary>
        /// Lazily creates the instance; because the constructor adds slot 0 to ConnectionList, the
        /// first call also sets up the search slot.
        /// </summary>
        public static ErgoDevice2 getSingleton()
        {
            if (singleton == null)
            {
                singleton = new ErgoDevice2();
            }
            return singleton;
        }

        /// <summary>
        /// Only clears the reference; no port is closed here, CloseInterfaces does that.
        /// </summary>
        public void killSingleton()
        {
            singleton = null;
        }

        /// <summary>
        /// Goes through InitFkt and ExitFkt only to reset the global code; the reported version is
        /// the constant 1.0.
        /// </summary>
        public double getDLLVersion()
        {
            InitFkt("getDLLVersion", cNOHANDLE);
            double ret = 1.0;
            ExitFkt();
            return ret;
        }

        /// <summary>
        /// Stores the path on the shared ConnectionList and always reports success; the file is not
        /// opened here.
        /// </summary>
        public bool setConfigFile(string filename)
        {
            ConnectionList.getInstance().ConfigFile = filename;
            return true;
        }

        public bool setDataFile(string filename)
        {
            return true;
        }

        // Initialisierung der Trainerliste einmal am Anfang
        public bool Init()
        {
            // Rebuilds the connection list. Entries are removed from the end down to index 1, so
            // the search slot at index 0 survives and a removal never shifts an index still to be
            // visited. Example: with 4 entries, indexes 3, 2 and 1 are removed, leaving 1 entry.
            InitFkt("Init", cNOHANDLE);

            // Die Liste wird von Anfang an aufgebaut
            for (int i = ConnectionList.getInstance().list.Count - 1; i > 0; i--)
            {
                ConnectionList.getInstance().list.RemoveAt(i);
            }
            // A failed LoadKonfig only sets ERR_VLISTE; the list is not cleared again, and
            // bExitFkt turns the negative code into false.
            if (!ConnectionList.getInstance().LoadKonfig())
            {
                Globals.SetError(ERR_VLISTE);
            }
            return bExitFkt();
        }

        /// <summary>
        /// Closes every port known to PortList, whichever connection uses it; the global code is
        /// neither set nor reset.
        /// </summary>
        public void CloseInterfaces()
        {
            for (int i = 0; i < PortList.getInstance().list.Count; i++)
            {
                PortList.getInstance().list[i].ClosePort(true);
            }
        }

        #endregion Main Functions

        #region Error Functions
        /// <summary>
        /// Clamps to ERR_OK or below, so result values that other calls left in the shared code
        /// read as 0 here. Example: after getHandle(2) stored 2, this returns 0.
        /// </summary>
        public int getLastErrorCode()
        {
            return Math.Min(ERR_OK, Globals.GetiError());
        }

        /// <summary>
        /// Maps the current code to its message. Zero and positive result values yield an empty
        /// string. Negative codes without their own case fall to the default, e.g. -99 gives
        /// "Unbekannter Fehler -99".
        /// </summary>
        public string getLastErrorCodeText()
        {
            string ret = "";

            int iCode = Globals.GetiError();
            switch (iCode)
            {
                case ERR_OK:
                    ret = "";
                    break;
                case ERR_COMMON:
                    ret = "Fehler (allgemein)";
                    break;
                case ERR_HANDLE: // = -2;   // Gerätehandle ungültig
                    ret = "Gerätehandle ungültig";
                    break;
                case ERR_PAR1: // = -3;	// ungültiger Wert im 1.Parameter
                    ret = "ungültiger Wert im 1.Parameter";
                    break;
                case ERR_PAR2: // = -4;   // ungültiger Wert im 2.Parameter
                    ret = "ungültiger Wert im 2.Parameter";
                    break;
                case ERR_GLISTE: // = -5;   // Geräteliste: 
                    ret = "Geräteliste: ";
                    break;
                case ERR_VLISTE: // = -6;   // Inhalt Konfigurationsdatei (teilweise) ungültig
                    ret = "Inhalt Konfigurationsdatei (teilweise) ungültig";
                    break;
                case ERR_ABORT: // = -10;  // durch TP_STOP_LASTDEVICE ausgelöster Abbruch;
                    ret = "Comport nicht frei, Weitersuche unsinnig";
                    break;
                case ERR_NOPORT: // = -11;	// Com-Port nicht frei
                    ret = "Comport nicht frei";
                    break;
                case ERR_USEDPORT: // = -12;	// hängt an irgend einem
                    ret = "Comport bereits von uns verwendet";
                    break;
                case ERR_NOELNERIO: // = -13;	// kein Gerät des Herstellers
                    ret = "Comport verfügbar, kein Gerät/TP gefunden";
                    break;
                case ERR_ILLELNERIO: // = -14;	// kein bekanntes Gerät des Herstellers
                    ret = "vermutlich ein Elneriogerät, aber unbekannt";
                    break;
                case ERR_OLDELNERIO: // = -15;	// Firmware veraltet
                    ret = "ein Elneriogerät, aber veraltet";
                    break;
                case ERR_GOFFLINE: // = -20;     // Gerät antwortet nicht
                    ret = "Gerät antwortet nicht";
                    break;
                case ERR_GWRONG: // = -21;   	// anderes Gerät 
                    ret = "anderes Gerät als das konfigurierte";
                    break;
                case ERR_GNOPORT: // = -22;     // Port nicht verfügbar
                    ret = "Comport nicht verfügbar";
                    break;
                case ERR_SUCCESS: // =-30;	// Kommando Erfolgreich
                    ret = "Erfolg";
                    break;

                default:
                    if (Globals.GetiError() < 0)
                    {
                        ret = "Unbekannter Fehler " + Globals.GetiError();
                    }
                    break;
            }
            return ret;
        }

        #endregion Error Functions

        #region Connected Functions
        /// <summary>
        /// Subtracts one from the device table size, so a table of 5 entries reports 4; the count
        /// is returned directly, not through the global code.
        /// </summary>
        public int getNumTrainerTypes()
        {
            InitFkt("getNumTrainerTypes", cNOHANDLE);
            int ret = DeviceFactory.DeviceList.Devices.Count - 1;
            ExitFkt();
            return ret;
        }

        /// <summary>
        /// For info types below TSIT_GeraetIDinfo, the index selects a device table entry and its
        /// class. For higher values, the same index is reused as a connection handle, and the
        /// string comes from that connection's RS232 object. Example: index 2 with
        /// TSIT_GeraetIDinfoStored returns handle 2's InfoString(true, true). Even for the
        /// handle-based types, the index must also be valid in the device table.
        /// </summary>
        public string getTrainerStringInfoListe(int index, TrainerStringInfoType iTSIT_InfoNr)
        {
            #region Logging
            string aktFkt = "getTrainerStringInfoListe " + index;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            string ret = "";
            if (index < 0 || index >= DeviceFactory.DeviceList.Devices.Count)
            {
                Globals.SetError(ERR_PAR1);
            }
            else
            {
                // The class is looked up before the switch but is only used for the class and
                // group names.
                GARVATRO.DeviceList.Device akt = DeviceFactory.DeviceList.Devices[index];
                DeviceClass akcls = DeviceFactory.DeviceList.getClassByName(akt.ClassName);
                if ((int)iTSIT_InfoNr < TSIT_GeraetIDinfo)
                {
                    switch (iTSIT_InfoNr)
                    {
                        case TrainerStringInfoType.TSIT_TrainerBez:
                            ret = akt.DeviceName;
                            break;
                        case TrainerStringInfoType.TSIT_ClassBez:
                            ret = akcls.Name;
                            break;
                        case TrainerStringInfoType.TSIT_GruppenBez:
                            ret = akcls.DirectoryName;
                            break;
                        case TrainerStringInfoType.TSIT_TrainerFlags:
                            ret = akt.Info;
                            break;
                        case TrainerStringInfoType.TSIT_NONE:
                            break;
                        // Types below 10 without a case are a bad second parameter; ret stays
                        // empty.
                        default:
                            Globals.SetError(ERR_PAR2);
                            break;
                    }
                }
                else
                {
                    int index2 = index;
                    // On an invalid handle the error is set and the switch below is skipped.
                    if (index2 < 0 || index2 >= ConnectionList.getInstance().list.Count)
                    {
                        Globals.SetError(ERR_HANDLE);
                    }
                    else switch ((int)iTSIT_InfoNr)
                    {
                        // Types above TSIT_GeraetIDDetection match no case and return an empty
                        // string without setting an error.
                        case TSIT_GeraetIDinfo:
                            ret = ConnectionList.getInstance().GetItem(index2).GetRS232().InfoString(true, false);
                            break;
                        case TSIT_GeraetIDinfoStored:
                            ret = ConnectionList.getInstance().GetItem(index2).GetRS232().InfoString(true, true);
                            break;
                        case TSIT_GeraetIDDetection:
                            ret = ConnectionList.getInstance().GetItem(index2).GetRS232().InfoID(true);
                            break;
                    }
                }
            }
            // The return value of ExitFkt is discarded here; any error stays in Globals for
            // getLastErrorCode.
            ExitFkt(Globals.DebugFlag(2), ret);
            return ret;
        }

        /// <summary>
        /// Accepts IDs 0..254, turns the ID into a table index and delegates. The nested call runs
        /// InitFkt again, which resets the code and the recorded function name. The code seen
        /// afterwards is therefore the nested call's, e.g. ERR_PAR1 when the lookup yields an index
        /// outside the table.
        /// </summary>
        public string getTrainerStringInfoID(int GeraeteID, TrainerStringInfoType iTSIT_InfoNr)
        {
            #region Logging
            string aktFkt = "getTrainerStringInfoID " + GeraeteID;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            string ret = "";
            if (GeraeteID < 0 || GeraeteID > 254)
            {
                Globals.SetError(ERR_PAR1);
            }
            else
            {
                ret = getTrainerStringInfoListe(DeviceFactory.DeviceList.getDeviceIndexByID(GeraeteID), iTSIT_InfoNr);
            }
            ExitFkt((Globals.DebugFlag(2)), ret);
            return ret;
        }

        /// <summary>
        /// Returns cNOVALUE for an out-of-range index. Range values are divided by the class
        /// Divisor, and inclinations are divided by 10.0, so a MaxInclination of 150 reports 15.0.
        /// The other cases pass their field through unchanged.
        /// </summary>
        public double getTrainerInfoListe(int index, TrainerInfoType iTIT_InfoNr)
        {
            #region Logging
            string aktFkt = "getTrainerInfoListe " + index;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            double ret = cNOVALUE;
            if (index < 0 || index >= DeviceFactory.DeviceList.Devices.Count)
            {
                Globals.SetError(ERR_PAR1);
            }
            else
            {
                GARVATRO.DeviceList.Device akt = DeviceFactory.DeviceList.Devices[index];
                DeviceClass akcls = DeviceFactory.DeviceList.getClassByName(akt.ClassName);
                switch (iTIT_InfoNr)
                {
                    case TrainerInfoType.TIT_NONE:
                        break;
                    case TrainerInfoType.TIT_TrainerID:
                        ret = akt.DeviceID;
                        break;
                    case TrainerInfoType.TIT_MinValue:
                        ret = akcls.MinValue / akcls.Divisor;
                        break;
                    case TrainerInfoType.TIT_MaxValue:
                        ret = akcls.MaxValue / akcls.Divisor;
                        break;
                    case TrainerInfoType.TIT_ValueStep:
                        ret = akcls.StepWidth / akcls.Divisor;
                        break;
                    case TrainerInfoType.TIT_MinInclination:
                        ret = akcls.MinInclination / 10.0;
                        break;
                    case TrainerInfoType.TIT_MaxInclination:
                        ret = akcls.MaxInclination / 10.0;
                        break;
                    case TrainerInfoType.TIT_DeviceType:
                        ret = akcls.DeviceTypeInt;
                        break;
                    case TrainerInfoType.TIT_DeviceClassIdx:
                        ret = akcls.LanguageIndex;
                        break;
                    case TrainerInfoType.TIT_SPEED60RPM:
                        ret = akcls.NormSpeed60RPM;
                        break;
                    case TrainerInfoType.TIT_PowerFaktor:
                        ret = akcls.PowerFactor;
                        break;
                    case TrainerInfoType.TIT_kJFaktor:
                        ret = akt.KJFactor;
                        break;
                    // Unlike the other cases, this reads ConnectionList rather than the entry
                    // chosen by index, although the index must still pass the range check.
                    case TrainerInfoType.TIT_sGeraetFailID:
                        ret = ConnectionList.getInstance().getLastDeviceID();
                        break;
                    default:
                        Globals.SetError(ERR_PAR2);
                        break;
                }
            }
            ExitFkt(Globals.DebugFlag(2));
            return ret;
        }

        /// <summary>
        /// Same ID check and delegation as getTrainerStringInfoID; the nested InitFkt resets the
        /// code, so the outer ExitFkt sees the nested call's result.
        /// </summary>
        public double getTrainerInfoID(int GeraeteID, TrainerInfoType iTIT_InfoNr)
        {
            #region Logging
            string aktFkt = "getTrainerInfoID " + GeraeteID;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            double ret = cNOVALUE;
            if (GeraeteID < 0 || GeraeteID > 254)
            {
                Globals.SetError(ERR_PAR1);
            }
            else
            {
                ret = getTrainerInfoListe(DeviceFactory.DeviceList.getDeviceIndexByID(GeraeteID), iTIT_InfoNr);
            }
            ExitFkt(Globals.DebugFlag(2));
            return ret;
        }

        #endregion Connected Functions

        #region Searching and Connection

        /// <summary>
        /// Forwards to ConnectionList without touching the global code.
        /// </summary>
        public void ResetDeviceDetection()
        {
            ConnectionList.getInstance().ResetDeviceDetection();
        }

        // Bluetooth search synchron
        public int searchBTGeraet(long btAddr, bool isSmart)
        {
            #region Logging
            // While DeviceFactory.ActivateBTSmartDevices is off, a smart search is refused with
            // ERR_PAR2, because isSmart is the second parameter; this check runs before the
            // address check. Addresses below 1 give ERR_PAR1. Otherwise the return value is
            // whatever code ConnectionList.searchBTGeraet left in Globals.
            string aktFkt = "searchBTGeraet " + btAddr;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            if (!DeviceFactory.ActivateBTSmartDevices && isSmart)
            {
                Globals.SetError(ERR_PAR2);
                return ExitFkt();
            }
            if (btAddr < 1)
            {
                Globals.SetError(ERR_PAR1);
            }
            else
            {
                ConnectionList.getInstance().searchBTGeraet(btAddr, isSmart);
            }

            return ExitFkt();
        }

        /// <summary>
        /// Synchronous port search: ports below 1 give ERR_PAR1, otherwise the result is the code
        /// ConnectionList.searchGeraet left in Globals.
        /// </summary>
        public int searchGeraet(int Port, bool biOnlyComTest)
        {
            #region Logging
            string aktFkt = "searchGeraet " + Port + "/" + biOnlyComTest;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            if (Port < 1)
            {
                Globals.SetError(ERR_PAR1);
            }
            else
            {
                ConnectionList.getInstance().searchGeraet(Port, biOnlyComTest);
            }
            return ExitFkt();
        }

        // Bluetooth search asynchron
        public int startSearchBTGeraet(long btAddr, CallbackSearchDeviceBT cb, bool isSmart)
        {
            #region Logging
            // Same checks as searchBTGeraet, but here the smart-device refusal is ERR_PAR3,
            // because isSmart is the third parameter. cb is handed on unchanged to
            // ConnectionList.startSearchBTGeraet.
            string aktFkt = "startSearchBTGeraet " + btAddr;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            if (!DeviceFactory.ActivateBTSmartDevices && isSmart)
            {
                Globals.SetError(ERR_PAR3);
                return ExitFkt();
            }
            if (btAddr < 1)
            {
                Globals.SetError(ERR_PAR1);
            }
            else
            {
                ConnectionList.getInstance().startSearchBTGeraet(btAddr, cb, isSmart);
            }
            return ExitFkt();
        }

        public void abortCheckBTDevice()
        {
            // Only raises the abort flag on ConnectionList; the global code is left as it is.
            ConnectionList.getInstance().setAbortCheckBTDevice(true);
        }

        // ANT+ search asynchron
        public int startSearchANTDevice(CallbackSearchDeviceANT cb)
        {
            #region Logging
            // No parameter checks: the ANT search is always started, and the return value is
            // whatever code ConnectionList left.
            string aktFkt = "startSearchANTDevice";
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            ConnectionList.getInstance().startSearchANTDevice(cb);

            return ExitFkt();
        }

        public void abortCheckANTDevice()
        {
            ConnectionList.getInstance().setAbortCheckANTDevice(true);
        }

        // I/O Port search asynchron
        public int startSearchGeraet(int Port, CallbackSearchDevice cb)
        {
            #region Logging
            string aktFkt = "startSearchGeraet " + Port;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            // Ports below 1 give ERR_PAR1; otherwise cb is passed on to
            // ConnectionList.startSearchGeraet.
            if (Port < 1)
            {
                Globals.SetError(ERR_PAR1);
            }
            else
            {
                ConnectionList.getInstance().startSearchGeraet(Port, cb);
            }
            return ExitFkt();
        }

        /// <summary>
        /// Same range test as InitFkt, but without touching the global code, so the quiet accessors
        /// below can run without disturbing getLastErrorCode.
        /// </summary>
        private bool checkHandle(int handle)
        {
            if ((handle >= 0) && (handle < ConnectionList.getInstance().list.Count))
                return true;
            else
                return false;
        }


        /// <summary>
        /// Returns an empty string unless all of these hold: the handle is valid, the connection is
        /// Bluetooth, Bluetooth Smart or ANT, and it has an RS232 object.
        /// </summary>
        public string getBlueToothName(int Handle)
        {
            string res = "";

         if ((checkHandle(Handle)) && 
             ((ConnectionList.getInstance().list[Handle].isBluetooth) || 
              (ConnectionList.getInstance().list[Handle].isBluetoothSmart) || 
              (ConnectionList.getInstance().list[Handle].isANT)))
            {
                if (ConnectionList.getInstance().list[Handle].GetRS232() != null)
                {
                    res = ConnectionList.getInstance().list[Handle].GetRS232().getBluetoothName();
                }                
            }
            return res;
        }

        /// <summary>
        /// ANT connections give false here, unlike in getBlueToothName.
        /// </summary>
        public bool isBluetoothDevice(int Handle)
        {
            return (checkHandle(Handle)) && ((ConnectionList.getInstance().list[Handle].isBluetooth) || (ConnectionList.getInstance().list[Handle].isBluetoothSmart));
        }

        /// <summary>
        /// The key set lives on the connection's RS232 object; an invalid handle or a missing RS232
        /// object makes this a no-op. buttonPressed consults these keys through hasActiveKey.
        /// </summary>
        public void addActiveKey(int handle, int key)
        {
            if (checkHandle(handle) && (ConnectionList.getInstance().list[handle].GetRS232() != null))
            {
                ConnectionList.getInstance().list[handle].GetRS232().addActiveKey(key);
            }
        }

        public void removeActiveKey(int handle, int key)
        {
            if (checkHandle(handle) && (ConnectionList.getInstance().list[handle].GetRS232() != null))
            {
                ConnectionList.getInstance().list[handle].GetRS232().removeActiveKey(key);
            }
        }

        public bool hasActiveKey(int handle, int key)
        {
            // The order of the && terms matters: the handle check guards the list index, and the
            // null check guards the hasActiveKey call.
            return checkHandle(handle) && (ConnectionList.getInstance().list[handle].GetRS232() != null) && (ConnectionList.getInstance().list[handle].GetRS232().hasActiveKey(key));
        }

        /// <summary>
        /// Reads the search results held by slot 0. Index 0, or any negative index, returns how
        /// many results there are; index n returns result n-1. Example: with results [a, b], index
        /// 0 gives 2, index 2 gives b, and index 3 gives ERR_PAR1.
        /// </summary>
        public int getPossibleType(int index)
        {
            #region Logging
            string aktFkt = "getPossibleType " + index;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            if (index <= 0)
            {
                Globals.SetError(ConnectionList.getInstance().list[0].iSearchErgArr.Count);
            }
            else if (index - 1 < ConnectionList.getInstance().list[0].iSearchErgArr.Count)
            {
                Globals.SetError(ConnectionList.getInstance().list[0].iSearchErgArr[index - 1]);
            }
            else
            {
                Globals.SetError(ERR_PAR1);
            }
            return ExitFkt();
        }

        // connect Bluetooth Device
        public int AppendBTConnected(long btAddr, int GeraeteID, bool isSmart)
        {
            #region Logging
            // The smart check runs before the address and ID checks. IDs must lie in 1..254, so 0
            // is refused here although getTrainerInfoID accepts it.
            string aktFkt = "AppendBTConnected " + btAddr + ": " + GeraeteID;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            if (!DeviceFactory.ActivateBTSmartDevices && isSmart)
            {
                Globals.SetError(ERR_PAR3);
                return ExitFkt();
            }
            if (btAddr < 1)
            {
                Globals.SetError(ERR_PAR1);
            }
            else if ((GeraeteID <= 0) || (GeraeteID > 254))
            {
                Globals.SetError(ERR_PAR2);
            }
            else
            {
                // Slot 0 is first reset to address 0 with no device ID, then the code waits one
                // second before the address is connected as a new entry.
                ConnectionList.getInstance().list[0].setBluetoothAddress(0, eTypErgo.eNONE, isSmart, false);
                DeviceFactory.Platform.Sleep(1000);

                // A null result from ErzeugeVerbindungBT means no entry was created. On success,
                // the configuration is saved and list.Count - 1 is reported, which is the new
                // entry's handle when it is appended last. Example: slot 0 plus two stored devices
                // give handle 3.
                if (ConnectionList.getInstance().ErzeugeVerbindungBT(btAddr, (eTypErgo)GeraeteID, 0, 0, isSmart) == null)
                {
                    Globals.SetError(ERR_COMMON);
                }
                else
                {
                    ConnectionList.getInstance().SaveKonfig();
                    Globals.SetError(ConnectionList.getInstance().list.Count - 1);
                }
            }
            return ExitFkt();
        }

        /// <summary>
        /// Mirrors AppendBTConnected for ANT. Slot 0 frees devNumber, a one-second pause follows,
        /// then a new entry is created and list.Count - 1 is reported. devNumber itself is not
        /// range-checked.
        /// </summary>
        public int AppendANTConnected(ushort devNumber, int GeraeteID)
        {
            #region Logging
            string aktFkt = "AppendANTConnected " + GeraeteID;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            if ((GeraeteID <= 0) || (GeraeteID > 254))
            {
                Globals.SetError(ERR_PAR2);
            }
            else
            {
                ConnectionList.getInstance().list[0].freeANTDevice(devNumber);
                DeviceFactory.Platform.Sleep(1000);

                if (ConnectionList.getInstance().ErzeugeVerbindungANT(devNumber, (eTypErgo)GeraeteID, 0, 0) == null)
                {
                    Globals.SetError(ERR_COMMON);
                }
                else
                {
                    ConnectionList.getInstance().SaveKonfig();
                    Globals.SetError(ConnectionList.getInstance().list.Count - 1);
                }
            }
            return ExitFkt();
        }

  
        // connect
        public int AppendConnected(int Port, int GeraeteID)
        {
            #region Logging
            // Port and ID checks are as in AppendBTConnected. Slot 0's device port is reset to 0
            // before the new entry opens Port, with no pause in between.
            string aktFkt = "AppendConnected Com" + Port + ": " + GeraeteID;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            if (Port < 1)
            {
                Globals.SetError(ERR_PAR1);
            }
            else if ((GeraeteID <= 0) || (GeraeteID > 254))
            {
                Globals.SetError(ERR_PAR2);
            }
            else
            {		// Port für Suchen freigeben
                ConnectionList.getInstance().list[0].SetGeraeteport(0, eTypErgo.eNONE, false, false);


                if (ConnectionList.getInstance().ErzeugeVerbindung(Port, (eTypErgo)GeraeteID, 0, 0) == null)
                {
                    Globals.SetError(ERR_COMMON);
                }
                else
                {
                    ConnectionList.getInstance().SaveKonfig();
                    Globals.SetError(ConnectionList.getInstance().list.Count - 1);
                }
            }
            return ExitFkt();
        }

        public void DeleteConnected(int Handle)
        {
            // Handle 0 passes InitFkt but is skipped by the Handle > 0 test, and an invalid handle
            // leaves ERR_HANDLE set. Nothing is returned, so callers read the outcome through
            // getLastErrorCode.
            if (InitFkt("DeleteConnected ", Handle) && Handle > 0)
            {
                // Removing an entry shifts every later handle down by one, so callers must re-read
                // handles after a delete. Handle 0, the search slot, is never removed.
                ConnectionList.getInstance().list.RemoveAt(Handle);
                ConnectionList.getInstance().SaveKonfig();
        		ConnectionList.getInstance().FreeUnusedPorts();
            }
            ExitFkt();
        }

        /// <summary>
        /// Adopts the ID last detected on the connection as its configured ID. If nothing was
        /// detected (eAktGeraeteID not above eNONE), ERR_COMMON is set and false is returned. The
        /// second SetGeraeteID argument is false only for slot 0, and the configuration is saved
        /// after each adoption, slot 0 included.
        /// </summary>
        public bool ChangeConnectedGeraet(int Handle)
        {
            if (InitFkt("ChangeConnectedGeraet", Handle))
            {
                if (ConnectionList.getInstance().list[Handle].eAktGeraeteID > eTypErgo.eNONE)
                {
                    ConnectionList.getInstance().list[Handle].SetGeraeteID(ConnectionList.getInstance().list[Handle].eAktGeraeteID, Handle > 0);
                    ConnectionList.getInstance().SaveKonfig();
                }
                else
                {
                    Globals.SetError(ERR_COMMON);
                }
            }
            return bExitFkt();
        }

        public void setStandByState(int Handle, bool standby)
        {
            // Invalid handles are ignored silently; getStandbyState reads the flag back and
            // returns false for them.
            if (checkHandle(Handle))
            {
                ConnectionList.getInstance().list[Handle].setStandby(standby);
            }
        }

        public ANT.ANTDevice GetANTDevice(int handle)
        {            
            // An invalid handle returns null, with no error code set.
            if (checkHandle(handle)) 
            {
                return ConnectionList.getInstance().list[handle].GetANTDevice();
            }
            return null;
        }

        public BTSmartDevice GetBLEDevice(int handle)
        {
            if (checkHandle(handle))
            {
                return ConnectionList.getInstance().list[handle].GetBLEDevice();
            }
            return null;
        }

        public void SetUserConfiguration(int handle, double userWeight, double bikeWeight, double wheelDiameter, double gearRatio)
        {
            // The four values reach the connection unchanged; an invalid handle is ignored without
            // an error.
            if (checkHandle(handle))
            {
                ConnectionList.getInstance().list[handle].SetUserConfiguration(userWeight, bikeWeight, wheelDiameter, gearRatio);
            }
        }

        public bool getStandbyState(int Handle)
        {
            return checkHandle(Handle) && ConnectionList.getInstance().list[Handle].getStandby();            
        }

        // Nur Sucht die serielle Taster raus
        public int searchRemoteControl(int Port, bool biOnlyComTest)
        {
            #region Logging
            // The int returned by searchTasterpanel is stored as the code directly, so the result
            // may be either a value or an error.
            string aktFkt = "searchRemoteControl " + Port + "/" + biOnlyComTest;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            if (Port < 1)
            {
                Globals.SetError(ERR_PAR1);
            }
            else
            {
                Globals.SetError(ConnectionList.getInstance().searchTasterpanel(Port, biOnlyComTest));
            }
            return ExitFkt();
        }

        // Zuordnung Taster-Panels. Bei Kompakttrainer auch gleich als Test
        public void AttachToConnected(int Handle, int Port, int TasterInfos)
        {
            #region Logging
            string aktFkt = "AttachToConnected P=" + Port + "/" + TasterInfos;
            #endregion Logging

            if (InitFkt(aktFkt, Handle))
            {
                if (Port < 1)
                {
                    Globals.SetError(ERR_PAR2);
                }
                else
                {
                    // For slot 0, TSTOPT_SPEEDEXT is ORed in, e.g. TasterInfos 0x0004 becomes
                    // 0x0006. For a stored entry, slot 0's panel port is cleared first. Only
                    // stored entries (Handle > 0) are written to the configuration.
                    if (Handle == 0)
                    {
                        TasterInfos |= TSTOPT_SPEEDEXT;
                    }
                    else
                    { // immer den ersten in der Ergoliste verwenden
                        ConnectionList.getInstance().list[0].SetTasterport(0, 0);
                    }
                    ConnectionList.getInstance().list[Handle].SetTasterport(Port, TasterInfos);
                    if (Handle > 0)
                    {
                        ConnectionList.getInstance().SaveKonfig();
                    }
                }
            }
            ExitFkt();
        }

        public void RemoveFromConnected(int Handle)
        {
            // Clears the panel port and flags. Slot 0 changes in memory only; stored entries are
            // also saved.
            if (InitFkt("RemoveFromConnected", Handle))
            {
                ConnectionList.getInstance().list[Handle].SetTasterport(0, 0);
                if (Handle > 0)
                {
                    ConnectionList.getInstance().SaveKonfig();
                }
            }
            ExitFkt();
        }

        public int getNumConnected()
        {
            // Excludes slot 0, so a list holding only the search slot reports 0; the count is
            // returned directly, not through the global code.
            InitFkt("getNumConnected", cNOHANDLE);
            int ret = (ConnectionList.getInstance().list.Count) - 1;
            ExitFkt();
            return ret;
        }

        public int getHandle(int Index)
        {
            #region Logging
            string aktFkt = "getHandle " + Index;
            InitFkt(aktFkt, cNOHANDLE);
            #endregion Logging

            // Handles are list positions, so a valid Index is reported unchanged; 0, the search
            // slot, is accepted too.
            if (Index < 0 || Index >= ConnectionList.getInstance().list.Count)
            {
                Globals.SetError(ERR_PAR1);
            }
            else
            {
                Globals.SetError(Index);
            }
            return ExitFkt();
        }

        #endregion Searching and Connection

        #region Timer

        public void Trigger()
        {
            // Forwards to ConnectionList.TimerAction; the global code is neither reset nor read.
            ConnectionList.getInstance().TimerAction();
        }

        #endregion Timer

        #region Keyboard

        /// <summary>
        /// Merges up to three input sources into six button flags and a source bit mask.
        /// UseKR/UseSI keyboards set source bits 16..512, UseTIKP keyboards bits 1024..32768, and
        /// the push-button panel bits 1..8. source can thus show which kind of input fired even
        /// when several map to the same button.
        /// </summary>
        public bool buttonPressed(int Handle, out bool Button1, out bool Button2, out bool Button3, out bool Button4, out bool Button5, out bool Button6, out int source)
        {
            source = 0;
            Button1 = false;
            Button2 = false;
            Button3 = false;
            Button4 = false;
            Button5 = false;
            Button6 = false;
            if (InitFkt("buttonPressed", Handle))
            {
                int buttons;
                // The keyboard description is found by the KeyboardName of the table entry this
                // connection is configured for.
                DeviceKeyboard kbdevice = DeviceFactory.DeviceList.getKeyboardByName(DeviceFactory.DeviceList.Devices[ConnectionList.getInstance().list[Handle].GetiParErgoIndex()].KeyboardName);

                bool haveKBD = false;
                
                // Any valid keyboard counts as present, even when none of UseKR, UseSI or UseTIKP
                // is set and nothing is read.
                if (kbdevice.Valid)
                {
                    // läuft für alle 
                    if ((kbdevice.UseKR) || (kbdevice.UseSI))
                    {
                        // One state word is tested against the six masks, and several bits can be
                        // set at once. Example: Left and Up together set Button1 and Button3, with
                        // source 16 | 64 = 80.
                        int state = ConnectionList.getInstance().list[Handle].GetRS232().getKRState();
                        if (state != 0)
                        {
                            if ((state & kbdevice.LeftMask) != 0)
                            {
                                Button1 = true;
                                source |= 16;
                            }
                            if ((state & kbdevice.RightMask) != 0)
                            {
                                Button2 = true;
                                source |= 32;
                            }
                            if ((state & kbdevice.UpMask) != 0)
                            {
                                Button3 = true;
                                source |= 64;
                            }
                            if ((state & kbdevice.DownMask) != 0)
                            {
                                Button4 = true;
                                source |= 128;
                            }
                            if ((state & kbdevice.MinusMask) != 0)
                            {
                                Button5 = true;
                                source |= 256;
                            }
                            if ((state & kbdevice.PlusMask) != 0)
                            {
                                Button6 = true;
                                source |= 512;
                            }
                        }
                    }
                    // TP
                    else if (kbdevice.UseTIKP)
                    {
                        // All three states come from the RS232 object of this connection.
                        byte wheelState = ConnectionList.getInstance().list[Handle].GetRS232().getWheelState();
                        byte keyState = ConnectionList.getInstance().list[Handle].GetRS232().getKeysState();
                        byte panelState = ConnectionList.getInstance().list[Handle].GetRS232().getPanelsState();

                        // Wheel positions count only when the matching key code was enabled with
                        // addActiveKey and the keyboard has no gear panels. Three neighbouring
                        // wheel values map to each button: 15, 16 or 1 to Button3; 3..5 to
                        // Button2; 6..8 to Button4; 11..13 to Button1. Other values set nothing.
                        if (hasActiveKey(Handle, 129) && (!kbdevice.HasGearPanels))
                        {
                           if ((wheelState == 15) || (wheelState == 16) || (wheelState == 1))
                           {
                               Button3 = true;
                               source |= 4096;
                           }
                        }

                        if (hasActiveKey(Handle, 132) && (!kbdevice.HasGearPanels))
                        {
                           if ((wheelState == 3) || (wheelState == 4) || (wheelState == 5))
                           {
                               Button2 = true;
                               source |= 2048;
                           }
                        }

                        if (hasActiveKey(Handle, 130) && (!kbdevice.HasGearPanels))
                        {
                           if ((wheelState == 6) || (wheelState == 7) || (wheelState == 8))
                           {
                               Button4 = true;
                               source |= 8192;
                           }
                        }

                        if (hasActiveKey(Handle, 131) && (!kbdevice.HasGearPanels))
                        {
                           if ((wheelState == 11) || (wheelState == 12) || (wheelState == 13))
                           {
                               Button1 = true;
                               source |= 1024;
                           }
                        }

                        // Panel bits apply regardless of active keys and use the same source bits
                        // as the wheel, so source cannot tell wheel and panel apart.
                        if ((panelState & kbdevice.ExtLeftDownMask) != 0)
                        {
                            Button2 = true;
                            source |= 2048;
                        }

                        if ((panelState & kbdevice.ExtLeftUpMask) != 0)
                        {
                            Button1 = true;
                            source |= 1024;
                        }

                        if ((panelState & kbdevice.ExtRightUpMask) != 0)
                        {
                            Button3 = true;
                            source |= 4096;
                        }
                        if ((panelState & kbdevice.ExtRightDownMask) != 0)
                        {
                            Button4 = true;
                            source |= 8192;
                        }

                        // These keys are gated by active-key codes 0x20, 0x80 and 0x40. The OK key
                        // reports as Button4 with source bit 8192, the same as the down direction.
                        if (hasActiveKey(Handle, 0x20) && ((keyState & kbdevice.MinusMask) != 0))
                        {
                            Button5 = true;
                            source |= 16384;
                        }

                        if (hasActiveKey(Handle, 0x80) && ((keyState & kbdevice.PlusMask) != 0))
                        {
                            Button6 = true;
                            source |= 32768;
                        }

                        if (hasActiveKey(Handle, 0x40) && ((keyState & kbdevice.OKMask) != 0))
                        {
                            Button4 = true;
                            source |= 8192;
                        }
                    }

                    haveKBD = true;
                }

                // The panel is always queried, also when a keyboard was found. ERR_NOPORT is set
                // only when neither source is present, which makes the method return false. Panel
                // bits 1, 2, 4 and 8 map to Button1..Button4, e.g. buttons = 5 sets Button1 and
                // Button3.
                bool haveTasterpanel = ConnectionList.getInstance().list[Handle].TasterAbfrage(out buttons);
                if (!haveKBD && !haveTasterpanel)
                {
                    Globals.SetError(ERR_NOPORT);
                }
                else
                {
                    if ((buttons & 1) > 0)
                    {
                        Button1 = true;
                        source |= 1;
                    }
                    if ((buttons & 2) > 0)
                    {
                        Button2 = true;
                        source |= 2;
                    }
                    if ((buttons & 4) > 0)
                    {
                        Button3 = true;
                        source |= 4;
                    }
                    if ((buttons & 8) > 0)
                    {
                        Button4 = true;
                        source |= 8;
                    }
                    // Button5 and Button6 can come only from a keyboard; they are forced off when
                    // none is valid.
                    if (!kbdevice.Valid)
                    {
                        Button5 = false;
                        Button6 = false;
                    }
                }

            }
            // bExitFkt(false) is false only for a negative code such as ERR_NOPORT or ERR_HANDLE;
            // pressed buttons are reported through the out parameters.
            return bExitFkt(false);
        }

        // Liefert die rohen Informationen des Keyboards
        public bool buttonPressedRaw(int Handle, out int keys, out int wheel, out int panels, out bool isNew)
        {
            // Returns undecoded states without calling InitFkt, so the global code is untouched;
            // the handle is only checked against list.Count. The result is true whenever the
            // keyboard is valid, even if its type matches no branch and every output stays 0.
            keys = 0;
            wheel = 0;
            panels = 0;
            isNew = false;

            if (Handle < ConnectionList.getInstance().list.Count)
            {
                DeviceKeyboard kbdevice = DeviceFactory.DeviceList.getKeyboardByName(DeviceFactory.DeviceList.Devices[ConnectionList.getInstance().list[Handle].GetiParErgoIndex()].KeyboardName);
                if (kbdevice.Valid)
                {
                    if ((kbdevice.UseKR) || (kbdevice.UseSI))
                    {
                        keys = ConnectionList.getInstance().list[Handle].GetRS232().getKRState();
                    }
                    else if (kbdevice.UseTIKP)
                    {
                        wheel = ConnectionList.getInstance().list[Handle].GetRS232().getWheelState();
                        keys = ConnectionList.getInstance().list[Handle].GetRS232().getKeysState();
                        panels = ConnectionList.getInstance().list[Handle].GetRS232().getPanelsState();
                    }
                    else if (kbdevice.UseKRE) 
                    {
                        byte[] data = ConnectionList.getInstance().list[Handle].GetRS232().getKREBytes();

                        // KRE bytes are decoded into the same shapes as the other keyboards.
                        // data[0] is sign-extended, so 0xFF gives wheel -1. data[1..3] set key
                        // bits 4, 1 and 2 when non-zero. The signs of data[4] and data[5] select
                        // panel bits 2 or 1, and 4 or 8. Example: data[4] = 0x01 and data[5] =
                        // 0xFE give panels 2 + 8 = 10.
                        wheel = (sbyte)data[0];
                        keys = ((data[1] > 0) ? 4 : 0) + ((data[2] > 0) ? 1 : 0) + ((data[3] > 0) ? 2 : 0);
                        panels = (((sbyte)data[4] > 0) ? 2 : ((sbyte)data[4] < 0) ? 1 : 0) + (((sbyte)data[5] > 0) ? 4 : ((sbyte)data[5] < 0) ? 8 : 0);

                        // isNew is filled only for KRE keyboards; the other types leave it false.
                        isNew = ConnectionList.getInstance().list[Handle].GetRS232().getKREIsNew();
                    }

                    return true;
                }
            }

            return false;
        }
        #endregion Keyboard

        #region Infos
        /// <summary>
        /// Reports one property of a connection through the global code, so the int result is the
        /// value itself or a negative error. TGH_TASTERAKT gives ERR_NOPORT when the panel cannot
        /// be queried. TGH_GNEUEDATEN clears bStatChanged when read, so a second call reports 0
        /// until the connection sets the flag again.
        /// </summary>
        public int getInfo(int Handle, GeraeteHandleInfoType  iTGH_InfoNr)
        {
            int tmp;
            #region Logging
            string aktFkt = "getInfo " + ((int)iTGH_InfoNr);
            #endregion Logging

            if (InitFkt(aktFkt, Handle))
            {
                switch (iTGH_InfoNr)
                {
                    case GeraeteHandleInfoType.TGH_GERAETPORT:
                        Globals.SetError((ConnectionList.getInstance().list[Handle].GetGeraetePort()));
                        break;
                    case GeraeteHandleInfoType.TGH_GERAETID:
                        Globals.SetError((int)(ConnectionList.getInstance().list[Handle].GetGeraeteID()));
                        break;
                    case GeraeteHandleInfoType.TGH_TASTERPORT:
                        Globals.SetError((ConnectionList.getInstance().list[Handle].GetTasterPort()));
                        break;
                    case GeraeteHandleInfoType.TGH_TASTERINFOS:
                        Globals.SetError((ConnectionList.getInstance().list[Handle].GetTasterInfos()));
                        break;
                    case GeraeteHandleInfoType.TGH_TASTERAKT:
                        if (!ConnectionList.getInstance().list[Handle].TasterAbfrage(out tmp))
                        {
                            Globals.SetError(ERR_NOPORT);
                        }
                        else
                        {
                            Globals.SetError(tmp);
                        }
                        break;
                    case GeraeteHandleInfoType.TGH_TASTERCHECKED:
                        Globals.SetError((ConnectionList.getInstance().list[Handle].GetDongleTastenOK()));
                        break;
                    case GeraeteHandleInfoType.TGH_TASTERDONGLEOK:
                        Globals.SetError(ConnectionList.getInstance().list[Handle].GetDongleTastenChkOK() ? 1 : 0);
                        break;
                    case GeraeteHandleInfoType.TGH_G_KIFALLBACK:
                        Globals.SetError((ConnectionList.getInstance().list[Handle].GetRS232().bFallbackKI ? 1 : 0));
                        break;
                    case GeraeteHandleInfoType.TGH_GNEUEDATEN:
                        Globals.SetError((ConnectionList.getInstance().list[Handle].bStatChanged ? 1 : 0));
                        // Immer zurücksetzen bei Abfrage
                        ConnectionList.getInstance().list[Handle].bStatChanged = false;
                        break;
                    case GeraeteHandleInfoType.TGH_GONLINESTATUS:
                        Globals.SetError((int)ConnectionList.getInstance().list[Handle].iGeraetStatus);
                        break;
                    case GeraeteHandleInfoType.TGH_GID_AKT:
                        Globals.SetError((int)ConnectionList.getInstance().list[Handle].eAktGeraeteID);
                        break;
                    case GeraeteHandleInfoType.TGH_GRUNNING:
                        Globals.SetError((ConnectionList.getInstance().list[Handle].bStatRunning ? 1 : 0));
                        break;
                    case GeraeteHandleInfoType.TGH_GRECOVERY:
                        Globals.SetError((ConnectionList.getInstance().list[Handle].bStatRecovery ? 1 : 0));
                        break;
                    case GeraeteHandleInfoType.TGH_GPASSIV:
                        Globals.SetError((ConnectionList.getInstance().list[Handle].bStatPassiv ? 1 : 0));
                        break;
                    default:
                        Globals.SetError(ERR_PAR2);
                        break;
                }
            }
            // The argument only concerns logging; ExitFkt returns the current code regardless of
            // it.
            return ExitFkt((int)iTGH_InfoNr < 16 && (iTGH_InfoNr != GeraeteHandleInfoType.TGH_TASTERAKT));
        }

        #endregion Infos

        #region Data
        /// <summary>
        /// Types 0..26 index the connection's bCanGetData array; other values give ERR_PAR2. The
        /// availability is stored as 1 or 0 in the global code, and the bool result only tells that
        /// apart from an error.
        /// </summary>
        public bool canGetData(int Handle, TrainingsDataType iTDG_InfoNr)
        {
            #region Logging
            string aktFkt = "canGetData " + ((int)iTDG_InfoNr);
            #endregion Logging

            if (InitFkt(aktFkt, Handle))
            {
                if ((int)iTDG_InfoNr >= 0 && (int)iTDG_InfoNr <= 26)
                {
                    Globals.SetError(ConnectionList.getInstance().list[Handle].bCanGetData[(int)iTDG_InfoNr] ? 1 : 0);
                }
                else
                {
                    Globals.SetError(ERR_PAR2);
                }
            }
            return bExitFkt(false);
        }

        public double getData(int Handle, TrainingsDataType iTDG_InfoNr)
        {
            // An invalid handle leaves ERR_HANDLE set, and a type outside 0..26 sets no error; in
            // both cases 0 is returned.
            double fResult = 0;
            #region Logging
            string aktFkt = "getData " + ((int)iTDG_InfoNr);
            #endregion Logging

            if (InitFkt(aktFkt, Handle))
            {
                if ((int)iTDG_InfoNr >= 0 && (int)iTDG_InfoNr <= 26)
                {
                    fResult = ConnectionList.getInstance().list[Handle].fGetData[(int)iTDG_InfoNr];
                }
            }
            aktFkt = fResult.ToString();
            ExitFkt(Globals.DebugFlag(2), aktFkt);
            return fResult;
        }

        public bool canSetData(int Handle, TrainingsSetDataType iTGS_InfoNr)
        {
            #region Logging
            string aktFkt = "canSetData " + ((int)iTGS_InfoNr);
            #endregion Logging

            if (InitFkt(aktFkt, Handle))
            {
                // Types are checked against 0..TSIT_GeraetIDDetection (12), so bCanSetData must
                // hold at least 13 entries. As in canGetData, 1 or 0 goes into the global code.
                if ((int)iTGS_InfoNr >= 0 && (int)iTGS_InfoNr <= TSIT_GeraetIDDetection)
                {
                    Globals.SetError((ConnectionList.getInstance().list[Handle].bCanSetData[(int)iTGS_InfoNr] ? 1 : 0));
                }
                else
                {
                    Globals.SetError(ERR_PAR2);
                }
            }
            return bExitFkt(false);
        }

        public bool setData(int Handle, TrainingsSetDataType iTGS_InfoNr, double dWert)
        {
            #region Logging
            string aktFkt = "setData " + ((int)iTGS_InfoNr) + " " + dWert;
            #endregion Logging

            if (InitFkt(aktFkt, Handle))
            {
                // A type outside 0..12 is ignored without an error, so the call still returns
                // true; dWert is passed to DoSetData unchanged.
                if ((int)iTGS_InfoNr >= 0 && (int)iTGS_InfoNr <= TSIT_GeraetIDDetection)
                {
                    ConnectionList.getInstance().list[Handle].DoSetData((int)iTGS_InfoNr, dWert);
                }
            }
            return bExitFkt((Globals.DebugFlag(2)));
        }

        #endregion Data

        #region Course Data
        public bool startTraining(int Handle, int iUser, int iOptionen)
        {
            #region Logging
            string aktFkt = "startTraining " + iUser + "/" + iOptionen;
            #endregion Logging

            if (InitFkt(aktFkt, Handle))
            {
                // The code returned by the connection's StartTraining becomes the result, so a
                // negative value makes this return false.
                Globals.SetError(ConnectionList.getInstance().list[Handle].StartTraining(iUser, iOptionen));
            }
            return bExitFkt();
        }

        public bool endTraining(int Handle)
        {

            if (InitFkt("endTraining", Handle))
            {
                ConnectionList.getInstance().list[Handle].EndTraining();
            }

            return bExitFkt();
        }

        public void setProgressFunc(CallbackProgress fAdr)
        {
            InitFkt("setProgressFunc", cNOHANDLE);
            // Stores the callback on ConnectionList; a later call replaces it.
            ConnectionList.getInstance().CallbackPointer = fAdr;
            ExitFkt();
        }

        /// <summary>
        /// Picks the course format from the device table features, and XML wins when both flags are
        /// set. Binary courses are split into trainer and ergometer types by the class
        /// DeviceTypeEnum. An invalid handle, or a device with neither flag, gives TKD_NONE without
        /// setting an error.
        /// </summary>
        public TypeKursDaten TypKursDaten(int Handle)
        {
            TypeKursDaten ret = TypeKursDaten.TKD_NONE;
            if (checkHandle(Handle))
            {
                int index = ConnectionList.getInstance().list[Handle].GetiParErgoIndex();
                if (DeviceFactory.DeviceList.Devices[index].Features.DeviceCoursesXMLFormat)
                {
                    ret = TypeKursDaten.TKD_XML;
                }
                else if (DeviceFactory.DeviceList.Devices[index].Features.DeviceCoursesBinaryFormat)
                {
                    if (DeviceFactory.DeviceList.getClassByName(DeviceFactory.DeviceList.Devices[index].ClassName).DeviceTypeEnum == Common.DeviceType.dtTrainer)
                    {
                        ret = TypeKursDaten.TKD_TRAINER;
                    }
                    else
                    {
                        ret = TypeKursDaten.TKD_ERGO;
                    }
                }                
            }
            return ret;
        }

        public int getKursDatenBlockSize(int Handle)
        {
            if (InitFkt("getKursDatenBlockSize", Handle))
            {
                // Both binary formats report 384, and XML reports cKursDatenBlockSizeXML. A device
                // without a course format reports 0 (ERR_OK), so 0 means no courses rather than an
                // error.
                switch (TypKursDaten(Handle))
                {
                    case TypeKursDaten.TKD_ERGO:
                    case TypeKursDaten.TKD_TRAINER:
                        Globals.SetError(384);
                        break;
                    case TypeKursDaten.TKD_XML:
                        Globals.SetError(cKursDatenBlockSizeXML);
                        break;
                    default:
                        Globals.SetError(ERR_OK);
                        break;
                }
            }
            return ExitFkt();
        }

        public int readKursDaten(int Handle, out short[] Buffer, int maxDataLen) // In short[]
        {
            // Buffer stays null when the handle is rejected; otherwise the connection's return
            // value becomes the result.
            Buffer = null;
            if (InitFkt("readKursDaten", Handle))
            {
                Globals.SetError(ConnectionList.getInstance().list[Handle].readKursDaten(out Buffer, maxDataLen));
            }
            return ExitFkt();
        }

        public int writeKursDaten(int Handle, short[] Buffer, int DataLen) // In short[]
        {
            if (InitFkt("writeKursDaten", Handle))
            {
                // Buffer and DataLen go to the connection unchecked; its return code becomes the
                // result.
                Globals.SetError(ConnectionList.getInstance().list[Handle].writeKursDaten(Buffer, DataLen));
            }
            return ExitFkt();
        }

        public int readXMLKursDaten(int Handle, string psDatei, out byte[] Buffer, int maxDataLen) // In byte[]
        {
            // Buffer stays null on an invalid handle; psDatei and maxDataLen go into the log text
            // and on to the connection.
            Buffer = null;
            #region Logging
            string aktFkt = "readXMLKursDaten " + psDatei + " (maxlen=" + maxDataLen + ")";
            #endregion Logging

            if (InitFkt(aktFkt, Handle))
            {
                Globals.SetError(ConnectionList.getInstance().list[Handle].readXMLKursDaten(psDatei, out Buffer, maxDataLen));
            }
            return ExitFkt();
        }

        public int writeXMLKursDaten(int Handle, string psDatei, byte[] Buffer, int DataLen) // In byte[]
        {
            #region Logging
            string aktFkt = "writeXMLKursDaten " + psDatei + " (len=" + DataLen + ")";
            #endregion Logging


            if (InitFkt(aktFkt, Handle))
            {
                Globals.SetError(ConnectionList.getInstance().list[Handle].writeXMLKursDaten(psDatei, Buffer, DataLen));
            }
            return ExitFkt();
        }

        #endregion Course Data

        #region Function

        public int GeraeteFunktion(int Handle, int iFunktion, int iParam)
        {
            #region Logging
            string aktFkt = "GeraeteFunktion " + iFunktion + " " + iParam;
            #endregion Logging

            // Generic pass-through: iFunktion and iParam are not interpreted here, and the
            // connection's return code becomes the result.
            if (InitFkt(aktFkt, Handle))
            {
                Globals.SetError(ConnectionList.getInstance().list[Handle].GeraeteFunktion(iFunktion, iParam));
            }
            return ExitFkt();
        }

        #endregion Function

        #region KI-Detection
        public int getInfo(int Handle, out string id, out string ve, out string ki, out string ca, out string sn)
        {
            // Copies the live identification strings of the RS232 object; on an invalid handle,
            // all five outputs stay empty and ERR_HANDLE is returned. getSavedInfo below has the
            // same shape but reads the stored copies.
            id = "";
            ve = "";
            ki = "";
            ca = "";
            sn = "";

            #region Logging
            string aktFkt = "getInfo";
            if (InitFkt(aktFkt, Handle))
            {
                id = ConnectionList.getInstance().list[Handle].GetRS232().sGeraeteID;
                ve = ConnectionList.getInstance().list[Handle].GetRS232().sGeraeteVE;
                ki = ConnectionList.getInstance().list[Handle].GetRS232().sGeraeteKI;
                ca = ConnectionList.getInstance().list[Handle].GetRS232().sGeraeteCA;
                sn = ConnectionList.getInstance().list[Handle].GetRS232().sGeraeteSN;
            }
            #endregion Logging
            return ExitFkt(false);
        }

        public int getSavedInfo(int Handle, out string id, out string ve, out string ki, out string ca, out string sn)
        {
            id = "";
            ve = "";
            ki = "";
            ca = "";
            sn = "";

            #region Logging
            string aktFkt = "getInfo";
            if (InitFkt(aktFkt, Handle))
            {
                id = ConnectionList.getInstance().list[Handle].GetRS232().savedID;
                ve = ConnectionList.getInstance().list[Handle].GetRS232().savedVE;
                ki = ConnectionList.getInstance().list[Handle].GetRS232().savedKI;
                ca = ConnectionList.getInstance().list[Handle].GetRS232().savedCA;
                sn = ConnectionList.getInstance().list[Handle].GetRS232().savedSN;                
            }            
            #endregion Logging

            return ExitFkt(false);
        }


        #endregion KI-Detection

        #region Private

        protected ErgoDevice2()
        {
            // Registers the search slot at index 0 with port 0 and no device ID. getPossibleType
            // and the Append and Attach methods access list[0] without a range check.
            ConnectionList.getInstance().ErzeugeVerbindung(0, eTypErgo.eNONE, 0, 0);
        }

        /// <summary>
        /// Must open every call that reports through Globals: it resets the shared code to ERR_OK,
        /// so an earlier call's error or result cannot leak into this one. A handle outside
        /// 0..list.Count-1 sets ERR_HANDLE and returns false, while cNOHANDLE skips the check.
        /// Example: with 3 entries, handles 0..2 pass and 3 fails.
        /// </summary>
        protected bool InitFkt(string sName, int iHandle = cNOHANDLE)
        {
            Globals.SetError(ERR_OK, "INIT");
            sAktFkt = sName;
            iAktHandle = iHandle;
            if (iHandle != cNOHANDLE)
            {
                if (iHandle < 0 || iHandle >= ConnectionList.getInstance().list.Count)
                {
                    Globals.SetError(ERR_HANDLE);
                }
            }
            return (Globals.GetiError() == ERR_OK);
        }

        /// <summary>
        /// Returns the code as it stands; neither parameter changes the result.
        /// </summary>
        protected int ExitFkt(bool bAllowLog = true, string sInfo = "")
        {
            return Globals.GetiError();
        }

        /// <summary>
        /// Zero and positive codes (success or a result value) map to true, negative codes to
        /// false.
        /// </summary>
        protected bool bExitFkt(bool bAllowLog = true)
        {
            return (ExitFkt(bAllowLog) >= 0);
        }
        #endregion Private
    }
}
