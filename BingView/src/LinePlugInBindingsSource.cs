/*
 * Binding source for a LinePlugIn, built from the plug-in's runtime type; Intersects always
 * reports no hit for ray tests.
 */
using WMBinding = Microsoft.MapPoint.Binding;
using WMVec = Microsoft.MapPoint.Geometry.VectorMath;

namespace GARVATRO.BingView {
  public class LinePlugInBindingsSource: WMBinding.BindingsSource {
    private LinePlugIn plugin;
    public LinePlugInBindingsSource(LinePlugIn plugin): base((((object)plugin).GetType())) {
      this.plugin = plugin;
    }
    public override bool Intersects(WMVec.Ray3DIntersectionList intersections){
      return false;
    }
  }
}
