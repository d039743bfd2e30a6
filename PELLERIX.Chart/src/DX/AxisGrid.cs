/*
 * Provides a chart's grid element, which is drawn by an AxisGridSceneNode2D.
 */
namespace PELLERIX.Chart.DX
{
  using Model.Scene2D;
  using SharpDX;

  using System.Windows;
  using System.Windows.Controls;
  using PELLERIX.Chart.DX.Elements2D;
  using Model.Scene2D.Chart;
  public class AxisGrid : ShapeModel2D
  {
    protected override SceneNode2D OnCreateSceneNode()
    {
      return new AxisGridSceneNode2D();
    }

    /// <summary>
    /// ParentGraph is stored on the scene node, not on this element, so it needs SceneNode to
    /// exist.
    /// </summary>
    public Graph ParentGraph { get { return (SceneNode as AxisGridSceneNode2D).ParentGraph; } set { (SceneNode as AxisGridSceneNode2D).ParentGraph = value; } }

    /// <summary>
    /// restore and redraw everything
    /// </summary>
    public void Refresh()
    {
      SceneNode.InvalidateAll();
    }


    public AxisGrid()
    {
    }

  }
}
