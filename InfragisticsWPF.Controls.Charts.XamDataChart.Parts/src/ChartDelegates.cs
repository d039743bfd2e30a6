/*
 * Declares the delegate types the chart uses for its public events and for the callbacks its axes
 * and series pass around. The public event delegates follow the usual shape of a sender plus an
 * event-args object, for cursor, mouse, pointer, contour, financial, funnel-slice and hole-size
 * notifications. The internal delegates work from axis rendering parameters to create them, set
 * crossing values, place labels or report snapping intervals, or they map items and indices to
 * labels, item arrays and group centers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Infragistics.Controls.Charts
{
    /// <summary>
    /// Takes four rectangles in a fixed order (viewport, window, effective viewport, content
    /// viewport) and returns an axis rendering-parameters object, so an implementation must not
    /// swap these arguments.
    /// </summary>
    internal delegate AxisRenderingParametersBase CreateRenderingParamsHandler(Rect viewportRect, Rect windowRect, Rect effectiveViewportRect, Rect contentViewport);

    public delegate void CustomContourValueResolverEventHandler(object sender, CustomContourValueResolverEventArgs e);

    [XamWidget]
    [WFWidget("CursorEventHandler")]
    public delegate void DataChartCursorEventHandler(object sender, ChartCursorEventArgs e);

    [XamWidget]
    [WFWidget("MouseButtonEventHandler")]
    public delegate void DataChartMouseButtonEventHandler(object sender, DataChartMouseButtonEventArgs e);

    [XamWidget]
    [WFWidget("MouseEventHandler")]
    public delegate void DataChartMouseEventHandler(object sender, ChartMouseEventArgs e);

    internal delegate void DetermineCrossingValueHandler(AxisRenderingParametersBase p);

    [DontObfuscate]
    [WFWidget]
    [XamWidget]
    public delegate void DomainChartSeriesPointerEventHandler(object sender, DomainChartSeriesPointerEventArgs args);

    [EditorBrowsable(EditorBrowsableState.Never)]
    [XamWidget]
    [WFWidget]
    public delegate void FinancialEventHandler(object sender, FinancialEventArgs e);

    [XamWidget]
    [WFWidget]
    public delegate void FunnelSliceClickedEventHandler(object sender, FunnelSliceClickedEventArgs args);

    [XamWidget]
    [WFWidget]
    public delegate object[] GetCategoryItemsHandler(int orderedStartIndex, int orderedEndIndex);

    /// <summary>
    /// Needs the window, viewport and effective viewport along with the index, so the center it
    /// returns can depend on zoom and plot size.
    /// </summary>
    [XamWidget]
    public delegate double GetGroupCenterHandler(int index, Rect window, Rect viewport, Rect effectiveViewport);

    internal delegate object GetLabelForItemHandler(object item);

    internal delegate LabelPosition GetLabelLocationHandler(AxisRenderingParametersBase p, double value);

    /// <summary>
    /// Returns nothing directly; the interval, the count of minor steps and the first and last
    /// values all come back through out parameters, read from the given rendering parameters.
    /// </summary>
    internal delegate void GetSnapperInfoStrategy(AxisRenderingParametersBase renderingParams, out double interval, out int minorCount, out int first, out int last);

    /// <summary>
    /// Unlike GetGroupCenterHandler it receives no window or viewport rectangles, only the index.
    /// </summary>
    [XamWidget]
    public delegate double GetUnscaledGroupCenterHandler(int index);

    [EditorBrowsable(EditorBrowsableState.Never)]
    [WFWidget]
    [XamWidget]
    public delegate void HoleDimensionsChangedEventHandler(object sender, HoleDimensionsChangedEventArgs e);
}
