/*
 * Drives one training device over a serial port, classic Bluetooth, Bluetooth Smart or ANT, using
 * a line-based text protocol: each command goes out followed by CR LF, and a reply is complete
 * once a line feed arrives. AFsetzen arms commands in sixteen slots of ArrAF. AFbearbeiten, which
 * callers poll, runs them one at a time: when no slot is on the line and the queue is unlocked, it
 * sends the lowest armed slot, collects the reply through DoCheckAntwort, re-arms on timeout or
 * error, and then advances the recognition steps of HandleGeraeteErkennung and the setup of
 * HandleTrainingsInit. StarteAbfrage queues the periodic data and set-point commands. NeueDaten
 * parses their replies into FWerte and copies accepted sets to FDaten. The bulk transfers first
 * drain and lock the queue with AFsperren(true), talk to the device directly and unlock at the
 * end, while the modem status lines of the serial port are read as the keys of a wired or wireless
 * panel.
 */
namespace GARVATRO.Device
{
    using GARVATRO.DeviceList;
    using System;
    using GARVATRO.Device.ANT;
    using GARVATRO.ZalvevexIF;

    /// <summary>
    /// Holds the whole per-device state: the port description rPort, the transport objects, the
    /// command slots, the parsed values and the recognition results. iHighBaudIdx is static, so the
    /// baud stepping it drives is shared by every instance in the process. Dispose closes the port
    /// with force, which releases wireless transports as well.
    /// </summary>
    internal class PivotObject : IDisposable
    {
        // Fields
        private int[] iSollwert;
        /// <summary>
        /// Set points as they stood at the previous accepted dtLaufband reply. NeueDaten compares
        /// them with the previous measured values to tell a change made on the device from one
        /// still being carried out.
        /// </summary>
        private int[] iSollwertLast;
        /// <summary>
        /// Per set point, blocks the manual-change check and the iSollwertLast update in NeueDaten.
        /// StarteAbfrage sets index 1 when speed and incline changed together, because only the
        /// speed command is sent in that round.
        /// </summary>
        private bool[] bSWsperre;
        /// <summary>
        /// Port description. It is a struct, so methods change it through ref or directly on this
        /// field; a local copy would not carry changes back.
        /// </summary>
        private TportParam rPort;
        /// <summary>
        /// Sixteen command slots indexed by eRsAF. AFsetzen arms a slot, AFbearbeiten sends it and
        /// stores the answer, and AFgetResult and AFgetAntwort read it back. When several slots are
        /// armed, the lowest index goes first.
        /// </summary>
        private tPivotAF[] ArrAF;
        /// <summary>
        /// Transport objects for the wireless kinds. The one matching the flags in rPort is created
        /// in OpenPortIntern if absent and released in ClosePortIntern.
        /// </summary>
        private ZalvevexDevice2 zalvevexDevice;
        private BTSmartDevice smartDevice;
        private ANTDevice antDevice;
        /// <summary>
        /// Index into Consts.iBaudArr of the faster rate to try next. Index 0 stands for the base
        /// rate, and the stepping in HandleTrainingsInit wraps from 0 or below to 3.
        /// </summary>
        private static int iHighBaudIdx = 0;
        /// <summary>
        /// Working set of 22 values filled by NeueDaten; it reaches FDaten only when a reply is
        /// accepted.
        /// </summary>
        private int[] FWerte;
        /// <summary>
        /// Raw values of the last main reply of a dtRuderGeraet, kept so the later ES3 reply can
        /// take power and speed from it.
        /// </summary>
        private int[] FRohwerteHelp;
        /// <summary>
        /// Tick until which WaitSleep holds the exchange; 0 means no pause.
        /// </summary>
        private uint iSleepEndTick;
        /// <summary>
        /// Tick of the last send or of the last received bytes. Timeouts and iIdleTime are measured
        /// from it.
        /// </summary>
        private uint dwEndTick;
        private string sGesendet;
        /// <summary>
        /// Text of the exchange in progress. The serial path appends each read to it, and the
        /// wireless paths replace it with each read.
        /// </summary>
        private string sEmpfang;
        /// <summary>
        /// Milliseconds since dwEndTick at the last poll, compared with the timeout of
        /// DoCheckAntwort.
        /// </summary>
        private int iWaitTime;
        /// <summary>
        /// True from the moment a command is sent until a line feed arrives or the timeout passes.
        /// </summary>
        private bool bBusy;
        /// <summary>
        /// Outcome of the current or last exchange. SendCommand sets it to ER_BUSY and
        /// DoCheckAntwort to ER_DATEN, ER_ACK, ER_ERROR or ER_TO, while the bulk transfers also
        /// store their own error codes in it.
        /// </summary>
        private eRsACK eAck;
        /// <summary>
        /// Guards AFbearbeiten against nested runs. These happen because the recognition and setup
        /// steps it calls use AFisBusy, which calls AFbearbeiten again.
        /// </summary>
        private bool bAFreentrance;
        /// <summary>
        /// Slot whose command is on the line, or EAF_NONE.
        /// </summary>
        private eRsAF iAFaktiv;
        /// <summary>
        /// Consecutive timeouts of queued commands other than EAF_TEST. At 4 or more, StarteAbfrage
        /// stops polling and starts recognition.
        /// </summary>
        private int iAFCntTimeout;
        /// <summary>
        /// When set, AFbearbeiten still completes the exchange in flight but starts no new slot.
        /// </summary>
        private bool bAF_Sperre;
        /// <summary>
        /// Set while the setup commands queued by HandleTrainingsInit are still outstanding.
        /// </summary>
        private bool bNeedInitAktiv;
        /// <summary>
        /// When set, GeraeteErkennungStarten does nothing.
        /// </summary>
        private bool bGE_Sperre;
        /// <summary>
        /// Results gathered during recognition. They reach the public sGeraete fields only when the
        /// step machine reaches 0x63.
        /// </summary>
        private string sLocGeraeteID;
        private string sLocGeraeteVE;
        private string sLocGeraeteKI;
        private string sLocGeraeteCA;
        private string sLocGeraeteSN;
        private int LastPulsWert;
        /// <summary>
        /// Count of accepted replies with an unchanged pulse value, capped at 10. InitDaten sets it
        /// to 999, so the first change after a reset is shown as 0.
        /// </summary>
        private int AnzLastPuls;
        /// <summary>
        /// Time value remembered at standstill on MA or MAP treadmills, or -1 when a new reference
        /// is to be taken.
        /// </summary>
        private int iLastMAPzeit;
        /// <summary>
        /// Consecutive replies whose power differs from the set point. After more than 3, a new
        /// setup is requested.
        /// </summary>
        private int FPowerFehler;
        /// <summary>
        /// DateTime ticks of the last rowing stroke, or 0 before the first one.
        /// </summary>
        private long lastStroke;
        /// <summary>
        /// Key bits parsed from the EAF_ABFR_KR reply of a KR or SI keyboard.
        /// </summary>
        private int KRBitState;
        /// <summary>
        /// Bytes parsed from the hexadecimal EAF_ABFR_KR reply of a TIKP keyboard. They are also
        /// passed on to the classic Bluetooth device.
        /// </summary>
        private byte TIKPWheel;
        private byte TIKPKeys;
        private byte TIKPPanels;
        /// <summary>
        /// Latched by KRE replies and cleared when read through getKREIsNew.
        /// </summary>
        private bool KREisNew;
        /// <summary>
        /// Six bytes from the first twelve hex digits of the last KRE reply.
        /// </summary>
        private byte[] KREBytes;
        /// <summary>
        /// When false, commands starting with TI or KR, and serial replies to them, are left out of
        /// the communication log.
        /// </summary>
        private bool emitKRTI;
        /// <summary>
        /// Last non-empty command written. DoCheckAntwort checks its first two characters to decide
        /// whether to log the reply.
        /// </summary>
        private string lastCmd;

        /// <summary>
        /// Published copy of FWerte, refreshed only from accepted replies. For dtLaufband with a
        /// speed target, speed and incline show the targets instead.
        /// </summary>
        public int[] FDaten;
        /// <summary>
        /// Eight integers from the last ES4 reply. Indexes 4 and 5 feed the incline values that
        /// NeueDaten derives for non-treadmill devices.
        /// </summary>
        public int[] FDatenES4;
        /// <summary>
        /// Port number as given to OpenPort, sign included; ClosePort resets it to 0.
        /// </summary>
        protected int iComPortInfo;

        // Fields (continued)
        public bool bAdapterTest;
        /// <summary>
        /// Index into DeviceFactory.DeviceList.Devices. Many methods look up device and class
        /// settings through it, so it has to be valid before they run.
        /// </summary>
        public int iErgoIndex;
        /// <summary>
        /// When set, HandleTrainingsInit skips the RS and CM setup commands.
        /// </summary>
        public bool bParSteuerExtern;
        /// <summary>
        /// Manual changes seen by NeueDaten for speed (index 0) and incline (index 1), or -1 when
        /// none was seen. Both entries reset with each new main reply.
        /// </summary>
        public int[] iWertEingriff;
        /// <summary>
        /// Sent as the number after SP during setup when the device needs a user.
        /// </summary>
        public int iGeraeteSpeicherIndex;
        /// <summary>
        /// Set to -1 by InitDaten when the device feature RecoveryPulseCorrect is off, otherwise to
        /// 0. NeueDaten sets it to 1 while the last reply held a ';' separator and back to 0 on the
        /// next accepted one.
        /// </summary>
        public int FRecovery;
        /// <summary>
        /// Taken from ES1 or SI4711 replies, or set by the rpm rules in StarteAbfrage; 111 is the
        /// reset value used by setup and InitDaten.
        /// </summary>
        public int FRegelWert;
        /// <summary>
        /// Taken from the first ES1 field.
        /// </summary>
        public int Ftrainingmode;
        /// <summary>
        /// Taken from the third ES1 field.
        /// </summary>
        public int FWarmCoolDown;
        /// <summary>
        /// Timeouts since the last complete reply line; reset when a line arrives.
        /// </summary>
        public int iCntTimeout;
        /// <summary>
        /// Milliseconds since the last send or received bytes, refreshed by each DoCheckAntwort
        /// call.
        /// </summary>
        public uint iIdleTime;
        /// <summary>
        /// Current step of HandleGeraeteErkennung: 0 when idle, -1 when finished or failed,
        /// positive while running.
        /// </summary>
        public int iErkennungStep;
        /// <summary>
        /// Recognition results as published at step 0x63; step 0x61 clears them.
        /// </summary>
        public string sGeraeteID;
        public string sGeraeteVE;
        public string sGeraeteKI;
        public string sGeraeteCA;
        public string sGeraeteSN;
        /// <summary>
        /// Short device key derived at step 0x63 from the ID or from the part of KI before a tab.
        /// It is compared with MA and MAP there.
        /// </summary>
        public string sGeraeteIDtest;
        public string sGeraeteKItest;
        public string sGeraeteIDtest2;
        public int iGeraeteVE;
        public int iGeraeteCA;
        public string sFallbackKI;
        public bool bFallbackKI;
        /// <summary>
        /// Last non-empty recognition results. A change to them triggers ConnectionList.SaveKonfig,
        /// and InfoString and InfoID return them when asked for stored info.
        /// </summary>
        public string savedID;
        public string savedKI;
        public string savedVE;
        public string savedCA;
        public string savedSN;
        public eRSUsing Using;
        /// <summary>
        /// Request for HandleTrainingsInit to queue the setup commands. StarteAbfrage raises it
        /// when the rate is too low, and NeueDaten raises it after repeated power mismatches.
        /// </summary>
        public bool bNeedInit;

        // Constructor
        public PivotObject()
        {
            // Sized for the 16 slots, 22 values and 10 raw fields that the loops of AFbearbeiten
            // and NeueDaten index.
            this.ArrAF = new tPivotAF[0x10];
            this.FWerte = new int[0x16];
            this.FRohwerteHelp = new int[10];
            this.emitKRTI = false;
            this.zalvevexDevice = null;
            this.smartDevice = null;
            this.iSollwert = new int[3];
            this.iSollwertLast = new int[3];
            this.bSWsperre = new bool[3];
            this.KREBytes = new byte[6];
            this.FDaten = new int[0x16];
            this.FDatenES4 = new int[8];
            // Both arrays start with the same values, so NeueDaten sees no pending change before
            // the first set point arrives.
            this.iSollwert[0] = 0;
            this.iSollwert[1] = -127;
            this.iSollwert[2] = -1;
            this.iSollwertLast[0] = 0;
            this.iSollwertLast[1] = -127;
            this.iSollwertLast[2] = -1;
            this.iSleepEndTick = 0;
            this.dwEndTick = 0;
            this.iWaitTime = 0;
            this.KRBitState = 0;
            this.TIKPKeys = 0;
            this.TIKPPanels = 0;
            this.TIKPWheel = 0;
            this.KREisNew = false;
            this.bBusy = false;
            this.eAck = eRsACK.ER_WAIT;
            this.bAFreentrance = false;
            this.iAFaktiv = eRsAF.EAF_NONE;
            this.iAFCntTimeout = 0;
            this.bAF_Sperre = false;
            this.bNeedInitAktiv = false;
            this.bGE_Sperre = false;
            this.LastPulsWert = 0;
            this.AnzLastPuls = 0;
            this.iLastMAPzeit = 0;
            this.FPowerFehler = 0;
            this.lastStroke = 0L;
            this.iComPortInfo = 0;
            this.bAdapterTest = false;
            this.iErgoIndex = 0;
            this.bParSteuerExtern = false;
            this.iGeraeteSpeicherIndex = 0;
            this.FRecovery = 0;
            this.FRegelWert = 0;
            this.Ftrainingmode = 0;
            this.FWarmCoolDown = 0;
            this.iCntTimeout = 0;
            this.iIdleTime = 0;
            this.iErkennungStep = 0;
            this.iGeraeteVE = 0;
            this.iGeraeteCA = 0;
            this.bFallbackKI = false;
            this.Using = eRSUsing.RS_FREE;
            this.bNeedInit = false;
            this.iWertEingriff = new int[2];
            // -1 means no manual change has been seen.
            this.iWertEingriff[0] = -1;
            this.iWertEingriff[1] = -1;
        }

        // Methods
        private void ClosePortIntern(ref TportParam rPort)
        {
            // Each transport kind marks itself closed, releases its object and clears port and
            // rate. The serial branch only closes and logs if the port was open, but clears port
            // and rate either way.
            if (rPort.isANT)
            {
                rPort.bIsOpen = false;
                if (this.antDevice != null)
                {
                    this.antDevice.Dispose();
                    this.antDevice = null;
                }
                rPort.FiAktPort = 0;
                rPort.FiAktBaud = 0;
            }
            else if (rPort.isBluetoothDevice)
            {
                rPort.bIsOpen = false;
                if (this.zalvevexDevice != null)
                {
                    // The object is nulled after close and Dispose, so the next open creates a new
                    // one.
                    this.zalvevexDevice.close();
                    if (this.zalvevexDevice != null)
                    {
                        this.zalvevexDevice.Dispose();
                    }
                    this.zalvevexDevice = null;
                }
                rPort.FiAktPort = 0;
                rPort.FiAktBaud = 0;
            }
            else if (rPort.isBluetoothSmartDevice)
            {
                rPort.bIsOpen = false;
                if (this.smartDevice != null)
                {
                    this.smartDevice.close();
                    if (this.smartDevice != null)
                    {
                        this.smartDevice.Dispose();
                    }
                    this.smartDevice = null;
                }
                rPort.FiAktBaud = 0;
                rPort.FiAktPort = 0;
            }
            else
            {
                if (rPort.bIsOpen)
                {
                    rPort.bIsOpen = false;
                    this.RTSDTRintern(ref rPort, false, false);
                    if (rPort.serialPort != null)
                    {
                        rPort.serialPort.Dispose();
                    }
                    rPort.serialPort = null;
                    DeviceFactory.Instance.emitCommunicationLog("COM" + rPort.FiAktPort.ToString(), 0L, true, "port closed");
                }
                rPort.FiAktPort = 0;
                rPort.FiAktBaud = 0;
            }
        }

        /// <summary>
        /// Wireless kinds only create their object if none exists and mark rPort open at once, so
        /// true does not mean a link exists; readiness is checked later through InitDone in
        /// HandleGeraeteErkennung. The serial path closes first, so calling it again reopens the
        /// port at a new rate, which is how SetBaud and the error path of SendCommand work.
        /// </summary>
        private bool OpenPortIntern(ref TportParam rPort, int ComPort, int Baudrate)
        {
            if (rPort.isBluetoothDevice)
            {
                if (this.zalvevexDevice == null)
                {
                    this.zalvevexDevice = new ZalvevexDevice2(rPort.bluetoothAddress, false);
                }
                rPort.bIsOpen = true;
                rPort.FiAktPort = ComPort;
                rPort.FiAktBaud = Baudrate;
                return rPort.bIsOpen;
            }
            if (rPort.isBluetoothSmartDevice)
            {
                // Bluetooth Smart is refused while DeviceFactory.ActivateBTSmartDevices is off,
                // and rPort stays closed.
                if (!DeviceFactory.ActivateBTSmartDevices)
                {
                    return false;
                }
                if (this.smartDevice == null)
                {
                    this.smartDevice = new BTSmartDevice(rPort.bluetoothAddress);
                }
                rPort.bIsOpen = true;
                rPort.FiAktPort = ComPort;
                rPort.FiAktBaud = Baudrate;
                return rPort.bIsOpen;
            }
            if (rPort.isANT)
            {
                if (this.antDevice == null)
                {
                    // The ANT device is created as a stationary bike with the stored device
                    // number; GeraeteErkennungStarten passes 0 through OpenPortANT.
                    this.antDevice = new ANTDevice(ANT.FEC.EquipmentType.StationaryBike, rPort.ANTDeviceNumber);
                }
                rPort.bIsOpen = true;
                rPort.FiAktPort = ComPort;
                rPort.FiAktBaud = Baudrate;
                return rPort.bIsOpen;
            }
            bool success = true;
            string portName = "garnix";
            try
            {
                this.ClosePortIntern(ref rPort);
                // A rate under 9600, including the 0 passed by OpenPort, is replaced by the start
                // rate: 57600 when the rate is fixed, else 9600. The measured values are reset as
                // well. Example: OpenPort(3) opens COM3 at 9600.
                if (Baudrate < 0x2580)
                {
                    if (rPort.BaudrateIsFix)
                    {
                        Baudrate = 0xe100;
                    }
                    else
                    {
                        Baudrate = 0x2580;
                    }
                    this.InitDaten();
                }
                // The \\.\ prefix is the Windows device path form, which also reaches ports
                // numbered above 9.
                portName = @"\\.\COM" + ComPort.ToString();
                if (ComPort < 1)
                {
                    rPort.serialPort = null;
                }
                else
                {
                    DeviceFactory.Instance.emitCommunicationLog("COM" + ComPort.ToString(), 0L, true, "Try to open port...");
                    rPort.serialPort = DeviceFactory.ConnectionInterfaces.CreateSerialPort(portName, Baudrate, Parity.pNone, 8, StopBits.sbOne);
                    rPort.serialPort.setReadTimeout(uint.MaxValue);
                    uint lastError;
                    rPort.serialPort.open(out lastError);
                }
                if (!rPort.serialPort.isOpen())
                {
                    DeviceFactory.Instance.emitCommunicationLog("COM" + ComPort.ToString(), 0L, true, "Failed to open");
                    success = false;
                }
                else
                {
                    DeviceFactory.Instance.emitCommunicationLog("COM" + ComPort.ToString(), 0L, true, "port opened");
                    rPort.bIsOpen = true;
                    rPort.FiAktPort = ComPort;
                    rPort.FiAktBaud = Baudrate;
                    // The lines are raised after bIsOpen is set, since RTSDTRintern only drives
                    // them on an open port, and RohKabelSignalverarbeitung checks the recorded DTR
                    // state.
                    this.RTSDTR(true, true);
                }
            }
            catch (Exception)
            {
                // Any exception while creating or opening the port ends in false.
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Sets RTS, then DTR, on an open serial port. The requested state is recorded in rPort
        /// even when the port is closed.
        /// </summary>
        private void RTSDTRintern(ref TportParam rPort, bool bRTS, bool bDTR)
        {
            if (rPort.bIsOpen)
            {
                ExtendedFunctions function;
                if (bRTS)
                {
                    function = ExtendedFunctions.SETRTS;
                }
                else
                {
                    function = ExtendedFunctions.CLRRTS;
                }
                rPort.serialPort.EscapeCommFunction(function);
                if (bDTR)
                {
                    function = ExtendedFunctions.SETDTR;
                }
                else
                {
                    function = ExtendedFunctions.CLRDTR;
                }
                rPort.serialPort.EscapeCommFunction(function);
            }
            rPort.bAktRTS = bRTS;
            rPort.bAktDTR = bDTR;
        }

        /// <summary>
        /// Reads the modem status bits of a wired panel and settles bit 0x40 before
        /// RohKabelSignals2Tasten maps the bits to keys. The literal 80 is 0x50, which is bits 0x10
        /// and 0x40.
        /// </summary>
        private int RohKabelSignalverarbeitung()
        {
            int signals = this.RohSignals(1);
            // If 0x10 or 0x40 is set, a second reading is ORed in so a short pulse is not lost.
            if ((signals & 80L) > 0L)
            {
                signals |= this.RohSignals(2);
            }
            // bRIspezial enables extra checks of bit 0x40 against the line states.
            if (this.rPort.bRIspezial)
            {
                if ((signals & 0x40L) > 0L)
                {
                    // In adapter test, a third reading that still has 0x40 set turns bRIspezial
                    // and bRIaktiv off.
                    if (this.bAdapterTest)
                    {
                        if ((this.RohSignals(3) & 0x40L) > 0L)
                        {
                            this.rPort.bRIspezial = false;
                            this.rPort.bRIaktiv = false;
                        }
                    }
                    else
                    {
                        // Otherwise both lines drop, two readings are taken 10 ms apart, the lines
                        // rise again, and after 2 ms a fourth reading decides: without 0x40 in it,
                        // the bit is removed from the result.
                        this.RTSDTR(false, false);
                        for (int i = 1; i <= 2; i++)
                        {
                            this.RohSignals(10 + i);
                            DeviceFactory.Platform.Sleep(10);
                        }
                        this.RTSDTR(true, true);
                        DeviceFactory.Platform.Sleep(2);
                        if ((this.RohSignals(4) & 0x40L) == 0L)
                        {
                            signals &= ~0x40;
                        }
                    }
                }
                // bRIaktiv latches on when 0x10 and 0x40 show together and drops once 0x10 is
                // gone. While it is latched, 0x40 is forced on, so 0x10 alone maps to key 4
                // instead of key 2.
                if ((signals & 80L) == 80L)
                {
                    this.rPort.bRIaktiv = true;
                }
                if ((signals & 0x10L) == 0L)
                {
                    this.rPort.bRIaktiv = false;
                }
                if (this.rPort.bRIaktiv)
                {
                    signals |= 0x40;
                }
            }
            // With DTR high, bnoRIaktiv is cleared by a reading of 0 or of exactly 0x40, and set
            // by a non-zero reading without 0x40; while it is set, 0x40 is stripped. Example: 0x10
            // sets it, so a following 0x50 is returned as 0x10.
            if ((signals == 0) && this.rPort.bAktDTR)
            {
                this.rPort.bnoRIaktiv = false;
            }
            if ((signals == 0x40L) && this.rPort.bAktDTR)
            {
                this.rPort.bnoRIaktiv = false;
            }
            if (((signals > 0) && this.rPort.bAktDTR) && ((signals & 0x40L) == 0L))
            {
                this.rPort.bnoRIaktiv = true;
            }
            if (this.rPort.bnoRIaktiv)
            {
                signals &= ~0x40;
            }
            return signals;
        }

        /// <summary>
        /// Maps raw bits to key bits: 0x80 gives 1, 0x10 without 0x40 gives 2, 0x10 with 0x40 gives
        /// 4, 0x20 gives 8, and 0x40 alone gives nothing. Example: 0x90 gives 3 and 0x50 gives 4.
        /// </summary>
        private int RohKabelSignals2Tasten(int iRohSignals)
        {
            int keys = 0;
            int signals = iRohSignals;
            if ((iRohSignals & 0x80) > 0)
            {
                keys |= 1;
            }
            if ((signals & 0x50) == 0x10)
            {
                keys |= 2;
            }
            if ((signals & 0x50) == 80)
            {
                keys |= 4;
            }
            if ((signals & 0x20) > 0)
            {
                keys |= 8;
            }
            return keys;
        }

        /// <summary>
        /// Wireless panel reading: a second reading is ORed in when 0x40 or 0x80 is set (mask
        /// 0xC0), with no further filtering.
        /// </summary>
        private int RohFunkSignalverarbeitung()
        {
            int signals = this.RohSignals(1);
            if ((signals & 0xc0L) > 0L)
            {
                signals |= this.RohSignals(2);
            }
            return signals;
        }

        /// <summary>
        /// 0x80 without 0x40 gives 1, 0x10 gives 2, 0x80 with 0x40 gives 4, 0x20 gives 8. Example:
        /// 0xD0 gives 6.
        /// </summary>
        private int RohFunkSignals2Tasten(int iRohSignals)
        {
            int keys = 0;
            int signals = iRohSignals;
            if ((iRohSignals & 0xc0) == 0x80)
            {
                keys |= 1;
            }
            if ((signals & 0x10) > 0)
            {
                keys |= 2;
            }
            if ((signals & 0xc0) == 0xc0)
            {
                keys |= 4;
            }
            if ((signals & 0x20) > 0)
            {
                keys |= 8;
            }
            return keys;
        }

        /// <summary>
        /// Sends one command line and starts an exchange that later DoCheckAntwort calls complete;
        /// it does not wait for the reply. Nothing happens on a closed port.
        /// </summary>
        private void SendCommand(string sCommand, bool bNoReentrance = false)
        {
            string text = "";
            int lpNumberOfBytesRead = 0;
            int lastError = 0;
            if (this.rPort.bIsOpen)
            {
                // Waits until a running exchange has ended or timed out, and until a SetSleep
                // pause has passed, so two replies are not mixed.
                do
                {
                } while (!this.DoCheckAntwort(700));
                // State for the new exchange: the timeout clock starts now and eAck goes to
                // ER_BUSY even for an empty command. RuecksetzenGeraeteBuffer relies on this to
                // flush the input and then wait.
                this.sGesendet = sCommand;
                this.sEmpfang = "";
                this.dwEndTick = Globals.GetTickCount();
                this.bBusy = true;
                this.eAck = eRsACK.ER_BUSY;
                // Input left over from earlier is read and dropped until a read comes back empty,
                // so the next reply starts clean.
                if (this.rPort.isBluetoothDevice)
                {
                    string leftover = "";
                    do
                    {
                        leftover = this.zalvevexDevice.ReadFile();
                    }
                    while (leftover != "");
                }
                else if (this.rPort.isBluetoothSmartDevice)
                {
                    string leftover = "";
                    do
                    {
                        leftover = this.smartDevice.ReadFile();
                    }
                    while (leftover != "");
                }
                else if (this.rPort.isANT)
                {
                    string leftover = "";
                    do
                    {
                        leftover = this.antDevice.ReadFile();
                    }
                    while (leftover != "");
                }
                else
                {
                    byte[] buffer = new byte[10];
                    do
                    {
                        this.rPort.serialPort.read(ref buffer, 10, out lpNumberOfBytesRead);
                    }
                    while (lpNumberOfBytesRead != 0);
                }
                // Commands go out followed by CR LF; an empty command writes nothing.
                if (this.rPort.isBluetoothDevice)
                {
                    if (sCommand.Length > 0)
                    {
                        this.lastCmd = sCommand;
                        this.zalvevexDevice.WriteFile(sCommand + "\r\n");
                    }
                }
                else if (this.rPort.isBluetoothSmartDevice)
                {
                    if (sCommand.Length > 0)
                    {
                        this.lastCmd = sCommand;
                        this.smartDevice.WriteFile(sCommand + "\r\n");
                    }
                }
                else if (this.rPort.isANT)
                {
                    if (sCommand.Length > 0)
                    {
                        this.lastCmd = sCommand;
                        this.antDevice.WriteFile(sCommand + "\r\n");
                    }
                }
                else
                {
                    if (sCommand.Length > 0)
                    {
                        this.lastCmd = sCommand;
                        // The serial path writes the command and the CR LF as two separate writes.
                        if (!this.rPort.serialPort.write(sCommand))
                        {
                            lastError = this.rPort.serialPort.GetLastError();
                        }
                        else
                        {
                            // On a dtLaufband device a successful write is followed by a 100 ms
                            // pause. DoCheckAntwort returns false until the pause ends, so the
                            // reply is read only afterwards.
                            Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
                            if (DeviceFactory.DeviceList.getClassByName(device.ClassName).DeviceTypeEnum == Common.DeviceType.dtLaufband)
                            {
                                this.SetSleep(100);
                            }
                        }
                        if (sCommand.Length > 0)
                        {
                            // Commands starting with TI or KR are logged only when emitKRTI is
                            // set; without it, commands shorter than two characters are left out
                            // too.
                            if (this.emitKRTI || ((sCommand.Length >= 2) && (sCommand.Substring(0, 2) != "TI") && (sCommand.Substring(0, 2) != "KR")))
                            {
                                DeviceFactory.Instance.emitCommunicationLog("COM" + this.rPort.FiAktPort.ToString(), 0L, true, sCommand);
                            }
                        }
                        // On error code 0x461 the command write is repeated once after 500 ms.
                        if (lastError == 0x461)
                        {
                            DeviceFactory.Platform.Sleep(500);
                            if (!this.rPort.serialPort.write(sCommand))
                            {
                                lastError = this.rPort.serialPort.GetLastError();
                            }
                            else
                            {
                                lastError = 0;
                            }
                            if (sCommand.Length > 0)
                            {
                                if (this.emitKRTI || ((sCommand.Length >= 2) && (sCommand.Substring(0, 2) != "TI") && (sCommand.Substring(0, 2) != "KR")))
                                {
                                    DeviceFactory.Instance.emitCommunicationLog("COM" + this.rPort.FiAktPort.ToString(), 0L, true, sCommand);
                                }
                            }
                        }
                        text = "\r\n";

                        if (!this.rPort.serialPort.write(text))
                        {
                            lastError = this.rPort.serialPort.GetLastError();
                        }
                        // Any remaining error reopens the port at the same port number and rate.
                        // For 0x461 the whole command is then sent once more, and bNoReentrance
                        // stops a second round.
                        if (lastError != 0)
                        {
                            this.OpenPortIntern(ref this.rPort, this.rPort.FiAktPort, this.rPort.FiAktBaud);
                            if ((lastError == 0x461) && !bNoReentrance)
                            {
                                DeviceFactory.Platform.Sleep(500);
                                this.SendCommand(sCommand, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the received text before the first CR when eAck is above ER_DATENTOMUCH in enum
        /// order, and an empty string otherwise. Example: 12, tab, 34, CR, LF gives 12, tab, 34; a
        /// reply starting with CR gives an empty string.
        /// </summary>
        private string GetAntwort()
        {
            string reply = "";
            if (this.eAck > eRsACK.ER_DATENTOMUCH)
            {
                int index = this.sEmpfang.IndexOf("\r");
                if (index > 0)
                {
                    reply = this.sEmpfang.Substring(0, index);
                }
            }
            return reply;
        }

        /// <summary>
        /// Starts a pause of iTimeMS from now, which WaitSleep reports and ends. Example: at tick
        /// 5000, SetSleep(200) pauses until tick 5200.
        /// </summary>
        private void SetSleep(int iTimeMS)
        {
            this.iSleepEndTick = Globals.GetTickCount() + ((uint)iTimeMS);
        }

        /// <summary>
        /// Returns true while a pause is set and sleeps 1 ms per call. The pause ends once the tick
        /// passes its end, or if the tick lies more than 10000 ms (0x2710) before the end, which
        /// covers a wrapped or jumped clock. The call that ends the pause still returns true.
        /// </summary>
        private bool WaitSleep()
        {
            bool sleeping = this.iSleepEndTick != 0;
            if (sleeping)
            {
                DeviceFactory.Platform.Sleep(1);
                uint tickCount = Globals.GetTickCount();
                if ((tickCount > this.iSleepEndTick) || (tickCount < (this.iSleepEndTick - 0x2710)))
                {
                    this.iSleepEndTick = 0;
                }
            }
            return sleeping;
        }

        /// <summary>
        /// Polls the current exchange once and returns true when nothing is pending. During a
        /// SetSleep pause it returns false without reading. Otherwise it reads what has arrived: a
        /// line feed completes the exchange and sets eAck from the text, while iParTimeout
        /// milliseconds without new bytes end it with ER_TO.
        /// </summary>
        private bool DoCheckAntwort(int iParTimeout = 700)
        {
            if (this.WaitSleep())
            {
                return false;
            }
            // On a closed port, or with no exchange running, it only clears bBusy.
            if (this.rPort.bIsOpen && this.bBusy)
            {
                this.sEmpfang.Length.ToString();
                int bytesRead;
                if (this.rPort.isBluetoothDevice)
                {
                    // Wireless transports hand over whole texts, so sEmpfang is replaced; the
                    // serial read appends, as a reply can arrive in pieces.
                    this.sEmpfang = this.zalvevexDevice.ReadFile();
                    bytesRead = this.sEmpfang.Length;
                }
                else if (this.rPort.isBluetoothSmartDevice)
                {
                    this.sEmpfang = this.smartDevice.ReadFile();
                    bytesRead = this.sEmpfang.Length;
                }
                else if (this.rPort.isANT)
                {
                    this.sEmpfang = this.antDevice.ReadFile();
                    bytesRead = this.sEmpfang.Length;
                }
                else
                {
                    byte[] buffer = new byte[0xff];                                 
                    this.rPort.serialPort.read(ref buffer, 0xff, out bytesRead);
                    if (bytesRead > 0)
                    {
                        // The bytes read are decoded as UTF-8.
                        this.sEmpfang = this.sEmpfang + System.Text.Encoding.UTF8.GetString(buffer, 0, bytesRead);
                    }
                }
                // New bytes restart the timeout clock, so the limit applies to silence, not to the
                // total time. Example: with 700, a reply trickling in every 500 ms does not time
                // out.
                if (bytesRead > 0)
                {
                    this.dwEndTick = Globals.GetTickCount();
                }
                this.iWaitTime = (int)(Globals.GetTickCount() - this.dwEndTick);
                // A line feed anywhere in sEmpfang completes the exchange.
                if ((bytesRead > 0) && (this.sEmpfang.IndexOf('\n') > -1))
                {
                    if ((!this.rPort.isBluetoothDevice && !this.rPort.isBluetoothSmartDevice) && !this.rPort.isANT && (this.emitKRTI || ((this.lastCmd.Length >= 2) && (this.lastCmd.Substring(0, 2) != "TI") && (this.lastCmd.Substring(0, 2) != "KR"))))
                    {
                        DeviceFactory.Instance.emitCommunicationLog("COM" + this.rPort.FiAktPort.ToString(), 0L, false, this.sEmpfang);
                    }
                    this.iCntTimeout = 0;
                    this.bBusy = false;
                    this.eAck = eRsACK.ER_DATEN;
                    // The result is ER_DATEN by default, ER_ACK if RUN or ACK followed by CR
                    // appears anywhere, and ER_ERROR for ERROR followed by CR; the ACK test comes
                    // first.
                    if ((this.sEmpfang.IndexOf("RUN\r") > -1) || (this.sEmpfang.IndexOf("ACK\r") > -1))
                    {
                        this.eAck = eRsACK.ER_ACK;
                    }
                    else if (this.sEmpfang.IndexOf("ERROR\r") > -1)
                    {
                        this.eAck = eRsACK.ER_ERROR;
                    }
                }
                else if (this.iWaitTime > iParTimeout)
                {
                    // On timeout the exchange ends with ER_TO, and iCntTimeout counts it.
                    this.bBusy = false;
                    this.eAck = eRsACK.ER_TO;
                    this.iCntTimeout++;
                }
            }
            else
            {
                this.bBusy = false;
            }
            // iIdleTime is refreshed even when no exchange runs; ClearIdleTime restarts it.
            this.iIdleTime = Globals.GetTickCount() - this.dwEndTick;
            return !this.bBusy;
        }

        /// <summary>
        /// Runs one pass of the recognition step machine. Serial ports with a changeable rate start
        /// at step 2 and probe the link with VE, CM and ID; fixed-rate and wireless ones start at
        /// step 20 and read ID, VE, KI, CA and SN. Step 0x61 fails and clears the results, and step
        /// 0x63 publishes them.
        /// </summary>
        private void HandleGeraeteErkennung()
        {
            // Until the wireless transport reports InitDone, nothing moves; the next poll tries
            // again.
            if ((this.isBluetoothDevice() && (this.zalvevexDevice != null)) && !this.zalvevexDevice.InitDone)
            {
                return;
            }
            if ((this.isBluetoothSmartDevice() && (this.smartDevice != null)) && !this.smartDevice.InitDone)
            {
                return;
            }
            if ((this.isANTDevice() && (this.antDevice != null)) && !this.antDevice.InitDone)
            {
                return;
            }
            if (this.isANTDevice() && (this.antDevice != null))
            {
                // ANT reports its device number once it is ready. It is stored so that a later
                // reopen can use it.
                this.rPort.ANTDeviceNumber = this.antDevice.DeviceNumber;
            }
            // During a pause nothing moves; the next call retries.
            if (!this.WaitSleep())
            {
                int nextStep = 0;
                switch (this.iErkennungStep)
                {
                    case 1:
                        this.sLocGeraeteID = "";
                        this.sLocGeraeteVE = "";
                        this.sLocGeraeteKI = "";
                        this.sLocGeraeteCA = "";
                        this.sLocGeraeteSN = "";
                        // Serial ports whose rate may change go through the probe in steps 2 to 7;
                        // the others go straight to reading identity at step 20.
                        if ((!this.hasFixedBaudrate() && !this.isBluetoothDevice()) && (!this.isBluetoothSmartDevice() && !this.isANTDevice()))
                        {
                            nextStep = this.iErkennungStep + 1;
                        }
                        else
                        {
                            nextStep = 20;
                        }
                        break;
                    case 2:
                        {
                            // Step 2 sends VE once. Step 3 goes on to the CM probe at step 4 when
                            // that times out or the value does not parse, and to step 20 when it
                            // parses.
                            this.AFsetzen(eRsAF.EAF_TESTnoCNT, "VE", 1);
                            nextStep = this.iErkennungStep + 1;
                            break;
                        }
                    case 3:
                        {
                            // While the slot is busy, nextStep stays 0 and the step is checked
                            // again on the next call.
                            if (!this.AFisBusy(eRsAF.EAF_TESTnoCNT))
                            {
                                string veReply = this.AFgetAntwort(eRsAF.EAF_TESTnoCNT);
                                if ((this.AFgetResult(eRsAF.EAF_TESTnoCNT) == eRsACK.ER_TO) || (Globals.iExtractVEwert(veReply) < 0))
                                {
                                    nextStep = this.iErkennungStep + 1;
                                }
                                else
                                {
                                    nextStep = 20;
                                }
                            }
                            break;
                        }
                    case 4:
                        this.AFsetzen(eRsAF.EAF_TEST, "CM", 1);
                        nextStep = this.iErkennungStep + 1;
                        break;

                    case 5:
                        if (!this.AFisBusy(eRsAF.EAF_TEST))
                        {
                            // Step 5: an ACK to CM leads to step 6. Without one, a port at 9600 or
                            // less with a faster rate pending in iHighBaudIdx switches to that
                            // rate and recognition starts over at step 1; otherwise the port
                            // returns to 9600 and recognition fails at 0x61.
                            if (this.AFgetResult(eRsAF.EAF_TEST) == eRsACK.ER_ACK)
                            {
                                nextStep = this.iErkennungStep + 1;
                            }
                            else if ((this.AktBaudrate() <= 0x2580) && (iHighBaudIdx > 0))
                            {
                                this.SetBaud(Consts.iBaudArr[iHighBaudIdx]);
                                nextStep = 1;
                            }
                            else
                            {
                                this.SetBaud(0x2580);
                                nextStep = 0x61;
                            }
                        }
                        break;

                    case 6:
                        {
                            this.AFsetzen(eRsAF.EAF_TESTnoCNT, "ID", 1);
                            nextStep = this.iErkennungStep + 1;
                            break;
                        }
                    case 7:
                        {
                            if (!this.AFisBusy(eRsAF.EAF_TESTnoCNT))
                            {
                                // Step 7: a timeout, or data longer than 15 characters, records
                                // the ID as "-" and finishes at 0x63. Any other result fails at
                                // 0x61.
                                if ((this.AFgetResult(eRsAF.EAF_TESTnoCNT) == eRsACK.ER_TO) || ((this.AFgetResult(eRsAF.EAF_TESTnoCNT) == eRsACK.ER_DATEN) && (this.AFgetAntwort(eRsAF.EAF_TESTnoCNT).Length > 0x0f)))
                                {
                                    this.sLocGeraeteID = "-";
                                    nextStep = 0x63;
                                }
                                if (nextStep == 0)
                                {
                                    nextStep = 0x61;
                                }
                            }
                            break;
                        }
                    case 20:
                        {
                            // From step 20 on, each query gets two tries.
                            this.AFsetzen(eRsAF.EAF_TEST, "ID", 2);
                            nextStep = this.iErkennungStep + 1;
                            break;
                        }
                    case 0x15:
                        {
                            if (!this.AFisBusy(eRsAF.EAF_TEST))
                            {
                                // Step 21: only a data reply is taken as the ID; any other result
                                // fails.
                                if (this.AFgetResult(eRsAF.EAF_TEST) == eRsACK.ER_DATEN)
                                {
                                    this.sLocGeraeteID = this.AFgetAntwort(eRsAF.EAF_TEST);
                                    nextStep = this.iErkennungStep + 1;
                                }
                                else
                                {
                                    nextStep = 0x61;
                                }
                            }
                            break;
                        }
                    case 0x16:
                        {
                            this.AFsetzen(eRsAF.EAF_TEST, "VE", 2);
                            nextStep = this.iErkennungStep + 1;
                            break;
                        }
                    case 0x17:
                        {
                            if (!this.AFisBusy(eRsAF.EAF_TEST))
                            {
                                // Step 23: an ERROR reply finishes early at 0x63 with what is
                                // known. Data with a parsable VE goes on, and anything else fails.
                                if (this.AFgetResult(eRsAF.EAF_TEST) == eRsACK.ER_ERROR)
                                {
                                    nextStep = 0x63;
                                }
                                else
                                {
                                    this.sLocGeraeteVE = this.AFgetAntwort(eRsAF.EAF_TEST);
                                    if ((this.AFgetResult(eRsAF.EAF_TEST) == eRsACK.ER_DATEN) && (Globals.iExtractVEwert(this.sLocGeraeteVE) >= 0))
                                    {
                                        nextStep = this.iErkennungStep + 1;
                                    }
                                    else
                                    {
                                        nextStep = 0x61;
                                    }
                                }
                            }
                            break;
                        }
                    case 0x18:
                        this.AFsetzen(eRsAF.EAF_TEST, "KI", 2);
                        nextStep = this.iErkennungStep + 1;
                        break;

                    case 0x19:
                        {
                            if (!this.AFisBusy(eRsAF.EAF_TEST))
                            {
                                // Step 25: an ERROR reply goes on with KI left empty, data is
                                // stored, and other results fail.
                                if (this.AFgetResult(eRsAF.EAF_TEST) == eRsACK.ER_ERROR)
                                {
                                    nextStep = this.iErkennungStep + 1;
                                }
                                else if (this.AFgetResult(eRsAF.EAF_TEST) == eRsACK.ER_DATEN)
                                {
                                    this.sLocGeraeteKI = this.AFgetAntwort(eRsAF.EAF_TEST);
                                    nextStep = this.iErkennungStep + 1;
                                }
                                else
                                {
                                    nextStep = 0x61;
                                }
                            }
                            break;
                        }
                    case 0x1a:
                        {
                            this.AFsetzen(eRsAF.EAF_TEST, "CA", 2);
                            nextStep = this.iErkennungStep + 1;
                            break;
                        }
                    case 0x1b:
                        {
                            if (!this.AFisBusy(eRsAF.EAF_TEST))
                            {
                                // Step 27 works like step 23: ERROR finishes early, and a parsable
                                // CA goes on to SN at step 28.
                                if (this.AFgetResult(eRsAF.EAF_TEST) == eRsACK.ER_ERROR)
                                {
                                    nextStep = 0x63;
                                }
                                else
                                {
                                    this.sLocGeraeteCA = this.AFgetAntwort(eRsAF.EAF_TEST);
                                    if ((this.AFgetResult(eRsAF.EAF_TEST) == eRsACK.ER_DATEN) && (Globals.iExtractCAwert(this.sLocGeraeteCA) >= 0))
                                    {
                                        nextStep = 0x1c;
                                    }
                                    else
                                    {
                                        nextStep = 0x61;
                                    }
                                }
                            }
                            break;
                        }
                    case 0x1c:
                        // SN is armed with 0 tries, which behaves like 1: it is sent once and not
                        // repeated.
                        this.AFsetzen(eRsAF.EAF_TEST, "SN", 0);
                        nextStep = this.iErkennungStep + 1;
                        break;

                    case 0x1d:
                        {
                            if (!this.AFisBusy(eRsAF.EAF_TEST))
                            {
                                // Step 29 finishes either way; the reply is kept as SN unless it
                                // was an ERROR.
                                if (this.AFgetResult(eRsAF.EAF_TEST) == eRsACK.ER_ERROR)
                                {
                                    nextStep = 0x63;
                                }
                                else
                                {
                                    this.sLocGeraeteSN = this.AFgetAntwort(eRsAF.EAF_TEST);
                                    nextStep = 0x63;
                                }
                            }
                            break;
                        }
                    case 0x61:
                        // Failure clears the published results and stops the machine at -1. The
                        // saved values stay.
                        this.sGeraeteID = "";
                        this.sGeraeteVE = "";
                        this.sGeraeteKI = "";
                        this.sGeraeteCA = "";
                        this.sGeraeteSN = "";
                        this.sGeraeteIDtest = "";
                        this.sGeraeteKItest = "";
                        this.iGeraeteVE = 0;
                        this.iGeraeteCA = 0;
                        this.iErkennungStep = -1;
                        break;

                    case 0x63:
                        {
                            nextStep = 0;
                            int caSum = 0;
                            // Success: the local results become the published ones, and the
                            // numeric VE and CA are derived from them.
                            this.sGeraeteID = this.sLocGeraeteID;
                            this.sGeraeteVE = this.sLocGeraeteVE;
                            this.sGeraeteKI = this.sLocGeraeteKI;
                            this.sGeraeteCA = this.sLocGeraeteCA;
                            this.sGeraeteSN = this.sLocGeraeteSN;
                            this.iGeraeteVE = Globals.iExtractVEwert(this.sLocGeraeteVE);
                            this.iGeraeteCA = Globals.iExtractCAwert(this.sLocGeraeteCA);
                            // saved fields only take non-empty new values, so a partial read does
                            // not wipe earlier ones. The configuration is saved when at least one
                            // of them changed.
                            if ((((this.savedID != this.sLocGeraeteID) || (this.savedKI != this.sLocGeraeteKI)) || (this.savedCA != this.sLocGeraeteCA)) || ((this.savedVE != this.sLocGeraeteVE) || (this.savedSN != this.sLocGeraeteSN)))
                            {
                                bool changed = false;
                                if (this.sLocGeraeteID != "")
                                {
                                    this.savedID = this.sLocGeraeteID;
                                    changed = true;
                                }
                                if (this.sLocGeraeteKI != "")
                                {
                                    this.savedKI = this.sLocGeraeteKI;
                                    changed = true;
                                }
                                if (this.sLocGeraeteCA != "")
                                {
                                    this.savedCA = this.sLocGeraeteCA;
                                    changed = true;
                                }
                                if (this.sLocGeraeteVE != "")
                                {
                                    this.savedVE = this.sLocGeraeteVE;
                                    changed = true;
                                }
                                if (this.sLocGeraeteSN != "")
                                {
                                    this.savedSN = this.sLocGeraeteSN;
                                    changed = true;
                                }
                                if (changed)
                                {
                                    ConnectionList.getInstance().SaveKonfig();
                                }
                            }
                            if (!string.IsNullOrEmpty(this.sGeraeteID))
                            {
                                // Fixed-rate devices, and wireless ones with an ID longer than 5
                                // characters, use a 5-character key. If KI holds a tab, the text
                                // after it is the extra part and the text before it replaces the
                                // key; without a tab, KI beyond its first 6 characters is the
                                // extra part and its first 5 the key. Example: KI ABCDE, tab, F
                                // gives key ABCDE and extra F.
                                if (this.hasFixedBaudrate() || ((this.isBluetoothDevice() || this.isBluetoothSmartDevice() || this.isANTDevice()) && (this.sGeraeteID.Length > 5)))
                                {
                                    this.sGeraeteIDtest = this.sGeraeteID.Substring(0, Math.Min(5, this.sGeraeteID.Length));
                                    this.sGeraeteIDtest2 = this.sGeraeteIDtest;
                                    if (this.sGeraeteKI.IndexOf('\t') > -1)
                                    {
                                        this.sGeraeteKItest = this.sGeraeteKI.Substring(this.sGeraeteKI.IndexOf('\t') + 1);
                                        if (this.sGeraeteKItest != "")
                                        {
                                            this.sGeraeteIDtest = this.sGeraeteKI.Substring(0, this.sGeraeteKI.IndexOf('\t'));
                                        }
                                    }
                                    else
                                    {
                                        this.sGeraeteKItest = "";
                                        if (this.sGeraeteKI.Length >  0x06)
                                        {
                                            this.sGeraeteKItest = this.sGeraeteKI.Substring( 0x06);
                                        }
                                        if (this.sGeraeteKItest != "")
                                        {
                                            this.sGeraeteIDtest = this.sGeraeteKI.Substring(0, 0x05);
                                        }
                                    }
                                    this.iErkennungStep = -1;
                                    break;
                                }
                            }
                            // Other devices use up to 4 characters of the ID, cut at a tab.
                            // Example: MA, tab, 12 gives MA. KI is handled as in the case above,
                            // but with offset 5 and a 4-character key.
                            this.sGeraeteIDtest = this.sGeraeteID.Substring(0, (this.sGeraeteID.Length >= 4) ? 4 : this.sGeraeteID.Length);
                            if (this.sGeraeteIDtest.IndexOf('\t') > -1)
                            {
                                this.sGeraeteIDtest = this.sGeraeteIDtest.Substring(0, this.sGeraeteIDtest.IndexOf('\t'));
                            }
                            this.sGeraeteIDtest2 = this.sGeraeteIDtest;
                            if (this.sGeraeteKI.IndexOf('\t') > -1)
                            {
                                this.sGeraeteKItest = this.sGeraeteKI.Substring(this.sGeraeteKI.IndexOf('\t') + 1);
                                if (this.sGeraeteKItest != "")
                                {
                                    this.sGeraeteIDtest = this.sGeraeteKI.Substring(0, this.sGeraeteKI.IndexOf('\t'));
                                }
                            }
                            else
                            {
                                this.sGeraeteKItest = "";
                                if (this.sGeraeteKI.Length > 5)
                                {
                                    this.sGeraeteKItest = this.sGeraeteKI.Substring(5);
                                }
                                if (this.sGeraeteKItest != "")
                                {
                                    this.sGeraeteIDtest = this.sGeraeteKI.Substring(0, (this.sGeraeteKI.Length >= 4) ? 4 : this.sGeraeteKI.Length);
                                }
                            }
                            // Without a CA value, MA and MAP devices get one as the sum of the VE
                            // values of the second to fourth tab-separated ID fields.
                            if (this.iGeraeteCA == 0)
                            {
                                if ((this.sGeraeteIDtest == "MA") || (this.sGeraeteIDtest == "MAP"))
                                {
                                    caSum = 0;
                                    string lParameter = this.sGeraeteID;
                                    for (int i = 0; i <= 3; i++)
                                    {
                                        string idField = Globals.Get1Parameter(ref lParameter, '\t');
                                        if (i > 0)
                                        {
                                            caSum += Globals.iExtractVEwert(idField);
                                        }
                                    }
                                    this.iGeraeteCA = caSum;
                                }
                            }
                            this.iErkennungStep = -1;
                            break;
                        }
                    // An unknown step resets the machine to idle.
                    default:
                        this.iErkennungStep = 0;
                        break;
                }
                // A step that names a successor runs it at once by recursion, so a send step and
                // its first check happen in the same call. A step that is still waiting leaves nextStep
                // at 0 and is tried again on the next call.
                if (nextStep > 0)
                {
                    this.iErkennungStep = nextStep;
                    this.HandleGeraeteErkennung();
                }
            }
        }

        /// <summary>
        /// Queues the setup commands once bNeedInit is raised and watches them until each has a
        /// result. It runs from AFbearbeiten and StarteAbfrage, and waits out a SetSleep pause
        /// first.
        /// </summary>
        private void HandleTrainingsInit()
        {
            Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
            if (!this.WaitSleep())
            {
                if (this.bNeedInit && !this.bNeedInitAktiv)
                {
                    // The wireless devices get the device's KJFactor before setup, and Bluetooth
                    // Smart also gets the class NormSpeed60RPM.
                    if ((this.smartDevice != null) && this.isBluetoothSmartDevice())
                    {
                        this.smartDevice.KJFactor = device.KJFactor;

                        DeviceClass @class = DeviceFactory.DeviceList.getClassByName(device.ClassName);
                        this.smartDevice.NormSpeed60RPM = @class.NormSpeed60RPM;
                    }
                    if ((this.antDevice != null) && this.isANTDevice())
                    {
                        this.antDevice.KJFactor = device.KJFactor;
                    }
                    this.bNeedInitAktiv = true;
                    this.bNeedInit = false;
                    // Setup starts from a clean state: the regulation value goes to 111 and slots
                    // 2 to 6 are cleared.
                    this.FRegelWert = 111;
                    for (int i = 2; i <= 6; i++)
                    {
                        this.AFruecksetzen((eRsAF)i);
                    }
                    if (this.rPort.bIsOpen)
                    {
                        if (!this.bParSteuerExtern)
                        {
                            // RS is sent only for devices that need a reset. CM gets five tries.
                            if (device.Features.NeedsReset)
                            {
                                this.AFsetzen(eRsAF.EAF_INIT1, "RS", 1);
                            }
                            this.AFsetzen(eRsAF.EAF_INIT2, "CM", 5);
                        }
                        if (device.Features.DeviceUserNeeded)
                        {
                            string sKommando = "SP" + this.iGeraeteSpeicherIndex.ToString();
                            this.AFsetzen(eRsAF.EAF_INIT3, sKommando, 1);
                        }
                        if (device.Features.LockButtons)
                        {
                            this.AFsetzen(eRsAF.EAF_INIT4, "LB", 1);
                        }
                        // For a device rate above 9600 that may change, INIT5 is marked ER_ERROR
                        // and iHighBaudIdx set to 0. This starts the rate stepping below in the
                        // same call.
                        if ((device.Baudrate > 0x2580) && !device.Features.FixBaudrate)
                        {
                            iHighBaudIdx = 0;
                            this.AFruecksetzen(eRsAF.EAF_INIT5, eRsACK.ER_ERROR);
                        }
                    }
                }
                // Each ER_ERROR result in INIT5 steps iHighBaudIdx down, wrapping to 3 at 0 or
                // below. It then steps down further while the table rate exceeds the device rate,
                // and queues BR with that rate. Example: starting from 0 it wraps to 3, and an
                // ER_ERROR at index 3 tries index 2 next.
                if ((this.bNeedInitAktiv && (this.AFgetResult(eRsAF.EAF_INIT5) == eRsACK.ER_ERROR)) && !device.Features.FixBaudrate)
                {
                    iHighBaudIdx--;
                    if (iHighBaudIdx <= 0)
                    {
                        iHighBaudIdx = 3;
                    }
                    while ((device.Baudrate > 0x2580) && (Consts.iBaudArr[iHighBaudIdx] > device.Baudrate))
                    {
                        iHighBaudIdx--;
                    }
                    string baudCommand = "BR" + Consts.iBaudArr[iHighBaudIdx].ToString();
                    // When BR is ACKed, AFbearbeiten switches the local port to that rate and
                    // pauses 200 ms.
                    this.AFsetzen(eRsAF.EAF_INIT5, baudCommand, 1);
                }
                // Setup is complete when each of slots 2 to 6 holds a result at or above ER_ACK in
                // enum order.
                bool allDone = true;
                bool allNone = true;
                for (int j = 2; j <= 6; j++)
                {
                    if (this.AFgetResult((eRsAF)j) < eRsACK.ER_ACK)
                    {
                        allDone = false;
                    }
                    if (this.AFgetResult((eRsAF)j) != eRsACK.ER_NONE)
                    {
                        allNone = false;
                    }
                }
                if (allDone && this.bNeedInitAktiv)
                {
                    this.bNeedInitAktiv = false;
                    this.bNeedInit = false;
                }
                // Finished results are cleared so the next pass does not count them again; a set
                // that is entirely ER_NONE is left as it is.
                if (allDone && !allNone)
                {
                    for (int k = 2; k <= 6; k++)
                    {
                        this.AFruecksetzen((eRsAF)k);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the measured values and counters; OpenPortIntern calls it when a port opens at
        /// its start rate. AnzLastPuls 999 makes NeueDaten show the first pulse change as 0.
        /// </summary>
        protected void InitDaten()
        {
            for (int i = 0; i < 0x16; i++)
            {
                this.FWerte[i] = 0;
                this.FDaten[i] = 0;
            }
            this.lastStroke = 0L;
            this.iCntTimeout = 0;
            this.FPowerFehler = 0;
            this.FRegelWert = 111;
            this.Ftrainingmode = 0;
            this.FWarmCoolDown = 0;
            this.AnzLastPuls = 999;
            Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
            // -1 marks the feature as off. NeueDaten still sets FRecovery to 1 when a reply
            // carries a ';'.
            if (device.Features.RecoveryPulseCorrect)
            {
                this.FRecovery = 0;
            }
            else
            {
                this.FRecovery = -1;
            }
        }

        protected void Save_Errors(string s)
        {
        }

        /// <summary>
        /// Packs bRIspezial as bit 1 and bFunkPanel as bit 4. Bit 2, which SetTasterInfos reads
        /// into bAdapterTest, is not returned.
        /// </summary>
        public int GetTasterInfos()
        {
            int infos = 0;
            if (this.rPort.bRIspezial)
            {
                infos |= 1;
            }
            if (this.rPort.bFunkPanel)
            {
                infos |= 4;
            }
            return infos;
        }

        /// <summary>
        /// Bit 1 sets bRIspezial, bit 2 sets bAdapterTest and bit 4 sets bFunkPanel.
        /// </summary>
        public void SetTasterInfos(int iWert)
        {
            this.rPort.bRIspezial = (iWert & 1) > 0;
            this.bAdapterTest = (iWert & 2) > 0;
            this.rPort.bFunkPanel = (iWert & 4) > 0;
        }

        public void setFixedBaudrate(bool b)
        {
            this.rPort.BaudrateIsFix = b;
        }

        public bool hasFixedBaudrate()
        {
            return this.rPort.BaudrateIsFix;
        }

        public void setIsBluetoothDevice(bool b)
        {
            this.rPort.isBluetoothDevice = b;
        }

        public void setIsBluetoothSmartDevice(bool b)
        {
            this.rPort.isBluetoothSmartDevice = b;
        }

        public void setIsANTDevice(bool b)
        {
            this.rPort.isANT = b;
        }

        public bool isANTDevice()
        {
            return this.rPort.isANT;
        }

        public bool isBluetoothDevice()
        {
            return this.rPort.isBluetoothDevice;
        }

        public bool isBluetoothSmartDevice()
        {
            return this.rPort.isBluetoothSmartDevice;
        }

        /// <summary>
        /// Passes the standby state to the transport object matching each flag set in rPort.
        /// </summary>
        public void setStandby(bool on)
        {
            if (this.isBluetoothDevice())
            {
                this.zalvevexDevice.setStandby(on);
            }
            if (this.isBluetoothSmartDevice())
            {
                this.smartDevice.setStandby(on);
            }
            if (this.isANTDevice())
            {
                this.antDevice.setStandby(on);
            }
        }

        /// <summary>
        /// If several transport objects exist, the ANT name wins over Bluetooth Smart, which wins
        /// over classic Bluetooth.
        /// </summary>
        public string getBluetoothName()
        {
            string name = "";
            if (this.zalvevexDevice != null)
            {
                name = this.zalvevexDevice.BTDeviceName;
            }
            if (this.smartDevice != null)
            {
                name = this.smartDevice.BTDeviceName;
            }
            if (this.antDevice != null)
            {
                name = this.antDevice.DeviceName;
            }
            return name;
        }

        /// <summary>
        /// Values from the last TIKP keyboard reply.
        /// </summary>
        public byte getWheelState()
        {
            return this.TIKPWheel;
        }

        public byte getKeysState()
        {
            return this.TIKPKeys;
        }

        public byte getPanelsState()
        {
            return this.TIKPPanels;
        }

        /// <summary>
        /// Only has an effect on classic Bluetooth devices.
        /// </summary>
        public void setLightShow(bool on)
        {
            if (this.isBluetoothDevice() && (this.zalvevexDevice != null))
            {
                this.zalvevexDevice.HasLightShow = on;
            }
        }

        /// <summary>
        /// Key bits from the last KR or SI keyboard reply.
        /// </summary>
        public int getKRState()
        {
            return this.KRBitState;
        }

        /// <summary>
        /// Returns the array itself, so later KRE replies change what the caller holds.
        /// </summary>
        public byte[] getKREBytes()
        {
            return this.KREBytes;
        }

        /// <summary>
        /// Read and clear: a KRE flag is reported once.
        /// </summary>
        public bool getKREIsNew()
        {
            bool kREisNew = this.KREisNew;
            this.KREisNew = false;
            return kREisNew;
        }

        /// <summary>
        /// Key masks only apply to classic Bluetooth devices; otherwise the call does nothing.
        /// </summary>
        public void addActiveKey(int key)
        {
            if (this.isBluetoothDevice() && (this.zalvevexDevice != null))
            {
                this.zalvevexDevice.addActiveKey((KeyMasks)key);
            }
        }

        public void removeActiveKey(int key)
        {
            if (this.isBluetoothDevice() && (this.zalvevexDevice != null))
            {
                this.zalvevexDevice.removeActiveKey((KeyMasks)key);
            }
        }

        public bool hasActiveKey(int key)
        {
            return (this.isBluetoothDevice() && (this.zalvevexDevice != null)) && this.zalvevexDevice.isKeyActive((KeyMasks)key);
        }

        /// <summary>
        /// Returns the port number as given to OpenPort, sign included.
        /// </summary>
        public int iSollPort()
        {
            return this.iComPortInfo;
        }

        public long BluetoothAddress()
        {
            return this.rPort.bluetoothAddress;
        }

        public ushort ANTDeviceNumber()
        {
            return this.rPort.ANTDeviceNumber;
        }

        public bool bTasterInfoFunkPanel()
        {
            return this.rPort.bFunkPanel;
        }

        /// <summary>
        /// Opens a serial port after force-closing any port, wireless ones included. A negative
        /// number opens the port of its absolute value but is stored negative, and
        /// GeraeteErkennungStarten only starts on a positive iComPortInfo. Example: -3 opens COM3
        /// and leaves iComPortInfo at -3. Rate 0 lets OpenPortIntern choose the start rate.
        /// </summary>
        public bool OpenPort(int ComPort)
        {
            this.ClosePort(true);
            int num = 1;
            this.iComPortInfo = ComPort;
            this.rPort.isBluetoothDevice = false;
            this.rPort.isBluetoothSmartDevice = false;
            this.rPort.isANT = false;
            this.rPort.ANTDeviceNumber = 0;
            this.rPort.bluetoothAddress = 0L;
            if (ComPort < 0)
            {
                ComPort = -ComPort;
            }
            return (num != 0) && this.OpenPortIntern(ref this.rPort, ComPort, 0);
        }

        /// <summary>
        /// isSmart picks Bluetooth Smart, otherwise classic Bluetooth. Port and rate are 0.
        /// </summary>
        public bool OpenPortBT(long btaddr, bool isSmart)
        {
            this.ClosePort(true);
            this.rPort.bluetoothAddress = btaddr;
            this.rPort.isBluetoothDevice = !isSmart;
            this.rPort.isBluetoothSmartDevice = isSmart;
            this.rPort.isANT = false;
            this.rPort.ANTDeviceNumber = 0;
            return this.OpenPortIntern(ref this.rPort, 0, 0);
        }

        /// <summary>
        /// GeraeteErkennungStarten passes 0 as devNumber when it reopens.
        /// </summary>
        public bool OpenPortANT(ushort devNumber)
        {
            this.ClosePort(true);
            this.rPort.isBluetoothDevice = false;
            this.rPort.isBluetoothSmartDevice = false;
            this.rPort.isANT = true;
            this.rPort.ANTDeviceNumber = devNumber;
            return this.OpenPortIntern(ref this.rPort, 0, 0);
        }

        /// <summary>
        /// Reopens the serial port at a new rate, which also closes it first. It does nothing if
        /// the rate is equal or fixed, or the transport is wireless; a rate under 9600 is replaced
        /// in OpenPortIntern.
        /// </summary>
        public void SetBaud(int iBaud)
        {
            if ((((iBaud != this.rPort.FiAktBaud) && !this.rPort.BaudrateIsFix) && (!this.rPort.isBluetoothDevice && !this.rPort.isBluetoothSmartDevice)) && !this.rPort.isANT)
            {
                this.OpenPortIntern(ref this.rPort, this.rPort.FiAktPort, iBaud);
            }
        }

        public int GetBaud()
        {
            return this.rPort.FiAktBaud;
        }

        /// <summary>
        /// A wireless transport is kept unless force is set, while a serial port is closed either
        /// way. iComPortInfo returns to 0 whenever the port is closed.
        /// </summary>
        public void ClosePort(bool force)
        {
            if (((!this.isBluetoothDevice() && !this.isBluetoothSmartDevice()) && !this.isANTDevice()) || force)
            {
                this.ClosePortIntern(ref this.rPort);
                this.iComPortInfo = 0;
            }
        }

        public ANTDevice GetANTDevice()
        {
            return this.antDevice;
        }

        public BTSmartDevice GetBLEDevice()
        {
            return this.smartDevice;
        }

        /// <summary>
        /// Only an ANT device takes these settings; otherwise nothing happens.
        /// </summary>
        public void SetUserConfiguration(double userWeight, double bikeWeight, double wheelDiameter, double gearRatio)
        {
            if (this.antDevice != null)
            {
                this.antDevice.BicycleWeight = bikeWeight;
                this.antDevice.UserWeight = userWeight;
                this.antDevice.BicycleWheelDiameter = wheelDiameter;
                this.antDevice.GearRatio = gearRatio;
            }
        }

        /// <summary>
        /// For ANT the device's own open state counts, since OpenPortIntern marks rPort open before
        /// a link exists.
        /// </summary>
        public bool bIsOpen()
        {
            if (this.isANTDevice() && (this.antDevice != null))
            {
                return this.antDevice.IsOpen;
            }
            return this.rPort.bIsOpen;
        }

        /// <summary>
        /// Reads the serial modem status and keeps bits 0x10 to 0x80 (mask 240, which is 0xF0). The
        /// result is 0 when the port is closed or the status call returns 0.
        /// </summary>
        public int RohSignals(int iCall)
        {
            uint lpModemStat;
            int signals = 0;
            if (this.rPort.bIsOpen && (this.rPort.serialPort.GetCommModemStatus(out lpModemStat) != 0))
            {
                signals = ((int)lpModemStat) & 240;
            }
            return signals;
        }

        /// <summary>
        /// Returns key bits 1, 2, 4 and 8 from the modem lines, using the wireless or the wired
        /// mapping by bFunkPanel. The result is also kept in rPort.iLastSignal.
        /// </summary>
        public int Signals()
        {
            int keys = 0;
            if (this.rPort.bFunkPanel)
            {
                keys = this.RohFunkSignals2Tasten(this.RohFunkSignalverarbeitung());
            }
            else
            {
                keys = this.RohKabelSignals2Tasten(this.RohKabelSignalverarbeitung());
            }
            if (keys != this.rPort.iLastSignal)
            {
                this.rPort.iLastSignal = keys;
            }
            return keys;
        }

        public void RTSDTR(bool bRTS, bool bDTR)
        {
            this.RTSDTRintern(ref this.rPort, bRTS, bDTR);
        }

        // Nested Types
        // Port setup
      
        private struct TportParam
        {
            /// <summary>
            /// True while the transport is treated as open; wireless kinds set it without checking
            /// a link.
            /// </summary>
            public bool bIsOpen;
            /// <summary>
            /// With a fixed rate, OpenPortIntern starts at 57600, SetBaud does nothing and
            /// recognition skips the rate probe.
            /// </summary>
            public bool BaudrateIsFix;
            public bool isBluetoothDevice;
            public bool isBluetoothSmartDevice;
            public bool isANT;
            /// <summary>
            /// Current port and rate; both are 0 when closed.
            /// </summary>
            public int FiAktPort;
            public int FiAktBaud;
            public ISerialPort serialPort;
            /// <summary>
            /// Last requested line states, recorded even while the port is closed.
            /// </summary>
            public bool bAktRTS;
            public bool bAktDTR;
            /// <summary>
            /// Last key bits returned by Signals.
            /// </summary>
            public int iLastSignal;
            /// <summary>
            /// Enables the extra 0x40 checks in RohKabelSignalverarbeitung.
            /// </summary>
            public bool bRIspezial;
            /// <summary>
            /// Selects the wireless key mapping; set by TesteAufFunkPanel or SetTasterInfos.
            /// </summary>
            public bool bFunkPanel;
            /// <summary>
            /// Latched 0x40 state, held while 0x10 stays on.
            /// </summary>
            public bool bRIaktiv;
            /// <summary>
            /// While set, bit 0x40 is stripped from wired readings.
            /// </summary>
            public bool bnoRIaktiv;
            /// <summary>
            /// Address for the Bluetooth kinds and device number for ANT; both are cleared by
            /// OpenPort.
            /// </summary>
            public long bluetoothAddress;
            public ushort ANTDeviceNumber;
        }

        // Methods (continued)
        public void ClearIdleTime()
        {
            // Moving dwEndTick also pushes back the timeout of an exchange in progress.
            this.dwEndTick = Globals.GetTickCount();
            this.iIdleTime = 0;
        }

        /// <summary>
        /// Flushes pending input through an empty SendCommand, then waits until a line arrives or
        /// 100 ms pass without bytes.
        /// </summary>
        public void RuecksetzenGeraeteBuffer()
        {
            this.SendCommand("", false);
            do
            {
            } while (!this.DoCheckAntwort(100));
        }

        /// <summary>
        /// For a device with a changeable rate above 9600, switches to the fastest allowed table
        /// rate (bHigh) or to table index 0 through a BR command that the device must ACK. The
        /// queue is unlocked while waiting, so other armed slots can run in between.
        /// </summary>
        public void SetzeBaudrate(bool bHigh)
        {
            Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
            DeviceClass @class = DeviceFactory.DeviceList.getClassByName(device.ClassName);
            if ((device.Baudrate > 0x2580) && !device.Features.FixBaudrate)
            {
                if (bHigh)
                {
                    iHighBaudIdx = 3;
                }
                else
                {
                    iHighBaudIdx = 0;
                }

                // Steps down from the start index until the table rate is at most the device rate.
                while ((device.Baudrate > 9600) && (Consts.iBaudArr[iHighBaudIdx] > device.Baudrate))
                {
                    --iHighBaudIdx;
                }

                string baudCommand = "BR" + Consts.iBaudArr[iHighBaudIdx].ToString();
                this.AFsetzen(eRsAF.EAF_BD9600, baudCommand, 1);
                this.AFsperren(false);
                // AFisBusy drives AFbearbeiten, which on ACK switches the local port and pauses
                // 200 ms.
                do
                {
                } while (this.AFisBusy(eRsAF.EAF_BD9600));
                // The slot is cleared so its result is not picked up later.
                this.AFruecksetzen(eRsAF.EAF_BD9600);
            }
        }
        /// <summary>
        /// Reads up to 384 numbers that the device sends after RP as one line of tab-separated
        /// values ending in CR. Returns the count, or -1 on failure; progress runs from 0 to 100.
        /// </summary>
        public int LeseGeraeteKurse(out short[] Daten, CallbackProgress ProcCallBack)
        {
            Daten = new short[0x180];
            int index = 0;
            int fieldEnd = 0;
            int lastPercent = -2147483647;
            if (!this.rPort.bIsOpen)
            {
                this.eAck = eRsACK.ER_NOTOPEN;
            }
            else
            {
                try
                {
                    // The queue is drained and locked and recognition stopped, so no other command
                    // mixes into the transfer.
                    this.AFsperren(true);
                    this.GeraeteErkennungStoppen();
                    this.SendCommand("RP", false);
                    do
                    {
                        // While the line is still arriving, eAck is ER_BUSY and the inner loop
                        // takes at most one field per poll. Once the line feed comes, eAck is
                        // ER_DATEN, the remaining fields are parsed, and bBusy being false ends
                        // the outer loop.
                        this.DoCheckAntwort(700);
                        do
                        {
                            // One field is taken from the front of sEmpfang, ended by a tab or,
                            // for the last field, by a CR. An empty field, a negative value or
                            // more than 384 fields sets an error code that ends both loops.
                            fieldEnd = this.sEmpfang.IndexOf('\t');
                            if (fieldEnd <= -1)
                            {
                                fieldEnd = this.sEmpfang.IndexOf('\r');
                                if ((fieldEnd == 0) && (index == 0x180))
                                {
                                    fieldEnd = 0;
                                }
                            }
                            if (fieldEnd > -1)
                            {
                                if (index >= 0x180)
                                {
                                    this.eAck = eRsACK.ER_DATENTOMUCH;
                                }
                                else if (fieldEnd == 0)
                                {
                                    this.eAck = eRsACK.ER_DATENERR1;
                                }
                                else
                                {
                                    // Convert.ToInt32 throws on non-numeric text; the catch below
                                    // ends the transfer with eAck as it stood.
                                    int value = Convert.ToInt32(this.sEmpfang.Substring(0, fieldEnd));
                                    if (value < 0)
                                    {
                                        this.eAck = eRsACK.ER_DATENERR2;
                                    }
                                    else
                                    {
                                        Daten[index] = (short)value;
                                    }
                                    index++;
                                }
                                // The field and its separator are cut off, so serial reads append
                                // after what remains.
                                this.sEmpfang = this.sEmpfang.Substring(fieldEnd + 1);
                            }
                        }
                        while ((fieldEnd > -1) && (this.eAck == eRsACK.ER_DATEN));
                        // Progress is relative to 384 fields. Example: 192 fields give 50.
                        int percent = (index * 100) / 0x180;
                        if ((percent != lastPercent) && (ProcCallBack != null))
                        {
                            ProcCallBack(percent);
                        }
                        lastPercent = percent;
                    }
                    while (this.bBusy && ((this.eAck == eRsACK.ER_DATEN) || (this.eAck == eRsACK.ER_BUSY)));
                }
                catch (Exception)
                {
                }
                this.AFsperren(false);
            }
            int result = 0;
            // Only ER_DATEN yields a count; an ACK, an error code, a timeout or an exception gives
            // -1.
            if (this.eAck == eRsACK.ER_DATEN)
            {
                result = index;
            }
            else
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Waits iTimeMS in slices of at most 500 ms, raising nProz by one per slice up to 99 and
        /// reporting it each time. Example: 1200 ms sleeps 500, 500 and 200, raising 90 to 93.
        /// </summary>
        private void DoSleep(ref int nProz, int iTimeMS, CallbackProgress ProcCallBack)
        {
            do
            {
                nProz = Math.Min(0x63, nProz + 1);
                int pass = 1;
                do
                {
                    DeviceFactory.Platform.Sleep(Math.Min(iTimeMS, 500));

                    iTimeMS -= 500;
                    if (ProcCallBack != null)
                    {
                        ProcCallBack(nProz);
                    }
                    pass++;
                }
                while (pass < 2);
            }
            while (iTimeMS > 0);
        }

        /// <summary>
        /// Writes numbers to the device after CM and CP, one per line, each awaiting an ACK, then
        /// closes with CL and waits for the device. Returns true only if each of these steps was
        /// ACKed.
        /// </summary>
        public bool SchreibeGeraeteKurse(short[] Daten, CallbackProgress ProcCallBack, int maxDaten = 384)
        {
            int percent = 0;
            int valueIndex = 0;
            int lastPercent = -2147483647;
            if (!this.rPort.bIsOpen)
            {
                this.eAck = eRsACK.ER_NOTOPEN;
            }
            else
            {
                try
                {
                    this.AFsperren(true);
                    this.GeraeteErkennungStoppen();
                    this.SendCommand("CM", false);
                    do
                    {
                    } while (!this.DoCheckAntwort(700));
                    // A CM without ACK gives ER_ERRSPEZ. A CP without ACK leaves eAck as received,
                    // and the result is false.
                    if (this.eAck == eRsACK.ER_ACK)
                    {
                        this.SendCommand("CP", false);
                        do
                        {
                        } while (!this.DoCheckAntwort(700));
                        if (this.eAck == eRsACK.ER_ACK)
                        {
                            // Sending stops at the first negative value, at 384 values, at
                            // maxDaten, or when a value is not ACKed.
                            while (((this.eAck == eRsACK.ER_ACK) && (valueIndex < 0x180)) && ((valueIndex < maxDaten) && (Daten[valueIndex] > -1)))
                            {
                                string valueText = Daten[valueIndex].ToString();
                                this.SendCommand(valueText, false);
                                // Progress covers 0 to 90 while values are sent. Example: value
                                // 192 of 384 gives 45. The waits after CL add one per slice.
                                percent = (valueIndex * 90) / maxDaten;
                                if ((percent != lastPercent) && (ProcCallBack != null))
                                {
                                    ProcCallBack(percent);
                                }
                                lastPercent = percent;
                                do
                                {
                                } while (!this.DoCheckAntwort(700));
                                valueIndex++;
                            }
                            if (this.eAck == eRsACK.ER_ACK)
                            {
                                this.SendCommand("CL", false);
                                do
                                {
                                } while (!this.DoCheckAntwort(700));
                                if (this.eAck != eRsACK.ER_ACK)
                                {
                                    valueIndex = 0x3e7;
                                }
                                else
                                {
                                    Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
                                    // After CL the device gets WaitAfterRS plus 3000 ms, and after
                                    // RS, for devices that need a reset, another WaitAfterRS.
                                    this.DoSleep(ref percent, device.WaitAfterRS, ProcCallBack);
                                    this.DoSleep(ref percent, 0xbb8, ProcCallBack);
                                    if (device.Features.NeedsReset)
                                    {
                                        this.SendCommand("RS", false);
                                        do
                                        {
                                        } while (!this.DoCheckAntwort(700));
                                        this.DoSleep(ref percent, device.WaitAfterRS, ProcCallBack);
                                    }
                                }
                            }
                        }
                        if (this.eAck == eRsACK.ER_ACK)
                        {
                            // Success is reported as ER_DATEN, the value the return tests.
                            this.eAck = eRsACK.ER_DATEN;
                        }
                    }
                    else
                    {
                        this.eAck = eRsACK.ER_ERRSPEZ;
                    }
                }
                catch (Exception exception)
                {
                    DeviceFactory.Platform.TraceWriteLine(exception.Message);
                }
                this.AFsperren(false);
            }
            return this.eAck == eRsACK.ER_DATEN;
        }

        /// <summary>
        /// Reads a file from the device with RF, or whatever a bare RF returns, into buffer.
        /// Returns the length up to the last 0x41 byte, or -1 on failure. The transfer runs at the
        /// high rate with the queue locked, and input is flushed before and after.
        /// </summary>
        public int LeseXMLGeraeteKurs(string psDatei, out byte[] buffer, int maxDataLen, CallbackProgress ProcCallBack)
        {
            buffer = new byte[maxDataLen];
            int index = 0;
            int percent = 0;
            int stageIndex = 0;
            int lastPercent = -2147483647;
            int progressBase = 500;
            int replyType = 0;
            int tickCount = 0;
            bool success = false;
            if (!this.rPort.bIsOpen)
            {
                this.eAck = eRsACK.ER_NOTOPEN;
            }
            else
            {
                this.RuecksetzenGeraeteBuffer();
                this.GeraeteErkennungStoppen();
                // The rate switch and the lock come after recognition is stopped and before RF,
                // and are undone at the end in reverse order.
                this.SetzeBaudrate(true);
                this.AFsperren(true);
                if (psDatei != "")
                {
                    this.SendCommand("RF " + psDatei, false);
                }
                else
                {
                    this.SendCommand("RF", false);
                }
                do
                {
                    this.DoCheckAntwort(700);
                    // Once more than 40 characters have arrived, the reply type is fixed: a
                    // directory listing, a file with totalstages, whose count plus one becomes the
                    // progress base, or other content.
                    if ((replyType == 0) && (this.sEmpfang.Length > 40))
                    {
                        string lettersLow = this.sEmpfang.ToLower();
                        if (lettersLow.IndexOf("<directory") > -1)
                        {
                            replyType = 1;
                        }
                        else if (lettersLow.IndexOf("<totalstages>") > -1)
                        {
                            replyType = 2;
                            int totalStages = Globals.StringToIntBin(lettersLow.Substring(lettersLow.IndexOf("<totalstages>") + 13));
                            if (totalStages > 0)
                            {
                                progressBase = totalStages + 1;
                            }
                        }
                        else
                        {
                            replyType = 3;
                        }
                    }
                    // Text moves into buffer when the exchange has ended, or once the type is
                    // known and more than 40 characters are pending. sEmpfang is then emptied so
                    // serial reads start over. Each character is stored as its low byte.
                    if ((this.eAck != eRsACK.ER_DATEN) || ((replyType > 0) && (this.sEmpfang.Length > 40)))
                    {
                        int length = Math.Min(this.sEmpfang.Length, maxDataLen - index);
                        for (int i = 0; i < length; i++)
                        {
                            buffer[index + i] = (byte)this.sEmpfang[i];
                        }
                        index += length;
                        // A full buffer stops the transfer with ER_DATENTOMUCH.
                        if (index >= maxDataLen)
                        {
                            this.eAck = eRsACK.ER_DATENTOMUCH;
                        }
                        // Progress for stage files is the index= number × 100 / (stages + 1);
                        // otherwise it is bytes × 100 / 500. It is kept from falling and capped at
                        // 99. Example: 9 stages and index=4 give 40, while 1000 bytes of other
                        // content give 99.
                        if (replyType == 2)
                        {
                            int startIndex = this.sEmpfang.IndexOf(" index=");
                            if (startIndex > -1)
                            {
                                stageIndex = Globals.StringToIntBin(this.sEmpfang.Substring(startIndex + 7));
                                percent = Math.Min(0x63, Math.Max(percent, (stageIndex * 100) / progressBase));
                            }
                        }
                        else
                        {
                            percent = Math.Min(0x63, Math.Max(percent, (index * 100) / progressBase));
                        }
                        this.sEmpfang = "";
                    }
                    // bBusy is forced back on so the loop keeps reading past line ends. It ends
                    // only when eAck leaves ER_DATEN and ER_BUSY, for example on ACK, ERROR, a
                    // timeout or a full buffer.
                    this.bBusy = true;
                    // Progress is reported at most every 150 ms.
                    if (((percent != lastPercent) && (Globals.GetTickCountDiff((uint)tickCount) >= 150)) && (ProcCallBack != null))
                    {
                        ProcCallBack(percent);
                        lastPercent = percent;
                        tickCount = (int)Globals.GetTickCount();
                    }
                }
                while (this.bBusy && ((this.eAck == eRsACK.ER_DATEN) || (this.eAck == eRsACK.ER_BUSY)));
                // On ACK the returned length is cut back to the last byte in buffer equal to 0x41.
                if (this.eAck == eRsACK.ER_ACK)
                {
                    success = true;
                    index--;
                    while (buffer[index] != 0x41)
                    {
                        index--;
                    }
                }
                this.RuecksetzenGeraeteBuffer();
                this.AFsperren(false);
                this.SetzeBaudrate(false);
            }
            int result = 0;
            if (success)
            {
                result = index;
            }
            else
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Sends buffer to the device as file psDatei after WF. Each line ended by LF goes out
        /// without CR and LF and waits for a reply, as long as replies are ACK. The transfer ends
        /// with $, and succeeds if that reply contains EOF and all DataLen bytes were sent.
        /// </summary>
        public bool SchreibeXMLGeraeteKurs(string psDatei, byte[] buffer, int DataLen, CallbackProgress ProcCallBack)
        {
            int percent;
            int tickCount = 0;
            string line = "";
            bool success = false;
            int index = 0;
            int lastPercent = -1;
            if (!this.rPort.bIsOpen)
            {
                this.eAck = eRsACK.ER_NOTOPEN;
            }
            else
            {
                this.RuecksetzenGeraeteBuffer();
                this.GeraeteErkennungStoppen();
                this.SetzeBaudrate(true);
                this.AFsperren(true);
                this.SendCommand("WF " + psDatei, false);
                do
                {
                } while (!this.DoCheckAntwort(700));
                while ((index < DataLen) && (this.eAck == eRsACK.ER_ACK))
                {
                    line = "";
                    // Byte 10 ends a line and byte 13 is dropped; each byte becomes one character.
                    while ((index < DataLen) && (buffer[index] != 10))
                    {
                        if (buffer[index] != 13)
                        {
                            line = line + ((char)buffer[index]).ToString();
                        }
                        index++;
                    }
                    index++;
                    this.SendCommand(line, false);
                    do
                    {
                    } while (!this.DoCheckAntwort(700));
                    // Progress runs from 0 to 99 by bytes sent. Example: 500 of 1000 gives 49.
                    // With DataLen 0 the loop does not run, so this division is not reached.
                    percent = (index * 0x63) / DataLen;
                    if (((percent != lastPercent) && (Globals.GetTickCountDiff((uint)tickCount) >= 150)) && (ProcCallBack != null))
                    {
                        ProcCallBack(percent);
                        lastPercent = percent;
                        tickCount = (int)Globals.GetTickCount();
                    }
                }
                this.SendCommand("$", false);
                do
                {
                } while (!this.DoCheckAntwort(700));
                if ((this.sEmpfang.IndexOf("EOF") > -1) && (index >= DataLen))
                {
                    success = true;
                }
                this.AFsperren(false);
                this.SetzeBaudrate(false);
            }
            return success;
        }

        /// <summary>
        /// Advances the command queue by one poll and returns whether a slot is on the line.
        /// Callers poll it repeatedly, and AFisBusy and AFsperren do so too.
        /// </summary>
        public bool AFbearbeiten()
        {
            // During a pause, or when called from inside itself, it only reports the state of the
            // active slot.
            if (this.WaitSleep() || this.bAFreentrance)
            {
                return this.ArrAF[(int)this.iAFaktiv].bAFisActive;
            }
            this.bAFreentrance = true;
            // When unlocked and no slot is on the line, the lowest-indexed armed slot is sent. Its
            // local copy is changed and stored back, so the array holds the new state.
            if (!this.bAF_Sperre && ((this.iAFaktiv == eRsAF.EAF_NONE) || !this.ArrAF[(int)this.iAFaktiv].bAFisActive))
            {
                this.iAFaktiv = eRsAF.EAF_NONE;
                for (int i = 0; i <= 15; i++)
                {
                    if (this.ArrAF[i].bAFBusy)
                    {
                        this.iAFaktiv = (eRsAF)i;
                        tPivotAF slot = this.ArrAF[(int)this.iAFaktiv];
                        slot.bAFisActive = true;
                        this.SendCommand(slot.sAFSend, false);
                        slot.eAFAck = eRsACK.ER_BUSY;
                        this.ArrAF[(int)this.iAFaktiv] = slot;
                        break;
                    }
                }
            }
            // A finished exchange stores in the slot the reply up to CR, the result and one used
            // try, and clears the slot's busy flag.
            if (this.ArrAF[(int)this.iAFaktiv].bAFisActive)
            {
                if (this.DoCheckAntwort(700))
                {
                    tPivotAF slot = this.ArrAF[(int)this.iAFaktiv];
                    slot.bAFisActive = false;
                    slot.sAFEmpfang = this.GetAntwort();
                    slot.bAFBusy = false;
                    slot.eAFAck = this.eAck;
                    slot.iAFretry--;
                    this.ArrAF[(int)this.iAFaktiv] = slot;
                    // EAF_ABFR_KR replies other than empty or ERROR are parsed by the keyboard
                    // type of the device: KR takes the number before the first space, SI the
                    // second integer, TIKP hexadecimal byte pairs, and KRE six hex bytes plus a
                    // flag.
                    if (this.iAFaktiv == eRsAF.EAF_ABFR_KR)
                    {
                        string sAFEmpfang = this.ArrAF[(int)this.iAFaktiv].sAFEmpfang;
                        if ((sAFEmpfang.Length > 0) && (sAFEmpfang != "ERROR"))
                        {
                            GARVATRO.DeviceList.DeviceKeyboard keyboardByName = DeviceFactory.DeviceList.getKeyboardByName(DeviceFactory.DeviceList.Devices[(iErgoIndex)].KeyboardName);
                            if (keyboardByName.Valid)
                            {
                                if (keyboardByName.UseKR)
                                {
                                    try
                                    {
                                        // Conversion errors are dropped, leaving KRBitState
                                        // unchanged.
                                        int bitState = 0;
                                        if (sAFEmpfang.IndexOf(" ") > -1)
                                        {
                                            bitState = Convert.ToInt32(sAFEmpfang.Substring(0, sAFEmpfang.IndexOf(" ")));
                                        }
                                        else
                                        {
                                            bitState = Convert.ToInt32(sAFEmpfang);
                                        }
                                        this.KRBitState = bitState;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else if (keyboardByName.UseSI)
                                {
                                    int startIndex = 0;
                                    // The first integer is skipped and the position moved past its
                                    // separator before the second one is read.
                                    Globals.ExtractIntegerValue(ref startIndex, ref sAFEmpfang);
                                    startIndex += 1;
                                    this.KRBitState = Globals.ExtractIntegerValue(ref startIndex, ref sAFEmpfang);
                                }
                                else if (keyboardByName.UseTIKP)
                                {
                                    try
                                    {
                                        string s = sAFEmpfang;
                                        byte wheel = 0;
                                        // Wheel and keys stay 0 when
                                        // DeviceFactory.Instance.EventVersion is set, and panels
                                        // need a reply of at least 6 characters. Example: 0A0103
                                        // gives wheel 10, keys 1 and panels 3.
                                        if (!DeviceFactory.Instance.EventVersion)
                                        {
                                            wheel = Convert.ToByte(s.Substring(0, 2), 16);
                                        }

                                        byte keys = 0;
                                        if (!DeviceFactory.Instance.EventVersion)
                                        {
                                            keys = Convert.ToByte(s.Substring(2, 2), 16);
                                        }

                                        byte panels = 0;
                                        if (s.Length >= 6)
                                        {
                                            panels = Convert.ToByte(s.Substring(4, 2), 16);
                                        }

                                        if (wheel != this.TIKPWheel)
                                        {
                                            this.TIKPWheel = wheel;
                                        }

                                        if (keys != this.TIKPKeys)
                                        {
                                            this.TIKPKeys = keys;
                                        }

                                        if (panels != this.TIKPPanels)
                                        {
                                            this.TIKPPanels = panels;
                                        }

                                        // The parsed bytes go to the classic Bluetooth device,
                                        // including for its key lights.
                                        if (this.zalvevexDevice != null)
                                        {
                                            this.zalvevexDevice.updateKeyLight(TIKPWheel, TIKPKeys);
                                            this.zalvevexDevice.Keys = TIKPKeys;
                                            this.zalvevexDevice.Wheel = TIKPWheel;
                                            this.zalvevexDevice.Panels = TIKPPanels;
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        DeviceFactory.Platform.TraceWriteLine("PivotObject.AFbearbeiten() -> " + exception.Message + "\r\n" + exception.StackTrace);
                                    }
                                }
                                else if (keyboardByName.UseKRE)
                                {
                                    try
                                    {
                                        string reply = sAFEmpfang;
                                        for (int j = 0; j < 6; j++)
                                        {
                                            this.KREBytes[j] = Convert.ToByte(reply.Substring(j * 2, 2), 16);
                                        }
                                        // The flag is set when the character after the first space
                                        // is 1, and stays set until getKREIsNew reads it.
                                        this.KREisNew = this.KREisNew || (reply.Substring(reply.IndexOf(" ") + 1, 1) == "1");
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                        this.iAFaktiv = eRsAF.EAF_NONE;
                    }
                    // Consecutive timeouts are counted, except for EAF_TEST; any other result
                    // resets the count.
                    if (this.ArrAF[(int)this.iAFaktiv].eAFAck == eRsACK.ER_TO)
                    {
                        if (this.iAFaktiv != eRsAF.EAF_TEST)
                        {
                            this.iAFCntTimeout++;
                        }
                    }
                    else
                    {
                        this.iAFCntTimeout = 0;
                    }
                    // A timeout or ERROR with tries left re-arms the slot with the remaining
                    // count. Example: armed with 2, a first timeout leaves 1 and re-arms, and a
                    // second leaves 0 and stays ER_TO.
                    if (((this.ArrAF[(int)this.iAFaktiv].eAFAck == eRsACK.ER_TO) || (this.ArrAF[(int)this.iAFaktiv].eAFAck == eRsACK.ER_ERROR)) && (this.ArrAF[(int)this.iAFaktiv].iAFretry > 0))
                    {
                        this.AFsetzen(this.iAFaktiv, this.ArrAF[(int)this.iAFaktiv].sAFSend, this.ArrAF[(int)this.iAFaktiv].iAFretry);
                    }
                    // An ACKed BR command switches the local port to the rate after BR and pauses
                    // 200 ms. A BR with the first table rate also resets iHighBaudIdx.
                    if (((this.ArrAF[(int)this.iAFaktiv].eAFAck == eRsACK.ER_ACK) && (this.ArrAF[(int)this.iAFaktiv].sAFSend != null)) && ((this.ArrAF[(int)this.iAFaktiv].sAFSend.Length >= 2) && (this.ArrAF[(int)this.iAFaktiv].sAFSend.Substring(0, 2) == "BR")))
                    {
                        int baudrate = Globals.StringToIntBin(this.ArrAF[(int)this.iAFaktiv].sAFSend.Substring(2));
                        this.SetBaud(baudrate);
                        if (baudrate == Consts.iBaudArr[0])
                        {
                            iHighBaudIdx = 0;
                        }
                        this.SetSleep(200);
                    }
                    // After any answered RS, whatever its result, the port returns to the first
                    // table rate and pauses for WaitAfterRS.
                    if ((this.ArrAF[(int)this.iAFaktiv].sAFSend != null) && (this.ArrAF[(int)this.iAFaktiv].sAFSend.Length >= 2)
                        && (this.ArrAF[(int)this.iAFaktiv].sAFSend.Substring(0, 2) == "RS")) 
                    {
                        iHighBaudIdx = 0;
                        this.SetBaud(Consts.iBaudArr[iHighBaudIdx]);
                        Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
                        this.SetSleep(device.WaitAfterRS);
                    }
                }
            }
            else
            {
                // With no slot on the line it still polls, so DoCheckAntwort runs and iIdleTime
                // stays current.
                this.DoCheckAntwort(700);
            }
            // Recognition and setup run here under the reentrance guard, so their AFisBusy calls
            // only read slot states.
            if (this.iErkennungStep > 0)
            {
                this.HandleGeraeteErkennung();
            }
            this.HandleTrainingsInit();
            this.bAFreentrance = false;
            return this.ArrAF[(int)this.iAFaktiv].bAFisActive;
        }

        /// <summary>
        /// Locking also drains the queue: it polls until no slot is on the line, so the exchange in
        /// flight completes before the caller uses the port directly. Unlocking only clears the
        /// flag.
        /// </summary>
        public void AFsperren(bool bSperren)
        {
            this.bAF_Sperre = bSperren;
            if (this.bAF_Sperre)
            {
                do
                {
                } while (AFbearbeiten());
            }
        }

        /// <summary>
        /// Arms a slot, replacing what it held. iMaxtry is the number of sends, and 0 acts like 1.
        /// </summary>
        public void AFsetzen(eRsAF iAF, string sKommando, int iMaxtry)
        {
            tPivotAF slot = this.ArrAF[(int)iAF];
            slot.sAFSend = sKommando;
            slot.sAFEmpfang = "";
            slot.bAFBusy = true;
            slot.eAFAck = eRsACK.ER_WAIT;
            slot.iAFretry = iMaxtry;
            this.ArrAF[(int)iAF] = slot;
        }

        /// <summary>
        /// Blocks, polling once per millisecond, until the slot is answered; the slot can only
        /// start while the queue is unlocked.
        /// </summary>
        public eRsACK AFstartandwait(eRsAF iAF, string sKommando, int iMaxtry)
        {
            this.AFsetzen(iAF, sKommando, iMaxtry);
            while (this.AFisBusy(iAF))
            {
                DeviceFactory.Platform.Sleep(1);
            }
            return this.AFgetResult(iAF);
        }

        /// <summary>
        /// Drops a slot's request and result, so callers see ER_NONE.
        /// </summary>
        public void AFruecksetzen(eRsAF iAF)
        {
            tPivotAF slot = this.ArrAF[(int)iAF];
            slot.bAFBusy = false;
            slot.eAFAck = eRsACK.ER_NONE;
            this.ArrAF[(int)iAF] = slot;
        }

        /// <summary>
        /// Lets the caller set the result, as HandleTrainingsInit does with ER_ERROR to start the
        /// rate stepping.
        /// </summary>
        public void AFruecksetzen(eRsAF iAF, eRsACK NewErg)
        {
            tPivotAF slot = this.ArrAF[(int)iAF];
            slot.bAFBusy = false;
            slot.eAFAck = NewErg;
            this.ArrAF[(int)iAF] = slot;
        }

        /// <summary>
        /// Polls the queue before answering, so busy-wait loops on it drive the exchange forward.
        /// </summary>
        public bool AFisBusy(eRsAF iAF)
        {
            this.AFbearbeiten();
            return this.ArrAF[(int)iAF].bAFBusy;
        }

        public eRsACK AFgetResult(eRsAF iAF)
        {
            return this.ArrAF[(int)iAF].eAFAck;
        }


        public string AFgetAntwort(eRsAF iAF)
        {
            return this.ArrAF[(int)iAF].sAFEmpfang;
        }

        /// <summary>
        /// Blocking also stops a recognition that is running.
        /// </summary>
        public void GeraeteErkennungSperren(bool bSperren)
        {
            this.bGE_Sperre = bSperren;
            if (bSperren)
            {
                this.GeraeteErkennungStoppen();
            }
        }

        /// <summary>
        /// Starts recognition if a port is configured and recognition is not blocked, reopening a
        /// closed port first, and runs the first steps at once. Returns whether it started.
        /// </summary>
        public bool GeraeteErkennungStarten(char chInfo)
        {
            bool started = false;
            if ((((this.iComPortInfo > 0) || this.isBluetoothDevice()) || this.isBluetoothSmartDevice()) || this.isANTDevice())
            {
                if (!this.bGE_Sperre)
                {
                    if (!this.rPort.bIsOpen)
                    {
                        if (this.isBluetoothDevice())
                        {
                            this.OpenPortBT(this.BluetoothAddress(), false);
                        }
                        else if (this.isBluetoothSmartDevice())
                        {
                            this.OpenPortBT(this.BluetoothAddress(), true);
                        }
                        else if (this.isANTDevice())
                        {
                            this.OpenPortANT(0);
                        }
                        else
                        {
                            this.OpenPort(this.iComPortInfo);
                        }
                    }
                    if (this.rPort.bIsOpen)
                    {
                        this.iErkennungStep = 1;
                        this.HandleGeraeteErkennung();
                        started = true;
                    }
                }
            }
            return started;
        }

        public void GeraeteErkennungStoppen()
        {
            // Step 0 stops the machine; AFbearbeiten only calls HandleGeraeteErkennung while the
            // step is positive.
            this.iErkennungStep = 0;
        }

        /// <summary>
        /// Stores a set point after fitting it to the device. Index 0 is cut to the class step
        /// width and limits and converted by ChkStufe2Power; index 1 is rounded to tens and held
        /// within the class incline range; index 2 is taken as is. bSetzeAuchAltSollwert also sets
        /// iSollwertLast, from which the manual-change check in NeueDaten starts. Other indexes are
        /// ignored.
        /// </summary>
        public void SetzeSollwert(char chPos, int iSW, int iWert, bool bSetzeAuchAltSollwert = false)
        {
            if (iSW == 0)
            {
                // Values of 0 or below are stored unchanged.
                if (iWert > 0)
                {
                    iWert = this.AnpassungStufeValue(iWert);
                    iWert = this.ChkStufe2Power(iWert);
                }
                this.iSollwert[iSW] = iWert;
                if (bSetzeAuchAltSollwert)
                {
                    this.iSollwertLast[iSW] = iWert;
                }
            }
            else if (iSW == 1)
            {
                if (iWert != -127)//iSollwert[1] has init -127
                {
                    // Example: 47 becomes Globals.Round(4.7, 0) × 10 before the limits are
                    // applied.
                    iWert = ((int)Globals.Round((double)(((double)iWert) / 10.0), 0)) * 10;

                    Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
                    DeviceClass @class = DeviceFactory.DeviceList.getClassByName(device.ClassName);
                    if (iWert < @class.MinInclination)
                    {
                        iWert = (int)@class.MinInclination;
                    }
                    if (iWert > @class.MaxInclination)
                    {
                        iWert = (int)@class.MaxInclination;
                    }
                }
                this.iSollwert[iSW] = iWert;
                if (bSetzeAuchAltSollwert)
                {
                    this.iSollwertLast[iSW] = iWert;
                }
            }
            else if (iSW == 2)
            {
                this.iSollwert[iSW] = iWert;
                if (bSetzeAuchAltSollwert)
                {
                    this.iSollwertLast[iSW] = iWert;
                }
            }
        }

    
        /// <summary>
        /// Queues the next round of polling and set-point commands; NeueDaten calls it again after
        /// a power mismatch. It only acts on an open port, and with 4 or more consecutive timeouts
        /// or no known ID it starts recognition instead.
        /// </summary>
        public void StarteAbfrage()
        {
            Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
            DeviceClass @class = DeviceFactory.DeviceList.getClassByName(device.ClassName);
            if (this.rPort.bIsOpen)
            {
                this.HandleTrainingsInit();
                if ((this.iAFCntTimeout < 4) && (this.sGeraeteID != ""))
                {
                    if (!this.isBluetoothDevice() && !this.isBluetoothSmartDevice() && !this.isANTDevice())
                    {
                        // A serial device that should run above 9600 but sits at 9600 or less gets
                        // a new setup, which steps its rate up.
                        if ((device.Baudrate > 0x2580) && (this.AktBaudrate() <= 0x2580))
                        {
                            this.bNeedInit = true;
                        }
                    }
                    if (@class.DeviceTypeEnum == Common.DeviceType.dtLaufband)
                    {
                        // MA and MAP at standstill: when the time value FWerte[6] grows by exactly
                        // 1 between rounds, FWerte[14] and the speed set point are set to 1, so PS
                        // 1 goes out below; any other change takes a new reference.
                        if ((device.RSID == "MA") || (device.RSID == "MAP"))
                        {
                            if (this.FWerte[2] > 0)
                            {
                                this.iLastMAPzeit = -1;
                            }
                            if (this.FWerte[2] == 0)
                            {
                                if (this.iLastMAPzeit == -1)
                                {
                                    this.iLastMAPzeit = this.FWerte[6];
                                }
                                if (this.FWerte[6] != this.iLastMAPzeit)
                                {
                                    if (this.FWerte[6] == (this.iLastMAPzeit + 1))
                                    {
                                        this.FWerte[14] = 1;
                                        this.iSollwert[0] = 1;
                                    }
                                    else
                                    {
                                        this.iLastMAPzeit = -1;
                                    }
                                }
                            }
                        }
                        bool speedChanged = (this.iSollwert[0] > 0) && (this.iSollwert[0] != this.FWerte[2]);
                        bool inclineChanged = (this.iSollwert[1] != -127) && (this.iSollwert[1] != this.FWerte[11]);
                        int inclineOffset = 0;
                        if (device.RSID == "MA")
                        {
                            inclineOffset = -1;
                        }
                        else
                        {
                            inclineOffset = 0;
                        }
                        this.bSWsperre[1] = false;
                        // While FWerte[14] is 0, only ST is sent, and set points wait.
                        if (this.FWerte[14] == 0)
                        {
                            this.AFsetzen(eRsAF.EAF_ABFRAGE, "ST", 1);
                            return;
                        }
                        // Speed goes first. A pending incline is held back with bSWsperre[1] and
                        // sent in a later round, once the speed set point matches the measured
                        // speed.
                        if (speedChanged)
                        {
                            string sKommando = "PS " + this.iSollwert[0].ToString();
                            this.AFsetzen(eRsAF.EAF_ABFRAGE, sKommando, 1);
                            if (inclineChanged)
                            {
                                this.bSWsperre[1] = true;
                            }
                        }
                        else
                        {
                            if (inclineChanged)
                            {
                                // iSollwert[1] / 10 is integer division done before Globals.Round,
                                // and for MA inclineOffset lowers the result by 1. Example: 50 gives "PI 5",
                                // or "PI 4" for MA.
                                string inclineCommand = "PI " + ((int)(Globals.Round((double)(this.iSollwert[1] / 10), 0) + inclineOffset)).ToString();
                                this.AFsetzen(eRsAF.EAF_ABFRAGE, inclineCommand, 1);
                            }
                            else
                            {
                                this.AFsetzen(eRsAF.EAF_ABFRAGE, "ST", 1);
                            }
                            return;
                        }
                    }
                    else if (@class.DeviceTypeEnum == Common.DeviceType.dtRuderGeraet)
                    {
                        // Rowing devices get ST without a set point and PW with one, plus ES3 in
                        // the same round.
                        if (this.iSollwert[0] == 0)
                        {
                            this.AFsetzen(eRsAF.EAF_ABFRAGE, "ST", 1);
                        }
                        else
                        {
                            string powerCommand = "PW " + this.iSollwert[0].ToString();
                            this.AFsetzen(eRsAF.EAF_ABFRAGE, powerCommand, 1);
                        }
                        this.AFsetzen(eRsAF.EAF_ABFR_ES3, "ES3", 1);
                        this.FRegelWert = 0x6f;
                    }
                    else
                    {
                        string command;
                        // Devices with the SpeedOverride feature pass the speed set point to a
                        // Bluetooth Smart device directly.
                        if (device.Features.SpeedOverride && this.isBluetoothSmartDevice())
                        {
                            if (this.smartDevice != null)
                            {
                                this.smartDevice.SpeedOverride = this.iSollwert[2];
                            }
                        }
                        if (@class.DeviceTypeEnum == Common.DeviceType.dtPitchCrossTrainer)
                        {
                            // Example: iSollwert[1] 50 gives PH 16. The -127 start value gives PH
                            // -1, because the division truncates -12.7 to -12. NeueDaten undoes
                            // the +11 on ES4 values.
                            command = "PH " + ((this.iSollwert[1] / 10) - -11).ToString();
                            this.AFsetzen(eRsAF.EAF_ABFR_ES4, command, 1);
                        }
                        // ST is sent at set point 0, except for IDs "-" and "KX", which get PW 0
                        // instead.
                        if (((this.iSollwert[0] == 0) && (this.sGeraeteID != "-")) && (this.sGeraeteID != "KX"))
                        {
                            this.AFsetzen(eRsAF.EAF_ABFRAGE, "ST", 1);
                        }
                        else
                        {
                            command = "PW " + this.iSollwert[0].ToString();
                            this.AFsetzen(eRsAF.EAF_ABFRAGE, command, 1);
                        }
                        if (device.Features.SupportsES1AndES2)
                        {
                            this.AFsetzen(eRsAF.EAF_ABFR_ES1, "ES1", 1);
                        }
                        if (device.Features.SupportsSI4711)
                        {
                            // SI4711 is queued only when ES1 is not pending; the AFisBusy call
                            // also drives the queue.
                            if (!this.AFisBusy(eRsAF.EAF_ABFR_ES1))
                            {
                                this.AFsetzen(eRsAF.EAF_ABFRRPM, "SI4711", 1);
                            }
                        }
                        else
                        {
                            this.FRegelWert = 0x6f;
                            // For RSID "-" or "KX", FRegelWert is set from rpm FWerte[1] and power
                            // FWerte[4]: 0 above 120 rpm or above 80 + power × 40 / 50, 511 below
                            // 20 + power × 71 / 400, else 111. Example: power 100 gives the limits
                            // 37 and 120, so 30 rpm gives 511 and 60 rpm gives 111.
                            if ((device.RSID == "-") || (device.RSID == "KX"))
                            {
                                int power = this.FWerte[4];
                                int rpm = this.FWerte[1];
                                if (rpm > 0x78)
                                {
                                    this.FRegelWert = 0;
                                    return;
                                }
                                if (rpm > (80 + ((power * 40) / 50)))
                                {
                                    this.FRegelWert = 0;
                                    return;
                                }
                                if (rpm < (20 + ((power * 0x47) / 400)))
                                {
                                    this.FRegelWert = 0x1ff;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Recognition is started unless one is already running.
                    if (this.iErkennungStep <= 0)
                    {
                        this.GeraeteErkennungStarten('A');
                    }
                }
            }
        }

        /// <summary>
        /// Parses integers from a reply line into iRohWerte and counts them in Index. Separators
        /// are tab, CR, LF and colon; a semicolon counts as a colon and sets bRecovery. Returns -1
        /// for a line ending after iMaxRohIndex - 1 or iMaxRohIndex + 1 values, -199 for an empty
        /// line or one that goes on past iMaxRohIndex + 1 values, and -98 after any other separator
        /// character.
        /// </summary>
        private int ExtractRohwerte(string sAktEmpfang, int iMaxRohIndex, ref int[] iRohWerte, ref int Index, out bool bRecovery)
        {
            bRecovery = false;
            Index = 0;
            char ch;
            int iPos = 0;
            ch = '\0';
            // An empty reply or a lone CR gives -199 with no values.
            if ((sAktEmpfang == "") || (sAktEmpfang == "\r"))
            {
                return -199;
            }
            while (iPos >= 0)
            {
                iRohWerte[Index] = Globals.ExtractIntegerValue(ref iPos, ref sAktEmpfang);
                if (iPos >= 0)
                {
                    ch = sAktEmpfang[iPos];
                    if (ch == ';')
                    {
                        bRecovery = true;
                        ch = ':';
                    }
                    switch (ch)
                    {
                        case '\t':
                        case '\r':
                        case '\n':
                        case ':':
                            break;

                        default:
                            iPos = -99;
                            break;
                    }
                    iPos++;
                }
                Index++;
                // With iMaxRohIndex 8, a line may carry 7 or 9 values. Example: seven
                // tab-separated numbers ending in CR give Index 7 and -1. NeueDaten tells the
                // short form by Index below 8.
                if (((Index == ((iMaxRohIndex + 1) - 2)) && (iPos > 0)) && ((ch == '\r') || (ch == '\n')))
                {
                    iPos = -1;
                }
                if (((Index == (iMaxRohIndex + 1)) && (iPos > 0)) && ((ch == '\r') || (ch == '\n')))
                {
                    iPos = -1;
                }
                else if ((Index == (iMaxRohIndex + 1)) && (iPos > 0))
                {
                    iPos = -199;
                }
            }
            return iPos;
        }

        /// <summary>
        /// Takes finished replies out of the data slots, parses them and returns true when a new
        /// value set was accepted and copied to FDaten. The main EAF_ABFRAGE reply is handled by
        /// device type; for a rowing device the set is accepted only with its ES3 reply. ES4, ES1
        /// and SI4711 replies update side values.
        /// </summary>
        public bool NeueDaten()
        {
            int[] iRohWerte = new int[10];
            int num;
            int index = 0;
            int actualValue;
            int lastValue;
            bool recovery;
            bool newData = false;
            string sAktEmpfang;
            bool dataAccepted = false;
            recovery = false;
            Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
            DeviceClass @class = DeviceFactory.DeviceList.getClassByName(device.ClassName);
            if (this.AFgetResult(eRsAF.EAF_ABFRAGE) == eRsACK.ER_DATEN)
            {
                // A new main reply resets the manual-change results. The slot is cleared so the
                // same reply is not parsed twice.
                this.iWertEingriff[0] = -1;
                this.iWertEingriff[1] = -1;
                sAktEmpfang = this.AFgetAntwort(eRsAF.EAF_ABFRAGE) + "\r";
                this.AFruecksetzen(eRsAF.EAF_ABFRAGE);
                num = this.ExtractRohwerte(sAktEmpfang, 8, ref iRohWerte, ref index, out recovery);
                if (num == -1)
                {
                    if (@class.DeviceTypeEnum == Common.DeviceType.dtRuderGeraet)
                    {
                        for (int m = 0; m < 10; m++)
                        {
                            // Rowing devices keep the raw values for the ES3 branch, and the main
                            // reply is not accepted by itself. A power that differs from a set
                            // point at or above the class minimum counts as a mismatch.
                            this.FRohwerteHelp[m] = iRohWerte[m];
                        }
                        dataAccepted = false;
                        if ((this.iSollwert[0] >= @class.MinValue) && (this.iSollwert[0] != iRohWerte[4]))
                        {
                            dataAccepted = false;
                            this.FPowerFehler++;
                            // More than 3 mismatches in a row request a new setup and restart the
                            // count at 1, and the round is queued again at once.
                            if (this.FPowerFehler > 3)
                            {
                                this.FPowerFehler = 1;
                                this.bNeedInit = true;
                            }
                            this.StarteAbfrage();
                        }
                    }
                    else if (@class.DeviceTypeEnum == Common.DeviceType.dtLaufband)
                    {
                        dataAccepted = true;
                        if (this.FRecovery > 0)
                        {
                            this.FRecovery = 0;
                        }
                        if (recovery)
                        {
                            this.FRecovery = 1;
                        }
                        // Previous speed and incline are kept for the manual-change check before
                        // FWerte is cleared.
                        int lastSpeed = this.FWerte[2];
                        int lastIncline = this.FWerte[11];
                        for (int n = 0; n < 0x16; n++)
                        {
                            this.FWerte[n] = 0;
                        }
                        for (num = 0; num < 10; num++)
                        {
                            // Raw fields map into FWerte through Consts.cRSMAPPING_LB; an entry of
                            // -1 or below drops the field.
                            if (Consts.cRSMAPPING_LB[num] > -1)
                            {
                                this.FWerte[Consts.cRSMAPPING_LB[num]] = iRohWerte[num];
                            }
                        }

                        // For a short reply of fewer than 8 values, indexes 14 and 13 are filled
                        // from speed and incline. On MA the incline is raised by 1 first,
                        // mirroring the -1 offset in the PI command.
                        if (index < 8)
                        {                            
                            if (device.RSID == "MA")
                            {
                                this.FWerte[11]++;
                            }
                            this.FWerte[14] = this.FWerte[2];
                            this.FWerte[13] = this.FWerte[11];
                        }

                        // Inclines are scaled by 10 to match iSollwert[1], which is kept in tens.
                        // Example: 5 becomes 50.
                        this.FWerte[11] = this.FWerte[11]*10;
                        this.FWerte[13] = this.FWerte[13]*10;
                        if (this.FWerte[2] == 0)
                        {
                            this.FWerte[1] = 0;
                        }
                        else
                        {
                            this.FWerte[1] = this.FWerte[14];
                        }

                        for (num = 0; num < 2; num++)
                        {
                            if (num == 0)
                            {
                                actualValue = this.FWerte[2];
                            }
                            else
                            {
                                actualValue = this.FWerte[11];
                            }
                            if (num == 0)
                            {
                                lastValue = lastSpeed;
                            }
                            else
                            {
                                lastValue = lastIncline;
                            }
                            int noTarget = -127;
                            if (num == 0)
                            {
                                noTarget = 0;
                            }
                            // 0 (index 0) and -127 (index 1) are the markers for no target. A
                            // target still held back by bSWsperre is not sent yet, so the device
                            // cannot show it and differing is no manual change.
                            if (!this.bSWsperre[num] && (((actualValue != this.iSollwert[num]) && (this.iSollwert[num] != noTarget)) || (((this.iSollwertLast[num] != noTarget) && (this.iSollwert[num] != noTarget)) && ((lastValue != this.iSollwertLast[num]) && (actualValue != this.iSollwert[num])))))
                            {
                                // The value reported as changed is the current one when FWerte[14]
                                // is 0 and the current value is non-zero; otherwise it is the
                                // previous measured value.
                                if ((this.FWerte[14] == 0) && (actualValue != 0))
                                {
                                    this.iWertEingriff[num] = actualValue;
                                }
                                else
                                {
                                    this.iWertEingriff[num] = lastValue;
                                }
                            }
                            // iSollwertLast follows iSollwert unless the check is blocked, so a
                            // held-back incline stays pending.
                            if (!this.bSWsperre[num])
                            {
                                this.iSollwertLast[num] = this.iSollwert[num];
                            }
                        }
                    }
                    else
                    {
                        dataAccepted = true;
                        if (this.FRecovery > 0)
                        {
                            this.FRecovery = 0;
                        }
                        if (recovery)
                        {
                            this.FRecovery = 1;
                        }
                        for (int j = 0; j < 0x16; j++)
                        {
                            this.FWerte[j] = 0;
                        }
                        for (num = 0; num < 10; num++)
                        {
                            this.FWerte[num] = iRohWerte[num];
                        }
                        // For other devices, a power that differs from its set point rejects the
                        // reply as for rowing; otherwise the extra values are derived.
                        if ((this.iSollwert[0] >= @class.MinValue) && (this.iSollwert[0] != this.FWerte[4]))
                        {
                            dataAccepted = false;
                            this.FPowerFehler++;
                            if (this.FPowerFehler > 3)
                            {
                                this.FPowerFehler = 1;
                                this.bNeedInit = true;
                            }
                            this.StarteAbfrage();
                        }
                        else
                        {
                            this.FWerte[14] = this.FWerte[2];
                            // Inclines come from ES4 fields 5 and 4 as (value - 11) × 10, the
                            // inverse of the PH command. ES4 is parsed further down, so these come
                            // from the previous ES4 reply. Example: 16 gives 50.
                            this.FWerte[11] = ((this.FDatenES4[5] + -11) * 10);
                            this.FWerte[13] = ((this.FDatenES4[4] + -11) * 10);
                            // Power fields 4 and 8 are converted back to levels. Example for
                            // dtTrainer: 1500 gives (1500 + 7) / 15 = 100.
                            this.FWerte[4] = this.ChkPower2Stufe(this.FWerte[4]);
                            this.FWerte[8] = this.ChkPower2Stufe(this.FWerte[8]);
                        }
                    }
                }
            }
            if (this.AFgetResult(eRsAF.EAF_ABFR_ES3) == eRsACK.ER_DATEN)
            {
                sAktEmpfang = this.AFgetAntwort(eRsAF.EAF_ABFR_ES3) + "\r";
                this.AFruecksetzen(eRsAF.EAF_ABFR_ES3);
                // ES3 carries 8 or 10 values (iMaxRohIndex 9) and is used only for rowing devices.
                num = this.ExtractRohwerte(sAktEmpfang, 9, ref iRohWerte, ref index, out recovery);
                if ((num == -1) && (@class.DeviceTypeEnum == Common.DeviceType.dtRuderGeraet))
                {
                    dataAccepted = true;
                    if (this.FRecovery > 0)
                    {
                        this.FRecovery = 0;
                    }
                    if (recovery)
                    {
                        this.FRecovery = 1;
                    }
                    int lastStrokes = this.FWerte[18];
                    int speed = this.FWerte[2];
                    for (int k = 0; k < 0x16; k++)
                    {
                        this.FWerte[k] = 0;
                    }
                    for (num = 0; num < 10; num++)
                    {
                        // Unlike cRSMAPPING_LB, this mapping is used without a -1 check, so each
                        // of its ten entries must be an index below 22.
                        this.FWerte[Consts.cRSMAPPING_RUDER[num]] = iRohWerte[num];
                    }
                    // Power comes from the main reply kept in FRohwerteHelp, not from ES3.
                    this.FWerte[4] = this.ChkPower2Stufe(this.FRohwerteHelp[4]);
                    int strokeRate = this.FWerte[0x15];
                    // strokeSpeed is three times strokeRate (× 180 / 60). Example: 20 gives 60.
                    int strokeSpeed = (strokeRate * 180) / 60;
                    // A rise of the counter in FWerte[0x12] counts as a new stroke. If the device
                    // reports 0 for strokeRate, it is instead taken as 60 times the seconds since the
                    // previous stroke, with DateTime ticks of 100 ns. Example: 2 s gives 120, and
                    // then strokeSpeed is 360.
                    if (this.FWerte[0x12] > lastStrokes)
                    {
                        if ((strokeRate == 0) && (this.lastStroke > 0L))
                        {
                            strokeRate = (int)Math.Round((double)(((60.0 * (DateTime.Now.Ticks - this.lastStroke))) / 10000000.0));
                            strokeSpeed = (strokeRate * 180) / 60;
                        }
                        speed = strokeSpeed;
                        this.lastStroke = DateTime.Now.Ticks;
                    }
                    else if (this.lastStroke > 0L)
                    {
                        // With no new stroke for more than 4 s (40,000,000 ticks), speed goes to
                        // 0.
                        if ((DateTime.Now.Ticks - this.lastStroke) > 40000000L)
                        {
                            speed = 0;
                        }
                    }
                    // Only class RUDER400 uses the stroke-derived speed and rate; other rowing
                    // classes keep the speed from the main reply.
                    if (@class.Name == "RUDER400")
                    {
                        this.FWerte[2] = speed;
                        this.FWerte[0x15] = strokeRate;
                    }
                    else
                    {
                        this.FWerte[2] = this.FRohwerteHelp[2];
                    }
                    this.FWerte[14] = this.FWerte[2];
                    if (this.FWerte[2] == 0)
                    {
                        this.FWerte[1] = 0;
                    }
                    else
                    {
                        this.FWerte[1] = this.FWerte[14];
                    }
                }
            }
            if (dataAccepted)
            {
                // A pulse change resets the unchanged count, except right after InitDaten, when
                // the changed value is shown as 0 once and the count jumps to 10. Unchanged values
                // count up to 10, after which devices with NoZeroOnNoPulse show a pulse above 1 as
                // 1. Example: after InitDaten, 80 arrives and shows 0, and with the feature the
                // next unchanged 80 shows 1.
                if (this.FWerte[0] != this.LastPulsWert)
                {
                    this.LastPulsWert = this.FWerte[0];
                    if (this.AnzLastPuls < 0x3e7)
                    {
                        this.AnzLastPuls = 0;
                    }
                    else
                    {
                        this.AnzLastPuls = 10;
                        this.FWerte[0] = 0;
                    }
                }
                else if (this.AnzLastPuls < 10)
                {
                    this.AnzLastPuls++;
                }
                else if (device.Features.NoZeroOnNoPulse && (this.FWerte[0] > 1))
                {
                    this.FWerte[0] = 1;
                }
                // Example: 12 and 30 give 750.
                this.FWerte[6] = (this.FWerte[6] * 60) + this.FWerte[7];

                for (num = 0; num < 0x16; num++)
                {
                    this.FDaten[num] = this.FWerte[num];
                }

                // A treadmill with a speed target shows the targets for speed and incline instead
                // of the measured values.
                if ((@class.DeviceTypeEnum == Common.DeviceType.dtLaufband) && (this.iSollwert[0] > 0))
                {
                    this.FDaten[2] = this.iSollwert[0];
                    this.FDaten[11] = this.iSollwert[1];
                }
                // An accepted set ends a run of power mismatches.
                this.FPowerFehler = 0;
                newData = true;
            }
            if (this.AFgetResult(eRsAF.EAF_ABFR_ES4) == eRsACK.ER_DATEN)
            {
                sAktEmpfang = this.AFgetAntwort(eRsAF.EAF_ABFR_ES4);
                this.AFruecksetzen(eRsAF.EAF_ABFR_ES4);
                num = 0;
                // ES4 holds eight integers, each followed by one separator.
                for (int i = 0; i <= 7; i++)
                {
                    this.FDatenES4[i] = Globals.ExtractIntegerValue(ref num, ref sAktEmpfang);
                    num++;
                }
            }
            if (this.AFgetResult(eRsAF.EAF_ABFR_ES1) == eRsACK.ER_DATEN)
            {
                sAktEmpfang = this.AFgetAntwort(eRsAF.EAF_ABFR_ES1);
                this.AFruecksetzen(eRsAF.EAF_ABFR_ES1);
                num = 0;
                // ES1: the first, third and fourth fields are taken and the second is skipped.
                this.Ftrainingmode = Globals.ExtractIntegerValue(ref num, ref sAktEmpfang);
                num++;
                Globals.ExtractIntegerValue(ref num, ref sAktEmpfang);
                num++;
                this.FWarmCoolDown = Globals.ExtractIntegerValue(ref num, ref sAktEmpfang);
                num++;
                this.FRegelWert = Globals.ExtractIntegerValue(ref num, ref sAktEmpfang);
            }
            if (this.AFgetResult(eRsAF.EAF_ABFRRPM) == eRsACK.ER_DATEN)
            {
                sAktEmpfang = this.AFgetAntwort(eRsAF.EAF_ABFRRPM);
                this.AFruecksetzen(eRsAF.EAF_ABFRRPM);
                num = 0;
                // SI4711: the third field becomes FRegelWert.
                Globals.ExtractIntegerValue(ref num, ref sAktEmpfang);
                num++;
                Globals.ExtractIntegerValue(ref num, ref sAktEmpfang);
                num++;
                this.FRegelWert = Globals.ExtractIntegerValue(ref num, ref sAktEmpfang);
            }
            return newData;
        }

        /// <summary>
        /// Reads Signals until two consecutive readings agree, sleeping 10 ms before each reading
        /// that follows a non-zero one. A first reading of 0 returns 0 at once.
        /// </summary>
        private int GetTasten(PivotObject po)
        {
            int iRohSignals;
            int reading = 0;
            do
            {
                if (reading != 0)
                {
                    DeviceFactory.Platform.Sleep(10);
                }
                iRohSignals = reading;
                reading = po.Signals();
            }
            while (reading != iRohSignals);
            return reading;
        }

        /// <summary>
        /// Checks that the single key iTasten (1, 2, 4 or 8) is wired right by reading it under RTS
        /// only, DTR only and both lines. bGueltig means the reading under both lines is exactly
        /// that key; bKorrekt also needs rts keys × 10 + dtr keys to equal the key's expected code.
        /// Example: key 8, read as 8 under RTS and 0 under DTR, gives 80 (0x50), as expected. A
        /// wireless panel passes without testing, and other values fail both.
        /// </summary>
        public void TesteTaste(int iTasten, out bool bGueltig, ref bool bKorrekt)
        {
            bGueltig = false;
            bKorrekt = false;
            if (this.rPort.bFunkPanel)
            {
                bGueltig = true;
                bKorrekt = true;
            }
            else if ((((iTasten == 1) || (iTasten == 2)) || (iTasten == 4)) || (iTasten == 8))
            {
                int code;
                int expectedCode = 0;
                if (iTasten == 1)
                {
                    expectedCode = 11;
                }
                if (iTasten == 2)
                {
                    expectedCode = 2;
                }
                if (iTasten == 4)
                {
                    expectedCode = 4;
                }
                if (iTasten == 8)
                {
                    expectedCode = 0x50;
                }
                this.RTSDTR(true, false);
                DeviceFactory.Platform.Sleep(60);
                int rtsKeys = this.GetTasten(this);
                this.RTSDTR(false, true);
                DeviceFactory.Platform.Sleep(60);
                int dtrKeys = this.GetTasten(this);
                // Both lines end high, the state OpenPortIntern sets.
                this.RTSDTR(true, true);
                DeviceFactory.Platform.Sleep(60);
                int bothKeys = this.GetTasten(this);
                bGueltig = bothKeys == iTasten;
                code = (rtsKeys * 10) + dtrKeys;
                if (bGueltig && (code == expectedCode))
                {
                    bKorrekt = true;
                }
            }
        }

        private string dez2Hex2(int dez)
        {
            return dez.ToString("X");
        }

        /// <summary>
        /// Sets the lines, waits 20 ms and compares the raw bits with iSollSignal, trying once more
        /// after 10 ms. Each reading is appended to s in hex.
        /// </summary>
        private bool TestSignal(PivotObject po, ref string s, bool bRTS, bool bDTR, int iSollSignal)
        {
            po.RTSDTR(bRTS, bDTR);
            DeviceFactory.Platform.Sleep(20);
            int iPort = po.RohSignals(11);
            bool match = iPort == iSollSignal;
            s = s + " $" + this.dez2Hex2(iPort);
            if (!match)
            {
                DeviceFactory.Platform.Sleep(10);
                iPort = po.RohSignals(12);
                match = iPort == iSollSignal;
                s = s + "/" + this.dez2Hex2(iPort);
            }
            return match;
        }

        /// <summary>
        /// Four line patterns must give the raw bits 0xE0, 0, 0xE0 and 0 in that order, and the
        /// chain stops at the first mismatch. On success the wireless key mapping is switched on
        /// and the wired 0x40 checks off. Both lines end high either way.
        /// </summary>
        public bool TesteAufFunkPanel()
        {
            string log = "Funkpaneltest: ";
            bool passed = false;
            if (((this.TestSignal(this, ref log, true, false, 0xe0) && this.TestSignal(this, ref log, false, false, 0)) && this.TestSignal(this, ref log, false, true, 0xe0)) && this.TestSignal(this, ref log, true, true, 0))
            {
                passed = true;
                this.rPort.bRIspezial = false;
                this.rPort.bFunkPanel = true;
                log = log + " OK";
            }
            this.TestSignal(this, ref log, true, true, 0);
            return passed;
        }

        /// <summary>
        /// Cuts the value down to a multiple of the class StepWidth, then clamps it: below 0 to 0,
        /// below MinValue to MinValue, above MaxValue to MaxValue. Example with StepWidth 5 and
        /// MinValue 25: 103 gives 100, 12 gives 25, and 0 also gives 25.
        /// </summary>
        public int AnpassungStufeValue(int iTestStufe)
        {
            Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
            DeviceClass @class = DeviceFactory.DeviceList.getClassByName(device.ClassName);
            iTestStufe = (iTestStufe / @class.StepWidth) * @class.StepWidth;
            if (iTestStufe < 0)
            {
                iTestStufe = 0;
            }
            else if (iTestStufe < @class.MinValue)
            {
                iTestStufe = (int)@class.MinValue;
            }
            else if (iTestStufe > @class.MaxValue)
            {
                iTestStufe = (int)@class.MaxValue;
            }
            return iTestStufe;
        }

        /// <summary>
        /// Rounds to tens through (x + 4) / 10 in integer division, so for positive values a last
        /// digit of 6 to 9 rounds up, then clamps to the class incline range. Example: 46 gives 50,
        /// 45 gives 40, and -14 gives -10.
        /// </summary>
        public int AnpassungSteigungValue(int iTestSteigung)
        {
            Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
            DeviceClass @class = DeviceFactory.DeviceList.getClassByName(device.ClassName);
            iTestSteigung = ((int)Globals.Round((double)((iTestSteigung + 4) / 10), 0)) * 10;
            if (iTestSteigung > @class.MaxInclination)
            {
                iTestSteigung = (int)@class.MaxInclination;
            }
            if (iTestSteigung < @class.MinInclination)
            {
                iTestSteigung = (int)@class.MinInclination;
            }
            return iTestSteigung;
        }

        /// <summary>
        /// Converts levels to power: dtTrainer × 15, dtRuderGeraet × 25, other types unchanged.
        /// Example: level 7 on dtTrainer gives 105.
        /// </summary>
        public int ChkStufe2Power(int iTestStufe)
        {
            Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
            DeviceClass @class = DeviceFactory.DeviceList.getClassByName(device.ClassName);
            switch (@class.DeviceTypeEnum)
            {
                case Common.DeviceType.dtTrainer:
                    return (iTestStufe * 15);

                case Common.DeviceType.dtRuderGeraet:
                    return (iTestStufe * 0x19);
            }
            return iTestStufe;
        }

        /// <summary>
        /// Inverse of ChkStufe2Power, rounding to the nearest level: dtTrainer (p + 7) / 15,
        /// dtRuderGeraet (p + 12) / 25. Example: 110 on dtTrainer gives 7, and 113 gives 8.
        /// </summary>
        public int ChkPower2Stufe(int iTestPower)
        {
            Device device = DeviceFactory.DeviceList.Devices[this.iErgoIndex];
            DeviceClass @class = DeviceFactory.DeviceList.getClassByName(device.ClassName);
            switch (@class.DeviceTypeEnum)
            {
                case Common.DeviceType.dtTrainer:
                    return ((iTestPower + 7) / 15);

                case Common.DeviceType.dtRuderGeraet:
                    return ((iTestPower + 12) / 0x19);
            }
            return iTestPower;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Second and later calls do nothing.
            if (disposed)
                return;

            // Closes with force, so wireless transports are released too.
            ClosePort(true);
            disposed = true;
        }

        public int AktBaudrate()
        {
            return this.GetBaud();
        }

        /// <summary>
        /// Formats ID and VE, plus KI, CA and SN when bAlles is set; SN only appears when
        /// non-empty. storedInfo returns the saved values at once; otherwise it waits up to 2 s (20
        /// × 100 ms) for a running recognition to end.
        /// </summary>
        public string InfoString(bool bAlles, bool storedInfo = false)
        {
            string info = "";
            if (storedInfo)
            {
                info = "ID=" + this.savedID + " VE=" + this.savedVE;
                if (bAlles)
                {
                    info = info + " KI=" + this.savedKI + " CA=" + this.savedCA;
                    if (this.savedSN != "")
                    {
                        info = info + " SN=" + this.savedSN;
                    }
                }
                return info;
            }
            for (int i = 0; (this.iErkennungStep > 0) && (i < 20); i++)
            {
                DeviceFactory.Platform.Sleep(100);
            }
            info = "ID=" + this.sGeraeteID + " VE=" + this.sGeraeteVE;
            if (bAlles)
            {
                info = info + " KI=" + this.sGeraeteKI + " CA=" + this.sGeraeteCA;
                if (this.sGeraeteSN != "")
                {
                    info = info + " SN=" + this.sGeraeteSN;
                }
            }
            return info;
        }

        /// <summary>
        /// Applies the same stored-value choice and wait as InfoString.
        /// </summary>
        public string InfoID(bool storedInfo = false)
        {
            if (storedInfo)
            {
                return this.savedID;
            }
            for (int i = 0; (this.iErkennungStep > 0) && (i < 20); i++)
            {
                DeviceFactory.Platform.Sleep(100);
            }
            return this.sGeraeteID;
        }
    }
}
