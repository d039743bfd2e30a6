/*
 * Parses a sectioned device table from a stream into lists of devices, excluded devices, device
 * classes and keyboards, and answers lookups on them. The constructor gathers each section's
 * key=value pairs and hands them to addSection whenever a new header starts and once more at the
 * end of the stream. Typed readers turn the raw strings into numbers, reals and flags, with
 * defaults for missing or unreadable values. The lookup methods scan the lists in order and return
 * a default struct whose Valid is false, or -1, when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using GARVATRO.Device;

namespace GARVATRO.DeviceList
{
    /// <summary>
    /// One entry of the device table. A value type: an entry that was not found has Valid false.
    /// </summary>
    public struct Device
    {
        /// <summary>
        /// False in a default Device, so callers tell a miss from a hit by this field alone; the
        /// parser sets it true.
        /// </summary>
        public Boolean Valid;
        public int DeviceID;
        public string DeviceName;
        public string ClassName;
        public string KeyboardName;
        /// <summary>
        /// Flag letters of the trainer, e.g. "M" for animation.
        /// </summary>
        public string Info;
        /// <summary>
        /// Start of the ID the device answers to "ID".
        /// </summary>
        public string RSID;
        public int CA;
        public int MinVE;
        public int MaxVE;
        public double KJFactor;
        public int Baudrate;
        public int WaitAfterRS;
        public DeviceFeatures Features;
    }

    /// <summary>
    /// A device class: type, value range (scaled by Divisor), step and incline range in tenths
    /// of a percent.
    /// </summary>
    public struct DeviceClass
    {
        public Boolean Valid;
        public string Name;
        /// <summary>
        /// Falls back to the section name when the class has no Directory key.
        /// </summary>
        public string DirectoryName;
        public Common.DeviceType DeviceTypeEnum;
        public int LanguageIndex;
        public double MinValue;
        public double MaxValue;
        public int StepWidth;
        /// <summary>
        /// Defaults to 1 when missing, so an unset divisor leaves values unscaled.
        /// </summary>
        public double Divisor;
        public double MinInclination;
        public double MaxInclination;
        public double NormSpeed60RPM;
        public double PowerFactor;

        public int DeviceTypeInt
        {
            get { return (int)DeviceTypeEnum; }
        }

        public bool IsErgometer
        {
            get { return DeviceTypeEnum == Common.DeviceType.dtErgoMeter || DeviceTypeEnum == Common.DeviceType.dtPitchCrossTrainer; }
        }

        public bool IsWheelErgometer
        {
            // A null Name counts as empty. Example: a dtErgoMeter class named "Cross 2" lowers to
            // "cross 2", starts with "cr" and so is not a wheel ergometer.
            get { return IsErgometer && !(DeviceTypeEnum == Common.DeviceType.dtPitchCrossTrainer || (Name ?? "").ToLower().StartsWith("cr")); }
        }
    }

    /// <summary>
    /// The keys of a device: which query reads them (KR, SI4711, TIKP, KRE) and the bit of each
    /// key in the reply.
    /// </summary>
    public struct DeviceKeyboard
    {
        public Boolean Valid;
        public string Name;
        public bool UseKR;
        public bool UseSI;
        public bool UseTIKP;
        public bool UseKRE;
        public bool HasGearPanels;
        public bool HasLightShow;
        public bool CanUseWithoutPanel;
        public int LeftMask;
        public int RightMask;
        public int UpMask;
        public int DownMask;
        public int MinusMask;
        public int PlusMask;
        public int OKMask;
        public int ExtLeftUpMask;
        public int ExtLeftDownMask;
        public int ExtRightUpMask;
        public int ExtRightDownMask;
    }

    /// <summary>
    /// The device table, read from the text of GERAETE.INI: sections [Class name],
    /// [Keyboard name], [Device id] and [Excluded id], each followed by key=value lines; ';'
    /// starts a comment. Devices keep the file order, and the first device is the placeholder
    /// the search slot uses.
    /// </summary>
    public class DeviceList
    {
        /// <summary>
        /// Holds the file order; indexes from getDeviceIndexByID refer to this list.
        /// </summary>
        public List<Device> Devices = new List<Device>();
        /// <summary>
        /// Filled from [Excluded id] sections; none of the lookup methods search it.
        /// </summary>
        public List<Device> ExcludedDevices = new List<Device>();
        public List<DeviceClass> DeviceClasses = new List<DeviceClass>();
        /// <summary>
        /// Only reachable through getKeyboardByName.
        /// </summary>
        private List<DeviceKeyboard> Keyboards = new List<DeviceKeyboard>();

        public DeviceList(Stream stream)
        {
            StreamReader reader = new StreamReader(stream);
            string section = null;
            string sectionName = null;
            Dictionary<string, string> values = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Everything from the first ';' on is dropped before trimming, so a value cannot
                // contain ';'.
                int comment = line.IndexOf(';');
                if (comment > -1)
                    line = line.Substring(0, comment);
                line = line.Trim();
                if (line == "")
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Flushes the section collected so far; on the first header section is still
                    // null and addSection does nothing.
                    addSection(section, sectionName, values);
                    string head = line.Substring(1, line.Length - 2).Trim();
                    int blank = head.IndexOf(' ');
                    // The header splits at its first blank: "[Device 12]" gives section "Device"
                    // and name "12"; "[Class]" gives name "".
                    section = (blank > -1) ? head.Substring(0, blank) : head;
                    sectionName = (blank > -1) ? head.Substring(blank + 1).Trim() : "";
                    // Key lookups ignore case, so "minvalue" and "MinValue" are the same key.
                    values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                else if ((values != null) && (line.IndexOf('=') > 0))
                {
                    // A repeated key in one section keeps the last value.
                    values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
            // The last section has no following header, so it is flushed here.
            addSection(section, sectionName, values);
        }

        private static string text(Dictionary<string, string> values, string key, string def = "")
        {
            string v;
            return values.TryGetValue(key, out v) ? v : def;
        }

        private static int number(Dictionary<string, string> values, string key, int def = 0)
        {
            int v;
            // Invariant culture, so "12" parses; a missing or non-numeric value such as "abc"
            // gives def.
            return int.TryParse(text(values, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
        }

        private static double real(Dictionary<string, string> values, string key, double def = 0)
        {
            double v;
            // "4.5" parses to 4.5, while "4,5" fails under the invariant culture and yields def.
            return double.TryParse(text(values, key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : def;
        }

        private static bool flag(Dictionary<string, string> values, string key)
        {
            // Only a parsable non-zero integer counts as set: "1" and "-1" are true, "yes" is
            // false.
            return number(values, key) != 0;
        }

        private void addSection(string section, string name, Dictionary<string, string> values)
        {
            if (section == null)
                return;
            // The section word is compared in lower case; sections with any other word are
            // silently dropped.
            switch (section.ToLower())
            {
                case "class":
                    DeviceClass c = new DeviceClass();
                    c.Valid = true;
                    c.Name = name;
                    // Example: "[Class Bike]" without a Directory key gets DirectoryName "Bike".
                    c.DirectoryName = text(values, "Directory", name);
                    c.DeviceTypeEnum = (Common.DeviceType)number(values, "Type");
                    c.LanguageIndex = number(values, "LanguageIndex");
                    c.MinValue = real(values, "MinValue");
                    c.MaxValue = real(values, "MaxValue");
                    c.StepWidth = number(values, "StepWidth", 1);
                    c.Divisor = real(values, "Divisor", 1);
                    c.MinInclination = real(values, "MinInclination");
                    c.MaxInclination = real(values, "MaxInclination");
                    c.NormSpeed60RPM = real(values, "NormSpeed60RPM");
                    c.PowerFactor = real(values, "PowerFactor");
                    DeviceClasses.Add(c);
                    break;
                case "keyboard":
                    DeviceKeyboard k = new DeviceKeyboard();
                    k.Valid = true;
                    k.Name = name;
                    k.UseKR = flag(values, "UseKR");
                    k.UseSI = flag(values, "UseSI");
                    k.UseTIKP = flag(values, "UseTIKP");
                    k.UseKRE = flag(values, "UseKRE");
                    k.HasGearPanels = flag(values, "HasGearPanels");
                    k.HasLightShow = flag(values, "HasLightShow");
                    k.CanUseWithoutPanel = flag(values, "CanUseWithoutPanel");
                    k.LeftMask = number(values, "LeftMask");
                    k.RightMask = number(values, "RightMask");
                    k.UpMask = number(values, "UpMask");
                    k.DownMask = number(values, "DownMask");
                    k.MinusMask = number(values, "MinusMask");
                    k.PlusMask = number(values, "PlusMask");
                    k.OKMask = number(values, "OKMask");
                    k.ExtLeftUpMask = number(values, "ExtLeftUpMask");
                    k.ExtLeftDownMask = number(values, "ExtLeftDownMask");
                    k.ExtRightUpMask = number(values, "ExtRightUpMask");
                    k.ExtRightDownMask = number(values, "ExtRightDownMask");
                    Keyboards.Add(k);
                    break;
                case "device":
                case "excluded":
                    Device d = new Device();
                    d.Valid = true;
                    // The section name must be an integer; int.Parse throws a FormatException
                    // otherwise, e.g. for "[Device]" with no ID, which ends the constructor.
                    d.DeviceID = int.Parse(name, CultureInfo.InvariantCulture);
                    d.DeviceName = text(values, "Name");
                    d.ClassName = text(values, "Class");
                    d.KeyboardName = text(values, "Keyboard");
                    d.Info = text(values, "Info");
                    d.RSID = text(values, "RSID");
                    d.CA = number(values, "CA");
                    d.MinVE = number(values, "MinVE");
                    // Defaults when the keys are missing: MaxVE 99999, KJFactor 4, Baudrate 9600,
                    // the start rate of Consts.iBaudArr.
                    d.MaxVE = number(values, "MaxVE", 99999);
                    d.KJFactor = real(values, "KJFactor", 4);
                    d.Baudrate = number(values, "Baudrate", 9600);
                    d.WaitAfterRS = number(values, "WaitAfterRS");
                    // A missing Features key gives "", which yields a DeviceFeatures with no flag
                    // set.
                    d.Features = features(text(values, "Features"));
                    if (section.ToLower() == "device")
                        Devices.Add(d);
                    else
                        ExcludedDevices.Add(d);
                    break;
            }
        }

        /// <summary>
        /// A comma separated list of DeviceFeatures field names; each named flag is set.
        /// </summary>
        private static DeviceFeatures features(string list)
        {
            // Holding the value as object lets SetValue change the very instance that is returned,
            // even when DeviceFeatures is a struct.
            object f = new DeviceFeatures();
            // Commas and blanks both separate, so "A, B" yields the names "A" and "B".
            foreach (string name in list.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // GetField matches public fields with exact case; an unknown name is skipped.
                var field = typeof(DeviceFeatures).GetField(name);
                if (field != null)
                    field.SetValue(f, true);
            }
            return (DeviceFeatures)f;
        }

        public int getDeviceIndexByID(int id)
        {
            // With duplicate IDs the first device in file order wins.
            for (int i = 0; i < Devices.Count; i++)
            {
                if (Devices[i].DeviceID == id)
                    return i;
            }
            return -1;
        }

        public Device getDeviceByID(int id)
        {
            int i = getDeviceIndexByID(id);
            // A miss returns new Device() with Valid false, not null.
            return (i > -1) ? Devices[i] : new Device();
        }

        public Device getDeviceByRSID(string rsid)
        {
            for (int i = 0; i < Devices.Count; i++)
            {
                // Exact, case-sensitive comparison against the whole RSID.
                if (Devices[i].RSID == rsid)
                    return Devices[i];
            }
            return new Device();
        }

        public int getClassIndexByName(string name)
        {
            for (int i = 0; i < DeviceClasses.Count; i++)
            {
                // Exact, case-sensitive comparison, so a device's Class value must spell the class
                // name exactly.
                if (DeviceClasses[i].Name == name)
                    return i;
            }
            return -1;
        }

        public DeviceClass getClassByName(string name)
        {
            int i = getClassIndexByName(name);
            return (i > -1) ? DeviceClasses[i] : new DeviceClass();
        }

        public DeviceKeyboard getKeyboardByName(string name)
        {
            for (int i = 0; i < Keyboards.Count; i++)
            {
                if (Keyboards[i].Name == name)
                    return Keyboards[i];
            }
            return new DeviceKeyboard();
        }

        public string getDeviceName(int id)
        {
            Device d = getDeviceByID(id);
            return d.Valid ? d.DeviceName : "";
        }

        public string getClassDescription(int id)
        {
            Device d = getDeviceByID(id);
            // If the device's class is not in the table, the default DeviceClass is used and its
            // DirectoryName is null.
            return d.Valid ? getClassByName(d.ClassName).DirectoryName : "";
        }

        public Common.DeviceType devTypeByDevID(int id)
        {
            Device d = getDeviceByID(id);
            // An unknown device gives dtBase; a known device whose class is missing gives the
            // DeviceType with value 0.
            return d.Valid ? getClassByName(d.ClassName).DeviceTypeEnum : Common.DeviceType.dtBase;
        }
    }
}
