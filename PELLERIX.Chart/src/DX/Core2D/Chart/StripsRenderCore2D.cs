/*
 * Draws a collection of colored blocks in a single pass, one for each visible item in the model's
 * item list. Each item uses its own position, orientation, MinSize, brushes and cached caption
 * layout, while all items share the model's axes and this renderer's text format. A vertical item
 * spans the full width between its Y-scaled positions, and a horizontal item spans the full height
 * between its X-scaled positions. Both kinds use the same sizing and caption placement as a single
 * strip. After the loop, the model's DataChanged flag is cleared.
 */
using System;
using DXDiagnostics = System.Diagnostics;
using DxTextBlock = SharpDX.DirectWrite.TextLayout;
using DxFormat = SharpDX.DirectWrite.TextFormat;
using DxTextAlignment = SharpDX.DirectWrite.TextAlignment;
using DXMath = SharpDX.Mathematics.Interop;
using DXDirect = SharpDX.Direct2D1;
using DXMedia = System.Windows.Media;
using PELLERIX.Chart.DX.Model.Scene2D;

namespace PELLERIX.Chart.DX.Core2D.Chart
{
    public class StripsRenderCore2D : TextRenderCore2DBase
    {
        #region Field

        /// <summary>
        /// Supplies the item list and the shared X and Y axes.
        /// </summary>
        private Strips model;

        #endregion

        #region Ctor

        public StripsRenderCore2D(Strips m)
        {
            model = m;
        }

        #endregion

        protected override void OnRender(RenderContext2D context)
        {
            foreach (StripItem item in model.Items)
            {
                // 如果FillBrush为空 则跳过 防止出错！
                if (item.Visibility != System.Windows.Visibility.Visible || item._FillBrush == null) continue;
                // Items that are hidden or have no fill brush are skipped entirely, caption
                // included.
                double start = item.StartPosition;
                double end = item.EndPosition;

                // A zero-length range is widened by one data unit so the item still gets a block.
                if (start == end)
                {
                    end++;
                }

                // Orientation here is the WPF controls enumeration taken from the item, not a
                // property of this renderer.
                if (item.Orientation == System.Windows.Controls.Orientation.Vertical)
                {
                    if (model.YAxis != null)
                    {
                        float y1 = (float)model.YAxis.GetScaled(start);
                        float y2 = (float)model.YAxis.GetScaled(end);

                        // The scaled values are swapped so that y1 is the top edge; the height is
                        // then floored at the item's MinSize.
                        if (y1 > y2)
                        {
                            float t = y2;
                            y2 = y1;
                            y1 = t;
                        }

                        float minHeight = (float)Math.Abs(y2 - y1);
                        if (minHeight < item.MinSize)
                        {
                            minHeight = item.MinSize;
                        }

                        context.DeviceContext.FillRectangle(new DXMath.RawRectangleF(
                          (float)0,
                          (float)y1,
                          (float)LayoutBound.Width,
                          (float)y1 + minHeight),
                          item._FillBrush);

                        // Render Text
                        if (!string.IsNullOrEmpty(item.Caption) && item._TextBrush != null)
                        {
                            // The cache lives on each item, so the layouts are rebuilt one item at
                            // a time, but all of them use the shared text format refreshed by
                            // UpdateFontFormat.
                            if (textFormat == null || item.textLayout == null || item._captionChanged)
                            {
                                UpdateFontFormat();
                                this.RemoveAndDispose(ref item.textLayout);
                                item.textLayout = this.Collect(new DxTextBlock(this.textFactory, item.Caption, textFormat, (float)LayoutBound.Width, (float)LayoutBound.Height));
                                item.textLayout.TextAlignment = DxTextAlignment.Leading;
                                item._captionChanged = false;
                            }
                            // The caption is drawn only if the item has a text brush; it starts 15
                            // units from the left and is centered vertically in the block.
                            context.DeviceContext.DrawTextLayout(new DXMath.RawVector2(15, y1 + (minHeight - item.textLayout.Metrics.Height) / 2), item.textLayout, item._TextBrush);
                            
                        }
                    }
                }
                else if (model.XAxis != null)
                {
                    float x1 = (float)model.XAxis.GetScaled(start);

                    // The width is the absolute scaled distance between start and end, at least
                    // MinSize, and the block is drawn rightward from x1.
                    float minWidth = (float)Math.Abs((float)model.XAxis.GetScaled(end) - x1);
                    if (minWidth < item.MinSize)
                    {
                        minWidth = item.MinSize;
                    }

                    // Render block
                    context.DeviceContext.FillRectangle(new DXMath.RawRectangleF(
                      (float)x1,
                      (float)0,
                      (float)x1 + minWidth,
                      (float)LayoutBound.Height
                      ),
                      item._FillBrush);

                    // Render Text
                    if (!string.IsNullOrEmpty(item.Caption) && item._TextBrush != null)
                    {
                        if (textFormat == null || item.textLayout == null || item._captionChanged )
                        {
                            UpdateFontFormat();
                            this.RemoveAndDispose(ref item.textLayout);
                            item.textLayout = this.Collect(new DxTextBlock(this.textFactory, item.Caption, textFormat, (float)LayoutBound.Width, (float)LayoutBound.Height));
                            item.textLayout.TextAlignment = DxTextAlignment.Leading;
                            item._captionChanged = false;
                        }
                        // The caption sits 5 units right of the block's left edge and 10 units
                        // from the top.
                        context.DeviceContext.DrawTextLayout(new DXMath.RawVector2(x1 + 5, 10), item.textLayout, item._TextBrush);
                    }


                }

            }
            // The flag is reset once, after every item has been drawn or skipped.
            model.DataChanged = false;

        }

    }
}
