using System;
using PELLERIX.CommonPCL;
using static GARVATRO.Database.Common;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// One remote app known to the trainer's RemoteControl: who it is, whether it is paired and
    /// logged in, where it was last heard from, the device it steers and what it may set there
    /// (sent to it with every status).
    /// </summary>
    public class RemoteClient
    {
        public RemoteClient()
        {
            GUID = "";
            Name = "";
            OS = RemoteClientOS.Unknown;
        }

        public string GUID { get; set; }
        public string Name { get; set; }
        public RemoteClientOS OS { get; set; }

        /// <summary>
        /// Accepted by the user; only paired clients are saved and may log in.
        /// </summary>
        public bool Paired { get; set; }
        public bool Connected { get; set; }
        public IIPEndPoint EndPoint { get; set; }
        /// <summary>
        /// Last message of the client (UTC); after 30 seconds of silence it counts as gone.
        /// </summary>
        public DateTime LastPing { get; set; }
        public int DeviceHandle { get; set; }

        public bool CanSetGear { get; set; }
        public int MinGear { get; set; }
        public int MaxGear { get; set; }
        public int CurGear { get; set; }
        public bool HasGearPanels { get; set; }

        public bool CanSetAutoGear { get; set; }
        public int MinAutoGear { get; set; }
        public int MaxAutoGear { get; set; }
        public int CurAutoGear { get; set; }

        public bool CanSetBrakeLevel { get; set; }
        public int MinBrakeLevel { get; set; }
        public int MaxBrakeLevel { get; set; }
        public int CurBrakeLevel { get; set; }

        public bool CanSetSpeed { get; set; }
        public double MinSpeed { get; set; }
        public double MaxSpeed { get; set; }
        public double CurSpeed { get; set; }

        public bool CanChangeProgramValue1 { get; set; }
        public ValueKey ProgramValueKey1 { get; set; }
        public bool CanChangeProgramValue2 { get; set; }
        public ValueKey ProgramValueKey2 { get; set; }

        /// <summary>
        /// The list of paired devices shows the name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
