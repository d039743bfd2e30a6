/*
 * Defines a 2D line shape whose two endpoint dependency properties are pushed into the
 * LineSceneNode2D that this model creates as its scene node.
 */
namespace PELLERIX.Chart.Helix
{
    using HelixToolkit.Wpf.SharpDX.Elements2D;
    using System.Windows;
    using PELLERIX.Chart.Helix.SceneNode;
    using HelixToolkit.Wpf.SharpDX.Model.Scene2D;

    public class Line2D : ShapeModel2D
    {
        protected override SceneNode2D OnCreateSceneNode()
        {
            return new LineSceneNode2D();
        }

        /// <summary>
        /// The callback casts SceneNode with as and writes to the result, so it depends on
        /// OnCreateSceneNode having produced a LineSceneNode2D; Point2 works the same way.
        /// </summary>
        public static readonly DependencyProperty Point1Property =
            DependencyProperty.Register("Point1", typeof(Point), typeof(Line2D), new PropertyMetadata(default(Point), (o, e) => (((((Line2D)o).SceneNode) as LineSceneNode2D)).Point1 = (System.Windows.Point)e.NewValue));

        public Point Point1
        {
            get { return (Point)GetValue(Point1Property); }
            set { SetValue(Point1Property, value); }
        }

        public static readonly DependencyProperty Point2Property =
            DependencyProperty.Register("Point2", typeof(Point), typeof(Line2D), new PropertyMetadata(default(Point), (o, e) => (((((Line2D)o).SceneNode) as LineSceneNode2D)).Point2 = (System.Windows.Point)e.NewValue));

        public Point Point2
        {
            get { return (Point)GetValue(Point2Property); }
            set { SetValue(Point2Property, value); }
        }
    }
}
