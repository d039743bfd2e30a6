// Stand-in for the 2D render core the DX chart is built on: the WPF-side elements (Element2D,
// ShapeModel2D) that own a scene node. Values are held and passed on to the node; with no render
// host, OnAttached and OnUpdate are never reached here.
using System;
using System.Windows;
using System.Windows.Media;
using PELLERIX.Chart.DX.Model.Scene2D;

namespace PELLERIX.Chart.DX.Elements2D
{
    public abstract class Element2D : FrameworkContentElement, IDisposable
    {
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof(Visibility), typeof(Element2D), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Infinite until a size is given.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(Element2D), new PropertyMetadata(double.PositiveInfinity));

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(Element2D), new PropertyMetadata(double.PositiveInfinity));

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        private SceneNode2D sceneNode;

        /// <summary>
        /// Created on first use and given the element's current values.
        /// </summary>
        public SceneNode2D SceneNode
        {
            get
            {
                if (sceneNode == null)
                {
                    sceneNode = OnCreateSceneNode();
                    sceneNode.WrapperSource = this;
                    AssignDefaultValuesToSceneNode(sceneNode);
                }
                return sceneNode;
            }
        }

        protected abstract SceneNode2D OnCreateSceneNode();

        protected virtual void AssignDefaultValuesToSceneNode(SceneNode2D node)
        {
        }

        /// <summary>
        /// Called when the node has been attached to a render host.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called before each frame, with a device context to build resources on.
        /// </summary>
        protected virtual void OnUpdate(RenderContext2D context)
        {
        }

        public bool IsDisposed { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (sceneNode != null)
                    sceneNode.Dispose();
                IsDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }

    /// <summary>
    /// An element drawn as a shape: its WPF fill and stroke become device brushes on update.
    /// </summary>
    public abstract class ShapeModel2D : Element2D
    {
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(ShapeModel2D), new PropertyMetadata(null, (o, e) => (o as ShapeModel2D).fillChanged = true));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(ShapeModel2D), new PropertyMetadata(null, (o, e) => (o as ShapeModel2D).strokeChanged = true));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(ShapeModel2D), new PropertyMetadata(1.0,
                (o, e) => ((o as ShapeModel2D).SceneNode as ShapeNode2D).StrokeThickness = (float)(double)e.NewValue));

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        private bool fillChanged = true;
        private bool strokeChanged = true;

        protected override void OnAttached()
        {
            base.OnAttached();
            fillChanged = true;
            strokeChanged = true;
        }

        protected override void OnUpdate(RenderContext2D context)
        {
            base.OnUpdate(context);
            var node = SceneNode as ShapeNode2D;
            if (fillChanged)
            {
                node.Fill = Fill == null ? null : node.Collect(Fill.ToD2DBrush(context.DeviceContext));
                fillChanged = false;
            }
            if (strokeChanged)
            {
                node.Stroke = Stroke == null ? null : node.Collect(Stroke.ToD2DBrush(context.DeviceContext));
                strokeChanged = false;
            }
        }

        protected override void AssignDefaultValuesToSceneNode(SceneNode2D node)
        {
            base.AssignDefaultValuesToSceneNode(node);
            (node as ShapeNode2D).StrokeThickness = (float)StrokeThickness;
        }
    }
}
