/*
 * Hosts a CourseTileListViewPanel inside a ScrollViewer and exposes the item source, tile sizing
 * and selection brushes as dependency properties; the panel receives this control in its
 * constructor. Setting ItemsSource, or any change in an observable source collection, scrolls back
 * to the top and calls UpdateContent, which has the panel regenerate its content and then
 * re-measures both control and panel. Size changes only re-measure the panel, and key presses go
 * to the panel before normal handling.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using GARVATRO.CourseManager;
using System.Collections.Specialized;
using System.Windows.Input;

namespace GARVATRO
{
    public class CourseTileListView : ContentControl
    {
        /// <summary>
        /// Created once in the constructor and set as this control's Content, so it is never null
        /// when the property callbacks or handlers run.
        /// </summary>
        private ScrollViewer _scrollView;
        private CourseTileListViewPanel _panel;

        #region DependencyProperties

        /// <summary>
        /// The change callback moves the CollectionChanged subscription from the old value to the
        /// new one, so only the current source triggers refreshes; a source that is not an
        /// INotifyCollectionChanged is read only when the property is set.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
           DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CourseTileListView),
           new PropertyMetadata(null, (o, e) =>
           {
               CourseTileListView ctlv = o as CourseTileListView;

               // Unhooking the old collection keeps a replaced collection from still scrolling and
               // rebuilding this control when it changes later.
               if (e.OldValue != null && (e.OldValue is INotifyCollectionChanged))
                   (e.OldValue as INotifyCollectionChanged).CollectionChanged -= ctlv.TileListView_CollectionChanged;

               if (ctlv.ItemsSource is INotifyCollectionChanged)
                   (ctlv.ItemsSource as INotifyCollectionChanged).CollectionChanged += ctlv.TileListView_CollectionChanged;

               // Reset the scroll position before rebuilding so the offset of the old content is
               // not applied to the new one.
               ctlv._scrollView.ScrollToTop();
               ctlv.UpdateContent();
           }));

        public static readonly DependencyProperty ExpanderSizeProperty =
            DependencyProperty.Register("ExpanderSize", typeof(double), typeof(CourseTileListView),
            new PropertyMetadata((double)24));

        /// <summary>
        /// Defaults are 64 for TileWidth and 5 for TileSpacing.
        /// </summary>
        public static readonly DependencyProperty TileWidthProperty =
            DependencyProperty.Register("TileWidth", typeof(double), typeof(CourseTileListView), new PropertyMetadata(64.0d));

        public static readonly DependencyProperty TileSpacingProperty =
           DependencyProperty.Register("TileSpacing", typeof(double), typeof(CourseTileListView), new PropertyMetadata(5.0d));

        public static readonly DependencyProperty SelectedBackgroundProperty =
            DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(CourseTileListView),
            new PropertyMetadata(Brushes.Aqua));

        public static readonly DependencyProperty SelectedForegroundProperty =
           DependencyProperty.Register("SelectedForeground", typeof(Brush), typeof(CourseTileListView),
           new PropertyMetadata(Brushes.White));

        #endregion

        /// <summary>
        /// Builds the fixed visual tree ScrollViewer, then panel: horizontal scrolling is hidden
        /// and the vertical scroll bar shows only when needed.
        /// </summary>
        public CourseTileListView()
        {
            _scrollView = new ScrollViewer();
            _scrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _scrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Content = _scrollView;

            // The panel is given the scroll owner and the vertical-only scroll flags, and
            // CanContentScroll is set to true, so the ScrollViewer leaves scrolling to the panel
            // instead of measuring it at full height.
            _panel = new CourseTileListViewPanel(this);
            _panel.CanHorizontallyScroll = false;
            _panel.CanVerticallyScroll = true;
            _scrollView.Content = _panel;
            _panel.ScrollOwner = _scrollView;
            ScrollViewer.SetCanContentScroll(_scrollView, true);

            SizeChanged += new SizeChangedEventHandler(CourseTileListView_SizeChanged);
        }

        /// <summary>
        /// A new control size can change the tile layout, so the panel is re-measured; its content
        /// is not regenerated here.
        /// </summary>
        private void CourseTileListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _panel.InvalidateMeasure();
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Any change, whatever its action, resets the scroll to the top and regenerates all
        /// content rather than patching single tiles.
        /// </summary>
        private void TileListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _scrollView.ScrollToTop();
            UpdateContent();
        }

        public double ExpanderSize
        {
            get { return (double)GetValue(ExpanderSizeProperty); }
            set { SetValue(ExpanderSizeProperty, value); }
        }

        public double TileWidth
        {
            get { return (double)GetValue(TileWidthProperty); }
            set { SetValue(TileWidthProperty, value); }
        }

        public double TileSpacing
        {
            get { return (double)GetValue(TileSpacingProperty); }
            set { SetValue(TileSpacingProperty, value); }
        }

        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        public Brush SelectedForeground
        {
            get { return (Brush)GetValue(SelectedForegroundProperty); }
            set { SetValue(SelectedForegroundProperty, value); }
        }

        /// <summary>
        /// Content is regenerated first, then both this control and the panel are invalidated so
        /// the next layout pass measures the new tiles.
        /// </summary>
        public void UpdateContent()
        {
            _panel.GenerateContent();
            InvalidateMeasure();
            _panel.InvalidateMeasure();
        }

        /// <summary>
        /// Scrolling is left entirely to the panel, which holds the tiles.
        /// </summary>
        public void ScrollToSelected(CourseTreeItem item)
        {
            _panel.ScrollToItem(item);
        }

        /// <summary>
        /// The panel sees the key first; base handling runs only for keys it did not mark as
        /// handled.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            _panel.DoKeyDown(e);
            if (!e.Handled) base.OnPreviewKeyDown(e);
        }
    }
}
