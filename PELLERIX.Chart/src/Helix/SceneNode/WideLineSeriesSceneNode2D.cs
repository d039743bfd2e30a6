/*
 * Creates the scene node for a wide line series, which hands its WideLineSeries model to a
 * WideLineSeriesRenderCore2D and always reports no hit.
 */
using HelixToolkit.Wpf.SharpDX.Controls;
using HelixToolkit.Wpf.SharpDX.Core2D;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using System.Windows;
using System.Windows.Controls;
using PELLERIX.Chart.Helix.RenderCore;
using Point = System.Windows.Point;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;


namespace PELLERIX.Chart.Helix.SceneNode
{
    public class WideLineSeriesSceneNode2D : TextSceneNode2DBase
    {
        private WideLineSeries model;

        public WideLineSeriesSceneNode2D(WideLineSeries m)
        {
            model = m;
        }

        /// <summary>
        /// Creates the shape render core.
        /// </summary>
        /// <returns></returns>
        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new WideLineSeriesRenderCore2D(model);
        }

        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }
        /// <summary>
        /// A typed view of RenderCore that yields null when the core is of another type.
        /// </summary>
        private WideLineSeriesRenderCore2D LineRenderCore
        {
            get
            {
                return (RenderCore as WideLineSeriesRenderCore2D);
            }
        }
    }
}
