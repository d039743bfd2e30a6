/*
 * Defines the abstract contract that a device interface backend implements: setup and teardown,
 * discovery over serial ports, Bluetooth and ANT, registration of connected devices addressed by
 * an int handle, and per-handle training data, buttons and course data. The only shared state is
 * an optional TriggerThread. Subclasses reach it through blockThread and releaseThread, and both
 * do nothing while none is set.
 */
using System;
using System.Collections.Concurrent;
using GARVATRO.Device.ANT;

namespace GARVATRO.Device
{
    abstract class InterfaceBase
    {
        /// <summary>
        /// This is null after construction and changes only through setTriggerThread. Nothing in
        /// this class stops or disposes it.
        /// </summary>
        protected TriggerThread triggerThread;

        public InterfaceBase()
        {
            triggerThread = null;
        }

        public void setTriggerThread(TriggerThread tthread)
        {
            triggerThread = tthread;
        }

        /// <summary>
        /// Does nothing when no trigger thread is set, so subclasses can call it whether or not one
        /// was supplied.
        /// </summary>
        protected void blockThread()
        {
            if (triggerThread != null)
            {
                triggerThread.WaitForTriggerAndBlock();
            }
        }

        /// <summary>
        /// Counterpart to blockThread: it calls FreeBlock on whichever trigger thread is set at the
        /// moment of the call.
        /// </summary>
        protected void releaseThread()
        {
            if (triggerThread != null)
            {
                triggerThread.FreeBlock();
            }
        }

        /// <summary>
        /// Setup and teardown members are left entirely to subclasses, and this class imposes no
        /// order among them.
        /// </summary>
        public abstract double getDLLVersion();
        public abstract bool setConfigFile(string filename);
        public abstract bool setDataFile(string filename);
        public abstract bool Init();
        public abstract void CloseInterfaces();

        /// <summary>
        /// The Liste variants take a list index and the ID variants take a GeraeteID. In both, a
        /// selector enum chooses which string or numeric value comes back.
        /// </summary>
        public abstract int getLastErrorCode();
        public abstract string getLastErrorCodeText();
        public abstract int getNumTrainerTypes();
        public abstract string getTrainerStringInfoListe(int index, TrainerStringInfoType iTSIT_InfoNr);
        public abstract string getTrainerStringInfoID(int GeraeteID, TrainerStringInfoType iTSIT_InfoNr);
        public abstract double getTrainerInfoListe(int index, TrainerInfoType iTIT_InfoNr);
        public abstract double getTrainerInfoID(int GeraeteID, TrainerInfoType iTIT_InfoNr);

        /// <summary>
        /// The search calls return an int directly. The startSearch variants report through
        /// callbacks instead, and the Bluetooth and ANT ones have matching abort methods.
        /// </summary>
        public abstract void ResetDeviceDetection();
        public abstract int searchBTGeraet(Int64 btAddr, bool isSmart);
        public abstract int searchGeraet(int Port, bool biOnlyComTest);
        public abstract int startSearchBTGeraet(Int64 btAddr, CallbackSearchDeviceBT cb, bool isSmart);
        public abstract void abortCheckBTDevice();
        public abstract int startSearchANTDevice(CallbackSearchDeviceANT cb);
        public abstract void abortCheckANTDevice();
        public abstract int startSearchGeraet(int Port, CallbackSearchDevice cb);
        public abstract string getBlueToothName(int Handle);
        public abstract bool isBluetoothDevice(int Handle);
        public abstract void addActiveKey(int handle, int key);
        public abstract void removeActiveKey(int handle, int key);
        public abstract bool hasActiveKey(int handle, int key);

        public abstract int getPossibleType(int index);
        /// <summary>
        /// These register a device by serial port, Bluetooth address or ANT device number together
        /// with a GeraeteID. Later members identify devices by int handle.
        /// </summary>
        public abstract int AppendConnected(int Port, int GeraeteID);
        public abstract int AppendBTConnected(Int64 btAddr, int GeraeteID, bool isSmart);
        public abstract int AppendANTConnected(ushort devNumber, int GeraeteID);

        public abstract void DeleteConnected(int Handle);
        public abstract bool ChangeConnectedGeraet(int Handle);
        public abstract int searchRemoteControl(int Port, bool biOnlyComTest);
        public abstract void AttachToConnected(int Handle, int Port, int TasterInfos);
        public abstract void RemoveFromConnected(int Handle);
        public abstract void setStandByState(int Handle, bool standby);
        public abstract ANTDevice GetANTDevice(int handle);
        public abstract BTSmartDevice GetBLEDevice(int handle);
        public abstract void SetUserConfiguration(int handle, double userWeight, double bikeWeight, double wheelDiameter, double gearRatio);
        public abstract bool getStandbyState(int Handle);

        public abstract int getNumConnected();
        public abstract int getHandle(int Index);

        public abstract void Trigger();

        /// <summary>
        /// buttonPressed reports six separate button flags plus a source. buttonPressedRaw instead
        /// returns keys, wheel and panels as ints with an isNew flag.
        /// </summary>
        public abstract bool buttonPressed(int Handle, out bool Button1, out bool Button2, out bool Button3, out bool Button4, out bool Button5, out bool Button6, out int source);
        public abstract bool buttonPressedRaw(int Handle, out int keys, out int wheel, out int panels, out bool isNew);

        /// <summary>
        /// The canGetData and canSetData checks pair with getData and setData, each selecting the
        /// value by enum for one handle.
        /// </summary>
        public abstract int getInfo(int Handle, GeraeteHandleInfoType iTGH_InfoNr);
        public abstract bool canGetData(int Handle, TrainingsDataType iTDG_InfoNr);
        public abstract double getData(int Handle, TrainingsDataType iTDG_InfoNr);
        public abstract bool canSetData(int Handle, TrainingsSetDataType iTGS_InfoNr);
        public abstract bool setData(int Handle, TrainingsSetDataType iTGS_InfoNr, double dWert);
        public abstract bool startTraining(int Handle, int iUser, int iOptionen);
        public abstract bool endTraining(int Handle);

        public abstract void setProgressFunc(CallbackProgress fAdr);

        public abstract TypeKursDaten TypKursDaten(int Handle);
        public abstract int getKursDatenBlockSize(int Handle);

        /// <summary>
        /// Course data moves either as Int16 arrays or, with a file name, as byte buffers, with an
        /// explicit length passed alongside each buffer.
        /// </summary>
        public abstract int readKursDaten(int Handle, out Int16[] Buffer, int maxDataLen);
        public abstract int writeKursDaten(int Handle, Int16[] Buffer, int DataLen);
        public abstract int readXMLKursDaten(int Handle, string psDatei, out byte[] Buffer, int maxDataLen);
        public abstract int writeXMLKursDaten(int Handle, string psDatei, byte[] Buffer, int DataLen);

        public abstract int GeraeteFunktion(int Handle, int iFunktion, int iParam);

    }
}
