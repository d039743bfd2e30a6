/*
 * Draws each data item as a horizontal bar, with the bars laid end to end along the X axis. For
 * each item it reads a length and a Y value through the model's reflection handles, scales them
 * with the axes' GetScaled and GetLenScaled, then fills and strokes the resulting rectangle.
 */
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using System;
using System.Text;
using HelixToolkit.Wpf.SharpDX;
using Media = System.Windows.Media;

namespace PELLERIX.Chart.Helix.RenderCore
{
    public class WideLineSeriesRenderCore2D : TextRenderCore2DBase
    {
        WideLineSeries model;
        SharpDX.Direct2D1.Brush mouseBrush;

        public WideLineSeriesRenderCore2D(WideLineSeries m)
        {
            model = m;
        }
        protected override void OnRender(RenderContext2D context)
        {
            if (model.Data != null && model.XAxis != null && model.YAxis != null && model.CheckPropertyInfo())
            {
                // Data stays locked for the whole loop; it is released in finally even if
                // the loop throws.
                model.LockData();
                try
                {
                // x is the running sum of lengths in value units, so each bar starts where the
                // previous one ended: with an X span of 0..100 over 400 pixels, lengths 10 and 20
                // give bars from 0 to 40 and from 40 to 120 pixels.
                float x = 0;
                int i = 0;
                foreach (var item in model.Data)
                {
                    var wx = model.getValue(item, model.LengthProp);
                    var wy = model.getValue(item, model._yMemberProperty);
                    if(model.YMemberConverter != null)
                        wy = (double) model.YMemberConverter.Convert(wy, typeof(double), null, null);
                    float width = (float)model.XAxis.GetLenScaled(wx);
                    // The bar is BarWidth tall in Y units, and its top is at wy + BarWidth / 2,
                    // which centres it on wy because the vertical axis grows upward. With Height
                    // 200, span 0..100, BarWidth 4 and wy 50, the height is 8 and the top is 96,
                    // around a centre at 100.
                    float cx = (float)model.YAxis.GetLenScaled(model.BarWidth);
                    float cy = (float)model.YAxis.GetScaled(wy + model.BarWidth / 2.0);
                    float px = (float)model.XAxis.GetScaled(x);
                    // When both the min and max handles exist, the bar spans from the min value to
                    // the max value instead.
                    if(model.minProp != null && model.maxProp != null)
                    {
                        var minY = model.getValue(item, model.minProp);
                        var maxY = model.getValue(item, model.maxProp);
                        cx = (float)model.YAxis.GetLenScaled(maxY - minY);
                        cy = (float)model.YAxis.GetScaled(maxY);
                    }

                    if (model.EditMode && model._mouseOverIndex == i)
                    {
                        // The red hover brush is created once, registered with Collect, and reused
                        // on later frames.
                        if (mouseBrush == null)
                        {
                            mouseBrush = Collect(new SharpDX.Direct2D1.SolidColorBrush(context.DeviceContext, Media.Colors.Red.ToColor4()));
                        }
                        context.DeviceContext.FillRectangle(new RawRectangleF(px, cy, px + width, cy + cx), mouseBrush);
                    }
                    else
                    {
                        if (FillBrush != null)
                        {
                            context.DeviceContext.FillRectangle(new RawRectangleF(px, cy, px + width, cy + cx), FillBrush);
                        }
                    }

                    if (StrokeWidth > 0.0 && StrokeBrush != null)
                    {
                        context.DeviceContext.DrawRectangle(new RawRectangleF(px, cy, px + width, cy + cx), StrokeBrush, StrokeWidth);
                    }
                    x += (float)wx;
                    i++;
                }
                }
                finally
                {
                model.ReleaseData();
                }
            }
        }
    }
}
