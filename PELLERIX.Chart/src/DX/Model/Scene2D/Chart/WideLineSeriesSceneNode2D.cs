/*
 * Scene node for a wide line series. It hands its WideLineSeries model to a
 * WideLineSeriesRenderCore2D, adds only the inherited text settings, and never reports a hit.
 */
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart;

public class WideLineSeriesSceneNode2D : TextSceneNode2DBase
{
    WideLineSeries model;
    public WideLineSeriesSceneNode2D(WideLineSeries m) { model = m; }

    protected override ShapeRenderCore2DBase CreateShapeRenderCore()
    {
        return new WideLineSeriesRenderCore2D(model);
    }
    protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
    {
        hitResult = null;
        return false;
    }

    private WideLineSeriesRenderCore2D LineRenderCore { get { return RenderCore as WideLineSeriesRenderCore2D; } }
}
