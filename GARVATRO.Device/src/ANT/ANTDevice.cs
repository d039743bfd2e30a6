/*
 * Connects an ANT+ FE-C fitness device to a line-based text command interface. A long-running
 * worker task polls the link roughly every 10 ms. It runs an init sequence that requests
 * manufacturer, product, general-settings and capabilities pages, then sends a warm-up of
 * resistance pages, and after that pushes target power, user configuration and accumulated time,
 * distance and energy. Incoming pages arrive through the DataIn handler, which stores them, moves
 * the init step forward and refreshes speed, pulse, cadence and power. WriteFile interprets
 * commands against these fields and queues one reply per call for ReadFile. The worker and the
 * handler both read and write initSteps and the page fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PELLERIX.CommonPCL;
using GARVATRO.Device.ANT.FEC;

namespace GARVATRO.Device.ANT
{
    public class ANTDevice : PropertyNotifyBase
    {
        #region Properties
        #region FEC
        /// <summary>
        /// Last received page of each kind, filled in by _antDevice_FECDataIn and set back to null
        /// by ResetFEC; the pages with public properties raise change notifications when replaced.
        /// </summary>
        ManufacturerInformationPage _manufacturer;
        ProductInformationPage _product;
        GeneralSettingsPage _generalSettings;
        UserConfigurationPage _userConfig;
        FECapabilitiesPage _feCaps;
        GeneralFEDataPage __feData;
        GeneralFEMetabolicPage _generalFEMetabolic;
        SpecificTrainerPage __trainer;
        SpecificTrainerTorquePage _trainerTorque;
        CalibrationPage _calibrationPage;
        CalibrationProgressPage _calibrationProgressPage;

        /// <summary>
        /// Null until the first general FE data page arrives and again after ResetFEC; the final
        /// init check needs it non-null with the searched equipment type.
        /// </summary>
        public GeneralFEDataPage GeneralFEDataPage
        {
            get { return __feData; }
            private set { __feData = value; OnPropertyChanged("GeneralFEDataPage"); }
        }
        public SpecificTrainerPage TrainerPage { get { return __trainer; } private set { __trainer = value; OnPropertyChanged("TrainerPage"); } }
        public CalibrationPage CalibrationPage { 
            get { return _calibrationPage; } 
            private set { _calibrationPage = value; OnPropertyChanged("CalibrationPage"); } 
        }

        public CalibrationProgressPage CalibrationProgressPage
        {
            get { return _calibrationProgressPage; }
            private set { _calibrationProgressPage = value; OnPropertyChanged("CalibrationProgressPage"); }
        }

        #region UserConfig
        /// <summary>
        /// Defaults used by SendUserConfiguration until a setter changes them; _userConfigChanged
        /// starts true so the configuration is sent on the first worker pass after the warm-up.
        /// </summary>
        double _userWeight = 75;
        double _bicycleWeight = 10;
        double _bicycleWheelDiameter = 0.70;
        double _gearRatio = 1;
        bool _userConfigChanged = true;
        
        /// <summary>
        /// User Weight in kg.
        /// </summary>
        public double UserWeight
        {
            get { return _userWeight; }
            set
            {
                // An exact comparison guards the update, so assigning the same value neither
                // notifies nor marks the configuration for resending.
                if (_userWeight != value)
                {
                    _userWeight = value;
                    OnPropertyChanged("UserWeight");
                    _userConfigChanged = true;
                }
            }
        }
        /// <summary>
        /// Bicycle Weight in kg.
        /// </summary>
        public double BicycleWeight
        {
            get { return _bicycleWeight; }
            set
            {
                if (_bicycleWeight != value)
                {
                    _bicycleWeight = value;
                    OnPropertyChanged("BicycleWeight");
                    _userConfigChanged = true;
                }
            }
        }
        /// <summary>
        /// Diameter in meters.
        /// </summary>
        public double BicycleWheelDiameter
        {
            get { return _bicycleWheelDiameter; }
            set
            {
                if (_bicycleWheelDiameter != value)
                {
                    _bicycleWheelDiameter = value;
                    OnPropertyChanged("BicycleWheelDiameter");
                    _userConfigChanged = true;
                }

            }
        }
        /// <summary>
        /// Gear Ratio
        /// </summary>
        public double GearRatio
        {
            get { return _gearRatio; }
            set
            {
                if (_gearRatio != value)
                {
                    _gearRatio = value;
                    OnPropertyChanged("GearRatio");
                    _userConfigChanged = true;
                }
            }
        }
        #endregion
        #endregion

        #region detected device initial settings

        /// <summary>
        /// Checks if the device type is
        /// WheelErgometer
        /// CrossErgometer
        /// Treadmill
        /// Rowing machine
        /// on this order.
        /// </summary>
        public bool IsWheelErgometer
        {
            // Only the first character of _deviceType is tested, and null or empty gives false.
            // The data handler only ever assigns "B" (for a stationary bike), so a bike counts as
            // a wheel ergometer and therefore as an ergometer.
            get
            {
                return !string.IsNullOrEmpty(_deviceType) && (_deviceType[0] == 'E' || _deviceType[0] == 'B' || _deviceType[0] == 'S');
            }
        } 
        /// <summary>
        /// Same first-character test as IsWheelErgometer, for 'X'.
        /// </summary>
        public bool IsCrossErgometer
        {
            get { return !string.IsNullOrEmpty(_deviceType) && _deviceType[0] == 'X'; }
        }
        public bool IsTreadmill
        {
            get { return !string.IsNullOrEmpty(_deviceType) && _deviceType[0] == 'T'; }
        }
        public bool IsRowingMachine
        {
            get { return !string.IsNullOrEmpty(_deviceType) && _deviceType[0] == 'R'; }
        }

        /// <summary>
        /// true if it is a wheel ergometer or a cross ergometer.
        /// </summary>
        public bool IsErgometer
        {
            get { return IsWheelErgometer || IsCrossErgometer; }
        }

        #endregion

        /// <summary>
        /// Measurement and setpoint state. _power is the last target power sent and _newPower the
        /// one requested through PW; the worker sends whenever they differ. _speed is in km/h,
        /// _distance in meters, and _energy sums power times _kjFactor times seconds. inCM enables
        /// accumulation and setpoint parsing.
        /// </summary>
        int _pulse;
        double _kjFactor = 4;
        int _power;
        int _targetPowerFromDevice = 0;
        int _newPower = 0;
        double _currentpower = 0;
        double _rpm;
        /// <summary>
        /// DateTime.Now ticks of the previous worker pass; the gap to the current pass is the time
        /// step used for accumulation.
        /// </summary>
        long lastCalculation = 0;
        double _timeInSeconds = 0;
        double _energy = 0;
        double _speed = 0;
        double _newSpeed = 0;
        double _distance = 0;
        double _currentSpeed = 0;
        double _currentIncline = 0;
        double _incline = 0;
        double _newIncline = 0;
        bool inCM = false;
        #region devices info
        /// <summary>
        /// Identification strings returned by the ID, KI, CA, VE and SN commands; _id is set to
        /// "FE01" only when a stationary-bike data page arrives.
        /// </summary>
        string _id;
        string _ca; // CApabilities
        string _ve;
        string _sn;
        #endregion
        string _deviceType;
        
        #endregion

        #region timing
        long _lastRead = 0;
        long _lastWrite = 0;
        #endregion

        #region initial setting
        /// <summary>
        /// Each Get step waits for a reply page. The data handler jumps to the matching Done step
        /// when that page arrives, and the worker issues the next request from a Done step.
        /// </summary>
        enum InitSteps : int
        {
            Start
            , GetManufacturer, DoneManufacturer
            , GetProductInfo, DoneProductInfo
            , GetGeneralSettings, DoneGeneralSettings
            , GetCapabilities, DoneCapabilities
        }
        #endregion

        #region Worker
        Queue<string> inputQueue;
        /// <summary>
        /// Replies produced by WriteFile, dequeued in FIFO order by ReadFile.
        /// </summary>
        Queue<string> outputQueue;
        Task worker;
        bool standby;
        /// <summary>
        /// Set true by the worker once it starts and false by Dispose; the loop exits when it reads
        /// false.
        /// </summary>
        bool canWork;
        bool initDone;
        /// <summary>
        /// Counts worker passes after init up to 300, sending resistance pages at passes 10, 100
        /// and 200; RS sets it back to 0, which repeats the warm-up.
        /// </summary>
        int fecAfterInitDone;
        InitSteps initSteps;
        /// <summary>
        /// Re-runs the link Setup, drops every stored page and restarts the init sequence from
        /// Start; the identification strings keep their values.
        /// </summary>
        void ResetFEC()
        {
            _antDevice.Setup();
            _product = null;
            _manufacturer = null;
            _feCaps = null;
            GeneralFEDataPage = null;
            _generalFEMetabolic = null;
            _generalSettings = null;
            _userConfig = null;
            TrainerPage = null;
            _trainerTorque = null;
            CalibrationPage = null;
            CalibrationProgressPage = null;
            initSteps = InitSteps.Start;
        }
        /// <summary>
        /// Builds a request-data-page command for the given page number and sends it without
        /// waiting for an acknowledgement; the answer comes back later through the DataIn handler.
        /// </summary>
        void RequestFECPage(FECPageNumbers page)
        {
            RequestDataPage rdp = new RequestDataPage();
            rdp.CommandType = CommandType.RequestDataPage;
            rdp.RequestedTransmisionResponse = 0x02;
            rdp.RequestedPageNumber = (byte)page;
            SendData(rdp);
        }
        /// <summary>
        /// Encodes the page, hands it to the link without waiting, and logs it both to the device
        /// log and to the FEC trace channel.
        /// </summary>
        public void SendData(FECDataPage page)
        {
            var packet = page.Encode();
            _antDevice.DataOut(packet);
            _antDevice.WriteLogLine("OUT: " + page.ToString());
            fecTracer.WriteLine("OUT: " + page.ToString(), "", TracerCategory.Protocol);
        }
        /// <summary>
        /// same as SendData but will wait for transmission ACK.
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public int SendDataAck(FECDataPage page)
        {
            var packet = page.Encode();
            var r = _antDevice.DataOutAck(packet);
            _antDevice.WriteLogLine("OUT: " + page.ToString() + " ==> " + r);
            fecTracer.WriteLine("OUT: " + page.ToString() + " ==> " + r, "", TracerCategory.Protocol);
            return r;
        }
        /// <summary>
        /// UTC tick stamp set by StartTimeout when a request is sent; Timedout measures from it.
        /// </summary>
        long cmdTimeout = 0;
        void StartTimeout()
        {
            cmdTimeout = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// The limit is converted to ticks of 100 ns. For example, 5000 ms becomes 50,000,000
        /// ticks, so this returns true once more than 5 s of UTC time has passed since
        /// StartTimeout.
        /// </summary>
        bool Timedout(long timeoutMS)
        {
            if (DateTime.UtcNow.Ticks - cmdTimeout > timeoutMS * TimeSpan.TicksPerMillisecond)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Waits 1 s, sets up the link and loops until canWork is false, sleeping 10 ms per pass.
        /// Any exception leaves the loop and is only traced, after which the worker stops.
        /// </summary>
        void workerExec()
        {
            DeviceFactory.Platform.Sleep(1000);
            canWork = true;
            try
            {
                _antDevice.Setup();
                while (canWork)
                {
                    if (_antDevice.Connected)
                    {
                        #region INIT
                        if (!initDone)
                        {
                            // Each pass handles one step; a Done step sends the next request and a
                            // Get step only checks its 5 s timeout.
                            switch (initSteps)
                            {
                                #region Manufacturer
                                case InitSteps.Start:
                                    RequestFECPage(FECPageNumbers.ManufacturerInformation);
                                    initSteps = InitSteps.GetManufacturer;
                                    StartTimeout();
                                    break;
                                // On timeout the worker goes back to Start, which sends the
                                // manufacturer request again.
                                case InitSteps.GetManufacturer:
                                    if (Timedout(5000))
                                    {
                                        initSteps = InitSteps.Start;
                                    }
                                    break;
                                // Reached when the handler receives the manufacturer page, or
                                // again after the product request times out; it requests product
                                // information.
                                case InitSteps.DoneManufacturer:
                                    #endregion

                                    #region Product Information
                                    RequestFECPage(FECPageNumbers.ProductInformation);
                                    initSteps = InitSteps.GetProductInfo;
                                    StartTimeout();
                                    break;
                                // A timeout returns to DoneManufacturer, so product information is
                                // requested again rather than skipped.
                                case InitSteps.GetProductInfo:
                                    if (Timedout(5000))
                                    {
                                        initSteps = InitSteps.DoneManufacturer;
                                    }
                                    break;
                                // Reached on product page arrival or after the capabilities
                                // request times out; it requests general settings.
                                case InitSteps.DoneProductInfo:
                                    #endregion
                                    #region General Settings
                                    RequestFECPage(FECPageNumbers.GeneralSettings);
                                    initSteps = InitSteps.GetGeneralSettings;
                                    StartTimeout();
                                    break;
                                // A timeout here moves on to capabilities without the
                                // general-settings page, so it is the only step that proceeds
                                // without its reply.
                                case InitSteps.GetGeneralSettings:
                                    if (Timedout(5000))
                                    {
                                        initSteps = InitSteps.DoneGeneralSettings;
                                    }
                                    break;
                                // Also entered from the handler when the device reports the
                                // request-data-page command as not supported.
                                case InitSteps.DoneGeneralSettings:
                                    #endregion
                                    #region Capabilities
                                    RequestFECPage(FECPageNumbers.FECapabilities);
                                    initSteps = InitSteps.GetCapabilities;
                                    StartTimeout();
                                    break;
                                // A timeout jumps back to DoneProductInfo, which requests general
                                // settings and then capabilities again.
                                case InitSteps.GetCapabilities:
                                    if (Timedout(5000))
                                    {
                                        initSteps = InitSteps.DoneProductInfo;
                                    }
                                    break;
                                case InitSteps.DoneCapabilities:
                                    #endregion
                                    // Needs _id, _ca and _ve to be set. _id is only set by a
                                    // StationaryBike general data page, _ca by the manufacturer
                                    // page and _ve by the product page. GeneralFEDataPage is null
                                    // after a reconnect until its page arrives again. On failure
                                    // initSteps stays DoneCapabilities, so this check repeats
                                    // every loop.
                                    initDone = !string.IsNullOrEmpty(_id) && !string.IsNullOrEmpty(_ca) && !string.IsNullOrEmpty(_ve)
                                                        && GeneralFEDataPage != null && GeneralFEDataPage.EquipmentType == searchedEquipment;
                                    if (!initDone)
                                    {
                                        DeviceFactory.Platform.TraceWriteLine("Failed to INIT FEC Device!");
                                    }
                                    break;
                            }
                        }
                        #endregion
                        if (initDone)
                        {
                            // Warm-up of 300 passes, about 3 s at the 10 ms pause, sending zero
                            // basic, track and wind resistance. lastCalculation is refreshed on
                            // every warm-up pass so this period adds no time, distance or energy.
                            if (fecAfterInitDone < 300)
                            {
                                switch (fecAfterInitDone)
                                {
                                    case 10:
                                        var brp = new BasicResistancePage();
                                        brp.TotalResistance = 0;
                                        SendDataAck(brp);
                                        break;
                                    case 100:
                                        var trp = new TrackResistancePage();
                                        trp.Grade = 0;
                                        trp.RollingResistance = 0;
                                        SendDataAck(trp);
                                        break;
                                    case 200:
                                        var wrp = new WindResistancePage();
                                        wrp.DraftingFactor = 0;
                                        wrp.WindSpeed = 0;
                                        wrp.WindResistanceCoefficient = 0;
                                        SendDataAck(wrp);
                                        break;
                                }
                                fecAfterInitDone++;
                                lastCalculation = DateTime.Now.Ticks;
                            }
                            else
                            {
                                // Target power is sent only to ergometers and only when the
                                // requested value differs from the last one sent. Because the
                                // constructor sets _newPower to 25 while _power starts at 0, the
                                // first pass after warm-up sends 25 W. The target-power page is
                                // then requested back from the device.
                                if (IsErgometer)
                                {
                                    if (_newPower != _power)
                                    {
                                        TargetPowerPage tpp = new TargetPowerPage();
                                        tpp.TargetPower = (float)_newPower;
                                        SendDataAck(tpp);
                                        _power = _newPower;
                                        _lastWrite = DateTime.Now.Ticks;
                                        RequestFECPage(FECPageNumbers.TargetPower);
                                    }
                                }

                                // d is the elapsed seconds since the last pass, and speed in km/h
                                // is divided by 3.6 to give m/s. For example, 36 km/h over 0.01 s
                                // adds 0.1 m. With 200 W and factor 4, one second adds 800 to
                                // _energy. Nothing accumulates outside CM mode, for non-ergometers
                                // or at zero speed.
                                var now = DateTime.Now.Ticks;
                                var timeDiff = now - lastCalculation;
                                if (inCM && IsErgometer && _speed > 0)
                                {
                                    double d = timeDiff / (double)TimeSpan.TicksPerSecond;
                                    _timeInSeconds += d;
                                    _distance += ((_speed / 3.6) * d); // unit = meter
                                    _energy += (_currentpower * _kjFactor * d);
                                }
                                // Resent after any setter changed a value, and once after the
                                // first warm-up because the flag starts true.
                                if (_userConfigChanged)
                                {
                                    SendUserConfiguration();
                                }
                                lastCalculation = now;
                            }
                        }//if (initDone)
                    }
                    else if (!_antDevice.Pending)
                    {
                        // Once disconnected with nothing pending, all pages are cleared and init
                        // restarts from Start, followed by the warm-up and a new target power.
                        ResetFEC();
                        initDone = false;
                        fecAfterInitDone = 0;
                        _power = 0;
                    }
                    // The pause sets the pace of the warm-up counter; the init timeouts use the
                    // clock instead.
                    DeviceFactory.Platform.Sleep(10);
                }//while (canWork)
            }
            catch (Exception ex)
            {
                DeviceFactory.Platform.TraceWriteLine("ANTDevice::workerExec: " + ex.Message);
            }
        }

        /// <summary>
        /// Called by the worker when a setter changed a value and by the data handler when the
        /// trainer reports that configuration is required; the flag is cleared after the send
        /// whatever DataOutAck returns.
        /// </summary>
        private void SendUserConfiguration()
        {
            var ucp = new UserConfigurationPage();
            ucp.BicycleWeight = BicycleWeight;
            ucp.BicycleWheelDiameter = BicycleWheelDiameter;
            ucp.UserWeight = UserWeight;
            ucp.GearRatio = GearRatio;
            SendDataAck(ucp);
            _userConfigChanged = false;
        }

        #endregion
        
        #region IANT_Listner
        /// <summary>
        /// Decodes a received page; data that does not decode to a page is ignored. Otherwise the
        /// page is logged and dispatched on its page number. Receiving an init page at any time
        /// resets initSteps to that page's Done step.
        /// </summary>
        void _antDevice_FECDataIn(byte[] data)
        {
            FECDataPage fe = FECDataPage.DecodePage(data);
            if (fe != null)
            {
                // The device number follows whatever the link reports, so DeviceName shows the
                // number of the connected device.
                if (_antDevice.DeviceNumber != DeviceNumber)
                    DeviceNumber = _antDevice.DeviceNumber;

                fecTracer.WriteLine("IN : " + fe.ToString(), "", TracerCategory.Protocol);
                _antDevice.WriteLogLine("IN : " + fe.ToString());

                FECPageNumbers pn = (FECPageNumbers)fe.DataPageNumber;
                switch (pn)
                {
                    case FECPageNumbers.Calibration:
                        CalibrationPage = fe as CalibrationPage;
                        break;
                    case FECPageNumbers.CalibrationProgress:
                        CalibrationProgressPage = fe as CalibrationProgressPage;
                        break;
                    case FECPageNumbers.CommandStatus:
                        {
                            var csp = fe as CommandStatusPage;
                            if (csp.CommandStatus == CommandStatus.NotSupported)
                            {
                                switch (csp.LastRecievedCommandID)
                                {
                                    case (byte)CommandType.RequestDataPage:
                                        // if the first page i ask for is not supported, the device is a trainer that expects only
                                        // trainer commands - no need to ask for more info
                                        _generalSettings = new GeneralSettingsPage();
                                        initSteps = InitSteps.DoneGeneralSettings;
                                        break;
                                }
                            }
                            else
                            {
                                // For a supported target-power command, the power the device
                                // reports is stored rounded, e.g. 149.6 becomes 150.
                                switch (csp.LastRecievedCommandID)
                                {
                                    case (byte)CommandType.TargetPower:
                                        {
                                            TargetPowerCommandStatusData tpcsd = csp.Data as TargetPowerCommandStatusData;
                                            _targetPowerFromDevice = (int)Math.Round(tpcsd.TargetPower);
                                        }
                                        break;
                                    case (byte)CommandType.BasicResistance:
                                        {
                                            var brcsd = csp.Data as BasicResistanceCommandStatusData;
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                    // Arrival ends the capabilities wait and lets the final init check run.
                    case FECPageNumbers.FECapabilities:
                        _feCaps = fe as FECapabilitiesPage;
                        initSteps = InitSteps.DoneCapabilities;
                        break;
                    case FECPageNumbers.GeneralSettings:
                        _generalSettings = fe as GeneralSettingsPage;
                        initSteps = InitSteps.DoneGeneralSettings;
                        break;
                    case FECPageNumbers.ManufacturerInformation:
                        _manufacturer = fe as ManufacturerInformationPage;
                        initSteps = InitSteps.DoneManufacturer;
                        // Built as ManufacturerID-ModelNumber-HardwareRevision, e.g. 32, 5 and 1
                        // give "32-5-1".
                        _ca = _manufacturer.ManufacturerID + "-" + _manufacturer.ModelNumber + "-" + _manufacturer.HardwareRevision;
                        break;
                    case FECPageNumbers.ProductInformation:
                        _product = fe as ProductInformationPage;
                        initSteps = InitSteps.DoneProductInfo;
                        _sn = _product.SerialNumber.ToString();
                        // The supplemental revision is appended unless it is 255. For example,
                        // revision 12 with supplemental 3 gives "123", and with 255 gives "12".
                        _ve = _product.SoftwareRevision.ToString() + (_product.SoftwareRevisionSupplemental == 255 ? "" : _product.SoftwareRevisionSupplemental.ToString());
                        break;
                    case FECPageNumbers.UserConfiguration:
                        _userConfig = fe as UserConfigurationPage;
                        break;
                    case FECPageNumbers.GeneralFEData:
                        GeneralFEDataPage = fe as GeneralFEDataPage;
                        // Only a stationary bike sets _deviceType and _id. The page speed is
                        // multiplied by 3.6 into km/h, e.g. 8.5 becomes 30.6, and a heart rate of
                        // 255 is reported as 0.
                        if (GeneralFEDataPage.EquipmentType == EquipmentType.StationaryBike)
                        {
                            _deviceType = "B";
                            _id = "FE01";
                        }
                        _currentSpeed = _speed = GeneralFEDataPage.Speed * 3.6;
                        _pulse = GeneralFEDataPage.HeartRate == 255 ? 0 : GeneralFEDataPage.HeartRate;
                        break;
                    case FECPageNumbers.GeneralFEMetabolic:
                        _generalFEMetabolic = fe as GeneralFEMetabolicPage;
                        break;
                    case FECPageNumbers.SpecificTrainer:
                        // Supplies the cadence and instantaneous power used by the status replies
                        // and the energy sum. A user-configuration flag triggers an immediate
                        // resend, and a calibration flag raises the calibration event only after
                        // init.
                        TrainerPage = fe as SpecificTrainerPage;
                        _rpm = TrainerPage.Cadence;
                        _currentpower = TrainerPage.Power;
                        if (TrainerPage.TrainerStatus.HasFlag(TrainerStatus.UserConfigurationRequired))
                            SendUserConfiguration();
                        if (TrainerPage.TrainerStatus.HasFlag(TrainerStatus.BicyclePowerCalibrationRequired) || TrainerPage.TrainerStatus.HasFlag(TrainerStatus.ResistanceCalibrationRequired))
                        {
                            // we don't need to switch to calibration mode. just command bike to start calibration
                            if (initDone)
                                DeviceFactory.Instance.emitANTDeviceNeedsCalibration(this);
                        }
                        break;
                    case FECPageNumbers.SpecificTrainerTorque:
                        _trainerTorque = fe as SpecificTrainerTorquePage;
                        break;
                    default:
                        break; // ignore other cases...
                }
            }
        }
        #endregion
        
        #region IDevice
        /// <summary>
        /// Shared by all instances and created by the first constructor that finds it null.
        /// </summary>
        static ITraceChannel fecTracer;
        IANTDevice _antDevice = null;
        public IANTDevice Device { get { return _antDevice; } }

        /// <summary>
        /// The worker starts before standby, initDone and _newPower are assigned, but it sleeps 1 s
        /// before touching anything. The constructor itself also blocks for about 1 s.
        /// </summary>
        public ANTDevice(FEC.EquipmentType eqType, ushort deviceNumber)
        {
            _deviceNumber = deviceNumber;
            if (fecTracer == null)
                fecTracer = DeviceFactory.Platform.GetTraceChannel("FEC");
            searchedEquipment = eqType;

            _antDevice = DeviceFactory.ConnectionInterfaces.CreateFECANTDevice(deviceNumber);
            _antDevice.DataIn += new IANT_DataInHandler(_antDevice_FECDataIn);
            inputQueue = new Queue<string>();
            outputQueue = new Queue<string>();
            worker = Task.Factory.StartNew(workerExec, TaskCreationOptions.LongRunning);
            standby = false;
            initDone = false;
            _newPower = 25;
            _kjFactor = 4;
            DeviceFactory.Platform.Sleep(1000); // give ANT some time to start
        }

        /// <summary>
        /// Clearing canWork ends the worker loop at its next check; close then disposes the link.
        /// </summary>
        public void Dispose()
        {
            canWork = false;
            close();
        }

        /// <summary>
        /// Close the device, any existing connection to this device is lost
        /// </summary>
        public void close()
        {
            if (_antDevice != null)
                _antDevice.Dispose();
            initDone = false;
        }

        /// <summary>
        /// Overwritten by the constructor; the final init step requires the general data page to
        /// report this type.
        /// </summary>
        EquipmentType searchedEquipment = EquipmentType.StationaryBike;

        /// <summary>
        /// Sets the standby flag of the device.
        /// </summary>
        /// <param name="on">true will put the device in standby mode, false will take it out of standby mode</param>
        public void setStandby(bool on)
        {
            standby = on;
        }

        /// <summary>
        /// Returns the next queued response, or an empty string if none is queued.
        /// </summary>
        /// <returns>the response text</returns>
        public string ReadFile()
        {
            // Returns an empty string when the queue is empty; each WriteFile call adds exactly
            // one entry.
            string str = "";
            if (outputQueue.Count > 0)
            {
                str = outputQueue.Dequeue();
            }
            return str;
        }

        /// <summary>
        /// For example, a bike with no manufacturer enum and device number 1234 gives "Bike trainer
        /// 1234". With neither the manufacturer nor the equipment type known, the result is "FE-C
        /// 1234".
        /// </summary>
        public string DeviceName
        {
            get
            {
                List<string> ll = new List<string>();
                if (_manufacturer != null && _manufacturer.ManufacturerEnum.HasValue)
                    ll.Add(_manufacturer.ManufacturerEnum.Value.ToString().ToUpper());
                if (GeneralFEDataPage != null)
                {
                    switch (GeneralFEDataPage.EquipmentType)
                    {
                        case EquipmentType.StationaryBike: ll.Add("Bike trainer"); break;
                        case EquipmentType.Treadmill: ll.Add("Treadmill"); break;
                        case EquipmentType.Elliptical: ll.Add("Elliptical"); break;
                        case EquipmentType.Rower: ll.Add("Rower"); break;
                    }
                }
                if (ll.Count == 0)
                    ll.Add("FE-C");
                ll.Add(DeviceNumber.ToString());
                return string.Join(" ", ll);
            }
        }

        /// <summary>
        /// Handles a text command and queues the response for ReadFile.
        /// </summary>
        /// <param name="str">command to handle</param>
        public void WriteFile(string str)
        {
            // Commands of 2 characters or fewer, commands sent before init, and commands with no
            // link all leave the reply empty, and that empty string is still queued.
            string tmpstr = "";
            string tmpstr2 = "";
            string tmpstr3 = "";
            if (str.Length > 2)
            {
                if (initDone)
                {
                    if (_antDevice != null)
                    {
                        // Commands match case-insensitively on their first two characters, and on
                        // three for ES1, so "pw150" is treated like "PW150".
                        tmpstr2 = str.Substring(0, 2).ToUpper();
                        if (str.Length > 3)
                            tmpstr3 = str.Substring(0, 3).ToUpper();
                        if (str.Length > 4)
                            str.Substring(0, 4).ToUpper();
                        // For example, "FE01", "B" and "123" give "FE01B123".
                        if (tmpstr2 == "ID")
                            tmpstr = _id + _deviceType + _ve + "\r\n";
                        else if (tmpstr2 == "KI")
                            tmpstr = _id + _deviceType + "\t" + DeviceName + "\r\n";
                        else if (tmpstr2 == "CA")
                            tmpstr = _ca + "\r\n";
                        else if (tmpstr2 == "VE")
                            tmpstr = _ve + "\r\n";
                        else if (tmpstr2 == "SN")
                            tmpstr = _sn + "\r\n";
                        else if (tmpstr2 == "RS")
                        {
                            // Ends CM mode and clears the session totals. Resetting
                            // fecAfterInitDone makes the worker repeat the warm-up resistance
                            // pages. _power becomes 25 while _newPower keeps its value, so a
                            // different setpoint is sent again after the warm-up.
                            inCM = false;
                            fecAfterInitDone = 0;
                            _power = 25;
                            _incline = 0;
                            _distance = 0;
                            _timeInSeconds = 0;
                            _energy = 0;
                            _speed = 0;
                            tmpstr = "ACK" + "\r\n";
                        }
                        else if (tmpstr2 == "CM")
                        {
                            // Turns on accumulation and the parsing of PW, PS and PI values.
                            inCM = true;
                            tmpstr = "ACK" + "\r\n";
                        }
                        else if (tmpstr2 == "ST")
                        {
                            // Fields, tab separated: pulse, cadence, speed in tenths of km/h,
                            // distance in hundreds of meters, last sent power as three digits,
                            // energy divided by 1000, elapsed mm:ss and current power. For
                            // example, 125 s shows as "02:05". Device types that match neither
                            // branch get an empty reply.
                            if (IsErgometer)
                            {
                                int d = (int)Math.Round(_timeInSeconds);
                                string ts = (d / 60).ToString("D2") + ":" + (d % 60).ToString("D2");
                                tmpstr = string.Format("{0}\t{1}\t{2:F0}\t{3:F0}\t{4:D3}\t{5:F0}\t{6}\t{7}" + "\r\n"
                                    , _pulse
                                    , (int)Math.Floor(_rpm)
                                    , Math.Round(_speed * 10)
                                    , Math.Round(_distance / 100)
                                    , _power
                                    , Math.Round(_energy / 1000)
                                    , ts
                                    , Math.Round(_currentpower));
                            }
                            else if (IsTreadmill)
                            {
                                // Same layout as the ergometer reply, except that distance is in
                                // tens of meters and the power fields are replaced by incline and
                                // current speed and incline.
                                int d = (int)Math.Round(_timeInSeconds);
                                string ts = (d / 60).ToString("D2") + ":" + (d % 60).ToString("D2");
                                tmpstr = string.Format("{0}\t{1:F0}\t{2:F0}\t{3:F0}\t{4:F0}\t{5}\t{6:F0}\t{7:F0}" + "\r\n"
                                    , _pulse
                                    , Math.Round(_speed * 10)
                                    , Math.Round(_distance / 10)
                                    , _incline
                                    , Math.Round(_energy / 1000)
                                    , ts
                                    , Math.Round(_currentSpeed * 10)
                                    , _currentIncline
                                    );
                            }
                        }
                        else if (tmpstr3 == "ES1")
                        {
                            if (IsErgometer)
                            {
                                int d = (int)Math.Round(_timeInSeconds);
                                string ts = (d / 60).ToString("D2") + ":" + (d % 60).ToString("D2");
                                int status = 111;
                                // TrainerPage can still be null if no trainer page has arrived,
                                // which keeps 111. SpeedTooLow maps to 0, SpeedTooHigh to 511,
                                // anything else to 111.
                                var trainerPage = TrainerPage;
                                if (trainerPage != null)
                                switch (trainerPage.TargetPowerLimits)
                                {
                                    case TargetPowerLimits.SpeedTooLow:
                                        status = 0;
                                        break;

                                    case TargetPowerLimits.SpeedTooHigh:
                                        status = 511;
                                        break;

                                    default:
                                        status = 111;
                                        break;
                                }
                                // Three literal zeros, the status from above, then the same fields
                                // as ST.
                                tmpstr = string.Format("0\t0\t0\t{8}\t{0}\t{1}\t{2:F0}\t{3:F0}\t{4:D3}\t{5:F0}\t{6}\t{7}" + "\r\n"
                                    , _pulse
                                    , (int)Math.Floor(_rpm)
                                    , Math.Round(_speed * 10)
                                    , Math.Round(_distance / 100)
                                    , _power
                                    , Math.Round(_energy / 1000)
                                    , ts
                                    , Math.Round(_currentpower)
                                    , status
                                );
                            }
                            else tmpstr = "ERROR" + "\r\n";

                        }
                        else if (tmpstr2 == "PW")
                        {
                            // The number after "PW" is parsed only in CM mode, and a failed parse
                            // keeps the previous request; for example, "PW150" asks for 150 W. The
                            // reply echoes the requested _newPower, which the worker sends on its
                            // next pass.
                            if (IsErgometer)
                            {
                                if (inCM)
                                {
                                    string valuestr = str.Substring(2);
                                    int value = 0;
                                    if (int.TryParse(valuestr, out value))
                                    {
                                        _newPower = value;
                                    }
                                }
                                int d = (int)Math.Round(_timeInSeconds);
                                string ts = (d / 60).ToString("D2") + ":" + (d % 60).ToString("D2");
                                tmpstr = string.Format("{0}\t{1}\t{2:F0}\t{3:F0}\t{4:D3}\t{5:F0}\t{6}\t{7}" + "\r\n"
                                    , _pulse
                                    , (int)Math.Floor(_rpm)
                                    , Math.Round(_speed * 10)
                                    , Math.Round(_distance / 100)
                                    , _newPower
                                    , Math.Round(_energy / 1000)
                                    , ts
                                    , Math.Round(_currentpower));
                            }
                            else tmpstr = "ERROR" + "\r\n";
                        }
                        else if (tmpstr2 == "PS")
                        {
                            if (IsTreadmill)
                            {
                                if (inCM)
                                {
                                    // The value is read in tenths, so "PS125" stores 12.5, and the
                                    // reply shows it back in tenths.
                                    string valuestr = str.Substring(2);
                                    double value = 0;
                                    if (double.TryParse(valuestr, out value))
                                    {
                                        _newSpeed = value / 10;
                                    }
                                }
                                int d = (int)Math.Round(_timeInSeconds);
                                string ts = (d / 60).ToString("D2") + ":" + (d % 60).ToString("D2");
                                tmpstr = string.Format("{0}\t{1:F0}\t{2:F0}\t{3:F0}\t{4:F0}\t{5}\t{6:F0}\t{7:F0}" + "\r\n"
                                    , _pulse
                                    , Math.Round(_newSpeed * 10)
                                    , Math.Round(_distance / 10)
                                    , _incline
                                    , Math.Round(_energy / 1000)
                                    , ts
                                    , Math.Round(_currentSpeed * 10)
                                    , _currentIncline);
                            }
                            else tmpstr = "ERROR" + "\r\n";
                        }
                        else if (tmpstr2 == "PI")
                        {
                            if (IsTreadmill)
                            {
                                if (inCM)
                                {
                                    // The value is stored as given and echoed in the incline
                                    // field.
                                    string valuestr = str.Substring(2);
                                    double value = 0;
                                    if (double.TryParse(valuestr, out value))
                                    {
                                        _newIncline = value;
                                    }
                                }
                                int d = (int)Math.Round(_timeInSeconds);
                                string ts = (d / 60).ToString("D2") + ":" + (d % 60).ToString("D2");
                                tmpstr = string.Format("{0}\t{1:F0}\t{2:F0}\t{3:F0}\t{4:F0}\t{5}\t{6:F0}\t{7:F0}" + "\r\n"
                                    , _pulse
                                    , Math.Round(_speed * 10)
                                    , Math.Round(_distance / 10)
                                    , _newIncline
                                    , Math.Round(_energy / 1000)
                                    , ts
                                    , Math.Round(_currentSpeed * 10)
                                    , _currentIncline);
                            }
                            else tmpstr = "ERROR" + "\r\n";
                        }
                        else if (tmpstr2 == "BR") // brake
                        {
                            // Acknowledged without sending anything to the device.
                            tmpstr = "ACK" + "\r\n";
                        }

                        else tmpstr = "ERROR" + "\r\n";
                    }
                }
            }
            // A reply that is only the line end means its field was empty or null, e.g. SN before
            // a product page arrives, and it becomes ERROR.
            if (tmpstr == "\r\n")
                tmpstr = "ERROR" + "\r\n";
            // The log line pairs the command, with CR and LF removed, with the reply minus its
            // trailing CR LF; replies starting KRE are not logged.
            if (tmpstr.Length > 2 && tmpstr3 != "KRE")
            {
                DeviceFactory.Instance.emitCommunicationLog("", 0, true, str.Replace("\r", "").Replace("\n", "") + " > " + tmpstr.Substring(0, tmpstr.Length - 2));
            }
            outputQueue.Enqueue(tmpstr);
        }

        /// <summary>
        /// Check if the device initialisation is done
        /// </summary>
        /// <returns>true if the initialisation is done and the device is open</returns>
        public bool InitDone
        {
            get
            {
                // True only while the init sequence has completed and a link object exists.
                return initDone && _antDevice != null;
            }
        }

        ushort _deviceNumber;
        public ushort DeviceNumber
        {
            get { return _deviceNumber; }
            // Assigned only by the constructor and by the data handler when the link reports a
            // different number.
            private set { _deviceNumber = value; }
        }

        /// <summary>
        /// Calories constant.
        /// The amount of energy (Kilojoules) Input (Power) usually consumes compaired to Calories burnt by the human body performing the Input.
        /// default value is 4 as commonly used.
        /// usually Human bodys are only 25% efficient when it comes to converting energy.
        /// </summary>
        public double KJFactor
        {
            get { return _kjFactor; }
            // Read on every accumulation step, so a change affects only energy added afterwards.
            set { _kjFactor = value; }
        }

        public bool IsOpen
        {
            get
            {
                // True whenever a link object exists.
                return _antDevice != null;
            }
        }
        #endregion
    }
}
