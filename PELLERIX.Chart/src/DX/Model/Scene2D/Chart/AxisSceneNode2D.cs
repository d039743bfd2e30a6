/*
 * Scene node for one chart axis. The Axis model passed to the constructor goes to the
 * AxisRenderCore2D that this node creates, and most properties read and write that core directly.
 * MeasureAxis works out how much room the axis needs beside the plot. For a vertical axis it uses
 * the widest visible tick label, and for a horizontal axis it uses a text line height. In both
 * cases it adds room for a caption and for the parent graph's base line.
 */
using System;
using Size2F = SharpDX.Size2F;
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Core2D.Chart;

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart;

public class AxisSceneNode2D : TextSceneNode2DBase
{
    /// <summary>
    /// The axis model. It is passed to the render core and used by MeasureAxis for value-to-pixel
    /// scaling, label text and the parent graph's BaseLines flag.
    /// </summary>
    private Axis model;

    public AxisSceneNode2D(Axis p)
    {
        model = p;
    }

    /// <summary>
    /// 坐标轴标题
    /// </summary>
    public string Caption
    {
        get { return AxisRenderCore.Caption;}
        // The setter invalidates measure because MeasureAxis adds room for a non-empty caption, so
        // the axis needs more space once a caption is set.
        set { AxisRenderCore.Caption = value; InvalidateMeasure(); }
    }

    /// <summary>
    /// 是否显示次网格；
    /// </summary>
    public bool ShowMinorLines
    {
        get { return AxisRenderCore.ShowMinorLines; }
        set { AxisRenderCore.ShowMinorLines = value; }
    }
    /// <summary>
    /// 次网格线 数量；
    /// </summary>
    public int MinorLineCount
    {
        get { return AxisRenderCore.MinorLineCount; }
        set { AxisRenderCore.MinorLineCount = value; }
    }

    /// <summary>
    /// 坐标轴排列方向；
    /// </summary>
    public AxisOrientation Orientation
    {
        get { return AxisRenderCore.Orientation; }
        set { AxisRenderCore.Orientation = value; }
    }

    /// <summary>
    /// 坐标轴值域
    /// </summary>
    public double Minimum
    {
        get { return AxisRenderCore.Minimum; }
        set { AxisRenderCore.Minimum = value; }
    }
    /// <summary>
    /// 坐标轴值域
    /// </summary>
    public double Maximum
    {
        get { return AxisRenderCore.Maximum; }
        set { AxisRenderCore.Maximum = value; }
    }
    /// <summary>
    /// 主网格数值间隔
    /// </summary>
    public double Interval
    {
        get { return AxisRenderCore.Interval; }
        set { AxisRenderCore.Interval = value; }
    }

    /// <summary>
    /// 主网格 颜色
    /// </summary>
    public SharpDX.Direct2D1.Brush MainStrokeBrush
    {
        get { return AxisRenderCore.MainStrokesBrush; }
        set { AxisRenderCore.MainStrokesBrush = value; }
    }
    /// <summary>
    /// 次网格 颜色
    /// </summary>
    public SharpDX.Direct2D1.Brush MinorStrokeBrush
    {
        get { return AxisRenderCore.MinorStrokesBrush; }
        set { AxisRenderCore.MinorStrokesBrush = value; }
    }

    /// <summary>
    /// 值格式
    /// </summary>
    public string ValueStringFormat
    {
        get { return AxisRenderCore.ValueStringFormat; }
        set { AxisRenderCore.ValueStringFormat = value; }
    }
    /// <summary>
    /// 网格线粗细；
    /// </summary>
    public double GridThickness
    {
        get { return AxisRenderCore.GridThickness; }
        set { AxisRenderCore.GridThickness = value; }
    }

    /// <summary>
    /// Every property here goes through this cast. If the core is not an AxisRenderCore2D, the cast
    /// gives null.
    /// </summary>
    private AxisRenderCore2D AxisRenderCore { get { return RenderCore as AxisRenderCore2D; } }

    protected override ShapeRenderCore2DBase CreateShapeRenderCore()
    {
        return new AxisRenderCore2D(model);
    }
    /// <summary>
    /// Axis nodes never report a hit, so mouse input falls through to whatever lies below them.
    /// </summary>
    protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
    {
        hitResult = null;
        return false;
    }

    /// <summary>
    /// Returns the available size with one dimension replaced. Vertical axes get a new width and
    /// horizontal axes get a new height. Any other orientation value returns the available size
    /// unchanged.
    /// </summary>
    public Size2F MeasureAxis(Size2F availableSize)
    {
        var desiredSize = availableSize;
        switch (Orientation)
        {
            case AxisOrientation.Left:
            case AxisOrientation.Right:
                {

                    double maxWidth = 0;
                    // Tick values are walked from one interval below leftValue up to about one
                    // interval past Maximum. Example: Minimum 0, Maximum 10, Interval 2.5 gives
                    // count 6 and leftValue 0, so the values -2.5, 0, 2.5 … 12.5 are tried.
                    int count = (int)((Maximum - Minimum) / Interval) + 2;
                    // leftValue is Minimum rounded to the nearest multiple of Interval, so the
                    // ticks line up with the grid. Example: Minimum 3 and Interval 2 give
                    // Math.Round(1.5) = 2, so leftValue is 4.
                    double leftValue = Math.Round(Minimum / Interval, 0) * Interval;

                    for (int i = -1; i < count; i++)
                    {
                        var v = leftValue + Interval * i;
                        var axPos = model.GetScaled(v);
                        // Only labels whose scaled position falls within 0 to the available height
                        // are measured. Ticks outside the drawn range do not widen the axis.
                        if (!(axPos >= 0 && axPos <= availableSize.Height))
                            continue;

                        var measure = AxisRenderCore.TextSize(model.ValueToString(v), desiredSize);
                        if (measure.Width > maxWidth)
                        {
                            maxWidth = measure.Width;
                        }
                    }
                    if (!string.IsNullOrEmpty(Caption))
                    {
                        var captionMeasure = AxisRenderCore.TextSize(Caption, desiredSize);
                        // Caption room is the caption's text height plus a 5 pixel gap, which
                        // suggests the caption runs along the vertical axis.
                        maxWidth += captionMeasure.Height + 5;
                    }

                    // The final width is the widest label plus caption room plus a fixed 7 pixels,
                    // plus 1 more when the parent graph draws base lines. Example: a 30 pixel
                    // label, no caption and base lines on give 38.
                    desiredSize = new Size2F((float)maxWidth + 7 + (model.ParentGraph.BaseLines ? 1 : 0), availableSize.Height);
                }
                break;

            case AxisOrientation.Bottom:
            case AxisOrientation.Top:
                {
                    // Any sample text serves here, because only its line height is used. The label
                    // widths of a horizontal axis do not change its height.
                    var measure = AxisRenderCore.TextSize("TEXT", desiredSize);
                    // The height is one line for labels, plus one more line when a caption is set,
                    // plus 7, plus 1 for base lines. Example: a 14 pixel line with a caption and
                    // base lines gives 14 + 14 + 7 + 1 = 36.
                    desiredSize.Height = (!string.IsNullOrEmpty(Caption) ? measure.Height : 0) + measure.Height + 7 + (model.ParentGraph.BaseLines ? 1 : 0);
                }
                break;
        }
        return desiredSize;
    }
}
