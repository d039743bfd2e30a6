/*
 * Wraps one device for display in a device configuration list, exposing its name, type name, port,
 * panel position, panel port and stored ID info as read-only strings. Each property reads the
 * wrapped device on every access, so it follows the device's current state. Type name and panel
 * direction come from the shared data model, and the direction becomes a localized label from the
 * application's resources.
 */
using System.Windows;

namespace GARVATRO
{
    public class DeviceConfigItem
    {
        /// <summary>
        /// Set once by the constructor and never replaced; every property except Device
        /// dereferences it, so it must not be null.
        /// </summary>
        GARVATRO.Device.DeviceBase _device;
        public DeviceConfigItem(GARVATRO.Device.DeviceBase dev)
        {
            _device = dev;
        }

        public GARVATRO.Device.DeviceBase Device
        {
            get { return _device; }
        }
        /// <summary>
        /// die Geräteart
        /// </summary>
        public string Name
        {
            get { return _device.Name; }
        }
        /// <summary>
        /// Name des Gerätetyps
        /// </summary>
        public string TypeName
        {
            get
            {
                return GARVATROModel.Instance.DataModel.getDeviceType(_device);
            }
        }
        /// <summary>
        /// Hardport
        /// </summary>
        public string DevicePort
        {
            get
            {
                // Bluetooth devices report the fixed text "BT" instead of their port.
                if (!_device.isBluetooth())
                    return (_device.DevicePort);
                else
                    return ("BT");
            }
        }
        /// <summary>
        /// Info Panelposition 
        /// </summary>
        public string PanelPosition
        {
            get
            {
                // Demo and ghost devices, and devices whose panel port is zero or negative, get an
                // empty string and skip the direction lookup.
                if (_device.isDemoDevice() || _device.isGhostDevice() || (_device.getPanelPort() <= 0))
                    return "";
                else
                {
                    // Maps the panel direction stored for the device's handle to a resource label,
                    // e.g. Dir90 gives the Panel_Left string; any direction not listed falls
                    // through to the empty string below.
                    switch (GARVATROModel.Instance.DataModel.PanelConfiguration.GetPanelDirection(_device.Handle))
                    {
                        case (GARVATRO.Device.Common.PanelDirection.Dir270): return ((string)Application.Current.Resources["Panel_Bottom"]);
                        case (GARVATRO.Device.Common.PanelDirection.Dir90): return ((string)Application.Current.Resources["Panel_Left"]);
                        case (GARVATRO.Device.Common.PanelDirection.Dir180): return ((string)Application.Current.Resources["Panel_Right"]);
                        case (GARVATRO.Device.Common.PanelDirection.Dir360): return ((string)Application.Current.Resources["Panel_Top"]);
                    }
                    return "";
                }
            }
        }
        /// <summary>
        /// Belegter Panel-Port
        /// </summary>
        public string PanelPort
        {
            get
            {
                return _device.PanelPort;              
            }
        }
        /// <summary>
        /// IDInfo z.B. "18-02-80337 (2.00)"
        /// </summary>
        public string IDInfo
        {
            get{return _device.StoredIDInfo;}
        }
    }
}
