/*
 * Draws a bar series whose bars sit side by side along the X axis. Each item's length value sets
 * its bar's width, and the running total of earlier lengths sets its left edge, while its Y value
 * sets the top and the Y axis's zero sets the base. The model's data is locked for the whole pass
 * and released in a finally block, even if reading or drawing throws.
 */
using HelixToolkit.Wpf.SharpDX.Core2D;
using SharpDX.Mathematics.Interop;
using System;
using System.Text;
using Brush = SharpDX.Direct2D1.Brush;
using FontWeight = SharpDX.DirectWrite.FontWeight;
using FontStyle = SharpDX.DirectWrite.FontStyle;
using TextAlignment = SharpDX.DirectWrite.TextAlignment;
using FlowDirection = SharpDX.DirectWrite.FlowDirection;
using SharpDX.DirectWrite;
using SharpDX.Direct2D1;
using SharpDX.DXGI;
using AlphaMode = SharpDX.Direct2D1.AlphaMode;
using Bitmap = SharpDX.Direct2D1.Bitmap;
using Bitmap1 = SharpDX.Direct2D1.Bitmap1;
using PixelFormat = SharpDX.WIC.PixelFormat;
using Device = SharpDX.DXGI.Device;

namespace PELLERIX.Chart.Helix.RenderCore
{
    public class BarSeriesRenderCore2D : TextRenderCore2DBase
    {
        private BarSeries model;

        public BarSeriesRenderCore2D(BarSeries m)
        {
            model = m;
        }

        protected override void OnRender(RenderContext2D context)
        {
            // Nothing is drawn, and the data is not locked, when the data, either axis, or the
            // model's property lookup is missing.
            if (model.Data == null || model.XAxis == null || model.YAxis == null || !model.CheckPropertyInfo())
            {
                return;
            }

            model.LockData();
            try
            {

            double cumulated = 0;

            foreach (var one in model.Data)
            {
                double v = model.getValue(one, model.lengthProp);
                double y = model.getValue(one, model._yMemberProperty);

                if (model.YMemberConverter != null)
                {
                    y = (double)model.YMemberConverter.Convert(y, typeof(double), null, null);
                }

                float Y = (float)model.YAxis.GetScaled(y);
                // H is the pixel distance from the scaled value 0 to the bar's top.
                float H = (float)(model.YAxis.GetScaled(0) - Y);
                float W = (float)model.XAxis.GetLenScaled(v);
                // Example: lengths 2 and 3 put the first bar at X 0..2 and the second at 2..5,
                // because cumulated grows by each length after its bar.
                float X = (float)model.XAxis.GetScaled(cumulated);

                if (FillBrush != null)
                {
                    context.DeviceContext.FillRectangle(new RawRectangleF(X, Y, X + W, Y + H), FillBrush);
                }
                // The outline is drawn only with a positive stroke width and a brush.
                if (StrokeWidth >0 && StrokeBrush != null)
                {
                    context.DeviceContext.DrawRectangle(new RawRectangleF(X, Y, X + W, Y + H), StrokeBrush, StrokeWidth);
                }

                cumulated += v;
            }
            }
            finally
            {
                model.ReleaseData();
            }
        }
    }
}
