/*
 * Describes a bar series drawn by BarSeriesSceneNode2D. Before drawing, reflection finds the
 * public properties named by XMember, YMember and LengthMember on the runtime type of the first
 * data item, while the data lock is held. CheckPropertyInfo looks them up again whenever the
 * length or Y property is missing. All mouse and keyboard handlers and Remove are empty, so the
 * series does not react to input.
 */
using PELLERIX.Chart.Helix.SceneNode;
using HelixToolkit.Wpf.SharpDX.Extensions;
using SharpDX.Direct2D1;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DW = System.Windows.Media;
using SD = System.Drawing;
using System.Reflection;
using HelixToolkit.Wpf.SharpDX.Model.Scene2D;

namespace PELLERIX.Chart.Helix
{
    public class BarSeries : Series
    {
        /// <summary>
        /// Unlike the X and Y infos, this field is not cleared at the start of updatePropertyInfos,
        /// so it keeps its last match.
        /// </summary>
        internal PropertyInfo lengthProp;

        public BarSeries()
        {
        }

        /// <summary>
        /// Changing the member name triggers DoAutoRefresh.
        /// </summary>
        public static readonly DependencyProperty LengthMemberProperty =
            DependencyProperty.Register("LengthMember", typeof(String), typeof(BarSeries), new PropertyMetadata("",
                (o, e) =>
                {
                    (o as BarSeries).DoAutoRefresh();
                }));

        #region HelixToolkit Stuff

        protected override SceneNode2D OnCreateSceneNode()
        {
            return new BarSeriesSceneNode2D(this);
        }

        public string LengthMember
        {
            get { return (string)GetValue(LengthMemberProperty); }
            set { SetValue(LengthMemberProperty, value); }
        }

        #endregion

        #region Series Stuff
        /// <summary>
        /// Only the first item's runtime type is inspected. With empty data, the X and Y infos stay
        /// null. ReleaseData runs in finally, so the lock is released even when reflection throws.
        /// </summary>
        protected override void updatePropertyInfos()
        {
            if (Data != null)
            {
                LockData();
                try
                {
                IEnumerator dataEnumerator = Data.GetEnumerator();

                _xMemberProperty = null;
                _yMemberProperty = null;

                if (dataEnumerator.MoveNext())
                {
                    PropertyInfo[] properties = dataEnumerator.Current.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
                    foreach (PropertyInfo prop in properties)
                    {
                        // This is an else-if chain, so a property matching several member names is
                        // only assigned to the first of them; for example, if LengthMember equals
                        // XMember, lengthProp is not set.
                        if (prop.Name == XMember)
                        {
                            _xMemberProperty = prop;
                        }
                        else if (prop.Name == YMember)
                        {
                            _yMemberProperty = prop;
                        }
                        else if (prop.Name == LengthMember)
                        {
                            lengthProp = prop;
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

        /// <summary>
        /// The length and Y infos are required, but X is not; missing infos are looked up again on
        /// each call until both resolve.
        /// </summary>
        public override bool CheckPropertyInfo()
        {
            if (lengthProp == null || _yMemberProperty == null)
            {
                updatePropertyInfos();
            }
            return ((lengthProp != null) && (_yMemberProperty != null));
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
        #endregion
    }
}
