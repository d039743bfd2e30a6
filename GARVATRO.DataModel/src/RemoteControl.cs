/*
 * Keeps one shared registry of remote-control clients and exchanges BinMsgIOV4 messages with them
 * through a UDPService. A client asks to connect while discovery is active and is added unpaired.
 * AcceptClient then pairs it and writes the encrypted client list through SaveConfig, and
 * LoadConfig later restores that list with every entry marked paired. A paired client logs in,
 * which marks it connected and pushes the current status; later requests refresh its LastPing, and
 * the send methods mark it disconnected after 30 silent seconds. Ticker polls the service,
 * incoming messages reach recievedUDPMessage, and user-facing requests go to the registered events
 * on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using PELLERIX.BinaryPCL;
using PELLERIX.CommonPCL;
using GARVATRO.CourseManager;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using GARVATRO.Device;
using GARVATRO.OnlineClient;

namespace GARVATRO.DataModel {
  public class RemoteControl {

    /// <summary>
    /// Built once in the constructor and never replaced, so every send and receive in this class
    /// goes through this one service.
    /// </summary>
    private UDPService srv;

    /// <summary>
    /// Lazily created by Initialize; there is no way to reset it, so the first construction fixes
    /// the service and the client ID for the process lifetime.
    /// </summary>
    private static RemoteControl instance = null;

    /// <summary>
    /// Written element by element into every status message, so it must never be null; the
    /// constructor starts it as an empty array.
    /// </summary>
    private MenuItemTypes[] currentMenuItems;

    private ExecuteAction onExecuteAction = null;
    private NewClientWantConnection onNewClientWantConnection = null;

    /// <summary>
    /// Gates mtConnect handling, AcceptClient and RejectClient; while false, connect requests are
    /// answered with mtNotAccepted and accept or reject calls do nothing.
    /// </summary>
    private bool discoveryActive = false;

    /// <summary>
    /// Holds both unpaired clients (added by mtConnect) and paired ones (accepted or loaded); most
    /// send methods skip entries that are not both Paired and Connected.
    /// </summary>
    private List<RemoteClient> clients = new List<RemoteClient>();

    private UserAction onUserAction = null;

    private bool canChangeCamera = false;

    private bool courseIsTimeBased = false;

    /// <summary>
    /// Starts as a fresh GUID string, but LoadConfig replaces it with the saved value, so a stored
    /// ID keeps this host's identity stable across restarts.
    /// </summary>
    private string myID = "";
    private string myName = "";
    private string myChatUsername = "";
    private bool hasTeam = false;

    /// <summary>
    /// Read only when the constructor runs, so it has to be assigned before the first call to
    /// Instance or Initialize; a later assignment does not reach the UDPService already built.
    /// </summary>
    public static ICryptor Cryptor;

    /// <summary>
    /// Remembered by LoadConfig so that the parameterless SaveConfig, used by AcceptClient and
    /// SetDeviceHandle, writes back to the same file.
    /// </summary>
    private string configFile;

    public static RemoteControl Instance {
      get {
        // Creating on first access means callers never see a null instance, but it also means
        // Cryptor must already be set by that point.
        RemoteControl.Initialize();
        return RemoteControl.instance;
      }
    }

    public static void Initialize() {
      // The check and the assignment are not locked, so two threads making the first call at the
      // same moment could each construct an instance.
      if (RemoteControl.instance == null) {
        RemoteControl.instance = new RemoteControl();
      }
    }

    private RemoteControl() {
      configFile = "";
      myID = Guid.NewGuid().ToString();
      myChatUsername = "";
      discoveryActive = false;
      currentMenuItems = new MenuItemTypes[0];
      clients = new List<RemoteClient>();
      // The service is constructed with the fixed value 9007 and the current static Cryptor, and
      // the handler is hooked up immediately, so messages polled from this point on are
      // dispatched.
      srv = new UDPService(9007, Cryptor);
      srv.OnRecievedMessage += new RecievedUDPMessage(recievedUDPMessage);
    }

    /// <summary>
    /// Shared by LoadConfig and SaveConfig and created only on first use, so the same Coder
    /// instance both decrypts and encrypts the config file.
    /// </summary>
    private static Coder coder = null;
    private static void initializeLoader() {
      if (coder != null)
        return;
      string _mcode = "XXXXXXXREMOTE_CONFIG_KEY_PLACEHOLDER";
      // Substring(7) drops the first seven characters of the literal before the rest is passed to
      // the Coder along with the name argument.
      coder = new Coder("kwtremote", _mcode.Substring(7));
    }

    public void LoadConfig(string filename) {
      // Clearing first means the list reflects only the file: a missing, short or unreadable file
      // leaves no clients at all, but myID keeps its current value.
      clients.Clear();
      configFile = filename;
      try {
        byte[] buf = null;
        int bufSize = 0;
        if (GARVATRODataModel.Platform.FileExists(filename)) {
          Stream MyFileStream = GARVATRODataModel.Platform.OpenFileForReading(filename);
          try {
            // The whole file is read into one buffer in a single Read call; if reading throws, the
            // buffer is discarded and the size reset, so nothing is parsed.
            bufSize = (int)MyFileStream.Length;
            buf = new byte[bufSize];
            MyFileStream.Read(buf, 0, bufSize);
          }
          catch (Exception) {
            buf = null;
            bufSize = 0;
          }
          MyFileStream.Dispose();
          // Files of 10 bytes or less are treated as empty and skipped without any decryption
          // attempt.
          if ((buf != null) && (bufSize > 10)) {
            initializeLoader();
            MemoryStream memBuf = new MemoryStream(coder.Decrypt(buf));
            System.Xml.XmlReader reader = System.Xml.XmlReader.Create(memBuf);
            // Consumes the root start element so that the loop below walks the children directly:
            // top-level GUID elements and Client elements.
            reader.ReadStartElement();
            while (!reader.EOF) {
              if (reader.NodeType == System.Xml.XmlNodeType.Element) {
                if (reader.Name == "Client") {
                  if (!reader.IsEmptyElement) {
                    // ReadSubtree limits the inner loop to one Client element; unknown child
                    // elements are stepped over with Read, so extra fields in the file are
                    // ignored.
                    System.Xml.XmlReader rs = reader.ReadSubtree();
                    RemoteClient c = new RemoteClient();
                    while (!rs.EOF) {
                      if (rs.NodeType == System.Xml.XmlNodeType.Element) {
                        if (rs.Name == "GUID") {
                          c.GUID = rs.ReadElementContentAsString();
                        }
                        else if (rs.Name == "Name") {
                          c.Name = rs.ReadElementContentAsString();
                        }
                        else if (rs.Name == "OS") {
                          // OS is stored as the integer value of the enum, matching what
                          // SaveConfig writes; no range check is done on the value read back.
                          c.OS = (RemoteClientOS)rs.ReadElementContentAsInt();
                        }
                        else
                          rs.Read();
                      }
                      else
                        rs.Read();
                    }
                    rs.Dispose();
                    // Only paired clients are ever saved, so every entry restored here is marked
                    // paired; Connected is left at its default, so the client still has to send
                    // mtLogin.
                    c.Paired = true;
                    // An entry without a GUID is dropped because every later lookup in this class
                    // matches clients by GUID.
                    if (c.GUID != "")
                      clients.Add(c);
                  }
                  else
                    reader.Read();
                }
                else if (reader.Name == "GUID") {
                  // A GUID directly under the root replaces this host's ID with the saved one.
                  myID = reader.ReadElementContentAsString();
                }
                else
                  reader.Read();
              }
              else
                reader.Read();
            }
            reader.Dispose();
            memBuf.Dispose();
          }
        }
      }
      catch (Exception e) {
        // Any parse or decryption failure is only traced; clients already added before the
        // exception stay in the list.
        GARVATRODataModel.Platform.TraceWriteLine("RemoteControl.LoadConfig: " + e.Message);
        GARVATRODataModel.Platform.TraceWriteLine(e.StackTrace);
      }
    }

    public void SaveConfig(string filename) {
      try {
        MemoryStream memBuf = new MemoryStream();
        // UTF8Encoding(false) omits the byte-order mark, so the encrypted payload starts directly
        // with the XML declaration written below.
        System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(memBuf, new System.Xml.XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false) });
        writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
        writer.WriteStartElement("RemoteClients");
        writer.WriteElementString("GUID", myID);
        // Unpaired entries, such as clients still waiting for AcceptClient or RejectClient, are
        // left out, so they do not come back after LoadConfig.
        foreach (RemoteClient c in clients) {
          if (c.Paired) {
            writer.WriteStartElement("Client");
            writer.WriteElementString("GUID", c.GUID);
            writer.WriteElementString("Name", c.Name);
            writer.WriteElementString("OS", ((int)c.OS).ToString());
            writer.WriteEndElement();
          }
        }
        writer.WriteEndElement();
        writer.WriteEndDocument();
        // Flushing before the writer is disposed and the stream rewound makes sure every buffered
        // byte is in memBuf before it is copied into buf for encryption.
        writer.Flush();
        writer.Dispose();
        memBuf.Position = 0;
        byte[] buf = new byte[memBuf.Length];
        memBuf.Read(buf, 0, (int)memBuf.Length);
        initializeLoader();
        byte[] bufEnc = coder.Encrypt(buf);
        // The file is opened only after encryption succeeds, so a failure while building or
        // encrypting the XML leaves the existing file untouched.
        Stream MyFileStream = GARVATRODataModel.Platform.OpenFileForWriting(filename);
        MyFileStream.Write(bufEnc, 0, bufEnc.Length);
        MyFileStream.Dispose();
        memBuf.Dispose();
      }
      catch (Exception e) {
        GARVATRODataModel.Platform.TraceWriteLine("RemoteControl.SaveConfig: " + e.Message);
        GARVATRODataModel.Platform.TraceWriteLine(e.StackTrace);
      }
    }

    public void SaveConfig() {
      // Uses the name remembered by the last LoadConfig; if LoadConfig was never called, this is
      // the empty string set in the constructor, and any failure ends up only in the trace.
      SaveConfig(configFile);
    }

    public void Ticker() {
      // Must be called regularly: received datagrams reach recievedUDPMessage only through this
      // polling call.
      srv.CheckRecieving();
    }

    public string MyID {
      get { return myID; }
      set { myID = value; }
    }

    public string MyName {
      get { return myName; }
      set { myName = value; }
    }

    public string MyChatUsername {
      get { return myChatUsername; }
      set {
        myChatUsername = value;
        // Unlike HasTeam, this pushes status on every assignment, even when the value is
        // unchanged.
        SendStatus();
      }
    }

    public bool HasTeam {
      get { return hasTeam; }
      set {
        // Only a real change triggers a status push, so repeatedly setting the same value sends
        // nothing.
        if (hasTeam != value) {
          hasTeam = value;
          SendStatus();
        }
      }
    }

    public MenuItemTypes[] CurrentMenuItems {
      get { return currentMenuItems; }
      set {
        // Assigning null here would make the next SendStatus fail when it reads Length.
        currentMenuItems = value;
        SendStatus();
      }
    }

    public event ExecuteAction OnExecuteAction {
      add { onExecuteAction += value; }
      remove { onExecuteAction -= value; }
    }

    public event NewClientWantConnection OnNewClientWantConnection {
      add { onNewClientWantConnection += value; }
      remove { onNewClientWantConnection -= value; }
    }

    public event UserAction OnUserAction {
      add { onUserAction += value; }
      remove { onUserAction -= value; }
    }

    private ChatMessage onChatMessage = null;
    public event ChatMessage OnChatMessage {
      add { onChatMessage += value; }
      remove { onChatMessage -= value; }
    }

    public bool DiscoveryActive {
      get { return discoveryActive; }
      set { discoveryActive = value; }
    }

    public bool HasConnectedClient() {
      // -1 takes the deviceHandle <= 0 branch below, so the check is satisfied by any paired and
      // connected client.
      return HasConnectedClient(-1);
    }

    public bool HasConnectedClient(int deviceHandle) {
      foreach (RemoteClient c in clients) {
        if (c.Paired && c.Connected) {
          // A handle of zero or below acts as a wildcard; for example HasConnectedClient(3) is
          // true only if some connected, paired client has DeviceHandle 3.
          if ((deviceHandle <= 0) || (c.DeviceHandle == deviceHandle)) {
            return true;
          }
        }
      }
      return false;
    }

    public List<RemoteClient> Clients {
      // Returns the live list rather than a copy, so callers that modify it change the registry
      // this class iterates.
      get { return clients; }
    }

    public bool CanChangeCamera {
      get { return canChangeCamera; }
      set {
        canChangeCamera = value;
      }
    }

    public bool CourseIsTimeBased {
      get { return courseIsTimeBased; }
      set { courseIsTimeBased = value; }
    }

    public void SendStatus() {
      // The empty id makes the inner filter match every paired and connected client.
      SendStatus("");
    }
    /// <summary>
    /// Update client with own status
    /// </summary>
    public void SendStatus(string id) {
      foreach (RemoteClient c in clients) {
        if (c.Paired && c.Connected) {
          if ((id == "") || (id == c.GUID)) {
            //check if client has sent ping request
            if ((DateTime.UtcNow - c.LastPing).TotalSeconds > 30.0) {
              c.Connected = false;
            } else {
              DeviceBase device;
              // In studio mode each client reports the device bound to its own DeviceHandle;
              // otherwise every client sees the single current device.
              if (GARVATRODataModel.Instance.StudioModus) {
                device = GARVATRODataModel.Instance.getDevice(c.DeviceHandle);
              } else {
                device = GARVATRODataModel.Instance.CurrentDevice;
              }
              // The field order below forms the wire format the remote side parses, so fields can
              // only be added or moved together with the client's reader.
              BinMsgIOV4 retmsg = new BinMsgIOV4();
              retmsg.initWriter();
              retmsg.writeMessageType((short)RemoteMessageTypes.mtStatus);
              retmsg.writeBoolValue(GARVATRODataModel.Instance.OnlineModus); //OnlineMode
              retmsg.writeBoolValue(GARVATRODataModel.Instance.StudioModus); //StudioMode
              if (device != null) {
                retmsg.writeStringValue(device.Name); //DeviceName
              } else {
                retmsg.writeStringValue(""); //DeviceName
              }
              if (GARVATRODataModel.Instance.CurrentUser != null) {
                retmsg.writeStringValue(GARVATRODataModel.Instance.CurrentUser.ToString()); //Username
              } else {
                retmsg.writeStringValue(""); //Username
              }
              retmsg.writeBoolValue(GARVATRODataModel.Instance.ViewIsInTraining); //ViewIsInTraining
              retmsg.writeBoolValue(GARVATRODataModel.Instance.TrainingValues.InTraining); //IsInTraining
              // The count goes first so the receiver knows how many menu entries follow.
              retmsg.writeIntValue(currentMenuItems.Length); //Menuitem-Count
              for (int i = 0; i < currentMenuItems.Length; i++) {
                retmsg.writeIntValue((int)currentMenuItems[i]); //Menuitems
              }
              retmsg.writeIntValue(GARVATRODataModel.Instance.GraphViewScale); //GraphScale
              // A fixed 8 is always sent in this field; nothing in this class changes it.
              retmsg.writeIntValue(8); //ModeFeatures
              // Each capability flag is combined with ViewIsInTraining, so outside a training view
              // the remote is told it cannot change the camera, gear, brake, speed or program
              // values, whatever the stored per-client setting.
              retmsg.writeBoolValue(CanChangeCamera && GARVATRODataModel.Instance.ViewIsInTraining); //CanChangeCamera
              retmsg.writeIntValue(GARVATRODataModel.Instance.CurrentCamera); //currentCamera
              Dictionary<int, string> cameras = GARVATRODataModel.Instance.Cameras;
              // Cameras are sent as a count followed by key and name pairs in dictionary
              // enumeration order.
              retmsg.writeIntValue(cameras.Count);
              foreach (KeyValuePair<int, string> kvp in cameras) {
                retmsg.writeIntValue(kvp.Key);
                retmsg.writeStringValue(kvp.Value);
              }
              // These gear, brake, speed and program-value fields come from the client entry
              // itself, filled in by the Set* methods below, so two clients bound to different
              // devices in studio mode can receive different values.
              retmsg.writeBoolValue(c.CanSetGear && GARVATRODataModel.Instance.ViewIsInTraining); //CanSetCurrentGear
              retmsg.writeIntValue(c.MinGear); //MinGear
              retmsg.writeIntValue(c.MaxGear); //MaxGear
              retmsg.writeIntValue(c.CurGear); //CurGear
              retmsg.writeBoolValue(c.HasGearPanels); //HasGearPanels
              retmsg.writeBoolValue(c.CanSetAutoGear && GARVATRODataModel.Instance.ViewIsInTraining); //CanSetAutoGear
              retmsg.writeIntValue(c.MinAutoGear); //MinAutoGear
              retmsg.writeIntValue(c.MaxAutoGear); //MaxAutoGear
              retmsg.writeIntValue(c.CurAutoGear); //CurAutoGear
              retmsg.writeBoolValue(c.CanSetBrakeLevel && GARVATRODataModel.Instance.ViewIsInTraining); //CanSetBrakeLevel
              retmsg.writeIntValue(c.MinBrakeLevel); //MinBrakeLevel
              retmsg.writeIntValue(c.MaxBrakeLevel); //MaxBrakeLevel
              retmsg.writeIntValue(c.CurBrakeLevel); //CurBrakeLevel
              retmsg.writeBoolValue(c.CanSetSpeed && GARVATRODataModel.Instance.ViewIsInTraining); //CanSetSpeed
              retmsg.writeDoubleValue(c.MinSpeed); //MinSpeed
              retmsg.writeDoubleValue(c.MaxSpeed); //MaxSpeed
              retmsg.writeDoubleValue(c.CurSpeed); //CurSpeed
              retmsg.writeBoolValue(c.CanChangeProgramValue1 && GARVATRODataModel.Instance.ViewIsInTraining); //CanChangeProgramValue1
              retmsg.writeIntValue((int)c.ProgramValueKey1); //ProgramValueKey1
              retmsg.writeBoolValue(c.CanChangeProgramValue2 && GARVATRODataModel.Instance.ViewIsInTraining); //CanChangeProgramValue2
              retmsg.writeIntValue((int)c.ProgramValueKey2); //ProgramValueKey2
              // Each direction symbol falls back to 0 when the key panel mapper has no active
              // object.
              retmsg.writeIntValue(GARVATRODataModel.Instance.KeyPanelMapper.ActiveObject != null ? (int)GARVATRODataModel.Instance.KeyPanelMapper.ActiveObject.SymbolLeft : 0); //Left
              retmsg.writeIntValue(GARVATRODataModel.Instance.KeyPanelMapper.ActiveObject != null ? (int)GARVATRODataModel.Instance.KeyPanelMapper.ActiveObject.SymbolRight : 0); //Right
              retmsg.writeIntValue(GARVATRODataModel.Instance.KeyPanelMapper.ActiveObject != null ? (int)GARVATRODataModel.Instance.KeyPanelMapper.ActiveObject.SymbolUp : 0); //Up
              retmsg.writeIntValue(GARVATRODataModel.Instance.KeyPanelMapper.ActiveObject != null ? (int)GARVATRODataModel.Instance.KeyPanelMapper.ActiveObject.SymbolDown : 0); //Down
              retmsg.writeBoolValue(GARVATRODataModel.Instance.KeyPanelMapper.MinusActive); //MinusActive
              retmsg.writeBoolValue(GARVATRODataModel.Instance.KeyPanelMapper.PlusActive); //PlusActive
              retmsg.writeIntValue((int)GARVATRODataModel.Instance.DevicePanelType); //DeviceKeyType
              // Sent without a label comment, between DeviceKeyType and MyChatUsername; it carries
              // the value of CourseIsTimeBased.
              retmsg.writeBoolValue(courseIsTimeBased);
              retmsg.writeStringValue(myChatUsername); //MyChatUsername
              retmsg.writeBoolValue(hasTeam); //HasTeam

              srv.Send(c.EndPoint, retmsg);
            }
          }
        }
      }
    }

    /// <summary>
    /// Send current trainings data to all connected and paired clients
    /// </summary>
    public void SendTrainingValues(string id) {
      foreach (RemoteClient c in clients) {
        if (c.Paired && c.Connected) {
          if ((id == "") || (id == c.GUID)) {
            //check if client has sent ping request
            if ((DateTime.UtcNow - c.LastPing).TotalSeconds > 30.0) {
              c.Connected = false;
            } else {
              // The device is chosen as in SendStatus, but it is not written into this message.
              DeviceBase device;
              if (GARVATRODataModel.Instance.StudioModus) {
                device = GARVATRODataModel.Instance.getDevice(c.DeviceHandle);
              } else {
                device = GARVATRODataModel.Instance.CurrentDevice;
              }
              BinMsgIOV4 retmsg = new BinMsgIOV4();
              retmsg.initWriter();
              retmsg.writeMessageType((short)RemoteMessageTypes.mtTrainingValues);
              // The count written is the full length of ValueOrder, while entries for which
              // getValue returns null are skipped in the loop below.
              retmsg.writeIntValue(GARVATRODataModel.Instance.TrainingValues.ValueOrder.Count); //ValueOrder-Count
              foreach (ValueKey vk in GARVATRODataModel.Instance.TrainingValues.ValueOrder) {
                TrainingValue tv = GARVATRODataModel.Instance.TrainingValues.getValue(vk);
                if (tv != null) {
                  // Each training value is serialised into its own nested BinMsgIOV4 and then
                  // embedded in the outer message, keeping every value's fields grouped together.
                  BinMsgIOV4 tMsg = new BinMsgIOV4();
                  tMsg.initWriter();
                  tMsg.writeIntValue((int)tv.Key);
                  tMsg.writeStringValue(tv.Caption);
                  tMsg.writeBoolValue(tv.Visible);
                  tMsg.writeStringValue(tv.StartValue);
                  tMsg.writeStringValue(tv.User1.Value);
                  tMsg.writeStringValue(tv.User1.Average);
                  tMsg.writeDoubleValue(tv.User1.DoubleValue);
                  tMsg.writeDoubleValue(tv.User1.DoubleValue2);
                  tMsg.writeBoolValue(tv.User1.Automatic);
                  tMsg.writeBoolValue(tv.User1.HasGearView);
                  tMsg.writeIntValue(tv.User1.BackgroundWarning);
                  tMsg.writeBoolValue(tv.User1.OverMaxLimit);
                  tMsg.writeBoolValue(tv.User1.UnderMinLimit);
                  retmsg.writeBinMsgIOValue(tMsg);
                }
              }
              srv.Send(c.EndPoint, retmsg);
            }
          }
        }
      }
    }

    public void AcceptClient(string id) {
      // Accepting only works while discovery is active; otherwise the request is ignored and no
      // reply is sent.
      if (discoveryActive) {
        foreach (RemoteClient c in clients) {
          if (c.GUID == id) {
            BinMsgIOV4 retmsg = new BinMsgIOV4();
            retmsg.initWriter();
            retmsg.writeMessageType((short)RemoteMessageTypes.mtAccepted);
            retmsg.writeStringValue(myID);
            // Pairing does not make the client connected; it still has to send mtLogin before it
            // receives status or training data.
            c.Paired = true;
            srv.Send(c.EndPoint, retmsg);
            // The new pairing is written to disk at once, and break ends the loop after the first
            // matching GUID.
            SaveConfig();
            break;
          }
        }
      }
    }

    public void RejectClient(string id) {
      if (discoveryActive) {
        foreach (RemoteClient c in clients) {
          if (c.GUID == id) {
            BinMsgIOV4 retmsg = new BinMsgIOV4();
            retmsg.initWriter();
            retmsg.writeMessageType((short)RemoteMessageTypes.mtReject);
            retmsg.writeStringValue(myID);
            srv.Send(c.EndPoint, retmsg);
            // Removing the entry and breaking right away means the foreach enumerator is never
            // advanced after the list changed, so no collection-modified exception is raised.
            clients.Remove(c);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Outside studio mode the device handle is ignored and every client gets the values; in studio
    /// mode only the first client whose handle matches is updated. For example, with clients on
    /// handles 1 and 2, SetGear(2, ...) in studio mode touches only the second.
    /// </summary>
    public void SetGear(int deviceHandle, bool canSet, int min, int max, int cur, bool hasGearPanels) {
      foreach (RemoteClient c in clients) {
        if ((c.DeviceHandle == deviceHandle) || (!GARVATRODataModel.Instance.StudioModus)) {
          c.CanSetGear = canSet;
          c.MinGear = min;
          c.MaxGear = max;
          c.CurGear = cur;
          c.HasGearPanels = hasGearPanels;
          if (GARVATRODataModel.Instance.StudioModus) break;
        }
      }
    }

    /// <summary>
    /// Same matching rule as SetGear, but it changes only the current gear and then pushes status
    /// to every connected client.
    /// </summary>
    public void SetCurrentGear(int deviceHandle, int cur) {
      foreach (RemoteClient c in clients) {
        if ((c.DeviceHandle == deviceHandle) || (!GARVATRODataModel.Instance.StudioModus)) {
          c.CurGear = cur;
          if (GARVATRODataModel.Instance.StudioModus) break;
        }
      }
      SendStatus();
    }

    /// <summary>
    /// Stores brake limits under the same handle-matching rule; no status is sent, so the remote
    /// sees the change on the next SendStatus.
    /// </summary>
    public void SetBrakeLevel(int deviceHandle, bool canSet, int min, int max, int cur) {
      foreach (RemoteClient c in clients) {
        if ((c.DeviceHandle == deviceHandle) || (!GARVATRODataModel.Instance.StudioModus)) {
          c.CanSetBrakeLevel = canSet;
          c.MinBrakeLevel = min;
          c.MaxBrakeLevel = max;
          c.CurBrakeLevel = cur;
          if (GARVATRODataModel.Instance.StudioModus) break;
        }
      }
    }

    /// <summary>
    /// Updates only the current brake level and then broadcasts status right away.
    /// </summary>
    public void SetCurrentBrakeLevel(int deviceHandle, int cur) {
      foreach (RemoteClient c in clients) {
        if ((c.DeviceHandle == deviceHandle) || (!GARVATRODataModel.Instance.StudioModus)) {
          c.CurBrakeLevel = cur;
          if (GARVATRODataModel.Instance.StudioModus) break;
        }
      }
      SendStatus();
    }

    /// <summary>
    /// Stores auto-gear limits without sending anything; a later SendStatus carries them.
    /// </summary>
    public void SetAutoGear(int deviceHandle, bool canSet, int min, int max, int cur) {
      foreach (RemoteClient c in clients) {
        if ((c.DeviceHandle == deviceHandle) || (!GARVATRODataModel.Instance.StudioModus)) {
          c.CanSetAutoGear = canSet;
          c.MinAutoGear = min;
          c.MaxAutoGear = max;
          c.CurAutoGear = cur;
          if (GARVATRODataModel.Instance.StudioModus) break;
        }
      }
    }

    /// <summary>
    /// Updates the current auto-gear and broadcasts status immediately.
    /// </summary>
    public void SetCurrentAutoGear(int deviceHandle, int cur) {
      foreach (RemoteClient c in clients) {
        if ((c.DeviceHandle == deviceHandle) || (!GARVATRODataModel.Instance.StudioModus)) {
          c.CurAutoGear = cur;
          if (GARVATRODataModel.Instance.StudioModus) break;
        }
      }
      SendStatus();
    }

    /// <summary>
    /// Speed values are doubles and are sent as doubles in SendStatus; this method only stores
    /// them.
    /// </summary>
    public void SetSpeed(int deviceHandle, bool canSet, double min, double max, double cur) {
      foreach (RemoteClient c in clients) {
        if ((c.DeviceHandle == deviceHandle) || (!GARVATRODataModel.Instance.StudioModus)) {
          c.CanSetSpeed = canSet;
          c.MinSpeed = min;
          c.MaxSpeed = max;
          c.CurSpeed = cur;
          if (GARVATRODataModel.Instance.StudioModus) break;
        }
      }
    }

    /// <summary>
    /// Updates only the current speed, then pushes status to all connected clients.
    /// </summary>
    public void SetCurrentSpeed(int deviceHandle, double cur) {
      foreach (RemoteClient c in clients) {
        if ((c.DeviceHandle == deviceHandle) || (!GARVATRODataModel.Instance.StudioModus)) {
          c.CurSpeed = cur;
          if (GARVATRODataModel.Instance.StudioModus) break;
        }
      }
      SendStatus();
    }

    /// <summary>
    /// Both program-value keys and their change permissions are stored together; the keys are sent
    /// as their integer enum values in SendStatus.
    /// </summary>
    public void SetProgramValue(int deviceHandle, bool canSet1, ValueKey key1, bool canSet2, ValueKey key2) {
      foreach (RemoteClient c in clients) {
        if ((c.DeviceHandle == deviceHandle) || (!GARVATRODataModel.Instance.StudioModus)) {
          c.CanChangeProgramValue1 = canSet1;
          c.ProgramValueKey1 = key1;
          c.CanChangeProgramValue2 = canSet2;
          c.ProgramValueKey2 = key2;
          if (GARVATRODataModel.Instance.StudioModus) break;
        }
      }
    }

    public void SetDeviceHandle(string id, int deviceHandle) {
      foreach (RemoteClient c in clients) {
        // The binding is pushed to that one client and persisted, but SaveConfig writes only GUID,
        // Name and OS, so the device handle itself is not kept in the file.
        if (c.GUID == id) {
          c.DeviceHandle = deviceHandle;
          SendStatus(id);
          SaveConfig();
          break;
        }
      }
    }

    /// <summary>
    /// Unlike SendStatus, this send path does not check LastPing, so it never marks a client
    /// disconnected.
    /// </summary>
    public void SendChatMessage(string id, bool isOwnMsg, byte targetType, long sourceID, string sourceName, string message) {
      foreach (RemoteClient c in clients) {
        if (c.Paired && c.Connected) {
          if ((id == "") || (id == c.GUID)) {
            BinMsgIOV4 retmsg = new BinMsgIOV4();
            retmsg.initWriter();
            retmsg.writeMessageType((short)RemoteMessageTypes.mtChatMessage);
            retmsg.writeBoolValue(isOwnMsg);
            retmsg.writeByteValue(targetType);
            retmsg.writeInt64Value(sourceID);
            retmsg.writeStringValue(sourceName);
            retmsg.writeStringValue(message);
            srv.Send(c.EndPoint, retmsg);
          }
        }
      }
    }

    private List<RaceUser> _raceUsers = null;

    public void SendRaceUsers(string id, List<RaceUser> users) {
      // The list is cached so that a client logging in later gets it replayed from the mtLogin
      // handler.
      _raceUsers = users;
      foreach (RemoteClient c in clients) {
        if (c.Paired && c.Connected) {
          if ((id == "") || (id == c.GUID)) {
            BinMsgIOV4 retmsg = new BinMsgIOV4();
            retmsg.initWriter();
            retmsg.writeMessageType((short)RemoteMessageTypes.mtRaceUsers);
            retmsg.writeIntValue(users.Count);
            foreach (RaceUser user in users) {
              retmsg.writeInt64Value(user.id);
              retmsg.writeStringValue(user.Username);
            }
            srv.Send(c.EndPoint, retmsg);
          }
        }
      }
    }

    public void SendClearChats(string id) {
      // Clearing the cache stops later logins from receiving an outdated race user list.
      _raceUsers = null;
      foreach (RemoteClient c in clients) {
        if (c.Paired && c.Connected) {
          if ((id == "") || (id == c.GUID)) {
            BinMsgIOV4 retmsg = new BinMsgIOV4();
            retmsg.initWriter();
            retmsg.writeMessageType((short)RemoteMessageTypes.mtClearChats);
            srv.Send(c.EndPoint, retmsg);
          }
        }
      }
    }

    private void recievedUDPMessage(UDPService sender, IIPEndPoint endpoint, BinMsgIOV4 msg) {
      // Rewinds the message before reading, so the type and payload are read from the start no
      // matter what was read before.
      msg.reset();
      RemoteMessageTypes msgType = (RemoteMessageTypes)msg.getMessageType();
      switch (msgType) {

        // Discovery is answered regardless of discoveryActive, with this host's ID, its name and
        // the fixed value 20518.
        case RemoteMessageTypes.mtDiscovery: {
            BinMsgIOV4 retmsg = new BinMsgIOV4();
            retmsg.initWriter();
            retmsg.writeMessageType((short)RemoteMessageTypes.mtDiscoveryAck);
            retmsg.writeStringValue(myID);
            retmsg.writeStringValue(myName);
            retmsg.writeIntValue(20518);
            srv.Send(endpoint, retmsg);
            break;
          }

        case RemoteMessageTypes.mtConnect: {
            // Payload order is GUID, name, then OS as an int; it is read only when discovery is
            // active.
            if (discoveryActive) {
              string guid = msg.getStringValue();
              string name = msg.getStringValue();
              RemoteClientOS os = (RemoteClientOS)msg.getIntValue();
              bool alreadyExists = false;
              foreach (RemoteClient c in clients) {
                if (c.GUID == guid) {
                  alreadyExists = true;
                  break;
                }
              }
              // A GUID already in the list, paired or not, is silently ignored, so repeated
              // connect packets do not create duplicates or repeat the notification.
              if (!alreadyExists) {
                RemoteClient c = new RemoteClient();
                c.Connected = false;
                c.Paired = false;
                c.EndPoint = endpoint;
                c.GUID = guid;
                c.Name = name;
                c.OS = os;
                clients.Add(c);
                // The handler runs on the main thread, where the application is expected to call
                // AcceptClient or RejectClient with this GUID.
                if (onNewClientWantConnection != null)
                  Helper.CallDelegateOnMainThread(onNewClientWantConnection, guid, name);
              }
            }
            else {
              BinMsgIOV4 retmsg = new BinMsgIOV4();
              retmsg.initWriter();
              retmsg.writeMessageType((short)RemoteMessageTypes.mtNotAccepted);
              retmsg.writeStringValue(myID);
              srv.Send(endpoint, retmsg);
            }
            break;
          }

        case RemoteMessageTypes.mtLogin: {
            string guid = msg.getStringValue();
            bool found = false;
            // Only the first entry with the GUID is checked; an unpaired match stops the search
            // and leads to mtNotPaired.
            foreach (RemoteClient c in clients) {
              if (c.GUID == guid) {
                if (c.Paired) {
                  found = true;
                  c.Connected = true;
                  // The endpoint is refreshed on every login, so a client that reconnects from a
                  // new address receives later sends there.
                  c.EndPoint = endpoint;
                  c.LastPing = DateTime.UtcNow;
                  break;
                }
                else {
                  break;
                }
              }
            }
            if (!found) {
              BinMsgIOV4 retmsg = new BinMsgIOV4();
              retmsg.initWriter();
              retmsg.writeMessageType((short)RemoteMessageTypes.mtNotPaired);
              srv.Send(endpoint, retmsg);
            }
            else {
              BinMsgIOV4 retmsg = new BinMsgIOV4();
              retmsg.initWriter();
              retmsg.writeMessageType((short)RemoteMessageTypes.mtLoginAccepted);
              // The same fixed value 20518 as in the discovery reply follows the acceptance type.
              retmsg.writeIntValue(20518);
              srv.Send(endpoint, retmsg);
              // Status goes to every connected client, not only the one that just logged in,
              // followed by the cached race users if any.
              SendStatus();
              if (_raceUsers != null) {
                SendRaceUsers("", _raceUsers);
              }
            }
            break;
          }

        case RemoteMessageTypes.mtLogout: {
            string guid = msg.getStringValue();
            bool found = false;
            foreach (RemoteClient c in clients) {
              if (c.GUID == guid) {
                if (c.Paired) {
                  found = true;
                  // Logout only clears Connected; the client stays paired and in the list, so it
                  // can log in again without new pairing.
                  c.Connected = false;
                  break;
                }
                else {
                  break;
                }
              }
            }
            if (!found) {
              BinMsgIOV4 retmsg = new BinMsgIOV4();
              retmsg.initWriter();
              retmsg.writeMessageType((short)RemoteMessageTypes.mtNotLoggedIn);
              srv.Send(endpoint, retmsg);
            }
            else {
              BinMsgIOV4 retmsg = new BinMsgIOV4();
              retmsg.initWriter();
              retmsg.writeMessageType((short)RemoteMessageTypes.mtLogoutAccepted);
              srv.Send(endpoint, retmsg);
            }
            break;
          }

        case RemoteMessageTypes.mtExecuteMenu: {
            string guid = msg.getStringValue();
            MenuItemTypes menuItem = (MenuItemTypes)msg.getIntValue();
            foreach (RemoteClient c in clients) {
              if (c.GUID == guid) {
                // Requests from unknown, unpaired or disconnected clients are dropped without a
                // reply; a valid one refreshes LastPing, which keeps the client within the
                // 30-second window.
                if (c.Paired && c.Connected) {
                  c.LastPing = DateTime.UtcNow;
                  if (onExecuteAction != null) {
                    Helper.CallDelegateOnMainThread(onExecuteAction, menuItem);
                  }
                }
                break;
              }
            }
            break;
          }

        case RemoteMessageTypes.mtUserAction: {
            string guid = msg.getStringValue();
            UserActions action = (UserActions)msg.getIntValue();
            foreach (RemoteClient c in clients) {
              if (c.GUID == guid) {
                if (c.Paired && c.Connected) {
                  c.LastPing = DateTime.UtcNow;
                  if (onUserAction != null) {
                    // The client's DeviceHandle is passed along so the handler knows which device
                    // the action is meant for in studio mode.
                    Helper.CallDelegateOnMainThread(onUserAction, c.DeviceHandle, action);
                  }
                }
                break;
              }
            }
            break;
          }

        case RemoteMessageTypes.mtPanelCommand: {
            string guid = msg.getStringValue();
            RemotePanelCommands cmd = (RemotePanelCommands)msg.getIntValue();
            // Each panel command carries a key state, and it is passed to the KeyPanelMapper
            // together with the client's device handle.
            bool keyState = msg.getBoolValue();
            foreach (RemoteClient c in clients) {
              if (c.GUID == guid) {
                if (c.Paired && c.Connected) {
                  c.LastPing = DateTime.UtcNow;
                  switch (cmd) {
                    case RemotePanelCommands.rpcLeft: {
                        GARVATRODataModel.Instance.KeyPanelMapper.remoteLeft(keyState, c.DeviceHandle);
                        break;
                      }
                    case RemotePanelCommands.rpcRight: {
                        GARVATRODataModel.Instance.KeyPanelMapper.remoteRight(keyState, c.DeviceHandle);
                        break;
                      }
                    case RemotePanelCommands.rpcDown: {
                        GARVATRODataModel.Instance.KeyPanelMapper.remoteDown(keyState, c.DeviceHandle);
                        break;
                      }
                    case RemotePanelCommands.rpcUp: {
                        GARVATRODataModel.Instance.KeyPanelMapper.remoteUp(keyState, c.DeviceHandle);
                        break;
                      }
                    case RemotePanelCommands.rpcMinus: {
                        GARVATRODataModel.Instance.KeyPanelMapper.remoteMinus(keyState, c.DeviceHandle);
                        break;
                      }
                    case RemotePanelCommands.rpcPlus: {
                        GARVATRODataModel.Instance.KeyPanelMapper.remotePlus(keyState, c.DeviceHandle);
                        break;
                      }
                  }
                }
                break;
              }
            }
            break;
          }

        case RemoteMessageTypes.mtPing: {
            string guid = msg.getStringValue();
            foreach (RemoteClient c in clients) {
              if (c.GUID == guid) {
                // A pong is sent only to clients that are both paired and connected; others get no
                // answer, so the remote can infer it needs to log in again.
                if (c.Paired && c.Connected) {
                  c.LastPing = DateTime.UtcNow;
                  BinMsgIOV4 retmsg = new BinMsgIOV4();
                  retmsg.initWriter();
                  retmsg.writeMessageType((short)RemoteMessageTypes.mtPong);
                  srv.Send(endpoint, retmsg);
                }
                break;
              }
            }
            break;
          }

        case RemoteMessageTypes.mtChatMessage: {
            string id = msg.getStringValue();
            foreach (RemoteClient c in clients) {
              // The message fields are read only after a matching paired and connected client is
              // found; the handler gets target type, source ID and text but not the sender's GUID.
              if ((c.GUID == id) && c.Paired && c.Connected) {
                c.LastPing = DateTime.UtcNow;
                sbyte targetType = (sbyte)msg.getByteValue();
                long sourceID = msg.getInt64Value();
                string messageText = msg.getStringValue();
                if (onChatMessage != null) {
                  Helper.CallDelegateOnMainThread(onChatMessage, targetType, sourceID, messageText);
                }
              }
            }
            break;
          }

        // Unknown message types are ignored without a reply.
        default:
          break;
      }
    }
  }
}
