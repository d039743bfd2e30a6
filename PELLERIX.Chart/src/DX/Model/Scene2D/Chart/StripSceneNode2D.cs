/*
 * Scene node for a single strip, a band between two positions. It creates a StripRenderCore2D from
 * its Strip model and forwards orientation, start and end positions, a caption and a minimum size
 * to that core. None of these values are checked or stored here, and the node never reports a hit.
 */
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart
{
    public class StripSceneNode2D : TextSceneNode2DBase
    {
        Strip model;
        public StripSceneNode2D(Strip m) { model = m; }

        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new StripRenderCore2D(model);
        }

        protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// Public typed access to the render core. It is null if the core is of another type.
        /// </summary>
        public StripRenderCore2D StripRenderCore { get { return RenderCore as StripRenderCore2D; } }

        /// <summary>
        /// 最小 宽度 ；
        /// </summary>
        public float MinSize
        {
            // Passed on unchanged. Any clamping of a narrow strip to this size happens in the
            // render core.
            get { return StripRenderCore.MinSize; }
            set { StripRenderCore.MinSize = value; }
        }

        public Orientation Orientation
        {
            get { return StripRenderCore.Orientation; }
            set { StripRenderCore.Orientation = value; }
        }

        /// <summary>
        /// 起点；
        /// </summary>
        public double StartPosition
        {
            get { return StripRenderCore.StartPosition; }
            set { StripRenderCore.StartPosition = value; }
        }
        /// <summary>
        /// 终点；
        /// </summary>
        public double EndPosition
        {
            get { return StripRenderCore.EndPosition; }
            set { StripRenderCore.EndPosition = value; }
        }

        /// <summary>
        /// 标识说明；
        /// </summary>
        public string Caption
        {
            get { return StripRenderCore.Caption; }
            set { StripRenderCore.Caption = value; }
        }
    }
}
