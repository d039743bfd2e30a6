using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Infragistics.Controls.Charts.Util;
using Infragistics.Shared;

namespace Infragistics.Controls.Charts
{
    /// <summary>
    /// Serves as a base object to resolve contours, but is not defined in XAML.
    /// </summary>
    public abstract class ContourValueResolver : DependencyObject
    {
        #region Events
        /// <summary>
        /// Provides the notification that a property of the resolver instance has changed.
        /// </summary>
        public event EventHandler<EventArgs> Updated;
        #endregion // Events

        /// <summary>
        /// Return an enumerable list of contour values.
        /// </summary>
        /// <param name="valueColumn">A column of fast item values.</param>
        /// <returns></returns>
        public abstract IEnumerable<double> GetContourValues(IFastItemColumn<double> valueColumn);

        /// <summary>
        /// Called when a property has been updated.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected virtual void PropertyUpdated(string propertyName, object oldValue, object newValue)
        {
            // Any property change on a resolver raises Updated; the series listens to this to
            // redraw.
            if (Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Resolves contours that are distrubted linearly between the minimum and maximum values.
    /// </summary>
    public class LinearContourValueResolver : ContourValueResolver
    {
        #region Public members

        private const string ValueCountPropertyName = "ValueCount";

        #endregion
        /// <summary>
        /// Creates an instance of LinearContourValueResolver.
        /// </summary>
        public LinearContourValueResolver()
            : base()
        {
        }
        #region ValueCount

        #region ValueCount Dependency Property

        /// <summary>
        /// Identifies the <see cref="ValueCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueCountProperty =
            DependencyProperty.Register("ValueCount", typeof(int), typeof(LinearContourValueResolver), new PropertyMetadata(10,
                (sender, e) =>
                {
                    (sender as LinearContourValueResolver).PropertyUpdated("ValueCount", e.OldValue, e.NewValue);
                }));

        #endregion

        /// <summary>
        /// Size of the selected value count from the scaler
        /// </summary>
        [DontObfuscate]
        public int ValueCount
        {
            get
            {
                return (int)GetValue(ValueCountProperty);
            }
            set
            {
                SetValue(ValueCountProperty, value);
            }
        }
        #endregion

        #region ContourValueResolver overidden Members

        /// <summary>
        /// Return an enumerable list of contour values. 
        /// In this case, the enumerable list will be linearly distrubted between the min and max values of the value column.
        /// </summary>
        /// <param name="valueColumn"></param>
        /// <returns></returns>
        public override IEnumerable<double> GetContourValues(IFastItemColumn<double> valueColumn)
        {
            // Levels are spread evenly and exclude the extremes themselves. Example: min 0, max 10
            // and a count of 4 give 2, 4, 6, 8. A count of zero or less yields no values.
            for (int i = 0; i < this.ValueCount; i++)
            {
                // The column is read lazily on each iteration, and Minimum and Maximum are read
                // each time, so this enumerator should be consumed while the data is unchanged.
                double value = valueColumn.Minimum + ((valueColumn.Maximum - valueColumn.Minimum) * (i + 1) / (this.ValueCount + 1));
                yield return value;
            }
            yield break;
        }
        #endregion
    }
}
