/*
 * Draws a bar series as rectangles laid side by side along the X axis. Each row's length value
 * sets the bar's width, and the next bar starts where the previous one ended. Each row's Y value,
 * optionally converted, sets the bar's height, measured from Y = 0. Drawing happens only when the
 * data, both axes and CheckPropertyInfo are all available, and the data stays locked for the whole
 * enumeration.
 */
using System;
using System.Text;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics;
using SharpDX.Mathematics.Interop;
using SharpDX.DirectWrite;
using Rectangle = SharpDX.Rectangle;
using Font = System.Drawing.Font;
using FontFamily = System.Drawing.FontFamily;
using Factory = SharpDX.DirectWrite.Factory;
using Matrix = SharpDX.Matrix;
using Device = SharpDX.Direct2D1.Device;
using Resource = SharpDX.Direct2D1.Resource;
using StrokeStyle = SharpDX.Direct2D1.StrokeStyle;
using TextLayout = SharpDX.DirectWrite.TextLayout;


namespace PELLERIX.Chart.DX.Core2D.Chart
{
    public class BarSeriesRenderCore2D : TextRenderCore2DBase
    {
        #region members
        /// <summary>
        /// Series model that supplies the rows, the axes, the property accessors and the data lock.
        /// </summary>
        private BarSeries model;
        #endregion

        public BarSeriesRenderCore2D( BarSeries m) : base()
        {
            this.model = m;
        }

        protected override void OnRender(RenderContext2D context)
        {
            if (model.Data != null && model.XAxis != null && model.YAxis != null && model.CheckPropertyInfo())
            {
                // Data is locked for the whole pass and released in finally, even when the loop
                // throws.
                model.LockData();
                try
                {
                // Running start position in data units. For example, lengths 2, 3 and 5 start bars
                // at 0, 2 and 5.
                double currpos = 0;
                foreach (var row in model.Data)
                {
                    double lengthVal = model.getValue(row, model.lengthProp);
                    double yval = model.getValue(row, model._yMemberProperty);
                    // The converter's result is unboxed straight to double, so it must return a
                    // boxed double or the cast throws.
                    if (model.YMemberConverter != null)
                        yval = (double)model.YMemberConverter.Convert(yval, typeof(double), null, null);
                    float ypos_over = (float)model.YAxis.GetScaled(yval);
                    // Height is the pixel offset from the bar's top to the Y = 0 position. For
                    // example, zero at 400 px and the value at 250 px give a rectangle from 250 to
                    // 400.
                    float ypos_height = (float)(model.YAxis.GetScaled(0) - ypos_over);
                    // Width comes from GetLenScaled, the length in pixels rather than an absolute
                    // position.
                    float xpos_wid = (float)model.XAxis.GetLenScaled(lengthVal);
                    float xpos = (float)model.XAxis.GetScaled(currpos);

                    if (this.FillBrush != null)
                        context.DeviceContext.FillRectangle(new RawRectangleF(xpos, ypos_over, xpos + xpos_wid, ypos_over + ypos_height), this.FillBrush);
                    // An outline is drawn only for a positive StrokeWidth with a brush, on the
                    // same rectangle as the fill.
                    if (StrokeWidth > 0 && this.StrokeBrush != null)
                        context.DeviceContext.DrawRectangle(new RawRectangleF(xpos, ypos_over, xpos + xpos_wid, ypos_over + ypos_height), this.StrokeBrush, (float)StrokeWidth);

                    // Advancing by the raw length, not by pixels, keeps the bars adjacent under
                    // any X scaling.
                    currpos += lengthVal;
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
