using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PELLERIX.Chart
{
	/// <summary>
	/// Marks a span of the X axis at the bottom of the plot: a 20 pixel tick at each end, a 10
	/// pixel band between them and the caption sitting on the band. Only the horizontal
	/// orientation with an X axis is drawn.
	/// </summary>
	public class RangeMarker : Series
	{
		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RangeMarker),
			new PropertyMetadata(Orientation.Horizontal, (o, e) => (o as RangeMarker).DoAutoRefresh()));

		public static readonly DependencyProperty StartPositionProperty =
			DependencyProperty.Register("StartPosition", typeof(double), typeof(RangeMarker),
			new PropertyMetadata(0.0, (o, e) => (o as RangeMarker).Refresh()));

		public static readonly DependencyProperty EndPositionProperty =
			DependencyProperty.Register("EndPosition", typeof(double), typeof(RangeMarker),
			new PropertyMetadata(0.0, (o, e) => (o as RangeMarker).Refresh()));

		public static readonly DependencyProperty CaptionProperty =
			DependencyProperty.Register("Caption", typeof(string), typeof(RangeMarker),
			new PropertyMetadata("", (o, e) => (o as RangeMarker).Refresh()));

		public static readonly DependencyProperty MarkerBrushProperty =
			DependencyProperty.Register("MarkerBrush", typeof(Brush), typeof(RangeMarker),
			new PropertyMetadata(Brushes.Black, (o, e) => (o as RangeMarker).Refresh()));

		public static readonly DependencyProperty LineThicknessProperty =
			DependencyProperty.Register("LineThickness", typeof(double), typeof(RangeMarker),
			new PropertyMetadata(1.0, (o, e) => (o as RangeMarker).Refresh()));

		public static readonly DependencyProperty LabelStyleProperty =
			DependencyProperty.Register("LabelStyle", typeof(Style), typeof(RangeMarker),
			new PropertyMetadata(null, (o, e) => (o as RangeMarker).DoAutoRefresh()));

		public Orientation Orientation
		{
			get { return (Orientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}
		/// <summary>
		/// Start and end are taken as given; nothing orders them.
		/// </summary>
		public double StartPosition
		{
			get { return (double)GetValue(StartPositionProperty); }
			set { SetValue(StartPositionProperty, value); }
		}
		public double EndPosition
		{
			get { return (double)GetValue(EndPositionProperty); }
			set { SetValue(EndPositionProperty, value); }
		}
		public string Caption
		{
			get { return (string)GetValue(CaptionProperty); }
			set { SetValue(CaptionProperty, value); }
		}
		/// <summary>
		/// Brush of the two end ticks and of the band.
		/// </summary>
		public Brush MarkerBrush
		{
			get { return (Brush)GetValue(MarkerBrushProperty); }
			set { SetValue(MarkerBrushProperty, value); }
		}
		/// <summary>
		/// Thickness of the two end ticks.
		/// </summary>
		public double LineThickness
		{
			get { return (double)GetValue(LineThicknessProperty); }
			set { SetValue(LineThicknessProperty, value); }
		}
		public Style LabelStyle
		{
			get { return (Style)GetValue(LabelStyleProperty); }
			set { SetValue(LabelStyleProperty, value); }
		}

		Line startLine;
		Line endLine;
		Rectangle band;
		Label label;

		public RangeMarker()
		{
			startLine = new Line();
			endLine = new Line();
			band = new Rectangle();
			label = new Label();
		}

		protected override void chartCanvas_MouseMove(object sender, MouseEventArgs e)
		{
		}
		protected override void chartCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
		}
		protected override void chartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
		}
		protected override void chartCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
		{
		}
		protected override void chartCanvas_MouseLeave(object sender, MouseEventArgs e)
		{
		}
		protected override void chartCanvas_KeyUp(object sender, KeyEventArgs e)
		{
		}
		protected override void chartCanvas_KeyDown(object sender, KeyEventArgs e)
		{
		}

		private void removeElements()
		{
			foreach (UIElement el in new UIElement[] { startLine, endLine, band, label })
			{
				if (chartCanvas.Children.Contains(el))
					chartCanvas.Children.Remove(el);
			}
		}

		public override void Remove()
		{
			if (chartCanvas != null)
			{
				removeElements();
				ChartCanvas = null;
			}
		}

		public override void Refresh()
		{
			if (chartCanvas == null)
				return;

			if (LabelStyle != null)
				label.Style = LabelStyle;

			if (Visibility != Visibility.Visible || Orientation != Orientation.Horizontal || XAxis == null)
			{
				removeElements();
				DataChanged = false;
				return;
			}

			try
			{
				foreach (UIElement el in new UIElement[] { band, startLine, endLine, label })
				{
					if (!chartCanvas.Children.Contains(el))
						chartCanvas.Children.Add(el);
				}

				double x1 = XAxis.GetScaled(StartPosition);
				double x2 = XAxis.GetScaled(EndPosition);
				double bottom = chartCanvas.ActualHeight;

				startLine.X1 = x1; startLine.X2 = x1; startLine.Y1 = bottom - 20; startLine.Y2 = bottom;
				endLine.X1 = x2; endLine.X2 = x2; endLine.Y1 = bottom - 20; endLine.Y2 = bottom;
				startLine.Stroke = MarkerBrush;
				endLine.Stroke = MarkerBrush;
				startLine.StrokeThickness = LineThickness;
				endLine.StrokeThickness = LineThickness;

				band.Width = Math.Abs(x2 - x1);
				band.Height = 10;
				band.Fill = MarkerBrush;
				band.StrokeThickness = 0;
				Canvas.SetLeft(band, Math.Min(x1, x2));
				Canvas.SetTop(band, bottom - 10);

				// The caption starts 2 pixels right of the start tick, its bottom resting on the
				// band.
				label.Content = Caption;
				label.Padding = new Thickness(0);
				label.Margin = new Thickness(0);
				label.FontFamily = FontFamily;
				label.FontSize = FontSize;
				label.FontWeight = FontWeight;
				label.Foreground = Foreground;
				label.Visibility = string.IsNullOrEmpty(Caption) ? Visibility.Collapsed : Visibility.Visible;
				label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				Canvas.SetLeft(label, x1 + 2);
				Canvas.SetTop(label, bottom - 10 - label.DesiredSize.Height);
			}
			catch (Exception exc)
			{
				System.Diagnostics.Trace.WriteLine("RangeMarker::Refresh() -> " + exc.Message + "\r\n" + exc.StackTrace);
				removeElements();
			}

			DataChanged = false;
		}
	}
}
