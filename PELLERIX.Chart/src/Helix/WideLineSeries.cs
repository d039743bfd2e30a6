using HelixToolkit.Wpf.SharpDX.Model.Scene2D;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using PELLERIX.Chart.Helix.SceneNode;

namespace PELLERIX.Chart.Helix
{
    /// <summary>
    /// Line series whose points also carry a length and optional min/max values. The members are
    /// found by name through reflection on the data items.
    /// </summary>
    public class WideLineSeries : Series
    {
        private WideLineSeriesSceneNode2D LineScene { get { return SceneNode as WideLineSeriesSceneNode2D; } }
        /// <summary>
        /// This is resolved from LengthMember by updatePropertyInfos and is null until a matching
        /// property is found.
        /// </summary>
        internal PropertyInfo LengthProp;
        internal PropertyInfo minProp;
        internal PropertyInfo maxProp;

        /// <summary>
        /// The change callback does nothing, so changing EditMode alone does not trigger a refresh.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty =
            DependencyProperty.Register(
                "EditMode", typeof(bool), typeof(WideLineSeries),
                new PropertyMetadata(false, (o, e) =>
                {
                }));

        /// <summary>
        /// Renaming a member triggers a refresh. CheckPropertyInfo then notices that the cached
        /// PropertyInfo no longer matches and resolves it again.
        /// </summary>
        public static readonly DependencyProperty MinMemberProperty =
            DependencyProperty.Register(
                "MinMember", typeof(string), typeof(WideLineSeries),
                new PropertyMetadata("", (o, e) =>
                {
                    (o as WideLineSeries).DoAutoRefresh();
                }));

        public static readonly DependencyProperty MaxMemberProperty =
            DependencyProperty.Register(
                "MaxMember", typeof(string), typeof(WideLineSeries),
                new PropertyMetadata("", (o, e) =>
                {
                    (o as WideLineSeries).DoAutoRefresh();
                }));

        public static readonly DependencyProperty LengthMemberProperty =
            DependencyProperty.Register(
                "LengthMember", typeof(string), typeof(WideLineSeries),
                new PropertyMetadata("", (o, e) =>
                {
                    (o as WideLineSeries).DoAutoRefresh();
                }));

        /// <summary>
        /// The default width is 10.
        /// </summary>
        public static readonly DependencyProperty BarWidthProperty =
            DependencyProperty.Register(
                "BarWidth", typeof(double), typeof(WideLineSeries),
                new PropertyMetadata(10.0,
                    (o, e) =>
                    {
                        (o as WideLineSeries).DoAutoRefresh();
                    }));

        /// <summary>
        /// The value -1 means that no item is under the mouse.
        /// </summary>
        internal int _mouseOverIndex = -1;

        public bool EditMode
        {
            set { SetValue(EditModeProperty, value); }
            get { return (bool)GetValue(EditModeProperty); }
        }

        public string MinMember
        {
            set { SetValue(MinMemberProperty, value); }
            get { return (string)GetValue(MinMemberProperty); }
        }

        public string MaxMember
        {
            set { SetValue(MaxMemberProperty, value); }
            get { return (string)GetValue(MaxMemberProperty); }
        }

        public string LengthMember
        {
            set { SetValue(LengthMemberProperty, value); }
            get { return (string)GetValue(LengthMemberProperty); }
        }

        public double BarWidth
        {
            set { SetValue(BarWidthProperty, value); }
            get { return (double)GetValue(BarWidthProperty); }
        }

        #region Event Handlers
        /// <summary>
        /// Handles the MouseMove event of the ChartCanvas control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void chartCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        /// <summary>
        /// Chart Canvas Control mouse button up handle function.
        /// </summary>
        /// <param name="sender">the parent control.</param>
        /// <param name="e">mouse button event arguments.</param>
        protected override void chartCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Chart Canvas Control mouse left button down handler.
        /// </summary>
        /// <param name="sender">chart canvas object.</param>
        /// <param name="e">mouse button arguments.</param>
        protected override void chartCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Handles the PreviewMouseMove event of the chartCanvas control.
        /// </summary>
        /// <param name="sender">the parent control.</param>
        /// <param name="e">mouse button arguments.</param>
        protected override void chartCanvas_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        /// <summary>
        /// Chart Canvas Control mouse Leave handle function.
        /// </summary>
        /// <param name="sender">event parent control.</param>
        /// <param name="e">mouse event arguments.</param>
        protected override void chartCanvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        /// <summary>
        /// Handles the KeyUp event of the chartCanvas control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        protected override void chartCanvas_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
        /// <summary>
        /// Handles the KeyDown event of the chartCanvas control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        protected override void chartCanvas_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// The series keeps no extra resources to release.
        /// </summary>
        public override void Remove()
        {
        }

        /// <summary>
        /// The Y and Length members are required. Min and Max are optional, but when one is named
        /// and not yet resolved, all members are looked up again.
        /// </summary>
        public override bool CheckPropertyInfo()
        {
            if (_yMemberProperty == null || LengthProp == null || ((!string.IsNullOrEmpty(MinMember) && (minProp == null)) || !string.IsNullOrEmpty(MaxMember) && (maxProp == null))
                || _yMemberProperty.Name != YMember || LengthProp.Name != LengthMember
                || (minProp != null && minProp.Name != MinMember) || (maxProp != null && maxProp.Name != MaxMember))
            {
                updatePropertyInfos();
            }
            // Only the required members decide the result. A named Min or Max that cannot be found
            // does not make this return false.
            return _yMemberProperty != null && LengthProp != null;
        }

        protected override SceneNode2D OnCreateSceneNode()
        {
            return new WideLineSeriesSceneNode2D(this);
        }

        /// <summary>
        /// Looks up member properties on the first item's runtime type. The items are therefore
        /// assumed to share one type.
        /// </summary>
        protected override void updatePropertyInfos()
        {
            if (Data != null)
            {
                // The data stays locked for the whole enumeration and is released afterwards.
                LockData();
                try
                {
                System.Collections.IEnumerator ie = Data.GetEnumerator();
                // The old results are cleared first, so empty data leaves every property null.
                _yMemberProperty = null;
                LengthProp = null;
                minProp = null;
                maxProp = null;
                if (ie.MoveNext())
                {
                    foreach (PropertyInfo pi in ie.Current.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    {
                        // This is an else-if chain, so a property name is bound to at most one
                        // role, checked in the order Y, Length, Min, Max.
                        if (pi.Name == YMember)
                        {
                            _yMemberProperty = pi;
                        }
                        else if (pi.Name == LengthMember)
                        {
                            LengthProp = pi;
                        }
                        else if (pi.Name == MinMember)
                        {
                            minProp = pi;
                        }
                        else if (pi.Name == MaxMember)
                        {
                            maxProp = pi;
                        }
                    }
                }
                }
                finally
                {
                    ReleaseData();
                }
            }
        }
    }
}
