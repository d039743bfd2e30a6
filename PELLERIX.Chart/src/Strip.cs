/*
 * Draws a shaded band across the chart between StartPosition and EndPosition on one axis, with a
 * caption placed over it. One Rectangle and one Label are created once and reused: Refresh adds
 * them to the canvas and sizes and positions them from the axis scaling, while Remove, the hidden
 * path and the failure path take them off again. Orientation picks the axis. Vertical measures the
 * band on YAxis and stretches it across the canvas width, and Horizontal measures it on XAxis and
 * stretches it down the canvas height. Property changes redraw through DoAutoRefresh or a direct
 * Refresh.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Diagnostics;

namespace PELLERIX.Chart
{
	/// <summary>
	/// A series consisting of elements that fills the beginning to end along main axis.
	/// </summary>
	public class Strip : Series
	{
		/// <summary>
		/// Smallest thickness in pixels the band may have along the measured axis; a band that
		/// scales to 3 px with MinSize 6 is drawn 6 px thick.
		/// </summary>
		public static readonly DependencyProperty MinSizeProperty =
			DependencyProperty.Register("MinSize", typeof( double ), typeof( Strip ),
			new PropertyMetadata( 0.0, delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				var g = o as Strip;
				g.DoAutoRefresh();
			} ));

		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register( "Orientation", typeof( Orientation ), typeof( Strip ),
			new PropertyMetadata( Orientation.Horizontal, delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				var g = o as Strip;
				g.DoAutoRefresh();
			} ) );

		/// <summary>
		/// Start and end are data values on the chosen axis, and a change to either calls Refresh
		/// directly rather than DoAutoRefresh.
		/// </summary>
		public static readonly DependencyProperty StartPositionProperty =
			DependencyProperty.Register( "StartPosition", typeof( double ), typeof( Strip ),
			new PropertyMetadata( 0.0, delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				var g = o as Strip;
				g.Refresh();
			} ) );

		public static readonly DependencyProperty EndPositionProperty =
			DependencyProperty.Register( "EndPosition", typeof( double ), typeof( Strip ),
			new PropertyMetadata( 0.0, delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				var g = o as Strip;
				 g.Refresh();
			} ) );


		public static readonly DependencyProperty CaptionProperty =
			DependencyProperty.Register( "Caption", typeof( string ), typeof( Strip ),
			new PropertyMetadata( "", delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				var g = o as Strip;
				 g.Refresh();
			} ) );

		/// <summary>
		/// Fill for the band; this property has no change callback, so a new brush appears on the
		/// next Refresh.
		/// </summary>
		public static readonly DependencyProperty StripBrushProperty =
			DependencyProperty.Register( "StripBrush", typeof( Brush ), typeof( Strip ),
			new PropertyMetadata( Brushes.Green ) );

		public static readonly DependencyProperty LabelStyleProperty =
			DependencyProperty.Register( "LabelStyle", typeof( Style ), typeof( Strip ),
			new PropertyMetadata( null, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
			{
				var g = o as Strip;
				g.DoAutoRefresh();
			} ) );


		public double MinSize
		{
			get { return (double)GetValue( MinSizeProperty ); }
			set { SetValue( MinSizeProperty, value ); }
		}
		public Orientation Orientation
		{
			get { return (Orientation)GetValue( OrientationProperty ); }
			set { SetValue( OrientationProperty, value ); }
		}
		public double StartPosition
		{
			get { return (double)GetValue( StartPositionProperty ); }
			set { SetValue( StartPositionProperty, value ); }
		}
		public double EndPosition
		{
			get { return (double)GetValue( EndPositionProperty ); }
			set { SetValue( EndPositionProperty, value ); }
		}
		public string Caption
		{
			get { return (string)GetValue( CaptionProperty ); }
			set { SetValue( CaptionProperty, value ); }
		}
		public Brush StripBrush
		{
			get { return (Brush)GetValue( StripBrushProperty ); }
			set { SetValue( StripBrushProperty, value ); }
		}
		public Style LabelStyle
		{
			get { return (Style)GetValue( LabelStyleProperty ); }
			set { SetValue( LabelStyleProperty, value ); }
		}

		/// <summary>
		/// Both are created once in the constructor and reused by every Refresh, so the canvas
		/// holds at most one of each per strip.
		/// </summary>
		Rectangle strip;
		Label label;

		public Strip()
		{
			strip = new Rectangle();
			label = new Label();
		}


		/// <summary>
		/// The input overrides are left empty, so a strip does not react to mouse or keyboard
		/// events on the canvas.
		/// </summary>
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

		/// <summary>
		/// Detaches both elements, checking Contains first, then clears ChartCanvas.
		/// </summary>
		public override void Remove()
		{
			if (chartCanvas != null)
			{
				if (chartCanvas.Children.Contains( strip ))
				{
					chartCanvas.Children.Remove( strip );
				}
				if (chartCanvas.Children.Contains( label ))
				{
					chartCanvas.Children.Remove( label );
				}

				ChartCanvas = null;
			}
		}

		/// <summary>
		/// Rebuilds the band's size and position from the current axes; with no canvas it does
		/// nothing and leaves DataChanged untouched.
		/// </summary>
		public override void Refresh()
		{
			if (chartCanvas != null)
			{
				if (LabelStyle != null)
				{
					label.Style = LabelStyle;
				}

				if (Visibility == Visibility.Visible)
				{
					try
					{


						double start = StartPosition;

						double end = EndPosition;
						// Equal positions would give a band with no thickness, so the end moves
						// one data unit: start 2 and end 2 draw from 2 to 3, which MinSize may
						// widen further.
						if (start == end)
						{
							end++;
						}


						// Each element is added only when missing, so repeated refreshes reuse the
						// same elements instead of stacking copies.
						if (!chartCanvas.Children.Contains( strip ))
						{
							chartCanvas.Children.Add( strip );
						}

						if (!chartCanvas.Children.Contains( label ))
						{
							chartCanvas.Children.Add( label );
						}

						if (Orientation == Orientation.Vertical)
						{
							if (YAxis != null)
							{
								double t0 = YAxis.GetScaled( start );
								double t1 = YAxis.GetScaled( end );
								strip.Width = chartCanvas.ActualWidth;
								strip.Height = Math.Abs( t1 - t0 );
								if (strip.Height < MinSize)
								{
									strip.Height = MinSize;
								}
								strip.Fill = StripBrush;
								strip.StrokeThickness = 0;

								Canvas.SetLeft( strip, 0 );
								// Taking the lesser end keeps the top edge right whichever of
								// start and end scales higher on screen.
								Canvas.SetTop( strip, Math.Min( t0, t1 ) );

								label.Content = Caption;
								label.Padding = new Thickness( 0 );
								label.Margin = new Thickness( 0 );
								label.FontFamily = FontFamily;
								label.FontSize = FontSize;
								label.FontWeight = FontWeight;
								// Measured against the band so the caption can be centred in it: a
								// 40 px band and a 16 px caption put it 12 px below the band's top.
								label.Measure( new Size( strip.Width, strip.Height ) );
								Canvas.SetLeft( label, 15 );
								Canvas.SetTop( label, Math.Min( t0, t1 ) + (strip.Height - label.DesiredSize.Height) / 2);
							}
						}
						else
						{
							if (XAxis != null)
							{
								double t0 = XAxis.GetScaled( start );
								double t1 = XAxis.GetScaled( end );
								strip.Height = chartCanvas.ActualHeight;
								strip.Width = Math.Abs( t1 - t0 );
								if (strip.Width < MinSize)
								{
									strip.Width = MinSize;
								}
								strip.Fill = StripBrush;
								strip.StrokeThickness = 0;
								// The left edge is t0 itself, so the band extends rightwards from
								// the scaled StartPosition.
								Canvas.SetLeft( strip, t0 );
								Canvas.SetTop( strip, 0 );


								label.Content = Caption;
								label.Padding = new Thickness( 0 );
								label.Margin = new Thickness( 0 );
								label.FontFamily = FontFamily;
								label.FontSize = FontSize;
								label.FontWeight = FontWeight;
								label.Foreground = Foreground;
								label.HorizontalContentAlignment = HorizontalContentAlignment;
								label.Measure( new Size( strip.Width, strip.Height ) );
								// The label is inset 5 px from each side of the band and given the
								// remaining width, so HorizontalContentAlignment aligns the
								// caption within the band.
								label.Width = strip.Width - 10;
								Canvas.SetLeft( label, t0 + 5 );
								Canvas.SetTop( label, 10 );
							}
						}
					}
					catch (Exception exc)
					{
						// Any failure while sizing is logged to Trace and both elements are taken
						// off, so a half-positioned band is not left showing.
						System.Diagnostics.Trace.WriteLine( "Strip::Refresh() -> " + exc.Message + "\r\n" + exc.StackTrace );
						if (chartCanvas.Children.Contains( strip ))
						{
							chartCanvas.Children.Remove( strip );
						}
						if (chartCanvas.Children.Contains( label ))
						{
							chartCanvas.Children.Remove( label );
						}
					}
				}
				else
				{
					// A hidden strip keeps its elements but takes them off the canvas until it is
					// visible again.
					if (chartCanvas.Children.Contains( strip ))
					{
						chartCanvas.Children.Remove( strip );
					}
					if (chartCanvas.Children.Contains( label ))
					{
						chartCanvas.Children.Remove( label );
					}
				}

				// Cleared after every refresh that had a canvas, whether the band was drawn,
				// hidden or failed.
				DataChanged = false;
			}
		}
	}
}
