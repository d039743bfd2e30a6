// Stand-in for the chip-card reader driver that GARVATRO.ErgoStick calls as CardReaderNative: it
// behaves as a computer with no card reader attached. Return values are the driver's error codes
// (0 = no error), the same numbers as ZendaNix.ErgoStick.tdeElnerioCardErrors.

namespace ZendaNix.ErgoStick
{
    public static unsafe class CardReaderNative
    {
        public const int KC_NO_ERROR = 0;
        public const int KC_ERR_NO_CARDREADER = 1;

        /// <summary>
        /// The driver's card handle; null, as there is no reader.
        /// </summary>
        public static void* GetCard()
        {
            return null;
        }

        public static int InitializeCard(void* card, int flags)
        {
            return KC_ERR_NO_CARDREADER;
        }

        public static int TestCardConnection(void* card)
        {
            return KC_ERR_NO_CARDREADER;
        }

        public static int CloseCard(void* card, int flags)
        {
            return KC_NO_ERROR;
        }

        /// <summary>
        /// Copies the card file cardFileName to localFileName.
        /// </summary>
        public static int ReadCardFile(void* card, string cardFileName, string localFileName)
        {
            return KC_ERR_NO_CARDREADER;
        }

        /// <summary>
        /// Copies localFileName to the card file cardFileName.
        /// </summary>
        public static int WriteCardFile(void* card, string localFileName, string cardFileName)
        {
            return KC_ERR_NO_CARDREADER;
        }
    }
}
