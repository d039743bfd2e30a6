/*
 * Registers factories with the shared DVContainer so that each request for the chart, axis or
 * series visual data manager interface creates its matching implementation; a static flag makes
 * later calls to Register do nothing.
 */
namespace Infragistics.Controls.Charts
{
	using System.Windows;
	using System.Windows.Threading;
	using System.Runtime.CompilerServices;
	using Infragistics.Controls.Charts.Util;

#region Visual data managers implementations

	[DontObfuscate]
	internal class VisualDataFactoryManager
	{
		/// <summary>
		/// Register injections once to allow visual data manager to provide correct Visual2D's to chart components.
		/// </summary>
		public static void Register()
		{
			if (_isRegistered == false)
			{
				// Each lambda builds a new manager per request rather than sharing one.
				DVContainer.Instance.RegisterFactory(typeof(IDataChartVisualDataManager), () => { return new DataChartVisualDataManager(); } );
				DVContainer.Instance.RegisterFactory(typeof(IAxisVisualDataManager), () => { return new AxisVisualDataManager(); } );
				DVContainer.Instance.RegisterFactory(typeof(ISeriesVisualDataManager), () => { return new SeriesVisualDataManager(); } );
				_isRegistered = true;
			}
		}
		/// <summary>
		/// Set only after all three factories are registered.
		/// </summary>
		static bool _isRegistered = false;
	}

#endregion
}
