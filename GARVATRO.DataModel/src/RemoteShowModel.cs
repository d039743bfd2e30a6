/*
 * Declares the delegate signatures and enums for a remote control link carried over UDP:
 * discovery, connect, accept or reject, login and logout, status, chat, menu execution and avatar
 * images. The message type numbers are grouped in bands: 1–7 for the session, 10–11 for status,
 * 20–22 for control, 30–32 for chat and 100–103 for errors. Reply names are aliases of request or
 * error numbers, so a reply carries the same number as the message it answers.
 */
using System;
using System.Xml.Serialization;
using PELLERIX.BinaryPCL;
using PELLERIX.CommonPCL;
using System.IO;

namespace GARVATRO.DataModel
{
    #region Delegate definitions

    /// <summary>
    /// The handler receives the UDPService that got the message, so one handler can serve more than
    /// one service.
    /// </summary>
    public delegate void RecievedUDPMessage(UDPService sender, IIPEndPoint endpoint, BinMsgIOV4 msg);
    public delegate void DiscoveryEvent(IIPEndPoint endPoint, string id, string name);
    public delegate void ConnectErrorEvent(IIPEndPoint endPoint, string id);
    public delegate void AcceptEvent(IIPEndPoint endPoint, string id);
    public delegate void RejectEvent(IIPEndPoint endPoint, string id);
    public delegate void LoginEvent(IIPEndPoint endPoint, bool success);
    public delegate void LogoutEvent(IIPEndPoint endPoint, bool success);
    public delegate void StatusEvent(IIPEndPoint endPoint);
    public delegate void NewClientWantConnection(string id, string name);
    public delegate void ChatEvent(IIPEndPoint endPoint, bool isOwnMsg, byte targetType, long targetID, string targetName, string message);
    public delegate void ExecuteAction(MenuItemTypes menuItem);
    public delegate void AvatarImage(object obj, MemoryStream ms);

    #endregion

    #region Enum definitions

    /// <summary>
    /// This enum has no access modifier, so it is internal to this assembly, unlike the public
    /// enums around it. The numbers are explicit, so the gaps between bands leave room for new
    /// members without renumbering.
    /// </summary>
    enum RemoteMessageTypes
    {
        mtDiscovery = 1,
        mtConnect = 2,
        mtLogin = 3,
        mtLogout = 4,
        mtAccepted = 5,
        mtReject = 6,
        mtPing = 7,

        mtStatus = 10,
        mtTrainingValues = 11,

        mtExecuteMenu = 20,
        mtUserAction = 21,
        mtPanelCommand = 22,

        mtChatMessage = 30,
        mtRaceUsers = 31,
        mtClearChats = 32,

        mtLoginError = 100,
        mtLogoutError = 101,
        mtExecuteMenuError = 102,
        mtConnectError = 103,

        // the trainer's replies, under the numbers the remote app waits for
        mtDiscoveryAck = mtDiscovery,
        /// <summary>
        /// mtLoginAccepted is 3, the same as mtLogin, so the type number alone cannot tell a login
        /// request from its acceptance. The direction of the message has to decide which name
        /// applies.
        /// </summary>
        mtLoginAccepted = mtLogin,
        mtLogoutAccepted = mtLogout,
        mtPong = mtPing,
        /// <summary>
        /// The three negative replies share 100, 101 and 103 with the error members. 102
        /// (mtExecuteMenuError) has no reply alias.
        /// </summary>
        mtNotPaired = mtLoginError,
        mtNotLoggedIn = mtLogoutError,
        mtNotAccepted = mtConnectError
    }

    public enum RemoteClientOS
    {
        Unknown = 0,
        Windows = 1,
        WindowsPhone = 2,
        UniversalWindows = 3,
        iOS = 4,
        Android = 5
    }

    /// <summary>
    /// Directions take 0–3 and the pair of step keys takes 4–5.
    /// </summary>
    public enum RemotePanelCommands
    {
        rpcLeft = 0,
        rpcRight = 1,
        rpcUp = 2,
        rpcDown = 3,
        rpcMinus = 4,
        rpcPlus = 5
    }

    #endregion
}
