/*
 * Draws one rectangle per data item, laid end to end along the X axis. Each item's LengthMember
 * value sets the rectangle's width and moves the running X position on. Its vertical extent runs
 * either from MinMember to MaxMember or as a band BarWidth tall around YMember. Refresh finds
 * those members by reflection on the first item's type, rebuilds every rectangle and keeps them in
 * Data order with the source item in Tag. In EditMode, mouse moves find the rectangle under the
 * pointer, a left press starts a drag, and dragging writes a new Y value back into that item and
 * redraws.
 */
using System.Collections.Generic;
using System.Reflection;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace PELLERIX.Chart
{
	/// <summary>
	/// A stepped line series. Works with application-created data.
	/// </summary>
	public class WideLineSeries : Series
	{
		/// <summary>
		/// Makes the canvas focusable only while editing; if no canvas is attached yet, the value
		/// is only stored.
		/// </summary>
		public static readonly DependencyProperty EditModeProperty =
			DependencyProperty.Register("EditMode", typeof( bool ), typeof( WideLineSeries ),
			new PropertyMetadata( false, delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				WideLineSeries s = o as WideLineSeries;
				if (s.chartCanvas != null)
				{
					s.chartCanvas.Focusable = s.EditMode;
				}
			} ) );

		/// <summary>
		/// Names of item properties that Refresh resolves by reflection; MinMember and MaxMember
		/// must both match for the min-to-max layout to be used.
		/// </summary>
		public static readonly DependencyProperty MinMemberProperty =
			DependencyProperty.Register( "MinMember", typeof( string ), typeof( WideLineSeries ),
			new PropertyMetadata( "", delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				WideLineSeries s = o as WideLineSeries;
				s.DoAutoRefresh();
			} ) );

		public static readonly DependencyProperty MaxMemberProperty =
			DependencyProperty.Register( "MaxMember", typeof( string ), typeof( WideLineSeries ),
			new PropertyMetadata( "", delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				WideLineSeries s = o as WideLineSeries;
				s.DoAutoRefresh();
			} ) );

		public static readonly DependencyProperty LengthMemberProperty =
			DependencyProperty.Register( "LengthMember", typeof( string ), typeof( WideLineSeries ),
			new PropertyMetadata( "", delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				WideLineSeries s = o as WideLineSeries;
				s.DoAutoRefresh();
			} ) );

		public static readonly DependencyProperty BarBorderBrushProperty =
			DependencyProperty.Register("BarBorderBrush", typeof( Brush ), typeof( WideLineSeries ),
			new PropertyMetadata( Brushes.Black, delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				WideLineSeries s = o as WideLineSeries;
				s.DoAutoRefresh();
			} ) );

		public static readonly DependencyProperty BarFillBrushProperty =
			DependencyProperty.Register("BarFillBrush", typeof( Brush ), typeof( WideLineSeries ),
			new PropertyMetadata( Brushes.Green, delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				WideLineSeries s = o as WideLineSeries;
				s.DoAutoRefresh();
			} ) );

		public static readonly DependencyProperty BarBorderThicknessProperty =
			DependencyProperty.Register( "BarBorderThickness", typeof( double ), typeof( WideLineSeries ),
			new PropertyMetadata( 1.0, delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				WideLineSeries s = o as WideLineSeries;
				s.DoAutoRefresh();
			} ) );

		/// <summary>
		/// Height of each bar in Y data units when no min/max pair is found, placed around the
		/// item's Y value.
		/// </summary>
		public static readonly DependencyProperty BarWidthProperty =
			DependencyProperty.Register( "BarWidth", typeof( double ), typeof( WideLineSeries ),
			new PropertyMetadata( 10.0, delegate( DependencyObject o, DependencyPropertyChangedEventArgs e )
			{
				WideLineSeries s = o as WideLineSeries;
				s.DoAutoRefresh();
			} ) );

		/// <summary>
		/// Moves where the first item starts: X begins at -XOffset, so XOffset 2 shifts every bar
		/// two units left.
		/// </summary>
		public static readonly DependencyProperty XOffsetProperty =
			DependencyProperty.Register("XOffset", typeof( double ), typeof( WideLineSeries ), new PropertyMetadata( 0.0 ) );


		public bool EditMode
		{
			get { return (bool)GetValue( EditModeProperty ); }
			set { SetValue( EditModeProperty, value ); }
		}
		public string MinMember
		{
			get { return (string)GetValue( MinMemberProperty ); }
			set { SetValue( MinMemberProperty, value ); }
		}
		public string MaxMember
		{
			get { return (string)GetValue( MaxMemberProperty ); }
			set { SetValue( MaxMemberProperty, value ); }
		}
		public string LengthMember
		{
			get { return (string)GetValue( LengthMemberProperty ); }
			set { SetValue( LengthMemberProperty, value ); }
		}
		public Brush BarBorderBrush
		{
			get => (Brush)GetValue( BarBorderBrushProperty );
			set => SetValue( BarBorderBrushProperty, value );
		}
		public Brush BarFillBrush
		{
			get => (Brush)GetValue( BarFillBrushProperty );
			set => SetValue( BarFillBrushProperty, value );
		}
		public double BarBorderThickness
		{
			get => (double)GetValue( BarBorderThicknessProperty );
			set => SetValue( BarBorderThicknessProperty, value );
		}
		public double BarWidth
		{
			get => (double)GetValue( BarWidthProperty );
			set => SetValue( BarWidthProperty, value );
		}
		public double XOffset
		{
			get => (double)GetValue( XOffsetProperty );
			set => SetValue( XOffsetProperty, value );
		}

		/// <summary>
		/// Rectangles are kept in Data order, so an index here matches the item's position in Data;
		/// _mouseOverIndex points into this list, with -1 meaning no bar is under the pointer.
		/// </summary>
		private List<Rectangle> _rectangles = new List<Rectangle>();
		private int _mouseOverIndex = -1;

		public WideLineSeries()
		{
		}
		
		protected override void chartCanvas_MouseMove(object sender, MouseEventArgs e)
		{
			if (!EditMode || ChartCanvas == null)
			{
				return;
			}

			chartCanvas.Focus();

			Point mousePos = e.GetPosition( chartCanvas );

			// With no button down, this finds the first rectangle under the pointer and redraws
			// only when that index changes, so the red highlight follows the pointer without a
			// redraw on every move.
			if (e.LeftButton == MouseButtonState.Released)
			{
				int oldInd = _mouseOverIndex;
				_mouseOverIndex = -1;
				for (int ind = 0; ind < _rectangles.Count; ind++)
				{
					if (_rectangles[ ind ].IsMouseOver)
					{
						_mouseOverIndex = ind;
						break;
					}
				}
				if (oldInd != _mouseOverIndex)
				{
					Refresh();
				}

				if (_mouseOverIndex > -1)
				{
					e.Handled = true;
					return;
				}
			}
			else
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				// The drag distance is measured from the press point, is positive when the pointer
				// moves up, and is converted into a length in Y units.
				double screen = startPoint.Y - mousePos.Y;
				double newVal = YAxis.GetValueFromLen( screen );

				if (_mouseOverIndex > -1 && _mouseOverIndex < _rectangles.Count)
				{
					object obj = _rectangles[ _mouseOverIndex ].Tag;

					if (YProp != null)
					{
						double val = getValue( obj, YProp );
						if (YMemberConverter != null)
						{
							val = (double)YMemberConverter.Convert( val, typeof( double ), null, null );
						}
						// The first move after a press stores the item's current Y as startValue.
						// Later moves add the whole distance to that fixed value instead of adding
						// up steps: Y 4 and a drag worth 2 units give 6, however many moves occur.
						if (start)
						{
							start = false;
							startValue = val;
						}
						val = startValue + newVal;
						if (YMemberConverter != null)
						{
							// The converter maps the value back to the item's own units before it
							// is written into the property by reflection.
							val = (double)YMemberConverter.ConvertBack( val, typeof( double ), null, null );
						}

						YProp.SetValue( obj, val, null );
						// Refresh rebuilds all rectangles, so the list is replaced on each drag
						// step; the dragged bar keeps its index as long as Data keeps its order.
						Refresh();

						e.Handled = true;
					}
				}
			}
		}

		protected override void chartCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
		}

		/// <summary>
		/// Drag state, set by the left press and read by mouse moves; start means startValue has
		/// not been stored yet.
		/// </summary>
		Point startPoint;
		bool start;
		double startValue;

		protected override void chartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (EditMode)
			{
				// A drag starts only when an earlier move has already found a bar under the
				// pointer.
				if (_mouseOverIndex > -1)
				{
					start = true;
					startPoint = e.GetPosition( chartCanvas );
				}
			}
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

		public override void Remove()
		{
			if (chartCanvas != null)
			{
				// destroy the geometry
				foreach (Rectangle i in _rectangles)
				{
					chartCanvas.Children.Remove( i );
				}
				_rectangles.Clear();

				ChartCanvas = null;
			}
		}

		/// <summary>
		/// Refresh resolves these and the drag code reuses them; YProp stays null until a Refresh
		/// finds the Y member.
		/// </summary>
		PropertyInfo YProp;
		PropertyInfo LengthProp;
		PropertyInfo minProp;
		PropertyInfo maxProp;

		/// <summary>
		/// When a canvas and Data exist, the previous rectangles are always cleared first, so a
		/// hidden series ends with none drawn.
		/// </summary>
		public override void Refresh()
		{
			if (chartCanvas != null && Data != null)
			{
				foreach (Rectangle path in _rectangles)
				{
					if (chartCanvas.Children.Contains( path ))
					{
						chartCanvas.Children.Remove( path );
					}
				}
				_rectangles.Clear();

				if (Visibility == Visibility.Visible)
				{
					// Data stays locked while it is enumerated; every way out of the block,
					// including the empty-data return and the rethrown exception, releases it.
					LockData();
					try
					{
					var enumerator = Data.GetEnumerator();
					if (enumerator.MoveNext())
					{
						var type = enumerator.Current.GetType();

						LengthProp = YProp = minProp = maxProp = null;
						PropertyInfo[] props = type.GetProperties();

						foreach (PropertyInfo p in props)
						{
							// The else-if chain lets one property fill only the first of Length,
							// Y, Min and Max that it matches, and the properties found on the
							// first item's type are used for every item.
							if (p.Name == LengthMember)
							{
								LengthProp = p;
							}
							else
							if (p.Name == YMember)
							{
								YProp = p;
							}
							else
							if (p.Name == MinMember)
							{
								minProp = p;
							}
							else
							if (p.Name == MaxMember)
							{
								maxProp = p;
							}
						}
					}
					else
					{
						ReleaseData();
						return;
					}
					
					// Without both axes, a length property and a Y property nothing is drawn,
					// though the old rectangles have already been removed.
					if (XAxis != null && YAxis != null && LengthProp != null && YProp != null)
					{
						double x = -XOffset;
						int ind = 0;

						foreach (object obj in Data)
						{
							double len = getValue( obj, LengthProp );
							double y = getValue( obj, YProp );
							if (_yMemberConverter != null)
							{
								y = (double)_yMemberConverter.Convert( y, typeof( double ), null, null );
							}

							Rectangle rect = new Rectangle();
							rect.Tag = obj;

							if (EditMode && _mouseOverIndex == ind)
							{
								rect.Fill = Brushes.Red;
							}
							else
							{
								rect.Fill = BarFillBrush;
							}
							rect.Stroke = BarBorderBrush;
							rect.StrokeThickness = BarBorderThickness;
							double tx = XAxis.GetLenScaled( len );
							// A zero or negative scaled length still gives a bar 1 px wide.
							rect.Width = tx > 0 ? tx : 1;


							
							if (minProp != null && maxProp != null)
							{ 
								double min = getValue( obj, minProp );
								double max = getValue( obj, maxProp );

								rect.Height = YAxis.GetLenScaled( max - min );

								_rectangles.Add( rect );
								chartCanvas.Children.Add( rect );

								Canvas.SetLeft( rect, XAxis.GetScaled( x ) );
								// The top edge goes at the scaled max, so the rectangle covers max
								// - min in Y units.
								Canvas.SetTop( rect, YAxis.GetScaled( max) );


							}
							else
							{

								rect.Height = YAxis.GetLenScaled( BarWidth );

								_rectangles.Add( rect );
								chartCanvas.Children.Add( rect );

								Canvas.SetLeft( rect, XAxis.GetScaled( x ) );
								// A top at y + BarWidth / 2 with a height of BarWidth centres the
								// bar on y: y 5 and BarWidth 10 give a bar spanning 0 to 10 in
								// data units.
								Canvas.SetTop( rect, YAxis.GetScaled( y + BarWidth / 2 ) );
							}

							// Bars meet end to end: lengths 2 then 3 with XOffset 0 start at 0 and
							// 2, leaving x at 5.
							x += len;
							ind++;
						}
					}

					}
					catch
					{
						ReleaseData();
						throw;
					}
					ReleaseData();

				}

			}

		}
	}

}
