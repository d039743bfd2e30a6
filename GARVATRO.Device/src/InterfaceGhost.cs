using System;
using System.Collections.Generic;
using GARVATRO.Database;
using GARVATRO.Device;

namespace GARVATRO.Device
{
    /// <summary>
    /// Ghost interface that replays recorded training data as a device
    /// </summary>
    class InterfaceGhost : InterfaceBase
    {
        // Underlying DLL interface for trainer information
        private InterfaceBase fdllInterface;
        /// <summary>
        /// Handle given to the next ghost; it starts at 2000000 and only grows, so the handle of a
        /// removed ghost is never handed out again.
        /// </summary>
        private int nextHandle;
        /// <summary>
        /// Ghosts in insertion order; getHandle(Index) indexes this list, so removing a ghost
        /// shifts the positions of the ones after it. All other lookups scan it linearly by handle.
        /// </summary>
        private List<GhostDevice> devices; // handles the ghostdevice

        /// <summary>
        /// One timestamp shared by all ghosts: Trigger compares against it to update at most once
        /// per 500 ms, and setGhostDeviceStopped resets it when a ghost resumes.
        /// </summary>
        private DateTime lastTime; // last time the data have been modified

        private string configFile;

        /// <summary>
        /// Seeded from the low 32 bits of the construction time's ticks; only the stopped branch of
        /// Trigger draws from it.
        /// </summary>
        private Random rnd; // to add some jitter to the data
        /// <summary>
        /// dllInterface may be null; every trainer-info query then falls back to an empty string or
        /// 0 instead of forwarding.
        /// </summary>
        public InterfaceGhost(InterfaceBase dllInterface) : base()
        {
            devices = new List<GhostDevice>();
            nextHandle = 2000000;
            lastTime = DateTime.UtcNow;
            fdllInterface = dllInterface;
            rnd = new Random((int)lastTime.Ticks);
        }
  
        public override double getDLLVersion() {
            return 0.1;
        }

        public override bool setConfigFile(string filename) {
            configFile = filename;
            return true;
        }
        public override bool setDataFile(string filename) {
            return true;
        }
        public override bool Init()
        {
            // get threading access
            blockThread();

            releaseThread();
            return true;
        }
        public override void CloseInterfaces()
        {
        }
        /// <summary>
        /// No call in this class records an error, so the code is always 0 and its text empty.
        /// </summary>
        public override int getLastErrorCode()
        {
            return 0;
        }
        public override String getLastErrorCodeText()
        {
            return "";
        }

        // Trainer informations
        public override int getNumTrainerTypes()
        {
            // Matches the five indices 1 to 5 that getTrainerInfoListe maps to device IDs.
            return 5;
        }
        /// <summary>
        /// Converts the zero-based list index to an ID by adding one, e.g. index 0 asks about ID 1;
        /// the numeric getTrainerInfoListe maps its index through a fixed table instead.
        /// </summary>
        public override string getTrainerStringInfoListe(int index, TrainerStringInfoType iTSIT_InfoNr)
        {
            return getTrainerStringInfoID(index + 1, iTSIT_InfoNr);
        }
        /// <summary>
        /// Forwards to the wrapped interface; with none, the answer is an empty string.
        /// </summary>
        public override string getTrainerStringInfoID(int GeraeteID, TrainerStringInfoType iTSIT_InfoNr)
        {
            if (fdllInterface != null)
            {
                return fdllInterface.getTrainerStringInfoID(GeraeteID, iTSIT_InfoNr);
            }
            return "";
        }

        /// <summary>
        /// Maps list indices 1 to 5 to fixed device IDs and asks getTrainerInfoID about that ID,
        /// e.g. index 3 queries ID 61; any other index, including 0, leaves p at 0 and queries ID
        /// 0.
        /// </summary>
        public override double getTrainerInfoListe(int index, TrainerInfoType iTIT_InfoNr)
        {
            // this function returns the value of the possible devicetypes!
            int p = 0;
            if (index == 1)
            {
                p = 27;
            }
            else if (index == 2)
            {
                p = 30;
            }
            else if (index == 3)
            {
                p = 61;
            }
            else if (index == 4)
            {
                p = 75;
            }
            else if (index == 5)
            {
                p = 46;
            }
            return getTrainerInfoID(p, iTIT_InfoNr);

        }

        /// <summary>
        /// Forwards when a wrapped interface exists, else 0. Trigger and AddGhostDevice rely on it
        /// for the minimum values and for the device type, so without a wrapped interface those
        /// become 0 too.
        /// </summary>
        public override double getTrainerInfoID(int GeraeteID, TrainerInfoType iTIT_InfoNr)
        {
            if (fdllInterface != null)
            {
                return fdllInterface.getTrainerInfoID(GeraeteID, iTIT_InfoNr);
            }
            return 0;
        }

        public override void ResetDeviceDetection()
        {
        }

        /// <summary>
        /// devices is only filled by AddGhostDevice, so the search entry points below find nothing
        /// and report 0, and the abort calls have nothing to stop.
        /// </summary>
        public override int searchBTGeraet(long btAddr, bool isSmart)
        {

            return 0;
        }

        public override int searchGeraet(int Port, bool biOnlyComTest)
        {

            return 0;
        }

        public override int startSearchBTGeraet(long btAddr, CallbackSearchDeviceBT cb, bool isSmart)
        {

            return 0;
        }

        public override void abortCheckBTDevice()
        {
        }

        public override int startSearchANTDevice(CallbackSearchDeviceANT cb)
        {
            return 0;
        }

        public override void abortCheckANTDevice()
        {
        }

        public override int startSearchGeraet(int Port, CallbackSearchDevice cb)
        {

            return 0;
        }

        /// <summary>
        /// No ghost is a Bluetooth, ANT or BLE device, so these queries give null or false for any
        /// handle.
        /// </summary>
        public override string getBlueToothName(int Handle)
        {
            return null;
        }

        public override bool isBluetoothDevice(int Handle)
        {
            return false;
        }

        // Key is Pressed
        public override void addActiveKey(int handle, int key)
        {
        }

        // Key is Pressed
        public override void removeActiveKey(int handle, int key)
        {
        }

        // Key is Pressed
        public override bool hasActiveKey(int handle, int key)
        {
            // Ghosts have no keys: adding and removing keys is ignored, and no key is ever
            // reported active.
            return false;
        }

        /// <summary>
        /// Standby is not tracked; the setter is ignored and getStandbyState always reports false.
        /// </summary>
        public override void setStandByState(int Handle, bool standby)
        {
        }

        public override bool getStandbyState(int Handle)
        {
            return false;
        }


        public override ANT.ANTDevice GetANTDevice(int handle)
        {
            return null;
        }

        public override BTSmartDevice GetBLEDevice(int handle)
        {
            return null;
        }

        /// <summary>
        /// User and bike parameters are ignored; the replayed values come straight from the
        /// recording.
        /// </summary>
        public override void SetUserConfiguration(int handle, double userWeight, double bikeWeight, double wheelDiameter, double gearRatio)
        {
        }

        public override int getPossibleType(int index)
        {
            return 0;
        }
        /// <summary>
        /// Ghosts cannot be attached to ports or radio addresses; the Append calls create nothing
        /// and return 0, leaving AddGhostDevice as the only way to add a ghost.
        /// </summary>
        public override int AppendConnected(int Port, int GeraeteID)
        {
            return 0;
        }

        public override int AppendBTConnected(long btAddr, int GeraeteID, bool isSmart)
        {
            return 0;
        }

        public override int AppendANTConnected(ushort devNumber, int GeraeteID)
        {   
            return 0;
        }

        /// <summary>
        /// Removes the ghost with this handle, if any, and saves the configuration; an unknown
        /// handle leaves the list unchanged.
        /// </summary>
        public override void DeleteConnected(int Handle)
        {
            blockThread();
            removeDevice(Handle);
            releaseThread();
        }
        public override bool ChangeConnectedGeraet(int Handle)
        {
            return false;
        }
        public override int searchRemoteControl(int Port, bool biOnlyComTest)
        {

            return 0;
        }

        /// <summary>
        /// Attaching a remote control to a ghost does nothing, and removing one likewise.
        /// </summary>
        public override void AttachToConnected(int Handle, int Port, int TasterInfos)
        {
        }
        public override void RemoveFromConnected(int Handle)
        {
        }
        /// <summary>
        /// Number of ghosts; together with getHandle(Index) it lets callers enumerate them, as long
        /// as no ghost is added or removed in between.
        /// </summary>
        public override int getNumConnected()
        {
            blockThread();
            int n = devices.Count;
            releaseThread();
            return n;
        }
        /// <summary>
        /// Returns the handle of the ghost at a list position, or -1 for an out-of-range index;
        /// e.g. if the first ghost ever created is still present, position 0 yields 2000000.
        /// </summary>
        public override int getHandle(int Index)
        {
            //get threading access
            blockThread();
            int retVal = -1;

            if (Index >= 0 && Index < devices.Count) // array pointer
            {
                retVal = devices[Index].getHandle();
            }

            releaseThread();
            return retVal;
        }

        // This is called in the mainloop service
        public override void Trigger()
        {
            // proceed devices time here

            // update the ghost device states here
            if ((DateTime.UtcNow - lastTime).TotalMilliseconds >= 500.0)
            {
                // A call less than 500 ms after the last update changes nothing for any ghost, so
                // readings move at most twice a second however often Trigger runs.
                lastTime = DateTime.UtcNow;
                // Each ghost is stopped (idle values), started and not stopped (replay), or
                // neither, which is skipped. startTraining leaves a ghost both started and
                // stopped, so it idles here until setGhostDeviceStopped clears the stop flag.
                for(int i=0;i<devices.Count;i++)
                {
                    GhostDevice g = devices[i];
                    if (g.isStopped())
                    {

                        
                        // An idle pulse never starts below 50; e.g. a pulse of 0 after init first
                        // jumps to 50 and then climbs from there.
                        if (g.getPulse() < 50)
                        {
                            g.setPulse(50);
                        }
                        double target = 70;
                        if (target > 200)
                            target = 200;
                        // Steps by a random amount in [0, 3) toward 70; once above 70 it steps
                        // down again, so the pulse keeps wandering around 70 instead of settling.
                        if (g.getPulse() < target)
                        {
                            g.setPulse(g.getPulse() + rnd.NextDouble() * 3.0);
                        }
                        else
                            g.setPulse(g.getPulse() - rnd.NextDouble() * 3.0);
                        // Marked new even though only the pulse really changes, so
                        // getInfo(TGH_GNEUEDATEN) reports fresh data on every idle update.
                        g.setNewData(true);

                        // While idle, pitch and power fall back to the trainer's minimum values
                        // for this device ID, which are 0 without a wrapped interface; speed and
                        // RPM are zeroed, and the set speed takes the minimum-value entry.
                        g.setActPitch(getTrainerInfoID(g.getDeviceID(), TrainerInfoType.TIT_MinInclination));
                        g.setActPower(getTrainerInfoID(g.getDeviceID(), TrainerInfoType.TIT_MinValue));
                        g.setActSpeed(0);
                        g.setAvPower(0);

                        g.setPitch(getTrainerInfoID(g.getDeviceID(), TrainerInfoType.TIT_MinInclination));
                        g.setPower(getTrainerInfoID(g.getDeviceID(), TrainerInfoType.TIT_MinValue));
                        g.setRPM(0);
                        g.setSpeed(getTrainerInfoID(g.getDeviceID(), TrainerInfoType.TIT_MinValue));
                    }
                    else if (g.isStarted())
                    {

                        // Looks one point past the current position; pos always holds the index of
                        // p, so it can be stored once a point is chosen.
                        GARVATRO.Database.TrainingData p = null;
                        int pos = g.getPositionInPoints();
                        p = g.getPoint(++pos);

                        // go to the data that are based on this time
                        if (p != null && g.LastTime != (int)g.getTime())
                        {
                            // Replay is re-evaluated only when the whole-second part of the
                            // ghost's time changes, e.g. 12.3 after 12.9 is skipped but 13.0 is
                            // handled. Trigger adds no elapsed time itself; the time comes from
                            // setGhostDeviceTime or initGhostDevice, apart from the snap to a
                            // point below.
                            g.LastTime = (int)g.getTime();

                            // If the time lies before the candidate, the search retries from the
                            // current point; only one step back is taken, so a ghost whose time
                            // was set backwards stays on its current point rather than moving
                            // further back.
                            if ((g.getTime() + g.getTrainingStartTime()) < p.PointInTime)
                            {
                                p = g.getPoint(--pos);
                            }
                            // Moves to the first point whose time is not before time plus offset.
                            // Example: points at 11, 12 and 13, position on 11 and time 12.5 give
                            // candidate 12, no step back, then 13 is chosen; running off the end
                            // leaves p null.
                            while (p != null && (g.getTime() + g.getTrainingStartTime()) > p.PointInTime)
                            {
                                p = g.getPoint(++pos);
                            }
                            if (p != null)
                            {
                                // Copies the chosen point into the ghost. Rowing devices report
                                // brake level in place of power, and distance and energy are made
                                // relative to the start offsets and multiplied by 1000, e.g.
                                // Distance 2.5 with a start distance of 0.5 gives 2000.
                                g.setSpeed(p.Speed);
                                g.setPitch(p.Grade);
                                g.setActPitch(p.Grade);
                                g.setActPower(g.getType() == Common.DeviceType.dtRuderGeraet ? p.BrakeLevel : p.Power);
                                g.setActSpeed(p.Speed);
                                g.setDist((p.Distance - g.getTrainingStartDistance()) * 1000d);
                                // The device factory receives the relative distance without the
                                // factor of 1000.
                                DeviceFactory.Instance.setHeightDistance(g.getHandle(), p.Distance - g.getTrainingStartDistance() );
                                g.setJoule((p.Energy - g.getTrainingStartEnergy()) * 1000d);
                                g.setMaxPower(p.MaxPower);
                                g.setPower(g.getType() == Common.DeviceType.dtRuderGeraet ? p.BrakeLevel : p.Power);
                                g.setPulse(p.Pulse);
                                g.setRPM(p.RPM);
                                g.setSPM(p.StrokesPerMinute);
                                g.setAvPower(p.AvPower);
                                g.setStrokes(p.Strokes);
                                // The ghost's time snaps to the point's time minus the offset, so
                                // in the example above 12.5 becomes 13.
                                g.setTime(p.PointInTime - g.getTrainingStartTime());
                                // The next search starts from here; getGhostGear and
                                // getGhostAutoPower also read the point at this position.
                                g.setPositionInPoints(pos);
                                g.setNewData(true);
                            }
                        }
                        // no more the training is up
                        if (p == null)
                        {
                            // p is null when the next point was already past the end or the
                            // forward search ran off it; the ghost then stops, the factory is told
                            // it reached the end, and fstarted stays true.
                            g.setIsStopped(true);
                            DeviceFactory.Instance.setAtEnd(g.getHandle(), true);
                            g.setNewData(true);
                        }
                    }

                }
            }

        }

        // Key is Pressed
        public override bool buttonPressed(int Handle, out bool Button1, out bool Button2, out bool Button3, out bool Button4, out bool Button5, out bool Button6, out int source)
        {
            // Ghosts have no buttons, so every output is false or 0 and no press is ever reported.
            Button1 = false;
            Button2 = false;
            Button3 = false;
            Button5 = false;
            Button4 = false;
            Button6 = false;
            source = 0;
            return false;
        }
        /// <summary>
        /// The raw key state is likewise empty and never new.
        /// </summary>
        public override bool buttonPressedRaw(int Handle, out int keys, out int wheel, out int panels, out bool isNew)
        {
            keys = 0;
            wheel = 0;
            panels = 0;
            isNew = false;
            return false;
        }
        // General Info
        public override int getInfo(int Handle, GeraeteHandleInfoType iTGH_InfoNr)
        { 

            // Answers from the ghost with this handle; an unknown handle or an unlisted info type
            // gives 0.
            blockThread();

            int retVal = 0;
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].getHandle() == Handle)
                {
                    GhostDevice g = devices[i];
                    switch (iTGH_InfoNr)
                    {
                        case GeraeteHandleInfoType.TGH_G_KIFALLBACK:
                            retVal = 0;
                            break;
                        case GeraeteHandleInfoType.TGH_GERAETID:
                            retVal = g.getDeviceID();
                            break;
                        case GeraeteHandleInfoType.TGH_GERAETPORT:
                            retVal = 0;
                            break;
                        case GeraeteHandleInfoType.TGH_GID_AKT:
                            retVal = g.getDeviceID();
                            break;
                        case GeraeteHandleInfoType.TGH_GNEUEDATEN:
                            {
                                // Reading the flag clears it, so only the first caller after an
                                // update sees 1; Trigger, initGhostDevice and the end-of-data path
                                // set it again.
                                bool newData = g.getNewData();
                                g.setNewData(false);
                                retVal = newData ? 1 : 0;
                                break;
                            }
                        // A ghost always reports itself online, and has no port, keys, dongle,
                        // passive or recovery state.
                        case GeraeteHandleInfoType.TGH_GONLINESTATUS:
                            retVal = 1;
                            break;
                        case GeraeteHandleInfoType.TGH_GPASSIV:
                            retVal = 0;
                            break;

                        case GeraeteHandleInfoType.TGH_GRECOVERY:
                            retVal = 0;
                            break;
                        case GeraeteHandleInfoType.TGH_GRUNNING:
                            // Running means not stopped, so a ghost that was added but never
                            // resumed reports 0, because init leaves it stopped.
                            retVal = g.isStopped() ? 0 : 1;
                            break;
                        case GeraeteHandleInfoType.TGH_TASTERAKT:
                            // no keys on this device
                            retVal = 0;
                            break;
                        case GeraeteHandleInfoType.TGH_TASTERCHECKED:
                            retVal = 0;
                            break;
                        case GeraeteHandleInfoType.TGH_TASTERDONGLEOK:
                            retVal = 0;
                            break;
                        case GeraeteHandleInfoType.TGH_TASTERINFOS:
                            retVal = 0;
                            break;
                        case GeraeteHandleInfoType.TGH_TASTERPORT:
                            retVal = 0;
                            break;
                    }
                    break;
                }
            }

            releaseThread();
            return retVal;
        }
        public override bool canGetData(int Handle, TrainingsDataType iTDG_InfoNr)
        {
            // Answers from a fixed table per device type; ghosts of any other type, unknown
            // handles and values a type does not list give false.
            blockThread();
            bool retVal = false;
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].getHandle() == Handle)
                {
                    GhostDevice g = devices[i];
                    switch(g.getType())
                    {
                        // Ergometer ghosts expose actual power and speed, distance, energy, pulse,
                        // RPM, power range and time, but not the set speed or any pitch.
                        case Common.DeviceType.dtErgoMeter:
                            switch (iTDG_InfoNr)
                            {
                                case TrainingsDataType.TDG_ActPitch:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_ActPower:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_ActSpeed:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_AvPower:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Dist:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_FitMaxPuls:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_FitMinPuls:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_GetFitness:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_HasFitness:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Joule:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_MaxPower:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Pitch:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Power:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_PowerRange:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_Pulse:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_RPM:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_Speed:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Strokes:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Time:
                                    retVal = true;
                                    break;
                            }
                            break;
                        // Treadmill ghosts expose pitch and speed, both set and actual, but no
                        // power or RPM.
                        case Common.DeviceType.dtLaufband:
                            switch (iTDG_InfoNr)
                            {
                                case TrainingsDataType.TDG_ActPitch:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_ActPower:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_ActSpeed:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_AvPower:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Dist:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_FitMaxPuls:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_FitMinPuls:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_GetFitness:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_HasFitness:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Joule:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_MaxPower:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Pitch:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_Power:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_PowerRange:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Pulse:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_RPM:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Speed:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_Strokes:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Time:
                                    retVal = true;
                                    break;
                            }
                            break;
                        // Cross-trainer ghosts expose pitch, power and RPM, but not the set speed.
                        case Common.DeviceType.dtPitchCrossTrainer:
                            // crosstrainer
                            switch (iTDG_InfoNr)
                            {
                                case TrainingsDataType.TDG_ActPitch:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_ActPower:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_ActSpeed:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_AvPower:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Dist:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_FitMaxPuls:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_FitMinPuls:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_GetFitness:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_HasFitness:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Joule:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_MaxPower:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Pitch:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_Power:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_PowerRange:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_Pulse:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_RPM:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_Speed:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Strokes:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Time:
                                    retVal = true;
                                    break;
                            }
                            break;
                        // Only rowing ghosts expose strokes, stroke rate and average and maximum
                        // power; their power values carry the recorded brake level, see Trigger.
                        case Common.DeviceType.dtRuderGeraet:
                            switch (iTDG_InfoNr)
                            {
                                case TrainingsDataType.TDG_ActPitch:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_ActPower:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_ActSpeed:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_AvPower:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_Dist:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_FitMaxPuls:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_FitMinPuls:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_GetFitness:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_HasFitness:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Joule:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_MaxPower:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_Pitch:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Power:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_PowerRange:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_Pulse:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_RPM:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Speed:
                                    retVal = false;
                                    break;
                                case TrainingsDataType.TDG_Strokes:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_Time:
                                    retVal = true;
                                    break;
                                case TrainingsDataType.TDG_SPM:
                                    retVal = true;
                                    break;
                            }
                            break;
                    }
                    
                }
            }
            releaseThread();
            return retVal;
        }
        public override double getData(int Handle, TrainingsDataType iTDG_InfoNr)
        {
            // Returns the stored value for the handle, or 0 for an unknown handle or unlisted
            // value; canGetData is not consulted, so values marked unavailable still come back as
            // whatever replay or init last wrote.
            blockThread();

            double retVal = 0;
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].getHandle() == Handle)
                {
                    GhostDevice d = devices[i];

                    switch (iTDG_InfoNr)
                    {
                        case TrainingsDataType.TDG_ActPitch:
                            retVal = d.getActPitch();
                            break;
                        case TrainingsDataType.TDG_ActPower:
                            retVal = d.getActPower();
                            break;
                        case TrainingsDataType.TDG_ActSpeed:
                            retVal = d.getActSpeed();
                            break;
                        case TrainingsDataType.TDG_AvPower:
                            retVal = d.getAvPower();
                            break;
                        case TrainingsDataType.TDG_Dist:
                            // Distance is truncated to whole tens for treadmills and to whole
                            // hundreds otherwise, e.g. 2345 becomes 2340 or 2300; the int cast
                            // rounds toward zero.
                            if (d.getType() == Common.DeviceType.dtLaufband)
                            {
                                retVal = (int)(d.getDist() / 10) * 10d;
                            }
                            else
                                retVal = (int)(d.getDist() / 100) * 100d;
                            break;
                        case TrainingsDataType.TDG_FitMaxPuls:
                            retVal = d.getFitMaxPuls();
                            break;
                        case TrainingsDataType.TDG_FitMinPuls:
                            retVal = d.getFitMinPuls();
                            break;
                        case TrainingsDataType.TDG_GetFitness:
                            retVal = d.getGetFitness();
                            break;
                        case TrainingsDataType.TDG_HasFitness:
                            retVal = d.getHasFitness();
                            break;
                        case TrainingsDataType.TDG_Joule:
                            retVal = d.getJoule();
                            break;
                        case TrainingsDataType.TDG_MaxPower:
                            retVal = d.getMaxPower();
                            break;
                        case TrainingsDataType.TDG_Pitch:
                            retVal = d.getPitch();
                            break;
                        case TrainingsDataType.TDG_Power:
                            retVal = d.getPower();
                            break;
                        case TrainingsDataType.TDG_PowerRange:
                            retVal = d.getPowerRange();
                            break;
                        case TrainingsDataType.TDG_Pulse:
                            retVal = d.getPulse();
                            break;
                        case TrainingsDataType.TDG_RPM:
                            retVal = d.getRPM();
                            break;
                        case TrainingsDataType.TDG_Speed:
                            retVal = d.getSpeed();
                            break;
                        case TrainingsDataType.TDG_Strokes:
                            retVal = d.getStrokes();
                            break;
                        case TrainingsDataType.TDG_Time:
                            retVal = d.getTime();
                            break;
                        case TrainingsDataType.TDG_SPM:
                            // Stroke rate is rounded to a whole number; Math.Round by default
                            // sends halves to the even neighbour, e.g. 24.5 gives 24.
                            retVal = Math.Round(d.getSPM());
                            break;
                    }
                    break;
                }
            }
            releaseThread();
            return retVal;
        }
        public override bool canSetData(int Handle, TrainingsSetDataType iTGS_InfoNr)
        {
            // Per-type table of the start values a caller may set; other types and unknown handles
            // give false.
            bool retVal = false;
            
            blockThread();
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].getHandle() == Handle)
                {
                    GhostDevice g = devices[i];
                    switch (g.getType())
                    {
                        case Common.DeviceType.dtErgoMeter:
                            switch (iTGS_InfoNr)
                            {
                                case TrainingsSetDataType.TDS_Dist:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_Joule:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_NONE:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Pitch:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Power:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_Speed:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Strokes:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Time:
                                    retVal = true;
                                    break;
                            }
                            break;
                        // Treadmills accept pitch and speed but not power.
                        case Common.DeviceType.dtLaufband:
                            switch (iTGS_InfoNr)
                            {
                                case TrainingsSetDataType.TDS_Dist:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_Joule:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_NONE:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Pitch:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_Power:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Speed:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_Strokes:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Time:
                                    retVal = true;
                                    break;
                            }
                            break;
                        // Rowing devices are the only type that accepts strokes.
                        case Common.DeviceType.dtRuderGeraet:
                            switch (iTGS_InfoNr)
                            {
                                case TrainingsSetDataType.TDS_Dist:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_Joule:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_NONE:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Pitch:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Power:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_Speed:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Strokes:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_Time:
                                    retVal = true;
                                    break;
                            }
                            break;
                        case Common.DeviceType.dtPitchCrossTrainer:
                            switch (iTGS_InfoNr)
                            {
                                case TrainingsSetDataType.TDS_Dist:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_Joule:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_NONE:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Pitch:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_Power:
                                    retVal = true;
                                    break;
                                case TrainingsSetDataType.TDS_Speed:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Strokes:
                                    retVal = false;
                                    break;
                                case TrainingsSetDataType.TDS_Time:
                                    retVal = true;
                                    break;
                            }
                            break;
                    }
                    break;
                }
            }
            releaseThread();
            return retVal;
        }
        public override bool setData(int Handle, TrainingsSetDataType iTGS_InfoNr, double dWert)
        {
            // Only distance, energy, strokes and time are stored, as start values that init
            // applies; any other value type still returns true for a known handle, and TDS_NONE
            // returns false. Example: Time 120 and Dist 500 set before startTraining give time 120
            // and Dist 500; with a start time of 0 a set distance is ignored.
            blockThread();
            bool Val = false;
            for(int i=0;i<devices.Count;i++)
            {
                if(devices[i].getHandle() == Handle)
                {
                    Val = true;
                    GhostDevice d = devices[i];
                    switch (iTGS_InfoNr)
                    {
                        case TrainingsSetDataType.TDS_Dist:
                            {
                                d.setStartDistance(dWert);
                                break;
                            }
                        case TrainingsSetDataType.TDS_Joule:
                            {
                                d.setStartEnergy(dWert);
                                break;
                            }
                        case TrainingsSetDataType.TDS_NONE:
                            {
                                Val = false;
                                break;
                            }
                        case TrainingsSetDataType.TDS_Strokes:
                            {
                                d.setStartStrokes(dWert);
                                break;
                            }
                        case TrainingsSetDataType.TDS_Time:
                            {
                                d.setStartTime(dWert);
                                break;
                            }
                    }
                }
            }
            releaseThread();
            return Val;
        }



        public override bool startTraining(int Handle, int iUser, int iOptionen)
        {
            // init clears all readings and leaves the ghost stopped and not started before the
            // started flag is set, so replay waits for setGhostDeviceStopped(handle, false). init
            // does not move the replay position or the offsets from initGhostDevice. An unknown
            // handle gives false.
            blockThread();
            bool retVal = false;
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].getHandle() == Handle)
                {
                    devices[i].init();
                    devices[i].setStarted(true);

                    retVal = true;
                    break;
                }
            }
            releaseThread();
            return retVal;
        }
        public override bool endTraining(int Handle)
        {
            // Clears the started flag and zeroes the setData start values; the stop flag and
            // readings are left as they are, so a ghost that was running ends up neither stopped
            // nor started and Trigger skips it.
            blockThread();
            bool retVal = false;
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].getHandle() == Handle)
                {
                    devices[i].setStarted(false);
                    devices[i].setStartDistance(0);
                    devices[i].setStartTime(0);
                    devices[i].setStartEnergy(0);
                    devices[i].setStartStrokes(0);

                    retVal = true;
                    break;
                }
            }
            releaseThread();
            return retVal;
        }
        public override void setProgressFunc(CallbackProgress fAdr)
        {
        }
        /// <summary>
        /// Ghosts carry no course data: the type is TKD_NONE, the block size 0, reads return a null
        /// buffer and length 0, and writes store nothing.
        /// </summary>
        public override TypeKursDaten TypKursDaten(int Handle)
        {
            return TypeKursDaten.TKD_NONE;
        }
        public override int getKursDatenBlockSize(int Handle)
        {
            return 0;
        }
        public override int readKursDaten(int Handle, out short[] Buffer, int maxDataLen)
        {
            Buffer = null;
            return 0;

        }
        public override int writeKursDaten(int Handle, short[] Buffer, int DataLen)
        {
            return 0;

        }
        public override int readXMLKursDaten(int Handle, String psDatei, out byte[] Buffer, int maxDataLen)
        {
            Buffer = null;
            return 0;
        }
        public override int writeXMLKursDaten(int Handle, String psDatei, byte[] Buffer, int DataLen)
        {
            return 0;
        }

        /// <summary>
        /// Only function number 2 gets a nonzero answer, 1; every other function gives 0, and
        /// neither the handle nor the parameter is checked.
        /// </summary>
        public override int GeraeteFunktion(int Handle, int iFunktion, int iParam)
        {
            if(iFunktion == 2)
                return 1;

            return 0;
        }



        // Helpers and internals
        //
        #region Helpers

        /// <summary>
        /// Add a ghost device
        /// </summary>
        /// <param name="id"></param>
        /// <param name="tdata"></param>
        /// <returns></returns>
        public int AddGhostDevice(int id, GARVATRO.Database.Training tdata)
        {
            blockThread();
            GhostDevice g = new GhostDevice();
            // The device type comes from the wrapped interface's device-type entry for this ID, so
            // the capability tables in canGetData and canSetData depend on that entry.
            g.setType((Common.DeviceType)((int)getTrainerInfoID(id, TrainerInfoType.TIT_DeviceType)));
            g.setDeviceID(id);
            g.setHandle(nextHandle);
            // tdata must not be null, since its points are read at once; the new ghost starts
            // stopped and not started.
            g.setTrainingData(tdata);

            // Handles are consecutive, e.g. the first ghost gets 2000000 and the next 2000001; the
            // value returned below is the one just assigned.
            nextHandle = nextHandle + 1;

            devices.Add(g);

            // Save config
            saveConfig();

            int h = nextHandle - 1;
            releaseThread();
            return h; // this device
        }

        public void setGhostDeviceStopped(int handle, bool stopped)
        {
            // An unknown handle is ignored. Resuming restarts the shared 500 ms window, so the
            // next Trigger update for every ghost comes no earlier than half a second later.
            blockThread();
            GhostDevice g = getDevice(handle);
            if (g != null)
            {   // fix for long delay
                g.setIsStopped(stopped);
                if(!stopped)
                    lastTime = DateTime.UtcNow;
            }
            releaseThread();
        }

        public void setGhostDeviceTime(int handle, int time)
        {
            // Sets the time used by the next replay step; because it arrives as whole seconds, any
            // new value lets Trigger re-evaluate.
            blockThread();
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].getHandle() == handle)
                {
                    devices[i].setTime(time);
                    break;
                }
            }
            releaseThread();
        }

        public int getGhostGear(int handle)
        {
            // Gear of the point at the current replay position, or -1 if the handle is unknown or
            // the position lies outside the points; before any replay, position 0 gives the first
            // recorded point.
            GhostDevice g = getDevice(handle);
            if(g != null)
            {
                GARVATRO.Database.TrainingData p = g.getPoint(g.getPositionInPoints());
                if (p != null)
                {
                    return p.Gear;
                }
            }
            return -1; // error
        }

        public int getGhostAutoPower(int handle)
        {
            // Same lookup as getGhostGear, but it falls back to 0 instead of -1, so a recorded 0
            // cannot be told apart from a missing point.
            GhostDevice g = getDevice(handle);
            if (g != null)
            {
                GARVATRO.Database.TrainingData p = g.getPoint(g.getPositionInPoints());
                if (p != null)
                {
                    return p.AutoPower;
                }
            }
            return 0;
        }

        public bool getGhostDeviceStopped(int handle)
        {
            // Unknown handles report false, the same as a running ghost.
            bool v = false;
            GhostDevice g = getDevice(handle);
            if (g != null)
            {
                v = g.isStopped();
            }
            return v;
        }

        // Sets the new time into the ghost device
        public void initGhostDevice(int handle, int time, double startDistance)
        {
            // Positions a ghost at a start time and distance and fills its readings from the
            // matching point without waiting for Trigger. A startDistance of -1 or below means no
            // distance offset.
            GhostDevice g = getDevice(handle);
            if (g != null)
            {
                GARVATRO.Database.TrainingData p = null;

                try
                {
                    //
                    // set the current values here - will be later fetched by training observer
                    g.setTime(time);

                    // Provisional offsets: a distance of -1 or less becomes 0, and the time and
                    // energy offsets stay 0 unless a point is found below.
                    g.setTrainingStartDistance( startDistance > -1 ? startDistance : 0);
                    g.setTrainingStartTime(0);
                    g.setTrainingStartEnergy(0);

                    int pTraining;
                    // The search starts at point 1; the step back further down can still land on
                    // point 0.
                    g.setPositionInPoints(0);
                    pTraining = g.getPositionInPoints();
                    p = g.getPoint(++pTraining);

                    if (p != null) // if the training is started from the middle
                    {
                        // The training's StartPosition is subtracted from the requested distance,
                        // with negative values counting as 0; e.g. a request of 3.0 with
                        // StartPosition 1.0 looks for the first point with Distance above 2.0.
                        double startPosition = g.getTrainingData().StartPosition;
                        if (startPosition < 0)
                            startPosition = 0;
                        if (startDistance > -1)
                        {
                            // From here on startDistance is relative to the recording and replaces
                            // the provisional offset, so a StartPosition above the request gives a
                            // negative offset, e.g. 0.5 minus 1.0 gives -0.5.
                            startDistance = startDistance - startPosition;
                            g.setTrainingStartDistance(startDistance);
                            while (p != null)
                            {
                                // The first point beyond that distance supplies the time and
                                // energy offsets, so replay time and energy count from there; if
                                // no point lies beyond it, p ends null and the ghost is stopped at
                                // the end.
                                if (p.Distance > startDistance)
                                {
                                    g.setTrainingStartTime(p.PointInTime);
                                    g.setTrainingStartEnergy(p.Energy);
                                    break;
                                }
                                p = g.getPoint(++pTraining);
                            }

                        }

                        // Same alignment as in Trigger, with time counted from the offset point;
                        // e.g. time 0 with an offset of 600 keeps the point found at 600, since
                        // 600 is neither before nor after it.
                        if (p != null && g.getTime() + g.getTrainingStartTime() < p.PointInTime)
                            p = g.getPoint(--pTraining);
                        while (p != null && g.getTime() + g.getTrainingStartTime() > p.PointInTime)
                        {
                            p = g.getPoint(++pTraining);
                        }

                        // set the actual values that are printed in training obs
                        if (p != null)
                        {
                            // Same copy as in Trigger, so the readings are ready before the first
                            // update; in the example above Dist is (Distance - 2.0) * 1000.
                            g.setSpeed(p.Speed);
                            g.setPitch(p.Grade);
                            g.setActPitch(p.Grade);
                            g.setActPower(g.getType() == Common.DeviceType.dtRuderGeraet ? p.BrakeLevel : p.Power);
                            g.setActSpeed(p.Speed);
                            g.setDist((p.Distance - g.getTrainingStartDistance()) * 1000d);
                            DeviceFactory.Instance.setHeightDistance(g.getHandle(), p.Distance - g.getTrainingStartDistance());
                            g.setJoule((p.Energy -g.getTrainingStartEnergy()) * 1000d);
                            g.setMaxPower(p.MaxPower);
                            g.setPower(g.getType() == Common.DeviceType.dtRuderGeraet ? p.BrakeLevel : p.Power);
                            g.setPulse(p.Pulse);
                            g.setRPM(p.RPM);
                            g.setSPM(p.StrokesPerMinute);
                            g.setAvPower(p.AvPower);
                            g.setStrokes(p.Strokes);
                            // The time becomes relative to the offset point, e.g. a point at 600
                            // with an offset of 600 gives 0.
                            g.setTime(p.PointInTime - g.getTrainingStartTime());
                            g.setPositionInPoints(pTraining);
                            g.setNewData(true);
                        }
                    }
                }
                catch (Exception)
                {

                }
                // Also reached when the training has fewer than two points, since the search
                // starts at index 1. An exception inside the try is caught and ignored, and p
                // keeps whatever it last held; if that is null, the ghost is stopped here as well.
                if (p == null)
                {
                    g.setIsStopped(true);
                    DeviceFactory.Instance.setAtEnd(g.getHandle(), true);
                    g.setNewData(true);
                }
            }
        }


        // get and use devices
        private GhostDevice getDevice(int handle)
        {
            // Linear search by handle; returns null if no ghost has it.
            blockThread();
            GhostDevice d = null;
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].getHandle() == handle)
                {
                    d = devices[i];
                    break;
                }
            }
            releaseThread();
            return d;
        }

        // remove and change config
        private void removeDevice(int handle)
        {
            // Removes only the first match, and saves the configuration even when nothing was
            // removed.
            blockThread();
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].getHandle() == handle)
                {
                    devices.RemoveAt(i);
                    break;
                }
            }
            saveConfig();
            releaseThread();
        }
    
        // store the configuration so next time it will be loaded
        private void saveConfig()
        {
            // serialize class if wanted
        }


        #endregion

        #region Ghost device class
        /// <summary>
        /// Holds one ghost's copied recording, its replay position and offsets, and the current
        /// readings that getData returns. The readings are plain fields written by Trigger and
        /// initGhostDevice; the start values from setData are applied only in init.
        /// </summary>
        private class GhostDevice
        {
            protected Common.DeviceType ftype;
            protected int fdeviceID;
            protected int fhandle;

            /// <summary>
            /// Set whenever the readings change, and cleared when getInfo reports it.
            /// </summary>
            protected bool fnewData;

            protected double fActPitch;
            protected double fActPower;
            protected double fActSpeed;
            protected double fAvPower;
            protected double fDist;
            protected double fFitMaxPuls;
            protected double fFitMinPuls;
            protected double fGetFitness;
            protected double fHasFitness;
            protected double fJoule;
            protected double fMaxPower;
            protected double fPitch;
            protected double fPower;
            protected double fPowerRange;
            protected double fPulse;
            protected double fRPM;
            protected double fSpeed;
            protected double fStrokes;
            protected double fSPM;
            protected double fTime;

            /// <summary>
            /// Whole-second part of the time at the last replay check, exposed as LastTime and
            /// reset to 0 by init.
            /// </summary>
            protected int flastTime;

            // state of the ghost
            protected bool fstarted;
            /// <summary>
            /// Independent of fstarted: init sets it, setGhostDeviceStopped and the end of data
            /// change it, and Trigger checks it before fstarted.
            /// </summary>
            protected bool fisStopped;

            /// <summary>
            /// Start values from setData, used by init only when fstarttime is above 0; endTraining
            /// zeroes them.
            /// </summary>
            protected double fstartdist;
            protected double fstarttime;
            protected double fstartenergy;
            protected double fstartstrokes;

            // Training specific

            protected double TrainingStartDistance;
            /// <summary>
            /// Offsets from initGhostDevice: replay compares time plus TrainingStartTime with the
            /// point times and subtracts the distance and energy offsets from the recorded totals.
            /// </summary>
            protected int TrainingStartTime;
            protected double TrainingStartEnergy;

            protected GARVATRO.Database.Training training;
            /// <summary>
            /// Per-ghost copies of the training's points; replay reads only these.
            /// </summary>
            protected List<GARVATRO.Database.TrainingData> trainingPoints;

            /// <summary>
            /// Index of the point last chosen by replay; setTrainingData and initGhostDevice reset
            /// it to 0, but init does not.
            /// </summary>
            protected int positionInPoints;

            /// <summary>
            /// TrainingStartDistance stays -1 until initGhostDevice sets it; init leaves the new
            /// ghost stopped and not started.
            /// </summary>
            public GhostDevice()
            {
                ftype = Common.DeviceType.dtBase;
                fhandle = 0;
                fdeviceID = 0;
                fstartdist = 0;
                fstarttime = 0;
                fstartenergy = 0;
                fstartstrokes = 0;

                TrainingStartDistance = -1;
                TrainingStartEnergy = 0;
                TrainingStartTime = 0;


                training = null;
                trainingPoints = new List<GARVATRO.Database.TrainingData>();
                init();
            }
            /// <summary>
            /// Appends to trainingPoints rather than replacing it; AddGhostDevice calls it once on
            /// a fresh ghost.
            /// </summary>
            public void setTrainingData(GARVATRO.Database.Training tdata)
            {
                training = tdata;
                // create a copy
                List<GARVATRO.Database.TrainingData> l = tdata.getPoints();
                for (int i = 0; i < l.Count; i++)
                {
                    trainingPoints.Add(new GARVATRO.Database.TrainingData(l[i]));
                }
                positionInPoints = 0;
            }
            public GARVATRO.Database.Training getTrainingData()
            {
                return training;
            }

            // Getter and setters
            #region setter and getters
            public void setType(Common.DeviceType type)
            {
                ftype = type;
            }
            public void setHandle(int handle)
            {
                fhandle = handle;
            }
            public void setDeviceID(int id)
            {
                fdeviceID = id;
            }
            public int getDeviceID()
            {
                return fdeviceID;
            }
            public Common.DeviceType getType()
            {
                return ftype;
            }
            public int getHandle()
            {
                return fhandle;
            }
            public bool isStarted()
            {
                return fstarted;
            }
            public bool isStopped()
            {
                return fisStopped;
            }
            public void setStarted(bool started)
            {
                fstarted = started;
            }
            public void setIsStopped(bool stopped)
            {
                fisStopped = stopped;
            }
            // Getter and setters here
            public double getActPitch()
            {
                return fActPitch;
            }
            public double getActPower()
            {
                return fActPower;
            }
            public double getActSpeed()
            {
                return fActSpeed;
            }
            public double getAvPower()
            {
                return fAvPower;
            }
            public double getDist()
            {
                return fDist;
            }
            public double getFitMaxPuls()
            {
                return fFitMaxPuls;
            }
            public double getFitMinPuls()
            {
                return fFitMinPuls;
            }
            public double getGetFitness()
            {
                return fGetFitness;
            }
            public double getHasFitness()
            {
                return fHasFitness;
            }
            public double getJoule()
            {
                return fJoule;
            }
            public double getMaxPower()
            {
                return fMaxPower;
            }
            public double getPitch()
            {
                return fPitch;
            }
            public double getPower()
            {
                return fPower;
            }
            public double getPowerRange()
            {
                return fPowerRange;
            }
            public double getPulse()
            {
                return fPulse;
            }
            public double getRPM()
            {
                return fRPM;
            }
            public double getSpeed()
            {
                return fSpeed;
            }
            public double getStrokes()
            {
                return fStrokes;
            }
            public double getSPM()
            {
                return fSPM;
            }
            public double getTime()
            {
                return fTime;
            }

            public bool getNewData()
            {
                return fnewData;
            }

            public double getStartDistance()
            {
                return fstartdist;
            }

            public double getStartTime()
            {
                return fstarttime;
            }
            public double getStartEnergy()
            {
                return fstartenergy;
            }
            public double getStartStrokes()
            {
                return fstartstrokes;
            }

            public void setActPitch(double d)
            {
                fActPitch = d;
            }
            public void setActPower(double d)
            {
                fActPower = d;
            }
            public void setActSpeed(double d)
            {
                fActSpeed = d;
            }
            public void setAvPower(double d)
            {
                fAvPower = d;
            }
            public void setDist(double d)
            {
                fDist = d;
            }
            public void setFitMaxPuls(double d)
            {
                fFitMaxPuls = d;
            }
            public void setFitMinPuls(double d)
            {
                fFitMinPuls = d;
            }
            public void setGetFitness(double d)
            {
                fGetFitness = d;
            }
            public void setHasFitness(double d)
            {
                fHasFitness = d;
            }
            public void setJoule(double d)
            {
                fJoule = d;
            }
            public void setMaxPower(double d)
            {
                fMaxPower = d;
            }
            public void setPitch(double d)
            {
                fPitch = d;
            }
            public void setPower(double d)
            {
                fPower = d;
            }
            public void setPowerRange(double d)
            {
                fPowerRange = d;
            }
            public void setPulse(double d)
            {
                fPulse = d;
            }
            public void setRPM(double d)
            {
                fRPM = d;
            }
            public void setSpeed(double d)
            {
                fSpeed = d;
            }
            public void setStrokes(double d)
            {
                fStrokes = d;
            }
            public void setSPM(double d)
            {
                fSPM = d;
            }
            public void setTime(double d)
            {
                fTime = d;
            }

            public void setNewData(bool b)
            {
                fnewData = b;
            }

            public void setStartDistance(double dist)
            {
                fstartdist = dist;
            }

            public void setStartTime(double time)
            {
                fstarttime = time;
            }

            public void setStartEnergy(double energy)
            {
                fstartenergy = energy;
            }

            public void setStartStrokes(double strokes)
            {
                fstartstrokes = strokes;
            }
            
            #endregion

            /// <summary>
            /// Clears every reading and the last-second marker, and leaves the ghost stopped, not
            /// started and without new data; the replay position and offsets are kept.
            /// </summary>
            public void init()
            {
                flastTime = 0;
                fActPitch = 0;
                fActPower = 0;
                fActSpeed = 0;
                fAvPower = 0;
                fDist = 0;
                fFitMaxPuls = 0;
                fFitMinPuls = 0;
                fGetFitness = 0;
                fHasFitness = 0;
                fJoule = 0;
                fMaxPower = 0;
                fPitch = 0;
                fPower = 0;
                fPowerRange = 0;
                fPulse = 0;
                fRPM = 0;
                fSpeed = 0;
                fStrokes = 0;
                fSPM = 0;
                fTime = 0;

                fnewData = false;
                fisStopped = true;
                fstarted = false;

                // Seeds distance, energy, strokes and time from the setData start values, but only
                // when a start time above 0 was set; e.g. start time 120 and distance 500 give
                // time 120 and Dist 500.
                if (fstarttime > 0)
                {
                    fDist = fstartdist;
                    fJoule = fstartenergy;
                    fStrokes = fstartstrokes;
                    fTime = fstarttime;
                }
            }
            public int LastTime
            {
                get { return flastTime; }
                set { flastTime = value; }
            }

            /// <summary>
            /// Bounds-checked access; null for an index below 0 or past the end, which replay
            /// treats as the end of the training.
            /// </summary>
            public GARVATRO.Database.TrainingData getPoint(int index)
            {
                if (index >= 0 && index < trainingPoints.Count)
                {
                    return trainingPoints[index];
                }

                return null;
            }
            public int getPositionInPoints()
            {
                return positionInPoints;
            }
            public void setPositionInPoints(int pos)
            {
                positionInPoints = pos;
            }

            public double getTrainingStartDistance()
            {
                return TrainingStartDistance;
            }
            public void setTrainingStartDistance(double v)
            {
                TrainingStartDistance = v;
            }
            public int getTrainingStartTime()
            {
                return TrainingStartTime;
            }
            public void setTrainingStartTime(int v)
            {
                TrainingStartTime = v;
            }
            public double getTrainingStartEnergy()
            {
                return TrainingStartEnergy;
            }
            public void setTrainingStartEnergy(double v)
            {
                TrainingStartEnergy = v;
            }
        }
        #endregion
    }
}
