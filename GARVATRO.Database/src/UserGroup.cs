/*
 * Maps a row of the UserGroup table to an object that forms a tree through its parent id, and
 * hands every load, insert, update and delete to the DB instance chosen at construction.
 * SubGroups, Users and Parent query the database again on each read instead of caching. toXml
 * writes a group's name and then recurses into its subgroups and users. fromXML goes the other
 * way: it inserts each group as soon as its Name element is read, so the new ID can be passed to
 * the children that follow. Identity is the numeric id alone, and the equality operators, Equals
 * and GetHashCode all share that rule.
 */
using System.Collections.Generic;

using System.Xml;

namespace GARVATRO.Database
{
	public class UserGroup
	{
		internal const string TableName = "UserGroup";
		/// <summary>
		/// Column schema shared by all instances and built once in the static constructor; only ID
		/// has the first flag set to true.
		/// </summary>
		internal static List<DBTableColumn> Columns;

		/// <summary>
		/// A value of -1 marks a group with no database row; the constructors without an id start
		/// here, and deleteGroup sets it back.
		/// </summary>
		private int fid;
		private string fname;
		private int fpid;

		private DB _db;

		#region db constructor    
		public UserGroup()
		{
			fid = -1;
			_db = DB.Instance;
		}

		public UserGroup(DB database)
		{
			_db = database;
			fid = -1;
		}

        public UserGroup(int id, string name, int pid)
        {
            _db = DB.Instance;
            fid = id;
            fname = name;
            fpid = pid;
        }

		public UserGroup(int id, string name, int pid, DB database)
		{
			_db = database;

			fid = id;
			fname = name;
			fpid = pid;
		}
		#endregion db constructor

		static UserGroup()
		{
			Columns = new List<DBTableColumn>() { 
				new DBTableColumn("ID", DBColumnType.INTEGER, DBConstraint.NULL, true, true),
				new DBTableColumn("Name", DBColumnType.TEXT, DBConstraint.NULL, false, true),
				new DBTableColumn("PID", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
			};
		}

		/// <summary>
		/// The casts to object keep the null checks from calling this operator again. Two nulls are
		/// equal and one null is not; otherwise only the ids are compared, so two unsaved groups,
		/// both at -1, are equal whatever their names.
		/// </summary>
		public static bool operator ==(UserGroup u1, UserGroup u2)
		{
			if ((null == (object)u1) && (null == (object)u2)) {
				return true;
			} else if ((null == (object)u1) || (null == (object)u2)) {
				return false;
			}

			return u1.fid == u2.fid;
		}
		public static bool operator !=(UserGroup u1, UserGroup u2)
		{
			if ((null == (object)u1) && (null != (object)u2)) {
				return true;
			} else if ((null != (object)u1) && (null == (object)u2)) {
				return true;
			} else if ((null == (object)u1) || (null == (object)u2)) {
				return false;
			}

			return !(u1.fid == u2.fid);
		}

		/// <summary>
		/// Any object that is not a UserGroup, null included, gives false. Otherwise it defers to
		/// ==, which keeps Equals consistent with GetHashCode, since both use only the id.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is UserGroup == false)
				return false;

			return (this == (UserGroup)obj);
		}

		public override int GetHashCode()
		{
			return this.fid.GetHashCode();
		}

		#region Interface
		public List<UserGroup> getSubGroups()
		{
			return _db.getSubGroups(fid);
		}
		/// <summary>
		/// Passes this same object by ref, so DB.getUserGroup can fill it with the row for groupID.
		/// </summary>
		public void getUserGroup(int groupID)
		{
			UserGroup ug = this;
			_db.getUserGroup(groupID, ref ug);
		}
		public List<User> getUsers()
		{
			return _db.getUsers(fid);
		}

		/// <summary>
		/// Sets the name and parent id, asks the DB to insert this group, and returns fid as it
		/// stands after that call. A null parent throws before anything is stored.
		/// </summary>
		public int create(string name, UserGroup parent)
		{
			fname = name;
			fpid = parent.ID;
			_db.newUserGroup(this);
			return fid;
		}

		public void update()
		{
			_db.updateUserGroup(this);
		}

		/// <summary>
		/// After deletion fid is -1 again, so Valid turns false.
		/// </summary>
		public void deleteGroup()
		{
			_db.deleteGroup(fid);
			fid = -1;
		}
		#endregion Interface

		public List<UserGroup> SubGroups
		{
			get { return getSubGroups(); }
		}
		public List<User> Users
		{
			get { return getUsers(); }
		}

		public int ID
		{
			get { return fid; }
			set { fid = value; }
		}
		public string Name
		{
			get { return fname; }
			set { fname = value; }
		}
		public UserGroup Parent
		{
			get { return this.parent(); }
			set { setParent(value); }
		}
		public int ParentID
		{
			get { return fpid; }
			set { fpid = value; }
		}
		public bool Valid
		{
			get { return valid(); }
		}

		/// <summary>
		/// Builds a fresh group on the same DB and lets getUserGroup fill it from fpid, so each
		/// read of Parent is a new lookup returning a new object.
		/// </summary>
		private UserGroup parent()
		{
			UserGroup ug = new UserGroup(_db);
			_db.getUserGroup(fpid, ref ug);
			return ug;
		}

		private void setParent(UserGroup parent)
		{
			fpid = parent.ID;
		}

		/// <summary>
		/// Ids of zero or below count as not stored.
		/// </summary>
		private bool valid()
		{
			if (fid <= 0) {
				return false;
			}

			return true;
		}

		public void toXml(XmlWriter writer)
		{
			writer.WriteElementString("Name", Name);

			// Each loop test and each indexed access reads SubGroups or Users again, so each one
			// is a new database query.
			for (int ii = 0; ii < SubGroups.Count; ii++)
			{
				writer.WriteStartElement("SubGroup");
				SubGroups[ii].toXml(writer);
				writer.WriteEndElement();
			}

			for (int ii = 0; ii < Users.Count; ii++)
			{
				writer.WriteStartElement("User");
				Users[ii].toXml(writer);
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// The Name case inserts this group and so gives it the ID that the SubGroup and User cases
		/// below pass on as ParentID, which means Name must come before the children in the input.
		/// The reader is disposed on return.
		/// </summary>
		public void fromXML(XmlReader reader)
		{
			while (false == reader.EOF)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name)
					{
						case "Name":
							Name = reader.ReadElementContentAsString();
							this.create(Name, this.Parent);
							break;

						case "SubGroup":
							{
								UserGroup ug = new UserGroup(_db);
								ug.ParentID = ID;
								// The two Read calls move the subtree reader onto the SubGroup
								// start tag and then past it. Without them the recursive call
								// would meet the SubGroup element again and recurse into it once
								// more.
								XmlReader sub = reader.ReadSubtree();
								sub.Read();
								sub.Read();
								ug.fromXML(sub);
							}
							break;

						case "User":
							{
								User user = new User(_db);
								user.ParentID = ID;
								user.fromXML(reader.ReadSubtree());
							}
							break;
						default:
							reader.Read();
							break;
					}
				}
				else
				{
					reader.Read();
				}
			}
			reader.Dispose();
		}
	}
}
