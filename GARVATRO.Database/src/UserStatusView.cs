/*
 * Holds one entry of a user's status display: which value key it shows, at what position, and
 * whether it is visible, together with the column schema of its table.
 */
using System.Collections.Generic;

namespace GARVATRO.Database
{
    public class UserStatusView
    {
        internal const string TableName = "UserStatusView";
        /// <summary>
        /// The ID and PID columns have no matching field here; the class holds only the values of
        /// the last three columns.
        /// </summary>
        internal static List<DBTableColumn> Columns;

        private int fposition;
        private Common.ValueKey felementType;
        private bool fvisible;

        public int Position
        {
            get { return fposition; }
            set { this.fposition = value; }
        }

        public Common.ValueKey ElementType
        {
            get { return felementType; }
            set { this.felementType = value; }
        }

        public bool Visible
        {
            get { return fvisible; }
            set { this.fvisible = value; }
        }

        static UserStatusView()
        {
            Columns = new List<DBTableColumn>() { 
				new DBTableColumn("ID", DBColumnType.INTEGER, DBConstraint.NULL, true, true),
				new DBTableColumn("PID", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("Position", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("ElementType", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("Visible", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
			};
        }

        #region constructors
        /// <summary>
        /// By default a visible vkName entry sits at position 0.
        /// </summary>
        public UserStatusView()
        {
            fposition = 0;
            felementType = Common.ValueKey.vkName;
            fvisible = true;
        }

        /// <summary>
        /// Copies the three values field by field; a null argument throws.
        /// </summary>
        public UserStatusView(UserStatusView usv)
        {
            fposition = usv.fposition;
            felementType = usv.felementType;
            fvisible = usv.fvisible;
        }

        public UserStatusView(int pos, Common.ValueKey type, bool visible)
        {
            fposition = pos;
            felementType = type;
            fvisible = visible;
        }
        #endregion constructors
	}
}
