/*
 * Wraps one ANT radio channel on a shared USB device as a slave receiver for a single sender. The
 * manager creates it with a free channel number and its search parameters. Setup then closes,
 * assigns, configures and opens the channel. The library's channelResponse callback drives the
 * Pending and Connected flags, copies the sender's device number from extended messages and
 * forwards broadcast and acknowledged payloads to DataIn subscribers. DataOut and DataOutAck send
 * on the same channel, and Dispose closes it and hands the channel number back to the manager.
 */
using System;
using System.Linq;

using ANT_Managed_Library;
using static ANT_Managed_Library.ANT_ReferenceLibrary;

namespace GARVATRO
{
   public class ANTDevice : GARVATRO.Device.IANTDevice, IDisposable
   {
      /// <summary>
      /// Shared with every other ANTDevice from the same manager. It is null when the manager could
      /// not open the USB device; then Close only clears the flags and Setup does nothing.
      /// </summary>
      private ANT_Device _device;
      /// <summary>
      /// Fetched by the first Setup and kept across later Setup calls. It is null again after
      /// Dispose.
      /// </summary>
      private ANT_Channel _channel;
      private int _channelNumber;

      /// <summary>
      /// True from a successful openChannel until the first data message or a close. A polling
      /// caller can use it to tell a channel still searching from one that is idle.
      /// </summary>
      private Boolean _Pending;
      private Boolean _Connected;
      /// <summary>
      /// Starts as the value to search for and is overwritten from every extended message. After a
      /// search it therefore holds the found sender's number, so later Setup calls target that
      /// sender. It also tags log lines.
      /// </summary>
      private UInt16 _deviceNumber;

      private Byte _deviceType;
      private Byte _transmissionType;
      private UInt16 _channelPeriod;
      /// <summary>
      /// Multicast delegate behind the DataIn event, invoked from the channel response callback.
      /// </summary>
      private GARVATRO.Device.IANT_DataInHandler _DataIn;

      public ANTDevice(ANT_Device dev, int channelNumber)
      {
         _channelNumber = channelNumber;
         _device = dev;
      }

      /// <summary>
      /// Removing the device from the manager frees its channel number for the next CreateDevice.
      /// This step runs even when Setup never fetched a channel.
      /// </summary>
      public void Dispose()
      {
         if (_channel != null)
         {
            Close();
            _channel.channelResponse -= _channel_channelResponse;
            _channel.Dispose();
         }
         _channel = null;
         ANTManager.Instance.RemoveDevice(this);
      }

      public Boolean Pending
      {
         get { return _Pending; }
         private set { _Pending = value; }
      }

      public Boolean Connected
      {
         get { return _Connected; }
         private set { _Connected = value; }
      }

      public int ChannelNumber
      {
         get { return _channelNumber; }
      }

      public UInt16 DeviceNumber
      {
         get { return _deviceNumber; }
         set { _deviceNumber = value; }
      }

      public Byte DeviceType
      {
         get { return _deviceType; }
         set { _deviceType = value; }
      }

      public Byte TransmissionType
      {
         get { return _transmissionType; }
         set { _transmissionType = value; }
      }

      public UInt16 ChannelPeriod
      {
         get { return _channelPeriod; }
         set { _channelPeriod = value; }
      }

      /// <summary>
      /// Both flags are cleared at once, without waiting for EVENT_CHANNEL_CLOSED. closeChannel
      /// waits up to 500 ms for the device, and an exception from it is only logged, never
      /// rethrown.
      /// </summary>
      public void Close()
      {
         if (_device != null)
         {
            try
            {
               if (_channel != null)
                  _channel.closeChannel(500);
            }
            catch (Exception e)
            {
               ANTManager.AntTracer.WriteLine(e.Message);
               WriteLogLine(e.Message);
            }
         }
         Connected = false;
         Pending = false;
      }

      /// <summary>
      /// Any open channel is closed first. The channel is then assigned, given its ID, frequency
      /// and period, and opened, each call waiting up to 500 ms. Pending becomes true only if
      /// openChannel succeeds. If setChannelID returns false, the remaining steps are skipped and
      /// both flags stay false. Exceptions are logged and not rethrown.
      /// </summary>
      public void Setup()
      {
         if (_device != null)
         {
            try
            {
               Close();

               // Subscribing only when the channel is first fetched keeps repeated Setup calls
               // from attaching the handler more than once.
               if (_channel == null)
               {
                  _channel = _device.getChannel(_channelNumber);
                  _channel.channelResponse += _channel_channelResponse;
               }

               // Network 0 is the network whose key ANTManager's constructor sets.
               _channel.assignChannel(ChannelType.BASE_Slave_Receive_0x00, 0);
               // A device number of 0 searches for any device of the type. The second argument,
               // the pairing flag, stays false so senders without pairing set also match.
               if (_channel.setChannelID(DeviceNumber, false, DeviceType, TransmissionType, 500))
               {
                  _channel.setChannelFreq(57, 500);
                  _channel.setChannelPeriod(ChannelPeriod, 500);
                  if (_channel.openChannel(500))
                  {
                     Pending = true;
                     ANTManager.AntTracer.WriteLine("Channel Opened");
                     WriteLogLine("Channel Opened");
                  }
               }
            }
            catch (Exception e)
            {
               ANTManager.AntTracer.WriteLine(e.Message);
               WriteLogLine(e.Message);
            }
         }
      }

      /// <summary>
      /// Runs for every message the library delivers on this channel, in three passes over the same
      /// response. The first pass logs events and updates the flags. The second copies the sender's
      /// device number, and the third forwards payloads to subscribers.
      /// </summary>
      private void _channel_channelResponse(ANT_Response response)
      {
         ANT_Managed_Library.ANT_ReferenceLibrary.ANTMessageID ret;
         ret = (ANT_Managed_Library.ANT_ReferenceLibrary.ANTMessageID)response.responseID;
         switch (ret)
         {
            case ANTMessageID.RESPONSE_EVENT_0x40:
               {
                  switch (response.getChannelEventCode())
                  {
                     case ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01:
                        ANTManager.AntTracer.WriteLine("Search Timeout");
                        WriteLogLine("Search Timeout");
                        break;
                     case ANTEventID.EVENT_RX_FAIL_0x02:
                        ANTManager.AntTracer.WriteLine("Rx Fail");
                        WriteLogLine("Rx Fail");
                        break;
                     case ANTEventID.EVENT_TX_0x03:
                        break;
                     case ANTEventID.EVENT_TRANSFER_RX_FAILED_0x04:
                        ANTManager.AntTracer.WriteLine("Burst receive has failed");
                        WriteLogLine("Burst receive has failed");
                        break;
                     case ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05:
                        ANTManager.AntTracer.WriteLine("Transfer Completed");
                        WriteLogLine("Transfer Completed");
                        break;
                     case ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06:
                        ANTManager.AntTracer.WriteLine("Transfer Failed");
                        WriteLogLine("Transfer Failed");
                        break;
                     case ANTEventID.EVENT_CHANNEL_CLOSED_0x07:
                        ANTManager.AntTracer.WriteLine("Channel " + _channelNumber.ToString() + " Closed");
                        WriteLogLine("Channel " + _channelNumber.ToString() + " Closed");
                        // Unassigning here lets the next Setup assign the channel again. Clearing
                        // both flags is what makes a polling caller such as ANTTest run Setup
                        // again.
                        if (_channel != null)
                        {
                           if (_channel.unassignChannel(500))
                           {
                              ANTManager.AntTracer.WriteLine("Unassigned Channel " + _channelNumber.ToString());
                           }
                        }
                        Connected = false;
                        Pending = false;
                        break;
                     case ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08:
                        ANTManager.AntTracer.WriteLine("Go to Search");
                        WriteLogLine("Go to Search");
                        break;
                     case ANTEventID.EVENT_CHANNEL_COLLISION_0x09:
                        ANTManager.AntTracer.WriteLine("Channel Collision");
                        WriteLogLine("Channel Collision");
                        break;
                     case ANTEventID.EVENT_TRANSFER_TX_START_0x0A:
                        ANTManager.AntTracer.WriteLine("Burst Started");
                        WriteLogLine("Burst Started");
                        break;
                     default:
                        ANTManager.AntTracer.WriteLine("Unhandled Channel Event " + response.getChannelEventCode());
                        WriteLogLine("Unhandled Channel Event " + response.getChannelEventCode());
                        break;
                  }
               }
               break;
            case ANTMessageID.BROADCAST_DATA_0x4E:
            case ANTMessageID.EXT_BROADCAST_DATA_0x5D:
            case ANTMessageID.ACKNOWLEDGED_DATA_0x4F:
            case ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E:
            case ANTMessageID.BURST_DATA_0x50:
            case ANTMessageID.EXT_BURST_DATA_0x5F:
               {
                  // Any data message, burst and extended ones included, counts as a live link and
                  // ends the search state.
                  Connected = true;
                  Pending = false;

                  // The trace line is built in pieces with Write and is finished by the WriteLine
                  // of the payload bytes below.
                  if (response.isExtended())
                  {
                     ANT_ChannelID id = response.getDeviceIDfromExt();
                     ANTManager.AntTracer.Write("Chan ID(" + id.deviceNumber + "," + id.deviceTypeID + "," + id.transmissionTypeID + ") - ", PELLERIX.Trace.Category.lowest);
                  }
                  if (response.responseID == (byte)ANTMessageID.BROADCAST_DATA_0x4E || response.responseID == (byte)ANTMessageID.EXT_BROADCAST_DATA_0x5D)
                     ANTManager.AntTracer.Write("Rx:(" + response.antChannel.ToString() + "): ", PELLERIX.Trace.Category.lowest);
                  else if (response.responseID == (byte)ANTMessageID.ACKNOWLEDGED_DATA_0x4F || response.responseID == (byte)ANTMessageID.EXT_ACKNOWLEDGED_DATA_0x5E)
                     ANTManager.AntTracer.Write("Acked Rx:(" + response.antChannel.ToString() + "): ", PELLERIX.Trace.Category.lowest);
                  else
                     ANTManager.AntTracer.Write("Burst(" + response.getBurstSequenceNumber().ToString("X2") + ") Rx:(" + response.antChannel.ToString() + "): ", PELLERIX.Trace.Category.lowest);
                  ANTManager.AntTracer.WriteLine(BitConverter.ToString(response.getDataPayload()));
                  break;
               }
         default:
               ANTManager.AntTracer.WriteLine("Unknown Message " + response.responseID);
               WriteLogLine("Unknown Message " + response.responseID);
               break;
         }

         // Runs for every extended response, not only data, so DeviceNumber follows whichever
         // sender last appeared in an extended message.
         if (response.isExtended())
         {
            ANT_ChannelID id = response.getDeviceIDfromExt();
            DeviceNumber = id.deviceNumber;
         }

         // Only the plain broadcast and acknowledged IDs reach DataIn. Extended and burst IDs are
         // traced above but not forwarded.
         switch (response.responseID)
         {
            case (byte)ANTMessageID.BROADCAST_DATA_0x4E:
            case (byte)ANTMessageID.ACKNOWLEDGED_DATA_0x4F:
               {
                  // Byte 0 of the message contents is the channel number, so subscribers get only
                  // the bytes after it.
                  byte[] data = response.messageContents.Skip(1).ToArray();
                  if (_DataIn != null)
                     _DataIn(data);
               }
               break;
         }
      }
      
      /// <summary>
      /// Explicit accessors combine delegates into _DataIn; removing a handler that was never added
      /// leaves it unchanged.
      /// </summary>
      public event GARVATRO.Device.IANT_DataInHandler DataIn
      {
         add { _DataIn = _DataIn + value; }
         remove { _DataIn = _DataIn - value; }
      }

      /// <summary>
      /// Returns false when Setup has not fetched a channel yet or the send throws; otherwise it
      /// returns the library's result.
      /// </summary>
      public bool DataOut(byte[] data)
      {
         if (_channel == null)
            return false;

         try
         {
            return _channel.sendBroadcastData(data);
         }
         catch (Exception e)
         {
            ANTManager.AntTracer.WriteLine(e.Message);
            WriteLogLine(e.Message);
         }
         return false;
      }

      /// <summary>
      /// Waits up to 200 ms and returns the library's result cast to int. It returns 0 when there
      /// is no channel or the send throws, and unlike DataOut it reports the exception through the
      /// tracer's Fail.
      /// </summary>
      public int DataOutAck(byte[] data)
      {
         if (this._channel == null)
            return 0;

         try
         {
            return (int)_channel.sendAcknowledgedData(data, (int)200);
         }
         catch (Exception e)
         {
            ANTManager.AntTracer.Fail(e.Message);
            WriteLogLine(e.Message);
         }
         return 0;
      }

      /// <summary>
      /// Goes to the manager's shared log file, prefixed with the current DeviceNumber.
      /// </summary>
      public void WriteLogLine(string line)
      {
         ANTManager.Instance.WriteLogLine(this, line);
      }
   }
}
