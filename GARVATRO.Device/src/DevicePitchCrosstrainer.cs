using GARVATRO;

namespace GARVATRO.Device
{
    /// <summary>
    /// Pitch-Crosstrainer-Gerät.
    /// </summary>
    public class DevicePitchCrosstrainer : DeviceErgoMeter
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
        /// Zu setzende Steigung.
        /// </summary>
        protected double? cdPitch;

        /// <summary>
        /// Only created internally; the ergometer base handles the resistance values, this class
        /// adds incline.
        /// </summary>
        internal DevicePitchCrosstrainer(int handle, int deviceID, InterfaceBase iface) : base(handle, deviceID, iface)
        {
            this.ftype = Common.DeviceType.dtPitchCrossTrainer;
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
        /// Steigung in % schreiben.
        /// </summary>
        /// <param name="pitch">Steigung</param>
        public void setPitch(double pitch)
        {
            // Clamped to the device limits. Example: with limits -5 to 20 %, a request of 25
            // becomes 20.
            if (pitch < this.MinInclination)
            {
                pitch = this.MinInclination;
            }

            if (pitch > this.MaxInclination)
            {
                pitch = this.MaxInclination;
            }

            // Sent only on the next CommitData; cPitch shows the target until the next refresh
            // replaces it with the device reading.
            this.cdPitch = pitch;
            this.cPitch = pitch;
        }

        /// <summary>
        /// Unterste Steigung lesen.
        /// </summary>
        /// <returns>Unterste Steigung in Prozent.</returns>
        protected override double getMinInclination()
        {
            // Queried lazily once; UpdateCachedData refreshes it later.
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
        /// Aktualisiert die gecachten Daten jeweils vom Gerät.
        /// </summary>
        public override void UpdateCachedData()
        {
            base.UpdateCachedData();
            this.cCurrentPitch = this.baseInt.getData(this.fhandle, TrainingsDataType.TDG_ActPitch);
            this.cPitch = this.baseInt.getData(this.fhandle, TrainingsDataType.TDG_Pitch);
            // Refreshing the limits here keeps setPitch clamping to the current device values.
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
                // Unlike the treadmill, no last target is recorded in the factory for this device.
                this.baseInt.setData(this.fhandle, TrainingsSetDataType.TDS_Pitch, this.cdPitch.Value);
            }
            // Cleared after each commit, so an unchanged target is not sent again.
            this.cdPitch = null;
        }

    }
}
