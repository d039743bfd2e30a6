// Stand-in for ANT_Managed_Library.ANT_Device, ANT_Channel, ANT_Response, ANT_DeviceInfo and
// ANT_ChannelID of the Dynastream ANT managed library. No ANT USB stick is ever present: opening
// the stick throws ANT_Exception, as the library does when none is plugged in. A channel holds
// what it is set to and sends nothing.
using System;

namespace ANT_Managed_Library
{
    public class ANT_Exception : Exception
    {
        public ANT_Exception(string message) : base(message)
        {
        }
    }

    public struct ANT_ChannelID
    {
        public ushort deviceNumber;
        public byte deviceTypeID;
        public byte transmissionTypeID;
    }

    public class ANT_DeviceInfo
    {
        public byte[] productDescription = new byte[0];
        public byte[] serialString = new byte[0];

        public string printProductDescription()
        {
            return System.Text.Encoding.ASCII.GetString(productDescription);
        }

        public string printSerialString()
        {
            return System.Text.Encoding.ASCII.GetString(serialString);
        }
    }

    /// <summary>
    /// One message from the stick: its id and contents, the first content byte being the channel.
    /// </summary>
    public class ANT_Response
    {
        public byte responseID;
        public byte antChannel;
        public byte[] messageContents;

        public ANT_Response(byte responseID, byte[] messageContents)
        {
            this.responseID = responseID;
            this.messageContents = messageContents;
            antChannel = (messageContents.Length > 0) ? (byte)(messageContents[0] & 0x1F) : (byte)0;
        }

        /// <summary>
        /// Extended data carries a flag byte 0x80 and the channel ID after the 8 payload bytes.
        /// </summary>
        public bool isExtended()
        {
            return messageContents.Length >= 14 && (messageContents[9] & 0x80) != 0;
        }

        public ANT_ChannelID getDeviceIDfromExt()
        {
            ANT_ChannelID id = new ANT_ChannelID();
            id.deviceNumber = (ushort)(messageContents[10] | (messageContents[11] << 8));
            id.deviceTypeID = messageContents[12];
            id.transmissionTypeID = messageContents[13];
            return id;
        }

        public byte[] getDataPayload()
        {
            byte[] payload = new byte[Math.Min(8, Math.Max(0, messageContents.Length - 1))];
            Array.Copy(messageContents, 1, payload, 0, payload.Length);
            return payload;
        }

        public byte getBurstSequenceNumber()
        {
            return (byte)((messageContents[0] & 0xE0) >> 5);
        }

        /// <summary>
        /// For a response event: the command it answers.
        /// </summary>
        public ANT_ReferenceLibrary.ANTMessageID getMessageID()
        {
            return (ANT_ReferenceLibrary.ANTMessageID)messageContents[1];
        }

        public ANT_ReferenceLibrary.ANTEventID getChannelEventCode()
        {
            return (ANT_ReferenceLibrary.ANTEventID)messageContents[2];
        }
    }

    public class ANT_Channel : IDisposable
    {
        public delegate void dChannelResponseHandler(ANT_Response response);
        public event dChannelResponseHandler channelResponse;

        private readonly int channelNumber;
        private bool assigned;
        private bool open;
        private ANT_ReferenceLibrary.ChannelType channelType;
        private byte networkNumber;
        private ANT_ChannelID channelID;
        private bool pairing;
        private byte frequency;
        private ushort period;

        internal ANT_Channel(int channelNumber)
        {
            this.channelNumber = channelNumber;
        }

        public void assignChannel(ANT_ReferenceLibrary.ChannelType channelTypeByte, byte networkNumber)
        {
            channelType = channelTypeByte;
            this.networkNumber = networkNumber;
            assigned = true;
        }

        public bool setChannelID(ushort deviceNumber, bool pairingEnabled, byte deviceTypeID, byte transmissionTypeID, uint responseWaitTime)
        {
            channelID.deviceNumber = deviceNumber;
            channelID.deviceTypeID = deviceTypeID;
            channelID.transmissionTypeID = transmissionTypeID;
            pairing = pairingEnabled;
            return assigned;
        }

        public bool setChannelFreq(byte RFFreqOffset, uint responseWaitTime)
        {
            frequency = RFFreqOffset;
            return assigned;
        }

        public bool setChannelPeriod(ushort messagePeriod, uint responseWaitTime)
        {
            period = messagePeriod;
            return assigned;
        }

        public bool openChannel(uint responseWaitTime)
        {
            open = assigned;
            return open;
        }

        public bool closeChannel(uint responseWaitTime)
        {
            bool wasOpen = open;
            open = false;
            return wasOpen;
        }

        public bool unassignChannel(uint responseWaitTime)
        {
            bool wasAssigned = assigned && !open;
            if (wasAssigned)
                assigned = false;
            return wasAssigned;
        }

        public bool sendBroadcastData(byte[] data)
        {
            return open;
        }

        public ANT_ReferenceLibrary.MessagingReturnCode sendAcknowledgedData(byte[] data, uint ackWaitTime)
        {
            return open ? ANT_ReferenceLibrary.MessagingReturnCode.Timeout : ANT_ReferenceLibrary.MessagingReturnCode.Fail;
        }

        public void Dispose()
        {
            open = false;
            assigned = false;
            channelResponse = null;
        }
    }

    public class ANT_Device : IDisposable
    {
        public delegate void dDeviceResponseHandler(ANT_Response response);
        public event dDeviceResponseHandler deviceResponse;

        /// <summary>
        /// Opens the first ANT USB stick; there is none.
        /// </summary>
        public ANT_Device()
        {
            throw new ANT_Exception("Failed to connect to any ANT devices");
        }

        public bool enableRxExtendedMessages(bool isEnabled, uint responseWaitTime)
        {
            return false;
        }

        public ANT_DeviceInfo getDeviceUSBInfo()
        {
            return new ANT_DeviceInfo();
        }

        public bool setNetworkKey(byte netNumber, byte[] networkKey, uint responseWaitTime)
        {
            return false;
        }

        public ANT_Channel getChannel(int num)
        {
            return new ANT_Channel(num);
        }

        public void Dispose()
        {
            deviceResponse = null;
        }
    }
}
