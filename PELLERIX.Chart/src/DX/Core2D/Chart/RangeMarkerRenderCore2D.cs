/*
 * Draws a range marker along the bottom edge of its layout bounds for a horizontal range. The
 * start and end data values are scaled through the model's X axis. A 20-unit tick is drawn at each
 * end, a 10-unit filled bar joins the ticks at the bottom, and the caption, if there is one, sits
 * just above the bar. Nothing is drawn for vertical orientation or when the model has no X axis.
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
    public class RangeMarkerRenderCore2D : TextRenderCore2DBase
    {
        #region Field

        /// <summary>
        /// Supplies the X axis that maps StartPosition and EndPosition to horizontal pixel
        /// positions.
        /// </summary>
        private RangeMarker model;

        #endregion

        #region Properties

        private PELLERIX.Chart.DX.Model.Scene2D.Orientation orientation;
        public PELLERIX.Chart.DX.Model.Scene2D.Orientation Orientation
        {
            get { return orientation; }
            set { SetAffectsRender(ref orientation, value); }
        }

        private double startPosition;
        public double StartPosition
        {
            get { return startPosition; }
            set { SetAffectsRender(ref startPosition, value); }
        }

        private double endPosition;
        public double EndPosition
        {
            get { return endPosition; }
            set { SetAffectsRender(ref endPosition, value); }
        }

        private string caption;
        public string Caption
        {
            get { return caption; }
            set { SetAffectsRender(ref caption, value); }
        }

        #endregion

        #region Ctor

        public RangeMarkerRenderCore2D(RangeMarker m)
        {
            model = m;
        }

        #endregion

        protected override void OnRender(RenderContext2D context)
        {
            // Only the horizontal case is handled; any other orientation, or a null X axis, leaves
            // the frame empty.
            if (orientation == PELLERIX.Chart.DX.Model.Scene2D.Orientation.Horizontal && model.XAxis != null)
            {
                // GetScaled turns the data values into x coordinates, so with LayoutBound.Height
                // 100 each tick runs from y 80 to 100 and the bar fills y 90 to 100, all in
                // StrokeBrush.
                float x1 = (float)model.XAxis.GetScaled(this.StartPosition);
                float x2 = (float)model.XAxis.GetScaled(this.EndPosition);

                // 绘制起点和终点的竖线
                context.DeviceContext.DrawLine(new DXMath.RawVector2(x1, LayoutBound.Height-20),
                    new DXMath.RawVector2(x1, LayoutBound.Height), this.StrokeBrush, this.StrokeWidth);
                context.DeviceContext.DrawLine(new DXMath.RawVector2(x2, LayoutBound.Height-20),
                    new DXMath.RawVector2(x2, LayoutBound.Height), this.StrokeBrush, this.StrokeWidth);

                // Render Mark
                context.DeviceContext.FillRectangle(new DXMath.RawRectangleF(x1, LayoutBound.Height - 10,x2,LayoutBound.Height),StrokeBrush);

                // Render Text
                if (!string.IsNullOrEmpty(this.Caption))
                {
                    // A new text layout is built and disposed on every render, sized to the whole
                    // layout bounds.
                    UpdateFontFormat();
                    DxTextBlock dxText = null;
                    // Any exception from building or drawing the caption is caught and dropped, so
                    // the tick marks and bar stay on screen; the finally block still disposes the
                    // layout if it was created.
                    try
                    {
                        // 因为绘制了起点和终点的竖线，所以这里x加了2，为了对齐
                        dxText = new DxTextBlock(this.textFactory, Caption, this.textFormat, (float)LayoutBound.Width, (float)LayoutBound.Height);
                        dxText.TextAlignment = DxTextAlignment.Leading;
                        // The text's left edge is x1 + 2 and its bottom rests on the top of the
                        // bar: with height 100 and a text height of 14 it is drawn at y 76.
                        context.DeviceContext.DrawTextLayout(new DXMath.RawVector2(x1 + 2, LayoutBound.Height - 10 - (float)dxText.Metrics.Height), dxText, this.ForegroundBrush);
                    }

                    catch (Exception)
                    {
                    }
                    finally
                    {
                        if (dxText != null) { dxText.Dispose(); }
                    }
                }
            }
        }
    }
}
