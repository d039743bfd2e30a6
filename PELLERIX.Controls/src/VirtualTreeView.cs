/*
 * Flattens the expanded part of a tree of arbitrary objects into a list of Row records, which a
 * virtualizing ListBox shows. Children, IsExpanded and IsSelected are found by reflection on
 * public instance properties, so the items need no common base type. UpdateContent rebuilds all
 * rows from ItemsSource. It runs when ItemsSource is replaced and after each expander click, and
 * it restores the selection by matching the same item reference. The _updating flag stops the
 * selection changes caused by a rebuild from being written back to the items. Pointer moves track
 * which row's item is under the mouse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace PELLERIX.Controls
{
    /// <summary>
    /// A tree for long lists: the open part of the tree is laid out as rows of a virtualizing list,
    /// so only the rows in sight are made. ItemsSource holds the top items; an item's children are
    /// the items of its Children property, and its IsExpanded property (if it has one) keeps
    /// whether they are shown (the arrow in front of it switches it). A row shows its item by its
    /// data template, else its text. UpdateContent lays the rows out anew after the tree changed.
    /// </summary>
    public class VirtualTreeView : ContentControl
    {
        /// <summary>
        /// The callback runs only when a different object is assigned; adding to or removing from
        /// the same collection does not rebuild the rows, so UpdateContent must then be called by
        /// hand.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(VirtualTreeView),
                new PropertyMetadata(null, (o, e) => ((VirtualTreeView)o).UpdateContent()));

        /// <summary>One visible row: an item at its depth.</summary>
        internal class Row
        {
            /// <summary>
            /// Row properties raise no change notifications. A Row is never updated after it is
            /// built; a rebuild replaces every Row instead.
            /// </summary>
            public object Item { get; set; }
            /// <summary>
            /// The left margin grows by 16 per depth level, matching the 16-wide expander. For
            /// example, a grandchild at level 2 gets a left margin of 32.
            /// </summary>
            public Thickness Indent { get; set; }
            /// <summary>
            /// Hidden, not Collapsed, so a leaf keeps the expander's space and its content lines up
            /// with siblings that have an arrow.
            /// </summary>
            public Visibility ExpanderVisibility { get; set; }
            public bool IsExpanded { get; set; }
        }

        private readonly ListBox _list;
        /// <summary>
        /// The ListBox's source. UpdateContent clears and refills it; nothing else adds to it.
        /// </summary>
        private readonly ObservableCollection<Row> _rows = new ObservableCollection<Row>();
        private object _mouseOverItem;
        /// <summary>
        /// True only while UpdateContent runs. While it is set, list_SelectionChanged ignores the
        /// selection churn caused by clearing and refilling the rows.
        /// </summary>
        private bool _updating;

        public VirtualTreeView()
        {
            _list = new ListBox();
            _list.ItemsSource = _rows;
            _list.ItemTemplate = rowTemplate();
            _list.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VirtualizingStackPanel.SetIsVirtualizing(_list, true);
            // Recycling reuses row containers for other rows, so each row takes everything it
            // shows from its Row through bindings, never from per-container state.
            VirtualizingStackPanel.SetVirtualizationMode(_list, VirtualizationMode.Recycling);
            // Scrolling by item is needed for the stack panel to virtualize; pixel scrolling would
            // make every row.
            ScrollViewer.SetCanContentScroll(_list, true);
            _list.SelectionChanged += list_SelectionChanged;
            _list.PreviewMouseMove += list_PreviewMouseMove;
            _list.MouseLeave += (s, e) => _mouseOverItem = null;
            // A single handler on the list catches the bubbling Click of the expander in every
            // row.
            _list.AddHandler(ToggleButton.ClickEvent, new RoutedEventHandler(expander_Click));
            Content = _list;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>The chosen item, or null; setting an item that is not shown chooses nothing.</summary>
        public object SelectedItem
        {
            get
            {
                Row r = _list.SelectedItem as Row;
                return r != null ? r.Item : null;
            }
            set
            {
                // rowOf finds only items that currently have a row, so an item under a collapsed
                // parent clears the selection.
                _list.SelectedItem = rowOf(value);
                if (_list.SelectedItem != null)
                    _list.ScrollIntoView(_list.SelectedItem);
            }
        }

        /// <summary>The item of the row under the mouse, or null.</summary>
        public object MouseOverItem
        {
            get { return _mouseOverItem; }
        }

        /// <summary>
        /// Linear search that compares by reference (object ==), so an equal but distinct instance
        /// does not match; the first matching row wins.
        /// </summary>
        private Row rowOf(object item)
        {
            if (item == null)
                return null;
            foreach (Row r in _rows)
            {
                if (r.Item == item)
                    return r;
            }
            return null;
        }

        private static DataTemplate rowTemplate()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetBinding(FrameworkElement.MarginProperty, new Binding("Indent"));

            FrameworkElementFactory expander = new FrameworkElementFactory(typeof(ToggleButton));
            expander.SetValue(FrameworkElement.WidthProperty, 16.0);
            expander.SetValue(FrameworkElement.HeightProperty, 16.0);
            expander.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 4, 0));
            expander.SetValue(UIElement.FocusableProperty, false);
            expander.SetBinding(UIElement.VisibilityProperty, new Binding("ExpanderVisibility"));
            // OneWay: clicking flips the button's IsChecked locally but never writes to the Row.
            // The rebuild in expander_Click then redraws the arrow from the item's own IsExpanded.
            expander.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsExpanded") { Mode = BindingMode.OneWay });
            expander.SetBinding(ContentControl.ContentProperty, new Binding("IsExpanded") { Converter = new ExpanderGlyph() });
            panel.AppendChild(expander);

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding("Item"));
            content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            panel.AppendChild(content);

            DataTemplate t = new DataTemplate();
            t.VisualTree = panel;
            return t;
        }

        private class ExpanderGlyph : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // A true value gives the expanded glyph; false, null or a non-bool gives the
                // collapsed glyph.
                return value is bool && (bool)value ? "\u25BE" : "\u25B8";
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        private static PropertyInfo property(object o, string name)
        {
            if (o == null)
                return null;
            PropertyInfo p = o.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            // Indexers are excluded so that GetValue can be called without index arguments.
            return p != null && p.GetIndexParameters().Length == 0 ? p : null;
        }

        private static IEnumerable childrenOf(object item)
        {
            PropertyInfo p = property(item, "Children");
            // A Children value that is not IEnumerable counts the same as having no Children
            // property.
            return p != null ? p.GetValue(item, null) as IEnumerable : null;
        }

        private static bool hasChildren(object item)
        {
            IEnumerable c = childrenOf(item);
            if (c == null)
                return false;
            IEnumerator e = c.GetEnumerator();
            // Only the first element is fetched, so testing for children does not walk the whole
            // collection. An empty collection means no expander is shown.
            return e.MoveNext();
        }

        private static bool isExpanded(object item)
        {
            PropertyInfo p = property(item, "IsExpanded");
            // IsExpanded must be exactly bool; any other type, or a missing property, counts as
            // collapsed.
            return p != null && p.PropertyType == typeof(bool) && (bool)p.GetValue(item, null);
        }

        /// <summary>Lays the rows of the open part of the tree out anew; the chosen item stays chosen.</summary>
        public void UpdateContent()
        {
            // Read before clearing, because clearing the rows drops the ListBox selection.
            object selected = SelectedItem;
            _updating = true;
            try
            {
                _rows.Clear();
                List<Row> rows = new List<Row>();
                IEnumerable top = ItemsSource;
                if (top != null)
                    addRows(top, 0, rows, new HashSet<object>());
                foreach (Row r in rows)
                    _rows.Add(r);
                // This still runs under _updating, so restoring the selection does not touch any
                // item's IsSelected.
                _list.SelectedItem = rowOf(selected);
            }
            finally
            {
                _updating = false;
            }
        }

        private static void addRows(IEnumerable items, int level, List<Row> rows, HashSet<object> seen)
        {
            foreach (object item in items)
            {
                if (item == null || !seen.Add(item))
                    continue;
                bool children = hasChildren(item);
                // An item that says IsExpanded but has no children is shown collapsed. Example: A
                // is expanded with children B and C, and B is a leaf. The rows are A at level 0,
                // then B and C at level 1.
                bool expanded = children && isExpanded(item);
                rows.Add(new Row()
                {
                    Item = item,
                    Indent = new Thickness(level * 16, 0, 0, 0),
                    ExpanderVisibility = children ? Visibility.Visible : Visibility.Hidden,
                    IsExpanded = expanded
                });
                if (expanded)
                    addRows(childrenOf(item), level + 1, rows, seen);
            }
        }

        private void expander_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = e.OriginalSource as FrameworkElement;
            // In the row template, the button's DataContext is the Row it was built for.
            Row r = fe != null ? fe.DataContext as Row : null;
            if (r == null)
                return;
            PropertyInfo p = property(r.Item, "IsExpanded");
            if (p != null && p.CanWrite && p.PropertyType == typeof(bool))
                p.SetValue(r.Item, !r.IsExpanded, null);
            UpdateContent();
            // Marks the click handled so it bubbles no further up the tree.
            e.Handled = true;
        }

        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_updating)
                return;
            // the chosen item is told so, if it has an IsSelected property
            foreach (Row r in e.RemovedItems)
                setSelected(r.Item, false);
            // Removed items are cleared before added items are set.
            foreach (Row r in e.AddedItems)
                setSelected(r.Item, true);
        }

        private static void setSelected(object item, bool selected)
        {
            PropertyInfo p = property(item, "IsSelected");
            if (p != null && p.CanWrite && p.PropertyType == typeof(bool))
                p.SetValue(item, selected, null);
        }

        private void list_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            DependencyObject d = e.OriginalSource as DependencyObject;
            while (d != null && !(d is ListBoxItem))
                d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            ListBoxItem li = d as ListBoxItem;
            Row r = li != null ? li.DataContext as Row : null;
            // Null when the pointer is over no row, such as empty space below the last one;
            // MouseLeave also resets it.
            _mouseOverItem = r != null ? r.Item : null;
        }
    }
}
