/*
 * Holds a device number and a display name; both are serialized as XML attributes rather than as
 * elements.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public class ANTPlusHeartRateConfig
    {
        [XmlAttribute]
        public UInt16 DeviceNumber { get; set; }
        [XmlAttribute]
        public String DeviceName { get; set; }
    }
}
