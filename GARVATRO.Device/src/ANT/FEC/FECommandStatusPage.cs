/*
 * Builds and parses the command status page, which echoes the last command a trainer received. It
 * also carries four bytes of data that depend on that command. Decode records the command ID,
 * sequence and status, then uses the ID to choose a CommandStatusData subclass that parses the
 * payload into scaled fields. Encode switches on the same ID and casts Data back to that subclass,
 * so Data's type must match LastRecievedCommandID before encoding.
 */
using System;
using System.Text;
using System.Reflection;

namespace GARVATRO.Device.ANT.FEC
{
    public class CommandStatusData
    {
        private byte[] _data;
        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// Takes the whole page, not just the payload, and keeps everything from index 4 onward. An
        /// 8-byte page gives a 4-byte Data array. The input needs at least 4 bytes.
        /// </summary>
        public CommandStatusData(byte[] data)
        {
            Data = new byte[data.Length - 4];
            for (int i = 4; i < data.Length; i++)
            {
                Data[i - 4] = data[i];
            }
        }
        /// <summary>
        /// Starts with four zero bytes, the payload size of an encoded page.
        /// </summary>
        public CommandStatusData()
        {
            Data = new byte[4];
        }

        /// <summary>
        /// Display the properties of this command status data, handles typed data pages.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Uses reflection, so subclass fields such as TargetPower show up without any extra
            // code. The raw Data bytes are left out.
            string result = "";
            foreach (PropertyInfo p in GetType().GetRuntimeProperties())
            {
                if (p.Name != "Data")
                {
                    result += (result != "" ? "; " : "") + GARVATRO.Device.ANT.FEC.FECDataPage.ShortName(p.Name, 2) + ": " + p.GetValue(this);
                }
            }
            return "{" + result + "}";
        }

    }

    #region Command Status Data Types
    public class BasicResistanceCommandStatusData: CommandStatusData
    {
        private double _totalResistance;
        public double TotalResistance
        {
            get { return _totalResistance; }
            set { _totalResistance = value; }
        }

        public BasicResistanceCommandStatusData(byte[] data)
            : base(data)
        {
            // Reads page byte 7 in 0.5 steps; a byte of 40 gives 20.0.
            TotalResistance = data[7] * 0.5d;
        }
        public BasicResistanceCommandStatusData()
            : base(){}
    }
    public class TargetPowerCommandStatusData: CommandStatusData
    {
        private double _targetPower;
        public double TargetPower
        {
            get { return _targetPower; }
            set { _targetPower = value; }
        }

        public TargetPowerCommandStatusData(byte[] data): base(data)
        {
            // Reads bytes 6 and 7 as an unsigned value in 0.25 steps. Bytes 0x90, 0x01 give 400,
            // which becomes 100.0 on a little-endian host.
            TargetPower = BitConverter.ToUInt16(data, 6) * 0.25d;
        }
        public TargetPowerCommandStatusData()
            : base()
        { }
    }
    public class WindResistanceCommandStatusData: CommandStatusData
    {
        private double? _windResistanceCoefficient;
        public double? WindResistanceCoefficient
        {
            get { return _windResistanceCoefficient; }
            set { _windResistanceCoefficient = value; }
        }

        private sbyte? _windSpeed;
        public sbyte? WindSpeed
        {
            get { return _windSpeed; }
            set { _windSpeed = value; }
        }

        private double? _draftingFactor;
        public double? DraftingFactor
        {
            get { return _draftingFactor; }
            set { _draftingFactor = value; }
        }

        public WindResistanceCommandStatusData(byte[] data)
            : base(data)
        {
            // The coefficient and drafting factor are bytes in 0.01 steps. WindSpeed reinterprets
            // its byte as signed, so 0xF6 becomes -10.
            WindResistanceCoefficient = data[5] * .01;
            WindSpeed = (sbyte)data[6];
            DraftingFactor = .01d * data[7];
        }
        public WindResistanceCommandStatusData()
            : base()
        { }
    }
    /// <summary>
    /// Adds no typed fields; the payload stays only in the inherited Data bytes.
    /// </summary>
    public class TrackResistanceCommandStatusData: CommandStatusData
    {

        public TrackResistanceCommandStatusData(byte[] data)
            : base(data)
        {
        }
        public TrackResistanceCommandStatusData()
            : base()
        { }
    }
    #endregion

    public class CommandStatusPage : FECDataPage
    {
        public CommandStatusPage() 
            : base()
        { DataPageNumber = (byte)FECPageNumbers.CommandStatus; }
        public CommandStatusPage(byte[] raw):base(raw){}

        private byte _lastRecievedCommandID;
        public byte LastRecievedCommandID
        {
            get { return _lastRecievedCommandID; }
            set { _lastRecievedCommandID = value; }
        }

        private byte _sequence;
        public byte Sequence
        {
            get { return _sequence; }
            set { _sequence = value; }
        }

        private CommandStatus _commandStatus;
        public CommandStatus CommandStatus
        {
            get { return _commandStatus; }
            set { _commandStatus = value; }
        }


        private CommandStatusData _data;
        public CommandStatusData Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public override void Decode(byte[] raw)
        {
            DataPageNumber = raw[0];
            LastRecievedCommandID = raw[1];
            Sequence = raw[2];
            CommandStatus = (CommandStatus)raw[3];

            // Any ID other than 0x30 to 0x33 falls back to the plain base class, which keeps only
            // the raw payload.
            switch (LastRecievedCommandID)
            {
                case 0x30:
                    Data = new GARVATRO.Device.ANT.FEC.BasicResistanceCommandStatusData(raw);
                    break;
                case 0x31:
                    Data = new GARVATRO.Device.ANT.FEC.TargetPowerCommandStatusData(raw);
                    break;
                case 0x32:
                    Data = new GARVATRO.Device.ANT.FEC.WindResistanceCommandStatusData(raw);
                    break;
                case 0x33:
                    Data = new GARVATRO.Device.ANT.FEC.TrackResistanceCommandStatusData(raw);
                    break;
                default:
                    Data = new GARVATRO.Device.ANT.FEC.CommandStatusData(raw);
                    break;
            }
        }

        public override byte[] Encode()
        {
            //DataPageNumber, LastRecievedCommandID, Sequence, CommandStatus, d0, d1, d2, d3 
            byte[] raw = new byte[8];

            raw[0] = DataPageNumber;
            raw[1] = LastRecievedCommandID;
            raw[2] = Sequence;
            raw[3] = (byte)CommandStatus;
            // Each typed case casts Data to the matching subclass and reads from it directly. Data
            // must be that subclass, and for wind it must have all three values set.
            switch (LastRecievedCommandID)
            {
                // Basic
                case 0x30:
                    raw[4] = raw[5] = raw[6] = 0XFF;
                    // Reverses the 0.5 scaling, so 20.0 becomes 40.
                    raw[7] = (byte)Math.Round((Data as BasicResistanceCommandStatusData).TotalResistance / 0.5);
                    break;

                // Target
                case 0x31:
                    raw[4] = raw[5] = 0xff;
                    // 100.0 / 0.25 = 400, stored low byte first on little-endian hosts as 0x90,
                    // 0x01.
                    byte[] temp = BitConverter.GetBytes((short)Math.Round((Data as TargetPowerCommandStatusData).TargetPower/0.25));
                    raw[6] = temp[0];
                    raw[7] = temp[1];
                    break;

                // Wind
                case 0x32:
                    raw[4] = 0xFF; // Reserved
                    // Each value is divided back to whole 0.01 steps and cast to a byte. A wind
                    // speed of -10 is stored as 0xF6.
                    raw[5] = (byte)((Data as WindResistanceCommandStatusData).WindResistanceCoefficient / 0.01);
                    raw[6] = (byte)((Data as WindResistanceCommandStatusData).WindSpeed);
                    raw[7] = (byte)((Data as WindResistanceCommandStatusData).DraftingFactor / 0.01);
                    break;

                // Track
                case 0x33:
                    // Copies at most four payload bytes into raw[4..7]. If Data is null, those
                    // bytes stay zero.
                    if (Data != null) Array.Copy(Data.Data, 0, raw, 4, Math.Min(Data.Data.Length, 4));
                    break;

                default:
                    if (Data != null) Array.Copy(Data.Data, 0, raw, 4, Math.Min(Data.Data.Length, 4));
                    break;

            }

            return raw;
        }
    }
}
