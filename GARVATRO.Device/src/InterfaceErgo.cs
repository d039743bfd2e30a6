/*
 * Adapts the ErgoDevice2 singleton to the abstract InterfaceBase API. Each override forwards to
 * the ErgoDevice2 method of the same name, passes its arguments unchanged and returns that
 * method's result unchanged. Most calls sit between the inherited blockThread and releaseThread.
 * Error queries, trainer-info lookups by ID, the abort calls, Trigger and the button polls skip
 * that pair and call through directly. The instance keeps the one reference it gets at
 * construction, and Dispose kills the singleton and drops that reference.
 */
using System;
using GARVATRO.Device.ANT;

namespace GARVATRO.Device
{
    /// <summary>
    /// Adds no logic of its own beyond choosing which calls to bracket, so the return codes,
    /// handles and out values callers see are exactly those ErgoDevice2 produces.
    /// </summary>
    internal class InterfaceErgo : InterfaceBase, IDisposable
    {
        /// <summary>
        /// Set once in the constructor and cleared in Dispose; every member dereferences it without
        /// a null check.
        /// </summary>
        private ErgoDevice2 dll;

        /// <summary>
        /// Takes whatever ErgoDevice2.getSingleton returns; the dllName argument does not take part
        /// in that lookup.
        /// </summary>
        public InterfaceErgo(string dllName) {
            dll = ErgoDevice2.getSingleton();
        }

        /// <summary>
        /// Once dll is null, any later member call on this instance throws NullReferenceException,
        /// so Dispose has to be the last call made.
        /// </summary>
        public void Dispose()
        {
            dll.killSingleton();
            dll = null;
        }

        /// <summary>
        /// The result is stored in a local so that releaseThread runs before the method returns;
        /// most methods below repeat this block, call, release, return shape.
        /// </summary>
        public override Double getDLLVersion()
        {
            blockThread();
            Double ret = dll.getDLLVersion();
            releaseThread();
            return ret;
        }

        public override Boolean setConfigFile(String filename)
        {
            blockThread();
            Boolean ret = dll.setConfigFile(filename);
            releaseThread();
            return ret;
        }

        public override Boolean setDataFile(String filename)
        {
            blockThread();
            Boolean ret = dll.setDataFile(filename);
            releaseThread();
            return ret;
        }

        public override Boolean Init() {
            blockThread();
            Boolean ret = dll.Init();
            releaseThread();
            return ret;
        }

        /// <summary>
        /// Forwards without the blockThread and releaseThread pair.
        /// </summary>
        public override void CloseInterfaces()
        {
            dll.CloseInterfaces();
        }

        /// <summary>
        /// Reads the error code directly, with no bracketing, so it can be called right after a
        /// bracketed call has released.
        /// </summary>
        public override int getLastErrorCode()
        {
            return dll.getLastErrorCode();
        }

        public override String getLastErrorCodeText()
        {
            return dll.getLastErrorCodeText();
        }

        public override int getNumTrainerTypes()
        {
            blockThread();
            int ret = dll.getNumTrainerTypes();
            releaseThread();
            return ret;
        }

        /// <summary>
        /// The list-position lookup is bracketed, while the GeraeteID-based lookups that follow are
        /// not.
        /// </summary>
        public override String getTrainerStringInfoListe(int index, TrainerStringInfoType iTSIT_InfoNr)
        {
            blockThread();
            String ret = dll.getTrainerStringInfoListe(index,iTSIT_InfoNr);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// Forwarded directly; GeraeteID and the info selector reach the singleton unchecked.
        /// </summary>
        public override String getTrainerStringInfoID(int GeraeteID, TrainerStringInfoType iTSIT_InfoNr)
        {
            return dll.getTrainerStringInfoID(GeraeteID, iTSIT_InfoNr);
        }

        /// <summary>
        /// Returns the singleton's Double as-is, so any sentinel value for an unknown index comes
        /// from ErgoDevice2.
        /// </summary>
        public override Double getTrainerInfoListe(int index, TrainerInfoType iTIT_InfoNr)
        {
            return dll.getTrainerInfoListe(index, iTIT_InfoNr);
        }

        public override Double getTrainerInfoID(int GeraeteID, TrainerInfoType iTIT_InfoNr)
        {
            return dll.getTrainerInfoID(GeraeteID, iTIT_InfoNr);
        }

        /// <summary>
        /// Void call, still bracketed; nothing is returned or checked here.
        /// </summary>
        public override void ResetDeviceDetection() {
            blockThread();
            dll.ResetDeviceDetection();
            releaseThread();
        }

        public override int searchBTGeraet(long btAddr, Boolean isSmart)
        {
            blockThread();
            int ret = dll.searchBTGeraet(btAddr, isSmart);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// The only method here that wraps its call in try/finally, so releaseThread runs even if
        /// dll.searchGeraet throws. The value returned from the try block is handed back after the
        /// finally block runs.
        /// </summary>
        public override int searchGeraet(int Port, Boolean biOnlyComTest)
        {
            blockThread();
            try
            {
                return dll.searchGeraet(Port, biOnlyComTest);
            }
            finally
            {
                releaseThread();
            }
        }

        /// <summary>
        /// The callback is handed to the singleton unchanged, and the bracket spans only this call.
        /// </summary>
        public override int startSearchBTGeraet(long btAddr, CallbackSearchDeviceBT cb, Boolean isSmart)
        {
            blockThread();
            int ret = dll.startSearchBTGeraet(btAddr, cb, isSmart);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// Called directly, without the pair that surrounds startSearchBTGeraet.
        /// </summary>
        public override void abortCheckBTDevice()
        {
            dll.abortCheckBTDevice();
        }

        /// <summary>
        /// Same start pattern as the Bluetooth search, with an ANT callback type.
        /// </summary>
        public override int startSearchANTDevice(CallbackSearchDeviceANT cb)
        {
            blockThread();
            int ret = dll.startSearchANTDevice(cb);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// Unbracketed counterpart of startSearchANTDevice.
        /// </summary>
        public override void abortCheckANTDevice()
        {
            dll.abortCheckANTDevice();
        }

    public override int startSearchGeraet(int Port, CallbackSearchDevice cb)
        {
            blockThread();
            int ret = dll.startSearchGeraet(Port, cb);
            releaseThread();
            return ret;
        }

        public override String getBlueToothName(int Handle)
        {
            blockThread();
            String ret = dll.getBlueToothName(Handle);
            releaseThread();
            return ret;
        }

        public override Boolean isBluetoothDevice(int Handle)
        {
            blockThread();
            Boolean ret = dll.isBluetoothDevice(Handle);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// Adds, removes and queries of active keys are all bracketed, so each reaches the
        /// singleton inside its own blockThread and releaseThread pair.
        /// </summary>
        public override void addActiveKey(int handle, int key)
        {
            blockThread();
            dll.addActiveKey(handle, key);
            releaseThread();
        }

        public override void removeActiveKey(int handle, int key)
        {
            blockThread();
            dll.removeActiveKey(handle, key);
            releaseThread();
        }

        public override Boolean hasActiveKey(int handle, int key)
        {
            blockThread();
            Boolean ret = dll.hasActiveKey(handle, key);
            releaseThread();
            return ret;
        }

        public override int getPossibleType(int index)
        {
            blockThread();
            int ret = dll.getPossibleType(index);
            releaseThread();
            return ret;
        }

    /// <summary>
    /// The three Append variants differ only in how the device is addressed: serial Port, Bluetooth
    /// address plus isSmart, or a ushort ANT device number. Each returns the singleton's int
    /// unchanged.
    /// </summary>
    public override int AppendConnected(int Port, int GeraeteID)
        {
            blockThread();
            int ret = dll.AppendConnected(Port, GeraeteID);
            releaseThread();
            return ret;
        }

        public override int AppendBTConnected(long btAddr, int GeraeteID, Boolean isSmart)
        {
            blockThread();
            int ret = dll.AppendBTConnected(btAddr, GeraeteID, isSmart);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// devNumber stays a ushort all the way to ErgoDevice2; no widening or range check happens
        /// here.
        /// </summary>
        public override int AppendANTConnected(ushort devNumber, int GeraeteID)
        {
            blockThread();
            int ret = dll.AppendANTConnected(devNumber, GeraeteID);
            releaseThread();
            return ret;
        }

        public override void DeleteConnected(int Handle)
        {
            blockThread();
            dll.DeleteConnected(Handle);
            releaseThread();
        }

        public override Boolean ChangeConnectedGeraet(int Handle)
        {
            blockThread();
            Boolean ret = dll.ChangeConnectedGeraet(Handle);
            releaseThread();
            return ret;
        }

        public override int searchRemoteControl(int Port, Boolean biOnlyComTest)
        {
            blockThread();
            int ret = dll.searchRemoteControl(Port, biOnlyComTest);
            releaseThread();
            return ret;
        }

        public override void AttachToConnected(int Handle, int Port, int TasterInfos)
        {
            blockThread();
            dll.AttachToConnected(Handle, Port, TasterInfos);
            releaseThread();
        }

        public override void RemoveFromConnected(int Handle)
        {
            blockThread();
            dll.RemoveFromConnected(Handle);
            releaseThread();
        }

        public override void setStandByState(int Handle, Boolean standby)
        {
            blockThread();
            dll.setStandByState(Handle, standby);
            releaseThread();
        }

        /// <summary>
        /// Returns the ANTDevice object the singleton supplies for the handle; no null check is
        /// done here.
        /// </summary>
        public override ANTDevice GetANTDevice(int handle)
        {
            blockThread();
            ANTDevice ret = dll.GetANTDevice(handle);
            releaseThread();
            return ret;
        }

        public override BTSmartDevice GetBLEDevice(int handle)
        {
            blockThread();
            BTSmartDevice ret = dll.GetBLEDevice(handle);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// Weights, wheel diameter and gear ratio go through as given, with no unit conversion or
        /// range check in this class.
        /// </summary>
        public override void SetUserConfiguration(int handle, double userWeight, double bikeWeight, double wheelDiameter, double gearRatio)
        {
            blockThread();
            dll.SetUserConfiguration(handle, userWeight, bikeWeight, wheelDiameter, gearRatio);
            releaseThread();
        }

        public override Boolean getStandbyState(int Handle)
        {
            blockThread();
            Boolean ret = dll.getStandbyState(Handle);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// Together with getHandle(Index), this lets callers walk the connected handles by index.
        /// </summary>
        public override int getNumConnected()
        {
            blockThread();
            int ret = dll.getNumConnected();
            releaseThread();
            return ret;
        }

	    public override int getHandle(int Index)
	    {
		    blockThread();
		    int ret = dll.getHandle(Index);
		    releaseThread();
		    return ret;
	    }

	    /// <summary>
	    /// Forwarded directly, without the bracket.
	    /// </summary>
	    public override void Trigger() {
	        dll.Trigger();
	    }

	    /// <summary>
	    /// The six button flags and source are out values assigned by the singleton call, and the
	    /// Boolean result is returned without bracketing.
	    /// </summary>
	    public override Boolean buttonPressed(int Handle, out Boolean Button1, out Boolean Button2, out Boolean Button3, out Boolean Button4, out Boolean Button5, out Boolean Button6, out int source)
        {
            return dll.buttonPressed(Handle,out Button1, out Button2, out Button3, out Button4, out Button5, out Button6, out source);
        }

        /// <summary>
        /// Unbracketed. Keeping the result in a local before returning does not change the outcome.
        /// </summary>
        public override Boolean buttonPressedRaw(int Handle, out int keys, out int wheel, out int panels, out Boolean isNew)
        {
            Boolean ret = dll.buttonPressedRaw(Handle, out keys, out wheel, out panels, out isNew);
            return ret;
        }

        public override int getInfo(int Handle, GeraeteHandleInfoType iTGH_InfoNr)
        {
            blockThread();
            int ret = dll.getInfo(Handle, iTGH_InfoNr);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// canGetData and getData take the same TrainingsDataType selector, so the first can be
        /// checked before reading with the second.
        /// </summary>
        public override Boolean canGetData(int Handle, TrainingsDataType iTDG_InfoNr)
        {
            blockThread();
            Boolean ret = dll.canGetData(Handle, iTDG_InfoNr);
            releaseThread();
            return ret;
        }

        public override Double getData(int Handle, TrainingsDataType iTDG_InfoNr)
        {
            blockThread();
            Double ret = dll.getData(Handle, iTDG_InfoNr);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// Likewise pairs with setData through the shared TrainingsSetDataType selector.
        /// </summary>
        public override Boolean canSetData(int Handle, TrainingsSetDataType iTGS_InfoNr)
        {
            blockThread();
            Boolean ret = dll.canSetData(Handle, iTGS_InfoNr);
            releaseThread();
            return ret;
        }

        public override Boolean setData(int Handle, TrainingsSetDataType iTGS_InfoNr, double dWert)
        {
            blockThread();
            Boolean ret = dll.setData(Handle, iTGS_InfoNr, dWert);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// iUser and iOptionen are opaque ints passed straight to the singleton.
        /// </summary>
        public override Boolean startTraining(int Handle, int iUser, int iOptionen)
        {
            blockThread();
            Boolean ret = dll.startTraining(Handle, iUser, iOptionen);
            releaseThread();
            return ret;
        }

        public override Boolean endTraining(int Handle)
        {
            blockThread();
            Boolean ret = dll.endTraining(Handle);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// The callback is registered inside the bracket; whatever invokes it later is outside this
        /// method.
        /// </summary>
        public override void setProgressFunc(CallbackProgress fAdr)
        {
            blockThread();
            dll.setProgressFunc(fAdr);
            releaseThread();
        }

        public override TypeKursDaten TypKursDaten(int Handle)
        {
            blockThread();
            TypeKursDaten ret = dll.TypKursDaten(Handle);
            releaseThread();
            return ret;
        }


        public override int getKursDatenBlockSize(int Handle)
        {
            blockThread();
            int ret = dll.getKursDatenBlockSize(Handle);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// Buffer is an out array assigned by the singleton. maxDataLen is forwarded without being
        /// checked against anything here.
        /// </summary>
        public override int readKursDaten(int Handle, out short[] Buffer, int maxDataLen)
        {
            blockThread();
            int ret = dll.readKursDaten(Handle, out Buffer, maxDataLen);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// Buffer and DataLen are forwarded as given, and this class does not check that DataLen
        /// fits Buffer.
        /// </summary>
        public override int writeKursDaten(int Handle, short[] Buffer, int DataLen)
        {
            blockThread();
            int ret = dll.writeKursDaten(Handle, Buffer, DataLen);
            releaseThread();
            return ret;
        }


        /// <summary>
        /// XML course data travels as bytes together with the psDatei name, unlike the short-array
        /// variants above.
        /// </summary>
        public override int readXMLKursDaten(int Handle, string psDatei, out byte[] Buffer, int maxDataLen)
        {
            blockThread();
            int ret = dll.readXMLKursDaten(Handle, psDatei, out Buffer, maxDataLen);
            releaseThread();
            return ret;
        }


        public override int writeXMLKursDaten(int Handle, string psDatei, byte[] Buffer, int DataLen)
        {
            blockThread();
            int ret = dll.writeXMLKursDaten(Handle, psDatei, Buffer, DataLen);
            releaseThread();
            return ret;
        }

        /// <summary>
        /// iFunktion and iParam are opaque ints forwarded as-is, and the int result is returned
        /// unchanged.
        /// </summary>
        public override int GeraeteFunktion(int Handle, int iFunktion, int iParam)
        {
            blockThread();
            int ret = dll.GeraeteFunktion(Handle, iFunktion, iParam);
            releaseThread();
            return ret;
        }
    }
}
