/*
 * Describes one pulse zone by name, color and lower and upper pulse bounds. Visible is true only
 * when the zone's own Show flag and the global ShowPulseZones setting are both on.
 */
using System;
using System.Xml.Serialization;
using GARVATRO.CourseManager;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public struct ZoneConfig
    {
        public Boolean Show { get; set; }
        public String Name { get; set; }
        public CColor ZoneColor { get; set; }
        public Double ZonePulseMin { get; set; }
        public Double ZonePulseMax { get; set; }
        public bool Visible
        {
            get
            {
                return Show && GARVATRODataModel.Instance.Settings.ShowPulseZones;
            }
        }
    }
}
