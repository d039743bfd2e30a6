namespace Infragistics.Controls.Charts
{
	using System.Runtime.CompilerServices;
	using System.Windows;


	/// <summary>
	/// Provides data for the following events:<see cref="XamDataChart.SeriesAdded"/> and <see cref="XamDataChart.SeriesRemoved"/>.
	/// </summary>
	[WFWidget]
	[XamWidget]
	[DontObfuscate]
	public class ChartSeriesEventArgs
	{
		/// <summary>
		/// Only chart code can build these, so handlers receive the series but cannot replace it.
		/// </summary>
		internal ChartSeriesEventArgs(Series series)
		{
			this.Series = series;
		}

		/// <summary>
		/// Gets the Series instance affected in an event.
		/// </summary>
		public Series Series { get; private set; }
	}
}
