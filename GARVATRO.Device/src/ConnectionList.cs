/*
 * Keeps one shared list of Connection objects and drives them. Slot 0 is reused by every device
 * and panel search, and the Erzeuge methods append real connections after it. TimerAction polls
 * only those appended connections. FreeUnusedPorts closes serial ports that no connection points
 * at any more. LoadKonfig rebuilds the connections from an XML file through the same Erzeuge
 * methods, and SaveKonfig writes them back. The searches read list[0] without checking it, so that
 * slot must exist before any search runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace GARVATRO.Device
{
    /// <summary>
    /// All connections of ErgoDevice2. Entry 0 is the search slot; the connected devices follow
    /// from handle 1 and are saved to ConfigFile with their ports, panels and last detection.
    /// </summary>
    internal class ConnectionList
    {
        /// <summary>
        /// Created on the first getInstance call; every caller then shares this one list.
        /// </summary>
        private static ConnectionList instance;

        /// <summary>
        /// Index 0 is the search slot; entries from index 1 are saved as Connection_1, Connection_2
        /// and so on.
        /// </summary>
        public List<Connection> list = new List<Connection>();
        /// <summary>
        /// The ten devices used last, newest first.
        /// </summary>
        public short[] iKnownErgo = new short[10];
        public CallbackProgress CallbackPointer;
        public string ConfigFile;
        /// <summary>
        /// Handed to the ANT search callback once detection ends; nothing in this class assigns it.
        /// </summary>
        public ushort _currentSearchANTDeviceNumber;

        private int lastDeviceID;
        /// <summary>
        /// The abort flags are set through the setters and cleared when a Bluetooth or ANT search
        /// starts.
        /// </summary>
        private bool abortCheckBluetooth;
        private bool abortCheckANTDevice;

        public static ConnectionList getInstance()
        {
            if (instance == null)
            {
                instance = new ConnectionList();
            }
            return instance;
        }

        public Connection GetItem(int index)
        {
            return list[index];
        }

        #region create connections

        /// <summary>
        /// Appends a connection on a serial port (0 = none). Returns null for a device ID the device
        /// table does not know.
        /// </summary>
        public Connection ErzeugeVerbindung(int port, eTypErgo geraeteID, int tasterPort, int tasterInfos)
        {
            // A serial connection may be made with eNONE, meaning a port with no device, while the
            // Bluetooth and ANT variants reject any ID the device table lacks.
            if ((geraeteID != eTypErgo.eNONE) && (DeviceFactory.DeviceList.getDeviceIndexByID((int)geraeteID) < 0))
            {
                return null;
            }
            Connection c = new Connection();
            list.Add(c);
            // The third argument is true only when a device ID was given.
            c.SetGeraeteport(port, geraeteID, geraeteID != eTypErgo.eNONE);
            // A panel port of 0 or below means no key panel.
            if (tasterPort > 0)
            {
                c.SetTasterport(tasterPort, tasterInfos);
            }
            return c;
        }

        public Connection ErzeugeVerbindungBT(long btAddr, eTypErgo geraeteID, int tasterPort, int tasterInfos, bool isSmart)
        {
            if (DeviceFactory.DeviceList.getDeviceIndexByID((int)geraeteID) < 0)
            {
                return null;
            }
            Connection c = new Connection();
            list.Add(c);
            c.setBluetoothAddress(btAddr, geraeteID, isSmart, true);
            if (tasterPort > 0)
            {
                c.SetTasterport(tasterPort, tasterInfos);
            }
            return c;
        }

        public Connection ErzeugeVerbindungANT(ushort deviceNumber, eTypErgo geraeteID, int tasterPort, int tasterInfos)
        {
            if (DeviceFactory.DeviceList.getDeviceIndexByID((int)geraeteID) < 0)
            {
                return null;
            }
            Connection c = new Connection();
            list.Add(c);
            c.setANTDevice(deviceNumber, geraeteID, true);
            if (tasterPort > 0)
            {
                c.SetTasterport(tasterPort, tasterInfos);
            }
            return c;
        }

        /// <summary>
        /// Closes and drops every port no connection uses any more.
        /// </summary>
        public void FreeUnusedPorts()
        {
            List<PivotObject> ports = PortList.getInstance().list;
            // The loop runs backwards so that RemoveAt does not shift entries not yet visited.
            // With ports A, B, C and only B in use, C and then A are removed.
            for (int i = ports.Count - 1; i >= 0; i--)
            {
                bool used = false;
                // The search slot is included here, so ports held by a running search stay open.
                foreach (Connection c in list)
                {
                    if ((c.RS232 == ports[i]) || (c.TP232 == ports[i]))
                    {
                        used = true;
                        break;
                    }
                }
                if (!used)
                {
                    // The port is disposed before it leaves the list, so its handle is closed.
                    ports[i].Dispose();
                    ports.RemoveAt(i);
                }
            }
        }

        #endregion

        #region search

        /// <summary>
        /// Detects the device on a serial port with the search slot; the result goes to the error
        /// slot (see Connection.DoGeraeteSuche), -11 when the port does not open.
        /// </summary>
        public void searchGeraet(int port, bool bOnlyComTest)
        {
            // The result is passed on only through the error slot; there is no return value.
            Globals.SetError(doSearch(port, bOnlyComTest));
        }

        private int doSearch(int port, bool bOnlyComTest)
        {
            Connection c = list[0];
            // Each new search overwrites the search slot's port with no device ID.
            c.SetGeraeteport(port, eTypErgo.eNONE, false, false);
            if (!c.RS232.bIsOpen())
            {
                return ErgoDevice2.ERR_NOPORT;
            }
            // A port test stops here with ERR_OK once the port opens, without any detection.
            if (bOnlyComTest)
            {
                return ErgoDevice2.ERR_OK;
            }
            return c.DoGeraeteSuche();
        }

        public void startSearchGeraet(int port, CallbackSearchDevice cb)
        {
            // LongRunning gives the blocking detection its own thread. The callback then runs on
            // that thread, not on the caller's.
            Task.Factory.StartNew(() =>
            {
                int result = doSearch(port, false);
                if (cb != null)
                    cb(result, port);
            }, TaskCreationOptions.LongRunning);
        }

        private int doSearchBT(long btAddr, bool isSmart)
        {
            Connection c = list[0];
            c.setBluetoothAddress(btAddr, eTypErgo.eNONE, isSmart, false);
            return c.DoGeraeteSuche();
        }

        public void searchBTGeraet(long btAddr, bool isSmart)
        {
            // The flag is cleared first, so an abort from an earlier search does not stop this
            // one.
            abortCheckBluetooth = false;
            Globals.SetError(doSearchBT(btAddr, isSmart));
        }

        public void startSearchBTGeraet(long btAddr, CallbackSearchDeviceBT cb, bool isSmart)
        {
            abortCheckBluetooth = false;
            Task.Factory.StartNew(() =>
            {
                int result = doSearchBT(btAddr, isSmart);
                if (cb != null)
                    cb(result, btAddr, isSmart);
            }, TaskCreationOptions.LongRunning);
        }

        public void startSearchANTDevice(CallbackSearchDeviceANT cb)
        {
            abortCheckANTDevice = false;
            Task.Factory.StartNew(() =>
            {
                Connection c = list[0];
                // The search slot is set to device number 0 with no device ID before detection
                // runs.
                c.setANTDevice(0, eTypErgo.eNONE, false);
                int result = c.DoGeraeteSuche();
                if (cb != null)
                    cb(result, _currentSearchANTDeviceNumber);
            }, TaskCreationOptions.LongRunning);
        }

        public void setAbortCheckBTDevice(bool abort)
        {
            abortCheckBluetooth = abort;
        }

        public bool getAbortCheckBluetooth()
        {
            return abortCheckBluetooth;
        }

        public void setAbortCheckANTDevice(bool abort)
        {
            abortCheckANTDevice = abort;
        }

        public bool GetAbortCheckANTDevice()
        {
            return abortCheckANTDevice;
        }

        /// <summary>
        /// Opens a key panel on the port with the search slot and tells cable from radio panel;
        /// returns the panel flags, or -11 when the port does not open.
        /// </summary>
        public int searchTasterpanel(int port, bool bOnlyComTest)
        {
            Connection c = list[0];
            c.SetTasterport(port, 2);
            // TP232 is checked for null as well, because SetTasterport may leave it unset.
            if ((c.TP232 == null) || !c.TP232.bIsOpen())
            {
                return ErgoDevice2.ERR_NOPORT;
            }
            if (!bOnlyComTest)
            {
                c.TP232.TesteAufFunkPanel();
            }
            return c.TP232.GetTasterInfos();
        }

        /// <summary>
        /// Lets every connected device run its detection again.
        /// </summary>
        public void ResetDeviceDetection()
        {
            // Starts at 1 to skip the search slot; connections without an RS232 device are left as
            // they are.
            for (int i = 1; i < list.Count; i++)
            {
                if (list[i].RS232 != null)
                {
                    list[i].RS232.ClearIdleTime();
                    list[i].RS232.GeraeteErkennungStarten('R');
                }
            }
        }

        public int getLastDeviceID()
        {
            return lastDeviceID;
        }

        public void setLastDeviceID(int id)
        {
            lastDeviceID = id;
        }

        #endregion

        /// <summary>
        /// One polling pass over the connected devices; the search slot is driven by the searches
        /// themselves.
        /// </summary>
        public void TimerAction()
        {
            for (int i = 1; i < list.Count; i++)
            {
                list[i].TimerAction();
            }
        }

        #region configuration

        /// <summary>
        /// Recreates the saved connections. A missing file is no error; a file that cannot be read
        /// returns false.
        /// </summary>
        public bool LoadKonfig()
        {
            // With no file name or no file there is nothing to restore, and the call still counts
            // as success.
            if (string.IsNullOrEmpty(ConfigFile) || !DeviceFactory.Platform.FileExists(ConfigFile))
            {
                return true;
            }
            Stream stream = null;
            try
            {
                stream = DeviceFactory.Platform.OpenFileForReading(ConfigFile);
                XmlReader reader = XmlReader.Create(stream);
                // After Root is found, Read steps to its first child node.
                reader.ReadToFollowing("Root");
                reader.Read();
                // ReadElementContentAsString moves on to the next node by itself.
                while (!reader.EOF)
                {
                    if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "KnownDevices"))
                    {
                        // Empty entries are dropped, so "5,,12" gives two IDs. Any IDs past the
                        // tenth are ignored, and if there are fewer than ten, the rest of the
                        // array keeps its old values. Text that is not a number makes Convert
                        // throw, and the catch below then returns false.
                        string[] ids = reader.ReadElementContentAsString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; (i < ids.Length) && (i < iKnownErgo.Length); i++)
                        {
                            iKnownErgo[i] = Convert.ToInt16(ids[i]);
                        }
                    }
                    else if ((reader.NodeType == XmlNodeType.Element) && reader.Name.StartsWith("Connection_"))
                    {
                        Dictionary<string, string> values = new Dictionary<string, string>();
                        // The first Read on the subtree lands on the Connection_ element and the
                        // second on its first child. When a name appears twice, the later value
                        // wins.
                        XmlReader child = reader.ReadSubtree();
                        child.Read();
                        child.Read();
                        while (!child.EOF)
                        {
                            if (child.NodeType == XmlNodeType.Element)
                                values[child.Name] = child.ReadElementContentAsString();
                            else
                                child.Read();
                        }
                        // Disposing the subtree reader leaves the outer reader on the element's
                        // end tag, and the Read below moves past it.
                        child.Dispose();
                        reader.Read();
                        // A connection that fails to build returns null and is skipped.
                        // Connections already rebuilt stay in the list even if a later entry
                        // throws.
                        loadConnection(values);
                    }
                    else
                    {
                        reader.Read();
                    }
                }
                reader.Dispose();
            }
            catch (Exception e)
            {
                DeviceFactory.Platform.TraceWriteLine("ConnectionList.LoadKonfig: " + e.Message);
                return false;
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
            }
            return true;
        }

        private void loadConnection(Dictionary<string, string> values)
        {
            // A missing key yields "". For the numeric and boolean keys, Convert then throws,
            // which ends the load with false.
            Func<string, string> value = (key) => values.ContainsKey(key) ? values[key] : "";
            eTypErgo id = (eTypErgo)Convert.ToInt32(value("DeviceID"));
            int panelPort = Convert.ToInt32(value("PanelPort"));
            int panelInfos = Convert.ToInt32(value("PanelInfos"));
            long btAddress = Convert.ToInt64(value("BluetoothAddress"));
            Connection c;
            // The ANT flag wins first, then a Bluetooth address above 0; only after both is the
            // serial port used.
            if (Convert.ToBoolean(value("ANT")))
                c = ErzeugeVerbindungANT(Convert.ToUInt16(value("ANTDeviceNumber")), id, panelPort, panelInfos);
            else if (btAddress > 0)
                c = ErzeugeVerbindungBT(btAddress, id, panelPort, panelInfos, Convert.ToBoolean(value("BluetoothSmart")));
            else
                c = ErzeugeVerbindung(Convert.ToInt32(value("Port")), id, panelPort, panelInfos);
            // The saved detection strings come back only for connections that have an RS232
            // device.
            if ((c != null) && (c.RS232 != null))
            {
                c.RS232.savedID = value("SavedID");
                c.RS232.savedVE = value("SavedVE");
                c.RS232.savedKI = value("SavedKI");
                c.RS232.savedCA = value("SavedCA");
                c.RS232.savedSN = value("SavedSN");
            }
        }

        public void SaveKonfig()
        {
            if (string.IsNullOrEmpty(ConfigFile))
            {
                return;
            }
            Stream stream = null;
            try
            {
                stream = DeviceFactory.Platform.OpenFileForWriting(ConfigFile);
                // UTF8Encoding(false) writes the file without a byte order mark.
                XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings() { Encoding = new UTF8Encoding(false) });
                writer.WriteStartElement("Root");
                writer.WriteAttributeString("FileFormat", "ElnerioDeviceConfig");
                // All ten known IDs are written, zeros included, for example
                // "5,0,0,0,0,0,0,0,0,0".
                writer.WriteElementString("KnownDevices", string.Join(",", iKnownErgo));
                // The element suffix follows the list index. LoadKonfig matches only the
                // Connection_ prefix and appends the entries in file order, so the handles come
                // back in the same order.
                for (int i = 1; i < list.Count; i++)
                {
                    Connection c = list[i];
                    writer.WriteStartElement("Connection_" + i.ToString());
                    writer.WriteElementString("DeviceID", ((int)c.GetGeraeteID()).ToString());
                    writer.WriteElementString("Port", c.GetGeraetePort().ToString());
                    writer.WriteElementString("BluetoothAddress", c.bluetoothAddress.ToString());
                    writer.WriteElementString("BluetoothSmart", c.isBluetoothSmart.ToString());
                    writer.WriteElementString("ANT", c.isANT.ToString());
                    writer.WriteElementString("ANTDeviceNumber", c.antDeviceNumber.ToString());
                    writer.WriteElementString("PanelPort", c.GetTasterPort().ToString());
                    writer.WriteElementString("PanelInfos", c.GetTasterInfos().ToString());
                    // These keys are only written for connections with an RS232 device; on load,
                    // missing ones read back as "".
                    if (c.RS232 != null)
                    {
                        writer.WriteElementString("SavedID", c.RS232.savedID ?? "");
                        writer.WriteElementString("SavedVE", c.RS232.savedVE ?? "");
                        writer.WriteElementString("SavedKI", c.RS232.savedKI ?? "");
                        writer.WriteElementString("SavedCA", c.RS232.savedCA ?? "");
                        writer.WriteElementString("SavedSN", c.RS232.savedSN ?? "");
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                // Flush pushes the buffered XML into the stream before the finally block disposes
                // it.
                writer.Flush();
            }
            catch (Exception e)
            {
                // A failed save is only traced; the caller gets no sign of it.
                DeviceFactory.Platform.TraceWriteLine("ConnectionList.SaveKonfig: " + e.Message);
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
            }
        }

        #endregion
    }
}
