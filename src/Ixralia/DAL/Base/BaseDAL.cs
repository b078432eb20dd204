using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Ixralia.DAL.Common;

namespace Ixralia.DAL.Base
{
    /// <summary>
    /// Plain data access of one entity type, on the table of the type (see TableInfo). Rows whose
    /// IsDeleted is set are left out where the table has that column.
    /// </summary>
    public class BaseDAL<TVO> where TVO : class
    {
        protected TableInfo Table => TableInfo.Of(typeof(TVO));

        private string NotDeleted => Table.Has("IsDeleted") ? " AND IFNULL(IsDeleted, 0) = 0" : "";

        public TVO Get(string id)
        {
            using (var connection = SQLServerDAL.Open())
                return connection.QueryFirstOrDefault<TVO>($"SELECT * FROM [{Table.Name}] WHERE Id = @id" + NotDeleted, new { id });
        }

        /// <summary>
        /// The rows whose columns equal the filters, whose Name holds the keyword where one is
        /// given, ordered by the sort column where the table has it; one page of them when pageSize &gt; 0.
        /// rowCount is the count of all rows that fit.
        /// </summary>
        public List<TVO> GetList(IDictionary<string, object> filters, string keyword, int pageIndex, int pageSize, out int rowCount, string sortColumn = "SortIndex")
        {
            var where = new List<string> { "1 = 1" + NotDeleted };
            var args = new DynamicParameters();
            foreach (var filter in filters.Where(f => Table.Has(f.Key)))
            {
                where.Add($"[{filter.Key}] = @{filter.Key}");
                args.Add(filter.Key, filter.Value);
            }
            if (!string.IsNullOrEmpty(keyword) && Table.Has("Name"))
            {
                where.Add("Name LIKE @keyword");
                args.Add("keyword", "%" + keyword + "%");
            }
            string sql = $"FROM [{Table.Name}] WHERE " + string.Join(" AND ", where);
            string order = Table.Has(sortColumn) ? $" ORDER BY [{sortColumn}], rowid" : " ORDER BY rowid";
            string limitClause = "";
            if (pageSize > 0)
            {
                limitClause = " LIMIT @pageSize OFFSET @offset";
                args.Add("pageSize", pageSize);
                args.Add("offset", (Math.Max(pageIndex, 1) - 1) * pageSize);
            }
            using (var connection = SQLServerDAL.Open())
            {
                rowCount = connection.ExecuteScalar<int>("SELECT COUNT(*) " + sql, args);
                return connection.Query<TVO>("SELECT * " + sql + order + limitClause, args).ToList();
            }
        }

        /// <summary>Updates the row of the entity's Id, or inserts it when there is none</summary>
        public int Save(TVO entity)
        {
            var columns = Table.Columns;
            string update = $"UPDATE [{Table.Name}] SET " + string.Join(", ", columns.Where(c => c != "Id").Select(c => $"[{c}] = @{c}")) + " WHERE Id = @Id";
            string insert = $"INSERT INTO [{Table.Name}] (" + string.Join(", ", columns.Select(c => $"[{c}]")) + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c)) + ")";
            using (var connection = SQLServerDAL.Open())
            {
                int count = connection.Execute(update, entity);
                return count > 0 ? count : connection.Execute(insert, entity);
            }
        }

        public int Delete(params string[] ids)
        {
            using (var connection = SQLServerDAL.Open())
                return connection.Execute($"DELETE FROM [{Table.Name}] WHERE Id IN @ids", new { ids });
        }

        public int SoftDelete(string id)
        {
            using (var connection = SQLServerDAL.Open())
                return connection.Execute($"UPDATE [{Table.Name}] SET IsDeleted = 1 WHERE Id = @id", new { id });
        }

        /// <summary>
        /// Moves the row fromId before or after the row toId among its siblings (the rows whose
        /// column that holds parentId equals it; all rows when parentId is empty) and numbers the
        /// siblings' sort column 1, 2, ... in the new order. Returns the count of rows numbered.
        /// </summary>
        public int UpdateSortIndex(string fromId, bool after, string toId, string parentId, string sortColumn = "SortIndex")
        {
            using (var connection = SQLServerDAL.Open())
            {
                var fromRow = (IDictionary<string, object>)connection.QueryFirstOrDefault($"SELECT * FROM [{Table.Name}] WHERE Id = @fromId", new { fromId });
                if (fromRow == null || !Table.Has(sortColumn))
                    return 0;
                string parentColumn = string.IsNullOrEmpty(parentId) ? null
                    : fromRow.Keys.FirstOrDefault(k => k != "Id" && k.EndsWith("Id") && Table.Has(k) && Equals(fromRow[k], parentId));
                if (!string.IsNullOrEmpty(parentId) && parentColumn == null)
                    return 0;
                var ids = connection.Query<string>($"SELECT Id FROM [{Table.Name}] WHERE " + (parentColumn == null ? "1 = 1" : $"[{parentColumn}] = @parentId")
                    + NotDeleted + $" ORDER BY [{sortColumn}], rowid", new { parentId }).ToList();
                ids.Remove(fromId);
                int toIndex = ids.IndexOf(toId);
                ids.Insert(toIndex < 0 ? (after ? ids.Count : 0) : (after ? toIndex + 1 : toIndex), fromId);
                using (var transaction = connection.BeginTransaction())
                {
                    int count = ids.Select((id, i) => connection.Execute($"UPDATE [{Table.Name}] SET [{sortColumn}] = @sortIndex WHERE Id = @id", new { id, sortIndex = i + 1 }, transaction)).Sum();
                    transaction.Commit();
                    return count;
                }
            }
        }

        /// <summary>Sets the Name of each entity to its stored translation into the language, where there is one</summary>
        public List<TVO> Translate(List<TVO> list, string language)
        {
            var idProperty = typeof(TVO).GetProperty("Id");
            var nameProperty = typeof(TVO).GetProperty("Name");
            if (nameProperty == null || string.IsNullOrEmpty(language) || list.Count == 0)
                return list;
            Dictionary<string, string> names;
            using (var connection = SQLServerDAL.Open())
                names = connection.Query("SELECT ObjectId, Name FROM Translate WHERE Language = @language AND ObjectId IN @ids",
                    new { language, ids = list.Select(vo => (string)idProperty.GetValue(vo)).ToList() })
                    .ToDictionary(r => (string)r.ObjectId, r => (string)r.Name);
            foreach (var vo in list)
                if (names.TryGetValue((string)idProperty.GetValue(vo), out string text))
                    nameProperty.SetValue(vo, text);
            return list;
        }
    }
}
