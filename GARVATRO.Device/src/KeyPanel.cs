using System;

namespace GARVATRO.Device
{
    /// <summary>
    /// Tells where a key press came from, decided from panel and device bits in the raw key info;
    /// kesUnknown when neither bit is set.
    /// </summary>
    public enum KeyEventSource
    {
        kesUnknown,
        kesPanel,
        kesDevice
    }

    /// <summary>
    /// Immutable payload for one button event. ButtonNumber runs from 1 to 6, and Counter is 0 on
    /// release and counts up the events sent while the key is held.
    /// </summary>
    public class KeyPanelEventArgs : EventArgs
    {
        int fhandle;
        int fbutNum;
        bool fbutState;
        bool fnewEvent;
        int fCounter;
        KeyEventSource fSource;

        public KeyPanelEventArgs(int handle, int butNum, bool butState, bool newEvent, int counter, KeyEventSource source)
        {
            fhandle = handle;
            fbutNum = butNum;
            fbutState = butState;
            fnewEvent = newEvent;
            fCounter = counter;
            fSource = source;
        }

        public int Handle
        {
            get { return fhandle; }
        }
        public int ButtonNumber
        {
            get { return fbutNum; }
        }
        public bool ButtonState
        {
            get { return fbutState; }
        }
        /// <summary>
        /// True when the key went down in the pass that produced this event, or when another key
        /// did earlier in the same pass.
        /// </summary>
        public bool NewEvent
        {
            get { return fnewEvent; }
        }
        public int Counter
        {
            get { return fCounter; }
        }

        public KeyEventSource Source
        {
            get { return fSource; }
        }
    }

    /// <summary>
    /// Immutable payload for a premium-panel controller event; State is 0 or 1 for buttons and the
    /// raw counter for the wheel.
    /// </summary>
    public class ControllerEventArgs : EventArgs
    {
        int _handle;
        ControllerKeys _key;
        int _state;

        /// <summary>
        /// Class to handle controller events.
        /// </summary>
        /// <param name="handle">The device handle</param>
        /// <param name="key">The controller key that changed.</param>
        /// <param name="state">
        ///   * For any button:
        ///   *   1 -> the button's mask bit is set
        ///   *   0 -> the button's mask bit is not set
        ///   * For the wheel:
        ///   * the wheel counter.
        /// </param>
        public ControllerEventArgs(int handle, ControllerKeys key, int state)
        {
            _handle = handle;
            _key = key;
            _state = state;
        }

        public int Handle
        {
            get { return _handle; }
        }

        public ControllerKeys Key
        {
            get { return _key; }
        }

        public int State
        {
            get { return _state; }
        }

    }
}
