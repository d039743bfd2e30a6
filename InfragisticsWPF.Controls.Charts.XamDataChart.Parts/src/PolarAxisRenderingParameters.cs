/*
 * Extends the numeric axis rendering parameters with the polar geometry behind
 * IPolarRadialRenderingParameters: center point, length bounds, angle bounds, crossing angle and
 * effective maximum.
 */
using System.Windows;
using ig = Infragistics;

namespace Infragistics.Controls.Charts
{
	internal class PolarAxisRenderingParameters : NumericAxisRenderingParameters, IPolarRadialRenderingParameters
	{
		#region Constructor
		public PolarAxisRenderingParameters()
		{
		}
		#endregion

		#region IPolarRadialRenderingParameters Members
		/// <summary>
		/// Auto-properties without validation, so unset values stay zero and Center stays at (0,0).
		/// </summary>
		public double MinLength { get; set; }
		public double MaxLength { get; set; }
		public Point Center { get; set; }

		public double MinAngle { get; set; }
		public double MaxAngle { get; set; }
		public double CrossingAngleRadians { get; set; }
		public double EffectiveMaximum { get; set; }
		#endregion
	}
}
