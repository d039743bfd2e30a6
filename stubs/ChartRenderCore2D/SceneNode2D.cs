// Stand-in for the 2D render core the DX chart is built on: the scene graph nodes the chart's
// elements create. A node owns its render core (created on first use) and passes values on to it;
// no host ever renders it here.
using System.Collections.Generic;
using SharpDX;
using SharpDX.Direct2D1;
using PELLERIX.Chart.DX.Core2D;

namespace PELLERIX.Chart.DX.Model.Scene2D
{
    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// A hit found by a node's hit test: the element that was hit.
    /// </summary>
    public sealed class HitTest2DResult
    {
        public object ModelHit { get; private set; }

        public HitTest2DResult(object modelHit)
        {
            ModelHit = modelHit;
        }
    }

    public abstract class SceneNode2D : ResourceOwner2D
    {
        private RenderCore2D renderCore;
        private readonly List<SceneNode2D> items = new List<SceneNode2D>();

        /// <summary>
        /// Created on first use, so a derived node's constructor has run before its core is made.
        /// </summary>
        public RenderCore2D RenderCore
        {
            get
            {
                if (renderCore == null)
                    renderCore = Collect(CreateRenderCore());
                return renderCore;
            }
        }

        protected abstract RenderCore2D CreateRenderCore();

        /// <summary>
        /// Child nodes.
        /// </summary>
        public IList<SceneNode2D> ItemsInternal { get { return items; } }

        /// <summary>
        /// The element this node belongs to.
        /// </summary>
        public object WrapperSource { get; set; }

        public bool IsAttached { get; private set; }

        /// <summary>
        /// False keeps the node out of hit tests.
        /// </summary>
        public bool IsHitTestVisible { get; set; } = true;

        public bool IsMeasureInvalidated { get; private set; } = true;

        /// <summary>
        /// The node's area after its transform, in scene coordinates.
        /// </summary>
        public RectangleF LayoutBoundWithTransform { get; set; }

        public bool Attach(IRenderHost host)
        {
            if (!IsAttached)
                IsAttached = OnAttach(host);
            return IsAttached;
        }

        protected virtual bool OnAttach(IRenderHost host)
        {
            return RenderCore.Attach(host);
        }

        public void Detach()
        {
            IsAttached = false;
            RenderCore.Detach();
        }

        /// <summary>
        /// Called before each frame with the frame's context.
        /// </summary>
        public virtual void Update(RenderContext2D context)
        {
        }

        public void InvalidateRender()
        {
            RenderCore.IsRenderInvalidated = true;
        }

        public void InvalidateMeasure()
        {
            IsMeasureInvalidated = true;
            InvalidateRender();
        }

        /// <summary>
        /// Marks layout and picture as stale.
        /// </summary>
        public void InvalidateAll()
        {
            InvalidateMeasure();
        }

        protected bool SetAffectsRender<T>(ref T backingField, T value)
        {
            if (EqualityComparer<T>.Default.Equals(backingField, value))
                return false;
            backingField = value;
            InvalidateRender();
            return true;
        }

        protected bool SetAffectsMeasure<T>(ref T backingField, T value)
        {
            if (EqualityComparer<T>.Default.Equals(backingField, value))
                return false;
            backingField = value;
            InvalidateMeasure();
            return true;
        }

        public bool HitTest(Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            return OnHitTest(ref mousePoint, out hitResult);
        }

        protected abstract bool OnHitTest(ref Vector2 mousePoint, out HitTest2DResult hitResult);
    }

    /// <summary>
    /// A node drawing a shape; fill and stroke go to its shape render core.
    /// </summary>
    public abstract class ShapeNode2D : SceneNode2D
    {
        protected override RenderCore2D CreateRenderCore()
        {
            return CreateShapeRenderCore();
        }

        protected abstract ShapeRenderCore2DBase CreateShapeRenderCore();

        private ShapeRenderCore2DBase ShapeCore { get { return RenderCore as ShapeRenderCore2DBase; } }

        public Brush Fill { get { return ShapeCore.FillBrush; } set { ShapeCore.FillBrush = value; } }
        public Brush Stroke { get { return ShapeCore.StrokeBrush; } set { ShapeCore.StrokeBrush = value; } }
        public float StrokeThickness { get { return ShapeCore.StrokeWidth; } set { ShapeCore.StrokeWidth = value; } }
        public StrokeStyle StrokeStyle { get { return ShapeCore.StrokeStyle; } set { ShapeCore.StrokeStyle = value; } }
    }
}
