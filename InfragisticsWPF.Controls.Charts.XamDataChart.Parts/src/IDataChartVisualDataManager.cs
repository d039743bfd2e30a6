/*
 * Declares one method exporting a XamDataChart's visual data as an object.
 */
namespace Infragistics.Controls.Charts
{
	internal interface IDataChartVisualDataManager
    {
		object ExportVisualData(XamDataChart xamDataChart);
    }
}
