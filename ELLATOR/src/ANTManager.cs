/*
 * Owns the one ANT USB device handle and hands out channels on it. The lazily created instance
 * opens the device, enables extended receive messages, logs the USB product and serial strings,
 * subscribes to device-level responses and sets network key 0. If any step fails, ANTPresent stays
 * false. CreateDevice and the sensor factories give each ANTDevice the lowest unused channel
 * number and its search parameters, and RemoveDevice, called from ANTDevice.Dispose, frees that
 * number again. Device-level responses such as reset reasons, versions and configuration errors go
 * to the tracer and a log file, which ANTDevice also writes through WriteLogLine and AntTracer.
 */
using System;
using System.Collections.Generic;

using GARVATRO.Device.ANT;
using ANT_Managed_Library;
using static ANT_Managed_Library.ANT_ReferenceLibrary;

namespace GARVATRO
{
   public class ANTManager
   {
      /// <summary>
      /// Backing field for Instance; it is created on first access and kept after that.
      /// </summary>
      private static ANTManager _instance;

      private ANT_Device _device;
      /// <summary>
      /// Static and reassigned by every constructor run, so AntTracer returns the channel from the
      /// most recent construction.
      /// </summary>
      private static PELLERIX.Trace.TraceChannel antTracer;
      Boolean _AntPresent;
      Win32LogFile logFile;

      public static ANTManager Instance
      {
         get 
         {
            if (_instance == null)
               _instance = new ANTManager();
            return _instance; 
         }
      }

      /// <summary>
      /// Records which channel numbers are taken; an ANTDevice stays in it until its Dispose calls
      /// RemoveDevice.
      /// </summary>
      private List<ANTDevice> _devices = new List<ANTDevice>();
      
      /// <summary>
      /// The log file and tracer are created before the try, so they exist even when no ANT device
      /// opens. _AntPresent is set only after every step succeeds. If the ANT_Device constructor
      /// throws, _device stays null, and devices created later do nothing in Setup. If a later step
      /// throws, _device is kept but ANTPresent is still false.
      /// </summary>
      public ANTManager()
      {
         logFile = new Win32LogFile("ANTLog");
         antTracer = new PELLERIX.Trace.TraceChannel("ANT");
         System.Threading.Thread.Sleep(250);
         try
         {
            _device = new ANT_Device();
            // Extended messages carry the sender's channel ID, which ANTDevice reads to fill in
            // DeviceNumber.
            _device.enableRxExtendedMessages(true, 500);
            ANT_DeviceInfo info = _device.getDeviceUSBInfo();
            antTracer.WriteLine(info.printProductDescription());
            logFile.WriteLine(info.printProductDescription());
            antTracer.WriteLine(info.printSerialString());
            logFile.WriteLine(info.printSerialString());

            _device.deviceResponse += _device_deviceResponse;
            _device.setNetworkKey(0, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 500);

            _AntPresent = true;
         }
         catch (Exception e)
         {
            antTracer.WriteLine(e.Message);
            logFile.WriteLine(e.Message);
         }
      }

      /// <summary>
      /// The log file is released only when the instance is finalized; the class has no Dispose.
      /// </summary>
      ~ANTManager()
      {
         logFile.Dispose();
      }

      /// <summary>
      /// A device whose number has not been learned yet logs as "Device: 0".
      /// </summary>
      public void WriteLogLine(GARVATRO.Device.IANTDevice dev, string line)
      {
         logFile.WriteLine("Device: " + dev.DeviceNumber.ToString() + ": " + line);
      }

      public Boolean ANTPresent
      {
         get { return _AntPresent; }
      }


      static internal PELLERIX.Trace.TraceChannel AntTracer
      {
         get { return ANTManager.antTracer; }
      }

      /// <summary>
      /// Returns the lowest number no device holds, restarting the scan after each clash. With
      /// devices on channels 0 and 2, channel 0 clashes and moves the search to 1, and a full pass
      /// finds no device on 1, so it returns 1. With devices on 0 and 1, it returns 2.
      /// </summary>
      int getFreeChannelNumber()
      {
         int chan = 0;
         Boolean found = true;
         do
         {
            found = true;
            foreach (ANTDevice dev in _devices)
            {
               if (dev.ChannelNumber == chan)
               {
                  found = false;
                  chan++;
                  break;
               }
            }
         } while (!found);
         return chan;
      }

      public ANTDevice CreateDevice()
      {
         // The number is chosen before the device is added, so back-to-back creations get
         // different channels.
         ANTDevice dev = new ANTDevice(_device, getFreeChannelNumber());
         _devices.Add(dev);
         return dev;
      }

      /// <summary>
      /// Each factory only stores parameters; nothing reaches the radio until Setup. The default
      /// deviceNumber of 0 is passed unchanged to setChannelID.
      /// </summary>
      public ANTDevice CreateFECDevice(UInt16 deviceNumber = 0)
      {
         ANTDevice dev = CreateDevice();
         dev.DeviceNumber = deviceNumber;
         dev.DeviceType = (Byte)DeviceType.FEC_0x11;
         dev.TransmissionType = 0x05;
         // 0x2000 is 8192, passed as-is to setChannelPeriod. The other factories use 0x1F86
         // (8070), 0x1FB6 (8118) and 0x1FA6 (8102).
         dev.ChannelPeriod = 0x2000;
         return dev;
      }

      public ANTDevice CreateHRDevice(UInt16 deviceNumber = 0)
      {
         ANTDevice dev = CreateDevice();
         dev.DeviceNumber = deviceNumber;
         dev.DeviceType = (Byte)DeviceType.HRM_0x78;
         dev.TransmissionType = 0x00;
         dev.ChannelPeriod = 0x1F86;
         return dev;
      }

      public ANTDevice CreateSPDDevice(UInt16 deviceNumber = 0)
      {
         ANTDevice dev = CreateDevice();
         dev.DeviceNumber = deviceNumber;
         dev.DeviceType = (Byte)DeviceType.SPDD_0x7B;
         dev.TransmissionType = 0x00;
         dev.ChannelPeriod = 0x1FB6;
         return dev;
      }

      public ANTDevice CreateCADDevice(UInt16 deviceNumber = 0)
      {
         ANTDevice dev = CreateDevice();
         dev.DeviceNumber = deviceNumber;
         dev.DeviceType = (Byte)DeviceType.CADD_0x7A;
         dev.TransmissionType = 0x00;
         dev.ChannelPeriod = 0x1FA6;
         return dev;
      }

      /// <summary>
      /// Frees the device's channel number for getFreeChannelNumber. An unknown device leaves the
      /// list unchanged.
      /// </summary>
      public void RemoveDevice(ANTDevice dev)
      {
         _devices.Remove(dev);
      }

      /// <summary>
      /// Handles responses for the whole USB device rather than one channel. Top-level message IDs
      /// other than startup, version and response events are ignored.
      /// </summary>
      private void _device_deviceResponse(ANT_Response response)
      {
         ANT_Managed_Library.ANT_ReferenceLibrary.ANTMessageID ret;
         ret = (ANT_Managed_Library.ANT_ReferenceLibrary.ANTMessageID)response.responseID;

         switch (ret)
         {
            case ANTMessageID.STARTUP_MESG_0x6F:
               {
                  antTracer.Write("RESET Complete, reason: ", PELLERIX.Trace.Category.lowest);
                  string reason = "RESET Complete, reason: ";
                  // Each test checks for equality with one code, so 0x00 logs "RESET_POR". A byte
                  // with several reason bits set matches none of the tests and logs only the
                  // prefix; the tracer's prefix is then never finished with a line.
                  Byte param = response.messageContents[0];

                  if (param == (byte)StartupMessage.RESET_POR_0x00)
                  {
                     antTracer.WriteLine("RESET_POR");
                     reason += "RESET_POR";
                  }
                  if (param == (byte)StartupMessage.RESET_SUSPEND_0x80)
                  {
                     antTracer.WriteLine("RESET_SUSPEND");
                     reason += "RESET_SUSPEND";
                  }
                  if (param == (byte)StartupMessage.RESET_SYNC_0x40)
                  {
                     antTracer.WriteLine("RESET_SYNC");
                     reason += "RESET_SYNC";
                  }
                  if (param == (byte)StartupMessage.RESET_CMD_0x20)
                  {
                     antTracer.WriteLine("RESET_CMD");
                     reason += "RESET_CMD";
                  }
                  if (param == (byte)StartupMessage.RESET_RST_0x01)
                  {
                     antTracer.WriteLine("RESET_RST");
                     reason += "RESET_RST";
                  }
                  if (param == (byte)StartupMessage.RESET_WDT_0x02)
                  {
                     antTracer.WriteLine("RESET_WDT");
                     reason += "RESET_WDT";
                  }
                  logFile.WriteLine(reason);
               }
               break;
            case ANTMessageID.VERSION_0x3E:
               // The whole message contents are read as ASCII text.
               antTracer.WriteLine("VERSION: " + new System.Text.ASCIIEncoding().GetString(response.messageContents));
               logFile.WriteLine("VERSION: " + new System.Text.ASCIIEncoding().GetString(response.messageContents));
               break;
            case ANTMessageID.RESPONSE_EVENT_0x40:
               // For a response event, getMessageID gives the command being answered, and the
               // event code gives the outcome.
               ret = (ANT_Managed_Library.ANT_ReferenceLibrary.ANTMessageID)response.getMessageID();
               switch (ret)
               {
                  case ANTMessageID.CLOSE_CHANNEL_0x4C:
                     // A close sent to a channel that is not open is only traced; the channel is
                     // not unassigned here.
                     if (response.getChannelEventCode() == ANTEventID.CHANNEL_IN_WRONG_STATE_0x15)
                     {
                        antTracer.WriteLine("Channel is already closed");
                        antTracer.WriteLine("Unassigning Channel...");
                     }
                     break;
                  case ANTMessageID.SET_NETWORK_KEY_0x46:
                  case ANTMessageID.ASSIGN_CHANNEL_0x42:
                  case ANTMessageID.CHANNEL_ID_0x51:
                  case ANTMessageID.OPEN_CHANNEL_0x4B:
                  case ANTMessageID.CHANNEL_MESG_PERIOD_0x43:
                  case ANTMessageID.UNASSIGN_CHANNEL_0x41:
                  case ANTMessageID.CHANNEL_RADIO_FREQ_0x45:
                     // Configuration commands are silent on success, and any error code is logged
                     // with the command it answers.
                     if (response.getChannelEventCode() != ANTEventID.RESPONSE_NO_ERROR_0x00)
                     {
                        antTracer.WriteLine(String.Format("Error {0} configuring {1}", response.getChannelEventCode(), response.getMessageID()));
                        logFile.WriteLine(String.Format("Error {0} configuring {1}", response.getChannelEventCode(), response.getMessageID()));
                     }
                     break;

                  case ANTMessageID.ENABLE_EXT_RX_MESGS_0x66:
                     // INVALID_MESSAGE is reported as the feature being unsupported; other
                     // non-zero codes are treated as ordinary errors.
                     if (response.getChannelEventCode() == ANTEventID.INVALID_MESSAGE_0x28)
                     {
                        antTracer.WriteLine("Extended messages not supported in this ANT product");
                        logFile.WriteLine("Extended messages not supported in this ANT product");
                     }
                     else if (response.getChannelEventCode() != ANTEventID.RESPONSE_NO_ERROR_0x00)
                     {
                        antTracer.WriteLine(String.Format("Error {0} configuring {1}", response.getChannelEventCode(), response.getMessageID()));
                        logFile.WriteLine(String.Format("Error {0} configuring {1}", response.getChannelEventCode(), response.getMessageID()));
                     }
                     else
                     {
                        antTracer.WriteLine("Extended messages enabled");
                        logFile.WriteLine("Extended messages enabled");
                     }
                     break;
                  case ANTMessageID.REQUEST_0x4D:
                     if (response.getChannelEventCode() == ANTEventID.INVALID_MESSAGE_0x28)
                     {
                        antTracer.WriteLine("Requested message not supported in this ANT product");
                        logFile.WriteLine("Requested message not supported in this ANT product");
                     }
                     break;
                  default:
                     antTracer.WriteLine("Unhandled response " + response.getChannelEventCode() + " to message " + response.getMessageID());
                     logFile.WriteLine("Unhandled response " + response.getChannelEventCode() + " to message " + response.getMessageID());
                     break;
               }
            break;
         }
      }

   }
}
