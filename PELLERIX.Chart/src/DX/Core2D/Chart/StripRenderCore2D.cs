/*
 * Draws one colored block across the plot area between two data positions, together with an
 * optional caption. A vertical strip maps its positions through the model's Y axis and spans the
 * full layout width, while a horizontal strip maps them through the X axis and spans the full
 * height. Either way the block is at least MinSize thick. The caption's text layout is cached and
 * rebuilt only when the caption, the layout or the text format is missing or has changed. The
 * model's DataChanged flag is cleared after a render that gets past the brush check.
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
    /// <summary>
    /// 图区中的一个色块
    /// </summary>
    public class StripRenderCore2D : TextRenderCore2DBase
    {
        #region Field
        /// <summary>
        /// Supplies the X and Y axes used to turn StartPosition and EndPosition into pixels.
        /// </summary>
        private Strip model;
        #endregion

        #region Properties
        private float minSize;
        /// <summary>
        /// 色块的最低宽度
        /// </summary>
        public float MinSize
        {
            get { return minSize; }
            set { SetAffectsRender(ref minSize, value); }
        }

        private PELLERIX.Chart.DX.Model.Scene2D.Orientation orientation;
        /// <summary>
        /// 水平或者垂直色块
        /// </summary>
        public PELLERIX.Chart.DX.Model.Scene2D.Orientation Orientation
        {
            get { return orientation; }
            set { SetAffectsRender(ref orientation, value); }
        }

        private double startPosition;
        /// <summary>
        /// 开始位置
        /// </summary>
        public double StartPosition
        {
            get { return startPosition; }
            set { SetAffectsRender(ref startPosition, value); }
        }

        private double endPosition;

        /// <summary>
        /// 终点位置
        /// </summary>
        public double EndPosition
        {
            get { return endPosition; }
            set { SetAffectsRender(ref endPosition, value); }
        }


        private string caption = "";
        /// <summary>
        /// 标题
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set
            {
                // The flag is set even when the new caption equals the old one, so any assignment
                // forces the next render to rebuild the layout.
                _captionChanged = true;
                SetAffectsRender(ref caption, value);
            }
        }


        #endregion

        #region Ctor

        public StripRenderCore2D(Strip m)
        {
            model = m;
        }

        #endregion

        #region Private Field
        /// <summary>
        /// Cached caption layout; it is replaced through RemoveAndDispose and Collect whenever it
        /// is rebuilt.
        /// </summary>
        private DxTextBlock textLayout = null;
        /// <summary>
        /// Starts true so that the first render with a caption builds the layout.
        /// </summary>
        private bool _captionChanged = true;
        #endregion

        protected override void OnRender(RenderContext2D context)
        {
            // 如果FillBrush为空 则直接 return 防止出错！
            if (FillBrush == null) return;
            // Without a FillBrush the method has already returned, so DataChanged is not cleared
            // on that path.
            double start = this.StartPosition;
            double end = this.EndPosition;

            // An empty range is widened by one data unit so the block still has a size: start =
            // end = 5 gives end = 6.
            if (start == end)
            {
                end++;
            }

            if (this.Orientation == Model.Scene2D.Orientation.Vertical)
            {
                if (this.model.YAxis != null)
                {
                    float y1 = (float)model.YAxis.GetScaled(start);
                    float y2 = (float)model.YAxis.GetScaled(end);

                    // The scaled values are swapped so that y1 is always the smaller coordinate
                    // and the rectangle grows downward from it.
                    if (y1 > y2)
                    {
                        float t = y2;
                        y2 = y1;
                        y1 = t;
                    }

                    // The height is floored at MinSize, so a range that scales to 2 pixels with
                    // MinSize 6 is drawn 6 pixels high, starting at y1.
                    float minHeight = (float)Math.Abs(y2 - y1);
                    if (minHeight < this.MinSize)
                    {
                        minHeight = this.MinSize;
                    }

                    // Render block
                    context.DeviceContext.FillRectangle(new DXMath.RawRectangleF(
                      (float)0,
                      (float)y1,
                      (float)LayoutBound.Width,
                      (float)y1 + minHeight),
                      this.FillBrush);

                    // Render Text
                    if (!string.IsNullOrEmpty(this.Caption))
                    {
                        // The layout is rebuilt only when the text format, the cached layout or
                        // the caption is missing or has changed; otherwise the cached layout is
                        // reused.
                        if (this.textFormat == null || this.textLayout == null || _captionChanged == true)
                        {
                            UpdateFontFormat();
                            this.RemoveAndDispose(ref this.textLayout);
                            this.textLayout = this.Collect(new DxTextBlock(this.textFactory, Caption, this.textFormat, (float)LayoutBound.Width, (float)LayoutBound.Height));
                            this.textLayout.TextAlignment = DxTextAlignment.Leading;
                            _captionChanged = false;
                        }
                        // The caption starts 15 units from the left and is centered vertically in
                        // the block: y1 40, height 30 and text height 14 give y 48.
                        context.DeviceContext.DrawTextLayout(new DXMath.RawVector2(15, y1 + (minHeight - textLayout.Metrics.Height) / 2), textLayout, this.ForegroundBrush);
                    }
                }
            }
            else if (this.model.XAxis != null)
            {
                float x1 = (float)model.XAxis.GetScaled(start);

                // The width is the absolute pixel distance between the scaled start and end,
                // floored at MinSize, and the block is drawn from x1 to x1 + width.
                float minWidth = (float)Math.Abs((float)model.XAxis.GetScaled(end) - x1);
                if (minWidth < this.MinSize)
                {
                    minWidth = this.MinSize;
                }

                // Render block
                context.DeviceContext.FillRectangle(new DXMath.RawRectangleF(
                  (float)x1,
                  (float)0,
                  (float)x1 + minWidth,
                  (float)LayoutBound.Height
                  ),
                  this.FillBrush);

                // Render Text
                if (!string.IsNullOrEmpty(this.Caption))
                {
                    if (this.textFormat == null || this.textLayout == null || _captionChanged == true)
                    {
                        UpdateFontFormat();
                        this.RemoveAndDispose(ref this.textLayout);
                        this.textLayout = this.Collect(new DxTextBlock(this.textFactory, Caption, this.textFormat, (float)LayoutBound.Width, (float)LayoutBound.Height));
                        this.textLayout.TextAlignment = DxTextAlignment.Leading;
                        _captionChanged = false;
                    }
                    // In the horizontal case the caption is placed 5 units right of the block's
                    // left edge and 10 units from the top.
                    context.DeviceContext.DrawTextLayout(new DXMath.RawVector2(x1 + 5, 10), textLayout, this.ForegroundBrush);
                }
            }


            // Clearing the flag marks the model's current data as drawn.
            model.DataChanged = false;
        }

    }
}
