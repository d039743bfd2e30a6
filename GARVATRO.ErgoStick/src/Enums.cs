namespace ZendaNix.ErgoStick
{
    /// <summary>
    /// Where a UserProfile comes from. The callers use two sets of names; the second names stand
    /// for the same sources as the first: dtsiMemorystick is the chip card's memory (dsCard),
    /// Stick the stick that profiles are written back to (dsStickV2).
    /// </summary>
    public enum DataSourceEnum
    {
        dsCard = 0,
        dsStick = 1,
        dsStickV2 = 2,
        dsDatabase = 3,
        dsLocal = 4,
        ANT = 5,
        Mobile = 6,
        dtsiMemorystick = dsCard,
        Stick = dsStickV2,
    }

    /// <summary>
    /// Device a program is for. The program screen's device picker carries the numbers as tags
    /// (1 wheel ergometer, 2 cross trainer, 3 SyncV3), under the second set of names. Programs
    /// read from stick files have no device (pdtNone, shown as Unknown).
    /// </summary>
    public enum ProgramDeviceType
    {
        pdtNone = 0,
        pdtBike = 1,
        pdtCrosstrainer = 2,
        pdtSyncV3 = 3,
        pdtRower = 4,
        Unknown = pdtNone,
        WheelErgo = pdtBike,
        CrossErgo = pdtCrosstrainer,
        SyncV3 = pdtSyncV3,
    }

    /// <summary>
    /// Error codes of the chip-card reader driver (CardReaderNative), 0 for success.
    /// </summary>
    public enum tdeElnerioCardErrors
    {
        KC_NO_ERROR = 0,
        KC_ERR_NO_CARDREADER = 1,
        KC_ERR_CARDREADER_PROBLEM = 2,
        KC_ERR_DLL_NOT_FOUND = 3,
        KC_ERR_UNKNOWN_CARD_TYPE = 4,
        KC_ERR_CARD_NOT_FORMATTED = 5,
        KC_ERR_CARD_REMOVED = 6,
        KC_ERR_FILESYSTEM_CORRUPT = 7,
        KC_ERR_FILE_NOT_FOUND = 8,
        KC_ERR_READ_FAILED = 9,
    }

    /// <summary>
    /// Called on the main thread when a card read or write has finished.
    /// </summary>
    public delegate void CardDataReadyStatus(tdeElnerioCardErrors status);
}
