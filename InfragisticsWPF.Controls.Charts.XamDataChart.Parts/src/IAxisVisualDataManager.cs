/*
 * Declares one method exporting an axis's visual data as an object.
 */
using Infragistics.Controls.Charts.Util;

namespace Infragistics.Controls.Charts
{
    internal interface IAxisVisualDataManager
    {
		object ExportVisualData(Axis axis);
    }
}
