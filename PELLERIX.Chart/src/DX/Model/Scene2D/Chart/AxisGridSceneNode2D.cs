/*
 * Scene node that draws a chart's axis grid through an AxisGridRenderCore2D. It keeps no state of
 * its own: ParentGraph is read from and written to the render core. The node is kept out of hit
 * testing twice, by the flag set in the constructor and by an OnHitTest that never reports a hit.
 */
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart;

public class AxisGridSceneNode2D : ShapeNode2D
{
    public AxisGridSceneNode2D()
    {
        IsHitTestVisible = false;
    }

    /// <summary>
    /// 父图；
    /// </summary>
    public Graph ParentGraph
    {
        get { return (RenderCore as AxisGridRenderCore2D).ParentGraph; }
        set { (RenderCore as AxisGridRenderCore2D).ParentGraph = value; }
    }

    protected override ShapeRenderCore2DBase CreateShapeRenderCore()
    {
        return new AxisGridRenderCore2D();
    }
    protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
    {
        hitResult = null;
        return false;
    }
}
