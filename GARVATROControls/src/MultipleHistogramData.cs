/*
 * One histogram bin shared by up to twelve series, each with its own time and distance value: the
 * first pair has no suffix and the rest are numbered 2 to 12. All twelve pairs share the bin's
 * XValueBegin and XValueEnd, so several series can be plotted against the same x range.
 */
namespace GARVATRO.Controls
{
    class MultipleHistogramData
    {
        public double Time { get; set; }
        public double Distance { get; set; }
        public double Time2 { get; set; }
        public double Distance2 { get; set; }
        public double Time3 { get; set; }
        public double Distance3 { get; set; }
        public double Time4 { get; set; }
        public double Distance4 { get; set; }

        public double Time5 { get; set; }
        public double Distance5 { get; set; }
        public double Time6 { get; set; }
        public double Distance6 { get; set; }

        public double Time7 { get; set; }
        public double Distance7 { get; set; }
        public double Time8 { get; set; }
        public double Distance8 { get; set; }

        public double Time9 { get; set; }
        public double Distance9 { get; set; }
        public double Time10 { get; set; }
        public double Distance10 { get; set; }

        public double Time11 { get; set; }
        public double Distance11 { get; set; }
        public double Time12 { get; set; }
    public double Distance12 { get; set; }

    public double XValueBegin { get; set; }
        public double XValueEnd { get; set; }
        /// <summary>
        /// Midpoint of the bin, so 0 to 5 gives 2.5; the same formula as HistogramDataPoint.
        /// </summary>
        public double XValue
        {
            get { return XValueBegin + ((XValueEnd - XValueBegin) / 2.0); }
        }
    }
}
