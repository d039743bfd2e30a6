/*
 * Draws a data series as horizontal bars laid end to end along the X axis. Each data item supplies
 * a length and a Y value, or optionally a minimum and maximum, that set the bar's vertical extent.
 * Bars start at -XOffset in data units and each bar's length moves the start of the next one.
 * Rendering runs only when the data, both axes and the model's property lookup are ready, and the
 * data stays locked for the whole loop. In edit mode, the bar under the mouse is filled red
 * instead of with FillBrush.
 */
using System;
using DXDiagnostics = System.Diagnostics;
using System.Windows.Controls;

using System.Windows.Media;

using DXMath = SharpDX.Mathematics.Interop;
using DXDirect = SharpDX.Direct2D1;

using PELLERIX.Chart.DX.Model.Scene2D;

namespace PELLERIX.Chart.DX.Core2D.Chart
{
    public class WideLineSeriesRenderCore2D : TextRenderCore2DBase
    {
        #region Field

        private WideLineSeries model;

        /// <summary>
        /// Red brush for the hovered bar, created on first use with the render context's device
        /// context and then kept.
        /// </summary>
        private DXDirect.Brush mouseBrush;

        #endregion

        #region Ctor

        public WideLineSeriesRenderCore2D(WideLineSeries m)
        {
            model = m;
        }

        #endregion

        protected override void OnRender(RenderContext2D context)
        {
            if (model.Data != null && model.XAxis != null && model.YAxis != null && model.CheckPropertyInfo())
            {
                // LockData is paired with ReleaseData in the finally block, so the data is
                // released even when a conversion or draw throws.
                model.LockData();
                try
                {
                // Running start of the next bar in data units: with XOffset 0 and lengths 3 and 2,
                // the bars start at 0 and at 3.
                float basex = -(float)model.XOffset;
                // Counts the items so the current bar can be matched against the hovered index.
                int i = 0;

                //开始渲染-------
                foreach (var p in model.Data)
                {

                    #region 变量

                    // Each item's length sets both the bar's pixel width, through GetLenScaled,
                    // and the amount the next bar's start moves.
                    double len = model.getValue(p, model.LengthProp);

                    double yvalue = model.getValue(p, model._yMemberProperty);
                    // The converter's result is cast to double, so it must return a boxed double.
                    if (model.YMemberConverter != null) yvalue = (double)model.YMemberConverter.Convert(yvalue, typeof(double), null, null);
                    float x = (float)model.XAxis.GetLenScaled(len);
                    float wide = (float)model.YAxis.GetLenScaled(model.BarWidth);
                    // Without min and max, the bar is BarWidth thick in data units and its edge is
                    // the scaled value of yvalue + BarWidth / 2, so the bar is centered on yvalue.
                    float y = (float)model.YAxis.GetScaled(yvalue + model.BarWidth / 2);
                    float op_x = (float)model.XAxis.GetScaled(basex);
                    // When both range properties are set they replace the centered bar: the
                    // thickness becomes max - min and the edge is the scaled max.
                    if (model.minProp != null && model.maxProp != null)
                    {
                        var min = model.getValue(p, model.minProp);
                        var max = model.getValue(p, model.maxProp);
                        wide = (float)model.YAxis.GetLenScaled(max - min);
                        y = (float)model.YAxis.GetScaled(max);
                    }

                    #endregion

                    // The hover fill takes the place of the normal fill, and the outline below is
                    // still drawn on top of either one.
                    if (model.EditMode && model._mouseOverIndex == i)
                    {
                        if (mouseBrush == null)
                        {
                            mouseBrush = this.Collect(new DXDirect.SolidColorBrush(context.DeviceContext, Media3DExtension.ToColor4(System.Windows.Media.Colors.Red)));
                        }
                        context.DeviceContext.FillRectangle(new DXMath.RawRectangleF(
                           (float)op_x,
                           (float)y,
                           (float)op_x + (float)x,
                           (float)y + wide
                         ), mouseBrush);
                    }
                    else
                    {
                        if (FillBrush != null)
                        {
                            context.DeviceContext.FillRectangle(new DXMath.RawRectangleF(
                                      (float)op_x,
                                      (float)y,
                                      (float)op_x + (float)x,
                                      (float)y + wide
                                    ), FillBrush);
                        }
                    }

                    // The outline is drawn only when StrokeWidth is positive and a stroke brush
                    // exists.
                    if (StrokeWidth > 0 && StrokeBrush != null)
                    {
                        context.DeviceContext.DrawRectangle(new DXMath.RawRectangleF(
                                      (float)op_x,
                                      (float)y,
                                      (float)op_x + (float)x,
                                      (float)y + wide), StrokeBrush, StrokeWidth);
                    }
                    // The start moves by the raw data length, not by the scaled width, so the next
                    // bar begins where this one ends on the axis.
                    basex += (float)(len);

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
