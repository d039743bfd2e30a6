/*
 * Shared base for the 2D render cores that draw text. It keeps the foreground brush and font
 * settings, creates a DirectWrite factory and a text format when the core attaches, and rebuilds
 * the format when a font setting changes while attached. Subclasses build their own TextLayouts
 * from textFactory and textFormat while rendering, and TextSize measures a string the same way.
 */
namespace PELLERIX.Chart.Helix.RenderCore
{
	using System;
	using System.Diagnostics;
	
	using HelixToolkit.Wpf.SharpDX.Core2D;
	using HelixToolkit.Wpf.SharpDX;
	
	using SharpDX.Direct2D1;
	using SharpDX.DirectWrite;
	using SharpDX.Mathematics.Interop;
	using SharpDX;

	using Brush = SharpDX.Direct2D1.Brush;
	using Factory = SharpDX.DirectWrite.Factory;
	using FactoryType = SharpDX.DirectWrite.FactoryType;

	public abstract class TextRenderCore2DBase : ShapeRenderCore2DBase
	{
		private Brush foregroundBrush;
		private string fontFamily = "Arial";
		private int fontSize = 12;
		private FontWeight fontWeight = FontWeight.Normal;
		private FontStyle fontStyle = FontStyle.Normal;
		private TextAlignment textAlignment = TextAlignment.Leading;
		private FlowDirection flowDirection = FlowDirection.LeftToRight;

		/// <summary>
		/// Both are null until OnAttach runs, so building a layout or calling UpdateFontFormat
		/// needs an attached core.
		/// </summary>
		protected Factory textFactory;
		protected TextFormat textFormat;

		public Brush ForegroundBrush
		{
			get
			{
				return this.foregroundBrush;
			}

			set
			{
				// On change, the old brush is disposed and the new one is registered with the
				// core, which then owns it.
				Brush originalBrush = foregroundBrush;
				if (SetAffectsRender(ref foregroundBrush, value))
				{
					RemoveAndDispose(ref originalBrush);
					Collect(value);
				}
			}
		}

		public string FontFamily
		{
			get
			{
				return fontFamily;
			}

			set
			{
				// Before attach, only the field changes; OnAttach later builds the format from the
				// current values.
				if (this.SetAffectsRender(ref fontFamily, value) && IsAttached)
				{
					UpdateFontFormat();
				}
			}
		}

		public int FontSize
		{
			get
			{
				return fontSize;
			}

			set
			{
				if (SetAffectsRender(ref fontSize, value) && IsAttached)
				{
					UpdateFontFormat();
				}
			}
		}

		public FontWeight FontWeight
		{
			get
			{
				return fontWeight;
			}

			set
			{
				if (SetAffectsRender(ref fontWeight, value) && IsAttached)
				{
					UpdateFontFormat();
				}
			}
		}

		public FontStyle FontStyle
		{
			get
			{
				return fontStyle;
			}

			set
			{
				if (SetAffectsRender(ref fontStyle, value) && IsAttached)
				{
					UpdateFontFormat();
				}
			}
		}

		public DrawTextOptions DrawingOptions
		{
			get;
			set;
		}

		public TextAlignment TextAlignment
		{
			get
			{
				return textAlignment;
			}

			set
			{
				SetAffectsRender(ref textAlignment, value);
			}
		}

		public FlowDirection FlowDirection
		{
			get
			{
				return flowDirection;
			}

			set
			{
				SetAffectsRender(ref flowDirection, value);
			}
		}

		/// <summary>
		/// Disposes the current format and creates a new one from the font fields, so each call
		/// makes a fresh DirectWrite object.
		/// </summary>
		protected void UpdateFontFormat()
		{
			RemoveAndDispose(ref textFormat);
			textFormat = Collect(new TextFormat(textFactory, FontFamily, FontWeight, FontStyle, FontSize));
		}

		protected override bool OnAttach(IRenderHost host)
		{
			if (base.OnAttach(host))
			{
				// An isolated factory does not share its state with other DirectWrite factories.
				// Both objects are collected, so the core releases them with its other resources.
				textFactory = Collect(new Factory(FactoryType.Isolated));
				textFormat = Collect(new TextFormat(textFactory, FontFamily, FontWeight, FontStyle, FontSize));

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns availSize unchanged when detached, or when creating the layout fails, in which
		/// case the error is traced. Otherwise it returns the measured size of the text wrapped
		/// within availSize.
		/// </summary>
		internal Size2F TextSize(string text, Size2F availSize)
		{
			Size2F ret = availSize;

			if (IsAttached)
			{
				TextLayout textLayout = null;

				try
				{
					textLayout = new TextLayout(this.textFactory, text, textFormat, availSize.Width, availSize.Height);
					ret = new Size2F(textLayout.Metrics.Width, textLayout.Metrics.Height);
				}
				catch (Exception e)
				{
					Trace.WriteLine("TextRenderCore2DBase::TextSize('" + (text ?? "") + "', (" + availSize.Width.ToString("F1") + "|" + availSize.Height.ToString("F1") + ")): " + e.Message);
				}
				finally
				{
					if (textLayout != null)
					{
						textLayout.Dispose();
					}
				}
			}

			return ret;
		}
	}
}
