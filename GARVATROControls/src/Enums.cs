/*
 * Codes for the source of session data, the values and formats of export and import, and the kind
 * of report, each with a fixed number.
 */
namespace GARVATRO.Controls
{
  /// <summary>
  /// USB, Card and Cycling share the values of dstStick, dstCard and dstDevice, so they compare
  /// equal to them.
  /// </summary>
  public enum DataSourceType
  {
    dstNone = 0,
    dstStick = 1,
    dstCard = 2,
    dstStickV2 = 3,
    dstDevice = 4,
    // names the program uses
    USB = dstStick, Card = dstCard, Cycling = dstDevice,
  }

  public enum ExportOptionsEnum
  {
    eoCommonInfo = 0,
    eoTime = 1,
    eoPower = 2,
    eoDistance = 3,
    eoSpeed = 4,
    eoEnergy = 5,
    eoRPM = 6,
    eoGrade = 7,
    eoGear = 8,
    eoPulse = 9,
    eoPulsePercent = 10,
    eoTargetPulseArea = 11,
    eoRPMArea = 12,
    eoMaxPulse = 13,
    eoAutoPower = 14,
    eoHeight = 15,
    eoHeightUp = 16,
  }

  public enum ExportTypeEnum
  {
    etCSV = 0,
    etTCX = 1,
    etHRM = 2,
    etFIT = 3,
    etXML = 4,
    etZippedXML = 5,
  }

  public enum ImportTypeEnum
  {
    itUnknown = 0,
    itTCX = 1,
    itHRM = 2,
    itXML = 3,
    itZippedXML = 4,
    itFIT = 5,
  }

  public enum ReportType
  {
    rtDetailReport = 0,
    rtListReport = 1,
  }
}
