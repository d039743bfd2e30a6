using System;
using System.IO;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Opens a topic of the program's help file, e.g. from a help link of a message.
    /// </summary>
    public static class HelpProvider
    {
        /// <summary>
        /// The compiled help file; by default GARVATRO.chm beside the program.
        /// </summary>
        public static string HelpFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "GARVATRO.chm");

        public static void OpenHelp(string topic)
        {
            System.Windows.Forms.Help.ShowHelp(null, HelpFile, System.Windows.Forms.HelpNavigator.Topic, topic);
        }
    }
}
