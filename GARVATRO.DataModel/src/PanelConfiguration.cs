using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using GARVATRO.Device;
using static GARVATRO.Device.Common;

namespace GARVATRO.DataModel
{
    /// <summary>
    /// The control panel settings per device handle, kept in the panel config file
    /// (GARVATRO3PanelConfig.xml in the config folder): the direction of the panel in the
    /// animation, the gear panel (shifter) of the device and whether its two gear panels are
    /// swapped. A handle without settings gives pdTop, no gear panel, not swapped.
    /// </summary>
    public class PanelConfiguration
    {
        /// <summary>
        /// The settings of one device as the file holds them.
        /// </summary>
        public class DevicePanel
        {
            public int Handle { get; set; }
            public PanelDirection Direction { get; set; }
            public GearPanelTypes GearPanel { get; set; }
            public bool ReverseGearPanel { get; set; }
        }

        private readonly object _lock = new object();
        private List<DevicePanel> _panels = new List<DevicePanel>();
        private string _filename;

        /// <summary>
        /// Reads the file; a missing or unreadable file gives no settings. Save writes to the same
        /// file.
        /// </summary>
        public void Load(string filename)
        {
            List<DevicePanel> panels = new List<DevicePanel>();
            try
            {
                if (GARVATRODataModel.Platform.FileExists(filename))
                {
                    using (Stream s = GARVATRODataModel.Platform.OpenFileForReading(filename))
                    {
                        XmlSerializer xmls = new XmlSerializer(typeof(List<DevicePanel>));
                        panels = (List<DevicePanel>)xmls.Deserialize(s);
                    }
                }
            }
            catch (Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("PanelConfiguration.Load: " + ex.Message);
            }
            lock (_lock)
            {
                _filename = filename;
                _panels = panels;
            }
        }

        public void Save()
        {
            try
            {
                lock (_lock)
                {
                    using (Stream s = GARVATRODataModel.Platform.OpenFileForWriting(_filename))
                    {
                        XmlSerializer xmls = new XmlSerializer(typeof(List<DevicePanel>));
                        xmls.Serialize(s, _panels);
                    }
                }
            }
            catch (Exception ex)
            {
                GARVATRODataModel.Platform.TraceWriteLine("PanelConfiguration.Save: " + ex.Message);
            }
        }

        private DevicePanel find(int handle, bool create)
        {
            foreach (DevicePanel p in _panels)
            {
                if (p.Handle == handle)
                    return p;
            }
            if (!create)
                return null;
            DevicePanel panel = new DevicePanel { Handle = handle, Direction = PanelDirection.pdTop, GearPanel = GearPanelTypes.None };
            _panels.Add(panel);
            return panel;
        }

        public PanelDirection GetPanelDirection(int handle)
        {
            lock (_lock)
            {
                DevicePanel p = find(handle, false);
                return p != null ? p.Direction : PanelDirection.pdTop;
            }
        }

        public void SetPanelDirection(int handle, PanelDirection direction)
        {
            lock (_lock)
                find(handle, true).Direction = direction;
        }

        public GearPanelTypes GetGearPanel(int handle)
        {
            lock (_lock)
            {
                DevicePanel p = find(handle, false);
                return p != null ? p.GearPanel : GearPanelTypes.None;
            }
        }

        public void SetGearPanel(int handle, GearPanelTypes gearPanel)
        {
            lock (_lock)
                find(handle, true).GearPanel = gearPanel;
        }

        public bool GetReverseGearPanel(int handle)
        {
            lock (_lock)
            {
                DevicePanel p = find(handle, false);
                return p != null && p.ReverseGearPanel;
            }
        }

        public void SetReverseGearPanel(int handle, bool reverse)
        {
            lock (_lock)
                find(handle, true).ReverseGearPanel = reverse;
        }

        /// <summary>
        /// Forgets the settings of a removed device.
        /// </summary>
        public void DeleteHandle(int handle)
        {
            lock (_lock)
                _panels.RemoveAll(p => p.Handle == handle);
        }
    }
}
