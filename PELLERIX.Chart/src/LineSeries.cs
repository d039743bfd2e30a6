/*
 * Draws one data series on the chart canvas, either as a pixel-rounded polyline or, with FillArea,
 * as a filled area split at ProgressPosition into two differently brushed parts. The constructor
 * wires the WPF shape and geometry graph once. Refresh then only rebuilds point collections,
 * clipping rectangles and one shared translate-and-scale transform, reading Data between LockData
 * and ReleaseData. Data is read again only while the inherited DataChanged flag is set, or
 * HardRefresh for the polyline cache, and Refresh clears both flags after a successful pass.
 * GetHeightAt interpolates the series' screen y at a data x from its own cache, and pointer moves
 * are reported through MousePosition as axis values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using PELLERIX.Chart;

namespace PELLERIX.Chart {
  public class LineSeries : Series {
    #region dependency properties

    /// <summary>
    /// When true, every ProgressPosition change triggers an immediate Refresh; when false, the new
    /// position is only marked and drawn on the next Refresh. This property's own change callback
    /// does nothing.
    /// </summary>
    public static readonly DependencyProperty RefreshOnPositionChangedProperty 
      = DependencyProperty.Register(
        "RefreshOnPositionChanged", typeof(bool), typeof(LineSeries),
        new PropertyMetadata(true, (o, e) => {
        }));
    [System.ComponentModel.Category("Chart")]
    public bool RefreshOnPositionChanged {
      get { return (bool)GetValue (RefreshOnPositionChangedProperty); }
      set { SetValue (RefreshOnPositionChangedProperty, value); }
    }

    /// <summary>
    /// The x value, before the x converter, where the filled area is split; only fill mode uses it.
    /// A change marks the clipping rectangles for recalculation.
    /// </summary>
    public static readonly DependencyProperty ProgressPositionProperty 
      = DependencyProperty.Register(
        "ProgressPosition", typeof(double), typeof(LineSeries), 
        new PropertyMetadata(0d, (o, e) => {
          (o as LineSeries).positionChanged = true;
          if ((o as LineSeries).RefreshOnPositionChanged) (o as LineSeries).Refresh();
        }));
    [System.ComponentModel.Category("Chart")]
    public double ProgressPosition {
      get { return (double)GetValue (ProgressPositionProperty); }
      set { SetValue (ProgressPositionProperty, value); }
    }

    /// <summary>
    /// Has no change callback, so toggling it takes effect at the next Refresh. Only polyline mode
    /// reads it, to merge consecutive points that share an x bucket.
    /// </summary>
    public static readonly DependencyProperty ReduceSameXValuesProperty 
      = DependencyProperty.Register(
        "ReduceSameXValues", typeof(bool), typeof(LineSeries), 
        new PropertyMetadata(false));
    [System.ComponentModel.Category("Chart")]
    public bool ReduceSameXValues {
      get { return (bool)GetValue (ReduceSameXValuesProperty); }
      set { SetValue (ReduceSameXValuesProperty, value); }
    }

    /// <summary>
    /// Brush for the filled part to the right of ProgressPosition, which is what the exclusion
    /// geometry keeps. Brushes are only applied inside the DataChanged block of Refresh, so the
    /// callback sets DataChanged to force that rebuild.
    /// </summary>
    public static readonly DependencyProperty PassedFillBrushProperty 
      = DependencyProperty.Register(
        "PassedFillBrush", typeof(Brush), typeof(LineSeries), 
        new PropertyMetadata(Brushes.Lime, (o, e) => {
          (o as LineSeries).DataChanged = true;
          (o as LineSeries).Refresh();
        }));
    [System.ComponentModel.Category("Chart")]
    public Brush PassedFillBrush {
      get {
        return (Brush)GetValue (PassedFillBrushProperty);
      }
      set {
        SetValue (PassedFillBrushProperty, value);
      }
    }

    /// <summary>
    /// Brush for the filled part between the x axis minimum and ProgressPosition, the intersection
    /// of the area with the clipping rectangle. A change sets DataChanged so that Refresh reassigns
    /// it.
    /// </summary>
    public static readonly DependencyProperty FillBrushProperty 
      = DependencyProperty.Register(
        "FillBrush", typeof(Brush), typeof(LineSeries), 
        new PropertyMetadata(Brushes.Green, (o, e) => {
          (o as LineSeries).DataChanged = true;
          (o as LineSeries).Refresh();
        }));
    [System.ComponentModel.Category("Chart")]
    public Brush FillBrush {
      get {
        return (Brush)GetValue (FillBrushProperty);
      }
      set {
        SetValue (FillBrushProperty, value);
      }
    }

    /// <summary>
    /// Switches Refresh between the polyline and the filled-area shapes; setting DataChanged makes
    /// the newly chosen mode build its points from Data.
    /// </summary>
    public static readonly DependencyProperty FillAreaProperty 
      = DependencyProperty.Register(
        "FillArea", typeof(bool), typeof(LineSeries), 
        new PropertyMetadata(false, (o, e) => {
          (o as LineSeries).DataChanged = true;
          (o as LineSeries).Refresh();
        }));
    [System.ComponentModel.Category("Chart")]
    public bool FillArea {
      get {
        return (bool)GetValue (FillAreaProperty);
      }
      set {
        SetValue (FillAreaProperty, value);
      }
    }

    /// <summary>
    /// Applied directly to both outlines without a Refresh. A freezable brush is replaced by a
    /// frozen copy, so later edits to the caller's brush object do not show.
    /// </summary>
    public static readonly DependencyProperty LineBrushProperty 
      = DependencyProperty.Register(
        "LineBrush", typeof(Brush), typeof(LineSeries), 
        new PropertyMetadata(Brushes.Red, (o, e) => {
          if ((o as LineSeries) != null) {
            (o as LineSeries).line.Stroke = (e.NewValue as Brush).CanFreeze ? 
              (e.NewValue as Brush).GetAsFrozen() as Brush : (e.NewValue as Brush);
            (o as LineSeries).linepolygon.Stroke = (e.NewValue as Brush).CanFreeze ? 
              (e.NewValue as Brush).GetAsFrozen() as Brush : (e.NewValue as Brush);
          }
        }));
    [System.ComponentModel.Category("Chart")]
    public Brush LineBrush {
      get {
        return (Brush)GetValue (LineBrushProperty);
      }
      set {
        SetValue (LineBrushProperty, value);
      }
    }

    /// <summary>
    /// Sets the stroke width of both outlines. In fill mode, a value of 0 or less also stops the
    /// outline points from being built and the outline path from being added.
    /// </summary>
    public static readonly DependencyProperty LineThicknessProperty 
      = DependencyProperty.Register(
        "LineThickness", typeof(double), typeof(LineSeries), 
        new PropertyMetadata(1d, (o, e) => {
          if ((o as LineSeries) != null) {
            (o as LineSeries).line.StrokeThickness = (double)e.NewValue;
            (o as LineSeries).linepolygon.StrokeThickness = (double)e.NewValue;
          }
        }));
    [System.ComponentModel.Category("Chart")]
    public double LineThickness {
      get {
        return (double)GetValue (LineThicknessProperty);
      }
      set {
        SetValue (LineThicknessProperty, value);
      }
    }

    #endregion

    #region MousePosition;

    public delegate void MousePositionEvent (object sender, double x, double y);
    public event MousePositionEvent MousePosition;

    /// <summary>
    /// Converts the canvas pointer position into data values on both axes and raises MousePosition.
    /// Nothing is raised while either axis is missing.
    /// </summary>
    protected override void chartCanvas_MouseMove (object sender, MouseEventArgs e) {
      if (XAxis != null && YAxis != null) {
        var p = e.GetPosition (chartCanvas);
        var x = XAxis.GetValueFromScreen (p.X);
        var y = YAxis.GetValueFromScreen (p.Y);
        if (MousePosition != null) {
          MousePosition (this, x, y);
        }
      } 
    }

    /// <summary>
    /// This and the following overrides give button, leave and key events no handling in this
    /// series.
    /// </summary>
    protected override void chartCanvas_MouseLeftButtonUp (object sender, MouseButtonEventArgs e) {
    }

    protected override void chartCanvas_MouseLeftButtonDown (object sender, MouseButtonEventArgs e) {
    }

    protected override void chartCanvas_PreviewMouseMove (object sender, MouseEventArgs e) {
    }


    protected override void chartCanvas_MouseLeave (object sender, MouseEventArgs e) {
    }

    protected override void chartCanvas_KeyUp (object sender, KeyEventArgs e) {
    }

    protected override void chartCanvas_KeyDown (object sender, KeyEventArgs e) {
    }

    #endregion
    /// <summary>
    /// Drawn when FillArea is off; its points are screen coordinates rounded to whole pixels.
    /// </summary>
    private Polyline line;
    /// <summary>
    /// Outline of the filled area with a transparent fill. Its geometry, filledGeo, carries the
    /// shared data-to-screen transform.
    /// </summary>
    private Path linepolygon;
    private PathGeometry filledGeo;
    private PathFigure filledFigure;
    private PolyLineSegment filledPoly;
    /// <summary>
    /// passedPath and restPath draw the area in data coordinates with y negated; each combines a
    /// data polyline with one of the two rectangles below.
    /// </summary>
    private Path passedPath;
    private Path restPath;
    private PolyLineSegment passedLineSegment;
    private PolyLineSegment restLineSegment;
    /// <summary>
    /// Both rectangles always get the same rect: from the x axis minimum up to ProgressPosition,
    /// over the full y range.
    /// </summary>
    private RectangleGeometry passedRectangle;
    private RectangleGeometry restRectangle;
    /// <summary>
    /// Set by the ProgressPosition callback; while true, Refresh recomputes the clipping
    /// rectangles.
    /// </summary>
    private bool positionChanged = true;
    /// <summary>
    /// One translate-then-scale group shared by passedPath, restPath and filledGeo, so updating
    /// filledTF and filledSF repositions all three at once.
    /// </summary>
    private TransformGroup filledTG;
    private TranslateTransform filledTF;
    private ScaleTransform filledSF;
    /// <summary>
    /// Raw (x, y) data for polyline mode, filled incrementally: Refresh only appends items beyond
    /// its current count.
    /// </summary>
    private List<Point> cachedPoints;
    /// <summary>
    /// Converted (x, y) points for GetHeightAt. They are rebuilt when null or while DataChanged is
    /// set; Refresh never touches them.
    /// </summary>
    private List<Point> HeightCache;

    /// <summary>
    /// Makes the control look up its default style keyed by LineSeries rather than by the base
    /// type.
    /// </summary>
    static LineSeries () {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(LineSeries), new FrameworkPropertyMetadata(typeof(LineSeries)));
    }

    /// <summary>
    /// Builds the shape graph once, so Refresh only needs to edit point lists, rects and
    /// transforms. Figures stay open; the area polylines close themselves by returning to their
    /// first point.
    /// </summary>
    public LineSeries () {
      line = new Polyline();
      linepolygon = new Path();
      filledGeo = new PathGeometry();
      filledFigure = new PathFigure();
      filledPoly = new PolyLineSegment();
      passedPath = new Path();
      restPath = new Path();
      passedLineSegment = new PolyLineSegment();
      restLineSegment = new PolyLineSegment();
      passedRectangle = new RectangleGeometry();
      restRectangle = new RectangleGeometry();
      positionChanged = true;
      filledTG = new TransformGroup();
      filledTF = new TranslateTransform();
      filledSF = new ScaleTransform();
      cachedPoints = new List<Point>();
      linepolygon.Fill = Brushes.Transparent;
      line.StrokeThickness = 1;
      line.Stroke = Brushes.Red;
      linepolygon.StrokeThickness = 1;
      linepolygon.Stroke = Brushes.Red;
      filledFigure.Segments.Add(filledPoly);
      filledFigure.IsClosed = false;
      filledGeo.Figures.Add(filledFigure);
      linepolygon.Data = filledGeo;
      // passedPath is the data polygon minus the rectangle, leaving the area to the right of
      // ProgressPosition.
      CombinedGeometry cg = new CombinedGeometry();
      PathGeometry pg1 = new PathGeometry();
      PathFigure pf1 = new PathFigure();
      pf1.IsClosed = false;
      pf1.Segments.Add(passedLineSegment);
      pg1.Figures.Add(pf1);
      cg.Geometry1 = pg1;
      cg.Geometry2 = passedRectangle;
      cg.GeometryCombineMode = GeometryCombineMode.Exclude;
      passedPath.Data = cg;
      // restPath is the rectangle intersected with the data polygon, leaving the area from the x
      // minimum up to ProgressPosition.
      cg = new CombinedGeometry();
      pg1 = new PathGeometry();
      pf1 = new PathFigure();
      pf1.IsClosed = false;
      pf1.Segments.Add(restLineSegment);
      pg1.Figures.Add(pf1);
      cg.Geometry1 = restRectangle;
      cg.Geometry2 = pg1;
      cg.GeometryCombineMode = GeometryCombineMode.Intersect;
      restPath.Data = cg;
      // The translate comes before the scale. Once Refresh sets the values, a point (x, -y) lands
      // at ((x - XAxis.Minimum) * XAxis.ScaleFactor, (YAxis.Maximum - y) * YAxis.ScaleFactor).
      filledTG.Children.Add(filledTF);
      filledTG.Children.Add(filledSF);
      passedPath.RenderTransform = filledTG;
      restPath.RenderTransform = filledTG;
      filledGeo.Transform = filledTG;

    }

    /// <summary>
    /// Returns the screen y at a data x by straight-line interpolation between the cached points on
    /// either side. Before the first point it uses the first y, and past the last point the last y.
    /// An empty Data gives 0 unscaled; a null Data returns 0 without locking.
    /// </summary>
    public double GetHeightAt (double position) {
      if (Data == null) return 0;
      LockData();
      var firstpoint = true;
      var lastx = 0d;
      var lasty = 0d;
      var retval = 0d;
      // The cache is rebuilt while DataChanged is set, but only Refresh clears that flag, so
      // repeated calls between two refreshes each rebuild it.
      if (HeightCache == null || DataChanged) {
        HeightCache = new List<Point>();
        try {
        foreach (var d in Data) {
          var xv = (double) getValue(d, _xMemberProperty);
          if (XMemberConverter != null) {
            xv = (double) XMemberConverter.Convert(xv, typeof (double), null, null);
          }
          var yv = (double) getValue(d, _yMemberProperty);
          if (_yMemberConverter != null) {
            yv = (double) _yMemberConverter.Convert(yv, typeof (double), null, null);
          }
          HeightCache.Add(new Point(xv, yv));          
        }
        } catch {
          HeightCache = null;
          ReleaseData();
          throw;
        }
      }      
      foreach (var dd in HeightCache) {
        var xx = dd.X;
        var yy = dd.Y;
        // The first point seeds lastx and lasty with itself, so a position before it gives width 0
        // and its own y.
        if (firstpoint) {
          firstpoint = false;
          lastx = xx;
          lasty = yy;
        }
        retval = YAxis.GetScaled(yy);
        if (xx > position) {
          var ny = yy;
          var width = xx - lastx;
          // Both branches yield the same linear value. Example: previous (0, 10), current (4, 2),
          // position 1 gives height 8 and pos 3, so ny = 2 + 8*3/4 = 8, which equals 10 - 8*1/4.
          if (width == 0) ny = yy; else if (yy > lasty) {
            var height = yy - lasty;
            var pos = position - lastx;
            ny = lasty + (height*pos/width);
          } else {
            var height = lasty - yy;
            var pos = xx - position;
            ny = yy + (height*pos/width);
          }
          ReleaseData();
          return YAxis.GetScaled(ny);
        }
        lastx = xx;
        lasty = yy;
      }      
      ReleaseData();
      return retval;
    }

    /// <summary>
    /// Takes all four shapes off the canvas and detaches from it; does nothing when no canvas is
    /// attached.
    /// </summary>
    public override void Remove () {
      if (chartCanvas != null) {
        if (chartCanvas.Children.Contains(line)) {
          chartCanvas.Children.Remove(line);
        }
        if (chartCanvas.Children.Contains(linepolygon)) {
          chartCanvas.Children.Remove(linepolygon);
        }
        if (chartCanvas.Children.Contains(restPath)) {
          chartCanvas.Children.Remove(restPath);
        }
        if (chartCanvas.Children.Contains(passedPath)) {
          chartCanvas.Children.Remove(passedPath);
        }
        ChartCanvas = null;
      }
    }

    /// <summary>
    /// A hidden series or a null Data only takes the shapes off the canvas and leaves the flags
    /// set. Otherwise the shapes of the current mode are put on the canvas first, then the points
    /// are rebuilt under the data lock. DataChanged and HardRefresh are reset only after that pass
    /// succeeds.
    /// </summary>
    public override void Refresh() {
      if (chartCanvas != null) {
        if (this.Visibility != Visibility.Visible || Data == null) {
          if (chartCanvas.Children.Contains(line)) {
            chartCanvas.Children.Remove(line);
          }
          if (chartCanvas.Children.Contains(linepolygon)) {
            chartCanvas.Children.Remove(linepolygon);
          }
          if (chartCanvas.Children.Contains(restPath)) {
            chartCanvas.Children.Remove(restPath);
          }
          if (chartCanvas.Children.Contains(passedPath)) {
            chartCanvas.Children.Remove(passedPath);
          }
          return;
        }
        // Member accessors are resolved lazily, before the first read of Data.
        if (_xMemberProperty == null || _yMemberProperty == null) updatePropertyInfos();
        // ProgressPosition goes through the same x converter as the data, so the split lines up
        // with converted x values.
        var xMove = ProgressPosition;
        if (_xMemberConverter != null) {
          xMove = (double) _xMemberConverter.Convert(xMove, typeof (double), null, null);
        }
        if (!FillArea) {
          if (!chartCanvas.Children.Contains(line)) {
            chartCanvas.Children.Add(line);
          }

          if (chartCanvas.Children.Contains(linepolygon)) {
            chartCanvas.Children.Remove(linepolygon);
          }
          if (chartCanvas.Children.Contains(restPath)) {
            chartCanvas.Children.Remove(restPath);
          }
          if (chartCanvas.Children.Contains(passedPath)) {
            chartCanvas.Children.Remove(passedPath);
          }
        } else {
          if (!chartCanvas.Children.Contains(passedPath)) {
            chartCanvas.Children.Add(passedPath);
          }
          // The two area segments are emptied before the lock is taken; they are refilled in the
          // DataChanged block below.
          if (DataChanged) {
            passedLineSegment.Points.Clear();
            restLineSegment.Points.Clear();
          }
          if (LineThickness > 0) {
            if (!chartCanvas.Children.Contains(linepolygon)) {
              chartCanvas.Children.Add(linepolygon);
            }
          }
          if (!chartCanvas.Children.Contains(restPath)) {
            chartCanvas.Children.Add(restPath);
          }
          if (chartCanvas.Children.Contains(line)) {
            chartCanvas.Children.Remove(line);
          }
        }
        LockData();
        try {
        if (XAxis != null && YAxis != null && _xMemberProperty != null && _yMemberProperty != null) {
          if (FillArea) {
            var lastx = 0d;
            var first = true;
            // Each area polyline runs from (0, baseline) through every data point as (x, -y) to
            // (last x, baseline) and back to (0, baseline). The baseline is -YAxis.Minimum when
            // the minimum is negative, else 0. In negated-y space that is value YAxis.Minimum or
            // value 0; for example, YAxis.Minimum -5 gives baseline 5, meaning value -5.
            if (DataChanged) {
              filledPoly.Points.Clear();
              foreach (var d in Data) {
                var xv = (double) getValue(d, _xMemberProperty);
                if (XMemberConverter != null) {
                  xv = (double) XMemberConverter.Convert(xv, typeof (double), null, null);
                }
                if (first) {
                  if (LineThickness > 0) {
                    filledPoly.Points.Add(new Point(0, YAxis.Minimum < 0 ? -YAxis.Minimum : 0d));
                  }
                  restLineSegment.Points.Add(new Point(0, YAxis.Minimum < 0 ? -YAxis.Minimum : 0d));
                  passedLineSegment.Points.Add(new Point(0, YAxis.Minimum < 0 ? -YAxis.Minimum : 0d));
                }
                var yv = (double) getValue(d, _yMemberProperty);
                if (_yMemberConverter != null) {
                  yv = (double) _yMemberConverter.Convert(yv, typeof (double), null, null);
                }
                if (first) {
                  first = false;
                }
                lastx = xv;
                if (LineThickness > 0) {
                  filledPoly.Points.Add(new Point(xv, -yv));
                }
                restLineSegment.Points.Add(new Point(xv, -yv));
                passedLineSegment.Points.Add(new Point(xv, -yv));
              }
              if (LineThickness > 0) {
                filledPoly.Points.Add(new Point(lastx, YAxis.Minimum < 0 ? -YAxis.Minimum : 0d));
                filledPoly.Points.Add(new Point(0, YAxis.Minimum < 0 ? -YAxis.Minimum : 0d));
              }
              restLineSegment.Points.Add(new Point(lastx, YAxis.Minimum < 0 ? -YAxis.Minimum : 0d));
              passedLineSegment.Points.Add(new Point(lastx, YAxis.Minimum < 0 ? -YAxis.Minimum : 0d));
              restLineSegment.Points.Add(new Point(0, YAxis.Minimum < 0 ? -YAxis.Minimum : 0d));
              passedLineSegment.Points.Add(new Point(0, YAxis.Minimum < 0 ? -YAxis.Minimum : 0d));
              // Each segment has at least its two closing points here, so every figure starts at
              // its first segment point on the baseline.
              if (passedLineSegment.Points.Count > 0) {
                ((passedPath.Data as CombinedGeometry).Geometry1 as PathGeometry).Figures[0].StartPoint = passedLineSegment.Points[0];
              } else {
                ((passedPath.Data as CombinedGeometry).Geometry1 as PathGeometry).Figures[0].StartPoint = new Point(0, 0);
              }
              if (restLineSegment.Points.Count > 0) {
                ((restPath.Data as CombinedGeometry).Geometry2 as PathGeometry).Figures[0].StartPoint = restLineSegment.Points[0];
              } else {
                ((restPath.Data as CombinedGeometry).Geometry2 as PathGeometry).Figures[0].StartPoint = new Point(0, 0);
              }
              if (LineThickness > 0) {
                if (filledPoly.Points.Count > 0) {
                  filledFigure.StartPoint = filledPoly.Points[0];
                }
              }
              // A gradient fill is cloned, switched to absolute coordinates starting at the
              // baseline and frozen, so the brush held by the property stays unmodified.
              if (FillBrush is LinearGradientBrush) {
                var fb = (FillBrush as LinearGradientBrush).Clone();
                fb.StartPoint = new Point(0, YAxis.Minimum < 0 ? -YAxis.Minimum : 0d);
                fb.EndPoint = new Point(0, -2400);
                fb.MappingMode = BrushMappingMode.Absolute;
                fb.Freeze();
                restPath.Fill = fb;
              } else {
                restPath.Fill = FillBrush;
              }
              if (PassedFillBrush is LinearGradientBrush) {
                var tfb = (PassedFillBrush as LinearGradientBrush).Clone();
                tfb.StartPoint = new Point(0, YAxis.Minimum < 0 ? -YAxis.Minimum : 0d);
                tfb.EndPoint = new Point(0, -2400);
                tfb.MappingMode = BrushMappingMode.Absolute;
                tfb.Freeze();
                passedPath.Fill = tfb;
              } else {
                passedPath.Fill = PassedFillBrush;
              }
            }
            if (positionChanged) {
              // px is clamped at 0 because the subtraction binds before the comparison. Example:
              // XAxis.Minimum 10 and xMove 25 give px 15, a rect from x 10 to 25. xMove 5 gives px
              // 0, an empty rect, so the whole area uses PassedFillBrush.
              var px = xMove - XAxis.Minimum < 0 ? 0 : xMove - XAxis.Minimum;
              var r = new Rect(XAxis.Minimum, -YAxis.Maximum, px, Math.Abs(YAxis.Maximum - YAxis.Minimum));
              passedRectangle.Rect = r;
              restRectangle.Rect = r;
            }
            // Axis values are copied into the shared transform on every refresh, so zoom or range
            // changes move the area without rebuilding its points.
            filledTF.X = -XAxis.Minimum;
            filledTF.Y = YAxis.Maximum;
            filledSF.ScaleX = XAxis.ScaleFactor;
            filledSF.ScaleY = YAxis.ScaleFactor;
          } else {
            double yv1 = 0;
            double yv2 = 0;
            int count = 0;
            double lastx = 0;
            // w is the x span GetValueFromLen reports for a length of 3. With ReduceSameXValues
            // on, a w above 1 merges points into buckets of width w; otherwise it merges points
            // that share a whole-number x.
            var w = XAxis.GetValueFromLen(3);
            if (DataChanged) {
              // Only new items are converted; indices below cachedPoints.Count are taken as
              // unchanged. A shorter list or HardRefresh empties the cache for a full rebuild.
              // Data is read through IList here.
              IList d = Data as IList;
              if (cachedPoints.Count > d.Count || HardRefresh) {
                cachedPoints.Clear();
              }
              for (int i = cachedPoints.Count; i < d.Count; i++) {
                var o = d[i];
                var xv = getValue(o, _xMemberProperty);
                if (XMemberConverter != null) {
                  xv = (double)XMemberConverter.Convert(xv, typeof(double), null, null);
                }
                var yv = getValue(o, _yMemberProperty);
                if (_yMemberConverter != null) {
                  yv = (double)_yMemberConverter.Convert(yv, typeof(double), null, null);
                }
                cachedPoints.Add(new Point(xv, yv));
              }
            }
            // Screen points are recomputed from the cache on every refresh, so axis changes need
            // no rebuild of cachedPoints.
            line.Points.Clear();
            if (w <= 1) {
              foreach (var d in cachedPoints) {
                // In this branch, points more than one axis interval outside the visible range are
                // skipped before any merging.
                if (d.X < XAxis.Minimum - XAxis.Interval) {
                  continue;
                }
                if (d.X > XAxis.Maximum + XAxis.Interval) {
                  continue;
                }
                var x = d.X;
                var y = d.Y;
                // A point whose rounded x matches the last drawn x is accumulated. The next point
                // with a different rounded x is drawn at its own x with the mean y of the
                // accumulated points and itself. Example: starting from lastx 0, points (0.2, 4)
                // and (1.1, 6) draw one point at (1.1, 5).
                if (ReduceSameXValues)
                {
                  if (Math.Round(x) == Math.Round(lastx)) {
                    if (count == 0) {
                      yv1 = x;
                      yv2 = y;
                    } else {
                      yv2 += y;
                    }
                    count++;
                    continue;
                  } else {
                    if (count > 0) {
                      y = (yv2 + y) / (count + 1);
                      count = 0;
                    }
                  }
                }
                var x1 = XAxis.GetScaled(x);
                var y1 = YAxis.GetScaled(y);
                line.Points.Add(new Point(Math.Round(x1), Math.Round(y1)));
                lastx = x;
              }
            } else {
              // Points are bucketed by Math.Round(x / w). On a bucket change, x and y are both
              // averaged over the accumulated points and the current one, while lastx keeps the
              // current raw x. Example: w 2 with points (0.5, 2) and (1.5, 4) draws (1, 3). Here
              // the range check runs after merging.
              foreach (var d in cachedPoints) {
                var x = d.X;
                var y = d.Y;
                var jump = false;
                if (ReduceSameXValues) {
                  if (Math.Round(x/w) == Math.Round(lastx/w)) {
                    if (count == 0) {
                      yv1 = x;
                      yv2 = y;
                    } else {
                      yv1 += x;
                      yv2 += y;
                    }
                    count++;
                    continue;
                  } else {
                    if (count > 0) {
                      lastx = x;
                      x = (yv1 + x)/(count + 1);
                      y = (yv2 + y)/(count + 1);
                      count = 0;
                      jump = true;
                    }
                  }
                }
                if (!jump) { lastx = x; };
                if (x < XAxis.Minimum - XAxis.Interval) {
                  continue;
                }
                if (x > XAxis.Maximum + XAxis.Interval) {
                  continue;
                }
                var x1 = XAxis.GetScaled(x);
                var y1 = YAxis.GetScaled(y);
                line.Points.Add(new Point(Math.Round(x1), Math.Round(y1)));
              }
            }
          }
        } else {
          // Without both axes and both member accessors nothing is drawn: every point list is
          // emptied, and the flags are still reset below.
          line.Points.Clear();
          filledPoly.Points.Clear();
          restLineSegment.Points.Clear();
          passedLineSegment.Points.Clear();
        }
        } catch {
          // On failure the lock is released and the flags stay set, so the next Refresh rebuilds
          // from Data.
          ReleaseData();
          throw;
        }
        ReleaseData();
        DataChanged = false;
        HardRefresh = false;
      }            
    }

  }
}
