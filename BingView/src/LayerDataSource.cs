/*
 * Names three layer data sources with explicit values 1 to 3, so the default 0 matches none.
 */
namespace GARVATRO.BingView
{
  public enum LayerDataSource
  {
    ldsBing = 1,
    ldsMM = 2,
    ldsXYZ = 3,
  }
}
