/*
 * Scene node for a polygon series. It creates a PolygonSeriesRenderCore2D from its PolygonSeries
 * model and forwards two switches to it: whether the area is filled and whether points sharing an
 * X value are merged. It never reports a hit.
 */
using SharpDX;
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart
{

    public class PolygonSeriesSceneNode2D : TextSceneNode2DBase
    {
        PolygonSeries model;

        public PolygonSeriesSceneNode2D(PolygonSeries m) { model = m; }

        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new PolygonSeriesRenderCore2D(model);
        }

        protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// Private typed access to the render core. Both forwarded properties depend on this cast
        /// succeeding.
        /// </summary>
        PolygonSeriesRenderCore2D PolyRenderCore { get { return RenderCore as PolygonSeriesRenderCore2D; } }

        public bool FillArea
        {
            get { return PolyRenderCore.FillArea; }
            set { PolyRenderCore.FillArea = value; }
        }

        /// <summary>
        /// 是否 忽略相同 X 值点；
        /// </summary>
        public bool ReduceSameXValues
        {
            get { return PolyRenderCore.ReduceSameXValues; }
            set { PolyRenderCore.ReduceSameXValues = value; }
        }
    }
}
