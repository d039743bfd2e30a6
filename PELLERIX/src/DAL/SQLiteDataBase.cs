/*
 * Wraps the SQLitePCL raw API in the abstract connection, prepared-command, data-set and
 * transaction classes of PELLERIX.DAL. A SQLiteConnection opens one native database handle. The
 * commands and data sets it creates hold a prepared statement on that handle and write their
 * result codes and messages back into the connection's shared lastError and lastErrorMessage
 * fields, so the most recent call on any of them decides what GetLastErrorCode reports. Failures
 * throw SQLiteException unless the connection's DisableExceptions is set; in that case methods
 * return false or null instead. Connect must succeed first: until then SelectQuery,
 * PrepareCommand, ExecCommand and BeginTransaction return null or false without touching the error
 * fields.
 */
using System;
using System.Collections.Generic;
using SQLitePCL;

namespace PELLERIX.DAL
{
    /// <summary>
    /// Carries the native SQLite result code of the failed call in ErrorCode, together with its
    /// message. The parameterless form sets ErrorCode to 1 and supplies no specific message.
    /// </summary>
    public class SQLiteException : Exception
    {
        public SQLiteException()
        {
            ErrorCode = 1;
        }

        public SQLiteException(int error, string errorMessage) : base(errorMessage)
        {
            ErrorCode = error;
        }

        public SQLiteException(int error, string errorMessage, Exception e) : base(errorMessage, e)
        {
            ErrorCode = error;
        }

        public int ErrorCode { get; set; }
    }

    /// <summary>
    /// Owns a single native handle in db. The file name and read-only flag must be set before
    /// Connect, because they are only read when the handle is opened.
    /// </summary>
    public class SQLiteConnection : SQLConnection
    {
        static SQLiteConnection()
        {
            Batteries_V2.Init(); // SQLitePCLRaw 2.x: the native provider is set once before first use
        }

        public SQLiteConnection()
        {
            // Starts disconnected: IsConnected stays false until Connect assigns db.
            db = null;
            dbFileName = "";
            lastError = 0;
            lastErrorMessage = "";
            readOnly = false;
            DisableExceptions = false;
        }

        /// <summary>
        /// Dispose and Disconnect may both run. Disconnect does nothing once db is null, so a
        /// second call has no effect.
        /// </summary>
        public override void Dispose()
        {
            Disconnect(); // always disconnect
        }

        /// <summary>
        /// When true, failing calls only record lastError and lastErrorMessage and report failure
        /// through their return value (false or null) instead of throwing SQLiteException.
        /// </summary>
        public bool DisableExceptions { get; set; }

        public override SQLDatabaseType GetDBType()
        {
            return SQLDatabaseType.sqlDBTSQLite;
        }

        /// <summary>
        /// This setter and SetReadOnly only take effect on the next Connect; an open handle keeps
        /// the settings it was opened with.
        /// </summary>
        public void SetDatabaseFileName(string fname)
        {
            dbFileName = fname;
        }

        public void SetReadOnly(bool on)
        {
            readOnly = on;
        }

        public string GetDatabaseFileName()
        {
            return dbFileName;
        }

        public bool GetReadOnly()
        {
            return readOnly;
        }

        /// <summary>
        /// Asks SQLite to abort whatever operation is running on the handle; does nothing when not
        /// connected.
        /// </summary>
        public void Interrupt()
        {
            if (IsConnected())
                raw.sqlite3_interrupt(db);
        }

        public override bool IsConnected()
        {
            return (db != null);
        }

        /// <summary>
        /// Backs the POWER SQL function registered in Connect. With one argument it squares it, so
        /// POWER(3) gives 9. With two or more arguments it raises the first to the second and
        /// ignores the rest, so POWER(2, 10) gives 1024. Arguments are read as doubles, so integer
        /// inputs come back as REAL. With no arguments it sets no result.
        /// </summary>
        private void PowerFunction(sqlite3_context ctx, object user_data, sqlite3_value[] args)
        {
            if (args.Length == 1)
            {
                var a = raw.sqlite3_value_double(args[0]);
                raw.sqlite3_result_double(ctx, Math.Pow(a, 2.0));
            }
            else if (args.Length >= 2)
            {
                var a = raw.sqlite3_value_double(args[0]);
                var b = raw.sqlite3_value_double(args[1]);
                raw.sqlite3_result_double(ctx, Math.Pow(a, b));
            }
        }

        /// <summary>
        /// Opens the file only when no handle is open; a second call just returns true.
        /// </summary>
        public override bool Connect()
        {
            if (IsConnected() == false)
            {
                // The default mode creates the file if it is missing and allows writes. Read-only
                // mode replaces these flags entirely, so a missing file is not created.
                var flags = raw.SQLITE_OPEN_CREATE | raw.SQLITE_OPEN_READWRITE;
                if (readOnly)
                    flags = raw.SQLITE_OPEN_READONLY;

                lastError = raw.sqlite3_open_v2(dbFileName, out db, flags, null);
                if (lastError == raw.SQLITE_OK)
                {
                    // An argument count of -1 lets SQL call POWER with any number of arguments;
                    // PowerFunction decides what to do with them.
                    raw.sqlite3_create_function(db, "POWER", -1, null, PowerFunction);
                    return true;
                }
                else
                {
                    lastErrorMessage = raw.sqlite3_errmsg(db).utf8_to_string();
                    if (DisableExceptions == false)
                        throw new SQLiteException(lastError, lastErrorMessage);
                }
            }
            return IsConnected();
        }

        /// <summary>
        /// Closes the native handle, releases its wrapper and clears db, so IsConnected turns
        /// false.
        /// </summary>
        public override void Disconnect()
        {
            if (db != null)
            {
                raw.sqlite3_close_v2(db);
                db.Dispose();
                db = null;
            }
        }

        /// <summary>
        /// Maps the generic types to SQLite storage class names: Integer and Int64 both give
        /// INTEGER, and Double and Float both give REAL. None, and any value without a case, such
        /// as sqlDTDateTime or sqlDTWideText, gives an empty string.
        /// </summary>
        public override string GetColumnTypeName(SQLDataTypes type)
        {
            switch (type)
            {
                case SQLDataTypes.sqlDTNone: return "";
                case SQLDataTypes.sqlDTInteger: return "INTEGER";
                case SQLDataTypes.sqlDTDouble: return "REAL";
                case SQLDataTypes.sqlDTText: return "TEXT";
                case SQLDataTypes.sqlDTBLOB: return "BLOB";
                case SQLDataTypes.sqlDTFloat: return "REAL";
                case SQLDataTypes.sqlDTInt64: return "INTEGER";
            }
            return "";
        }

        /// <summary>
        /// Runs the SQL text through sqlite3_exec and returns no rows to the caller. Returns false
        /// without touching the error fields when not connected.
        /// </summary>
        public override bool ExecCommand(String query)
        {
            if (IsConnected())
            {
                lastError = raw.sqlite3_exec(db, query, null, null, out lastErrorMessage);
                if (lastError == raw.SQLITE_OK)
                {
                    return true;
                }
                else
                {
                    // The message read from the handle replaces whatever the exec call passed back
                    // through its out parameter.
                    lastErrorMessage = raw.sqlite3_errmsg(db).utf8_to_string();
                    if (DisableExceptions == false)
                        throw new SQLiteException(lastError, lastErrorMessage);

                }
            }
            return false;
        }

        /// <summary>
        /// Prepares the query and returns a data set already positioned on its first row (see
        /// SQLiteDataSet's constructor). The data set owns the statement and finalizes it on
        /// Dispose, so callers must dispose it. A prepare that reports success but yields a null
        /// statement, as for an empty query, takes the failure branch.
        /// </summary>
        public override SQLDataSet SelectQuery(String query)
        {
            if (IsConnected())
            {
                sqlite3_stmt stm = null;
                lastError = raw.sqlite3_prepare_v2(db, query, out stm);
                if (lastError != raw.SQLITE_OK)
                    lastErrorMessage = raw.sqlite3_errmsg(db).utf8_to_string();
                if ((lastError == raw.SQLITE_OK) && (stm != null))
                {
                    return new SQLiteDataSet(this, stm, true);
                }
                else
                {
                    if (DisableExceptions == false)
                        throw new SQLiteException(lastError, lastErrorMessage);
                }
            }
            return null;
        }

        /// <summary>
        /// Prepares a reusable statement. Unlike SelectQuery nothing is stepped, and the returned
        /// command owns the statement until its Dispose finalizes it.
        /// </summary>
        public override SQLPreparedCommand PrepareCommand(string query)
        {
            if (IsConnected())
            {
                sqlite3_stmt stm = null;
                lastError = raw.sqlite3_prepare_v2(db, query, out stm);
                if (lastError != raw.SQLITE_OK)
                    lastErrorMessage = raw.sqlite3_errmsg(db).utf8_to_string();
                if ((lastError == raw.SQLITE_OK) && (stm != null))
                {
                    return new SQLitePreparedCommand(this, stm, query);
                }
                else
                {
                    if (DisableExceptions == false)
                        throw new SQLiteException(lastError, lastErrorMessage);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when BEGIN cannot run. Without DisableExceptions this only happens when not
        /// connected, since a failing ExecCommand otherwise throws.
        /// </summary>
        public override SQLTransaction BeginTransaction()
        {
            if (ExecCommand("BEGIN;"))
                return new SQLiteTransaction(this);
            else
                return null;
        }

        /// <summary>
        /// Reads table names from sqlite_master in name order. The data set arrives positioned on
        /// its first row, so the loop reads before advancing. An empty database leaves Eof true
        /// from the start and the list empty, and a null result from SelectQuery also yields an
        /// empty list.
        /// </summary>
        public override List<string> GetTableNames()
        {
            var res = new List<string>();
            var ds = SelectQuery("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name");
            if (ds != null)
            {
                while (ds.Eof() == false)
                {
                    res.Add(ds.GetTextField(0));
                    ds.NextRow();
                }
                ds.Dispose();
            }
            return res;
        }

        public string GetLastErrorMessage()
        {
            return lastErrorMessage;
        }

        public int GetLastErrorCode()
        {
            return lastError;
        }

        private void DatasetDeleted(SQLDataSet ds)
        {
        }

        /// <summary>
        /// Internal so the commands and data sets created here can call sqlite3_errmsg on the same
        /// handle.
        /// </summary>
        internal sqlite3 db;
        private string dbFileName;
        private bool readOnly;
        /// <summary>
        /// Shared error state written by this connection and by every command and data set it
        /// created. lastError is overwritten by each call that reaches SQLite, while
        /// lastErrorMessage changes only on failure, so after a success it can still hold an older
        /// message.
        /// </summary>
        internal string lastErrorMessage;
        internal int lastError;
    }

    /// <summary>
    /// Wraps a prepared statement for repeated bind, execute and reset cycles. Parameter indexes
    /// passed to the Bind methods are zero-based and shifted by one for SQLite, so index 0 binds
    /// the first parameter in the query.
    /// </summary>
    public class SQLitePreparedCommand : SQLPreparedCommand
    {
        /// <summary>
        /// Finalizes the statement once; later calls see null and do nothing. Any SQLiteDataSet
        /// from ExecuteWR shares this statement, so it cannot be read after this runs.
        /// </summary>
        public override void Dispose()
        {
            if (fstatement != null)
            {
                raw.sqlite3_finalize(fstatement);
                fstatement.Dispose();
                fstatement = null;
            }
        }

        public override bool BindIntValue(int index, Int32 value)
        {
            // Every Bind method follows this pattern: store the result code on the connection,
            // fetch the message only on failure, then return true, throw, or return false when
            // exceptions are disabled.
            GetConnection().lastError = raw.sqlite3_bind_int(fstatement, index + 1, value);
            if (GetConnection().lastError != raw.SQLITE_OK)
                GetConnection().lastErrorMessage = raw.sqlite3_errmsg(GetConnection().db).utf8_to_string();

            if (GetConnection().lastError == raw.SQLITE_OK)
                return true;
            else
            {
                if (GetConnection().DisableExceptions == false)
                    throw new SQLiteException(GetConnection().lastError, GetConnection().lastErrorMessage);
                return false;
            }
        }

        public override bool BindInt64Value(int index, Int64 value)
        {
            GetConnection().lastError = raw.sqlite3_bind_int64(fstatement, index + 1, value);
            if (GetConnection().lastError != raw.SQLITE_OK)
                GetConnection().lastErrorMessage = raw.sqlite3_errmsg(GetConnection().db).utf8_to_string();

            if (GetConnection().lastError == raw.SQLITE_OK)
                return true;
            else
            {
                if (GetConnection().DisableExceptions == false)
                    throw new SQLiteException(GetConnection().lastError, GetConnection().lastErrorMessage);
                return false;
            }
        }

        public override bool BindUInt64Value(int index, UInt64 value)
        {
            // The cast keeps the bit pattern in the default unchecked context, so UInt64.MaxValue
            // is stored as -1 and GetUInt64Field turns it back into the same value.
            GetConnection().lastError = raw.sqlite3_bind_int64(fstatement, index + 1, (Int64)value);
            if (GetConnection().lastError != raw.SQLITE_OK)
                GetConnection().lastErrorMessage = raw.sqlite3_errmsg(GetConnection().db).utf8_to_string();

            if (GetConnection().lastError == raw.SQLITE_OK)
                return true;
            else
            {
                if (GetConnection().DisableExceptions == false)
                    throw new SQLiteException(GetConnection().lastError, GetConnection().lastErrorMessage);
                return false;
            }
        }

        public override bool BindFloatValue(int index, float value)
        {
            // The float is widened to double, since SQLite binds a single floating-point type.
            GetConnection().lastError = raw.sqlite3_bind_double(fstatement, index + 1, value);
            if (GetConnection().lastError != raw.SQLITE_OK)
                GetConnection().lastErrorMessage = raw.sqlite3_errmsg(GetConnection().db).utf8_to_string();

            if (GetConnection().lastError == raw.SQLITE_OK)
                return true;
            else
            {
                if (GetConnection().DisableExceptions == false)
                    throw new SQLiteException(GetConnection().lastError, GetConnection().lastErrorMessage);
                return false;
            }
        }

        public override bool BindDoubleValue(int index, double value)
        {
            GetConnection().lastError = raw.sqlite3_bind_double(fstatement, index + 1, value);
            if (GetConnection().lastError != raw.SQLITE_OK)
                GetConnection().lastErrorMessage = raw.sqlite3_errmsg(GetConnection().db).utf8_to_string();

            if (GetConnection().lastError == raw.SQLITE_OK)
                return true;
            else
            {
                if (GetConnection().DisableExceptions == false)
                    throw new SQLiteException(GetConnection().lastError, GetConnection().lastErrorMessage);
                return false;
            }
        }

        public override bool BindTextValue(int index, string value)
        {
            GetConnection().lastError = raw.sqlite3_bind_text(fstatement, index + 1, value);
            if (GetConnection().lastError != raw.SQLITE_OK)
                GetConnection().lastErrorMessage = raw.sqlite3_errmsg(GetConnection().db).utf8_to_string();

            if (GetConnection().lastError == raw.SQLITE_OK)
                return true;
            else
            {
                if (GetConnection().DisableExceptions == false)
                    throw new SQLiteException(GetConnection().lastError, GetConnection().lastErrorMessage);
                return false;
            }
        }

        public override bool BindBlobValue(int index, byte[] value, int len)
        {
            // Binds only the first len bytes of value. A len larger than value.Length makes the
            // span constructor throw ArgumentOutOfRangeException before SQLite is called.
            GetConnection().lastError = raw.sqlite3_bind_blob(fstatement, index + 1, new ReadOnlySpan<byte>(value, 0, len));
            if (GetConnection().lastError != raw.SQLITE_OK)
                GetConnection().lastErrorMessage = raw.sqlite3_errmsg(GetConnection().db).utf8_to_string();

            if (GetConnection().lastError == raw.SQLITE_OK)
                return true;
            else
            {
                if (GetConnection().DisableExceptions == false)
                    throw new SQLiteException(GetConnection().lastError, GetConnection().lastErrorMessage);
                return false;
            }
        }

        public override bool BindNullValue(Int32 index)
        {
            GetConnection().lastError = raw.sqlite3_bind_null(fstatement, index + 1);
            if (GetConnection().lastError != raw.SQLITE_OK)
                GetConnection().lastErrorMessage = raw.sqlite3_errmsg(GetConnection().db).utf8_to_string();

            if (GetConnection().lastError == raw.SQLITE_OK)
                return true;
            else
            {
                if (GetConnection().DisableExceptions == false)
                    throw new SQLiteException(GetConnection().lastError, GetConnection().lastErrorMessage);
                return false;
            }
        }

        /// <summary>
        /// For a query using plain ? placeholders this is their number, so valid zero-based indexes
        /// run from 0 to one less than it.
        /// </summary>
        public override int GetParameterCount()
        {
            return raw.sqlite3_bind_parameter_count(fstatement);
        }

        /// <summary>
        /// Steps the statement once. Only OK or DONE count as success; a step that yields a row
        /// takes the failure path, so statements that return rows go through ExecuteWR. The
        /// statement is not rewound here; Reset does that before the next run.
        /// </summary>
        public override bool Execute()
        {
            GetConnection().lastError = raw.sqlite3_step(fstatement);

            if ((GetConnection().lastError != raw.SQLITE_OK) && (GetConnection().lastError != raw.SQLITE_ROW) && (GetConnection().lastError != raw.SQLITE_DONE))
                GetConnection().lastErrorMessage = raw.sqlite3_errmsg(GetConnection().db).utf8_to_string();

            if ((GetConnection().lastError == raw.SQLITE_OK) || (GetConnection().lastError == raw.SQLITE_DONE))
                return true;
            else
            {
                if (GetConnection().DisableExceptions == false)
                    throw new SQLiteException(GetConnection().lastError, GetConnection().lastErrorMessage);
                return false;
            }
        }

        /// <summary>
        /// Returns the rowid of the most recent successful INSERT on the whole connection, not only
        /// on this command.
        /// </summary>
        public override long GetInsertID()
        {
            return raw.sqlite3_last_insert_rowid(GetConnection().db);
        }

        /// <summary>
        /// Steps the shared statement into a data set positioned on its first row. The data set is
        /// created without ownership, so its Dispose leaves the statement for this command to
        /// finalize.
        /// </summary>
        public override SQLDataSet ExecuteWR()
        {
            return new SQLiteDataSet((SQLiteConnection)fconnection, fstatement);
        }

        /// <summary>
        /// Rewinds the statement so it can run again; bound values stay in place.
        /// </summary>
        public override bool Reset()
        {
            GetConnection().lastError = raw.sqlite3_reset(fstatement);
            if (GetConnection().lastError != raw.SQLITE_OK)
                GetConnection().lastErrorMessage = raw.sqlite3_errmsg(GetConnection().db).utf8_to_string();

            if ((GetConnection().lastError == raw.SQLITE_OK) || (GetConnection().lastError == raw.SQLITE_CORRUPT))
                return true;
            else
            {
                if (GetConnection().DisableExceptions == false)
                    throw new SQLiteException(GetConnection().lastError, GetConnection().lastErrorMessage);
                return false;
            }
        }

        /// <summary>
        /// Hides the base GetConnection to return the SQLite type, whose internal handle and error
        /// fields the methods above use.
        /// </summary>
        public new SQLiteConnection GetConnection()
        {
            return (SQLiteConnection)fconnection;
        }

        /// <summary>
        /// Called by SQLiteConnection.PrepareCommand with a freshly prepared statement. The Reset
        /// call writes its result into the connection's lastError.
        /// </summary>
        internal SQLitePreparedCommand(SQLConnection connection, sqlite3_stmt statement, string query) : base (connection, query)
        {
            fstatement = statement;
            Reset();
        }

        protected sqlite3_stmt fstatement = null;
    }

    /// <summary>
    /// Forward-only cursor over a stepped statement: the constructor already steps to the first
    /// row, the field getters read the current row, and NextRow moves on until Eof turns true.
    /// Whether Dispose finalizes the statement depends on who created the data set.
    /// </summary>
    public class SQLiteDataSet : SQLDataSet
    {
        /// <summary>
        /// Finalizes only when the data set owns the statement, as with SelectQuery. For one from
        /// ExecuteWR the statement is left for the prepared command.
        /// </summary>
        public override void Dispose()
        {
            if (delStatement)
            {
                    if (statement != null)
                    {
                        raw.sqlite3_finalize(statement);
                        statement.Dispose();
                    }
                statement = null;
            }
        }

        /// <summary>
        /// The limit check runs before stepping and compares against currentRowNum, which counts
        /// steps already taken, including the constructor's first one; a limit of 0 means no cap.
        /// Any result other than OK or ROW, whether DONE or an error, sets Eof and returns false
        /// without throwing, so errors show only through the connection's error fields.
        /// </summary>
        public override bool NextRow(int limit = 0)
        {
            if ((limit > 0) && (currentRowNum > limit))
            {
                feof = true;
                return false;
            }
            GetConnection().lastError = raw.sqlite3_step(statement);
            if ((GetConnection().lastError != raw.SQLITE_OK) && (GetConnection().lastError != raw.SQLITE_ROW) && (GetConnection().lastError != raw.SQLITE_DONE))
                GetConnection().lastErrorMessage = raw.sqlite3_errmsg(GetConnection().db).utf8_to_string();
            currentRowNum++;
            if ((GetConnection().lastError == raw.SQLITE_OK) || (GetConnection().lastError == raw.SQLITE_ROW))
                return true;
            else
            {
                feof = true;
                return false;
            }
        }

        public override int ColumnCount()
        {
            return raw.sqlite3_column_count(statement);
        }

        public override string ColumnName(int index)
        {
            return raw.sqlite3_column_name(statement, index).utf8_to_string();
        }

        /// <summary>
        /// Reports the storage class of the value in the current row, not a declared column type,
        /// so one column can give different answers row by row. NULL maps to sqlDTNone.
        /// </summary>
        public override SQLDataTypes ColumnType(int index)
        {
            int t = raw.sqlite3_column_type(statement, index);
            switch (t)
            {
                case raw.SQLITE_INTEGER: return SQLDataTypes.sqlDTInteger;
                case raw.SQLITE_FLOAT: return SQLDataTypes.sqlDTDouble;
                case raw.SQLITE_TEXT: return SQLDataTypes.sqlDTText;
                case raw.SQLITE_BLOB: return SQLDataTypes.sqlDTBLOB;
            }
            return SQLDataTypes.sqlDTNone;
        }

        public override int GetIntField(int index)
        {
            return raw.sqlite3_column_int(statement, index);
        }

        public override Int64 GetInt64Field(int index)
        {
            return raw.sqlite3_column_int64(statement, index);
        }

        public override UInt64 GetUInt64Field(int index)
        {
            // Reinterprets the signed value: -1 comes back as UInt64.MaxValue, matching
            // BindUInt64Value.
            return (UInt64)raw.sqlite3_column_int64(statement, index);
        }

        public override double GetDoubleField(int index)
        {
            return raw.sqlite3_column_double(statement, index);
        }

        public override float GetFloatField(int index)
        {
            // Narrows the double, so precision beyond float is lost.
            return (float)raw.sqlite3_column_double(statement, index);
        }

        public override string GetTextField(int index)
        {
            return raw.sqlite3_column_text(statement, index).utf8_to_string();
        }

        public override byte[] GetBlobField(int index)
        {
            // Copies the blob into a new array; GetBlobFieldSize gives its byte length without
            // copying.
            return raw.sqlite3_column_blob(statement, index).ToArray();
        }

        public override int GetBlobFieldSize(int index)
        {
            return raw.sqlite3_column_bytes(statement, index);
        }

        public override bool IsDBNull(int index)
        {
            return raw.sqlite3_column_type(statement, index) == raw.SQLITE_NULL;
        }

        public override bool Eof()
        {
            return feof;
        }

        public new SQLiteConnection GetConnection()
        {
            return (SQLiteConnection)fconnection;
        }

        /// <summary>
        /// Steps once immediately so the caller starts on the first row; an empty result or an
        /// error sets feof at once. deleteStatement decides whether Dispose finalizes the
        /// statement.
        /// </summary>
        internal SQLiteDataSet(SQLiteConnection connection, sqlite3_stmt statement, bool deleteStatement = false) : base(connection) 
        {
            currentRowNum = 0;
            this.statement = statement;
            delStatement = deleteStatement;
            feof = (NextRow() == false);
        }

        protected sqlite3_stmt statement;
        protected bool delStatement;
        protected bool feof;
        protected string tmp;
    }

    /// <summary>
    /// Issues COMMIT or ROLLBACK through the connection's ExecCommand, so failures follow that
    /// method's exception and DisableExceptions rules. Dispose does nothing, so a transaction that
    /// is neither committed nor aborted stays open on the connection.
    /// </summary>
    public class SQLiteTransaction : SQLTransaction
    {
        public override void Dispose()
        {
        }

        public override void Abort()
        {
            fconnection.ExecCommand("ROLLBACK;");
        }

        public override void Commit()
        {
            fconnection.ExecCommand("COMMIT;");
        }

        public new SQLiteConnection GetConnection()
        {
            return (SQLiteConnection)fconnection;
        }

        internal SQLiteTransaction(SQLConnection connection) : base(connection)
        {
        }
    }
}
