/*
 * Composes and sends a user message in a modal dialog that blocks through a nested dispatcher
 * frame. The dialog opens either empty or prefilled as a reply. The recipient box feeds a
 * UserSearchFilter whose prefix matches fill a popup list. The up and down keys move through that
 * list without copying, while a selection change from any other source, or Enter, copies the name.
 * Send is enabled only when the recipient matches a known user name, ignoring case, and the
 * subject and body are not blank. A failed send shows an error and keeps the dialog open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PELLERIX.Common;

namespace GARVATRO
{
    public partial class SendMessage : UserControl
    {
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        private DispatcherFrame frame;
        private UserSearchFilter filter;
        private Boolean lightSelect;

        public SendMessage()
        {
            InitializeComponent();

            filter = new UserSearchFilter();
            // The user names are taken once, when the control is constructed.
            filter.Usernames = GARVATROModel.Instance.DataModel.Services.UserNames;

            // bind constant listbox data
            lbUsers.SetBinding(ListBox.ItemsSourceProperty, new System.Windows.Data.Binding("FilteredUsernames") { Source = filter });
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += new RoutedEventHandler(BtClose_Click);

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_SendMessage");

            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            if (frame != null)
                frame.Continue = false;
        }

        public static void replyMessage(EvvoVan.Message.MessageObject msg)
        {
            // The shared control is reused; every field is overwritten before it is shown.
            SendMessage d = GARVATROModel.Instance.SendMessageControl;
            d.tbToName.Text = msg.Username;
            // The prefix is always added, so replying to "Re: x" gives "Re: Re: x".
            d.tbSubject.Text = "Re: " + msg.Subject;
            d.tbMessage.Text = "";
            foreach (String s in msg.Message.Split(new String[] { "\n" }, StringSplitOptions.None))
            {
                // Each line is quoted with "= " and ends in CRLF. For example, "a\r\nb" becomes "=
                // a\r\n= b\r\n".
                d.tbMessage.AppendText("= " + s.Replace("\r", "") + "\r\n");
            }
            // A reply starts with Send enabled, without the checks in checkCanSend.
            d.btSend.IsEnabled = true;

            GARVATROModel.Instance.showModal(d, false);

            d.frame = new DispatcherFrame(true);
            Dispatcher.PushFrame(d.frame);

            GARVATROModel.Instance.removeModal(d, false);
        }

        public static void newMessage()
        {
            SendMessage d = GARVATROModel.Instance.SendMessageControl;
            d.tbToName.Text = "";
            d.tbMessage.Text = "";
            d.tbSubject.Text = "";
            // A new message starts with Send disabled until checkCanSend passes.
            d.btSend.IsEnabled = false;

            GARVATROModel.Instance.showModal(d, false);

            d.frame = new DispatcherFrame(true);
            Dispatcher.PushFrame(d.frame);

            GARVATROModel.Instance.removeModal(d, false);
        }

        private void btSend_Click(object sender, RoutedEventArgs e)
        {
            EvvoVan.Message.MessageObject o = new EvvoVan.Message.MessageObject();
            o.Username = tbToName.Text;
            o.Subject = tbSubject.Text;
            o.Message = tbMessage.Text;
            // Only a successful send closes the dialog.
            if (GARVATROModel.Instance.DataModel.Services.sendMessage(o))
            {
                if (frame != null)
                    frame.Continue = false;
            }
            else
                GARVATRO.Controls.MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_ErrorSendingMessage"]);
        }

        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            if (frame != null)
                frame.Continue = false;
        }

        private void cbToName_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void checkCanSend()
        {
            // The recipient is trimmed and compared ignoring case, so "anna " matches "Anna".
            if (filter.Usernames.Contains(tbToName.Text.Trim(), StringComparer.CurrentCultureIgnoreCase) &&
                tbSubject.Text.Trim() != "" &&
                tbMessage.Text.Trim() != "")

            {
                btSend.IsEnabled = true;
            }
            else
            {
                btSend.IsEnabled = false;
            }
        }


        private void cbToName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            checkCanSend();
        }

        private void tbSubject_TextChanged(object sender, TextChangedEventArgs e)
        {
            checkCanSend();
        }

        private void tbMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            checkCanSend();
        }

        private void LbUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // only if selection was not caused by up/down key
            if (lbUsers.SelectedItem != null && !lightSelect)
            {
                string name = (string)lbUsers.SelectedItem;
                this.tbToName.Text = name;

                popupUsers.IsOpen = false;
            }
        }

        private void TbToName_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // up key pressed
            if (e.Key == Key.Up)
            {
                lightSelect = true;
                int idx = lbUsers.SelectedIndex;
                // With nothing selected, SelectedIndex is -1, so Up does nothing.
                if (idx > 0)
                {
                    lbUsers.SelectedIndex = idx - 1;
                }
                lightSelect = false;
            }
            // down key pressed
            else if (e.Key == Key.Down)
            {
                lightSelect = true;
                int idx = lbUsers.SelectedIndex;
                // With nothing selected, Down moves to index 0 when there is at least one match.
                // FilteredUsernameCount is only as current as the last read of FilteredUsernames.
                if (idx < filter.FilteredUsernameCount - 1)
                {
                    lbUsers.SelectedIndex = idx + 1;
                }
                lightSelect = false;
            }
            // enter pressed
            else if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // With nothing selected, SelectedItem is null and the typed text is kept.
                string name = (string)lbUsers.SelectedItem;
                if (name != null)
                    this.tbToName.Text = name;

                popupUsers.IsOpen = false;
            }
        }

        private void TbToName_LostFocus(object sender, RoutedEventArgs e)
        {
            // The popup stays open if focus moved into the list, so a click there can still land.
            if (!lbUsers.IsFocused)
                popupUsers.IsOpen = false;
            checkCanSend();
        }

        private void TbToName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Two or more characters are needed, which matches the filter's minimum search length.
            if (tbToName.Text != "" && tbToName.Text.Length > 1)
            {
                popupUsers.IsOpen = true;
            }
        }

        private void TbToName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting SearchText raises a change for FilteredUsernames, so the bound list queries
            // again.
            filter.SearchText = tbToName.Text;
            if (tbToName.Text != "" && tbToName.Text.Length > 1)
            {
                popupUsers.IsOpen = true;
            }
        }
    }

    /// <summary>
    /// Filters user names by a case-insensitive prefix, comparing upper-cased strings. For example,
    /// "an" matches "Anna" and "ANDY" but not "Dan". A search text shorter than two characters
    /// yields an empty list.
    /// </summary>
    public class UserSearchFilter : PropertyNotifyBase
    {
        private string _searchText;

        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
                OnPropertyChanged("FilteredUsernames");
            }
        }

        public List<string> Usernames { get; set; }

        /// <summary>
        /// Set only inside the FilteredUsernames getter. Below two characters the getter returns
        /// before assigning it, so the previous count remains.
        /// </summary>
        public int FilteredUsernameCount { get; set; }

        public IEnumerable<string> FilteredUsernames
        {
            get
            {
                if (string.IsNullOrEmpty(SearchText) || SearchText.Length < 2)
                {
                    return new List<string>();
                }

                // The query is deferred. Count() enumerates it once here, and the binding
                // enumerates it again when it reads the result.
                var foundNames = Usernames.Where(x => x.ToUpper().StartsWith(SearchText.ToUpper()));
                FilteredUsernameCount = foundNames.Count();

                return foundNames;
            }
        }
    }
}
