using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using ig = Infragistics;

namespace Infragistics.Controls.Charts
{
	/// <summary>
	/// Represents an axis that provides relative percentage values between 0 and 100 for ys values relatively from the first ys value.
	/// </summary>
	[System.Runtime.CompilerServices.TSWidgetIncludeDependsAttribute("System.Collections.Generic.IList`1")]
	public class PercentChangeYAxis : NumericYAxis
	{
		#region Overrides
		#region CreateScalerOverride
		/// <summary>
		/// Returns a new instance of VerticalPercentChangeScaler to be used to scale this axis.
		/// </summary>
		/// <returns></returns>
		protected internal override NumericScaler CreateScalerOverride()
		{
			return new VerticalPercentChangeScaler(this);
		}
		#endregion

		#region GetAxisRange
		/// <summary>
		/// Gets the range of values from all series for this axis.
		/// </summary>
		/// <returns></returns>
		protected internal override AxisRange GetAxisRange()
		{
			double min = double.MaxValue;
			double max = double.MinValue;
			foreach (Series series in this.DirectSeries())
			{
				AxisRange seriesRange = series.GetRange(this);

				if (seriesRange != null)
				{
					double firstValue = series.GetReferenceValue();

					if (!double.IsNaN(firstValue))
					{
						// Worked example: reference 50 and range 40 to 80 give dmax 30 and dmin
						// 10, so 60% and -20%.
						double dmax = (seriesRange.Maximum - firstValue);

						double dmin = (firstValue - seriesRange.Minimum);

						double maxP = Math.Abs((dmax / firstValue) * 100);

						double minP = Math.Abs((dmin / firstValue) * 100);

						// The drop below the reference is negated so it lies below zero.
						min = Math.Min(min, -minP);

						max = Math.Max(max, maxP);
					}
				}
			}

			// If no series has a range and a non-NaN reference, the range stays at MaxValue and
			// MinValue, with minimum above maximum.
			return new AxisRange(min, max);
		}
		#endregion
		#endregion

		#region InstantiateRenderer
		internal override NumericAxisRenderer InstantiateRenderer(AxisLabelManager labelManager)
		{
			return new PercentChangeAxisRenderer(labelManager);
		}
		#endregion
	}
}
