using PELLERIX.Chart;
using Xunit;

namespace GARVATRO.Tests
{
    /// <summary>
    /// PELLERIX.Chart is drawn with WPF: axes, series, markers, strips and gauges are all WPF
    /// controls, and their scaling (Axis.GetScaled, the gauges' ValueToPixel, ValueToString) is
    /// instance code of those controls, which cannot be built on Linux. The one part without WPF
    /// types is the reading of data values that every series turns into points.
    /// </summary>
    public class ChartTests
    {
        // A series reads its X and Y members as boxed numbers of any numeric type.
        [Fact]
        public void Helper_CastValueToDouble_ReadsNumericMembers()
        {
            Assert.Equal(250.0, Helper.CastValueToDouble(250));
            Assert.Equal(3725.0, Helper.CastValueToDouble(3725L));
            Assert.Equal(12.5, Helper.CastValueToDouble(12.5f));
            Assert.Equal(99.75, Helper.CastValueToDouble(99.75));
            Assert.Equal(-3.0, Helper.CastValueToDouble((short)-3));
            Assert.Equal(180.0, Helper.CastValueToDouble((byte)180));
            Assert.Equal(-8.0, Helper.CastValueToDouble((sbyte)-8));
            Assert.Equal(40000.0, Helper.CastValueToDouble((ushort)40000));
            Assert.Equal(4000000000.0, Helper.CastValueToDouble(4000000000u));
            Assert.Equal(5.0, Helper.CastValueToDouble(5UL));
        }

        // Values it cannot read plot at 0 instead of stopping the drawing.
        [Fact]
        public void Helper_CastValueToDouble_OtherValuesGiveZero()
        {
            Assert.Equal(0.0, Helper.CastValueToDouble(null));
            Assert.Equal(0.0, Helper.CastValueToDouble("42"));
            Assert.Equal(0.0, Helper.CastValueToDouble(1.5m));
        }
    }
}
