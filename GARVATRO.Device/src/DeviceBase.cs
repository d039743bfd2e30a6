using System;
using System.Linq;
using System.Text;

using GARVATRO.ZalvevexIF;
using GARVATRO.DeviceList;
using GARVATRO.Device.ANT;

namespace GARVATRO.Device
{
    public abstract class DeviceBase
    {
        protected GARVATRO.DeviceList.Device deviceInfo;
        protected DeviceClass deviceClassInfo;
        protected DeviceKeyboard deviceKeyboard;
        protected int deviceID;
        protected int fhandle;
        protected Common.DeviceType ftype;
        protected bool fdemoDevice;
        protected bool fghostDevice;
        internal InterfaceBase baseInt;

        protected double cCurrentSpeed;
        protected double cDistance;
        protected double cPulse;
        protected double cTime;
        protected double cJoule;
        protected Boolean? cIsCrossErgo;
        protected double? cMinValue;
        protected double? cMaxValue;
        protected double? cMinInclination;
        protected double? cMaxInclination;
        protected double? cValueStep;
        protected double? cSpeedAt60RPM;
        protected double? cPowerFactor;
        protected Int32 cNewData;
        protected Int32? cOnlineStatus;
        protected Boolean cIsRunning;
        protected Boolean cInRecovery;
        protected Boolean cHasFitness;
        protected double cFitness;
        protected double cFitnessMax;
        protected double cFitnessMin;
        protected double? cdSpeedOverride;

        /// <summary>
        /// The parameterless constructor leaves baseInt null, so isValid() is false. Most members
        /// dereference baseInt and would throw on such an instance.
        /// </summary>
        public DeviceBase()
        {
            this.deviceID = -1;
            this.ftype = Common.DeviceType.dtBase;
            this.fhandle = -1;
            this.baseInt = null;
            this.fdemoDevice = false;
            this.fghostDevice = false;
        }

        internal DeviceBase(int handle, int deviceID, InterfaceBase iface)
        {
            this.deviceID = deviceID;
            this.ftype = Common.DeviceType.dtBase;
            this.fhandle = handle;
            this.baseInt = iface;
            this.fdemoDevice = false;
            this.fghostDevice = false;
        }

        public bool isValid()
        {
            if (baseInt != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Any result of zero or more from the interface counts as success.
        /// </summary>
        public bool Reset()
        {
            if (baseInt.GeraeteFunktion(fhandle, 1, 0) >= 0)
                return true;
            else
                return false;
        }

        public void Recovery()
        {
            baseInt.GeraeteFunktion(this.fhandle, 3, 0);
        }

        public virtual double getCurrentSpeed(bool normed)
        {
            return cCurrentSpeed;
        }

        public virtual void setSpeedOverride(double value)
        {
            cdSpeedOverride = value;
        }

        public virtual double getDistance()
        {
            return cDistance;
        }

        public virtual double getPulse()
        {
            return cPulse;
        }

        public virtual double getTime()
        {
            return cTime;
        }

        public virtual double getJoule()
        {
            return cJoule;
        }

        public virtual Boolean isDemoDevice()
        {
            return this.fdemoDevice;
        }

        public virtual void setDemoDevice(Boolean demo)
        {
            this.fdemoDevice = demo;
        }

        public virtual void setGhostDevice(Boolean ghost)
        {
            this.fghostDevice = ghost;
        }

        public virtual Boolean isGhostDevice()
        {
            return this.fghostDevice;
        }

        /// <summary>
        /// The demo calls cast baseInt to InterfaceDemo, so they rely on a demo device always
        /// having a demo interface. A non-demo device returns -1 here.
        /// </summary>
        public virtual double getDemoTargetRPM()
        {
            if (this.isDemoDevice())
                return ((InterfaceDemo)(baseInt)).getDemoTargetRPM(fhandle);
            else
                return -1;
        }

        public virtual void setDemoTargetRPM(double rpm)
        {
            if (this.isDemoDevice())
                ((InterfaceDemo)(baseInt)).setDemoTargetRPM(fhandle, rpm);
        }

        /// <summary>
        /// On success this clears the at-end flag and marks the training as started in the
        /// factory's per-handle state. On failure the interface's error code and text are read but
        /// not returned, so the caller only sees false.
        /// </summary>
        public virtual Boolean startTraining(int iUser, int iOpt)
        {
            Boolean bRet = baseInt.startTraining(fhandle, iUser, iOpt);
            if (bRet)
            {
                DeviceFactory.Instance.setAtEnd(fhandle, false);
                DeviceFactory.Instance.setTrainingStarted(fhandle, true);
                return bRet;
            }
            else
            {
                int ecl = baseInt.getLastErrorCode();
                string ect = baseInt.getLastErrorCodeText();
            }
            return bRet;
        }

        /// <summary>
        /// The order is: end training on the interface, clear the started flag, then stop a demo
        /// device. setDemoStopped does nothing for non-demo devices.
        /// </summary>
        public virtual void stopTraining()
        {
            baseInt.endTraining(fhandle);
            DeviceFactory.Instance.setTrainingStarted(fhandle, false);
            this.setDemoStopped(true);
        }

        public void standBy()
        {
            baseInt.setStandByState(fhandle, true);
        }

        public void wakeUp()
        {
            baseInt.setStandByState(fhandle, false);
        }

        public ANTDevice GetANTDevice()
        {
            return baseInt.GetANTDevice(fhandle);
        }

        /// <summary>
        /// The Bluetooth Smart (FE-C over BLE) link of the device, or null.
        /// </summary>
        public BTSmartDevice GetBLEDevice()
        {
            return baseInt.GetBLEDevice(fhandle);
        }

        public void SetUserConfiguration(double userWeight, double bikeWeight, double wheelDiameter, double gearRatio)
        {
            baseInt.SetUserConfiguration(fhandle, userWeight, bikeWeight, wheelDiameter, gearRatio);
        }

        /// <summary>
        /// Height, last speed and last distance are kept per handle in the factory, not in this
        /// object.
        /// </summary>
        protected void setHeightDistance(double dist)
        {
            DeviceFactory.Instance.setHeightDistance(fhandle, dist);
        }

        protected double heightDistance()
        {
            return DeviceFactory.Instance.getHeightDistance(fhandle);
        }

        protected void setLastSpeed(double speed)
        {
            DeviceFactory.Instance.setLastSpeed(fhandle, speed);
        }

        protected double lastSpeed()
        {
            return DeviceFactory.Instance.getLastSpeed(fhandle);
        }

        protected void setLastDistance(double dist)
        {
            DeviceFactory.Instance.setLastDistance(fhandle, dist);
        }

        protected double lastDistance()
        {
            return DeviceFactory.Instance.getLastDistance(fhandle);
        }

        public void setDemoStopped(Boolean stopped)
        {
            if (this.fdemoDevice)
                ((InterfaceDemo)(baseInt)).setDemoDeviceStopped(fhandle, stopped);
        }

        /// <summary>
        /// Ghost calls cast baseInt to InterfaceGhost, and only when the ghost flag is set. A
        /// non-ghost device is never reported as stopped.
        /// </summary>
        public void setGhostStopped(Boolean stopped)
        {
            if (this.fghostDevice)
                ((InterfaceGhost)(baseInt)).setGhostDeviceStopped(fhandle, stopped);
        }

        public Boolean isGhostStopped()
        {
            return (this.fghostDevice && ((InterfaceGhost)(baseInt)).getGhostDeviceStopped(fhandle));
        }

        public void setGhostTime(int time)
        {
            if (this.fghostDevice)
                ((InterfaceGhost)(baseInt)).setGhostDeviceTime(fhandle, time);
        }

        public void initGhost(int time, double startDistance)
        {
            if (this.fghostDevice)
                ((InterfaceGhost)(baseInt)).initGhostDevice(fhandle, time, startDistance);
        }

        /// <summary>
        /// A value cached by UpdateCachedData wins. Before that, a pitch cross trainer counts as
        /// cross, and any class name that starts with "cr", in any case, counts as cross. The name
        /// must have at least two characters, or Substring throws.
        /// </summary>
        public Boolean isCrossErgo()
        {
            if (cIsCrossErgo != null)
                return (Boolean)cIsCrossErgo;

            if (ftype == Common.DeviceType.dtPitchCrossTrainer)
                return true;
            else
                if (getClassBezeichnungRAW().Substring(0, 2).ToLower() == "cr")
                return true;
            else
                return false;
        }

        /// <summary>
        /// Demo and ghost devices are never Bluetooth. Other devices cast baseInt to InterfaceErgo.
        /// </summary>
        public Boolean isBluetooth()
        {
            if (isDemoDevice() || isGhostDevice())
                return false;
            else
                return ((InterfaceErgo)(baseInt)).isBluetoothDevice(fhandle);
        }

        public Boolean isAtEnd()
        {
            return DeviceFactory.Instance.getAtEnd(fhandle);
        }

        /// <summary>
        /// Marking the end also clears training-started and stops a demo device. This matches
        /// stopTraining, except the interface session is not ended here.
        /// </summary>
        public void setAtEnd(Boolean atEnd)
        {
            DeviceFactory.Instance.setAtEnd(fhandle, atEnd);
            DeviceFactory.Instance.setTrainingStarted(fhandle, false);
            this.setDemoStopped(true);
        }

        public void setStartDistance(double dist)
        {
            baseInt.setData(fhandle, TrainingsSetDataType.TDS_Dist, dist);
        }

        public void setStartEnergy(double energy)
        {
            baseInt.setData(fhandle, TrainingsSetDataType.TDS_Joule, energy);
        }

        public void setStartTime(double time)
        {
            baseInt.setData(fhandle, TrainingsSetDataType.TDS_Time, time);
        }

        // set strokes
        public void setStartStrokes(double strokes)
        {
            baseInt.setData(fhandle, TrainingsSetDataType.TDS_Strokes, strokes);
        }

        /// <summary>
        /// When a Bluetooth name exists and is not empty, its "ELNERIO" part is replaced by the
        /// trainer name plus a space. Otherwise the plain trainer name is returned.
        /// </summary>
        public String getTrainerBezeichnung()
        {
            String ret = baseInt.getTrainerStringInfoID(deviceID, TrainerStringInfoType.TSIT_TrainerBez);
            String blueName = baseInt.getBlueToothName(fhandle);

            if (blueName != null)
            {
                if (!blueName.Equals(""))
                    ret = blueName.Replace("ELNERIO", ret + " ");
            }

            return ret;
        }

        /// <summary>
        /// The static lookups go through the factory's ergo interface, not a device's own baseInt.
        /// </summary>
        public static String getTrainerBezeichnung(int devID)
        {
            return DeviceFactory.Instance.getInterfaceErgo().getTrainerStringInfoID(devID, TrainerStringInfoType.TSIT_TrainerBez);
        }

        public String getClassBezeichnung()
        {
            return getClassBezeichnung(this.deviceID);
        }

        public static String getClassBezeichnung(int devID)
        {
            return DeviceFactory.Instance.getInterfaceErgo().getTrainerStringInfoID(devID, TrainerStringInfoType.TSIT_ClassBez);
        }

        public String getClassBezeichnungRAW()
        {
            return getClassBezeichnungRAW(this.deviceID);
        }

        public static String getClassBezeichnungRAW(int devID)
        {
            return DeviceFactory.Instance.getInterfaceErgo().getTrainerStringInfoID(devID, TrainerStringInfoType.TSIT_ClassBez);
        }

        public String getGruppenBezeichnung()
        {
            return baseInt.getTrainerStringInfoID(this.deviceID, TrainerStringInfoType.TSIT_GruppenBez);
        }

        public String getTrainerFlags()
        {
            return baseInt.getTrainerStringInfoID(deviceID, TrainerStringInfoType.TSIT_TrainerFlags);
        }

        public String getGeraeteIDInfo()
        {
            return baseInt.getTrainerStringInfoListe(fhandle, TrainerStringInfoType.TSIT_HANDLE_INFOS);
        }

        public double getTrainerID()
        {
            return baseInt.getTrainerInfoID(this.deviceID, TrainerInfoType.TIT_TrainerID);
        }

        /// <summary>
        /// The limits below are read from the interface on first use and then cached.
        /// UpdateCachedData overwrites them on every refresh.
        /// </summary>
        protected double getMinValue()
        {
            if (cMinValue == null)
            {
                cMinValue = baseInt.getTrainerInfoID(this.deviceID, TrainerInfoType.TIT_MinValue);
            }
            return cMinValue.Value;
        }

        protected double getMaxValue()
        {
            if (cMaxValue == null)
            {
                cMaxValue = baseInt.getTrainerInfoID(this.deviceID, TrainerInfoType.TIT_MaxValue);
            }
            return cMaxValue.Value;
        }
        
        /// <summary>
        /// Subclasses override these. The base returns 0 for both.
        /// </summary>
        protected virtual double getMinInclination()
        {
            return 0;
        }

        protected virtual double getMaxInclination()
        {
            return 0;
        }

        protected double getValueStep()
        {
            if (cValueStep == null)
            {
                cValueStep = baseInt.getTrainerInfoID(deviceID, TrainerInfoType.TIT_ValueStep);
            }
            return cValueStep.Value;
        }

        public Common.DeviceType getType()
        {
            return ftype;
        }

        public double getDeviceClassIdx()
        {
            return baseInt.getTrainerInfoID(deviceID, TrainerInfoType.TIT_DeviceClassIdx);
        }

        public double getSpeedAt60RPM()
        {
            if (cSpeedAt60RPM == null)
            {
                cSpeedAt60RPM = baseInt.getTrainerInfoID(deviceID, TrainerInfoType.TIT_SPEED60RPM);
            }
            return cSpeedAt60RPM.Value;
        }

        public double getPowerFactor()
        {
            if (cPowerFactor == null)
            {
                cPowerFactor = baseInt.getTrainerInfoID(deviceID, TrainerInfoType.TIT_PowerFaktor);
            }
            return cPowerFactor.Value;
        }

        public double getKJFactor()
        {
            return baseInt.getTrainerInfoID(deviceID, TrainerInfoType.TIT_kJFaktor);
        }

        public int getDevicePort()
        {
            return baseInt.getInfo(fhandle, GeraeteHandleInfoType.TGH_GERAETPORT);
        }

        public int getDeviceID()
        {
            return baseInt.getInfo(fhandle, GeraeteHandleInfoType.TGH_GERAETID);
        }

        public int getPanelPort()
        {
            return baseInt.getInfo(fhandle, GeraeteHandleInfoType.TGH_TASTERPORT);
        }

        public int getPanelInfo()
        {
            return baseInt.getInfo(fhandle, GeraeteHandleInfoType.TGH_TASTERINFOS);
        }

        public int getPanelCurrent()
        {
            return baseInt.getInfo(fhandle, GeraeteHandleInfoType.TGH_TASTERAKT);
        }

        public int getPanelDongleChecked()
        {
            return baseInt.getInfo(fhandle, GeraeteHandleInfoType.TGH_TASTERCHECKED);
        }

        public Boolean getPanelDongleCheckOK()
        {
            if (baseInt.getInfo(fhandle, GeraeteHandleInfoType.TGH_TASTERDONGLEOK) == 1)
                return true;
            else
                return false;
        }

        public int getKIFallback()
        {
            return baseInt.getInfo(fhandle, GeraeteHandleInfoType.TGH_G_KIFALLBACK);
        }

        public int getNewData()
        {
            return this.cNewData;
        }

        /// <summary>
        /// The status is queried once and cached. Pass force to query it again. UpdateCachedData
        /// also refreshes it.
        /// </summary>
        public int getOnlineStatus(Boolean force)
        {
            if ((cOnlineStatus == null) || (force))
                cOnlineStatus = baseInt.getInfo(fhandle, GeraeteHandleInfoType.TGH_GONLINESTATUS);
            return (Int32)cOnlineStatus;
        }

        public int getCurrentDeviceID()
        {
            return baseInt.getInfo(fhandle, GeraeteHandleInfoType.TGH_GID_AKT);
        }

        public Boolean isRunning()
        {
            return this.cIsRunning;
        }

        public Boolean inRecovery()
        {
            return this.cInRecovery;
        }

        public Boolean isTrainingStarted()
        {
            return DeviceFactory.Instance.trainingStarted(this.fhandle);
        }

        public Boolean hasFitness()
        {
            return this.cHasFitness;
        }

        public double getFitness()
        {
            return this.cFitness;
        }

        public double getFitnessMax()
        {
            return this.cFitnessMax;
        }

        public double getFitnessMin()
        {
            return this.cFitnessMin;
        }

        /// <summary>
        /// A trainer supports animation when its flag string contains "M". The flags must not be
        /// null.
        /// </summary>
        public Boolean canAnimation()
        {
            String flags = baseInt.getTrainerStringInfoID(deviceID, TrainerStringInfoType.TSIT_TrainerFlags);

            if (flags.Contains("M"))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Demo and ghost devices have no course data I/O.
        /// </summary>
        public TypeKursDaten getIOType()
        {
            if (this.fdemoDevice || this.fghostDevice)
                return TypeKursDaten.TKD_NONE;
            else
                return baseInt.TypKursDaten(fhandle);
        }

        public Common.DeviceDisplayType getDisplayType()
        {
            String hinfos = baseInt.getTrainerStringInfoListe(fhandle, TrainerStringInfoType.TSIT_HANDLE_INFOS);

            // The handle info string must have at least five characters, or Substring throws.
            // Characters 3 and 4 select the display type. For example, "xxxSEyy" gives ddtVGA and
            // "xxxSGyy" gives ddtDouble.
            if (hinfos.Substring(3, 2) == "SE")
                return Common.DeviceDisplayType.ddtVGA;

            if (hinfos.Substring(3, 2) == "SG")
                return Common.DeviceDisplayType.ddtDouble;

            return Common.DeviceDisplayType.ddtNone;
        }

        public int getCourseBlockSize()
        {
            if (!this.fdemoDevice)
                return baseInt.getKursDatenBlockSize(fhandle);
            else
                return -1;
        }

        /// <summary>
        /// Returns an empty array when there is no block size. Demo devices report -1 and so return
        /// empty, as do non-positive sizes. Otherwise the interface fills an array of cbs elements.
        /// Because the read uses an out parameter, the interface supplies the returned array, and
        /// the preallocated one is replaced.
        /// </summary>
        public short[] getCourseData()
        {
            int cbs = this.getCourseBlockSize();
            short[] data = new short[Math.Max(cbs, 0)];

            if (cbs > 0)
            {
                baseInt.readKursDaten(fhandle, out data, cbs);
            }

            return data;
        }

        public void setCourseData(short[] data)
        {
            int cbs = this.getCourseBlockSize();
            if (cbs > 0)
            {
                // The length passed is the smaller of the reported block size and data.Length.
                // A non-positive block size means no write happens at all.
                baseInt.writeKursDaten(fhandle, data, Math.Min(cbs, data.Length));
            }
        }

        public string getXMLCourse(string name)
        {
            string ret = "";

            byte[] data;

            // The buffer cap is 99999 bytes. A negative length or a null buffer yields an empty
            // string rather than an error.
            int iLen = baseInt.readXMLKursDaten(fhandle, name, out data, 99999);
            if ((iLen > -1) && (data != null))
            {
                ret = Encoding.UTF8.GetString(data, 0, iLen);
            }

            return ret;
        }

        public void setXMLCourse(string name, string data)
        {
            byte[] encodedData = Encoding.UTF8.GetBytes(data);

            baseInt.writeXMLKursDaten(fhandle, name, encodedData, encodedData.Length);
        }

        public void addActiveKey(KeyMasks key)
        {
            baseInt.addActiveKey(fhandle, (int)key);
        }
        public void removeActiveKey(KeyMasks key)
        {
            baseInt.removeActiveKey(fhandle, (int)key);
        }
        public Boolean hasActiveKey(KeyMasks key)
        {
            return baseInt.hasActiveKey(fhandle, (int)key);
        }

        public int Handle
        {
            get { return fhandle; }
        }

        public String Name
        {
            get { return getTrainerBezeichnung(); }
        }

        public String TypeName
        {
            get { return getClassBezeichnung(); }
        }

        /// <summary>
        /// Only positive port numbers are shown, as "COM n". Zero or negative ports give an empty
        /// string.
        /// </summary>
        public String DevicePort
        {
            get 
            {
                int port = getDevicePort();
                if (port > 0)
                    return String.Format("COM {0}", port);
                else
                    return "";
            }
        }

        public String PanelPort
        {
            get
            {
                int port = getPanelPort();
                if (port > 0)
                    return String.Format("COM {0}", port);
                else
                    return "";
            }
        }

        public String IDInfo
        {
            get { return getGeraeteIDInfo(); }
        }

        public String StoredIDInfo
        {
            get { return baseInt.getTrainerStringInfoListe(fhandle, TrainerStringInfoType.TSIT_HANDLE_SAVED_INFOS); }
        }

        /// <summary>
        /// Detection and stored details are empty for demo and ghost devices. Each property makes a
        /// full getInfo or getSavedInfo call and keeps one field. Note that the out order is id,
        /// ve, ki, ca, sn.
        /// </summary>
        public String DetectionID
        {
            get 
            {
                if (isDemoDevice() || isGhostDevice())
                    return "";

                String id, ki, ve, ca, sn;
                ErgoDevice2.getSingleton().getInfo(this.fhandle, out id, out ve, out ki, out ca, out sn);
                return id; 
            }
        }

        public String DetectionKI
        {
            get
            {
                if (isDemoDevice() || isGhostDevice())
                    return "";

                String id, ki, ve, ca, sn;
                ErgoDevice2.getSingleton().getInfo(this.fhandle, out id, out ve, out ki, out ca, out sn);
                return ki;
            }
        }

        public String DetectionVE
        {
            get
            {
                if (isDemoDevice() || isGhostDevice())
                    return "";

                String id, ki, ve, ca, sn;
                ErgoDevice2.getSingleton().getInfo(this.fhandle, out id, out ve, out ki, out ca, out sn);
                return ve;
            }
        }

        public String DetectionCA
        {
            get
            {
                if (isDemoDevice() || isGhostDevice())
                    return "";

                String id, ki, ve, ca, sn;
                ErgoDevice2.getSingleton().getInfo(this.fhandle, out id, out ve, out ki, out ca, out sn);
                return ca;
            }
        }

        public String DetectionSN
        {
            get
            {
                if (isDemoDevice() || isGhostDevice())
                    return "";

                String id, ki, ve, ca, sn;
                ErgoDevice2.getSingleton().getInfo(this.fhandle, out id, out ve, out ki, out ca, out sn);
                return sn;
            }
        }

        public String StoredID
        {
            get 
            { 
                if (isDemoDevice() || isGhostDevice())
                    return "";

                String id, ki, ve, ca, sn;
                ErgoDevice2.getSingleton().getSavedInfo(this.fhandle, out id, out ve, out ki, out ca, out sn);
                return id; 
            }
        }

        public String StoredKI
        {
            get
            {
                if (isDemoDevice() || isGhostDevice())
                    return "";

                String id, ki, ve, ca, sn;
                ErgoDevice2.getSingleton().getSavedInfo(this.fhandle, out id, out ve, out ki, out ca, out sn);
                return ki;
            }
        }

        public String StoredVE
        {
            get
            {
                if (isDemoDevice() || isGhostDevice())
                    return "";

                String id, ki, ve, ca, sn;
                ErgoDevice2.getSingleton().getSavedInfo(this.fhandle, out id, out ve, out ki, out ca, out sn);
                return ve;
            }
        }

        public String StoredCA
        {
            get
            {
                if (isDemoDevice() || isGhostDevice())
                    return "";

                String id, ki, ve, ca, sn;
                ErgoDevice2.getSingleton().getSavedInfo(this.fhandle, out id, out ve, out ki, out ca, out sn);
                return ca;
            }
        }

        public String StoredSN
        {
            get
            {
                if (isDemoDevice() || isGhostDevice())
                    return "";

                String id, ki, ve, ca, sn;
                ErgoDevice2.getSingleton().getSavedInfo(this.fhandle, out id, out ve, out ki, out ca, out sn);
                return sn;
            }
        }

        public Boolean IsTreadmill
        {
            get { return ftype == Common.DeviceType.dtLaufband; }
        }

        public Boolean IsErgometer
        {
            // Pitch cross trainers count as ergometers. A wheel ergometer is any ergometer that is
            // not cross.
            get { return ftype == Common.DeviceType.dtErgoMeter || ftype == Common.DeviceType.dtPitchCrossTrainer; }
        }

        public Boolean IsWheelErgometer
        {
            get { return this.IsErgometer && !this.IsCrossErgometer; }
        }

        public Boolean IsCrossErgometer
        {
            get { return this.isCrossErgo(); }
        }

        public Boolean IsCrossErgometerWithInclination
        {
            get { return ftype == Common.DeviceType.dtPitchCrossTrainer; }
        }

        public Boolean IsRower
        {
            get { return ftype == Common.DeviceType.dtRuderGeraet; }
        }

        public double HeightDistance
        {
            get { return heightDistance(); }
            set { setHeightDistance(value); }
        }

        public double LastSpeed
        {
            get { return lastSpeed(); }
            set { setLastSpeed(value); }
        }

        public double LastDistance
        {
            get { return lastDistance(); }
            set { setLastDistance(value); }
        }

        public double MaxValue
        {
            get { return getMaxValue(); }
        }

        public double MinValue
        {
            get { return getMinValue(); }
        }

        public double MaxInclination
        {
            get { return getMaxInclination(); }
        }

        public double MinInclination
        {
            get { return getMinInclination(); }
        }

        public double ValueStep
        {
            get { return getValueStep(); }
        }

        public Boolean HasGearPanels
        {
            get { return this.DeviceKeyboardInfo.HasGearPanels; }
        }

        /// <summary>
        /// These lazily resolve from the device list and cache until their Valid flag is set. Class
        /// and keyboard lookups go through DeviceInfo, so they resolve it first.
        /// </summary>
        public GARVATRO.DeviceList.Device DeviceInfo
        {
            get
            {
                if (deviceInfo.Valid)
                    return this.deviceInfo;

                deviceInfo =  DeviceFactory.DeviceList.getDeviceByID((Int32)this.deviceID);
                return deviceInfo;
            }
        }

        public DeviceClass DeviceClassInfo
        {
            get 
            {
                if (this.deviceClassInfo.Valid)
                    return this.deviceClassInfo;

                deviceClassInfo = DeviceFactory.DeviceList.getClassByName(this.DeviceInfo.ClassName);
                return deviceClassInfo;
            }
        }

        public DeviceKeyboard DeviceKeyboardInfo
        {
            get
            {
                if (this.deviceKeyboard.Valid)
                    return this.deviceKeyboard;

                deviceKeyboard = DeviceFactory.DeviceList.getKeyboardByName(this.DeviceInfo.KeyboardName);
                return deviceKeyboard;
            }
        }

        public DeviceKeyboard DeviceKeyboardInfoCS
        {
            get
            {
                if (this.deviceKeyboard.Valid)
                    return this.deviceKeyboard;

                deviceKeyboard = DeviceFactory.DeviceList.getKeyboardByName(this.DeviceInfo.KeyboardName);
                return deviceKeyboard;
            }
        }

        /// <summary>
        /// Demo devices always use the keyboard panel. For LBKR, the stored ID prefix decides the
        /// panel. An unmatched prefix falls through to the gear-panel check at the end.
        /// </summary>
        public Common.PanelType DevicePanelType
        {
            get
            {
                if (this.fdemoDevice)
                    return Common.PanelType.ptKeyboard;

                if (this.DeviceKeyboardInfo.Name == "SIKR")
                    return Common.PanelType.ptSK;
                else if (this.DeviceKeyboardInfo.Name == "ZALVEVEX1")
                    return Common.PanelType.ptZalvevex;

                if (this.DeviceKeyboardInfo.Name == "LBKR")
                {
                    if (this.StoredID.StartsWith("STB1"))
                        return Common.PanelType.ptRun711;
                    else if (this.StoredID.StartsWith("STC1"))
                        return Common.PanelType.ptZalvevex;
                }
                else if (this.DeviceKeyboardInfo.Name == "KRE")
                    return Common.PanelType.ptEPremium;
                else if (this.DeviceKeyboardInfo.Name == "KRE2")
                    return Common.PanelType.ptEPremiumCampa;

                if (this.DeviceKeyboardInfo.HasGearPanels)
                    return Common.PanelType.ptCampa;
                else
                    return Common.PanelType.ptPanel;
            }
        }
        public virtual void UpdateCachedData()
        {
            this.cCurrentSpeed = baseInt.getData(fhandle, TrainingsDataType.TDG_ActSpeed);
            this.cDistance = baseInt.getData(fhandle, TrainingsDataType.TDG_Dist);
            this.cPulse = baseInt.getData(fhandle, TrainingsDataType.TDG_Pulse);
            this.cTime = baseInt.getData(fhandle, TrainingsDataType.TDG_Time);
            this.cJoule = baseInt.getData(fhandle, TrainingsDataType.TDG_Joule);
            // This uses the same rule as isCrossErgo(), but stores it in the cache. After the
            // first refresh, isCrossErgo() returns this stored value and no longer queries the
            // class name. The class name must have at least two characters, or Substring throws.
            this.cIsCrossErgo = (ftype == Common.DeviceType.dtPitchCrossTrainer || getClassBezeichnungRAW().Substring(0, 2).ToLower() == "cr");
            this.cMinValue = baseInt.getTrainerInfoID(deviceID, TrainerInfoType.TIT_MinValue);
            this.cMaxValue = baseInt.getTrainerInfoID(deviceID, TrainerInfoType.TIT_MaxValue);
            this.cMinInclination = 0;
            this.cMaxInclination = 0;
            this.cValueStep = baseInt.getTrainerInfoID(deviceID, TrainerInfoType.TIT_ValueStep);
            this.cSpeedAt60RPM = baseInt.getTrainerInfoID(this.deviceID, TrainerInfoType.TIT_SPEED60RPM);
            this.cPowerFactor = baseInt.getTrainerInfoID(this.deviceID, TrainerInfoType.TIT_PowerFaktor);
            this.cNewData = baseInt.getInfo(this.fhandle, GeraeteHandleInfoType.TGH_GNEUEDATEN);
            this.cOnlineStatus = baseInt.getInfo(this.fhandle, GeraeteHandleInfoType.TGH_GONLINESTATUS);
            this.cIsRunning = (baseInt.getInfo(this.fhandle, GeraeteHandleInfoType.TGH_GRUNNING) == 1);
            this.cInRecovery = (baseInt.getInfo(this.fhandle, GeraeteHandleInfoType.TGH_GRECOVERY) == 1);
            this.cHasFitness = (baseInt.getData(fhandle, TrainingsDataType.TDG_HasFitness) > 0);
            this.cFitness = baseInt.getData(fhandle, TrainingsDataType.TDG_GetFitness);
            this.cFitnessMax = baseInt.getData(fhandle, TrainingsDataType.TDG_FitMaxPuls);
            this.cFitnessMin = baseInt.getData(fhandle, TrainingsDataType.TDG_FitMinPuls);
        }
        /// <summary>
        /// Sends a pending speed override to the device at most once, then clears it. Calling this
        /// again without a new setSpeedOverride sends nothing.
        /// </summary>
        public virtual void CommitData()
        {
            if (cdSpeedOverride != null)
                baseInt.setData(this.fhandle, TrainingsSetDataType.TDS_SpeedOverride, (double)cdSpeedOverride);
            // The override is cleared even when none was set, so every override value is used by
            // exactly one commit.
            cdSpeedOverride = null;
        }
    }
}
