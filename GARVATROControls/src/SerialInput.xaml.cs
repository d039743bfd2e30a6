/*
 * Shows a modal dialog that collects a serial key as five five-character boxes and returns them
 * joined by hyphens. getSerial clears the shared control, shows it and blocks in a nested
 * dispatcher frame; OK clears the cancel flag, while close and abort leave it set, so the result
 * is the key or "". Typing the fifth character in a box moves focus on, arrow and backspace keys
 * at box edges move between boxes, and pasting a full key fills all five boxes. checkKey enables
 * OK only while every box holds exactly five characters.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GARVATRO.Controls {
    /// <summary>
    /// Interaktionslogik für SerialInput.xaml
    /// </summary>
    public partial class SerialInput : System.Windows.Controls.UserControl {
        
        private DispatcherFrame frame;
        /// <summary>
        /// True unless OK was clicked; getSerial sets it to true before showing, so any other way
        /// of closing returns an empty string.
        /// </summary>
        private bool cancel;
        private Button btClose;
        private TextBlock tbCaption;

        public SerialInput() {
            InitializeComponent();

            // One binding routes Paste in each of the five boxes to pasteKey.
            CommandBinding pasteCommand = new CommandBinding(ApplicationCommands.Paste, pasteKey);
            tbPart1.CommandBindings.Add(pasteCommand);
            tbPart2.CommandBindings.Add(pasteCommand);
            tbPart3.CommandBindings.Add(pasteCommand);
            tbPart4.CommandBindings.Add(pasteCommand);
            tbPart5.CommandBindings.Add(pasteCommand);
            
            // Once a box reaches five characters focus moves on and the next box's text is
            // selected, so further typing overwrites it.
            tbPart1.TextChanged += tbPart1_TextChanged;
            tbPart2.TextChanged += tbPart2_TextChanged;
            tbPart3.TextChanged += tbPart3_TextChanged;
            tbPart4.TextChanged += tbPart4_TextChanged;
            tbPart5.TextChanged += tbPart5_TextChanged;
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            btClose = (Button)this.GetTemplateChild("PART_CloseButton");
            btClose.Click += BtClose_Click;
            tbCaption = (TextBlock)this.GetTemplateChild("PART_Caption");
            tbCaption.Text = ControlsModel.GetResource("Caption_SerialInput");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e) {
            cancel = true;
            if (frame != null) {                
                frame.Continue = false;
            }
        }

        /// <summary>
        /// The last box moves focus to the OK button instead of another box.
        /// </summary>
        private void tbPart5_TextChanged(object sender, TextChangedEventArgs e) {
            checkKey();
            if (tbPart5.Text.Length >= 5) {
                btOK.Focus();
            }
        }

        private void tbPart4_TextChanged(object sender, TextChangedEventArgs e) {
            if (tbPart4.Text.Length >= 5) {
                tbPart5.Focus();
                tbPart5.SelectAll();
            }
            checkKey();
        }

        private void tbPart3_TextChanged(object sender, TextChangedEventArgs e) {
            if (tbPart3.Text.Length >= 5) {
                tbPart4.Focus();
                tbPart4.SelectAll();
            }
            checkKey();
        }

        private void tbPart2_TextChanged(object sender, TextChangedEventArgs e) {
            if (tbPart2.Text.Length >= 5) {
                tbPart3.Focus();
                tbPart3.SelectAll();
            } 
            checkKey();
        }

        private void tbPart1_TextChanged(object sender, TextChangedEventArgs e) {
            if (tbPart1.Text.Length >= 5) {
                tbPart2.Focus();
                tbPart2.SelectAll();
            } 
            checkKey();
        }

        /// <summary>
        /// Text of 29 or more characters is taken as a whole key: split on '-', empty pieces
        /// dropped, and applied only as exactly five pieces of exactly five characters, e.g.
        /// "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY" is 29 long. A trailing newline makes the last piece
        /// longer than five, so that paste changes nothing. Shorter text replaces the receiving
        /// box's content with its first five characters, e.g. "ABCDEFG" becomes "ABCDE".
        /// </summary>
        private void pasteKey(object sender, ExecutedRoutedEventArgs e) {
            if (Clipboard.ContainsText()) {
                string text = Clipboard.GetText();
                if (text.Length >= 29) {
                    string[] parts = text.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 5) {
                        foreach (string part in parts) {
                            if (part.Length != 5) {
                                return;
                            }
                        }
                        tbPart1.Text = parts[0];
                        tbPart2.Text = parts[1];
                        tbPart3.Text = parts[2];
                        tbPart4.Text = parts[3];
                        tbPart5.Text = parts[4];
                        checkKey();
                    }
                } else {
                    if (sender is TextBox) {
                        (sender as TextBox).Text = text.Substring(0, Math.Min(5, text.Length));
                    }
                }
            }
        }

        /// <summary>
        /// Only lengths are checked here; which characters are allowed is controlled by the key
        /// filter.
        /// </summary>
        private void checkKey() {
            if (tbPart1.Text.Length == 5 && tbPart2.Text.Length == 5 && tbPart3.Text.Length == 5 && tbPart4.Text.Length == 5 && tbPart5.Text.Length == 5) {
                btOK.IsEnabled = true;
            } else {
                btOK.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX" or "" when the dialog was not confirmed with OK.
        /// The frame is reset to null afterwards so late clicks have no effect.
        /// </summary>
        public static string getSerial(string msg) {
            SerialInput control = ControlsModel.Instance.SerialInputControl;
            control.clearKeys();
            ControlsModel.Instance.showModal(control, false);
            control.frame = new DispatcherFrame(true);
            control.cancel = true;
            control.tbMsg.Text = msg;
            control.tbPart1.Focus();
            Dispatcher.PushFrame(control.frame);
            ControlsModel.Instance.closeModal(control, false);
            control.frame = null;
            if (control.cancel) {
                return "";
            } else {
                return control.getKey();
            }
        }

        private void clearKeys() {
            tbPart1.Text = "";
            tbPart2.Text = "";
            tbPart3.Text = "";
            tbPart4.Text = "";
            tbPart5.Text = "";
            btOK.IsEnabled = false;
        }

        /// <summary>
        /// Same hyphenated format that pasteKey accepts.
        /// </summary>
        private string getKey() {
            return tbPart1.Text + "-" + tbPart2.Text + "-" + tbPart3.Text + "-" + tbPart4.Text + "-" + tbPart5.Text;
        }
        
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the no-modifier rule applies only to top-row
        /// and numpad digits; letters pass with any modifier, so Shift and Ctrl+V still work. Left,
        /// Right, Delete and Back also pass; every other key, such as Tab, Home or Enter, is marked
        /// handled and ignored.
        /// </summary>
        private void tbPart1_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key >= Key.D0 && e.Key <= Key.D9 && Keyboard.Modifiers == ModifierKeys.None || e.Key >= Key.A && e.Key <= Key.Z || e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 && Keyboard.Modifiers == ModifierKeys.None || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Delete || e.Key == Key.Back) {
                if (sender is TextBox) {
                    TextBox tb = (sender as TextBox);
                    // Left or Back with the caret at position 0 jumps to the end of the previous
                    // box and swallows the key; in the first box it acts normally.
                    if (e.Key == Key.Left || e.Key == Key.Back) {
                        if (tb.SelectionStart == 0) {
                            TextBox nextTb = null;
                            if (tb == tbPart5) {
                                nextTb = tbPart4;
                            } else if (tb == tbPart4) {
                                nextTb = tbPart3;
                            } else if (tb == tbPart3) {
                                nextTb = tbPart2;
                            } else if (tb == tbPart2) {
                                nextTb = tbPart1;
                            }
                            if (nextTb != null) {
                                nextTb.Focus();
                                nextTb.SelectionStart = nextTb.Text.Length;
                                e.Handled = true;
                            }
                        }
                    } else if (e.Key == Key.Right && tb.SelectionStart == tb.Text.Length) {
                        TextBox nextTb = null;
                        if (tb == tbPart1) {
                            nextTb = tbPart2;
                        } else if (tb == tbPart2) {
                            nextTb = tbPart3;
                        } else if (tb == tbPart3) {
                            nextTb = tbPart4;
                        } else if (tb == tbPart4) {
                            nextTb = tbPart5;
                        }
                        if (nextTb != null) {
                            nextTb.Focus();
                            nextTb.SelectionStart = 0;
                            e.Handled = true;
                        }
                    }
                }
            } else {
                e.Handled = true;
            }
        }

        private void btOK_Click(object sender, RoutedEventArgs e) {
            cancel = false;
            if (frame != null) {
                frame.Continue = false;
            }
        }

        private void btAbort_Click(object sender, RoutedEventArgs e) {
            cancel = true;
            if (frame != null) {
                frame.Continue = false;
            }
        }
    }
}
