/*
 * Holds one row of the TrackSync table as a mutable record, along with the table name and a column
 * list naming each of its seven properties with a database type. The name and column list are
 * static, so every instance shares them. The properties are plain get/set wrappers with no checks.
 */
using System;
using System.Collections.Generic;

namespace GARVATRO.Database
{
    public class TrackSync
    {
        internal const string TableName = "TrackSync";
        /// <summary>
        /// Column names follow the properties below, but Modified is declared TEXT while its
        /// property holds a DateTime, so storing it under this schema means converting it to text.
        /// </summary>
        internal static List<DBTableColumn> Columns = new List<DBTableColumn>
                    {
                        new DBTableColumn("ID","INTEGER","NULL",true,true),  
                        new DBTableColumn("PID","INTEGER","NULL",false,true),  
                        new DBTableColumn("CourseID", "INTEGER", "NULL", false, true),
                        new DBTableColumn("GUID","TEXT","NULL",false,true),  
                        new DBTableColumn("Version","INTEGER","NULL",false,true),                          
                        new DBTableColumn("Modified","TEXT","NULL",false,true),  
                        new DBTableColumn("Deleted","INTEGER","NULL",false,true),  
                    };

        // Constructors 

        public TrackSync()
        {
            fID = -1;
            fpid = -1;
            fCourseID = 0;
            fVersion = 0;
            // GUID starts as an empty string rather than null, and Modified is never set here, so
            // it keeps DateTime.MinValue.
            fGUID = "";
            fDeleted = false;
        }

        private long fID;

        public long ID
        {
            get { return fID; }
            set { fID = value; }
        }


        private int fpid;
        public int PID
        {
            get { return fpid; }
            set { fpid = value; }
        }

        /// <summary>
        /// Unsigned, unlike the other numeric properties, although its column is declared INTEGER.
        /// </summary>
        private ulong fCourseID;
        public ulong CourseID
        {
            get { return fCourseID; }
            set { fCourseID = value; }
        }
        
        private string fGUID;
        public string GUID
        {
            get { return fGUID; }
            set { fGUID = value; }
        }

        private long fVersion;
        public long Version
        {
            get { return fVersion; }
            set { fVersion = value; }
        }

        private DateTime fModified;
        public DateTime Modified
        {
            get { return fModified; }
            set { fModified = value; }
        }

        private bool fDeleted;
        public bool Deleted
        {
            get { return fDeleted; }
            set { fDeleted = value; }
        }   
    }   
}
