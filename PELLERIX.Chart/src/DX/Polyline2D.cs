/*
 * Wraps a PolylineSceneNode2D as a 2D shape model: Points exposes the node's own point collection,
 * and IsClosed and IsFilled forward each change to the node.
 */
using System.Collections.ObjectModel;
using System.Windows;
using PELLERIX.Chart.DX.Elements2D;
using PELLERIX.Chart.DX.Model.Scene2D;
using PELLERIX.Chart.DX.Model.Scene2D.Chart;

namespace PELLERIX.Chart.DX
{
    public class Polyline2D : ShapeModel2D
    {
        protected override PELLERIX.Chart.DX.Model.Scene2D.SceneNode2D OnCreateSceneNode()
        {
            return new Model.Scene2D.PolylineSceneNode2D();
        }

        /// <summary>
        /// Reads SceneNode on every call, and the returned collection belongs to the node, so
        /// editing it edits the drawn points directly.
        /// </summary>
        public ObservableCollection<Point> Points { get { return (SceneNode as PELLERIX.Chart.DX.Model.Scene2D.PolylineSceneNode2D).Points; } }

        public bool IsClosed
        {
            get { return (bool)GetValue(IsClosedProperty); }
            set { SetValue(IsClosedProperty, value); }
        }

        /// <summary>
        /// Only the change callback pushes the value to the node, so the default false is never
        /// written explicitly.
        /// </summary>
        public static readonly DependencyProperty IsClosedProperty =
            DependencyProperty.Register("IsClosed", typeof(bool), typeof(Polyline2D),
            new PropertyMetadata((bool)false, (o, e) =>
            {
                ((o as Polyline2D).SceneNode as PELLERIX.Chart.DX.Model.Scene2D.PolylineSceneNode2D).IsClosed = (bool)e.NewValue;
            }));

        public bool IsFilled
        {
            get { return (bool)GetValue(IsFilledProperty); }
            set { SetValue(IsFilledProperty, value); }
        }

        public static readonly DependencyProperty IsFilledProperty =
            DependencyProperty.Register("IsFilled", typeof(bool), typeof(Polyline2D),
            new PropertyMetadata((bool)false, (o, e) =>
            {
                ((o as Polyline2D).SceneNode as PELLERIX.Chart.DX.Model.Scene2D.PolylineSceneNode2D).IsFilled = (bool)e.NewValue;
            }));
    }
}
