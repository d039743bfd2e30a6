using System;

namespace PELLERIX
{
    /// <summary>
    /// Being internal, these constants are visible only within this assembly.
    /// </summary>
    internal class Version
    {
        public const string Company = "Jonas Brenner Softwareentwicklung";

        /// <summary>
        /// Each notice runs from the year in its constant's name to one shared end year, so a new
        /// year means editing every line in this block.
        /// </summary>
        public const string Copyright_2023 = "Copyright © 2023 Jonas Brenner";
        public const string Copyright_2022 = "Copyright © 2022-2023 Jonas Brenner";
        public const string Copyright_2021 = "Copyright © 2021-2023 Jonas Brenner";
        public const string Copyright_2020 = "Copyright © 2020-2023 Jonas Brenner";
        public const string Copyright_2019 = "Copyright © 2019-2023 Jonas Brenner";
        public const string Copyright_2018 = "Copyright © 2018-2023 Jonas Brenner";
        public const string Copyright_2017 = "Copyright © 2017-2023 Jonas Brenner";
        public const string Copyright_2016 = "Copyright © 2016-2023 Jonas Brenner";
        public const string Copyright_2015 = "Copyright © 2015-2023 Jonas Brenner";
        public const string Copyright_2014 = "Copyright © 2014-2023 Jonas Brenner";
        public const string Copyright_2013 = "Copyright © 2013-2023 Jonas Brenner";
        public const string Copyright_2012 = "Copyright © 2012-2023 Jonas Brenner";
        public const string Copyright_2011 = "Copyright © 2011-2023 Jonas Brenner";
        public const string Copyright_2010 = "Copyright © 2010-2023 Jonas Brenner";
        public const string Copyright_2009 = "Copyright © 2009-2023 Jonas Brenner";

        /// <summary>
        /// These are stored only as strings, with no integer counterpart to keep in step.
        /// </summary>
        public const string LibraryBuildVersion = "253";
        public const string FirmwareUpdateVersion = "89";

        public const string GARVATROVersion = "18";
        /// <summary>
        /// The last two digits follow GARVATROVersion, so 20518 ends in 18. Keep them equal when
        /// bumping.
        /// </summary>
        public const int GARVATROIntVersion = 20518;

        public const string GARVATRO3MinorVersion = "3";
        public const string GARVATRO3Version = "14";
        /// <summary>
        /// The value is encoded as major*10000 + minor*100 + build, so 3*10000 + 3*100 + 14 =
        /// 30314. Update it together with GARVATRO3MinorVersion and GARVATRO3Version.
        /// </summary>
        public const int GARVATRO3IntVersion = 30314;

        public const string GARVATROServerVersion = "41";

        /// <summary>
        /// Only the sub-version and build parts are kept for these tools; there is no major part
        /// here.
        /// </summary>
        public const string RaceViewerSubVersion = "8";
        public const string RaceViewerBuildNumber = "31";

        public const string ControlPointVersion = "6";

        public const string CBWSubVersion = "2";
        public const string CBWBuildNumber = "7";

        public const string KWTremoteSubVersion = "4";
        public const string KWTremoteBuildNumber = "9";
        /// <summary>
        /// This follows the major*10000 + minor*100 + build pattern with major 1: 1*10000 + 4*100 +
        /// 9 = 10409, matching the sub-version and build above, so update all three together.
        /// </summary>
        public const int KWTremoteIntVersion = 10409;

        public const string KWTmobileSubVersion = "0";
        public const string KWTmobileBuildNumber = "1";
        /// <summary>
        /// The same pattern with major 3 gives 3*10000 + 0*100 + 1 = 30001.
        /// </summary>
        public const int KWTmobileIntVersion = 30001;

        public const string KWTDBUtilSubVersion = "4";
        public const string KWTDBUtilBuildNumber = "4";

        public const string RLVToolSubVersion = "1";
        public const string RLVToolBuildNumber = "4";

        public const string MTSSupportToolSubVersion = "3";
        public const string MTSSupportToolBuildNumber = "25";

        /// <summary>
        /// Unlike the entries above, these hold a complete four-part version in a single string.
        /// </summary>
        public const string PELLERIXTraceAppVersion = "1.0.0.3";
        public const string PELLERIXFileMergeVersion = "1.0.0.2";
    }
}
