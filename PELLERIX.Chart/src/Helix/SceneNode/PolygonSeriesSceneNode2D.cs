/*
 * Provides the scene node for a polygon series. The PolygonSeries model is handed to a
 * PolygonSeriesRenderCore2D, and the FillArea and ReduceSameXValues settings are forwarded to that
 * core. Hit testing always reports no hit.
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
    public class PolygonSeriesSceneNode2D : TextSceneNode2DBase
    {
        private PolygonSeries model;
        public PolygonSeriesSceneNode2D(PolygonSeries m)
        {
            model = m;
        }

        /// <summary>
        /// Creates the shape render core.
        /// </summary>
        /// <returns></returns>
        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new PolygonSeriesRenderCore2D(model);
        }

        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// A typed view of RenderCore that is null when the core is not a
        /// PolygonSeriesRenderCore2D.
        /// </summary>
        private PolygonSeriesRenderCore2D PolyRenderCore
        {
            get
            {
                return (RenderCore as PolygonSeriesRenderCore2D);
            }
        }

        /// <summary>
        /// Both properties below read and write the render core, so their values exist only there.
        /// </summary>
        public bool FillArea
        {
            set
            {
                PolyRenderCore.FillArea = value;
            }
            get
            {
                return PolyRenderCore.FillArea;
            }
        }

        public bool ReduceSameXValues
        {
            set
            {
                PolyRenderCore.ReduceSameXValues = value;
            }
            get
            {
                return PolyRenderCore.ReduceSameXValues;
            }
        }

    }
}
