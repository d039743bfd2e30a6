/*
 * Draws a band chart: each data item gives an X and two Y values, the YMember values form an upper
 * polyline and the Y2Member values a lower one, and a polygon can fill the space between them.
 * Refresh reads Data as an IList and caches converted points, adding only items it has not read
 * yet while DataChanged is set. It then maps the cached points through the axes to rounded screen
 * coordinates, optionally averaging points that land in the same X bucket, and builds the fill
 * polygon from those line points. Property-changed callbacks push brushes and thickness straight
 * onto the three shapes, and all data reads happen between LockData and ReleaseData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PELLERIX.Chart
{
  public class PolygonSeries : Series
  {
    /// <summary>
    /// When true, Refresh merges consecutive cached points whose X falls in the same rounded bucket
    /// into one averaged vertex instead of drawing each point.
    /// </summary>
    public static readonly DependencyProperty ReduceSameXValuesProperty = DependencyProperty.Register("ReduceSameXValues", typeof(bool), typeof(PolygonSeries), new PropertyMetadata(false));
    public bool ReduceSameXValues
    {
      get { return (bool)GetValue(ReduceSameXValuesProperty); }
      set { SetValue(ReduceSameXValuesProperty, value); }
    }

    /// <summary>
    /// Only the fill polygon uses this brush; it receives a frozen copy of the new value.
    /// </summary>
    public static readonly DependencyProperty FillBrushProperty = DependencyProperty.Register("FillBrush", typeof(Brush), typeof(PolygonSeries), new PropertyMetadata(Brushes.Green, (DependencyObject o, DependencyPropertyChangedEventArgs e) =>
    {
      PolygonSeries ls = o as PolygonSeries;
      if (ls != null)
        ls.areapolygon.Fill = ((Brush)e.NewValue).GetAsFrozen() as Brush;
    }));
    public Brush FillBrush
    {
      get { return (Brush)GetValue(FillBrushProperty); }
      set { SetValue(FillBrushProperty, value); }
    }
    /// <summary>
    /// Adds or removes the polygon at once, but only while a canvas is attached; without one,
    /// Refresh puts the shapes in place on its next run.
    /// </summary>
    public static readonly DependencyProperty FillAreaProperty = DependencyProperty.Register("FillArea", typeof(bool), typeof(PolygonSeries), new PropertyMetadata(false, (DependencyObject o, DependencyPropertyChangedEventArgs e) =>
    {
      PolygonSeries ls = o as PolygonSeries;
      if (ls != null && ls.ChartCanvas != null)
      {
        if(!(bool)e.NewValue)
        {
          if (ls.ChartCanvas.Children.Contains(ls.areapolygon))
            ls.ChartCanvas.Children.Remove(ls.areapolygon);
        }
        else
        {
          if (!ls.ChartCanvas.Children.Contains(ls.areapolygon))
            ls.ChartCanvas.Children.Add(ls.areapolygon);
        }
      }
    }));
    public bool FillArea
    {
      get { return (bool)GetValue(FillAreaProperty); }
      set { SetValue(FillAreaProperty, value); }
    }
    /// <summary>
    /// Each line gets its own frozen copy of the new brush.
    /// </summary>
    public static readonly DependencyProperty LineBrushProperty = DependencyProperty.Register("LineBrush", typeof(Brush), typeof(PolygonSeries), new PropertyMetadata(Brushes.Red, (DependencyObject o, DependencyPropertyChangedEventArgs e) =>
    {
      PolygonSeries ls = o as PolygonSeries;
      if (ls != null)
      {
        ls.upperline.Stroke = ((Brush)e.NewValue).GetAsFrozen() as Brush;
        ls.lowerline.Stroke = ((Brush)e.NewValue).GetAsFrozen() as Brush;
      }
    }));
    public Brush LineBrush
    {
      get { return (Brush)GetValue(LineBrushProperty); }
      set { SetValue(LineBrushProperty, value); }
    }
    public static readonly DependencyProperty LineThicknessProperty = DependencyProperty.Register("LineThickness", typeof(double), typeof(PolygonSeries), new PropertyMetadata(1.0, (DependencyObject o, DependencyPropertyChangedEventArgs e) =>
    {
      PolygonSeries ls = o as PolygonSeries;
      if (ls != null)
      {
        ls.upperline.StrokeThickness = (double)e.NewValue;
        ls.lowerline.StrokeThickness = (double)e.NewValue;
      }
    }));
    public double LineThickness
    {
      get { return (double)GetValue(LineThicknessProperty); }
      set { SetValue(LineThicknessProperty, value); }
    }

    /// <summary>
    /// The three shapes are created once in the constructor and reused; Refresh only replaces their
    /// point collections.
    /// </summary>
    private Polyline upperline;
    private Polyline lowerline;
    private Polygon areapolygon;

    /// <summary>
    /// Defaults to "Y". A change resolves the member properties again, empties the point cache so
    /// every item is re-read with the new member, marks the data changed and asks for an automatic
    /// refresh.
    /// </summary>
    public static readonly DependencyProperty Y2MemberProperty = DependencyProperty.Register("Y2Member", typeof(string), typeof(Series), new PropertyMetadata("Y", (DependencyObject o, DependencyPropertyChangedEventArgs e) =>
    {
      (o as PolygonSeries).updatePropertyInfos();
      (o as PolygonSeries).cachedPoints.Clear();
      (o as PolygonSeries).DataChanged = true;
      (o as PolygonSeries).DoAutoRefresh();
    }));
    public string Y2Member
    {
      get { return (string)GetValue(Y2MemberProperty); }
      set { SetValue(Y2MemberProperty, value); }
    }
    /// <summary>
    /// Set by updatePropertyInfos; while null, Refresh draws no points.
    /// </summary>
    protected PropertyInfo _y2MemberProperty;

    /// <summary>
    /// Property-changed callbacks do not run for default values, so the shapes get brushes and
    /// thickness here that match the defaults of FillBrush, LineBrush and LineThickness.
    /// </summary>
    public PolygonSeries()
    {
      this.upperline = new Polyline();
      this.lowerline = new Polyline();
      this.areapolygon = new Polygon();
      this.areapolygon.Fill = Brushes.Green;
      this.upperline.Stroke = Brushes.Red;
      this.lowerline.Stroke = Brushes.Red;
      this.upperline.StrokeThickness = 1;
      this.lowerline.StrokeThickness = 1;
    }

    /// <summary>
    /// Resolves the member names against the public instance properties of the first item's runtime
    /// type only, so every item is assumed to share that type. All three are reset to null first:
    /// with empty data, or a name no property matches, the field stays null and Refresh tries again
    /// next time. Because of the else-if chain, a property whose name matches more than one member
    /// is assigned only to the first of X, Y, Y2, and the later one stays null.
    /// </summary>
    protected override void updatePropertyInfos()
    {
      if (this.Data != null)
      {
        this.LockData();
        try
        {
        var enumerator = this.Data.GetEnumerator();
        this._xMemberProperty = null;
        this._yMemberProperty = null;
        this._y2MemberProperty = null;
        if (enumerator.MoveNext())
        {
          foreach (var property in enumerator.Current.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
          {
            if (property.Name == this.XMember)
            {
              this._xMemberProperty = property;
            }
            else if (property.Name == this.YMember)
            {
              this._yMemberProperty = property;
            }
            else if (property.Name == this.Y2Member)
            {
              this._y2MemberProperty = property;
            }
          }
        }
        }
        finally
        {
          this.ReleaseData();
        }
      }
    }

    public delegate void MousePositionEvent(object sender, double x, double y);
    public event MousePositionEvent MousePosition;
    /// <summary>
    /// Turns the cursor position into axis values and raises MousePosition with them; nothing is
    /// raised unless both axes are set.
    /// </summary>
    protected override void chartCanvas_MouseMove(object sender, MouseEventArgs e)
    {
      if (this.XAxis != null && this.YAxis != null)
      {
        Point screenPoint = e.GetPosition(this.chartCanvas);
        double xValue = this.XAxis.GetValueFromScreen(screenPoint.X);
        double yValue = this.YAxis.GetValueFromScreen(screenPoint.Y);

        if (this.MousePosition != null)
          this.MousePosition(this, xValue, yValue);
      }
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
    /// Takes all three shapes off the canvas and detaches it; does nothing if no canvas is
    /// attached.
    /// </summary>
    public override void Remove()
    {
      if (this.chartCanvas != null)
      {
        if (this.chartCanvas.Children.Contains(this.areapolygon))
          this.chartCanvas.Children.Remove(this.areapolygon);
        if (this.chartCanvas.Children.Contains(this.upperline))
          this.chartCanvas.Children.Remove(this.upperline);
        if (this.chartCanvas.Children.Contains(this.lowerline))
          this.chartCanvas.Children.Remove(this.lowerline);
        this.ChartCanvas = null;
      }
    }

    /// <summary>
    /// One item after its converters have run, still in data units rather than screen units.
    /// </summary>
    internal struct DataPoint
    {
      public double X { get; set; }
      public double Y1 { get; set; }
      public double Y2 { get; set; }
    }
    /// <summary>
    /// Entry i holds the values of data[i]. Items that are already cached are never read again, so
    /// edits to them show only after the cache is cleared.
    /// </summary>
    private List<DataPoint> cachedPoints = new List<DataPoint>();

    /// <summary>
    /// Hidden series remove their shapes and return early, leaving DataChanged as it is so the
    /// cache is brought up to date once visible again.
    /// </summary>
    public override void Refresh()
    {
      if (this.chartCanvas != null && this.Data != null)
      {
        if (this.Visibility != Visibility.Visible)
        {
          if (this.chartCanvas.Children.Contains(this.areapolygon))
            this.chartCanvas.Children.Remove(this.areapolygon);
          if (this.chartCanvas.Children.Contains(this.upperline))
            this.chartCanvas.Children.Remove(this.upperline);
          if (this.chartCanvas.Children.Contains(this.lowerline))
            this.chartCanvas.Children.Remove(this.lowerline);
          return;
        }

        if (this._xMemberProperty == null || this._yMemberProperty == null || this._y2MemberProperty == null)
          this.updatePropertyInfos();

        // Both branches ensure the two lines are present. In a Canvas, children added later are
        // drawn above earlier ones, so a polygon added here is drawn over the lines.
        if (!this.FillArea)
        {
          if (!this.chartCanvas.Children.Contains(this.lowerline))
            this.chartCanvas.Children.Add(this.lowerline);
          if (!this.chartCanvas.Children.Contains(this.upperline))
            this.chartCanvas.Children.Add(this.upperline);
          if (this.chartCanvas.Children.Contains(this.areapolygon))
            this.chartCanvas.Children.Remove(this.areapolygon);
        }
        else
        {
          if (!this.chartCanvas.Children.Contains(this.lowerline))
            this.chartCanvas.Children.Add(this.lowerline);
          if (!this.chartCanvas.Children.Contains(this.upperline))
            this.chartCanvas.Children.Add(this.upperline);
          if (!this.chartCanvas.Children.Contains(this.areapolygon))
            this.chartCanvas.Children.Add(this.areapolygon);
        }

        // A failure inside releases the lock and rethrows in the catch. The points cached before
        // the failure are kept, and DataChanged stays true, so the next refresh continues from
        // where it stopped.
        this.LockData();
        try
        {

        if (this.XAxis != null && this.YAxis != null && this._xMemberProperty != null && this._yMemberProperty != null && this._y2MemberProperty != null)
        {
          double xLast = 0;
          double yLast = 0;
          double y2Last = 0;
          int lastX = 0;
          double position4 = 0;
          // If the list shrank, the whole cache is rebuilt; otherwise only new items are read. For
          // example, 100 cached points and 120 items read indices 100 to 119.
          if (this.DataChanged)
          {
            IList data = (IList)this.Data;
            if (this.cachedPoints.Count > data.Count)
              this.cachedPoints.Clear();
            for (int i = this.cachedPoints.Count; i < data.Count; i++)
            {
              object item = data[i];
              DataPoint cp = new DataPoint();
              cp.X = (double)this.getValue(item, _xMemberProperty);
              if (this.XMemberConverter != null)
                cp.X = (double)this.XMemberConverter.Convert(cp.X, typeof(double), null, null);
              cp.Y1 = (double)this.getValue(item, _yMemberProperty);
              if (this._yMemberConverter != null)
                cp.Y1 = (double)this._yMemberConverter.Convert(cp.Y1, typeof(double), null, null);
              cp.Y2 = (double)this.getValue(item, _y2MemberProperty);
              // Y2 goes through the same converter as Y1, so both lines share one scale.
              if (this._yMemberConverter != null)
                cp.Y2 = (double)this._yMemberConverter.Convert(cp.Y2, typeof(double), null, null);
              this.cachedPoints.Add(cp);
            }
          }
          // Screen positions are rebuilt on every refresh, because the axes may have changed even
          // when the data has not.
          this.upperline.Points.Clear();
          this.lowerline.Points.Clear();
          // The value the X axis gives for a length of 3 selects the grouping: at most 1 means
          // buckets are whole X values (Math.Round(x)); above 1 means buckets of that width
          // (Math.Round(x / minX4)).
          double minX4 = this.XAxis.GetValueFromLen(3);
          if (minX4 <= 1)
          {
            // Here points outside the axis range widened by one interval on each side are skipped
            // before any grouping takes place.
            foreach (var point in this.cachedPoints)
            {
              if (point.X < this.XAxis.Minimum - this.XAxis.Interval)
                continue;
              if (point.X > this.XAxis.Maximum + this.XAxis.Interval)
                continue;
              double x = point.X;
              double y = point.Y1;
              double y2 = point.Y2;
              if (this.ReduceSameXValues)
              {
                // position4 is the X of the last emitted vertex and starts at 0, so a first point
                // such as x = 0.3 rounds to 0 and is held back instead of drawn. Points in the
                // same bucket are summed into yLast and y2Last, and lastX counts them.
                if (Math.Round(x) == Math.Round(position4))
                {
                  if (lastX == 0)
                  {
                    xLast = x;
                    yLast = y;
                    y2Last = y2;
                  }
                  else
                  {
                    yLast += y;
                    y2Last += y2;
                  }
                  lastX++;
                }
                else
                {
                  // The point that leaves the bucket is averaged with the held points and drawn at
                  // its own X, because X is not averaged on this path. Example: after a vertex at
                  // 5.0, points 5.2 (y 10) and 4.9 (y 20) give lastX = 2 and yLast = 30; then 6.1
                  // with y 30 is drawn at x 6.1 with y = (30 + 30) / 3 = 20.
                  if (lastX > 0)
                  {
                    y = (yLast + y) / (lastX + 1);
                    y2 = (y2Last + y2) / (lastX + 1);
                    lastX = 0;
                  }

                  double screenPosX = this.XAxis.GetScaled(x);
                  double screenPosY = this.YAxis.GetScaled(y);
                  double screenPosY2 = this.YAxis.GetScaled(y2);

                  this.upperline.Points.Add(new Point(Math.Round(screenPosX), Math.Round(screenPosY)));
                  this.lowerline.Points.Add(new Point(Math.Round(screenPosX), Math.Round(screenPosY2)));

                  position4 = x;
                }
              }
              else
              {
                // Without reduction every point in range becomes one vertex, rounded to whole
                // screen units.
                this.upperline.Points.Add(new Point(Math.Round(this.XAxis.GetScaled(x)), Math.Round(this.YAxis.GetScaled(y))));
                this.lowerline.Points.Add(new Point(Math.Round(this.XAxis.GetScaled(x)), Math.Round(this.YAxis.GetScaled(y2))));
              }
            } // end for this.cachedPoints
          } // end if (minX4 <= 1)
          else
          {
            foreach (var point in this.cachedPoints)
            {
              double x = point.X;
              double y = point.Y1;
              double y2 = point.Y2;
              bool isContinue = false;
              if (this.ReduceSameXValues)
              {
                // Example with minX4 = 2: x = 10 and x = 10.8 both give bucket 5 and are grouped;
                // x = 12 gives 6 and starts a new bucket.
                if (Math.Round(x / minX4) == Math.Round(position4 / minX4))
                {
                  if (lastX == 0)
                  {
                    xLast = x;
                    yLast = y;
                    y2Last = y2;
                  }
                  else
                  {
                    xLast += x;
                    yLast += y;
                    y2Last += y2;
                  }
                  lastX++;
                }
                else
                {
                  // On this path X is averaged too. position4 takes the raw X of the point that
                  // closes the group, so the next bucket is measured from that point and not from
                  // the averaged X; isContinue only stops the same assignment from running twice.
                  if (lastX > 0)
                  {
                    position4 = x;
                    x = (xLast + x) / (lastX + 1);
                    y = (yLast + y) / (lastX + 1);
                    y2 = (y2Last + y2) / (lastX + 1);
                    lastX = 0;
                    isContinue = true;
                  }
                  if (isContinue == false)
                    position4 = x;
                  // The range check runs after averaging, so it tests the averaged X.
                  if (x < this.XAxis.Minimum - this.XAxis.Interval)
                    continue;
                  if (x > this.XAxis.Maximum + this.XAxis.Interval)
                    continue;
                  double screenPosX = this.XAxis.GetScaled(x);
                  double screenPosY = this.YAxis.GetScaled(y);
                  double screenPosY2 = this.YAxis.GetScaled(y2);

                  this.upperline.Points.Add(new Point(Math.Round(screenPosX), Math.Round(screenPosY)));
                  this.lowerline.Points.Add(new Point(Math.Round(screenPosX), Math.Round(screenPosY2)));
                }
              }
              else if (x >= this.XAxis.Minimum - this.XAxis.Interval && x <= this.XAxis.Maximum + this.XAxis.Interval)
              {
                this.upperline.Points.Add(new Point(Math.Round(this.XAxis.GetScaled(x)), Math.Round(this.YAxis.GetScaled(y))));
                this.lowerline.Points.Add(new Point(Math.Round(this.XAxis.GetScaled(x)), Math.Round(this.YAxis.GetScaled(y2))));
              }
            }
          }

            // The polygon walks the upper points in order and then the lower points backwards,
            // closing a ring around the band: upper A, B, C and lower a, b, c give A, B, C, c, b,
            // a.
            if (this.FillArea)
          {
            this.areapolygon.Points.Clear();
            foreach (var point in this.upperline.Points)
            {
              this.areapolygon.Points.Add(point);
            }
            for (int i = this.lowerline.Points.Count - 1; i >= 0; i--)
            {
              this.areapolygon.Points.Add(this.lowerline.Points[i]);
            }
          }
        }
        }
        catch
        {
          this.ReleaseData();
          throw;
        }
        this.ReleaseData();
        this.DataChanged = false;
      }
    }
  }
}
