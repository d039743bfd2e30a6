/*
 * Provides the scene node for a multi-bar series. The MultiBarSeries model goes to a
 * MultiBarSeriesRenderCore2D, and ProgressPosition is forwarded to that core. Hit testing always
 * reports no hit.
 */
using PELLERIX.Chart.Helix.RenderCore;
using HelixToolkit.Wpf.SharpDX.Core2D;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using HelixToolkit.Wpf.SharpDX;

using SharpDX;
using SharpDX.Direct2D1;
using System.Windows;
using Point = System.Windows.Point;

namespace PELLERIX.Chart.Helix.SceneNode
{
    public class MultiBarSeriesSceneNode2D : TextSceneNode2DBase
    {
        private MultiBarSeries model;
        public MultiBarSeriesSceneNode2D(MultiBarSeries m)
        {
            model = m;
        }

        /// <summary>
        /// Creates the shape render core.
        /// </summary>
        /// <returns></returns>
        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new MultiBarSeriesRenderCore2D(model);
        }

        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// A typed view of the core made in CreateShapeRenderCore that yields null for any other
        /// core type.
        /// </summary>
        private MultiBarSeriesRenderCore2D MarkerRenderCore
        {
            get
            {
                return (RenderCore as MultiBarSeriesRenderCore2D);
            }
        }

        /// <summary>
        /// Stored only on the render core; the node keeps no copy.
        /// </summary>
        public double ProgressPosition
        {
            set
            {
                MarkerRenderCore.ProgressPosition = value;
            }
            get
            {
                return MarkerRenderCore.ProgressPosition;
            }
        }
    }
}
