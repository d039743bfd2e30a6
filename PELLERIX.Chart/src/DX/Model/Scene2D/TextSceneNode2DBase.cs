/*
 * Base for chart scene nodes that draw text. It exposes font size, weight, style, family,
 * alignment, flow direction and foreground brush. Each property reads and writes the render core
 * that the subclass creates, so changes take effect in that core rather than in fields on the
 * node. All chart nodes derived from it use these settings for labels and captions.
 */
using SharpDX.DirectWrite;
using Brush = SharpDX.Direct2D1.Brush;
using PELLERIX.Chart.DX.Core2D;

namespace PELLERIX.Chart.DX.Model.Scene2D;

public abstract class TextSceneNode2DBase : ShapeNode2D
{
    /// <summary>
    /// Every property here goes through this cast. A subclass whose CreateShapeRenderCore returns a
    /// core not derived from TextRenderCore2DBase gets null here, and reading or setting any text
    /// property then fails.
    /// </summary>
    private TextRenderCore2DBase TextRenderCore { get { return RenderCore as TextRenderCore2DBase; } }

    /// <summary>
    /// 文本尺寸
    /// </summary>
    public int FontSize
    {
        get { return TextRenderCore.FontSize; }
        set { TextRenderCore.FontSize = value; }
    }

    /// <summary>
    /// 文本字体粗细
    /// </summary>
    public FontWeight FontWeight
    {
        get { return TextRenderCore.FontWeight; }
        set { TextRenderCore.FontWeight = value; }
    }
    /// <summary>
    /// 文本字体样式
    /// </summary>
    public FontStyle FontStyle
    {
        get { return TextRenderCore.FontStyle; }
        set { TextRenderCore.FontStyle = value; }
    }
    /// <summary>
    /// 文本对齐方式
    /// </summary>
    public TextAlignment TextAlignment
    {
        get { return TextRenderCore.TextAlignment; }
        set { TextRenderCore.TextAlignment = value; }
    }
    /// <summary>
    /// 文本流向（从左到右还是从右到左）
    /// </summary>
    public FlowDirection FlowDirection
    {
        get { return TextRenderCore.FlowDirection; }
        set { TextRenderCore.FlowDirection = value; }
    }

    /// <summary>
    /// 文本字体
    /// </summary>
    public string FontFamily
    {
        get { return TextRenderCore.FontFamily; }
        set { TextRenderCore.FontFamily = value; }
    }
    /// <summary>
    /// 文本前景色画刷
    /// </summary>
    public Brush ForegroundBrush
    {
        get { return TextRenderCore.ForegroundBrush; }
        set { TextRenderCore.ForegroundBrush = value; }
    }
}
