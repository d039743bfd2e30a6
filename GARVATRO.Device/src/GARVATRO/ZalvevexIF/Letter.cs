namespace GARVATRO.ZalvevexIF
{
    /// <summary>
    /// Wheel positions the keypad reports, grouped by direction as in ErgoDevice2.buttonPressed:
    /// up 15, 16 and 1, right 3 to 5, down 6 to 8, left 11 to 13.
    /// </summary>
    public enum WheelMasks
    {
        Key1 = 16,
        Key1b = 15,
        Key2 = 1,
        Key3 = 3,
        Key4 = 4,
        Key5 = 5,
        Key6 = 6,
        Key7 = 7,
        Key8 = 8,
        Key10 = 11,
        Key11 = 12,
        Key12 = 13
    }

    /// <summary>
    /// Seven-segment glyphs of the display: segments a to g in bits 7 to 1, bit 0 is the point.
    /// The order is the one of ZalvevexDevice2.charToIndex.
    /// </summary>
    internal static class LETTER
    {
        public static readonly int[] Charset =
        {
            0xFC, 0x60, 0xDA, 0xF2, 0x66, 0xB6, 0xBE, 0xE0, 0xFE, 0xF6, // 0-9
            0x00,                                                       // blank
            0xCE, 0x8E, 0x2A, 0x1E, 0x3A, 0x3E, 0x1A, 0x7A, 0x2E, 0x20, // P F n t o b c d h i
            0x0A, 0x38,                                                 // r u
            0xEE, 0x9C, 0x9E, 0x6E, 0x78, 0x1C, 0xEC, 0x7C, 0x76        // A C E H J L N U Y
        };
    }
}
