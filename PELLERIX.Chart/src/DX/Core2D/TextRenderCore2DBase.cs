using System;
using System.Diagnostics;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics;
using SharpDX.Mathematics.Interop;
using SharpDX.DirectWrite;
using Rectangle = SharpDX.Rectangle;
using Font = System.Drawing.Font;
using FontFamily = System.Drawing.FontFamily;
using Factory = SharpDX.DirectWrite.Factory;
using Matrix = SharpDX.Matrix;
using Device = SharpDX.Direct2D1.Device;
using Resource = SharpDX.Direct2D1.Resource;
using StrokeStyle = SharpDX.Direct2D1.StrokeStyle;
using TextLayout = SharpDX.DirectWrite.TextLayout;


namespace PELLERIX.Chart.DX.Core2D
{
    /// <summary>
    /// Base for renderers that draw text; keeps one DirectWrite factory and one text format, built
    /// on attach and rebuilt when a font property changes while attached.
    /// </summary>
    public abstract class TextRenderCore2DBase : ShapeRenderCore2DBase
    {
        #region members
        /// <summary>
        /// Font defaults used until properties are set; the text format is built from these values
        /// in OnAttach.
        /// </summary>
        private string fontFamily = "Arial";
        private int fontSize = 12;
        private FontWeight fontWeight = FontWeight.Regular;

        private Brush foregroundBrush;
        private FontStyle fontStyle;

        private TextAlignment textAlignment;
        private FlowDirection flowDirection = FlowDirection.LeftToRight;
        #endregion

        #region properties
        /// <summary>
        /// Foreground us to draw text
        /// </summary>
        public Brush ForegroundBrush
        {
            get => foregroundBrush;
            set
            {
                var oldValue = foregroundBrush;
                // The previous brush is disposed and the new one collected only when the value
                // actually changed, so setting the same brush again keeps it alive.
                if (SetAffectsRender(ref foregroundBrush, value))
                {
                    this.RemoveAndDispose(ref oldValue);
                    this.Collect(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        /// <value>The font family.</value>
        public string FontFamily
        {
            get { return this.fontFamily; }
            set
            {
                // Before attach there is no factory, so the format is not rebuilt here; OnAttach
                // builds it from the stored values.
                if (SetAffectsRender(ref this.fontFamily, value) && this.IsAttached)
                {
                    this.UpdateFontFormat();
                }
            }
        }

        /// <summary>
        /// Gets or sets the size, in points, of text (ignored if text is not specified).
        /// </summary>
        /// <value>The size of the font.</value>
        public int FontSize
        {
            get { return this.fontSize; }
            set
            {
                if (SetAffectsRender(ref this.fontSize, value) && this.IsAttached)
                {
                    this.UpdateFontFormat();
                }
            }
        }

        /// <summary>
        /// Gets or sets the weight of the font of text (ignored is text is not specified).
        /// </summary>
        /// <value>The font weight.</value>
        public FontWeight FontWeight
        {
            get { return this.fontWeight; }
            set
            {
                if (SetAffectsRender(ref this.fontWeight, value) && this.IsAttached)
                {
                    this.UpdateFontFormat();
                }
            }
        }


        /// <summary>
        /// Get or sets how the text should be stretched or skewed (ignored if text is not specified).
        /// </summary>
        /// <value>The font style.</value>
        public FontStyle FontStyle
        {
            get { return this.fontStyle; }
            set
            {
                if (SetAffectsRender(ref this.fontStyle, value) && this.IsAttached)
                {
                    this.UpdateFontFormat();
                }
            }
        }

        /// <summary>
        /// Gets or sets the drawing text options.
        /// </summary>
        /// <value>The drawing options.</value>
        public DrawTextOptions DrawingOptions { get; set; }


        /// <summary>
        /// Gets or sets how the text should be aligned (ignored if text is not specified).
        /// </summary>
        /// <value>The text align.</value>
        public TextAlignment TextAlignment
        {
            get { return this.textAlignment; }
            // Alignment is not part of the text format, so changing it needs no rebuild; callers
            // set alignment on each layout.
            set { SetAffectsRender(ref this.textAlignment, value); }
        }

        /// <summary>
        /// Gets or sets how the text should be flowed (ignored if text is not specified).
        /// </summary>
        /// <value>The flow direction.</value>
        public FlowDirection FlowDirection
        {
            get { return this.flowDirection; }
            set { SetAffectsRender(ref this.flowDirection, value); }
        }

        protected Factory textFactory;
        protected TextFormat textFormat;
        #endregion

        #region methods

        /// <summary>
        /// Disposes the old format before creating the new one so each rebuild leaves only one
        /// collected format. Requires textFactory, which exists only after OnAttach.
        /// </summary>
        protected void UpdateFontFormat()
        {
            this.RemoveAndDispose(ref this.textFormat);
            this.textFormat = this.Collect(new TextFormat(textFactory, FontFamily, FontWeight, FontStyle, FontSize));
        }

        /// <summary>
        /// Called when [attach].
        /// </summary>
        /// <param name="host">The host.</param>
        /// <returns></returns>
        protected override bool OnAttach(IRenderHost host)
        {
            // Factory and format are created only when the base attach succeeds; on failure
            // nothing is allocated and false is returned.
            if (base.OnAttach(host))
            {
                // An isolated factory keeps its font cache separate from other factories in the
                // process.
                this.textFactory = this.Collect(new Factory(SharpDX.DirectWrite.FactoryType.Isolated));
                this.textFormat = this.Collect(new TextFormat(
                    this.textFactory,
                    FontFamily,
                    FontWeight,
                    FontStyle,
                    FontSize));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets text size
        /// </summary>
        /// <param name="text">text</param>
        /// <param name="availSize">available size</param>
        /// <returns>result size</returns>
        internal Size2F TextSize(string text, Size2F availSize)
        {
            Size2F result = availSize;
            if (this.IsAttached)
            {
                TextLayout tl = null;
                try
                {
                    tl = new TextLayout(textFactory, text, textFormat, availSize.Width, availSize.Height);
                    result = new Size2F(tl.Metrics.Width, tl.Metrics.Height);
                }
                catch (Exception err)
                {
                    // Failures are only traced, not rethrown, so a bad string or size never breaks
                    // layout measuring.
                    System.Diagnostics.Trace.WriteLine($"TextRenderCore2DBase::TextSize('{text ?? ""}', ({availSize.Width.ToString("F1")}|{availSize.Height.ToString("F1")})): {err.Message}");
                }
                finally
                {
                    // The layout is disposed on both success and failure paths.
                    if (tl != null)
                        tl.Dispose();
                }
            }
            return result;
        }

        #endregion
    }
}
