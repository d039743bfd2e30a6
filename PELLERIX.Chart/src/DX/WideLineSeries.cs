/*
 * Defines a chart series whose data items are read by reflection. Besides the Y value, each item
 * supplies a length and optional min and max values, each named by a member-name property.
 * Changing a member name or BarWidth calls DoAutoRefresh. CheckPropertyInfo re-resolves the cached
 * property infos when a name no longer matches. Drawing goes to a WideLineSeriesSceneNode2D
 * created for this series, while Remove and the canvas input handlers are overridden with empty
 * bodies.
 */
using SharpDX;
using SharpDX.Direct2D1;
using PELLERIX.Chart.DX;
using PELLERIX.Chart.DX.Extensions;
using PELLERIX.Chart.DX.Model.Scene2D;
using PELLERIX.Chart.DX.Model.Scene2D.Chart;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Size = SharpDX.Size2F;
using SysPoint = System.Windows.Point;
using SysRect = System.Windows.Rect;

namespace PELLERIX.Chart.DX
{
    public class WideLineSeries : Series
    {
        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register(
            "EditMode", typeof(bool), typeof(WideLineSeries),
            new PropertyMetadata(false, (o, e) =>
            {
            }));

        /// <summary>
        /// Changing MinMember only calls DoAutoRefresh. The min PropertyInfo is refreshed later,
        /// when CheckPropertyInfo sees the name mismatch.
        /// </summary>
        public static readonly DependencyProperty MinMemberProperty = DependencyProperty.Register("MinMember",
            typeof(string), typeof(WideLineSeries), new PropertyMetadata("", (o, e) => {
                WideLineSeries series = o as WideLineSeries;

                series.DoAutoRefresh();
            }));

        public static readonly DependencyProperty MaxMemberProperty = DependencyProperty.Register("MaxMember",
            typeof(string), typeof(WideLineSeries), new PropertyMetadata("", (o, e) => {
                WideLineSeries series = o as WideLineSeries;

                series.DoAutoRefresh();
            }));

        public static readonly DependencyProperty LengthMemberProperty = DependencyProperty.Register("LengthMember",
            typeof(string), typeof(WideLineSeries), new PropertyMetadata("", (o, e) =>
            {
                WideLineSeries series = o as WideLineSeries;

                series.DoAutoRefresh();
            }));

        public static readonly DependencyProperty BarWidthProperty = DependencyProperty.Register("BarWidth", typeof(double),
            typeof(WideLineSeries), new PropertyMetadata(10.0, (o, e) =>
            {
                WideLineSeries series = o as WideLineSeries;

                series.DoAutoRefresh();
            }));

        /// <summary>
        /// XOffset has no change callback, so setting it does not call DoAutoRefresh.
        /// </summary>
        public static readonly DependencyProperty XOffsetProperty = DependencyProperty.Register("XOffset",
            typeof(double), typeof(WideLineSeries), new PropertyMetadata(0.0));

        /// <summary>
        /// Accessors for LengthMember, MinMember and MaxMember. Each stays null until
        /// updatePropertyInfos finds a public instance property with exactly that name on the first
        /// data item.
        /// </summary>
        internal PropertyInfo LengthProp = null;
        internal PropertyInfo minProp = null;
        internal PropertyInfo maxProp = null;

        internal int _mouseOverIndex = -1;

        public WideLineSeries()
        {
        }

        /// <summary>
        /// Null when SceneNode is not a WideLineSeriesSceneNode2D.
        /// </summary>
        private WideLineSeriesSceneNode2D LineScene => SceneNode as WideLineSeriesSceneNode2D;

        public bool EditMode
        {
            get { return (bool)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        public string MinMember
        {
            get { return (string)GetValue(MinMemberProperty); }
            set { SetValue(MinMemberProperty, value); }
        }

        public string MaxMember
        {
            get { return (string)GetValue(MaxMemberProperty); }
            set { SetValue(MaxMemberProperty, value); }
        }

        public string LengthMember
        {
            get { return (string)GetValue(LengthMemberProperty); }
            set { SetValue(LengthMemberProperty, value); }
        }

        public double BarWidth
        {
            get { return (double)GetValue(BarWidthProperty); }
            set { SetValue(BarWidthProperty, value); }
        }

        public double XOffset
        {
            get { return (double)GetValue(XOffsetProperty); }
            set { SetValue(XOffsetProperty, value); }
        }

        public override void Remove()
        {
        }

        /// <summary>
        /// Compares each cached PropertyInfo's name with the current member name, so renaming a
        /// member forces a new reflection pass. LengthProp.Name is read only after the null test
        /// short-circuits.
        /// </summary>
        public override bool CheckPropertyInfo()
        {
            // Re-resolves if Y or length is unresolved, if a min/max name is set but unresolved,
            // or if a member name changed since. Min and max are optional, so only Y and length
            // decide the result.
            if (_yMemberProperty == null || LengthProp == null || (!string.IsNullOrEmpty(MinMember) && minProp == null || !string.IsNullOrEmpty(MaxMember) && maxProp == null)
                || LengthProp.Name != LengthMember || (minProp != null && minProp.Name != MinMember) || (maxProp != null && maxProp.Name != MaxMember))
                updatePropertyInfos();
            return _yMemberProperty != null && LengthProp != null;
        }

        protected override SceneNode2D OnCreateSceneNode()
        {
            return new WideLineSeriesSceneNode2D(this);
        }

        /// <summary>
        /// Resolves all four properties from the first item of Data only, so later items are
        /// expected to expose the same property names.
        /// </summary>
        protected override void updatePropertyInfos()
        {
            if (Data != null)
            {
                // LockData is paired with ReleaseData in the finally block, so the lock is
                // released even if enumeration or reflection throws.
                LockData();
                try
                {
                IEnumerator i = Data.GetEnumerator();

                // All four are cleared first, so an empty Data leaves them null and
                // CheckPropertyInfo returns false. A null Data skips this block and keeps the old
                // values.
                _yMemberProperty = null;
                LengthProp = null;
                minProp = null;
                maxProp = null;

                if (i.MoveNext())
                {
                    object o = i.Current;
                    PropertyInfo[] pis = o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    // The else-if chain gives each property one role at most. If YMember and
                    // LengthMember both name "Value", only _yMemberProperty is set and LengthProp
                    // stays null.
                    foreach (PropertyInfo item in pis)
                    {
                        if (item.Name == YMember)
                            _yMemberProperty = item;
                        else if (item.Name == LengthMember)
                            LengthProp = item;
                        else if (item.Name == MinMember)
                            minProp = item;
                        else if (item.Name == MaxMember)
                            maxProp = item;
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
        /// These empty overrides give the series no handling for canvas mouse and key events, and
        /// the base versions are not called.
        /// </summary>
        protected override void chartCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        protected override void chartCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        protected override void chartCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        protected override void chartCanvas_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        protected override void chartCanvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        protected override void chartCanvas_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        protected override void chartCanvas_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
    }
}
