// Stand-in for the 2D render core the DX chart is built on: the 2D canvas that places elements
// and the viewport control hosting the scene. The viewport is an empty WPF control: it keeps its
// settings and content and draws nothing.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PELLERIX.Chart.DX.Core2D;
using PELLERIX.Chart.DX.Model.Scene2D;

namespace PELLERIX.Chart.DX.Elements2D
{
    public class Canvas2D : Element2D
    {
        public static readonly DependencyProperty LeftProperty =
            DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas2D), new PropertyMetadata(0.0));

        public static readonly DependencyProperty TopProperty =
            DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas2D), new PropertyMetadata(0.0));

        public static void SetLeft(Element2D element, double value) { element.SetValue(LeftProperty, value); }
        public static double GetLeft(Element2D element) { return (double)element.GetValue(LeftProperty); }
        public static void SetTop(Element2D element, double value) { element.SetValue(TopProperty, value); }
        public static double GetTop(Element2D element) { return (double)element.GetValue(TopProperty); }

        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(Canvas2D), new PropertyMetadata(null));

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        private readonly ObservableCollection<Element2D> children = new ObservableCollection<Element2D>();

        public ObservableCollection<Element2D> Children { get { return children; } }

        protected override SceneNode2D OnCreateSceneNode()
        {
            return new CanvasNode2D();
        }

        private class CanvasNode2D : SceneNode2D
        {
            protected override RenderCore2D CreateRenderCore()
            {
                return new EmptyRenderCore2D();
            }

            /// <summary>
            /// In this stub every point reports no hit and a null result, so nothing on the canvas
            /// can be found by a hit test.
            /// </summary>
            protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
            {
                hitResult = null;
                return false;
            }
        }

        private class EmptyRenderCore2D : RenderCore2D
        {
            /// <summary>
            /// Draws nothing in this stub, so the Background and the Children never reach the
            /// screen, unlike a real render core, which draws into the frame's device context.
            /// </summary>
            protected override void OnRender(RenderContext2D context)
            {
            }
        }
    }

    /// <summary>
    /// The control that would host and render a 2D scene.
    /// </summary>
    public class Viewport2DX : Control
    {
        public Color BackgroundColor { get; set; }
        public bool EnableDesignModeRendering { get; set; }
        public bool EnableDeferredRendering { get; set; }
        public bool EnableSwapChainRendering { get; set; }
        public bool EnableD2DRendering { get; set; }
        public EffectsManager EffectsManager { get; set; }
        public Element2D Content2D { get; set; }
    }
}
