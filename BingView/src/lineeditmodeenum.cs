/*
 * Names eight line edit modes; lemNone comes first, so it is the default value 0.
 */
namespace GARVATRO.BingView
{
  public enum LineEditModeEnum
  {
    lemNone,
    lemAddFirst,
    lemAddBetween,
    lemAddLast,
    lemDelete,
    lemAddTunnel,
    lemDelTunnel,
    lemSelectAddPoint,
  }
}
