/*
 * Holds one row of the Tracks table and hands its loading, saving and deletion to methods on the
 * DB object it was built with. The getBy methods pass this instance to DB so that its fields are
 * filled from the matching row, and LangStrings reads and writes the TrackLangStrings rows keyed
 * by TrackID, also through DB. Portal-derived grade and height values start as NaN to mark them
 * unknown, and Valid requires both a positive TrackID and a known course type. TrackLangString is
 * a plain holder for one language's set of texts.
 */
using System;
using System.Collections.Generic;

using PELLERIX.DAL;

namespace GARVATRO.Database
{
	//
	// Track add-on for database management
	//
	public class Track
	{
		internal const string TableName = "Tracks";

		/// <summary>
		/// Column definitions for Tracks, filled once by the static constructor; RLVVideoName
		/// defaults to an empty string literal and every other column to NULL.
		/// </summary>
		internal static List<DBTableColumn> Columns;
		private DB _db;

		#region Member declarations

		private Int64 fTrackID;
		private ulong fCourseID;
		private Int64 fUserID;
		private string fGUID;
		private string fName;
		private Common.CourseType fType;
		private double fLength;
		private string fComment1;
		private string fComment2;
		private string fCountry;
		private string fFilePath;
		private WMGeo.Point2D fStart;
		private DateTime fModified;
		private bool fOnlineCourse;
		private string fVirtualDirectory;
		private bool fCustomizable;
		private bool fhasRLV;
		private string frlvVideoName;

		// portal values
		private double minGrade;
		private double maxGrade;
		private double heightDiff;
		private double heightUp;
		private double heightDown;

		#endregion
		static Track()
		{
			List<DBTableColumn> columns = new List<DBTableColumn>();
			columns.Add(new DBTableColumn("TrackID", "INTEGER", "NULL", true, true));
			columns.Add(new DBTableColumn("CourseID", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("UserID", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("Name", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("Type", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("Length", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("Comment1", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("Comment2", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("FilePath", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("StartX", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("StartY", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("Modified", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("OnlineCourse", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("VirtualDirectory", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("Customizable", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("HasRLV", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("Country", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("MinGrade", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("MaxGrade", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("HeightDiff", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("HeightDown", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("HeightUp", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("GUID", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("RLVVideoName", "TEXT", "''", false, true));
			Columns = columns;
		}

		public Track()
		{
			// Uses the shared DB.Instance; the other constructor takes an explicit DB.
			_db = DB.Instance;
			// -1 and ctUnknown keep a new Track invalid until a loaded or assigned ID and type
			// replace them.
			fTrackID = -1;
			fCourseID = 0;
			fUserID = -1;
			fGUID = "";
			fLength = 0;
			fOnlineCourse = false;
			fCustomizable = false;
			fhasRLV = false;
			frlvVideoName = "";
			fType = Common.CourseType.ctUnknown;

			// NaN rather than 0 marks these as unknown, since 0 is a real grade or height; test
			// them with double.IsNaN, because NaN never equals itself.
			minGrade = Double.NaN;
			maxGrade = Double.NaN;
			heightDiff = Double.NaN;
			heightUp = Double.NaN;
			heightDown = Double.NaN;
		}

		public Track(DB database)
		{
			_db = database;
			fTrackID = -1;
			fCourseID = 0;
			fUserID = -1;
			fLength = 0;
			fGUID = "";
			fOnlineCourse = false;
			fCustomizable = false;
			fhasRLV = false;
			frlvVideoName = "";
			fType = Common.CourseType.ctUnknown;

			minGrade = Double.NaN;
			maxGrade = Double.NaN;
			heightDiff = Double.NaN;
			heightUp = Double.NaN;
			heightDown = Double.NaN;
		}

		public void updateTrack()
		{
			_db.updateTrack(this);
		}

		public void createTrack()
		{
			_db.newTrack(this);
		}

		public void deleteTrack()
		{
			// Only TrackID is sent to DB; afterwards CourseID and the type are cleared so that
			// Valid returns false, while TrackID keeps its old value.
			_db.deleteTrack(fTrackID);
			fCourseID = 0;
			fType = Common.CourseType.ctUnknown;
		}

		public void getByTrackID(Int64 id)
		{
            // The ref argument is a local copy of this reference, so results reach this instance
            // only through fields DB sets on it; any object DB assigns to t is discarded.
            Track t = this;
            _db.getTrack(id, ref t);
        }

		public void getByGUID(string guid)
		{
            Track t = this;
            _db.getTrackByGUID(guid, ref t);
        }

		public void getByCourseID(UInt64 id)
		{
            Track t = this;
            _db.getTrackByCourseID(id, ref t);
        }

		#region Public Properties

		public bool Valid { get { return valid(); } }
		/// <summary>
		/// Each read queries DB, and writes happen only through the setter; both are keyed by the
		/// current TrackID, so TrackID must be set before either is used.
		/// </summary>
		public List<TrackLangString> LangStrings { get { return getLangStrings(); } set { updateLangStrings(value); } }
		public Int64 TrackID { get { return fTrackID; } set { fTrackID = value; } }
		public UInt64 CourseID { get { return fCourseID; } set { fCourseID = value; } }
		public Int64 UserID { get { return fUserID; } set { fUserID = value; } }
		public string GUID { get { return fGUID; } set { fGUID = value; } }
		public string Name { get { return fName; } set { fName = value; } }
        public Common.CourseType CourseType { get { return fType; } set { fType = value; } }
		public double Length { get { return fLength; } set { fLength = value; } }
		public string Comment1 { get { return fComment1; } set { fComment1 = value; } }
		public string Comment2 { get { return fComment2; } set { fComment2 = value; } }
		public string Country { get { return fCountry; } set { fCountry = value; } }
		public string FilePath { get { return fFilePath; } set { fFilePath = value; } }
		public WMGeo.Point2D Start { get { return fStart; } set { fStart = value; } }
		public DateTime Modified { get { return fModified; } set { fModified = value; } }
		public bool OnlineCourse { get { return fOnlineCourse; } set { fOnlineCourse = value; } }
		public string VirtualDirectory { get { return fVirtualDirectory; } set { fVirtualDirectory = value; } }
		public bool Customizable { get { return fCustomizable; } set { fCustomizable = value; } }
		public bool HasRLV { get { return fhasRLV; } set { fhasRLV = value; } }
		public string RLVVideoName { get { return frlvVideoName; } set { frlvVideoName = value; } }
        /// <summary>
        /// Returns Name, which is null until assigned because the constructors leave it unset.
        /// </summary>
        public override string ToString()
        {
            return fName;
        }
		#region Properties used for TW IGCs

		public double MinGrade { get { return minGrade; } set { minGrade = value; } }

		public double MaxGrade { get { return maxGrade; } set { maxGrade = value; } }

		public double HeightDifference { get { return heightDiff; } set { heightDiff = value; } }

		public double HeightUp { get { return heightUp; } set { heightUp = value; } }

		public double HeightDown { get { return heightDown; } set { heightDown = value; } }

		#endregion
		#endregion
		#region Private / Protected Functions

		private bool valid()
		{
			// Both conditions must hold: a positive TrackID and a type other than ctUnknown, so
			// TrackID 5 with ctUnknown, for example, is invalid.
			if (fTrackID <= 0 || fType == Common.CourseType.ctUnknown)
				return false;
			return true;
		}

		private List<TrackLangString> getLangStrings()
		{
			return _db.getTrackLangStrings(fTrackID);
		}

		private void updateLangStrings(List<TrackLangString> langStrings)
		{
			_db.updateTrackLangStrings(fTrackID, langStrings);
		}

		#endregion
	}

	// One strings per language
	public class TrackLangString
	{
		internal const string TableName = "TrackLangStrings";

		/// <summary>
		/// Column definitions for TrackLangStrings; VirtualDirectory defaults to an empty string
		/// literal.
		/// </summary>
		internal static List<DBTableColumn> Columns;

		#region Member declarations

		private Int64 fID;
		private Int64 fTrackID;
		private int fLangID;
		private string fName;
		private string fComment1;
		private string fComment2;
		private string fVirtDir;

		#endregion
		static TrackLangString()
		{
			List<DBTableColumn> columns = new List<DBTableColumn>();
			columns.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
			columns.Add(new DBTableColumn("TrackID", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("LangID", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("Name", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("Comment1", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("Comment2", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("VirtualDirectory", "TEXT", "''", false, true));
			Columns = columns;
		}

		public TrackLangString()
		{
			// -1 IDs mark a language entry that is not yet stored or not attached to a track;
			// LangID starts at 0 and the text fields at null.
			fID = -1;
			fTrackID = -1;
			fLangID = 0;
		}
		#region Public Properties

		public Int64 ID { get { return fID; } set { fID = value; } }
		public Int64 TrackID { get { return fTrackID; } set { fTrackID = value; } }
		public int LangID { get { return fLangID; } set { fLangID = value; } }
		public string Name { get { return fName; } set { fName = value; } }
		public string Comment1 { get { return fComment1; } set { fComment1 = value; } }
		public string Comment2 { get { return fComment2; } set { fComment2 = value; } }
		public string VirtualDirectory { get { return fVirtDir; } set { fVirtDir = value; } }

		#endregion
	}
}
