/*
 * Draws contour lines for scattered points joined into triangles, where each point carries a
 * numeric value. The value column is registered on the items source from ValueMemberPath, and the
 * ContourValueResolver supplies the threshold levels. RenderWithView scales the X and Y columns
 * into view coordinates and tests each visible triangle against every level to find the edges the
 * level crosses. Each crossing pair becomes a segment in that level's ContourBuilder, which joins
 * segments sharing an edge point into polylines. The polylines are clipped to the window and
 * passed, grouped by level, to the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics.Collections;
using System.ComponentModel;
using Infragistics.Controls.Charts.Util;

namespace Infragistics.Controls.Charts
{
    /// <summary>
    /// Represents a contour series, which is a series that respresents data as linear bands of color using the position of the data and its value. 
    /// </summary>
    public class ScatterContourSeries : ScatterTriangulationSeries
    {
        #region Member Variables

        #region ValueMemberPath

        /// <summary>
        /// Identifies the <see cref="ValueMemberPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueMemberPathProperty = DependencyProperty.Register("ValueMemberPath", typeof(string), typeof(ScatterContourSeries), new PropertyMetadata(null,
            (sender, e) =>
            {
                ((ScatterContourSeries)sender).RaisePropertyChanged(ValueMemberPathPropertyName, e.OldValue, e.NewValue);
            }));
        /// <summary>
        /// PropertyUpdatedOverride matches on this name to re-register the value column when the
        /// path changes.
        /// </summary>
        private const string ValueMemberPathPropertyName = "ValueMemberPath";

        /// <summary>
        /// Gets/sets the property path for the value to use for the series.
        /// </summary>
        public string ValueMemberPath
        {
            get
            {
                return (string)GetValue(ValueMemberPathProperty);
            }
            set
            {
                SetValue(ValueMemberPathProperty, value);
            }
        }


        #endregion // ValueMemberPath

        #region ValueColumn
        private const string ValueColumnPropertyName = "ValueColumn";

        /// <summary>
        /// Holds the column registered on FastItemsSource for ValueMemberPath; RenderWithView
        /// indexes it with the same vertex indices used for XColumn and YColumn.
        /// </summary>
        private IFastItemColumn<double> _ValueColumn;
        protected internal IFastItemColumn<double> ValueColumn
        {
            get
            {
                return _ValueColumn;
            }
            private set
            {
                // Compares references, so the change notification is raised only when a different
                // column object is assigned.
                if (ValueColumn != value)
                {
                    var oldValue = ValueColumn;
                    _ValueColumn = value;
                    this.RaisePropertyChanged(ValueColumnPropertyName, oldValue, ValueColumn);
                }
            }
        }

        #endregion // ValueColumn



        #region FillScale
        /// <summary>
        /// Identifies the <see cref="FillScale"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillScaleProperty = DependencyProperty.Register("FillScale", typeof(ValueBrushScale), typeof(ScatterContourSeries), new PropertyMetadata(null,
            (sender, e) =>
            {
                ((ScatterContourSeries)sender).RaisePropertyChanged(FillScalePropertyName, e.OldValue, e.NewValue);
            }));

        /// <summary>
        /// PropertyUpdatedOverride matches on this name to move the series' registration from the
        /// old brush scale to the new one.
        /// </summary>
        private const string FillScalePropertyName = "FillScale";

        /// <summary>
        /// Gets/sets the ValueBrushScale for this series.
        /// </summary>
        public ValueBrushScale FillScale
        {
            get
            {
                return (ValueBrushScale)GetValue(FillScaleProperty);
            }
            set
            {
                SetValue(FillScaleProperty, value);
            }
        }
        #endregion // FillScale

        #region ValueResolver
        private const string ValueResolverPropertyName = "ValueResolver";

        private ContourValueResolver _ValueResolver;
        /// <summary>
        /// Gets or sets a reference to the ContourValueResolver object.
        /// </summary>
        public ContourValueResolver ValueResolver
        {
            get
            {
                return _ValueResolver;
            }

            set
            {
                // The old resolver's Updated handler is removed before the swap so a discarded
                // resolver can no longer trigger renders; null is accepted, but ValidateSeries
                // then rejects the series.
                if (value != ValueResolver)
                {
                    if (_ValueResolver != null)
                    {
                        this._ValueResolver.Updated -= ValueResolverEvent;
                    }
                    var oldValue = _ValueResolver;
                    _ValueResolver = value;
                    if (_ValueResolver != null)
                    {
                        this._ValueResolver.Updated += ValueResolverEvent;
                    }
                    this.RaisePropertyChanged(ValueResolverPropertyName, oldValue, value);
                    this.RenderSeries(false);
                }
            }
        }
        /// <summary>
        /// Any property change the resolver reports, such as a new ValueCount, re-renders the
        /// contours with the new levels.
        /// </summary>
        private void ValueResolverEvent(object sender, EventArgs e)
        {
            this.RenderSeries(false);
        }
        #endregion // ValueResolver

        /// <summary>
        /// Set in CreateView and typed as the contour view.
        /// </summary>
        private ScatterContourSeriesView ContourLineView { get; set; }
        private string _defaultTooltipTemplateName = "ScatterContourSeriesTooltipTemplate";

        #endregion // Member Variables

        #region Constructor
        /// <summary>
        /// Creates an instance of ScatterContourSeries.
        /// </summary>
        public ScatterContourSeries()
            : base()
        {
            this.DefaultStyleKey = typeof(ScatterContourSeries);
            // Gives every new series evenly spaced levels; with the resolver's default ValueCount
            // of 10 and data from 0 to 11, the levels are 1, 2, up to 10.
            this.ValueResolver = new LinearContourValueResolver();
        }
        #endregion // Constructor

        #region Overrides

        #region CreateView
        /// <summary>
        /// Overriden to create a ScatterContourSeriesView object.
        /// </summary>
        /// <returns></returns>
        protected override SeriesView CreateView()
        {
            // Keeps a typed reference to the same view object that is returned to the base class.
            this.ContourLineView = new ScatterContourSeriesView(this);
            return this.ContourLineView;
        }
        #endregion // CreateView

        #region PropertyUpdatedOverride
        /// <summary>
        /// Called when a property has been updated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="propertyName"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
            // The value column belongs to the items source it was registered on, so it is
            // deregistered from the old source and cleared before a new one is registered on the
            // replacement.
            if (propertyName == FastItemsSourcePropertyName)
            {
                var oldFastList = oldValue as IFastItemsSource;
                if (oldFastList != null)
                {
                    oldFastList.DeregisterColumn(this.ValueColumn);
                    this.ValueColumn = null;
                }

                var newFastList = newValue as IFastItemsSource;
                if (newFastList != null)
                {
                    this.ValueColumn = this.RegisterDoubleColumn(this.ValueMemberPath);
                }
                this.RenderSeries(false);
            }
            else if (propertyName == ValueMemberPathPropertyName)
            {
                // With no items source yet, nothing is registered here; the column is registered
                // when a source is assigned.
                if (this.FastItemsSource != null)
                {
                    this.FastItemsSource.DeregisterColumn(this.ValueColumn);
                    this.ValueColumn = this.RegisterDoubleColumn(this.ValueMemberPath);
                }
                this.RenderSeries(false);
                this.NotifyThumbnailAppearanceChanged();
            }

            #region Extra Properties

            #region ValueResolver
            else if (propertyName == ValueResolverPropertyName)
            {
                this.RenderSeries(false);
                this.NotifyThumbnailAppearanceChanged();
            }
            #endregion // ValueResolver

            #region FillScale
            else if (propertyName == FillScalePropertyName)
            {
                // Unregisters from the old scale and registers with the new one, so the scale
                // tracks which series use it.
                var oldScale = (BrushScale)oldValue;
                var newScale = (BrushScale)newValue;
                if (oldScale != null)
                {
                    oldScale.UnregisterSeries(this);
                }
                if (newScale != null)
                {
                    newScale.RegisterSeries(this);
                }
                this.RenderSeries(false);
                this.NotifyThumbnailAppearanceChanged();
            }
            #endregion // FillScale

            #region Brush

            else if (propertyName == ActualBrushPropertyName)
            {
                this.RenderSeries(false);
                this.NotifyThumbnailAppearanceChanged();
            }

            #endregion // Brush

            #endregion // Extra Properties
        }
        #endregion // PropertyUpdatedOverride
        #endregion // Overrides

        #region Methods
        #region ClearRendering
        /// <summary>
        /// Clears any visuals related to rendering for a particular view.
        /// </summary>
        /// <param name="wipeClean"></param>
        /// <param name="view"></param>
        protected internal override void ClearRendering(bool wipeClean, SeriesView view)
        {
            base.ClearRendering(wipeClean, view);
            // Contour visuals are removed only for a full wipe; otherwise only the base class
            // clears its rendering.
            if (wipeClean)
            {
                ((ScatterContourSeriesView)view).ClearContours(wipeClean);
            }
        }
        #endregion // ClearRendering
        #region OnRenderView
        /// <summary>
        /// Render view
        /// </summary>
        /// <param name="animate"></param>
        protected internal override void RenderSeriesOverride(bool animate)
        {
            base.RenderSeriesOverride(animate);
            // Renders the primary view; alternate views go through RenderAlternateView.
            this.RenderWithView(this.View);
        }

        /// <summary>
        /// Called when a view of the series is rendering.
        /// </summary>
        /// <param name="viewportRect">The data rectangle being drawn to.</param>
        /// <param name="windowRect">The overall visible rectangle.</param>
        /// <param name="surface">The surface on which data exists.</param>
        /// <param name="viewIdentifier">The identifer of the series.</param>
        /// <param name="effectiveScalingRatio">The layout-time determined ratio when the surface is not zoomed.</param>
        public override void RenderAlternateView(Rect viewportRect, Rect windowRect, RenderSurface surface, string viewIdentifier, double effectiveScalingRatio)
        {
            base.RenderAlternateView(viewportRect, windowRect, surface, viewIdentifier, effectiveScalingRatio);
            // The alternate view is looked up by identifier and its surface prepared before
            // validation, so an invalid series clears that surface rather than the main one.
            SeriesView view = this.SeriesInteractionManager.AlternateViews[viewIdentifier];
            view.PrepAltSurface(surface);
            if (this.ClearAndAbortIfInvalid(view))
            {
                return;
            }
            this.RenderWithView(view);
        }

        /// <summary>
        /// Called when rendering a view of the series.
        /// </summary>
        /// <param name="view">The view to use.</param>
        protected virtual void RenderWithView(SeriesView view)
        {
            if (this.ClearAndAbortIfInvalid(view))
            {
                return;
            }

            Rect viewportRect;
            Rect windowRect;
            ScatterContourSeriesView myView = (ScatterContourSeriesView)view;
            view.GetViewInfo(out windowRect, out viewportRect);
            // X and Y each get their own ScalerParams because inversion is set per axis.
            ScalerParams sp = new ScalerParams(viewportRect, windowRect, XAxis.IsInverted);
            sp.EffectiveViewportRect = this.GetEffectiveViewport(view);
            ScalerParams syp = new ScalerParams(viewportRect, windowRect, YAxis.IsInverted);
            syp.EffectiveViewportRect = this.GetEffectiveViewport(view);
            var xScale = XAxis;
            var yScale = YAxis;
            
            // The three triangle vertex columns are read as parallel lists, with entry i of each
            // giving one corner of triangle i.
            int trianglesCount = TriangleVertexColumn1.Count;
            // The source columns are copied so that the arrays passed to GetScaledValueList can be
            // used below as view coordinates and compared with the window edges.
            double[] xValues = new double[this.XColumn.Count];
            double[] yValues = new double[this.YColumn.Count];
            this.XColumn.CopyTo(xValues, 0);
            this.YColumn.CopyTo(yValues, 0);
            IList<double> valuesColumn = this.ValueColumn;
            IList<int> t1 = TriangleVertexColumn1;
            IList<int> t2 = TriangleVertexColumn2;
            IList<int> t3 = TriangleVertexColumn3;

            // The resolver's values are read once into an array so each level keeps a fixed index
            // into cb and into the lists passed to ApplyVisuals.
            double[] contourValues = new List<double>(this.ValueResolver.GetContourValues(this.ValueColumn)).ToArray();
            xScale.GetScaledValueList(xValues, 0, xValues.Length, sp);
            yScale.GetScaledValueList(yValues, 0, yValues.Length, syp);
            int valueCount = contourValues.Length;

            // One builder per level, so shared edge points and polyline joining never mix levels.
            ContourBuilder[] cb = new ContourBuilder[valueCount];
            for (int i = 0; i < valueCount; i++)
            {
                cb[i] = new ContourBuilder();
            }

            double viewTop = windowRect.Top;
            double viewLeft = windowRect.Left;
            double viewRight = windowRect.Right;
            double viewBottom = windowRect.Bottom;

            // Triangle vertex indices are checked against this count, skipping triangles whose
            // corners fall outside the coordinate arrays.
            int axisValueCount = xValues.Length;
            for (int i = 0; i < trianglesCount; i++)
            {
                int v1_i = t1[i];
                int v2_i = t2[i];
                int v3_i = t3[i];

                if (v1_i >= axisValueCount || v2_i >= axisValueCount || v3_i >= axisValueCount ||
                    v1_i < 0 || v2_i < 0 || v3_i < 0)
                    continue;

                double xv1 = xValues[v1_i];
                double yv1 = yValues[v1_i];
                var v1 = new Point(xv1, yv1);

                double xv2 = xValues[v2_i];
                double yv2 = yValues[v2_i];
                var v2 = new Point(xv2, yv2);
                
                double xv3 = xValues[v3_i];
                double yv3 = yValues[v3_i]; 
                var v3 = new Point(xv3, yv3);

                // Computes the triangle's bounding box from the minimum and maximum of the three
                // corners on each axis.
                double y1 = v2.Y < v3.Y ? v2.Y : v3.Y;
                y1 = v1.Y < y1 ? v1.Y : y1;
                double y2 = v2.Y > v3.Y ? v2.Y : v3.Y;
                y2 = v1.Y > y2 ? v1.Y : y2;
                double x1 = v2.X < v3.X ? v2.X : v3.X;
                x1 = v1.X < x1 ? v1.X : x1;
                double x2 = v2.X > v3.X ? v2.X : v3.X;
                x2 = v1.X > x2 ? v1.X : x2;

                // Culls triangles whose bounding box does not overlap the window; a triangle
                // spanning x from 50 to 80 is skipped when viewLeft is 100.
                if (!(y1 < viewBottom && y2 > viewTop && x1 < viewRight && x2 > viewLeft))
                    continue;

                double av1 = valuesColumn[v1_i];
                double av2 = valuesColumn[v2_i];
                double av3 = valuesColumn[v3_i];

                // A NaN value would compare as not below every level and add false crossings, so
                // triangles with any NaN corner are dropped.
                if (double.IsNaN(av1) || double.IsNaN(av2) || double.IsNaN(av3))
                    continue;

                for (int vi = 0; vi < valueCount; vi++)
                {
                    double value = contourValues[vi];
                    ContourBuilder b = cb[vi];

                    // Builds a 3-bit mask of which corners are strictly below the level (bit 0 for
                    // v1, bit 1 for v2, bit 2 for v3). With av1=2, av2=5, av3=7 and level 4, the
                    // mask is 1, so the segment runs from the crossing on edge v1-v2 to the one on
                    // edge v3-v1. Masks 0 and 7 have no crossing, and `continue` there moves to
                    // the next level. Complementary masks (1 and 6, 2 and 5, 3 and 4) use the same
                    // two edges in reverse order, which keeps segments consistently directed so
                    // one segment's end can match the next one's start.
                    switch ((av1 < value ? 1 : 0) | (av2 < value ? 2 : 0) | (av3 < value ? 4 : 0))
                    {
                        case 0:
                            // All vertex values larger than conditional value
                            continue;
                        case 7:
                            // All vertex values smaller than conditional value
                            continue;
                        case 1:
                            // av1 is lower
                            b.AddSegment(b.Point(v1_i, v1.X, v1.Y, av1, v2_i, v2.X, v2.Y, av2, value), b.Point(v3_i, v3.X, v3.Y, av3, v1_i, v1.X, v1.Y, av1, value));
                            break;
                        case 2:
                            // av2 is lower
                            b.AddSegment(b.Point(v2_i, v2.X, v2.Y, av2, v3_i, v3.X, v3.Y, av3, value), b.Point(v1_i, v1.X, v1.Y, av1, v2_i, v2.X, v2.Y, av2, value));
                            break;
                        case 3:
                            // av1, av2 is lower
                            b.AddSegment(b.Point(v2_i, v2.X, v2.Y, av2, v3_i, v3.X, v3.Y, av3, value), b.Point(v3_i, v3.X, v3.Y, av3, v1_i, v1.X, v1.Y, av1, value));
                            break;
                        case 4:
                            // av3 is lower
                            b.AddSegment(b.Point(v3_i, v3.X, v3.Y, av3, v1_i, v1.X, v1.Y, av1, value), b.Point(v2_i, v2.X, v2.Y, av2, v3_i, v3.X, v3.Y, av3, value));
                            break;
                        case 5:
                            // av1, av3 is lower
                            b.AddSegment(b.Point(v1_i, v1.X, v1.Y, av1, v2_i, v2.X, v2.Y, av2, value), b.Point(v2_i, v2.X, v2.Y, av2, v3_i, v3.X, v3.Y, av3, value));
                            break;
                        case 6:
                            // av2, av3 is lower
                            b.AddSegment(b.Point(v3_i, v3.X, v3.Y, av3, v1_i, v1.X, v1.Y, av1, value), b.Point(v1_i, v1.X, v1.Y, av1, v2_i, v2.X, v2.Y, av2, value));
                            break;
                    }
                }
            }

            // The clip region is the window rectangle passed through RectUtil.Inflate with 2.
            Infragistics.Clipper clipper = new Clipper(RectUtil.Inflate(windowRect, 2), false);
            // Indexed by level, then by polyline, then by point; the outer index lines up with
            // contourValues, which ApplyVisuals receives alongside it.
            var viewPolylines = new List<List<List<Point>>>();
            for (int i = 0; i < valueCount; i++)
            {
                ContourBuilder b = cb[i];

                List<List<Point>> viewValuePolylines = new List<List<Point>>();
                var polylines = b.GetPolylines();
                for (int p = 0; p < polylines.Count; p++)
                {
                    List<int> polyline = polylines[p];
                    List<Point> viewLine = new List<Point>();
                    // Each polyline gets a fresh target list, and Target is cleared after its last
                    // point, so each polyline's clipped points go only into its own list.
                    clipper.Target = viewLine;
                    foreach (int index in polyline)
                    {
                        // Polyline entries are ids returned by ContourBuilder.Point, so they index
                        // that builder's X and Y crossing coordinates.
                        clipper.Add(new Point((float)b.X[index], (float)b.Y[index]));
                    }
                    clipper.Target = null;
                    viewValuePolylines.Add(viewLine);
                }
                viewPolylines.Add(viewValuePolylines);
            }
            myView.ApplyVisuals(viewPolylines, contourValues);

        }
        #endregion // OnRenderView

        #region ValidateSeries
        /// <summary>
        /// Validates series to determine if it should be rendered.
        /// </summary>
        /// <param name="viewportRect"></param>
        /// <param name="windowRect"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        protected internal override bool ValidateSeries(Rect viewportRect, Rect windowRect, SeriesView view)
        {
            // Requires a resolver and non-empty coordinate and triangle columns before
            // RenderWithView indexes into them.
            return  base.ValidateSeries(viewportRect, windowRect, view) && this.ValueResolver != null
                && this.XColumn != null && this.YColumn != null
                && this.TriangleVertexColumn1 != null && this.TriangleVertexColumn2 != null && this.TriangleVertexColumn3 != null
                && this.XColumn.Count > 0 && this.YColumn.Count > 0
                && this.TriangleVertexColumn1.Count > 0 && this.TriangleVertexColumn2.Count > 0 && this.TriangleVertexColumn3.Count > 0;
        }
        #endregion // ValidateSeries
        #endregion // Methods

        #region DefaultTooltipTemplateName
        internal override string DefaultTooltipTemplateName
        {
            get
            {
                return this._defaultTooltipTemplateName;
            }
        }
        #endregion // DefaultTooltipTemplateName

        #region GetTooltipContext
        /// <summary>
        /// Both branches build the same context, so a null item still produces a DataContext naming
        /// this series.
        /// </summary>
        internal override DataContext GetTooltipContext(object item)
        {
            if (item != null)
            {
                return new DataContext { Series = this, Item = item };
            }

            return new DataContext { Series = this, Item = item };
        }
        #endregion // GetTooltipContext
    }

    #region PolylineBuilder
    /// <summary>
    /// Joins directed segments between integer point ids into chains. byBegin maps each open
    /// chain's first id to the chain and byEnd maps its last id to it, so a new segment can be
    /// attached at either end by lookup instead of a search.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    internal class PolylineBuilder
    {
        protected Dictionary<int, List<int>> byBegin = new Dictionary<int, List<int>>();
        protected Dictionary<int, List<int>> byEnd = new Dictionary<int, List<int>>();

        public virtual void Clear()
        {
            byBegin.Clear();
            byEnd.Clear();
        }

        /// <summary>
        /// Every chain is listed once because each one stays keyed in byBegin under its first id,
        /// including chains closed into loops.
        /// </summary>
        public List<List<int>> GetPolylines()
        {
            List<List<int>> list = new List<List<int>>();
            foreach (var polyline in byBegin.Values)
            {
                list.Add(polyline);
            }
            return list;
        }

        /// <summary>
        /// Looks up a chain ending where the segment begins (o1) and a chain beginning where it
        /// ends (o2); the four branches below cover every combination of found and not found.
        /// </summary>
        public void AddSegment(int begin, int end)
        {
            List<int> o1 = null;
            List<int> o2 = null;
            byEnd.TryGetValue(begin, out o1);
            byBegin.TryGetValue(end, out o2);
            // Neither end connects, so the segment starts a new two-point chain, recorded in both
            // dictionaries.
            if (o1 == null && o2 == null)
            {
                var list = new List<int>();
                list.Add(begin);
                list.Add(end);
                byBegin.Add(begin, list);
                byEnd.Add(end, list);
                return;
            }

            // The segment leads into an existing chain: begin is prepended and the chain is
            // re-keyed in byBegin under its new first id.
            if (o1 == null && o2 != null)
            {
                byBegin.Remove(end);
                o2.Insert(0, begin);
                byBegin.Add(begin, o2);
                return;
            }

            // The segment extends an existing chain: end is appended and the chain is re-keyed in
            // byEnd under its new last id.
            if (o1 != null && o2 == null)
            {
                byEnd.Remove(begin);
                o1.Add(end);
                byEnd.Add(end, o1);
                return;
            }

            if (o1 != null && o2 != null)
            {
                // Both ends touch the same chain, so the segment closes a loop: for [a,b,c] plus c
                // to a, the chain becomes [a,b,c,a] and leaves byEnd, so nothing else can attach
                // to its end.
                if (o1 == o2)
                {
                    o1.Add(end);
                    byEnd.Remove(begin);
                    return;
                }

                // Merges two chains through the segment: [a,b] plus segment b to c plus [c,d]
                // gives [a,b,c,d]. o2's keys and o1's old end key are removed, and o1 is re-keyed
                // under d.
                byBegin.Remove(o2[0]);
                byEnd.Remove(o2[o2.Count - 1]);
                byEnd.Remove(o1[o1.Count - 1]);
                o1.AddRange(o2);
                byEnd.Add(o1[o1.Count - 1], o1);
                return;
            }
        }
    }
    #endregion

    #region ContourBuilder
    /// <summary>
    /// Produces the point ids that PolylineBuilder joins. Each triangle edge crossed by the level
    /// gets one id, so two triangles sharing that edge get the same id and their segments connect.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    internal class ContourBuilder : PolylineBuilder
    {
        Dictionary<long, int> dictionary = new Dictionary<long, int>();
        List<float> x = new List<float>();
        List<float> y = new List<float>();
        /// <summary>
        /// Multiplier for the larger vertex index in the edge key, keeping the smaller index in the
        /// low 32 bits.
        /// </summary>
        const long HASH_CONSTANT = 0x100000000L;
        public override void Clear()
        {
            base.Clear();
            dictionary.Clear();
            x.Clear();
            y.Clear();
        }
        public IList<float> X { get { return x; } }
        public IList<float> Y { get { return y; } }
        public int Point(int p1Index, double p1X, double p1Y, double p1Value, int p2Index, double p2X, double p2Y, double p2Value, double value)
        {
            // Edge key independent of vertex order: edge (7,3) and edge (3,7) both map to 3 + 7 ×
            // 2^32, which stays unique for non-negative int indices.
            long hash = (long)Math.Min(p1Index, p2Index) + HASH_CONSTANT * Math.Max(p1Index, p2Index);
            int result = -1;
            if (!dictionary.TryGetValue(hash, out result))
            {
                // A new id is the next position in the x and y lists, so ids index those lists
                // directly.
                result = x.Count;
                // Linear interpolation along the edge; with values 2 and 5 and level 4 the ratio
                // is 2/3. RenderWithView calls this only for edges where one end is below the
                // level and the other is not, so the two values differ and the divisor is never
                // zero.
                double ratio = (value - p1Value) / (p2Value - p1Value);
                dictionary.Add(hash, result);
                x.Add((float)(p1X + ratio * (p2X - p1X)));
                y.Add((float)(p1Y + ratio * (p2Y - p1Y)));
            }
            return result;
        }
    }
    #endregion // ContourBuilder
}
