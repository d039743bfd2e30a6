/*
 * Numeric codes for heart-rate data: sport modes, page numbers and battery status. The values are
 * explicit and have gaps (Swimming is 5, RequestDataPage 0x46), so a raw byte maps by its number,
 * not by declaration order.
 */
namespace GARVATRO.Device.ANT.HR
{
    public enum SportModes
    {
        Running = 0x01,
        Cycling = 0x02,
        Swimming = 0x05
    }

    public enum HRPageNumbers
    {
        CumulativeOperatingTime = 0x01,
        ManufacturerInformation = 0x02,
        ProductInformation = 0x03,
        PreviousHeartBeat = 0x04,
        SwimIntervalSummary = 0x05,
        Capabilities = 0x06,
        BatteryStatus = 0x07,
        RequestDataPage = 0x46,
        ModeSettingsPage = 0x4C
    }

    /// <summary>
    /// Values 0–7 cover every three-bit pattern, including the two reserved codes.
    /// </summary>
    public enum BatteryStatus
    {
        ReservedForFutureUse = 0x00,
        New = 0x01,
        Good = 0x02,
        OK = 0x03,
        Low = 0x04,
        Critical = 0x05,
        ReservedForFutureUse2 = 0x06,
        Invalid = 0x07
    }
}
