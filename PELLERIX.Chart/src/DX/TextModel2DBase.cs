/*
 * Base for chart shapes that draw text through a TextSceneNode2DBase. Font size, weight, style,
 * alignment, flow direction and family are dependency properties. Their change callbacks convert
 * the WPF value with extension methods and write it straight to the scene node, and
 * AssignDefaultValuesToSceneNode copies the same six values when a node is created. Foreground
 * works differently: a change only sets a flag, and OnUpdate builds the Direct2D brush from the
 * render context's device context. OnAttached sets the flag again so the brush is rebuilt after a
 * reattach.
 */
using System;
using System.Windows;
using System.Windows.Media;
using PELLERIX.Chart.DX.Extensions;
using PELLERIX.Chart.DX.Model.Scene2D;

namespace PELLERIX.Chart.DX
{
    public abstract class TextModel2DBase : Elements2D.ShapeModel2D
    {
        /// <summary>
        /// Font family used when FontFamily is null, both in the change callback and when a new
        /// node is filled in.
        /// </summary>
        public static readonly string DefaultFont = "Arial";

        /// <summary>
        /// Null until a scene node of this type exists. The callbacks below write through it
        /// without a check, so a node must exist when those properties change.
        /// </summary>
        private PELLERIX.Chart.DX.Model.Scene2D.TextSceneNode2DBase TextSceneNode
        {
            get { return (SceneNode as PELLERIX.Chart.DX.Model.Scene2D.TextSceneNode2DBase); }
        }

        #region DependencyProperty

        /// <summary>
        /// The callback clamps the size to at least 1, so a value of 0 or -4 reaches the node as 1.
        /// The default is 13.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(int), typeof(TextModel2DBase), new PropertyMetadata(13,
                (d, e) => (d as TextModel2DBase).TextSceneNode.FontSize = Math.Max(1, (int)e.NewValue)
                ));
        public int FontSize
        {
            get { return (int)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public static readonly DependencyProperty FontWeightProperty =
            DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(TextModel2DBase), new PropertyMetadata(FontWeights.Normal,
                (d, e) => (d as TextModel2DBase).TextSceneNode.FontWeight = ((FontWeight)e.NewValue).ToDXFontWeight()
                ));
        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        public static readonly DependencyProperty FontStyleProperty =
           DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(TextModel2DBase), new PropertyMetadata(FontStyles.Normal,
               (d, e) => (d as TextModel2DBase).TextSceneNode.FontStyle = ((FontStyle)e.NewValue).ToDXFontStyle()
               ));
        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        public static readonly DependencyProperty TextAlignmentProperty =
          DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextModel2DBase), new PropertyMetadata(TextAlignment.Left,
              (d, e) => (d as TextModel2DBase).TextSceneNode.TextAlignment = ((TextAlignment)e.NewValue).ToD2DTextAlignment()
              ));
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public static readonly DependencyProperty FlowDirectionProperty = DependencyProperty.Register("FlowDirection", typeof(FlowDirection), typeof(TextModel2DBase), new PropertyMetadata(FlowDirection.LeftToRight,
              (d, e) => (d as TextModel2DBase).TextSceneNode.FlowDirection = ((FlowDirection)e.NewValue).ToD2DFlowDir()));
        public FlowDirection FlowDirection
        {
            get { return (FlowDirection)GetValue(FlowDirectionProperty); }
            set { SetValue(FlowDirectionProperty, value); }
        }

        /// <summary>
        /// A null family is replaced by DefaultFont before it reaches the node.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty =
              DependencyProperty.Register("FontFamily", typeof(string), typeof(TextModel2DBase), new PropertyMetadata(DefaultFont,
                  (d, e) => (d as TextModel2DBase).TextSceneNode.FontFamily = e.NewValue == null ? DefaultFont : (string)e.NewValue));
        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// Only the flag is set here because building the device brush needs a device context,
        /// which OnUpdate receives.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextModel2DBase), new PropertyMetadata(Brushes.Black, (o, e) =>
            {
                (o as TextModel2DBase).foregroundBrushChanged = true;
            }));
        public System.Windows.Media.Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Starts true so the first update creates the brush.
        /// </summary>
        bool foregroundBrushChanged = true;
        #endregion

        protected TextModel2DBase()
            : base()
        {
        }

        #region override
        protected override void OnAttached()
        {
            base.OnAttached();

            //since all SharpDX resource are disposed on device detach, need to reload resources here
            foregroundBrushChanged = true;
        }

        protected override void OnUpdate(RenderContext2D context)
        {
            base.OnUpdate(context);

            if (foregroundBrushChanged)
            {
                // A null Foreground leaves the node with a null brush. The flag is cleared either
                // way, so the brush is built once per change.
                TextSceneNode.ForegroundBrush = Foreground == null ? null : Foreground.ToD2DBrush(context.DeviceContext);

                foregroundBrushChanged = false;
            }
        }

        protected override void AssignDefaultValuesToSceneNode(Model.Scene2D.SceneNode2D node)
        {
            base.AssignDefaultValuesToSceneNode(node);

            // Base values go in first, then every text setting is copied, with a null FontFamily
            // replaced by DefaultFont. FontSize is copied as stored; the clamp to 1 is applied
            // only in the change callback.
            PELLERIX.Chart.DX.Model.Scene2D.TextSceneNode2DBase tn = (node as PELLERIX.Chart.DX.Model.Scene2D.TextSceneNode2DBase);
            (node as PELLERIX.Chart.DX.Model.Scene2D.TextSceneNode2DBase).FontFamily = FontFamily == null ? DefaultFont : FontFamily;
            tn.FontWeight = FontWeight.ToDXFontWeight();
            tn.FontStyle = FontStyle.ToDXFontStyle();
            tn.FontSize = FontSize;
            tn.TextAlignment = TextAlignment.ToD2DTextAlignment();
            tn.FlowDirection = FlowDirection.ToD2DFlowDir();
        }

        #endregion
    }
}
