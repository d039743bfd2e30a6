/*
 * Exposes a strip series whose drawing is done by a StripSceneNode2D. Five dependency properties
 * (MinSize, Orientation, StartPosition, EndPosition and Caption) each forward a new value to that
 * scene node from their change callback when the node exists. When the node does not exist yet,
 * the value stays in the property, and AssignDefaultValuesToSceneNode copies all five once
 * OnCreateSceneNode has built the node. The mouse and keyboard handlers and Remove are overridden
 * with empty bodies, so the series itself does nothing on those events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PELLERIX.Chart.DX.Extensions;
using PELLERIX.Chart.DX.Model.Scene2D;
using PELLERIX.Chart.DX.Model.Scene2D.Chart;
using Orientation = System.Windows.Controls.Orientation;

namespace PELLERIX.Chart.DX
{
    public class Strip : Series
    {
        /// <summary>
        /// Null when no scene node has been created yet or when the node is of another type; every
        /// change callback below checks for this.
        /// </summary>
        public StripSceneNode2D StripScene => SceneNode as StripSceneNode2D;

        // Using a DependencyProperty as the backing store for MinSize.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MinSizeProperty =
            DependencyProperty.Register("MinSize", typeof(float), typeof(Strip),
                new PropertyMetadata(0f, (o, e) =>
                {
                    // The property is registered on Strip, so o is a Strip here. A null scene
                    // means the value is picked up later by AssignDefaultValuesToSceneNode
                    // instead.
                    var scene = (o as Strip).StripScene;
                    if (scene != null) scene.MinSize = (float)e.NewValue;
                }));

        public float MinSize
        {
            get { return (float)GetValue(MinSizeProperty); }
            set { SetValue(MinSizeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Orientation.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(System.Windows.Controls.Orientation), typeof(Strip),
                new PropertyMetadata(System.Windows.Controls.Orientation.Horizontal, (o, e) =>
                {
                    var scene = (o as Strip).StripScene;
                    // The ToD2DOrientation extension translates the WPF orientation into the scene
                    // node's own orientation value before assigning it.
                    if (scene != null) scene.Orientation = ((Orientation)e.NewValue).ToD2DOrientation();
                }));

        public System.Windows.Controls.Orientation Orientation
        {
            get { return (System.Windows.Controls.Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        // Using a DependencyProperty as the backing store for StartPosition.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StartPositionProperty =
            DependencyProperty.Register("StartPosition", typeof(double), typeof(Strip),
                new PropertyMetadata(0.0, (o, e) =>
                {
                    var scene = (o as Strip).StripScene;
                    if (scene != null) scene.StartPosition = (double)e.NewValue;
                }));

        public double StartPosition
        {
            get { return (double)GetValue(StartPositionProperty); }
            set { SetValue(StartPositionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for EndPosition.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EndPositionProperty =
            DependencyProperty.Register("EndPosition", typeof(double), typeof(Strip),
                new PropertyMetadata(0.0, (o, e) =>
                {
                    var scene = (o as Strip).StripScene;
                    if (scene != null) scene.EndPosition = (double)e.NewValue;
                }));

        public double EndPosition
        {
            get { return (double)GetValue(EndPositionProperty); }
            set { SetValue(EndPositionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Caption.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(Strip),
                new PropertyMetadata("", (o, e) =>
                {
                    var scene = (o as Strip).StripScene;
                    if (scene != null) scene.Caption = (string)e.NewValue;
                }));

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// Empty override: mouse movement over the chart canvas has no effect on this series. The
        /// other input overrides below follow the same pattern.
        /// </summary>
        protected override void chartCanvas_MouseMove(object sender, MouseEventArgs e)
        {

        }

        protected override void chartCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        protected override void chartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        protected override void chartCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {

        }

        protected override void chartCanvas_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        protected override void chartCanvas_KeyUp(object sender, KeyEventArgs e)
        {

        }

        protected override void chartCanvas_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Empty override, so removing a strip does no extra work here.
        /// </summary>
        public override void Remove()
        {

        }

        /// <summary>
        /// Factory the base class uses to build the node. Its type is what StripScene and
        /// AssignDefaultValuesToSceneNode cast to.
        /// </summary>
        protected override Model.Scene2D.SceneNode2D OnCreateSceneNode()
        {
            return new StripSceneNode2D(this);
        }

        protected override void AssignDefaultValuesToSceneNode(Model.Scene2D.SceneNode2D node)
        {
            // Base defaults are applied first, then the five current property values, so a node
            // built after the properties were set still receives them. The casts rely on node
            // having come from OnCreateSceneNode.
            base.AssignDefaultValuesToSceneNode(node);
            (node as StripSceneNode2D).MinSize = MinSize;
            (node as StripSceneNode2D).Orientation = Orientation.ToD2DOrientation();
            (node as StripSceneNode2D).StartPosition = StartPosition;
            (node as StripSceneNode2D).EndPosition = EndPosition;
            (node as StripSceneNode2D).Caption = Caption;
        }
    }
}
