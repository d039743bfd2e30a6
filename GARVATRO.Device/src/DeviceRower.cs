using GARVATRO;

namespace GARVATRO.Device
{
    /// <summary>
    /// Ruder-Gerät.
    /// </summary>
    public class DeviceRower : DeviceBase
    {
        /// <summary>
        /// Cache für aktuelle Leistung.
        /// </summary>
        protected double cCurrentPower;
        /// <summary>
        /// Cache für Soll-Leistung.
        /// </summary>
        protected double cPower;
        /// <summary>
        /// Cache für Schläge.
        /// </summary>
        protected double cStrokes;
        /// <summary>
        /// Cache für Maximalleistung.
        /// </summary>
        protected double cMaxPower;
        /// <summary>
        /// Cache für Durchschnittsleistung.
        /// </summary>
        protected double cAvPower;
        /// <summary>
        /// Cache für Schläge pro Minute.
        /// </summary>
        protected double cStrokesPerMinute;

        /// <summary>
        /// Zu setzende Leistung.
        /// </summary>
        protected double? cdPower;

        /// <summary>
        /// Only created internally through the factory with an open handle and device ID.
        /// </summary>
        internal DeviceRower(int handle, int deviceID, InterfaceBase iface) : base(handle, deviceID, iface)
        {
            this.ftype = Common.DeviceType.dtRuderGeraet;
        }

        /// <summary>
        /// Aktuelle Leistung lesen.
        /// </summary>
        public double getCurrentPower()
        {
            return cCurrentPower;
        }

        /// <summary>
        /// Soll-Leistung lesen.
        /// </summary>
        public double getPower()
        {
            return cPower;
        }

        /// <summary>
        /// Leistung setzen.
        /// </summary>
        public void setPower(double p)
        {
            // Clamped to the device range. Example: with a range of 25 to 400, a request of 500
            // becomes 400 and 10 becomes 25.
            if (p < this.MinValue)
            {
                p = this.MinValue;
            }
            if (p > this.MaxValue)
            {
                p = this.MaxValue;
            }
            // Stays pending until CommitData, while cPower shows the target until the next
            // refresh.
            this.cdPower = p;
            this.cPower = p;
        }

        /// <summary>
        /// Stroke lesen.
        /// </summary>
        public double getStrokes()
        {
            return cStrokes;
        }

        /// <summary>
        /// Maximalleistung lesen.
        /// </summary>
        public double getMaxPower()
        {
            return cMaxPower;
        }

        /// <summary>
        /// Durchschnittsleistung lesen.
        /// </summary>
        public double getAvPower()
        {
            return cAvPower;
        }

        /// <summary>
        /// Schläge pro Minute lesen.
        /// </summary>
        public double getStrokesPerMinute()
        {
            return cStrokesPerMinute;
        }

        /// <summary>
        /// Training starten.
        /// </summary>
        /// <param name="iUser">Benutzernummer oder -1 wenn kein Benutzer.</param>
        /// <param name="iOpt">Zusatzflags meist 0.</param>
        /// <returns>true wenn erfolgreich, sonst false.</returns>
        public override bool startTraining(int iUser, int iOpt)
        {
            // The factory value for this handle is reset only when the base start succeeds, so a
            // failed start leaves it untouched.
            var b = base.startTraining(iUser, iOpt);
            if (b) {
                // Reset to 0 on every successful start so each training starts counting from zero.
                DeviceFactory.Instance.setHeightDistance(this.fhandle, 0);
            }
            return b;
        }

        /// <summary>
        /// Aktualisiert die gecachten Daten jeweils vom Gerät.
        /// </summary>
        public override void UpdateCachedData()
        {
            base.UpdateCachedData();
            // All rower values come from the same refresh after the base data, so they describe
            // one moment in time.
            this.cCurrentPower = this.baseInt.getData(this.fhandle, TrainingsDataType.TDG_ActPower);
            this.cPower = this.baseInt.getData(this.fhandle, TrainingsDataType.TDG_Power);
            this.cStrokes = this.baseInt.getData(this.fhandle, TrainingsDataType.TDG_Strokes);
            this.cMaxPower = this.baseInt.getData(this.fhandle, TrainingsDataType.TDG_MaxPower);
            this.cAvPower = this.baseInt.getData(this.fhandle, TrainingsDataType.TDG_AvPower);
            this.cStrokesPerMinute = this.baseInt.getData(this.fhandle, TrainingsDataType.TDG_SPM);
        }

        /// <summary>
        /// Schreibt die gecachten Daten an das Gerät.
        /// </summary>
        public override void CommitData()
        {
            base.CommitData();
            if (this.cdPower.HasValue)
            {
                // Only a pending value is written; without a setPower call since the last commit
                // nothing is sent.
                this.baseInt.setData(this.fhandle, TrainingsSetDataType.TDS_Power, this.cdPower.Value);
            }
            // Cleared after each commit so each target is sent at most once.
            this.cdPower = null;
        }

    }
}
