/*
 * Defines a bar series drawn by a BarSeriesSceneNode2D, where each bar's length comes from the
 * data property named by LengthMember. Property handles are found by reflection on the first data
 * item under the data lock, and CheckPropertyInfo triggers that lookup lazily. The mouse, keyboard
 * and Remove overrides have empty bodies, so these actions do nothing for this series.
 */
using SharpDX.DirectWrite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PELLERIX.Chart.DX.Elements2D;
using PELLERIX.Chart.DX.Model.Scene2D.Chart;
using System.Reflection;
using PELLERIX.Chart.DX.Model.Scene2D;
using Media = System.Windows.Media;

namespace PELLERIX.Chart.DX
{
  /// <summary>
  /// a bar series
  /// </summary>
  public class BarSeries : Series
  {
    /// <summary>
    /// Reflection handle for LengthMember, found in updatePropertyInfos; unlike the X and Y
    /// handles, it is not reset there before the lookup.
    /// </summary>
    internal PropertyInfo lengthProp;

    #region properties
    /// <summary>
    /// Dependency Property for Bar Length
    /// </summary>
    public static readonly DependencyProperty LengthMemberProperty =
        DependencyProperty.Register("LengthMember", typeof(string), typeof(BarSeries), new PropertyMetadata(((string)""),
        (o, e) =>
        {
          var s = o as BarSeries;
          s.DoAutoRefresh();
        }));

    /// <summary>
    /// Gets or sets the bar length.
    /// </summary>
    /// <value>The bar length.</value>
    public string LengthMember
    {
      get { return (string)GetValue(LengthMemberProperty); }
      set { SetValue(LengthMemberProperty, value); }
    }

    #endregion

    /// <summary>
    /// update property infos from DependancyProperties
    /// </summary>
    protected override void updatePropertyInfos()
    {
      if (Data != null)
      {
        // The lock is held while the first item is read, and ReleaseData runs in finally even if
        // reflection throws. With empty data, no item is read and the X and Y handles stay null.
        LockData();
        try
        {
        var en = Data.GetEnumerator();
        _xMemberProperty = null;
        _yMemberProperty = null;
        if (en.MoveNext())
        {
          var firstitem = en.Current;
          var pi = firstitem.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
          foreach (var p in pi)
          {
            // The else-if chain gives each property at most one role, checked in the order X, Y,
            // Length: if LengthMember names the same property as XMember, lengthProp is not set
            // from it.
            if (p.Name == XMember) _xMemberProperty = p;
            else
            if (p.Name == YMember) _yMemberProperty = p;
            else
            if (p.Name == LengthMember) lengthProp = p;
          }
        }
        }
        finally
        {
          ReleaseData();
        }
      }
    }

    /// <summary>
    /// check if we currently have the right MemberInfos
    /// </summary>
    /// <returns>true if ok</returns>
    public override bool CheckPropertyInfo()
    {
      // Only the length and Y handles are required, so a missing X member still passes. The lookup
      // reruns on each call while either handle is missing.
      if(lengthProp == null || _yMemberProperty == null)
        updatePropertyInfos();
      return lengthProp != null && _yMemberProperty != null;
    }

    public BarSeries()
    {
    }

    protected override SceneNode2D OnCreateSceneNode()
    {
      return new BarSeriesSceneNode2D(this);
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
    public override void Remove()
    {
    }

  }
}
