using WMGeo;

namespace GARVATRO.BingView
{
  /// <summary>
  /// The tiled world in the Mercator plane of WMGeo (the square -180..180, as CoordConvert.GeoToMercator
  /// gives it), which QuadTile64 divides into quad tiles.
  /// </summary>
  internal static class MercatorWorld
  {
    public static readonly Box2D Bounds = new Box2D(new Point2D(-180.0, -180.0), new Point2D(180.0, 180.0));
  }
}
