/*
 * A plain value type for a named camera setup: height, distance, angle and pitch, plus three flags
 * and a zoom level. Because it is a struct, it is copied on assignment.
 */
using System;
using System.Xml.Serialization;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public struct CameraPosition
    {
        public String Name { get; set; }
        public Double Height { get; set; }
        public Double Distance { get; set; }
        public Double Angle { get; set; }
        public Double Pitch { get; set; }
        public Boolean IsEgo { get; set; }
        public Boolean UseMap2D { get; set; }
        public Boolean InDriveDirection { get; set; }
        public Int32 ZoomLevel { get; set; }
    }
}
