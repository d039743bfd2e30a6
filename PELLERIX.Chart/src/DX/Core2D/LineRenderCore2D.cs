/*
 * Draws a single straight segment from Point1 to Point2 with the inherited stroke brush and width.
 * Setting either point goes through SetAffectsRender, so the next frame redraws the segment.
 */
using SharpDX;
using System.Windows;
using System.Windows.Media;
using Media3D = System.Windows.Media.Media3D;
using DX = SharpDX;
using DXGI = SharpDX.DXGI;
using D3D = SharpDX.Direct3D;
using D3D11 = SharpDX.Direct3D11;
using D2D = SharpDX.Direct2D1;
using drawing = System.Drawing;
using Point = System.Windows.Point;

namespace PELLERIX.Chart.DX.Core2D
{
    public class LineRenderCore2D : ShapeRenderCore2DBase
    {
        public Point Point1 { set => SetAffectsRender(ref point1, value); get { return point1; } }
        private Point point1;
        private Point point2;
        public Point Point2 { set => SetAffectsRender(ref point2, value); get { return point2; } }

        protected override void OnRender(RenderContext2D context)
        {
            if (StrokeBrush != null)
            {
                // Nothing is drawn while StrokeBrush is null. The stroke style is passed only when
                // one is set, and otherwise the DrawLine overload without a style is used.
                if (StrokeStyle != null)
                {
                    context.DeviceContext.DrawLine(point1.ToVector2(), point2.ToVector2(), StrokeBrush, StrokeWidth, StrokeStyle);
                }
                else
                {
                    context.DeviceContext.DrawLine(point1.ToVector2(), point2.ToVector2(), StrokeBrush, StrokeWidth);
                }
            }
        }
    }
}
