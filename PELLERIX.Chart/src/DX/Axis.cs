/*
 * Wraps one chart axis as a 2D element. Each dependency property's change callback copies the new
 * value into the AxisSceneNode2D that draws the axis, and range, interval and grid changes also
 * ask the owning Graph to refresh. Brush properties work differently: their callbacks only raise
 * dirty flags, and OnUpdate later turns the WPF brushes into Direct2D brushes for the current
 * device context. AssignDefaultValuesToSceneNode copies current values into a newly created node.
 * The GetScaled family converts between axis values and pixel positions, using Height for
 * Left/Right axes and Width otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PELLERIX.Chart.DX.Model.Scene2D.Chart;
using PELLERIX.Chart.DX.Model.Scene2D;
using PELLERIX.Chart.DX.Elements2D;
using SharpDX;

namespace PELLERIX.Chart.DX
{
  /// <summary>
  /// axis on a graph
  /// </summary>
  public class Axis : TextModel2DBase
  {
    #region properties
    /// <summary>
    /// Caption only goes to the scene node; unlike range changes, it does not ask the parent graph
    /// to refresh.
    /// </summary>
    public static readonly DependencyProperty CaptionProperty =
        DependencyProperty.Register("Caption", typeof(string), typeof(Axis), new PropertyMetadata((string)null,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.AxisSceneNode.Caption = (string)e.NewValue;
        }));

    public string Caption
    {
      get { return (string)GetValue(CaptionProperty); }
      set { SetValue(CaptionProperty, value); }
    }

    public static readonly DependencyProperty ShowMinorLinesProperty =
        DependencyProperty.Register("ShowMinorLines", typeof(bool), typeof(Axis), new PropertyMetadata((bool)true,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.AxisSceneNode.ShowMinorLines = (bool)e.NewValue;
        }));

    public bool ShowMinorLines
    {
      get { return (bool)GetValue(ShowMinorLinesProperty); }
      set { SetValue(ShowMinorLinesProperty, value); }
    }

    public static readonly DependencyProperty MinorLineCountProperty =
        DependencyProperty.Register("MinorLineCount", typeof(int), typeof(Axis), new PropertyMetadata((int)4,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.AxisSceneNode.MinorLineCount = (int)e.NewValue;
        }));

    public int MinorLineCount
    {
      get { return (int)GetValue(MinorLineCountProperty); }
      set { SetValue(MinorLineCountProperty, value); }
    }


    /// <summary>
    /// Orientation decides whether the scaling methods use Height or Width, and for Left/Right axes
    /// it makes values grow upward. A change also calls the parent graph's UpdateAxis when a parent
    /// is set.
    /// </summary>
    public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register("Orientation", typeof(AxisOrientation), typeof(Axis), new PropertyMetadata((AxisOrientation)AxisOrientation.Left,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.AxisSceneNode.Orientation = (AxisOrientation)e.NewValue;
          if (axis.ParentGraph != null) axis.ParentGraph.UpdateAxis(false);
        }));

    public AxisOrientation Orientation
    {
      get { return (AxisOrientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }


    /// <summary>
    /// Minimum and Maximum form the value span that every scaling method divides the pixel size by;
    /// each change is pushed to the node and triggers a full graph refresh through UpdateGrid.
    /// </summary>
    public static readonly DependencyProperty MinimumProperty =
        DependencyProperty.Register("Minimum", typeof(double), typeof(Axis), new PropertyMetadata((double)0.0,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.AxisSceneNode.Minimum = (double)e.NewValue;
          axis.UpdateGrid();
        }));

    public double Minimum
    {
      get { return (double)GetValue(MinimumProperty); }
      set { SetValue(MinimumProperty, value); }
    }


    public static readonly DependencyProperty MaximumProperty =
        DependencyProperty.Register("Maximum", typeof(double), typeof(Axis), new PropertyMetadata((double)100,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.AxisSceneNode.Maximum = (double)e.NewValue;
          axis.UpdateGrid();
        }));

    public double Maximum
    {
      get { return (double)GetValue(MaximumProperty); }
      set { SetValue(MaximumProperty, value); }
    }

    /// <summary>
    /// Offset shifts the span without changing its width. The setter reads Range before assigning
    /// Minimum, because Range is derived from Minimum and would change once Minimum moves: Minimum
    /// 10, Maximum 60, Offset = 30 gives Minimum 30, Maximum 80. Each assignment fires its own
    /// callback, so the graph refreshes twice.
    /// </summary>
    public double Offset
    {
      get { return Minimum; }
      set
      {
        var r = Range;
        Minimum = value;
        Maximum = Minimum + r;
      }
    }

    /// <summary>
    /// Setting Range moves only Maximum: with Minimum 10, Range = 40 sets Maximum to 50.
    /// </summary>
    public double Range
    {
      get { return Maximum - Minimum; }
      set
      {
        Maximum = Minimum + value;
      }
    }

    public static readonly DependencyProperty IntervalProperty =
        DependencyProperty.Register("Interval", typeof(double), typeof(Axis), new PropertyMetadata((double)10,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.AxisSceneNode.Interval = (double)e.NewValue;
          axis.UpdateGrid();
        }));

    public double Interval
    {
      get { return (double)GetValue(IntervalProperty); }
      set { SetValue(IntervalProperty, value); }
    }

    /// <summary>
    /// Brush callbacks only mark the brush dirty, because creating the Direct2D brush needs the
    /// device context passed to OnUpdate; no graph refresh is requested here.
    /// </summary>
    public static readonly DependencyProperty MainStrokesBrushProperty =
        DependencyProperty.Register("MainStrokesBrush", typeof(Brush), typeof(Axis), new PropertyMetadata((Brush)Brushes.Black,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.mainStrokesBrushChanged = true;
        }));

    /// <summary>
    /// Dirty flags start true, so the first OnUpdate creates every Direct2D brush.
    /// </summary>
    private bool mainStrokesBrushChanged = true;

    public Brush MainStrokesBrush
    {
      get { return (Brush)GetValue(MainStrokesBrushProperty); }
      set { SetValue(MainStrokesBrushProperty, value); }
    }

    public static readonly DependencyProperty MinorStrokesBrushProperty =
        DependencyProperty.Register("MinorStrokesBrush", typeof(Brush), typeof(Axis), new PropertyMetadata((Brush)Brushes.Black,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.minorStrokeBrushChanged = true;
        }));

    private bool minorStrokeBrushChanged = true;

    public Brush MinorStrokesBrush
    {
      get { return (Brush)GetValue(MinorStrokesBrushProperty); }
      set { SetValue(MinorStrokesBrushProperty, value); }
    }

    /// <summary>
    /// Format string used by ValueToString; with the default F0, 12.6 is shown as 13.
    /// </summary>
    public static readonly DependencyProperty ValueStringFormatProperty =
        DependencyProperty.Register("ValueStringFormat", typeof(string), typeof(Axis), new PropertyMetadata((string)"F0",
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.AxisSceneNode.ValueStringFormat = (string)e.NewValue;
        }));

    public string ValueStringFormat
    {
      get { return (string)GetValue(ValueStringFormatProperty); }
      set { SetValue(ValueStringFormatProperty, value); }
    }

    public static readonly DependencyProperty GridThicknessProperty =
        DependencyProperty.Register("GridThickness", typeof(double), typeof(Axis), new PropertyMetadata((double)1.0,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.AxisSceneNode.GridThickness = (double)e.NewValue;
          axis.UpdateGrid();
        }));

    public double GridThickness
    {
      get { return (double)GetValue(GridThicknessProperty); }
      set { SetValue(GridThicknessProperty, value); }
    }

    /// <summary>
    /// ShowGrid, MainInterval and ShowMainInterval are not copied to the scene node here; in this
    /// class their only effect is the graph refresh from UpdateGrid.
    /// </summary>
    public static readonly DependencyProperty ShowGridProperty =
        DependencyProperty.Register("ShowGrid", typeof(bool), typeof(Axis), new PropertyMetadata((bool)true,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.UpdateGrid();
        }));

    public bool ShowGrid
    {
      get { return (bool)GetValue(ShowGridProperty); }
      set { SetValue(ShowGridProperty, value); }
    }

    public static readonly DependencyProperty MainIntervalProperty =
        DependencyProperty.Register("MainInterval", typeof(double), typeof(Axis), new PropertyMetadata((double)1.0,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.UpdateGrid();
        }));

    public double MainInterval
    {
      get { return (double)GetValue(MainIntervalProperty); }
      set { SetValue(MainIntervalProperty, value); }
    }


    /// <summary>
    /// Unlike the stroke brushes, a grid or main interval brush change both marks the brush dirty
    /// and refreshes the graph.
    /// </summary>
    public static readonly DependencyProperty MainIntervalBrushProperty =
        DependencyProperty.Register("MainIntervalBrush", typeof(Brush), typeof(Axis), new PropertyMetadata((Brush)Brushes.White,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.mainIntervalBrushChanged = true;
          axis.UpdateGrid();
        }));

    public Brush MainIntervalBrush
    {
      get { return (Brush)GetValue(MainIntervalBrushProperty); }
      set { SetValue(MainIntervalBrushProperty, value); }
    }

    public static readonly DependencyProperty ShowMainIntervalProperty =
        DependencyProperty.Register("ShowMainInterval", typeof(bool), typeof(Axis), new PropertyMetadata((bool)false,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.UpdateGrid();
        }));

    public bool ShowMainInterval
    {
      get { return (bool)GetValue(ShowMainIntervalProperty); }
      set { SetValue(ShowMainIntervalProperty, value); }
    }


    public static readonly DependencyProperty GridBrushProperty =
        DependencyProperty.Register("GridBrush", typeof(Brush), typeof(Axis), new PropertyMetadata((Brush)Brushes.Black,
        (o, e) =>
        {
          var axis = o as DX.Axis;
          axis.gridBrushChanged = true;
          axis.UpdateGrid();
        }));

    private bool gridBrushChanged = true;
    private bool mainIntervalBrushChanged = true;

    public Brush GridBrush
    {
      get { return (Brush)GetValue(GridBrushProperty); }
      set { SetValue(GridBrushProperty, value); }
    }

    #endregion

    #region methods

    /// <summary>
    /// restore and redraw everything
    /// </summary>
    public void Refresh()
    {
      // Invalidates this axis's own scene node only; UpdateGrid is the path that refreshes the
      // whole graph.
      SceneNode.InvalidateAll();
    }

    /// <summary>
    /// Get position of given value on the axis.
    /// </summary>
    /// <param name="value">Value</param>
    /// <returns>Actual position</returns>
    public double GetScaled(double value)
    {
      // Maps a value to a whole-pixel offset, with coef as pixels per value unit. For Left/Right
      // axes the offset is measured from the top, so Minimum lands at the bottom: Height 200, span
      // 0..100, value 25 gives coef 2 and floor(200 - 50) = 150. For other orientations, Width 400
      // and value 25 give floor(25 * 4) = 100.
      var dif = Maximum - Minimum;
      if (Orientation == AxisOrientation.Left || Orientation == AxisOrientation.Right)
      {
        var h = Height;
        // An infinite size yields 0 rather than a scaled position.
        if (double.IsInfinity(h))
          return 0;
        var coef = h / dif;
        return System.Math.Floor((h - ((value - Minimum) * coef)));
      }
      else
      {
        var h = Width;
        if (double.IsInfinity(h))
          return 0;
        var coef = h / dif;
        return System.Math.Floor(((value - Minimum) * coef));
      }
    }

    /// <summary>
    /// Inverse of GetScaled, without flooring. For a Left/Right axis with Height 200 and span
    /// 0..100, screen 150 gives 0 + (200 - 150) / 2 = 25. For other orientations the offset is
    /// measured from the left edge. An infinite size returns 0.
    /// </summary>
    public double GetValueFromScreen(double screen)
    {
      var dif = Maximum - Minimum;
      double h = 0;
      if (Orientation == AxisOrientation.Left || Orientation == AxisOrientation.Right)
      {
        h = Height;
        if (double.IsInfinity(h))
          return 0;
        var coef = h / dif;
        return Minimum + ((h - screen)/coef);
      }
      else
      {
        h = Width;
        if (double.IsInfinity(h))
          return 0;
        var coef = h / dif;
        return Minimum + (screen / coef);
      }
    }

    /// <summary>
    /// Converts a pixel length into a length in value units, floored in value units rather than
    /// pixels: Width 400 over span 0..100 gives coef 4, so 10 pixels become floor(2.5) = 2. Both
    /// branches use the same formula and differ only in taking Height or Width.
    /// </summary>
    public double GetValueFromLen(double screen)
    {
      var dif = Maximum - Minimum;
      if (Orientation == AxisOrientation.Left || Orientation == AxisOrientation.Right)
      {
        var h = Height;
        if (double.IsInfinity(h))
          return 0;
        var coef = h / dif;
        return System.Math.Floor((screen / coef));
      }
      else
      {
        var h = Width;
        if (double.IsInfinity(h))
          return 0;
        var coef = h / dif;
        return System.Math.Floor((screen / coef));
      }
    }
    /// <summary>
    /// Some size measure
    /// </summary>
    public double GetLenScaled(double value)
    {
      // Converts a length in value units to pixels, independent of Minimum: Height 200 over span
      // 0..100 turns a length of 25 into 50 pixels. The bar renderer uses it for bar sizes.
      var dif = Maximum - Minimum;
      if (Orientation == AxisOrientation.Left || Orientation == AxisOrientation.Right)
      {
        var h = Height;
        if (double.IsInfinity(h))
          return 0;
        var coef = h / dif;
        return System.Math.Floor((value * coef));
      }
      else
      {
        var h = Width;
        if (double.IsInfinity(h))
          return 0;
        var coef = h / dif;
        return System.Math.Floor((value * coef));
      }
    }

    /// <summary>
    /// get string value for display from double
    /// </summary>
    /// <param name="val">the value</param>
    /// <returns>the string to display</returns>
    internal virtual string ValueToString(double val)
    {
      // Formats with the current culture; subclasses may override this to change how values are
      // displayed.
      return val.ToString(ValueStringFormat);
    }

    /// <summary>
    /// Graph that owns this axis. While it is null, UpdateGrid and visibility changes do nothing,
    /// orientation changes only reach the scene node, and OnUpdate skips the baseline brush.
    /// </summary>
    private Graph _parent;
    internal Graph ParentGraph { get { return _parent; } set { _parent = value; } }

    internal void UpdateGrid()
    {
      // Every range, interval and grid callback ends here, so each such change costs one full
      // graph refresh.
      if (_parent != null) _parent.DoRefresh();
    }

    #endregion
    /// <summary>
    /// Direct2D versions of GridBrush and MainIntervalBrush, recreated in OnUpdate; each is null
    /// when its WPF brush is null.
    /// </summary>
    internal SharpDX.Direct2D1.Brush D2DGridBrush;
    internal SharpDX.Direct2D1.Brush D2DMainIntervalBrush;

    public Axis()
    {
      Fill = Brushes.Transparent;
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      // A visibility change refreshes the parent graph; every property change still reaches the
      // base handler.
      if(e.Property == VisibilityProperty && ParentGraph != null)
      {
        ParentGraph.DoRefresh();
      }
      base.OnPropertyChanged(e);
    }

    protected override void OnAttached()
    {
      base.OnAttached();
      // Raising every flag makes the next OnUpdate rebuild all Direct2D brushes after the element
      // is attached.
      minorStrokeBrushChanged = true;
      mainStrokesBrushChanged = true;
      gridBrushChanged = true;
      mainIntervalBrushChanged = true;
    }

    protected override void OnUpdate(RenderContext2D context)
    {
      base.OnUpdate(context);

      if (mainStrokesBrushChanged)
      {
        // Stroke brushes are handed straight to the scene node, whereas the grid brushes below are
        // released and re-registered through SceneNode.
        AxisSceneNode.MainStrokeBrush = MainStrokesBrush != null ? MainStrokesBrush.ToD2DBrush(context.DeviceContext) : null;
        mainStrokesBrushChanged = false;
      }
      if (minorStrokeBrushChanged)
      {
        AxisSceneNode.MinorStrokeBrush = MinorStrokesBrush != null ? MinorStrokesBrush.ToD2DBrush(context.DeviceContext) : null;
        minorStrokeBrushChanged = false;
      }
      if (gridBrushChanged)
      {
        // RemoveAndDispose releases the previous Direct2D brush before a new one is made, and
        // Collect registers the new one with the scene node.
        SceneNode.RemoveAndDispose(ref D2DGridBrush);
        D2DGridBrush = GridBrush != null ? D2DGridBrush = SceneNode.Collect(GridBrush.ToD2DBrush(context.DeviceContext)) : null;
        gridBrushChanged = false;
      }

      if (mainIntervalBrushChanged)
      {
        SceneNode.RemoveAndDispose(ref D2DMainIntervalBrush);
        D2DMainIntervalBrush = MainIntervalBrush != null ? D2DMainIntervalBrush = SceneNode.Collect(MainIntervalBrush.ToD2DBrush(context.DeviceContext)) : null;
        mainIntervalBrushChanged = false;
      }

      // The graph's baseline brush is rebuilt here. Whichever axis updates first after the graph
      // sets D2DBaseLineBrushChanged disposes the old brush, creates the new one and clears the
      // flag, so the other axes skip this step.
      if (ParentGraph != null)
      {
        if (ParentGraph.D2DBaseLineBrushChanged)
        {
          if (ParentGraph.D2DBaseLineBrush != null)
            ParentGraph.D2DBaseLineBrush.Dispose();
          ParentGraph.D2DBaseLineBrush = ParentGraph.BaseLineBrush != null ? ParentGraph.BaseLineBrush.ToD2DBrush(context.DeviceContext) : null;
          ParentGraph.D2DBaseLineBrushChanged = false;
        }
      }

    }

    protected override void AssignDefaultValuesToSceneNode(SceneNode2D node)
    {
      // Change callbacks fire only on later changes, so the current values are copied into a
      // freshly created node here. Brushes are not copied; they arrive through the dirty flags in
      // OnUpdate.
      base.AssignDefaultValuesToSceneNode(node);

      (node as AxisSceneNode2D).Caption = Caption;
      (node as AxisSceneNode2D).ValueStringFormat = ValueStringFormat;
      (node as AxisSceneNode2D).Minimum = Minimum;
      (node as AxisSceneNode2D).Maximum = Maximum;
      (node as AxisSceneNode2D).Interval = Interval;
      (node as AxisSceneNode2D).MinorLineCount = MinorLineCount;
      (node as AxisSceneNode2D).ShowMinorLines = ShowMinorLines;
      (node as AxisSceneNode2D).Orientation = Orientation;
      (node as AxisSceneNode2D).GridThickness = GridThickness;
    }

    protected override SceneNode2D OnCreateSceneNode()
    {
      return new AxisSceneNode2D(this);
    }

    /// <summary>
    /// returns the node
    /// </summary>
    public AxisSceneNode2D AxisSceneNode { get { return SceneNode as AxisSceneNode2D; } }

  }
}
