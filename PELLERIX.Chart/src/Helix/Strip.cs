using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

using PELLERIX.Chart.Helix.SceneNode;

using HelixToolkit.Wpf.SharpDX.Elements2D;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using HelixToolkit.Wpf.SharpDX.Extensions;
using DXDock = HelixToolkit.Wpf.SharpDX;

namespace PELLERIX.Chart.Helix
{
    /// <summary>
    /// Series shown as a shaded strip between two absolute positions along one axis, with an
    /// optional caption. Each dependency property forwards its value straight to the scene node.
    /// </summary>
    public class Strip : Series
    {
        /// <summary>
        /// The <see cref="MinSize" /> property, which defines the minimum size of a <see cref="Strip" />.
        /// </summary>
        public static readonly DependencyProperty MinSizeProperty = DependencyProperty.Register(
                "MinSize", typeof(float), typeof(Strip),
                new PropertyMetadata(0.0f, (o, e)=>{
                    (o as Strip).StripScene.MinSize = (float)e.NewValue;
                }));

        /// <summary>
        /// The <see cref="Orientation" /> property, which defines the orientation of a <see cref="Strip" />.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
                "Orientation", typeof(Orientation), typeof(Strip),
                new PropertyMetadata(Orientation.Horizontal, (o, e) =>
                {
                    (o as Strip).StripScene.Orientation = ((Orientation)e.NewValue).ToD2DOrientation();
                }));

        /// <summary>
        /// The <see cref="StartPosition" /> property, which defines the absolute starting point of a <see cref="Strip" />.
        /// </summary>
        public static readonly DependencyProperty StartPositionProperty = DependencyProperty.Register(
                "StartPosition", typeof(double), typeof(Strip),
                new PropertyMetadata(0.0, (o, e) =>
                {
                    (o as Strip).StripScene.StartPosition = (double)e.NewValue;
                }));

        /// <summary>
        /// The <see cref="EndPosition" /> property, which defines the absolute end point of a <see cref="Strip" />.
        /// </summary>
        public static readonly DependencyProperty EndPositionProperty = DependencyProperty.Register(
                "EndPosition", typeof(double), typeof(Strip),
                new PropertyMetadata(0.0, (o, e) =>
                {
                    (o as Strip).StripScene.EndPosition = (double)e.NewValue;
                }));

        /// <summary>
        /// The <see cref="Caption" /> property, which defines the caption of a <see cref="Strip" />.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
                "Caption", typeof(string), typeof(Strip),
                new PropertyMetadata("", (o, e) =>
                {
                    (o as Strip).StripScene.Caption = (string)e.NewValue;
                }));

        /// <summary>
        /// No setup is needed here. The scene node is created through OnCreateSceneNode and filled
        /// in by AssignDefaultValuesToSceneNode.
        /// </summary>
        public Strip()
        {
        }

        /// <summary>
        /// Gets the scene node.
        /// </summary>
        /// <value>The scene node.</value>
        public StripSceneNode2D StripScene
        {
            get
            {
                // This is null until the base class has created the node, or if the node is of
                // another type. The property-changed callbacks above dereference it without a
                // check.
                return SceneNode as StripSceneNode2D;
            }
        }

        /// <summary>
        /// Gets or sets the minimum size.
        /// </summary>
        /// <value>The minimum size.</value>
        public float MinSize
        {
            // The value change callback also pushes the new size to StripScene.
            get { return (float)GetValue(MinSizeProperty); }
            set { SetValue(MinSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        /// <value>The orientation.</value>
        public Orientation Orientation
        {
            // WPF Orientation is converted to the Direct2D orientation before it reaches the node.
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the start position.
        /// </summary>
        /// <value>The start position.</value>
        public double StartPosition
        {
            // This is an absolute position, in the same units as the axis, not a fraction of the
            // strip.
            get { return (double)GetValue(StartPositionProperty); }
            set { SetValue(StartPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the end position.
        /// </summary>
        /// <value>The end position.</value>
        public double EndPosition
        {
            // Nothing here enforces that EndPosition is at least StartPosition.
            get { return (double)GetValue(EndPositionProperty); }
            set { SetValue(EndPositionProperty, value); }
        }


        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            // The default is the empty string, not null.
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        #region Event Handlers


        /// <summary>
        /// Handles the MouseMove event of the ChartCanvas control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void chartCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Chart Canvas Control mouse button up handle function.
        /// </summary>
        /// <param name="sender">the parent control.</param>
        /// <param name="e">mouse button event arguments.</param>
        protected override void chartCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Chart Canvas Control mouse left button down handler.
        /// </summary>
        /// <param name="sender">chart canvas object.</param>
        /// <param name="e">mouse button arguments.</param>
        protected override void chartCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Handles the PreviewMouseMove event of the chartCanvas control.
        /// </summary>
        /// <param name="sender">the parent control.</param>
        /// <param name="e">mouse button arguments.</param>
        protected override void chartCanvas_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Chart Canvas Control mouse Leave handle function.
        /// </summary>
        /// <param name="sender">event parent control.</param>
        /// <param name="e">mouse event arguments.</param>
        protected override void chartCanvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }


        /// <summary>
        /// Handles the KeyUp event of the chartCanvas control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        protected override void chartCanvas_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Handles the KeyDown event of the chartCanvas control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        protected override void chartCanvas_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// The strip holds nothing of its own to release here.
        /// </summary>
        public override void Remove()
        {
        }

        /// <summary>
        /// The node keeps a reference back to this strip.
        /// </summary>
        protected override SceneNode2D OnCreateSceneNode()
        {
            return new StripSceneNode2D(this);
        }

        /// <summary>
        /// This copies the current property values onto a new node. Changes made before the node
        /// existed never went through the callbacks, so without this copy they would be lost.
        /// </summary>
        protected override void AssignDefaultValuesToSceneNode(SceneNode2D node)
        {
            // The base values are assigned first, so the strip-specific values below are set last
            // and take effect.
            base.AssignDefaultValuesToSceneNode(node);
            (node as StripSceneNode2D).MinSize = MinSize;
            (node as StripSceneNode2D).Orientation = this.Orientation.ToD2DOrientation();
            (node as StripSceneNode2D).StartPosition = this.StartPosition;
            (node as StripSceneNode2D).EndPosition = this.EndPosition;
            (node as StripSceneNode2D).Caption = this.Caption;
        }

    }
}
