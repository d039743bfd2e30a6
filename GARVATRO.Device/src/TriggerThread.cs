/*
 * Runs a background polling loop, started by the constructor as a long-running task, that keeps
 * going until Dispose sets the abort flag. Each pass takes the shared mutex and calls Trigger on
 * every interface that was supplied. When the ergo interface is present and activateKeyPanel has
 * been called, the pass then polls each device that is neither demo nor ghost for online-status
 * changes and key input, raising events through DeviceFactory.Instance. Key input follows one of
 * two paths: controller bitmasks compared with the saved KRE states, or six buttons compared with
 * the saved button states, with repeats while held. Outside code can call WaitForTriggerAndBlock
 * and FreeBlock as a pair to hold the same mutex, so no pass runs in between; each pass is paced
 * to about 50 ms.
 */
using System;
using System.Threading.Tasks;

namespace GARVATRO.Device
{
    class TriggerThread : IDisposable
    {
        /// <summary>
        /// When null, the loop still triggers demo and ghost but does no online-status or key
        /// processing at all.
        /// </summary>
        InterfaceErgo dllInt;
        InterfaceDemo demoInt;
        InterfaceGhost ghostInt;
        /// <summary>
        /// Gates the per-device polling; false until activateKeyPanel sets it, and nothing here
        /// sets it back to false.
        /// </summary>
        bool keyPanelActive;
        /// <summary>
        /// Only stored, never awaited here, so Dispose returns without waiting for the loop to end.
        /// </summary>
        Task thread;
        /// <summary>
        /// Each instance has its own abort flag: constructing a new instance does not touch another
        /// instance's flag, and disposing an instance stops only its own loop.
        /// </summary>
        bool abortThread;
        /// <summary>
        /// Held for the whole body of each loop pass, and by outside callers between
        /// WaitForTriggerAndBlock and FreeBlock.
        /// </summary>
        PELLERIX.CommonPCL.IMutex mutex;


        public TriggerThread(InterfaceErgo dll, InterfaceDemo demo, InterfaceGhost ghost)
        {
            dllInt = dll;
            demoInt = demo;
            ghostInt = ghost;
            keyPanelActive = false; 
            mutex = DeviceFactory.Platform.CreateMutex();
            abortThread = false;
            // The loop starts at once, so every field it reads is assigned before this call;
            // LongRunning asks for a dedicated thread because Execute blocks and sleeps.
            thread = Task.Factory.StartNew(Execute, 
                                         TaskCreationOptions.LongRunning);
        }

        public void Dispose()
        {
            // Only sets the flag: the loop checks it at the top of its next pass, so a pass
            // already running, including its sleep, completes first.
            abortThread = true;
        }

        public void WaitForTriggerAndBlock()
        {
            // Every call must be matched by FreeBlock, otherwise the polling loop stays blocked at
            // its next WaitOne.
            mutex.WaitOne();
        }

        public void FreeBlock()
        {
            // Ends the hold taken by WaitForTriggerAndBlock, letting the loop start its next pass.
            mutex.ReleaseMutex();
        }

        public void activateKeyPanel()
        {
            // Enables key and online-status polling from the next pass on; the Trigger calls run
            // regardless of this flag.
            keyPanelActive = true;
        }

        void Execute()
        {
            // Pass counter for button repeat timing: it is incremented before the device loop and
            // reset to 0 after it once it reaches 19, so inside the device loop it cycles through
            // 1 to 19.
            int crossPressedCounter = 0;
            // sw and freq count passes per second; freq is reset each time more than 1000 ms have
            // elapsed.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            int freq = 0;
            while (!abortThread)
            {
                // Taken before waiting on the mutex, so time spent waiting counts against the 50
                // ms budget of the pass.
                long t = DateTime.Now.Ticks;
                mutex.WaitOne();
                try
                {
                    
                    // Triggers run in the fixed order ergo, demo, ghost, each only if its
                    // interface was supplied.
                    if (dllInt != null)
                    {
                        dllInt.Trigger();
                    }
                    if (demoInt != null)
                    {
                        demoInt.Trigger();
                    }
                    if (ghostInt != null)
                    {
                        ghostInt.Trigger();
                    }
                    if (dllInt != null)
                    {
                        // Incremented on every pass that has an ergo interface, even when
                        // keyPanelActive is false and no device is polled.
                        crossPressedCounter++;
                        // keyPanelActive is part of the loop condition and the device count is
                        // fetched again on each iteration, so both are re-read for every index.
                        for (int idx = 0; idx < DeviceFactory.Instance.getDeviceCount() && keyPanelActive; idx++)
                        {
                            // Only devices that are neither demo nor ghost are polled through the
                            // ergo interface.
                            if (!DeviceFactory.Instance.getIsDemoByIndex(idx) && !DeviceFactory.Instance.getIsGhostByIndex(idx))
                            {
                                int handle = DeviceFactory.Instance.getHandleByIndex(idx);
                                // Negative handles and devices in standby are skipped entirely,
                                // with neither status nor key events.
                                if (handle > -1 && !dllInt.getStandbyState(handle))
                                {
                                    int aktStatus = dllInt.getInfo(handle, GeraeteHandleInfoType.TGH_GONLINESTATUS);
                                    // The stored status is updated before the event is raised, so
                                    // the event fires once per change and a handler reading the
                                    // last status sees the new value.
                                    if (aktStatus != DeviceFactory.Instance.getLastOnlineStatus(handle))
                                    {
                                        DeviceFactory.Instance.setLastOnlineStatus(handle, aktStatus);
                                        DeviceFactory.Instance.emitDeviceOnlineStatus(new DeviceOnlineStatusEventArgs(handle));
                                    }
                                    DeviceBase dev = DeviceFactory.Instance.getDevice(idx);
                                    // These two panel types take the controller path with raw
                                    // bitmasks; every other type takes the six-button path below.
                                    if (dev.DevicePanelType == Common.PanelType.ptEPremium ||
                                        dev.DevicePanelType == Common.PanelType.ptEPremiumCampa) // EPremium with controller?
                                    {
                                        int oldWheel, oldCtrl, oldExt;
                                        int newWheel, newCtrl, newExt;
                                        bool isNew;
                                        // Old values are those saved at the end of the previous
                                        // pass for this handle; buttonPressedRaw supplies the
                                        // current ones in a different argument order (ctrl, wheel,
                                        // ext).
                                        DeviceFactory.Instance.getKREStates(handle,
                                            out oldWheel, out oldCtrl, out oldExt);
                                        dllInt.buttonPressedRaw(handle,
                                            out newCtrl, out newWheel, out newExt, out isNew);

                                        // Each key is checked by its own mask against the control
                                        // word or the extension word; when isNew is true, every
                                        // key and the wheel emit an event even without a change.
                                        checkControllerState(handle, ControllerKeys.ckBack, oldCtrl, newCtrl, 
                                            dev.DeviceKeyboardInfo.LeftMask,
                                            isNew);
                                        checkControllerState(handle, ControllerKeys.ckInfo, oldCtrl, newCtrl,
                                            dev.DeviceKeyboardInfo.RightMask,
                                            isNew);
                                        checkControllerState(handle, ControllerKeys.ckOk, oldCtrl, newCtrl,
                                            dev.DeviceKeyboardInfo.OKMask,
                                            isNew);

                                        checkControllerState(handle, ControllerKeys.ckLeftPanelLeft, oldExt, newExt,
                                            dev.DeviceKeyboardInfo.ExtLeftUpMask,
                                            isNew);
                                        checkControllerState(handle, ControllerKeys.ckLeftPanelRight, oldExt, newExt,
                                            dev.DeviceKeyboardInfo.ExtLeftDownMask,
                                            isNew);
                                        checkControllerState(handle, ControllerKeys.ckRightPanelLeft, oldExt, newExt,
                                            dev.DeviceKeyboardInfo.ExtRightUpMask,
                                            isNew);
                                        checkControllerState(handle, ControllerKeys.ckRightPanelRight, oldExt, newExt,
                                            dev.DeviceKeyboardInfo.ExtRightDownMask,
                                            isNew);
                                        // The wheel passes mask 0 because checkControllerState
                                        // compares the whole counter value for it.
                                        checkControllerState(handle, ControllerKeys.ckWheel, oldWheel, newWheel, 0, 
                                            isNew);
                                        // Saving the new values makes them the old values for the
                                        // next pass, so a held button emits only on its change
                                        // unless isNew is set.
                                        DeviceFactory.Instance.setKREStates(handle, newWheel, newCtrl, newExt);
                                    }
                                    else
                                    {
                                        // Repeat divisor: a held button re-emits when
                                        // crossPressedCounter is a multiple of it; with 4 that
                                        // happens at 4, 8, 12 and 16 of each 1 to 19 cycle, giving
                                        // gaps of 4 passes and then 7 (16 to the next cycle's 4),
                                        // while divVal 1 for dtLaufband re-emits on every pass.
                                        int divVal = 4;
                                        if (DeviceFactory.Instance.devTypeByHandle(handle) == Common.DeviceType.dtLaufband)
                                        {
                                            divVal = 1;
                                        }
                                        bool aDown, bDown, cDown, dDown, ttDown, htDown;
                                        int keyinfoRaw;

                                        // Read before setButtonState below overwrites the stored
                                        // state, so these hold the previous pass's button states
                                        // and keyinfoRaw.
                                        DeviceFactory.Instance.getButtonState(handle, out aDown, out bDown, out cDown,
                                          out dDown, out ttDown, out htDown, out keyinfoRaw);

                                        bool isNew = false;
                                        bool aPressed, bPressed, cPressed, dPressed, ttPressed, htPressed;
                                        int wheelCounterRaw = 0;

                                        int aCounter, bCounter, cCounter, dCounter, ttCounter, htCounter;
                                        DeviceFactory.Instance.getButtonCounters(handle, out aCounter, out bCounter,
                                          out cCounter, out dCounter, out ttCounter, out htCounter);

                                        // wheelCounterRaw receives the current raw key info, which
                                        // serves as the source bits for buttons that are pressed.
                                        dllInt.buttonPressed(handle,
                                          out aPressed, out bPressed, out cPressed, out dPressed, out ttPressed, out htPressed, out wheelCounterRaw);

                                        // Current states are stored first and the previous ones
                                        // read above are then stored as the old state, keeping a
                                        // one-pass history per handle.
                                        DeviceFactory.Instance.setButtonState(handle,
                                          aPressed, bPressed, cPressed, dPressed, ttPressed, htPressed, wheelCounterRaw);

                                        DeviceFactory.Instance.setOldButtonState(handle, aDown, bDown, cDown, dDown, ttDown, htDown, keyinfoRaw);

                                        // An event is raised on any change of state, or while held
                                        // on a repeat pass; a button held and unchanged outside
                                        // repeat passes raises nothing.
                                        if (aPressed != aDown || (aPressed && crossPressedCounter % divVal == 0))
                                        {
                                            // Marks the pass on which the button went from up to
                                            // down.
                                            if (aPressed && !aDown)
                                            {
                                                isNew = true;
                                            }

                                            // Counts emitted events while held and drops to 0 with
                                            // the release event; three emitting passes while held
                                            // give counters 1, 2 and 3, and the release event
                                            // carries 0.
                                            if (aPressed)
                                            {
                                                aCounter++;
                                            }
                                            else
                                            {
                                                aCounter = 0;
                                            }

                                            KeyEventSource src = KeyEventSource.kesUnknown;
                                            // Source bits come from the current raw value while
                                            // the button is pressed and from the previous pass's
                                            // raw value on release.
                                            int keyinfo = wheelCounterRaw;
                                            if (!aPressed)
                                            {
                                                keyinfo = keyinfoRaw;
                                            }
                                            // The panel bit is tested first, so with both panel
                                            // and device bits set the source is kesPanel; with
                                            // neither it stays kesUnknown.
                                            if ((keyinfo & 1) != 0)
                                            {
                                                src = KeyEventSource.kesPanel;
                                            }
                                            else if ((keyinfo & 16) != 0 || (keyinfo & 1024) != 0)
                                            {
                                                src = KeyEventSource.kesDevice;
                                            }

                                            // Button numbers 1 to 6 stand for a, b, c, d, tt and
                                            // ht in that order.
                                            DeviceFactory.Instance.emitKeyPanelEvent(new KeyPanelEventArgs(handle, 1,
                                              aPressed, isNew, aCounter, src));
                                        }
                                        // Same logic as button a, using bit 2 for panel and 32 or
                                        // 2048 for device.
                                        if (bPressed != bDown || (bPressed && crossPressedCounter % divVal == 0))
                                        {
                                            if (bPressed && !bDown)
                                            {
                                                isNew = true;
                                            }
                                            if (bPressed)
                                            {
                                                bCounter++;
                                            }
                                            else
                                            {
                                                bCounter = 0;
                                            }
                                            KeyEventSource src = KeyEventSource.kesUnknown;
                                            int keyinfo = wheelCounterRaw;
                                            if (!bPressed)
                                            {
                                                keyinfo = keyinfoRaw;
                                            }
                                            if ((keyinfo & 2) != 0)
                                            {
                                                src = KeyEventSource.kesPanel;
                                            }
                                            else if ((keyinfo & 32) != 0 || (keyinfo & 2048) != 0)
                                            {
                                                src = KeyEventSource.kesDevice;
                                            }
                                            DeviceFactory.Instance.emitKeyPanelEvent(new KeyPanelEventArgs(handle, 2, 
                                              bPressed, isNew, bCounter, src));
                                        }
                                        // Same logic as button a, using bit 4 for panel and 64 or
                                        // 4096 for device.
                                        if (cPressed != cDown || (cPressed && crossPressedCounter % divVal == 0))
                                        {
                                            if (cPressed && !cDown)
                                            {
                                                isNew = true;
                                            }
                                            if (cPressed)
                                            {
                                                cCounter++;
                                            }
                                            else
                                            {
                                                cCounter = 0;
                                            }
                                            KeyEventSource src = KeyEventSource.kesUnknown;
                                            int keyinfo = wheelCounterRaw;
                                            if (!cPressed)
                                            {
                                                keyinfo = keyinfoRaw;
                                            }
                                            if ((keyinfo & 4) != 0)
                                            {
                                                src = KeyEventSource.kesPanel;
                                            }
                                            else if ((keyinfo & 64) != 0 || (keyinfo & 4096) != 0)
                                            {
                                                src = KeyEventSource.kesDevice;
                                            }
                                            DeviceFactory.Instance.emitKeyPanelEvent(new KeyPanelEventArgs(handle, 3,
                                              cPressed, isNew, cCounter, src));
                                        }
                                        // Same logic as button a, using bit 8 for panel and 128 or
                                        // 8192 for device.
                                        if (dPressed != dDown || (dPressed && crossPressedCounter % divVal == 0))
                                        {
                                            if (dPressed && !dDown)
                                            {
                                                isNew = true;
                                            }
                                            if (dPressed)
                                            {
                                                dCounter++;
                                            }
                                            else
                                            {
                                                dCounter = 0;
                                            }
                                            KeyEventSource src = KeyEventSource.kesUnknown;
                                            int keyinfo = wheelCounterRaw;
                                            if (!dPressed)
                                            {
                                                keyinfo = keyinfoRaw;
                                            }
                                            if ((keyinfo & 8) != 0)
                                            {
                                                src = KeyEventSource.kesPanel;
                                            }
                                            else if ((keyinfo & 128) != 0 || (keyinfo & 8192) != 0)
                                            {
                                                src = KeyEventSource.kesDevice;
                                            }
                                            DeviceFactory.Instance.emitKeyPanelEvent(new KeyPanelEventArgs(handle, 4,
                                              dPressed, isNew, dCounter, src));
                                        }
                                        // tt has no panel bit, so its source is only kesDevice,
                                        // from 256 or 16384, or kesUnknown.
                                        if (ttPressed != ttDown || (ttPressed && crossPressedCounter % divVal == 0))
                                        {
                                            if (ttPressed && !ttDown)
                                            {
                                                isNew = true;
                                            }

                                            if (ttPressed)
                                            {
                                                ttCounter++;
                                            }
                                            else
                                            {
                                                ttCounter = 0;
                                            }
                                            KeyEventSource src = KeyEventSource.kesUnknown;
                                            int keyinfo = wheelCounterRaw;
                                            if (!ttPressed)
                                            {
                                                keyinfo = keyinfoRaw;
                                            }
                                            if ((keyinfo & 256) != 0 || (keyinfo & 16384) != 0)
                                            {
                                                src = KeyEventSource.kesDevice;
                                            }
                                            DeviceFactory.Instance.emitKeyPanelEvent(new KeyPanelEventArgs(handle, 5,
                                              ttPressed, isNew, ttCounter, src));
                                        }
                                        // Like tt, ht has no panel bit; its device bits are 512 or
                                        // 32768.
                                        if (htPressed != htDown || (htPressed && crossPressedCounter % divVal == 0))
                                        {
                                            if (htPressed && !htDown)
                                            {
                                                isNew = true;
                                            }
                                            if (htPressed)
                                            {
                                                htCounter++;
                                            }
                                            else
                                            {
                                                htCounter = 0;
                                            }
                                            KeyEventSource src = KeyEventSource.kesUnknown;
                                            int keyinfo = wheelCounterRaw;
                                            if (!htPressed)
                                            {
                                                keyinfo = keyinfoRaw;
                                            }
                                            if ((keyinfo & 512) != 0 || (keyinfo & 32768) != 0)
                                            {
                                                src = KeyEventSource.kesDevice;
                                            }
                                            DeviceFactory.Instance.emitKeyPanelEvent(new KeyPanelEventArgs(handle, 6,
                                              htPressed, isNew, htCounter, src));
                                        }
                                        // Counters are saved once, after all six buttons, so the
                                        // next pass continues counting from these values.
                                        DeviceFactory.Instance.setButtonCounters(handle, aCounter, bCounter,
                                          cCounter, dCounter, ttCounter, htCounter);
                                    }
                                }
                            }
                        }
                        // Reset after the device loop so every device in a pass sees the same
                        // counter value.
                        if (crossPressedCounter >= 19)
                        {
                            crossPressedCounter = 0;
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception ends the current pass early but not the loop; the release below
                    // still runs because the catch handles every Exception.
                    DeviceFactory.Platform.TraceWriteLine("TriggerThread: " + e.Message + "\r\n" + e.StackTrace);
                }
                mutex.ReleaseMutex();
                // Whole-pass duration in milliseconds: a 12 ms pass sleeps 38 ms, while a pass of
                // 50 ms or more does not sleep, keeping the rate at or below about 20 passes per
                // second.
                int delay = (int)((DateTime.Now.Ticks - t) / TimeSpan.TicksPerMillisecond);
                if (delay < 50)
                {
                    // 20 Hz
                    DeviceFactory.Platform.Sleep(50 - delay);
                }
                freq++;
                if (sw.ElapsedMilliseconds > 1000)
                {
                    sw.Restart();
                    freq = 0;
                }
            }
        }

        /// <summary>
        /// Raises a controller event for one key: a button reports 1 or 0 from its masked bit when
        /// that bit changed or isNew is set, e.g. old 0x05, new 0x04, mask 0x01 gives os 1, ns 0
        /// and an event with state 0.
        /// </summary>
        private void checkControllerState(int handle, ControllerKeys key, int oldState, int newState, int mask, bool isNew)
        {
            if (key != ControllerKeys.ckWheel)
            {
                int os = oldState & mask;
                int ns = newState & mask;
                // just create an event if the buttons changed its states.
                if ((os != ns) || isNew)
                {
                    //old_state and new_state is needed to have levelmode!!
                    DeviceFactory.Instance.emitControllerEvent(new ControllerEventArgs(handle, key, (ns != 0) ? 1 : 0));
                }
            }
            else //check if wheel was moved, oldState "save" the wheel position
            {
                // For the wheel the mask plays no part; any change of the full value, or isNew,
                // emits the new counter as the state.
                if ((oldState != newState) || isNew)
                {
                    DeviceFactory.Instance.emitControllerEvent(new ControllerEventArgs(handle, key, newState));
                }
            }
        }
    }
}
