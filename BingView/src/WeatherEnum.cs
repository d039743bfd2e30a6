/*
 * Names five weather settings, numbered 0 to 4 in declaration order.
 */
namespace GARVATRO.BingView
{
  public enum WeatherEnum
  {
    wClear,
    wFairWeather,
    wStormyWeather,
    wOvercast,
    wDualLayer,
  }
}
