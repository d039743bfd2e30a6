/*
 * Holds four unsigned 32-bit values, A through D, in one value type.
 */
namespace GARVATRO.Database {
    internal struct ABCDStruct {
        public uint A, B, C, D;
    }
}
