//-----------------------------------------------------------------------------
using System;
using System.Collections.Generic;
using System.Xml;

using PELLERIX.DAL;
using PELLERIX.BinaryPCL;
//-----------------------------------------------------------------------------
namespace GARVATRO.Database
{
    //-------------------------------------------------------------------------
    public class ContinuedTraining
    {
        //-------------------------------------------------------------------------
        internal const string TableName = "ContinuedTraining";
        /// <summary>
        /// Schema of the ContinuedTraining table, filled once by the static constructor; each entry
        /// gives name, type, default value, primary-key flag and nullable flag, in that order.
        /// </summary>
        internal static List<DBTableColumn> Columns;
        //-------------------------------------------------------------------------
        static ContinuedTraining()
        {
            // The list is filled in a local and assigned to Columns only after all six entries are
            // added. Only ID is a primary key; every column is nullable with "NULL" as default. ID
            // and PID have no fields in this class.
            List<DBTableColumn> _columns = new List<DBTableColumn>();
            _columns.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
            _columns.Add(new DBTableColumn("PID", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("Created", "TEXT", "NULL", false, true));
            _columns.Add(new DBTableColumn("StartIndex", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("StartDistance", "REAL", "NULL", false, true));
            _columns.Add(new DBTableColumn("CreatedUTC", "TEXT", "NULL", false, true));
            Columns = _columns;
        }
        //-------------------------------------------------------------------------
        public ContinuedTraining()
        {
            // A new object is stamped with the current local time and its UTC form, so both fields
            // name the same instant; start index and distance begin at zero.
            fcreated = DateTime.Now;
            fcreatedUTC = fcreated.ToUniversalTime();
            fstartIndex = 0;
            fdistance = 0;
        }
        //---------------------------------------------------------------------
        public void toXml(XmlWriter writer)
        {
            // A "." decimal separator keeps the text independent of the current culture, so a
            // distance of 12.5 is written as "12.5", not "12,5", which is the form
            // ReadElementContentAsDouble in fromXML expects.
            System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            // Both dates use the same pattern with no zone marker, so only the element name tells
            // local from UTC; the caller owns any enclosing element.
            writer.WriteElementString("Created", Created.ToString("yyyy-MM-dd HH:mm:ss"));
            writer.WriteElementString("CreatedUTC", CreatedUTC.ToString("yyyy-MM-dd HH:mm:ss"));
            writer.WriteElementString("StartIndex", StartIndex.ToString(nfi));
            writer.WriteElementString("StartDistance", StartDistance.ToString(nfi));
        }
        //---------------------------------------------------------------------
        public void fromXML(XmlReader reader)
        {
            // hat_utc records whether a CreatedUTC element was seen. Each ReadElementContentAs
            // call consumes its whole element and moves the reader on, so the loop calls Read only
            // for other nodes, until the reader reaches its end.
            bool hat_utc = false;
            while (!reader.EOF)
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Written to the field, not the property, so fcreatedUTC is left alone here;
                    // Convert.ToDateTime parses with the current culture.
                    if (reader.Name == "Created")
                        fcreated = Convert.ToDateTime(reader.ReadElementContentAsString());
                    else if (reader.Name == "CreatedUTC")
                    {
                        // An empty CreatedUTC is rebuilt from fcreated, which is right only if
                        // Created came first, as toXml writes it; otherwise whatever fcreated held
                        // at that point is converted.
                        string _tmp = reader.ReadElementContentAsString();
                        if (_tmp != "")
                        {
                            fcreatedUTC = Convert.ToDateTime(_tmp);
                        }
                        else
                            fcreatedUTC = fcreated.ToUniversalTime();
                        // Set for an empty value too, because the fallback above has already
                        // filled fcreatedUTC.
                        hat_utc = true;
                    }
                    else if (reader.Name == "StartIndex")
                        StartIndex = reader.ReadElementContentAsInt();
                    else if (reader.Name == "StartDistance")
                        StartDistance = reader.ReadElementContentAsDouble();
                    else
                        reader.Read();
                }
                else
                    reader.Read();

            // With no CreatedUTC element at all, UTC is derived after the loop, once Created has
            // been read wherever it stood.
            if (!hat_utc)
                fcreatedUTC = fcreated.ToUniversalTime();
            // The reader is disposed here, so the caller cannot use it after this call.
            reader.Dispose();
        }
        //-------------------------------------------------------------------------
        public BinMsgIOV2 toBinary()
        {
            // Fields go out in a fixed order: type, version, UTC creation time as text, start
            // index, distance. Only the UTC time is stored; fromBinary rebuilds local time from
            // it.
            BinMsgIOV2 msg = new BinMsgIOV2();
            msg.initWriter();
            msg.writeMessageType((short)Common.BinaryExportTypes.betTrainingContinue);

            msg.writeShortValue((short)Common.BinaryExportVersion);
            msg.writeStringValue(fcreatedUTC.ToString("yyyy-MM-dd HH:mm:ss"));
            msg.writeIntValue(fstartIndex);
            // Narrowing to float keeps about seven significant digits: 12345.678901 comes back as
            // 12345.6787109375.
            msg.writeFloatValue((float)fdistance);
            
            return msg;
        }
        //-------------------------------------------------------------------------
        public bool fromBinary(BinMsgIOV2 msg)
        {
            // reset rewinds so fields are read in the order toBinary wrote them. The version short
            // is read only if the type matches and must be at least 10000; otherwise false is
            // returned and nothing is changed.
            msg.reset();
            if ((msg.getMessageType() == (short)Common.BinaryExportTypes.betTrainingContinue) && (msg.getShortValue() >= 10000))
            {
                // Set through the property so fcreated is recomputed; the parsed string has no
                // zone, so its Kind is Unspecified, which ToLocalTime treats as UTC.
                CreatedUTC = Convert.ToDateTime(msg.getStringValue());
                StartIndex = msg.getIntValue();
                fdistance = msg.getFloatValue();
                return true;
            }
            return false;
        }
        //-------------------------------------------------------------------------
        public DateTime Created
        {
            get
            {
                return fcreated;
            }
            // Setting Created also sets the UTC field: at UTC+2, 10:00 local gives 08:00 UTC.
            set
            {
                fcreated = value;
                fcreatedUTC = fcreated.ToUniversalTime();
            }
        }
        //-------------------------------------------------------------------------
        public DateTime CreatedUTC
        {
            get
            {
                return fcreatedUTC;
            }
            // The reverse of Created's setter: 08:00 UTC becomes 10:00 local at UTC+2.
            set
            {
                fcreatedUTC = value;
                fcreated = fcreatedUTC.ToLocalTime();
            }
        }
        //-------------------------------------------------------------------------
        public int StartIndex
        {
            get
            {
                return fstartIndex;
            }
            set
            {
                fstartIndex = value;
            }
        }
        //-------------------------------------------------------------------------
        public double StartDistance
        {
            get
            {
                return fdistance;
            }
            set
            {
                fdistance = value;
            }
        }
        //-------------------------------------------------------------------------
        internal void setCreatedRaw(DateTime dt)
        {
            // Each raw setter changes one field and leaves the other time as it was, so a caller
            // loading both values must call both to keep them paired.
            fcreated = dt;
        }
        //-------------------------------------------------------------------------
        internal void setCreatedUTCRaw(DateTime dt)
        {
            fcreatedUTC = dt;
        }
        //-------------------------------------------------------------------------
        private DateTime fcreated;
        /// <summary>
        /// fcreated and fcreatedUTC hold one instant in local and UTC form; the property setters
        /// keep them paired, the raw setters and fromXML's Created branch do not.
        /// </summary>
        private DateTime fcreatedUTC;
        private int fstartIndex;
        private double fdistance;
        //-------------------------------------------------------------------------
    }
}
//-----------------------------------------------------------------------------
