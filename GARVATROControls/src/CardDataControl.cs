/*
 * Lets the user read a card or memory stick into a CardData object, shows the profile name and
 * training-session count, and offers writing back and navigation. A read or write starts from a
 * button: it shows a waiting message through ControlsModel.Instance, hooks onCardReaderReady as
 * the completion callback and disables the whole control. The callback stores the status, shows
 * the matching localized error text, re-enables the control, redraws through showData and hides
 * the waiting message. showData publishes a successfully read profile to ControlsModel.Instance,
 * and initForm reads it back on the next open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ZendaNix.ErgoStick;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Interaction logic for CardDataControl.xaml
    /// </summary>
    public partial class CardDataControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Null until a read is started or initForm finds card data in ControlsModel; the same
        /// object is reused for later reads and writes.
        /// </summary>
        private CardData currentData;

        /// <summary>
        /// Public delegate field, called by CloseControl with null event args.
        /// </summary>
        public EventHandler OnApply;
        /// <summary>
        /// Status of the last read or write; showData shows data only while it is KC_NO_ERROR.
        /// </summary>
        tdeElnerioCardErrors returnStatus;

        public CardDataControl()
        {
            InitializeComponent();
            // Merges the application resources so the Msg_CardError_ and Status_ lookups below
            // find their strings.
            Resources.MergedDictionaries.Add(Application.Current.Resources);
        }

        public void ShowControl()
        {
            this.btSearchStick.Focus();
        }

        /// <summary>
        /// Always returns true, after notifying OnApply if it is set.
        /// </summary>
        public bool CloseControl()
        {
            if (OnApply != null)
            {
                OnApply(this, null);
            }
            return true;
        }
        public void FocusControl()
        {
            this.btSearchStick.Focus();
        }
        private void enableMenuButtons(Boolean enable)
        {
            btUser.IsEnabled = enable;
            btPrograms.IsEnabled = enable;
            btTrainingData.IsEnabled = enable;
        }

        public CardData getCurrentData()
        {
            return currentData;
        }

        /// <summary>
        /// Hides the Programs and User buttons when their commands are not set, then takes card
        /// data back from ControlsModel only if the card is the current data source, so any other
        /// source leaves the form empty.
        /// </summary>
        public void initForm()
        {
            if (ControlsModel.Instance.ShowProgramsCommand == null)
            {
                this.btPrograms.Visibility = Visibility.Hidden;
            }
            if (ControlsModel.Instance.ShowUserDataCommand == null)
            {
                this.btUser.Visibility = Visibility.Hidden;
            }
            this.lbErrorText.Content = "";
            currentData = null;
            if (ControlsModel.Instance.DataSourceType == DataSourceType.dstCard)
            {
                currentData = ControlsModel.Instance.CurrentCardData;
            }
            showData();
            this.btSearchStick.Focus();
        }

        /// <summary>
        /// Completion callback for doReadData and doWriteData; it is the only place that re-enables
        /// the control and clears the waiting message shown by the button handlers.
        /// </summary>
        private void onCardReaderReady(tdeElnerioCardErrors status)
        {
            returnStatus = status;
            // Statuses not listed here leave the previous message text in place.
            switch (status)
            {
                case tdeElnerioCardErrors.KC_NO_ERROR:
                    this.lbErrorText.Content = "";
                    break;
                case tdeElnerioCardErrors.KC_ERR_CARD_NOT_FORMATTED:
                    this.lbErrorText.Content = this.Resources["Msg_CardError_KC_ERR_CARD_NOT_FORMATTED"];
                    break;
                case tdeElnerioCardErrors.KC_ERR_CARD_REMOVED:
                    this.lbErrorText.Content = this.Resources["Msg_CardError_KC_ERR_CARD_REMOVED"];
                    break;
                case tdeElnerioCardErrors.KC_ERR_CARDREADER_PROBLEM:
                    this.lbErrorText.Content = this.Resources["Msg_CardError_KC_ERR_CARDREADER_PROBLEM"];
                    break;
                case tdeElnerioCardErrors.KC_ERR_DLL_NOT_FOUND:
                    this.lbErrorText.Content = this.Resources["Msg_CardError_KC_ERR_DLL_NOT_FOUND"];
                    break;
                case tdeElnerioCardErrors.KC_ERR_FILE_NOT_FOUND:
                    this.lbErrorText.Content = this.Resources["Msg_CardError_KC_ERR_FILE_NOT_FOUND"];
                    break;
                case tdeElnerioCardErrors.KC_ERR_FILESYSTEM_CORRUPT:
                    this.lbErrorText.Content = this.Resources["Msg_CardError_KC_ERR_FILESYSTEM_CORRUPT"];
                    break;
                case tdeElnerioCardErrors.KC_ERR_NO_CARDREADER:
                    this.lbErrorText.Content = this.Resources["Msg_CardError_KC_ERR_NO_CARDREADER"];
                    break;
                case tdeElnerioCardErrors.KC_ERR_UNKNOWN_CARD_TYPE:
                    this.lbErrorText.Content = this.Resources["Msg_CardError_KC_ERR_UNKNOWN_CARD_TYPE"];
                    break;
                case tdeElnerioCardErrors.KC_ERR_READ_FAILED:
                    this.lbErrorText.Content = this.Resources["Msg_CardError_KC_ERR_READ_FAILED"];
                    break;
            }
            this.IsEnabled = true;
            this.showData();
            ControlsModel.Instance.ShowWaiting(false, "");
        }
        private void btSearchStick_Click(object sender, RoutedEventArgs e)
        {
            ControlsModel.Instance.ShowWaiting(true, (string)this.Resources["Status_CardReading"]);
            // Creates a CardData only on the first read; later reads reuse the same object.
            if (currentData == null)
            {
                currentData = new CardData();
            }
            // The callback is attached again before each read and each write, so whichever
            // operation ran last reports back here.
            currentData.OnCardDataReadyStatus = onCardReaderReady;
            currentData.doReadData();
            this.IsEnabled = false;
        }

        /// <summary>
        /// Starts by clearing the labels and disabling the menu and write buttons, so a failed
        /// status, missing data or a null profile leaves them all disabled.
        /// </summary>
        private void showData()
        {

            enableMenuButtons(false);
            this.btWriteCard.IsEnabled = false;
            this.lbTrainingSessions.Content = "";
            this.lbUserName.Content = "";
            if (currentData != null && returnStatus == tdeElnerioCardErrors.KC_NO_ERROR)
            {
                UserProfile profile = currentData.ProfileData;
                if (profile != null)
                {
                    this.lbUserName.Content = profile.Name;
                    int training = currentData.TrainingSessions.Count;
                    this.lbTrainingSessions.Content = training.ToString();
                    enableMenuButtons(true);
                    // Publishes the read data as the application's current source, which initForm
                    // relies on.
                    ControlsModel.Instance.CurrentCardData = currentData;
                    ControlsModel.Instance.DataSourceType = DataSourceType.dstCard;

                    // Writing back is offered only for profiles whose data source is the memory
                    // stick.
                    if (profile.DataSource == DataSourceEnum.dtsiMemorystick)
                    {
                        this.btWriteCard.IsEnabled = true;
                    }
                }
            }
            else
            {
                this.lbTrainingSessions.Content = "";
                this.lbUserName.Content = "";
            }
        }

        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no BackCommand is set; the same null check guards the other
            // navigation buttons.
            if (ControlsModel.Instance.BackCommand != null)
            {
                ControlsModel.Instance.BackCommand.Execute(null);
            }
        }

        /// <summary>
        /// currentData is non-null here: showData enables this button only after a successful read
        /// that produced a profile.
        /// </summary>
        private void btWriteCard_Click(object sender, RoutedEventArgs e)
        {
            ControlsModel.Instance.ShowWaiting(true, (string)this.Resources["Status_CardWriting"]);
            currentData.OnCardDataReadyStatus = onCardReaderReady;
            currentData.doWriteData();
            this.IsEnabled = false;
        }

        private void OnCloseSubControl(object sender, EventArgs e)
        {
            this.Visibility = Visibility.Visible;
        }

        private void btUser_Click(object sender, RoutedEventArgs e)
        {
            if (ControlsModel.Instance.ShowUserDataCommand != null)
            {
                ControlsModel.Instance.ShowUserDataCommand.Execute(null);
            }
        }

        private void btPrograms_Click(object sender, RoutedEventArgs e)
        {
            if (ControlsModel.Instance.ShowProgramsCommand != null)
            {
                ControlsModel.Instance.ShowProgramsCommand.Execute(null);
            }
        }

        private void btTrainingData_Click(object sender, RoutedEventArgs e)
        {
            if (ControlsModel.Instance.ShowTrainingSessionsCommand != null)
            {
                ControlsModel.Instance.ShowTrainingSessionsCommand.Execute(null);
            }
        }

        private void CardData_Loaded(object sender, RoutedEventArgs e)
        {
            this.btSearchStick.Focus();
        }
    }
}
