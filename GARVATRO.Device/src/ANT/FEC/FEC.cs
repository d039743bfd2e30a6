namespace GARVATRO.Device.ANT.FEC
{
    /// <summary>
    /// Page numbers of the ANT+ fitness equipment (FE-C) profile and the common pages.
    /// </summary>
    public enum FECPageNumbers : byte
    {
        Calibration = 0x01,
        CalibrationProgress = 0x02,
        GeneralFEData = 0x10,
        GeneralSettings = 0x11,
        GeneralFEMetabolic = 0x12,
        SpecificTreadmill = 0x13,
        SpecificElliptical = 0x14,
        SpecificRower = 0x16,
        SpecificClimber = 0x17,
        SpecificNordicSkier = 0x18,
        SpecificTrainer = 0x19,
        SpecificTrainerTorque = 0x1A,
        BasicResistance = 0x30,
        TargetPower = 0x31,
        WindResistance = 0x32,
        TrackResistance = 0x33,
        FECapabilities = 0x36,
        UserConfiguration = 0x37,
        FEUserConfiguration = UserConfiguration,
        RequestData = 0x46,
        RequestDataPage = RequestData,
        CommandStatus = 0x47,
        ManufacturerInformation = 0x50,
        ProductInformation = 0x51
    }

    /// <summary>
    /// Equipment type of the general FE data page (low 5 bits of byte 1).
    /// </summary>
    public enum EquipmentType : byte
    {
        General = 16,
        Treadmill = 19,
        Elliptical = 20,
        Rower = 22,
        Climber = 23,
        NordicSkier = 24,
        StationaryBike = 25
    }

    /// <summary>
    /// FE state, kept in bits 4-6 of the last page byte.
    /// </summary>
    public enum FEState : byte
    {
        Reserved = 0x00,
        Asleep = 0x10,
        Ready = 0x20,
        InUse = 0x30,
        Finished = 0x40
    }

    /// <summary>
    /// Command type of a request page, and the page numbers of the commands a command status page
    /// reports.
    /// </summary>
    public enum CommandType : byte
    {
        RequestDataPage = 0x01,
        Request = RequestDataPage,
        BasicResistance = 0x30,
        TargetPower = 0x31,
        WindResistance = 0x32,
        TrackResistance = 0x33
    }

    public enum CommandStatus : byte
    {
        Pass = 0,
        Fail = 1,
        NotSupported = 2,
        Rejected = 3,
        Pending = 4,
        Uninitialized = 255
    }

    /// <summary>
    /// Temperature condition, kept in bits 4-5 of byte 2 of the calibration progress page.
    /// </summary>
    public enum CalibrationTemperatureCondition : byte
    {
        Reserved = 0x00,
        WarmUpInProgress = 0x10,
        Reserved2 = 0x20,
        Satisfied = 0x30
    }

    /// <summary>
    /// Speed condition, kept in bits 6-7 of byte 2 of the calibration progress page.
    /// </summary>
    public enum CalibrationSpeedCondition : byte
    {
        Reserved = 0x00,
        Unreached = 0x40,
        Reserved2 = 0x80,
        Satisfied = 0xC0
    }

    /// <summary>
    /// ANT+ manufacturer IDs.
    /// </summary>
    public enum Manufacturer
    {
        garmin = 1,
        zephyr = 3,
        dayton = 4,
        idt = 5,
        srm = 6,
        quarq = 7,
        ibike = 8,
        saris = 9,
        spark_hk = 10,
        tanita = 11,
        echowell = 12,
        dynastream_oem = 13,
        nautilus = 14,
        dynastream = 15,
        timex = 16,
        metrigear = 17,
        xelic = 18,
        beurer = 19,
        cardiosport = 20,
        a_and_d = 21,
        hmm = 22,
        suunto = 23,
        thita_elektronik = 24,
        gpulse = 25,
        clean_mobile = 26,
        pedal_brain = 27,
        peaksware = 28,
        saxonar = 29,
        lemond_fitness = 30,
        dexcom = 31,
        wahoo_fitness = 32,
        octane_fitness = 33,
        archinoetics = 34,
        the_hurt_box = 35,
        citizen_systems = 36,
        magellan = 37,
        osynce = 38,
        holux = 39,
        concept2 = 40,
        tacx = 89,
        development = 255
    }
}
