using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Infragistics.Shared;
using Infragistics.Controls.Charts.Util;

namespace Infragistics.Controls.Charts
{
    /// <summary>
    /// Defines a value resolver, although not defined in XAML, whereby a custom set of contour values can be
    /// specified.
    /// </summary>
    public class CustomContourValueResolver : ContourValueResolver
    {
        /// <summary>
        /// Creates an instance of CustomContourValueResolver.
        /// </summary>
        public CustomContourValueResolver()
            : base()
        {
        }


        #region ContourValueResolver overidden Members

        /// <summary>
        /// Return an enumerable list of contour values. 
        /// In this case, the enumerable list will be obtained from the GetCustomContourValues event.
        /// </summary>
        /// <param name="valueColumn"></param>
        /// <returns></returns>
        public override IEnumerable<double> GetContourValues(IFastItemColumn<double> valueColumn)
        {
            // A new args object is built on each call, so values a handler supplied earlier are
            // not reused; the handler must set ContourValuesEnumerable every time.
            CustomContourValueResolverEventArgs e = new CustomContourValueResolverEventArgs(valueColumn);
            OnGetCustomContourValues(e);
            // With no handler, or a handler that leaves the value null, an empty array is
            // returned, so the series draws no contour lines.
            if (e.ContourValuesEnumerable != null)
                return e.ContourValuesEnumerable;
            return new double[0];
        }

        #endregion

        #region Methods
        private void OnGetCustomContourValues(CustomContourValueResolverEventArgs e)
        {
            if (GetCustomContourValues != null)
            {
                GetCustomContourValues(this, e);
            }
        }
        #endregion // Methods

        #region Events
        /// <summary>
        /// Defines an event that provides contour values.
        /// </summary>
        public event CustomContourValueResolverEventHandler GetCustomContourValues;
        #endregion // Events
    }

    /// <summary>
    /// Provides event data for the <see cref="CustomContourValueResolver.GetCustomContourValues"/> event.
    /// </summary>
    public sealed class CustomContourValueResolverEventArgs : EventArgs
    {
        #region Constructor
        /// <summary>
        /// The internal constructor means handlers receive these args but cannot create them. The
        /// column may be null when no value column is registered.
        /// </summary>
        internal CustomContourValueResolverEventArgs(IFastItemColumn<double> valueColumn)
        {
            this.ValueColumn = valueColumn;
        }
        #endregion // Constructor
        #region Properties
        /// <summary>
        /// Gets the contour value column.
        /// </summary>
        public IFastItemColumn<double> ValueColumn
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets an enumerable list of contour values.
        /// </summary>
        public IEnumerable<double> ContourValuesEnumerable
        {
            get;
            set;
        }

        #endregion // Properties
    }
}
