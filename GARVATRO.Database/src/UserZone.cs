/*
 * Models one user zone, a numbered, named range from Minimum to Maximum with a color and a show
 * flag, and converts it between database, XML and binary forms. Columns describes the UserZones
 * table for the database layer. toXml/fromXML and toBinary/fromBinary carry only the six zone
 * fields, so ID and PID are left to the database side. The binary reader expects the fields in
 * exactly the order toBinary writes them, after a message type and a version code.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Globalization;
using System.Xml;
using PELLERIX.BinaryPCL;


namespace GARVATRO.Database {
	public class UserZone {
        internal const string TableName = "UserZones";
        /// <summary>
        /// Columns come in the order ID, PID, then the six zone fields, and only ID passes true as
        /// the fourth argument.
        /// </summary>
        internal static List<DBTableColumn> Columns = new List<DBTableColumn> {
            { new DBTableColumn("ID", "INTEGER", "NULL", true,true) },
            { new DBTableColumn("PID", "INTEGER", "NULL", false,true) },
            { new DBTableColumn("Number", "INTEGER", "NULL", false,true) },
            { new DBTableColumn("Name", "TEXT", "NULL", false,true) },
            { new DBTableColumn("Show", "INTEGER", "NULL", false,true) },
            { new DBTableColumn("Color", "INTEGER", "NULL", false,true) },
            { new DBTableColumn("Minimum", "REAL", "NULL", false,true) },
            { new DBTableColumn("Maximum", "REAL", "NULL", false,true) },
        };

        private int _id;
        private int _pid;
        private int _number;
        private string _name;
        private bool _show;
        private uint _color;
        private double _minimum;
        private double _maximum;

        public UserZone() {
        }

        // Copy constructor   
        public UserZone(UserZone z) {
            // Copies all eight fields, including ID and PID, which neither the XML nor the binary
            // form carries.
            _id = z._id;
            _pid = z._pid;
            _number = z._number;
            _name = z._name;
            _show = z._show;
            _color = z._color;
            _minimum = z._minimum;
            _maximum = z._maximum;
        }

        public void toXml(XmlWriter writer) {
            // A fixed "." separator stops a comma-decimal culture from writing 1.5 as "1,5", which
            // ReadElementContentAsDouble would not accept on read.
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            // Writes bare elements with no wrapper of its own, so the caller opens and closes any
            // enclosing element.
            writer.WriteElementString("Number", _number.ToString());
            writer.WriteElementString("Name", _name);
            writer.WriteElementString("Show", _show.ToString());
            writer.WriteElementString("Color", _color.ToString());
            writer.WriteElementString("Minimum", _minimum.ToString(provider));
            writer.WriteElementString("Maximum", _maximum.ToString(provider));
        }

        public void fromXML(XmlReader reader) {
            // Runs to end of input, so it consumes everything left in the reader. Each
            // ReadElementContentAs call moves past its element. Other nodes and unknown elements
            // move on through Read, which keeps the loop from stalling.
            while (!reader.EOF) {
                if (reader.NodeType == XmlNodeType.Element) {
                    switch (reader.Name) {
                        case "Number":
                            _number = reader.ReadElementContentAsInt();
                            break;

                        case "Name":
                            _name = reader.ReadElementContentAsString();
                            break;

                        case "Show":
                            _show = Common.StringToBool(reader.ReadElementContentAsString());
                            break;

                        case "Color":
                            // Color is read as a long because a uint such as 4294901760 exceeds
                            // the int range, and the cast narrows it back.
                            _color = (uint)reader.ReadElementContentAsLong();
                            break;

                        case "Minimum":
                            _minimum = reader.ReadElementContentAsDouble();
                            break;

                        case "Maximum":
                            _maximum = reader.ReadElementContentAsDouble();
                            break;

                        default:
                            reader.Read();
                            break;
                    }
                } else {
                    reader.Read();
                }
            }
            // The reader is disposed here, so callers cannot use it after this call.
            reader.Dispose();
        }

        public BinMsgIOV2 toBinary() {
            BinMsgIOV2 writer = new BinMsgIOV2();
            writer.initWriter();
            writer.writeMessageType((short)GARVATROBinaryCmds.CMD_DB_USER_ZONE);

            // Export version of this binary code.
            writer.writeShortValue((short)Common.BinaryExportVersion);
            // Field order must match fromBinary. Color is written as its int bit pattern, so
            // 4294901760 becomes -65536, and the uint cast on read restores it. Minimum and
            // Maximum are narrowed to float, so 0.1 reads back as about 0.10000000149.
            writer.writeIntValue(_number);
            writer.writeStringValue(_name);
            writer.writeBoolValue(_show);
            writer.writeIntValue((int)_color);
            writer.writeFloatValue((float)_minimum);
            writer.writeFloatValue((float)_maximum);
            return writer;
        }

        public bool fromBinary(BinMsgIOV2 msg) {
            // Rewinds so the message type is read from the start, even if the message was read
            // before.
            msg.reset();
            if (msg.getMessageType() == (short)GARVATROBinaryCmds.CMD_DB_USER_ZONE) {
                bool ret = true;
                short versionCode = msg.getShortValue();
                // A version below 10000 returns false after only the version has been read, and
                // every field stays unchanged. A wrong message type also returns false without
                // touching any field.
                if (versionCode >= 10000) {
                    _number = msg.getIntValue();
                    _name = msg.getStringValue();
                    _show = msg.getBoolValue();
                    _color = (uint)msg.getIntValue();
                    _minimum = msg.getFloatValue();
                    _maximum = msg.getFloatValue();
                } else {
                    ret = false;
                }
                return ret;
            }
            return false;
        }


        public int ID {
            get { return _id; }
            set { _id = value; }
        }

        public int PID {
            get { return _pid; }
            set { _pid = value; }
        }

        public int Number {
            get { return _number; }
            set { _number = value; }
        }

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public bool Show {
            get { return _show; }
            set { _show = value; }
        }

        public uint Color {
            get { return _color; }
            set { _color = value; }
        }

        public double Minimum {
            get { return _minimum; }
            set { _minimum = value; }
        }

        public double Maximum {
            get { return _maximum; }
            set { _maximum = value; }
        }
	} 
}
