using System;

namespace PELLERIX
{
    class Version
    {
        public const string Company = "Example Software Development";
        public const string Copyright_2025 = "Copyright © 2025 Example Software";
        public const string Copyright_2024 = "Copyright © 2024-2025 Example Software";
        public const string Copyright_2023 = "Copyright © 2023-2025 Example Software";
        public const string Copyright_2022 = "Copyright © 2022-2025 Example Software";
        public const string Copyright_2021 = "Copyright © 2021-2025 Example Software";
        public const string Copyright_2020 = "Copyright © 2020-2025 Example Software";
        public const string Copyright_2019 = "Copyright © 2019-2025 Example Software";
        public const string Copyright_2018 = "Copyright © 2018-2025 Example Software";	
		public const string Copyright_2017 = "Copyright © 2017-2025 Example Software";
		public const string Copyright_2016 = "Copyright © 2016-2025 Example Software";
		public const string Copyright_2015 = "Copyright © 2015-2025 Example Software";
        public const string Copyright_2014 = "Copyright © 2014-2025 Example Software";
        public const string Copyright_2013 = "Copyright © 2013-2025 Example Software";
        public const string Copyright_2012 = "Copyright © 2012-2025 Example Software";
        public const string Copyright_2011 = "Copyright © 2011-2025 Example Software";
        public const string Copyright_2010 = "Copyright © 2010-2025 Example Software";
        public const string Copyright_2009 = "Copyright © 2009-2025 Example Software";
        /// <summary>
        /// These are plain strings, so "89" sorts after "295" when compared as text.
        /// </summary>
        public const string LibraryBuildVersion = "295";
		public const string FirmwareUpdateVersion = "89";
        public const string GARVATROVersion = "18";
        /// <summary>
        /// The last two digits, 18, match GARVATROVersion.
        /// </summary>
        public const int GARVATROIntVersion = 20518;
        /// <summary>
        /// GARVATRO3 keeps its minor part and version part as separate strings beside the integer
        /// form, so all three have to be edited together.
        /// </summary>
        public const string GARVATRO3MinorVersion = "4";
        public const string GARVATRO3Version = "20";
        /// <summary>
        /// 3 times 10000, plus minor version 4 times 100, plus version 20 gives 30420.
        /// </summary>
        public const int GARVATRO3IntVersion = 30420;
        public const string WTPMinorVersion = "0";
        public const string WTPVersion = "0";
        public const int WTPIntVersion = 40000; //1.0.0
        public const string GARVATROServerVersion = "45";
        public const string RaceViewerSubVersion = "8";
        public const string RaceViewerBuildNumber = "31";
        public const string ControlPointVersion = "6";
        public const string CBWSubVersion = "2";
        public const string CBWBuildNumber = "7";
        public const string KWTremoteSubVersion = "7";
        public const string KWTremoteBuildNumber = "17";
        /// <summary>
        /// 10000 plus sub-version 7 times 100 plus build 17 gives 10717; the leading 1 exists only
        /// in the integer.
        /// </summary>
        public const int KWTremoteIntVersion = 10717;
        public const string KWTmobileSubVersion = "0";
        public const string KWTmobileBuildNumber = "1";
        /// <summary>
        /// Same pattern with a leading 3: 30000 plus 0 times 100 plus 1 gives 30001.
        /// </summary>
        public const int KWTmobileIntVersion = 30001;
        public const string KWTDBUtilSubVersion = "4";
        public const string KWTDBUtilBuildNumber = "4";
        public const string RLVToolSubVersion = "1";
        public const string RLVToolBuildNumber = "4";
		public const string MTSSupportToolSubVersion = "4";
		public const string MTSSupportToolBuildNumber = "32";
        public const string PELLERIXTracerAppVersion = "1.0.1.10";
        public const int PELLERIXTracerAppIntVersion = 10110;
        public const string PELLERIXFileMergeVersion = "1.0.0.2";
        public const string PELLERIXCryptorVersion = "1.0.1.1";
        public const string WWScommerceVersion = "1.0.0.3";
        public const string WTPCourseThumbVersion = "1.0.0.6";
        public const string WTPPortalVersion = "2.0.6.56";
        public const string WTPForumVersion = "1.0.1.7";
        public const string TrainingPortalVersion = "1.0.2.10";
        public const string RLVPortalVersion = "1.0.0.0";
        public const int TourCreatorIntVersion = 50002;
        public const string TourCreatorVersion = "5.0.0.2";
        public const int CupManagerIntVersion = 10219;
        public const string CupManagerVersion = "1.0.2.19";
        public const int MetricsIntVerion = 10000;
        public const string MetricsVerion = "1.0.0.0";
    }
}
