/*
 * Holds display options for evaluation reports and diagrams. The constructor supplies the
 * defaults: summary on, all lines in one diagram, two diagrams per page, time on the X axis and
 * the legend shown, with markers, average lines, training zones and the pulse and RPM areas
 * hidden.
 */
using System;
using System.Xml.Serialization;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public class EvaluationConfig
    {
        public EvaluationConfig()
        {
            ReportSummary = true;
            AllLinesInOneDiagram = true;
            DiagramsPerPage = 2;

            TimeAsX = true;
            ShowMarker = false;
            ShowLegend = true;
            ShowAverageLines = false;
            ShowTrainingZones = false;
            ShowPulseArea = false;
            ShowRPMArea = false;
            // Time filtering is an integer defaulting to 1; distance filtering is a double
            // defaulting to 0.1.
            TimeFiltering = 1;
            DistanceFiltering = 0.1;
        }

        public Boolean ReportSummary { get; set; }
        public Boolean AllLinesInOneDiagram { get; set; }
        public Int32 DiagramsPerPage { get; set; }

        public Boolean TimeAsX { get; set; }
        public Boolean ShowMarker { get; set; }
        public Boolean ShowLegend { get; set; }
        public Boolean ShowAverageLines { get; set; }
        public Boolean ShowTrainingZones { get; set; }
        public Boolean ShowPulseArea { get; set; }
        public Boolean ShowRPMArea { get; set; }

        public Int32 TimeFiltering { get; set; }
        public Double DistanceFiltering { get; set; }
    }
}
