using static GARVATRO.Database.Common;

namespace GARVATRO.CourseManager
{
    /// <summary>
    /// The key;value lines at the top of a program file (ProgramFile). CourseType stays ctUnknown
    /// until the file names one.
    /// </summary>
    public class ProgramHeader
    {
        int _version = ProgramFile.ProgramVersion;
        string _name = "";
        string _description1 = "";
        string _description2 = "";
        string _virtualFolder = "";
        CourseType _courseType = CourseType.ctUnknown;
        bool _includeCadence;
        bool _includeInclination;

        public int Version { get { return _version; } set { _version = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public string Description1 { get { return _description1; } set { _description1 = value; } }
        public string Description2 { get { return _description2; } set { _description2 = value; } }
        public string VirtualFolder { get { return _virtualFolder; } set { _virtualFolder = value; } }
        public CourseType CourseType { get { return _courseType; } set { _courseType = value; } }
        /// <summary>
        /// With a power program (CT_EXERGAMER_*), each row also holds a cadence.
        /// </summary>
        public bool IncludeCadence { get { return _includeCadence; } set { _includeCadence = value; } }
        /// <summary>
        /// With a power program (CT_EXERGAMER_*), each row also holds an inclination.
        /// </summary>
        public bool IncludeInclination { get { return _includeInclination; } set { _includeInclination = value; } }
    }
}
