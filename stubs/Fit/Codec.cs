// Stand-in for the Garmin FIT SDK (Dynastream.Fit): Encode writes and Decode reads the plain FIT
// binary format: a 14-byte file header, definition and data messages with normal record headers,
// and the FIT CRC-16 over the header and over the whole file. FitListener sorts the decoded
// messages into the lists GARVATRO's importer reads.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dynastream.Fit
{
    internal static class Crc
    {
        private static readonly ushort[] table =
        {
            0x0000, 0xCC01, 0xD801, 0x1400, 0xF001, 0x3C00, 0x2800, 0xE401,
            0xA001, 0x6C00, 0x7800, 0xB401, 0x5000, 0x9C01, 0x8801, 0x4400
        };

        public static ushort Get16(ushort crc, byte b)
        {
            ushort tmp = table[crc & 0xF];
            crc = (ushort)((crc >> 4) & 0x0FFF);
            crc = (ushort)(crc ^ tmp ^ table[b & 0xF]);
            tmp = table[crc & 0xF];
            crc = (ushort)((crc >> 4) & 0x0FFF);
            return (ushort)(crc ^ tmp ^ table[(b >> 4) & 0xF]);
        }

        public static ushort Calc16(byte[] data, int count)
        {
            ushort crc = 0;
            for (int i = 0; i < count; i++)
                crc = Get16(crc, data[i]);
            return crc;
        }
    }

    public class Encode
    {
        private const int HeaderSize = 14;
        private readonly byte protocol;
        private Stream stream;
        private string lastDefinition;

        public Encode(ProtocolVersion version)
        {
            protocol = (byte)(version == ProtocolVersion.V20 ? 0x20 : 0x10);
        }

        /// <summary>
        /// Writes a placeholder header; Close fills in the data size and the CRCs.
        /// </summary>
        public void Open(Stream fitDest)
        {
            stream = fitDest;
            stream.Position = 0;
            stream.Write(new byte[HeaderSize], 0, HeaderSize);
            lastDefinition = null;
        }

        public void Write(Mesg mesg)
        {
            MemoryStream def = new MemoryStream();
            MemoryStream data = new MemoryStream();
            def.WriteByte(0);                       // reserved
            def.WriteByte(0);                       // little endian
            def.Write(BitConverter.GetBytes(mesg.Num), 0, 2);
            def.WriteByte((byte)mesg.Fields.Count);
            foreach (Field f in mesg.Fields)
            {
                byte[] bytes = ToBytes(f);
                def.WriteByte(f.Num);
                def.WriteByte((byte)bytes.Length);
                def.WriteByte(f.Type);
                data.Write(bytes, 0, bytes.Length);
            }
            // Local message 0 is redefined whenever the layout changes.
            string definition = Convert.ToBase64String(def.ToArray());
            if (definition != lastDefinition)
            {
                stream.WriteByte(0x40);
                def.WriteTo(stream);
                lastDefinition = definition;
            }
            stream.WriteByte(0x00);
            data.WriteTo(stream);
        }

        public void Write(IEnumerable<Mesg> mesgs)
        {
            foreach (Mesg mesg in mesgs)
                Write(mesg);
        }

        public void Close()
        {
            int dataSize = (int)stream.Length - HeaderSize;
            byte[] header = new byte[HeaderSize];
            header[0] = HeaderSize;
            header[1] = protocol;
            BitConverter.GetBytes((ushort)2132).CopyTo(header, 2);
            BitConverter.GetBytes((uint)dataSize).CopyTo(header, 4);
            Encoding.ASCII.GetBytes(".FIT").CopyTo(header, 8);
            BitConverter.GetBytes(Crc.Calc16(header, 12)).CopyTo(header, 12);
            stream.Position = 0;
            stream.Write(header, 0, HeaderSize);

            stream.Position = 0;
            byte[] all = new byte[stream.Length];
            stream.ReadExactly(all, 0, all.Length);
            stream.Position = stream.Length;
            stream.Write(BitConverter.GetBytes(Crc.Calc16(all, all.Length)), 0, 2);
            stream.Flush();
        }

        private static byte[] ToBytes(Field f)
        {
            if (f.Type == BaseType.String)
                return Encoding.UTF8.GetBytes((string)f.value + "\0");
            double physical = Convert.ToDouble(f.value);
            if (f.Type == BaseType.Float32)
                return BitConverter.GetBytes((float)((physical + f.Offset) * f.Scale));
            long raw = (long)Math.Round((physical + f.Offset) * f.Scale);
            byte[] bytes = BitConverter.GetBytes(raw);
            Array.Resize(ref bytes, BaseType.Size(f.Type));
            return bytes;
        }
    }

    public class MesgEventArgs : EventArgs
    {
        public Mesg mesg;

        public MesgEventArgs(Mesg mesg)
        {
            this.mesg = mesg;
        }
    }

    public delegate void MesgEventHandler(object sender, MesgEventArgs e);

    public class Decode
    {
        private class Definition
        {
            public ushort Num;
            public bool BigEndian;
            public List<byte[]> Fields = new List<byte[]>();   // num, size, type
        }

        /// <summary>
        /// Only MesgEvent is offered here; the FIT SDK's Decode also raises MesgDefinitionEvent for
        /// each definition message it reads.
        /// </summary>
        public event MesgEventHandler MesgEvent;

        /// <summary>
        /// Reads the whole file and raises MesgEvent for every data message; a bad header, a
        /// record header it cannot read or a CRC that does not match throws FitException.
        /// </summary>
        public bool Read(Stream fitStream)
        {
            byte[] all = new byte[fitStream.Length - fitStream.Position];
            fitStream.ReadExactly(all, 0, all.Length);
            if (all.Length < 12 || Encoding.ASCII.GetString(all, 8, 4) != ".FIT")
                throw new FitException("FIT decode error: not a FIT file");
            int headerSize = all[0];
            int end = headerSize + (int)BitConverter.ToUInt32(all, 4);
            if (end + 2 > all.Length || Crc.Calc16(all, end) != BitConverter.ToUInt16(all, end))
                throw new FitException("FIT decode error: file CRC does not match");

            Dictionary<int, Definition> definitions = new Dictionary<int, Definition>();
            int pos = headerSize;
            while (pos < end)
            {
                byte recordHeader = all[pos++];
                // A compressed time stamp record header throws here, while the FIT SDK decodes
                // such records and works out their time stamps.
                if ((recordHeader & 0x80) != 0)
                    throw new FitException("FIT decode error: compressed time stamps are not read");
                int local = recordHeader & 0x0F;
                if ((recordHeader & 0x40) != 0)
                {
                    Definition def = new Definition { BigEndian = all[pos + 1] == 1 };
                    def.Num = def.BigEndian ? (ushort)(all[pos + 2] << 8 | all[pos + 3]) : BitConverter.ToUInt16(all, pos + 2);
                    int count = all[pos + 4];
                    pos += 5;
                    for (int i = 0; i < count; i++, pos += 3)
                        def.Fields.Add(new byte[] { all[pos], all[pos + 1], all[pos + 2] });
                    // Developer fields are only skipped here: their sizes are summed into one
                    // field numbered 255, which the data branch steps over without reading. The
                    // FIT SDK decodes them and attaches them to the message as developer fields.
                    if ((recordHeader & 0x20) != 0)
                    {
                        // developer fields: their bytes are skipped as one unknown field
                        int devCount = all[pos++];
                        int devSize = 0;
                        for (int i = 0; i < devCount; i++, pos += 3)
                            devSize += all[pos + 1];
                        def.Fields.Add(new byte[] { 255, (byte)devSize, BaseType.Byte });
                    }
                    definitions[local] = def;
                }
                else
                {
                    Definition def;
                    if (!definitions.TryGetValue(local, out def))
                        throw new FitException("FIT decode error: data message without definition");
                    Mesg mesg = Profile.CreateMesg(def.Num);
                    foreach (byte[] fd in def.Fields)
                    {
                        if (fd[0] != 255)
                        {
                            Field f = Profile.CreateField(def.Num, fd[0], fd[2]);
                            f.value = ReadValue(all, pos, fd[1], fd[2], def.BigEndian, f);
                            mesg.Fields.Add(f);
                        }
                        pos += fd[1];
                    }
                    if (MesgEvent != null)
                        MesgEvent(this, new MesgEventArgs(mesg));
                }
            }
            return true;
        }

        private static object ReadValue(byte[] all, int pos, int size, byte type, bool bigEndian, Field f)
        {
            if (type == BaseType.String || f.Type == BaseType.String)
            {
                int len = Array.IndexOf(all, (byte)0, pos, size) - pos;
                return Encoding.UTF8.GetString(all, pos, len < 0 ? size : len);
            }
            byte[] bytes = new byte[8];
            Array.Copy(all, pos, bytes, 0, Math.Min(size, 8));
            if (bigEndian)
                Array.Reverse(bytes, 0, size);
            double raw;
            if (type == BaseType.Float32)
                raw = BitConverter.ToSingle(bytes, 0);
            else
            {
                long v = BitConverter.ToInt64(bytes, 0);
                if (BaseType.Signed(type) && size < 8 && (v & (1L << (size * 8 - 1))) != 0)
                    v -= 1L << (size * 8);
                if (f.Scale == 1 && f.Offset == 0 && f.Type != BaseType.Float32)
                    return v;
                raw = v;
            }
            return raw / f.Scale - f.Offset;
        }
    }

    public class FitMessages
    {
        public List<UserProfileMesg> UserProfileMesgs { get; } = new List<UserProfileMesg>();
        public List<SessionMesg> SessionMesgs { get; } = new List<SessionMesg>();
        public List<RecordMesg> RecordMesgs { get; } = new List<RecordMesg>();
    }

    public class FitListener
    {
        public FitMessages FitMessages { get; } = new FitMessages();

        public void OnMesg(object sender, MesgEventArgs e)
        {
            // Only user profile, session and record messages are kept here, and every other
            // message is dropped. The FIT SDK's listener and FitMessages hold a list for each
            // message type of the profile.
            switch (e.mesg.Num)
            {
                case Profile.UserProfile: FitMessages.UserProfileMesgs.Add(new UserProfileMesg(e.mesg)); break;
                case Profile.Session: FitMessages.SessionMesgs.Add(new SessionMesg(e.mesg)); break;
                case Profile.Record: FitMessages.RecordMesgs.Add(new RecordMesg(e.mesg)); break;
            }
        }
    }
}
