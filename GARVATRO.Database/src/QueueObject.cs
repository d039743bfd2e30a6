/*
 * Abstract base for objects that do database work: it holds the DB they act on, an Operation tag
 * that starts at qoNone and a WantTX flag that starts true, while subclasses supply insert,
 * update, deleteObject and execute.
 */
using PELLERIX.DAL;

namespace GARVATRO.Database
{
	//
	// Base class for queued db objects
	//

	abstract public class QueueObject
	{
		#region Member Declarations

		public enum QueueOperation
		{
			qoNone,
			qoInsert,
			qoUpdate,
			qoDelete,
			qoQuery
		}
		private QueueOperation operation;
		private bool wantTX;

		protected DB _db;

		#endregion
		public abstract void update();
		public abstract void deleteObject();
		public abstract void insert();
		public abstract void execute();    // for query only

		public QueueObject(DB database)
		{
			_db = database;
			wantTX = true;
			operation = QueueOperation.qoNone;
		}

		/// <summary>
		/// Falls back to the shared DB.Instance.
		/// </summary>
		public QueueObject()
		{
			_db = DB.Instance;
			wantTX = true;
			operation = QueueOperation.qoNone;
		}

		#region Public Properties

		public QueueOperation Operation { get { return operation; } set { operation = value; } }
		public bool WantTX { get { return wantTX; } set { wantTX = value; } }

		#endregion
	}
}
