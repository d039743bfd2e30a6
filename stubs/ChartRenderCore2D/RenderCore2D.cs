// Stand-in for the 2D render core the DX chart is built on: render cores, the base of the chart's
// renderers, and the path figures they build. Values are held; no frame is ever drawn, since
// nothing here runs a render loop.
using System.Collections.Generic;
using SharpDX;
using SharpDX.Direct2D1;

namespace PELLERIX.Chart.DX.Core2D
{
    public abstract class RenderCore2D : ResourceOwner2D
    {
        private RectangleF layoutBound;

        public bool IsAttached { get; private set; }

        /// <summary>
        /// The area the core draws into, in its own coordinates.
        /// </summary>
        public RectangleF LayoutBound
        {
            get { return layoutBound; }
            set { SetAffectsRender(ref layoutBound, value); }
        }

        /// <summary>
        /// Set when a property that changes the picture was changed since the last frame.
        /// </summary>
        public bool IsRenderInvalidated { get; set; } = true;

        public bool Attach(IRenderHost host)
        {
            if (!IsAttached)
                IsAttached = OnAttach(host);
            return IsAttached;
        }

        protected virtual bool OnAttach(IRenderHost host)
        {
            return true;
        }

        public void Detach()
        {
            IsAttached = false;
        }

        public void Render(RenderContext2D context)
        {
            if (IsAttached && !IsDisposed)
                OnRender(context);
            IsRenderInvalidated = false;
        }

        protected abstract void OnRender(RenderContext2D context);

        /// <summary>
        /// Stores a changed value and marks the core for a new frame; returns whether it changed.
        /// </summary>
        protected bool SetAffectsRender<T>(ref T backingField, T value)
        {
            if (EqualityComparer<T>.Default.Equals(backingField, value))
                return false;
            backingField = value;
            IsRenderInvalidated = true;
            return true;
        }
    }

    /// <summary>
    /// A render core drawing a shape: fill, stroke and stroke style are handed in by its node.
    /// </summary>
    public abstract class ShapeRenderCore2DBase : RenderCore2D
    {
        private Brush fillBrush;
        private Brush strokeBrush;
        private float strokeWidth = 1;
        private StrokeStyle strokeStyle;

        public Brush FillBrush { get { return fillBrush; } set { SetAffectsRender(ref fillBrush, value); } }
        public Brush StrokeBrush { get { return strokeBrush; } set { SetAffectsRender(ref strokeBrush, value); } }
        public float StrokeWidth { get { return strokeWidth; } set { SetAffectsRender(ref strokeWidth, value); } }
        public StrokeStyle StrokeStyle { get { return strokeStyle; } set { SetAffectsRender(ref strokeStyle, value); } }
    }

    /// <summary>
    /// Draws its figures as one path geometry.
    /// </summary>
    public class PathRenderCore2D : ShapeRenderCore2DBase
    {
        private List<Figure> figures = new List<Figure>();

        public List<Figure> Figures { get { return figures; } set { SetAffectsRender(ref figures, value); } }

        protected override void OnRender(RenderContext2D context)
        {
        }
    }

    /// <summary>
    /// One figure of a path: a start point and the segments that follow it.
    /// </summary>
    public class Figure
    {
        private readonly List<Segment2D> segments = new List<Segment2D>();

        public Vector2 StartPoint { get; private set; }
        public bool IsFilled { get; private set; }
        public bool IsClosed { get; private set; }
        public IList<Segment2D> Segments { get { return segments; } }

        public Figure(Vector2 startPoint, bool isFilled, bool isClosed)
        {
            StartPoint = startPoint;
            IsFilled = isFilled;
            IsClosed = isClosed;
        }

        public void AddSegment(Segment2D segment, bool isStroked = true, bool isSmoothJoin = true)
        {
            segments.Add(segment);
        }

        /// <summary>
        /// Writes the figure into a geometry sink.
        /// </summary>
        public void Create(GeometrySink sink)
        {
            sink.BeginFigure(StartPoint, IsFilled ? FigureBegin.Filled : FigureBegin.Hollow);
            foreach (var s in segments)
                s.Create(sink);
            sink.EndFigure(IsClosed ? FigureEnd.Closed : FigureEnd.Open);
        }
    }

    public abstract class Segment2D
    {
        public abstract void Create(GeometrySink sink);
    }

    public class LineSegment : Segment2D
    {
        public Vector2 Point { get; private set; }

        public LineSegment(Vector2 point)
        {
            Point = point;
        }

        public override void Create(GeometrySink sink)
        {
            sink.AddLine(Point);
        }
    }
}
