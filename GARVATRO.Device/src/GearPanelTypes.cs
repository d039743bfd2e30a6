namespace GARVATRO.Device
{
    /// <summary>
    /// The gear panel (shifter) a device's keys come from, as the panel configuration stores it
    /// per device: Common.GearPanelType under the names the settings screens use (each screen
    /// spells the three shifters its own way; both spellings name the same value).
    /// </summary>
    public enum GearPanelTypes
    {
        None = (int)Common.GearPanelType.gptNone,
        Campa = (int)Common.GearPanelType.gptCampa,
        ChangYou = (int)Common.GearPanelType.gptChangYow,
        ErgoPower = (int)Common.GearPanelType.gptCampaEPremium,
        CampaGearPanel = Campa,
        ChangYowGearPanel = ChangYou,
        CampaErgoPower = ErgoPower
    }
}
