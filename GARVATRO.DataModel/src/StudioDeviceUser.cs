/*
 * Links an integer device handle to a numeric user ID and a string remote ID.
 */
using System;
using System.Xml.Serialization;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public struct StudioDeviceUser
    {
        public Int32 DeviceHandle { get; set; }
        public Int32 UserID { get; set; }
        public String RemoteID { get; set; }
    }
}
