using GARVATRO;

namespace GARVATRO.Device
{
    /// <summary>
    /// Laufband-Gerät.
    /// </summary>
    public class DeviceLaufband : DeviceBase
    {
        /// <summary>
        /// Cache für aktuelle Steigung.
        /// </summary>
        protected double cCurrentPitch;
        /// <summary>
        /// Cache für Steigung.
        /// </summary>
        protected double cPitch;
        /// <summary>
        /// Cache für Geschwindigkeit.
        /// </summary>
        protected double cSpeed;
        /// <summary>
        /// Passiv-Modus-Status.
        /// </summary>
        protected bool cIsPassiv;

        /// <summary>
        /// Zu setzende Steigung.
        /// </summary>
        protected double ?cdPitch;
        /// <summary>
        /// Zu setztende Geschwindigkeit.
        /// </summary>
        protected double ?cdSpeed;

        /// <summary>
        /// Only created internally, so a treadmill instance is obtained through the factory with an
        /// open handle and its device ID.
        /// </summary>
        internal DeviceLaufband(int handle, int deviceID, InterfaceBase iface) : base(handle, deviceID, iface)
        {
            this.ftype = Common.DeviceType.dtLaufband;
        }

        /// <summary>
        /// Aktuelle Steigung in % lesen.
        /// </summary>
        public double getCurrentPitch()
        {
            return cCurrentPitch;
        }

        /// <summary>
        /// Soll-Steigung in % lesen.
        /// </summary>
        public double getPitch()
        {
            return cPitch;
        }

        /// <summary>
        /// Geschwindigkeit in km/h lesen.
        /// </summary>
        public double getSpeed()
        {
            return cSpeed;
        }

        /// <summary>
        /// Steigung in % schreiben.
        /// </summary>
        /// <param name="pitch">Steigung</param>
        public void setPitch(double pitch)
        {
            // Clamped to the limits reported for this device ID. Example: with limits 0 to 15 %, a
            // request of 20 becomes 15 and a request of -3 becomes 0.
            if (pitch < this.MinInclination)
            {
                pitch = this.MinInclination;
            }

            if (pitch > this.MaxInclination)
            {
                pitch = this.MaxInclination;
            }

            // The pending value is sent only on the next CommitData, while cPitch shows the new
            // target at once until UpdateCachedData overwrites it with the device reading.
            this.cdPitch = pitch;
            this.cPitch = pitch;
        }

        /// <summary>
        /// Geschwindigkeit in km/h schreiben.
        /// </summary>
        /// <param name="speed">Geschwindigkeit in km/h.</param>
        public void setSpeed(double speed)
        {
            // Here the maximum is checked first, so if MinValue were ever above MaxValue the
            // result would be MinValue.
            if (speed > this.MaxValue)
            {
                speed = this.MaxValue;
            }

            if (speed < this.MinValue)
            {
                speed = this.MinValue;
            }

            // Stays pending until CommitData; a second call before commit replaces the first
            // value.
            this.cdSpeed = speed;
            this.cSpeed = speed;
        }

        /// <summary>
        /// Abfrage des aktiven Passiv-Modus
        /// </summary>
        /// <returns>True, wenn der Passiv-Modus des Gerätes aktiv ist.</returns>
        public bool isPassiv()
        {
            return this.cIsPassiv;
        }

        /// <summary>
        /// Unterste Steigung lesen.
        /// </summary>
        /// <returns>Unterste Steigung in Prozent.</returns>
        protected override double getMinInclination()
        {
            // The first read asks the interface once; later reads use the cached limit until
            // UpdateCachedData refreshes it.
            if (!this.cMinInclination.HasValue)
            {
                this.cMinInclination = this.baseInt.getTrainerInfoID(this.deviceID, TrainerInfoType.TIT_MinInclination);
            }
            return this.cMinInclination.Value;
        }

        /// <summary>
        /// Oberste Steigung lesen.
        /// </summary>
        /// <returns>Oberste Steigung in Prozent.</returns>
        protected override double getMaxInclination()
        {
            if (!this.cMaxInclination.HasValue)
            {
                this.cMaxInclination = this.baseInt.getTrainerInfoID(this.deviceID, TrainerInfoType.TIT_MaxInclination);
            }
            return this.cMaxInclination.Value;
        }

        /// <summary>
        /// Band kurz laufen lassen, um zu testen, ob es wirklich gestartet werden kann.
        /// </summary>
        /// <returns>true wenn das Band gestartet wurde, sonst false.</returns>
        public bool testRunning()
        {
            // Demo and ghost devices never touch the hardware and always report false.
            bool ret = false;

            if (!this.fdemoDevice && !this.fghostDevice)
            {
                // Issues device function 2 with argument 1 to start the test, then polls the same
                // function with argument 0.
                var h = this.baseInt.GeraeteFunktion(this.fhandle, 2, 1);
                // A negative result from the interface ends the loop with false.
                while (h >= 0)
                {
                    h = this.baseInt.GeraeteFunktion(this.fhandle, 2, 0);
                    // Status 1 ends the test without success, status 2 means the belt ran.
                    if (h == 1)
                    {
                        break;
                    }
                    if (h == 2)
                    {
                        ret = true;
                        break;
                    }
                    // Any other status is polled again every 50 ms; there is no time limit, so the
                    // call blocks until the device answers with 1, 2 or a negative value.
                    DeviceFactory.Platform.Sleep(50);
                }
            }
            return ret;
        }

        #region DeviceFactory.Cache

        /// <summary>
        /// Lesen bzw. Schreiben der zuletzt gesetzten Zielgeschwindigkeit. 
        /// Dieser Wert ist im Unterschied zu <see cref="getSpeed">GetSpeed</see> syncron.
        /// </summary>
        public double LastTargetSpeed { 
            // Stored per handle in the factory, not in this object, so the value is shared by all
            // instances using the same handle.
            get { return DeviceFactory.Instance.lastTargetSpeed(this.fhandle); }
            set { DeviceFactory.Instance.setLastTargetSpeed(this.fhandle, value); }
        }

        /// <summary>
        /// Lesen bzw. Schreiben der zuletzt gesetzten Zielsteigung. 
        /// Dieser Wert ist im Unterschied zu <see cref="getPitch">GetPitch</see> syncron.
        /// </summary>
        public double LastTargetPitch { 
            get { return DeviceFactory.Instance.lastTargetPitch(this.fhandle); }
            set { DeviceFactory.Instance.setLastTargetPitch(this.fhandle, value); }
        }

        #endregion

        /// <summary>
        /// Aktualisiert die gecachten Daten jeweils vom Gerät.
        /// </summary>
        public override void UpdateCachedData()
        {
            base.UpdateCachedData();
            // The base data is read first so that the treadmill values come from the same refresh.
            this.cCurrentPitch = this.baseInt.getData(this.fhandle, TrainingsDataType.TDG_ActPitch);
            this.cPitch = this.baseInt.getData(this.fhandle, TrainingsDataType.TDG_Pitch);
            this.cSpeed = this.baseInt.getData(this.fhandle, TrainingsDataType.TDG_Speed);
            this.cIsPassiv = this.baseInt.getInfo(fhandle, GeraeteHandleInfoType.TGH_GPASSIV) == 1 ? true : false;
            // The limits are read again on every refresh, so changes reported by the device reach
            // the next clamping in setPitch.
            this.cMinInclination = this.baseInt.getTrainerInfoID(this.deviceID, TrainerInfoType.TIT_MinInclination);
            this.cMaxInclination = this.baseInt.getTrainerInfoID(this.deviceID, TrainerInfoType.TIT_MaxInclination);
        }

        /// <summary>
        /// Schreibt die gecachten Daten an das Gerät.
        /// </summary>
        public override void CommitData()
        {
            base.CommitData();
            if (this.cdPitch.HasValue)
            {
                // The last target is recorded only after setData has been called, so
                // LastTargetPitch reflects what was sent.
                this.baseInt.setData(this.fhandle, TrainingsSetDataType.TDS_Pitch, this.cdPitch.Value);
                DeviceFactory.Instance.setLastTargetPitch(this.fhandle, cdPitch.Value);
            }
            // Cleared even without a value so that each pending target is sent at most once.
            this.cdPitch = null;

            if (this.cdSpeed.HasValue)
            {
                this.baseInt.setData(this.fhandle, TrainingsSetDataType.TDS_Speed, this.cdSpeed.Value);
                DeviceFactory.Instance.setLastTargetSpeed(this.fhandle, cdSpeed.Value);
            }
            this.cdSpeed = null;
        }

    }
}
