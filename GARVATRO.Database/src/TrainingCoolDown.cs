/*
 * Holds one cool-down marker (a start and end integer, a title and a 32-bit color) and converts it
 * to and from XML and a binary message. toXml writes four named child elements, which fromXML
 * reads back by name. toBinary writes type 10, then a version, then the same four values in a
 * fixed order that fromBinary reads back in that order. The static Columns list adds ID and PID
 * columns to these four values for the table.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace GARVATRO.Database
{
    public class TrainingCoolDown
    {
        internal const string TableName = "TrainingCoolDown";

        private int fstart;
        private int fend;
        private string ftitle;
        private uint fcolor;
        
        internal static List<DBTableColumn> Columns;
        static TrainingCoolDown()
        {
            Columns = new List<DBTableColumn>();
            Columns.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
            Columns.Add(new DBTableColumn("PID", "INTEGER", "NULL", false, true));
            Columns.Add(new DBTableColumn("Start", "INTEGER", "NULL", false, true));
            Columns.Add(new DBTableColumn("End", "INTEGER", "NULL", false, true));
            Columns.Add(new DBTableColumn("Title", "TEXT", "NULL", false, true));
            Columns.Add(new DBTableColumn("Color", "INTEGER", "NULL", false, true));
        }

        public TrainingCoolDown()
        {
            fstart = 0;
            fend = 0;
            // The default color is used until a value is set or read in.
            fcolor = 0xff0000ff;
        }

        public void toXml(System.Xml.XmlWriter writer)
        {
            // A fresh NumberFormatInfo keeps the digits and minus sign independent of the thread's
            // current culture.
            var numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";

            writer.WriteElementString("Start", Start.ToString(numberFormatInfo));
            writer.WriteElementString("End", End.ToString(numberFormatInfo));
            writer.WriteElementString("Title", Title);
            // Color is written as an unsigned decimal, so 0xff0000ff appears as 4278190335, which
            // is above the int range.
            writer.WriteElementString("Color", MarkerColor.ToString(numberFormatInfo));
        }

        /// <summary>
        /// Reads until the reader reaches EOF, then disposes it, so the caller must not reuse the
        /// reader. Each ReadElementContentAs call moves past its element, so only unmatched nodes
        /// need an explicit Read.
        /// </summary>
        public void fromXML(XmlReader reader)
        {
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "Start":
                            Start = reader.ReadElementContentAsInt();
                            break;
                        case "End":
                            End = reader.ReadElementContentAsInt();
                            break;
                        case "Title":
                            Title = reader.ReadElementContentAsString();
                            break;
                        case "Color":
                            // 4278190335 does not fit in an int, so Color is read as a long and
                            // keeps only its low 32 bits.
                            MarkerColor = unchecked((uint)reader.ReadElementContentAsLong());
                            break;
                        default:
                            reader.Read();     //just skip
                            break;
                    }
                }
                else
                    reader.Read();
            }

            reader.Dispose();
        }

        public PELLERIX.BinaryPCL.BinMsgIOV2 toBinary()
        {
            var msg = new PELLERIX.BinaryPCL.BinMsgIOV2();
            msg.initWriter();
            // Type 10 must match the check in fromBinary.
            msg.writeMessageType((short)10);
            msg.writeShortValue((short)Database.Common.BinaryExportVersion);          //version
            msg.writeIntValue(Start);
            msg.writeIntValue(End);
            msg.writeStringValue(Title);
            // This reinterprets the bits, so 0xff0000ff is written as -16776961 and the cast in
            // fromBinary restores it.
            msg.writeIntValue((int)MarkerColor);
            return msg;
        }

        public bool fromBinary(PELLERIX.BinaryPCL.BinMsgIOV2 msg)
        {
            // Rewinds the message so reading starts at the message type.
            msg.reset();
            if (msg.getMessageType() == 10)
            {
                var version = msg.getShortValue();
                // For another message type, or a version below 10000, the fields stay unchanged
                // and the method returns false.
                if (version >= 10000)
                {
                    Start = msg.getIntValue();
                    End = msg.getIntValue();
                    Title = msg.getStringValue();
                    MarkerColor = (uint)msg.getIntValue();
                    return true;
                }
            }
            return false;
        }

        public int Start
        {
            get
            {
                return fstart;
            }
            set
            {
                fstart = value;
            }
        }

        public int End
        {
            get
            {
                return fend;
            }
            set
            {
                fend = value;
            }
        }

        public string Title
        {
            get
            {
                return ftitle;
            }
            set
            {
                ftitle = value;
            }
        }

        public UInt32 MarkerColor
        {
            get
            {
                return fcolor;
            }
            set
            {
                fcolor = value;
            }
        }

    }
}
