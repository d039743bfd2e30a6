/*
 * Names five map styles, numbered 0 to 4 in declaration order.
 */
namespace GARVATRO.BingView
{
  public enum MapStyleEnum
  {
    msRoadMap,
    msAerialMap,
    msHybridMap,
    msCustom,
    msCustomAerialMap,
  }
}
