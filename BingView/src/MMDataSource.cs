using Microsoft.MapPoint.Rendering3D;

namespace GARVATRO.BingView
{
  /// <summary>
  /// Imagery of a custom map server (a map layer of LayerDataSource.ldsMM): url is a tile mask as
  /// for QuadDataSource, {0} being the quad tile name, served by one host.
  /// </summary>
  public class MMDataSource : QuadDataSource
  {
    public MMDataSource(Host host, string url)
      : base(host, url, 1)
    {
    }
  }
}
