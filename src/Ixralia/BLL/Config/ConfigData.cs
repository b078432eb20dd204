using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Ixralia.DAL;
using Ixralia.DAL.Base;
using Ixralia.Model.BO;
using RCommon;

namespace Ixralia.BLL
{
    /// <summary>
    /// The designer's objects as a tree (a form nav holds items, schemes, grids ...; a scheme its
    /// items) and the work on that tree: child lists and copies with all that hangs under an object
    /// </summary>
    public static class ConfigData
    {
        /// <summary>Parent table: child table . column of the child that holds the parent's Id</summary>
        private static readonly string[] tree =
        {
            "FormNav:FormNav.ParentId", "FormNav:FormItem.NavId", "FormNav:FormSearch.NavId", "FormNav:FormFilter.NavId",
            "FormNav:FormSort.NavId", "FormNav:FormLayout.NavId", "FormNav:FormGrid.NavId", "FormNav:FormDataSet.NavId",
            "FormSearch:FormSearchItem.SearchId", "FormSearchItem:FormSearchItemCondition.SearchItemId",
            "FormFilter:FormFilterCondition.FilterId", "FormSort:FormSortItem.SortId", "FormLayout:FormLayoutItem.LayoutId",
            "FormGrid:FormGridItem.GridId", "FormGridItem:FormGridItemButton.GridItemId",
            "FormGridItemButton:FormGridItemButtonMap.ItemButtonId", "FormDataSet:FormDataSetFilter.DataSetId"
        };

        /// <summary>The child tables of the table: (table, column)</summary>
        public static IEnumerable<string[]> ChildTables(string table)
        {
            return tree.Where(t => t.StartsWith(table + ":")).Select(t => t.Substring(table.Length + 1).Split('.'));
        }

        /// <summary>The rows of TVO whose column holds parentId, in sort order</summary>
        public static List<TVO> Children<TVO>(string column, string parentId, string sortColumn = "SortIndex") where TVO : class
        {
            return new BaseDAL<TVO>().GetList(new Dictionary<string, object> { [column] = parentId }, null, 0, 0, out _, sortColumn);
        }

        /// <summary>
        /// Copies the row of the table and every row under it (and their translations) with new
        /// Ids; a copied row that named another copied row names its copy. The copy of the root gets
        /// " (copy)" after its Name, "_copy" after its Flag and the user as CreateUserId.
        /// Returns the count of rows made.
        /// </summary>
        public static int Copy(string table, string id, OnlineInfo online)
        {
            using (var connection = SQLServerDAL.Open())
            {
                var rows = new List<KeyValuePair<string, IDictionary<string, object>>>();
                var newIds = new Dictionary<string, string>();
                Collect(connection, table, id, rows, newIds);
                if (rows.Count == 0)
                    return 0;
                var root = rows[0].Value;
                if (root.ContainsKey("Name"))
                    root["Name"] = root["Name"] + " (copy)";
                if (root.ContainsKey("Flag") && !((string)root["Flag"]).isNullOrEmpty())
                    root["Flag"] = root["Flag"] + "_copy";
                if (root.ContainsKey("CreateUserId"))
                    root["CreateUserId"] = online?.UserId;
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var row in rows)
                    {
                        var args = new DynamicParameters();
                        foreach (var column in row.Value)
                            args.Add(column.Key, column.Value is string text && newIds.TryGetValue(text, out string copy) ? copy : column.Value);
                        connection.Execute($"INSERT INTO [{row.Key}] (" + string.Join(", ", row.Value.Keys.Select(k => $"[{k}]"))
                            + ") VALUES (" + string.Join(", ", row.Value.Keys.Select(k => "@" + k)) + ")", args, transaction);
                    }
                    transaction.Commit();
                }
                return rows.Count;
            }
        }

        private static void Collect(IDbConnection connection, string table, string id, List<KeyValuePair<string, IDictionary<string, object>>> rows, Dictionary<string, string> newIds)
        {
            var row = (IDictionary<string, object>)connection.QueryFirstOrDefault($"SELECT * FROM [{table}] WHERE Id = @id", new { id });
            if (row == null || newIds.ContainsKey(id))
                return;
            newIds[id] = Guid.NewGuid().ToString();
            rows.Add(new KeyValuePair<string, IDictionary<string, object>>(table, row));
            foreach (var child in ChildTables(table).Append(new[] { "Translate", "ObjectId" }))
                foreach (string childId in connection.Query<string>($"SELECT Id FROM [{child[0]}] WHERE [{child[1]}] = @id", new { id }).ToList())
                    Collect(connection, child[0], childId, rows, newIds);
        }
    }
}
