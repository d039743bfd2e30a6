/*
 * Models an ergometer on top of the shared device base: it keeps cached power, RPM and power
 * range, and turns the device's single gear number (1 to 20) into a front gear (1 or 2) plus a
 * back gear (1 to 10) and back again. UpdateCachedData refreshes the cached readings from the
 * interface by handle. Power changes are staged by setPower and written only when CommitData runs.
 * Gear values live in DeviceFactory.Instance under this device's handle, and getMPR maps the used
 * gear to a multiplier from a table chosen by gear set.
 */
using System.Linq;

using GARVATRO.Database;

namespace GARVATRO.Device
{
    public class DeviceErgoMeter : DeviceBase
    {

        /// <summary>
        /// Cached readings, filled only by UpdateCachedData; the getters below return these copies
        /// and do not query the device.
        /// </summary>
        protected double cCurrentPower = 0;
        protected double cPower = 0;
        protected double cRPM = 0;
        protected double cPowerRange = 0;

        // change tracker for setting properties
        protected double? cdPower = null;

        /// <summary>
        /// Only the device type is set here; handle, ID and interface are passed to the base.
        /// </summary>
        internal DeviceErgoMeter(int handle, int deviceID, InterfaceBase iface) : base(handle, deviceID, iface)
        {
            ftype = Common.DeviceType.dtErgoMeter;
        }
		
		/// <summary>
		/// When the device's own speed takes precedence, the cached speed is returned as is.
		/// Otherwise a normed, non-ghost speed is rebuilt from cadence and the base speed is
		/// discarded, e.g. 30 at 60 RPM and 90 RPM gives 30 / 60 * 90 = 45.
		/// </summary>
		override public double getCurrentSpeed(bool normed)
		{
		    if (DeviceInfo.Features.DeviceSpeedTakesPrecedence)
		        return cCurrentSpeed;
			double speed = base.getCurrentSpeed(normed);
            if (!normed || isGhostDevice()) return speed;
            double rpm = getRPM();
            return getSpeedAt60RPM() / 60 * rpm;
        }


        public double getCurrentPower()
        {
            return cCurrentPower;
        }

        public double getPower()
        {
            return cPower;
        }

        public double getRPM()
        {
            return cRPM;
        }

        public double getPowerRange()
        {
            return cPowerRange;
        }

        /// <summary>
        /// Clamps to MinValue..MaxValue and stages the value for CommitData. cPower is set at once
        /// so getPower shows it, but an UpdateCachedData run before CommitData overwrites it with
        /// the device's value.
        /// </summary>
        public void setPower(double p)
        {
            if (p < MinValue) p = MinValue;
            if (p > MaxValue) p = MaxValue;
            cdPower = p;
            cPower = p; // immediate cache update for feedback
        }

        public int getGear()
        {
            return DeviceFactory.Instance.getGear(fhandle);
        }

        /// <summary>
        /// Values outside 1..20 are ignored without error, so the stored gear stays a valid table
        /// index.
        /// </summary>
        public void setGear(int g)
        {
            if ((g > 0) && (g < 21))
                DeviceFactory.Instance.setGear(fhandle, g);
        }

        //In case of Eventversion of Ergometer what gear is used depends from what is chosen here
        public int getUsedGear()
        {
            return DeviceFactory.Instance.getUsedGear(fhandle);
        }

        /// <summary>
        /// Same 1..20 guard as setGear.
        /// </summary>
        public void setUsedGear(int g)
        {
            if ((g > 0) && (g < 21))
                DeviceFactory.Instance.setUsedGear(fhandle, g);
        }

        public int getFrontGear()
        {
            return GetFrontGear(getGear());
        }

        /// <summary>
        /// Keeps the current back gear and swaps only the front, e.g. gear 9 (front 1, back 7) with
        /// fg 2 becomes gear 17. A front gear outside 1..2 is ignored.
        /// </summary>
        public void setFrontGear(int fg)
        {
            if (fg < 1 || fg > 2) return;
            int old_fg = getFrontGear();
            int bg = getBackGear();
            // Avoid unnecessary cache updates
            if (old_fg != fg) setGear(FrontBackToGear(fg, bg));
        }

        public int getBackGear()
        {
            return GetBackGear(getGear());
        }

        /// <summary>
        /// Keeps the current front gear, e.g. gear 6 (front 2, back 1) with bg 3 becomes gear 11. A
        /// back gear outside 1..10 is ignored.
        /// </summary>
        public void setBackGear(int bg)
        {
            if (bg < 1 || bg > 10) return;
            int fg = getFrontGear();
            // Avoid unnecessary cache updates
            if (getBackGear() != bg) setGear(FrontBackToGear(fg, bg));
        }

        /// <summary>
        /// Returns 1 when device speed takes precedence or the gear set has no table. Otherwise it
        /// indexes a 20-entry table with used gear minus one, so the used gear must be in 1..20,
        /// which the setters and startTraining keep.
        /// </summary>
        public double getMPR(Database.Common.GearSet gs)
        {
            if (DeviceInfo.Features.DeviceSpeedTakesPrecedence)
                return 1; //Use 1 instead of what getgear returns
            int gear = getUsedGear();
            switch (gs)
            {
                case Database.Common.GearSet.gsMagnetTrainer:
                    // Used gear 13 reads index 12, which is 1 here.
                    double[] magnetTrainerSpeed = { 0.3, 0.33, 0.364, 0.402, 0.445, 0.495, 0.55, 0.611, 0.674, 0.742, 0.817, 0.9, 1, 1.09, 1.185, 1.28, 1.37, 1.45, 1.53, 1.6 };
                    return magnetTrainerSpeed[gear - 1];    
                case Database.Common.GearSet.gsSwingTrainer:
                    double[] swingTrainerSpeed;
                    // The swing trainer table depends on the factory's EventVersion flag.
                    if (DeviceFactory.Instance.EventVersion)
                        swingTrainerSpeed = new double[] { 0.12, 0.18, 0.23, 0.29, 0.34, 0.4, 0.45, 0.51, 0.56, 0.62, 0.67, 0.73, 0.78, 0.84, 0.89, 0.95, 1, 1.08, 1.15, 1.23 };
                    else
                        swingTrainerSpeed = new double[] { 0.15, 0.165, 0.182, 0.205, 0.235, 0.27, 0.31, 0.36, 0.418, 0.49, 0.57, 0.66, 0.77, 0.88, 1, 1.10, 1.20, 1.30, 1.40, 1.50 };
                    return swingTrainerSpeed[gear - 1];    
                case Database.Common.GearSet.gsSpinbike:
                    double[] spinbikeSpeed = { 0.4, 0.44, 0.485, 0.535, 0.59, 0.66, 0.74, 0.83, 0.92, 1, 1.08, 1.155, 1.24, 1.33, 1.41, 1.49, 1.58, 1.66, 1.74, 1.8 };
                    return spinbikeSpeed[gear - 1];
                case Database.Common.GearSet.gsPROFT400X:
                    double[] PROFT400X = { 0.609, 0.667, 0.737, 0.778, 0.824, 0.827, 0.875, 0.906, 0.933, 1, 1.008, 1.057, 1.077, 1.119, 1.167, 1.189, 1.268, 1.359, 1.464, 1.585 };
                    return PROFT400X[gear - 1];

            }
            return 1;
        }

        /// <summary>
        /// Only after the base reports success are gear and used gear reset to 1 and height
        /// distance to 0. These calls go to the factory directly, without the range checks in
        /// setGear.
        /// </summary>
        public override bool startTraining(int iUser, int iOpt)
        {
            bool r = base.startTraining(iUser, iOpt);
            if (r)
            {
                DeviceFactory.Instance.setGear(fhandle, 1);
                DeviceFactory.Instance.setUsedGear(fhandle, 1);
                DeviceFactory.Instance.setHeightDistance(fhandle, 0);
            }
            return r;
        }

        /// <summary>
        /// Gears 6, 8, 11, 12, 14 and 16 to 20 are on the second front gear. Any other value,
        /// including one out of range, gives 1.
        /// </summary>
        public static int GetFrontGear(int gear)
        {
            int frontGear = 1;
            switch (gear)
            {
                case 6:
                case 8:
                case 11:
                case 12:
                case 14:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                    frontGear = 2;
                    break;
            }
            return frontGear;
        }

        /// <summary>
        /// Inverse of FrontBackToGear: gears 1 to 5, 7, 9, 10, 13 and 15 give back gears 1 to 10 on
        /// front gear 1, and gears 6, 8, 11, 12, 14 and 16 to 20 give back gears 1 to 10 on front
        /// gear 2. Unlisted values fall back to 1.
        /// </summary>
        public static int GetBackGear(int gear)
        {
            int backGear = 1;
            switch (gear)
            {
                case 1:
                    backGear = 1;
                    break;
                case 2:
                    backGear = 2;
                    break;
                case 3:
                    backGear = 3;
                    break;
                case 4:
                    backGear = 4;
                    break;
                case 5:
                    backGear = 5;
                    break;
                case 6:
                    backGear = 1;
                    break;
                case 7:
                    backGear = 6;
                    break;
                case 8:
                    backGear = 2;
                    break;
                case 9:
                    backGear = 7;
                    break;
                case 10:
                    backGear = 8;
                    break;
                case 11:
                    backGear = 3;
                    break;
                case 12:
                    backGear = 4;
                    break;
                case 13:
                    backGear = 9;
                    break;
                case 14:
                    backGear = 5;
                    break;
                case 15:
                    backGear = 10;
                    break;
                case 16:
                    backGear = 6;
                    break;
                case 17:
                    backGear = 7;
                    break;
                case 18:
                    backGear = 8;
                    break;
                case 19:
                    backGear = 9;
                    break;
                case 20:
                    backGear = 10;
                    break;
            }
            return backGear;
        }

        /// <summary>
        /// Starts from the current gear, so a pair outside front 1..2 or back 1..10 returns the
        /// gear unchanged. Its two callers check these ranges first.
        /// </summary>
        private int FrontBackToGear(int fg, int bg)
        {
            int gear = getGear();
            if (fg == 1)
            {
                switch (bg)
                {
                    case 1:
                        gear = 1;
                        break;
                    case 2:
                        gear = 2;
                        break;
                    case 3:
                        gear = 3;
                        break;
                    case 4:
                        gear = 4;
                        break;
                    case 5:
                        gear = 5;
                        break;
                    case 6:
                        gear = 7;
                        break;
                    case 7:
                        gear = 9;
                        break;
                    case 8:
                        gear = 10;
                        break;
                    case 9:
                        gear = 13;
                        break;
                    case 10:
                        gear = 15;
                        break;
                }
            }
            if (fg == 2)
            {
                switch (bg)
                {
                    case 1:
                        gear = 6;
                        break;
                    case 2:
                        gear = 8;
                        break;
                    case 3:
                        gear = 11;
                        break;
                    case 4:
                        gear = 12;
                        break;
                    case 5:
                        gear = 14;
                        break;
                    case 6:
                        gear = 16;
                        break;
                    case 7:
                        gear = 17;
                        break;
                    case 8:
                        gear = 18;
                        break;
                    case 9:
                        gear = 19;
                        break;
                    case 10:
                        gear = 20;
                        break;
                }
            }
            return gear;
        }

        /// <summary>
        /// The base is refreshed first, then the four ergometer readings are read by handle into
        /// the caches.
        /// </summary>
        public override void UpdateCachedData()
        {
            base.UpdateCachedData();
            cCurrentPower = baseInt.getData(fhandle, TrainingsDataType.TDG_ActPower);
            cPower = baseInt.getData(fhandle, TrainingsDataType.TDG_Power);
            cRPM = baseInt.getData(fhandle, TrainingsDataType.TDG_RPM);
            cPowerRange = baseInt.getData(fhandle, TrainingsDataType.TDG_PowerRange);
        }

        /// <summary>
        /// Writes the staged power only if setPower ran since the last commit. Clearing it
        /// afterwards stops later commits from sending the same value again.
        /// </summary>
        public override void CommitData()
        {
            base.CommitData();
            if (cdPower != null) baseInt.setData(fhandle, TrainingsSetDataType.TDS_Power, (double)cdPower);
            // reset changed property flags
            cdPower = null; 
        }
    }
}
