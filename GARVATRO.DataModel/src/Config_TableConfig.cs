/*
 * Two value types for table layout: one holds a column's name, width and position index, and the
 * other holds a table's name and a Customization string.
 */
using System;
using System.Xml.Serialization;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public struct TableColumnConfig
    {
        public String ColumnName { get; set; }

        public Double Width { get; set; }

        public Int32 PositionIndex { get; set; }
    }

    public struct TableConfig
    {
        public String TableName { get; set; }

        public String Customization { get; set; }
    }
}
