/*
 * Wraps a single raw SQL statement as a queue object: the constructor stores the text and tags it
 * qoQuery, and only execute does work, running the statement as given under the connection mutex
 * without binding any parameters.
 */
using PELLERIX.DAL;

namespace GARVATRO.Database
{
	// Query execution queue data type

	class QueryQueueObject : QueueObject
	{
		#region Member Declarations

		private string _query;

		#endregion
		public QueryQueueObject(string query)
		{
			_query = query;
			Operation = QueueOperation.qoQuery;
		}

		#region Public Properties

		#endregion
		#region Implementation of QueueObject

		/// <summary>
		/// Row operations have no meaning for a raw query and do nothing.
		/// </summary>
		override public void update()
		{
		}

		override public void deleteObject()
		{
		}

		override public void insert()
		{
		}

		override public void execute()
		{
			try
			{
				_db.ConnectionMutex.WaitOne();
				SQLPreparedCommand command = _db.Connection.PrepareCommand(_query);
				if (command != null)
				{
					command.Execute();
					command.Dispose();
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
