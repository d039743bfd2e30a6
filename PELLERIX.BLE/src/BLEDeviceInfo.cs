/*
 * Holds what is known about one Bluetooth LE device interface: its device path, interface and
 * info-class identifiers, and device properties such as friendly name and Bluetooth address.
 * Values are assigned through internal setters from within the assembly, so outside callers can
 * only read them. The Is* properties classify the interface by searching the lower-cased device
 * path for a service UUID.
 */
using System;
using System.Linq;

namespace PELLERIX.BLE
{
    public class BLEDeviceInfo
    {
        /// <summary>
        /// Starts as null, and every Is* property lower-cases this path, so DevicePath must be
        /// assigned before any of them is read.
        /// </summary>
        private string _devicePath = null;
        private uint _interfaceFlags;
        private Guid _interfaceClass;
        private Guid _infoClass;
        private uint _infoDevInst;

        //Properties
        private bool _propertyEnabled;
        private string _propertyFriendlyName;
        private Guid _propertyClassGuid;
        private string _propertyDeviceInstanceId;
        private Guid _propertyContainerId;

        private string _propertyBTAddress;
        private Guid _propertyBTGUID;
        private string _propertyBTManufacturer;
        private string _propertyBTProduct;

        /// <summary>
        /// Leaves every field at its default; the values are filled in afterwards through the
        /// internal setters.
        /// </summary>
        public BLEDeviceInfo()
        {

        }



        public string DevicePath { get { return _devicePath; } internal set { _devicePath = value; } }
        public uint InterfaceFlags { get { return _interfaceFlags; } internal set { _interfaceFlags = value; } }
        public Guid InterfaceClass { get { return _interfaceClass; } internal set { _interfaceClass = value; } }
        public Guid InfoClass { get { return _infoClass; } internal set { _infoClass = value; } }
        public uint InfoDevInst { get { return _infoDevInst; } internal set { _infoDevInst = value; } }
        public bool PropertyEnabled { get { return _propertyEnabled; } internal set { _propertyEnabled = value; } }
        public string PropertyFriendlyName { get { return _propertyFriendlyName; } internal set { _propertyFriendlyName = value; } }
        public Guid PropertyClassGuid { get { return _propertyClassGuid; } internal set { _propertyClassGuid = value; } }
        public string PropertyDeviceInstanceId { get { return _propertyDeviceInstanceId; } internal set { _propertyDeviceInstanceId = value; } }
        public Guid PropertyContainerId { get { return _propertyContainerId; } internal set { _propertyContainerId = value; } }
        public string PropertyBTAddress { get { return _propertyBTAddress; } internal set { _propertyBTAddress = value; } }
        public Guid PropertyBTGUID { get { return _propertyBTGUID; } internal set { _propertyBTGUID = value; } }
        public string PropertyBTManufacturer { get { return _propertyBTManufacturer; } internal set { _propertyBTManufacturer = value; } }
        public string PropertyBTProduct { get { return _propertyBTProduct; } internal set { _propertyBTProduct = value; } }
        /// <summary>
        /// The next six checks look for a 16-bit Bluetooth SIG service number expanded with the
        /// standard base UUID and wrapped in braces. The path is lower-cased first so that
        /// uppercase hex still matches: a path containing {0000180D-...} becomes {0000180d-...} and
        /// matches.
        /// </summary>
        public bool IsHeartRateService { get { return _devicePath.ToLower().Contains("{0000180d-0000-1000-8000-00805f9b34fb}"); } }
        public bool IsCyclingSpeedAndCadence { get { return _devicePath.ToLower().Contains("{00001816-0000-1000-8000-00805f9b34fb}"); } }
        public bool IsCyclingPower{ get { return _devicePath.ToLower().Contains("{00001818-0000-1000-8000-00805f9b34fb}"); } }
        public bool IsDeviceInformationService { get { return _devicePath.ToLower().Contains("{0000180a-0000-1000-8000-00805f9b34fb}"); } }
        public bool IsGenericAccessService { get { return _devicePath.ToLower().Contains("{00001800-0000-1000-8000-00805f9b34fb}"); } }
        public bool IsBatteryService { get { return _devicePath.ToLower().Contains("{0000180f-0000-1000-8000-00805f9b34fb}"); } }
        /// <summary>
        /// Unlike the checks above, these two search for the UUID without braces, so a match
        /// anywhere in the path counts, braced or not.
        /// </summary>
        public bool IsELNERIOService { get { return _devicePath.ToLower().Contains("638af000-7bde-3e25-ffc5-9de9b2a0197a"); } }
        public bool IsFECService { get { return _devicePath.ToLower().Contains("6e40fec1-b5a3-f393-e0a9-e50e24dcca9e"); } }
    }
}
