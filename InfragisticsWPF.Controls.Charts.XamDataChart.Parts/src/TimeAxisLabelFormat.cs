/*
 * Pairs a time span with a format string, plus an observable collection of such pairs for a time
 * axis.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Infragistics.Controls.Charts
{
	[Widget]
	[WFWidget]
	public class TimeAxisLabelFormat
	{
		public TimeSpan Range { get; set; }
		public string Format { get; set; }
	}

	[Widget]
	[WFWidget]
	public class TimeAxisLabelFormatCollection : ObservableCollection<TimeAxisLabelFormat>
	{
	}
}
