namespace GARVATRO.Properties
{
    /// <summary>
    /// The program's application settings, read as GARVATRO.Properties.Settings.Default.
    /// GARVATRO_UpdateKey is the key the updater sends to the update server; the key is not part of
    /// the source and stays a placeholder.
    /// </summary>
    internal sealed class Settings
    {
        private static readonly Settings defaultInstance = new Settings();

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        public string GARVATRO_UpdateKey
        {
            get { return "<update-key>"; }
        }
    }
}
