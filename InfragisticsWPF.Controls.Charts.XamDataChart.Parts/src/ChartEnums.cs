/*
 * Defines the chart's public option enums: how overlapping labels are avoided, how a color scale
 * blends colors, how consolidated items are hit-tested and positioned, which error bars are drawn,
 * how funnel slices are sized, where the grid is layered relative to series, and how highlighting
 * picks its target and animates.
 */
using System.Runtime.CompilerServices;

namespace Infragistics.Controls.Charts
{
    [DontHide]
    [XamWidget]
    [WFWidget]
    public enum CollisionAvoidanceType
    {
        None,
        Omit,
        Fade,
        OmitAndShift,
        FadeAndShift
    }

    public enum ColorScaleInterpolationMode
    {
        Select,
        InterpolateRGB,
        InterpolateHSV
    }

    [DontHide]
    [XamWidget]
    [WFWidget]
    public enum ConsolidatedItemHitTestBehavior
    {
        Basic,
        NearestY
    }

    [XamWidget]
    [WFWidget]
    public enum ConsolidatedItemsPosition
    {
        Minimum,
        Maximum,
        Median,
        RelativeMinimum,
        RelativeMaximum
    }

    [DontHide]
    [WFWidget]
    public enum EnableErrorBars
    {
        None,
        Both,
        Positive,
        Negative
    }

    [DontHide]
    [TSWidget]
    [XamWidget]
    [WFWidget]
    public enum FunnelSliceDisplay
    {
        Uniform,
        Weighted
    }

    [DontHide]
    [XamWidget]
    [WFWidget]
    public enum GridMode
    {
        None,
        BeforeSeries,
        BehindSeries
    }

    [DontHide]
    [WFWidget]
    public enum HighlightingMode
    {
        Closest,
        DirectlyOver
    }

    [JSDontObfuscate]
    [DontHide]
    [XamWidget]
    [WFWidget]
    public enum HighlightingState
    {
        /// <summary>
        /// The members keep the names Out and In in code, while the ClientName attributes give them
        /// the names outward and inward.
        /// </summary>
        [ClientName("outward")]
        Out,
        [ClientName("inward")]
        In,
        Static
    }
}
