// Stand-in for the Infragistics WPF controls 18.1 (not served): the reporting of
// Infragistics.Windows.Reporting. A report holds its settings and sections; Print draws
// nothing and sends nothing to a printer.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows.Reporting
{
    public enum PageOrientation { Portrait, Landscape }

    public enum HorizontalPaginationMode { Scale, Mosaic }

    public class ReportSettings
    {
        public PageOrientation PageOrientation { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalPaginationMode HorizontalPaginationMode { get; set; }
    }

    public abstract class ReportSection { }

    public class EmbeddedVisualReportSection : ReportSection
    {
        public EmbeddedVisualReportSection(Visual sourceVisual) { SourceVisual = sourceVisual; }
        public Visual SourceVisual { get; }
    }

    public class ReportSectionCollection : Collection<ReportSection> { }

    public class Report
    {
        public Report()
        {
            ReportSettings = new ReportSettings();
            Sections = new ReportSectionCollection();
        }
        public ReportSettings ReportSettings { get; }
        public ReportSectionCollection Sections { get; }

        public void Print(bool showPrintDialog, bool showProgressDialog) { }
    }
}
