/*
 * Extends the category axis rendering parameters with the same polar geometry members from
 * IPolarRadialRenderingParameters, so radial category axes expose the layout data polar numeric
 * axes carry.
 */
using System.Windows;
using ig = Infragistics;

namespace Infragistics.Controls.Charts
{
	internal class RadialAxisRenderingParameters : CategoryAxisRenderingParameters, IPolarRadialRenderingParameters
	{
		#region Constructor
		public RadialAxisRenderingParameters()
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
		public double CrossingAngleRadians { get; set; }

		public double MinAngle { get; set; }
		public double MaxAngle { get; set; }
		public double EffectiveMaximum { get; set; }
		#endregion
	}
}
