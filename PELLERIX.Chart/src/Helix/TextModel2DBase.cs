/*
 * Base for chart elements that draw text, holding WPF dependency properties for font size, weight,
 * style, alignment, flow direction, family and foreground. Each change is converted to its
 * Direct2D or DirectWrite form and pushed to the element's TextSceneNode2DBase. When a scene node
 * is created, AssignDefaultValuesToSceneNode copies the current font settings across. The
 * foreground works differently: a change only sets a flag, and OnUpdate builds the Direct2D brush
 * on the next update from the render context's device context.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

using SharpDX;
using SharpDX.Direct2D1;

using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using HelixToolkit.Wpf.SharpDX.Core2D;
using HelixToolkit.Wpf.SharpDX.Elements2D;
using PELLERIX.Chart.Helix.SceneNode;
using global::HelixToolkit.Wpf.SharpDX.Extensions;
using SharpDX.Mathematics.Interop;

namespace PELLERIX.Chart.Helix
{
    public abstract class TextModel2DBase : ShapeModel2D
    {
        /// <summary>
        /// Used as the fallback whenever FontFamily is null, both in the change callback and when
        /// defaults are assigned.
        /// </summary>
        public static readonly string DefaultFont = "Arial";
        /// <summary>
        /// Font size dependency property
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(int), typeof(TextModel2DBase),
                new PropertyMetadata(13, (d, e) => (d as TextModel2DBase).TextSceneNode.FontSize = Math.Max(1, (int)e.NewValue)));

        /// <summary>
        /// The callback writes straight into the scene node after converting the WPF weight to its
        /// DirectWrite form; style, alignment and flow direction below follow the same pattern.
        /// </summary>
        public static readonly DependencyProperty FontWeightProperty =
            DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(TextModel2DBase),
                new PropertyMetadata(FontWeights.Normal, (d, e) => (d as TextModel2DBase).TextSceneNode.FontWeight = ((FontWeight)e.NewValue).ToDXFontWeight()));

        public static readonly DependencyProperty FontStyleProperty =
           DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(TextModel2DBase),
               new PropertyMetadata(FontStyles.Normal, (d, e) => (d as TextModel2DBase).TextSceneNode.FontStyle = ((FontStyle)e.NewValue).ToDXFontStyle()));

        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextModel2DBase),
                new PropertyMetadata(TextAlignment.Left, (d, e) => (d as TextModel2DBase).TextSceneNode.TextAlignment = ((TextAlignment)e.NewValue).ToD2DTextAlignment()));

        public static readonly DependencyProperty FlowDirectionProperty =
            DependencyProperty.Register("FlowDirection", typeof(FlowDirection), typeof(TextModel2DBase),
                new PropertyMetadata(FlowDirection.LeftToRight, (d, e) => (d as TextModel2DBase).TextSceneNode.FlowDirection = ((FlowDirection)e.NewValue).ToD2DFlowDir()));

        /// <summary>
        /// A null family is replaced by DefaultFont before it reaches the scene node.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty =
            DependencyProperty.Register("FontFamily", typeof(string), typeof(TextModel2DBase),
                new PropertyMetadata(DefaultFont, (d, e) => (d as TextModel2DBase).TextSceneNode.FontFamily = e.NewValue == null? DefaultFont : (string)e.NewValue));

        /// <summary>
        /// This callback does not touch the scene node; it only marks the brush stale, because
        /// building a Direct2D brush needs the device context that OnUpdate receives.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(System.Windows.Media.Brush), typeof(TextModel2DBase),
                new PropertyMetadata(Brushes.Black, (o, e) => { (o as TextModel2DBase).foregroundBrushChanged = true; }));

        /// <summary>
        /// Starts true so the first update builds a brush, and is reset to false after each
        /// rebuild.
        /// </summary>
        private bool foregroundBrushChanged = true;

        /// <summary>
        /// Null when SceneNode is not a TextSceneNode2DBase.
        /// </summary>
        private TextSceneNode2DBase TextSceneNode
        {
            get
            {
                return SceneNode as TextSceneNode2DBase;
            }
        }
        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        /// <value>The font size.</value>
        public int FontSize
        {
            // Returns the stored value, which may be below 1. Only the value sent to the scene
            // node is clamped to at least 1, so 0 becomes 1 there.
            get { return (int)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the font weight.
        /// </summary>
        /// <value>The font weight.</value>
        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }
        /// <summary>
        /// Gets or sets the font style.
        /// </summary>
        /// <value>The font style.</value>
        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }
        /// <summary>
        /// Gets or sets the text alignment.
        /// </summary>
        /// <value>The text alignment.</value>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }
        /// <summary>
        /// Gets or sets the flow direction.
        /// </summary>
        /// <value>The flow direction.</value>
        public FlowDirection FlowDirection
        {
            get { return (FlowDirection)GetValue(FlowDirectionProperty); }
            set { SetValue(FlowDirectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        /// <value>The font family.</value>
        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }
        /// <summary>
        /// Gets or sets the foreground brush.
        /// </summary>
        /// <value>The foreground.</value>
        public System.Windows.Media.Brush Foreground
        {
            get { return (System.Windows.Media.Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>
        /// Called when [attached].
        /// </summary>
        protected override void OnAttached()
        {
            // Forces OnUpdate to build a fresh Direct2D brush after the element is attached, even
            // if Foreground has not changed.
            foregroundBrushChanged = true;
        }

        /// <summary>
        /// Called when [update].
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void OnUpdate(RenderContext2D context)
        {
            // The base update runs first; the brush is then rebuilt only when flagged, and a null
            // Foreground sets the node's brush to null.
            base.OnUpdate(context);
            if (foregroundBrushChanged)
            {
                TextSceneNode.ForegroundBrush = Foreground == null ? null
                    : Foreground.ToD2DBrush(context.DeviceContext);
                foregroundBrushChanged = false;
            }
        }

        /// <summary>
        /// Copies the current text settings to a new scene node with the same conversions as the
        /// change callbacks. Font size is copied here without the clamp to 1, and the foreground
        /// brush is left to OnUpdate.
        /// </summary>
        protected override void AssignDefaultValuesToSceneNode(SceneNode2D node)
        {
            base.AssignDefaultValuesToSceneNode(node);
            (node as TextSceneNode2DBase).FontFamily = FontFamily == null? DefaultFont : FontFamily;
            (node as TextSceneNode2DBase).FontWeight = this.FontWeight.ToDXFontWeight();
            (node as TextSceneNode2DBase).FontStyle = FontStyle.ToDXFontStyle();
            (node as TextSceneNode2DBase).FontSize = this.FontSize;
            (node as TextSceneNode2DBase).TextAlignment = this.TextAlignment.ToD2DTextAlignment();
            (node as TextSceneNode2DBase).FlowDirection = this.FlowDirection.ToD2DFlowDir();
        }
    }
}
