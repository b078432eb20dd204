using System.Data;

namespace Ixralia.Common
{
    /// <summary>Reading a row's columns as text</summary>
    public static class DataRowExtensions
    {
        /// <summary>The column's text; null when it is empty</summary>
        public static string Get(this DataRow row, string column)
        {
            return row[column] as string ?? (row.IsNull(column) ? null : row[column].ToString());
        }

        /// <summary>The column's text; null when there is no row or no such column</summary>
        public static string GetValue(this DataRow row, string column)
        {
            return row != null && row.Table.Columns.Contains(column) ? row.Get(column) : null;
        }
    }
}
