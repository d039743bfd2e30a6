using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PELLERIX.Chart
{
	/// <summary>
	/// Marks a position on the X axis with a vertical line between two small triangle tips: the
	/// top tip rests on the height of RelativeSeries at that position (the plot top without one),
	/// the bottom tip on the plot bottom. An optional bitmap and the caption, reading upward, sit
	/// above the top tip. In EditMode the marker can be dragged between MinPosition and
	/// MaxPosition. Only the vertical orientation with an X axis is drawn.
	/// </summary>
	public class PositionMarker : Series
	{
		public static readonly DependencyProperty RelativeSeriesProperty =
			DependencyProperty.Register("RelativeSeries", typeof(Series), typeof(PositionMarker),
			new PropertyMetadata(null, (o, e) => (o as PositionMarker).DoAutoRefresh()));

		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register("Orientation", typeof(Orientation), typeof(PositionMarker),
			new PropertyMetadata(Orientation.Horizontal, (o, e) => (o as PositionMarker).DoAutoRefresh()));

		public static readonly DependencyProperty EditModeProperty =
			DependencyProperty.Register("EditMode", typeof(bool), typeof(PositionMarker), new PropertyMetadata(false));

		/// <summary>
		/// Every change, by code or by dragging, sets PositionHasChanged. The marker redraws at once
		/// only when RefreshOnPositionChanged is set; otherwise it moves on the next refresh.
		/// </summary>
		public static readonly DependencyProperty PositionProperty =
			DependencyProperty.Register("Position", typeof(double), typeof(PositionMarker),
			new PropertyMetadata(0.0, (o, e) =>
			{
				var pm = o as PositionMarker;
				pm.PositionHasChanged = true;
				if (pm.RefreshOnPositionChanged)
					pm.Refresh();
				if (pm.PositionChanged != null)
					pm.PositionChanged(pm, null);
			}));

		public static readonly DependencyProperty MinPositionProperty =
			DependencyProperty.Register("MinPosition", typeof(double), typeof(PositionMarker), new PropertyMetadata(0.0));

		/// <summary>
		/// Unlimited by default, so only a set or bound MaxPosition stops a drag.
		/// </summary>
		public static readonly DependencyProperty MaxPositionProperty =
			DependencyProperty.Register("MaxPosition", typeof(double), typeof(PositionMarker), new PropertyMetadata(double.MaxValue));

		public static readonly DependencyProperty CaptionProperty =
			DependencyProperty.Register("Caption", typeof(string), typeof(PositionMarker),
			new PropertyMetadata("", (o, e) => (o as PositionMarker).Refresh()));

		public static readonly DependencyProperty MarkerBitmapProperty =
			DependencyProperty.Register("MarkerBitmap", typeof(ImageSource), typeof(PositionMarker),
			new PropertyMetadata(null, (o, e) => (o as PositionMarker).Refresh()));

		public static readonly DependencyProperty XOffsetProperty =
			DependencyProperty.Register("XOffset", typeof(double), typeof(PositionMarker),
			new PropertyMetadata(0.0, (o, e) => (o as PositionMarker).Refresh()));

		public static readonly DependencyProperty YOffsetProperty =
			DependencyProperty.Register("YOffset", typeof(double), typeof(PositionMarker),
			new PropertyMetadata(0.0, (o, e) => (o as PositionMarker).Refresh()));

		public static readonly DependencyProperty RefreshOnPositionChangedProperty =
			DependencyProperty.Register("RefreshOnPositionChanged", typeof(bool), typeof(PositionMarker), new PropertyMetadata(true));

		public static readonly DependencyProperty PositionHasChangedProperty =
			DependencyProperty.Register("PositionHasChanged", typeof(bool), typeof(PositionMarker), new PropertyMetadata(false));

		public static readonly DependencyProperty LineBrushProperty =
			DependencyProperty.Register("LineBrush", typeof(Brush), typeof(PositionMarker),
			new PropertyMetadata(Brushes.Red, (o, e) => (o as PositionMarker).Refresh()));

		public static readonly DependencyProperty LineThicknessProperty =
			DependencyProperty.Register("LineThickness", typeof(double), typeof(PositionMarker),
			new PropertyMetadata(1.0, (o, e) => (o as PositionMarker).Refresh()));

		public static readonly DependencyProperty TextBrushProperty =
			DependencyProperty.Register("TextBrush", typeof(Brush), typeof(PositionMarker),
			new PropertyMetadata(Brushes.Black, (o, e) => (o as PositionMarker).Refresh()));

		public static readonly DependencyProperty LabelStyleProperty =
			DependencyProperty.Register("LabelStyle", typeof(Style), typeof(PositionMarker),
			new PropertyMetadata(null, (o, e) => (o as PositionMarker).DoAutoRefresh()));

		/// <summary>
		/// The series whose height the top tip follows: a LineSeries or a MultiBarSeries.
		/// </summary>
		public Series RelativeSeries
		{
			get { return (Series)GetValue(RelativeSeriesProperty); }
			set { SetValue(RelativeSeriesProperty, value); }
		}
		public Orientation Orientation
		{
			get { return (Orientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}
		/// <summary>
		/// True when the user may drag the marker with the mouse.
		/// </summary>
		public bool EditMode
		{
			get { return (bool)GetValue(EditModeProperty); }
			set { SetValue(EditModeProperty, value); }
		}
		public double Position
		{
			get { return (double)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}
		/// <summary>
		/// Raised after every Position change, with null event args.
		/// </summary>
		public event EventHandler PositionChanged;
		public double MinPosition
		{
			get { return (double)GetValue(MinPositionProperty); }
			set { SetValue(MinPositionProperty, value); }
		}
		public double MaxPosition
		{
			get { return (double)GetValue(MaxPositionProperty); }
			set { SetValue(MaxPositionProperty, value); }
		}
		public string Caption
		{
			get { return (string)GetValue(CaptionProperty); }
			set { SetValue(CaptionProperty, value); }
		}
		public ImageSource MarkerBitmap
		{
			get { return (ImageSource)GetValue(MarkerBitmapProperty); }
			set { SetValue(MarkerBitmapProperty, value); }
		}
		/// <summary>
		/// Pixels the whole marker is moved to the right.
		/// </summary>
		public double XOffset
		{
			get { return (double)GetValue(XOffsetProperty); }
			set { SetValue(XOffsetProperty, value); }
		}
		/// <summary>
		/// Pixels the top tip, bitmap and caption are moved down.
		/// </summary>
		public double YOffset
		{
			get { return (double)GetValue(YOffsetProperty); }
			set { SetValue(YOffsetProperty, value); }
		}
		public bool RefreshOnPositionChanged
		{
			get { return (bool)GetValue(RefreshOnPositionChangedProperty); }
			set { SetValue(RefreshOnPositionChangedProperty, value); }
		}
		/// <summary>
		/// Set by every Position change and cleared when the marker is drawn, so a caller that
		/// turned RefreshOnPositionChanged off can tell when a refresh is due.
		/// </summary>
		public bool PositionHasChanged
		{
			get { return (bool)GetValue(PositionHasChangedProperty); }
			set { SetValue(PositionHasChangedProperty, value); }
		}
		public Brush LineBrush
		{
			get { return (Brush)GetValue(LineBrushProperty); }
			set { SetValue(LineBrushProperty, value); }
		}
		public double LineThickness
		{
			get { return (double)GetValue(LineThicknessProperty); }
			set { SetValue(LineThicknessProperty, value); }
		}
		public Brush TextBrush
		{
			get { return (Brush)GetValue(TextBrushProperty); }
			set { SetValue(TextBrushProperty, value); }
		}
		public Style LabelStyle
		{
			get { return (Style)GetValue(LabelStyleProperty); }
			set { SetValue(LabelStyleProperty, value); }
		}

		Polygon topTip;
		Polygon bottomTip;
		Line line;
		Image image;
		Label label;
		bool dragging;

		public PositionMarker()
		{
			topTip = new Polygon();
			bottomTip = new Polygon();
			line = new Line();
			image = new Image();
			label = new Label();
			label.LayoutTransform = new RotateTransform(-90);
			topTip.Points.Add(new Point(-4, -8));
			topTip.Points.Add(new Point(0, 0));
			topTip.Points.Add(new Point(4, -8));
			bottomTip.Points.Add(new Point(-4, 0));
			bottomTip.Points.Add(new Point(0, -8));
			bottomTip.Points.Add(new Point(4, 0));
		}

		/// <summary>
		/// Screen x of the marker line.
		/// </summary>
		private double ScreenX
		{
			get { return XOffset + XAxis.GetScaled(Position); }
		}

		#region Dragging
		/// <summary>
		/// A press within 4 pixels of the line (plus half its thickness) starts a drag in EditMode.
		/// </summary>
		protected override void chartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (!EditMode || XAxis == null || Visibility != Visibility.Visible || Orientation != Orientation.Vertical)
				return;
			var p = e.GetPosition(chartCanvas);
			if (Math.Abs(p.X - ScreenX) <= 4 + LineThickness / 2)
			{
				dragging = true;
				chartCanvas.CaptureMouse();
				e.Handled = true;
			}
		}

		/// <summary>
		/// While dragging, the position follows the pointer, kept within MinPosition..MaxPosition.
		/// </summary>
		protected override void chartCanvas_MouseMove(object sender, MouseEventArgs e)
		{
			if (!dragging)
				return;
			var pos = XAxis.GetValueFromScreen(e.GetPosition(chartCanvas).X - XOffset);
			if (pos > MaxPosition)
				pos = MaxPosition;
			if (pos < MinPosition)
				pos = MinPosition;
			Position = pos;
		}

		protected override void chartCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (!dragging)
				return;
			dragging = false;
			chartCanvas.ReleaseMouseCapture();
			Refresh();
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
		#endregion Dragging

		private void removeElements()
		{
			foreach (UIElement el in new UIElement[] { topTip, bottomTip, line, image, label })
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

			if (Visibility != Visibility.Visible || Orientation != Orientation.Vertical || XAxis == null)
			{
				removeElements();
				DataChanged = false;
				return;
			}

			try
			{
				foreach (UIElement el in new UIElement[] { line, topTip, bottomTip, image, label })
				{
					if (!chartCanvas.Children.Contains(el))
						chartCanvas.Children.Add(el);
				}
				PositionHasChanged = false;

				// The top tip rests on the related series at this position, else on the plot top.
				double y = 0;
				if (RelativeSeries is LineSeries)
					y = (RelativeSeries as LineSeries).GetHeightAt(Position);
				else if (RelativeSeries is MultiBarSeries)
					y = (RelativeSeries as MultiBarSeries).getHeightAt(Position);
				y += YOffset;
				double x = ScreenX;
				double bottom = chartCanvas.ActualHeight;

				topTip.Fill = LineBrush;
				bottomTip.Fill = LineBrush;
				Canvas.SetLeft(topTip, x);
				Canvas.SetTop(topTip, y);
				Canvas.SetLeft(bottomTip, x);
				Canvas.SetTop(bottomTip, bottom);

				line.X1 = x; line.X2 = x;
				line.Y1 = y - 1; line.Y2 = bottom - 1;
				line.Stroke = LineBrush;
				line.StrokeThickness = LineThickness;

				// The bitmap is centred on the line, its bottom edge 9 pixels above the tip's point.
				double captionBottom = y - 10;
				if (MarkerBitmap != null)
				{
					image.Source = MarkerBitmap;
					image.Width = MarkerBitmap.Width;
					image.Height = MarkerBitmap.Height;
					image.Visibility = Visibility.Visible;
					Canvas.SetLeft(image, x - MarkerBitmap.Width / 2);
					Canvas.SetTop(image, y - MarkerBitmap.Height - 9);
					captionBottom -= MarkerBitmap.Height + 5;
				}
				else
					image.Visibility = Visibility.Collapsed;

				// The caption reads upward from above the tip (or the bitmap), centred on the line.
				label.Content = Caption;
				label.Padding = new Thickness(0);
				label.Margin = new Thickness(0);
				label.FontFamily = FontFamily;
				label.FontSize = FontSize;
				label.FontWeight = FontWeight;
				label.Foreground = TextBrush;
				label.Visibility = string.IsNullOrEmpty(Caption) ? Visibility.Collapsed : Visibility.Visible;
				label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				Canvas.SetLeft(label, x - label.DesiredSize.Width / 2);
				Canvas.SetTop(label, captionBottom - label.DesiredSize.Height);
			}
			catch (Exception exc)
			{
				System.Diagnostics.Trace.WriteLine("PositionMarker::Refresh() -> " + exc.Message + "\r\n" + exc.StackTrace);
				removeElements();
			}

			DataChanged = false;
		}
	}
}
