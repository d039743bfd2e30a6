using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GARVATRO.Controls;
using GARVATRO.Database;
using GARVATRO.DataModel;
using GARVATRO.OnlineClient;

namespace GARVATRO
{
    /// <summary>
    /// The online lobby: the portal's group and team screens, the races open on the race server
    /// with their join links, and the lobby chat. It answers the race server's main messages: on
    /// connecting it sends the version, then logs in (in studio mode with the studio users), keeps
    /// the race list current and opens the race view when a race was joined.
    /// </summary>
    public partial class Lobby : UserControl
    {
        private List<Race> _races = new List<Race>();

        public Lobby()
        {
            InitializeComponent();

            GARVATROModel.Instance.DataModel.OnlineClient.MainMessage += new ClientMessageEvent(OnlineClient_MainMessage);
            lbRaces.ItemsSource = _races;
        }

        #region public methods

        /// <summary>
        /// Called when the lobby is shown: the team screen and the race list are brought up to
        /// date. A connection that is already logged in is used as it is.
        /// </summary>
        public void initLobby()
        {
            Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
            chat.OwnUsername = cl.getMyUsername();
            GARVATROModel.Instance.OnlineView.Init();
            if (cl.isConnected() && cl.getMyID() > 0)
            {
                cl.refreshRaceList();
            }
            updateRaceList();
        }

        public void clearChat()
        {
            chat.Clear();
        }

        #endregion

        #region race server

        private static string portalPassword(User user)
        {
            string pw = user.PortalPassword;
            if (user.PortalPassword2 != null)
            {
                byte[] pwd = GARVATRODataModel.Platform.Decrypt(user.PortalPassword2);
                pw = Encoding.UTF8.GetString(pwd, 0, pwd.Length);
            }
            return pw;
        }

        /// <summary>
        /// Logs into the race server with the portal account of the current user, in studio mode
        /// with that of the first studio user that has one.
        /// </summary>
        private void login()
        {
            Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
            User user = null;
            if (GARVATROModel.Instance.DataModel.StudioModus)
            {
                foreach (UserToDevice utd in GARVATROModel.Instance.DataModel.StudioUsers)
                {
                    if (utd.UserData != null && !String.IsNullOrEmpty(utd.UserData.PortalUsername))
                    {
                        user = utd.UserData;
                        break;
                    }
                }
            }
            else
            {
                user = GARVATROModel.Instance.DataModel.CurrentUser;
            }
            if (user == null || String.IsNullOrEmpty(user.PortalUsername))
            {
                chat.addErrorMessage((string)Application.Current.Resources["ERROR_TYPE_NOTLOGGEDIN"]);
                return;
            }
            cl.login(user.PortalUsername, portalPassword(user));
        }

        /// <summary>
        /// In studio mode every studio user with a portal account is logged in as a studio user,
        /// so the studio can ride for each of them.
        /// </summary>
        private void loginStudioUsers()
        {
            Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
            foreach (UserToDevice utd in GARVATROModel.Instance.DataModel.StudioUsers)
            {
                if (utd.UserData != null && !String.IsNullOrEmpty(utd.UserData.PortalUsername))
                {
                    cl.loginStudioUser(utd.UserData.PortalUsername, portalPassword(utd.UserData));
                }
            }
        }

        /// <summary>
        /// Copies the client's race list (read under its lock) into the list shown.
        /// </summary>
        private void updateRaceList()
        {
            Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
            _races.Clear();
            cl.RaceListMutex.AcquireReaderLock(-1);
            try
            {
                _races.AddRange(cl.RaceList);
            }
            finally
            {
                cl.RaceListMutex.ReleaseReaderLock();
            }
            lbRaces.Items.Refresh();
        }

        private void showRaceView()
        {
            if (GARVATROModel.Instance.DataModel.StudioModus)
            {
                GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.RaceViewControl);
            }
            else
            {
                GARVATROModel.Instance.View.ShowView(GARVATROModel.Instance.UserMenuControl);
                GARVATROModel.Instance.View.ShowUserView(GARVATROModel.Instance.RaceViewControl);
            }
        }

        /// <summary>
        /// Any message the lobby cannot read only ends up in the trace.
        /// </summary>
        private void OnlineClient_MainMessage(ClientEventArgs e)
        {
            try
            {
                Client cl = GARVATROModel.Instance.DataModel.OnlineClient;
                if (e.Message != null)
                {
                    e.Message.reset();
                }

                switch (e.Typ)
                {
                    case ClientMessageType.mtOpen:
                        Version v = typeof(Lobby).Assembly.GetName().Version;
                        cl.sendVersion(v.Major * 100 + v.Minor);
                        break;
                    case ClientMessageType.mtVersionOk:
                        login();
                        break;
                    case ClientMessageType.mtLoggedIn:
                        chat.OwnUsername = cl.getMyUsername();
                        if (GARVATROModel.Instance.DataModel.StudioModus)
                        {
                            loginStudioUsers();
                        }
                        break;
                    case ClientMessageType.mtClose:
                        _races.Clear();
                        lbRaces.Items.Refresh();
                        break;
                    case ClientMessageType.mtError:
                    case ClientMessageType.mtStudioError:
                    case ClientMessageType.mtPacketError:
                        {
                            int errorMsgType = e.Message.getMessageType();
                            if (!cl.isReconnecting())
                            {
                                if (MessageTypes.ErrorMapping.ContainsKey(errorMsgType))
                                {
                                    chat.addErrorMessage("ERROR: " + (string)Application.Current.Resources[MessageTypes.ErrorMapping[errorMsgType]]);
                                }
                                else
                                {
                                    chat.addErrorMessage("ERROR " + errorMsgType);
                                }
                            }
                        }
                        break;
                    case ClientMessageType.mtChat:
                        {
                            Int64 userID = e.Message.getInt64Value();
                            string line = e.Message.getStringValue();
                            RaceUser ru = cl.getUserByID(userID);
                            chat.addChatLine(ru != null ? ru.Username : cl.getUsernameByID(userID), line);
                        }
                        break;
                    case ClientMessageType.mtNewUser:
                        {
                            Int64 userID = e.Message.getInt64Value();
                            chat.addEnterMessage(e.Message.getStringValue());
                        }
                        break;
                    case ClientMessageType.mtNewRace:
                    case ClientMessageType.mtRaceDeleted:
                    case ClientMessageType.mtRaceClosed:
                    case ClientMessageType.mtRaceList:
                    case ClientMessageType.mtRaceUpdate:
                        updateRaceList();
                        break;
                    case ClientMessageType.mtJoined:
                        GARVATROModel.Instance.RaceViewControl.initJoinedRace();
                        showRaceView();
                        break;
                    case ClientMessageType.mtRejoined:
                        GARVATROModel.Instance.RaceViewControl.initRejoinedRace();
                        showRaceView();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Lobby::OnlineClient_MainMessage: " + ex.Message);
            }
        }

        #endregion

        #region events

        private void chat_OnSendChatLine(string line)
        {
            GARVATROModel.Instance.DataModel.OnlineClient.sendChatMessage(line);
        }

        /// <summary>
        /// A race with a password asks for it first; cancelling the prompt joins nothing.
        /// </summary>
        private void linkJoinRace_Click(object sender, RoutedEventArgs e)
        {
            Race r = (sender as Hyperlink).Tag as Race;
            if (r == null)
                return;
            string pw = "";
            if (r.HasPW)
            {
                pw = Password.getPassword();
                if (pw == null)
                    return;
            }
            GARVATROModel.Instance.DataModel.OnlineClient.joinRace(r.ID, pw);
        }

        /// <summary>
        /// The race is created on the race server with the values of the create dialog; the
        /// server's confirmation adds it to the list, and the creator joins it from there.
        /// </summary>
        private void btCreateRace_Click(object sender, RoutedEventArgs e)
        {
            CreateRace cc = GARVATROModel.Instance.CreateRaceControl;
            if (!CreateRace.createRace() || cc.SelectedCourse == null)
                return;

            OnlineDeviceType dt = OnlineDeviceType.odtInvalid;
            if (GARVATROModel.Instance.DataModel.CurrentDevice != null)
            {
                if (GARVATROModel.Instance.DataModel.CurrentDevice.IsWheelErgometer)
                    dt = OnlineDeviceType.odtRadErgo;
                else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsCrossErgometer)
                    dt = OnlineDeviceType.odtCrossErgo;
                else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsTreadmill)
                    dt = OnlineDeviceType.odtLaufband;
                else if (GARVATROModel.Instance.DataModel.CurrentDevice.IsRower)
                    dt = OnlineDeviceType.odtRower;
            }

            GARVATROModel.Instance.DataModel.OnlineClient.createRace(cc.Title, cc.GroupID > 0 ? RaceTypeEnum.rtGroup : RaceTypeEnum.rtAdHoc, dt,
                (UInt64)cc.SelectedCourse.ID, 99, cc.Description, cc.Password, cc.Reality ? cc.RealityFactor : 0, cc.Gearset, OnlineAutomatic.oaNone,
                cc.TargetPulse ? cc.TargetPulseValue : -1, cc.GroupID, cc.FixTargetPulseValue,
                (float)cc.StartDistance, (float)cc.TargetDistance, cc.SelectedCourse.StartPointID, cc.SelectedCourse.EndPointID,
                (float)(cc.UseHeadwind ? cc.HeadwindDirection : -1), (float)(cc.UseHeadwind ? cc.HeadwindSpeed : -1), false);
        }

        private void btBack_Click(object sender, RoutedEventArgs e)
        {
            if (GARVATROModel.Instance.DataModel.StudioModus)
            {
                GARVATROModel.Instance.Controller.ShowStartmenu();
            }
            else
            {
                GARVATROModel.Instance.View.ShowUserView(GARVATROModel.Instance.UserInfoControl);
            }
        }

        #endregion
    }
}
