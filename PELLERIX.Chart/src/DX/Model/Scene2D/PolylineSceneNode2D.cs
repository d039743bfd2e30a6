using PELLERIX.Chart.DX.Core2D;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace PELLERIX.Chart.DX.Model.Scene2D
{
    /// <summary>
    /// Draws a polyline through <see cref="Points"/>.
    /// See also <see cref="PathRenderCore2D"/>
    /// </summary>
    public class PolylineSceneNode2D : ShapeNode2D
    {
        private bool isClosed;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is closed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is closed; otherwise, <c>false</c>.
        /// </value>
        public bool IsClosed
        {
            set
            {
                if (isClosed != value)
                {
                    SetAffectsRender(ref isClosed, value);
                    rebuildFigure();
                }
            }
            get { return isClosed; }
        }

        private bool isFilled;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is filled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is filled; otherwise, <c>false</c>.
        /// </value>
        public bool IsFilled
        {
            set
            {
                if (isFilled != value)
                {
                    SetAffectsRender(ref isFilled, value);
                    rebuildFigure();
                }
            }
            get { return isFilled; }
        }

        /// <summary>
        /// Replaces the render core's figure list with a single figure built from the current
        /// points, so every change to the points or the flags rebuilds it from scratch.
        /// </summary>
        private void rebuildFigure()
        {
            // The cast holds because CreateShapeRenderCore always returns a PathRenderCore2D.
            var core = RenderCore as PathRenderCore2D;
            core.Figures = new List<Figure>();
            // An empty collection leaves the core with no figures, so nothing is drawn.
            if (points != null && points.Count > 0)
            {
                // The first point starts the figure and each later point adds one straight
                // segment, so one point gives a figure with no segments.
                var figure = new Figure(points[0].ToVector2(), isFilled, isClosed);
                for (int i = 1; i < points.Count; i++)
                {
                    figure.AddSegment(new LineSegment(points[i].ToVector2()));
                }
                // A new list is assigned rather than adding to the existing one, so the core sees a
                // replaced Figures value.
                core.Figures = new List<Figure> { figure };
            }
        }

        private void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            rebuildFigure();
        }

        private ObservableCollection<Point> points = new ObservableCollection<Point>();
        public ObservableCollection<Point> Points
        {
            get { return points; }
        }

        /// <summary>
        /// Points is created once and never replaced, so this single subscription follows every
        /// later change to it.
        /// </summary>
        public PolylineSceneNode2D()
        {
            points.CollectionChanged += Points_CollectionChanged;
        }

        protected override ShapeRenderCore2DBase CreateShapeRenderCore()
        {
            return new PathRenderCore2D();
        }

        /// <summary>
        /// The hit test uses the transformed layout rectangle, not the line itself, so any point
        /// inside the bounding box counts as a hit.
        /// </summary>
        protected override bool OnHitTest(ref SharpDX.Vector2 mousePoint, out HitTest2DResult hitResult)
        {
            hitResult = null;
            //this is your standard 2D hit test using rectangle
            //Note: 2D hit test coordinate is already transformed to 2D scene local space. No need to transform again.
            if (LayoutBoundWithTransform.Contains(mousePoint))
            {
                hitResult = new HitTest2DResult(WrapperSource);
                return true;
            }
            return false;
        }
    }
}
