/*
 * Scene node for a range marker. It creates a RangeMarkerRenderCore2D from its RangeMarker model
 * and forwards orientation, start and end positions and a caption to that core, keeping no copies.
 * It never reports a hit.
 */
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart
{
    public class RangeMarkerSceneNode2D : TextSceneNode2DBase
    {
        RangeMarker model;
        public RangeMarkerSceneNode2D(RangeMarker m) { model = m; }

        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new RangeMarkerRenderCore2D(model);
        }

        protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// Public typed access to the render core. Every forwarded property goes through this cast,
        /// so the core must be a RangeMarkerRenderCore2D. Start and end are passed on exactly as
        /// given, with no ordering enforced here.
        /// </summary>
        public RangeMarkerRenderCore2D RangeRenderCore { get { return RenderCore as RangeMarkerRenderCore2D; } }

        public Orientation Orientation
        {
            get { return RangeRenderCore.Orientation; }
            set { RangeRenderCore.Orientation = value; }
        }

        /// <summary>
        /// 起点；
        /// </summary>
        public double StartPosition
        {
            get { return RangeRenderCore.StartPosition; }
            set { RangeRenderCore.StartPosition = value; }
        }
        /// <summary>
        /// 终点；
        /// </summary>
        public double EndPosition
        {
            get { return RangeRenderCore.EndPosition; }
            set { RangeRenderCore.EndPosition = value; }
        }

        /// <summary>
        /// 标识说明；
        /// </summary>
        public string Caption
        {
            get { return RangeRenderCore.Caption; }
            set { RangeRenderCore.Caption = value; }
        }
    }
}
