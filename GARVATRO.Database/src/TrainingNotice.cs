/*
 * Describes a note attached to a training: a static column list for the TrainingNotice table, and
 * instances holding the ID, the parent id exposed as TrainingID, and the note text.
 */
using System.Collections.Generic;

namespace GARVATRO.Database
{
	public class TrainingNotice
	{
		internal const string TableName = "TrainingNotice";
		internal static List<DBTableColumn> Columns;
		static TrainingNotice() 
		{
			List<DBTableColumn> columns = new List<DBTableColumn>() 
			{
				new DBTableColumn("ID", "INTEGER", "NULL", true, true), 
				new DBTableColumn("PID", "INTEGER", "NULL", false, true), 
				new DBTableColumn("Notice", "BLOB", "NULL", false, true) 
			};
			Columns = columns;
		}

		int fid;
		int fpid;
		string notice;

		/// <summary>
		/// Both ids start at -1 and the note starts as an empty string, not null.
		/// </summary>
		public TrainingNotice()
		{
				fid = -1;
				fpid = -1;
				notice = "";
		}

		public int ID{
				get{
						return fid;
				}
				set{
						fid = value;
				}
		}

		public int TrainingID{
				get{
						return fpid;
				}
				set{
						fpid = value;
				}
		}

		public string Note{
				get{
						return notice;
				}
				set{
						notice = value;
				}
		}
	}
}
