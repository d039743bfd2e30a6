/*
 * Groups a tile id, a last-use value, rows of 16-bit values and an error flag.
 */
using Microsoft.MapPoint.Rendering3D.Utility;

namespace GARVATRO.BingView
{
  public struct DEMDataTile
  {
    public TileId Handle;
    public long lastUse;
    public short[][] Data;
    public bool error;
  }
}
