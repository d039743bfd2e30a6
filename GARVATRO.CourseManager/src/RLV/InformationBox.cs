/*
 * Holds a frame, command, distance and integer-keyed text strings for one box.
 */
using System.Collections.Generic;

namespace GARVATRO.RLV
{
    public struct InformationBox
    {
        public int Frame;
        public int Command;
        public float Distance;
        public Dictionary<int, string> Text;
    }
}
