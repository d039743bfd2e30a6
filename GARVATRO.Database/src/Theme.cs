/*
 * Holds one UI colour theme and its list of ThemeColor entries, and saves or removes them in the
 * Themes and ThemeColors tables. Store decides by ID: a positive ID updates the theme's name and
 * each colour, inserting any colour that has no ID yet, while any other ID inserts a new theme,
 * records its Version and inserts all its colours under the new ID. Delete removes the colours
 * before the theme row. Both methods hold the DB connection mutex for their whole run.
 */
using System;
using System.Collections.Generic;

using PELLERIX.DAL;

namespace GARVATRO.Database
{
	//
	// Color theme containing definitions for elements of the user interface
	//
    public class Theme
	{
		internal const string TableName = "Themes";

		/// <summary>
		/// Column definitions for Themes: ID, Name and Version, with Version defaulting to 0.
		/// </summary>
		internal static List<DBTableColumn> Columns;

		#region Member declarations

		private Int64 _id;
		private string _name;
		private List<ThemeColor> _colors;
		private DB _db;

		#endregion
		static Theme()
		{
			List<DBTableColumn> columns = new List<DBTableColumn>();
			columns.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
			columns.Add(new DBTableColumn("Name", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("Version", "INTEGER", "0", false, true));
			Columns = columns;
		}

		public Theme()
		{
			_db = DB.Instance;
			// -1 marks a theme that is not yet stored, so Store takes the insert path.
			_id = -1;
			_name = "";
			_colors = new List<ThemeColor>();
		}

		public Theme(DB db)
		{
			_db = db;
			_id = -1;
			_name = "";
			_colors = new List<ThemeColor>();
		}

		#region Public Properties

		public Int64 ID { get { return _id; } set { _id = value; } }
		public String Name { get { return _name; } set { _name = value; } }
		/// <summary>
		/// Read-only reference: callers add and edit colours in this list, and Store writes them
		/// back.
		/// </summary>
		public List<ThemeColor> Colors { get { return _colors; } }
		/// <summary>
		/// Format version of the theme's colour set (3 for themes made by this program); stored
		/// when the theme is first stored, DB.getThemes(version) lists the themes of one version.
		/// </summary>
		public int Version { get; set; }

		#endregion
		#region Functions

		public void Store()
		{
			try
			{
				_db.ConnectionMutex.WaitOne();
				// Any ID above 0 counts as stored; 0 and negative IDs both lead to a new insert.
				if (ID > 0)
				{
					String sql;
					sql = "UPDATE Themes SET Name = ? WHERE ID = ?";

					SQLPreparedCommand command;
					command = _db.Connection.PrepareCommand(sql);
					if (command != null)
					{
						command.Reset();
						command.BindTextValue(0, Name);
						command.BindInt64Value(1, ID);
						command.Execute();
						command.Dispose();
					}

					// Both colour commands are prepared once and reused for every colour in the
					// loop.
					sql = "UPDATE ThemeColors SET Color = ? WHERE ID = ?";
					SQLPreparedCommand commandCU = _db.Connection.PrepareCommand(sql);
					sql = "INSERT INTO ThemeColors (PID,Name,Color) VALUES (?,?,?)";
					SQLPreparedCommand commandNew = _db.Connection.PrepareCommand(sql);
					if (commandCU!=null && commandNew!=null)
					{
						foreach (ThemeColor tc in Colors)
						{
							// A colour with an ID above 0 already has a row, and only its Color is
							// changed; its Name is not rewritten.
							if (tc.ID > 0)
							{   // Update
								commandCU.Reset();
								// The unsigned colour widens to Int64 without loss, so 4294967295
								// is stored as 4294967295, not -1.
								commandCU.BindInt64Value(0, (Int64)tc.Color);
								commandCU.BindInt64Value(1, tc.ID);
								commandCU.Execute();
							}
							else
							{	// Insert
								commandNew.Reset();
								commandNew.BindInt64Value(0, ID);
								commandNew.BindTextValue(1, tc.Name);
								commandNew.BindInt64Value(2, (Int64)tc.Color);
								commandNew.Execute();
								// The new row ID is written back so the next Store updates this
								// colour instead of inserting it again.
								tc.ID = commandNew.GetInsertID();
							}
						}
						commandNew.Dispose();
					}
					if (commandCU != null)
						commandCU.Dispose();
				}
				else
				{	// New theme
					String sql = "INSERT INTO Themes (Name) VALUES (?)";

					SQLPreparedCommand command;
					command = _db.Connection.PrepareCommand(sql);
					if (command != null)
					{
						command.Reset();
						command.BindTextValue(0, _name);
						command.Execute();
						// ID stays -1 if the command could not be prepared, which skips both steps
						// below.
						ID = command.GetInsertID();
						command.Dispose();
					}
					if (ID > 0)
					{
						// Version is set in a separate statement after the insert and only on this
						// path, so later calls to Store never change it.
						command = _db.Connection.PrepareCommand("UPDATE Themes SET Version = ? WHERE ID = ?");
						if (command != null)
						{
							command.Reset();
							command.BindIntValue(0, Version);
							command.BindInt64Value(1, ID);
							command.Execute();
							command.Dispose();
						}
					}
					if (ID > 0)
					{	// Save also theme colors
						sql = "INSERT INTO ThemeColors (PID,Name,Color) VALUES (?,?,?)";
						command = _db.Connection.PrepareCommand(sql);
						if (command != null)
						{
							foreach (ThemeColor tc in Colors)
							{
								command.Reset();
								command.BindInt64Value(0, ID);
								command.BindTextValue(1, tc.Name);
								command.BindInt64Value(2, (Int64)tc.Color);
								command.Execute();
								tc.ID = command.GetInsertID();
							}
							command.Dispose();
						}
					}
				}
			}
			finally
			{
				_db.ConnectionMutex.ReleaseMutex();
			}
		}
		public void Delete()
		{
			try
			{
				_db.ConnectionMutex.WaitOne();
				// A theme without a positive ID has no rows, so nothing is deleted; the ID held in
				// memory is left as it was.
				if (ID > 0)
				{
					// Colours go first so that no ThemeColors row is left pointing at a removed
					// theme.
					string sql = "DELETE FROM ThemeColors WHERE PID = ?";
					SQLPreparedCommand command = _db.Connection.PrepareCommand(sql);
					if (command != null)
					{
						command.Reset();
						command.BindInt64Value(0, ID);
						command.Execute();
						command.Dispose();
					}

					sql = "DELETE FROM Themes WHERE ID = ?";
					command = _db.Connection.PrepareCommand(sql);
					if (command != null)
					{
						command.Reset();
						command.BindInt64Value(0, ID);
						command.Execute();
						command.Dispose();
					}
				}
			}
			finally
			{
				_db.ConnectionMutex.ReleaseMutex();
			}
		}

		#endregion
	}
}
