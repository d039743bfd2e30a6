/*
 * Puts an AxisGridSceneNode2D in a 2D shape element. ParentGraph is stored on that scene node
 * instead of on this element, so it passes through the as cast, and Refresh invalidates the node
 * so that it redraws.
 */
using PELLERIX.Chart.Helix.SceneNode;
using HelixToolkit.Wpf.SharpDX.Elements2D;
using HelixToolkit.Wpf.SharpDX.Extensions;
using SharpDX.Direct2D1;
using System.Windows;
using DW = System.Windows.Media;

namespace PELLERIX.Chart.Helix
{
    public class AxisGrid : ShapeModel2D
    {
        protected override HelixToolkit.Wpf.SharpDX.Model.Scene2D.SceneNode2D OnCreateSceneNode()
        {
            return new AxisGridSceneNode2D();
        }

        public Graph ParentGraph
        {
            get 
            {
                return (this.SceneNode as AxisGridSceneNode2D).ParentGraph;
            }
            set 
            {
                (this.SceneNode as AxisGridSceneNode2D).ParentGraph = value;
            }
        }

        public void Refresh()
        {
            this.SceneNode.InvalidateAll();
        }
    }
}
