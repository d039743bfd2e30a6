/*
 * Turns numeric axis labels into percentages by adding a percent sign to the label the base
 * numeric renderer produces.
 */
using System.Windows;
using ig = Infragistics;

namespace Infragistics.Controls.Charts
{
	internal class PercentChangeAxisRenderer : NumericAxisRenderer
	{
		public PercentChangeAxisRenderer(AxisLabelManager labelManager)
			: base(labelManager)
		{
		}

		#region Overrides
		protected override object GetLabel(AxisRenderingParametersBase renderingParams, double unscaledValue, int index, double interval)
		{
			object result = base.GetLabel(renderingParams, unscaledValue, index, interval);
			if (renderingParams.Label == null)
			{			
				// Concatenation stringifies the base label, so 12.5 becomes "12.5%"; when
				// renderingParams.Label is set, the base result is returned unchanged.
				result = result + "%";
			}
			return result;
		}
		#endregion
	}
}
