/*
 * Declares the shared enums and delegate signatures used across the data model. Several enums give
 * one value two names: members declared as `X = Y` reuse the other member's integer, so both names
 * compare equal. The delegates fix the argument lists for events such as user actions, chat
 * messages, sync results, voice output progress and device controller keys.
 */
using System;
using PELLERIX.CommonPCL;
using PELLERIX.BinaryPCL;
using System.Xml.Serialization;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// The values are explicit (0, 1, 2). MediaPlayer and VLCPlayer are aliases of 0 and 1, so a
    /// switch cannot list both an alias and its original as case labels; the compiler rejects the
    /// duplicate constant.
    /// </summary>
    public enum VideoPlayer : int
    {
        vpMediaElement = 0,
        vpVideoLAN = 1,
        vpMediaKit = 2,
        // names the program uses
        MediaPlayer = vpMediaElement, VLCPlayer = vpVideoLAN
    }

    /// <summary>
    /// Members are numbered implicitly from miLogin = 0 up to miTextmode = 13. Inserting a member
    /// in the middle shifts the number of every later member.
    /// </summary>
    public enum MenuItemTypes
    {
        miLogin,
        miLogout,
        miExit,

        miFitness,
        miWalking,

        miBrakeLevel,
        miPulse,

        miAnimation,
        miVideoTour,

        miCoaching,

        miEndTraining,

        miNormalView,
        miFullscreen,
        miTextmode,

        // names the program's panel menu uses
        LOGIN = miLogin, LOGOUT = miLogout, EXIT = miExit, FITNESS_TRAINING = miFitness, TREADMILL = miWalking,
        /// <summary>
        /// Each upper-case name is an alias of an mi member, for example ROWER equals miBrakeLevel
        /// (5). ToString on such a value may give either name, so compare values, not names.
        /// </summary>
        ROWER = miBrakeLevel, PULSE_TRAINING = miPulse, ANIMATION_TRAINING = miAnimation, ATHLETES_TOUR = miVideoTour,
        COACHING = miCoaching, END_TRAINING = miEndTraining, NORMAL_VIEW = miNormalView, FULLSCREEN_VIEW = miFullscreen,
        TEXTMODE_VIEW = miTextmode
    }

    public enum CWindowState
    {
        Maximized = 0, Minimized = 1, Normal = 2
    }

    public delegate void SignalWaitingEventHandler(bool wait, string msg);
    public delegate void UserAction(int deviceHandle, UserActions action);
    public delegate void ButtonPressEvent(bool press);
    public delegate void ChatMessage(sbyte targetType, long targetID, String msg);
    public delegate void SyncStatus(int result, DateTime expire, long currentStorageSize, long storageSize);
    public delegate void VoiceOutputCompletedHandler();
    public delegate void VoiceOutputPositionHandler(int pos, int wordLen);
    public delegate void UploadTrackHandler(bool success);
    public delegate void DeviceControllerEvent(int handle, GARVATRO.Device.ControllerKeys key, int state);
}
