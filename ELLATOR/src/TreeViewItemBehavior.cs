/*
 * Defines an attached bool that, set on a TreeViewItem, scrolls the item into view whenever it
 * becomes selected. It also records mouse enter and leave in a single static flag. Handlers are
 * attached or detached in the property-changed callback, so the behaviour acts only on items whose
 * value has changed to true.
 */
using System.Windows;
using System.Windows.Controls;

namespace GARVATRO
{
    public static class TreeViewItemBehavior
    {
        public static readonly DependencyProperty IsBroughtIntoViewWhenSelectedProperty =
            DependencyProperty.RegisterAttached(
                "IsBroughtIntoViewWhenSelected",
                typeof(bool),
                typeof(TreeViewItemBehavior),
                new UIPropertyMetadata(false, OnIsBroughtIntoViewWhenSelectedChanged));

        public static bool GetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem)
        {
            return (bool)treeViewItem.GetValue(IsBroughtIntoViewWhenSelectedProperty);
        }

        public static void SetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem, bool value)
        {
            treeViewItem.SetValue(IsBroughtIntoViewWhenSelectedProperty, value);
        }

        private static void OnIsBroughtIntoViewWhenSelectedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItem item = depObj as TreeViewItem;
            if (item == null)
                return;

            if (!(e.NewValue is bool))
                return;

            // The callback fires only when the value actually changes, so setting true twice does
            // not subscribe twice. The static handlers can be removed with fresh delegate
            // instances because delegates match by method.
            if ((bool)e.NewValue)
            {
                item.Selected += OnTreeViewItemSelected;
                item.MouseEnter += new System.Windows.Input.MouseEventHandler(item_MouseEnter);
                item.MouseLeave += new System.Windows.Input.MouseEventHandler(item_MouseLeave);
            }
            else
            {
                item.Selected -= OnTreeViewItemSelected;
                item.MouseEnter -= new System.Windows.Input.MouseEventHandler(item_MouseEnter);
                item.MouseLeave -= new System.Windows.Input.MouseEventHandler(item_MouseLeave);
            }
        }

        /// <summary>
        /// One flag is shared by every item with the behaviour. It reflects the last enter or leave
        /// on any of them, not on a particular item.
        /// </summary>
        public static bool IsMouseOverItem = false;
        static void item_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            IsMouseOverItem = false;
        }

        static void item_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            IsMouseOverItem = true;
        }

        static void item_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsMouseOverItem = (bool)e.NewValue;
        }

        

        static void OnTreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            // Selected bubbles up through the parent TreeViewItems, so without this check every
            // ancestor with the behaviour would also call BringIntoView. Only the item that was
            // itself selected acts.
            if (sender != e.OriginalSource)
                return;

            TreeViewItem tvItem = e.OriginalSource as TreeViewItem;
            if (tvItem != null)
                tvItem.BringIntoView();
        }
    }
}
