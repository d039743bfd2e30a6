/*
 * Builds and owns the device layer as a lazily created singleton. ConnectionInterfaces and
 * Platform must be set before initializeDeviceDll runs. That call loads DeviceList, creates the
 * hardware interface and then the demo and ghost interfaces that take it, and ties all three to
 * one TriggerThread. Connect and remove calls go to the owning interface and then rebuild the
 * device list through updateDevices; demo and ghost additions only append to it. Per-handle Cache
 * entries are created the first time any getter or setter touches a handle, and are dropped when
 * the device is removed. Search and progress callbacks reach their events through
 * Helper.CallDelegateOnMainThread, while the emit methods call their handlers on the caller's
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PELLERIX.CommonPCL;
using GARVATRO.Device.ANT;

namespace GARVATRO.Device
{
    /// <summary>
    /// Entry point of the device layer. It reads the device table, creates the serial/Bluetooth/
    /// ANT+ interface, the demo and the ghost interface and the trigger thread that polls them,
    /// and keeps one DeviceBase per connected device plus the per-handle state (gear, key
    /// states, end flags) that the devices read and write.
    /// </summary>
    public class DeviceFactory
    {
        /// <summary>
        /// Set on the first read of Instance and cleared by killInstance, so each
        /// killInstance/Instance pair yields a factory without interfaces until initializeDeviceDll
        /// runs again.
        /// </summary>
        private static DeviceFactory instance;

        /// <summary>
        /// The platform's ports; set by the program before the first use.
        /// </summary>
        public static IConnectionInterfaces ConnectionInterfaces;
        /// <summary>
        /// Joins the folders and file names in initializeDeviceDll, so it must be set before that
        /// call.
        /// </summary>
        public static IPlatform Platform;
        /// <summary>
        /// Replaced on every initializeDeviceDll; isUSB and devTypeByDevID read it directly and
        /// need that call to have happened first.
        /// </summary>
        public static GARVATRO.DeviceList.DeviceList DeviceList;
        public static bool ActivateBTSmartDevices = false;

        private InterfaceErgo ergoInt;
        private InterfaceDemo demoInt;
        private InterfaceGhost ghostInt;
        /// <summary>
        /// Shared by all three interfaces; WaitAndBlock and FreeBlock dereference it, so they need
        /// initializeDeviceDll to have run.
        /// </summary>
        private TriggerThread triggerThread;
        /// <summary>
        /// updateDevices swaps in a new list object, so a list taken from Devices before a connect
        /// or remove keeps the old content.
        /// </summary>
        private List<DeviceBase> devices = new List<DeviceBase>();
        /// <summary>
        /// Keyed by device handle; entries are added by cache() and removed by removeDevice and
        /// clearGhost.
        /// </summary>
        private Dictionary<int, Cache> caches = new Dictionary<int, Cache>();
        private bool eventVersion;

        public event ProgressEvent OnProgress;
        public event SearchDeviceEndEvent OnSearchDeviceEnd;
        public event SearchBTDeviceEndEvent OnSearchBTDeviceEnd;
        public event SearchANTDeviceEndEvent OnSearchANTDeviceEnd;
        public event KeyPanelEvent OnKeyPanel;
        public event ControllerEvent OnControllerEvent;
        public event DeviceOnlineStatusEvent OnDeviceOnlineStatus;
        public event ANTDeviceNeedsCalibrationEvent OnANTDeviceNeedsCalibration;
        public event CommunicationLogEvent OnCommunicationLog;

        /// <summary>
        /// State kept per device handle, outside the device objects, so it survives the rebuild
        /// of the device list.
        /// </summary>
        private class Cache
        {
            public bool atEnd;
            public bool trainingStarted;
            public double heightDistance;
            public double lastSpeed;
            public double lastDistance;
            /// <summary>
            /// Stays int.MinValue until setLastOnlineStatus stores the first status for this
            /// handle.
            /// </summary>
            public int lastOnlineStatus = int.MinValue;
            public int kreWheel, kreCtrl, kreExt;
            /// <summary>
            /// The six-slot arrays use the order a, b, c, d, tt, ht from setButtonState, and
            /// getButtonPressStarts maps panel keys onto the same slots.
            /// </summary>
            public bool[] buttons = new bool[6];
            public int buttonsRaw;
            public bool[] oldButtons = new bool[6];
            public int oldButtonsRaw;
            public int[] counters = new int[6];
            public long[] pressStarts = new long[6];
            /// <summary>
            /// gear and usedGear start at 1, so a handle that was never set reports gear 1 rather
            /// than 0.
            /// </summary>
            public int gear = 1;
            public int usedGear = 1;
            public double lastTargetSpeed;
            public double lastTargetPitch;
        }

        public static DeviceFactory Instance
        {
            get
            {
                // No lock here; the first caller to find it null creates the factory.
                if (instance == null)
                {
                    instance = new DeviceFactory();
                }
                return instance;
            }
        }

        /// <summary>
        /// Stops the polling and closes every port; the next Instance starts empty.
        /// </summary>
        public static void killInstance()
        {
            if (instance != null)
            {
                // The polling pass that runs now is let finish before the ports close.
                if (instance.triggerThread != null)
                {
                    instance.triggerThread.Dispose();
                    instance.triggerThread.WaitForTriggerAndBlock();
                }
                if (instance.ergoInt != null)
                {
                    instance.ergoInt.CloseInterfaces();
                    instance.ergoInt.Dispose();
                }
                if (instance.demoInt != null)
                    instance.demoInt.Dispose();
                // Releases the block taken by WaitForTriggerAndBlock above, but only after the
                // ports are closed and the interfaces disposed.
                if (instance.triggerThread != null)
                    instance.triggerThread.FreeBlock();
                instance = null;
            }
        }

        /// <summary>
        /// Reads the device table from the archive in programFolder, loads the saved connections
        /// and demo devices from configFolder and starts polling.
        /// </summary>
        public void initializeDeviceDll(string configFolder, string programFolder, bool eventVersion)
        {
            this.eventVersion = eventVersion;
            // The stream is disposed when the using block ends, so the DeviceList constructor has
            // to read everything it needs before returning.
            using (MemoryStream stream = ConnectionInterfaces.GetGeraeteINIContent(Platform.CombinePath(programFolder, "GERAETE.DAT")))
            {
                DeviceList = new GARVATRO.DeviceList.DeviceList(stream);
            }

            // Created first because InterfaceDemo and InterfaceGhost both take it in their
            // constructors.
            ergoInt = new InterfaceErgo("ErgoDevice2");
            ergoInt.setConfigFile(Platform.CombinePath(configFolder, "Devices.xml"));
            ergoInt.Init();
            ergoInt.setProgressFunc(new CallbackProgress(progress));

            demoInt = new InterfaceDemo(ergoInt);
            demoInt.setConfigFile(Platform.CombinePath(configFolder, "DemoDevices.xml"));
            demoInt.Init();

            ghostInt = new InterfaceGhost(ergoInt);
            ghostInt.Init();

            // The thread needs all three interfaces, and each interface gets a reference back to
            // it, so it can only be built after all three Init calls.
            triggerThread = new TriggerThread(ergoInt, demoInt, ghostInt);
            ergoInt.setTriggerThread(triggerThread);
            demoInt.setTriggerThread(triggerThread);
            ghostInt.setTriggerThread(triggerThread);

            // Builds the first device list from the connections the interfaces loaded in Init,
            // before the key panel is activated.
            updateDevices();
            triggerThread.activateKeyPanel();
        }

        public bool EventVersion
        {
            get { return eventVersion; }
        }

        public List<DeviceBase> Devices
        {
            get { return devices; }
        }

        internal InterfaceErgo getInterfaceErgo()
        {
            return ergoInt;
        }

        #region device list

        private DeviceBase createDevice(int handle, int deviceID, InterfaceBase iface)
        {
            DeviceBase dev;
            // The interface reports the type for the device ID; any type other than treadmill,
            // rower or pitch cross trainer becomes a DeviceErgoMeter.
            switch ((Common.DeviceType)(int)iface.getTrainerInfoID(deviceID, TrainerInfoType.TIT_DeviceType))
            {
                case Common.DeviceType.dtLaufband:
                    dev = new DeviceLaufband(handle, deviceID, iface);
                    break;
                case Common.DeviceType.dtRuderGeraet:
                    dev = new DeviceRower(handle, deviceID, iface);
                    break;
                case Common.DeviceType.dtPitchCrossTrainer:
                    dev = new DevicePitchCrosstrainer(handle, deviceID, iface);
                    break;
                default:
                    dev = new DeviceErgoMeter(handle, deviceID, iface);
                    break;
            }
            // Demo and ghost status come from comparing the interface reference, so a device made
            // with ergoInt is neither.
            dev.setDemoDevice(iface == demoInt);
            dev.setGhostDevice(iface == ghostInt);
            return dev;
        }

        /// <summary>
        /// Rebuilds the device objects from the interfaces. Removing a connection renumbers the
        /// handles behind it, so the list is built anew after every change.
        /// </summary>
        private void updateDevices()
        {
            List<DeviceBase> list = new List<DeviceBase>();
            int count = ergoInt.getNumConnected();
            // Hardware connections are read with indexes 1 to count, while the demo and ghost loop
            // below reads indexes 0 to count-1.
            for (int i = 1; i <= count; i++)
            {
                int handle = ergoInt.getHandle(i);
                list.Add(createDevice(handle, ergoInt.getInfo(handle, GeraeteHandleInfoType.TGH_GERAETID), ergoInt));
            }
            // Hardware devices come first, then demo, then ghost, and the index-based getters
            // below follow this order.
            foreach (InterfaceBase iface in new InterfaceBase[] { demoInt, ghostInt })
            {
                count = iface.getNumConnected();
                for (int i = 0; i < count; i++)
                {
                    int handle = iface.getHandle(i);
                    list.Add(createDevice(handle, iface.getInfo(handle, GeraeteHandleInfoType.TGH_GERAETID), iface));
                }
            }
            // The finished list is assigned in one step, so a reader of devices gets either the
            // old or the new list, never one half built.
            devices = list;
        }

        public int getDeviceCount()
        {
            return devices.Count;
        }

        public DeviceBase getDevice(int index)
        {
            return devices[index];
        }

        public int getHandleByIndex(int index)
        {
            return devices[index].Handle;
        }

        public bool getIsDemoByIndex(int index)
        {
            return devices[index].isDemoDevice();
        }

        public bool getIsGhostByIndex(int index)
        {
            return devices[index].isGhostDevice();
        }

        public DeviceBase getDeviceByHandle(int handle)
        {
            // Find returns null when no device has that handle; devTypeByHandle turns that into
            // dtBase.
            return devices.Find(d => d.Handle == handle);
        }

        public Common.DeviceType devTypeByHandle(int handle)
        {
            DeviceBase dev = getDeviceByHandle(handle);
            return (dev != null) ? dev.getType() : Common.DeviceType.dtBase;
        }

        public Common.DeviceType devTypeByDevID(int deviceID)
        {
            return DeviceList.devTypeByDevID(deviceID);
        }

        public string getTypeName(int deviceID)
        {
            return DeviceBase.getTrainerBezeichnung(deviceID);
        }

        /// <summary>
        /// A device whose keys need no second port (its panel comes over the same USB link).
        /// </summary>
        public bool isUSB(int deviceID)
        {
            GARVATRO.DeviceList.Device dev = DeviceList.getDeviceByID(deviceID);
            // An ID missing from the table gives an entry whose Valid is false, so the result is
            // false rather than an exception.
            return dev.Valid && !dev.Features.SecondPortNeeded;
        }

        #endregion

        #region connect and search

        public int connectDevice(int deviceID, int port, int panelID, int panelPort)
        {
            // A handle greater than zero means the connection was added; connected() returns any
            // other value unchanged.
            int handle = ergoInt.AppendConnected(port, deviceID);
            return connected(handle, panelID, panelPort);
        }

        public int connectBTDevice(int deviceID, ulong btAddress, int panelID, int panelPort, bool isSmart)
        {
            int handle = ergoInt.AppendBTConnected((long)btAddress, deviceID, isSmart);
            return connected(handle, panelID, panelPort);
        }

        public int connectANTDevice(int deviceID, ushort deviceNumber, int panelID, int panelPort, ushort cadDeviceNumber)
        {
            int handle = ergoInt.AppendANTConnected(deviceNumber, deviceID);
            return connected(handle, panelID, panelPort);
        }

        private int connected(int handle, int panelID, int panelPort)
        {
            // When the handle is zero or negative, nothing is attached and the device list keeps
            // its current content.
            if (handle > 0)
            {
                // A panel port of 0 or less means the device gets no separate key panel.
                if (panelPort > 0)
                {
                    ergoInt.AttachToConnected(handle, panelPort, panelID);
                }
                updateDevices();
            }
            return handle;
        }

        public void removeDevice(int handle)
        {
            DeviceBase dev = getDeviceByHandle(handle);
            // An unknown handle is ignored, and no interface or cache is touched.
            if (dev == null)
                return;
            if (dev.isDemoDevice())
                demoInt.DeleteConnected(handle);
            else if (dev.isGhostDevice())
                ghostInt.DeleteConnected(handle);
            else
                ergoInt.DeleteConnected(handle);
            // Dropping the cache makes a handle that is reused later start again with default
            // state (gear 1, no keys down).
            caches.Remove(handle);
            updateDevices();
        }

        public DeviceBase AddDemoDevice(int deviceID)
        {
            int handle = demoInt.AddDemoDevice(deviceID);
            // Only appended, without calling updateDevices, so the new device sits at the end
            // until the next connect or remove rebuilds the list.
            DeviceBase dev = createDevice(handle, deviceID, demoInt);
            devices.Add(dev);
            return dev;
        }

        public DeviceBase AddGhostDevice(int deviceID, GARVATRO.Database.Training training)
        {
            int handle = ghostInt.AddGhostDevice(deviceID, training);
            DeviceBase dev = createDevice(handle, deviceID, ghostInt);
            devices.Add(dev);
            return dev;
        }

        public void clearGhost()
        {
            // FindAll returns a separate list, so removing from devices inside the loop does not
            // disturb the iteration.
            foreach (DeviceBase dev in devices.FindAll(d => d.isGhostDevice()))
            {
                ghostInt.DeleteConnected(dev.Handle);
                caches.Remove(dev.Handle);
                devices.Remove(dev);
            }
        }

        public int getGhostAutoPower(int handle)
        {
            return ghostInt.getGhostAutoPower(handle);
        }

        /// <summary>
        /// Detects the device on a serial port: the device ID when one type matches, 0 when
        /// several match (see getPossibleTypes) and a negative error otherwise.
        /// </summary>
        public int checkDevicePort(int port)
        {
            return ergoInt.searchGeraet(port, false);
        }

        /// <summary>
        /// Opens a key panel on the port; the panel flags, or a negative error.
        /// </summary>
        public int checkPanelPort(int port)
        {
            return ergoInt.searchRemoteControl(port, false);
        }

        public int startCheckBTBluetoothDevice(ulong btAddress, bool isSmart)
        {
            // The return value only reports the start; the outcome arrives later through
            // searchBTEnd and OnSearchBTDeviceEnd.
            return ergoInt.startSearchBTGeraet((long)btAddress, new CallbackSearchDeviceBT(searchBTEnd), isSmart);
        }

        public int startCheckANTDevice()
        {
            return ergoInt.startSearchANTDevice(new CallbackSearchDeviceANT(searchANTEnd));
        }

        public void abortCheckBTDevice()
        {
            ergoInt.abortCheckBTDevice();
        }

        public void abortCheckANTDevice()
        {
            ergoInt.abortCheckANTDevice();
        }

        private void searchBTEnd(int result, long btAddress, bool isSmart)
        {
            // Casts the address back to ulong, undoing the long cast used when the search was
            // started, before raising the event on the main thread.
            Helper.CallDelegateOnMainThread(OnSearchBTDeviceEnd, result, (ulong)btAddress, isSmart);
        }

        private void searchANTEnd(int result, ushort deviceNumber)
        {
            Helper.CallDelegateOnMainThread(OnSearchANTDeviceEnd, result, deviceNumber);
        }

        private void progress(int percent)
        {
            Helper.CallDelegateOnMainThread(OnProgress, percent);
        }

        /// <summary>
        /// The ID, VE, KI, CA and SN the last search read.
        /// </summary>
        public string getGeraeteIDInfo()
        {
            return ergoInt.getTrainerStringInfoListe(0, TrainerStringInfoType.TSIT_HANDLE_INFOS);
        }

        /// <summary>
        /// The device IDs that matched the last search.
        /// </summary>
        public int[] getPossibleTypes()
        {
            // Slot 0 holds the match count and slots 1 to count hold the IDs; e.g. a count of 3
            // fills types[0..2] from slots 1..3, and a negative count gives an empty array.
            int count = Math.Max(0, ergoInt.getPossibleType(0));
            int[] types = new int[count];
            for (int i = 0; i < count; i++)
            {
                types[i] = ergoInt.getPossibleType(i + 1);
            }
            return types;
        }

        /// <summary>
        /// The ID the last search read from the device (e.g. STB1... or STC1... tell the two LBKR
        /// control units apart).
        /// </summary>
        public string getLastDetectionID()
        {
            return ergoInt.getTrainerStringInfoListe(0, (TrainerStringInfoType)ErgoDevice2.TSIT_GeraetIDDetection);
        }

        /// <summary>
        /// The device a search recognised whose firmware is too old.
        /// </summary>
        public int getLastDeviceID()
        {
            // Handle 0 here and in the other search queries refers to the last search, not to a
            // connected device.
            return (int)ergoInt.getTrainerInfoListe(0, TrainerInfoType.TIT_sGeraetFailID);
        }

        public List<int> devicePorts()
        {
            return Common.getSerialPortNumbers();
        }

        public List<int> panelPorts(int devicePort)
        {
            // The device port is left out; e.g. ports 1, 3 and 4 with devicePort 3 give 1 and 4.
            return Common.getSerialPortNumbers().FindAll(p => p != devicePort);
        }

        /// <summary>
        /// Keys currently down on the panel of the last checkPanelPort.
        /// </summary>
        public bool keyPanelPressed(ref bool top, ref bool left, ref bool right, ref bool bottom)
        {
            // Bit 1 is top, 2 left, 4 right and 8 bottom; e.g. keys = 5 sets top and right.
            int keys = ergoInt.getInfo(0, GeraeteHandleInfoType.TGH_TASTERAKT);
            // A negative value reports a failure; the method then returns false and leaves the ref
            // arguments unchanged.
            if (keys < 0)
                return false;
            top = (keys & 1) != 0;
            left = (keys & 2) != 0;
            right = (keys & 4) != 0;
            bottom = (keys & 8) != 0;
            return true;
        }

        /// <summary>
        /// Keys of that panel that passed the key test so far.
        /// </summary>
        public void keyPanelChecked(ref bool top, ref bool left, ref bool right, ref bool bottom)
        {
            // Uses the same bit layout as keyPanelPressed but has no check for a negative value.
            int keys = ergoInt.getInfo(0, GeraeteHandleInfoType.TGH_TASTERCHECKED);
            top = (keys & 1) != 0;
            left = (keys & 2) != 0;
            right = (keys & 4) != 0;
            bottom = (keys & 8) != 0;
        }

        #endregion

        #region polling lock

        /// <summary>
        /// Holds off the polling pass; every call must be followed by FreeBlock.
        /// </summary>
        public void WaitAndBlock()
        {
            // Waits for the polling pass that is running to finish, then holds off later passes
            // until FreeBlock is called.
            triggerThread.WaitForTriggerAndBlock();
        }

        public void FreeBlock()
        {
            triggerThread.FreeBlock();
        }

        #endregion

        #region events

        public void emitCommunicationLog(string port, long address, bool output, string text)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call still cannot cause a null call; it runs on the caller's thread.
            CommunicationLogEvent ev = OnCommunicationLog;
            if (ev != null)
                ev(port, address, output, text);
        }

        public void emitDeviceOnlineStatus(DeviceOnlineStatusEventArgs args)
        {
            DeviceOnlineStatusEvent ev = OnDeviceOnlineStatus;
            if (ev != null)
                ev(args);
        }

        public void emitKeyPanelEvent(KeyPanelEventArgs args)
        {
            KeyPanelEvent ev = OnKeyPanel;
            if (ev != null)
                ev(args);
        }

        public void emitControllerEvent(ControllerEventArgs args)
        {
            ControllerEvent ev = OnControllerEvent;
            if (ev != null)
                ev(args);
        }

        public void emitANTDeviceNeedsCalibration(ANTDevice device)
        {
            ANTDeviceNeedsCalibrationEvent ev = OnANTDeviceNeedsCalibration;
            if (ev != null)
                ev(device);
        }

        #endregion

        #region per handle state

        private Cache cache(int handle)
        {
            // The lock covers only the lookup and the insertion; the fields of the returned Cache
            // are read and written after the lock is released.
            lock (caches)
            {
                Cache c;
                // Any handle gets an entry, even one no device has, so a getter on an unknown
                // handle returns defaults and leaves an entry behind.
                if (!caches.TryGetValue(handle, out c))
                {
                    c = new Cache();
                    caches[handle] = c;
                }
                return c;
            }
        }

        public bool getAtEnd(int handle) { return cache(handle).atEnd; }
        public void setAtEnd(int handle, bool atEnd) { cache(handle).atEnd = atEnd; }
        public bool trainingStarted(int handle) { return cache(handle).trainingStarted; }
        public void setTrainingStarted(int handle, bool started) { cache(handle).trainingStarted = started; }
        public double getHeightDistance(int handle) { return cache(handle).heightDistance; }
        public void setHeightDistance(int handle, double distance) { cache(handle).heightDistance = distance; }
        public double getLastSpeed(int handle) { return cache(handle).lastSpeed; }
        public void setLastSpeed(int handle, double speed) { cache(handle).lastSpeed = speed; }
        public double getLastDistance(int handle) { return cache(handle).lastDistance; }
        public void setLastDistance(int handle, double distance) { cache(handle).lastDistance = distance; }
        public int getLastOnlineStatus(int handle) { return cache(handle).lastOnlineStatus; }
        public void setLastOnlineStatus(int handle, int status) { cache(handle).lastOnlineStatus = status; }
        public int getGear(int handle) { return cache(handle).gear; }
        public void setGear(int handle, int gear) { cache(handle).gear = gear; }
        public int getUsedGear(int handle) { return cache(handle).usedGear; }
        public void setUsedGear(int handle, int gear) { cache(handle).usedGear = gear; }
        public double lastTargetSpeed(int handle) { return cache(handle).lastTargetSpeed; }
        public void setLastTargetSpeed(int handle, double speed) { cache(handle).lastTargetSpeed = speed; }
        public double lastTargetPitch(int handle) { return cache(handle).lastTargetPitch; }
        public void setLastTargetPitch(int handle, double pitch) { cache(handle).lastTargetPitch = pitch; }

        /// <summary>
        /// Returns the three values last stored by setKREStates, or zeros for a handle that was
        /// never set.
        /// </summary>
        public void getKREStates(int handle, out int wheel, out int ctrl, out int ext)
        {
            Cache c = cache(handle);
            wheel = c.kreWheel;
            ctrl = c.kreCtrl;
            ext = c.kreExt;
        }

        public void setKREStates(int handle, int wheel, int ctrl, int ext)
        {
            Cache c = cache(handle);
            c.kreWheel = wheel;
            c.kreCtrl = ctrl;
            c.kreExt = ext;
        }

        public void getButtonState(int handle, out bool a, out bool b, out bool c, out bool d, out bool tt, out bool ht, out int raw)
        {
            Cache s = cache(handle);
            a = s.buttons[0];
            b = s.buttons[1];
            c = s.buttons[2];
            d = s.buttons[3];
            tt = s.buttons[4];
            ht = s.buttons[5];
            raw = s.buttonsRaw;
        }

        /// <summary>
        /// A key that goes down records the time, which getButtonPressStarts returns.
        /// </summary>
        public void setButtonState(int handle, bool a, bool b, bool c, bool d, bool tt, bool ht, int raw)
        {
            Cache s = cache(handle);
            bool[] pressed = { a, b, c, d, tt, ht };
            // The press time is written only on an up-to-down change; e.g. a key held over three
            // calls keeps the time of the first call, and after it is released and pressed again
            // it gets a new time.
            for (int i = 0; i < 6; i++)
            {
                if (pressed[i] && !s.buttons[i])
                    s.pressStarts[i] = DateTime.Now.Ticks;
                s.buttons[i] = pressed[i];
            }
            // raw is stored as given; it is not checked against the six flags.
            s.buttonsRaw = raw;
        }

        public void setOldButtonState(int handle, bool a, bool b, bool c, bool d, bool tt, bool ht, int raw)
        {
            Cache s = cache(handle);
            bool[] pressed = { a, b, c, d, tt, ht };
            // Only the snapshot is stored; press times and counters are not changed.
            Array.Copy(pressed, s.oldButtons, 6);
            s.oldButtonsRaw = raw;
        }

        public void getButtonCounters(int handle, out int a, out int b, out int c, out int d, out int tt, out int ht)
        {
            Cache s = cache(handle);
            a = s.counters[0];
            b = s.counters[1];
            c = s.counters[2];
            d = s.counters[3];
            tt = s.counters[4];
            ht = s.counters[5];
        }

        public void setButtonCounters(int handle, int a, int b, int c, int d, int tt, int ht)
        {
            Cache s = cache(handle);
            // Replaces the whole array, so the six values are always set together.
            s.counters = new int[] { a, b, c, d, tt, ht };
        }

        /// <summary>
        /// Ticks when the key (left, right, up, down, minus, plus = buttons 1 to 6) went down.
        /// </summary>
        public long getButtonPressStarts(int handle, Common.PanelKey key)
        {
            // A key outside the six cases keeps index 0 and so reads the pkLeft slot.
            int index = 0;
            switch (key)
            {
                case Common.PanelKey.pkLeft: index = 0; break;
                case Common.PanelKey.pkRight: index = 1; break;
                case Common.PanelKey.pkUp: index = 2; break;
                case Common.PanelKey.pkDown: index = 3; break;
                case Common.PanelKey.pkMinus: index = 4; break;
                case Common.PanelKey.pkPlus: index = 5; break;
            }
            // Returns DateTime.Now ticks (100 ns units) of the last press, or 0 if the key was
            // never pressed for this handle.
            return cache(handle).pressStarts[index];
        }

        #endregion
    }
}
