/*
 * Scene node for a bar series. It hands its BarSeries model to the BarSeriesRenderCore2D it
 * creates, adds only the inherited text settings, and never reports a hit.
 */
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart
{
    public class BarSeriesSceneNode2D : TextSceneNode2DBase
    {
        BarSeries model;
        public BarSeriesSceneNode2D(BarSeries m) { model = m; }

        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new BarSeriesRenderCore2D(model);
        }
        protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        private BarSeriesRenderCore2D LineRenderCore { get { return RenderCore as BarSeriesRenderCore2D; } }
    }
}
