/*
 * Scene node for a line series. It creates a LineSeriesRenderCore2D from its LineSeries model, and
 * every extra property reads and writes that core, so the node itself stores no drawing state. The
 * properties cover a progress position and the brush used before it, merging points that share an
 * X value, filling the area under the curve, and gradient bounds for that fill. Hit testing always
 * reports no hit.
 */
using SharpDX;
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart
{

    public class LineSeriesSceneNode2D : TextSceneNode2DBase
    {
        LineSeries model;

        public LineSeriesSceneNode2D(LineSeries m) { model = m; }

        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new LineSeriesRenderCore2D(model);
        }

        protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            return false;
        }

        /// <summary>
        /// Public typed access to the render core for callers that need members not forwarded here.
        /// It is null if the core is not a LineSeriesRenderCore2D.
        /// </summary>
        public LineSeriesRenderCore2D LSRenderCore { get { return RenderCore as LineSeriesRenderCore2D; } }

        /// <summary>
        /// Progress position on the series. The render core uses it together with PassedFillBrush
        /// to colour the part before the progress.
        /// </summary>
        public double ProgressPosition
        {
            get { return LSRenderCore.ProgressPosition; }
            set { LSRenderCore.ProgressPosition = value; }
        }

        /// <summary>
        /// 是否 忽略相同 X 值点；
        /// </summary>
        public bool ReduceSameXValues
        {
            get { return LSRenderCore.ReduceSameXValues; }
            set { LSRenderCore.ReduceSameXValues = value; }
        }

        /// <summary>
        /// 检测到的进度之前的 进度填充颜色；
        /// </summary>
        public SharpDX.Direct2D1.Brush PassedFillBrush
        {
            get { return LSRenderCore.PassedFillBrush; }
            set { LSRenderCore.PassedFillBrush = value; }
        }

        /// <summary>
        /// 是否填充 当前序列曲线到 Y 轴的底部
        /// </summary>
        public bool FillArea
        {
            get { return LSRenderCore.FillArea; }
            set { LSRenderCore.FillArea = value; }
        }

        /// <summary>
        /// Lower and upper gradient bounds for the area fill. Both are passed straight to the
        /// render core, which decides how they are applied.
        /// </summary>
        public double FillGradientMin
        {
            get { return LSRenderCore.FillGradientMin; }
            set { LSRenderCore.FillGradientMin = value; }
        }
        public double FillGradientMax
        {
            get { return LSRenderCore.FillGradientMax; }
            set { LSRenderCore.FillGradientMax = value; }
        }
    }
}
