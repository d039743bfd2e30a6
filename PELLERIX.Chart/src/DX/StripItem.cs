/*
 * Describes one strip band held in a Strips series: its range, minimum size, orientation, caption
 * and two WPF brushes. Changing Caption, FillBrush or TextBrush sets the matching internal dirty
 * flag. When a brush flag is set, Strips.OnUpdate replaces the cached Direct2D brush with one
 * built from the WPF brush and clears the flag. MinSize, Orientation, StartPosition and
 * EndPosition have no change callbacks, so changing them sets no flag. StripsItemCollection
 * maintains ParentSeries as the item is added to or removed from the collection.
 */
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PELLERIX.Chart.DX.Extensions;

namespace PELLERIX.Chart.DX
{
    /// <summary>
    /// Derives from FrameworkElement so its values can come from dependency properties through
    /// binding and styling.
    /// </summary>
    public class StripItem : FrameworkElement
    {

        // Using a DependencyProperty as the backing store for MinSize.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MinSizeProperty =
            DependencyProperty.Register("MinSize", typeof(float), typeof(StripItem),
                new PropertyMetadata(0f));

        public float MinSize
        {
            get { return (float)GetValue(MinSizeProperty); }
            set { SetValue(MinSizeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Orientation.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(System.Windows.Controls.Orientation), typeof(StripItem),
                new PropertyMetadata(System.Windows.Controls.Orientation.Horizontal));

        public System.Windows.Controls.Orientation Orientation
        {
            get { return (System.Windows.Controls.Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        // Using a DependencyProperty as the backing store for StartPosition.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StartPositionProperty =
            DependencyProperty.Register("StartPosition", typeof(double), typeof(StripItem),
                new PropertyMetadata(0.0));

        public double StartPosition
        {
            get { return (double)GetValue(StartPositionProperty); }
            set { SetValue(StartPositionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for EndPosition.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EndPositionProperty =
            DependencyProperty.Register("EndPosition", typeof(double), typeof(StripItem),
                new PropertyMetadata(0.0));

        public double EndPosition
        {
            get { return (double)GetValue(EndPositionProperty); }
            set { SetValue(EndPositionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Caption.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(StripItem),
                new PropertyMetadata("", (o, e) =>
                {
                    (o as StripItem)._captionChanged = true;
                    (o as StripItem).DoAutoRefresh();
                }));

        /// <summary>
        /// The change callback flags the caption for rebuild and then calls DoAutoRefresh.
        /// </summary>
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); ; }
            set { SetValue(CaptionProperty, value); }
        }


        /// <summary>
        /// Fill defaults to a green brush. A change sets _FillBrushChanged so the next
        /// Strips.OnUpdate rebuilds _FillBrush.
        /// </summary>
        public static readonly DependencyProperty FillBrushProperty =
        DependencyProperty.Register("FillBrush", typeof(System.Windows.Media.Brush), typeof(StripItem),
            new PropertyMetadata(System.Windows.Media.Brushes.Green, (o, e) =>
            {
                (o as StripItem)._FillBrushChanged = true;
                (o as StripItem).DoAutoRefresh();
            }));


        public System.Windows.Media.Brush FillBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(FillBrushProperty); ; }
            set { SetValue(FillBrushProperty, value); }
        }

        /// <summary>
        /// Text defaults to a white brush and follows the same flag-and-rebuild path through
        /// _TextBrushChanged and _TextBrush.
        /// </summary>
        public static readonly DependencyProperty TextBrushProperty =
        DependencyProperty.Register("TextBrush", typeof(System.Windows.Media.Brush), typeof(StripItem),
            new PropertyMetadata(System.Windows.Media.Brushes.White, (o, e) =>
            {
                (o as StripItem)._TextBrushChanged = true;
                (o as StripItem).DoAutoRefresh();
            }));


        public System.Windows.Media.Brush TextBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(TextBrushProperty); ; }
            set { SetValue(TextBrushProperty, value); }
        }

        /// <summary>
        /// Device text layout kept alongside the caption. Like the brush flags, _captionChanged
        /// starts true.
        /// </summary>
        internal SharpDX.DirectWrite.TextLayout textLayout;
        internal bool _captionChanged = true;
        /// <summary>
        /// Device brush built from FillBrush by Strips.OnUpdate and registered on the series scene
        /// node with Collect, so that node disposes it. It is null when FillBrush is null.
        /// </summary>
        internal SharpDX.Direct2D1.Brush _FillBrush;
        /// <summary>
        /// Flags start true so the first update after creation builds both brushes.
        /// Strips.OnAttached sets them again after a reattach.
        /// </summary>
        internal bool _FillBrushChanged = true;
        internal SharpDX.Direct2D1.Brush _TextBrush;
        internal bool _TextBrushChanged = true;
        /// <summary>
        /// Owning series. StripsItemCollection sets it on add or replace and resets it to null on
        /// remove or Clear.
        /// </summary>
        internal Strips ParentSeries;
        /// <summary>
        /// Called from every change callback. Its body is empty, so a brush change is applied only
        /// when Strips.OnUpdate next runs and finds the flag set.
        /// </summary>
        internal void DoAutoRefresh()
        {
        }
    }
}
