/*
 * Scene node for a collection of strips. It hands its Strips model to a StripsRenderCore2D,
 * exposes that core publicly, and never reports a hit.
 */
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart
{
    public class StripsSceneNode2D : TextSceneNode2DBase
    {
        Strips model;
        public StripsSceneNode2D(Strips m) { model = m; }

        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new StripsRenderCore2D(model);
        }

        protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        public StripsRenderCore2D StripsRenderCore { get { return RenderCore as StripsRenderCore2D; } }
    }
}
