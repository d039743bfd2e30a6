/*
 * Abstract base for 2D scene nodes whose render core draws text. It exposes font size, weight,
 * style, alignment, flow direction, family and foreground brush. Each property reads or writes the
 * matching property on the render core and holds no value itself.
 */
using HelixToolkit.Wpf.SharpDX.Core2D;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using SharpDX;
using PELLERIX.Chart.Helix.RenderCore;
using Brush = SharpDX.Direct2D1.Brush;
using FontStyle = SharpDX.DirectWrite.FontStyle;
using FontWeight = SharpDX.DirectWrite.FontWeight;
using TextAlignment = SharpDX.DirectWrite.TextAlignment;
using FlowDirection = SharpDX.DirectWrite.FlowDirection;
using Orientation = HelixToolkit.Wpf.SharpDX.Model.Scene2D.Orientation;

namespace PELLERIX.Chart.Helix.SceneNode
{
    public abstract class TextSceneNode2DBase : ShapeNode2D
    {
        /// <summary>
        /// The cast yields null when a subclass's CreateShapeRenderCore returns a core that is not
        /// a TextRenderCore2DBase, and every property below would then throw.
        /// </summary>
        private TextRenderCore2DBase TextRenderCore
        {
            get
            {
                return RenderCore as TextRenderCore2DBase;
            }
        }

        /// <summary>
        /// Values set before the render core exists cannot be stored, since nothing is kept on the
        /// node.
        /// </summary>
        public int FontSize
        {
            get
            {
                return TextRenderCore.FontSize;
            }
            set
            {
                TextRenderCore.FontSize = value;
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                return TextRenderCore.FontWeight;
            }
            set
            {
                TextRenderCore.FontWeight = value;
            }
        }

        public FontStyle FontStyle
        {
            get
            {
                return TextRenderCore.FontStyle;
            }
            set
            {
                TextRenderCore.FontStyle = value;
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return TextRenderCore.TextAlignment;
            }
            set
            {
                TextRenderCore.TextAlignment = value;
            }
        }

        public FlowDirection FlowDirection
        {
            get
            {
                return TextRenderCore.FlowDirection;
            }
            set
            {
                TextRenderCore.FlowDirection = value;
            }
        }

        public string FontFamily
        {
            get
            {
                return TextRenderCore.FontFamily;
            }
            set
            {
                TextRenderCore.FontFamily = value;
            }
        }

        /// <summary>
        /// The brush is handed to the core as is; any ownership or disposal is left to the core.
        /// </summary>
        public Brush ForegroundBrush
        {
            get
            {
                return TextRenderCore.ForegroundBrush;
            }
            set
            {
                TextRenderCore.ForegroundBrush = value;
            }
        }
    }
}
