/*
 * Holds one row of the PortalTracks table as a queueable object and writes it back through
 * prepared SQL statements. Each field maps to one column in the static Columns table, and insert,
 * update and deleteObject bind those fields by position on the shared DB connection. Every
 * database method takes the DB's ConnectionMutex before preparing its command and releases it in a
 * finally block, so a thrown exception does not leave the mutex held. CourseID keys the row: it
 * starts at 0, Valid treats 0 as not stored, and deleteObject sets it back to 0.
 */
using System;
using System.Collections.Generic;

using PELLERIX.DAL;

namespace GARVATRO.Database
{
	// Singular portal track
	public class PortalTrack : QueueObject
	{
		/// <summary>
		/// True only when CourseID is nonzero, so a freshly built object reports false until a
		/// CourseID is assigned.
		/// </summary>
		public bool Valid { get { return valid(); } }

		/// <summary>
		/// Name of the table these rows live in; the SQL statements below spell the same name
		/// literally, so both must change together.
		/// </summary>
		internal const string TableName = "PortalTracks";

		/// <summary>
		/// Column definitions for PortalTracks, filled once by the static constructor; their names
		/// and order match the column lists in insert and update.
		/// </summary>
		internal static List<DBTableColumn> Columns;

		#region Member declarations

		/// <summary>
		/// Backing store for CourseID, the key that update and deleteObject match on.
		/// </summary>
		private UInt64 _id;
		private Int32 _authorID;
		private String _authorUsername;
		private Int64 _authorTeamID;
		private String _authorTeamShortName;
		private string _title;
		/// <summary>
		/// Stored in an INTEGER column; update and insert cast it to int before binding.
		/// </summary>
		private uint _type;
		private double _length;
		private string _description;
		private string _downloadURL;
		private double _startX;
		private double _startY;
		private string _titleEN;
		private string _descriptionEN;
		private string _country;
		private double _heightDiff;
		private double _maxGrade;
		private double _minGrade;
		/// <summary>
		/// Written as 1 or 0 into the INTEGER column HasRLV, and the same holds for _hasMap.
		/// </summary>
		private bool _hasRLV;
		private string _rlvVideoName;
		private int _countryUID;
		private string _countryISO2;
		private string _countryISO3;
		private int _countryISONR;
		private int _countryParentTRISONR;
		private string _countryCapital;
		private string _countryShortEN;
		private string _countryShortDE;
		private double _heightUp;
		private double _heightDown;
		private bool _hasMap;
		/// <summary>
		/// A null value is written as an empty string by both insert and update.
		/// </summary>
		private string _guid;
		/// <summary>
		/// Written as text in the form yyyy-MM-dd HH:mm:ss, so fractions of a second are not
		/// stored.
		/// </summary>
		private DateTime _changed;
		#endregion
		/// <summary>
		/// The base constructor without arguments binds the object to DB.Instance.
		/// </summary>
		public PortalTrack()
		{
			CourseID = 0;
		}

		/// <summary>
		/// Binds the object to the given database instead of DB.Instance; CourseID starts at 0, so
		/// Valid is false until a key is set.
		/// </summary>
		public PortalTrack(DB database)
			: base(database)
		{
			CourseID = 0;
		}

		#region Public Properties

		/// <summary>
		/// Unsigned 64-bit key, bound with BindUInt64Value in every statement that uses it.
		/// </summary>
		public UInt64 CourseID { get { return _id; } set { _id = value; } }
		public Int32 AuthorID { get { return _authorID; } set { _authorID = value; } }
		public String AuthorUsername { get { return _authorUsername; } set { _authorUsername = value; } }
		public Int64 AuthorTeamID { get { return _authorTeamID; } set { _authorTeamID = value; } }
		public String AuthorTeamShortName { get { return _authorTeamShortName; } set { _authorTeamShortName = value; } }
		public string Title { get { return _title; } set { _title = value; } }
		public uint Type { get { return _type; } set { _type = value; } }
		public double Length { get { return _length; } set { _length = value; } }
		public string Description { get { return _description; } set { _description = value; } }
		public string DownloadURL { get { return _downloadURL; } set { _downloadURL = value; } }
		public double StartX { get { return _startX; } set { _startX = value; } }
		public double StartY { get { return _startY; } set { _startY = value; } }
		public string TitleEN { get { return _titleEN; } set { _titleEN = value; } }
		public string DescriptionEN { get { return _descriptionEN; } set { _descriptionEN = value; } }
		public string Country { get { return _country; } set { _country = value; } }
		public double HeightDiff { get { return _heightDiff; } set { _heightDiff = value; } }
		public double MaxGrade { get { return _maxGrade; } set { _maxGrade = value; } }
		public double MinGrade { get { return _minGrade; } set { _minGrade = value; } }
		public bool HasRLV { get { return _hasRLV; } set { _hasRLV = value; } }
		public string RLVVideoName { get { return _rlvVideoName; } set { _rlvVideoName = value; } }
		public int CountryUID { get { return _countryUID; } set { _countryUID = value; } }
		public string CountryISO2 { get { return _countryISO2; } set { _countryISO2 = value; } }
		public string CountryISO3 { get { return _countryISO3; } set { _countryISO3 = value; } }
		public int CountryISONr { get { return _countryISONR; } set { _countryISONR = value; } }
		public int CountryParentTrISONr { get { return _countryParentTRISONR; } set { _countryParentTRISONR = value; } }
		public string CountryCapital { get { return _countryCapital; } set { _countryCapital = value; } }
		public string CountryShortEN { get { return _countryShortEN; } set { _countryShortEN = value; } }
		public string CountryShortDE { get { return _countryShortDE; } set { _countryShortDE = value; } }
		public double HeightUp { get { return _heightUp; } set { _heightUp = value; } }
		public double HeightDown { get { return _heightDown; } set { _heightDown = value; } }
		public bool HasMap { get { return _hasMap; } set { _hasMap = value; } }
		public string GUID { get { return _guid; } set { _guid = value; } }
		public DateTime Changed { get { return _changed; } set { _changed = value; } }
		#endregion
		#region Private / Protected Functions

		/// <summary>
		/// Only the key is checked: any nonzero CourseID counts as valid, whatever the other fields
		/// hold.
		/// </summary>
		private bool valid()
		{
			if (CourseID == 0)
				return false;
			return true;
		}

		#endregion
		#region Implementation of QueueObject

		// Update course
		override public void update()
		{
			try
			{
				// Serialises use of the shared connection with every other object that locks the
				// same mutex, covering prepare, bind and execute.
				this._db.ConnectionMutex.WaitOne();

				String sql;
				// Thirty-two SET columns plus the WHERE key give 33 placeholders, bound below at
				// positions 0 to 32 in the order written here; RLVVideoName comes last in the SET
				// list, after Changed, so it is bound at 31 and not next to HasRLV.
				sql = "UPDATE PortalTracks SET AuthorID = ?, AuthorUsername = ?, AuthorTeamID = ?, ";
				sql+= "AuthorTeamShortName = ?, Title = ?, Type = ?, Length = ?, Description = ?, ";
				sql+= "DownloadURL = ?, StartX = ?, StartY = ?, TitleEN = ?, DescriptionEN = ?, Country = ?, ";
				sql += "HeightDiff = ?, MaxGrade = ?, MinGrade = ?, HasRLV = ?, CountryUID = ?, CountryISO2 = ?, ";
				sql += "CountryISO3 = ?, CountryISONr = ?, CountryParentTrISONr = ?, CountryCapital = ?, ";
				sql += "CountryShortEN = ?, CountryShortDE = ?, HeightUp = ?, HeightDown = ?, HasMap = ?, GUID = ?, Changed = ?, RLVVideoName = ? ";
				sql += "WHERE CourseID = ?";
				
				// If preparing fails and null comes back, the method returns without writing
				// anything and without an error.
				SQLPreparedCommand command = _db.Connection.PrepareCommand(sql);
				if (command != null)
				{
					command.Reset();
					command.BindIntValue(0, _authorID);
					command.BindTextValue(1, _authorUsername);
					command.BindInt64Value(2, _authorTeamID);
					command.BindTextValue(3, _authorTeamShortName);
					command.BindTextValue(4, _title);
					// In an unchecked context a Type above 2147483647 is bound as a negative
					// number; 4294967295, for example, becomes -1.
					command.BindIntValue(5, (int)_type);
					command.BindDoubleValue(6, _length);
					command.BindTextValue(7, _description);
					command.BindTextValue(8, _downloadURL);
					command.BindDoubleValue(9, _startX);
					command.BindDoubleValue(10, _startY);
					command.BindTextValue(11, _titleEN);
					command.BindTextValue(12, _descriptionEN);
					command.BindTextValue(13, _country);
					command.BindDoubleValue(14, _heightDiff);
					command.BindDoubleValue(15, _maxGrade);
					command.BindDoubleValue(16, _minGrade);
					command.BindIntValue(17, _hasRLV ? 1 : 0);
					command.BindIntValue(18, _countryUID);
					command.BindTextValue(19, _countryISO2);
					command.BindTextValue(20, _countryISO3);
					command.BindIntValue(21, _countryISONR);
					command.BindIntValue(22, _countryParentTRISONR);
					command.BindTextValue(23, _countryCapital);
					command.BindTextValue(24, _countryShortEN);
					command.BindTextValue(25, _countryShortDE);
					command.BindDoubleValue(26, _heightUp);
					command.BindDoubleValue(27, _heightDown);
					command.BindIntValue(28, _hasMap ? 1 : 0);
					// A null GUID is stored as an empty string rather than being passed to the
					// binder.
					command.BindTextValue(29, _guid==null?"":_guid);
					// Formatted as year-month-day hour:minute:second on a 24-hour clock, with
					// milliseconds dropped.
					command.BindTextValue(30, _changed.ToString("yyyy-MM-dd HH:mm:ss"));
					command.BindTextValue(31, _rlvVideoName);
					// The key fills the final WHERE placeholder; a CourseID with no matching row
					// changes nothing.
					command.BindUInt64Value(32, _id);
					command.Execute();
					command.Dispose();
				}
			}

			finally
			{
				// Runs even when binding or execution throws, so other users of the connection are
				// not blocked.
				_db.ConnectionMutex.ReleaseMutex();
			}
		}

		// Delete specific course
		override public void deleteObject()
		{
			try
			{
				this._db.ConnectionMutex.WaitOne();

				SQLPreparedCommand command;

				// Removes the row whose CourseID matches the current key.
				command = _db.Connection.PrepareCommand("DELETE FROM PortalTracks WHERE CourseID = ?");
				if (command != null)
				{
					command.Reset();
					command.BindUInt64Value(0, CourseID);
					command.Execute();
					command.Dispose();
					// Clearing the key after the delete makes Valid return false; the key is left
					// unchanged if the command could not be prepared.
					CourseID = 0;
				}
			}
			finally
			{
				_db.ConnectionMutex.ReleaseMutex();
			}
		}

		// Store new course
		override public void insert()
		{
			try
			{
				this._db.ConnectionMutex.WaitOne();

				string sql;
				// CourseID is inserted explicitly as the first value, so the caller supplies the
				// key; 33 columns pair with 33 placeholders bound at positions 0 to 32.
				sql = "INSERT INTO PortalTracks (CourseID, AuthorID, AuthorUsername, AuthorTeamID, AuthorTeamShortName, Title, Type, Length, ";
				sql+= "Description, DownloadURL, StartX, StartY, TitleEN, DescriptionEN, Country, HeightDiff, MaxGrade, MinGrade, HasRLV, ";
				sql += "CountryUID, CountryISO2, CountryISO3, CountryISONr, CountryParentTrISONr, CountryCapital, CountryShortEN, CountryShortDE, ";
				// The placeholder lines below repeat the 8, 11, 8 and 6 column groups of the lines
				// above, so adding a column means adding a ? in the matching group.
				sql += "HeightUp, HeightDown, HasMap, GUID, Changed,RLVVideoName) VALUES (";
				sql += "?, ?, ?, ?, ?, ?, ?, ?, ";
				sql += "?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ";
				sql += "?, ?, ?, ?, ?, ?, ?, ?, ";
				sql += "?, ?, ?, ?, ?, ?)";

				SQLPreparedCommand command;
				command = _db.Connection.PrepareCommand(sql);
				if (command != null)
				{
					command.Reset();
					// Each position here is one higher than in update, because the key leads the
					// list instead of trailing it.
					command.BindUInt64Value(0, _id);
					command.BindIntValue(1, _authorID);
					command.BindTextValue(2, _authorUsername);
					command.BindInt64Value(3, _authorTeamID);
					command.BindTextValue(4, _authorTeamShortName);
					command.BindTextValue(5, _title);
					command.BindIntValue(6, (int)_type);
					command.BindDoubleValue(7, _length);
					command.BindTextValue(8, _description);
					command.BindTextValue(9, _downloadURL);
					command.BindDoubleValue(10, _startX);
					command.BindDoubleValue(11, _startY);
					command.BindTextValue(12, _titleEN);
					command.BindTextValue(13, _descriptionEN);
					command.BindTextValue(14, _country);
					command.BindDoubleValue(15, _heightDiff);
					command.BindDoubleValue(16, _maxGrade);
					command.BindDoubleValue(17, _minGrade);
					command.BindIntValue(18,_hasRLV?1:0);
					command.BindIntValue(19, _countryUID);
					command.BindTextValue(20, _countryISO2);
					command.BindTextValue(21, _countryISO3);
					command.BindIntValue(22, _countryISONR);
					command.BindIntValue(23, _countryParentTRISONR);
					command.BindTextValue(24, _countryCapital);
					command.BindTextValue(25, _countryShortEN);
					command.BindTextValue(26, _countryShortDE);
					command.BindDoubleValue(27, _heightUp);
					command.BindDoubleValue(28, _heightDown);
					command.BindIntValue(29, _hasMap ? 1 : 0);
					command.BindTextValue(30, _guid == null ? "" : _guid);
					command.BindTextValue(31, _changed.ToString("yyyy-MM-dd HH:mm:ss"));
					command.BindTextValue(32, _rlvVideoName);
					// No insert ID is read back, because the key already held in CourseID
					// identifies the row.
					command.Execute();
					command.Dispose();
				}
			}
			finally
			{
				_db.ConnectionMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Has no effect for this type; the base class marks execute as the query-only operation.
		/// </summary>
		override public void execute()
		{
		}

		#endregion
		#region Static Functions

		/// <summary>
		/// Runs once before the type is first used and fills Columns in table order; the first
		/// boolean argument is true only for CourseID.
		/// </summary>
		static PortalTrack()
		{
			List<DBTableColumn> columns = new List<DBTableColumn>();
			columns.Add(new DBTableColumn("CourseID", "INTEGER", "NULL", true, true));
			columns.Add(new DBTableColumn("AuthorID", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("AuthorUsername", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("AuthorTeamID", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("AuthorTeamShortName", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("Title", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("Type", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("Length", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("Description", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("DownloadURL", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("StartX", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("StartY", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("TitleEN", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("DescriptionEN", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("Country", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("HeightDiff", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("MaxGrade", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("MinGrade", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("HasRLV", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("CountryUID", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("CountryISO2", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("CountryISO3", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("CountryISONr", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("CountryParentTrISONr", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("CountryCapital", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("CountryShortEN", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("CountryShortDE", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("HeightUp", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("HeightDown", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("HasMap", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("GUID", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("Changed", "TEXT", "NULL", false, true));
			// RLVVideoName is the only column here whose default is an empty string literal rather
			// than NULL.
			columns.Add(new DBTableColumn("RLVVideoName", "TEXT", "''", false, true));
			Columns = columns;
		}

		#endregion
	}
}
