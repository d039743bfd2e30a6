/*
 * Keeps three activations, each a flag, a key and an expiry, and round-trips them through one
 * encrypted XML file. load resets everything, decrypts the whole file in memory, takes the known
 * elements in whatever order they come, and then throws all values away if the stored hardware ID
 * is not the current one. save writes all ten elements under a License root, encrypts them and
 * writes them to the filename remembered by the last load, so load has to run before save. Errors
 * in either method are traced and never thrown.
 */
using System;
using System.IO;
using System.Xml;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// The activations of this computer (software, demo, Bing maps), kept in the licence file
    /// (GARVATRO3License.xml in the config folder, encrypted with the program's coder). Each one is
    /// granted only by the activation portal; this class only stores what the portal answered. A file
    /// that does not decrypt, or an activation stored for another computer (other HWID), does not count.
    /// </summary>
    public class LicenseConfiguration : PropertyNotifyBase
    {
        private string _filename;

        public LicenseConfiguration()
        {
            // A new instance starts in the same state as a failed load: nothing active, empty keys
            // and DateTime.MinValue expirations.
            clear();
        }

        private void clear()
        {
            SoftwareActive = false;
            SoftwareKey = "";
            SoftwareExpiration = DateTime.MinValue;
            DemoActive = false;
            DemoKey = "";
            DemoExpiration = DateTime.MinValue;
            BingActive = false;
            BingKey = "";
            BingExpiration = DateTime.MinValue;
        }

        /// <summary>
        /// Hardware ID of this computer, sent with every activation.
        /// </summary>
        public string HWID
        {
            // Worked out again on every get; load compares the stored ID with it and save writes
            // it into the file.
            get { return GARVATRODataModel.Platform.GetSecureCodeV2(); }
        }

        public bool SoftwareActive { get; set; }
        public string SoftwareKey { get; set; }
        public DateTime SoftwareExpiration { get; set; }

        public bool DemoActive { get; set; }
        public string DemoKey { get; set; }
        public DateTime DemoExpiration { get; set; }

        public bool BingActive { get; set; }
        public string BingKey { get; set; }
        public DateTime BingExpiration { get; set; }

        /// <summary>
        /// Reads the licence file; a missing, unreadable or not decryptable file leaves nothing
        /// activated. save() writes to the same file, encrypted.
        /// </summary>
        public void load(string filename)
        {
            _filename = filename;
            // Clearing first means an element missing from the file keeps its default instead of a
            // value left over from an earlier load.
            clear();
            try
            {
                if (!GARVATRODataModel.Platform.FileExists(filename))
                    return;
                string hwid = null;
                // The whole file is copied into memory because Decrypt takes and returns a byte
                // array.
                MemoryStream file = new MemoryStream();
                using (Stream s = GARVATRODataModel.Platform.OpenFileForReading(filename))
                    s.CopyTo(file);
                using (XmlReader reader = XmlReader.Create(new MemoryStream(GARVATRODataModel.Platform.Decrypt(file.ToArray()))))
                {
                    // ReadElementContentAs... already moves to the node after its element; other nodes move on with Read
                    reader.Read();
                    while (!reader.EOF)
                    {
                        if (reader.NodeType != XmlNodeType.Element)
                        {
                            reader.Read();
                            continue;
                        }
                        // An unknown element goes to default, which reads just one node, so the
                        // reader steps into its children; a known element name nested inside an
                        // unknown one is therefore still picked up.
                        switch (reader.Name)
                        {
                            case "HWID": hwid = reader.ReadElementContentAsString(); break;
                            case "SoftwareActive": SoftwareActive = reader.ReadElementContentAsBoolean(); break;
                            case "SoftwareKey": SoftwareKey = reader.ReadElementContentAsString(); break;
                            // RoundtripKind keeps the DateTimeKind that save wrote, so a UTC
                            // expiry comes back as UTC.
                            case "SoftwareExpiration": SoftwareExpiration = XmlConvert.ToDateTime(reader.ReadElementContentAsString(), XmlDateTimeSerializationMode.RoundtripKind); break;
                            case "DemoActive": DemoActive = reader.ReadElementContentAsBoolean(); break;
                            case "DemoKey": DemoKey = reader.ReadElementContentAsString(); break;
                            case "DemoExpiration": DemoExpiration = XmlConvert.ToDateTime(reader.ReadElementContentAsString(), XmlDateTimeSerializationMode.RoundtripKind); break;
                            case "BingActive": BingActive = reader.ReadElementContentAsBoolean(); break;
                            case "BingKey": BingKey = reader.ReadElementContentAsString(); break;
                            case "BingExpiration": BingExpiration = XmlConvert.ToDateTime(reader.ReadElementContentAsString(), XmlDateTimeSerializationMode.RoundtripKind); break;
                            default: reader.Read(); break;
                        }
                    }
                }
                // The check runs after the whole file is read, so the position of HWID in the file
                // does not matter; a file without an HWID element leaves hwid null, and its values
                // are kept only if the current ID is null as well.
                if (hwid != HWID)
                    clear();
            }
            catch (Exception ex)
            {
                // Values read before the failure, for example before a malformed boolean, are
                // dropped so that a half-read file grants nothing.
                clear();
                GARVATRODataModel.Platform.TraceWriteLine("LicenseConfiguration.load: " + ex.Message);
            }
        }

        public void save()
        {
            try
            {
                // The XML is built in memory first so it can be encrypted as one block; if
                // building it fails, the file is never opened and the old file stays as it was.
                MemoryStream xml = new MemoryStream();
                using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { Indent = true }))
                {
                    writer.WriteStartElement("License");
                    writer.WriteElementString("HWID", HWID);
                    writer.WriteElementString("SoftwareActive", XmlConvert.ToString(SoftwareActive));
                    writer.WriteElementString("SoftwareKey", SoftwareKey);
                    writer.WriteElementString("SoftwareExpiration", XmlConvert.ToString(SoftwareExpiration, XmlDateTimeSerializationMode.RoundtripKind));
                    writer.WriteElementString("DemoActive", XmlConvert.ToString(DemoActive));
                    writer.WriteElementString("DemoKey", DemoKey);
                    writer.WriteElementString("DemoExpiration", XmlConvert.ToString(DemoExpiration, XmlDateTimeSerializationMode.RoundtripKind));
                    writer.WriteElementString("BingActive", XmlConvert.ToString(BingActive));
                    writer.WriteElementString("BingKey", BingKey);
                    writer.WriteElementString("BingExpiration", XmlConvert.ToString(BingExpiration, XmlDateTimeSerializationMode.RoundtripKind));
                    writer.WriteEndElement();
                }
                byte[] data = GARVATRODataModel.Platform.Encrypt(xml.ToArray());
                // This writes to the filename taken by the last load; no other code here sets it.
                using (Stream s = GARVATRODataModel.Platform.OpenFileForWriting(_filename))
                    s.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("LicenseConfiguration.save: " + ex.Message);
            }
        }
    }
}
