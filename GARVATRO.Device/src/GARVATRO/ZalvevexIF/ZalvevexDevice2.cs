/*
 * Drives one exercise device over a Bluetooth or serial link and gives callers a line-based
 * command interface to it. The constructor starts a long-running worker that owns the ports. The
 * worker connects and identifies the device, either with a text "ID" probe or with a packet
 * handshake built on a createMD5 digest. It then either relays queued text commands (GARVATRO
 * mode) or polls the device with numbered packets, keeping training values in fields. WriteFile
 * and ReadFile are the host side: in GARVATRO mode they go through inputQueue and outputQueue to
 * the worker, otherwise WriteFile answers at once from the cached fields. Lighting is cached in
 * displayLevels and displayColors and sent as TI lines or, for EE20R, as grouped packets under
 * packetLock. Firmware updates requested by updateFirmware run on the worker, and Dispose and
 * close stop it by clearing canWork and waiting for working to drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Concurrent;

using GARVATRO.Device;

using PELLERIX.CommonPCL;

namespace GARVATRO.ZalvevexIF
{

    public class ZalvevexDevice2 : IDisposable
    {
        /// <summary>
        /// Handler lists behind the public events. Each is raised through
        /// Helper.CallDelegateOnMainThread only after a null check, so an event with no subscriber
        /// is skipped without error.
        /// </summary>
        private EventHandler dataEvent;
        private EventHandler authenticationEvent;
        private EventHandler initDoneEvent;
        private WheelEvent wheelEvent;
        private KeysEvent keysEvent;
        private UpdateProgressEvent progressEvent;
        private UpdateDoneEvent updateDoneEvent;
        private ByteReadEvent onByteRead;

        /// <summary>
        /// Target power. PW sets it while in CM, RS resets it to 25 and each new connection sets it
        /// to 20. handleSFITRacerS writes it to the device with command 10 whenever the device
        /// reports a different value.
        /// </summary>
        private int _power;
        /// <summary>
        /// Power that follows _power in handleSFITRacerS at up to 20 units per second. A PW jump
        /// therefore shows as a ramp in ST and PW replies and in the energy sum, not as a step.
        /// </summary>
        private double _currentpower;
        private int _rpm;
        private int _pulse;
        /// <summary>
        /// Tick stamp of the last time and energy integration. CM sets it when entering CM, so the
        /// first interval starts there and not at an old value.
        /// </summary>
        private long lastCalculation;
        private double _timeInSeconds;
        /// <summary>
        /// Sum of power times elapsed seconds; the ST, PW, ES1 and ES3 replies report it divided by
        /// 1000 and rounded.
        /// </summary>
        private double _energy;
        private double _speed;
        private double _distance;
        /// <summary>
        /// Device distance at the first reading after RS. RS sets it to -1, and that value tells
        /// handleSFITCoachS to take the next reading as the zero point.
        /// </summary>
        private double _distanceOffset;
        private int _pwm;
        private int _strokes;
        /// <summary>
        /// Same zero-point scheme as _distanceOffset, applied to the stroke counter from command
        /// 224.
        /// </summary>
        private int _strokesOffset;
        private int _lStrokes;
        private int _spm;
        private int _avPower;
        private int _maxPower;
        private int _strokeLength;
        /// <summary>
        /// For EE20R, PW sets this to power / 25 with integer division (PW 110 gives 4).
        /// handleSFITCoachS writes it with command 192 when the device reports another level, and
        /// RS sets it to 1.
        /// </summary>
        private int _brakeLevel;
        private int _displayPower;
        private int _displayRPM;
        private int _selDisplay;    // 0 == left display power, 1 == left display RPM
        private int _displayPulse;
        private bool inCM;
        /// <summary>
        /// The two payload bytes of the last command-80 reply, stored in swapped order; TIKP
        /// returns them as hex.
        /// </summary>
        private byte[] _touchState;
        /// <summary>
        /// True while the device is driven through the line protocol. Queued WriteFile strings then
        /// go to the device as they are, instead of being answered from cached fields.
        /// </summary>
        private bool inGARVATROMode;

        private string _id;
        private int _pv;
        private int _dv;
        private string _ki;
        private string _ca;
        private int _bm;
        private uint _sn;
        /// <summary>
        /// Tick stamps of the last complete response and the last successful write. The watchdog
        /// drops the link when a write waits more than 5 s for a read, or when no read has arrived
        /// for 7 s.
        /// </summary>
        private long _lastRead;
        private long _lastWrite;

        /// <summary>
        /// Host-to-worker command queue, used only in GARVATRO mode. Every new connection replaces
        /// it with a fresh queue, so commands not yet sent are dropped.
        /// </summary>
        private ConcurrentQueue<string> inputQueue;
        /// <summary>
        /// Responses for ReadFile. The worker fills it in GARVATRO mode and WriteFile fills it
        /// directly otherwise; it is also replaced on every new connection.
        /// </summary>
        private ConcurrentQueue<string> outputQueue;
        /// <summary>
        /// Last command relayed in GARVATRO mode; getResponse reads it to decide whether the reply
        /// goes to the log.
        /// </summary>
        private string lastCmd;

        /// <summary>
        /// The write and read helpers use serialPort whenever that object exists, and use btPort
        /// only when serialPort is null.
        /// </summary>
        private ISerialPort serialPort;
        private IBTPort btPort;
        /// <summary>
        /// Index into the port list from Common.getBlueToothPort for the serial fallback. It
        /// advances on each connect attempt and wraps to 0 once it exceeds the list size plus one.
        /// </summary>
        private int nextConnectionIndex;

        /// <summary>
        /// authenticated, inGARVATROMode and initDone are mostly set and cleared together. The
        /// worker tests them on each pass to choose what to do.
        /// </summary>
        private bool authenticated;
        /// <summary>
        /// Set when the Bluetooth open fails and exposed as ErrorOnOpening; cleared at the start of
        /// every new connect attempt.
        /// </summary>
        private bool errorOpening;
        private bool initDone;

        private Task worker;
        /// <summary>
        /// working and canWork form the stop handshake. Dispose and close clear canWork, then poll
        /// until the worker sets working to false as it exits.
        /// </summary>
        private bool working;
        private bool canWork;

        /// <summary>
        /// Passed to the constructor. When true, an unauthenticated worker first listens up to 10 s
        /// for '?', and the identity queries after packet authentication are skipped.
        /// </summary>
        private bool updateMode;
        /// <summary>
        /// Set by updateFirmware. The worker acts on it while authenticated or in
        /// inkonsistentState, and doTheUpdate clears it on every exit.
        /// </summary>
        private bool doUpdate;
        private string updateFilename;
        private byte[] updateFileBlob;
        private string updateComPort;
        private int progress;

        /// <summary>
        /// Set when the device sent '?' while the worker listened in update mode. It suppresses the
        /// handshake and the read/write watchdog, so the link stays up until the update runs; a new
        /// connection clears it.
        /// </summary>
        private bool inkonsistentState;

        /// <summary>
        /// wheel and keys hold the previous input states and are written through the Wheel and Keys
        /// setters. updateKeyLight compares new values against them but does not store them.
        /// </summary>
        private byte wheel;
        private byte keys;
        private byte panels;
        /// <summary>
        /// When false, traffic for commands starting with TI or KR stays out of the communication
        /// log; the constructor sets it to true.
        /// </summary>
        private bool emitTIKR;
        /// <summary>
        /// okState is the inner-ring state last drawn and nokState the state the worker requests.
        /// The values are 0 after RS, 1 for CM, 2 when rpm is 0 outside state 1, and 3 when rpm is
        /// above 0.
        /// </summary>
        private int okState;
        private int nokState;
        private bool hasLightShow;
        /// <summary>
        /// Forces updateKeyLight to redraw the wheel, key and ring sections once; set when
        /// HasLightShow changes.
        /// </summary>
        private bool resetLight;
        /// <summary>
        /// Tick of the last upper/lower swap in blink state 2; okalt records which side is
        /// currently lit.
        /// </summary>
        private long lastColorChange;
        private bool okalt;
        /// <summary>
        /// Keys whose lights are drawn. Buttons and wheel sectors whose key is not in this list
        /// stay dim or unchanged.
        /// </summary>
        private List<KeyMasks> activeKeys;

        /// <summary>
        /// Last level and color sent or queued for each element. setDisplayLevel and
        /// setDisplayColor skip a call whose value already matches, so these caches decide what
        /// actually goes out.
        /// </summary>
        private Dictionary<DisplayLevelElements, DisplayBrightness> displayLevels;
        private Dictionary<DisplayColorElements, int> displayColors;
        /// <summary>
        /// Dirty flags for the EE20R packet groups; updateDisplay sends each flagged group and then
        /// clears its flag.
        /// </summary>
        private bool keyLevelChanged;
        private bool ringLevelChanged;
        private bool miscLevelChanged;
        private bool ringColorChanged;
        private bool keyColorChanged;

        /// <summary>
        /// Bluetooth address. It is passed to CreateBTPort and Common.getBlueToothPort and attached
        /// to every log entry.
        /// </summary>
        private long _portAddress;

        /// <summary>
        /// Packet framer shared by every packet exchange. It holds a single outgoing and incoming
        /// frame, so only one exchange may use it at a time.
        /// </summary>
        private Packet packet;
        /// <summary>
        /// Held by the worker while it serves EE20R and by updateDisplay, so that packet and port
        /// are used by one thread at a time.
        /// </summary>
        private readonly object packetLock = new object();

        /// <summary>
        /// Set by setStandby. While it is true, the worker closes any open port and sleeps in 1 s
        /// steps.
        /// </summary>
        private bool standby;

        private bool disposed = false;
        /// <summary>
        /// Polls the open port until byte c arrives or wait milliseconds pass; every other byte is
        /// read and dropped. The tick limit is wait * 10000 because one tick is 100 ns, so a 10000
        /// ms wait becomes 100,000,000 ticks. The worker uses it to detect a device that is already
        /// waiting for firmware.
        /// </summary>
        private bool waitForSpecialInChar(int wait, byte c)
        {
            if (btPort != null)
            {
                if (btPort.isOpen())
                {
                    DeviceFactory.Instance.emitCommunicationLog("", _portAddress, false, string.Format("Wait {0} ms for {1}", wait, c));
                }
            }
            if (serialPort != null)
            {
                DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, false, string.Format("Wait {0} ms for {1}", wait, c));
            }
            long ms = DateTime.Now.Ticks;
            byte rd = 0;
            while (DateTime.Now.Ticks - ms < wait * 10000)
            {
                if (readChar(out rd))
                {
                    if (rd == c)
                    {
                        return true;
                    }
                }
                else
                {
                    // Sleeping 1 ms only when no byte was available keeps the poll from spinning
                    // while still draining bursts quickly.
                    DeviceFactory.Platform.Sleep(1);
                }
            }
            return false;
        }

        /// <summary>
        /// Works like waitForSpecialInChar, but on a given port and without sleeping between polls,
        /// and it hands every byte read to OnByteRead. Returns true as soon as c is seen; on
        /// timeout it logs and returns false. doTheUpdate uses it for the '?', '[' and ']' signs.
        /// </summary>
        private bool waitForSerialChar(ISerialPort sport, ref byte c, int wait)
        {
            DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, false, string.Format("Wait {0} ms for {1}", wait, c));
            long ms = DateTime.Now.Ticks;
            byte rd = 0;
            while ((rd != c) && (DateTime.Now.Ticks - ms < wait * 10000))
            {
                if (sport.readChar(out rd))
                {
                    if (onByteRead != null) Helper.CallDelegateOnMainThread(onByteRead, new object[] { rd });
                }
            }
            if (rd == c)
            {
                c = rd;
                DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, false, string.Format("Read {0}", c));
                return true;
            }
            DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, false, string.Format("Timeout"));
            return false;
        }


        /// <summary>
        /// Writes updateFileBlob to the device over its own serial port at 115200 8N1 and reports
        /// through ProgressEvent and OnUpdateDone. The sequence is: wait for '?', send the fixed
        /// 7-byte string, wait for '[', send the blob in 128-byte blocks, then wait for ']'.
        /// Outcomes: 1 for success, -10 port not opened, -11 no '?', -12 no '[', -13 no content,
        /// -14 no ']', -15 write failure or '@' from the device. Every exit clears doUpdate and the
        /// three session flags.
        /// </summary>
        private void doTheUpdate()
        {
            // The update runs on the port named by updateComPort. The worker has already closed
            // its own connection before each call here.
            ISerialPort sport = DeviceFactory.ConnectionInterfaces.CreateSerialPort(updateComPort, 115200, Parity.pNone, 8, StopBits.sbOne);
            sport.setReadTimeout((uint)int.MaxValue);
            uint errVal = 0;
            if (sport.open(out errVal))
            {
                DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, true, "Port opened");
                byte inChar = (byte)'?';
                if (waitForSerialChar(sport, ref inChar, 10000))
                {
                    // Progress steps: 4 after '?', 6 after '[', from 6 up to below 96 during the
                    // blocks, 98 after the tail, and 100 on ']'.
                    progress = 4;
                    if (progressEvent != null) Helper.CallDelegateOnMainThread(progressEvent, new object[] { progress });
                    DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, true, "!#8963#");
                    sport.writeBuf(Encoding.UTF8.GetBytes("!#8963#"), 7);
                    inChar = (byte)'[';
                    if (waitForSerialChar(sport, ref inChar, 10000))
                    {
                        progress = 6;
                        if (progressEvent != null) Helper.CallDelegateOnMainThread(progressEvent, new object[] { progress });
                        byte[] buf = null;
                        if (updateFileBlob != null)
                        {
                            buf = updateFileBlob;
                        }
                        if (buf == null)
                        {
                            sport.close();
                            DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, true, "Update content empty");
                            if (updateDoneEvent != null) Helper.CallDelegateOnMainThread(updateDoneEvent, new object[] { -13 });
                            doUpdate = false;
                            authenticated = false;
                            inGARVATROMode = false;
                            initDone = false;
                            return;
                        }
                        else
                        {
                            int size = buf.Length;
                            DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, true, "Write update to device...");
                            // The blob is split into whole 128-byte blocks plus a tail; 1000 bytes
                            // give fB = 7 and rest = 104.
                            int fB = size / 128;
                            int rest = size % 128;
                            byte[] data = new byte[128];
                            bool errorWrite = false;
                            for (int i = 0; i < fB; i++)
                            {
                                for (int j = 0; j < 128; j++)
                                {
                                    data[j] = buf[i * 128 + j];
                                }
                                if (sport.writeBuf(data, 128))
                                {
                                    // Maps block i of fB onto 6 to 96. With fB = 7, block 3 gives
                                    // (3/7) * 90 = 38.57, truncated to 38, plus 6 = 44. The event
                                    // fires only when this integer changes.
                                    int newp = (int)(((double)i / (double)fB) * 90.0) + 6;
                                    if (newp != progress)
                                    {
                                        progress = newp;
                                        if (progressEvent != null) Helper.CallDelegateOnMainThread(progressEvent, new object[] { progress });
                                    }
                                    // After each block, every waiting byte is drained and echoed
                                    // to OnByteRead. An '@' among them stops the transfer as an
                                    // error sign from the device.
                                    inChar = 0;
                                    while (sport.readChar(out inChar))
                                    {
                                        if (onByteRead != null) Helper.CallDelegateOnMainThread(onByteRead, new object[] { inChar });
                                        if (inChar == '@') break;
                                    }
                                    if (inChar == '@')
                                    {
                                        errorWrite = true;
                                        DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, true, "Error sign from device");
                                        break;
                                    }
                                }
                                else
                                {
                                    errorWrite = true;
                                    DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, true, "Write error");
                                    break;
                                }
                            }
                            if (!errorWrite)
                            {
                                // The tail reuses the start of the 128-byte buffer. Only rest
                                // bytes are written, so the leftover bytes from the last full
                                // block are not sent.
                                if (rest > 0)
                                {
                                    for (int j = 0; j < rest; j++)
                                    {
                                        data[j] = buf[fB * 128 + j];
                                    }
                                    sport.writeBuf(data, rest);
                                }
                                progress = 98;
                                if (progressEvent != null) Helper.CallDelegateOnMainThread(progressEvent, new object[] { progress });
                                inChar = (byte)']';
                                if (waitForSerialChar(sport, ref inChar, 10000))
                                {
                                    progress = 100;
                                    if (progressEvent != null) Helper.CallDelegateOnMainThread(progressEvent, new object[] { progress });
                                    if (updateDoneEvent != null) Helper.CallDelegateOnMainThread(updateDoneEvent, new object[] { 1 });
                                }
                                else
                                {
                                    if (updateDoneEvent != null)
                                    {
                                        DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, true, "End sign not received");
                                        Helper.CallDelegateOnMainThread(updateDoneEvent, new object[] { -14 });
                                    }
                                }
                            }
                            else
                            {
                                if (updateDoneEvent != null)
                                {
                                    DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, true, "Error within update progress");
                                    Helper.CallDelegateOnMainThread(updateDoneEvent, new object[] { -15 });
                                }
                            }
                        }
                    }
                    else
                    {
                        if (updateDoneEvent != null)
                        {
                            DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, true, "Begin sign not received");
                            Helper.CallDelegateOnMainThread(updateDoneEvent, new object[] { -12 });
                        }
                    }
                }
                else
                {
                    if (updateDoneEvent != null)
                    {
                        DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, true, "Device is not in update mode");
                        Helper.CallDelegateOnMainThread(updateDoneEvent, new object[] { -11 });
                    }
                }
                // Closes the update port on the paths that reach here; the -13 path closes it
                // itself before returning.
                sport.close();
            }
            else
            {
                if (updateDoneEvent != null)
                {
                    DeviceFactory.Instance.emitCommunicationLog(sport.getPortName(), 0, true, "no connection to device");
                    Helper.CallDelegateOnMainThread(updateDoneEvent, new object[] { -10 });
                }
            }
            // Clearing the session flags makes the worker treat the device as new on its next
            // pass, starting again from the ID probe.
            doUpdate = false;
            authenticated = false;
            inGARVATROMode = false;
            initDone = false;
        }

        /// <summary>
        /// Overload that logs the received packet.
        /// </summary>
        private byte[] getPacket()
        {
            return getPacket(true);
        }

        /// <summary>
        /// Reads one framed packet within one second in total (10,000,000 ticks). Each byte is fed
        /// to packet.processPacketChar and the results are OR-ed together. Bit 0 means a complete
        /// packet: _lastRead is stamped and packet.getInPacket() is returned. Any other non-zero
        /// result restarts collection within the same deadline. A timeout returns null, which every
        /// caller checks as "no reply".
        /// </summary>
        private byte[] getPacket(bool log)
        {
            byte res = 0;
            // Clears any partial frame from an earlier exchange, so leftover state does not join
            // this packet.
            packet.clear();
            byte b;
            long ms = DateTime.Now.Ticks;
            while (DateTime.Now.Ticks - ms < 10000000)
            {
                res = 0;
                while (DateTime.Now.Ticks - ms < 10000000)
                {
                    if (readChar(out b))
                    {
                        res |= packet.processPacketChar(b);
                    }
                    else
                    {
                        DeviceFactory.Platform.Sleep(1);
                    }
                    if (res != 0) break;
                }
                // Only bit 0 ends the read successfully; other flags fall back to the outer loop
                // with res reset.
                if ((res & 1) == 1)
                {
                    _lastRead = DateTime.Now.Ticks;
                    if (log)
                    {
                        string s = Common.toHex(packet.getInPacket(), 64);
                        DeviceFactory.Instance.emitCommunicationLog(serialPort == null ? "" : serialPort.getPortName(), _portAddress, false, s);
                    }
                    return packet.getInPacket();
                }
            }
            return null;
        }

        /// <summary>
        /// Decodes a UTF-8 string from the payload, which starts at offset 5 after the header. The
        /// count is clamped to the bytes actually present: a 20-byte packet whose length byte says
        /// 30 yields 15 bytes.
        /// </summary>
        private static string readPacketString(byte[] data, int len)
        {
            int count = Math.Min(len, Math.Max(0, data.Length - 5));
            return Encoding.UTF8.GetString(data, 5, count);
        }

        /// <summary>
        /// Collects one text line from the device within 0.4 s (4,000,000 ticks). Bytes beyond 1024
        /// are dropped, but reading continues until '\n'. Only a line ending in '\n' is returned
        /// (newline included), and only then is _lastRead stamped. A timeout returns the empty
        /// string, which the GARVATRO loop treats as a lost reply.
        /// </summary>
        private string getResponse()
        {
            string rtn = "";

            byte[] sb = new byte[1024];
            byte b = 0;
            long ms = DateTime.Now.Ticks;
            int index = 0;
            while (DateTime.Now.Ticks - ms < 4000000)
            {
                if (readChar(out b))
                {
                    if (index < sb.Length)
                    {
                        sb[index] = b;
                        index++;
                    }
                }
                else
                {
                    DeviceFactory.Platform.Sleep(1);
                }
                if (b == '\n')
                {
                    break;
                }
            }
            if (b == '\n')
            {
                rtn = Encoding.UTF8.GetString(sb, 0, index);
                _lastRead = DateTime.Now.Ticks;
            }
            // Replies to TI and KR commands stay out of the log unless emitTIKR is set; with no
            // lastCmd yet, the reply is not logged.
            if (lastCmd != null)
            {
                if (emitTIKR || ((lastCmd.Length >= 2) && ((lastCmd.Substring(0, 2) != "TI") && (lastCmd.Substring(0, 2) != "KR"))))
                {
                    DeviceFactory.Instance.emitCommunicationLog(serialPort == null ? "" : serialPort.getPortName(), _portAddress, false, rtn);
                }
            }
            return rtn;
        }

        /// <summary>
        /// Drains and discards everything waiting on the port, stopping early if the worker is told
        /// to stop. It runs after each GARVATRO batch so that late or extra reply bytes are not
        /// taken as the reply to the next command.
        /// </summary>
        private void clearResponses()
        {
            byte b = 0;
            while (readChar(out b) && canWork) ;
        }

        /// <summary>
        /// Worker loop that owns both ports and the whole device conversation. Each pass does one
        /// of these: parks in standby, opens a connection, authenticates, runs a pending firmware
        /// update, or serves one round of traffic. Every path that loses the device clears
        /// authenticated, inGARVATROMode and initDone together, so the next pass starts the handshake
        /// from scratch.
        /// </summary>
        private void workerExec()
        {
            // working stays true until the ports are closed at the end of this method. canWork is
            // the stop signal that the loop and its inner waits check.
            working = true;
            canWork = true;
            try
            {
                // Sets up the CRC of the shared packet before any frame is built.
                packet.kermit().initCrcKermit();

                // Handshake buffer. Its first two bytes are randomised per attempt and sent
                // together with the digest of the whole 18-byte buffer. The update path later
                // overwrites those two bytes with the ones sent by the device.
                byte[] pw1 = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                byte[] digest = new byte[16];

                // Seeded with the clock ticks truncated to int, so the handshake bytes differ
                // between runs.
                Random r = new Random((int)DateTime.Now.Ticks);
                errorOpening = false;
                while (canWork)
                {
                    // Standby drops the session and the ports once, then idles; leaving standby
                    // lets the next pass reconnect from scratch.
                    if (standby)
                    {
                        if ((btPort != null) || (serialPort != null))
                        {
                            authenticated = false;
                            inGARVATROMode = false;
                            initDone = false;
                            if (btPort != null)
                            {
                                if (btPort.isOpen())
                                {
                                    DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "BT Port closed");
                                }
                                btPort.Dispose();
                            }
                            btPort = null;
                            if (serialPort != null)
                            {
                                DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, "Port closed");
                                serialPort.Dispose();
                            }
                            serialPort = null;
                        }
                        DeviceFactory.Platform.Sleep(1000);
                    }
                    else
                    {
                        // No port object means a fresh connection attempt. Session flags, power,
                        // display caches and queues are reset first.
                        if ((btPort == null) && (serialPort == null))
                        {
                            errorOpening = false;
                            authenticated = false;
                            inGARVATROMode = false;
                            initDone = false;
                            inCM = false;
                            // A new connection starts with target power 20, while the constructor
                            // and RS use 25.
                            _power = 20;
                            inkonsistentState = false;

                            // The caches are preset to the levels and colors assumed for a freshly
                            // connected device. initKeyLight later sends only the elements whose
                            // wanted value differs from these presets.
                            displayColors.Clear();
                            displayLevels.Clear();
                            displayLevels[DisplayLevelElements.Button1] = DisplayBrightness.No;
                            displayLevels[DisplayLevelElements.Button2] = DisplayBrightness.No;
                            displayLevels[DisplayLevelElements.Button3] = DisplayBrightness.No;
                            displayLevels[DisplayLevelElements.Button4] = DisplayBrightness.No;
                            displayLevels[DisplayLevelElements.Button5] = DisplayBrightness.No;
                            displayLevels[DisplayLevelElements.Button6] = DisplayBrightness.No;
                            displayLevels[DisplayLevelElements.Button7] = DisplayBrightness.No;
                            displayLevels[DisplayLevelElements.Button8] = DisplayBrightness.No;
                            displayLevels[DisplayLevelElements.DisplayText] = DisplayBrightness.No;
                            displayLevels[DisplayLevelElements.ExternRingLower] = DisplayBrightness.High;
                            displayLevels[DisplayLevelElements.ExternRingUpper] = DisplayBrightness.High;
                            displayLevels[DisplayLevelElements.InternRingLower] = DisplayBrightness.High;
                            displayLevels[DisplayLevelElements.InternRingUpper] = DisplayBrightness.High;
                            displayLevels[DisplayLevelElements.ElnerioLogo] = DisplayBrightness.Medium;
                            displayColors[DisplayColorElements.ColorKey1] = 0;
                            displayColors[DisplayColorElements.ExternRingLower] = 0;
                            displayColors[DisplayColorElements.ExternRingUpper] = 0;
                            displayColors[DisplayColorElements.InternRingLower] = 0;
                            displayColors[DisplayColorElements.InternRingUpper] = 0;

                            // New queues discard commands and replies left over from the previous
                            // session.
                            inputQueue = new ConcurrentQueue<string>();
                            outputQueue = new ConcurrentQueue<string>();
                            // The Bluetooth port object is created first. The serial fallback
                            // below is tried only when this creation succeeded but the open then
                            // failed.
                            btPort = DeviceFactory.ConnectionInterfaces.CreateBTPort((ulong)_portAddress);
                            if (btPort != null)
                            {
                                // Cycles through the candidate serial ports. With two ports the
                                // index runs 0, 1, 2, 3 and then wraps to 0, so on the passes with
                                // index 2 and 3 the port stays empty and only Bluetooth is tried.
                                List<string> ports = Common.getBlueToothPort(_portAddress);
                                string port = "";
                                if (nextConnectionIndex < ports.Count)
                                {
                                    port = ports[nextConnectionIndex];
                                }
                                nextConnectionIndex++;
                                if (nextConnectionIndex > (ports.Count + 1))
                                {
                                    nextConnectionIndex = 0;
                                }
                                // Starts an asynchronous Bluetooth open and polls every 10 ms
                                // while it is pending and the worker may still run.
                                if ((serialPort == null) || (!serialPort.isOpen()))
                                {
                                    if (serialPort != null)
                                    {
                                        serialPort.Dispose();
                                    }
                                    serialPort = null;
                                    DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "Try to open device...");
                                    btPort.beginOpen();
                                    while (btPort.isPending() && canWork)
                                    {
                                        DeviceFactory.Platform.Sleep(10);
                                    }
                                    // A failed open sets errorOpening and drops the Bluetooth
                                    // object, so that the serial candidate can be tried.
                                    if (!btPort.isOpen())
                                    {
                                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "Failed to open device: " + btPort.LastExceptionMessage);
                                        errorOpening = true;
                                        btPort.Dispose();
                                        btPort = null;
                                    }
                                    else
                                    {
                                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "Device opened");
                                    }
                                }
                                if ((btPort == null) && (port != ""))
                                {
                                    // If the worker was stopped during the Bluetooth wait, it
                                    // leaves the loop here instead of opening a serial port.
                                    if (!canWork)
                                    {
                                        break;
                                    }
                                    DeviceFactory.Instance.emitCommunicationLog(port, _portAddress, true, "Try to open port...");
                                    // Serial fallback at 115200 8N1 with a read timeout of 1000. A
                                    // failed open only logs, and the isOpen check below then takes
                                    // the not-open path.
                                    serialPort = DeviceFactory.ConnectionInterfaces.CreateSerialPort(port, 115200, Parity.pNone, 8, StopBits.sbOne);
                                    serialPort.setReadTimeout(1000);
                                    uint errVal = 0;
                                    if (serialPort.open(out errVal))
                                    {
                                        DeviceFactory.Instance.emitCommunicationLog(port, _portAddress, true, "Port opened");
                                    }
                                    else
                                    {
                                        DeviceFactory.Instance.emitCommunicationLog(port, _portAddress, true, "Failed to open port (" + errVal + ")");
                                    }
                                }
                            }
                        }
                        // The rest of the pass needs an open port. Without one, the session is
                        // torn down and the worker waits 3 s before retrying.
                        if (isOpen())
                        {
                            // A '?' within 10 s marks the device as waiting for firmware.
                            // InitDoneEvent is raised so the host can start an update without any
                            // handshake.
                            if ((!authenticated) && (updateMode) && (!inkonsistentState)) // in updateMode we listen until timeout, if there is a special sign
                            {
                                if (waitForSpecialInChar(10000, (byte)'?'))
                                {
                                    inkonsistentState = true;
                                    if (initDoneEvent != null) Helper.CallDelegateOnMainThread(initDoneEvent, new object[] { this, null });
                                }
                            }

                            // The handshake tries the text protocol first: "ID" is sent up to six
                            // times, each followed by a 0.4 s wait for a line.
                            if ((!authenticated) && (!inkonsistentState))
                            {
                                initDone = false;
                                writeLine("ID");
                                string response = getResponse();

                                if (string.IsNullOrEmpty(response))
                                {
                                    for (int i = 0; i < 5; i++)
                                    {
                                        writeLine("ID");
                                        response = getResponse();
                                        if (!string.IsNullOrEmpty(response))
                                        {
                                            break;
                                        }
                                    }
                                }

                                // Any reply line of four or more characters, newline included,
                                // marks a line-protocol device. It is set authenticated, in
                                // GARVATRO mode and initialised at once, and skips the packet
                                // queries.
                                if ((!string.IsNullOrEmpty(response)) && (response.Length >= 4))
                                {
                                    authenticated = true;
                                    inGARVATROMode = true;
                                    okState = 0;
                                    initDone = true;
                                    _lastRead = DateTime.Now.Ticks;
                                    if (authenticationEvent != null) Helper.CallDelegateOnMainThread(authenticationEvent, new object[] { this, null });
                                    if ((initDone) && (inGARVATROMode) && (initDoneEvent != null))
                                    {
                                        Helper.CallDelegateOnMainThread(initDoneEvent, new object[] { this, null });
                                    }
                                }
                                else
                                {
                                    // Packet handshake: two random bytes and their digest go out
                                    // as the 18-byte payload of command 1, at offsets 5–6 and
                                    // 7–22. Any framed reply within 1 s counts as success.
                                    pw1[0] = (byte)r.Next(0xff);
                                    pw1[1] = (byte)r.Next(0xff);

                                    digest = DeviceFactory.Platform.createMD5(pw1);


                                    packet.createOutPacketHeader(1, 1, 18);
                                    byte[] packetData = packet.getOutPacket();
                                    packetData[5] = pw1[0];
                                    packetData[6] = pw1[1];
                                    for (int i = 0; i < 16; i++)
                                    {
                                        packetData[7 + i] = digest[i];
                                    }
                                    packet.setOutPacket(packetData);
                                    int outLen = 0;
                                    byte[] outData = packet.sendPacket(out outLen);
                                    writeBuf(outData, outLen);
                                    byte[] packetRead = getPacket();
                                    if (packetRead != null)
                                    {
                                        authenticated = true;

                                        // In update mode the identity queries are skipped. The
                                        // session stays authenticated but is neither in GARVATRO
                                        // mode nor initialised.
                                        if (!updateMode)
                                        {
                                            // Command 4 returns the identity string; command 2
                                            // returns a 16-bit value read from offset 5 into _pv.
                                            packet.createOutPacketHeader(4, 1, 0);
                                            outLen = 0;
                                            int len = 0;
                                            outData = packet.sendPacket(out outLen);
                                            writeBuf(outData, outLen);
                                            packetRead = getPacket();
                                            _id = "";
                                            if (packetRead != null)
                                            {
                                                len = packetRead[4];
                                                _id = readPacketString(packetRead, len);
                                            }
                                            packet.createOutPacketHeader(2, 1, 0);
                                            outLen = 0;
                                            len = 0;
                                            outData = packet.sendPacket(out outLen);
                                            writeBuf(outData, outLen);
                                            packetRead = getPacket();
                                            _pv = 0;
                                            if (packetRead != null)
                                            {
                                                len = packetRead[4];
                                                _pv = Common.readInt16(packetRead, 5);
                                                // This block is skipped by devices whose identity
                                                // starts with ER1S or EA1S and whose _pv is below
                                                // 4377, and by any device that gives no reply to
                                                // command 2. Those stay in packet mode and are
                                                // served by handleSFITRacerS.
                                                string tempIDString = (_id != null) && (_id.Length >= 4) ? _id.Substring(0, 4) : "";
                                                if (((tempIDString != "ER1S") && (tempIDString != "EA1S")) || (_pv >= 4377))
                                                {
                                                    // An empty identity is asked for again with command
                                                    // 25. Either way it is cut to five characters, so
                                                    // "EE20R" still compares equal when the device sends
                                                    // more.
                                                    if ((_id == "") || (_id == null))
                                                    {
                                                        packet.createOutPacketHeader(25, 1, 0);
                                                        outLen = 0;
                                                        len = 0;
                                                        outData = packet.sendPacket(out outLen);
                                                        writeBuf(outData, outLen);
                                                        packetRead = getPacket();
                                                        if (packetRead != null)
                                                        {
                                                            _id = "";
                                                            len = packetRead[4];
                                                            _id = readPacketString(packetRead, len);
                                                            if ((_id != "") && (_id.Length > 5))
                                                            {
                                                                _id = _id.Substring(0, 5);
                                                            }
                                                        }
                                                    }
                                                    else if ((_id != "") && (_id.Length > 5))
                                                    {
                                                        _id = _id.Substring(0, 5);
                                                    }
                                                    // After command 90, every device except EE20R is
                                                    // treated as GARVATRO mode and served with text
                                                    // commands. EE20R stays in packet mode, and
                                                    // handleSFITCoachS initialises it on later passes.
                                                    if (_id != "EE20R")
                                                    {
                                                        // init sfit protocol
                                                        packet.createOutPacketHeader(90, 2, 0);
                                                        outLen = 0;
                                                        len = 0;
                                                        outData = packet.sendPacket(out outLen);
                                                        writeBuf(outData, outLen);
                                                        inGARVATROMode = true;
                                                        okState = 0;
                                                        initDone = true;
                                                        initKeyLight();
                                                    }
                                                }
                                            }
                                        }
                                        // AuthenticationEvent fires for any successful packet
                                        // reply. InitDoneEvent fires only when the switch above
                                        // set initDone.
                                        if (authenticationEvent != null) Helper.CallDelegateOnMainThread(authenticationEvent, new object[] { this, null });
                                        if ((initDone) && (inGARVATROMode) && (initDoneEvent != null))
                                        {
                                            Helper.CallDelegateOnMainThread(initDoneEvent, new object[] { this, null });
                                        }
                                    }
                                    else
                                    {
                                        // No reply to the handshake: the session and ports are
                                        // dropped, and the next pass reconnects after 500 ms.
                                        authenticated = false;
                                        inGARVATROMode = false;
                                        initDone = false;
                                        if (btPort != null)
                                        {
                                            if (btPort.isOpen())
                                            {
                                                DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "BT Port closed");
                                            }
                                            btPort.Dispose();
                                        }
                                        btPort = null;

                                        if (serialPort != null)
                                        {
                                            DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, "Port closed");
                                            serialPort.Dispose();
                                        }
                                        serialPort = null;
                                        DeviceFactory.Platform.Sleep(500);
                                    }
                                }
                            }
                            // From here the pass does one of three things: runs a pending update,
                            // relays queued text commands, or polls in packet mode.
                            if (authenticated || inkonsistentState)
                            {
                                if (doUpdate)
                                {
                                    // A line-protocol session cannot take the update directly. The
                                    // link is dropped while doUpdate stays set, so the request is
                                    // picked up again after the reconnect.
                                    if (inGARVATROMode)
                                    {
                                        authenticated = false;
                                        inGARVATROMode = false;
                                        initDone = false;
                                        if (btPort != null)
                                        {
                                            if (btPort.isOpen())
                                            {
                                                DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "BT Port closed");
                                            }
                                            btPort.Dispose();
                                        }
                                        btPort = null;

                                        if (serialPort != null)
                                        {
                                            DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, "Port closed");
                                            serialPort.Dispose();
                                        }
                                        serialPort = null;
                                        DeviceFactory.Platform.Sleep(2000);
                                    }
                                    else if (inkonsistentState)
                                    {
                                        // A device already waiting for firmware needs no entry
                                        // command. The ports are closed and, after 3 s, the blob
                                        // is sent directly.
                                        if (btPort != null)
                                        {
                                            if (btPort.isOpen())
                                            {
                                                DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "BT Port closed");
                                            }
                                            btPort.Dispose();
                                        }
                                        btPort = null;

                                        if (serialPort != null)
                                        {
                                            DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, "Port closed");
                                            serialPort.Dispose();
                                        }
                                        serialPort = null;
                                        DeviceFactory.Platform.Sleep(3000);
                                        progress = 0;
                                        doTheUpdate();
                                    }
                                    else
                                    {
                                        // Packet-mode entry: command 19 is queried. A reply whose
                                        // header byte 2 equals 3 carries two bytes at offsets 5
                                        // and 6, which are sent back with their digest in command
                                        // 19's 18-byte write. After a 3 s wait, closing the ports
                                        // and another 3 s, the transfer starts on updateComPort.
                                        progress = 0;
                                        if (progressEvent != null) Helper.CallDelegateOnMainThread(progressEvent, new object[] { progress });

                                        packet.createOutPacketHeader(19, 1, 0);
                                        int outLen = 0;
                                        byte[] outData = packet.sendPacket(out outLen);
                                        writeBuf(outData, outLen);
                                        byte[] packetRead = getPacket();
                                        if ((packetRead != null) && (packetRead[2] == 3))
                                        {
                                            pw1[0] = packetRead[5];
                                            pw1[1] = packetRead[6];
                                            digest = DeviceFactory.Platform.createMD5(pw1);
                                            packet.createOutPacketHeader(19, 2, 18);
                                            byte[] packetData = packet.getOutPacket();
                                            packetData[5] = pw1[0];
                                            packetData[6] = pw1[1];
                                            for (int i = 0; i < 16; i++)
                                            {
                                                packetData[7 + i] = digest[i];
                                            }
                                            packet.setOutPacket(packetData);
                                            outData = packet.sendPacket(out outLen);
                                            writeBuf(outData, outLen);

                                            progress = 2;
                                            if (progressEvent != null) Helper.CallDelegateOnMainThread(progressEvent, new object[] { progress });

                                            DeviceFactory.Platform.Sleep(3000);
                                            if (btPort != null)
                                            {
                                                if (btPort.isOpen())
                                                {
                                                    DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "BT Port closed");
                                                }
                                                btPort.Dispose();
                                            }
                                            btPort = null;

                                            if (serialPort != null)
                                            {
                                                DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, "Port closed");
                                                serialPort.Dispose();
                                            }
                                            serialPort = null;
                                            DeviceFactory.Platform.Sleep(3000);
                                            doTheUpdate();
                                        }
                                        else
                                        {
                                            // doUpdate is cleared on this path, so command 19 is
                                            // not sent again until a new request.
                                            doUpdate = false;
                                            // -3 reports that command 19 got no usable reply.
                                            if(updateDoneEvent != null) Helper.CallDelegateOnMainThread(updateDoneEvent, new object[] { -3 });
                                        }
                                    }
                                }
                                else if (inGARVATROMode)
                                {
                                    // Relays queued text commands one at a time, waiting for a
                                    // reply line after each. An empty reply ends the batch and
                                    // leaves later commands queued for the next pass.
                                    while ((inputQueue.Count > 0) && canWork)
                                    {
                                        string s;
                                        if (inputQueue.TryDequeue(out s))
                                        {
                                            string resp = "";
                                            lastCmd = s;
                                            if (write(s))
                                            {
                                                resp = getResponse();
                                                if (resp == "")
                                                {
                                                    break;
                                                }
                                                outputQueue.Enqueue(resp);
                                                // With a light show, the worker copies values from
                                                // the relayed replies onto the device's own displays
                                                // and ring state.
                                                if (hasLightShow)
                                                {
                                                    // Exceptions from short command strings or
                                                    // non-numeric fields are swallowed here, so a bad
                                                    // reply does not stop the relay.
                                                    try
                                                    {
                                                        // PW and ST replies are tab-separated. Field 0 is
                                                        // shown as pulse, field 1 as rpm and field 4 as
                                                        // power.
                                                        if ((s.Substring(0, 2) == "PW") || (s.Substring(0, 2) == "ST"))
                                                        {
                                                            int puls = -1;
                                                            int power = -1;
                                                            string[] values = resp.Split('\t');
                                                            if (values.Length >= 5)
                                                            {
                                                                puls = Convert.ToInt32(values[0]);
                                                                power = Convert.ToInt32(values[4]);
                                                                int rpm = Convert.ToInt32(values[1]);
                                                                // rpm 0 requests blink state 2 unless CM's state 1
                                                                // is active; any rpm above 0 requests state 3.
                                                                if ((rpm == 0) && (nokState != 1))
                                                                {
                                                                    nokState = 2;
                                                                }
                                                                else if (rpm > 0)
                                                                {
                                                                    nokState = 3;
                                                                }
                                                                // Each value is redrawn only when it changed. {0,3}
                                                                // right-aligns to three characters, so 75 is sent as
                                                                // " 75".
                                                                if (puls != _displayPulse)
                                                                {
                                                                    setRightDisplay(string.Format("{0,3}", puls));
                                                                    _displayPulse = puls;
                                                                }
                                                                if ((power != _displayPower) && (_selDisplay == 0))
                                                                {
                                                                    setLeftDisplay(string.Format("{0,3}", power));
                                                                    _displayPower = power;
                                                                    // Resetting the other selection's cached value lets
                                                                    // a later switch of _selDisplay redraw that side.
                                                                    _displayRPM = 0;
                                                                }
                                                                if ((rpm != _displayRPM) && (_selDisplay == 1))
                                                                {
                                                                    setLeftDisplay(string.Format("{0,3}", rpm));
                                                                    _displayRPM = rpm;
                                                                    _displayPower = 0;
                                                                }
                                                            }
                                                        }
                                                        else if (s.Substring(0, 2) == "CM")
                                                        {
                                                            // CM lights the control buttons and starts the
                                                            // pulsing ring state; RS below ends it and blanks
                                                            // both three-character displays.
                                                            nokState = 1;
                                                            inCM = true;
                                                            initKeyLight();
                                                        }
                                                        else if (s.Substring(0, 2) == "RS")
                                                        {
                                                            nokState = 0;
                                                            inCM = false;
                                                            initKeyLight();
                                                            setLeftDisplay("   ");
                                                            setRightDisplay("   ");
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    clearResponses();
                                }
                                else if (!inkonsistentState)
                                {
                                    // Packet mode: handleSFITRacerS serves every identity except
                                    // EE20R.
                                    if (_id != "EE20R")
                                    {
                                        handleSFITRacerS();
                                    }
                                    else
                                    {
                                        lock (packetLock) handleSFITCoachS();
                                    }
                                }
                               
                            }
                            // Watchdog: a write left unanswered for more than 5 s (50,000,000
                            // ticks), or no read for more than 7 s (70,000,000), drops the
                            // session. In GARVATRO mode reads only happen for relayed commands, so
                            // the host has to keep commands flowing to hold the link. A device
                            // waiting for firmware is exempt.
                            if ((((_lastWrite > _lastRead) && (DateTime.Now.Ticks - _lastWrite > 50000000)) || (DateTime.Now.Ticks - _lastRead > 70000000)))
                            {
                                if (!inkonsistentState)
                                {
                                    authenticated = false;
                                    inGARVATROMode = false;
                                    initDone = false;
                                    if (btPort != null)
                                    {
                                        if (btPort.isOpen())
                                        {
                                            DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "BT Port closed");
                                        }
                                        btPort.Dispose();
                                    }
                                    btPort = null;
                                    if (serialPort != null)
                                    {
                                        DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, "Port closed");
                                        serialPort.Dispose();
                                    }
                                    serialPort = null;
                                    DeviceFactory.Platform.Sleep(1000);
                                }
                            }
                        }
                        else
                        {
                            // The port was lost between passes: everything is dropped and the
                            // worker retries after 3 s.
                            authenticated = false;
                            inGARVATROMode = false;
                            initDone = false;
                            if (btPort != null)
                            {
                                if (btPort.isOpen())
                                {
                                    DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "BT Port closed");
                                }
                                btPort.Dispose();
                            }
                            btPort = null;
                            if (serialPort != null)
                            {
                                DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, "Port closed");
                                serialPort.Dispose();
                            }
                            serialPort = null;
                            DeviceFactory.Platform.Sleep(3000);
                        }
                        // 10 ms pause between passes; handleSFITRacerS adds its own 100 ms.
                        DeviceFactory.Platform.Sleep(10);
                    }
                }
            }
            catch (Exception e1)
            {
                // Any exception ends the loop. It is traced, the ports below are closed and
                // working drops; this class does not start the worker again.
                DeviceFactory.Platform.TraceWriteLine(e1.Message);
            }
            if ((btPort != null) || (serialPort != null))
            {
                authenticated = false;
                inGARVATROMode = false;
                initDone = false;
                if (btPort != null)
                {
                    if (btPort.isOpen())
                    {
                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "BT Port closed");
                    }
                    btPort.Dispose();
                }
                btPort = null;
                if (serialPort != null)
                {
                    DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, "Port closed");
                    serialPort.Dispose();
                }
                serialPort = null;
            }
            // Lets a waiting Dispose or close continue.
            working = false;
        }

        /// <summary>
        /// Serves packet-mode devices other than EE20R, one round per call. Until initDone it reads
        /// the identity data, sends commands 115 to 118 without reading replies, and sets initDone
        /// only when _pv is positive and both _id and _ki have at least five characters. Otherwise
        /// the whole set is queried again on the next pass. Once initialised, each round reads the
        /// live values, pushes the host's target power if the device differs, integrates time,
        /// distance and energy while in CM, raises DataEvent and waits 100 ms.
        /// </summary>
        private void handleSFITRacerS()
        {
            if (!initDone)
            {
                // Command 2 fills _pv, 3 _dv, 4 _id, 5 _ki, 21 _sn and 126 _ca, each read as a
                // 16-bit value, a 32-bit value or a string starting at offset 5.
                packet.createOutPacketHeader(2, 1, 0);
                int outLen = 0;
                int len = 0;
                byte[] outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                byte[] packetRead = getPacket();
                // Each field is zeroed or emptied before its query, so a missing reply leaves 0 or
                // "" rather than an old value.
                _pv = 0;
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _pv = Common.readInt16(packetRead, 5);
                }

                packet.createOutPacketHeader(3, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                _dv = 0;
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _dv = Common.readInt16(packetRead, 5);
                }

                packet.createOutPacketHeader(4, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                _id = "";
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _id = readPacketString(packetRead, len);
                }

                packet.createOutPacketHeader(5, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                _ki = "";
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _ki = readPacketString(packetRead, len);
                }

                packet.createOutPacketHeader(21, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                _sn = 0;
                if (packetRead != null)
                {
                    len = packetRead[4];
                    // The signed 32-bit read is reinterpreted as unsigned.
                    _sn = (uint)Common.readInt32(packetRead, 5);
                }

                packet.createOutPacketHeader(115, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);

                packet.createOutPacketHeader(116, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);

                packet.createOutPacketHeader(117, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);

                packet.createOutPacketHeader(118, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);


                packet.createOutPacketHeader(126, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                _ca = "";
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _ca = readPacketString(packetRead, len);
                }

                // A device that fails this test is queried again on every pass and gets no data
                // polling until it passes.
                if ((_pv > 0) && (_id != "") && (_id.Length >= 5) && (_ki != "") && (_ki.Length >= 5))
                {
                    initDone = true;
                    if (initDoneEvent != null) Helper.CallDelegateOnMainThread(initDoneEvent, new object[] { this, null });
                }
            }
            if (initDone)
            {
                // Each round reads the values the ST reply reports: command 7 into _bm, 8 pulse, 9
                // rpm, 10 power and 102 _pwm.
                packet.createOutPacketHeader(7, 1, 0);
                int outLen = 0;
                int len = 0;
                byte[] outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                byte[] packetRead = getPacket();
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _bm = Common.readInt16(packetRead, 5);
                }
                // A non-zero value from command 7 is written back as 0. If the read fails, _bm
                // keeps its previous value and decides this step.
                if (_bm != 0)
                {
                    packet.createOutPacketHeader(7, 2, 2);
                    byte[] packetData = packet.getOutPacket();
                    Common.putInt16(ref packetData, 5, 0);
                    packet.setOutPacket(packetData);
                    outLen = 0;
                    outData = packet.sendPacket(out outLen);
                    writeBuf(outData, outLen);
                    packetRead = getPacket();
                    if (packetRead != null)
                    {
                        len = packetRead[4];
                    }
                }
                packet.createOutPacketHeader(8, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _pulse = Common.readInt16(packetRead, 5);
                }

                packet.createOutPacketHeader(9, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _rpm = Common.readInt16(packetRead, 5);
                }
                packet.createOutPacketHeader(10, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                // Starts from _power, so a missing reply counts as a match and nothing is written.
                int power = _power;
                if (packetRead != null)
                {
                    len = packetRead[4];
                    power = Common.readInt16(packetRead, 5);
                }
                if (power != _power)
                {
                    // Writes the host's target set by PW, so the device follows _power and not the
                    // other way round.
                    packet.createOutPacketHeader(10, 2, 2);
                    byte[] packetData = packet.getOutPacket();
                    Common.putInt16(ref packetData, 5, (short)_power);
                    packet.setOutPacket(packetData);
                    outLen = 0;
                    outData = packet.sendPacket(out outLen);
                    writeBuf(outData, outLen);
                }

                packet.createOutPacketHeader(102, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _pwm = Common.readInt16(packetRead, 5);
                }

                long tempMS = DateTime.Now.Ticks;
                long timeDiff = tempMS - lastCalculation;
                // The simulation runs only in CM and with rpm above 0. lastCalculation still moves
                // on every round, so time spent stopped is not counted later.
                if (inCM)
                {
                    if (_rpm > 0)
                    {
                        int strokeLength = 4;
                        // Speed is rpm / 60 * 25.5. For example, 90 rpm gives 38.25, which ST
                        // reports as Math.Round(382.5) = 382 under .NET's default rounding to
                        // even.
                        _speed = (_rpm / 60.0) * 25.5;

                        // factor is elapsed seconds (ticks / 10,000,000). Distance grows by speed
                        // / 3.6 per second and energy by _currentpower * 4 per second; at speed
                        // 38.25 for 0.1 s, distance gains about 1.06.
                        double factor = timeDiff / 10000000.0;
                        _timeInSeconds += factor;
                        _distance += (_speed / 3.6) * factor;
                        _energy += (_currentpower * strokeLength) * factor;
                        if (_currentpower != _power)
                        {
                            // Ramps _currentpower toward _power by 20 per second, snapping to the
                            // target when closer than one step. At factor 0.1 the step is 2, so 25
                            // rises to 27, while 99 with target 100 becomes 100.
                            double tempV = (double)20 * factor;
                            if (Math.Abs(_currentpower - (double)_power) < tempV)
                            {
                                _currentpower = (double)_power;
                            }
                            else if (_currentpower < (double)_power)
                            {
                                _currentpower += tempV;
                            }
                            else
                            {
                                _currentpower -= tempV;
                            }
                        }
                    }
                    else
                    {
                        _speed = 0;
                    }
                }
                lastCalculation = tempMS;

                if (dataEvent != null) Helper.CallDelegateOnMainThread(dataEvent, new object[] { this, null });
                // The 100 ms pause paces packet polling for these devices.
                DeviceFactory.Platform.Sleep(100);
            }
        }

        /// <summary>
        /// Serves EE20R in packet mode; the worker calls it while holding packetLock. Until
        /// initDone it reads commands 2, 20, 21 and 23, and sets initDone when _pv is positive and
        /// _ki is non-empty (the five-character _id test holds because the worker only calls this
        /// for "EE20R"). Afterwards every pass polls command 80 without logging, and while in CM it
        /// reads pulse (8) and the training block (224) at most every 0.1 s.
        /// </summary>
        private void handleSFITCoachS()
        {
            if (!initDone)
            {
                packet.createOutPacketHeader(2, 1, 0);
                int outLen = 0;
                int len = 0;
                byte[] outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                byte[] packetRead = getPacket();
                _pv = 0;
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _pv = Common.readInt16(packetRead, 5);
                }


                // EE20R uses command 20 for _ki and 23 for _ca, unlike handleSFITRacerS; command
                // 21 still gives _sn.
                packet.createOutPacketHeader(20, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                _ki = "";
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _ki = readPacketString(packetRead, len);
                }

                packet.createOutPacketHeader(21, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                _sn = 0;
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _sn = (uint)Common.readInt32(packetRead, 5);
                }

                packet.createOutPacketHeader(23, 1, 0);
                outLen = 0;
                len = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen);
                packetRead = getPacket();
                _ca = "";
                if (packetRead != null)
                {
                    len = packetRead[4];
                    _ca = readPacketString(packetRead, len);
                    // NUL padding is stripped, so CA replies carry only the text.
                    _ca = _ca.Replace("\0", "");
                }
                if ((_pv > 0) && (_id != "") && (_id.Length >= 5) && (_ki != ""))
                {
                    initDone = true;
                    if (initDoneEvent != null) Helper.CallDelegateOnMainThread(initDoneEvent, new object[] { this, null });
                    // initKeyLight reaches updateDisplay, which takes packetLock again. Monitor
                    // locks are re-entrant, so the worker's own lock does not block that call.
                    initKeyLight();
                }
            }
            if (initDone)
            {
                long ms = DateTime.Now.Ticks;
                long timeDiff = ms - lastCalculation;
                int outLen = 0;
                byte[] outData = null;
                byte[] packetRead = null;

                packet.createOutPacketHeader(80, 1, 0);
                outLen = 0;
                outData = packet.sendPacket(out outLen);
                writeBuf(outData, outLen,false);
                packetRead = getPacket(false);
                // Only a two-byte payload updates _touchState. The bytes are stored swapped:
                // payload byte 5 goes into index 1.
                if ((packetRead != null) && (packetRead[4] == 2))
                {
                    _touchState[1] = packetRead[5];
                    _touchState[0] = packetRead[6];
                }
                // timeDiff is measured from lastCalculation, which only this block updates, so the
                // training block is fetched at most every 0.1 s (1,000,000 ticks) while in CM.
                if ((timeDiff > 1000000) && inCM)
                {
                    packet.createOutPacketHeader(8, 1, 0);
                    outLen = 0;
                    outData = packet.sendPacket(out outLen);
                    writeBuf(outData, outLen);
                    packetRead = getPacket();
                    if (packetRead != null)
                    {
                        int len = packetRead[4];
                        _pulse = Common.readInt16(packetRead, 5);
                    }
                    // Command 224 returns the training block; the fields below are 16-bit values
                    // at fixed payload offsets from 7 to 27.
                    packet.createOutPacketHeader(224, 1, 0);
                    outLen = 0;
                    outData = packet.sendPacket(out outLen);
                    writeBuf(outData, outLen);
                    packetRead = getPacket();

                    if (packetRead != null)
                    {
                        int len = packetRead[4];

                        // Stroke count relative to the zero point taken after RS. If the first
                        // reading after RS is 40, the offset becomes 40 and strokes read 0; a
                        // later 45 reads 5.
                        _strokes = Common.readInt16(packetRead, 7);
                        if (_strokesOffset < 0)
                        {
                            _strokesOffset = _strokes;
                        }
                        _strokes -= _strokesOffset;

                        _spm = Common.readInt16(packetRead, 9);
                        _avPower = Common.readInt16(packetRead, 11);
                        _maxPower = Common.readInt16(packetRead, 13);
                        _strokeLength = Common.readInt16(packetRead, 15);
                        // Speed arrives scaled by 1000 and distance in tens. A raw distance of 123
                        // becomes 1230, which ST and ES3 report as Math.Round(12.3) = 12.
                        _speed = ((double)Common.readInt16(packetRead, 17)) / 1000;
                        _rpm = Common.readInt16(packetRead, 19);
                        _distance = ((double)Common.readInt16(packetRead, 21)) * 10;
                        if (_distanceOffset < 0)
                        {
                            _distanceOffset = _distance;
                        }
                        _distance -= _distanceOffset;
                        _lStrokes = _strokes;
                        int nBrakeLevel = Common.readInt16(packetRead, 27);
                        // When the device reports a brake level other than the host's, the host's
                        // level is written back with command 192 as a single byte.
                        if (nBrakeLevel != _brakeLevel)
                        {
                            packet.createOutPacketHeader(192, 2, 2);
                            byte[] packetData = packet.getOutPacket();
                            packetData[5] = (byte)_brakeLevel;
                            packet.setOutPacket(packetData);
                            outLen = 0;
                            outData = packet.sendPacket(out outLen);
                            writeBuf(outData, outLen);
                        }
                        // Time and energy use a fresh timestamp; energy grows by _avPower * 6 per
                        // second while speed is above 0.
                        ms = DateTime.Now.Ticks;
                        timeDiff = ms - lastCalculation;
                        if (inCM && (_speed > 0))
                        {
                            double factor = timeDiff / 10000000.0;
                            _timeInSeconds += factor;
                            _energy += (_avPower * 6) * factor;
                        }
                        lastCalculation = ms;
                        if (dataEvent != null) Helper.CallDelegateOnMainThread(dataEvent, new object[] { this, null });
                    }
                }
            }
        }

        /// <summary>
        /// Sends a text line on serialPort if that object exists, otherwise on btPort. A non-null
        /// but closed serialPort returns false without trying Bluetooth. Success stamps _lastWrite
        /// for the watchdog, and TI and KR lines stay out of the log unless emitTIKR is set.
        /// </summary>
        private bool writeLine(string line)
        {
            if (serialPort != null)
            {
                if (serialPort.isOpen())
                {
                    if (emitTIKR || ((line.Length >= 2) && ((line.Substring(0, 2) != "TI") && (line.Substring(0, 2) != "KR"))))
                    {
                        DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, line);
                    }
                    if (serialPort.writeLine(line))
                    {
                        _lastWrite = DateTime.Now.Ticks;
                        return true;
                    }
                }
            }
            else if (btPort != null)
            {
                if (btPort.isOpen())
                {
                    if (emitTIKR || ((line.Length >= 2) && ((line.Substring(0, 2) != "TI") && (line.Substring(0, 2) != "KR"))))
                    {
                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, line);
                    }
                    if (btPort.writeLine(line))
                    {
                        _lastWrite = DateTime.Now.Ticks;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same routing, logging and _lastWrite stamping as writeLine, but through the ports' write
        /// call; the GARVATRO relay uses it for queued host strings.
        /// </summary>
        private bool write(string line)
        {
            if (serialPort != null)
            {
                if (serialPort.isOpen())
                {
                    if (emitTIKR || ((line.Length >= 2) && ((line.Substring(0, 2) != "TI") && (line.Substring(0, 2) != "KR"))))
                    {
                        DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, line);
                    }
                    if (serialPort.write(line))
                    {
                        _lastWrite = DateTime.Now.Ticks;
                        return true;
                    }
                }
            }
            else if (btPort != null)
            {
                if (btPort.isOpen())
                {
                    if (emitTIKR || ((line.Length >= 2) && ((line.Substring(0, 2) != "TI") && (line.Substring(0, 2) != "KR"))))
                    {
                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, line);
                    }
                    if (btPort.write(line))
                    {
                        _lastWrite = DateTime.Now.Ticks;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Overload that logs the sent bytes.
        /// </summary>
        private bool writeBuf(byte[] buf, int len)
        {
            return writeBuf(buf, len, true);
        }

        /// <summary>
        /// Sends raw packet bytes with the same port preference as writeLine. Passing log = false
        /// keeps frequent polls such as command 80 out of the hex log.
        /// </summary>
        private bool writeBuf(byte[] buf, int len, bool log)
        {
            if (serialPort != null)
            {
                if (serialPort.isOpen())
                {
                    if (log)
                    {
                        string sq = Common.toHex(buf, len);
                        DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, sq);
                    }
                    if (serialPort.writeBuf(buf, len))
                    {
                        _lastWrite = DateTime.Now.Ticks;
                        return true;
                    }
                }
            }
            else if (btPort != null)
            {
                if (btPort.isOpen())
                {
                    if (log)
                    {
                        string ss = Common.toHex(buf, len);
                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, ss);
                    }
                    if (btPort.writeBuf(buf, len))
                    {
                        _lastWrite = DateTime.Now.Ticks;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads one byte from the active port, with the same preference as the write helpers.
        /// false means nothing was read; c is 0 when no port is open.
        /// </summary>
        private bool readChar(out byte c)
        {
            c = 0;
            if (serialPort != null)
            {
                if (serialPort.isOpen())
                {
                    return serialPort.readChar(out c);
                }
            }
            else if (btPort != null)
            {
                if (btPort.isOpen())
                {
                    return btPort.readChar(out c);
                }
            }
            return false;
        }

        /// <summary>
        /// True when either port is open. Unlike the read and write helpers, it also checks
        /// Bluetooth when a closed serialPort object exists.
        /// </summary>
        private bool isOpen()
        {
            if (serialPort != null)
            {
                if (serialPort.isOpen())
                {
                    return true;
                }
            }
            if (btPort != null)
            {
                if (btPort.isOpen())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Repaints the whole panel from the current state when a light show is on. Text and logo
        /// go to Display and all four ring colors to 0. Inner rings go dark in okState 3 and High
        /// otherwise, and outer rings go High. Each button gets LittleBit when its key is active,
        /// or for buttons 2, 3 and 5 when in CM. Only values that differ from the caches go out,
        /// and for EE20R updateDisplay then sends the changed groups.
        /// </summary>
        internal void initKeyLight()
        {
            if (hasLightShow)
            {
                setDisplayLevel(DisplayLevelElements.DisplayText, DisplayBrightness.Display);
                setDisplayLevel(DisplayLevelElements.ElnerioLogo, DisplayBrightness.Display);
                setDisplayColor(DisplayColorElements.ExternRingUpper, false);
                setDisplayColor(DisplayColorElements.ExternRingLower, false);
                setDisplayColor(DisplayColorElements.InternRingLower, false);
                setDisplayColor(DisplayColorElements.InternRingUpper, false);
                setDisplayLevel(DisplayLevelElements.InternRingLower, okState == 3 ? DisplayBrightness.No : DisplayBrightness.High);
                setDisplayLevel(DisplayLevelElements.InternRingUpper, okState == 3 ? DisplayBrightness.No : DisplayBrightness.High);
                setDisplayLevel(DisplayLevelElements.ExternRingLower, DisplayBrightness.High);
                setDisplayLevel(DisplayLevelElements.ExternRingUpper, DisplayBrightness.High);
                setDisplayLevel(DisplayLevelElements.Button1, activeKeys.Contains(KeyMasks.PulseHold)? DisplayBrightness.LittleBit : DisplayBrightness.No);
                setDisplayLevel(DisplayLevelElements.Button2, inCM ? DisplayBrightness.LittleBit : DisplayBrightness.No);
                setDisplayLevel(DisplayLevelElements.Button3, inCM ? DisplayBrightness.LittleBit : DisplayBrightness.No);
                setDisplayLevel(DisplayLevelElements.Button4, activeKeys.Contains(KeyMasks.Time) ? DisplayBrightness.LittleBit : DisplayBrightness.No);
                setDisplayLevel(DisplayLevelElements.Button5, inCM ? DisplayBrightness.LittleBit : DisplayBrightness.No);
                setDisplayLevel(DisplayLevelElements.Button6, activeKeys.Contains(KeyMasks.Minus) ? DisplayBrightness.LittleBit : DisplayBrightness.No);
                setDisplayLevel(DisplayLevelElements.Button7, activeKeys.Contains(KeyMasks.OK) ? DisplayBrightness.LittleBit : DisplayBrightness.No);
                setDisplayLevel(DisplayLevelElements.Button8, activeKeys.Contains(KeyMasks.Plus) ? DisplayBrightness.LittleBit : DisplayBrightness.No);
                updateDisplay();
            }
        }

        /// <summary>
        /// Turns new wheel and key bytes and the requested ring state into light changes, then
        /// sends them once through updateDisplay. It does not store nwheel or nkeys; the previous
        /// values come from the Wheel and Keys setters. resetLight forces every section to be
        /// redrawn once.
        /// </summary>
        internal void updateKeyLight(byte nwheel, byte nkeys)
        {
            if (!hasLightShow)
            {
                return;
            }
            bool needDisplayUpdate = false;
            if ((nwheel != wheel) || resetLight)
            {
                // The wheel byte selects one of four sectors, each lit only if its direction key
                // is active. Up sets the upper outer ring's alternate color, down the lower one,
                // right and left both, and any other position neither.
                if (activeKeys.Contains(KeyMasks.WheelUp) &&
                        ((nwheel == (byte)WheelMasks.Key1) || (nwheel == (byte)WheelMasks.Key1b) || (nwheel == (byte)WheelMasks.Key2)))
                {
                    setDisplayColor(DisplayColorElements.ExternRingUpper, true);
                    setDisplayColor(DisplayColorElements.ExternRingLower, false);
                }
                else if (activeKeys.Contains(KeyMasks.WheelRight) &&
                            ((nwheel == (byte)WheelMasks.Key3) || (nwheel == (byte)WheelMasks.Key4) || (nwheel == (byte)WheelMasks.Key5)))
                {
                    setDisplayColor(DisplayColorElements.ExternRingUpper, true);
                    setDisplayColor(DisplayColorElements.ExternRingLower, true);
                }
                else if (activeKeys.Contains(KeyMasks.WheelDown) &&
                            ((nwheel == (byte)WheelMasks.Key6) || (nwheel == (byte)WheelMasks.Key7) || (nwheel == (byte)WheelMasks.Key8)))
                {
                    setDisplayColor(DisplayColorElements.ExternRingUpper, false);
                    setDisplayColor(DisplayColorElements.ExternRingLower, true);
                }
                else if (activeKeys.Contains(KeyMasks.WheelLeft) &&
                            ((nwheel == (byte)WheelMasks.Key10) || (nwheel == (byte)WheelMasks.Key11) || (nwheel == (byte)WheelMasks.Key12)))
                {
                    setDisplayColor(DisplayColorElements.ExternRingUpper, true);
                    setDisplayColor(DisplayColorElements.ExternRingLower, true);
                }
                else
                {
                    setDisplayColor(DisplayColorElements.ExternRingUpper, false);
                    setDisplayColor(DisplayColorElements.ExternRingLower, false);
                }
                needDisplayUpdate = true;
            }
            if ((nkeys != keys) || resetLight)
            {
                updateButtonLight(KeyMasks.PulseHold, nkeys, DisplayLevelElements.Button1);
                updateButtonLight(KeyMasks.Time, nkeys, DisplayLevelElements.Button4);
                updateButtonLight(KeyMasks.Minus, nkeys, DisplayLevelElements.Button6);
                updateButtonLight(KeyMasks.OK, nkeys, DisplayLevelElements.Button7);
                updateButtonLight(KeyMasks.Plus, nkeys, DisplayLevelElements.Button8);
                // In CM, a change of the RPM bit selects display 0 and brightens button 2; a
                // change of the Power bit selects display 1 and brightens button 3. The RPM test
                // wins when both changed.
                if (inCM)
                {
                    if ((keys & (int)KeyMasks.RPM) != (nkeys & (int)KeyMasks.RPM))
                    {
                        _selDisplay = 0;
                        setDisplayLevel(DisplayLevelElements.Button2, DisplayBrightness.High);
                        setDisplayLevel(DisplayLevelElements.Button3, DisplayBrightness.Display);
                    }
                    else if ((keys & (int)KeyMasks.Power) != (nkeys & (int)KeyMasks.Power))
                    {
                        _selDisplay = 1;
                        setDisplayLevel(DisplayLevelElements.Button2, DisplayBrightness.Display);
                        setDisplayLevel(DisplayLevelElements.Button3, DisplayBrightness.High);
                    }
                }
                needDisplayUpdate = true;
            }
            // Ring state 1 sets both inner rings to the alternate color. State 2 blinks between
            // upper and lower every 0.5 s (5,000,000 ticks), state 3 darkens them, and 0 shows
            // both High in the normal color. State 2 re-enters on every call so its timer can
            // advance.
            if ((nokState != okState) || (nokState == 2) || resetLight)
            {
                bool switchLight = okalt;
                bool pulseUp = false;
                bool pulseLo = false;
                DisplayBrightness ocolorU = DisplayBrightness.High;
                DisplayBrightness ocolorL = DisplayBrightness.High;
                if (nokState == 1)
                {
                    pulseUp = true;
                    pulseLo = true;
                }
                else if (nokState == 2)
                {
                    // In state 2 with okalt false, a call 0.6 s after the last swap flips to the
                    // upper ring. A call 0.3 s after that changes nothing and sends nothing.
                    if ((DateTime.Now.Ticks - lastColorChange) > 5000000)
                    {
                        switchLight = !switchLight;
                        lastColorChange = DateTime.Now.Ticks;
                    }
                    if (switchLight)
                    {
                        pulseUp = true;
                    }
                    else
                    {
                        pulseLo = true;
                    }
                }
                else if (nokState == 3)
                {
                    ocolorU = DisplayBrightness.No;
                    ocolorL = DisplayBrightness.No;
                }
                // In state 2 the rings are rewritten only when the lit side flips; other states
                // write on every change.
                if ((nokState != 2) || (switchLight != okalt))
                {
                    setDisplayColor(DisplayColorElements.InternRingLower, pulseLo);
                    setDisplayColor(DisplayColorElements.InternRingUpper, pulseUp);
                    setDisplayLevel(DisplayLevelElements.InternRingLower, ocolorL);
                    setDisplayLevel(DisplayLevelElements.InternRingUpper, ocolorU);
                    needDisplayUpdate = true;
                }
                okalt = switchLight;
            }
            okState = nokState;
            resetLight = false;

            if (needDisplayUpdate)
            {
                updateDisplay();
            }
        }

        /// <summary>
        /// Sets a button High while its bit is set in nkeys and LittleBit when it is cleared, but
        /// only if that bit differs from keys and the key is active. For example, a bit clear in
        /// keys and set in nkeys gives High.
        /// </summary>
        internal void updateButtonLight(KeyMasks key, byte nkeys, DisplayLevelElements element)
        {
            if (!hasLightShow)
            {
                return;
            }
            if (((keys & (int)key) != (nkeys & (int)key)) && activeKeys.Contains(key))
            {
                setDisplayLevel(element, ((nkeys & (int)key) != 0) ? DisplayBrightness.High : DisplayBrightness.LittleBit);
            }
        }

        /// <summary>
        /// Only EE20R in packet mode uses this; other devices get each change as a TI line at once.
        /// Each changed group goes out as one packet: buttons 242 (8 bytes), rings 244 (4),
        /// ElnerioLogo and DisplayText 246 (2), ring colors 245 (4), key color 243 (1). NotSet
        /// goes out as No, and any color but 1, including the unset -1, goes out as 0.
        /// </summary>
        internal void updateDisplay()
        {
            // Callers on other threads wait for the worker's pass.
            lock (packetLock)
            if ((_id == "EE20R") && initDone)
            {
                int outLen = 0;

                // Button levels go out in order Button1 to Button8 at payload offsets 5 to 12.
                if (keyLevelChanged)
                {
                    packet.createOutPacketHeader(242, 2, 8);
                    byte[] packetData = packet.getOutPacket();
                    packetData[5] = (byte)(displayLevels[DisplayLevelElements.Button1] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.Button1]);
                    packetData[6] = (byte)(displayLevels[DisplayLevelElements.Button2] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.Button2]);
                    packetData[7] = (byte)(displayLevels[DisplayLevelElements.Button3] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.Button3]);
                    packetData[8] = (byte)(displayLevels[DisplayLevelElements.Button4] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.Button4]);
                    packetData[9] = (byte)(displayLevels[DisplayLevelElements.Button5] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.Button5]);
                    packetData[10] = (byte)(displayLevels[DisplayLevelElements.Button6] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.Button6]);
                    packetData[11] = (byte)(displayLevels[DisplayLevelElements.Button7] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.Button7]);
                    packetData[12] = (byte)(displayLevels[DisplayLevelElements.Button8] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.Button8]);
                    packet.setOutPacket(packetData);
                        outLen = 0;
                    Common.toHex(packetData, 8,true);
                        byte[] outData = packet.sendPacket(out outLen);
                        writeBuf(outData, outLen);
                        // Each flag is cleared once its packet has been handed to writeBuf, so a
                        // group is sent again only after a new change marks it.
                        keyLevelChanged = false;
                    }
                    // Ring levels are ordered outer upper, outer lower, inner upper, inner lower
                    // at offsets 5 to 8; the ring color packet below uses the same order.
                    if (ringLevelChanged)
                    {
                    packet.createOutPacketHeader(244, 2, 4);
                        byte[] packetData = packet.getOutPacket();
                        packetData[5] = (byte)(displayLevels[DisplayLevelElements.ExternRingUpper] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.ExternRingUpper]);
                        packetData[6] = (byte)(displayLevels[DisplayLevelElements.ExternRingLower] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.ExternRingLower]);
                        packetData[7] = (byte)(displayLevels[DisplayLevelElements.InternRingUpper] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.InternRingUpper]);
                        packetData[8] = (byte)(displayLevels[DisplayLevelElements.InternRingLower] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.InternRingLower]);
                    Common.toHex(packetData, 4, true); 
                        packet.setOutPacket(packetData);
                        outLen = 0;
                        byte[] outData = packet.sendPacket(out outLen);
                        writeBuf(outData, outLen);
                        ringLevelChanged = false;
                    }
                    if (miscLevelChanged)
                    {
                    packet.createOutPacketHeader(246, 2, 2);
                        byte[] packetData = packet.getOutPacket();
                        packetData[5] = (byte)(displayLevels[DisplayLevelElements.ElnerioLogo] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.ElnerioLogo]);
                        packetData[6] = (byte)(displayLevels[DisplayLevelElements.DisplayText] == DisplayBrightness.NotSet ? DisplayBrightness.No : displayLevels[DisplayLevelElements.DisplayText]);
                    Common.toHex(packetData, 2, true);
                        packet.setOutPacket(packetData);
                        outLen = 0;
                        byte[] outData = packet.sendPacket(out outLen);
                        writeBuf(outData, outLen);
                        miscLevelChanged = false;
                    }
                    if (ringColorChanged)
                    {
                    packet.createOutPacketHeader(245, 2, 4);
                        byte[] packetData = packet.getOutPacket();
                        packetData[5] = (byte)((displayColors[DisplayColorElements.ExternRingUpper] != 1) ? 0 : 1);
                        packetData[6] = (byte)((displayColors[DisplayColorElements.ExternRingLower] != 1) ? 0 : 1);
                        packetData[7] = (byte)((displayColors[DisplayColorElements.InternRingUpper] != 1) ? 0 : 1);
                        packetData[8] = (byte)((displayColors[DisplayColorElements.InternRingLower] != 1) ? 0 : 1);
                    Common.toHex(packetData, 4, true);
                        packet.setOutPacket(packetData);
                        outLen = 0;
                        byte[] outData = packet.sendPacket(out outLen);
                        writeBuf(outData, outLen);
                        ringColorChanged = false;
                    }
                    if (keyColorChanged)
                    {
                    packet.createOutPacketHeader(243, 2, 1);
                        byte[] packetData = packet.getOutPacket();
                        packetData[5] = (byte)((displayColors[DisplayColorElements.ColorKey1] != 1) ? 0 : 1);
                    Common.toHex(packetData, 1, true);
                    packet.setOutPacket(packetData);
                        outLen = 0;
                        byte[] outData = packet.sendPacket(out outLen);
                        writeBuf(outData, outLen);
                        keyColorChanged = false;
                    }

                }
            }

        /// <summary>
        /// Sets every level to NotSet and every color to -1, so the first light command for each
        /// element is not skipped as a duplicate. Stores updateMode and starts workerExec as a
        /// long-running task, which begins connecting to address at once.
        /// </summary>
        public ZalvevexDevice2(long address, bool updateMode)
        {
            _touchState = new byte[2];
            // TI and KR traffic is logged by default.
            emitTIKR = true;
            inputQueue = new ConcurrentQueue<string>();
            outputQueue = new ConcurrentQueue<string>();
            packet = new Packet();
            activeKeys = new List<KeyMasks>();
            displayLevels = new Dictionary<DisplayLevelElements, DisplayBrightness>();
            displayLevels[DisplayLevelElements.Button1] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.Button2] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.Button3] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.Button4] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.Button5] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.Button6] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.Button7] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.Button8] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.DisplayText] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.ExternRingLower] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.ExternRingUpper] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.InternRingLower] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.InternRingUpper] = DisplayBrightness.NotSet;
            displayLevels[DisplayLevelElements.ElnerioLogo] = DisplayBrightness.NotSet;
            displayColors = new Dictionary<DisplayColorElements, int>();
            displayColors[DisplayColorElements.ColorKey1] = -1;
            displayColors[DisplayColorElements.ExternRingLower] = -1;
            displayColors[DisplayColorElements.ExternRingUpper] = -1;
            displayColors[DisplayColorElements.InternRingLower] = -1;
            displayColors[DisplayColorElements.InternRingUpper] = -1;

            this.updateMode = updateMode;
            doUpdate = false;
            updateFilename = "";
            updateFileBlob = null;
            updateComPort = "";

            inkonsistentState = false;

            btPort = null;
            serialPort = null;
            inGARVATROMode = false;
            authenticated = false;
            initDone = false;
            errorOpening = false;
            hasLightShow = false;
            okState = 0;
            okalt = false;
            lastColorChange = DateTime.Now.Ticks;
            _power = 25;
            _currentpower = 25.0;
            _portAddress = address;
            _displayPulse = 0;
            _displayPower = 0;
            _displayRPM = 0;
            _selDisplay = 0;

            working = false;
            standby = false;
            nextConnectionIndex = 0;
            worker = Task.Factory.StartNew(workerExec, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Raised after each packet-mode poll round that produced fresh values.
        /// </summary>
        public event EventHandler DataEvent
        {
            add { dataEvent += value; }
            remove { dataEvent -= value; }
        }

        /// <summary>
        /// Raised after a successful ID probe or packet handshake.
        /// </summary>
        public event EventHandler AuthenticationEvent
        {
            add { authenticationEvent += value; }
            remove { authenticationEvent -= value; }
        }

        /// <summary>
        /// Raised when initDone becomes true, and also when a device is found waiting for firmware.
        /// </summary>
        public event EventHandler InitDoneEvent
        {
            add { initDoneEvent += value; }
            remove { initDoneEvent -= value; }
        }

        public event WheelEvent OnWheel
        {
            add { wheelEvent += value; }
            remove { wheelEvent -= value; }
        }

        public event KeysEvent OnKeys
        {
            add { keysEvent += value; }
            remove { keysEvent -= value; }
        }

        /// <summary>
        /// Update progress in percent, from 0 to 100.
        /// </summary>
        public event UpdateProgressEvent ProgressEvent
        {
            add { progressEvent += value; }
            remove { progressEvent -= value; }
        }

        /// <summary>
        /// Receives 1 on success or a negative code: -3 from the worker, -10 to -15 from
        /// doTheUpdate.
        /// </summary>
        public event UpdateDoneEvent OnUpdateDone
        {
            add { updateDoneEvent += value; }
            remove { updateDoneEvent -= value; }
        }

        /// <summary>
        /// Receives every byte read from the update port during a firmware transfer.
        /// </summary>
        public event ByteReadEvent OnByteRead
        {
            add { onByteRead += value; }
            remove { onByteRead -= value; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the worker by clearing canWork and polling every 100 ms until working drops, then
        /// closes any port still held. The disposed flag makes repeated calls do nothing, and
        /// packet is released last.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                canWork = false;
                while (working)
                {
                    DeviceFactory.Platform.Sleep(100);
                }
                if (btPort != null)
                {
                    if (btPort.isOpen())
                    {
                        DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "BT Port closed");
                    }
                    btPort.Dispose();
                }
                btPort = null;

                if (serialPort != null)
                {
                    DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, "Port closed");
                    serialPort.Dispose();
                }
                serialPort = null;

                packet = null;
                disposed = true;
            }
        }

        /// <summary>
        /// Stops the worker and closes the ports like Dispose, but leaves the object undisposed.
        /// The worker is not started again, so the instance cannot reconnect afterwards.
        /// </summary>
        public void close()
        {
            canWork = false;
            while (working)
            {
                DeviceFactory.Platform.Sleep(100);
            }
            if (btPort != null)
            {
                if (btPort.isOpen())
                {
                    DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, "BT Port closed");
                }
                btPort.Dispose();
            }
            btPort = null;

            if (serialPort != null)
            {
                DeviceFactory.Instance.emitCommunicationLog(serialPort.getPortName(), _portAddress, true, "Port closed");
                serialPort.Dispose();
            }
            serialPort = null;

            authenticated = false;
            inGARVATROMode = false;
            initDone = false;
        }

        /// <summary>
        /// Takes effect on the worker's next pass: entering standby closes the ports, and leaving
        /// it lets the worker reconnect.
        /// </summary>
        public void setStandby(bool on)
        {
            standby = on;
        }

        /// <summary>
        /// Returns the oldest queued response, or "" when none is waiting. Replies are matched to
        /// commands only by their order.
        /// </summary>
        public string ReadFile()
        {
            string res = "";
            if (outputQueue.Count > 0)
            {
                outputQueue.TryDequeue(out res);
            }
            return res;
        }

        /// <summary>
        /// In GARVATRO mode the string is queued for the worker and its reply appears later through
        /// ReadFile. Otherwise the command is answered at once from cached fields, and exactly one
        /// response is queued per call. That response is the empty string before authentication,
        /// and ERROR when init is not done or the command is unknown.
        /// </summary>
        public void WriteFile(string str)
        {
            if (inGARVATROMode)
            {
                inputQueue.Enqueue(str);
            }
            else
            {
                string response = "";
                if (authenticated)
                {
                    response = "ERROR\r\n";
                }
                string sub2 = "";
                // Commands are matched case-insensitively on their first two, three or four
                // characters. sub3 and sub4 are filled only for strings longer than three and four
                // characters.
                if (str.Length > 2)
                {
                    if (authenticated && initDone)
                {
                    string sub3 = "";
                    string sub4 = "";
                    sub2 = str.Substring(0, 2).ToUpper();
                    if (str.Length > 3)
                        sub3 = str.Substring(0, 3).ToUpper();
                    if (str.Length > 4)
                        sub4 = str.Substring(0, 4).ToUpper();
                    // ID, KI and CA return fixed strings for any device other than EE20R; EE20R
                    // reports its own cached identity values.
                    if (sub2 == "ID")
                    {
                        if (_id == "EE20R")
                        {
                            response = _id + "\r\n";
                        }
                        else
                        {
                            response = "EA1S\r\n";
                        }
                    }
                    else if (sub2 == "KI")
                    {
                        if (_id == "EE20R")
                        {
                            response = _id + "\t" + _ki + "\r\n";
                        }
                        else
                        {
                            response = "EA1S\tRACER S\r\n";
                        }
                    }
                    else if (sub2 == "CA")
                    {
                        if (_id == "EE20R")
                        {
                            response = _ca + "\r\n";
                        }
                        else
                        {
                            response = "07988-700-1001\r\n";
                        }
                    }
                    else if (sub2 == "VE")
                    {
                        // VE formats the high and low byte of _pv as two decimals each: 258
                        // (0x0102) gives "0102".
                        response = (_pv >> 8).ToString("D2") + (_pv & 0xff).ToString("D2") + "\r\n";
                    }
                    else if (sub2 == "SN")
                    {
                        if (_id == "EE20R")
                        {
                            response = _sn.ToString() + "\r\n";
                        }
                        else
                        {
                            response = "ERROR\r\n";
                        }
                    }
                    else if (sub2 == "RS")
                    {
                        // RS resets the training values, sets target power 25 and brake level 1,
                        // and arms both offsets with -1 so handleSFITCoachS takes its next reading
                        // as zero.
                        inCM = false;
                        _power = 25;
                        _distance = 0;
                        _timeInSeconds = 0;
                        _energy = 0;
                        _strokes = 0;
                        _lStrokes = 0;
                        _maxPower = 0;
                        _avPower = 0;
                        _spm = 0;
                        _strokeLength = 0;
                        _brakeLevel = 1;
                        _speed = 0;
                        _distanceOffset = -1;
                        _strokesOffset = -1;
                        response = "ACK\r\n";
                    }
                    else if (sub2 == "CM")
                    {
                        // Entering CM restarts the integration clock; a repeated CM keeps the
                        // clock running.
                        if (!inCM)
                        {
                            lastCalculation = DateTime.Now.Ticks;
                        }
                        inCM = true;
                        response = "ACK\r\n";
                    }
                    else if (sub2 == "ST")
                    {
                        // Time is rounded seconds shown as mm:ss; 125.6 s rounds to 126 and is
                        // shown as "02:06".
                        int tiRounded = (int)Math.Round(_timeInSeconds);
                        string time = (tiRounded / 60).ToString("D2") + ":" + (tiRounded % 60).ToString("D2");
                        // Tab-separated fields: pulse, rpm, speed times 10, distance / 100, target
                        // power as three digits, energy / 1000, time and current power.
                        response = string.Format("{0}\t{1}\t{2:F0}\t{3:F0}\t{4:D3}\t{5:F0}\t{6}\t{7}\r\n", _pulse, _rpm, Math.Round(_speed * 10), Math.Round(_distance / 100),
                                                 _power, Math.Round(_energy / 1000), time, Math.Round(_currentpower));
                    }
                    else if (sub3 == "ES1")
                    {
                        int tiRounded = (int)Math.Round(_timeInSeconds);
                        string time = (tiRounded / 60).ToString("D2") + ":" + (tiRounded % 60).ToString("D2");
                        // ES1 puts three zeros and _pwm in front of the same fields as ST.
                        response = string.Format("0\t0\t0\t{8}\t{0}\t{1}\t{2:F0}\t{3:F0}\t{4:D3}\t{5:F0}\t{6}\t{7}\r\n", _pulse, _rpm, Math.Round(_speed * 10), Math.Round(_distance / 100),
                                                 _power, Math.Round(_energy / 1000), time, Math.Round(_currentpower), _pwm);
                    }
                    else if (sub3 == "ES3")
                    {
                        int tiRounded = (int)Math.Round(_timeInSeconds);
                        string time = (tiRounded / 60).ToString("D2") + ":" + (tiRounded % 60).ToString("D2");
                        // ES3 reports the values from handleSFITCoachS: pulse, _strokes, _spm,
                        // distance / 100, _brakeLevel, _avPower, _maxPower, energy / 1000 and
                        // time.
                        response = string.Format("{0}\t{1}\t{2}\t{3:F0}\t{4}\t{5}\t{6}\t{7:F0}\t{8}\r\n", _pulse, _strokes, _spm, Math.Round(_distance / 100),
                                                 _brakeLevel, _avPower, _maxPower, Math.Round(_energy / 1000), time);
                    }
                    else if (sub2 == "PW")
                    {
                        // PW changes the target only while in CM. For EE20R it also sets
                        // _brakeLevel to power / 25, so "PW 110" gives power 110 and level 4. The
                        // reply has the same layout as ST.
                        if (_id == "EE20R")
                        {
                            if (inCM)
                            {
                                string power = str.Substring(2);
                                int lPower = 0;
                                if (int.TryParse(power.Trim(), out lPower))
                                {
                                    _brakeLevel = lPower / 25;
                                    _power = lPower;
                                }
                            }
                        }
                        else
                        {
                            if (inCM)
                            {
                                string power = str.Substring(2);
                                int lPower = 0;
                                if (int.TryParse(power.Trim(), out lPower))
                                {
                                    _power = lPower;
                                }
                            }
                        }
                        int tiRounded = (int)Math.Round(_timeInSeconds);
                        string time = (tiRounded / 60).ToString("D2") + ":" + (tiRounded % 60).ToString("D2");
                        response = string.Format("{0}\t{1}\t{2:F0}\t{3:F0}\t{4:D3}\t{5:F0}\t{6}\t{7}\r\n", _pulse, _rpm, Math.Round(_speed * 10), Math.Round(_distance / 100),
                                                 _power, Math.Round(_energy / 1000), time, Math.Round(_currentpower));
                    }
                    else if (sub2 == "BR")
                    {
                        // BR is acknowledged without changing any state.
                        response = "ACK\r\n";
                    }
                    else if (sub4 == "TIKP")
                    {
                        // TIKP returns the two touch bytes from command 80 as hex.
                        response = Common.toHex(_touchState, 2, false) + "\r\n";
                    }
                    else
                    {
                        response = "ERROR\r\n";
                    }
                }
                }
                // A blank field, such as an empty _ca, produces only the line ending and is
                // reported as ERROR.
                if (response == "\r\n")
                {
                    response = "ERROR\r\n";
                }
                // The log line leaves out the last two characters of the response.
                if ((response.Length > 2) && ((sub2 != "TI")))
                {
                    DeviceFactory.Instance.emitCommunicationLog("", _portAddress, true, sub2 + " > " + response.Substring(0, response.Length - 2));
                }
                outputQueue.Enqueue(response);
            }
        }

        /// <summary>
        /// Reads the file and records the request; the worker runs it on a later pass and reports
        /// through ProgressEvent and OnUpdateDone. Accepted only while connected, and only with
        /// protocol version 4376 or above or a device already waiting for firmware.
        /// </summary>
        public bool updateFirmware(string firmwareFile, string comPort)
        {
            // File.ReadAllBytes throws for a missing or unreadable file, and that exception
            // reaches the caller before any state changes.
            if (isOpen())
            {
                if ((_pv >= 4376) || inkonsistentState)
                {
                    updateFileBlob = System.IO.File.ReadAllBytes(firmwareFile);
                    updateFilename = firmwareFile;
                    updateComPort = comPort;
                    doUpdate = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same as the file overload, but takes the blob directly; a null blob is refused and
        /// updateFilename is cleared.
        /// </summary>
        public bool updateFirmware(byte[] firmwareFile, string comPort)
        {
            if (firmwareFile != null)
            {
                if (isOpen())
                {
                    if ((_pv >= 4376) || inkonsistentState)
                    {
                        updateFileBlob = firmwareFile;
                        updateFilename = "";
                        updateComPort = comPort;
                        doUpdate = true;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Changes an element's brightness only when _pv is above 4000 or the device is EE20R, and
        /// only with a light show; values equal to the cache are skipped. Other devices get a TI
        /// line at once: Button3 becomes "TIB3" followed by the brightness's integer value. For
        /// EE20R only the group's dirty flag is set for updateDisplay.
        /// </summary>
        public void setDisplayLevel(DisplayLevelElements element, DisplayBrightness brightness)
        {
            if ((_pv > 4000) || (_id == "EE20R"))
            {
                if (hasLightShow)
                {
                    if (displayLevels.ContainsKey(element) && (displayLevels[element] == brightness))
                    {
                        return;
                    }
                    displayLevels[element] = brightness;
                    if (_id != "EE20R")
                    {
                        string te = "TI";
                        switch (element)
                        {
                            case DisplayLevelElements.Button1:
                                te += "B1";
                                break;
                            case DisplayLevelElements.Button2:
                                te += "B2";
                                break;
                            case DisplayLevelElements.Button3:
                                te += "B3";
                                break;
                            case DisplayLevelElements.Button4:
                                te += "B4";
                                break;
                            case DisplayLevelElements.Button5:
                                te += "B5";
                                break;
                            case DisplayLevelElements.Button6:
                                te += "B6";
                                break;
                            case DisplayLevelElements.Button7:
                                te += "B7";
                                break;
                            case DisplayLevelElements.Button8:
                                te += "B8";
                                break;
                            case DisplayLevelElements.DisplayText:
                                te += "DT";
                                break;
                            case DisplayLevelElements.ExternRingLower:
                                te += "LB";
                                break;
                            case DisplayLevelElements.ExternRingUpper:
                                te += "LT";
                                break;
                            case DisplayLevelElements.InternRingLower:
                                te += "LL";
                                break;
                            case DisplayLevelElements.InternRingUpper:
                                te += "LU";
                                break;
                            case DisplayLevelElements.ElnerioLogo:
                                te += "LK";
                                break;
                        }
                        te += ((int)brightness).ToString();
                        writeLine(te);
                    }
                    else
                    {
                        switch (element)
                        {
                            case DisplayLevelElements.Button1:
                                keyLevelChanged = true;
                                break;
                            case DisplayLevelElements.Button2:
                                keyLevelChanged = true;
                                break;
                            case DisplayLevelElements.Button3:
                                keyLevelChanged = true;
                                break;
                            case DisplayLevelElements.Button4:
                                keyLevelChanged = true;
                                break;
                            case DisplayLevelElements.Button5:
                                keyLevelChanged = true;
                                break;
                            case DisplayLevelElements.Button6:
                                keyLevelChanged = true;
                                break;
                            case DisplayLevelElements.Button7:
                                keyLevelChanged = true;
                                break;
                            case DisplayLevelElements.Button8:
                                keyLevelChanged = true;
                                break;
                            case DisplayLevelElements.DisplayText:
                                miscLevelChanged = true;
                                break;
                            case DisplayLevelElements.ExternRingLower:
                                ringLevelChanged = true;
                                break;
                            case DisplayLevelElements.ExternRingUpper:
                                ringLevelChanged = true;
                                break;
                            case DisplayLevelElements.InternRingLower:
                                ringLevelChanged = true;
                                break;
                            case DisplayLevelElements.InternRingUpper:
                                ringLevelChanged = true;
                                break;
                            case DisplayLevelElements.ElnerioLogo:
                                miscLevelChanged = true;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same gating and caching as setDisplayLevel, for the alternate-color flag stored as 1 or
        /// 0; InternRingUpper with true sends "TICU1". After a reconnect the worker presets colors
        /// to 0, so a call with false is skipped until a true has been sent.
        /// </summary>
        public void setDisplayColor(DisplayColorElements element, bool alternateColor)
        {
            if ((_pv > 4000) || (_id == "EE20R"))
            {
                if (hasLightShow)
                {
                    if (displayColors.ContainsKey(element))
                    {
                        if (displayColors[element] == (alternateColor ? 1 : 0))
                        {
                            return;
                        }
                    }
                    displayColors[element] = alternateColor ? 1 : 0;
                    if (_id != "EE20R")
                    {
                        string te = "TI";
                        switch (element)
                        {
                            case DisplayColorElements.ColorKey1:
                                te += "C1";
                                break;
                            case DisplayColorElements.ExternRingLower:
                                te += "CB";
                                break;
                            case DisplayColorElements.ExternRingUpper:
                                te += "CT";
                                break;
                            case DisplayColorElements.InternRingLower:
                                te += "CL";
                                break;
                            case DisplayColorElements.InternRingUpper:
                                te += "CU";
                                break;
                        }
                        te += alternateColor ? "1" : "0";
                        writeLine(te);
                    }
                    else
                    {
                        switch (element)
                        {
                            case DisplayColorElements.ColorKey1:
                                keyColorChanged = true;
                                break;
                            case DisplayColorElements.ExternRingLower:
                                ringColorChanged = true;
                                break;
                            case DisplayColorElements.ExternRingUpper:
                                ringColorChanged = true;
                                break;
                            case DisplayColorElements.InternRingLower:
                                ringColorChanged = true;
                                break;
                            case DisplayColorElements.InternRingUpper:
                                ringColorChanged = true;
                                break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Maps a character to an index into LETTER.Charset: digits give 0 to 9, space gives 10,
        /// and the listed letters follow. I, B, S and O reuse the indices of 1, 8, 5 and 0. Every
        /// unlisted byte, including the 0 of an empty slot, maps to 10 like a space.
        /// </summary>
        private int charToIndex(byte c)
        {
            switch ((char)c)
            {
                case '0':
                    return 0;
                case '1':
                    return 1;
                case '2':
                    return 2;
                case '3':
                    return 3;
                case '4':
                    return 4;
                case '5':
                    return 5;
                case '6':
                    return 6;
                case '7':
                    return 7;
                case '8':
                    return 8;
                case '9':
                    return 9;
                case ' ':
                    return 10;
                case 'P':
                    return 11;
                case 'F':
                    return 12;
                case 'n':
                    return 13;
                case 't':
                    return 14;
                case 'o':
                    return 15;
                case 'b':
                    return 16;
                case 'c':
                    return 17;
                case 'd':
                    return 18;
                case 'h':
                    return 19;
                case 'i':
                    return 20;
                case 'r':
                    return 21;
                case 'u':
                    return 22;
                case 'A':
                    return 23;
                case 'C':
                    return 24;
                case 'E':
                    return 25;
                case 'H':
                    return 26;
                case 'J':
                    return 27;
                case 'L':
                    return 28;
                case 'N':
                    return 29;
                case 'U':
                    return 30;
                case 'Y':
                    return 31;
                case 'I':
                    return 1;
                case 'B':
                    return 8;
                case 'S':
                    return 5;
                case 'O':
                    return 0;
                default:
                    return 10;
            }
        }

        /// <summary>
        /// Writes three TIL lines, one per digit position. The decimal point is added by OR-ing 1
        /// into the pattern, and the result is appended as a number. Requires _pv above 4000 and a
        /// light show.
        /// </summary>
        public void setLeftDisplay(byte c1, bool p1, byte c2, bool p2, byte c3, bool p3)
        {
            if ((_pv > 4000) && hasLightShow)
            {
                writeLine("TIL1" + (LETTER.Charset[charToIndex(c1)] | (p1 ? 1 : 0)));
                writeLine("TIL2" + (LETTER.Charset[charToIndex(c2)] | (p2 ? 1 : 0)));
                writeLine("TIL3" + (LETTER.Charset[charToIndex(c3)] | (p3 ? 1 : 0)));
            }
        }

        /// <summary>
        /// Right-hand counterpart of the method above, sending TIR lines.
        /// </summary>
        public void setRightDisplay(byte c1, bool p1, byte c2, bool p2, byte c3, bool p3)
        {
            if ((_pv > 4000) && hasLightShow)
            {
                writeLine("TIR1" + (LETTER.Charset[charToIndex(c1)] | (p1 ? 1 : 0)));
                writeLine("TIR2" + (LETTER.Charset[charToIndex(c2)] | (p2 ? 1 : 0)));
                writeLine("TIR3" + (LETTER.Charset[charToIndex(c3)] | (p3 ? 1 : 0)));
            }
        }

        /// <summary>
        /// Packs up to three characters and their decimal points into the three positions. A '.'
        /// sets the point of the character before it, and a leading '.' fills position 1 with a
        /// space. "12.3" gives '1', '2' with a point, '3'; ".5" gives a space with a point, then
        /// '5'. Characters after the third are dropped.
        /// </summary>
        public void setLeftDisplay(string str)
        {
            byte b1 = 0;
            byte b2 = 0;
            byte b3 = 0;
            bool dp1 = false;
            bool dp2 = false;
            bool dp3 = false;
            for (int i = 0; i < str.Length; i++)
            {
                byte b = (byte)str[i];
                if (b == '.')
                {
                    if (b1 == 0)
                    {
                        b1 = (byte)' ';
                        dp1 = true;
                    }
                    else if (b2 == 0)
                    {
                        dp1 = true;
                    }
                    else if (b3 == 0)
                    {
                        dp2 = true;
                    }
                    else
                    {
                        dp3 = true;
                    }
                }
                else
                {
                    if (b1 == 0)
                    {
                        b1 = b;
                    }
                    else if (b2 == 0)
                    {
                        b2 = b;
                    }
                    else if (b3 == 0)
                    {
                        b3 = b;
                    }
                }
            }
            setLeftDisplay(b1, dp1, b2, dp2, b3, dp3);
        }

        /// <summary>
        /// Same packing as setLeftDisplay(string), for the right display.
        /// </summary>
        public void setRightDisplay(string str)
        {
            byte b1 = 0;
            byte b2 = 0;
            byte b3 = 0;
            bool dp1 = false;
            bool dp2 = false;
            bool dp3 = false;
            for (int i = 0; i < str.Length; i++)
            {
                byte b = (byte)str[i];
                if (b == '.')
                {
                    if (b1 == 0)
                    {
                        b1 = (byte)' ';
                        dp1 = true;
                    }
                    else if (b2 == 0)
                    {
                        dp1 = true;
                    }
                    else if (b3 == 0)
                    {
                        dp2 = true;
                    }
                    else
                    {
                        dp3 = true;
                    }
                }
                else
                {
                    if (b1 == 0)
                    {
                        b1 = b;
                    }
                    else if (b2 == 0)
                    {
                        b2 = b;
                    }
                    else if (b3 == 0)
                    {
                        b3 = b;
                    }
                }
            }
            setRightDisplay(b1, dp1, b2, dp2, b3, dp3);
        }

        public bool Authenticated
        {
            get
            {
                return authenticated;
            }
        }

        public bool ErrorOnOpening
        {
            get
            {
                return errorOpening;
            }
        }

        /// <summary>
        /// True after a device waiting for firmware was seen; cleared when the worker opens a new
        /// connection.
        /// </summary>
        public bool InconsistentFirmware
        {
            get { return inkonsistentState; }
        }

        public bool InitDone
        {
            get
            {
                return initDone;
            }
        }

        public bool InGARVATROMode
        {
            get
            {
                return inGARVATROMode;
            }
        }

        /// <summary>
        /// Empty when no Bluetooth port object exists.
        /// </summary>
        public string BTDeviceName
        {
            get
            {
                return btPort == null ? "" : btPort.DeviceName;
            }
        }

        /// <summary>
        /// Previous key byte used by updateKeyLight and updateButtonLight to detect changes.
        /// </summary>
        public byte Keys
        {
            get
            {
                return keys;
            }
            set
            {
                keys = value;
            }
        }

        /// <summary>
        /// Previous wheel byte used by updateKeyLight to detect changes.
        /// </summary>
        public byte Wheel
        {
            get
            {
                return wheel;
            }
            set
            {
                wheel = value;
            }
        }

        public byte Panels
        {
            get
            {
                return panels;
            }
            set
            {
                panels = value;
            }
        }

        /// <summary>
        /// Turning the light show on or off sets resetLight, so the next updateKeyLight redraws
        /// everything. The light methods do nothing while it is false.
        /// </summary>
        public bool HasLightShow
        {
            get
            {
                return hasLightShow;
            }
            set
            {

                if (hasLightShow != value)
                {
                    hasLightShow = value;
                    resetLight = true;
                }
            }
        }

        /// <summary>
        /// Adding a key repaints the panel through initKeyLight; a key already in the list changes
        /// nothing.
        /// </summary>
        public void addActiveKey(KeyMasks key)
        {
            if (!activeKeys.Contains(key))
            {
                activeKeys.Add(key);
                initKeyLight();
            }
        }

        /// <summary>
        /// Removing a key also repaints; a key not in the list changes nothing.
        /// </summary>
        public void removeActiveKey(KeyMasks key)
        {
            if (activeKeys.Contains(key))
            {
                activeKeys.Remove(key);
                initKeyLight();
            }
        }

        public bool isKeyActive(KeyMasks key)
        {
            return activeKeys.Contains(key);
        }

        /// <summary>
        /// Read with command 2 during packet setup; 0 when that reply was missing.
        /// </summary>
        public int ProtocolVersion
        {
            get
            {
                return _pv;
            }
        }

       /// <summary>
       /// Only handleSFITRacerS fills this, from command 3.
       /// </summary>
       public int DeviceVersion
        {
            get
            {
                return _dv;
            }
        }

       /// <summary>
       /// Cut to five characters on the switch path; "EE20R" selects the packet-mode lighting and
       /// the answers given by WriteFile.
       /// </summary>
       public string DeviceID
        {
            get
            {
                return _id;
            }
        }

       public string ELNERIOID
        {
            get
            {
                return _ki;
            }
        }

       public string CA
        {
            get
            {
                return _ca;
            }
        }

       /// <summary>
       /// Filled from command 21 as an unsigned 32-bit value.
       /// </summary>
       public uint SN
        {
            get
            {
                return _sn;
            }
        }


    }
}
