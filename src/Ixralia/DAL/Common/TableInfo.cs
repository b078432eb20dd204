using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace Ixralia.DAL.Common
{
    /// <summary>
    /// The table of an entity type (ModuleVO -> Module) and its columns: the simple properties of
    /// the type that the table has
    /// </summary>
    public class TableInfo
    {
        /// <summary>
        /// Entries are kept for the life of the process. On concurrent first calls, GetOrAdd may
        /// build an entry more than once, but only one is stored.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, TableInfo> tables = new ConcurrentDictionary<Type, TableInfo>();

        public string Name { get; private set; }
        public List<string> Columns { get; private set; }

        public bool Has(string column)
        {
            return Columns.Contains(column, StringComparer.OrdinalIgnoreCase);
        }

        public static TableInfo Of(Type type)
        {
            return tables.GetOrAdd(type, t =>
            {
                // ModuleVO gives Module. The check is case-sensitive, so a name ending in "Vo" is
                // used whole.
                string name = t.Name.EndsWith("VO") ? t.Name.Substring(0, t.Name.Length - 2) : t.Name;
                List<string> tableColumns;
                using (var connection = SQLServerDAL.Open())
                    tableColumns = connection.Query<string>("SELECT name FROM pragma_table_info(@name)", new { name }).ToList();
                var columns = t.GetProperties()
                    .Where(p => IsSimple(p.PropertyType) && tableColumns.Contains(p.Name, StringComparer.OrdinalIgnoreCase))
                    .Select(p => p.Name).ToList();
                return new TableInfo { Name = name, Columns = columns };
            });
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
        }
    }
}
