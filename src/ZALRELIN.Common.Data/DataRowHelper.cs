using System;
using System.Data;

namespace ZALRELIN.Common.Data
{
    /// <summary>
    /// Column values with NULL or a missing column read as "" and 0.
    /// </summary>
    public static class DataRowHelper
    {
        public static string SafeGetStr(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? Convert.ToString(row[column]) : string.Empty;
        }

        public static int SafeGetInt(DataRow row, string column)
        {
            object value = row.Table.Columns.Contains(column) ? row[column] : DBNull.Value;
            return value is DBNull ? 0 : Convert.ToInt32(value);
        }
    }
}
