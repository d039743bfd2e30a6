namespace GARVATRO.Device
{
    /// <summary>
    /// The control unit a device detection found from the keyboard of the device list (SIKR,
    /// ZALVEVEX1, LBKR as Run711 or Zalvevex, KRE, KRE2, E-Premium with gear panels); the
    /// detection screen shows its picture.
    /// </summary>
    public enum PanelTypes
    {
        None,
        Zalvevex,
        Run711,
        SK,
        KRE_Unit,
        KRE_2_Panel,
        Premium_E
    }
}
