/*
 * Keeps one Bluetooth fitness device connected at a fixed address and answers a line-based text
 * command protocol for it. A background loop connects to the device and finds either an ELNERIO
 * service or an FE-C service, plus Device Information and heart rate where present, and subscribes
 * to their notifications. The notification handlers write into shared fields. On every pass the
 * same loop sends any changed power, speed or incline targets, drops the connection on repeated
 * write failures or silence, and, while in CM mode, adds up time, distance and energy. Callers
 * pass commands to WriteFile and collect one reply per command from ReadFile. Commands are
 * answered only once initialisation has finished, and PW/PS/PI change targets only after CM.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using GARVATRO.Device;
using PELLERIX.CommonPCL;
using static GARVATRO.Device.Common;

namespace GARVATRO.Device
{
    /// <summary>
    /// The base class supplies OnPropertyChanged, which the FE-C page properties use. Dispose stops
    /// the background loop and releases the services.
    /// </summary>
    public class BTSmartDevice : PropertyNotifyBase, IDisposable
    {
        #region "Private variables"

        /// <summary>
        /// Multiplies measured power times seconds into _energy. With the default 4, 100 W held for
        /// 1 s adds 400, and the status replies divide _energy by 1000.
        /// </summary>
        double _kjFactor = 4;
        /// <summary>
        /// Ergometer speed in km/h credited at 60 rpm; it scales linearly, so 90 rpm gives 1.5 ×
        /// 21.3 = 31.95 km/h.
        /// </summary>
        double _normSpeed60RPM = 21.3;

        /// <summary>
        /// _power is the last target confirmed or reported, and _newPower is the requested one; the
        /// loop writes whenever the two differ. The default 25 matches the power written during
        /// ELNERIO setup.
        /// </summary>
        int _power;
        int _newPower = 25;
        /// <summary>
        /// Measured power, from the ELNERIO current-power notification or the FE-C trainer page.
        /// </summary>
        double _currentpower;
        double _rpm;
        int _pulse;

        /// <summary>
        /// Tick count of the previous loop pass; each integration step uses the time elapsed since
        /// it.
        /// </summary>
        long lastCalculation;
        double _timeInSeconds = 0;
        double _energy = 0;
        /// <summary>
        /// Treadmill target pair: _newSpeed is requested and _speed is the value in effect. On
        /// ergometers _speed instead holds the speed derived from rpm (ELNERIO) or reported by the
        /// trainer (FE-C), in km/h.
        /// </summary>
        double _speed = 0, _newSpeed;
        double _distance;
        double _currentSpeed;
        double _currentIncline;
        /// <summary>
        /// Treadmill incline pair, used like the speed pair; the loop writes _newIncline when it
        /// differs from _incline.
        /// </summary>
        double _incline = 0, _newIncline;

        /// <summary>
        /// Speed override in tenths of km/h, where -1 means off. _speedOverrideSet remembers the
        /// last value pushed so each override is written to the device once.
        /// </summary>
        int _speedOverride = -1,_speedOverrideSet = -1;

        /// <summary>
        /// Set by CM and cleared by RS. Time, distance and energy grow only while it is true, and
        /// PW/PS/PI store new targets only while it is true.
        /// </summary>
        Boolean inCM = false;

        /// <summary>
        /// Identity strings returned by ID, KI, CA, VE and SN. Each reinitialisation clears them,
        /// and they are then refilled from Device Information (ELNERIO) or from FE-C pages.
        /// </summary>
        string _id = "";
        string _ca = "";
        string _ve = "";
        string _sn = "";
        string _deviceName = "";
        string _deviceType = "";
        /// <summary>
        /// Six bytes, allocated in the constructor. The buttons notification fills them and sets
        /// _newButtonStates; KRE reports both and clears the flag.
        /// </summary>
        byte[] _buttonStates;
        bool _newButtonStates;

        /// <summary>
        /// Filled from the ELNERIO status notification or built from the FE-C target power limits.
        /// Bits 0x1 and 0x2 choose the ES1 power zone, and bits 0x10/0x20 gate treadmill
        /// accumulation.
        /// </summary>
        uint _statusFlags;
        /// <summary>
        /// Tick stamps; _lastRead is refreshed by every ELNERIO-side notification and drives the 10
        /// s silence check.
        /// </summary>
        long _lastRead;
        long _lastWrite;

        Queue<string> inputQueue = new Queue<string>();
        /// <summary>
        /// WriteFile enqueues one reply per call and ReadFile dequeues them in the same order.
        /// </summary>
        Queue<string> outputQueue = new Queue<string>();

        Task worker;
        bool standby = false;
        /// <summary>
        /// The loop runs while this is true; workerExec sets it after its startup delay and Dispose
        /// clears it.
        /// </summary>
        bool canWork;
        /// <summary>
        /// initDone marks a usable connection; fecInitDone marks that FE-C identity is complete;
        /// fecAfterInitDone counts loop passes since then, used to step the FE-C start-up writes.
        /// </summary>
        bool initDone = false;
        bool fecInitDone = false;
        int fecAfterInitDone = 0;

        #endregion

        #region "Properties"

        /// <summary>
        /// Bluetooth address given to the constructor, used for CreateBLEDevice and in every log
        /// entry.
        /// </summary>
        long _portAddress;
        /// <summary>
        /// The connection and its service wrappers. close() disposes and nulls the three services
        /// but leaves _bleDevice, which the next reinitialisation replaces.
        /// </summary>
        IBLEDevice _bleDevice;
        IBLEServiceDevice _hrDevice;
        BLEELNERIODevice _elnerioDevice;

        BLEFECDevice _fecDevice;

        /// <summary>
        /// Classifies the device by the first character of _deviceType; an empty type makes every
        /// Is* property false. FE-C bikes are given type "B", so they count here.
        /// </summary>
        public bool IsWheelErgometer
        {
            get
            {
                if (String.IsNullOrEmpty(_deviceType)) return false;
                return (_deviceType[0] == 'E' || _deviceType[0] == 'B' || _deviceType[0] == 'S');
            }
        }

        public bool IsCrossErgometer
        {
            get
            {
                if (String.IsNullOrEmpty(_deviceType)) return false;
                return (_deviceType[0] == 'X');
            }
        }

        public bool IsTreadmill
        {
            get
            {
                if (String.IsNullOrEmpty(_deviceType)) return false;
                return (_deviceType[0] == 'T');
            }
        }

        public bool IsRowingMachine
        {
            get
            {
                if (String.IsNullOrEmpty(_deviceType)) return false;
                return (_deviceType[0] == 'R');
            }
        }

        /// <summary>
        /// True for wheel or cross types; this decides whether power commands and power-based
        /// energy apply.
        /// </summary>
        public bool IsErgometer { get { return (IsWheelErgometer || IsCrossErgometer); } }

        ANT.FEC.GeneralFEDataPage _generalFEDataPage;
        ANT.FEC.SpecificTrainerPage _trainerPage;
        ANT.FEC.CalibrationPage _calibrationPage;
        ANT.FEC.CalibrationProgressPage _calibrationProgressPage;

        /// <summary>
        /// The last FE-C pages the trainer sent over BLE (as ANTDevice keeps them for ANT+); each
        /// new page raises PropertyChanged under its property name.
        /// </summary>
        public ANT.FEC.GeneralFEDataPage GeneralFEDataPage { get { return _generalFEDataPage; } private set { _generalFEDataPage = value; OnPropertyChanged("GeneralFEDataPage"); } }
        public ANT.FEC.SpecificTrainerPage TrainerPage { get { return _trainerPage; } private set { _trainerPage = value; OnPropertyChanged("TrainerPage"); } }
        public ANT.FEC.CalibrationPage CalibrationPage { get { return _calibrationPage; } private set { _calibrationPage = value; OnPropertyChanged("CalibrationPage"); } }
        public ANT.FEC.CalibrationProgressPage CalibrationProgressPage { get { return _calibrationProgressPage; } private set { _calibrationProgressPage = value; OnPropertyChanged("CalibrationProgressPage"); } }
        #endregion

        /// <summary>
        /// Body of the long-running task. After a 1 s delay it loops roughly every 10 ms: it
        /// reconnects when no service is held, then serves whichever of ELNERIO or FE-C is
        /// connected. Any exception ends the loop after a trace line, and nothing in the class
        /// restarts it.
        /// </summary>
        void workerExec()
        {
            DeviceFactory.Platform.Sleep(1000);
            canWork = true;

            int counter = 0;

            try
            {
                while (canWork)
                {
                    // Reinitialisation happens only when neither a ELNERIO nor an FE-C service is
                    // held. close() nulls both, so any close sends the next pass back here.
                    if ( (_bleDevice == null) || ((_elnerioDevice == null) && (_fecDevice == null)))
                    {
                        // Clears per-connection state so that identity and FE-C progress are
                        // rebuilt from the new connection.
                        counter = 0;
                        initDone = false;
                        fecInitDone = false;
                        fecAfterInitDone = 0;
                        _power = 0;
                        _deviceType = "";
                        _deviceName = "";
                        _sn = "";
                        _ve = "";
                        _ca = "";
                        bool foundDeviceinformation = false;
                        
                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "Init BLE Device");
                        // A null result skips the service scan and leads to the cleanup branch
                        // with its 2 s wait before the next attempt.
                        _bleDevice = DeviceFactory.ConnectionInterfaces.CreateBLEDevice((ulong)_portAddress);
                        if (_bleDevice != null )
                        {
                            foreach (var serviceDevice in _bleDevice.GattServices)
                            {
                                if (serviceDevice.Uuid == Guid.Parse("638af000-7bde-3e25-ffc5-9de9b2a0197a"))
                                {
                                    DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "Found ELNERIO service");
                                    _elnerioDevice = new BLEELNERIODevice(serviceDevice);
                                    _deviceName = _elnerioDevice.DeviceName;
                                    _deviceType = _elnerioDevice.DeviceType;
                                    // unlock write operations
                                    if (_elnerioDevice.SecuredCommand(ELNERIOSecuredCommands.EnableWriteOperations))
                                    {
                                        // Each step runs only if all earlier ones succeeded. &&
                                        // short-circuits, so no further notification is added
                                        // after a failure and later handlers are not attached.
                                        bool doWork = true;
                                        // Brings _power in line with the 25 W written below, so
                                        // the loop rewrites power only if _newPower differs from
                                        // 25.
                                        _power = 25;
                                        if (IsErgometer)
                                        {
                                            // HasWriteError is checked after each of these writes,
                                            // so the first failing write stops the rest of the
                                            // chain.
                                            _elnerioDevice.Power = 25;
                                            if (_elnerioDevice.HasWriteError) doWork = false;
                                            if (doWork) _elnerioDevice.BrakeLevel = 1;
                                            if (_elnerioDevice.HasWriteError) doWork = false;
                                            if (doWork) _elnerioDevice.Power = 25;
                                            if (_elnerioDevice.HasWriteError) doWork = false;
                                            doWork = doWork && _elnerioDevice.RPMCharacteristic.AddNotification();
                                            if (doWork) _elnerioDevice.RPMCharacteristic.Notification += RPMNotification;
                                            doWork = doWork && _elnerioDevice.PowerCharacteristic.AddNotification();
                                            if (doWork) _elnerioDevice.PowerCharacteristic.Notification += PowerNotification;
                                            doWork = doWork && _elnerioDevice.CurrentPowerCharacteristic.AddNotification();
                                            if (doWork) _elnerioDevice.CurrentPowerCharacteristic.Notification += CurrentPowerNotification;
                                        }
                                        // Treadmills subscribe to target and current values for
                                        // both speed and incline; status flags and buttons below
                                        // are subscribed for every ELNERIO type.
                                        if (IsTreadmill)
                                        {
                                            doWork = doWork && _elnerioDevice.SpeedCharacteristic.AddNotification();
                                            if (doWork) _elnerioDevice.SpeedCharacteristic.Notification += SpeedCharacteristic_Notification;
                                            doWork = doWork && _elnerioDevice.CurrentSpeedCharacteristic.AddNotification();
                                            if (doWork) _elnerioDevice.CurrentSpeedCharacteristic.Notification += CurrentSpeedCharacteristic_Notification;
                                            doWork = doWork && _elnerioDevice.InclineCharacteristic.AddNotification();
                                            if (doWork) _elnerioDevice.InclineCharacteristic.Notification += InclineCharacteristic_Notification;
                                            doWork = doWork && _elnerioDevice.CurrentInclineCharacteristic.AddNotification();
                                            if (doWork) _elnerioDevice.CurrentInclineCharacteristic.Notification += CurrentInclineCharacteristic_Notification;
                                        }
                                        doWork = doWork && _elnerioDevice.StatusFlagsCharacteristic.AddNotification();
                                        if (doWork) _elnerioDevice.StatusFlagsCharacteristic.Notification += StatusFlagsNotification;
                                        doWork = doWork && _elnerioDevice.ButtonsCharacteristic.AddNotification();
                                        if (doWork) _elnerioDevice.ButtonsCharacteristic.Notification += ButtonsNotification;
                                        
                                        if (!doWork)
                                        {
                                            DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "  ELNERIO service: write or notification error");
                                            // This break leaves only the foreach over services,
                                            // not the outer while loop.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "  ELNERIO service: Secured command failed");
                                        break;
                                    }
                                }

                                if (serviceDevice.Uuid == Guid.Parse("{6e40fec1-b5a3-f393-e0a9-e50e24dcca9e}"))
                                {
                                    DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "Found FEC service");
                                    // The FE-C service needs only its data-in notification;
                                    // identity arrives later through the FE-C pages.
                                    _fecDevice = new BLEFECDevice(serviceDevice);
                                    if (_fecDevice.DataInCharacteristic.AddNotification())
                                    {
                                        _fecDevice.DataInCharacteristic.Notification += DataInCharacteristic_Notification;
                                    }
                                    else
                                    {
                                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "  FEC service: write or notification error");
                                        break;
                                    }
                                }
                            }


                            // Device Information is read only for ELNERIO. For FE-C the same
                            // identity fields are filled from ANT+ manufacturer and product pages.
                            if (_elnerioDevice != null)
                            {
                                foreach (var serviceDevice in _bleDevice.GattServices)
                                {
                                    if (serviceDevice.Uuid == Guid.Parse("{0000180a-0000-1000-8000-00805f9b34fb}"))
                                    {
                                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "Found Device Information service");
                                        // Reads four Device Information characteristics by short
                                        // id, into _ca, _sn, _id and then _ve. The service wrapper
                                        // is disposed after the reads.
                                        var c = serviceDevice.GetCharacteristic(DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2a24));
                                        byte[] firmwareRevision = c.GetValue(false);
                                        _ca = Encoding.UTF8.GetString(firmwareRevision, 0, firmwareRevision.Length);
                                        c = serviceDevice.GetCharacteristic(DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2a25));
                                        firmwareRevision = c.GetValue(false);
                                        _sn = Encoding.UTF8.GetString(firmwareRevision, 0, firmwareRevision.Length);
                                        c = serviceDevice.GetCharacteristic(DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2a27));
                                        firmwareRevision = c.GetValue(false);
                                        _id = Encoding.UTF8.GetString(firmwareRevision, 0, firmwareRevision.Length);
                                        c = serviceDevice.GetCharacteristic(DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2a28));
                                        firmwareRevision = c.GetValue(false);
                                        // Dots are removed and the result is cut to at most its
                                        // first 8 characters; a shorter one is kept whole.
                                        string ve = Encoding.UTF8.GetString(firmwareRevision, 0, firmwareRevision.Length).Replace(".", "");
                                        _ve = ve.Substring(0, Math.Min(8, ve.Length));

                                        foundDeviceinformation = true;
                                        serviceDevice.Dispose();
                                    }
                                }
                            }


                            if ((_elnerioDevice != null) || (_fecDevice != null ) )
                            {
                                foreach (var serviceDevice in _bleDevice.GattServices)
                                {
                                    // The heart rate service is kept in _hrDevice so that close()
                                    // can dispose it later.
                                    if (serviceDevice.Uuid == Guid.Parse("{0000180d-0000-1000-8000-00805f9b34fb}"))
                                    {
                                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "Found Heart rate service");
                                        _hrDevice = serviceDevice;
                                        var c = _hrDevice.GetCharacteristic(DeviceFactory.ConnectionInterfaces.ConvertShortIdToUuid(0x2a37));
                                        // A missing measurement characteristic leaves the
                                        // connection usable without pulse; a failed subscription
                                        // ends this scan.
                                        if (c != null)
                                        {
                                            if (c.AddNotification()) c.Notification += HeartRateNotification;
                                            else
                                            {
                                                DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "  HR service: write or notification error");
                                                break;
                                            }
                                        }
                                    }
                                }

                            }
                        }

                        // A ELNERIO connection counts only if Device Information was also found.
                        // An FE-C connection counts as soon as its service is subscribed, although
                        // commands still wait for fecInitDone.
                        if (((_elnerioDevice != null) && foundDeviceinformation) || (_fecDevice != null)) 
                        {
                            DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "Init BLE Device done");
                            // Seeds the write and read timestamps at connect time, so the 10 s
                            // read timeout counts from the connection.
                            _lastWrite = DateTime.Now.Ticks;
                            _lastRead = _lastWrite;
                            initDone = true;
                        }
                        else
                        {
                            // cleanup for reinit
                            if (_hrDevice != null) _hrDevice.Dispose();
                            // Releases whatever was partly set up, so the outer check sees no
                            // services and retries on the next pass.
                            _hrDevice = null;
                            if (_elnerioDevice != null) _elnerioDevice.Dispose();
                            _elnerioDevice = null;
                            if (_fecDevice != null) _fecDevice.Dispose();
                            _fecDevice = null;
                            DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "Init BLE Device failed");
                            // Paces retries to one attempt about every 2 s while the device is
                            // unreachable.
                            DeviceFactory.Platform.Sleep(2000);
                        }
                    }


                    if (initDone)
                    {
                        if (_elnerioDevice != null)
                        {
                            if (IsErgometer)
                            {
                                // counter counts consecutive write failures across power, incline
                                // and speed; any successful write resets it. The target pair is
                                // updated only on success, so a failed write is retried on the
                                // next pass.
                                if (_newPower != _power)
                                {
                                    _elnerioDevice.Power = _newPower;

                                    if (_elnerioDevice.HasWriteError) counter++;
                                    else
                                    {
                                        counter = 0;
                                        _power = _newPower;
                                    }
                                    // The write timestamp is refreshed whether or not the write
                                    // failed.
                                    _lastWrite = DateTime.Now.Ticks;
                                }
                            }
                            else if (IsTreadmill)
                            {
                                // On each pass incline is written before speed when both changed.
                                if (_newIncline != _incline)
                                {
                                    _elnerioDevice.Incline = _newIncline;
                                    if (_elnerioDevice.HasWriteError) counter++;
                                    else
                                    {
                                        counter = 0;
                                        _incline = _newIncline;
                                    }
                                    _lastWrite = DateTime.Now.Ticks;
                                }

                                if (_newSpeed != _speed)
                                {
                                    _elnerioDevice.Speed = _newSpeed;
                                    if (_elnerioDevice.HasWriteError) counter++;
                                    else
                                    {
                                        counter = 0;
                                        _speed = _newSpeed;
                                    }
                                    _lastWrite = DateTime.Now.Ticks;
                                }
                            }

                            long currentTick = DateTime.Now.Ticks;
                            // The connection is dropped after more than 5 consecutive write
                            // failures, or after 10 s without any notification (100,000,000 ticks
                            // at 10,000,000 ticks per second). Every ELNERIO notification handler
                            // refreshes _lastRead.
                            if ( (counter > 5) || (currentTick - _lastRead > 100000000))
                            {
                                // The log gives seconds since the last notification; for example
                                // 105,000,000 ticks prints 10.5.
                                DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "Error: count: " + counter + "; last read: " + ((currentTick - _lastRead) / 10000000.0));
                                // close() nulls the service fields, so after the pause the next
                                // pass goes into reinitialisation.
                                close();
                                DeviceFactory.Platform.Sleep(2000);
                                continue;
                            }

                            // calculation
                            long thistick = currentTick - lastCalculation;
                            double thisfactor;

                            if (inCM)
                            {
                                if (IsErgometer)
                                {
                                    if (_rpm>0)
                                    {
                                        // Speed comes from cadence: 60 rpm gives 1 × 21.3 = 21.3
                                        // km/h, and 45 rpm gives 15.975 km/h.
                                        double s = (_rpm / 60.0) * _normSpeed60RPM;
                                        // An override is sent as tenths, so 123 writes 12.3, and
                                        // only when it changed. _speed below still takes the rpm
                                        // value, so distance follows cadence rather than the
                                        // override.
                                        if (_speedOverride > -1)
                                        {
                                            if (_speedOverride != _speedOverrideSet)
                                            {
                                                _elnerioDevice.CurrentSpeed = _speedOverride / 10.0;
                                                _speedOverrideSet = _speedOverride;
                                            }
                                        }
                                        else
                                        {
                                            // The derived speed is written only when it differs
                                            // from the previous one, which avoids a write on every
                                            // pass at steady cadence.
                                            if (_speed != s) _elnerioDevice.CurrentSpeed = s;
                                        }
                                        _speed = s;
                                        // calculate in sec & meter
                                        thisfactor = (double)thistick / 10000000.0;
                                        // time
                                        _timeInSeconds += thisfactor;
                                        // distance
                                        _distance += ((_speed / 3.6) * thisfactor);
                                        _energy += (_currentpower * _kjFactor * thisfactor);
                                    }
                                    else
                                    {
                                        // With no cadence the speed drops to 0 and neither time
                                        // nor distance grows.
                                        if (_speed != 0) _elnerioDevice.CurrentSpeed = 0;
                                        _speed = 0;
                                    }
                                }
                                else if (IsTreadmill)
                                {
                                    // Treadmill values grow only while status bit 0x10 is set and
                                    // bit 0x20 is clear.
                                    if (((_statusFlags & 0x0010) == 0x0010) && ((_statusFlags & 0x0020) != 0x0020))
                                    {
                                        thisfactor = (double)thistick / 10000000.0;
                                        // time
                                        _timeInSeconds += thisfactor;
                                        // distance
                                        _distance += ((_speed / 3.6) * thisfactor);
                                        #region // energy (W->J) - Gaudet Formula
                                        // At a current speed of 10 and incline 0 this adds about
                                        // 0.919 × 1000 ≈ 919 per second. An incline of 4
                                        // multiplies that by 1.1.
                                        _energy += (0.26866 * Math.Pow(_currentSpeed, 0.5345) * (1 + (_currentIncline * 0.025)) * 1000 * thisfactor);
                                        #endregion
                                    }
                                }

                            }
                            // Updated on every pass, even outside CM, so the first interval
                            // counted after CM is only the time since the previous pass.
                            lastCalculation = currentTick;
                        }
                        else if ((_fecDevice != null) && fecInitDone)
                        {
                            // The first 300 passes after fecInitDone (about 3 s at 10 ms each,
                            // plus processing time) send zeroed basic, track and wind resistance
                            // pages at passes 10, 100 and 200. No power target is sent during this
                            // time.
                            if (fecAfterInitDone < 300)
                            {
                                switch (fecAfterInitDone)
                                {
                                    case 10:
                                        var basicResistanceDataPage = new GARVATRO.Device.ANT.FEC.BasicResistancePage();
                                        basicResistanceDataPage.TotalResistance = 0;

                                        WriteToFEC(basicResistanceDataPage);
                                        break;

                                    case 100:
                                        var trackResistanceDataPage = new GARVATRO.Device.ANT.FEC.TrackResistancePage();
                                        trackResistanceDataPage.Grade = 0;
                                        trackResistanceDataPage.RollingResistance = 0;

                                        WriteToFEC(trackResistanceDataPage);
                                        break;
                                    case 200:
                                        var windResistanceDataPage = new GARVATRO.Device.ANT.FEC.WindResistancePage();
                                        windResistanceDataPage.DraftingFactor = 0;
                                        windResistanceDataPage.WindSpeed = 0;
                                        windResistanceDataPage.WindResistanceCoefficient = 0;

                                        WriteToFEC(windResistanceDataPage);

                                        break;
                                }

                                fecAfterInitDone++;
                                // Keeping lastCalculation current here means integration starts
                                // from the end of the start-up phase rather than from an old tick.
                                lastCalculation = DateTime.Now.Ticks;

                            }
                            else
                            {
                            
                                // After start-up a changed target is sent as a target power page.
                                // No write error is checked, so _power is taken as set at once and
                                // the connection is never dropped on this path.
                                if (IsErgometer)
                                {
                                    if (_newPower != _power)
                                    {
                                        var targetPowerDataPage = new GARVATRO.Device.ANT.FEC.TargetPowerPage();
                                        targetPowerDataPage.TargetPower = (float)_newPower;
                                        WriteToFEC(targetPowerDataPage);
                                        _power = _newPower;
                                        _lastWrite = DateTime.Now.Ticks;
                                    }
                                }

                                // calculation
                                long currentTick = DateTime.Now.Ticks;
                                long thistick = currentTick - lastCalculation;
                                double thisfactor;

                                if (inCM)
                                {
                                    if (IsErgometer)
                                    {
                                        // FE-C integration is gated by the trainer-reported
                                        // _speed, not by cadence, and it uses that speed for
                                        // distance.
                                        if (_speed > 0)
                                        {
                                            // calculate in sec & meter
                                            thisfactor = (double)thistick / 10000000.0;
                                            // time
                                            _timeInSeconds += thisfactor;
                                            // distance
                                            _distance += ((_speed / 3.6) * thisfactor);
                                            _energy += (_currentpower * _kjFactor * thisfactor);

                                        }
                                    }

                                }
                                lastCalculation = currentTick;
                            }
                        }
                    }
                    // Paces the loop; the tick-based integration does not depend on this interval
                    // being exact.
                    DeviceFactory.Platform.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                DeviceFactory.Platform.TraceWriteLine("BTSmartDevice::workerExec: " +  ex.Message);
            }
        }

        /// <summary>
        /// Does nothing when no FE-C service is held; otherwise it sends the page and traces it.
        /// </summary>
        public void WriteToFEC(ANT.FEC.FECDataPage page)
        {
            if (_fecDevice != null)
            {
                _fecDevice.WriteFEC(page);
                DeviceFactory.Platform.TraceWriteLine("OUT: " + page.ToString());
            }
        }

        /// <summary>
        /// Accepts only frames of at least 13 bytes that start with 0xA4. FECinBLE.Decode extracts
        /// the ANT data page, and its first byte selects the case. The generic DecodePage result is
        /// used for tracing and for the calibration pages; the other pages are decoded into their
        /// own instances.
        /// </summary>
        private void DataInCharacteristic_Notification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value)
        {
            if ( (value!=null) && (value.Length>=13) && value[0] == 0xA4)
            {

                var datapage = ANT.FEC.FECinBLE.Decode(value);
                var page = ANT.FEC.FECDataPage.DecodePage(datapage);
                if (page != null)
                {
                    DeviceFactory.Platform.TraceWriteLine("IN:  " + page.ToString());
                }
                var dataPageNumbers = (ANT.FEC.FECPageNumbers)datapage[0];
                switch (dataPageNumbers)
                {
                    case ANT.FEC.FECPageNumbers.GeneralFEData:
                        {
                            var generalFEDataPage = new ANT.FEC.GeneralFEDataPage();
                            generalFEDataPage.Decode(datapage);
                            
                            // Only a stationary bike gives _id, type and name. For any other
                            // equipment type _id stays empty, so fecInitDone never becomes true.
                            if (generalFEDataPage.EquipmentType == ANT.FEC.EquipmentType.StationaryBike)
                            {
                                _deviceType = "B";
                                _deviceName = "FE-C Bike Trainer";
                                _id = "FE01";
                                // fecInitDone is recomputed in each of the three identity-bearing
                                // pages, so whichever of them arrives last completes it.
                                fecInitDone = !string.IsNullOrEmpty(_id) && !string.IsNullOrEmpty(_ca) && !string.IsNullOrEmpty(_ve);
                            }

                            // Multiplying by 3.6 turns the page speed into km/h, e.g. 8.5 becomes
                            // 30.6. Both the in-effect and the current speed take it.
                            _speed = _currentSpeed = generalFEDataPage.Speed * 3.6;
                            // 0xff in the heart rate field is reported as pulse 0.
                            _pulse = (generalFEDataPage.HeartRate == 0xff ? 0 : generalFEDataPage.HeartRate);
                            GeneralFEDataPage = generalFEDataPage;
                        }
                        break;

                    case ANT.FEC.FECPageNumbers.Calibration:
                        CalibrationPage = page as ANT.FEC.CalibrationPage;
                        break;

                    case ANT.FEC.FECPageNumbers.CalibrationProgress:
                        CalibrationProgressPage = page as ANT.FEC.CalibrationProgressPage;
                        break;

                    case ANT.FEC.FECPageNumbers.GeneralFEMetabolic:
                        {
                            var generalFEMetabolicPage = new ANT.FEC.GeneralFEMetabolicPage();
                            generalFEMetabolicPage.Decode(datapage);
                        }
                        break;

                    case ANT.FEC.FECPageNumbers.GeneralSettings:
                        {
                            var generalSettingsPage = new ANT.FEC.GeneralSettingsPage();
                            generalSettingsPage.Decode(datapage);
                        }
                        break;

                    case ANT.FEC.FECPageNumbers.SpecificTrainer:
                        {
                            var specificTrainerPage = new ANT.FEC.SpecificTrainerPage();
                            specificTrainerPage.Decode(datapage);

                            _rpm = specificTrainerPage.Cadence;
                            _currentpower = specificTrainerPage.Power;
                            // Maps trainer limits onto the status bits read by ES1: too high sets
                            // 0x1 (zone 511), too low sets 0x2 (zone 000), and at-target or
                            // undetermined clears both (zone 111).
                            switch (specificTrainerPage.TargetPowerLimits)
                            {
                                case ANT.FEC.TargetPowerLimits.AtTargetPower:
                                    _statusFlags = 0x0000;
                                    break;
                                case ANT.FEC.TargetPowerLimits.SpeedTooHigh:
                                    _statusFlags = 0x0001;
                                    break;
                                case ANT.FEC.TargetPowerLimits.SpeedTooLow:
                                    _statusFlags = 0x0002;
                                    break;
                                case ANT.FEC.TargetPowerLimits.Undetermined:
                                    _statusFlags = 0x0000;
                                    break;
                            }
                            TrainerPage = specificTrainerPage;
                        }
                        break;

                    case ANT.FEC.FECPageNumbers.CommandStatus:
                        {
                            var page49 = new ANT.FEC.CommandStatusPage();
                            page49.Decode(datapage);

                            var m4 = page49.Data as ANT.FEC.TargetPowerCommandStatusData;
                        }
                        break;

                    case ANT.FEC.FECPageNumbers.ManufacturerInformation:
                        {
                            var manufinformationpage = new ANT.FEC.ManufacturerInformationPage();
                            manufinformationpage.Decode(datapage);

                            // Three numbers joined by dashes, e.g. 32, 1 and 5 give "32-1-5".
                            _ca = manufinformationpage.ManufacturerID.ToString() + "-" + manufinformationpage.ModelNumber.ToString() + "-" + manufinformationpage.HardwareRevision.ToString();
                            fecInitDone = !string.IsNullOrEmpty(_id) && !string.IsNullOrEmpty(_ca) && !string.IsNullOrEmpty(_ve);
                        }
                        break;
                    case ANT.FEC.FECPageNumbers.ProductInformation:
                        {
                            var productInformationPage = new ANT.FEC.ProductInformationPage();
                            productInformationPage.Decode(datapage);
                            _sn = productInformationPage.SerialNumber.ToString();
                            // Software revision 3 with supplemental 12 gives "312"; with
                            // supplemental 255 it gives just "3".
                            _ve = productInformationPage.SoftwareRevision.ToString() + ((productInformationPage.SoftwareRevisionSupplemental != 255) ? productInformationPage.SoftwareRevisionSupplemental.ToString() : "");
                            fecInitDone = !string.IsNullOrEmpty(_id) && !string.IsNullOrEmpty(_ca) && !string.IsNullOrEmpty(_ve);
                        }
                        break;


                }
            }
        }


        /// <summary>
        /// Like the other ELNERIO value handlers, this stores the raw short divided by 10 (853
        /// becomes 85.3) and refreshes _lastRead, which holds off the 10 s silence disconnect.
        /// </summary>
        private void CurrentInclineCharacteristic_Notification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value)
        {
            _currentIncline = Common.ShortFromBytes(value) / 10.0;
            _lastRead = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Device-reported target incline goes straight into _incline, so the loop writes again
        /// only if _newIncline differs from what the device reports.
        /// </summary>
        private void InclineCharacteristic_Notification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value)
        {
            _incline = Common.ShortFromBytes(value) / 10.0;
            _lastRead = DateTime.Now.Ticks;
        }

        private void CurrentSpeedCharacteristic_Notification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value)
        {
            _currentSpeed = Common.ShortFromBytes(value) / 10.0;
            _lastRead = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Device-reported target speed updates _speed, the value the loop compares with _newSpeed
        /// and uses for treadmill distance.
        /// </summary>
        private void SpeedCharacteristic_Notification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value)
        {
            _speed = Common.ShortFromBytes(value) / 10.0;
            _lastRead = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Reports whether a device object exists and says it is connected.
        /// </summary>
        private bool isOpen()
        {
            return (_bleDevice != null) && _bleDevice.Connected;
        }

        private void RPMNotification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value)
        {
            _rpm = Common.ShortFromBytes(value) / 10.0;
            _lastRead = DateTime.Now.Ticks;
        }

        private void CurrentPowerNotification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value)
        {
            // Power is stored unscaled, unlike the tenths-based values.
            _currentpower = Common.ShortFromBytes(value);
            _lastRead = DateTime.Now.Ticks;
        }

        private void PowerNotification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value)
        {
            // A device report overwrites _power. If it differs from _newPower, the loop sends the
            // requested target again.
            _power = Common.ShortFromBytes(value);
            _lastRead = DateTime.Now.Ticks;
        }

        private void StatusFlagsNotification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value)
        {
            _statusFlags = Common.IntFromBytes(value);
            _lastRead = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Copies at most six bytes: extra bytes are ignored, and a shorter value leaves the
        /// trailing bytes unchanged. It also logs them as hex.
        /// </summary>
        private void ButtonsNotification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value)
        {
            string msg = "";
            for (int i=0;i< value.Length && i<_buttonStates.Length;i++)
            {
                _buttonStates[i] = value[i];
                msg += _buttonStates[i].ToString("X2") + " ";
            }

            _lastRead = DateTime.Now.Ticks;
            _newButtonStates = true;
            DeviceFactory.Instance.emitCommunicationLog("", _portAddress, false, "Buttons: " + msg);
        }

        private void HeartRateNotification(IBLEServiceDevice device, IBLECharacteristic characteristic, UInt16 attributeHandle, byte[] value)
        {
            int result = 0;
            // When bit 0 of the flags byte is set the pulse is 16-bit, low byte first: bytes 01 2C
            // 01 give 1 × 256 + 44 = 300. Otherwise byte 1 alone is the pulse.
            if ((value[0] & 0x01) == 1)
            {
                result = value[2] * 256 + value[1];
            }
            else
            {
                result = value[1];
            }

            _pulse = result;
            _lastRead = DateTime.Now.Ticks;
            return;
        }


        #region "Constructor/Destructor"
        /// <summary>
        /// Starts the worker at once; callers poll InitDone before expecting real replies.
        /// </summary>
        public BTSmartDevice(long address)
        {
            _portAddress = address;

            _buttonStates = new byte[6];

            worker = Task.Factory.StartNew(workerExec, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Clearing canWork lets the loop end at its next check; close() releases the services
        /// straight away.
        /// </summary>
        public void Dispose()
        {
            canWork = false;
            close();

        }

        #endregion

        /// <summary>
        /// Wraps each fitness device found by the platform scan into a BTDevice flagged as
        /// Bluetooth Smart, keyed by its address.
        /// </summary>
        public async static Task<List<BTDevice>> GetBLEDevices()
        {
            var list = new List<BTDevice>();

            foreach (var device in await DeviceFactory.ConnectionInterfaces.GetBluetoothSmartFitnessDevicesAsync())
            {
                var dev = new BTDevice();
                dev.IsBTSmartDevice = true;
                dev.Name = device.Name;
                dev.PortAddress = (long)device.BluetoothAddress;
                list.Add(dev);
            }
            return list;
        }

        #region "Connection"
        /// <summary>
        /// Nulling both ELNERIO and FE-C services is what sends the worker loop back into
        /// reinitialisation on its next pass.
        /// </summary>
        public void close()
        {
            if (_hrDevice != null) _hrDevice.Dispose();
            _hrDevice = null;
            if (_elnerioDevice != null) _elnerioDevice.Dispose();
            _elnerioDevice = null;
            if (_fecDevice != null) _fecDevice.Dispose();
            _fecDevice = null;

            initDone = false;
            fecInitDone = false;
        }
        #endregion

        public void setStandby(bool on)
        {
            standby = on;
        }

        #region "Device interface"
        /// <summary>
        /// Returns "" when no reply is queued; an empty reply queued by WriteFile looks the same.
        /// </summary>
        public string ReadFile()
        {
            string result = "";
            if (outputQueue.Count > 0)
            {
                result = outputQueue.Dequeue();
            }
            return result;
        }

        /// <summary>
        /// Parses a command from its first two, three or four characters, case-insensitively, and
        /// builds one CRLF-terminated reply. Input of two characters or fewer, or input sent before
        /// initialisation, yields an empty reply.
        /// </summary>
        public void WriteFile(string str)
        {
            string output = "";
            string cmd = "";
            string cmd3 = "";
            string cmd4 = "";
            if ((str.Length > 2) && (initDone))
            {
                if ((_elnerioDevice != null) || ((_fecDevice != null) && (fecInitDone)) )
                {
                    cmd = str.Substring(0, 2).ToUpper();
                    // cmd3 is filled only when the input is longer than 3, so "ES1" needs a
                    // terminator, e.g. "ES1\r".
                    if (str.Length > 3) cmd3 = str.Substring(0, 3).ToUpper();
                    if (str.Length > 4) cmd4 = str.Substring(0, 4).ToUpper();
                    if (cmd == "ID")
                    {
                        // For an FE-C bike with revision "312" this answers "FE01B312".
                        output = (_id + _deviceType + _ve) + "\r\n";
                    }
                    else if (cmd == "KI")
                    {
                        output = (_id + _deviceType + "\t" + _deviceName) + "\r\n";
                    }
                    else if (cmd == "CA")
                    {
                        output = (_ca) + "\r\n";
                    }
                    else if (cmd == "VE")
                    {
                        output = (_ve) + "\r\n";
                    }
                    else if (cmd == "SN")
                    {
                        output = (_sn) + "\r\n";
                    }
                    else if (cmd == "RS")
                    {
                        // RS zeroes the counters and leaves CM, and it restarts the FE-C start-up
                        // resistance sequence. _power is set to 25 rather than _newPower, so a
                        // different pending target is written again; _newSpeed and _newIncline
                        // keep their values.
                        inCM = false;
                        fecAfterInitDone = 0;
                        _power = 25;
                        _incline = 0;
                        _distance = 0;
                        _timeInSeconds = 0;
                        _energy = 0;
                        _speed = 0;
                        _speedOverride = -1;_speedOverrideSet = -1;
                        output = "ACK\r\n";
                    }
                    else if (cmd == "CM")
                    {
                        inCM = true;
                        output = "ACK\r\n";
                    }
                    else if (cmd == "ST")
                    {
                        if (IsErgometer)
                        {
                            // Minutes are not capped: 125 s gives "02:05" and 6000 s gives
                            // "100:00".
                            int totalSec = (int)Math.Round(_timeInSeconds);
                            string t = (totalSec / 60).ToString("D2") + ":" + (totalSec % 60).ToString("D2");
                            // Ergometer fields: pulse, rpm floored, speed in tenths, distance in
                            // hundreds of metres, power padded to three digits (25 gives "025"),
                            // energy/1000, time and current power.
                            output = String.Format("{0}\t{1}\t{2:F0}\t{3:F0}\t{4:D3}\t{5:F0}\t{6}\t{7}\r\n", _pulse, (int)Math.Floor(_rpm), Math.Round(_speed * 10), Math.Round(_distance / 100), _power, Math.Round(_energy / 1000), t, Math.Round(_currentpower));
                        }
                        else if (IsTreadmill)
                        {
                            int totalSec = (int)Math.Round(_timeInSeconds);
                            string t = (totalSec / 60).ToString("D2") + ":" + (totalSec % 60).ToString("D2");
                            // Treadmill fields: pulse, speed in tenths, distance in tens of
                            // metres, target incline, energy/1000, time, current speed in tenths
                            // and current incline.
                            output = String.Format("{0}\t{1:F0}\t{2:F0}\t{3:F0}\t{4:F0}\t{5}\t{6:F0}\t{7:F0}\r\n", _pulse, Math.Round(_speed * 10), Math.Round(_distance / 10), _incline, Math.Round(_energy / 1000), t, Math.Round(_currentSpeed*10), _currentIncline);
                        }
                    }
                    else if (cmd3 == "ES1")
                    {
                        if (IsErgometer)
                        {
                            int totalSec = (int)Math.Round(_timeInSeconds);
                            string t = (totalSec / 60).ToString("D2") + ":" + (totalSec % 60).ToString("D2");
                            // Starts at 111. Bit 0x2 is tested last, so it wins if both bits are
                            // set.
                            int power_zone = 111;
                            if ((_statusFlags & 0x0001) == 0x0001) power_zone = 511;
                            if ((_statusFlags & 0x0002) == 0x0002) power_zone = 000;
                            output = String.Format("0\t0\t0\t{8}\t{0}\t{1}\t{2:F0}\t{3:F0}\t{4:D3}\t{5:F0}\t{6}\t{7}\r\n", _pulse, (int)Math.Floor(_rpm), Math.Round(_speed * 10), Math.Round(_distance / 100), _power, Math.Round(_energy / 1000), t, Math.Round(_currentpower), power_zone);
                        }
                        else output = "ERROR\r\n";
                    }
                    else if (cmd == "PW")
                    {
                        if (IsErgometer)
                        {

                            if (inCM)
                            {
                                // "PW150\r\n" leaves "150\r\n", which int.TryParse accepts because
                                // trailing whitespace is allowed, giving 150. Unparsable text
                                // leaves the target unchanged, but a reply is still built.
                                string tmp = str.Substring(2);
                                int newpower = 0;
                                if (int.TryParse(tmp, out newpower))
                                {
                                    _newPower = newpower;
                                }
                            }
                            int totalSec = (int)Math.Round(_timeInSeconds);
                            string t = (totalSec / 60).ToString("D2") + ":" + (totalSec % 60).ToString("D2");
                            // The reply echoes the requested _newPower, not the power the device
                            // has confirmed.
                            output = String.Format("{0}\t{1}\t{2:F0}\t{3:F0}\t{4:D3}\t{5:F0}\t{6}\t{7}\r\n", _pulse, (int)Math.Floor(_rpm), Math.Round(_speed * 10), Math.Round(_distance / 100), _newPower, Math.Round(_energy / 1000), t, Math.Round(_currentpower));
                        }
                        else output = "ERROR\r\n";
                    }
                    else if (cmd == "PS")
                    {
                        if (IsTreadmill)
                        {

                            if (inCM)
                            {
                                string tmp = str.Substring(2);
                                double newspeed = 0;
                                if (Double.TryParse(tmp, out newspeed))
                                {
                                    // The value is in tenths: "PS85" sets 8.5.
                                    _newSpeed = newspeed / 10;

                                }
                            }
                            int totalSec = (int)Math.Round(_timeInSeconds);
                            string t = (totalSec / 60).ToString("D2") + ":" + (totalSec % 60).ToString("D2");
                            output = String.Format("{0}\t{1:F0}\t{2:F0}\t{3:F0}\t{4:F0}\t{5}\t{6:F0}\t{7:F0}\r\n", _pulse, Math.Round(_newSpeed * 10), Math.Round(_distance / 10), _incline, Math.Round(_energy / 1000), t, Math.Round(_currentSpeed*10), _currentIncline);
                        }
                        else output = "ERROR\r\n";
                    }
                    else if (cmd == "PI")
                    {
                        if (IsTreadmill)
                        {
                            if (inCM)
                            {
                                string tmp = str.Substring(2);
                                double newincline = 0;
                                if (Double.TryParse(tmp, out newincline))
                                {
                                    // Incline is taken as given, with no scaling.
                                    _newIncline = newincline;
                                }
                            }
                            int totalSec = (int)Math.Round(_timeInSeconds);
                            string t = (totalSec / 60).ToString("D2") + ":" + (totalSec % 60).ToString("D2");
                            output = String.Format("{0}\t{1:F0}\t{2:F0}\t{3:F0}\t{4:F0}\t{5}\t{6:F0}\t{7:F0}\r\n", _pulse, Math.Round(_speed * 10), Math.Round(_distance / 10), _newIncline, Math.Round(_energy / 1000), t, Math.Round(_currentSpeed*10), _currentIncline);
                        }
                        else output = "ERROR\r\n";
                    }
                    else if (cmd == "BR")
                    {
                        output = "ACK\r\n";
                    }
                    else if (cmd3 == "KRE")
                    {
                        // Reports the button bytes as hex plus " 1" if they changed since the last
                        // KRE; reading clears that flag.
                        output = Common.toHex(_buttonStates, false) + (_newButtonStates ? " 1" : " 0") + "\r\n";
                        _newButtonStates = false;
                    }
                    else output = "ERROR\r\n";
                }
            }

            // A recognised command whose field is empty (for example CA before _ca is known) is
            // answered with ERROR.
            if (output == "\r\n") output = "ERROR\r\n";

            // Logs the command and its reply without line ends; KRE polling and empty replies are
            // not logged.
            if ((output.Length > 2) && cmd3 != "KRE") DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, str.Replace("\r", "").Replace("\n", "") + " > " + output.Substring(0, output.Length - 2));
            
            // Each call that completes queues exactly one reply, so every WriteFile must be paired
            // with a ReadFile to keep replies matched.
            outputQueue.Enqueue(output);
        }
        #endregion

        public string BTDeviceName { get { return _deviceName; } }

        /// <summary>
        /// True for an ELNERIO connection as soon as init is done, but for FE-C only after its
        /// identity pages have also arrived.
        /// </summary>
        public bool InitDone { get { return initDone && ((_elnerioDevice != null) || ((_fecDevice != null) && (fecInitDone))); } }

        public double KJFactor
        {
            get { return _kjFactor; }
            set { _kjFactor = value; }
        }

        public double NormSpeed60RPM
        {
            get { return _normSpeed60RPM;}
            set { _normSpeed60RPM = value; }
        }

        /// <summary>
        /// Tenths of km/h, or -1 for none; the ELNERIO ergometer path pushes it to the device while
        /// cadence is above zero in CM mode.
        /// </summary>
        public int SpeedOverride
        {
            get { return _speedOverride; }
            set { _speedOverride = value; }
        }

    }
}
