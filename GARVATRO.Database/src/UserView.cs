/*
 * Holds the layout of one element in a user view (view mode, element type, line height and count,
 * column count and width, visibility and opacity) with the column schema of its table. It is a
 * plain value holder and has no persistence code of its own.
 */
using System.Collections.Generic;

namespace GARVATRO.Database
{
    public class UserView
	{
		internal const string TableName = "UserView";
		/// <summary>
		/// ID and PID appear in the schema but have no field here. Opacity carries "1" where the
		/// other columns pass DBConstraint.NULL, which matches the 1.0 the parameterless
		/// constructor sets.
		/// </summary>
		internal static List<DBTableColumn> Columns;

		private Common.ViewMode fviewMode;
		private Common.ElementType felementType;
		private double flineHeight;
		private int flineNum;
		private int fcolNum;
		private double fcolWidth;
		private bool fvisible;
        private double fopacity;

		static UserView()
		{
			Columns = new List<DBTableColumn>() { 
				new DBTableColumn("ID", DBColumnType.INTEGER, DBConstraint.NULL, true, true),
				new DBTableColumn("PID", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("ViewMode", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("ElementType", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("LineHeight", DBColumnType.REAL, DBConstraint.NULL, false, true),
				new DBTableColumn("LineNum", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("ColNum", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("ColWidth", DBColumnType.REAL, DBConstraint.NULL, false, true),
				new DBTableColumn("Visible", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("Opacity", DBColumnType.REAL, "1", false, true),
			};
		}

		/// <summary>
		/// Starts with unknown view mode and element type, zero sizes and counts, visible and fully
		/// opaque.
		/// </summary>
		public UserView()
		{
			fviewMode = Common.ViewMode.vmUnknown;
			felementType = Common.ElementType.etUnknown;
			flineHeight = 0.0;
			flineNum = 0;
			fcolNum = 0;
			fcolWidth = 0.0;
			fvisible = true;
            fopacity = 1.0;
		}

		/// <summary>
		/// Takes no view mode, so ViewMode stays vmUnknown until its setter is called.
		/// </summary>
		public UserView(Common.ElementType etype, double lineheight, int lineNum, int colNum, double colWidth, bool visibile, double opacity)
		{
			fviewMode = Common.ViewMode.vmUnknown;
			felementType = etype;
			flineHeight = lineheight;
			flineNum = lineNum;
			fcolNum = colNum;
			fcolWidth = colWidth;
			fvisible = visibile;
            fopacity = opacity;
		}

		public Common.ViewMode ViewMode
		{
			get { return fviewMode; }
			set { fviewMode = value; }
		}

		public Common.ElementType ElementType
		{
			get { return felementType; }
			set { felementType = value; }
		}

		public double LineHeight
		{
			get { return flineHeight; }
			set { flineHeight = value; }
		}

		public int LineNum
		{
			get { return flineNum; }
			set { flineNum = value; }
		}

		public int ColNum
		{
			get { return fcolNum; }
			set { fcolNum = value; }
		}

		public double ColWidth
		{
			get { return fcolWidth; }
			set { fcolWidth = value; }
		}

		public bool Visible
		{
			get { return fvisible; }
			set { fvisible = value; }
		}
        public double Opacity
        {
            get { return fopacity; }
            set { fopacity = value; }
        }        
	}
}
