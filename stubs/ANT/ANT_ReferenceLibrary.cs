// Stand-in for ANT_Managed_Library.ANT_ReferenceLibrary of the Dynastream ANT managed library: the
// message, event and channel codes of the ANT protocol that the program names (each name carries
// its protocol value), and the ANT+ device types of the sensor profiles it opens.
namespace ANT_Managed_Library
{
    public static class ANT_ReferenceLibrary
    {
        public enum ChannelType : byte
        {
            BASE_Slave_Receive_0x00 = 0x00
        }

        public enum ANTMessageID : byte
        {
            VERSION_0x3E = 0x3E,
            RESPONSE_EVENT_0x40 = 0x40,
            UNASSIGN_CHANNEL_0x41 = 0x41,
            ASSIGN_CHANNEL_0x42 = 0x42,
            CHANNEL_MESG_PERIOD_0x43 = 0x43,
            CHANNEL_RADIO_FREQ_0x45 = 0x45,
            SET_NETWORK_KEY_0x46 = 0x46,
            OPEN_CHANNEL_0x4B = 0x4B,
            CLOSE_CHANNEL_0x4C = 0x4C,
            REQUEST_0x4D = 0x4D,
            BROADCAST_DATA_0x4E = 0x4E,
            ACKNOWLEDGED_DATA_0x4F = 0x4F,
            BURST_DATA_0x50 = 0x50,
            CHANNEL_ID_0x51 = 0x51,
            EXT_BROADCAST_DATA_0x5D = 0x5D,
            EXT_ACKNOWLEDGED_DATA_0x5E = 0x5E,
            EXT_BURST_DATA_0x5F = 0x5F,
            ENABLE_EXT_RX_MESGS_0x66 = 0x66,
            STARTUP_MESG_0x6F = 0x6F
        }

        public enum ANTEventID : byte
        {
            RESPONSE_NO_ERROR_0x00 = 0x00,
            EVENT_RX_SEARCH_TIMEOUT_0x01 = 0x01,
            EVENT_RX_FAIL_0x02 = 0x02,
            EVENT_TX_0x03 = 0x03,
            EVENT_TRANSFER_RX_FAILED_0x04 = 0x04,
            EVENT_TRANSFER_TX_COMPLETED_0x05 = 0x05,
            EVENT_TRANSFER_TX_FAILED_0x06 = 0x06,
            EVENT_CHANNEL_CLOSED_0x07 = 0x07,
            EVENT_RX_FAIL_GO_TO_SEARCH_0x08 = 0x08,
            EVENT_CHANNEL_COLLISION_0x09 = 0x09,
            EVENT_TRANSFER_TX_START_0x0A = 0x0A,
            CHANNEL_IN_WRONG_STATE_0x15 = 0x15,
            INVALID_MESSAGE_0x28 = 0x28
        }

        public enum StartupMessage : byte
        {
            RESET_POR_0x00 = 0x00,
            RESET_RST_0x01 = 0x01,
            RESET_WDT_0x02 = 0x02,
            RESET_CMD_0x20 = 0x20,
            RESET_SYNC_0x40 = 0x40,
            RESET_SUSPEND_0x80 = 0x80
        }

        /// <summary>
        /// ANT+ device types: fitness equipment, heart rate, bike cadence, bike speed.
        /// </summary>
        public enum DeviceType : byte
        {
            FEC_0x11 = 0x11,
            HRM_0x78 = 0x78,
            CADD_0x7A = 0x7A,
            SPDD_0x7B = 0x7B
        }

        /// <summary>
        /// Result of an acknowledged send.
        /// </summary>
        public enum MessagingReturnCode
        {
            Fail = 0,
            Pass = 1,
            Timeout = 2,
            Cancelled = 3,
            InvalidParams = 4
        }
    }
}
