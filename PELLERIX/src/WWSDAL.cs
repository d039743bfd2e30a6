/*
 * Holds the program's version constants and declares the database-independent data-access contract
 * in PELLERIX.DAL. SQLConnection creates SQLPreparedCommand, SQLDataSet and SQLTransaction
 * objects. Each of these keeps the connection that made it in fconnection and returns it from
 * GetConnection. The SQLite backend subclasses each type, so callers work through these abstract
 * types and the SQLDataTypes values, which the backend maps to its own column types. All four
 * classes are IDisposable; in the SQLite backend, commands and data sets hold native statements
 * until disposed.
 */
using System;
using System.Collections.Generic;

namespace PELLERIX
{
    /// <summary>
    /// Groups build and version numbers as compile-time constants. Because they are const, any
    /// assembly that references them copies the value when it is compiled.
    /// </summary>
    class Version
    {
        public const string Company = "Sample Software Studio";
        public const string Copyright_2023 = "Copyright © 2023 Sample Author";
        public const string Copyright_2022 = "Copyright © 2022-2023 Sample Author";
        public const string Copyright_2021 = "Copyright © 2021-2023 Sample Author";
        public const string Copyright_2020 = "Copyright © 2020-2023 Sample Author";
        public const string Copyright_2019 = "Copyright © 2019-2023 Sample Author";
        public const string Copyright_2018 = "Copyright © 2018-2023 Sample Author";
        public const string Copyright_2017 = "Copyright © 2017-2023 Sample Author";
        public const string Copyright_2016 = "Copyright © 2016-2023 Sample Author";
        public const string Copyright_2015 = "Copyright © 2015-2023 Sample Author";
        public const string Copyright_2014 = "Copyright © 2014-2023 Sample Author";
        public const string Copyright_2013 = "Copyright © 2013-2023 Sample Author";
        public const string Copyright_2012 = "Copyright © 2012-2023 Sample Author";
        public const string Copyright_2011 = "Copyright © 2011-2023 Sample Author";
        public const string Copyright_2010 = "Copyright © 2010-2023 Sample Author";
        public const string Copyright_2009 = "Copyright © 2009-2023 Sample Author";

        public const string LibraryBuildVersion = "253";
        public const string FirmwareUpdateVersion = "89";

        public const string GARVATROVersion = "18";
        /// <summary>
        /// The string and int forms are independent constants; nothing ties GARVATROVersion to
        /// GARVATROIntVersion, so changing one leaves the other as it is.
        /// </summary>
        public const int GARVATROIntVersion = 20518;

        public const string GARVATRO3MinorVersion = "3";
        public const string GARVATRO3Version = "14";
        public const int GARVATRO3IntVersion = 30314;

        public const string GARVATROServerVersion = "41";
        public const string RaceViewerSubVersion = "8";
        public const string RaceViewerBuildNumber = "31";
        public const string ControlPointVersion = "6";

        public const string CBWSubVersion = "2";
        public const string CBWBuildNumber = "7";

        public const string KWTremoteSubVersion = "4";
        public const string KWTremoteBuildNumber = "9";
        public const int KWTremoteIntVersion = 10409;

        public const string KWTmobileSubVersion = "0";
        public const string KWTmobileBuildNumber = "1";
        public const int KWTmobileIntVersion = 30001;

        public const string KWTDBUtilSubVersion = "4";
        public const string KWTDBUtilBuildNumber = "4";

        public const string RLVToolSubVersion = "1";
        public const string RLVToolBuildNumber = "4";

        public const string MTSSupportToolSubVersion = "3";
        public const string MTSSupportToolBuildNumber = "25";

        public const string PELLERIXTraceAppVersion = "1.0.0.3";
        public const string PELLERIXFileMergeVersion = "1.0.0.2";
    }

    namespace DAL
    {
        /// <summary>
        /// Bundles a parameter name with its value and the SQLDataTypes tag for that value. Value
        /// is typed object, so value types stored in it are boxed.
        /// </summary>
        struct CommandParameter
        {
            public string Name { get; set; }
            public object Value { get; set; }
            public SQLDataTypes ValueType { get; set; }
        }

        /// <summary>
        /// Generic column types with explicit numeric values. The SQLite backend maps Double and
        /// Float to REAL and Integer and Int64 to INTEGER, and gives no name for DateTime or
        /// WideText.
        /// </summary>
        public enum SQLDataTypes
        {
            sqlDTNone = 0,
            sqlDTInteger = 1,
            sqlDTDouble = 2,
            sqlDTText = 3,
            sqlDTBLOB = 4,
            sqlDTFloat = 5,
            sqlDTInt64 = 6,
            sqlDTDateTime = 7,
            sqlDTWideText = 8
        };

        /// <summary>
        /// Returned by GetDBType so callers can tell the backend apart; sqlDBTSQLite is the only
        /// value besides None.
        /// </summary>
        public enum SQLDatabaseType
        {
            sqlDBTNone = 0,
            sqlDBTSQLite = 2
        }

        /// <summary>
        /// Lifecycle: bind parameters, then call Execute for statements without rows or ExecuteWR
        /// for a data set, then Reset to run again. The Bind methods return true on success; the
        /// SQLite backend takes zero-based indexes and may throw instead of returning false.
        /// </summary>
        public abstract class SQLPreparedCommand : IDisposable
        {
            protected SQLConnection fconnection = null;
            protected string fquery = null;

            public abstract void Dispose();
            public abstract bool BindIntValue(int index, int value);
            public abstract bool BindInt64Value(int index, long value);
            public abstract bool BindUInt64Value(int index, ulong value);
            public abstract bool BindFloatValue(int index, float value);
            public abstract bool BindDoubleValue(int index, double value);
            public abstract bool BindTextValue(int index, string value);
            public abstract bool BindBlobValue(int index, byte[] value, int len);
            public abstract bool BindNullValue(int index);
            public abstract int GetParameterCount();
            public abstract bool Execute();
            public abstract long GetInsertID();
            public abstract SQLDataSet ExecuteWR();
            public abstract bool Reset();

            public SQLConnection GetConnection() { return fconnection; }

            public string Query { get { return fquery; } }

            protected SQLPreparedCommand(SQLConnection connection, string query)
            {
                fconnection = connection;
                fquery = query;
            }
        };

        /// <summary>
        /// Forward-only cursor. In the SQLite backend it arrives positioned on the first row, so
        /// callers read while Eof is false and call NextRow after each row. currentRowNum counts
        /// steps taken and is compared against NextRow's limit, where 0 means no cap.
        /// </summary>
        public abstract class SQLDataSet : IDisposable
        {
            protected SQLConnection fconnection = null;
            protected int currentRowNum;

            public abstract void Dispose();
            public abstract bool NextRow(int limit = 0);
            public abstract int ColumnCount();
            public abstract string ColumnName(int index);
	        public abstract SQLDataTypes ColumnType(int index);
            public abstract int GetIntField(int index);
            public abstract long GetInt64Field(int index);
            public abstract UInt64 GetUInt64Field(int index);
            public abstract double GetDoubleField(int index);
            public abstract float GetFloatField(int index);
            public abstract string GetTextField(int index);
            public abstract byte[] GetBlobField(int index);
            public abstract int GetBlobFieldSize(int index);
            public abstract bool IsDBNull(int index);
            public abstract bool Eof();

            public SQLConnection GetConnection() { return fconnection; }

            protected SQLDataSet(SQLConnection connection)
            {
                fconnection = connection;
            }
        };

        /// <summary>
        /// Connect must succeed before the query methods do any work; in the SQLite backend Dispose
        /// disconnects.
        /// </summary>
        public abstract class SQLConnection : IDisposable
        {
            public abstract void Dispose();

            public abstract bool IsConnected();

            public abstract bool Connect();

            public abstract void Disconnect();

            public abstract SQLDatabaseType GetDBType();

            public abstract string GetColumnTypeName(SQLDataTypes type);

            public abstract bool ExecCommand(string query);

            public abstract SQLDataSet SelectQuery(string query);

            public abstract SQLPreparedCommand PrepareCommand(string query);

            public abstract List<string> GetTableNames();

            public abstract SQLTransaction BeginTransaction();
        };

        /// <summary>
        /// Created by SQLConnection.BeginTransaction after BEGIN has run; Commit or Abort ends it
        /// on the same connection.
        /// </summary>
        public abstract class SQLTransaction : IDisposable
        {
            protected SQLConnection fconnection = null;

            public abstract void Dispose();
            public abstract void Abort();
            public abstract void Commit();

            public SQLConnection GetConnection() { return fconnection; }

            protected SQLTransaction(SQLConnection connection)
            {
                fconnection = connection;
            }
        }
    }
}
