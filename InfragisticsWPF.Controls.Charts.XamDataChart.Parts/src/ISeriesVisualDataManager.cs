/*
 * Declares how series visuals are exported as data. The series-level exports take a series and
 * viewport and return an object, and the shape-level methods take such an svd object with a Path,
 * Polyline, Polygon or Rectangle plus a name and tags.
 */
#region Using directives

using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Shapes;
using Infragistics.Controls.Charts.Util;
using System.Windows;
using Infragistics.Controls.Charts;

#endregion // Using directives

namespace Infragistics.Controls.Charts
{
	internal interface ISeriesVisualDataManager
	{
		object ExportVisualData(Series series, Rect viewport);

		void ExportMarkerVisualData(MarkerSeries series, object svd);
		/// <summary>
		/// Builds visual data for one marker from the series, the marker and its data template.
		/// </summary>
		object GetMarkerVisualData(Series series, Marker m, DataTemplate markerTemplate);
		void CopyVisualData(object target, object source);
		void ExportTrendlineData(Series series, object svd, Polyline trendPolyline);
		object ExportStackedVisualData(Series series, Rect viewport);
		object CreateFragmentVisualData(Series series, Rect viewport, string name1, string name2);
		void AddSubSeriesVisualData(object svd, object fragmentVisualData);
		void ExportRectangleData(object svd, Rectangle rectangle, string name, string[] tags);

		void ExportMarkerVisualDataFromMarker(Series series, object svd, ContentControl contentControl);
		void ExportPathData(object svd, Path path, string name, string[] tags);
		void ExportPolylineData(object svd, Polyline polyline, string name, string[] tags);
		void ExportPolygonData(object svd, Polygon polygon, string name, string[] tags);

		/// <summary>
		/// Pixel data arrives as a flat int array with the image width and height.
		/// </summary>
		void ExportSeriesPixelsData(object svd, int[] pixels, int imageWidth, int imageHeight);
		void AddPointerTooltipData(object svd, object vd, double offsetX, double offsetY, List<string> categoryNames);
		/// <summary>
		/// Returns an object built from the pointer shape, its outline, a rectangle and a rect.
		/// </summary>
		object ExportPointerTooltipData(Polygon pointerShape, Polyline pointerOutlineShape, Rectangle _lastRectangle, Rect rect);
    }
}
