using System;

namespace GARVATRO.Device.ANT.FEC
{
    
    /*! \enum TrainerStatus
     *   WithDrawn status flags
     * \var NothingRequired
     *   No flags
      * \var BicyclePowerCalibrationRequired
     *   Bycicle Calibrarion is needed
  * \var ResistanceCalibrationRequired
     *   Resistance Calibrarion is needed
  * \var UserConfigurationRequired
     *   User Configuration is needed
* */
    [FlagsAttribute]
    public enum TrainerStatus
    {
        /// <summary>
        /// Bits 0x10 to 0x40 sit in the upper nibble of a status byte, so flags combine with | and
        /// are tested with &amp;; zero means no flag set.
        /// </summary>
        NothingRequired = 0x0,                          //0x0 No flags
        BicyclePowerCalibrationRequired = 0x10,         //0x10 Bycicle Calibrarion is needed
        ResistanceCalibrationRequired = 0x20,           //0x20 Resistance Calibrarion is needed
        UserConfigurationRequired = 0x40,               //0x40 User Configuration is needed
        // the names the calibration screen uses
        PowerCalibrationRequested = BicyclePowerCalibrationRequired,
        ResistanceCalibrationRequested = ResistanceCalibrationRequired
    }

    /*! \enum TargetPowerLimits
     *   Target Power Limits status flags
     * \var AtTargetPower
     *   At target power
      * \var SpeedTooLow
     *   Speed is too low to reach target power
  * \var SpeedTooHigh
     *   Speed is too high to reach taget power
  * \var Undetermined
     *   Undetermined
* */
    public enum TargetPowerLimits
    {
        /// <summary>
        /// No explicit values, so the order sets the numbers 0 to 3; reordering changes what each
        /// stored or compared value means.
        /// </summary>
        AtTargetPower,
        SpeedTooLow,
        SpeedTooHigh,
        Undetermined
    }

    /*! \enum HRDataSource
     *   HR Data Source Type
     * \var Unknown
     *   Auto detection failed
      * \var AntPlusMonitor
     *   ANT+ HR Monitor
  * \var EMMonitor
     *   Polar WearLink W.I.N.D. with Magna Plus Module
  * \var HandContactSensor
     *   Digital Hand Contact Sensor

* */
    public enum HRDataSource
    {
        /// <summary>
        /// Values 0 to 3 fit a two-bit field; zero is the fallback when detection fails.
        /// </summary>
        Unknown = 0x0,
        AntPlusMonitor = 0x1,  /* ANT+ HR Monitor, 100% of real HR value */
        EMMonitor = 0x2,       /* Polar WearLink W.I.N.D. with Magna Plus Module, 100% of real HR value */
        /// <summary>
        /// A hand contact reading is half the real heart rate, so a value of 60 here stands for 120
        /// bpm after doubling.
        /// </summary>
        HandContactSensor = 0x3,   /* Digital Hand Contact Sensor, 50% of real HR value */
    }




}
