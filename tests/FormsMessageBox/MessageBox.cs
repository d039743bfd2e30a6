// Test helper standing in for the Windows Forms message box: it records each message shown.
using System.Collections.Generic;

namespace System.Windows.Forms
{
    public enum DialogResult { None, OK }

    public static class MessageBox
    {
        public static readonly List<string> Shown = new List<string>();

        public static DialogResult Show(string text)
        {
            Shown.Add(text);
            return DialogResult.OK;
        }
    }
}
