/*
 * Declares the internal contracts that split chart behaviour between series, axes and helper
 * objects, plus a few public ones for highlighting, tile zoom, tooltip content and outer label
 * widths. Scalers convert single values and whole lists between unscaled data and scaled positions
 * under a ScalerParams argument, and bucketizers group items into buckets described by a first and
 * last index, a size and a resolution. Interaction managers take the Series or SeriesViewer they
 * act on as an argument instead of storing it. Proxies set member paths, axes and modes on a
 * series passed in as a plain Series, and each exposes MatchesType to test whether a series is of
 * its kind.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Infragistics.Controls.Charts
{
    [ObfuscationPrefix("c$")]
    internal interface IAnchoredCategorySeriesInteractionManager
    {
        bool ScrollIntoView(Series target, Infragistics.IFastItemColumn<double> valueColumn, Axis xAxis, Axis yAxis, double offset, object item);
        /// <summary>
        /// getBucketValue reduces one bucket's value array to a single double; the bucket size,
        /// first bucket and current frame come in with the world point.
        /// </summary>
        Rect GetColumnShapeBoundingBox(Series target, Point world, CategoryAxisBase xAxis, NumericAxisBase yAxis, CategoryFrame currentFrame, int bucketSize, int firstBucket, Func<double[], double> getBucketValue);
        /// <summary>
        /// isNearestY switches the lookup mode, and getItemBase is a caller-supplied mapping from a
        /// point to an item.
        /// </summary>
        object GetItem(Series target, Point world, int bucketSize, Infragistics.IFastItemColumn<double> valueColumn, Axis xAxis, Axis yAxis, bool isNearestY, Func<Point, object> getItemBase);
    }

    /// <summary>
    /// GetScaledAngle and GetUnscaledAngle convert in opposite directions between unscaled and
    /// scaled angles.
    /// </summary>
    internal interface IAngleScaler
    {
        double GetScaledAngle(double unscaledAngle);
        double GetUnscaledAngle(double scaledAngle);
        /// <summary>
        /// Returns the angle range for a window rectangle through two out parameters rather than a
        /// return value.
        /// </summary>
        void GetMinMaxAngle(Rect windowRect, out double minAngle, out double maxAngle);
    }

    /// <summary>
    /// Bar series pair a numeric X axis with a category Y axis, the reverse of the horizontal
    /// proxies below, which take a category X axis and a numeric Y axis.
    /// </summary>
    internal interface IBarSeries
    {
        NumericXAxis XAxis { get; set; }
        CategoryYAxis YAxis { get; set; }
        CategoryMode GetPreferredCategoryMode();
    }

    /// <summary>
    /// Buckets are addressed by integer index and each one comes back as an array of doubles.
    /// </summary>
    internal interface IBucketizer
    {
        double[] GetBucket(int index);
        /// <summary>
        /// Variant of GetBucket whose values leave out unknowns; what counts as unknown is up to
        /// the implementer.
        /// </summary>
        double[] GetBucketWithoutUnknowns(int index);
        double GetErrorBucket(int index, Infragistics.IFastItemColumn<double> column);
        /// <summary>
        /// All four results come back through out parameters: first and last bucket index, bucket
        /// size and resolution.
        /// </summary>
        void GetBucketInfo(out int firstBucket, out int lastBucket, out int bucketSize, out double resolution);
    }

    /// <summary>
    /// Adds category geometry to IScaler; the size, center and offset methods all take the window,
    /// viewport and effective viewport rectangles.
    /// </summary>
    internal interface ICategoryScaler : IScaler
    {
        CategoryMode CategoryMode { get; }
        double GetCategorySize(Rect windowRect, Rect viewportRect, Rect effectiveViewportRect);
        /// <summary>
        /// Takes a mode-2 index, the same kind of value IIsCategoryBased exposes as
        /// CurrentMode2Index.
        /// </summary>
        double GetGroupCenter(int mode2Index, Rect windowRect, Rect viewportRect, Rect effectiveViewportRect);
        bool IsVertical { get; }
        /// <summary>
        /// The category mode arrives here as an int, while the CategoryMode property above is the
        /// enum type.
        /// </summary>
        double GetOffset(Rect windowRect, Rect viewportRect, Rect effectiveViewportRect, int seriesIndex, int categoryMode);
    }

    [ObfuscationPrefix("b$")]
    internal interface ICategorySeriesInteractionManager
    {
        object GetItem(Series target, Point world);
        /// <summary>
        /// Returns a whole index in sorted order, while GetExactItemIndex returns a fractional
        /// double index for the same world point.
        /// </summary>
        int GetItemIndexSorted(Series target, Point world);
        double GetExactItemIndex(Series target, Point world);
        int GetSortingCategoryBucketIndex(Series target, List<double[]> buckets, Point world);
        /// <summary>
        /// Both highlighting lookups receive the previously returned HighlightingInfo as prevValue,
        /// together with the item and the world point.
        /// </summary>
        HighlightingInfo GetSpecificMarkerHighlightingInfo(Series target, List<Marker> markers, List<double[]> buckets, object item, Point world, HighlightingInfo prevValue);
        HighlightingInfo GetSpecificHighlightingInfo(Series target, List<double[]> buckets, int firstBucket, int lastBucket, int bucketSize, object item, Point world, HighlightingInfo prevValue);
    }

    internal interface IDateTimeAxis
    {
        string DateTimeMemberPath { get; }
        /// <summary>
        /// The TSClientName attributes give StartCursor and ResetCursor the names StartTimeCursor
        /// and ResetTimeCursor where that attribute applies.
        /// </summary>
        [TSClientName("StartTimeCursor")]
        void StartCursor();
        [TSClientName("ResetTimeCursor")]
        void ResetCursor();
        CategoryMode PreferredCategoryMode(Series series);
    }

    /// <summary>
    /// Reads and writes the open, high, low, close and volume member paths, and sets axes, display
    /// type and category mode, on a price series passed in as a plain Series.
    /// </summary>
    internal interface IFinancialPriceSeriesProxy
    {
        void SetOpenMemberPath(Series priceSeries, string v);
        void SetHighMemberPath(Series priceSeries, string v);
        void SetLowMemberPath(Series priceSeries, string v);
        void SetCloseMemberPath(Series priceSeries, string v);
        void SetVolumeMemberPath(Series priceSeries, string v);
        void SetXAxis(Series priceSeries, CategoryAxisBase xAxis);
        void SetYAxis(Series priceSeries, NumericYAxis yAxis);
        void SetDisplayType(Series priceSeries, PriceDisplayType priceDisplayType);
        void SetCategoryMode(Series priceSeries, CategoryMode mode1);
        bool MatchesType(Series ss);
        string GetOpenMemberPath(Series financialSeries);
        string GetHighMemberPath(Series financialSeries);
        string GetLowMemberPath(Series financialSeries);
        string GetCloseMemberPath(Series financialSeries);
        string GetVolumeMemberPath(Series financialSeries);
    }

    internal interface IFlattener
    {
        IList<Point> Flatten(IList<Point> points, double resolution);
    }

    internal interface IFunnelLabelSizeDecider
    {
        /// <summary>
        /// The inner flag selects which of the two label placements the size is decided for.
        /// </summary>
        Size DecideLabelSize(SliceInfo sliceInfo, bool inner);
    }

    [WidgetIgnoreDepends("CaetegoryAxisBase")]
    internal interface IHasCategoryAxis
    {
        CategoryAxisBase CategoryAxis { get; }
        double GetOffsetValue();
        double GetCategoryWidth();
    }

    [WidgetIgnoreDepends("CategoryAxisBase")]
    internal interface IHasCategoryModePreference : IHasCategoryAxis
    {
        CategoryMode PreferredCategoryMode(CategoryAxisBase axis);
    }

    /// <summary>
    /// Hosts expose the preparer, period and orientation; IPreparesCategoryTrendline.PrepareLine
    /// receives the host itself as its first argument.
    /// </summary>
    internal interface IHasCategoryTrendline : IHasTrendline
    {
        IPreparesCategoryTrendline TrendlinePreparer { get; }
        int TrendLinePeriod { get; }
        bool IsVertical { get; }
    }

    internal interface IHasHighLowValueCategory
    {
        /// <summary>
        /// High and low values are exposed as read-only IList&lt;double&gt; columns;
        /// IHasSingleValueCategory below does the same for a single column.
        /// </summary>
        IList<double> HighColumn { get; }
        IList<double> LowColumn { get; }
    }

    internal interface IHasSingleValueCategory
    {
        IList<double> ValueColumn { get; }
    }

    internal interface IHasTrendline
    {
        TrendLineType TrendLineType { get; }
    }

    /// <summary>
    /// Public contract for chart-wide highlighting: StartHighlight and EndHighlight take a
    /// HighlightingInfo, Tick advances by a progress value and returns a bool, and the Max and Sum
    /// properties keep progress totals separately for series and for markers.
    /// </summary>
    public interface IHighlightingManager
    {
        void StartHighlight(HighlightingInfo info);
        void EndHighlight(HighlightingInfo info);
        void Clear();
        /// <summary>
        /// Builds highlighting info for a start-to-end index range of an items source along an
        /// index axis; isMarker selects the marker case.
        /// </summary>
        HighlightingInfo GetHighlightingInfo(Series owner, Infragistics.IFastItemsSource itemsSource, Axis indexAxis, int startIndex, int endIndex, bool isMarker);
        bool Tick(double progress);
        bool InProgress { get; set; }
        double MaxHighlightingProgress { get; set; }
        double SumHighlightingProgress { get; set; }
        double MaxMarkerHighlightingProgress { get; set; }
        double SumMarkerHighlightingProgress { get; set; }
        List<Series> DirtySeries { get; }
    }

    [ObfuscationPrefix("d$")]
    internal interface IHorizontalAnchoredCategorySeriesInteractionManager
    {
        /// <summary>
        /// getMarkerBoundingBox is a caller-supplied mapping from a marker index to its rectangle.
        /// </summary>
        Rect GetSeriesValueMarkerBoundingBox(Series series, List<Point> markers, Point world, Func<int, Rect> getMarkerBoundingBox);
        /// <summary>
        /// isFinger flags touch input, and snapPosition is passed alongside the raw position.
        /// </summary>
        bool TestAreaOver(Series target, NumericAxisBase valueAxis, Point position, Point snapPosition, bool isFinger);
        /// <summary>
        /// Both stroke-segment methods return an array of point arrays, one point array per
        /// segment, for the high and the low edge near a position.
        /// </summary>
        Point[][] GetHighStrokeSegments(Series target, List<double[]> buckets, int bucketSize, int firstBucket, Point position);
        Point[][] GetLowStrokeSegments(Series target, List<double[]> buckets, int bucketSize, int firstBucket, Point position);
    }

    internal interface IHorizontalAnchoredCategorySeriesProxy
    {
        bool MatchesType(Series series);
        void SetValueMemberPath(Series series, string valueMemberPath);
        void SetXAxis(Series series, CategoryAxisBase xAxis);
        void SetYAxis(Series series, NumericYAxis yAxis);
        void SetCategoryMode(Series series, CategoryMode mode1);
    }

    /// <summary>
    /// Range counterpart of the anchored proxy above: high and low paths replace the single value
    /// path, and there is no category mode setter.
    /// </summary>
    internal interface IHorizontalRangeCategorySeriesProxy
    {
        bool MatchesType(Series series);
        void SetHighMemberPath(Series series, string highMemberPath);
        void SetLowMemberPath(Series series, string lowMemberPath);
        void SetXAxis(Series series, CategoryAxisBase xAxis);
        void SetYAxis(Series series, NumericYAxis yAxis);
    }

    /// <summary>
    /// Besides paths and axes, sets the negative brush, the display type and five period settings;
    /// HandleCustomIndicatorEvent passes an EventHandler for the indicator.
    /// </summary>
    internal interface IIndicatorProxy
    {
        void SetXAxis(Series indicator, CategoryAxisBase categoryAxisBase);
        void SetYAxis(Series indicator, NumericYAxis numericYAxis);
        void SetOpenMemberPath(Series indicator, string p);
        void SetHighMemberPath(Series indicator, string p);
        void SetLowMemberPath(Series indicator, string p);
        void SetCloseMemberPath(Series indicator, string p);
        void SetVolumeMemberPath(Series indicator, string p);
        void SetNegativeBrush(Series indicator, Brush brush);
        void SetDisplayType(Series indicator, IndicatorDisplayType indicatorDisplayType);
        bool MatchesType(Series series);
        void SetPeriodOverride(Series series, int indicatorPeriod);
        void SetSmoothingPeriod(Series series, int indicatorSmoothingPeriod);
        void SetShortPeriod(Series series, int indicatorShortPeriod);
        void SetLongPeriod(Series series, int indicatorLongPeriod);
        void SetSignalPeriod(Series series, int indicatorSignalPeriod);
        void HandleCustomIndicatorEvent(Series indicator, EventHandler<EventArgs> handler);
    }

    /// <summary>
    /// Gathers what category-based series share with their helpers: the category and Y scalers, the
    /// bucketizer, the current category mode and mode-2 index, flags for marker fidelity and
    /// possible unknown values, and a collision detector from ProvideCollisionDetector.
    /// </summary>
    internal interface IIsCategoryBased
    {
        CategoryMode CurrentCategoryMode { get; }
        ICategoryScaler Scaler { get; }
        IScaler YScaler { get; }
        IBucketizer Bucketizer { get; }
        int CurrentMode2Index { get; }
        bool UseHighMarkerFidelity { get; }
        bool MayContainUnknowns { get; }
        Util.IDetectsCollisions ProvideCollisionDetector();
    }

    internal interface IItemProvider
    {
        /// <summary>
        /// Random access by index, paired with Count.
        /// </summary>
        object GetItem(int index);
        int Count { get; }
    }

    internal interface INumberAbbreviator
    {
        string Abbreviate(double num);
    }

    public interface IOuterLabelWidthDecider
    {
        /// <summary>
        /// Public hook that returns one width for a whole column of label info objects.
        /// </summary>
        double DecideWidth(Util.ObjectColumn labelinfos);
    }

    internal interface IOverlayProxy
    {
        void SetXAxis(Series overlay, CategoryAxisBase xAxis);
        void SetYAxis(Series overlay, NumericYAxis yAxis);
        void SetOpenMemberPath(Series overlay, string v);
        void SetHighMemberPath(Series overlay, string v);
        void SetLowMemberPath(Series overlay, string v);
        void SetCloseMemberPath(Series overlay, string v);
        void SetVolumeMemberPath(Series overlay, string v);
        bool MatchesType(Series series);
        void SetMultiplier(Series series, double indicatorMultiplier);
    }

    /// <summary>
    /// Geometry of a polar or radial render pass: length range, center, angle range, crossing angle
    /// in radians and an effective maximum.
    /// </summary>
    internal interface IPolarRadialRenderingParameters
    {
        double MinLength { get; set; }
        double MaxLength { get; set; }
        Point Center { get; set; }
        double MinAngle { get; set; }
        double MaxAngle { get; set; }
        double CrossingAngleRadians { get; set; }
        double EffectiveMaximum { get; set; }
    }

    internal interface IPreparesCategoryTrendline
    {
        void PrepareLine(IHasCategoryTrendline trendlineHost, PreparationParams p, ValuesHolder h, double offset);
        /// <summary>
        /// Receives the output point list with the value column, trendline type, period and
        /// resolution settings, and converts X and Y through the two scaling callbacks.
        /// </summary>
        void PrepareLineCore(List<Point> flattenedPoints, TrendLineType trendLineType, IList<double> valueColumn, int period, Func<double, double> GetScaledXValue, Func<double, double> GetScaledYValue, TrendResolutionParams trendResolutionParams);
    }

    public interface IProactiveTooltipContent
    {
        /// <summary>
        /// Receives the updated data context object of the tooltip content.
        /// </summary>
        void DataContextUpdated(object dataContext);
    }

    /// <summary>
    /// The TreatAsPX attributes mark the scaled side of each single-value conversion;
    /// GetUnscaledValue and GetScaledValue convert in opposite directions under the same
    /// ScalerParams.
    /// </summary>
    [ObfuscationPrefix("j$")]
    internal interface IScaler
    {
        double GetUnscaledValue([TreatAsPX] double scaledValue, ScalerParams p);
        [TreatAsPX]
        double GetScaledValue(double unscaledValue, ScalerParams p);
        /// <summary>
        /// The list variants return nothing and work on count entries starting at startIndex of the
        /// lists passed in; the bucket variant also takes the indices of the bucket entries to
        /// scale.
        /// </summary>
        void GetScaledBucketValueList(IList<double[]> unscaledValues, IList<int> bucketIndices, int startIndex, int count, ScalerParams p);
        void GetScaledValueList(IList<double> unscaledValues, int startIndex, int count, ScalerParams p);
        void GetUnscaledValueList(IList<double> scaledValues, int startIndex, int count, ScalerParams p);
        /// <summary>
        /// Reports whether the scale runs in the reverse direction.
        /// </summary>
        bool IsInverted { get; }
    }

    /// <summary>
    /// Bundles hit testing, value lookup, highlighting, mouse input, tooltips and alternate views
    /// for series; every member that acts on a series takes it as the first argument, and lookups
    /// take callbacks such as getExactUnsortedIndex that map a world point to a fractional index.
    /// </summary>
    [ObfuscationPrefix("a$")]
    internal interface ISeriesInteractionManager
    {
        double GetDistanceToIndexHelper(Series target, Point world, int index, Axis axis, ScalerParams scalerParams, double offset, int count, Func<Point, double> getExactUnsortedIndex);
        double GetSeriesValueHelper(Series target, IList<double> column, Point world, Axis axis, ScalerParams pars, double offset, Func<Point, double> getExactUnsortedIndex, bool useInterpolation, bool skipUnknowns);
        /// <summary>
        /// Takes the sorted prevItem and nextItem together with their unsorted counterparts, with
        /// isSorting flagging the sorting case.
        /// </summary>
        double GetInterpolatedSeriesValue(Series target, double p, IList<double> column, int prevItem, int nextItem, int unsortedPrevItem, int unsortedNextItem, double offset, bool isSorting);
        int GetPreviousOrExactIndexHelper(Series target, Point world, bool skipUnknowns, Axis indexAxis, Func<Point, double> getExactUnsortedIndex, IList<double> valueColumn);
        bool TestHighLowStrokeOver(Series target, Point position, bool isFinger);
        double[][] GetMatchingBuckets(Series target, CategoryAxisBase categoryAxis, List<double[]> buckets, int bucketSize, int firstBucket, Point world, bool skipUnknowns);
        bool TestNearStroke(Series series, Point position, bool isFinger, PathGeometry pathData1);
        bool TestOverPoly(Series series, Point position, PathGeometry pathData1);
        int GetNextOrExactIndexHelper(Series series, Point world, bool skipUnknowns, Axis indexAxis, Func<Point, double> getExactUnsortedIndex, IList<double> valueColumn);
        double GetExactUnsortedItemIndexHelper(Series series, Point world, Axis axis);
        bool TestShapesOver(Series target, Point position, bool isFinger);
        /// <summary>
        /// The three callbacks supply the series value at a point and the previous and next
        /// indices; their bool arguments line up with the useInterpolation and skipUnknowns flags.
        /// </summary>
        Point GetSeriesValuePositionHelper(Series target, Point world, bool useInterpolation, bool skipUnknowns, double offset, Axis valueAxis, Axis indexAxis, Func<Point, bool, bool, double> getSeriesValue, Func<Point, bool, int> getPrevious, Func<Point, bool, int> getNext);
        void ModifyHighlights(Series target, object item, Point world, bool directlyOver, bool leaving);
        Brush ApplyHighlightingColor(Series target, HighlightingInfo info, Brush actualRenderOutline);
        /// <summary>
        /// The mouse handlers all take the target series, the point, the event source and a data
        /// object.
        /// </summary>
        void OnMouseEnter(Series target, Point pt, object source, object data);
        void SimulateHover(Series target, Point point);
        void OnMouseMove(Series target, Point point, object source, object data);
        void OnMouseLeave(Series target, Point pt, object p, object data);
        void OnLeftButtonDown(Series target, Point pt, object source, object data);
        void OnMouseLeftButtonUp(Series target, Point pt, object source, object data);
        void OnLostMouseCapture(Series target, Point pt, object source, object data);
        void OnRightButtonDown(Series target, Point pt, object source, object data);
        void OnRightButtonUp(Series target, Point pt, object source, object data);
        bool IsMouseLeaveDeferred { get; }
        object LastHoverItem { get; }
        void UpdateToolTipValue(Series target, object toolTip);
        /// <summary>
        /// ShowToolTip receives an add callback, so the caller decides where the tooltip object is
        /// placed.
        /// </summary>
        void ShowToolTip(Series target, Point pt, Action<object> @add);
        void HideTooltip(Series target);
        void RemoveToolTipFromCurrentParent(Series target);
        bool MouseIsOver { get; }
        /// <summary>
        /// Alternate views are keyed by a string identifier, the same identifier
        /// EnsureAlternateView and RemoveAlternateView take.
        /// </summary>
        Dictionary<string, SeriesView> AlternateViews { get; }
        void EnsureAlternateView(Series target, Rect viewportRect, Rect windowRect, string viewIdentifier, double effectiveScalingRatio);
        void RemoveAllAlternateViews(Series target, Infragistics.Controls.SeriesViewer oldViewer);
        void RemoveAlternateView(Series target, string viewIdentifier, Infragistics.Controls.SeriesViewer seriesViewer);
    }

    /// <summary>
    /// Handles drag, pinch, zoom, contact, key, wheel and double-tap input for a SeriesViewer
    /// passed in, plus tile-zoom cache handling and crosshair rendering, and exposes the
    /// highlighting manager.
    /// </summary>
    [ObfuscationPrefix("f$")]
    internal interface ISeriesViewerInteractionManager
    {
        void OnStateChanged(Infragistics.Controls.SeriesViewer seriesViewer);
        void OnDragDelta(Infragistics.Controls.SeriesViewer seriesViewer, Point point);
        void OnPlotAreaHold(Infragistics.Controls.SeriesViewer seriesViewer, Point pt);
        void OnDragStarted(Infragistics.Controls.SeriesViewer seriesViewer, Point pt, bool isFinger);
        void OnDragCompleted(Infragistics.Controls.SeriesViewer seriesViewer, Point point);
        void OnZoomStart(Infragistics.Controls.SeriesViewer seriesViewer);
        void OnPinchStarted(Infragistics.Controls.SeriesViewer target, Point point);
        void OnZoomStarted(Infragistics.Controls.SeriesViewer target, Point point, double deltaScaleX, double deltaScaleY, double isoDeltaScale);
        void OnPinchDelta(Infragistics.Controls.SeriesViewer target, double p, Point anchor);
        void OnZoomDelta(Infragistics.Controls.SeriesViewer target, Point p, double deltaScaleX, double deltaScaleY, double isoDeltaScale);
        void OnManipulationStarted(Infragistics.Controls.SeriesViewer target, Point point);
        void OnPinchCompleted(Infragistics.Controls.SeriesViewer target, double p, Point anchor);
        void OnGestureCompleted(Infragistics.Controls.SeriesViewer target, Point pt);
        void OnZoomCompleted(Infragistics.Controls.SeriesViewer target, Point pt, double scaleDeltaX, double scaleDeltaY, double isoScaleDelta);
        void OnContactStarted(Infragistics.Controls.SeriesViewer target, Point pt, bool isFinger);
        void OnZoomPanInteractionStarting(Infragistics.Controls.SeriesViewer target);
        void OnZoomPanInteractionEnding(Infragistics.Controls.SeriesViewer target);
        void StartTiledZoomIfNecessary(Infragistics.Controls.SeriesViewer target);
        void EndTiledZoomIfRunning(Infragistics.Controls.SeriesViewer target);
        void ClearTileZoomCache(Infragistics.Controls.SeriesViewer target);
        void OnContactMoved(Infragistics.Controls.SeriesViewer target, Point pt, bool isFinger);
        void OnContactCompleted(Infragistics.Controls.SeriesViewer seriesViewer, Point pt, bool isFinger);
        void RenderCrosshairs(Infragistics.Controls.SeriesViewer seriesViewer);
        void OnPreferHigherResolutionTilesChanged(Infragistics.Controls.SeriesViewer target);
        /// <summary>
        /// OnKeyDown and OnMouseWheel return a bool to the caller, unlike the other input handlers.
        /// </summary>
        bool OnKeyDown(Infragistics.Controls.SeriesViewer target, Key key);
        bool OnMouseWheel(Infragistics.Controls.SeriesViewer target, Point pt, double delta);
        void OnDoubleTap(Infragistics.Controls.SeriesViewer target, Point pt);
        void DeferredClearOfTileZoomCache(Infragistics.Controls.SeriesViewer model);
        void ClearVisibleTiles(Infragistics.Controls.SeriesViewer target);
        /// <summary>
        /// Takes no viewer argument, unlike the other members, and returns the drag state as a
        /// Rect.
        /// </summary>
        Rect GetDragState();
        IHighlightingManager HighlightingManager { get; }
    }

    internal interface IShortPeriodLongPeriod
    {
        int ShortPeriod { get; set; }
        int LongPeriod { get; set; }
    }

    [ObfuscationPrefix("i$")]
    internal interface ISortingAxis
    {
        /// <summary>
        /// SortedIndices lists item positions in sorted order, while
        /// GetExactUnsortedIndexClosestToUnscaledValue returns a fractional index in unsorted
        /// order.
        /// </summary>
        List<int> SortedIndices { get; }
        int GetFirstVisibleIndex(Rect windowRect, Rect viewportRect, Rect effectiveViewport, Rect contentViewport);
        int GetLastVisibleIndex(Rect windowRect, Rect viewportRect, Rect effectiveViewport, Rect contentViewport);
        double GetUnscaledValueAt(int index);
        int GetIndexClosestToUnscaledValue(double unscaledValue);
        double GetExactUnsortedIndexClosestToUnscaledValue(double unscaledValue);
        void NotifyDataChanged();
        bool IsDateTime { get; }
        void EnsureActualMinimumAndMaximum();
    }

    /// <summary>
    /// Tile position and size are doubles here, while ITileZoomTileInfo keeps zoom level and X and
    /// Y position as ints.
    /// </summary>
    public interface ITileZoomTile
    {
        ITileZoomTileInfo Info { get; set; }
        void Touch();
        object Content { get; set; }
        double XPosition { get; set; }
        double Width { get; set; }
        double YPosition { get; set; }
        double Height { get; set; }
        int ID { get; set; }
    }

    public interface ITileZoomTileInfo
    {
        int ZoomLevel { get; set; }
        int XPosition { get; set; }
        int YPosition { get; set; }
        /// <summary>
        /// Redeclares ToString so the contract names it explicitly.
        /// </summary>
        string ToString();
    }

    /// <summary>
    /// Exposes the actual and visible date range of an axis and maps a selection start and end to a
    /// window rectangle; ActualRangeChanged is raised through an AxisRangeChangedEventHandler.
    /// </summary>
    internal interface ITimeRangeSelectorAxis
    {
        DateTime ActualMinimumValue { get; }
        DateTime ActualMaximumValue { get; }
        DateTime VisibleMinimum { get; }
        DateTime VisibleMaximum { get; }
        Rect GetWindowRectForSelection(DateTime selectionStart, DateTime selectionEnd);
        event AxisRangeChangedEventHandler ActualRangeChanged;
    }

    /// <summary>
    /// Exposes a trendline Polyline that is attached to a canvas for a series, rasterized from
    /// point lists with or without a Clipper, and cleared, reset or detached; DataUpdated and
    /// PropertyUpdated take item-source and property changes, and the latter returns a bool.
    /// </summary>
    [ObfuscationPrefix("g$")]
    internal interface ITrendLineManager
    {
        TrendLineManagerType ManagerType { get; }
        Polyline TrendPolyline { get; }
        void RasterizeTrendLine(List<Point> trendPoints);
        void RasterizeTrendLine(List<Point> trendPoints, Infragistics.Clipper clipper);
        void AttachPolyLine(Canvas rootCanvas, Series owner);
        void Detach();
        void ClearPoints();
        void Reset();
        void DataUpdated(Infragistics.FastItemsSourceEventAction action, int position, int count, string propertyName);
        bool PropertyUpdated(object sender, string propertyName, object oldValue, object newValue);
    }

    /// <summary>
    /// Settable trendline brush, thickness, type and period for a series.
    /// </summary>
    internal interface ITrendLineSeries
    {
        Brush TrendLineBrush { get; set; }
        double TrendLineThickness { get; set; }
        TrendLineType TrendLineType { get; set; }
        int TrendLinePeriod { get; set; }
    }
}
