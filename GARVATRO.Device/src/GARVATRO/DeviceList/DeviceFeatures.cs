/*
 * Collects a device's independent yes/no capabilities in one value type, with one public Boolean
 * field per feature.
 */
using System;

using GARVATRO.Device;

namespace GARVATRO.DeviceList
{
    /// <summary>
    /// As a struct, a new or default DeviceFeatures has every field false. Assigning it copies all
    /// fields, so changing a copy leaves the source unchanged.
    /// </summary>
    public struct DeviceFeatures {

        public Boolean LeadingZero;
        public Boolean SecondPortNeeded;
        public Boolean SupportsSemicolon;
        public Boolean AlternativeSelectionNeeded;
        public Boolean SupportsES1AndES2;
        public Boolean SupportsSI4711;
        public Boolean DeviceUserNeeded;
        public Boolean KillPeaks;
        public Boolean LoadCurrentValuesPossible;
        public Boolean AnimationSupported;
        public Boolean NoZeroOnNoPulse;
        public Boolean RecoveryPulseCorrect;
        public Boolean NeedsReset;
        public Boolean DeviceControlPossible;
        public Boolean DeviceCoursesBinaryFormat;
        public Boolean DeviceCoursesXMLFormat;
        public Boolean FixBaudrate;
        public Boolean LockButtons;
        public Boolean FirmwareUpdate;
        public Boolean SpeedOverride;
        public Boolean DeviceSpeedTakesPrecedence;

    }

}
