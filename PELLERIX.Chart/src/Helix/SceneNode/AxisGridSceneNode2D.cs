/*
 * Provides the 2D scene node for an axis grid, which hands its parent graph to an
 * AxisGridRenderCore2D and stays out of hit testing.
 */
using SharpDX;
using SharpDX.Direct2D1;

using PELLERIX.Chart.Helix.RenderCore;
using HelixToolkit.Wpf.SharpDX.Core2D;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using HelixToolkit.Wpf.SharpDX;

namespace PELLERIX.Chart.Helix.SceneNode
{
    public class AxisGridSceneNode2D : ShapeNode2D
    {
        public AxisGridSceneNode2D()
        {
            // Turned off so the grid never takes part in hit tests; OnHitTest also reports no hit.
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Gets or sets the parent graph.
        /// </summary>
        /// <value>The parent graph.</value>
        public Graph ParentGraph
        {
            // The parent graph is stored only on the render core made in CreateShapeRenderCore,
            // and the node holds no reference of its own.
            get
            {
                return ((AxisGridRenderCore2D)RenderCore).ParentGraph;
            }
            set
            {
                ((AxisGridRenderCore2D)RenderCore).ParentGraph = value;
            }
        }

        /// <summary>
        /// Creates the shape render core.
        /// </summary>
        /// <returns></returns>
        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new AxisGridRenderCore2D();
        }

        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }
    }
}
