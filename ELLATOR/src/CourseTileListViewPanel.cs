/*
 * Lays out the course folders of the owning CourseTileListView as one vertical list of children: a
 * header element for each folder that has courses, then one Border tile per course while that
 * folder is expanded. GenerateContent rebuilds the children together with the _items and _tiles
 * lookups. layout turns the child order into rectangles, which MeasureOverride and ArrangeOverride
 * both apply by index, so children and rectangles must stay in the same order. Scrolling is
 * vertical only: _offset.Y shifts every rectangle in ArrangeOverride, and updateScrollInfo and
 * SetVerticalOffset keep it between 0 and extent minus viewport.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using GARVATRO.Controls;
using GARVATRO.CourseManager;

namespace GARVATRO
{
    /// <summary>
    /// The content of a CourseTileListView and its own scrolling: a header line per course folder
    /// of the view's ItemsSource (with the expander to open or close it) followed, while it is open,
    /// by its courses as rows of tiles (preview image and name). Clicking a tile, or the arrow keys,
    /// select the course in its tree.
    /// </summary>
    public class CourseTileListViewPanel : Panel, IScrollInfo
    {
        /// <summary>
        /// Shared by every panel and set from outside the class; while one is null, the headers
        /// show no image in its place.
        /// </summary>
        public static ImageSource _expanderImageSource = null;
        public static ImageSource _imploderImageSource = null;
        public static ImageSource _folderImageSource = null;

        /// <summary>
        /// HeaderHeight is the fixed height of a folder line. TextHeight is the name line under
        /// each tile's square preview, so a tile is TileWidth + 20 high.
        /// </summary>
        private const double HeaderHeight = 28;
        private const double TextHeight = 20;

        private readonly CourseTileListView _owner;
        /// <summary>
        /// _items holds only the courses of expanded folders, in display order. DoKeyDown indexes
        /// into it, so the arrow keys never reach the courses of a closed folder. _tiles maps each
        /// of these courses to its Border for restyling and scrolling.
        /// </summary>
        private readonly List<CourseTreeItem> _items = new List<CourseTreeItem>();
        private readonly Dictionary<CourseTreeItem, Border> _tiles = new Dictionary<CourseTreeItem, Border>();

        /// <summary>
        /// Scroll state for IScrollInfo: _extent is the whole content, _viewport the visible part
        /// and _offset the scroll position. Only the Y parts ever change.
        /// </summary>
        private Size _extent = new Size(0, 0);
        private Size _viewport = new Size(0, 0);
        private Point _offset = new Point(0, 0);

        public CourseTileListViewPanel(CourseTileListView owner)
        {
            _owner = owner;
            Background = Brushes.Transparent;
        }

        #region content

        /// <summary>
        /// Makes the headers and tiles anew from the owner's ItemsSource (course folders).
        /// </summary>
        public void GenerateContent()
        {
            Children.Clear();
            _items.Clear();
            _tiles.Clear();
            IEnumerable source = _owner.ItemsSource;
            if (source == null)
                return;
            foreach (object o in source)
            {
                CourseTreeFolder folder = o as CourseTreeFolder;
                // Entries that are not folders are skipped. So is a folder without courses, which
                // gets no header at all.
                if (folder == null)
                    continue;
                List<CourseTreeItem> courses = folder.ItemChildren;
                if (courses.Count == 0)
                    continue;
                Children.Add(createHeader(folder));
                // A closed folder keeps its header so it can be opened again, but it adds no tiles
                // and nothing to _items.
                if (!folder.IsExpanded)
                    continue;
                foreach (CourseTreeItem item in courses)
                {
                    Border tile = createTile(item);
                    _items.Add(item);
                    _tiles[item] = tile;
                    Children.Add(tile);
                }
            }
            // Freshly made tiles have default colours, so the selection state carried by the items
            // is applied to them here.
            updateSelection();
        }

        private UIElement createHeader(CourseTreeFolder folder)
        {
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            // header_MouseLeftButtonUp reads the Tag back to find the folder. The transparent
            // background makes the gaps between the images and the text clickable, which a null
            // background would not.
            sp.Tag = folder;
            sp.Background = Brushes.Transparent;
            Image expander = new Image();
            expander.Source = folder.IsExpanded ? _imploderImageSource : _expanderImageSource;
            expander.Width = _owner.ExpanderSize;
            expander.Height = _owner.ExpanderSize;
            expander.Margin = new Thickness(2);
            sp.Children.Add(expander);
            Image icon = new Image();
            icon.Source = _folderImageSource;
            icon.Width = _owner.ExpanderSize;
            icon.Height = _owner.ExpanderSize;
            icon.Margin = new Thickness(2);
            sp.Children.Add(icon);
            TextBlock name = new TextBlock();
            name.Text = folder.GetFullName();
            name.VerticalAlignment = VerticalAlignment.Center;
            name.Margin = new Thickness(4, 0, 0, 0);
            sp.Children.Add(name);
            sp.MouseLeftButtonUp += header_MouseLeftButtonUp;
            return sp;
        }

        private Border createTile(CourseTreeItem item)
        {
            StackPanel sp = new StackPanel();
            CourseThumbImage thumb = new CourseThumbImage();
            thumb.Item = item;
            thumb.Width = _owner.TileWidth;
            // The preview is square. With the 20-high name below it, the tile matches tileHeight,
            // which layout uses for every row.
            thumb.Height = _owner.TileWidth;
            sp.Children.Add(thumb);
            TextBlock name = new TextBlock();
            name.Text = item.Name;
            name.TextTrimming = TextTrimming.CharacterEllipsis;
            name.TextAlignment = TextAlignment.Center;
            name.Height = TextHeight;
            // updateSelection reaches this TextBlock as the StackPanel's second child, so the
            // order of the two children here matters.
            sp.Children.Add(name);
            Border b = new Border();
            b.Child = sp;
            b.Tag = item;
            b.ToolTip = item.Name;
            b.Background = Brushes.Transparent;
            b.MouseLeftButtonUp += tile_MouseLeftButtonUp;
            return b;
        }

        /// <summary>
        /// The selected course's tile is drawn with the owner's selection colours.
        /// </summary>
        private void updateSelection()
        {
            foreach (KeyValuePair<CourseTreeItem, Border> t in _tiles)
            {
                bool selected = t.Key.IsSelected;
                t.Value.Background = selected ? _owner.SelectedBackground : Brushes.Transparent;
                // Relies on the structure built by createTile: the Border holds a StackPanel,
                // whose child at index 1 is the name.
                TextBlock name = (TextBlock)((StackPanel)t.Value.Child).Children[1];
                // A selected name takes the owner's foreground. ClearValue on the others lets them
                // fall back to whatever foreground they inherit or are styled with.
                if (selected)
                    name.Foreground = _owner.SelectedForeground;
                else
                    name.ClearValue(TextBlock.ForegroundProperty);
            }
        }

        private void select(CourseTreeItem item)
        {
            // Only this item's flag is set. Whether the others lose IsSelected is up to the item
            // and its tree; updateSelection then repaints from the flags as they stand.
            item.IsSelected = true;
            updateSelection();
            ScrollToItem(item);
        }

        private void header_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CourseTreeFolder folder = (sender as FrameworkElement).Tag as CourseTreeFolder;
            folder.IsExpanded = !folder.IsExpanded;
            // The owner is asked to refresh, which is how the folder's tiles get added or removed.
            // Handled stops the click from bubbling further.
            _owner.UpdateContent();
            e.Handled = true;
        }

        private void tile_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            select((sender as FrameworkElement).Tag as CourseTreeItem);
        }

        /// <summary>
        /// Scrolls so that the tile of item is in sight (and shows the current selection).
        /// </summary>
        public void ScrollToItem(CourseTreeItem item)
        {
            // Runs even when item is null or has no tile, so every call brings the tile colours up
            // to date.
            updateSelection();
            Border tile;
            if (item == null || !_tiles.TryGetValue(item, out tile))
                return;
            Rect r = LayoutInformation.GetLayoutSlot(tile);
            // The layout slot is the rectangle passed to Arrange, which is already shifted by
            // -_offset.Y. Adding the offset back gives the position within the content; e.g.
            // offset 100 and slot top 50 give content top 150.
            double top = r.Top + _offset.Y;
            // A tile above the viewport is scrolled to its top edge. One reaching below is
            // scrolled so its bottom edge meets the viewport bottom; e.g. viewport 300, offset 0,
            // tile top 280 and height 120 give bottom 400, so the offset becomes 100.
            if (top < _offset.Y)
                SetVerticalOffset(top);
            else if (top + r.Height > _offset.Y + _viewport.Height)
                SetVerticalOffset(top + r.Height - _viewport.Height);
        }

        /// <summary>
        /// Left and right step to the previous and next course, up and down by a row of tiles.
        /// </summary>
        public void DoKeyDown(KeyEventArgs e)
        {
            if (_items.Count == 0)
                return;
            int index = -1;
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].IsSelected)
                {
                    index = i;
                    break;
                }
            }
            int step;
            switch (e.Key)
            {
                case Key.Left: step = -1; break;
                case Key.Right: step = 1; break;
                // Up and down step by the row length that layout uses for the viewport width.
                // Across a folder header, rows restart, so the step there does not land straight
                // above or below.
                case Key.Up: step = -tilesPerRow(_viewport.Width); break;
                case Key.Down: step = tilesPerRow(_viewport.Width); break;
                default: return;
            }
            // Without a selection, any arrow key picks the first course. Otherwise the step is
            // clamped to the list; e.g. 4 tiles per row, index 2 and Up give 2 - 4 = -2, which
            // becomes 0.
            int next = index < 0 ? 0 : Math.Max(0, Math.Min(_items.Count - 1, index + step));
            select(_items[next]);
            e.Handled = true;
        }

        #endregion

        #region layout

        private double tileHeight
        {
            get { return _owner.TileWidth + TextHeight; }
        }

        private int tilesPerRow(double width)
        {
            // Each tile needs its width plus one spacing, and the leftmost spacing is taken off
            // first. E.g. TileWidth 100, spacing 10 and width 335 give (335 - 10) / 110 = 2.95, so
            // 2 tiles per row.
            double w = _owner.TileWidth + _owner.TileSpacing;
            // An infinite or non-positive width still yields one tile per row, and so does any
            // width too narrow for one tile.
            if (double.IsInfinity(width) || width <= 0)
                return 1;
            return Math.Max(1, (int)((width - _owner.TileSpacing) / w));
        }

        /// <summary>
        /// Positions of all children for the given width: headers take a whole line, tiles fill
        /// rows of tilesPerRow.
        /// </summary>
        private List<Rect> layout(double width, out double height)
        {
            List<Rect> rects = new List<Rect>();
            int perRow = tilesPerRow(width);
            double spacing = _owner.TileSpacing;
            double y = 0;
            int col = 0;
            foreach (UIElement child in Children)
            {
                // Tiles are the Border children and everything else is a header. createHeader
                // returns a StackPanel, so this test separates the two kinds GenerateContent adds.
                if (child is Border)
                {
                    // A full row moves y down by one tile plus one spacing before the next tile is
                    // placed at column 0.
                    if (col == perRow)
                    {
                        col = 0;
                        y += tileHeight + spacing;
                    }
                    rects.Add(new Rect(spacing + col * (_owner.TileWidth + spacing), y + spacing, _owner.TileWidth, tileHeight));
                    col++;
                }
                else
                {
                    // A header that follows a started row first closes that row, adding the tile
                    // height plus the spacing above and below it.
                    if (col > 0)
                    {
                        y += tileHeight + spacing * 2;
                        col = 0;
                    }
                    rects.Add(new Rect(0, y, Math.Max(0, width), HeaderHeight));
                    y += HeaderHeight;
                }
            }
            // The last open row is closed the same way so the height includes it. Trace with 2 per
            // row, spacing 10, tileHeight 120, a header and 3 tiles: the header sets y to 28,
            // tiles go at (10, 38) and (120, 38), the third wraps to y = 158 at (10, 168), and the
            // end adds 140 for a height of 298.
            if (col > 0)
                y += tileHeight + spacing * 2;
            height = y;
            return rects;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // For an unbounded width, the owner's current width is used, since tiles per row
            // cannot be worked out for infinity.
            double width = double.IsInfinity(availableSize.Width) ? _owner.ActualWidth : availableSize.Width;
            double height;
            List<Rect> rects = layout(width, out height);
            for (int i = 0; i < Children.Count; i++)
                Children[i].Measure(rects[i].Size);
            updateScrollInfo(new Size(width, height), new Size(width, double.IsInfinity(availableSize.Height) ? height : availableSize.Height));
            return new Size(width, double.IsInfinity(availableSize.Height) ? height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double height;
            List<Rect> rects = layout(finalSize.Width, out height);
            for (int i = 0; i < Children.Count; i++)
            {
                Rect r = rects[i];
                // Every child is moved up by the scroll offset. The X offset stays 0, since
                // SetHorizontalOffset does nothing.
                r.Offset(-_offset.X, -_offset.Y);
                Children[i].Arrange(r);
            }
            updateScrollInfo(new Size(finalSize.Width, height), finalSize);
            return finalSize;
        }

        private void updateScrollInfo(Size extent, Size viewport)
        {
            if (extent != _extent || viewport != _viewport)
            {
                _extent = extent;
                _viewport = viewport;
                // When the content shrinks or the viewport grows, the offset is pulled back to the
                // new maximum. E.g. extent 500 and viewport 300 allow at most 200, so an offset of
                // 250 becomes 200.
                if (_offset.Y > Math.Max(0, _extent.Height - _viewport.Height))
                    _offset.Y = Math.Max(0, _extent.Height - _viewport.Height);
                // The ScrollViewer is told only when the extent or viewport really changed, so
                // repeated layout passes do not keep refreshing it.
                if (ScrollOwner != null)
                    ScrollOwner.InvalidateScrollInfo();
            }
        }

        #endregion

        #region IScrollInfo

        public bool CanHorizontallyScroll { get; set; }
        public bool CanVerticallyScroll { get; set; }
        public ScrollViewer ScrollOwner { get; set; }

        public double ExtentWidth { get { return _extent.Width; } }
        public double ExtentHeight { get { return _extent.Height; } }
        public double ViewportWidth { get { return _viewport.Width; } }
        public double ViewportHeight { get { return _viewport.Height; } }
        public double HorizontalOffset { get { return _offset.X; } }
        public double VerticalOffset { get { return _offset.Y; } }

        /// <summary>
        /// A line is 20 units, a wheel notch is three lines and a page is one viewport height.
        /// Every horizontal move does nothing.
        /// </summary>
        public void LineUp() { SetVerticalOffset(_offset.Y - 20); }
        public void LineDown() { SetVerticalOffset(_offset.Y + 20); }
        public void LineLeft() { }
        public void LineRight() { }
        public void PageUp() { SetVerticalOffset(_offset.Y - _viewport.Height); }
        public void PageDown() { SetVerticalOffset(_offset.Y + _viewport.Height); }
        public void PageLeft() { }
        public void PageRight() { }
        public void MouseWheelUp() { SetVerticalOffset(_offset.Y - 3 * 20); }
        public void MouseWheelDown() { SetVerticalOffset(_offset.Y + 3 * 20); }
        public void MouseWheelLeft() { }
        public void MouseWheelRight() { }

        public void SetHorizontalOffset(double offset)
        {
        }

        public void SetVerticalOffset(double offset)
        {
            // Clamped to the range 0 to extent - viewport. When the content is shorter than the
            // viewport, the upper bound is negative and Max makes the offset 0.
            offset = Math.Max(0, Math.Min(offset, _extent.Height - _viewport.Height));
            if (offset != _offset.Y)
            {
                _offset.Y = offset;
                if (ScrollOwner != null)
                    ScrollOwner.InvalidateScrollInfo();
                InvalidateArrange();
            }
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            UIElement element = visual as UIElement;
            // Walks up from the requested visual to the panel's direct child, which is the tile or
            // header containing it.
            while (element != null && VisualTreeHelper.GetParent(element) != this)
                element = VisualTreeHelper.GetParent(element) as UIElement;
            if (element is Border && (element as Border).Tag is CourseTreeItem)
                ScrollToItem((element as Border).Tag as CourseTreeItem);
            return rectangle;
        }

        #endregion
    }
}
