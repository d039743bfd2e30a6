/*
 * Scene node for a set of position markers. It hands its PositionMarkers model to a
 * PositionMarkersRenderCore2D and forwards the related series and the orientation to that core. It
 * never reports a hit.
 */
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart
{
    public class PositionMarkersSceneNode2D : TextSceneNode2DBase
    {
        PositionMarkers model;

        public PositionMarkersSceneNode2D(PositionMarkers m) { model = m; }

        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new PositionMarkersRenderCore2D(model);
        }

        protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// Private typed access to the render core. RelativeSeries and Orientation both read and
        /// write through it.
        /// </summary>
        PositionMarkersRenderCore2D MarkerRenderCore { get { return RenderCore as PositionMarkersRenderCore2D; } }

        /// <summary>
        /// 相关图形；
        /// </summary>
        public Series RelativeSeries
        {
            get { return MarkerRenderCore.RelativeSeries; }
            set { MarkerRenderCore.RelativeSeries = value; }
        }
        public Orientation Orientation
        {
            get { return MarkerRenderCore.Orientation; }
            set { MarkerRenderCore.Orientation = value; }
        }
    }
}
