/*
 * Axis labels treat values as seconds and show them as TimeSpan text, so 90 reads 00:01:30.
 */
using System;

namespace PELLERIX.Chart
{
	public class TimeAxis : Axis
	{
		protected override string ValueToString( double val )
		{
			return TimeSpan.FromSeconds( val ).ToString();
		}
	}
}
