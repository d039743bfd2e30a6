/*
 * Draws text as a Geometry so it can be outlined. A FormattedText is built lazily from the text
 * and font properties, turned into a Geometry, and painted twice: stroke first, fill on top. Both
 * are cached in fields. textChanged drops both when anything that shapes the text changes, while
 * measure and arrange drop only the geometry because they adjust width and line limits on the
 * cached text. The reported size adds StrokeThickness so the half of the outline lying outside the
 * glyphs fits.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PELLERIX.Controls
{
    /// <summary>
    /// Text drawn as outlined letters: the body in Fill, the outline in Stroke of StrokeThickness,
    /// readable on any background (video, maps). White letters with a thin black outline unless set.
    /// </summary>
    public class OutlinedTextBlock : FrameworkElement
    {
        /// <summary>
        /// Besides relayout and redraw, textChanged clears the caches so the new text is formatted
        /// again.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(OutlinedTextBlock),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender, textChanged));

        /// <summary>
        /// Fill and Stroke are read only in OnRender and are not part of the cached FormattedText,
        /// so a redraw alone is enough.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill", typeof(Brush), typeof(OutlinedTextBlock),
            new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke", typeof(Brush), typeof(OutlinedTextBlock),
            new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness", typeof(double), typeof(OutlinedTextBlock),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Reusing TextElement's font properties with Inherits lets a font set on an ancestor reach
        /// this element as it reaches a TextBlock. textChanged then rebuilds the formatted text
        /// with it.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = TextElement.FontFamilyProperty.AddOwner(
            typeof(OutlinedTextBlock), new FrameworkPropertyMetadata(SystemFonts.MessageFontFamily, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure, textChanged));

        public static readonly DependencyProperty FontSizeProperty = TextElement.FontSizeProperty.AddOwner(
            typeof(OutlinedTextBlock), new FrameworkPropertyMetadata(SystemFonts.MessageFontSize, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure, textChanged));

        public static readonly DependencyProperty FontStyleProperty = TextElement.FontStyleProperty.AddOwner(
            typeof(OutlinedTextBlock), new FrameworkPropertyMetadata(FontStyles.Normal, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure, textChanged));

        public static readonly DependencyProperty FontWeightProperty = TextElement.FontWeightProperty.AddOwner(
            typeof(OutlinedTextBlock), new FrameworkPropertyMetadata(FontWeights.Normal, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure, textChanged));

        public static readonly DependencyProperty FontStretchProperty = TextElement.FontStretchProperty.AddOwner(
            typeof(OutlinedTextBlock), new FrameworkPropertyMetadata(FontStretches.Normal, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure, textChanged));

        /// <summary>
        /// TextAlignment is copied into the FormattedText when it is built, so a change needs a
        /// fresh one.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
            "TextAlignment", typeof(TextAlignment), typeof(OutlinedTextBlock),
            new FrameworkPropertyMetadata(TextAlignment.Left, FrameworkPropertyMetadataOptions.AffectsMeasure, textChanged));

        /// <summary>
        /// Wrapping also decides MaxLineCount, which ArrangeOverride sets on the cached text. A
        /// change drops that text so the old limit is not carried over.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register(
            "TextWrapping", typeof(TextWrapping), typeof(OutlinedTextBlock),
            new FrameworkPropertyMetadata(TextWrapping.NoWrap, FrameworkPropertyMetadataOptions.AffectsMeasure, textChanged));

        /// <summary>
        /// Null means rebuild on next use: _text in formatted(), _geometry in OnRender.
        /// </summary>
        private FormattedText _text;
        private Geometry _geometry;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        public FontStretch FontStretch
        {
            get { return (FontStretch)GetValue(FontStretchProperty); }
            set { SetValue(FontStretchProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        private static void textChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            OutlinedTextBlock t = (OutlinedTextBlock)o;
            t._text = null;
            t._geometry = null;
        }

        private FormattedText formatted()
        {
            if (_text == null)
            {
                // A null Text formats as empty. The black brush never shows, since only the
                // geometry is drawn, with Fill and Stroke. PixelsPerDip comes from the DPI of this
                // element.
                _text = new FormattedText(Text ?? "", CultureInfo.CurrentUICulture, FlowDirection,
                    new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Black,
                    VisualTreeHelper.GetDpi(this).PixelsPerDip);
                _text.TextAlignment = TextAlignment;
                _text.Trimming = TextTrimming.None;
                // A new FormattedText invalidates any geometry built from the old one.
                _geometry = null;
            }
            return _text;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            FormattedText t = formatted();
            // The wrapping width is set only when the available width is finite, less the stroke
            // so the outline stays inside. Math.Max keeps it at least 1 when the space is narrower
            // than the stroke.
            if (TextWrapping != TextWrapping.NoWrap && !double.IsInfinity(availableSize.Width))
                t.MaxTextWidth = Math.Max(1, availableSize.Width - StrokeThickness);
            _geometry = null;
            // For example, text 50 wide and 16 high with StrokeThickness 2 asks for 52 by 18.
            return new Size(t.WidthIncludingTrailingWhitespace + StrokeThickness, t.Height + StrokeThickness);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            FormattedText t = formatted();
            // the full width, so that TextAlignment places the lines within it
            if (TextWrapping == TextWrapping.NoWrap)
                t.MaxLineCount = 1;
            t.MaxTextWidth = Math.Max(1, finalSize.Width - StrokeThickness);
            _geometry = null;
            return finalSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (_geometry == null)
                _geometry = formatted().BuildGeometry(new Point(StrokeThickness / 2, StrokeThickness / 2));
            // There is no pen when the thickness is zero or no Stroke is set, so only the letters
            // are drawn. Round joins keep sharp glyph corners from showing long pointed spikes.
            Pen pen = StrokeThickness > 0 && Stroke != null ? new Pen(Stroke, StrokeThickness) { LineJoin = PenLineJoin.Round } : null;
            // the outline first, the letters over it, so the outline does not eat into them
            if (pen != null)
                dc.DrawGeometry(null, pen, _geometry);
            // With a null Fill only the outline is drawn.
            dc.DrawGeometry(Fill, null, _geometry);
        }
    }
}
