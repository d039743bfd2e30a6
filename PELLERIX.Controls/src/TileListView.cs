/*
 * Turns a two-level data shape into one flat panel of elements: for each section a header Border,
 * followed, while the section is open, by a Border tile for each of its children. Members are read
 * by reflection by name, so the view accepts any object shape. rebuild discards and recreates
 * every element whenever the source, an observable collection or an open state changes. It then
 * finds the chosen tile and section again by comparing their DataContext with the new items.
 * TileListViewPanel places headers over the full width and tiles in a grid of equal cells, telling
 * them apart by the attached IsHeader flag.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PELLERIX.Controls
{
    public class TileListViewSelectionChangedEventArgs : EventArgs
    {
        public TileListViewSelectionChangedEventArgs(object oldSelection, object newSelection)
        {
            OldSelection = oldSelection;
            NewSelection = newSelection;
        }

        /// <summary>The tile chosen before (a FrameworkElement whose DataContext is its item), or null.</summary>
        public object OldSelection { get; private set; }

        /// <summary>The tile chosen now (a FrameworkElement whose DataContext is its item), or null.</summary>
        public object NewSelection { get; private set; }
    }

    public class TileListViewSelectedSectionChangedEventArgs : EventArgs
    {
        public TileListViewSelectedSectionChangedEventArgs(object oldSelection, object newSelection)
        {
            OldSelection = oldSelection;
            NewSelection = newSelection;
        }

        /// <summary>The section header chosen before (its DataContext is the section), or null.</summary>
        public object OldSelection { get; private set; }

        /// <summary>The section header chosen now (its DataContext is the section), or null.</summary>
        public object NewSelection { get; private set; }
    }

    public delegate void TileListViewSelectionChangedEventHandler(object sender, TileListViewSelectionChangedEventArgs e);

    public delegate void TileListViewSelectedSectionChangedEventHandler(object sender, TileListViewSelectedSectionChangedEventArgs e);

    /// <summary>
    /// Tiles in sections. ItemsSource holds the sections; a section's tiles are the items of its
    /// Children property (or the section itself when it is a list), its title is its Fullname (else
    /// Name, else its text), and an IsExpanded property, if it has one, keeps whether its tiles are
    /// shown (the +/- in front of the title switches it). A tile shows its item (by its data
    /// template, else its text). Clicking a tile chooses it (SelectedItem, SelectionChanged);
    /// clicking a title chooses the section (SelectedSectionChanged).
    /// </summary>
    public class TileListView : ContentControl
    {
        /// <summary>
        /// Moving the CollectionChanged subscription from the old source to the new one means only
        /// the current source triggers rebuilds. A source that does not notify is shown anew only
        /// when ItemsSource is set again or a section is opened or closed.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(TileListView),
                new PropertyMetadata(null, (o, e) =>
                {
                    TileListView t = (TileListView)o;
                    if (e.OldValue is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= t.items_CollectionChanged;
                    if (e.NewValue is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)e.NewValue).CollectionChanged += t.items_CollectionChanged;
                    t.rebuild();
                }));

        private readonly ScrollViewer _scroll;
        private readonly TileListViewPanel _panel;
        /// <summary>
        /// Selection is kept as the element, not the item, because the events report elements.
        /// rebuild uses their DataContext to find the new element.
        /// </summary>
        private FrameworkElement _selectedItem;
        private FrameworkElement _selectedSection;

        public TileListView()
        {
            Focusable = true;
            _scroll = new ScrollViewer();
            // With horizontal scrolling disabled, the panel is measured at the viewport width, so
            // tiles wrap into rows instead of growing sideways.
            _scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            _scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            _panel = new TileListViewPanel();
            _scroll.Content = _panel;
            Content = _scroll;
        }

        public event TileListViewSelectionChangedEventHandler SelectionChanged;

        public event TileListViewSelectedSectionChangedEventHandler SelectedSectionChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>The chosen tile (a FrameworkElement whose DataContext is its item), or null.</summary>
        public object SelectedItem
        {
            get { return _selectedItem; }
            // Anything that is not a FrameworkElement, including null, clears the selection.
            set { selectTile(value as FrameworkElement); }
        }

        private void items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            rebuild();
        }

        private static object member(object o, string name)
        {
            if (o == null)
                return null;
            // Only a public instance property without index parameters is read. A null object, a
            // missing property or an indexer gives null, which callers treat as absent.
            PropertyInfo p = o.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            return p != null && p.GetIndexParameters().Length == 0 ? p.GetValue(o, null) : null;
        }

        internal static IEnumerable childrenOf(object section)
        {
            IEnumerable c = member(section, "Children") as IEnumerable;
            // Children wins. Otherwise the section itself is used if it is a list, but a string is
            // excluded since it would enumerate as characters. If neither applies the result is
            // null, and the section shows a header only.
            if (c == null && section is IEnumerable && !(section is string))
                c = (IEnumerable)section;
            return c;
        }

        internal static bool isExpanded(object section)
        {
            object v = member(section, "IsExpanded");
            // A missing or non-bool IsExpanded counts as open, so a plain list section is shown
            // open.
            return !(v is bool) || (bool)v;
        }

        internal static void setExpanded(object section, bool expanded)
        {
            PropertyInfo p = section.GetType().GetProperty("IsExpanded", BindingFlags.Public | BindingFlags.Instance);
            // Only a writable bool property is set. Otherwise nothing changes, so the toggle
            // leaves such a section open.
            if (p != null && p.CanWrite && p.PropertyType == typeof(bool))
                p.SetValue(section, expanded, null);
        }

        internal static string titleOf(object section)
        {
            // Null values fall through: with Fullname null and Name "B" the title is "B". With
            // neither, the title is the section's own text, and for a null section an empty
            // string.
            object t = member(section, "Fullname") ?? member(section, "Name");
            return t != null ? t.ToString() : (section != null ? section.ToString() : "");
        }

        /// <summary>Makes the headers and tiles of the sections anew; the chosen tile stays chosen if its item is still there.</summary>
        private void rebuild()
        {
            // The items are remembered before the elements are discarded, since the new elements
            // are matched against them.
            object keepItem = _selectedItem != null ? _selectedItem.DataContext : null;
            object keepSection = _selectedSection != null ? _selectedSection.DataContext : null;
            _panel.Children.Clear();
            FrameworkElement newItem = null, newSection = null;
            IEnumerable sections = ItemsSource;
            if (sections != null)
            {
                foreach (object section in sections)
                {
                    FrameworkElement header = createHeader(section);
                    _panel.Children.Add(header);
                    // Matching uses reference equality on object, so an equal but distinct item
                    // instance is not found.
                    if (keepSection != null && section == keepSection)
                        newSection = header;
                    // A closed section contributes its header only.
                    if (!isExpanded(section))
                        continue;
                    IEnumerable children = childrenOf(section);
                    if (children == null)
                        continue;
                    foreach (object item in children)
                    {
                        FrameworkElement tile = createTile(item);
                        _panel.Children.Add(tile);
                        // If the same item appears in more than one section, its first tile takes
                        // the selection.
                        if (keepItem != null && item == keepItem && newItem == null)
                            newItem = tile;
                    }
                }
            }
            // The old header needs no unmarking, since it was discarded with the other elements.
            _selectedSection = newSection;
            if (newSection != null)
                markSection(newSection, true);
            FrameworkElement old = _selectedItem;
            _selectedItem = newItem;
            // When the item survives, the new tile is marked without an event. When it is gone,
            // SelectionChanged reports the discarded element and null. A lost section raises no
            // SelectedSectionChanged.
            if (newItem != null)
                markTile(newItem, true);
            else if (old != null)
                raiseSelection(old, null);
        }

        private FrameworkElement createHeader(object section)
        {
            Image expander = new Image();
            expander.Width = 16;
            expander.Height = 16;
            expander.Margin = new Thickness(2, 0, 6, 0);
            // The "-" image shows an open section, the "+" a closed one.
            expander.Source = isExpanded(section) ? TileListViewPanel.ImploderImage : TileListViewPanel.ExpanderImage;
            expander.Cursor = Cursors.Hand;
            expander.MouseLeftButtonDown += (s, e) =>
            {
                // Opening or closing rebuilds the whole panel. Marking the event handled keeps the
                // click from reaching the header, so it does not also choose the section.
                setExpanded(section, !isExpanded(section));
                rebuild();
                e.Handled = true;
            };
            TextBlock title = new TextBlock();
            title.Text = titleOf(section);
            title.FontWeight = FontWeights.Bold;
            title.VerticalAlignment = VerticalAlignment.Center;
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(expander);
            sp.Children.Add(title);
            Border header = new Border();
            header.Child = sp;
            header.Padding = new Thickness(2, 3, 2, 3);
            // A transparent rather than null background makes the empty parts of the header
            // hit-testable, so a click anywhere on it counts.
            header.Background = Brushes.Transparent;
            header.DataContext = section;
            // The panel uses this flag to give the header its own full-width row.
            TileListViewPanel.SetIsHeader(header, true);
            header.MouseLeftButtonDown += (s, e) => selectSection(header);
            return header;
        }

        private FrameworkElement createTile(object item)
        {
            // ContentPresenter shows the item by its data template if one applies, else by its
            // text.
            ContentPresenter cp = new ContentPresenter();
            cp.Content = item;
            cp.HorizontalAlignment = HorizontalAlignment.Center;
            cp.VerticalAlignment = VerticalAlignment.Center;
            Border tile = new Border();
            tile.Child = cp;
            tile.Padding = new Thickness(4);
            tile.BorderThickness = new Thickness(1);
            tile.BorderBrush = Brushes.Gray;
            tile.Background = Brushes.Transparent;
            tile.CornerRadius = new CornerRadius(3);
            tile.DataContext = item;
            // Taking focus moves keyboard focus to the view when a tile is clicked.
            tile.MouseLeftButtonDown += (s, e) => { Focus(); selectTile(tile); };
            return tile;
        }

        private static void markTile(FrameworkElement tile, bool selected)
        {
            Border b = tile as Border;
            if (b != null)
                b.Background = selected ? SystemColors.HighlightBrush : Brushes.Transparent;
            // TextElement.Foreground is inherited by text inside the tile's content, so the
            // highlight text colour reaches it. Clearing restores the inherited colour.
            TextElementForeground(tile, selected);
        }

        private static void TextElementForeground(FrameworkElement e, bool selected)
        {
            if (selected)
                System.Windows.Documents.TextElement.SetForeground(e, SystemColors.HighlightTextBrush);
            else
                e.ClearValue(System.Windows.Documents.TextElement.ForegroundProperty);
        }

        private static void markSection(FrameworkElement header, bool selected)
        {
            Border b = header as Border;
            if (b != null)
                b.Background = selected ? SystemColors.ControlLightBrush : Brushes.Transparent;
        }

        private void selectTile(FrameworkElement tile)
        {
            // Choosing the tile already chosen raises no event.
            if (tile == _selectedItem)
                return;
            FrameworkElement old = _selectedItem;
            if (old != null)
                markTile(old, false);
            _selectedItem = tile;
            if (tile != null)
                markTile(tile, true);
            // Also raised when clearing, with null as the new selection.
            raiseSelection(old, tile);
        }

        private void raiseSelection(object old, object now)
        {
            TileListViewSelectionChangedEventHandler h = SelectionChanged;
            if (h != null)
                h(this, new TileListViewSelectionChangedEventArgs(old, now));
        }

        private void selectSection(FrameworkElement header)
        {
            Focus();
            // Choosing a section clears the tile selection, which raises SelectionChanged if a
            // tile was chosen, before SelectedSectionChanged.
            selectTile(null);
            FrameworkElement old = _selectedSection;
            if (old != null)
                markSection(old, false);
            _selectedSection = header;
            // There is no equality check here: clicking the chosen header again raises
            // SelectedSectionChanged with the same element as old and new.
            markSection(header, true);
            TileListViewSelectedSectionChangedEventHandler h = SelectedSectionChanged;
            if (h != null)
                h(this, new TileListViewSelectedSectionChangedEventArgs(old, header));
        }
    }

    /// <summary>
    /// The layout of a TileListView: a section header over the whole width, then its tiles in rows
    /// of equal cells (as wide as the widest tile), left to right.
    /// </summary>
    public class TileListViewPanel : Panel
    {
        /// <summary>
        /// AffectsParentMeasure makes a change of the flag relayout the panel that holds the
        /// element.
        /// </summary>
        public static readonly DependencyProperty IsHeaderProperty =
            DependencyProperty.RegisterAttached("IsHeader", typeof(bool), typeof(TileListViewPanel),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        /// <summary>
        /// The gap between cells in a row, between rows and below each header.
        /// </summary>
        private const double Spacing = 5;
        private static ImageSource _expander;
        private static ImageSource _imploder;
        /// <summary>
        /// Cell size found in MeasureOverride and reused by ArrangeOverride.
        /// </summary>
        private Size _cell;

        public static bool GetIsHeader(DependencyObject o)
        {
            return (bool)o.GetValue(IsHeaderProperty);
        }

        public static void SetIsHeader(DependencyObject o, bool value)
        {
            o.SetValue(IsHeaderProperty, value);
        }

        /// <summary>The "+" in front of a closed section.</summary>
        internal static ImageSource ExpanderImage
        {
            get
            {
                // Loaded on first use, then shared through the static field.
                if (_expander == null)
                    _expander = load("plus.png");
                return _expander;
            }
        }

        /// <summary>The "-" in front of an open section.</summary>
        internal static ImageSource ImploderImage
        {
            get
            {
                if (_imploder == null)
                    _imploder = load("minus.png");
                return _imploder;
            }
        }

        private static ImageSource load(string name)
        {
            System.Windows.Media.Imaging.BitmapImage b = new System.Windows.Media.Imaging.BitmapImage(
                new Uri("pack://application:,,,/PELLERIX.Controls;component/res/" + name, UriKind.Absolute));
            // Frozen so the one shared image can be used by every header of every instance.
            b.Freeze();
            return b;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Without a width limit from the parent, the panel assumes 800 to decide how many
            // tiles fit per row.
            double width = double.IsInfinity(availableSize.Width) ? 800 : availableSize.Width;
            Size inf = new Size(double.PositiveInfinity, double.PositiveInfinity);
            double cw = 0, ch = 0;
            foreach (UIElement c in InternalChildren)
            {
                if (GetIsHeader(c))
                {
                    // Headers are measured at the full width. Tiles get unlimited space so their
                    // natural size sets the common cell.
                    c.Measure(new Size(width, double.PositiveInfinity));
                }
                else
                {
                    c.Measure(inf);
                    cw = Math.Max(cw, c.DesiredSize.Width);
                    ch = Math.Max(ch, c.DesiredSize.Height);
                }
            }
            // Cells are at least 64 by 32. For example, tiles of 50x20 and 90x40 give a 90x40 cell
            // for every tile.
            _cell = new Size(Math.Max(cw, 64), Math.Max(ch, 32));
            // Measure and arrange share layout, so the height reported is the one the children are
            // placed in.
            return new Size(width, layout(width, false));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            layout(finalSize.Width, true);
            return finalSize;
        }

        private double layout(double width, bool arrange)
        {
            // Each cell but the last needs a gap, hence width plus Spacing. For example, width 300
            // and cell 90 give 305/95 = 3.2, so 3 per row, and at least 1 when not even one fits.
            int perRow = Math.Max(1, (int)((width + Spacing) / (_cell.Width + Spacing)));
            double y = 0;
            int col = 0;
            foreach (UIElement c in InternalChildren)
            {
                if (GetIsHeader(c))
                {
                    // A header after a partly filled row first moves past that row.
                    if (col > 0)
                        y += _cell.Height + Spacing;
                    col = 0;
                    if (arrange)
                        c.Arrange(new Rect(0, y, width, c.DesiredSize.Height));
                    y += c.DesiredSize.Height + Spacing;
                }
                else
                {
                    if (arrange)
                        c.Arrange(new Rect(col * (_cell.Width + Spacing), y, _cell.Width, _cell.Height));
                    col++;
                    // A full row ends here and the next tile starts a new row.
                    if (col == perRow)
                    {
                        col = 0;
                        y += _cell.Height + Spacing;
                    }
                }
            }
            // A partly filled last row adds its height without the trailing gap.
            if (col > 0)
                y += _cell.Height;
            return y;
        }
    }
}
