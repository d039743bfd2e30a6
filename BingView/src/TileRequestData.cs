using Microsoft.MapPoint.Geometry.Geometry2;
using Microsoft.MapPoint.Rendering3D.Utility;

namespace GARVATRO.BingView
{
  /// <summary>
  /// One queued tile download of QuadDataSource: the tile, its full URL and the box it covers.
  /// </summary>
  public class TileRequestData
  {
    public TileId id;
    public string fname;
    public Box2 box;
  }
}
