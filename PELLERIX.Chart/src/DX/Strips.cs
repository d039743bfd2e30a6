/*
 * Series that draws a collection of StripItem values through a StripsSceneNode2D. It turns each
 * item's WPF brushes into Direct2D brushes using the render context's device context. OnAttached
 * marks the brushes of every item dirty, and OnUpdate rebuilds only the dirty ones, disposing each
 * old brush first.
 */
using SharpDX.Direct2D1;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PELLERIX.Chart.DX.Extensions;
using PELLERIX.Chart.DX.Model.Scene2D;
using PELLERIX.Chart.DX.Model.Scene2D.Chart;

namespace PELLERIX.Chart.DX
{
    public class Strips : Series
    {
        StripsItemCollection _items;
        public Strips()
        {
            // Passing this lets the collection set each item's ParentSeries as items come and go.
            _items = new StripsItemCollection(this);
        }
        public StripsItemCollection Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Null until a scene node of this type exists.
        /// </summary>
        public StripsSceneNode2D StripScene => SceneNode as StripsSceneNode2D;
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

        public override void Remove()
        {

        }

        protected override Model.Scene2D.SceneNode2D OnCreateSceneNode()
        {
            return new StripsSceneNode2D(this);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            //since all SharpDX resource are disposed on device detach, need to reload resources here
            foreach (StripItem i in _items)
            {
                // Only the flags are set here. The brushes themselves are built in OnUpdate, where
                // a device context is available.
                i._FillBrushChanged = true;
                i._TextBrushChanged = true;
            }
        }

        protected override void OnUpdate(RenderContext2D context)
        {
            base.OnUpdate(context);

            foreach (StripItem i in _items)
            {
                if (i._FillBrushChanged)
                {
                    // Removes the old brush from the node's owned set and disposes it before
                    // replacing it. A null WPF brush leaves the field null. A new brush is
                    // collected so the node disposes it along with its other resources.
                    SceneNode.RemoveAndDispose(ref i._FillBrush);
                    i._FillBrush = i.FillBrush == null ? null : SceneNode.Collect(i.FillBrush.ToD2DBrush(context.DeviceContext));
                    i._FillBrushChanged = false;
                }

                if (i._TextBrushChanged)
                {
                    SceneNode.RemoveAndDispose(ref i._TextBrush);
                    i._TextBrush = i.TextBrush == null ? null : SceneNode.Collect(i.TextBrush.ToD2DBrush(context.DeviceContext));
                    i._TextBrushChanged = false;
                }
            }
        }
    }
}
