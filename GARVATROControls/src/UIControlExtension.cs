using System;
using System.Windows;
using System.Windows.Media;

namespace GARVATRO.Controls
{
    public static class UIControlExtension
    {
        /// <summary>
        /// This method uses the UI element's visibility value as well as its bounds within its parent to determine if the element is visible
        ///  to the user. If the element does not overlap its parent's area, then the element is in fact NOT visible to the 
        ///  user even if its visibility flag is set to visible.
        /// 
        ///  The algorithm is as follows:
        ///  1. Get the element's parent to be the container.
        ///  2. Take the container's actual width and height as its bounds.
        ///  3. Get the element's relative bounds to the container.
        ///  4. If the element's bounds intersect the container's bounds, the element is user visible, otherwise it is not.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool IsUserVisible(this UIElement element)
        {
            // A collapsed or hidden element, or one not in a displayed tree, returns false before
            // any layout math.
            if (!element.IsVisible)
            {
                return false;
            }
  
            // Only the direct visual parent is tested. A missing parent, or one that is not a
            // FrameworkElement, throws instead of returning false.
            FrameworkElement container = VisualTreeHelper.GetParent(element) as FrameworkElement;
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            // Mapping through TransformToAncestor takes render transforms and offsets into
            // account.
            Rect bounds = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.RenderSize.Width, element.RenderSize.Height));
            Rect containerBounds = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);

            return containerBounds.IntersectsWith(bounds);
        }
    }



}
