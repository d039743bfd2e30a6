using System;

namespace PELLERIX
{
    internal class Version
    {
        //-------------------------------------------------------------
        // change these three lines on each build
        // final release candidate (exact same build, but confidence played from testers):
        // also remove the firmware upload in build event!
        public const string Company = "Caldaro Beldavex Softwareentwicklung";
        public const string Copyright_2023 = "Copyright © 2023 Caldaro Beldavex";
        public const string Copyright_2022 = "Copyright © 2022-2023 Caldaro Beldavex";
		public const string Copyright_2021 = "Copyright © 2021-2023 Caldaro Beldavex";
        public const string Copyright_2020 = "Copyright © 2020-2023 Caldaro Beldavex";
        public const string Copyright_2019 = "Copyright © 2019-2023 Caldaro Beldavex";
        public const string Copyright_2018 = "Copyright © 2018-2023 Caldaro Beldavex";
        public const string Copyright_2017 = "Copyright © 2017-2023 Caldaro Beldavex";
        public const string Copyright_2016 = "Copyright © 2016-2023 Caldaro Beldavex";
        public const string Copyright_2015 = "Copyright © 2015-2023 Caldaro Beldavex";
        public const string Copyright_2014 = "Copyright © 2014-2023 Caldaro Beldavex";
        public const string Copyright_2013 = "Copyright © 2013-2023 Caldaro Beldavex";
        public const string Copyright_2012 = "Copyright © 2012-2023 Caldaro Beldavex";
        public const string Copyright_2011 = "Copyright © 2011-2023 Caldaro Beldavex";
        public const string Copyright_2010 = "Copyright © 2010-2023 Caldaro Beldavex";
        public const string Copyright_2009 = "Copyright © 2009-2023 Caldaro Beldavex";
        /// <summary>
        /// This is a string, not a number, so anything that orders builds by comparing this text
        /// compares characters, not numeric values.
        /// </summary>
        public const string LibraryBuildVersion = "253";         // one up for every commit
        // set for each firmware release on GARVATRO and Control Point
        // GARVATRO (excluding digits for hardware version) and CP:
        public const string FirmwareUpdateVersion = "89";       // used in CBW update process to check GARVATRO
        // set for each release
        // GARVATRO:
        public const string GARVATROVersion = "18"; 
		/// <summary>
		/// This integer is a separate literal and does not change when GARVATROVersion is edited.
		/// Keep the two in step by hand.
		/// </summary>
		public const Int32 GARVATROIntVersion = 20518;
        public const string GARVATRO3MinorVersion = "3";
        public const string GARVATRO3Version = "14";        // not needed external software: rarely increased and then with alert! (pszProgramVersionMajor)
		/// <summary>
		/// This integer is independent of GARVATRO3MinorVersion and GARVATRO3Version above and must be
		/// updated alongside them.
		/// </summary>
		public const Int32 GARVATRO3IntVersion = 30314;
        public const string GARVATROServerVersion = "41";   // used in GARVATRO to check version of communication partner 
        // Control Point (only firmware version)
        public const string ControlPointVersion = "6"; // GARVATRO Controller min FW version 72
        // set for each release
        public const string RaceViewerSubVersion = "8";    // same as BuildMajor        // not needed external software: arely increased and then with alert! (pszProgramVersionMajor)
        /// <summary>
        /// Per the existing note, this goes back to its start value whenever RaceViewerSubVersion
        /// changes.
        /// </summary>
        public const string RaceViewerBuildNumber = "31"; // reset on Major change (BuildMajor)
        public const string CBWSubVersion = "2";  // rarely increased and then with alert! (named iAppProgramVersion in KWTremote)
        public const string CBWBuildNumber = "7"; // reset on Major change
        public const string KWTremoteSubVersion = "4"; // rarely increased and then with alert! (named iAppProgramVersion in KWTremote)
        public const string KWTremoteBuildNumber = "9"; // reset on Major change
        /// <summary>
        /// Like the other integer versions, this does not follow KWTremoteSubVersion or
        /// KWTremoteBuildNumber automatically.
        /// </summary>
        public const int KWTremoteIntVersion = 10409;
        public const string KWTmobileSubVersion = "0";
        public const string KWTmobileBuildNumber = "1";
        /// <summary>
        /// This does not follow KWTmobileSubVersion or KWTmobileBuildNumber automatically.
        /// </summary>
        public const int KWTmobileIntVersion = 30001;
        public const string KWTDBUtilSubVersion = "4";  // rarely increased and then with alert! (kwtdbutil)
        public const string KWTDBUtilBuildNumber = "4"; // reset on Major change
        public const string RLVToolSubVersion = "1"; // rarely increased and then with alert! (named iAppProgramVersion in KWTremote)
        public const string RLVToolBuildNumber = "4"; // reset on Major change
        public const string MTSSupportToolSubVersion = "3"; // rarely increased and then with alert! (named iAppProgramVersion in KWTremote)
        public const string MTSSupportToolBuildNumber = "25"; // reset on Major change
        // set for each release
        public const string PELLERIXTraceAppVersion = "1.0.0.3";
        /// <summary>
        /// These two are full dotted version strings, unlike the single-part numbers above.
        /// </summary>
        public const string PELLERIXFileMergeVersion = "1.0.0.2";
        //-------------------------------------------------------------------
    }
}
