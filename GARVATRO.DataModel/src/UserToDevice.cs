/*
 * Links a device to the user working with it, together with an online ID, a Use flag, a training
 * to continue and a remote ID. UserToDeviceList adds lookups by user and by remote ID over a list
 * of these links.
 */
using System.Collections.Generic;
using GARVATRO.Database;
using GARVATRO.Device;
using GARVATRO.OnlineClient;
using PELLERIX.CommonPCL;
using static GARVATRO.Device.Common;

namespace GARVATRO.DataModel
{
    public class UserToDevice
    {
        private DeviceBase _device;
        private User _user;
        private long _onlineID;
        private bool _use;
        private Training _training;
        private string _remoteID;

        /// <summary>
        /// OnlineID starts at -1, Use starts as true and no training is set.
        /// </summary>
        public UserToDevice(DeviceBase dev, User user, string remote)
        {
            _device = dev;
            _user = user;
            _onlineID = -1;
            _use = true;
            _training = null;
            _remoteID = remote;
        }

        public DeviceBase Device
        {
            get { return _device; }
            set { _device = value; }
        }

        public User UserData
        {
            get { return _user; }
            set { _user = value; }
        }

        public long OnlineID
        {
            get { return _onlineID; }
            set { _onlineID = value; }
        }

        public bool Use
        {
            get { return _use; }
            set { _use = value; }
        }

        public Training TrainingForContinue
        {
            get { return _training; }
            set { _training = value; }
        }

        public string RemoteID
        {
            get { return _remoteID; }
            set { _remoteID = value; }
        }
    }

    public class UserToDeviceList : List<UserToDevice>
    {
        /// <summary>
        /// Compares each entry's UserData with the given user using == and stops at the first
        /// match; an empty list gives false.
        /// </summary>
        public bool ContainsUser(User user)
        {
            foreach (var u in this)
            {
                if (u.UserData == user)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// An empty remote ID never matches, even if entries carry an empty RemoteID. Null is not
        /// caught here and matches entries whose RemoteID is null.
        /// </summary>
        public bool ContainsRemote(string remote)
        {
            if (remote == "")
                return false;
            foreach (var u in this)
            {
                if (u.RemoteID == remote)
                    return true;
            }

            return false;
        }
    }
}
