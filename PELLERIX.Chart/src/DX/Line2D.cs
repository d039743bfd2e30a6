/*
 * Exposes a two-point line as a bindable WPF 2D model. OnCreateSceneNode supplies a
 * LineSceneNode2D, and the Point1 and Point2 dependency properties push each new value straight
 * into that node.
 */
using System.Windows;
using PELLERIX.Chart.DX.Elements2D;
using PELLERIX.Chart.DX.Model.Scene2D;

namespace PELLERIX.Chart.DX
{
    public class Line2D : ShapeModel2D
    {
        protected override SceneNode2D OnCreateSceneNode()
        {
            return new LineSceneNode2D();
        }

        /// <summary>
        /// Both points default to (0, 0). The callback casts SceneNode to LineSceneNode2D, which
        /// holds because OnCreateSceneNode is what creates that node.
        /// </summary>
        public static readonly DependencyProperty Point1Property = DependencyProperty.Register("Point1", typeof(Point), typeof(Line2D), new PropertyMetadata(new Point(0, 0), (o, e) =>
        {
            ((o as Line2D).SceneNode as LineSceneNode2D).Point1 = (Point)e.NewValue;
        }));
        /// <summary>
        /// Ligne Left value.
        /// </summary>
        public Point Point1
        {
            get { return ((Point)GetValue(Line2D.Point1Property)); }
            set { SetValue(Line2D.Point1Property, value); }
        }

        /// <summary>
        /// Mirrors Point1: a change is copied into the scene node's Point2 as it happens, with no
        /// extra refresh requested here.
        /// </summary>
        public static readonly DependencyProperty Point2Property = DependencyProperty.Register("Point2", typeof(Point), typeof(Line2D), new PropertyMetadata(new Point(0, 0), (o, e) =>
        {
            ((o as Line2D).SceneNode as LineSceneNode2D).Point2 = (Point)e.NewValue;
        }));
        /// <summary>
        /// Ligne Right value.
        /// </summary>
        public Point Point2
        {
            get { return ((Point)GetValue(Line2D.Point2Property)); }
            set { SetValue(Line2D.Point2Property, value); }
        }
    }
}
