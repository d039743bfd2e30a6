/*
 * Exposes a line's two end points on a 2D scene node by forwarding them to the LineRenderCore2D
 * that the node creates for itself. It reports a hit whenever the mouse falls inside the node's
 * transformed layout bounds.
 */
using System;
using System.Linq;

using SharpDX;
using SharpDX.Direct2D1;

using PELLERIX.Chart.DX.Core2D;

namespace PELLERIX.Chart.DX.Model.Scene2D
{
    public class LineSceneNode2D : ShapeNode2D
    {
        public LineSceneNode2D()
        {
        }

        /// <summary>
        /// Reads and writes go straight to the render core, so the node keeps no copy of either
        /// point.
        /// </summary>
        public System.Windows.Point Point1
        {
            get
            {
                return ((LineRenderCore2D)RenderCore).Point1;
            }
            set
            {
                ((LineRenderCore2D)RenderCore).Point1 = value;
            }
        }

        public System.Windows.Point Point2
        {
            get
            {
                return ((LineRenderCore2D)RenderCore).Point2;
            }
            set
            {
                ((LineRenderCore2D)RenderCore).Point2 = value;
            }
        }

        /// <summary>
        /// Creates the shape render core.
        /// </summary>
        /// <returns></returns>
        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new LineRenderCore2D();
        }

        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            // The test uses the bounding rectangle rather than the distance to the segment, so a
            // diagonal line counts as hit anywhere inside its box.
            if (LayoutBoundWithTransform.Contains(mousePoint))
            {
                hitResult = new HitTest2DResult(WrapperSource);
                return true;
            }
            return false;
        }
    }
}
