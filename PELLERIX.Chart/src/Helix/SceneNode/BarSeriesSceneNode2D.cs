/*
 * Creates the scene node for a bar series, which passes its BarSeries model to a new
 * BarSeriesRenderCore2D and always reports no hit.
 */
using PELLERIX.Chart.Helix.RenderCore;
using HelixToolkit.Wpf.SharpDX.Core2D;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using HelixToolkit.Wpf.SharpDX;

using SharpDX;
using SharpDX.Direct2D1;
using System.Windows;

namespace PELLERIX.Chart.Helix.SceneNode
{
    public class BarSeriesSceneNode2D : TextSceneNode2DBase
    {
        private  BarSeries model;

        public BarSeriesSceneNode2D(BarSeries m)
        {
            model = m;
        }

        /// <summary>
        /// Creates the shape render core.
        /// </summary>
        /// <returns></returns>
        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new BarSeriesRenderCore2D(model);
        }

        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// A typed view of RenderCore that yields null when the core is of another type.
        /// </summary>
        private BarSeriesRenderCore2D LineRenderCore
        {
            get
            {
                return (RenderCore as BarSeriesRenderCore2D);
            }
        }
    }
}
