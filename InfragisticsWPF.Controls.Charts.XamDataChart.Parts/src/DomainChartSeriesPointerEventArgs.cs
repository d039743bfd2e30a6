namespace Infragistics.Controls.Charts
{
	using System.Runtime.CompilerServices;
	using System.Windows;


	/// <summary>
	/// Provides data for the following events: <see cref="XamDataChart.MouseLeftButtonDown"/>, <see cref="XamDataChart.MouseLeftButtonUp"/>,
	/// <see cref="XamDataChart.MouseMove"/>, <see cref="XamDataChart.MouseEnter"/>, and <see cref="XamDataChart.MouseLeave"/>.
	/// </summary>
	[WFWidget]
	[XamWidget]
	[DontObfuscate]
	public class DomainChartSeriesPointerEventArgs
	{
		/// <summary>
		/// Item may be null when the pointer is over a series but not over any of its items.
		/// </summary>
		internal DomainChartSeriesPointerEventArgs(Series series, object item)
		{
			this.Series = series;
			// Both values are fixed at construction; handlers see a snapshot of this pointer
			// event.
			this.Item = item;
		}

		/// <summary>
		/// Gets the Series object under the mouse cursor.
		/// </summary>
		public Series Series { get; private set; }

		/// <summary>        
		/// Gets the item that the mouse is currently over, null if the mouse is not over an item.
		/// </summary>
		public object Item { get; private set; }
	}
}
