/*
 * Defines two 2D chart elements that draw through custom scene nodes. PolygonSeries reads X, Y and
 * a second Y value from each data row by reflection, forwards its ReduceSameXValues and FillArea
 * flags to its PolygonSeriesSceneNode2D, and ignores mouse and keyboard input. Polyline2D is a
 * shape whose points live in its PolylineSceneNode2D's own collection, with IsClosed and IsFilled
 * pushed to that node on change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using PELLERIX.Chart.Helix.SceneNode;

using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Elements2D;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;

using SWM = System.Windows.Media;
using SWMI = System.Windows.Media.Imaging;

namespace PELLERIX.Chart.Helix
{
    public class PolygonSeries : Series
    {
        /// <summary>
        /// The callbacks write straight to the scene node but fire only on change, so
        /// AssignDefaultValuesToSceneNode copies the current values into a newly created node.
        /// </summary>
        public static readonly DependencyProperty ReduceSameXValuesProperty = DependencyProperty.Register("ReduceSameXValues", typeof(bool), typeof(PolygonSeries), new PropertyMetadata(false, (o, e) =>
            {
                (o as PolygonSeries).PolyScene.ReduceSameXValues = (bool)e.NewValue;
            }));

        public static readonly DependencyProperty FillAreaProperty = DependencyProperty.Register("FillArea", typeof(bool), typeof(PolygonSeries), new PropertyMetadata(false, (o, e) =>
            {
                (o as PolygonSeries).PolyScene.FillArea = (bool)e.NewValue;
            }));
        /// <summary>
        /// Names the row property read as the second Y value; it defaults to the name Y2, and a
        /// change only requests an auto-refresh.
        /// </summary>
        public static readonly DependencyProperty Y2MemberProperty = DependencyProperty.Register("Y2Member", typeof(string), typeof(PolygonSeries), new PropertyMetadata("Y2",
            (o, e) =>
            {
                (o as PolygonSeries).DoAutoRefresh();
            }));

        public PolygonSeries()
        {

        }
        /// <summary>
        /// Typed view of the base SceneNode; it is null when no node of this type exists.
        /// </summary>
        public PELLERIX.Chart.Helix.SceneNode.PolygonSeriesSceneNode2D PolyScene
        {
            get
            {
                return this.SceneNode as PELLERIX.Chart.Helix.SceneNode.PolygonSeriesSceneNode2D;
            }
        }
        public bool ReduceSameXValues
        {
            get { return (bool)GetValue(ReduceSameXValuesProperty); }
            set { SetValue(ReduceSameXValuesProperty, value); }
        }
        public bool FillArea
        {
            get { return (bool)GetValue(FillAreaProperty); }
            set { SetValue(FillAreaProperty, value); }
        }
        public string Y2Member
        {
            set { SetValue(Y2MemberProperty, value); }
            get { return (string)GetValue(Y2MemberProperty); }
        }
        /// <summary>
        /// Every input handler is empty, so this series reacts to no mouse or key events.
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
        public override void Remove()
        {
        }

        protected override  SceneNode2D OnCreateSceneNode()
        {
             return new PolygonSeriesSceneNode2D(this);
        }

        /// <summary>
        /// Copies both flags after the base defaults, because the change callbacks above never fire
        /// for values that were set before this node was created.
        /// </summary>
        protected override void AssignDefaultValuesToSceneNode(SceneNode2D node)
        {
            base.AssignDefaultValuesToSceneNode(node);
            (node as PolygonSeriesSceneNode2D).ReduceSameXValues = this.ReduceSameXValues;
            (node as PolygonSeriesSceneNode2D).FillArea = this.FillArea;
        }

        /// <summary>
        /// Resolves the X, Y and Y2 properties by name from the first row's public instance
        /// properties under the data lock. All three are reset first, so with no rows or no match
        /// they stay null.
        /// </summary>
        protected override void updatePropertyInfos()
        {
            if (this.Data != null)
            {
                LockData();
                try
                {
                System.Collections.IEnumerator iter = this.Data.GetEnumerator();
                this._xMemberProperty = null;
                this._yMemberProperty = null;
                this._y2MemberProperty = null;
                if (iter.MoveNext())
                {
                    foreach (System.Reflection.PropertyInfo prop in iter.Current.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
                    {
                        // The else-if chain binds each property to the first member name it
                        // matches, checked in X, Y, Y2 order, so one property never fills two
                        // slots.
                        if (prop.Name == XMember)
                            _xMemberProperty = prop;
                        else if (prop.Name == YMember)
                            _yMemberProperty = prop;
                        else if (prop.Name == Y2Member)
                            _y2MemberProperty = prop;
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
        /// Reflected property named by Y2Member, reset and filled by updatePropertyInfos.
        /// </summary>
        internal System.Reflection.PropertyInfo _y2MemberProperty;

        /// <summary>
        /// Re-runs reflection only when one of the three properties is missing, and reports true
        /// only when X, Y and Y2 are all resolved.
        /// </summary>
        public override bool CheckPropertyInfo()
        {
            if (this._xMemberProperty == null || this._yMemberProperty == null || this._y2MemberProperty == null)
            {
                updatePropertyInfos();
            }
            return ((this._xMemberProperty != null) && (this._yMemberProperty != null) && (this._y2MemberProperty != null));
        }
    }

    /// <summary>
    /// Shape element that draws an open or closed polyline through a PolylineSceneNode2D.
    /// </summary>
    public class Polyline2D : ShapeModel2D
    {
        protected override SceneNode2D OnCreateSceneNode()
        {
            return new PolylineSceneNode2D();
        }
        public static readonly DependencyProperty IsClosedProperty = DependencyProperty.Register("IsClosed", typeof(bool), typeof(Polyline2D), new PropertyMetadata(false, (o, e) =>
        {
            (((o as Polyline2D).SceneNode as PolylineSceneNode2D)).IsClosed = (bool)e.NewValue;
        }));

        public static readonly DependencyProperty IsFilledProperty = DependencyProperty.Register("IsFilled", typeof(bool), typeof(Polyline2D), new PropertyMetadata(false, (o, e) =>
        {
            ((( o as Polyline2D).SceneNode as PolylineSceneNode2D)).IsFilled = (bool)e.NewValue;
        }));

        #region data bound properties

        /// <summary>
        /// Returns the scene node's own collection rather than a copy, so adding or removing points
        /// changes what the node holds.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<System.Windows.Point> Points
        {
            get
            {
                return ((SceneNode as PolylineSceneNode2D).Points);
            }
        }
        public bool IsClosed
        {
            get { return (bool)GetValue(IsClosedProperty); }
            set { SetValue(IsClosedProperty, value); }
        }
        public bool IsFilled
        {
            get { return (bool)GetValue(IsFilledProperty); }
            set { SetValue(IsFilledProperty, value); }
        }
        #endregion
        public Polyline2D()
        {
        }
    }
}
