/*
 * Draws several bars side by side for each data item: each item's horizontal extent comes from its
 * LengthMember property and each bar's height from its own ValueMember. Reflection on the first
 * data item resolves LengthProp and every Bar.Property, and CheckPropertyInfo repeats that lookup
 * when something is missing and reports whether drawing can proceed. OnUpdate converts each bar's
 * WPF brushes to Direct2D brushes whenever that bar's changed flag is set, and OnAttached raises
 * all flags so brushes are rebuilt. getHeightAt walks items and bars left to right to find the
 * scaled height at an X position, and in EditMode the Delete key raises one of two events
 * depending on Shift.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Windows.Media.Effects;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Markup;
using PELLERIX.Chart.DX.Elements2D;
using PELLERIX.Chart.DX.Model.Scene2D;
using PELLERIX.Chart.DX.Model.Scene2D.Chart;

namespace PELLERIX.Chart.DX
{
    public class MultiBarSeries : Series
    {
        public MultiBarSeries()
        {
            // The collection is created once with this series and Bars only exposes it, so the
            // instance is never replaced.
            _bars = new BarCollection(this);
        }

        #region Dispose
        private bool disposedValue = false;
        // IDisposable
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
                base.Dispose(disposing);
        }
    #endregion

        /// <summary>
        /// Drawing is done by this scene node, which reads the series' bars and data.
        /// </summary>
        protected override PELLERIX.Chart.DX.Model.Scene2D.SceneNode2D OnCreateSceneNode()
        { return new MultiBarSeriesSceneNode2D(this); }

        private MultiBarSeriesSceneNode2D SeriesSceneNode { get { return SceneNode as MultiBarSeriesSceneNode2D; } }

        #region Bars
        private BarCollection _bars;
        /// <summary>
        /// Only links the bar back to this series so the bar's property changes reach
        /// DoAutoRefresh.
        /// </summary>
        internal void addBar(Bar b)
        {
            b.ParentSeries = this;
        }
        internal void removeBar(Bar b)
        {
            b.ParentSeries = null;
        }
        public BarCollection Bars
        {
            get { return _bars; }
        }
        #endregion

        #region EditMode stuff
        public bool EditMode
        {
            get { return (bool)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        /// <summary>
        /// EditMode gates the mouse-leave and key handlers below; its change callback is empty, so
        /// toggling it does not redraw.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty =
            DependencyProperty.Register("EditMode", typeof(bool), typeof(MultiBarSeries),
            new PropertyMetadata(false, (o, e) =>
                {
                }));

        /// <summary>
        /// This is a 0 - 1 value between bar '0's begin and this bar's end
        /// </summary>
        public double ProgressPosition
        {
            get { return (double)GetValue(ProgressPositionProperty); }
            set { SetValue(ProgressPositionProperty, value); }
        }

        /// <summary>
        /// The new value is pushed straight to the scene node; no refresh is requested here.
        /// </summary>
        public static readonly DependencyProperty ProgressPositionProperty =
            DependencyProperty.Register("ProgressPosition", typeof(double), typeof(MultiBarSeries),
            new PropertyMetadata((double)(0), (o, e) =>
            {
                (o as MultiBarSeries).SeriesSceneNode.ProgressPosition = (double)(e.NewValue);
            }));

        public bool StepLengthChangable
        {
            get { return (bool)GetValue(StepLengthChangableProperty); }
            set { SetValue(StepLengthChangableProperty, value); }
        }

        public static readonly DependencyProperty StepLengthChangableProperty =
            DependencyProperty.Register("StepLengthChangable", typeof(bool), typeof(MultiBarSeries),
            new PropertyMetadata((bool)(false), (o, e) =>
            {
            }));

        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Changing the hover brush requests a refresh; the default is red.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(MultiBarSeries),
            new PropertyMetadata((object)Brushes.Red, (o, e) =>
            {
                (o as MultiBarSeries).DoAutoRefresh();
            }));

        public string LengthMember
        {
            get { return (string)GetValue(LengthMemberProperty); }
            set { SetValue(LengthMemberProperty, value); }
        }

        /// <summary>
        /// Name of the data item property giving each item's horizontal length; a change requests a
        /// refresh.
        /// </summary>
        public static readonly DependencyProperty LengthMemberProperty =
           DependencyProperty.Register("LengthMember", typeof(string), typeof(MultiBarSeries),
           new PropertyMetadata((string)"", (o, e) =>
           {
                (o as MultiBarSeries).DoAutoRefresh();
           }));
        #endregion

        #region  MouseOver calculation stuff
        /// <summary>
        /// Flat hover index across all items and bars, laid out as dataIndex times bar count plus
        /// barIndex; -1 means nothing is hovered.
        /// </summary>
        private int _mouseOverBarIndex = -1;
        internal int internMouseOverBarIndex
        {
            get { return _mouseOverBarIndex; }
            set
            {
                _mouseOverBarIndex = value;
                // With 3 bars, index 7 gives MouseOverDataIndex 7 / 3 = 2 and bar 7 % 3 = 1; a
                // negative index or an empty bar list resets both to -1 and null.
                if (_mouseOverBarIndex > -1 && _bars.Count > 0)
                {
                    this.MouseOverDataIndex = _mouseOverBarIndex / _bars.Count;
                    // Reading the property here returns the field just assigned above.
                    int correspondingBarIndex = internMouseOverBarIndex % _bars.Count;
                    this.MouseOverBar = _bars[correspondingBarIndex];
                }
                else
                {
                    this.MouseOverDataIndex = -1;
                    this.MouseOverBar = null;
                }
            }
        }

        public static readonly DependencyProperty MouseOverDataIndexProperty =
            DependencyProperty.Register("MouseOverDataIndex", typeof(int), typeof(MultiBarSeries),
            new PropertyMetadata((int)(-1), (o, e) =>
            {
            }));

        public static readonly DependencyProperty MouseOverBarProperty =
            DependencyProperty.Register("MouseOverBar", typeof(Bar), typeof(MultiBarSeries),
            new PropertyMetadata((Bar)null, (o, e) =>
            {
            }));

        /// <summary>
        /// Public read, internal write: only the hover index setter updates it.
        /// </summary>
        public int MouseOverDataIndex
        {
            get { return (int)GetValue(MouseOverDataIndexProperty); }
            internal set { SetValue(MouseOverDataIndexProperty, value); }
        }

        public Bar MouseOverBar
        {
            get { return (Bar)GetValue(MouseOverBarProperty); }
            set { SetValue(MouseOverBarProperty, value); }
        }
        
        public event EventHandler MouseOverChanged;
        #endregion

        #region OVERRIDES
        protected override void chartCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        { }

        protected override void chartCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hover state is only cleared in EditMode, and Refresh runs only when a bar was
            // actually hovered, avoiding a redraw on every leave.
            if (!EditMode) return;
            if (internMouseOverBarIndex > -1)
            {
                internMouseOverBarIndex = -1;
                Refresh();
            }
        }

        protected override void chartCanvas_MouseMove(object sender, MouseEventArgs e)
        {
        }

        protected override void chartCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!EditMode) return;
        }

        protected override void chartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!EditMode) return;
        }

        public event EventHandler DeleteKeyPressed;
        public event EventHandler ShiftDeleteKeyPressed;
        /// <summary>
        /// True while Shift is held after being pressed over a hovered bar; it decides which delete
        /// event fires.
        /// </summary>
        bool shift = false;
        protected override void chartCanvas_KeyDown(object sender, KeyEventArgs e)
        {
            if (EditMode)
            {
                // Pressing Shift with no hovered bar leaves the flag as it was.
                if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                    if (internMouseOverBarIndex > -1)
                    {
                        shift = true;
                    }
            }
        }
        protected override void chartCanvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (EditMode)
            {
                // Releasing Shift clears the flag whether or not a bar is hovered.
                if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                {
                    shift = false;
                }
            }
            // Delete acts on key up, only in EditMode and only with a hovered bar; both events are
            // raised with null event args.
            if ((EditMode) && (e.Key == Key.Delete))
            {
                if (internMouseOverBarIndex > -1)
                {
                    if (shift)
                    {
                        if (ShiftDeleteKeyPressed != null)
                            ShiftDeleteKeyPressed(this, null);
                    }
                    else
                    {
                        if (DeleteKeyPressed != null)
                            DeleteKeyPressed(this, null);
                    }
                }
            }
        }
        #endregion

        #region GetHeight
        /// <summary>
        /// Returns the scaled height at an X position by laying out bars: each item starts at the
        /// running sum of previous lengths, and its bars follow one another, each xlen times
        /// BarWidth wide. With length 10 and two bars of width 0.5, bar 0 covers 0 to 5 and bar 1
        /// covers 5 to 10, so position 7 yields bar 1's scaled value. Negative values scale as 0.
        /// Empty data returns 0; with no XAxis or no length member it also returns 0.
        /// </summary>
        public double getHeightAt(double position)
        {
            // The data lock is released on every exit path: the empty case, the early match, the
            // catch that rethrows, and the final return.
            LockData();
            IEnumerator enumerator = Data.GetEnumerator();
            PropertyInfo lengthProperty = null;
            // Members are resolved from the first item's runtime type, and every later item is
            // read through those PropertyInfos.
            if (enumerator.MoveNext())
            {
                Type objectType = enumerator.Current.GetType();
                PropertyInfo[] propertyInfos = objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo pi in propertyInfos)
                {
                    // A property matching LengthMember is not also offered to the bars, and each
                    // other property goes only to the first bar whose ValueMember matches, because
                    // of the break.
                    if (pi.Name == LengthMember)
                        lengthProperty = pi;
                    else
                    {
                        foreach (Bar b in _bars)
                            if (b.ValueMember == pi.Name)
                            {
                                b.Property = pi;
                                break;
                            }
                    }
                }
            }
            else
            {
                ReleaseData();
                return 0;
            }
            int cnt = 0;
            double returnY = 0;
            // for all 'real' bars
            if (XAxis != null)
            {
                if (lengthProperty != null)
                {
                    double xpos = 0;
                    try
                    {
                    foreach (object o in Data)
                    {
                        // The value is unboxed directly, so the member must hold a double; a
                        // converter, when set, is applied after that cast.
                        double xlen = (double)getValue(o, lengthProperty);
                        if (XMemberConverter != null)
                            xlen = (double)XMemberConverter.Convert(xlen, typeof(double), null, null);
                        double barXBegin = xpos;
                        foreach (Bar b in _bars)
                        {
                            double barXEnd = barXBegin + xlen * b.BarWidth;
                            double barYValue = (double)getValue(o, b.Property);
                            if (b.ValueMemberConverter != null)
                                barYValue = (double)b.ValueMemberConverter.Convert(barYValue, typeof(double), null, null);

                            // The next bar of the same item starts where this one ended.
                            barXBegin = barXEnd;
                            if (barYValue < 0)
                                returnY = b.YAxis.GetScaled(0);
                            else
                                returnY = b.YAxis.GetScaled(barYValue);

                            // The comparison is strict, so a position exactly on a bar's end
                            // belongs to the following bar.
                            if (barXEnd > position)
                            {
                                ReleaseData();
                                if (barYValue < 0)
                                    return b.YAxis.GetScaled(0);
                                else return b.YAxis.GetScaled(barYValue);
                            }
                            cnt++;
                        }
                        // The next item starts xlen further on, whatever the bars' widths add up
                        // to.
                        xpos += xlen;
                    }
                    }
                    catch
                    {
                        ReleaseData();
                        throw;
                    }
                }
            }
            // Reached when no bar ends past the position; returnY then holds the last bar's scaled
            // height, or 0 when nothing was laid out.
            ReleaseData();
            return returnY;
        }
        #endregion

        #region Removing
        public override void Remove()
        {
        }
        #endregion

        /// <summary>
        /// Cached PropertyInfo for LengthMember, set by updatePropertyInfos and checked by
        /// CheckPropertyInfo.
        /// </summary>
        internal PropertyInfo LengthProp = null;
        /// <summary>
        /// Clears LengthProp and rescans the first item's public instance properties; a bar's
        /// Property is only overwritten on a match, so an unmatched bar keeps whatever value it
        /// had. The lock is released in finally even if enumeration throws.
        /// </summary>
        protected override void updatePropertyInfos()
        {
            LockData();
            try
            {
            IEnumerator enumerator = Data.GetEnumerator();
            LengthProp = null;
            if (enumerator.MoveNext())
            {
                Type objectType = enumerator.Current.GetType();
                PropertyInfo[] propertyInfos = objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo pi in propertyInfos)
                {
                    if (pi.Name == LengthMember)
                        LengthProp = pi;
                    else
                    {
                        foreach (Bar b in _bars)
                            if (b.ValueMember == pi.Name)
                            {
                                b.Property = pi;
                                break;
                            }
                    }
                }
            }
            }
            finally
            {
                ReleaseData();
            }
        }

        /// <summary>
        /// Rescans only when the length member or some bar is unresolved, then checks again; the
        /// result is true only when LengthProp and every bar's Property are set, and with no bars
        /// only LengthProp matters.
        /// </summary>
        public override bool CheckPropertyInfo()
        {
            bool ok = true;
            foreach (Bar b in _bars)
                if (b.Property == null)
                {
                    ok = false;
                    break;
                }
            if (LengthProp == null || !ok)
                updatePropertyInfos();
            ok = true;
            foreach (Bar b in _bars)
                if (b.Property == null)
                {
                    ok = false;
                    break;
                }
            return LengthProp != null && ok;
        }

        /// <summary>
        /// Marking every brush stale makes the next OnUpdate recreate all Direct2D brushes for the
        /// current device context.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            foreach (Bar b in _bars)
            {
                b._barFillBrushChanged = true;
                b._barBorderBrushChanged = true;
                b._barPassedBorderBrushChanged = true;
                b._barPassedFillBrushChanged = true;
            }
        }

        /// <summary>
        /// For each stale brush the old Direct2D brush is disposed through RemoveAndDispose, a new
        /// one is made from the WPF brush for this context and registered with Collect, and the
        /// flag is cleared, so unchanged brushes are reused across frames.
        /// </summary>
        protected override void OnUpdate(RenderContext2D context)
        {
            base.OnUpdate(context);

            foreach (Bar bar in _bars)
            {
                if (bar._barFillBrushChanged)
                {
                    SceneNode.RemoveAndDispose(ref bar._barFillBrush);
                    bar._barFillBrush = bar.BarFillBrush != null ? SceneNode.Collect(bar.BarFillBrush.ToD2DBrush(context.DeviceContext)) : null;
                    bar._barFillBrushChanged = false;
                }

                if (bar._barBorderBrushChanged)
                {
                    SceneNode.RemoveAndDispose(ref bar._barBorderBrush);
                    bar._barBorderBrush = bar.BarBorderBrush != null ? SceneNode.Collect(bar.BarBorderBrush.ToD2DBrush(context.DeviceContext)) : null;
                    bar._barBorderBrushChanged = false;
                }

                if (bar._barPassedBorderBrushChanged)
                {
                    SceneNode.RemoveAndDispose(ref bar._barPassedBorderBrush);
                    bar._barPassedBorderBrush = bar.BarPassedBorderBrush != null ? SceneNode.Collect(bar.BarPassedBorderBrush.ToD2DBrush(context.DeviceContext)) : null;
                    bar._barPassedBorderBrushChanged = false;
                }

                if (bar._barPassedFillBrushChanged)
                {
                    SceneNode.RemoveAndDispose(ref bar._barPassedFillBrush);
                    bar._barPassedFillBrush = bar.BarPassedFillBrush != null ? SceneNode.Collect(bar.BarPassedFillBrush.ToD2DBrush(context.DeviceContext)) : null;
                    bar._barPassedFillBrushChanged = false;
                }
            }
        }
    }
}
