/*
 * Draws a polygon series from each data item's X, Y and Y2 members through a
 * PolygonSeriesSceneNode2D. ReduceSameXValues and FillArea reach the scene node both from their
 * change callbacks and, when a node is created, through AssignDefaultValuesToSceneNode. Reflection
 * on the first data item's type resolves the three PropertyInfos, and CheckPropertyInfo repeats
 * that lookup when any is missing and reports whether all three were found. The mouse, key and
 * Remove overrides are empty, so the series takes no user interaction.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using SharpDX.Direct2D1;
using PELLERIX.Chart.DX.Model.Scene2D.Chart;
using PELLERIX.Chart.DX.Model.Scene2D;

namespace PELLERIX.Chart.DX
{
    public class PolygonSeries : Series
    {
        public PolygonSeries()
        {
        }

        /// <summary>
        /// Null when the scene node is not a PolygonSeriesSceneNode2D.
        /// </summary>
        public PolygonSeriesSceneNode2D PolyScene { get { return SceneNode as PolygonSeriesSceneNode2D; } }
        /// <summary>
        /// normally two y values on same x value are drawn as vertical line, if this is set to true only first drawn
        /// </summary>
        public bool ReduceSameXValues
        {
            get { return (bool)GetValue(ReduceSameXValuesProperty); }
            set { SetValue(ReduceSameXValuesProperty, value); }
        }

        /// <summary>
        /// The callback writes straight to the scene node; AssignDefaultValuesToSceneNode copies
        /// the current value into a newly created node.
        /// </summary>
        public static readonly DependencyProperty ReduceSameXValuesProperty =
            DependencyProperty.Register("ReduceSameXValues", typeof(bool), typeof(PolygonSeries),
            new PropertyMetadata(false,(o,e)=> (o as PolygonSeries).PolyScene.ReduceSameXValues=(bool)e.NewValue));

        public bool FillArea
        {
            get { return (bool)GetValue(FillAreaProperty); }
            set { SetValue(FillAreaProperty, value); }
        }
        public static readonly DependencyProperty FillAreaProperty =
            DependencyProperty.Register("FillArea", typeof(bool), typeof(PolygonSeries),
            new PropertyMetadata(false, (o, e) => (o as PolygonSeries).PolyScene.FillArea = (bool)e.NewValue));

        /// <summary>
        /// Resolved PropertyInfo for Y2Member; null until found and cleared again when Y2Member
        /// changes.
        /// </summary>
        internal PropertyInfo _y2MemberProperty = null;
        public string Y2Member
        {
            get { return (string)GetValue(Y2MemberProperty); }
            set { SetValue(Y2MemberProperty, value); }
        }

        /// <summary>
        /// Defaults to a member named "Y2"; changing it clears the cached property and triggers a refresh,
        /// and the property is re-resolved when CheckPropertyInfo finds it missing.
        /// </summary>
        public static readonly DependencyProperty Y2MemberProperty =
            DependencyProperty.Register("Y2Member", typeof(string), typeof(PolygonSeries),
            new PropertyMetadata((string)"Y2", (o, e) =>
            {
                (o as PolygonSeries)._y2MemberProperty = null;
                (o as PolygonSeries).HardRefresh = true;
                (o as PolygonSeries).DoAutoRefresh();
            }));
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

        public override void Remove()
        {
        }

        protected override SceneNode2D OnCreateSceneNode()
        { return new PolygonSeriesSceneNode2D(this); }

        /// <summary>
        /// Runs after the base assigns its own defaults, so a new node also gets this series'
        /// current flags.
        /// </summary>
        protected override void AssignDefaultValuesToSceneNode(SceneNode2D node)
        {
            base.AssignDefaultValuesToSceneNode(node);
            (node as PolygonSeriesSceneNode2D).ReduceSameXValues = this.ReduceSameXValues;
            (node as PolygonSeriesSceneNode2D).FillArea = this.FillArea;
        }

        /// <summary>
        /// Skipped entirely when Data is null, keeping earlier results; otherwise all three are
        /// cleared first, so empty data leaves them null. The else-if chain gives each property at
        /// most one role: if XMember and YMember name the same property, only the X slot is filled.
        /// </summary>
        protected override void updatePropertyInfos()
        {
            if (Data != null)
            {
                LockData();
                try
                {
                IEnumerator enumerator = Data.GetEnumerator();
                _xMemberProperty = null;
                _yMemberProperty = null;
                _y2MemberProperty = null;
                if (enumerator.MoveNext())
                {
                    Type objectType = enumerator.Current.GetType();
                    PropertyInfo[] propertyInfos = objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    foreach (PropertyInfo pi in propertyInfos)
                    {
                        if (pi.Name == XMember)
                            _xMemberProperty = pi;
                        else if (pi.Name == YMember)
                            _yMemberProperty = pi;
                        else if (pi.Name == Y2Member)
                            _y2MemberProperty = pi;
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
        /// Y2 is required as well: the series counts as ready only when X, Y and Y2 members are all
        /// resolved.
        /// </summary>
        public override bool CheckPropertyInfo()
        {
            if (_xMemberProperty == null || _yMemberProperty == null || _y2MemberProperty == null)
                updatePropertyInfos();
            return _xMemberProperty != null && _yMemberProperty != null && _y2MemberProperty != null;
        }
    }
}
