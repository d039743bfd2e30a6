//-----------------------------------------------------------------------------
using System;
using System.Collections.Generic;
using System.Xml;

using PELLERIX.BinaryPCL;
//-----------------------------------------------------------------------------
namespace GARVATRO.Database
{
    //-------------------------------------------------------------------------
    /// <summary>
    /// Result of an IPN test, one row of IPNTestResult per training (PID). DB.loadIPNResult and
    /// DB.updateIPNResult read and write it; an ID of -1 marks a result not stored yet.
    /// </summary>
    public class IPNTestResult
    {
        //-------------------------------------------------------------------------
        internal const string TableName = "IPNTestResult";
        /// <summary>
        /// The table schema, built once by the static constructor in column order. ID is the only
        /// entry whose first flag is true. RandomSeed is the only column whose default is "0"
        /// instead of "NULL".
        /// </summary>
        internal static List<DBTableColumn> Columns;
        //-------------------------------------------------------------------------
        static IPNTestResult()
        {
            List<DBTableColumn> _columns = new List<DBTableColumn>();
            _columns.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
            _columns.Add(new DBTableColumn("PID", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("PulseResult", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("BF", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("PowerResult", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("ChainType", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("LastSlot", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("TestAfter12Weeks", "INTEGER", "NULL", false, true));
            // RandomSeed defaults to 0 rather than NULL, so a row that was never given a seed
            // still reads back as a number.
            _columns.Add(new DBTableColumn("RandomSeed", "INTEGER", "0", false, true));
            Columns = _columns;
        }
        //-------------------------------------------------------------------------
        public IPNTestResult()
        {
            // An ID of -1 keeps Valid false until the row has been stored. TrainingID and LastSlot
            // also start at -1, while the other ints start at 0 and TestAfter12Weeks starts false.
            fid = -1;
            fpid = -1;
            flastSlot = -1;
        }
        //-------------------------------------------------------------------------
        public IPNTestResult(DB db) : this()
        {
            // Chaining to the default constructor means a result bound to a DB still starts with
            // ID -1 and is not Valid.
            _db = db;
        }
        //---------------------------------------------------------------------
        public void toXml(XmlWriter writer)
        {
            // Only the result fields are written, never ID or TrainingID, so an XML round trip
            // does not carry the row's identity. The element names must stay the same as the ones
            // fromXml matches; note that BFResult is written as "BF". TestAfter12Weeks is written
            // with bool.ToString and read back through Common.StringToBool.
            writer.WriteElementString("PulseResult", PulseResult.ToString());
            writer.WriteElementString("BF", BFResult.ToString());
            writer.WriteElementString("PowerResult", PowerResult.ToString());
            writer.WriteElementString("ChainType", ChainType.ToString());
            writer.WriteElementString("LastSlot", LastSlot.ToString());
            writer.WriteElementString("TestAfter12Weeks", TestAfter12Weeks.ToString());
            writer.WriteElementString("RandomSeed", RandomSeed.ToString());
        }
        //---------------------------------------------------------------------
        public void fromXml(XmlReader reader)
        {
            // Each known element is consumed by ReadElementContent*, which moves the reader past
            // it. Every other node is stepped over with Read, so the loop goes into unknown
            // elements, and a nested element with a known name is still picked up. A field whose
            // element is missing keeps its current value. Non-numeric content throws from
            // ReadElementContentAsInt.
            while (!reader.EOF)
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "PulseResult")
                        PulseResult = reader.ReadElementContentAsInt();
                    else if (reader.Name == "BF")
                        BFResult = reader.ReadElementContentAsInt();
                    else if (reader.Name == "PowerResult")
                        PowerResult = reader.ReadElementContentAsInt();
                    else if (reader.Name == "ChainType")
                        ChainType = reader.ReadElementContentAsInt();
                    else if (reader.Name == "LastSlot")
                        LastSlot = reader.ReadElementContentAsInt();
                    else if (reader.Name == "TestAfter12Weeks")
                        TestAfter12Weeks = Common.StringToBool(reader.ReadElementContentAsString());
                    else if (reader.Name == "RandomSeed")
                        RandomSeed = reader.ReadElementContentAsInt();
                    else
                        reader.Read();
                }
                else
                    reader.Read();

            // The reader is disposed here, so the caller hands over ownership and must not use it
            // after this call.
            reader.Dispose();
        }
        //-------------------------------------------------------------------------
        public BinMsgIOV2 toBinary()
        {
            // The layout is: message type, a short version, then seven values in a fixed order.
            // fromBinary reads the fields back in exactly this order, so both methods must change
            // together. ID and TrainingID are not included.
            BinMsgIOV2 msg = new BinMsgIOV2();
            msg.initWriter();
            msg.writeMessageType((short)Common.BinaryExportTypes.betTrainingIPN);

            msg.writeShortValue((short)Common.BinaryExportVersion);
            msg.writeIntValue(fpulseResult);
            msg.writeIntValue(fbfResult);
            msg.writeIntValue(fpowerResult);
            msg.writeIntValue(fchainType);
            msg.writeIntValue(flastSlot);
            msg.writeBoolValue(ftestAfter12Weeks);
            msg.writeIntValue(frandomSeed);

            return msg;
        }
        //-------------------------------------------------------------------------
        public bool fromBinary(BinMsgIOV2 msg)
        {
            msg.reset();
            // The && short-circuits, so the version is read only when the type matches. Another
            // type, or a version below 10000 (for example 9999), returns false and leaves every
            // field unchanged.
            if ((msg.getMessageType() == (short)Common.BinaryExportTypes.betTrainingIPN) && (msg.getShortValue() >= 10000))
            {
                // The reads must follow the order toBinary writes them in. A mismatch would shift
                // each following value into the wrong field.
                fpulseResult = msg.getIntValue();
                fbfResult = msg.getIntValue();
                fpowerResult = msg.getIntValue();
                fchainType = msg.getIntValue();
                flastSlot = msg.getIntValue();
                ftestAfter12Weeks = msg.getBoolValue();
                frandomSeed = msg.getIntValue();
                return true;
            }
            return false;
        }
        //-------------------------------------------------------------------------
        public bool Valid { get { return fid > -1; } }
        public int ID { get { return fid; } set { fid = value; } }
        public int TrainingID { get { return fpid; } set { fpid = value; } }
        public int PulseResult { get { return fpulseResult; } set { fpulseResult = value; } }
        public int BFResult { get { return fbfResult; } set { fbfResult = value; } }
        public int PowerResult { get { return fpowerResult; } set { fpowerResult = value; } }
        public int ChainType { get { return fchainType; } set { fchainType = value; } }
        public int LastSlot { get { return flastSlot; } set { flastSlot = value; } }
        public bool TestAfter12Weeks { get { return ftestAfter12Weeks; } set { ftestAfter12Weeks = value; } }
        public int RandomSeed { get { return frandomSeed; } set { frandomSeed = value; } }
        //-------------------------------------------------------------------------
        private DB _db;
        private int fid;
        private int fpid;
        private int fpulseResult;
        private int fbfResult;
        private int fpowerResult;
        private int fchainType;
        private int flastSlot;
        private bool ftestAfter12Weeks;
        private int frandomSeed;
        //-------------------------------------------------------------------------
    }
}
//-----------------------------------------------------------------------------
