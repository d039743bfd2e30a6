//-----------------------------------------------------------------------------
using System.Collections.Generic;
//-----------------------------------------------------------------------------
namespace GARVATRO.Database
{
    //---------------------------------------------------------------------    
    // column type names and default values as DBTableColumn takes them
    internal static class DBColumnType
    {
        /// <summary>
        /// These match the type strings the Columns lists pass to DBTableColumn.
        /// </summary>
        public const string INTEGER = "INTEGER";
        public const string REAL = "REAL";
        public const string TEXT = "TEXT";
    }
    //---------------------------------------------------------------------    
    internal static class DBConstraint
    {
        /// <summary>
        /// The default-value text every column in the shown lists uses.
        /// </summary>
        public const string NULL = "NULL";
    }
    //---------------------------------------------------------------------    
    internal class DBTableColumn
    {
        //---------------------------------------------------------------------
        public string Name
        {
            // Name, TypeName and DefaultValue are plain text with no checks on their values.
            get;
            set;
        }
        //---------------------------------------------------------------------
        public string TypeName
        {
            get;
            set;
        }
        //---------------------------------------------------------------------
        public string DefaultValue
        {
            get;
            set;
        }
        //---------------------------------------------------------------------
        public bool PrimaryKey
        {
            // Set only for each table's ID column in the lists shown.
            get;
            set;
        }
        //---------------------------------------------------------------------
        public bool Nullable
        {
            get;
            set;
        }
        //---------------------------------------------------------------------
        public DBTableColumn()
        {
        }
        //---------------------------------------------------------------------
        public DBTableColumn(string name, string type, string defaultValue, bool primary, bool nullable)
        {
            // Arguments are taken in the order name, type, default, primary, nullable; the two
            // bools are easy to swap, and ("ID", "INTEGER", "NULL", true, true) makes ID a primary
            // key that is also nullable.
            Name = name;
            TypeName = type;
            DefaultValue = defaultValue;
            PrimaryKey = primary;
            Nullable = nullable;
        }
        //---------------------------------------------------------------------
    }
    //---------------------------------------------------------------------
    internal class Configuration
    {
        //---------------------------------------------------------------------
        internal const string TableName = "Configuration";
        /// <summary>
        /// Schema of the Configuration table, filled once by the static constructor.
        /// </summary>
        internal static List<DBTableColumn> Columns;
        //---------------------------------------------------------------------
        static Configuration()
        {
            // Only ID is a primary key. Value is typed "NUMERIC", a type string DBColumnType does
            // not define, and the column "type" is spelled in lowercase.
            List<DBTableColumn> _columns = new List<DBTableColumn>();
            _columns.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
            _columns.Add(new DBTableColumn("Name", "TEXT", "NULL", false, true));
            _columns.Add(new DBTableColumn("type", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("Value", "NUMERIC", "NULL", false, true));
            Columns = _columns;
        }
        //---------------------------------------------------------------------
        public Configuration()
        {
        }
        //---------------------------------------------------------------------
    }
    //---------------------------------------------------------------------
    // SYNCHRONISATION
    //---------------------------------------------------------------------
    internal class DeleteTrainingQueue
    {
        //---------------------------------------------------------------------
        internal const string TableName = "DeleteTrainingQueue";
        /// <summary>
        /// Schema of the DeleteTrainingQueue table, filled once by the static constructor.
        /// </summary>
        internal static List<DBTableColumn> Columns;
        //---------------------------------------------------------------------
        static DeleteTrainingQueue()
        {
            // Three columns: ID as primary key, PID as an integer, and GUID as text; all are
            // nullable with "NULL" as default.
            List<DBTableColumn> _columns = new List<DBTableColumn>();
            _columns.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
            _columns.Add(new DBTableColumn("PID", "INTEGER", "NULL", false, true));
            _columns.Add(new DBTableColumn("GUID", "TEXT", "NULL", false, true));
            Columns = _columns;
        }
        //---------------------------------------------------------------------
        public DeleteTrainingQueue()
        {
        }
        //---------------------------------------------------------------------
    }
    //---------------------------------------------------------------------
}
//-----------------------------------------------------------------------------
