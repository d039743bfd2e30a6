/*
 * Names three camera modes as enum values, numbered 0 to 2 in declaration order.
 */
namespace GARVATRO.BingView
{
  public enum CameraModeEnum
  {
    cmNormal,
    cmRaceHeli,
    cmRaceEgo,
  }
}
