/*
 * A modal message box that shows a caption, message, icon, a set of buttons and an optional link,
 * and blocks its caller until a result is chosen. The static Show, ShowError and Question helpers
 * all forward to one shared instance from ControlsModel.Instance. The full ShowBox overload
 * configures that instance through setCaption, setMessage, setButtons, setMessageIcon and the link
 * setters, then calls the parameterless-style ShowBox. That method runs a nested DispatcherFrame,
 * so it returns only after a button click, a key press or the close button stores _result and ends
 * the frame. Because the instance is shared, each call overwrites the state left by the previous
 * one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Media;
using PELLERIX.Common;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Interaction logic for MessageBoxControl.xaml
    /// </summary>
    public partial class MessageBoxControl : UserControl
    {

        /// <summary>
        /// Several names share one value. Warning and miSecurity equal miQuestion, so they get the
        /// question icon and the Exclamation sound.
        /// </summary>
        public enum MessageIcon
        {
            miInfo      = 0,
            miError     = 1,
            miQuestion  = 2,
            // the names the program uses
            Information = miInfo, Error = miError, Question = miQuestion, QUESTION = miQuestion,
            Warning = miQuestion, miSecurity = miQuestion
        }

        /// <summary>
        /// Chooses which of OK, Cancel, Yes and No are shown; see setButtons for the mapping. The
        /// aliases share values with the mb names.
        /// </summary>
        public enum MessageButtons
        {
            mbOK        = 0,
            mbOKCancel  = 1,
            mbYesNo     = 2,
            mbYesNoCancel = 3,
            OK = mbOK, Ok = mbOK, YesNo = mbYesNo, YesNoCancel = mbYesNoCancel
        }

        /// <summary>
        /// Value returned by ShowBox; it is set by whichever button handler ends the modal frame.
        /// </summary>
        public enum MessageResult
        {
            mrOK        = 0,
            mrCancel    = 1,
            mrYes       = 2,
            mrNo        = 3,
            Yes = mrYes, No = mrNo
        }

        /// <summary>
        /// Written only by the four button handlers and read when ShowBox returns. It is never
        /// cleared, so it holds the last choice until another handler runs.
        /// </summary>
        private MessageResult _result;
        /// <summary>
        /// Kept so ShowBox can choose the system sound after setMessageIcon has run.
        /// </summary>
        private MessageIcon _icon;

        private Button btClose;
        private TextBlock tbCaption;
        private Border bCaptionBorder;
        /// <summary>
        /// Kept separately because the template parts that display it may not exist yet when
        /// setCaption is called.
        /// </summary>
        private string _caption;
        /// <summary>
        /// Tells linkInfo_RequestNavigate whether to open help or start a process for the URI.
        /// </summary>
        private bool isHelpLink = false;


        /// <summary>
        /// Every button set includes either OK or Yes, so this always focuses a visible default
        /// button.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            if (btOK.Visibility == Visibility.Visible)
                btOK.Focus();
            else
                btYes.Focus();
        }

        /// <summary>
        /// Requires the template to supply all three named parts, since each is used straight after
        /// the cast. It applies a caption stored earlier and mirrors Cancel's visibility onto the
        /// close button, as setButtons does once btClose exists.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose = (Button)GetTemplateChild("PART_CloseButton");
            btClose.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = _caption;
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
            bCaptionBorder.Visibility = string.IsNullOrEmpty(_caption) ? Visibility.Collapsed : Visibility.Visible;
            btClose.Visibility = btCancel.Visibility;
        }

        /// <summary>
        /// The close button is visible only when Cancel is, so in practice this gives mrCancel. The
        /// No and OK branches match the order used for Escape.
        /// </summary>
        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            if (btCancel.Visibility == Visibility.Visible)
                btCancel_Click(this, null);
            else if (btNo.Visibility == Visibility.Visible)
                btNo_Click(this, null);
            else if (btOK.Visibility == Visibility.Visible)
                btOK_Click(this, null);
        }

        #region Constructors
        public MessageBoxControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(onLoaded);
        }
        #endregion

        /// <summary>
        /// The convenience overloads differ only in the defaults they fill in. Each one ends in the
        /// shared instance's ShowBox.
        /// </summary>
        public static MessageResult Show(string msg)
        {
            return Show(msg, MessageIcon.miInfo, MessageButtons.mbOK);
        }

        public static MessageResult Show(string caption, string msg)
        {
            return Show(caption, msg, MessageIcon.miInfo, MessageButtons.mbOK);
        }

        public static MessageResult Show(string msg, string link, bool helpLink)
        {
            return Show(msg, MessageIcon.miInfo, MessageButtons.mbOK, link, helpLink);
        }

        public static MessageResult Show(string caption, string msg, string link, bool helpLink)
        {
            return Show(caption, msg, MessageIcon.miInfo, MessageButtons.mbOK, link, helpLink);
        }


        public static MessageResult ShowError(string msg)
        {
            return Show(msg, MessageIcon.miError, MessageButtons.mbOK);
        }

        public static MessageResult ShowError(string caption, string msg)
        {
            return Show(caption, msg, MessageIcon.miError, MessageButtons.mbOK);
        }

        public static MessageResult Question(string msg, bool showCloseAnimation = true)
        {
            return Show(msg, MessageIcon.miQuestion, MessageButtons.mbYesNo, showCloseAnimation);
        }

        public static MessageResult Question(string caption, string msg, bool showCloseAnimation = true)
        {
            return Show(caption, msg, MessageIcon.miQuestion, MessageButtons.mbYesNo, showCloseAnimation);
        }

        /// <summary>
        /// Goes through ControlsModel's shared instance, so two shows can't be open on separate
        /// instances through these helpers.
        /// </summary>
        public static MessageResult Show( string msg, MessageIcon icon, MessageButtons buttons, bool showCloseAnimation = true)
        {
            return ControlsModel.Instance.MessageBoxControl.ShowBox(msg, icon, buttons, null, false, showCloseAnimation);
        }

        public static MessageResult Show(string caption, string msg, MessageIcon icon, MessageButtons buttons, bool showCloseAnimation = true)
        {
            return ControlsModel.Instance.MessageBoxControl.ShowBox(caption, msg, icon, buttons, null, false, showCloseAnimation);
        }

        public static MessageResult Show(string caption, string msg, MessageIcon icon, MessageButtons buttons, string link, bool helpLink)
        {
            return ControlsModel.Instance.MessageBoxControl.ShowBox(caption, msg, icon, buttons, link, helpLink);
        }

        public static MessageResult Show(string msg, MessageIcon icon, MessageButtons buttons, string link, bool helpLink)
        {
            return ControlsModel.Instance.MessageBoxControl.ShowBox(msg, icon, buttons, link, helpLink);
        }

        public MessageResult ShowBox(string msg, MessageIcon icon, MessageButtons buttons)
        {
            return ShowBox("", msg, icon, buttons);
        }

        public MessageResult ShowBox(string caption, string msg, MessageIcon icon, MessageButtons buttons)
        {
            return ShowBox(caption, msg, icon, buttons, null, false);
        }

        public MessageResult ShowBox(string msg, MessageIcon icon, MessageButtons buttons, string link, bool helpLink, bool showCloseAnimation = true)
        {
            return ShowBox("", msg, icon, buttons, link, helpLink, showCloseAnimation);
        }

        /// <summary>
        /// Resets the checkbox and link on each call, so setWithDoNotAskAgain has to be applied
        /// after this configuration and followed by ShowBox(bool) directly. A null or empty link
        /// leaves the link hidden.
        /// </summary>
        public MessageResult ShowBox(string caption, string msg, MessageIcon icon, MessageButtons buttons, string link, bool helpLink, bool showCloseAnimation = true)
        {
            setCaption(caption);
            setMessage(msg);
            setButtons(buttons);
            setMessageIcon(icon);
            
            cbDoNotAskAgain.Visibility = Visibility.Collapsed;
            lbInfoLink.Visibility = Visibility.Collapsed;
            if (link != null && link != "")
            {
                if (helpLink)
                    setHelpLink(link);

                else
                    setLink(link);
            }
            return ShowBox(showCloseAnimation);
        }

        /// <summary>
        /// UriKind.Absolute makes the Uri constructor throw for a relative string, so a
        /// non-absolute link fails here, before the box is shown.
        /// </summary>
        public void setLink(String uri)
        {
            isHelpLink = false;
            lbInfoLink.Visibility = Visibility.Visible;
            linkInfo.NavigateUri = new Uri(uri, UriKind.Absolute);
        }

        /// <summary>
        /// The key is stored as a relative Uri. Its OriginalString is handed back unchanged to
        /// HelpProvider.OpenHelp on navigation.
        /// </summary>
        public void setHelpLink(String key)
        {
            isHelpLink = true;
            lbInfoLink.Visibility = Visibility.Visible;
            linkInfo.NavigateUri = new Uri(key, UriKind.Relative);
        }


        /// <summary>
        /// Always unchecks the box, which also keeps IsChecked non-null for DoNotAskAgain.
        /// </summary>
        public void setWithDoNotAskAgain(bool on)
        {
            cbDoNotAskAgain.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
            cbDoNotAskAgain.IsChecked = false;
        }

        /// <summary>
        /// Reads IsChecked.Value, so it relies on IsChecked holding a value, as
        /// setWithDoNotAskAgain ensures.
        /// </summary>
        public bool DoNotAskAgain
        {
            get
            {
                return cbDoNotAskAgain.IsChecked.Value;
            }
        }

        /// <summary>
        /// Shows the control using whatever state was configured earlier, then blocks in a nested
        /// message loop until a handler sets dispFrame.Continue to false. Error and info play Beep,
        /// and question plays Exclamation.
        /// </summary>
        public MessageResult ShowBox(bool showCloseAnimation = true)
        {
            if(_icon == MessageIcon.miError)
                SystemSounds.Beep.Play();
            else if (_icon == MessageIcon.miQuestion)
                SystemSounds.Exclamation.Play();
            else if (_icon == MessageIcon.miInfo)
                SystemSounds.Beep.Play();

            // Focus is set after showModal, presumably once the control is displayed; onLoaded
            // does the same on first load.
            ControlsModel.Instance.showModal(this, false);
            if (btOK.Visibility == Visibility.Visible)
                btOK.Focus();
            else
                btYes.Focus();
            
            // A new frame is created for each show so the handlers stop the current loop.
            // PushFrame returns only once Continue becomes false.
            this.dispFrame = new DispatcherFrame(true);
            Dispatcher.PushFrame(this.dispFrame);
            // closeModal receives the negation of showCloseAnimation, so the default true passes
            // false.
            ControlsModel.Instance.closeModal(this, !showCloseAnimation);
            return _result;
        }

        /// <summary>
        /// Hides all four buttons first so no button from an earlier call stays visible. For
        /// example, mbYesNoCancel shows Yes, No and Cancel plus the close button, while mbYesNo
        /// shows Yes and No with the close button hidden.
        /// </summary>
        public void setButtons(MessageButtons buttons)
        {
            btOK.Visibility = Visibility.Collapsed;
            btCancel.Visibility = Visibility.Collapsed;
            btYes.Visibility = Visibility.Collapsed;
            btNo.Visibility = Visibility.Collapsed;

            if (buttons == GARVATRO.Controls.MessageBoxControl.MessageButtons.mbOK || buttons == MessageButtons.mbOKCancel)
            {
                btOK.Visibility = Visibility.Visible;
            }
            if (buttons == GARVATRO.Controls.MessageBoxControl.MessageButtons.mbOKCancel || buttons == MessageButtons.mbYesNoCancel)
            {
                btCancel.Visibility = Visibility.Visible;
            }
            if (buttons == GARVATRO.Controls.MessageBoxControl.MessageButtons.mbYesNo || buttons == MessageButtons.mbYesNoCancel)
            {
                btYes.Visibility = Visibility.Visible;
                btNo.Visibility = Visibility.Visible;
            }
            // btClose is null until OnApplyTemplate runs, which then copies Cancel's visibility
            // itself.
            if(btClose!=null)
            {
                btClose.Visibility = btCancel.Visibility;
            }
        }

        /// <summary>
        /// Null or empty captions collapse the caption border. The null checks cover calls made
        /// before the template is applied.
        /// </summary>
        public void setCaption(string caption)
        {
            _caption = caption;
            if (tbCaption != null)
            {
                tbCaption.Text = _caption;
            }
            if (bCaptionBorder != null)
            {
                bCaptionBorder.Visibility = string.IsNullOrEmpty(_caption) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public void setMessage(string msg)
        {
            lbMessage.Text = msg;
        }

        /// <summary>
        /// Loads the bitmap from a pack URI in another assembly between BeginInit and EndInit.
        /// Aliases share values, so the three cases cover every named member.
        /// </summary>
        public void setMessageIcon(MessageIcon icon)
        {
            _icon = icon;

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            switch (icon)
            {
                case MessageIcon.miError:
                    bi.UriSource = new Uri("/GARVATRORes;component/res/Close-icon_64.png", UriKind.Relative);
                    break;
                case MessageIcon.miInfo:
                    bi.UriSource = new Uri("/GARVATRORes;component/res/Info-icon_64.png", UriKind.Relative);
                    break;
                case MessageIcon.miQuestion:
                    bi.UriSource = new Uri("/GARVATRORes;component/res/Categories-system-help-icon_64.png", UriKind.Relative);
                    break;
            }
            bi.EndInit();
            this.image.Source = bi;
        }

        /// <summary>
        /// Stays null until the first ShowBox. The handlers check it so a click before any show
        /// only records the result.
        /// </summary>
        private DispatcherFrame dispFrame;

        /// <summary>
        /// Each handler records its result and ends the current nested frame, which lets ShowBox
        /// return it.
        /// </summary>
        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageResult.mrOK;
            if(dispFrame!=null)
                dispFrame.Continue = false;
        }

        private void btYes_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageResult.mrYes;
            if (dispFrame != null)
                    dispFrame.Continue = false;
        }

        private void btNo_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageResult.mrNo;
            if (dispFrame != null)
                dispFrame.Continue = false;
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageResult.mrCancel;
            if (dispFrame != null)
                dispFrame.Continue = false;
        }

        /// <summary>
        /// Enter picks OK, or else Yes. Escape picks Cancel, then No, then OK. For example, with
        /// mbYesNo, Escape returns mrNo. Marking the key handled keeps it from reaching other
        /// handlers.
        /// </summary>
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return)
            {
                //invoke OK/Yes
                if (btOK.Visibility == Visibility.Visible)
                    btOK_Click(this, null);
                else if (btYes.Visibility == Visibility.Visible)
                    btYes_Click(this, null);
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                //invoke Cancel/No/OK
                if (btCancel.Visibility == Visibility.Visible)
                    btCancel_Click(this, null);
                else if (btNo.Visibility == Visibility.Visible)
                    btNo_Click(this, null);
                else if (btOK.Visibility == Visibility.Visible)
                    btOK_Click(this, null);
                
                e.Handled = true;
            }
        }

        /// <summary>
        /// Help links go to HelpProvider with the stored key. Other links are started as a process
        /// from their absolute URI. Any exception is swallowed, and the event is always marked
        /// handled so the Hyperlink does not navigate by itself.
        /// </summary>
        private void linkInfo_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                if (isHelpLink)
                    HelpProvider.OpenHelp(e.Uri.OriginalString);
                else
                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch(Exception) { }
            e.Handled = true;
        }

    }
}
