/*
 * Builds, shows, prints and saves training reports as WPF FlowDocuments inside a
 * FlowDocumentReader. LoadReport picks detail or list mode from ControlsModel.Instance.ReportType,
 * builds the data object for that mode and stores it in a field. loadReportIntern then builds a
 * document from that field and hands it to the reader. The detail document is loaded from a XAML
 * resource, stripped of named blocks that have no data, filled with cloned template sections, and
 * followed by chart pages rendered to bitmaps through ChartHelper. Settings, orientation and date
 * changes call loadReportIntern again, which rebuilds from the stored data, and the print and save
 * handlers work on whatever document the reader currently holds.
 */
using GARVATRO.DataModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Printing;
using Microsoft.Win32;
using Infragistics.Controls.Charts;
using Infragistics;
using CourseTypes = GARVATRO.Database.Common.CourseType;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Interaction logic for Report.xaml
    /// </summary>
    public partial class ReportControl : System.Windows.Controls.UserControl
    {
        public EventHandler OnClose;
        /// <summary>
        /// Detail-mode data, assigned only by the detail branch of LoadReport. createDocument, the
        /// print, save and settings handlers read it. It stays null until a detail report is
        /// loaded, and while it is null createDocument returns null.
        /// </summary>
        private ReportData reportData;
        /// <summary>
        /// List-mode data, assigned only by the list branch of LoadReport, bound to spListReport
        /// and read by createListDocument.
        /// </summary>
        private TrainingListReportData reportDataList;

        /// <summary>
        /// Read-only access to the two report data objects for other code in the assembly; each is
        /// null until its mode has been loaded.
        /// </summary>
        internal ReportData ReportDataSource { get { return reportData; } }
        internal TrainingListReportData ListReportDataSource { get { return reportDataList; } }

        public ReportControl()
        {
            this.InitializeComponent();
            // Merging the application resources here lets the this.Resources lookups in the print
            // and save handlers, such as Label_TrainingReport and FileFilter_XPS, find keys that
            // are defined at application level. A ResourceDictionary indexer also searches its
            // merged dictionaries.
            Resources.MergedDictionaries.Add(Application.Current.Resources);
        }

        /// <summary>
        /// Convenience entry point that reports on the trainings and chart settings currently held
        /// by the shared ControlsModel.
        /// </summary>
        public void LoadReport()
        {
            LoadReport(ControlsModel.Instance.Trainings,
                       ControlsModel.Instance.ChartSettings);
        }

        /// <summary>
        /// Builds the data object for the current report type, switches which of the two panels is
        /// visible and then renders. When ReportType is neither detail nor list, both panels stay
        /// as they were and loadReportIntern builds nothing.
        /// </summary>
        internal void LoadReport(List<Database.Training> trainings, ChartSettings settings)
        {
            if (ControlsModel.Instance.ReportType == ReportType.rtDetailReport)
            {
                spDetailReport.Visibility = System.Windows.Visibility.Visible;
                spListReport.Visibility = System.Windows.Visibility.Collapsed;

                // A fresh ReportData is made on every call, so any settings or titles changed on
                // the previous one are discarded here.
                this.reportData = new ReportData(trainings);

                // Colours come from the shared ChartBrushes collection by position: the training
                // at index 0 gets brush 0, index 1 gets brush 1, and so on, so a training's colour
                // follows its order in the list.
                Infragistics.BrushCollection brushes = (Infragistics.BrushCollection)Application.Current.Resources["ChartBrushes"];
                for (int i = 0; i < reportData.ReportTraining.Count; i++)
                {
                    reportData.ReportTraining[i].Brush = brushes[i];
                }

                // A settings object passed in is assigned as is and replaces the one ReportData
                // made. With null, the existing ChartSettings is filled field by field from the
                // evaluation config.
                if (settings != null)
                {
                    this.reportData.ChartSettings = settings;
                }
                else
                {
                    // Each field takes the matching Evaluation config value; AllLinesInOne comes
                    // from the config's AllLinesInOneDiagram.
                    this.reportData.ChartSettings.ShowAverageLines = DataModel.Config.Instance.Evaluation.ShowAverageLines;
                    this.reportData.ChartSettings.ShowTrainingZones = DataModel.Config.Instance.Evaluation.ShowTrainingZones;
                    this.reportData.ChartSettings.AllLinesInOne = DataModel.Config.Instance.Evaluation.AllLinesInOneDiagram;
                    this.reportData.ChartSettings.DiagramsPerPage = DataModel.Config.Instance.Evaluation.DiagramsPerPage;
                    this.reportData.ChartSettings.DistanceFiltering = DataModel.Config.Instance.Evaluation.DistanceFiltering;
                    this.reportData.ChartSettings.ShowLegend = DataModel.Config.Instance.Evaluation.ShowLegend;
                    this.reportData.ChartSettings.ShowMarker = DataModel.Config.Instance.Evaluation.ShowMarker;
                    this.reportData.ChartSettings.ShowPulseArea = DataModel.Config.Instance.Evaluation.ShowPulseArea;
                    this.reportData.ChartSettings.ShowRPMArea = DataModel.Config.Instance.Evaluation.ShowRPMArea;
                    this.reportData.ChartSettings.TimeAsX = DataModel.Config.Instance.Evaluation.TimeAsX;
                    this.reportData.ChartSettings.TimeFiltering = DataModel.Config.Instance.Evaluation.TimeFiltering;
                    // ShowPWC and ShowTrainingData exclude each other. With ReportSummary on, a
                    // report with PWC data shows the PWC part and one without shows the training
                    // data part. With ReportSummary off, both are false and createDocument removes
                    // those blocks.
                    this.reportData.ChartSettings.ShowPWC = DataModel.Config.Instance.Evaluation.ReportSummary && reportData.PWCData != null;
                    this.reportData.ChartSettings.ShowTrainingData = DataModel.Config.Instance.Evaluation.ReportSummary && reportData.PWCData == null;
                }
            }
            else
            if (ControlsModel.Instance.ReportType == ReportType.rtListReport)
            {
                spDetailReport.Visibility = System.Windows.Visibility.Collapsed;
                spListReport.Visibility = System.Windows.Visibility.Visible;

                // The list data is bound to the list panel here; createListDocument binds the
                // printable document to the same object separately.
                reportDataList = new TrainingListReportData(trainings);
                this.spListReport.DataContext = reportDataList;
            }

            // Rendering runs for both report types and reads the field that was just set.
            loadReportIntern();
        }

        /// <summary>
        /// Builds the printable detail report from reportData, or returns null when there is no
        /// detail data. Any exception during the build is shown in an error box and yields null, so
        /// loadReportIntern keeps the previously shown document.
        /// </summary>
        private FlowDocument createDocument()
        {
            if (reportData == null)
                return null;

            // The waiting display covers the whole build, which renders every chart to a bitmap
            // before returning, and is switched off on both the success and the error path.
            ControlsModel.Instance.ShowWaiting(true, "");

            FlowDocument doc = null;
            try
            {
                // bindingsWorks turns false when the report has no TrainingUser. The training loop
                // further down then prefixes each title with its parent instead of using the
                // single-training title.
                bool bindingsWorks = true;
                // Chart area in centimetres: portrait gives 19 wide by 27 high, landscape 27 by
                // 19. Every chart and grid cell size below is derived from these two values, so a
                // change of orientation requires a full rebuild.
                bool vertical = btPageVertical.IsChecked == true;
                double xWidth = vertical ? 19f : 27f;
                double yHeight = vertical ? 27f : 19f;
                
                if (reportData.PWCData != null) // PWC 170
                {
                    // Loading the XAML resource yields a new document on each build, so the block
                    // removals and clones below start from the full template every time.
                    doc = (FlowDocument)Application.LoadComponent(new System.Uri("/GARVATRORes;component/PWCReport.xaml", UriKind.Relative));

                    // The XAML resource is laid out for portrait; landscape overrides the page to
                    // 29.5 by 21 cm and resizes each table. The TableTop, TableMain and
                    // TableFooter widths each add up to 26.9 cm, for example 17 + 9.9 in the
                    // footer.
                    if (vertical == false)
                    {
                        doc.PageWidth = ChartHelper.cmToPixel(29.5);
                        doc.PageHeight = ChartHelper.cmToPixel(21);
                        // A column width equal to the page width keeps the document in a single
                        // column, since FlowDocument fits as many columns as ColumnWidth allows.
                        doc.ColumnWidth = ChartHelper.cmToPixel(29.5);
                        Table PwcTableTop = (Table)doc.FindName("TableTop");
                        PwcTableTop.Columns[0].Width = new GridLength(ChartHelper.cmToPixel(5));
                        PwcTableTop.Columns[1].Width = new GridLength(ChartHelper.cmToPixel(9));
                        PwcTableTop.Columns[2].Width = new GridLength(ChartHelper.cmToPixel(4.3));
                        PwcTableTop.Columns[3].Width = new GridLength(ChartHelper.cmToPixel(4.3));
                        PwcTableTop.Columns[4].Width = new GridLength(ChartHelper.cmToPixel(4.3));
                        Table PwcTableMain = (Table)doc.FindName("TableMain");
                        PwcTableMain.Columns[0].Width = new GridLength(ChartHelper.cmToPixel(2.4));
                        PwcTableMain.Columns[1].Width = new GridLength(ChartHelper.cmToPixel(2.4));
                        PwcTableMain.Columns[2].Width = new GridLength(ChartHelper.cmToPixel(2.5));
                        PwcTableMain.Columns[3].Width = new GridLength(ChartHelper.cmToPixel(4));
                        PwcTableMain.Columns[4].Width = new GridLength(ChartHelper.cmToPixel(8.1));
                        PwcTableMain.Columns[5].Width = new GridLength(ChartHelper.cmToPixel(4.5));
                        PwcTableMain.Columns[6].Width = new GridLength(ChartHelper.cmToPixel(3));
                        Table PwcTableResults = (Table)doc.FindName("TableResults");
                        PwcTableResults.Columns[0].Width = new GridLength(ChartHelper.cmToPixel(4));
                        PwcTableResults.Columns[1].Width = new GridLength(ChartHelper.cmToPixel(3.5));
                        Table PwcTableFooter = (Table)doc.FindName("TableFooter");
                        PwcTableFooter.Columns[0].Width = new GridLength(ChartHelper.cmToPixel(17));
                        PwcTableFooter.Columns[1].Width = new GridLength(ChartHelper.cmToPixel(9.9));
                    }
                    // Column widths are changed before BeginInit. The data context and block
                    // removals that follow are batched until EndInit at the end of the try block.
                    doc.BeginInit();
                    doc.DataContext = reportData;
                    // With ShowPWC off the whole PWC block is dropped; the chart pages are still
                    // appended afterwards.
                    if (reportData.ChartSettings.ShowPWC == false)
                    {
                        doc.Blocks.Remove((Block)doc.FindName("PWCReport"));
                    }
                }
                else
                { 
                    // Training report template, used whenever there is no PWC data.
                    doc = (FlowDocument)Application.LoadComponent(new System.Uri("/GARVATRORes;component/TrainingReport.xaml", UriKind.Relative));

                    // Same landscape override for the training template. CommonDataTable,
                    // TableTrainingData and tRanges are each sized to 27 cm, e.g. 6 + 5 + 16 for
                    // the training data table.
                    if (vertical == false)
                    {
                        doc.PageWidth = ChartHelper.cmToPixel(29.5);
                        doc.PageHeight = ChartHelper.cmToPixel(21);
                        doc.ColumnWidth = ChartHelper.cmToPixel(29.5);
                        doc.IsColumnWidthFlexible = true;
                        Table CommonDataTable = (Table)doc.FindName("CommonDataTable");
                        CommonDataTable.Columns[0].Width = new GridLength(ChartHelper.cmToPixel(6));
                        CommonDataTable.Columns[1].Width = new GridLength(ChartHelper.cmToPixel(9));
                        CommonDataTable.Columns[2].Width = new GridLength(ChartHelper.cmToPixel(4));
                        CommonDataTable.Columns[3].Width = new GridLength(ChartHelper.cmToPixel(8));
                        Table TableTrainingData = (Table)doc.FindName("TableTrainingData");
                        TableTrainingData.Columns[0].Width = new GridLength(ChartHelper.cmToPixel(6));
                        TableTrainingData.Columns[1].Width = new GridLength(ChartHelper.cmToPixel(5));
                        TableTrainingData.Columns[2].Width = new GridLength(ChartHelper.cmToPixel(16));
                        Table TableTrainingDataExt = (Table)doc.FindName("TableTrainingDataExt");
                        TableTrainingDataExt.Columns[0].Width = new GridLength(ChartHelper.cmToPixel(7.5));
                        TableTrainingDataExt.Columns[1].Width = new GridLength(ChartHelper.cmToPixel(4.5));
                        TableTrainingDataExt.Columns[2].Width = new GridLength(ChartHelper.cmToPixel(4.5));
                        TableTrainingDataExt.Columns[3].Width = new GridLength(ChartHelper.cmToPixel(4.5));
                        TableTrainingDataExt.Columns[4].Width = new GridLength(ChartHelper.cmToPixel(9));
                        Table tableRanges = (Table)doc.FindName("tRanges");
                        tableRanges.Columns[0].Width = new GridLength(ChartHelper.cmToPixel(6));
                        tableRanges.Columns[1].Width = new GridLength(ChartHelper.cmToPixel(5));
                        tableRanges.Columns[2].Width = new GridLength(ChartHelper.cmToPixel(5));
                        tableRanges.Columns[3].Width = new GridLength(ChartHelper.cmToPixel(5));
                        tableRanges.Columns[4].Width = new GridLength(ChartHelper.cmToPixel(6));
                    }

                    doc.BeginInit();
                    doc.DataContext = reportData;
            
                    // Without training data, the header, common data, per-training collection and
                    // notice blocks are all removed, and only the chart pages remain.
                    if (reportData.ChartSettings.ShowTrainingData == false)
                    {
                        doc.Blocks.Remove((Block)doc.FindName("Header"));
                        doc.Blocks.Remove((Block)doc.FindName("CommonData"));
                        doc.Blocks.Remove((Block)doc.FindName("sTrainingDataCollection"));
                        doc.Blocks.Remove((Block)doc.FindName("sNotice"));
                    }
                    else
                    {
                        // With no user there is nothing to bind in the common data section, so it
                        // is removed and the per-training titles switch to the parent-prefixed
                        // form.
                        if (reportData.TrainingUser == null)
                        {
                            Section CommonData = (Section)doc.FindName("CommonData");
                            doc.Blocks.Remove(CommonData);
                            bindingsWorks = false;
                        }

                        // Without SingleData, every block that binds to it goes. The continuation
                        // and single-data row groups are removed from whichever table holds them,
                        // and the notice and ranges sections are removed from the document.
                        if (reportData.SingleData == null)
                        {
                            TableRowGroup trgContinues = (TableRowGroup)doc.FindName("trgContinues");
                            ((Table)trgContinues.Parent).RowGroups.Remove(trgContinues);
                            TableRowGroup trgSingleData = (TableRowGroup)doc.FindName("trgSingleData");
                            ((Table)trgSingleData.Parent).RowGroups.Remove(trgSingleData);
                            Section sNotice = (Section)doc.FindName("sNotice");
                            doc.Blocks.Remove(sNotice);
                            Section sRanges = (Section)doc.FindName("sRanges");
                            doc.Blocks.Remove(sRanges);
                        }
                        else
                        {
                            // A null or empty notice removes its section rather than printing an
                            // empty block.
                            if (reportData.SingleData.Training.Notice == null || reportData.SingleData.Training.Notice == "")
                            {
                                doc.Blocks.Remove((Block)doc.FindName("sNotice"));
                            }

                            // With no ranges the whole ranges section is removed.
                            if (reportData.SingleData.Ranges.Count == 0)
                            {
                                Section sRanges = (Section)doc.FindName("sRanges");
                                doc.Blocks.Remove(sRanges);
                            }
                            else
                            {
                                // The ranges table holds two template row groups, one general and
                                // one for rower devices. Both are removed from the table first so
                                // neither stays behind unbound; the chosen one is then cloned once
                                // per range.
                                Table tRanges = (Table)doc.FindName("tRanges");
                                TableRowGroup trgRangesTemplate = (TableRowGroup)doc.FindName("trgRangesTemplate");
                                tRanges.RowGroups.Remove(trgRangesTemplate);
                                TableRowGroup trgRangesRowerTemplate = (TableRowGroup)doc.FindName("trgRangesRowerTemplate");
                                tRanges.RowGroups.Remove(trgRangesRowerTemplate);
                                {
                                    // The rower template is chosen only when the training's device
                                    // is valid and its class has the dtRuderGeraet type. An
                                    // invalid device or any other type keeps the general template.
                                    GARVATRO.DeviceList.Device device = GARVATRO.Device.DeviceFactory.DeviceList.getDeviceByID(reportData.SingleData.Training.DeviceID);
                                    if (device.Valid)
                                    {
                                        GARVATRO.DeviceList.DeviceClass devClass = Device.DeviceFactory.DeviceList.getClassByName(device.ClassName);
                                        if (devClass.DeviceTypeEnum == Device.Common.DeviceType.dtRuderGeraet)
                                        {
                                            // Replacing the local makes the clone loop below use
                                            // the rower template.
                                            trgRangesTemplate = trgRangesRowerTemplate;
                                        }
                                    }
                                }
                                // Each range gets the speed and distance units of SingleData
                                // before it is bound. A copy of the template is made with the loop
                                // index as name suffix, e.g. 0, 1, 2 for three ranges, and
                                // appended in range order.
                                for (int i = 0; i < reportData.SingleData.Ranges.Count; i++)
                                {
                                    AreaData ad = reportData.SingleData.Ranges[i];
                                    ad.SpeedUnit = reportData.SingleData.SpeedUnit;
                                    ad.DistanceUnit = reportData.SingleData.DistanceUnit;
                                    TableRowGroup newRowGroup = PELLERIX.Common.Report.copyTableRowGroup(trgRangesTemplate, i.ToString());
                                    newRowGroup.DataContext = ad;
                                    tRanges.RowGroups.Add(newRowGroup);
                                }
                            }

                            // With no continuations, the row group that would list them is
                            // removed. Otherwise the paragraph template is taken out of its cell
                            // and one copy per continuation is added back, each bound to its own
                            // item.
                            if (reportData.SingleData.Continuations.Count == 0)
                            {
                                TableRowGroup trgContinues = (TableRowGroup)doc.FindName("trgContinues");
                                ((Table)trgContinues.Parent).RowGroups.Remove(trgContinues);
                            }
                            else
                            {
                                TableCell tcContinues = (TableCell)doc.FindName("tcContinues");
                                Paragraph pContinueTmpl = (Paragraph)doc.FindName("pContinueTmpl");
                                tcContinues.Blocks.Remove(pContinueTmpl);
                                for (int i = 0; i < reportData.SingleData.Continuations.Count; i++)
                                {
                                    var item = reportData.SingleData.Continuations[i];
                                    Paragraph newParagraph = PELLERIX.Common.Report.copyParagraph(pContinueTmpl, i.ToString());
                                    newParagraph.DataContext = item;
                                    tcContinues.Blocks.Add(newParagraph);
                                }
                            }
                        }

                        // sTrainingData is the per-training template. It is taken out of the
                        // collection, then cloned once per ReportTraining and appended in list
                        // order, so the collection ends up with exactly one section per training.
                        Section sTrainingDataCollection = (Section)doc.FindName("sTrainingDataCollection");
                        Section sTrainingData = (Section)doc.FindName("sTrainingData");
                        sTrainingDataCollection.Blocks.Remove(sTrainingData);

                        foreach (ReportTrainingData ReportTraining in reportData.ReportTraining)
                        {
                            // With bindingsWorks on and exactly one training, the title becomes
                            // the Report_TrainingDataReport resource text and the brush becomes
                            // black, replacing the palette brush given in LoadReport.
                            if (bindingsWorks)
                            {
                                if (reportData.ReportTraining.Count == 1)
                                {
                                    ReportTraining.Title = (string)Application.Current.Resources["Report_TrainingDataReport"];
                                    ReportTraining.Brush = new SolidColorBrush(Colors.Black);
                                }
                            }
                            else
                            {
                                // Titles are changed on the ReportTraining objects held in
                                // reportData, which survive rebuilds. The StartsWith check keeps
                                // repeated rebuilds from adding the bracketed parent prefix a
                                // second time, and a null title becomes just the prefix.
                                string parentPrefix = "[" + ReportTraining.Training.Parent + "] ";
                                if (ReportTraining.Title == null || !ReportTraining.Title.StartsWith(parentPrefix, StringComparison.Ordinal))
                                    ReportTraining.Title = parentPrefix + ReportTraining.Title;
                            }

                            // Names is a shared static list, so it is cleared first and then
                            // filled with the row group names that have data for this training,
                            // before copySection is called. Strokes and summed height up are
                            // listed together with their SPM and height rows.
                            PELLERIX.Common.Report.Names.Clear();
                            if (ReportTraining.AutoPowerValues.HasValues)
                                PELLERIX.Common.Report.Names.Add("trgAutoPowerRow"                 );
                            if (ReportTraining.GearValues.HasValues)
                                PELLERIX.Common.Report.Names.Add("trgGearRow"                      );
                            if (ReportTraining.SPMValues.HasValues)
                            {
                                PELLERIX.Common.Report.Names.Add("trgStrokes"                      );
                                PELLERIX.Common.Report.Names.Add("trgSPMRow"                       );
                            }
                            if (ReportTraining.AvPowerValues.HasValues)
                                PELLERIX.Common.Report.Names.Add("trgAvPowerRow"                   );
                            if (ReportTraining.MaxPowerValues.HasValues)
                                PELLERIX.Common.Report.Names.Add("trgMaxPowerRow"                  );
                            if (ReportTraining.BrakeLevelValues.HasValues)
                                PELLERIX.Common.Report.Names.Add("trgBrakeLevelRow"                );
                            if (ReportTraining.HeightValues.HasValues)
                            {
                                PELLERIX.Common.Report.Names.Add("trgHeightRow"                    );
                                PELLERIX.Common.Report.Names.Add("trgSumeHeightUp"                 );
                            }
                            if (ReportTraining.PulsePercentValues.HasValues)
                                PELLERIX.Common.Report.Names.Add("trgPulsePercentRow"              );
                            if (ReportTraining.RPMValues.HasValues)
                                PELLERIX.Common.Report.Names.Add("trgRPMRow"                       );
                            if (ReportTraining.PowerValues.HasValues)
                                PELLERIX.Common.Report.Names.Add("trgPowerRow"                     );
                            if (ReportTraining.GradeValues.HasValues)
                                PELLERIX.Common.Report.Names.Add("trgGradeRow"                     );
                            // The reality factor row is listed only for the four course types
                            // ctHeightProfile, ctHeightProfile2, ctRouteNetwork and ctOnline.
                            if (ReportTraining.Training.CourseType == CourseTypes.ctHeightProfile || 
                                ReportTraining.Training.CourseType == CourseTypes.ctHeightProfile2 || 
                                ReportTraining.Training.CourseType == CourseTypes.ctRouteNetwork ||
                                ReportTraining.Training.CourseType == CourseTypes.ctOnline)
                                PELLERIX.Common.Report.Names.Add("trgRealityFactor"                );
                            // The fitness note row is listed when the training has recovery
                            // values.
                            if (ReportTraining.Training.HasRecoveryValues)
                                PELLERIX.Common.Report.Names.Add("trgFitnessNote"                  );

                            // The clone gets a suffix of an underscore plus the training ID, e.g.
                            // ID 42 gives "_42". It is bound to its ReportTraining before it is
                            // appended.
                            Section sTrainingDataCloned = PELLERIX.Common.Report.copySection(sTrainingData, "_" + ReportTraining.Training.ID);
                            sTrainingDataCloned.DataContext = ReportTraining;
                            sTrainingDataCollection.Blocks.Add(sTrainingDataCloned);
                        }
                    }
                }

                // Both templates are handled alike from here on. chartCollection is looked up in
                // whichever document was loaded, and one ChartData per ReportTraining is built in
                // the same order and shared by every chart below.
                Section chartCollection = (Section)doc.FindName("chartCollection");
                List<ChartData> chartDatas = new List<ChartData>();
                foreach (var c in reportData.ReportTraining)
                {
                    ChartData cd = new ChartData(c.Training);
                    chartDatas.Add(cd);
                }

                // All lines in one diagram applies only when SingleData is set; it puts every
                // entry of LineTypes into one full-area chart on its own page. Otherwise the line
                // types are laid out by DiagramsPerPage, and values other than 1, 2, 3, 4 and 6
                // add no line charts.
                if (reportData.SingleData != null && reportData.ChartSettings.AllLinesInOne)
                {
                    ChartHelper csHelper = ChartHelper.CreateForReport(chartDatas, Application.Current.Resources);

                    // Full-area chart: 19 by 27 cm in portrait, 27 by 19 in landscape.
                    csHelper.Chart.Width = ChartHelper.cmToPixel(xWidth);
                    csHelper.Chart.Height = ChartHelper.cmToPixel(yHeight);

                    // Settings are loaded first, then ChartTypes is replaced with the full
                    // LineTypes list, and loadChart runs last, after everything is set.
                    csHelper.loadSettings(reportData.ChartSettings);
                    csHelper.ChartTypes.Clear();
                    foreach (String csType in reportData.ChartSettings.LineTypes)
                    {
                        csHelper.ChartTypes.Add(csType);
                    }
                    csHelper.loadChart();
                    // The chart is rendered to a bitmap and wrapped in an Image inside a
                    // BlockUIContainer; BreakPageBefore starts each chart section on a new page.
                    BlockUIContainer bcChart = new BlockUIContainer(new Image() { Source = csHelper.getBitmap() });
                    Section sChart = new Section() { BreakPageBefore = true };
                    sChart.Blocks.Add(bcChart);
                    chartCollection.Blocks.Add(sChart);
                }
                else
                if (reportData.ChartSettings.DiagramsPerPage == 1)
                {
                    // One diagram per page uses a new ChartHelper per line type, each showing only
                    // that type at full width and height.
                    foreach (String csType in reportData.ChartSettings.LineTypes)
                    {
                        ChartHelper csHelper = ChartHelper.CreateForReport(chartDatas, Application.Current.Resources);

                        csHelper.Chart.Width = ChartHelper.cmToPixel(xWidth);
                        csHelper.Chart.Height = ChartHelper.cmToPixel(yHeight);

                        csHelper.loadSettings(reportData.ChartSettings);
                        // SingleChartType limits the chart to this one line type. It is set after
                        // loadSettings and before loadChart.
                        csHelper.SingleChartType = csType;
                        csHelper.loadChart();
                        BlockUIContainer bcChart = new BlockUIContainer(new Image() { Source = csHelper.getBitmap() });
                        Section sChart = new Section() { BreakPageBefore = true };
                        sChart.Blocks.Add(bcChart);
                        chartCollection.Blocks.Add(sChart);
                    }
                }
                else
                // vertical
                if (reportData.ChartSettings.DiagramsPerPage == 2 ||
                    reportData.ChartSettings.DiagramsPerPage == 3)
                {
                    // Two or three per page stack charts in one column, each row taking an equal
                    // share of the height. Portrait with 3 gives rows of 27 / 3 = 9 cm at 19 cm
                    // width; landscape with 2 gives 9.5 cm rows at 27 cm.
                    Section sChart = new Section() { BreakPageBefore = true };
                    Grid grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth)) });
                    for (int i = 0; i < reportData.ChartSettings.DiagramsPerPage; i++)
                    {
                        grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ChartHelper.cmToPixel(yHeight / reportData.ChartSettings.DiagramsPerPage)) });
                    }
                    // n counts the rows filled on the current page. When it reaches
                    // DiagramsPerPage, the grid is flushed as a page and a fresh section and grid
                    // are started with the same row layout.
                    int n = 0;
                    foreach (String csType in reportData.ChartSettings.LineTypes)
                    {
                        ChartHelper csHelper = ChartHelper.CreateForReport(chartDatas, Application.Current.Resources);

                        csHelper.Chart.Width = ChartHelper.cmToPixel(xWidth);
                        csHelper.Chart.Height = ChartHelper.cmToPixel(yHeight / reportData.ChartSettings.DiagramsPerPage);

                        csHelper.loadSettings(reportData.ChartSettings);
                        csHelper.SingleChartType = csType;
                        csHelper.loadChart();
                        Image img = new Image() { Source = csHelper.getBitmap() };
                        Grid.SetRow(img, n);
                        grid.Children.Add(img);
                        n++;
                        if (n == reportData.ChartSettings.DiagramsPerPage)
                        {
                            BlockUIContainer bcChart = new BlockUIContainer(grid);
                            sChart.Blocks.Add(bcChart);
                            chartCollection.Blocks.Add(sChart);
                            sChart = new Section() { BreakPageBefore = true };
                            grid = new Grid();
                            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth)) });
                            for (int i = 0; i < reportData.ChartSettings.DiagramsPerPage; i++)
                            {
                                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ChartHelper.cmToPixel(yHeight / reportData.ChartSettings.DiagramsPerPage)) });
                            }
                            n = 0;
                        }
                    }
                    // Adds a partly filled last page. When the last page was flushed exactly, n is
                    // 0 and no empty page is added.
                    if (n > 0)
                    {
                        BlockUIContainer bcChart = new BlockUIContainer(grid);
                        sChart.Blocks.Add(bcChart);
                        chartCollection.Blocks.Add(sChart);
                    }
                }
                else
                if (reportData.ChartSettings.DiagramsPerPage == 4 ||
                    reportData.ChartSettings.DiagramsPerPage == 6)
                {
                    // Four or six per page use two columns of half the width and DiagramsPerPage /
                    // 2 rows. Portrait with 6 gives three rows of 9 cm in two 9.5 cm columns.
                    Section sChart = new Section() { BreakPageBefore = true };
                    Grid grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth / 2)) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth / 2)) });
                    for (int i = 0; i < reportData.ChartSettings.DiagramsPerPage / 2; i++)
                    {
                        grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ChartHelper.cmToPixel(yHeight / (reportData.ChartSettings.DiagramsPerPage / 2))) });
                    }
                    // Cells fill column by column: n is the row and s the column. With 6 per page
                    // and 7 line types, types 1 to 3 go down column 0 and 4 to 6 down column 1.
                    // The page is then flushed, and type 7 lands at row 0, column 0 of a new page.
                    int n = 0;
                    int s = 0;
                    foreach (String csType in reportData.ChartSettings.LineTypes)
                    {
                        ChartHelper csHelper = ChartHelper.CreateForReport(chartDatas, Application.Current.Resources);

                        csHelper.Chart.Width = ChartHelper.cmToPixel(xWidth / 2);
                        // Each cell chart is half the width and one row's share of the height,
                        // e.g. 27 / 2 = 13.5 by 19 / 3 ≈ 6.33 cm in landscape with 6 per page.
                        csHelper.Chart.Height = ChartHelper.cmToPixel(yHeight / (reportData.ChartSettings.DiagramsPerPage / 2));

                        csHelper.loadSettings(reportData.ChartSettings);
                        csHelper.SingleChartType = csType;

                        csHelper.loadChart();
                        Image img = new Image() { Source = csHelper.getBitmap() };
                        Grid.SetRow(img, n); Grid.SetColumn(img, s);
                        grid.Children.Add(img);
                        n++;
                        if (n == reportData.ChartSettings.DiagramsPerPage / 2)
                        {
                            s++;
                            // After the first column fills, n restarts at 0 for the second column.
                            // After the second column fills, the page is flushed and both counters
                            // reset.
                            if (s == 1) n = 0;
                            else
                            if (s == 2)
                            {
                                BlockUIContainer bcChart = new BlockUIContainer(grid);
                                sChart.Blocks.Add(bcChart);
                                chartCollection.Blocks.Add(sChart);
                                sChart = new Section() { BreakPageBefore = true };
                                grid = new Grid();
                                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth / 2)) });
                                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth / 2)) });
                                for (int i = 0; i < reportData.ChartSettings.DiagramsPerPage / 2; i++)
                                {
                                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ChartHelper.cmToPixel(yHeight / (reportData.ChartSettings.DiagramsPerPage / 2))) });
                                }
                                n = 0; s = 0;
                            }
                        }
                    }
                    // s > 0 covers a page whose first column is full and whose second column is
                    // empty, where n has already been reset to 0.
                    if (n > 0 || s > 0)
                    {
                        BlockUIContainer bcChart = new BlockUIContainer(grid);
                        sChart.Blocks.Add(bcChart);
                        chartCollection.Blocks.Add(sChart);
                    }
                }

                // Histograms follow the line charts with the same DiagramsPerPage layouts but
                // iterate HistoTypes. There is no all-in-one variant, so this part runs even when
                // the line charts were combined into one.
                if (reportData.ChartSettings.DiagramsPerPage == 1)
                {
                    foreach (String hsType in reportData.ChartSettings.HistoTypes)
                    {
                        ChartHelper csHelper = ChartHelper.CreateForReport(chartDatas, Application.Current.Resources);

                        csHelper.Chart.Width = ChartHelper.cmToPixel(xWidth);
                        csHelper.Chart.Height = ChartHelper.cmToPixel(yHeight);

                        csHelper.loadSettings(reportData.ChartSettings);
                        csHelper.HistogramChartType = hsType;
                        // Each histogram helper gets its histogram type and the csHistogram style
                        // before loadChart.
                        csHelper.ChartStyle = ChartHelper.ChartStyleEnum.csHistogram;
                        csHelper.loadChart();
                        BlockUIContainer bcChart = new BlockUIContainer(new Image() { Source = csHelper.getBitmap() });
                        Section sChart = new Section() { BreakPageBefore = true };
                        sChart.Blocks.Add(bcChart);
                        chartCollection.Blocks.Add(sChart);
                    }
                }
                else
                // vertical
                if (reportData.ChartSettings.DiagramsPerPage == 2 ||
                    reportData.ChartSettings.DiagramsPerPage == 3)
                {
                    // Same single-column stacking and page flushing as for the line charts, with
                    // one cell per histogram type.
                    Section sChart = new Section() { BreakPageBefore = true };
                    Grid grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth)) });
                    for (int i = 0; i < reportData.ChartSettings.DiagramsPerPage; i++)
                    {
                        grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ChartHelper.cmToPixel(yHeight / (reportData.ChartSettings.DiagramsPerPage))) });
                    }
                    int n = 0;
                    foreach (String hsType in reportData.ChartSettings.HistoTypes)
                    {
                        ChartHelper csHelper = ChartHelper.CreateForReport(chartDatas, Application.Current.Resources);

                        csHelper.Chart.Width = ChartHelper.cmToPixel(xWidth);
                        csHelper.Chart.Height = ChartHelper.cmToPixel(yHeight / (reportData.ChartSettings.DiagramsPerPage));

                        csHelper.loadSettings(reportData.ChartSettings);
                        csHelper.HistogramChartType = hsType;
                        csHelper.ChartStyle = ChartHelper.ChartStyleEnum.csHistogram;

                        csHelper.loadChart();
                        Image img = new Image() { Source = csHelper.getBitmap() };
                        Grid.SetRow(img, n);
                        grid.Children.Add(img);
                        n++;
                        if (n == reportData.ChartSettings.DiagramsPerPage)
                        {
                            BlockUIContainer bcChart = new BlockUIContainer(grid);
                            sChart.Blocks.Add(bcChart);
                            chartCollection.Blocks.Add(sChart);
                            sChart = new Section() { BreakPageBefore = true };
                            grid = new Grid();
                            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth)) });
                            for (int i = 0; i < reportData.ChartSettings.DiagramsPerPage; i++)
                            {
                                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ChartHelper.cmToPixel(yHeight / (reportData.ChartSettings.DiagramsPerPage))) });
                            }
                            n = 0;
                        }
                    }
                    if (n > 0)
                    {
                        BlockUIContainer bcChart = new BlockUIContainer(grid);
                        sChart.Blocks.Add(bcChart);
                        chartCollection.Blocks.Add(sChart);
                    }
                }
                else
                if (reportData.ChartSettings.DiagramsPerPage == 4 ||
                    reportData.ChartSettings.DiagramsPerPage == 6)
                {
                    // Same two-column, column-by-column fill and flushing as for the line charts.
                    Section sChart = new Section() { BreakPageBefore = true };
                    Grid grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth / 2)) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth / 2)) });
                    for (int i = 0; i < reportData.ChartSettings.DiagramsPerPage / 2; i++)
                    {
                        grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ChartHelper.cmToPixel(yHeight / (reportData.ChartSettings.DiagramsPerPage / 2))) });
                    }
                    int n = 0;
                    int s = 0;
                    foreach (String hsType in reportData.ChartSettings.HistoTypes)
                    {
                        ChartHelper csHelper = ChartHelper.CreateForReport(chartDatas, Application.Current.Resources);

                        csHelper.Chart.Width = ChartHelper.cmToPixel(xWidth / 2);
                        csHelper.Chart.Height = ChartHelper.cmToPixel(yHeight / (reportData.ChartSettings.DiagramsPerPage / 2));

                        csHelper.loadSettings(reportData.ChartSettings);
                        csHelper.HistogramChartType = hsType;
                        csHelper.ChartStyle = ChartHelper.ChartStyleEnum.csHistogram;

                        csHelper.loadChart();
                        Image img = new Image() { Source = csHelper.getBitmap() };
                        Grid.SetRow(img, n); Grid.SetColumn(img, s);
                        grid.Children.Add(img);
                        n++;
                        if (n == reportData.ChartSettings.DiagramsPerPage / 2)
                        {
                            s++;
                            if (s == 1) n = 0;
                            else
                            if (s == 2)
                            {
                                BlockUIContainer bcChart = new BlockUIContainer(grid);
                                sChart.Blocks.Add(bcChart);
                                chartCollection.Blocks.Add(sChart);
                                sChart = new Section() { BreakPageBefore = true };
                                grid = new Grid();
                                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth / 2)) });
                                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ChartHelper.cmToPixel(xWidth / 2)) });
                                for (int i = 0; i < reportData.ChartSettings.DiagramsPerPage / 2; i++)
                                {
                                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ChartHelper.cmToPixel(yHeight / (reportData.ChartSettings.DiagramsPerPage / 2))) });
                                }
                                n = 0; s = 0;
                            }
                        }
                    }
                    // Adds the last partly filled page, including one whose second column is still
                    // empty.
                    if (n > 0 || s > 0)
                    {
                        BlockUIContainer bcChart = new BlockUIContainer(grid);
                        sChart.Blocks.Add(bcChart);
                        chartCollection.Blocks.Add(sChart);
                    }
                }

                // Any entry in PieTypes adds exactly one pie chart page, however many entries
                // there are. The pie shows the zones of the first ChartData only, so the report
                // needs at least one training.
                if (reportData.ChartSettings.PieTypes.Count > 0)
                {
                    ChartData data = chartDatas[0];
                    // calculateZones is called on that ChartData before its TrainingZones and
                    // PieBrushes are handed to the pie.
                    data.calculateZones();
                    List<ZoneConfig> zoneConfig = ControlsModel.Instance.ZoneConfig;

                    // The pie is placed as a live control rather than as a bitmap, sized to the
                    // full chart area.
                    XamPieChart pieChart = new XamPieChart();
                    pieChart.Width = ChartHelper.cmToPixel(xWidth);
                    pieChart.Height = ChartHelper.cmToPixel(yHeight);
                    // Slices take their size from each zone item's Value and their text from its
                    // Label.
                    pieChart.ValueMemberPath = "Value";
                    pieChart.LabelMemberPath = "Label";
                    pieChart.Foreground = Brushes.Black;
                    pieChart.FontWeight = System.Windows.FontWeights.Bold;
                    pieChart.LabelsPosition = LabelsPosition.BestFit;
                    pieChart.LabelExtent = 10;
                    pieChart.OthersCategoryThreshold = 0;
                    pieChart.ItemsSource = data.TrainingZones;
                    pieChart.Brushes = data.PieBrushes;

                    BlockUIContainer bcChart = new BlockUIContainer(pieChart);
                    Section sChart = new Section() { BreakPageBefore = true };
                    sChart.Blocks.Add(bcChart);
                    chartCollection.Blocks.Add(sChart);
                }

                // EndInit closes the batch opened by BeginInit in either template branch.
                doc.EndInit();
            }
            catch (System.Exception ex)
            {
                // A failed build drops the partly built document: the waiting display is switched
                // off, the message is shown, and null is returned.
                ControlsModel.Instance.ShowWaiting(false, "");
                MessageBoxControl.ShowError(ex.Message);
                doc = null;
            }
            ControlsModel.Instance.ShowWaiting(false, "");
            return doc;
        }

        /// <summary>
        /// Builds the printable list with one table row per training, copied from the first row of
        /// tableContent, which serves as the template. Returns null when no list data has been
        /// loaded.
        /// </summary>
        private FlowDocument createListDocument()
        {
            if (reportDataList == null)
                return null;

            ControlsModel.Instance.ShowWaiting(true, "");

            // The list always uses the TrainingList resource and has no orientation handling here;
            // printing fixes it to landscape.
            FlowDocument doc = (FlowDocument)Application.LoadComponent(new System.Uri("/GARVATRORes;component/TrainingList.xaml", UriKind.Relative));
            doc.BeginInit();
            doc.DataContext = this.reportDataList;

            TableRowGroup tableContent = (TableRowGroup)doc.FindName("tableContent");
            // The template row is kept in a local before Rows.Clear, so an empty Trainings list
            // leaves a table with no data rows.
            TableRow rowTemplate = tableContent.Rows[0];
            tableContent.Rows.Clear();
            foreach (var item in reportDataList.Trainings)
            {
                // Rows are copied with an empty name suffix and bound to their own item, in
                // Trainings order.
                TableRow newRow = PELLERIX.Common.Report.copyTableRow(rowTemplate, "");
                newRow.DataContext = item;
                tableContent.Rows.Add(newRow);
            }

            doc.EndInit();
            ControlsModel.Instance.ShowWaiting(false, "");
            return doc;
        }

        /// <summary>
        /// Rebuilds the document for the current ReportType from the data already held in the
        /// fields, without re-creating ReportData. The reader keeps its previous document when the
        /// build returns null.
        /// </summary>
        private void loadReportIntern()
        {
            FlowDocument doc = null;

            if (ControlsModel.Instance.ReportType == ReportType.rtDetailReport)
            {
                doc = createDocument();
            }
            else
            if (ControlsModel.Instance.ReportType == ReportType.rtListReport)
            {
                doc = createListDocument();
            }

            if (doc != null)
            {
                this.flowDocumentReader1.Document = doc;
            }
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing goes through the shared ControlsModel BackCommand.
            ControlsModel.Instance.BackCommand.Execute(null);
        }

        /// <summary>
        /// Prints whatever document the reader currently shows. Detail reports follow the
        /// orientation button, and list reports are always landscape.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PrintDialog printDialog = new PrintDialog();

                if (ControlsModel.Instance.ReportType == ReportType.rtDetailReport)
                {
                    // The orientation is set on the print ticket before the dialog opens, so the
                    // dialog starts with the same orientation that createDocument used for its
                    // layout.
                    printDialog.PrintTicket.PageOrientation = btPageVertical.IsChecked == true ? PageOrientation.Portrait : PageOrientation.Landscape;
                    if (printDialog.ShowDialog() == true)
                    {
                        IDocumentPaginatorSource idpSource = flowDocumentReader1.Document;
                        String title = "";
                        // The job title is the training's creation time plus its name when
                        // SingleData is set, and otherwise the current time plus the
                        // Label_TrainingReport text. The time uses a hyphen, e.g. 14-30 rather
                        // than 14:30.
                        if (reportData.SingleData != null)
                        {
                            title = reportData.SingleData.Training.Created.ToString("yyyy-MM-dd HH-mm") + " " + reportData.SingleData.Training.Name;
                        }
                        else
                        {
                            title = DateTime.Now.ToString("yyyy-MM-dd HH-mm") + " " + (string)this.Resources["Label_TrainingReport"];
                        }
                        printDialog.PrintDocument(idpSource.DocumentPaginator, title);
                    }
                }
                else
                if (ControlsModel.Instance.ReportType == ReportType.rtListReport)
                {
                    // List reports are fixed to landscape, whatever the orientation button shows.
                    printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;
                    if (printDialog.ShowDialog() == true)
                    {
                        IDocumentPaginatorSource idpSource = flowDocumentReader1.Document;
                        String title = DateTime.Now.ToString("yyyy-MM-dd HH-mm") + " " + (string)this.Resources["Label_TrainingReport"];
                        printDialog.PrintDocument(idpSource.DocumentPaginator, title);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBoxControl.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Saves the shown document as XPS, suggesting a name built like the print title with
        /// ".xps" appended. Hyphens in the time keep colons, which Windows file names can't
        /// contain, out of the name. List reports always get the current-time name, since the
        /// training-based name requires a detail report with SingleData.
        /// </summary>
        private void btSaveDocument_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDlg = new SaveFileDialog();
                saveFileDlg.Filter = (string)this.Resources["FileFilter_XPS"];
                String fileName = "";
                if (ControlsModel.Instance.ReportType == ReportType.rtDetailReport && 
                    reportData.SingleData != null)
                {
                    fileName = reportData.SingleData.Training.Created.ToString("yyyy-MM-dd HH-mm") + " " + reportData.SingleData.Training.Name;
                }
                else
                {
                    fileName = DateTime.Now.ToString("yyyy-MM-dd HH-mm") + " " + (string)this.Resources["Label_TrainingReport"];
                }
                saveFileDlg.FileName = fileName + ".xps";
                if (saveFileDlg.ShowDialog() == true)
                {
                    string saveFileName = saveFileDlg.FileName;
                    // The chosen path and the reader's current document are passed to saveToXPS.
                    PELLERIX.Common.Report.saveToXPS(flowDocumentReader1.Document, saveFileName);
                }
            }
            catch (System.Exception ex)
            {
                MessageBoxControl.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// The settings form is given reportData. The document is rebuilt only when initForm
        /// returns true; otherwise the shown report stays as it is.
        /// </summary>
        private void btSettings_Click(object sender, RoutedEventArgs e)
        {
            if (ControlsModel.Instance.ReportSettingsControl.initForm(reportData))
            {
                loadReportIntern();
            }
        }

        /// <summary>
        /// Orientation changes the page and chart sizes chosen inside createDocument, so the whole
        /// document is rebuilt.
        /// </summary>
        private void btPageVertical_Checked(object sender, RoutedEventArgs e)
        {
            loadReportIntern();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to the reader once the control is loaded.
            this.flowDocumentReader1.Focus();
        }

        /// <summary>
        /// A date change only rebuilds from the data already loaded; the trainings held in
        /// reportData and reportDataList stay the same.
        /// </summary>
        private void dpFrom_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            loadReportIntern();
        }
    }
}
