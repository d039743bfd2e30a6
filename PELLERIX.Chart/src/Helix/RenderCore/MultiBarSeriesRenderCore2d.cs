/*
 * Draws a grouped bar chart: for each data item, one rectangle per configured bar is laid side by
 * side along the X axis. An item's start comes from the running sum of earlier items' lengths,
 * read through LengthProp and the X converter. Each bar's height comes from its own property,
 * value converter and Y axis. A bar is coloured as mouse-over in edit mode, as passed once the
 * progress marker reaches the end of its item, or in its normal brushes otherwise. The model's
 * data is locked for the whole pass.
 */
using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Core2D;
using HelixToolkit.Wpf.SharpDX.Model;
using HelixToolkit.Wpf.SharpDX.Shaders;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using System;
using System.Text;
using System.Windows;

namespace PELLERIX.Chart.Helix.RenderCore
{
    public class MultiBarSeriesRenderCore2D : TextRenderCore2DBase
    {
        /// <summary>
        /// The bar series that supplies the data, the bar definitions, the axes and the mouse-over
        /// index; it is set once in the constructor.
        /// </summary>
        MultiBarSeries model;

        double progressPosition = 0;

        /// <summary>
        /// A red solid brush created on first use and handed to Collect, then reused for the
        /// highlighted bar in every later frame.
        /// </summary>
        Brush mouseOverBrush;

        public MultiBarSeriesRenderCore2D(MultiBarSeries m)
        {
            this.model = m;
        }

        public double ProgressPosition { get => progressPosition; set => SetAffectsRender(ref progressPosition, value); }

        protected override void OnRender(RenderContext2D context)
        {
            if (model.Data != null && model.XAxis != null && model.CheckPropertyInfo())
            {
                int barNumber = 0;
                model.LockData();
                double currentX = 0;
                // Items are placed one after another: each starts where the previous item's length
                // ended, so the data's order sets the bars' x positions.
                foreach (var item in model.Data)
                {
                    double length = model.getValue(item, model.LengthProp);
                    if (model.XMemberConverter != null)
                    {
                        length = (double)model.XMemberConverter.Convert(length, typeof(double), null, null);
                    }
                    // Bars inside an item are packed left to right from the item's start. For
                    // example, a length of 10 and two bars with BarWidth 0.4 give spans 0 to 4 and
                    // 4 to 8, and the next item starts at 10.
                    double loopCurrentX = currentX;
                    for (int bar = 0; bar < model.Bars.Count; bar++)
                    {
                        var bv_bar = model.Bars[bar];
                        // A bar without a Y axis is skipped completely: it takes no width and does
                        // not advance barNumber.
                        if (bv_bar.YAxis != null)
                        {
                            double innerBarWidth = length * bv_bar.BarWidth;
                            double value = model.getValue(item, bv_bar.Property);
                            if (bv_bar.ValueMemberConverter != null)
                            {
                                value = (double)bv_bar.ValueMemberConverter.Convert(value, typeof(double), null, null);
                            }
                            float barWidthX = (float)Math.Abs(model.XAxis.GetScaled(loopCurrentX + innerBarWidth) - model.XAxis.GetScaled(loopCurrentX));
                            float barStartX = (float)model.XAxis.GetScaled(loopCurrentX);
                            float barLength = (float)bv_bar.YAxis.GetScaled(value);
                            float barHeight = 0;
                            float barStartY = 0;
                            // Both cases put the rectangle between the scaled zero line and the
                            // scaled value. A negative value starts at the zero line, and a
                            // positive one starts at the value's own pixel y.
                            if (value < 0)
                            {
                                barHeight = (float)Math.Abs(barLength - bv_bar.YAxis.GetScaled(0));
                                barStartY = (float)bv_bar.YAxis.GetScaled(0);
                            }
                            else
                            {
                                barHeight = (float)Math.Abs(bv_bar.YAxis.GetScaled(0) - barLength);
                                barStartY = barLength;
                            }
                            Brush fill = bv_bar._barFillBrush;
                            Brush border = bv_bar._barBorderBrush;
                            // barNumber counts drawn bars across all items, so
                            // internMouseOverBarIndex refers to that running count, not to a
                            // position within one item. Only the fill changes on mouse-over; the
                            // border keeps its normal brush.
                            if (barNumber == model.internMouseOverBarIndex && model.EditMode)
                            {
                                if (mouseOverBrush == null) mouseOverBrush = Collect(new SharpDX.Direct2D1.SolidColorBrush(context.DeviceContext, System.Windows.Media.Colors.Red.ToColor4()));
                                fill = mouseOverBrush;
                            }
                            else
                            {
                                double progPos = ProgressPosition;
                                if (model.XMemberConverter != null)
                                {
                                    progPos = (double)model.XMemberConverter.Convert(progPos, typeof(double), null, null);
                                }
                                // The whole item turns to the passed brushes at once, only when
                                // the converted marker reaches its end (currentX + length). A
                                // passed brush that is null leaves that part of the bar undrawn.
                                if (progPos >= currentX + length)
                                {
                                    fill = bv_bar._barPassedFillBrush;
                                    border = bv_bar._barPassedBorderBrush;
                                }
                            }

                            if (fill != null)
                            {
                                // The gradient runs from the zero line to GradientMin for negative
                                // bars, or to GradientMax for positive ones. The shared brush is
                                // changed in place for each bar before it is used.
                                if (fill is LinearGradientBrush)
                                {
                                    LinearGradientBrush lgb = fill as LinearGradientBrush;
                                    if (value < 0)
                                    {
                                        lgb.StartPoint = new RawVector2(0, (float)bv_bar.YAxis.GetScaled(0));
                                        lgb.EndPoint = new RawVector2(0, (float)bv_bar.YAxis.GetScaled(bv_bar.GradientMin));
                                    }
                                    else
                                    {
                                        lgb.StartPoint = new RawVector2(0, (float)bv_bar.YAxis.GetScaled(0));
                                        lgb.EndPoint = new RawVector2(0, (float)bv_bar.YAxis.GetScaled(bv_bar.GradientMax));
                                    }
                                }
                                context.DeviceContext.FillRectangle(new SharpDX.Mathematics.Interop.RawRectangleF(barStartX, barStartY, barStartX + barWidthX, barStartY + barHeight), fill);
                                
                            }
                            // A border is drawn only for a positive thickness, on the same
                            // rectangle as the fill, so it can be drawn without any fill.
                            if (border != null && bv_bar.BarBorderThickness > 0)
                            {
                                context.DeviceContext.DrawRectangle(new SharpDX.Mathematics.Interop.RawRectangleF(barStartX, barStartY, barStartX + barWidthX, barStartY + barHeight), border, (float)bv_bar.BarBorderThickness);
                            }
                            loopCurrentX += innerBarWidth;
                            barNumber++;
                        }
                    }
                    // The item advances by its full length, whatever its bars' widths add up to,
                    // so BarWidth values that sum to less than 1 leave a gap before the next item.
                    currentX += length;
                }
                model.ReleaseData();
            }
        }
    }
}
