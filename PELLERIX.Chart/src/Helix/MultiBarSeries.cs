/*
 * Draws a series in which each data row is split along the x axis into consecutive bars, one per
 * Bar in Bars, each taking BarWidth times the row's length member and rising to its own value
 * member on its own Y axis. BarCollection gives each added Bar a back-reference to the series, so
 * Bar property changes trigger the series' auto-refresh. Brush changes set dirty flags that
 * OnUpdate reads to rebuild the Direct2D brushes. Reflection resolves the length and value
 * properties from the first data row, both in updatePropertyInfos and again inside getHeightAt.
 * Hover is held as one flat bar index, and in edit mode a Delete release raises events for the
 * hovered bar.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Extensions;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;

using PELLERIX.Chart.Helix.SceneNode;

using d2 = System.Drawing;

namespace PELLERIX.Chart.Helix
{
    public class MultiBarSeries : Series
    {
        private bool disposedValue;
        /// <summary>
        /// Created once in the constructor and never replaced, so Bars always returns the same
        /// collection, bound to this series.
        /// </summary>
        private BarCollection _bars;
        /// <summary>
        /// Reflected property of the row type named by LengthMember, set by updatePropertyInfos; it
        /// stays null until resolved or when no row exposes that name, and CheckPropertyInfo treats
        /// null as the signal to re-resolve.
        /// </summary>
        internal PropertyInfo LengthProp;

        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(bool), typeof(MultiBarSeries), new PropertyMetadata(false, (o, e) =>
        {
        }));

        /// <summary>
        /// The change callback writes straight to the scene node instead of requesting an
        /// auto-refresh.
        /// </summary>
        public static readonly DependencyProperty ProgressPositionProperty = DependencyProperty.Register("ProgressPosition", typeof(double), typeof(MultiBarSeries), new PropertyMetadata(0d, (o, e) =>
        {
            (o as MultiBarSeries).SeriesSceneNode.ProgressPosition = (double)e.NewValue;
        }));
        public static readonly DependencyProperty StepLengthChangableProperty = DependencyProperty.Register("StepLengthChangable", typeof(bool), typeof(MultiBarSeries), new PropertyMetadata(false, (o, e) =>
        {
        }));
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(MultiBarSeries), new PropertyMetadata(Brushes.Red, (o, e) =>
        {
            (o as MultiBarSeries).DoAutoRefresh();
        }));
        /// <summary>
        /// Names the public instance property on each data row that holds the row's total length
        /// along x; getHeightAt splits that length among the bars.
        /// </summary>
        public static readonly DependencyProperty LengthMemberProperty = DependencyProperty.Register("LengthMember", typeof(string), typeof(MultiBarSeries), new PropertyMetadata("", (o, e) =>
        {
            (o as MultiBarSeries).DoAutoRefresh();
        }));
        /// <summary>
        /// -1 means no row is hovered; the value is derived from internMouseOverBarIndex and can
        /// only be set internally.
        /// </summary>
        public static readonly DependencyProperty MouseOverDataIndexProperty = DependencyProperty.Register("MouseOverDataIndex", typeof(int), typeof(MultiBarSeries), new PropertyMetadata(-1, (o, e) =>
        {
        })
        );

        public static readonly DependencyProperty MouseOverBarProperty = DependencyProperty.Register("MouseOverBar", typeof(Bar), typeof(MultiBarSeries), new PropertyMetadata(null, (o, e) =>
       {
       }));


        /// <summary>
        /// Flat hover index counting bars across rows, row * Bars.Count + bar position; -1 means
        /// nothing is hovered.
        /// </summary>
        private int _mouseOverBarIndex = -1;

        public MultiBarSeries()
            : base()
        {
            _bars = new BarCollection(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                base.Dispose(disposing);
            }
        }

        protected override HelixToolkit.Wpf.SharpDX.Model.Scene2D.SceneNode2D OnCreateSceneNode()
        {
            return new MultiBarSeriesSceneNode2D(this);
        }

        /// <summary>
        /// Typed view of the base SceneNode; it is null when the base node is missing or of another
        /// type.
        /// </summary>
        private MultiBarSeriesSceneNode2D SeriesSceneNode
        {
            get
            {
                return SceneNode as MultiBarSeriesSceneNode2D;
            }
        }

        /// <summary>
        /// Called by BarCollection when a Bar joins; this back-reference is what lets
        /// Bar.DoAutoRefresh reach the series.
        /// </summary>
        internal void addBar(Bar b)
        {
            b.ParentSeries = this;
        }

        /// <summary>
        /// Called by BarCollection when a Bar leaves, so later changes to that Bar no longer
        /// refresh this series.
        /// </summary>
        internal void removeBar(Bar b)
        {
            b.ParentSeries = null;
        }

        public BarCollection Bars
        {
            get
            {
                return _bars;
            }
        }
        public bool EditMode
        {
            get { return (bool)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        public double ProgressPosition
        {
            get { return (double)GetValue(ProgressPositionProperty); }
            set { SetValue(ProgressPositionProperty, value); }
        }

        public bool StepLengthChangable
        {
            get { return (bool)GetValue(StepLengthChangableProperty); }
            set { SetValue(StepLengthChangableProperty, value); }
        }

        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        public string LengthMember
        {
            get { return (string)GetValue(LengthMemberProperty); }
            set { SetValue(LengthMemberProperty, value); }
        }

        /// <summary>
        /// Setting it splits the flat index into a row and a bar. Example with 3 bars: 7 gives
        /// MouseOverDataIndex 7 / 3 = 2 and MouseOverBar Bars[7 % 3] = Bars[1]. Any negative value,
        /// or an empty Bars, sets -1 and null instead.
        /// </summary>
        internal int internMouseOverBarIndex
        {
            get
            {
                return _mouseOverBarIndex;
            }
            set
            {
                _mouseOverBarIndex = value;
                // The Count check keeps the division and modulo below from dividing by zero.
                if (_mouseOverBarIndex > -1 && _bars.Count > 0)
                {
                    MouseOverDataIndex = _mouseOverBarIndex / _bars.Count;
                    int barindex = internMouseOverBarIndex % _bars.Count;
                    MouseOverBar = _bars[barindex];
                }
                else
                {
                    MouseOverDataIndex = -1;
                    MouseOverBar = null;
                }
            }
        }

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

        protected override void chartCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Outside edit mode hover is left unchanged. In edit mode, leaving the canvas clears it
        /// and redraws, but only when a bar was hovered, so repeated leaves cause no extra refresh.
        /// </summary>
        protected override void chartCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.EditMode == false) return;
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
            if (EditMode == false) return;
        }

        protected override void chartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (EditMode == false) return;
        }

        /// <summary>
        /// Raised on a Delete key release in edit mode while a bar is hovered; sender is this
        /// series and the args are null, so handlers read MouseOverDataIndex and MouseOverBar to
        /// learn the target.
        /// </summary>
        public event EventHandler DeleteKeyPressed;
        public event EventHandler ShiftDeleteKeyPressed;

        /// <summary>
        /// True while Shift is held as seen by these handlers; it is set only by a press in edit
        /// mode over a bar, and cleared by any Shift release in edit mode.
        /// </summary>
        bool shift = false;

        protected override void chartCanvas_KeyDown(object sender, KeyEventArgs e)
        {
            if (EditMode == true)
            {
                if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                {
                    if (internMouseOverBarIndex > -1)
                    {
                        shift = true;
                    }
                }
            }
        }

        protected override void chartCanvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (EditMode == true)
            {
                if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                {
                    shift = false;
                }
            }
            // Runs on key release, after the Shift update above, so releasing Shift before Delete
            // turns it into a plain delete.
            if (EditMode == true && e.Key == Key.Delete)
            {
                if (internMouseOverBarIndex > -1)
                {
                    if (shift == true)
                    {
                        if (ShiftDeleteKeyPressed != null)
                        {
                            ShiftDeleteKeyPressed(this, null);
                        }
                    }
                    else 
                    {
                        if (DeleteKeyPressed != null)
                        {
                            DeleteKeyPressed(this, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the scaled Y of the bar covering an x position, measured in row-length units
        /// after XMemberConverter. It walks rows in data order, each bar spanning rowLength *
        /// BarWidth. Example: one row of length 10, two bars with BarWidth 0.5 and values 4 and 6;
        /// bar 0 spans [0,5) and bar 1 [5,10), so position 7 returns bar 1's YAxis.GetScaled(6).
        /// The strict &gt; test puts an exact boundary into the next bar.
        /// </summary>
        public double getHeightAt(double position)
        {
            // Data stays locked while it is iterated; each return path below releases it first.
            LockData();
            IEnumerator iter = Data.GetEnumerator();
            PropertyInfo lengthProp = null;
            // With no rows there is nothing to measure and the result is 0.
            if (iter.MoveNext())
            {
                // Only the first row's runtime type is inspected, so rows must share its
                // properties; a property matching LengthMember is never also bound to a bar
                // because of the continue.
                foreach (PropertyInfo prop in iter.Current.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (prop.Name == this.LengthMember)
                    {
                        lengthProp = prop;
                        continue;
                    }
                    foreach (Bar b in _bars)
                    {
                        if (b.ValueMember == prop.Name)
                        {
                            b.Property = prop;
                            break;
                        }
                    }
                }
            }
            else
            {
                ReleaseData();
                return 0d;
            }
            double result = 0;
            // Without an X axis or a resolved length property the method returns 0.
            if (XAxis != null && lengthProp != null)
            {
                double sumTotalLength = 0d;
                foreach (object row in Data)
                {
                    double totalLengthOfBars = getValue(row, lengthProp);
                    if (XMemberConverter != null)
                    {
                        totalLengthOfBars = (double)XMemberConverter.Convert(totalLengthOfBars, typeof(double), null, null);
                    }
                    // Running end of the bars inside this row, starting where the row begins; the
                    // next row always starts after this row's full length, however the bar widths
                    // add up.
                    double tmpSumTotalLength = sumTotalLength;
                    foreach (Bar b in _bars)
                    {
                        double length = totalLengthOfBars * b.BarWidth;
                        double v = getValue(row, b.Property);
                        if (b.ValueMemberConverter != null)
                        {
                            v = (double)b.ValueMemberConverter.Convert(v, typeof(double), null, null);
                        }
                        tmpSumTotalLength += length;
                        // Negative values clamp to the axis' scaled zero. result keeps the latest
                        // bar's height, so a position past the final bar returns the last bar's
                        // height.
                        if (v < 0) result = b.YAxis.GetScaled(0); else result = b.YAxis.GetScaled(v);
                        if (tmpSumTotalLength > position)
                        {
                            ReleaseData();
                            if (v < 0)
                            {
                                return b.YAxis.GetScaled(0);
                            }
                            else
                            {
                                return b.YAxis.GetScaled(v);
                            }
                        }
                    }
                    sumTotalLength += totalLengthOfBars;
                }
            }
            ReleaseData();
            return result;
        }

        public override void Remove()
        {
        }

        /// <summary>
        /// Resolves LengthProp and each Bar's Property by name from the first row's public instance
        /// properties, under the data lock. LengthProp is reset first, but a bar's Property is only
        /// written on a match, so an unmatched bar keeps whatever it held before.
        /// </summary>
        protected override void updatePropertyInfos()
        {
            LockData();
            try
            {
            IEnumerator iter = Data.GetEnumerator();
            LengthProp = null;
            if (iter.MoveNext())
            {
                foreach (PropertyInfo prop in iter.Current.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (prop.Name == this.LengthMember)
                    {
                        LengthProp = prop;
                        continue;
                    }

                    foreach (Bar b in _bars)
                    {
                        if (b.ValueMember == prop.Name)
                        {
                            b.Property = prop;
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
        /// Re-runs reflection only when the length property or some bar's property is missing, then
        /// reports whether all of them are resolved; with an empty Bars only LengthProp decides.
        /// </summary>
        public override bool CheckPropertyInfo()
        {
            bool allComplete = true;
            foreach (Bar b in _bars)
            {
                if (b.Property == null)
                {
                    allComplete = false;
                    break;
                }
            }
            if (LengthProp == null || allComplete == false)
            {
                updatePropertyInfos();
            }
            allComplete = true;
            foreach (Bar b in _bars)
            {
                if (b.Property == null)
                {
                    allComplete = false;
                    break;
                }
            }
            return ((LengthProp != null) && (allComplete == true));
        }

        /// <summary>
        /// Marks every brush of every bar dirty so the next OnUpdate builds Direct2D brushes for
        /// the current device context.
        /// </summary>
        protected override void OnAttached()
        {
            foreach (Bar b in _bars)
            {
                b._barFillBrushChanged = true;
                b._barBorderBrushChanged = true;
                b._barPassedBorderBrushChanged = true;
                b._barPassedFillBrushChanged = true;
            }
        }

        /// <summary>
        /// For each dirty flag it disposes the old Direct2D brush through the scene node, converts
        /// the WPF brush for the current device context, and registers the result with Collect; a
        /// null WPF brush leaves the slot null. Clearing the flag keeps unchanged brushes from
        /// being rebuilt on every update.
        /// </summary>
        protected override void OnUpdate(HelixToolkit.Wpf.SharpDX.RenderContext2D context)
        {
            base.OnUpdate(context);
            foreach (Bar b in _bars)
            {
                if (b._barFillBrushChanged)
                {
                    SceneNode.RemoveAndDispose(ref b._barFillBrush);
                    b._barFillBrush = (b.BarFillBrush != null) ? SceneNode.Collect(b.BarFillBrush.ToD2DBrush(context.DeviceContext)) : null;
                    b._barFillBrushChanged = false;
                }
                if (b._barBorderBrushChanged)
                {
                    SceneNode.RemoveAndDispose(ref b._barBorderBrush);
                    b._barBorderBrush = (b.BarBorderBrush != null) ? SceneNode.Collect(b.BarBorderBrush.ToD2DBrush(context.DeviceContext)) : null;
                    b._barBorderBrushChanged = false;
                }
                if (b._barPassedBorderBrushChanged)
                {
                    SceneNode.RemoveAndDispose(ref b._barPassedBorderBrush);
                    b._barPassedBorderBrush = (b.BarPassedBorderBrush != null) ? SceneNode.Collect(b.BarPassedBorderBrush.ToD2DBrush(context.DeviceContext)) : null;
                    b._barPassedBorderBrushChanged = false;
                }
                if (b._barPassedFillBrushChanged)
                {
                    SceneNode.RemoveAndDispose(ref b._barPassedFillBrush);
                    b._barPassedFillBrush = (b.BarPassedFillBrush != null) ? SceneNode.Collect(b.BarPassedFillBrush.ToD2DBrush(context.DeviceContext)) : null;
                    b._barPassedFillBrushChanged = false;
                }
            }
        }
    }

    /// <summary>
    /// One bar slot repeated in every row: value member, width fraction, own Y axis, and fill and
    /// border brushes for the normal and passed states. It does not draw itself; its changes reach
    /// the chart through ParentSeries.
    /// </summary>
    public class Bar : FrameworkElement
    {
        public static readonly DependencyProperty GradientMaxProperty = DependencyProperty.Register("GradientMax", typeof(double), typeof(Bar), new PropertyMetadata(0d, (o, e) =>
{
    (o as Bar).DoAutoRefresh();
}));
        public static readonly DependencyProperty GradientMinProperty = DependencyProperty.Register("GradientMin", typeof(double), typeof(Bar), new PropertyMetadata(0d, (o, e) =>
{
    (o as Bar).DoAutoRefresh();
}));

        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register("YAxis", typeof(Axis), typeof(Bar), new PropertyMetadata(null, (o, e) =>
        {
            (o as Bar).DoAutoRefresh();
        }));

        /// <summary>
        /// Each brush callback sets its matching dirty flag so the parent's OnUpdate rebuilds that
        /// Direct2D brush, then requests a refresh.
        /// </summary>
        public static readonly DependencyProperty BarBorderBrushProperty = DependencyProperty.Register("BarBorderBrush", typeof(Brush), typeof(Bar), new PropertyMetadata(Brushes.Black, (o, e) =>
        {
            (o as Bar)._barBorderBrushChanged = true;
            (o as Bar).DoAutoRefresh();
        }));

        public static readonly DependencyProperty BarPassedBorderBrushProperty = DependencyProperty.Register("BarPassedBorderBrush", typeof(Brush), typeof(Bar), new PropertyMetadata(Brushes.Black, (o, e) =>
       {
           (o as Bar)._barPassedBorderBrushChanged = true;
           (o as Bar).DoAutoRefresh();
       }));

        public static readonly DependencyProperty BarPassedFillBrushProperty = DependencyProperty.Register("BarPassedFillBrush", typeof(Brush), typeof(Bar), new PropertyMetadata(Brushes.Gray, (o, e) =>
        {
            (o as Bar)._barPassedFillBrushChanged = true;
            (o as Bar).DoAutoRefresh();
        }));

        public static readonly DependencyProperty BarFillBrushProperty = DependencyProperty.Register("BarFillBrush", typeof(Brush), typeof(Bar), new PropertyMetadata(Brushes.Green, (o, e) =>
        {
            (o as Bar)._barFillBrushChanged = true;
            (o as Bar).DoAutoRefresh();
        }));

        public static readonly DependencyProperty BarBorderThicknessProperty = DependencyProperty.Register("BarBorderThickness", typeof(double), typeof(Bar), new PropertyMetadata(1d, (o, e) =>
{
    (o as Bar).DoAutoRefresh();
}));
        /// <summary>
        /// Fraction of the row's length this bar occupies along x; the default 1 lets a single bar
        /// fill its whole row.
        /// </summary>
        public static readonly DependencyProperty BarWidthProperty = DependencyProperty.Register("BarWidth", typeof(double), typeof(Bar), new PropertyMetadata(1d, (o, e) =>
{
    (o as Bar).DoAutoRefresh();
}));

        /// <summary>
        /// Clearing Property on change makes the parent's CheckPropertyInfo see an unresolved bar
        /// and re-run reflection.
        /// </summary>
        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register("ValueMember", typeof(string), typeof(Bar), new PropertyMetadata("", (o, e) =>
        {
            (o as Bar).Property = null;
            (o as Bar).DoAutoRefresh();
        }));

        public double GradientMax
        {
            set { SetValue(GradientMaxProperty, value); }
            get { return (double)GetValue(GradientMaxProperty); }
        }

        public double GradientMin
        {
            set { SetValue(GradientMinProperty, value); }
            get { return (double)GetValue(GradientMinProperty); }
        }

        public Axis YAxis
        {
            set { SetValue(YAxisProperty, value); }
            get { return (Axis)GetValue(YAxisProperty); }
        }

        public Brush BarBorderBrush
        {
            set { SetValue(BarBorderBrushProperty, value); }
            get { return (Brush)GetValue(BarBorderBrushProperty); }
        }

        public Brush BarPassedBorderBrush
        {
            set { SetValue(BarPassedBorderBrushProperty, value); }
            get { return (Brush)GetValue(BarPassedBorderBrushProperty); }
        }

        public Brush BarPassedFillBrush
        {
            set { SetValue(BarPassedFillBrushProperty, value); }
            get { return (Brush)GetValue(BarPassedFillBrushProperty); }
        }

        public Brush BarFillBrush
        {
            set { SetValue(BarFillBrushProperty, value); }
            get { return (Brush)GetValue(BarFillBrushProperty); }
        }

        public double BarBorderThickness
        {
            set { SetValue(BarBorderThicknessProperty, value); }
            get { return (double)GetValue(BarBorderThicknessProperty); }
        }

        public double BarWidth
        {
            set { SetValue(BarWidthProperty, value); }
            get { return (double)GetValue(BarWidthProperty); }
        }

        public string ValueMember
        {
            set { SetValue(ValueMemberProperty, value); }
            get { return (string)GetValue(ValueMemberProperty); }
        }

        /// <summary>
        /// A plain field, not a dependency property, so setting it causes no refresh; getHeightAt
        /// applies it to the raw value before scaling.
        /// </summary>
        private IValueConverter _valueMemberConverter;
        public IValueConverter ValueMemberConverter
        {
            get { return _valueMemberConverter; }
            set { _valueMemberConverter = value; }
        }

        /// <summary>
        /// A Bar that belongs to no series ignores changes.
        /// </summary>
        private void DoAutoRefresh()
        {
            if (ParentSeries != null)
            {
                ParentSeries.DoAutoRefresh();
            }
        }

        /// <summary>
        /// Direct2D brushes built by the parent series in OnUpdate and handed to the scene node's
        /// Collect; they start null.
        /// </summary>
        internal SharpDX.Direct2D1.Brush _barBorderBrush;
        internal SharpDX.Direct2D1.Brush _barPassedBorderBrush;
        internal SharpDX.Direct2D1.Brush _barPassedFillBrush;
        internal SharpDX.Direct2D1.Brush _barFillBrush;
        /// <summary>
        /// Start true so a new bar's brushes are built on the first update.
        /// </summary>
        internal bool _barBorderBrushChanged = true;
        internal bool _barPassedBorderBrushChanged = true;
        internal bool _barPassedFillBrushChanged = true;
        internal bool _barFillBrushChanged = true;
        /// <summary>
        /// Reflected property named by ValueMember, filled by the parent's property resolution and
        /// cleared when ValueMember changes.
        /// </summary>
        internal PropertyInfo Property;
        internal MultiBarSeries ParentSeries;

        public Bar()
        {
        }
    }

    /// <summary>
    /// Keeps each Bar's ParentSeries in step with collection membership and refreshes the series
    /// after every change event.
    /// </summary>
    public class BarCollection : ObservableCollection<Bar>
    {
        private MultiBarSeries _parent;

        internal BarCollection(MultiBarSeries p)
        {
            _parent = p;
            CollectionChanged += new NotifyCollectionChangedEventHandler(BarCollection_CollectionChanged);
        }

        private void BarCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_parent != null)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (Bar b in e.NewItems)
                        {
                            _parent.addBar(b);
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (Bar b in e.OldItems)
                        {
                            _parent.removeBar(b);
                        }
                        break;
                    // A replace detaches the old bars before attaching the new ones.
                    case NotifyCollectionChangedAction.Replace:
                        foreach (Bar b in e.OldItems)
                        {
                            _parent.removeBar(b);
                        }
                        foreach (Bar b in e.NewItems)
                        {
                            _parent.addBar(b);
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        // not relevant for me
                        break;
                    // Reset carries no old items, which is why Clear below detaches bars before
                    // calling the base.
                    case NotifyCollectionChangedAction.Reset:
                        // not relevant for me
                        break;
                }
                _parent.DoAutoRefresh();
            }
        }

        /// <summary>
        /// Hides the non-virtual base Clear, so it runs only when called through a BarCollection
        /// reference. It detaches every bar and refreshes, then base.Clear raises Reset, which the
        /// handler above answers with a second refresh.
        /// </summary>
        public void Clear()
        {
            if (_parent != null)
            {
                foreach (Bar bar in Items)
                {
                    _parent.removeBar(bar);
                }
                _parent.DoAutoRefresh();

            }
            base.Clear();
        }
    }
}
