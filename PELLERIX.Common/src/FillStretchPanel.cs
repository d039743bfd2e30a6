using System;
using System.Windows;
using System.Windows.Controls;

namespace PELLERIX.Common
{
    /// <summary>
    /// Lines its children up along Orientation and fills the whole length: children with
    /// HasFixedSize keep their desired length, the others share the rest in proportion to their
    /// Weight. Collapsed children take no space.
    /// </summary>
    public class FillStretchPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(FillStretchPanel),
            new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public static readonly DependencyProperty WeightProperty = DependencyProperty.RegisterAttached("Weight", typeof(double), typeof(FillStretchPanel),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static double GetWeight(UIElement element)
        {
            return (double)element.GetValue(WeightProperty);
        }

        public static void SetWeight(UIElement element, double value)
        {
            element.SetValue(WeightProperty, value);
        }

        public static readonly DependencyProperty HasFixedSizeProperty = DependencyProperty.RegisterAttached("HasFixedSize", typeof(bool), typeof(FillStretchPanel),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static bool GetHasFixedSize(UIElement element)
        {
            return (bool)element.GetValue(HasFixedSizeProperty);
        }

        public static void SetHasFixedSize(UIElement element, bool value)
        {
            element.SetValue(HasFixedSizeProperty, value);
        }

        private bool horizontal
        {
            get { return Orientation == Orientation.Horizontal; }
        }

        private double length(Size s)
        {
            return horizontal ? s.Width : s.Height;
        }

        private double across(Size s)
        {
            return horizontal ? s.Height : s.Width;
        }

        private Size size(double along, double acrossValue)
        {
            return horizontal ? new Size(along, acrossValue) : new Size(acrossValue, along);
        }

        /// <summary>
        /// Length left for the stretching children and the sum of their weights.
        /// </summary>
        private void stretchShare(double total, out double rest, out double weights)
        {
            rest = total;
            weights = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (child == null || child.Visibility == Visibility.Collapsed)
                    continue;
                if (GetHasFixedSize(child))
                    rest -= length(child.DesiredSize);
                else
                    weights += Math.Max(0.0, GetWeight(child));
            }
            rest = Math.Max(0.0, rest);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double total = length(availableSize);
            double acrossAvailable = across(availableSize);
            double fixedLength = 0, maxAcross = 0, stretchDesired = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (child == null || child.Visibility == Visibility.Collapsed || !GetHasFixedSize(child))
                    continue;
                child.Measure(size(double.PositiveInfinity, acrossAvailable));
                fixedLength += length(child.DesiredSize);
                maxAcross = Math.Max(maxAcross, across(child.DesiredSize));
            }
            double rest, weights;
            stretchShare(total, out rest, out weights);
            foreach (UIElement child in InternalChildren)
            {
                if (child == null || child.Visibility == Visibility.Collapsed || GetHasFixedSize(child))
                    continue;
                double share = double.IsInfinity(total) ? double.PositiveInfinity : (weights > 0 ? rest * Math.Max(0.0, GetWeight(child)) / weights : 0);
                child.Measure(size(share, acrossAvailable));
                stretchDesired += length(child.DesiredSize);
                maxAcross = Math.Max(maxAcross, across(child.DesiredSize));
            }
            double along = double.IsInfinity(total) ? fixedLength + stretchDesired : total;
            double acrossResult = double.IsInfinity(acrossAvailable) ? maxAcross : acrossAvailable;
            return size(along, acrossResult);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double rest, weights;
            stretchShare(length(finalSize), out rest, out weights);
            double position = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (child == null)
                    continue;
                if (child.Visibility == Visibility.Collapsed)
                {
                    child.Arrange(new Rect(0, 0, 0, 0));
                    continue;
                }
                double along = GetHasFixedSize(child) ? length(child.DesiredSize) : (weights > 0 ? rest * Math.Max(0.0, GetWeight(child)) / weights : 0);
                Rect r = horizontal ? new Rect(position, 0, along, finalSize.Height) : new Rect(0, position, finalSize.Width, along);
                child.Arrange(r);
                position += along;
            }
            return finalSize;
        }
    }
}
