/*
 * Draws each data record as a row of adjacent bars, one Rectangle per Bar, on the chart canvas,
 * and in edit mode lets the user change records by dragging. Refresh runs under LockData and first
 * resolves the length property and each bar's value property from the first record by reflection.
 * It then walks the records left to right: each record's width comes from its length value, split
 * among its bars by BarWidth, and heights come from each bar's YAxis. Rectangles are reused by a
 * flat index i across refreshes and carry their record in Tag. The hover index is decoded into
 * MouseOverDataIndex and MouseOverBar. Mouse-move events hit-test while no button is held and,
 * after a button press over a bar, write the dragged length or value back into the record and
 * redraw. Releasing Delete raises the delete events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PELLERIX.Chart
{
    public class MultiBarSeries : Series
    {
        /// <summary>
        /// Key events only reach the canvas when it is focusable, so edit mode toggles this;
        /// Refresh also reapplies it each time.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty =
          DependencyProperty.Register("EditMode", typeof(bool),
          typeof(MultiBarSeries), new PropertyMetadata(false, (o, e) =>
          {
              MultiBarSeries mbs = o as MultiBarSeries;
              if (mbs.chartCanvas != null)
                  mbs.chartCanvas.Focusable = mbs.EditMode;
          }));

        public bool EditMode
        {
            get { return (bool)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        /// <summary>
        /// Compared in converted x units against each record's right end. A record counts as passed
        /// once ProgressPosition reaches currX + wx, and this switches its bars to the passed
        /// brushes.
        /// </summary>
        public static readonly DependencyProperty ProgressPositionProperty =
          DependencyProperty.Register("ProgressPosition", typeof(double),
          typeof(MultiBarSeries), new PropertyMetadata(0.0, (o, e) =>
          {
              (o as MultiBarSeries).Refresh();
          }));

        public double ProgressPosition
        {
            get { return (double)GetValue(ProgressPositionProperty); }
            set { SetValue(ProgressPositionProperty, value); }
        }

        /// <summary>
        /// The callback does nothing; the value is read on each mouse move to decide whether the
        /// resize zone is active.
        /// </summary>
        public static readonly DependencyProperty StepLengthChangableProperty =
          DependencyProperty.Register("StepLengthChangable", typeof(bool),
          typeof(MultiBarSeries), new PropertyMetadata(false, (o, e) =>
          {

          }));

        public bool StepLengthChangable
        {
            get { return (bool)GetValue(StepLengthChangableProperty); }
            set { SetValue(StepLengthChangableProperty, value); }
        }

        public static readonly DependencyProperty MouseOverBrushProperty =
          DependencyProperty.Register("MouseOverBrush", typeof(Brush),
          typeof(MultiBarSeries), new PropertyMetadata(Brushes.Red, (o, e) =>
          {
              (o as MultiBarSeries).DoAutoRefresh();
          }));

        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Names the record property giving its extent along the X axis. Records are laid end to
        /// end, so each one starts where the previous one ended.
        /// </summary>
        public static readonly DependencyProperty LengthMemberProperty = DependencyProperty.Register("LengthMember", typeof(string),
           typeof(MultiBarSeries), new PropertyMetadata("", (o, e) => (o as MultiBarSeries).DoAutoRefresh()));

        public string LengthMember
        {
            get { return (string)GetValue(LengthMemberProperty); }
            set { SetValue(LengthMemberProperty, value); }
        }

        /// <summary>
        /// Flat index into _rectangles of the hovered rectangle; -1 means nothing is hovered.
        /// </summary>
        private int _mouseOverBarIndex = -1;

        /// <summary>
        /// Decodes the flat index as record index = i / bar count and bar = i % bar count. With 3
        /// bars, index 7 gives data index 2 and bar 1. A value of -1, or an empty Bars collection,
        /// clears both public properties.
        /// </summary>
        private int internMouseOverBarIndex
        {
            get { return _mouseOverBarIndex; }
            set
            {
                _mouseOverBarIndex = value;
                if (_mouseOverBarIndex > -1 && _bars.Count > 0)
                {
                    MouseOverDataIndex = _mouseOverBarIndex / _bars.Count;
                    int barIndex = internMouseOverBarIndex % _bars.Count;
                    MouseOverBar = _bars[barIndex];
                }
                else
                {
                    MouseOverDataIndex = -1;
                    MouseOverBar = null;
                }
            }
        }

        /// <summary>
        /// Written only through internMouseOverBarIndex; -1 means no hovered record.
        /// </summary>
        public static readonly DependencyProperty MouseOverDataIndexProperty = DependencyProperty.Register("MouseOverDataIndex", typeof(int),
          typeof(MultiBarSeries), new PropertyMetadata(-1, (o, e) =>
          {

          }));

        public int MouseOverDataIndex
        {
            get { return (int)GetValue(MouseOverDataIndexProperty); }
            internal set { SetValue(MouseOverDataIndexProperty, value); }
        }


        public static readonly DependencyProperty MouseOverBarProperty = DependencyProperty.Register("MouseOverBar", typeof(Bar),
          typeof(MultiBarSeries), new PropertyMetadata(null, (o, e) =>
          {

          }));

        public Bar MouseOverBar
        {
            get { return (Bar)GetValue(MouseOverBarProperty); }
            set { SetValue(MouseOverBarProperty, value); }
        }

        /// <summary>
        /// Raised from mouse move only when the hovered index changes, with null event args.
        /// </summary>
        public event EventHandler MouseOverChanged;

        protected override void chartCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            
        }

        /// <summary>
        /// True while the pointer is in the resize zone; this chooses length dragging over value
        /// dragging.
        /// </summary>
        bool changeLength;
        /// <summary>
        /// Pointer position when the button went down. Length drags move it along with every step.
        /// </summary>
        Point startPoint;
        /// <summary>
        /// Value of the dragged bar, in converted units, captured on the first move of a value
        /// drag.
        /// </summary>
        double startValue=-1;
        /// <summary>
        /// Armed by the left button press so that the next pressed move captures startValue.
        /// </summary>
        bool start = false;

        /// <summary>
        /// Clears the hover and redraws, so no rectangle stays highlighted after the pointer leaves
        /// the canvas.
        /// </summary>
        protected override void chartCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!EditMode)
                return;

            if (internMouseOverBarIndex > -1) //mouseover gelöscht, wg canvas verlassen
            {
                internMouseOverBarIndex = -1;
                Refresh();
            }
        }

        protected override void chartCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (!EditMode || chartCanvas == null)
                return;
            // Taking focus on every move lets Shift and Delete reach the canvas handlers while the
            // pointer is over the chart.
            chartCanvas.Focus();

            Point p = e.GetPosition(chartCanvas);



            // While no button is held, the handler only hit-tests. The hover set here stays fixed
            // during a drag, so the drag acts on the bar picked before the press.
            if (e.LeftButton == MouseButtonState.Released)
            {
                int oldInd = internMouseOverBarIndex;
                chartCanvas.Cursor = Cursors.Arrow;
                changeLength = false;
                internMouseOverBarIndex = -1;
                // The hit test uses only X, so the pointer anywhere in a bar's column counts. The
                // first rectangle whose horizontal span contains the pointer wins.
                for (int i = 0; i < _rectangles.Count; i++)
                {
                    Rectangle rect = _rectangles[i];

                    double xl = Canvas.GetLeft(rect);
                    double yl = Canvas.GetTop(rect);

                    if (p.X >= xl && p.X <= xl + rect.Width)
                    {
                        internMouseOverBarIndex = i;
                        // The resize zone covers only the last bar of a record, within the last 2
                        // pixels of its right edge, and only when StepLengthChangable is set.
                        if ((StepLengthChangable) && ((internMouseOverBarIndex % _bars.Count) == _bars.Count - 1) && (p.X >= xl + rect.Width - 2) && (p.X <= xl + rect.Width + 1))
                        {
                            chartCanvas.Cursor = Cursors.SizeWE;
                            changeLength = true;
                        }
                        break;
                    }
                }
                // The event and the redraw happen only when the hovered rectangle actually
                // changes.
                if (oldInd != internMouseOverBarIndex)
                {
                    if (MouseOverChanged != null)
                        MouseOverChanged.Invoke(this, null);
                    Refresh();
                }
            }
            else if (internMouseOverBarIndex > -1 && e.LeftButton == MouseButtonState.Pressed)
            {
                // Length drag: the pixel offset since the last move is converted to axis units and
                // subtracted from the record's length. startPoint then moves to the current point,
                // so each move applies only its own step.
                if (changeLength)
                {
                    double pdif = startPoint.X - p.X;
                    double valdif = XAxis.GetValueFromLen(pdif);

                    object objData = _rectangles[internMouseOverBarIndex].Tag;

                    int barIndex = internMouseOverBarIndex % _bars.Count;
                    Bar bar = _bars[barIndex];


                    PropertyInfo lengthProp = null;
                    // Looks up the length property on the dragged record's own type each move. If
                    // no property matches, the move does nothing.
                    foreach (PropertyInfo prop in
                               objData.GetType().GetProperties(
                               BindingFlags.Public |
                               BindingFlags.Instance))
                    {
                        if (prop.Name == this.LengthMember)
                            lengthProp = prop;
                    }
                    if (lengthProp != null)
                    {
                        double val = getValue(objData, lengthProp);
                        val -= valdif;
                        lengthProp.SetValue(objData, val, null);
                        startPoint = p;
                        Refresh();
                        return;
                    }
                }
                else
                {
                    // Value drag: canvas Y grows downward, so startPoint.Y - p.Y is positive when
                    // moving up. startPoint is not moved, so the offset is always measured from
                    // the press.
                    double pdif = startPoint.Y - p.Y;

                    int barIndex = internMouseOverBarIndex % _bars.Count;
                    Bar bar = _bars[barIndex];
                    double valdif = bar.YAxis.GetValueFromLen(pdif);

                    object objData = _rectangles[internMouseOverBarIndex].Tag;
                    double val = getValue(objData, bar.Property);
                    // The drag works in the converted units the bar is drawn in; the result is
                    // converted back before it is stored in the record.
                    if (bar.ValueMemberConverter != null)
                        val = (double)bar.ValueMemberConverter.Convert(val, typeof(double), null, null);
                    // The first pressed move after the button went down records the starting
                    // value. Later moves set startValue plus the total offset, so the result does
                    // not drift with repeated moves.
                    if (start)
                    {
                        start = false;
                        startValue = val;
                    }
                    val = startValue + valdif;
                    if (bar.ValueMemberConverter != null)
                        val = (double)bar.ValueMemberConverter.ConvertBack(val, typeof(double), null, null);
                    // The record property must accept a double, because the value is set through
                    // reflection.
                    bar.Property.SetValue(objData, val, null);
                    Refresh();
                }
            }
        }

        protected override void chartCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!EditMode)
                return;

        }

        /// <summary>
        /// A drag is armed only when a rectangle is hovered at the moment of the press.
        /// </summary>
        protected override void chartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!EditMode)
                return;
            if (internMouseOverBarIndex > -1)
            {
                start = true;
                startPoint = e.GetPosition(chartCanvas);
            }
        }

        public event EventHandler DeleteKeyPressed;

        public event EventHandler ShiftDeleteKeyPressed;

        /// <summary>
        /// Shift state tracked through KeyDown and KeyUp. It is set only if something is hovered
        /// when Shift is pressed.
        /// </summary>
        bool shift = false;

        protected override void chartCanvas_KeyDown(object sender, KeyEventArgs e)
        {
            if (EditMode)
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

        /// <summary>
        /// Delete acts on key release. The hovered record and bar remain available through
        /// MouseOverDataIndex and MouseOverBar when the events fire.
        /// </summary>
        protected override void chartCanvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (EditMode)
            {
                if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                {
                    shift = false;
                }
            }
            // Raises ShiftDeleteKeyPressed when the Shift flag is set, otherwise DeleteKeyPressed.
            if (EditMode && e.Key == Key.Delete && internMouseOverBarIndex > -1)
            {
                if (shift)
                {
                    if (ShiftDeleteKeyPressed != null)
                        ShiftDeleteKeyPressed.Invoke(this, null);
                }
                else
                    if (DeleteKeyPressed != null)
                    DeleteKeyPressed.Invoke(this, null);
            }
        }

        /// <summary>
        /// gibt für position die höhe des ersten balks zurück, der grösser zu position ist
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public double getHeightAt(double position)
        {
            // Walks the records the same way Refresh does, with x measured in axis units rather
            // than pixels. It returns the scaled height of the first bar whose right edge lies
            // past position. For example, with two records of length 10 and two bars of BarWidth
            // 0.5, position 12 falls in the first bar of the second record, which spans 10 to 15.
            LockData();
            try
            {
            IEnumerator e = Data.GetEnumerator();
            PropertyInfo x = null;

            // Property resolution repeats Refresh's step, so calling this also updates each bar's
            // Property.
            if (e.MoveNext())
            {
                foreach (PropertyInfo prop in
                           e.Current.GetType().GetProperties(
                           BindingFlags.Public |
                           BindingFlags.Instance))
                {
                    if (prop.Name == this.LengthMember)
                        x = prop;
                    else
                    {
                        foreach (Bar bar in _bars)
                            if (bar.ValueMember == prop.Name)
                            {
                                bar.Property = prop;
                                break;
                            }
                    }
                }
            }
            else
            {
                // The early return inside try has no finally block, so the lock is released here.
                // The catch below releases it for exceptions and rethrows them.
                ReleaseData();
                return 0;
            }
            int i = 0;
            double result = 0;
            // Without an X axis or a length property, no bar is checked, and the result stays 0.
            if ((XAxis != null) && (x != null))
            {
                double currX = 0;

                foreach (object o in Data)
                {

                    double wx = getValue(o, x);
                    if (XMemberConverter != null)
                        wx = (double)XMemberConverter.Convert(wx, typeof(double), null, null);

                    double tempx = currX;

                    foreach (Bar bar in _bars)
                    {
                        double w = wx * bar.BarWidth;

                        double value = getValue(o, bar.Property);


                        if (bar.ValueMemberConverter != null)
                            value = (double)bar.ValueMemberConverter.Convert(value, typeof(double), null, null);

                        // tempx becomes the bar's right edge before the comparison, so a position
                        // equal to that edge moves on to the next bar.
                        tempx += w;

                        if (value < 0)
                            result = bar.YAxis.GetScaled(0); //otherwise we evaluate wrong heights for negative values
                        else
                            result = bar.YAxis.GetScaled(value);

                        if (tempx > position)
                        {
                            // Released before returning, because this exit path skips the release
                            // at the end.
                            ReleaseData();

                            if (value < 0)
                                return bar.YAxis.GetScaled(0);

                            return bar.YAxis.GetScaled(value);
                        }

                        i++;
                    }
                    currX += wx;
                }
            }
            // When position lies beyond every bar, the height of the last bar checked is returned.
            ReleaseData();

            return result;
            }
            catch
            {
                ReleaseData();
                throw;
            }
        }


        /// <summary>
        /// Keeps bars attached to the series. Added items get ParentSeries and become logical
        /// children, and removed or replaced items are detached. Move and Reset only refresh; Reset
        /// carries no old items, so it detaches nothing.
        /// </summary>
        public class BarCollection : ObservableCollection<Bar>
        {
            MultiBarSeries _parent;

            internal BarCollection(MultiBarSeries p)
            {
                _parent = p;

                this.CollectionChanged += BarCollection_CollectionChanged;
            }

            void BarCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (_parent != null)
                {
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            foreach (Bar got in e.NewItems)
                            {
                                _parent.addBar(got);
                            }
                            break;
                        case NotifyCollectionChangedAction.Remove:
                            foreach (Bar got in e.OldItems)
                            {
                                _parent.removeBar(got);
                            }
                            break;
                        case NotifyCollectionChangedAction.Replace:
                            foreach (Bar got in e.OldItems)
                            {
                                _parent.removeBar(got);
                            }
                            foreach (Bar got in e.NewItems)
                            {
                                _parent.addBar(got);
                            }
                            break;
                        case NotifyCollectionChangedAction.Move:
                            break;
                        case NotifyCollectionChangedAction.Reset:
                            break;
                    }
                    // Every collection change, including Move and Reset, ends with a refresh
                    // request.
                    _parent.DoAutoRefresh();
                }
            }

            /// <summary>
            /// Hides the base Clear: it detaches the bars and then empties the list. A
            /// call through an ObservableCollection reference runs the base method instead.
            /// </summary>
            public new void Clear()
            {
                if (_parent != null)
                {
                    foreach (Bar got in Items)
                    {
                        _parent.removeBar(got);
                    }
                    _parent.DoAutoRefresh();
                }
                base.Clear();
            }
        }

        private BarCollection _bars;

        public BarCollection Bars { get { return _bars; } }

        /// <summary>
        /// Rectangles indexed by the flat bar index i and reused across refreshes; each Tag holds
        /// the record it was drawn for.
        /// </summary>
        private List<Rectangle> _rectangles = new List<Rectangle>();

        /// <summary>
        /// Making the bar a logical child places it in the series' logical tree, so inherited
        /// values such as DataContext can reach it.
        /// </summary>
        internal void addBar(Bar b)
        {
            b.ParentSeries = this;
            AddLogicalChild(b);
        }
        internal void removeBar(Bar b)
        {
            RemoveLogicalChild(b);
            b.ParentSeries = null;
        }

        public MultiBarSeries()
        {
            _bars = new BarCollection(this);
        }

        /// <summary>
        /// Takes the rectangles off the canvas and detaches the series from the canvas. With no
        /// canvas, it does nothing.
        /// </summary>
        public override void Remove()
        {
            if (chartCanvas != null)
            {
                foreach (Rectangle rect in _rectangles)
                    chartCanvas.Children.Remove(rect);
                _rectangles.Clear();

                ChartCanvas = null;
            }
        }


        /// <summary>
        /// Rebuilds the bars in place. Rectangles are reused or added by index, and any left over
        /// past the last one drawn are removed at the end.
        /// </summary>
        public override void Refresh()
        {
            if (chartCanvas != null)
            {
                chartCanvas.Focusable = EditMode;
                // A hidden series or one without data removes all of its rectangles and returns
                // before taking the data lock.
                if (Visibility != Visibility.Visible || Data == null)
                {
                    foreach (Rectangle rect in _rectangles)
                        chartCanvas.Children.Remove(rect);
                    _rectangles.Clear();
                    return;
                }

                LockData();
                try
                {
                    IEnumerator e = Data.GetEnumerator();
                    PropertyInfo x = null;

                    // Properties are resolved only from the first record's type. A bar whose
                    // ValueMember matches nothing keeps whatever Property it had before.
                    if (e.MoveNext())
                    {
                        foreach (PropertyInfo prop in
                                   e.Current.GetType().GetProperties(
                                   BindingFlags.Public |
                                   BindingFlags.Instance))
                        {
                            if (prop.Name == this.LengthMember)
                                x = prop;
                            else
                            {
                                foreach (Bar bar in _bars)
                                    if (bar.ValueMember == prop.Name)
                                    {
                                        bar.Property = prop;
                                        break;
                                    }
                            }
                        }
                    }
                    else
                    {
                        // Returning here still runs the finally block, so the data lock is
                        // released; the old rectangles are removed first.
                        foreach (Rectangle rect in _rectangles)
                            chartCanvas.Children.Remove(rect);
                        _rectangles.Clear();
                        return;
                    }
                    int i = 0;
                    // Without an X axis or a length property nothing is drawn. i stays 0, so the
                    // cleanup at the end removes every old rectangle.
                    if ((XAxis != null) && (x != null))
                    {
                        double currX = 0;

                        foreach (object o in Data)
                        {

                            // The record's length is converted once and shared by all of its bars;
                            // currX is the record's left edge in converted units.
                            double wx = getValue(o, x);
                            if (XMemberConverter != null)
                                wx = (double)XMemberConverter.Convert(wx, typeof(double), null, null);

                            double tempx = currX;
                            foreach (Bar bar in _bars)
                            {
                                // A bar without an axis or a resolved property gets no rectangle
                                // and no width, so i counts only the rectangles drawn.
                                if ((bar.YAxis != null) && (bar.Property != null))
                                {

                                    // The bar's share of the record. With wx = 8, BarWidth values
                                    // of 0.25 and 0.75 give widths of 2 and 6, placed at currX and
                                    // currX + 2.
                                    double w = wx * bar.BarWidth;

                                    double value = getValue(o, bar.Property);
                                    if (bar.ValueMemberConverter != null)
                                        value = (double)bar.ValueMemberConverter.Convert(value, typeof(double), null, null);


                                    Rectangle rect = null;

                                    // Reuses the rectangle at the same flat index if there is one.
                                    // It is added to the list and the canvas only when it is
                                    // missing.
                                    if (i < _rectangles.Count)
                                        rect = _rectangles[i];
                                    else
                                        rect = new Rectangle();
                                    rect.Stroke = bar.BarBorderBrush;
                                    rect.StrokeThickness = bar.BarBorderThickness;
                                    rect.Tag = o;

                                    if (i >= _rectangles.Count)
                                        _rectangles.Add(rect);

                                    if (!chartCanvas.Children.Contains(rect))
                                        chartCanvas.Children.Add(rect);


                                    // Both edges are scaled before subtracting, and Math.Abs keeps
                                    // the width positive if the axis maps right to left.
                                    rect.Width = Math.Abs(XAxis.GetScaled(tempx + w) - XAxis.GetScaled(tempx));
                                    Canvas.SetLeft(rect, XAxis.GetScaled(tempx));

                                    double posy = bar.YAxis.GetScaled(value);
                                    // Negative values hang down from the zero line: the top sits
                                    // at the scaled zero and the height reaches the scaled value.
                                    // Non-negative values stand on the zero line with their top at
                                    // the scaled value.
                                    if (value < 0)
                                    {
                                        rect.Height = Math.Abs(posy - bar.YAxis.GetScaled(0));
                                        Canvas.SetTop(rect, bar.YAxis.GetScaled(0));
                                    }
                                    else
                                    {
                                        rect.Height = Math.Abs(bar.YAxis.GetScaled(0) - bar.YAxis.GetScaled(value));
                                        Canvas.SetTop(rect, posy);
                                    }

                                    // In edit mode the hovered rectangle is filled red instead of
                                    // with its normal brush.
                                    if (i == internMouseOverBarIndex && EditMode)
                                        rect.Fill = Brushes.Red;
                                    else
                                    {
                                        double ProgressPos = ProgressPosition;
                                        if (_xMemberConverter != null)
                                            ProgressPos = (double)_xMemberConverter.Convert(ProgressPos, typeof(double), null, null);

                                        // Passed means the whole record lies left of the converted
                                        // progress position; a record that is only partly passed
                                        // keeps the normal brushes.
                                        if (ProgressPos >= currX + wx)
                                        {
                                            if (bar.BarPassedFillBrush is LinearGradientBrush)
                                            {
                                                // Cloned so that moving the gradient points changes
                                                // only this rectangle's brush. In Absolute mapping
                                                // the points are in the rectangle's own pixels, and
                                                // the non-negative case runs from the bottom edge
                                                // upward by GradientMax's scaled length.
                                                LinearGradientBrush gradient = (bar.BarPassedFillBrush as LinearGradientBrush).Clone();
                                                if (value < 0)
                                                {
                                                    gradient.StartPoint = new Point(0, 0);
                                                    gradient.EndPoint = new Point(0, - bar.YAxis.GetLenScaled(bar.GradientMin));
                                                }
                                                else
                                                {
                                                    gradient.StartPoint = new Point(0, rect.Height);
                                                    gradient.EndPoint = new Point(0, rect.Height - bar.YAxis.GetLenScaled(bar.GradientMax));
                                                }
                                                gradient.MappingMode = BrushMappingMode.Absolute;
                                                // Frozen because the brush is not changed after it
                                                // is assigned.
                                                gradient.Freeze();
                                                rect.Fill = gradient;
                                            }
                                            else
                                                rect.Fill = bar.BarPassedFillBrush;

                                            // The passed border is set only here; not-passed
                                            // rectangles keep the BarBorderBrush assigned above.
                                            rect.Stroke = bar.BarPassedBorderBrush;

                                        }
                                        else
                                            if (bar.BarFillBrush is LinearGradientBrush)
                                        {
                                            // Same remapping as the passed fill, applied to the
                                            // normal fill brush.
                                            LinearGradientBrush gradient = (bar.BarFillBrush as LinearGradientBrush).Clone();
                                            if (value < 0)
                                            {
                                                gradient.StartPoint = new Point(0, 0);
                                                gradient.EndPoint = new Point(0, - bar.YAxis.GetLenScaled(bar.GradientMin));
                                            }
                                            else
                                            {
                                                gradient.StartPoint = new Point(0, rect.Height);
                                                gradient.EndPoint = new Point(0, rect.Height - bar.YAxis.GetLenScaled(bar.GradientMax));
                                            }
                                            gradient.MappingMode = BrushMappingMode.Absolute;
                                            gradient.Freeze();
                                            rect.Fill = gradient;
                                        }
                                        else
                                            rect.Fill = bar.BarFillBrush;
                                    }

                                    tempx += w;


                                    i++;
                                }
                            }
                            currX += wx;
                        }
                    }
                    // Rectangles past the last one drawn belong to records or bars that no longer
                    // draw, and are removed from both the canvas and the list.
                    if (i < _rectangles.Count) //remove deleted Rects
                        while (i < _rectangles.Count)
                        {
                            chartCanvas.Children.Remove(_rectangles[i]);
                            _rectangles.RemoveAt(i);
                        }
                }
                                catch (Exception e)
                {
                    // Exceptions are written to the trace and swallowed, so a failed refresh
                    // leaves the canvas partly updated. The finally block still releases the data
                    // lock.
                    System.Diagnostics.Trace.WriteLine("MultiBarSeries::Refresh() -> " + e.Message + "\r\n" + e.StackTrace);
                }
                finally
                {
                    ReleaseData();
                }
            }
        }
    }
}
