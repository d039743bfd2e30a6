/*
 * Implements a WPF panel that overlays children on a full area, placing each by attached
 * properties rather than by child order. An optional status child, marked by UserStatusDock, is
 * docked to the top or bottom edge first, and the rest of the panel's area is then shared by the
 * other children. Corner children are stacked sideways from their corner, and centered children
 * are stacked vertically inside the gap the corners leave. SizeType chooses whether a child keeps
 * its desired size or takes a fraction of the area, optionally kept square. Arrange writes
 * MaxHeight on content-sized corner children, so each arrange pass constrains the next measure.
 */
using GARVATRO;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GARVATRO
{
    public class FullscreenLayout : Panel
    {
        #region Attached Properties

        /// <summary>
        /// Marks a child as the status element. Any value other than dtNone excludes it from corner
        /// and center placement. dtTop docks it at the top, and every other non-none value docks it
        /// at the bottom.
        /// </summary>
        public static readonly DependencyProperty UserStatusDockProperty = DependencyProperty.RegisterAttached("UserStatusDock", typeof(FullscreenUserStatusDockType), typeof(FullscreenLayout), new FrameworkPropertyMetadata(FullscreenUserStatusDockType.dtNone, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
        public static void SetUserStatusDock(UIElement element, FullscreenUserStatusDockType value)
        {
            element.SetValue(UserStatusDockProperty, value);
        }
        public static FullscreenUserStatusDockType GetUserStatusDock(UIElement element)
        {
            return (FullscreenUserStatusDockType)element.GetValue(UserStatusDockProperty);
        }

        /// <summary>
        /// Selects which corner or center band a non-status child is placed in during
        /// ArrangeOverride.
        /// </summary>
        public static readonly DependencyProperty DockTypeProperty = DependencyProperty.RegisterAttached("DockType", typeof(FullscreenLayoutDockType), typeof(FullscreenLayout), new FrameworkPropertyMetadata(FullscreenLayoutDockType.dtNone, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
        public static void SetDockType(UIElement element, FullscreenLayoutDockType value)
        {
            element.SetValue(DockTypeProperty, value);
        }
        public static FullscreenLayoutDockType GetDockType(UIElement element)
        {
            return (FullscreenLayoutDockType)element.GetValue(DockTypeProperty);
        }

        /// <summary>
        /// Chooses how a child is sized: stByContent uses its desired size, stByLayout uses
        /// WidthLayout/HeightLayout fractions, and stByLayoutSquared derives a square side from one
        /// of the fractions.
        /// </summary>
        public static readonly DependencyProperty SizeTypeProperty = DependencyProperty.RegisterAttached("SizeType", typeof(FullscreenLayoutSizeType), typeof(FullscreenLayout), new FrameworkPropertyMetadata(FullscreenLayoutSizeType.stByContent, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
        public static void SetSizeType(UIElement element, FullscreenLayoutSizeType value)
        {
            element.SetValue(SizeTypeProperty, value);
        }
        public static FullscreenLayoutSizeType GetSizeType(UIElement element)
        {
            return (FullscreenLayoutSizeType)element.GetValue(SizeTypeProperty);
        }

        /// <summary>
        /// Width as a fraction of the available width, e.g. 0.25 gives a quarter. The default -1
        /// and any value of zero or less mean no fraction is set.
        /// </summary>
        public static readonly DependencyProperty WidthLayoutProperty = DependencyProperty.RegisterAttached("WidthLayout", typeof(double), typeof(FullscreenLayout), new FrameworkPropertyMetadata(-1.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
        public static void SetWidthLayout(UIElement element, double value)
        {
            element.SetValue(WidthLayoutProperty, value);
        }
        public static double GetWidthLayout(UIElement element)
        {
            return (double)element.GetValue(WidthLayoutProperty);
        }

        /// <summary>
        /// Height as a fraction of the available height. It follows the same rule as WidthLayout:
        /// only values above zero are applied.
        /// </summary>
        public static readonly DependencyProperty HeightLayoutProperty = DependencyProperty.RegisterAttached("HeightLayout", typeof(double), typeof(FullscreenLayout), new FrameworkPropertyMetadata(-1.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
        public static void SetHeightLayout(UIElement element, double value)
        {
            element.SetValue(HeightLayoutProperty, value);
        }
        public static double GetHeightLayout(UIElement element)
        {
            return (double)element.GetValue(HeightLayoutProperty);
        }
        #endregion


        /// <summary>
        /// Caps for stByLayoutSquared children. A square side derived from a width fraction may not
        /// exceed 40% of the height, and one derived from a height fraction may not exceed 40% of
        /// the width.
        /// </summary>
        const double MAX_WIDTH = 0.4;
        const double MAX_HEIGHT = 0.4;
        #region Layout overrides
        /// <summary>
        /// Measures every child, including collapsed and status children, against a constraint
        /// derived from its SizeType. Returns the whole available size, so the panel always claims
        /// all the space it is offered.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                // stByContent children keep these values and are measured against the full
                // available size.
                double width = availableSize.Width;
                double height = availableSize.Height;
                switch (GetSizeType(child))
                {
                // Each axis is scaled independently. An axis whose fraction is zero or less falls
                // back to the full available extent.
                case FullscreenLayoutSizeType.stByLayout:                    
                    width = GetWidthLayout(child);
                    if (width > 0)
                    {
                        width = availableSize.Width * width;
                    }
                    else
                    {
                        width = availableSize.Width;
                    }
                    height = GetHeightLayout(child);
                    if (height > 0)
                    {
                        height = availableSize.Height * height;
                    }
                    else
                    {
                        height = availableSize.Height;
                    }
                    break;
                // The width fraction takes precedence over the height fraction. Example: with
                // 1000x600 available and WidthLayout 0.5, the side is 500, which exceeds
                // 600*0.4=240, so the child is measured as 240x240.
                case FullscreenLayoutSizeType.stByLayoutSquared:
                    width = GetWidthLayout(child);
                    height = GetHeightLayout(child);
                    if (width > 0)
                    {
                        width = availableSize.Width * width;
                        height = width;
                        if (height > availableSize.Height * MAX_HEIGHT)
                        {
                            height = availableSize.Height * MAX_HEIGHT;
                            width = height;
                        }
                    }
                    else if (height > 0)
                    {
                        height = availableSize.Height * height;
                        width = height;
                        if (width > availableSize.Width * MAX_WIDTH)
                        {
                            width = availableSize.Width * MAX_WIDTH;
                            height = width;
                        }
                    }
                    else
                    {
                        // With neither fraction set, the square rule does not apply and the child
                        // gets the whole area.
                        width = availableSize.Width;
                        height = availableSize.Height;
                    }
                    break;
                case FullscreenLayoutSizeType.stByContent:
                    break;
                }

                // The constraint only limits the desired size. ArrangeOverride recomputes the
                // final rectangle itself.
                child.Measure(new Size(width, height));
            }

            return availableSize;
        }

        /// <summary>
        /// Arranges children in a fixed order of passes. First the status child shrinks the working
        /// rectangle r. Then corner children are stacked and their extents are recorded. Next,
        /// MaxHeight limits are set from the opposite corners. Finally, center children are placed
        /// in the remaining gap. Later passes read totals from earlier ones, so the order must be
        /// kept.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // r starts as the whole panel at the origin and is reduced to the area left after the
            // status child. Its X stays 0, which the center pass relies on when it omits r.X.
            Rect r = new Rect(finalSize);
            foreach (UIElement child in Children)
            {
                // Only the first child with a status dock is handled, because every path below
                // breaks out of the loop. If that child is collapsed, no space is reserved and
                // later status children are not examined.
                if (GetUserStatusDock(child) != FullscreenUserStatusDockType.dtNone)
                {
                    if (child.Visibility == Visibility.Collapsed)
                    {
                        break;
                    }

                    // The top-docked status child spans the full width at its desired height. The
                    // working area then starts below it, e.g. a 40-high bar in a 600-high panel
                    // leaves r at Y=40, Height=560.
                    if (GetUserStatusDock(child) == FullscreenUserStatusDockType.dtTop)
                    {
                        child.Arrange(new Rect(0, 0, finalSize.Width, child.DesiredSize.Height));
                        r.Y = child.DesiredSize.Height;
                        r.Height = finalSize.Height - r.Y;
                        break;
                    }

                    // Any non-top status dock is placed at the bottom edge. The working area keeps
                    // Y=0 and loses the child's height.
                    child.Arrange(new Rect(0, finalSize.Height - child.DesiredSize.Height, finalSize.Width, child.DesiredSize.Height));  
                    r.Height = finalSize.Height - child.DesiredSize.Height;

                    break;
                }
            }

            // Running totals of width used by each corner stack. They position the next child in
            // that corner, and the center pass uses them to find the free gap.
            double horzStackWidth = 0;
            double horzStackAlignRightWidth = 0;
            double horzStackBottomWidth = 0;
            double horzStackAlignRightBottomWidth = 0;

            // Tallest child in each corner, used by the MaxHeight pass so that a corner's content
            // does not overlap the opposite vertical corner.
            double maxTopLeftHeight = 0;
            double maxTopRightHeight = 0;
            double maxBottomLeftHeight = 0;
            double maxBottomRightHeight = 0;

            foreach (UIElement child in Children)
            {
                if ((GetUserStatusDock(child) == FullscreenUserStatusDockType.dtNone) && (child.Visibility != Visibility.Collapsed))
                {
                    FullscreenLayoutDockType dockType = GetDockType(child);
                    double childW = child.DesiredSize.Width;
                    double childH = child.DesiredSize.Height;
                    // Same sizing rules as MeasureOverride, but fractions apply to r (the area
                    // left after the status child) and unset fractions fall back to the desired
                    // size rather than the full area. The rule is repeated in the center pass, so
                    // every copy must change together or arranged sizes will disagree.
                    switch (GetSizeType(child))
                    {
                    case FullscreenLayoutSizeType.stByLayout:
                        childW = GetWidthLayout(child);
                        if (childW > 0)
                        {
                            childW = r.Width * childW;
                        }
                        else
                        {
                            childW = child.DesiredSize.Width;
                        }
                        childH = GetHeightLayout(child);
                        if (childH > 0)
                        {
                            childH = r.Height * childH;
                        }
                        else
                        {
                            childH = child.DesiredSize.Height;
                        }
                        break;
                    case FullscreenLayoutSizeType.stByLayoutSquared:
                        childW = GetWidthLayout(child);                        
                        childH = GetHeightLayout(child);
                        if (childW > 0)
                        {
                            childW = r.Width * childW;
                            childH = childW;
                            if (childH > r.Height * MAX_HEIGHT)
                            {
                                childH = r.Height * MAX_HEIGHT;
                                childW = childH;
                            }
                        }
                        else if (childH > 0)
                        {
                            childH = r.Height * childH;
                            childW = childH;
                            if (childW > r.Width * MAX_WIDTH)
                            {
                                childW = r.Width * MAX_WIDTH;
                                childH = childW;
                            }
                        }
                        else
                        {
                            childW = child.DesiredSize.Width;
                            childH = child.DesiredSize.Height;
                        }
                        break;
                    case FullscreenLayoutSizeType.stByContent:
                        break;
                    }

                    // Children in the same corner are laid side by side in child order. Left
                    // corners grow rightwards from r.X, and right corners grow leftwards from the
                    // right edge.
                    switch (dockType)
                    {
                    case FullscreenLayoutDockType.dtTopLeft:
                        child.Arrange(new Rect(horzStackWidth + r.X, r.Y, childW, childH));
                        if (childH > maxTopLeftHeight)
                        {
                            maxTopLeftHeight = childH;
                        }
                        horzStackWidth = horzStackWidth + childW;

                        break;
                    // The offset subtracts both this child's width and the widths already stacked.
                    // Example: r.Width 1000 with an existing 100-wide child gives a 150-wide child
                    // X=750.
                    case FullscreenLayoutDockType.dtTopRight:
                        child.Arrange(new Rect(r.X + r.Width - childW - horzStackAlignRightWidth, r.Y, childW, childH));
                        if (childH > maxTopRightHeight)
                        {
                            maxTopRightHeight = childH;
                        }
                        horzStackAlignRightWidth = horzStackAlignRightWidth + childW;

                        break;
                    // Bottom corners align each child's bottom edge with the bottom of r, so
                    // children of different heights share a baseline.
                    case FullscreenLayoutDockType.dtBottomLeft:
                        child.Arrange(new Rect(horzStackBottomWidth + r.X, r.Y + r.Height - childH, childW, childH));
                        if (childH > maxBottomLeftHeight)
                        {
                            maxBottomLeftHeight = childH;
                        }
                        horzStackBottomWidth = horzStackBottomWidth + childW;

                        break;
                    case FullscreenLayoutDockType.dtBottomRight:
                        child.Arrange(new Rect(r.X + r.Width - childW - horzStackAlignRightBottomWidth, r.Y + r.Height - childH, childW, childH));
                        if (childH > maxBottomRightHeight)
                        {
                            maxBottomRightHeight = childH;
                        }
                        horzStackAlignRightBottomWidth = horzStackAlignRightBottomWidth + childW;

                        break;
                    default:
                        break;
                    }
                }
            }

            // Only content-sized corner children are limited, because layout-sized ones already
            // take their height from fractions. Each child's height is capped to what the opposite
            // corner in the same column leaves free.
            foreach (UIElement child in Children)
            {
                // set max height
                if ((GetUserStatusDock(child) == FullscreenUserStatusDockType.dtNone) && (child.Visibility != Visibility.Collapsed))
                {
                    FullscreenLayoutDockType dockType = GetDockType(child);
                    if (GetSizeType(child) == FullscreenLayoutSizeType.stByContent)
                    {
                        switch (dockType)
                        {
                        // Example: r.Height 600, tallest bottom-left child 150 and a bottom margin
                        // of 10 give MaxHeight 440. Math.Max keeps the result from going negative
                        // when the corners already overlap.
                        case FullscreenLayoutDockType.dtTopLeft:
                            (child as FrameworkElement).MaxHeight = Math.Max(0, r.Height - maxBottomLeftHeight - (child as FrameworkElement).Margin.Bottom);
                            break;
                        case FullscreenLayoutDockType.dtTopRight:
                            (child as FrameworkElement).MaxHeight = Math.Max(0, r.Height - maxBottomRightHeight - (child as FrameworkElement).Margin.Bottom);
                            break;
                        case FullscreenLayoutDockType.dtBottomLeft:
                            (child as FrameworkElement).MaxHeight = Math.Max(0, r.Height - maxTopLeftHeight - (child as FrameworkElement).Margin.Top);
                            break;
                        case FullscreenLayoutDockType.dtBottomRight:
                            (child as FrameworkElement).MaxHeight = Math.Max(0, r.Height - maxTopRightHeight - (child as FrameworkElement).Margin.Top);
                            break;
                        default:
                            break;
                        }
                    }
                }
            }

            // Vertical stacking offsets for centered children. Top-center children grow downward
            // from r.Y, and bottom-center children grow upward from the bottom of r.
            double topWidth = 0;
            double bottomWidth = 0;
            foreach (UIElement child in Children)
            {
                if ((GetUserStatusDock(child) == FullscreenUserStatusDockType.dtNone) && (child.Visibility != Visibility.Collapsed))
                {
                    FullscreenLayoutDockType dockType = GetDockType(child);
                    // Sizes are recomputed here because the corner pass did not keep them per
                    // child.
                    double childW = child.DesiredSize.Width;
                    double childH = child.DesiredSize.Height;
                    switch (GetSizeType(child))
                    {
                    case FullscreenLayoutSizeType.stByLayout:
                        childW = GetWidthLayout(child);
                        if (childW > 0)
                        {
                            childW = r.Width * childW;
                        }
                        else
                        {
                            childW = child.DesiredSize.Width;
                        }
                        childH = GetHeightLayout(child);
                        if (childH > 0)
                        {
                            childH = r.Height * childH;
                        }
                        else
                        {
                            childH = child.DesiredSize.Height;
                        }
                        break;
                    case FullscreenLayoutSizeType.stByLayoutSquared:
                        childW = GetWidthLayout(child);                        
                        childH = GetHeightLayout(child);                        
                        if (childW > 0)
                        {
                            childW = r.Width * childW;
                            childH = childW;
                            if (childH > r.Height * MAX_HEIGHT)
                            {
                                childH = r.Height * MAX_HEIGHT;
                                childW = childH;
                            }
                        }
                        else if (childH > 0)
                        {
                            childH = r.Height * childH;
                            childW = childH;
                            if (childW > r.Width * MAX_WIDTH)
                            {
                                childW = r.Width * MAX_WIDTH;
                                childH = childW;
                            }
                        }
                        else
                        {
                            childW = child.DesiredSize.Width;
                            childH = child.DesiredSize.Height;
                        }
                        break;
                    case FullscreenLayoutSizeType.stByContent:
                        break;
                    }

                    // A top-center child is centered in the gap between the top-left and top-right
                    // stacks, not in the whole width, so it must run after the corner pass has
                    // filled those totals.
                    if (dockType == FullscreenLayoutDockType.dtTopCenter)
                    {
                        // Example: r.Width 1000 with stacks of 200 on the left and 300 on the
                        // right leaves 500 free. A 100-wide child is then placed at X = 200 +
                        // (500-100)/2 = 400.
                        double centerFree = r.Width - (horzStackWidth + horzStackAlignRightWidth);
                        child.Arrange(new Rect(horzStackWidth + (centerFree - childW) / 2, topWidth + r.Y, childW, childH));
                        topWidth = topWidth + childH;
                    }
                    else if (dockType == FullscreenLayoutDockType.dtBottomCenter)
                    {
                        // Bottom-center uses the bottom corner stacks and places each new child
                        // above the ones already stacked.
                        double centerFree = r.Width - (horzStackBottomWidth + horzStackAlignRightBottomWidth);
                        child.Arrange(new Rect(horzStackBottomWidth + (centerFree - childW) / 2, r.Y + r.Height - childH - bottomWidth, childW, childH));
                        bottomWidth = bottomWidth + childH;
                    }
                }
            }
            // The panel reports the full final size regardless of how much its children used.
            return finalSize;
        }
        #endregion

        #region Constructor (empty)
        public FullscreenLayout()
        {
        }
        #endregion
    }
}
