/*
 * A histogram bin with distance and time values; XValue is its midpoint, so 10 to 20 gives 15.
 */
namespace GARVATRO.Controls
{
    class HistogramDataPoint
    {
        public double XValueBegin { get; set; }
        public double XValueEnd { get; set; }
        public double XValue
        {
            get { return XValueBegin + ((XValueEnd - XValueBegin) / 2.0); }
        }
        public double Distance { get; set; }
        public double Time { get; set; }
    }
}
