/*
 * Carries the handle of a device whose online status has changed, for event subscribers.
 */
using System;

namespace GARVATRO.Device
{
    public class DeviceOnlineStatusEventArgs : EventArgs
    {
        int fhandle;

        public DeviceOnlineStatusEventArgs(int handle)
        {
            fhandle = handle;
        }

        public int Handle
        {
            get { return fhandle; }
        }
    }
}
