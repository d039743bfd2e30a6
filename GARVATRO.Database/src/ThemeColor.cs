/*
 * Holds one named colour of a theme as plain data; Theme.Store reads and writes it, inserting when
 * ID is not above 0 and writing the new row ID back.
 */
using System;
using System.Collections.Generic;

using PELLERIX.DAL;

namespace GARVATRO.Database
{
	//
	// Single color within a color theme (user interface defaults)
	//
    public class ThemeColor
	{
		internal const string TableName = "ThemeColors";

		internal static List<DBTableColumn> Columns;

		#region Member declarations

		private Int64 _id;
		private Int64 _pid;
		private string _name;
		private UInt32 _color;

		#endregion
		static ThemeColor()
		{
			List<DBTableColumn> columns = new List<DBTableColumn>();
			columns.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
			columns.Add(new DBTableColumn("PID", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("Name", "TEXT", "NULL", false, true));
			columns.Add(new DBTableColumn("Color", "INTEGER", "NULL", false, true));
			Columns = columns;
		}

		public ThemeColor()
		{
			// -1 marks a colour that has no row yet; Theme.Store does not set PID, so PID keeps
			// this value after saving.
			_id = -1;
			_pid = -1;
			_name = "";
			_color = 0;
		}

		#region Public Properties

		public Int64 ID { get { return _id; } set { _id = value; } }
		public Int64 PID { get { return _pid; } set { _pid = value; } }
		public String Name { get { return _name; } set { _name = value; } }
		/// <summary>
		/// A 32-bit unsigned value, stored in the INTEGER Color column after widening to Int64.
		/// </summary>
		public UInt32 Color { get { return _color; } set { _color = value; } }
		#endregion
	}
}
