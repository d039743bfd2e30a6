/*
 * Connects one training device and runs its session. A port setter takes a serial, Bluetooth,
 * Bluetooth Smart or ANT port from PortList, and SetGeraeteID then resolves the device-list
 * indexes and capability flags. TimerAction is called repeatedly. It compares the identity the
 * port reports with the device list, updates iGeraetStatus and, between StartTraining and
 * EndTraining, merges port samples into Fahrer, sends setpoints and copies results into fGetData.
 * DoSetData fills iSetData before and during a session. StopKRCheck pauses the keyboard query
 * while searches, course transfers or device functions use the port.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GARVATRO.DeviceList;

namespace GARVATRO.Device
{
    /// <summary>
    /// Each instance holds one device port in RS232 and one key-panel port in TP232. It keeps the
    /// configured device ID (eGID) apart from the ID recognized on the port (eAktGeraeteID).
    /// Training, course transfers and keyboard polling only proceed when the two agree.
    /// </summary>
    class Connection
    {
        /// <summary>
        /// Set only through SetGeraeteID. TestKursfeature, StartTraining and TimerAction compare it
        /// with eAktGeraeteID.
        /// </summary>
        private eTypErgo eGID;
        private Boolean standby = false;

        /// <summary>
        /// Index of eGID in DeviceFactory.DeviceList.Devices, and of its class in DeviceClasses,
        /// both resolved by SetGeraeteID. Training, course and function methods index the lists
        /// with them directly, so a device other than eNONE must have been set first.
        /// </summary>
        private int iParErgoIndex;
        private int iParGKlassIndex;

        /// <summary>
        /// State for TesteLBstillstand: the tick at which FDaten[6] was last seen to change, and
        /// that value. An iLBFirstTick of 0 means no sample has been recorded yet.
        /// </summary>
        private uint iLBFirstTick;
        private int iLBFirstLBTime;
        /// <summary>
        /// Tick of the last attempt to reopen a closed key-panel port. TasterAbfrage retries at
        /// most once every 2000 ticks.
        /// </summary>
        private uint dwLastTPanelOpenTest;

        /// <summary>
        /// Key-panel bookkeeping filled by TasterAbfrage: the last signal value, the bits that
        /// passed TesteTaste, and the bits that passed while the control flag stayed set.
        /// DoGetDongleTastenChkOK reads and clears the last two.
        /// </summary>
        private int iDongleTastenLast;
        private int iDongleTastenOK;
        private int iDongleTastenChkOK;

        /// <summary>
        /// True between StartTraining and EndTraining. TimerAction runs the data handlers only
        /// while it is set.
        /// </summary>
        private Boolean bTraining;
        /// <summary>
        /// Per-session state. It is recreated by StartTraining and also created in the constructor,
        /// so the handlers never see null.
        /// </summary>
        private DriverData Fahrer;

        /// <summary>
        /// IDs from 0 to 254 that passed the identity test during the last DoGeraeteSuche.
        /// </summary>
        public List<int> iSearchErgArr = new List<int>();

        private Boolean krCheck = false;
        private Boolean _stopKRCheck = false;

        /// <summary>
        /// Transport flags set by the port setters. After any setter, at most one of isBluetooth,
        /// isBluetoothSmart and isANT is true.
        /// </summary>
        public Boolean isBluetooth = false;
        public Boolean isANT = false;
        public long bluetoothAddress = 0;
        public ushort antDeviceNumber = 0;
        public Boolean isBluetoothSmart = false;

        /// <summary>
        /// Serial port number. It is 0 for Bluetooth and ANT. A value above 0 makes SetGeraeteport
        /// open the port and makes SetGeraeteID pass the device index to it.
        /// </summary>
        public int iGport;


        /// <summary>
        /// Device port taken from PortList and used for serial, Bluetooth and ANT alike. It stays
        /// null until one of the port setters runs.
        /// </summary>
        public PivotObject RS232;
        public int iTport;
        public PivotObject TP232;
        public eTypErgo eAktGeraeteID;
        /// <summary>
        /// Capability flags per data index, filled by SetGeraeteID from the device class type.
        /// bCanGetData shares its 26 indexes with fGetData, and bCanSetData shares its 12 with
        /// iSetData.
        /// </summary>
        public Boolean[] bCanGetData = new Boolean[26];
        public Boolean[] bCanSetData = new Boolean[12];
        /// <summary>
        /// Set when iGeraetStatus changes and on each training sample. ErgoDatenWeitergabe copies
        /// values only while it is set, and nothing in this class clears it.
        /// </summary>
        public Boolean bStatChanged;
        /// <summary>
        /// Result of AktualisiereGeraeteStatus: 1 when the configured device is recognized, -21
        /// when another one is reported, -22 when the port is closed, and -20 otherwise.
        /// SetGeraeteID resets it to -20.
        /// </summary>
        public int iGeraetStatus;
        public double[] fGetData = new double[26];
        public int[] iSetData = new int[12];
        /// <summary>
        /// Copied from Fahrer at the end of each training pass of TimerAction and cleared by
        /// EndTraining.
        /// </summary>
        public Boolean bStatRunning, bStatRecovery, bStatPassiv;

        /// <summary>
        /// While set, the keyboard query in TimerAction, ErgoHandling and ErgoRecoveryHandling is
        /// not sent. DoGeraeteSuche, the XML course methods and GeraeteFunktion hold it for the
        /// length of their port work.
        /// </summary>
        private Boolean StopKRCheck
        {
            get
            {
                return this._stopKRCheck;
            }
            set
            {
                this._stopKRCheck = value;
            }
        }

        /// <summary>
        /// RS232 and TP232 start as null, so setStandby, the device getters and
        /// SetUserConfiguration need a port setter to have run first. TimerAction checks for null
        /// itself.
        /// </summary>
        public Connection()
        {
            isBluetooth = false;
            isANT = false;
            antDeviceNumber = 0;
            bluetoothAddress = 0;

            // Ports
            iGport = 0;
            iTport = 0;
            RS232 = null;
            TP232 = null;

            // Globals
            this.eGID = eTypErgo.eNONE;
            this.iParErgoIndex = 0;
            this.iParGKlassIndex = 0;

            // Globals-Reset
            this.iLBFirstTick = 0;
            this.iLBFirstLBTime = 0;
            this.dwLastTPanelOpenTest = 0;

            // TasterAbfrage
            this.iDongleTastenLast = 0;
            this.iDongleTastenOK = 0;
            this.iDongleTastenChkOK = 0;

            //Training
            this.bTraining = false;

            //GeraeteStatus
            this.eAktGeraeteID = eTypErgo.eNONE;
            this.bStatChanged = false;
            this.iGeraetStatus = 0;

            // GARVATROTraining
            this.bStatRunning = false;
            this.bStatRecovery = false;
            this.bStatPassiv = false;

            this.Fahrer = DriverData.Create();
        }

        /// <summary>
        /// While standby is true, TimerAction does nothing at all. The flag is also passed on to
        /// the port.
        /// </summary>
        public void setStandby(Boolean on)
        {
            standby = on;
            this.RS232.setStandby(on);
        }

        /// <summary>
        /// These pass-throughs forward to the current port and need RS232 to be set.
        /// </summary>
        public GARVATRO.Device.ANT.ANTDevice GetANTDevice()
        {
            return this.RS232.GetANTDevice();
        }

        public BTSmartDevice GetBLEDevice()
        {
            return this.RS232.GetBLEDevice();
        }

        public void SetUserConfiguration(double userWeight, double bikeWeight, double wheelDiameter, double gearRatio)
        {
            this.RS232.SetUserConfiguration(userWeight, bikeWeight, wheelDiameter, gearRatio);
        }

        public Boolean getStandby()
        {
            return standby;
        }

        void Save_Errors(string s)
        {
        }

        /// <summary>
        /// Tests whether the identity the port last reported matches the list entry at Index. The
        /// ID prefix, the optional KI name, CA and the VE range must all agree. bVEtoOld marks an
        /// entry that matches on everything except a VE below MinVE; that entry's DeviceID is also
        /// stored as the last device ID. A negative Index, as returned for unknown IDs, fails at
        /// once.
        /// </summary>
        Boolean TesteGeraeteID2aktInfosVE(List<GARVATRO.DeviceList.Device> ParErgos, int Index, Boolean bAllowKIFallback, out Boolean bVEtoOld)
        {
            Boolean bRetVal = true;
            String sIDtest, sKItest;
            bVEtoOld = false;
            if (Index < 0) return false;

            sIDtest = this.RS232.sGeraeteIDtest;
            sKItest = this.RS232.sGeraeteKItest;
            // With fallback allowed and a KI reported, the combined ID.KI key is cached in
            // sFallbackKI, so the whole list is searched again only when the key changes. If no
            // entry matches with the KI, the KI check is dropped and the second ID string
            // sGeraeteIDtest2 is compared instead.
            if (bAllowKIFallback)
            {
                if (sKItest == "")
                {
                    this.RS232.bFallbackKI = false;
                }
                else
                {
                    if (sIDtest + "." + sKItest != this.RS232.sFallbackKI)
                    {
                        this.RS232.sFallbackKI = sIDtest + "." + sKItest;
                        // The nested search passes false for fallback and ignores VE. It therefore
                        // cannot re-enter this branch, and an entry with too old a VE still counts
                        // as a KI match.
                        this.RS232.bFallbackKI = !FindAktInfosinGeraeteListe(ParErgos, false, true);
                    }
                    if (this.RS232.bFallbackKI)
                    {
                        sKItest = "";
                        sIDtest = this.RS232.sGeraeteIDtest2;
                    }
                }
            }
            String sRSID =  ParErgos[Index].RSID;
            // Entries with FixBaudrate compare the first five characters, others the first four.
            // Strings shorter than that are compared in full. Example: a reported ID ABCDE and an
            // RSID ABCDX match on four characters but not on five.
            if (ParErgos[Index].Features.FixBaudrate)
            {
                bRetVal = bRetVal && (sIDtest.Substring(0, sIDtest.Length > 5 ? 5 : sIDtest.Length) == sRSID.Substring(0, sRSID.Length > 5 ? 5 : sRSID.Length));
            }
            else
            {
                bRetVal = bRetVal && (sIDtest.Substring(0, sIDtest.Length > 4 ? 4 : sIDtest.Length) == sRSID.Substring(0, sRSID.Length > 4 ? 4 : sRSID.Length));
            }
            // KI names are compared after Trim and ToUpper. An empty KI, including one cleared by
            // the fallback, skips this check.
            if (sKItest != "")
            {
                String sKIName = ParErgos[Index].DeviceName;
                bRetVal = bRetVal && (sKItest.Trim().ToUpper() == sKIName.Trim().ToUpper());
            }
            // Only entries with a CA above 0 check CA. When the port reports CA 255, the outcome
            // is set by the CA comparison alone, without the ID and KI results.
            if (ParErgos[Index].CA > 0)
            {
                if (this.RS232.iGeraeteCA == 255)
                {
                    bRetVal = (this.RS232.iGeraeteCA == ParErgos[Index].CA);
                }
                else
                {
                    bRetVal = bRetVal && (this.RS232.iGeraeteCA == ParErgos[Index].CA);
                }
            }
            // bVEtoOld is raised only for entries that passed every other check. The last device
            // ID is recorded before the VE range test below rejects the entry.
            if (bRetVal) 
            {
                bVEtoOld = (this.RS232.iGeraeteVE < ParErgos[Index].MinVE);
                if (bVEtoOld)
                {
                    ConnectionList.getInstance().setLastDeviceID(ParErgos[Index].DeviceID);
                }
            }
            // VE must lie in MinVE..MaxVE inclusive; for example, MinVE 3 and MaxVE 7 accept 3
            // through 7.
            bRetVal = bRetVal && ((this.RS232.iGeraeteVE >= ParErgos[Index].MinVE) && (this.RS232.iGeraeteVE <= ParErgos[Index].MaxVE));

            return bRetVal;
        }

        /// <summary>
        /// Same test, without the report of a VE that is too old. KI fallback defaults to allowed.
        /// </summary>
        Boolean TesteGeraeteID2aktInfos(List<GARVATRO.DeviceList.Device> ParErgos, int Index, Boolean bAllowKIfallback=true)
        {
            Boolean ret, bTmp;
            ret = TesteGeraeteID2aktInfosVE(ParErgos, Index, bAllowKIfallback, out bTmp);
            return ret;
        }

        /// <summary>
        /// Returns true if any entry of the list matches. With bIgnoreVE an entry that matches
        /// except for an old VE counts as well.
        /// </summary>
        Boolean FindAktInfosinGeraeteListe(List<GARVATRO.DeviceList.Device> ParErgos, Boolean bAllowKIfallback, Boolean bIgnoreVE = false)
        {
            Boolean ret;
            Boolean bIsVEtoOld, bVEtoOldJ = false;
            int j;

            ret = false;
            bIsVEtoOld = false;
            // Because || short-circuits, entries after the first match are not tested, so
            // bIsVEtoOld only covers entries up to that match. An empty list gives false.
            for (j = 0; j < ParErgos.Count; j++)
            {
                ret = ret || TesteGeraeteID2aktInfosVE(ParErgos, j, bAllowKIfallback, out bVEtoOldJ);
                bIsVEtoOld = bIsVEtoOld || bVEtoOldJ;
            }

            // With bIgnoreVE, an entry that failed only on an old VE counts as found. The KI
            // fallback decision in TesteGeraeteID2aktInfosVE relies on this.
            if (bIgnoreVE)
            {
                ret = ret || bIsVEtoOld;
            }

            return ret;
        }

        /// <summary>
        /// Finds which known ID the port actually reports. A match on an excluded device gives
        /// eNONE; otherwise the ten iKnownErgo slots are tested. Later slots overwrite earlier
        /// ones, so the highest-indexed match wins. IDs with no list entry resolve to a negative
        /// index and fail.
        /// </summary>
        eTypErgo KonfigTestGeraeteIDs2aktInfos()
        {
            eTypErgo eNewID;
            int i;

            eNewID = eTypErgo.eNONE;

            if (FindAktInfosinGeraeteListe(DeviceFactory.DeviceList.ExcludedDevices, false, false))
            {
                return eNewID;
            }

            for (i = 0; i < 10; i++)
            {
                if (TesteGeraeteID2aktInfos(DeviceFactory.DeviceList.Devices, DeviceFactory.DeviceList.getDeviceIndexByID(ConnectionList.getInstance().iKnownErgo[i]), true))
                {
                    eNewID = (eTypErgo)ConnectionList.getInstance().iKnownErgo[i];
                }
            }
            return eNewID;
        }


        /// <summary>
        /// True if eIndex occupies any of the ten iKnownErgo slots.
        /// </summary>
        Boolean KonfigTestGeraeteID(eTypErgo eIndex)
        {
            int i;
            Boolean ret;

            ret = false;

            for (i = 0; i < 10; i++)
            {
                if (ConnectionList.getInstance().iKnownErgo[i] == (int)eIndex)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Moves eIndex to slot 0 of iKnownErgo and shifts the slots before it down by one. If
        /// eIndex is absent and bAllowNew is set, the shift starts from slot 9, so the last slot is
        /// dropped. If it is absent and bAllowNew is false, nothing changes. Example: [5,7,9,…]
        /// with 9 in slot 2 becomes [9,5,7,…].
        /// </summary>
        void KonfigAddGeraeteID(eTypErgo eIndex, Boolean bAllowNew)
        {
            int i, iOldPos;

            iOldPos = 9;
            for (i = 0; i < 10; i++)
            {
                if (ConnectionList.getInstance().iKnownErgo[i] == (int)eIndex)
                {
                    iOldPos = i;

                    bAllowNew = true;
                    break;
                }
            }
            if (bAllowNew)
            {
                // Copying downward from the old position overwrites that slot first, so eIndex is
                // not left twice in the list.
                for (i = iOldPos - 1; i >= 0; i--)
                {
                    if (ConnectionList.getInstance().iKnownErgo[i] != (int)eIndex)
                    {
                        ConnectionList.getInstance().iKnownErgo[i + 1] = ConnectionList.getInstance().iKnownErgo[i];
                    }
                }
                ConnectionList.getInstance().iKnownErgo[0] = (short)eIndex;
            }
        }

        /// <summary>
        /// Course transfers are allowed only when the feature is set and the configured device is
        /// the one recognized on the port.
        /// </summary>
        Boolean TestKursfeature(Boolean bFeature)
        {
            return ((this.eGID == this.eAktGeraeteID) && bFeature);
        }

        /// <summary>
        /// Each Reset method zeroes one array in place and keeps its length.
        /// </summary>
        internal void ResetCanGetData()
        {
            Array.Clear(this.bCanGetData, 0, this.bCanGetData.Length);
        }

        internal void ResetCanSetData()
        {
            Array.Clear(this.bCanSetData, 0, this.bCanSetData.Length);
        }

        internal void ResetGetData()
        {
            Array.Clear(this.fGetData, 0, this.fGetData.Length);
        }

        internal void ResetSetData()
        {
            Array.Clear(this.iSetData, 0, this.iSetData.Length);
        }

        /// <summary>
        /// Sets the configured device and derives its state from the list entry. eNONE only stores
        /// the ID and leaves the indexes and flags as they were. Otherwise the indexes are resolved
        /// and the port gets the device index when it is in use. Recognition is reset (status -20,
        /// eAktGeraeteID eNONE), so AktualisiereGeraeteStatus must confirm the device before
        /// StartTraining accepts it.
        /// </summary>
        public void SetGeraeteID(eTypErgo eSollGeraeteID, Boolean bAddToKnown=false)
        {
            Common.DeviceType dType;

            this.eGID = eSollGeraeteID;

            if (this.eGID != eTypErgo.eNONE)
            {
                this.iParErgoIndex = DeviceFactory.DeviceList.getDeviceIndexByID((int)this.eGID);
                this.iParGKlassIndex = DeviceFactory.DeviceList.getClassIndexByName(DeviceFactory.DeviceList.Devices[this.iParErgoIndex].ClassName);

                // iParErgoIndex in den Port uebernehmen
                if ((this.iGport > 0) || this.isBluetooth || this.isBluetoothSmart || this.isANT)
                    RS232.iErgoIndex = this.iParErgoIndex;

                // bAddToKnown moves the ID to the front of the known list, adding it if it is new.
                if (bAddToKnown)
                {
                    this.KonfigAddGeraeteID(this.eGID, true);
                }

                // Daten des aktuellen Geraets uebernehmen
                this.iGeraetStatus = -20;
                this.eAktGeraeteID = eTypErgo.eNONE;

                dType = DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].DeviceTypeEnum;

                // Read flags follow the class type. Indexes 1, 5, 8, 9 and 21 to 24 are always
                // readable; the rest depend on which of dtTrainer, dtErgoMeter,
                // dtPitchCrossTrainer, dtRuderGeraet or dtLaufband applies.
                this.ResetCanGetData();

                this.bCanGetData[1] = true;
                this.bCanGetData[2] = ((dType == Common.DeviceType.dtTrainer) 
                    || (dType == Common.DeviceType.dtErgoMeter) 
                    || (dType == Common.DeviceType.dtPitchCrossTrainer)
                    || (dType == Common.DeviceType.dtRuderGeraet));
                this.bCanGetData[3] = ((dType == Common.DeviceType.dtTrainer) || (dType == Common.DeviceType.dtErgoMeter) || (dType == Common.DeviceType.dtPitchCrossTrainer));
                this.bCanGetData[4] = ((dType == Common.DeviceType.dtTrainer) || (dType == Common.DeviceType.dtErgoMeter) || (dType == Common.DeviceType.dtPitchCrossTrainer));
                this.bCanGetData[5] = true;
                this.bCanGetData[6] = ((dType == Common.DeviceType.dtTrainer) || (dType == Common.DeviceType.dtErgoMeter) || (dType == Common.DeviceType.dtPitchCrossTrainer) || (dType == Common.DeviceType.dtRuderGeraet));
                this.bCanGetData[7] = ((dType == Common.DeviceType.dtTrainer) || (dType == Common.DeviceType.dtErgoMeter) || (dType == Common.DeviceType.dtPitchCrossTrainer) || (dType == Common.DeviceType.dtRuderGeraet));
                this.bCanGetData[8] = true;
                this.bCanGetData[9] = true;
                this.bCanGetData[10] = ((dType == Common.DeviceType.dtPitchCrossTrainer) || (dType == Common.DeviceType.dtLaufband));
                this.bCanGetData[11] = ((dType == Common.DeviceType.dtPitchCrossTrainer) || (dType == Common.DeviceType.dtLaufband));
                this.bCanGetData[12] = (dType == Common.DeviceType.dtRuderGeraet);
                this.bCanGetData[13] = (dType == Common.DeviceType.dtRuderGeraet);
                this.bCanGetData[14] = (dType == Common.DeviceType.dtRuderGeraet);
                this.bCanGetData[25] = (dType == Common.DeviceType.dtRuderGeraet);
                this.bCanGetData[20] = ((dType == Common.DeviceType.dtErgoMeter) || (dType == Common.DeviceType.dtPitchCrossTrainer));
                this.bCanGetData[21] = true;
                this.bCanGetData[22] = true;
                this.bCanGetData[23] = true;
                this.bCanGetData[24] = true;

                // Write flags mostly mirror a read flag; for example, set index 1 follows read
                // index 6. Set index 9 comes from the SpeedOverride feature and 11 is always
                // writable. Indexes 0, 4 and 10 stay false.
                this.ResetCanSetData();

                this.bCanSetData[1] = this.bCanGetData[6];
                this.bCanSetData[2] = this.bCanGetData[10];
                this.bCanSetData[3] = (dType == Common.DeviceType.dtLaufband);
                this.bCanSetData[5] = this.bCanGetData[5];
                this.bCanSetData[6] = this.bCanGetData[8];
                this.bCanSetData[7] = this.bCanGetData[9];
                this.bCanSetData[8] = this.bCanGetData[12];
                this.bCanSetData[9] = DeviceFactory.DeviceList.getDeviceByID((int)this.eGID).Features.SpeedOverride;
                this.bCanSetData[11] = true;
            }
        }

        /// <summary>
        /// Binds a serial port by number. The port object is looked up or created in PortList and
        /// all wireless flags are cleared. A number above 0 opens the port with the target device's
        /// FixBaudrate setting or the test override; port 0 keeps the object unopened. SetGeraeteID
        /// runs against this port, and FreeUnusedPorts is called only after the new port is held.
        /// </summary>
        public void SetGeraeteport(int iNewRSport, eTypErgo eSollGeraeteID, Boolean bAddToKnown = false, Boolean testFixedBaudrate = false)
        {
            this.RS232 = PortList.getInstance().getItem(PortList.getInstance().findCreatePortIndex(iNewRSport));

            iGport = iNewRSport;

            isBluetooth = false;
            isBluetoothSmart = false;
            isANT = false;
            bluetoothAddress = 0;
            antDeviceNumber = 0;

            if (iNewRSport > 0)
            {
                GARVATRO.DeviceList.Device device = DeviceFactory.DeviceList.getDeviceByID((int)eSollGeraeteID);
                RS232.setIsBluetoothDevice(false);
                RS232.setIsBluetoothSmartDevice(false);
                RS232.setIsANTDevice(false);
                RS232.setFixedBaudrate(device.Features.FixBaudrate | testFixedBaudrate);
                RS232.OpenPort(iNewRSport);
            }
            this.SetGeraeteID(eSollGeraeteID, bAddToKnown);
            ConnectionList.getInstance().FreeUnusedPorts();
        }

        /// <summary>
        /// Bluetooth version of the port setter. isSmart chooses Bluetooth Smart over classic
        /// Bluetooth, iGport becomes 0, and an address of 0 skips opening.
        /// </summary>
        public void setBluetoothAddress(long btAddr, eTypErgo eSollGeraeteID, Boolean isSmart, Boolean bAddToKnown = false)
        {
            this.RS232 = PortList.getInstance().getItem(PortList.getInstance().findCreatePortIndexBT(btAddr));

            iGport = 0;

            isBluetooth = !isSmart;
            isBluetoothSmart = isSmart;
            isANT = false;
            antDeviceNumber = 0;

            this.bluetoothAddress = btAddr;
            
            if (btAddr > 0)
            {
                GARVATRO.DeviceList.Device device = DeviceFactory.DeviceList.getDeviceByID((int)eSollGeraeteID);
                RS232.setIsBluetoothDevice(!isSmart);
                RS232.setIsBluetoothSmartDevice(isSmart);
                RS232.setIsANTDevice(false);
                RS232.setFixedBaudrate(device.Features.FixBaudrate);
                RS232.OpenPortBT(btAddr,isSmart);
            }
            this.SetGeraeteID(eSollGeraeteID, bAddToKnown);
            ConnectionList.getInstance().FreeUnusedPorts();
        }

        /// <summary>
        /// Closes the ANT port for deviceNumber and clears the transport flags. The port object
        /// stays in RS232, and eGID becomes eNONE, which leaves the list indexes unchanged.
        /// </summary>
        public void freeANTDevice(ushort deviceNumber)
        {
            this.RS232 = PortList.getInstance().getItem(PortList.getInstance().findCreatePortIndexANT(deviceNumber));
            this.RS232.ClosePort(true);

            iGport = 0;

            isBluetooth = false;
            isBluetoothSmart = false;
            isANT = false;
            antDeviceNumber = 0;

            this.SetGeraeteID(eTypErgo.eNONE, false);
            ConnectionList.getInstance().FreeUnusedPorts();
        }

        /// <summary>
        /// ANT version of the port setter. Unlike the other setters, it opens the port without
        /// checking the number and always sets a non-fixed baudrate.
        /// </summary>
        public void setANTDevice(ushort devNumber, eTypErgo eSollGeraeteID, Boolean bAddToKnown = false)
        {
            this.RS232 = PortList.getInstance().getItem(PortList.getInstance().findCreatePortIndexANT(devNumber));

            iGport = 0;

            isBluetooth = false;
            isBluetoothSmart = false;
            isANT = true;
            antDeviceNumber = devNumber;

            RS232.setIsBluetoothDevice(false);
            RS232.setIsBluetoothSmartDevice(false);
            RS232.setIsANTDevice(true);
            RS232.setFixedBaudrate(false);
            RS232.OpenPortANT(antDeviceNumber);

            this.SetGeraeteID(eSollGeraeteID, bAddToKnown);
            ConnectionList.getInstance().FreeUnusedPorts();
        }

        /// <summary>
        /// Binds the key-panel port. A number above 0 opens it and passes iTPflags. The final call
        /// is made for its side effect of clearing both dongle key masks.
        /// </summary>
        public void SetTasterport(int iNewTPport, int iTPflags)
        {
            this.TP232 = PortList.getInstance().getItem(PortList.getInstance().findCreatePortIndex(iNewTPport));

            this.iTport = iNewTPport;
            if (iNewTPport > 0)
            {
                this.TP232.OpenPort(iNewTPport);
                this.TP232.SetTasterInfos(iTPflags);
            }

            ConnectionList.getInstance().FreeUnusedPorts();
            DoGetDongleTastenChkOK();
        }

        /// <summary>
        /// Runs a blocking device search on the current port. It returns the ID of a single match
        /// (which can itself be 0), 0 for several matches, or a negative code when none matches.
        /// The loop polls every 50 ms until recognition finishes (iErkennungStep -1) or a Bluetooth
        /// or ANT abort is flagged.
        /// </summary>
        public int DoGeraeteSuche()
        {
            int iRetVal;
            Boolean bIsVEtoOld;
            int j;
            string sGID;

            // Clearing the test strings first keeps answers from an earlier search out of the
            // match below.
            this.RS232.sGeraeteIDtest = "";
            this.RS232.sGeraeteIDtest2 = "";
            this.RS232.sGeraeteKItest = "";

            this.RS232.GeraeteErkennungSperren(false);
            this.StopKRCheck = true;
            this.RS232.GeraeteErkennungStarten('S');
            do
            {
                DeviceFactory.Platform.Sleep(50);
                this.RS232.AFbearbeiten();
            }
            while ((this.RS232.iErkennungStep != -1) &&
                   (ConnectionList.getInstance().getAbortCheckBluetooth() == false) &&
                   (ConnectionList.getInstance().GetAbortCheckANTDevice() == false));
            this.RS232.GeraeteErkennungStoppen();

            if (this.RS232.isANTDevice())
            {
                ConnectionList.getInstance()._currentSearchANTDeviceNumber = this.RS232.ANTDeviceNumber();
            }

            this.StopKRCheck = false;

            this.iSearchErgArr.Clear();

            // A match on an excluded device skips the scan but leaves bIsVEtoOld true, so with a
            // well-formed ID it also ends in -15.
            bIsVEtoOld = FindAktInfosinGeraeteListe(DeviceFactory.DeviceList.ExcludedDevices, false, false);

            if (!bIsVEtoOld)
            {
                // Scans every ID from 0 to 254. IDs without a list entry resolve to a negative
                // index and fail the test. bIsVEtoOld ends up set if any ID reported an old VE.
                for (j = 0; j <= 254; j++)
                {
                    Boolean bVEtoOldJ;
                    if (TesteGeraeteID2aktInfosVE(DeviceFactory.DeviceList.Devices, DeviceFactory.DeviceList.getDeviceIndexByID(j), true, out bVEtoOldJ) == true)
                    {
                        this.iSearchErgArr.Add(j);
                    }
                    bIsVEtoOld = bIsVEtoOld || bVEtoOldJ;
                }
            }

            iRetVal = 0;
            // With no match, the port is closed and the reported ID decides between the VE codes
            // and -13. The ID must be non-null, not of length 0, 1 or 3, hold only digits or A to
            // Z in its first four characters, and not contain ERROR. Example: AB12X passes, while
            // ab and ABC fail.
            if (this.iSearchErgArr.Count == 0)
            {
                this.RS232.ClosePort(true);

                Boolean bPruefeVE = true;
                sGID = this.RS232.sGeraeteID;
                if (sGID != null)
                {
                    if (sGID.Length < 2 || sGID.Length == 3)
                    {
                        bPruefeVE = false;
                    }
                    for (j = 0; j < sGID.Length; j++)
                    {
                        if (j <= 3)
                        {
                            if (((sGID[j] < '0') || (sGID[j] > '9')) && ((sGID[j] < 'A') || (sGID[j] > 'Z')))
                            {
                                bPruefeVE = false;
                            }
                        }
                    }

                    if (sGID.IndexOf("ERROR") > -1)
                        bPruefeVE = false;

                }
                else
                {
                    bPruefeVE = false;
                }

                if (bPruefeVE)
                {
                    if (bIsVEtoOld)
                    {
                        iRetVal = -15;   // VE to OLD
                    }
                    else
                    {
                        iRetVal = -14;   // ID found, but no match
                    }
                }
                else
                {
                    iRetVal = -13;
                }
            }
            else
            {
                // With several matches, 0 is returned and the candidates stay in iSearchErgArr.
                if (this.iSearchErgArr.Count == 1)
                {
                    iRetVal = this.iSearchErgArr[0];
                }
                else
                {
                    iRetVal = 0;
                }

            }

            return iRetVal;
        }

        /// <summary>
        /// Polls the key panel once and returns true while its port is open, unless TesteTaste
        /// clears the control flag; iTasten gets the raw signals. Only a change to a single key bit
        /// (1, 2, 4 or 8) in adapter-test mode is evaluated. OK bits accumulate in iDongleTastenOK,
        /// and iDongleTastenChkOK keeps accumulating only while the control flag stays set.
        /// </summary>
        public Boolean TasterAbfrage(out int iTasten)
        {
            Boolean bRetVal, bTastenOK;
            Boolean bTastenKontrolle;

            bTastenKontrolle = false;
            iTasten = 0;
            if ((TP232 != null) && (TP232.iSollPort() > 0))
            {
                if (TP232.bIsOpen())
                {
                    bTastenKontrolle = true;

                    iTasten = (int)TP232.Signals();
                    if ((TP232.bAdapterTest) && (iTasten != iDongleTastenLast))
                    {
                        iDongleTastenLast = iTasten;

                        if ((iTasten == 1) || (iTasten == 2) || (iTasten == 4) || (iTasten == 8))
                        {
                            TP232.TesteTaste(iTasten, out bTastenOK, ref bTastenKontrolle);
                            if (bTastenOK)
                            {
                                iDongleTastenOK = iDongleTastenOK | iTasten;
                                if (bTastenKontrolle)
                                {
                                    iDongleTastenChkOK = iDongleTastenChkOK | iTasten;
                                }
                                else
                                {
                                    iDongleTastenChkOK = 0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A closed port is reopened at most once every 2000 ticks.
                    if (Globals.GetTickCountDiff(dwLastTPanelOpenTest) > 2000)
                    {
                        TP232.OpenPort(TP232.iSollPort());
                        dwLastTPanelOpenTest = Globals.GetTickCount();
                    }
                }
            }

            bRetVal = bTastenKontrolle;

            return bRetVal;
        }

        /// <summary>
        /// Reports through the FTP error code rather than a return value. It sets -1 when TP232 is
        /// null, when bTasterInfoFunkPanel is false, or when activation is requested on a closed
        /// port. Deactivation on an open port sets 0, and activation sets -30 or 0 from the raw
        /// signal check. Deactivation on a closed port returns without setting a code.
        /// </summary>
        public void TasterPanelAnlernen(Boolean bDoActivate)
        {
            if ((this.TP232 != null) && (this.TP232.bTasterInfoFunkPanel()))
            {
                if ((bDoActivate == false) || (this.TP232.bIsOpen()))
                {
                    if (this.TP232.bIsOpen())
                    {
                        if (bDoActivate)
                        {
                            this.TP232.RTSDTR(true, false);
                            if ((this.TP232.RohSignals(15)) == 240)
                            {
                                Globals.SetError(-30, "FTP");
                            }
                            else
                            {
                                Globals.SetError(0, "FTP");
                            }
                        }
                        else
                        {
                            this.TP232.RTSDTR(true, false);
                            Globals.SetError(0, "FTP");
                        }
                    }
                    return;
                }
                else
                {
                    Globals.SetError(-1, "FTP");
                    return;
                }
            }
            Globals.SetError(-1, "FTP");
        }

        /// <summary>
        /// Starts a session and returns 0, -12 when one is already running, or -21 when the
        /// configured device is not the recognized one; -21 wins if both hold. For dtLaufband,
        /// option bit 2 selects eSTinternExtern when device control is possible, and bit 4 enables
        /// pitch control. Example: iOptionen 6 on a controllable dtLaufband gives eSTinternExtern
        /// with pitch control.
        /// </summary>
        public int StartTraining(int iUser, int iOptionen)
        {
            int iRetVal;

            iRetVal = 0;
            if (this.bTraining)
            {
                iRetVal = -12;
            }
            if (this.eGID != this.eAktGeraeteID)
            {
                iRetVal = -21;
            }

            if (iRetVal == 0)
            {
                this.Fahrer = DriverData.Create();

                this.Fahrer.LastErgoZeit = 3000;
                this.Fahrer.bSteuerSteigung = false;
                this.Fahrer.ePassivMode = TPassivMode.ePwait4Start;

                if (DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].DeviceTypeEnum == Common.DeviceType.dtLaufband)
                {
                    this.Fahrer.eSteuerMode = TSteuerMode.eSTinternPassiv;
                    if (DeviceFactory.DeviceList.Devices[this.iParErgoIndex].Features.DeviceControlPossible)
                    {
                        if ((iOptionen & 2) == 2) this.Fahrer.eSteuerMode = TSteuerMode.eSTinternExtern;
                    }
                    if ((iOptionen & 4) > 0)
                    {
                        this.Fahrer.bSteuerSteigung = true;
                    }
                    // Without external control, a dtLaufband session starts in ePpassiv instead of
                    // ePwait4Start.
                    if (this.Fahrer.eSteuerMode == TSteuerMode.eSTinternPassiv)
                    {
                        this.Fahrer.ePassivMode = TPassivMode.ePpassiv;
                    }
                }
                else
                {
                    this.Fahrer.eSteuerMode = TSteuerMode.eSTintern;
                }

                // Start values must already be in iSetData (via DoSetData), because this call
                // turns them into offsets and then overwrites set indexes 1 to 3.
                this.ErgoStartDatenUebernahme();

                this.RS232.iGeraeteSpeicherIndex = iUser;
                this.RS232.bParSteuerExtern = (this.Fahrer.eSteuerMode == TSteuerMode.eSTextern);
                this.RS232.Using = eRSUsing.RS_USED;
                this.RS232.bNeedInit = true;

                this.bTraining = true;
            }

            return iRetVal;
        }

        /// <summary>
        /// Ends the session. A serial port without fixed baudrate gets a BR 9600 init command,
        /// wireless ports get an RS init, and a fixed-baudrate serial port gets none. The port is
        /// then marked RS_FIXED, and the session flags and both data arrays are cleared.
        /// </summary>
        public void EndTraining()
        {
            this.bTraining = false;

            if (!this.RS232.hasFixedBaudrate() && !this.RS232.isBluetoothDevice() && !this.RS232.isBluetoothSmartDevice() && !this.RS232.isANTDevice())
            {
                this.RS232.AFsetzen(eRsAF.EAF_INIT5, "BR 9600", 1);
            }
            else if (this.RS232.isBluetoothDevice() || this.RS232.isBluetoothSmartDevice() || this.RS232.isANTDevice())
            {
                // Bluetooth Verbindung, initialisieren mal ohne RS, da sonst das Training unten nicht läuft
                this.RS232.AFsetzen(eRsAF.EAF_INIT1, "RS", 1);
            }

            this.RS232.Using = eRSUsing.RS_FIXED;

            this.bStatRunning = false;
            this.bStatRecovery = false;
            this.bStatPassiv = false;

            this.ResetGetData();
            this.ResetSetData();
        }

        /// <summary>
        /// Stores one setpoint in iSetData[iTDS_InfoNr] after a type-specific conversion; an index
        /// outside 0 to 11 throws IndexOutOfRangeException. Power is rounded and adjusted by the
        /// port. Pitch and speed are scaled by 10 first; for example, speed 12.34 becomes 123
        /// before AnpassungStufeValue.
        /// </summary>
        public void DoSetData(int iTDS_InfoNr, double fWert)
        {
            switch ((TrainingsSetDataType)iTDS_InfoNr)
            {
                case TrainingsSetDataType.TDS_Power:
                    fWert = this.RS232.AnpassungStufeValue((int)Globals.Round((double)(fWert), 0));
                    break;
                case TrainingsSetDataType.TDS_Pitch:
                    fWert = this.RS232.AnpassungSteigungValue((int)Globals.Round((double)(fWert * 10), 0));
                    break;
                case TrainingsSetDataType.TDS_Speed:
                    fWert = this.RS232.AnpassungStufeValue((int)Globals.Round((double)(fWert * 10), 0));
                    break;
                // A value that rounds to 1 calls TasterPanelAnlernen with activation, and any
                // other value without. The value is still stored below.
                case TrainingsSetDataType.TDS_FTPanlernen:
                    this.TasterPanelAnlernen(Globals.Round(fWert, 0) == 1);
                    break;
                // Values of -1 and below are kept as they are; others are scaled by 10, so 2.5
                // becomes 25.
                case TrainingsSetDataType.TDS_SpeedOverride:
                    fWert = (fWert > -1 ? (Int32)(Math.Round(fWert * 10)) : fWert);
                    break;
                default:
                    break;
            }
            this.iSetData[iTDS_InfoNr] = (int)Globals.Round(fWert, 0);
        }

        /// <summary>
        /// Updates iGeraetStatus from the port's recognition state and sets bStatChanged when it
        /// changes. An idle time above 2000 clears the counter and restarts recognition with 'C'.
        /// </summary>
        public void AktualisiereGeraeteStatus()
        {
            int iOldStatus;

            iOldStatus = this.iGeraetStatus;

            if (this.RS232.iIdleTime > 2000)
            {
                this.RS232.ClearIdleTime();
                this.RS232.GeraeteErkennungStarten('C');
            }

            // Recognition has finished. A reported ID is accepted only if it matches no excluded
            // device and passes the test for eGID. Otherwise eAktGeraeteID becomes the best
            // matching known ID and the status is -21.
            if (this.RS232.iErkennungStep == -1)
            {
                if (this.RS232.sGeraeteID != "")
                {
                    this.RS232.GeraeteErkennungStoppen();
                    this.StopKRCheck = false;
                    // Alle IDs an dieser Stelle stehen lassen, ohne VE-Prüfung
                    if ((this.FindAktInfosinGeraeteListe(DeviceFactory.DeviceList.ExcludedDevices, false, false) == true) ||
                            (this.TesteGeraeteID2aktInfos(DeviceFactory.DeviceList.Devices,
                                 DeviceFactory.DeviceList.getDeviceIndexByID((int)this.eGID), true) == false))
                    {
                        this.eAktGeraeteID = this.KonfigTestGeraeteIDs2aktInfos();

                        this.iGeraetStatus = -21;
                    }
                    else
                    {
                        this.eAktGeraeteID = this.eGID;

                        this.iGeraetStatus = 1;

                        // A recognized device whose keyboard entry is valid and has HasLightShow
                        // gets setLightShow(true).
                        GARVATRO.DeviceList.Device device = DeviceFactory.DeviceList.getDeviceByID((int)this.eGID);
                        if (device.Valid)
                        {
                            GARVATRO.DeviceList.DeviceKeyboard devKB = DeviceFactory.DeviceList.getKeyboardByName(device.KeyboardName);
                            if (devKB.Valid && devKB.HasLightShow)
                            {
                                this.RS232.setLightShow(true);
                            }
                        }
                    }
                }
                else
                {
                    if (this.RS232.bIsOpen() == false)
                    {
                        this.iGeraetStatus = -22;
                    }
                    else
                    {
                        this.iGeraetStatus = -20;
                    }
                }
            }
            else
            {
                // While recognition runs, the status follows the port: -22 when closed, -20 with
                // no ID or more than three timeouts. A status of -21 is kept rather than raised to
                // 1.
                if (this.RS232.bIsOpen() == false)
                {
                    this.iGeraetStatus = -22;
                }
                else if ((this.RS232.sGeraeteID == "") || (this.RS232.iCntTimeout > 3))
                {
                    this.iGeraetStatus = -20;
                }
                else if (this.iGeraetStatus != -21)
                {
                    this.iGeraetStatus = 1;
                }
            }

            if (this.iGeraetStatus != iOldStatus)
            {
                this.bStatChanged = true;
            }
        }

        /// <summary>
        /// Fills the fitness values for a recovery phase. With SupportsES1AndES2, the port is
        /// queried asynchronously. A pending result waits; a waiting or idle one sends ES2 for a
        /// later call. Data with no error and a note above 0 is taken directly (FitnessNotenArt 2).
        /// Without the feature, on error, or on any other result, the note is computed from the
        /// recovery values (FitnessNotenArt 1).
        /// </summary>
        public void ErgoRecoveryErmittleFitnessInfos()
        {
            String sAntwort, sTmp;
            Boolean bKeineDaten;
            double fNote;
            double fPuls;
            double MaxPuls, EndPuls;
            int iErr;
            int iPuls0, iPuls60, iNote;

            bKeineDaten = (DeviceFactory.DeviceList.Devices[this.iParErgoIndex].Features.SupportsES1AndES2 == false);
            if (!bKeineDaten)
            {
                eRsACK d = this.RS232.AFgetResult(eRsAF.EAF_RECOVERY);
                switch (d)
                {
                    case eRsACK.ER_BUSY:
                        break;
                    case eRsACK.ER_WAIT:
                    case eRsACK.ER_NONE:
                        this.RS232.AFsetzen(eRsAF.EAF_RECOVERY, "ES2", 2);
                        break;
                    case eRsACK.ER_DATEN:
                        // The answer is tab-separated: fields 2, 4, 5 and 6 give iErr, iPuls0,
                        // iPuls60 and iNote, and fields 1 and 3 are skipped. A non-numeric field
                        // makes Convert.ToInt32 throw.
                        sAntwort = this.RS232.AFgetAntwort(eRsAF.EAF_RECOVERY);
                        Globals.Get1Parameter(ref sAntwort, '\t');
                        iErr = Convert.ToInt32(Globals.Get1Parameter(ref sAntwort, '\t'));
                        sTmp = Globals.Get1Parameter(ref sAntwort, '\t');
                        iPuls0 = Convert.ToInt32(Globals.Get1Parameter(ref sAntwort, '\t'));
                        iPuls60 = Convert.ToInt32(Globals.Get1Parameter(ref sAntwort, '\t'));
                        iNote = Convert.ToInt32(Globals.Get1Parameter(ref sAntwort, '\t'));
                        if ((iErr == 0) && (iNote > 0))
                        {
                            this.Fahrer.RecoveryStartPuls = (short)iPuls0;
                            this.Fahrer.RecoveryEndPuls = (short)iPuls60;
                            this.Fahrer.FitnessNote = (short)iNote;
                            this.Fahrer.FitnessNotenArt = 2;
                        }
                        else
                        {
                            bKeineDaten = true;
                        }
                        break;
                    default:
                        bKeineDaten = true;
                        break;
                }
            }

            // The computed note is fPuls = 10 × (start − end) / start and note = 6 − fPuls²,
            // clamped to 1..6 and stored times ten. Example: start 150 and end 120 give fPuls 2
            // and note 2, stored as 20. A start below 10, or an end not below the start, gives 6,
            // stored as 60.
            if (bKeineDaten)
            {
                if ((this.Fahrer.RecoveryStartPuls >= 10) && (this.Fahrer.RecoveryEndPuls < this.Fahrer.RecoveryStartPuls))
                {
                    MaxPuls = this.Fahrer.RecoveryStartPuls;
                    EndPuls = this.Fahrer.RecoveryEndPuls;
                    fPuls = 10 * (MaxPuls - EndPuls) / MaxPuls;
                    fNote = 6 - fPuls * fPuls;
                }
                else
                {
                    fNote = 6;
                }

                // limit note
                if (fNote > 6) 
                    fNote = 6;
                if (fNote < 1) 
                    fNote = 1;

                this.Fahrer.FitnessNote = (short)Globals.Round(fNote * 10.0, 0);

                this.Fahrer.FitnessNotenArt = 1;
            }
        }

        /// <summary>
        /// Runs instead of ErgoHandling while Fahrer.bRecoveryMode is set and treats FDaten[6] as
        /// the recovery countdown. Recovery ends when FRecovery is 0, or when FRecovery is negative
        /// and any of these holds: RecoveryKontrolle above 2, the value above locRecoveryZeit + 20,
        /// RecoveryKontrolle0 above 30, or the value above 60.
        /// </summary>
        public void ErgoRecoveryHandling()
        {
            int lMillis;
            int iRec;
            int iDiff;
            int wt;

            lMillis = (int)Globals.GetTickCount();
            if (this.RS232.NeueDaten() == true)
            {
                iRec = RS232.FDaten[6];

                this.Fahrer.ErgoAkt[0] = RS232.FDaten[0];
                this.Fahrer.ErgoAkt[1] = RS232.FDaten[1];
                this.Fahrer.bIsAktiv = (this.Fahrer.ErgoAkt[1] > 0) || (this.isANT && (this.Fahrer.ErgoAkt[2] > 0));

                if ((this.RS232.FRecovery == 0) ||
                        ((this.RS232.FRecovery < 0) && ((this.Fahrer.RecoveryKontrolle > 2) || (iRec > this.Fahrer.locRecoveryZeit + 20) ||
                                                         (this.Fahrer.RecoveryKontrolle0 > 30) || (iRec > 60))))
                {
                    // On leaving recovery, the time saved at its start is restored, so
                    // ErgoHandling compares new times against the pre-recovery value again.
                    this.Fahrer.Last2ErgoZeit = this.Fahrer.RecoveryLast2VorZeit;
                    this.Fahrer.LastErgoZeit = this.Fahrer.Last2ErgoZeit;
                    this.Fahrer.bRecoveryMode = false;
                    this.Fahrer.LastAbfrage = 0;
                    this.Fahrer.KoppelSecStarttick = lMillis;
                    this.Fahrer.FitnessNotenArt = 0;
                }
                else
                {
                    this.bStatChanged = true;

                    // RecoveryKontrolle counts consecutive samples in which the countdown did not
                    // go down. Three such samples end recovery once FRecovery is negative.
                    if ((iRec > 0) && (iRec >= this.Fahrer.Last2ErgoZeit))
                    {
                        this.Fahrer.RecoveryKontrolle++;
                    }
                    else
                    {
                        this.Fahrer.RecoveryKontrolle = 0;
                    }

                    // A jump of more than 10 above the previous value, while still below 21, sets
                    // locRecoveryZeit to 0.
                    if ((iRec > this.Fahrer.Last2ErgoZeit + 10) && (iRec < 21))
                    {
                        this.Fahrer.locRecoveryZeit = 0;
                    }
                    // While locRecoveryZeit is 0, the fitness values are requested until
                    // FitnessNotenArt is set. RecoveryKontrolle0 counts samples with a negative
                    // FRecovery, and ErgoAkt[0] is zeroed for devices without
                    // RecoveryPulseCorrect.
                    if (this.Fahrer.locRecoveryZeit == 0)
                    {
                        // wait for new data
                        if (this.RS232.FRecovery < 0)
                        {
                            this.Fahrer.RecoveryKontrolle0++;
                        }
                        if (this.Fahrer.FitnessNotenArt == 0)
                        {
                            this.ErgoRecoveryErmittleFitnessInfos();
                        }
                        if (DeviceFactory.DeviceList.Devices[this.iParErgoIndex].Features.RecoveryPulseCorrect == false)
                        {
                            this.Fahrer.ErgoAkt[0] = 0;
                        }
                    }
                    else
                    {
                        this.Fahrer.RecoveryKontrolle0 = 0;
                        if (iRec != this.Fahrer.RecoveryZeit)
                        {
                            this.Fahrer.RecoveryZeit = iRec;

                            if (iRec < this.Fahrer.locRecoveryZeit)
                            {
                                this.Fahrer.locRecoveryZeit = iRec;
                            }
                            // Keeps KoppelSecStarttick on a one-second grid. A new value within
                            // 1000 ms, or after more than 2000 ms, resynchronizes to now; one in
                            // between advances the grid by exactly 1000. Example: grid 10000 and a
                            // new value at 11300 give 11000.
                            iDiff = lMillis - this.Fahrer.KoppelSecStarttick;
                            if (iDiff < 1000)
                            {
                                this.Fahrer.KoppelSecStarttick = lMillis;
                            }
                            else if (iDiff > 2000)
                            {
                                this.Fahrer.KoppelSecStarttick = lMillis;
                            }
                            else
                            {
                                this.Fahrer.KoppelSecStarttick += 1000;
                            }

                        }
                        if (iRec < this.Fahrer.locRecoveryZeit - 1)
                        {
                            this.Fahrer.locRecoveryZeit = iRec;
                        }
                        // The first sample with a positive countdown sets RecoveryStartPuls from
                        // FDaten[0] while it is still 0. Each such sample above 1 updates
                        // RecoveryEndPuls.
                        if (iRec > 0)
                        {
                            wt = RS232.FDaten[0];

                            if (this.Fahrer.RecoveryStartPuls == 0)
                            {
                                this.Fahrer.RecoveryStartPuls = (short)wt;
                            }
                            if (wt > 1)
                            {
                                this.Fahrer.RecoveryEndPuls = (short)wt;
                            }
                        }
                    }
                    this.Fahrer.Last2ErgoZeit = iRec;
                }
            }
            // Between samples, the countdown is extrapolated downward from RecoveryZeit by whole
            // seconds since KoppelSecStarttick, and never upward. Example: RecoveryZeit 45 and
            // 2300 ms elapsed give 43.
            if ((this.Fahrer.locRecoveryZeit > 0) && (this.Fahrer.locRecoveryZeit < 60))
            {
                iDiff = this.Fahrer.RecoveryZeit - ((lMillis - this.Fahrer.KoppelSecStarttick) / 1000);
                if (iDiff < this.Fahrer.locRecoveryZeit)
                {
                    this.Fahrer.locRecoveryZeit = iDiff;
                    this.bStatChanged = true;
                }
            }
            // Every 500 ms the recovery setpoints (0 and the class MinInclination) are sent with a
            // new query. Between queries, the keyboard query is sent when none is pending and
            // StopKRCheck is clear.
            if (this.Fahrer.bRecoveryMode)
            {
                if ((lMillis - this.Fahrer.LastAbfrage) >= 500)
                {
                    this.Fahrer.LastAbfrage = lMillis;
                    this.RS232.SetzeSollwert('R', 0, 0, false);
                    this.RS232.SetzeSollwert('R', 1, (int)DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].MinInclination, false);
                    this.RS232.StarteAbfrage();
                }
                else
                {
                    if (!this.StopKRCheck)
                    {
                        this.RS232.AFbearbeiten();
                        if (this.RS232.AFisBusy(eRsAF.EAF_ABFR_KR) == false)
                        {
                            String sTmp = "";
                            GARVATRO.DeviceList.DeviceKeyboard devKB =
                                DeviceFactory.DeviceList.getKeyboardByName(DeviceFactory.DeviceList.Devices[this.iParErgoIndex].KeyboardName);
                            if (devKB.Valid)
                            {
                                // The first keyboard flag that is set picks the command, in the
                                // order UseKR, UseSI, UseTIKP, UseKRE. An invalid keyboard entry,
                                // or no flag set, sends nothing.
                                if (devKB.UseKR)
                                {
                                    sTmp = "KR";
                                }
                                else if (devKB.UseSI)
                                {
                                    sTmp = "SI4711";
                                }
                                else if (devKB.UseTIKP)
                                {
                                    sTmp = "TIKP";
                                }
                                else if (devKB.UseKRE)
                                {
                                    sTmp = "KRE";
                                }
                            }

                            if (sTmp != "")
                            {
                                this.RS232.AFsetzen(eRsAF.EAF_ABFR_KR, sTmp, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One pass of training data outside recovery. It merges new port samples into
        /// Fahrer.ErgoAkt using ErgoOfs, detects the start of a recovery phase, extends the time
        /// between samples, applies external or passive control values, and every 500 ms sends
        /// setpoints with a new query.
        /// </summary>
        public void ErgoHandling()
        {
            int lMillis;
            int zt;
            int iDiff;

            lMillis = (int)Globals.GetTickCount();
            if (this.RS232.NeueDaten() == true)
            {
                zt = RS232.FDaten[6];

                // FDaten[6] falling while the last value is above 5940 counts as a wraparound and
                // adds 6000 to its offset. Example: last 5990 and new 5 give 6005 once the next
                // sample is merged.
                if ((zt < this.Fahrer.LastErgoZeit) && (this.Fahrer.LastErgoZeit > 5940))
                {
                    this.Fahrer.ErgoOfs[6] += 6000;
                }
                else if ((this.RS232.FRecovery > 0) ||
                          (((this.RS232.FRecovery < 0) && (zt > 50) && (zt < this.Fahrer.LastErgoZeit) && (zt > this.Fahrer.LastErgoZeit - 3)) &&
                           (this.Fahrer.bRecoveryMode == false)))
                {
                    this.Fahrer.RecoveryLast2VorZeit = this.Fahrer.Last2ErgoZeit;
                    this.Fahrer.Last2ErgoZeit = zt;
                    this.Fahrer.KoppelSecStarttick = lMillis;

                    this.Fahrer.bRecoveryMode = true;
                    this.Fahrer.RecoveryKontrolle = 0;
                    this.Fahrer.RecoveryKontrolle0 = 0;
                    this.Fahrer.RecoveryZeit = 0;
                    this.Fahrer.LastRecoveryZeit = 0;
                    this.Fahrer.locRecoveryZeit = 60;
                    this.Fahrer.RecoveryStartPuls = 0;
                    this.Fahrer.RecoveryEndPuls = 0;
                    this.Fahrer.FitnessNote = 0;
                    this.Fahrer.FitnessNotenArt = 0;
                    this.RS232.AFruecksetzen(eRsAF.EAF_RECOVERY, eRsACK.ER_WAIT);

                }
                else if ((zt > this.Fahrer.LastErgoZeit) && (zt < this.Fahrer.Last2ErgoZeit - 60))
                {
                    // altes Program aufgelaufen, Ofssets neu
                    if ((this.Fahrer.ErgoAkt[6] > 10) || (RS232.FDaten[6] > 10))
                    {
                        this.Fahrer.ErgoOfs[6] = this.Fahrer.ErgoAkt[6] - RS232.FDaten[6] + 1;
                        this.Fahrer.ErgoOfs[3] = this.Fahrer.ErgoAkt[3] - RS232.FDaten[3];
                        this.Fahrer.ErgoOfs[5] = this.Fahrer.ErgoAkt[5] - RS232.FDaten[5];
                        this.Fahrer.ErgoOfs[18] = this.Fahrer.ErgoAkt[18] - RS232.FDaten[18];
                    }
                }
                else if ((zt >= this.Fahrer.LastErgoZeit) && (zt >= this.Fahrer.Last2ErgoZeit))
                {
                    // naechste Daten
                    if ((RS232.FDaten[5] + this.Fahrer.ErgoOfs[5]) < this.Fahrer.ErgoAkt[5] - 900)
                    {
                        this.Fahrer.ErgoOfs[5] = this.Fahrer.ErgoAkt[5];
                    }
                    for (int i = 0; i < 22; i++)
                    {
                        if ((i != 6) || ((zt > this.Fahrer.LastErgoZeit) && (zt - 5 < this.Fahrer.LastErgoZeit)))
                        {
                            this.Fahrer.ErgoAkt[i] = RS232.FDaten[i] + this.Fahrer.ErgoOfs[i];
                        }
                    }
                    this.Fahrer.bIsAktiv = (this.Fahrer.ErgoAkt[1] > 0);
                }
                else
                {
                    // ungueltige Daten
                    this.Fahrer.ErgoAkt[0] = RS232.FDaten[0];
                }

                // Outside recovery, each sample sets bStatChanged. KoppelSecWert holds the time
                // value that the second counter below may extend. KoppelSecStarttick follows a
                // one-second grid: it resynchronizes when inactive, and while the time repeats it
                // is held at most 1000 ms back.
                if (this.Fahrer.bRecoveryMode == false)
                {
                    bStatChanged = true;
                    iDiff = lMillis - this.Fahrer.KoppelSecStarttick;
                    if (zt == this.Fahrer.LastErgoZeit)
                    {
                        if (iDiff > 1000)
                        {
                            this.Fahrer.KoppelSecStarttick = lMillis - 1000;
                        }
                    }
                    else
                    {
                        this.Fahrer.Last2ErgoZeit = this.Fahrer.LastErgoZeit;
                        this.Fahrer.LastErgoZeit = zt;
                        this.Fahrer.KoppelSecWert = this.Fahrer.ErgoAkt[6];
                        if ((iDiff < 1000) || (this.Fahrer.bIsAktiv == false))
                        {
                            this.Fahrer.KoppelSecStarttick = lMillis;
                        }
                        else if (iDiff < 2000)
                        {
                            this.Fahrer.KoppelSecStarttick = this.Fahrer.KoppelSecStarttick + 1000;
                        }
                        else
                        {
                            this.Fahrer.KoppelSecStarttick = lMillis - 1000;
                        }
                    }

                    // External modes copy the port's intervention values into set index 3, and
                    // into index 2 only with pitch control; -1 means no value. In eSTinternPassiv,
                    // the waiting states move to ePaktiv once bIsAktiv is true, sending the
                    // current value with 'A'. ePpassiv and ePfree take the value into index 3 and
                    // fall back to ePwait4Start when inactive.
                    switch (this.Fahrer.eSteuerMode)
                    {
                        case TSteuerMode.eSTintern:
                            break;
                        case TSteuerMode.eSTextern:
                        case TSteuerMode.eSTinternExtern:
                            if (this.RS232.iWertEingriff[0] > -1)
                            {
                                this.iSetData[3] = this.RS232.iWertEingriff[0];
                            }
                            if ((this.RS232.iWertEingriff[1] > -1) && this.Fahrer.bSteuerSteigung)
                            {
                                this.iSetData[2] = this.RS232.iWertEingriff[1];
                            }
                            break;
                        case TSteuerMode.eSTinternPassiv:
                            switch (this.Fahrer.ePassivMode)
                            {
                                case TPassivMode.ePwait4Start:
                                case TPassivMode.ePwait4Move:
                                    if (this.Fahrer.bIsAktiv == true)
                                    {
                                        if (this.RS232.iWertEingriff[0] > -1)
                                        {
                                            this.RS232.SetzeSollwert('A', 0, this.RS232.iWertEingriff[0], true);
                                        }
                                        this.Fahrer.ePassivMode = TPassivMode.ePaktiv;
                                    }
                                    break;

                                case TPassivMode.ePaktiv:
                                    // do nothing
                                    break;

                                case TPassivMode.ePpassiv:
                                case TPassivMode.ePfree:
                                    if (this.RS232.iWertEingriff[0] > -1)
                                    {
                                        this.Fahrer.ePassivMode = TPassivMode.ePpassiv;
                                        this.iSetData[3] = this.RS232.iWertEingriff[0];
                                    }
                                    if (this.Fahrer.bIsAktiv == false)
                                    {
                                        this.Fahrer.ePassivMode = TPassivMode.ePwait4Start;
                                    }
                                    break;
                            }
                            break;
                    }
                }
            }

            // Adds one second to ErgoAkt[6] when a second passes without a new device time.
            // KoppelSecWert then differs from ErgoAkt[6], so at most one second is added per
            // device value.
            if (this.Fahrer.bRecoveryMode == false)
            {

                // Sekundenrechner
                int iCurrTick = lMillis;
                int iDiffToKoppel = iCurrTick - this.Fahrer.KoppelSecStarttick;

                if (this.Fahrer.bIsAktiv && (this.Fahrer.KoppelSecWert == this.Fahrer.ErgoAkt[6]) && (iDiffToKoppel >= 1000))
                {
                    this.Fahrer.ErgoAkt[6] += 1;
                    this.bStatChanged = true;
                }
            }

            if (this.Fahrer.bRecoveryMode == false)
            {

                // Setpoint sets: 'B' with 0, -127 and -1 for external control, for passive states
                // other than ePaktiv, and for inactive dtLaufband devices. 'C' sends set indexes 3
                // and 2 for an active dtLaufband. 'D' sends index 1, the pitch index 2 only for
                // dtPitchCrossTrainer, and index 9.
                if ((lMillis - this.Fahrer.LastAbfrage) >= 500)
                {
                    this.Fahrer.LastAbfrage = lMillis;
                    if ((this.Fahrer.eSteuerMode == TSteuerMode.eSTextern) ||
                        ((this.Fahrer.eSteuerMode == TSteuerMode.eSTinternPassiv) && (this.Fahrer.ePassivMode != TPassivMode.ePaktiv)) ||
                        ((DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].DeviceTypeEnum == Common.DeviceType.dtLaufband) &&
                          (!this.Fahrer.bIsAktiv)))
                    {
                        this.RS232.SetzeSollwert('B', 0, 0, false);
                        this.RS232.SetzeSollwert('B', 1, -127, false);
                        this.RS232.SetzeSollwert('B', 2, -1, false);
                    }
                    else if (DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].DeviceTypeEnum == Common.DeviceType.dtLaufband)
                    {
                        this.RS232.SetzeSollwert('C', 0, this.iSetData[3], false);
                        this.RS232.SetzeSollwert('C', 1, this.iSetData[2], false);
                    }
                    else
                    {
                        if (!this.Fahrer.bRecoveryMode)
                        {
                            this.RS232.SetzeSollwert('D', 0, this.iSetData[1], false);
                        }
                        else
                        {
                            this.RS232.SetzeSollwert('D', 0, (int)DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].MinValue, false);
                        }
                        if (DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].DeviceTypeEnum == Common.DeviceType.dtPitchCrossTrainer)
                        {
                            this.RS232.SetzeSollwert('D', 1, this.iSetData[2], false);
                        }
                        this.RS232.SetzeSollwert('D', 2, this.iSetData[9], false);
                    }
                    this.RS232.StarteAbfrage();

                }
                else
                {
                    if (!StopKRCheck)
                    {
                        this.RS232.AFbearbeiten();
                        if (this.RS232.AFisBusy(eRsAF.EAF_ABFR_KR) == false)
                        {
                            String sTmp = "";
                            GARVATRO.DeviceList.DeviceKeyboard devKB =
                                DeviceFactory.DeviceList.getKeyboardByName(DeviceFactory.DeviceList.Devices[this.iParErgoIndex].KeyboardName);
                            // Same keyboard command choice as in ErgoRecoveryHandling.
                            if (devKB.Valid)
                            {
                                if (devKB.UseKR)
                                {
                                    sTmp = "KR";
                                }
                                else if (devKB.UseSI)
                                {
                                    sTmp = "SI4711";
                                }
                                else if (devKB.UseTIKP)
                                {
                                    sTmp = "TIKP";
                                }
                                else if (devKB.UseKRE)
                                {
                                    sTmp = "KRE";
                                }
                            }
                            if (sTmp != "")
                            {
                                this.RS232.AFsetzen(eRsAF.EAF_ABFR_KR, sTmp, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies Fahrer values into fGetData, but only while bStatChanged is set. Recovery mode
        /// publishes indexes 1, 2, 9 and 21 to 24 only. Otherwise the values are rescaled; for
        /// example, ErgoAkt[2] 253 becomes 25.3, and -127 in set index 2 is shown as 0.
        /// </summary>
        public void ErgoDatenWeitergabe()
        {
            if (this.bStatChanged)
            {
                if (this.Fahrer.bRecoveryMode)
                {
                    this.fGetData[1] = this.Fahrer.ErgoAkt[0];
                    this.fGetData[2] = this.Fahrer.ErgoAkt[1];
                    this.fGetData[9] = this.Fahrer.locRecoveryZeit;
                    this.fGetData[21] = this.Fahrer.FitnessNotenArt;
                    this.fGetData[22] = this.Fahrer.FitnessNote / 10.0;
                    this.fGetData[23] = this.Fahrer.RecoveryStartPuls;
                    this.fGetData[24] = this.Fahrer.RecoveryEndPuls;
                }
                else
                {
                    this.fGetData[1] = this.Fahrer.ErgoAkt[0];
                    this.fGetData[2] = this.Fahrer.ErgoAkt[1];
                    this.fGetData[3] = this.Fahrer.ErgoAkt[2] / 10.0;
                    this.fGetData[4] = this.Fahrer.ErgoAkt[14] / 10.0;
                    this.fGetData[6] = this.iSetData[1];
                    this.fGetData[7] = this.Fahrer.ErgoAkt[8];
                    // fGetData[8] scales back by 1000, matching the division of iSetData[6] in
                    // ErgoStartDatenUebernahme.
                    this.fGetData[8] = this.Fahrer.ErgoAkt[5] * 1000;
                    this.fGetData[9] = this.Fahrer.ErgoAkt[6];
                    this.fGetData[11] = this.Fahrer.ErgoAkt[13] / 10.0;
                    this.fGetData[12] = this.Fahrer.ErgoAkt[18];
                    this.fGetData[13] = this.Fahrer.ErgoAkt[20];
                    this.fGetData[14] = this.Fahrer.ErgoAkt[19];
                    this.fGetData[25] = this.Fahrer.ErgoAkt[21];
                    // FRegelWert of 510 or above reports 1, 0 or below reports -1, and anything
                    // between reports 0.
                    if (this.RS232.FRegelWert >= 510)
                    {
                        this.fGetData[20] = 1;
                    }
                    else if (this.RS232.FRegelWert <= 0)
                    {
                        this.fGetData[20] = -1;
                    }
                    else
                    {
                        this.fGetData[20] = 0;
                    }
                    this.fGetData[21] = this.Fahrer.FitnessNotenArt;

                    // Index 5 is scaled by 10 for dtLaufband and dtRuderGeraet and by 100
                    // otherwise. A dtLaufband in ePpassiv shows ErgoAkt[11] instead of
                    // iSetData[2].
                    if (DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].DeviceTypeEnum == Common.DeviceType.dtLaufband)
                    {
                        this.fGetData[5] = this.Fahrer.ErgoAkt[3] * 10.0;
                        if (this.Fahrer.ePassivMode == TPassivMode.ePpassiv)
                        {
                            this.fGetData[10] = (this.Fahrer.ErgoAkt[11] == -127 ? 0 : this.Fahrer.ErgoAkt[11]) / 10.0;
                        }
                        else
                        {
                            this.fGetData[10] = (this.iSetData[2] == -127 ? 0 : this.iSetData[2]) / 10.0;
                        }
                    }
                    else if (DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].DeviceTypeEnum == Common.DeviceType.dtRuderGeraet)
                    {
                        this.fGetData[5] = this.Fahrer.ErgoAkt[3] * 10.0;
                    }
                    else
                    {
                        this.fGetData[5] = this.Fahrer.ErgoAkt[3] * 100.0;
                        this.fGetData[10] = (this.iSetData[2] == -127 ? 0 : this.iSetData[2]) / 10.0;
                    }
                }
            }
        }

        /// <summary>
        /// Turns start values in iSetData into ErgoOfs so device values continue from them, using
        /// integer division. For example, iSetData[5] 1234 gives an offset of 123 on a dtLaufband
        /// and 12 otherwise. Set indexes 1 to 3 are then reset to the class MinValue, -127 and 0.
        /// </summary>
        public void ErgoStartDatenUebernahme()
        {
            if (DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].DeviceTypeEnum == Common.DeviceType.dtLaufband)
            {
                this.Fahrer.ErgoOfs[3] = (int)Globals.Round(this.iSetData[5] / 10, 0);
            }
            else
            {
                this.Fahrer.ErgoOfs[3] = (int)Globals.Round(this.iSetData[5] / 100, 0);
            }

            this.Fahrer.ErgoOfs[5] = (int)Globals.Round(this.iSetData[6] / 1000, 0);
            this.Fahrer.ErgoOfs[6] = (int)Globals.Round(this.iSetData[7], 0);
            this.Fahrer.ErgoOfs[18] = (int)Globals.Round(this.iSetData[8], 0);

            this.iSetData[1] = (int)DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].MinValue;
            this.iSetData[2] = -127;
            this.iSetData[3] = 0;
        }

        /// <summary>
        /// Periodic driver; it does nothing in standby or without a port. Port processing runs
        /// first, then the status update, so iGeraetStatus is current. A status other than 1 marks
        /// the session inactive before the handlers run, and results are published only after them.
        /// </summary>
        public void TimerAction()
        {
            if (!standby)
            {
                if (this.RS232 != null)
                {
                    this.RS232.AFbearbeiten();

                    this.AktualisiereGeraeteStatus();

                    if (this.bTraining)
                    {
                        if (this.iGeraetStatus != 1)
                        {
                            this.Fahrer.bIsAktiv = false;
                        }

                        if (this.RS232.bIsOpen())
                        {
                            if (this.Fahrer.bRecoveryMode)
                            {
                                this.ErgoRecoveryHandling();
                            }
                            else
                            {
                                this.ErgoHandling();
                            }
                        }

                        this.ErgoDatenWeitergabe();

                        this.bStatRunning = this.Fahrer.bIsAktiv;
                        this.bStatRecovery = this.Fahrer.bRecoveryMode;
                        this.bStatPassiv = (this.Fahrer.ePassivMode == TPassivMode.ePpassiv);
                    }
                    else
                    {
                        // Outside training, the keyboard query is sent only for a recognized
                        // device on an open port.
                        if ((!StopKRCheck) && (this.RS232.bIsOpen()) && (this.eGID == this.eAktGeraeteID))
                        {
                            this.RS232.AFbearbeiten();
                            if (this.RS232.AFisBusy(eRsAF.EAF_ABFR_KR) == false)
                            {
                                String sTmp = "";
                                GARVATRO.DeviceList.DeviceKeyboard devKB =
                                    DeviceFactory.DeviceList.getKeyboardByName(DeviceFactory.DeviceList.Devices[this.iParErgoIndex].KeyboardName);
                                if (devKB.Valid)
                                {
                                    if (devKB.UseKR)
                                    {
                                        sTmp = "KR";
                                    }
                                    else if (devKB.UseSI)
                                    {
                                        sTmp = "SI4711";
                                    }
                                    else if (devKB.UseTIKP)
                                    {
                                        sTmp = "TIKP";
                                    }
                                    else if (devKB.UseKRE)
                                    {
                                        sTmp = "KRE";
                                    }
                                }
                                if (sTmp != "")
                                {
                                    this.RS232.AFsetzen(eRsAF.EAF_ABFR_KR, sTmp, 0);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads binary course data. It returns -4 when maxDataLen is below 384, -21 without the
        /// feature or a recognized configured device, -1 for any negative port result, and
        /// otherwise the port's result. Buffer stays null unless the port fills it.
        /// </summary>
        public int readKursDaten(out Int16[] Buffer, Int32 maxDataLen)
        {
            Int32 iRetVal;

            Buffer = null;
            iRetVal = 0;
            if (maxDataLen < 384)
            {
                iRetVal = -4;
            }
            else if (this.TestKursfeature(DeviceFactory.DeviceList.Devices[this.iParErgoIndex].Features.DeviceCoursesBinaryFormat) == false)
            {
                iRetVal = -21;
            }
            else
            {
                iRetVal = this.RS232.LeseGeraeteKurse(out Buffer, ConnectionList.getInstance().CallbackPointer);

                if (iRetVal < 0)
                {
                    iRetVal = -1;
                }
            }

            return iRetVal;
        }

        /// <summary>
        /// Writes binary courses. It returns -21 without the feature or a matching device, and -1
        /// when the port reports failure.
        /// </summary>
        public int writeKursDaten(Int16[] Buffer, Int32 DataLen)
        {
            Int32 iRetVal;

            iRetVal = 0;
            if (DataLen > 384)
            {
                Globals.SetError(-4, "");
            }
            else if (this.TestKursfeature(DeviceFactory.DeviceList.Devices[this.iParErgoIndex].Features.DeviceCoursesBinaryFormat) == false)
            {
                iRetVal = -21;
            }
            else if (this.RS232.SchreibeGeraeteKurse(Buffer, ConnectionList.getInstance().CallbackPointer, DataLen) == false)
            {
                iRetVal = -1;
            }

            return iRetVal;
        }
        /// <summary>
        /// XML course read with StopKRCheck held, so no keyboard query is sent during the transfer.
        /// Negative port results become -1.
        /// </summary>
        public Int32 readXMLKursDaten(System.String psDatei, out byte[] Buffer, Int32 maxDataLen)
        {
            Int32 iRetVal;

            Buffer = null;

            this.StopKRCheck = true;

            iRetVal = 0;
            if (this.TestKursfeature(DeviceFactory.DeviceList.Devices[this.iParErgoIndex].Features.DeviceCoursesXMLFormat) == false)
            {
                iRetVal = -21;
            }
            else
            {
                iRetVal = this.RS232.LeseXMLGeraeteKurs(psDatei, out Buffer, maxDataLen, ConnectionList.getInstance().CallbackPointer);
                if (iRetVal < 0)
                {
                    iRetVal = -1;
                }
            }

            this.StopKRCheck = false;

            return iRetVal;
        }

        /// <summary>
        /// XML course write with the same pause; returns 0 on success and -1 on port failure.
        /// </summary>
        public Int32 writeXMLKursDaten(System.String psDatei, byte[] Buffer, Int32 DataLen)
        {
            Int32 iRetVal;

            this.StopKRCheck = true;

            iRetVal = 0;
            if (this.TestKursfeature(DeviceFactory.DeviceList.Devices[this.iParErgoIndex].Features.DeviceCoursesXMLFormat) == false)
            {
                // A missing feature returns -21 and no write is sent.
                iRetVal = -21;
            }
            else if (this.RS232.SchreibeXMLGeraeteKurs(psDatei, Buffer, DataLen, ConnectionList.getInstance().CallbackPointer) == false)
            {
                iRetVal = -1;
            }

            this.StopKRCheck = false;

            return iRetVal;
        }

        /// <summary>
        /// Runs a device function with keyboard queries paused. TGF_RESET acts only for NeedsReset
        /// devices and gives -1 unless acknowledged. TGF_TESTLB applies to dtLaufband only and
        /// otherwise returns 0. TGF_RECOVERY ignores its result. Anything else gives -21. Each
        /// command's state is reset after waiting.
        /// </summary>
        public Int32 GeraeteFunktion(Int32 iFunktion, Int32 iParam)
        {
            int iRetVal;

            this.StopKRCheck = true;
            iRetVal = 0;
            switch ((GeraeteFunktionsInfoType)iFunktion)
            {
                case GeraeteFunktionsInfoType.TGF_RESET:

                    if (DeviceFactory.DeviceList.Devices[this.iParErgoIndex].Features.NeedsReset)
                    {
                        if (RS232.AFstartandwait(eRsAF.EAF_INIT1, "RS", 1) != eRsACK.ER_ACK)
                        {
                            iRetVal = -1;
                        }
                        this.RS232.AFruecksetzen(eRsAF.EAF_INIT1);
                    }
                    break;

                case GeraeteFunktionsInfoType.TGF_TESTLB:
                    if (DeviceFactory.DeviceList.DeviceClasses[this.iParGKlassIndex].DeviceTypeEnum == Common.DeviceType.dtLaufband)
                    {
                        iRetVal = TesteLBstillstand(iParam);
                    }
                    break;

                case GeraeteFunktionsInfoType.TGF_RECOVERY:
                    this.RS232.AFstartandwait(eRsAF.EAF_RECOVERY, "RC", 1);
                    this.RS232.AFruecksetzen(eRsAF.EAF_RECOVERY);
                    break;

                default:
                    iRetVal = -21;
                    break;
            }

            this.StopKRCheck = false;

            return iRetVal;
        }

        /// <summary>
        /// Polled check of FDaten[14] and FDaten[6], restarted when iParam is above 0. It returns 1
        /// when FDaten[14] is 0 and, for MA or MAP devices, FDaten[6] is 0 or unchanged for 2000
        /// ticks. It returns 2 when FDaten[14] is not 0 or FDaten[6] changed, and -1 without new
        /// data. It returns 0 while the query is pending or the first sample is recorded. Each
        /// completed check re-sends ST for the next call.
        /// </summary>
        protected int TesteLBstillstand(int iParam)
        {
            int iRetVal;

            String sID;

            iRetVal = 0;
            if (iParam > 0)
            {
                this.iLBFirstTick = 0;
                this.RS232.AFsetzen(eRsAF.EAF_ABFRAGE, "ST", 2); // hidden
            }
            if (this.RS232.AFisBusy(eRsAF.EAF_ABFRAGE) == false)
            {
                if (this.RS232.NeueDaten() == true)
                {
                    if (this.RS232.FDaten[14] == 0)
                    {
                        sID = DeviceFactory.DeviceList.Devices[this.iParErgoIndex].RSID;
                        if ((sID != "MA") && (sID != "MAP"))
                        {
                            iRetVal = 1;
                        }
                        else if ((this.iLBFirstTick == 0) || (this.RS232.FDaten[6] != this.iLBFirstLBTime))
                        {
                            if (this.iLBFirstTick != 0)
                            {
                                iRetVal = 2;
                            }
                            this.iLBFirstTick = Globals.GetTickCount();
                            this.iLBFirstLBTime = this.RS232.FDaten[6];
                        }
                        else if ((this.RS232.FDaten[6] == 0) || (Globals.GetTickCount() > this.iLBFirstTick + 2000))
                        {
                            iRetVal = 1;
                        }
                    }
                    else
                    {
                        iRetVal = 2;
                    }
                }
                else
                {
                    iRetVal = -1;
                }
                this.RS232.AFsetzen(eRsAF.EAF_ABFRAGE, "ST", 2); // hidden
            }

            return iRetVal;
        }

        public PivotObject GetRS232()
        {
            return this.RS232;
        }

        public int GetGeraetePort()
        {
            return this.iGport;
        }

        public eTypErgo GetGeraeteID()
        {
            return this.eGID;
        }

        public int GetTasterPort()
        {
            return this.iTport;
        }

        public int GetTasterInfos()
        {
            return this.DoGetTasterInfos();
        }

        public int GetDongleTastenOK()
        {
            return this.iDongleTastenOK;
        }

        public Boolean GetDongleTastenChkOK()
        {
            return this.DoGetDongleTastenChkOK();
        }

        /// <summary>
        /// Returns 0 when no key-panel port is bound.
        /// </summary>
        protected int DoGetTasterInfos()
        {
            int iRetval;

            if (this.TP232 != null)
            {
                iRetval = TP232.GetTasterInfos();
                return iRetval;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Read-and-clear: true only when key bits 1, 2, 4 and 8 have all passed with control. Both
        /// masks are reset, so GetDongleTastenOK returns 0 afterward.
        /// </summary>
        protected Boolean DoGetDongleTastenChkOK()
        {
            Boolean ret;

            ret = ((this.iDongleTastenChkOK & 0xf) == 0xf);
            this.iDongleTastenChkOK = 0;
            this.iDongleTastenOK = 0;

            return ret;
        }

        /// <summary>
        /// Index into Devices as resolved by SetGeraeteID.
        /// </summary>
        public int GetiParErgoIndex()
        {
            return this.iParErgoIndex;
        }
    }
}
