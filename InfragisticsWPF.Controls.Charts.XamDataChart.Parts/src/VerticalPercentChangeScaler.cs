using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Infragistics.Controls.Charts
{
    /// <summary>
    /// A vertical Scaler for a PercentChangeYAxis
    /// </summary>
    public class VerticalPercentChangeScaler : NumericScaler
    {
        private PercentChangeYAxis Axis { get; set; }

		/// <summary>
		/// Initialized a new instance of the VerticalPercentChangeScaler class.
		/// </summary>
		/// <param name="axis">The PercentChangeYAxis to scale by this instance.</param>
        public VerticalPercentChangeScaler(PercentChangeYAxis axis)
        {
            this.Axis = axis;
        }

		#region Overrides
        /// <summary>
        /// Calculates Actual maximum and minimum values from specified range which is calculated by a throughgoing axes
        /// </summary>
        /// <param name="target">The numeric axis that this scaler will calculate the range for.</param>
        /// <param name="minimumValue">Minimum value calculated from a throughgoing axes</param>
        /// <param name="maximumValue">Maximum value calculated from a throughgoing axes</param>
        /// <param name="actualMinimumValue">Actual minimum value calculated from specified minimum value</param>
        /// <param name="actualMaximumValue">Actual maximum value calculated from specified maximum value</param>
		public override void CalculateRange( NumericAxisBase target, double minimumValue, double maximumValue, out double actualMinimumValue, out double actualMaximumValue )
        {
			// Range calculation uses the axis held by this scaler, not the target passed in.
			AutoRangeCalculator.CalculateRange( this.Axis, minimumValue, maximumValue, false, -1, out actualMinimumValue, out actualMaximumValue );
        }

        /// <summary>
        /// Takes a single unscaled value and converts it to a scaled value based on the given axis parameters.
        /// </summary>
        /// <param name="unscaledValue">The value to be scaled.</param>
        /// <param name="p">The ScalerParams used to arrange the axis.</param>
        /// <returns>A double representing the new scaled value from the given value.</returns>
        public override double GetScaledValue( double unscaledValue, ScalerParams p )
        {
            double currentValue;

            // With no reference value, values are plotted as they are. Otherwise they become
            // percent change, e.g. 110 against 100 gives 10.
            if( double.IsNaN( p.ReferenceValue) )
            {
                currentValue = unscaledValue;
            }
            else
            {
                // Dividing by the absolute reference keeps the sign of the change correct when the
                // reference is negative. A zero reference gives an infinite or NaN result.
                currentValue = ( unscaledValue - p.ReferenceValue ) / Math.Abs( p.ReferenceValue ) * 100;
            }
            
            double rangeSize = ( currentValue - this.CachedActualMinimumValue ) / this.ActualRange;

            if( !p.IsInverted )
            {
                // Screen y grows downward, so when not inverted, larger values are flipped to sit
                // higher.
                rangeSize = 1 - rangeSize;
            }

			return ( p.ViewportRect.Top + ( p.ViewportRect.Height * ( rangeSize - p.WindowRect.Top ) ) / p.WindowRect.Height );
        }

        /// <summary>
        /// Takes a single scaled value and converts it to an unscaled value based on the given axis parameters.
        /// </summary>
        /// <param name="scaledValue">The scaled value to be unscaled.</param>
        /// <param name="p">The ScalerParams used to arrange the axis.</param>
        /// <returns>A double representing the new unscaled value from the given value.</returns>
        public override double GetUnscaledValue( [TreatAsPX] double scaledValue, ScalerParams p )
        {
            double windowPosition = p.WindowRect.Top + p.WindowRect.Height * ( ( scaledValue - p.ViewportRect.Top ) / p.ViewportRect.Height );
            if( !p.IsInverted )
            {
                windowPosition = 1 - windowPosition;
            }

            // This returns a value on the axis scale (percent when a reference is used) without
            // converting back from percent change, unlike GetScaledValue.
            return this.CachedActualMinimumValue + ( windowPosition * this.ActualRange );
        }
		#endregion
    }
}
