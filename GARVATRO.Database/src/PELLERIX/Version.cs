using System;


namespace PELLERIX
{
    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly; every member is a
    /// const, read without an instance.
    /// </summary>
    class Version
    {
        public const string Company = "Example Softworks";
        public const string Copyright_2023 = "Copyright © 2023 Example Softworks";
        public const string Copyright_2022 = "Copyright © 2022-2023 Example Softworks";
        public const string Copyright_2021 = "Copyright © 2021-2023 Example Softworks";
        public const string Copyright_2020 = "Copyright © 2020-2023 Example Softworks";
        public const string Copyright_2019 = "Copyright © 2019-2023 Example Softworks";
        public const string Copyright_2018 = "Copyright © 2018-2023 Example Softworks";
        public const string Copyright_2017 = "Copyright © 2017-2023 Example Softworks";
        public const string Copyright_2016 = "Copyright © 2016-2023 Example Softworks";
        public const string Copyright_2015 = "Copyright © 2015-2023 Example Softworks";
        public const string Copyright_2014 = "Copyright © 2014-2023 Example Softworks";
        public const string Copyright_2013 = "Copyright © 2013-2023 Example Softworks";
        public const string Copyright_2012 = "Copyright © 2012-2023 Example Softworks";
        public const string Copyright_2011 = "Copyright © 2011-2023 Example Softworks";
        public const string Copyright_2010 = "Copyright © 2010-2023 Example Softworks";
        public const string Copyright_2009 = "Copyright © 2009-2023 Example Softworks";

        /// <summary>
        /// These version and build numbers are kept as strings, ready to join into text.
        /// </summary>
        public const string LibraryBuildVersion = "253";
        public const string FirmwareUpdateVersion = "89";
        public const string GARVATROVersion = "18";
        /// <summary>
        /// A separate integer literal; it is not derived from the string constants near it.
        /// </summary>
        public const int GARVATROIntVersion = 20518;
        public const string GARVATRO3MinorVersion = "3";
        public const string GARVATRO3Version = "14";
        public const int GARVATRO3IntVersion = 30314;        
        public const string GARVATROServerVersion = "41";

        public const string RaceViewerSubVersion = "8";
        public const string RaceViewerBuildNumber = "31";

        public const string ControlPointVersion = "6";

        public const string CBWSubVersion = "2";
        public const string CBWBuildNumber = "7";

        public const string KWTremoteSubVersion = "4";
        public const string KWTremoteBuildNumber = "9";

        public const int KWTremoteIntVersion = 10409;

        public const string KWTmobileSubVersion = "0";
        public const string KWTmobileBuildNumber = "1";
        public const int KWTmobileIntVersion = 30001;

        public const string KWTDBUtilSubVersion = "4";
        public const string KWTDBUtilBuildNumber = "4";

        public const string RLVToolSubVersion = "1";
        public const string RLVToolBuildNumber = "4";

        public const string MTSSupportToolSubVersion = "3";
        public const string MTSSupportToolBuildNumber = "25";

        /// <summary>
        /// Unlike the single-number strings above, these two are complete dotted four-part version
        /// strings.
        /// </summary>
        public const string PELLERIXTraceAppVersion = "1.0.0.3";
        public const string PELLERIXFileMergeVersion = "1.0.0.2";
    }
}
