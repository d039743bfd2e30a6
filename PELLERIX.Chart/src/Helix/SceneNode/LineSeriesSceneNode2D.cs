/*
 * Supplies the 2D scene node for a line series. The constructor keeps the LineSeries model, and
 * CreateShapeRenderCore hands it to a LineSeriesRenderCore2D. The public properties forward
 * progress position, same-X reduction and area fill settings to that core. The node holds no state
 * of its own beyond the model, and hit testing always reports no hit.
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
    public class LineSeriesSceneNode2D : TextSceneNode2DBase
    {
        /// <summary>
        /// Kept until the render core is created, which receives it in its constructor.
        /// </summary>
        private LineSeries model;

        public LineSeriesSceneNode2D(LineSeries m)
        {
            model = m;
        }

        /// <summary>
        /// Creates the shape render core.
        /// </summary>
        /// <returns></returns>
        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new LineSeriesRenderCore2D(model);
        }

        protected override bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// Public so callers can reach the core directly. The as cast returns null when RenderCore
        /// is not a LineSeriesRenderCore2D, and every property below would then throw.
        /// </summary>
        public LineSeriesRenderCore2D LSRenderCore
        {
            get
            {
                return (RenderCore as LineSeriesRenderCore2D);
            }
        }

        /// <summary>
        /// Each property below reads and writes the render core directly, so its value lives only
        /// there.
        /// </summary>
        public double ProgressPosition
        {
            set
            {
                LSRenderCore.ProgressPosition = value;
            }
            get
            {
                return LSRenderCore.ProgressPosition;
            }
        }

        public bool ReduceSameXValues
        {
            set
            {
                LSRenderCore.ReduceSameXValues = value;
            }
            get
            {
                return LSRenderCore.ReduceSameXValues;
            }
        }

        public SharpDX.Direct2D1.Brush PassedFillBrush
        {
            set
            {
                LSRenderCore.PassedFillBrush = value;
            }
            get
            {
                return LSRenderCore.PassedFillBrush;
            }
        }

        public bool FillArea
        {
            set
            {
                LSRenderCore.FillArea = value;
            }
            get
            {
                return LSRenderCore.FillArea;
            }
        }

        /// <summary>
        /// FillGradientMin and FillGradientMax are passed on as given; this node does not check
        /// them against each other.
        /// </summary>
        public double FillGradientMin
        {
            set
            {
                LSRenderCore.FillGradientMin = value;
            }
            get
            {
                return LSRenderCore.FillGradientMin;
            }
        }

        public double FillGradientMax
        {
            set
            {
                LSRenderCore.FillGradientMax = value;
            }
            get
            {
                return LSRenderCore.FillGradientMax;
            }
        }
    }
}
