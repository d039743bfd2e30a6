/*
 * A value type for a chat window's location, width and height, with an IsSet flag kept alongside
 * them.
 */
using System;
using System.Xml.Serialization;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public struct ChatWindowState
    {
        public CPoint Location { get; set; }

        public Int32 Width { get; set; }

        public Int32 Height { get; set; }

        public Boolean IsSet { get; set; }
    }
}
