/*
 * Scene node for a multi-bar series. It hands its MultiBarSeries model to a
 * MultiBarSeriesRenderCore2D, exposes only a progress position stored in that core, and never
 * reports a hit.
 */
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart;

public class MultiBarSeriesSceneNode2D : TextSceneNode2DBase
{
    MultiBarSeries model;
    public MultiBarSeriesSceneNode2D(MultiBarSeries m) { model = m; }

    protected override ShapeRenderCore2DBase CreateShapeRenderCore()
    {
        return new MultiBarSeriesRenderCore2D(model);
    }
    protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
    {
        hitResult = null;
        return false;
    }

    /// <summary>
    /// Typed view of the render core. It gives null if the core is of another type, and
    /// ProgressPosition would then fail.
    /// </summary>
    private MultiBarSeriesRenderCore2D MarkerRenderCore { get { return RenderCore as MultiBarSeriesRenderCore2D; } }

    public double ProgressPosition
    {
        get { return MarkerRenderCore.ProgressPosition; }
        set { MarkerRenderCore.ProgressPosition = value; }
    }
}
