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
        /// given, ordered by SortIndex where the table has it; one page of them when pageSize &gt; 0.
        /// rowCount is the count of all rows that fit.
        /// </summary>
        public List<TVO> GetList(IDictionary<string, object> filters, string keyword, int pageIndex, int pageSize, out int rowCount)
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
            string order = Table.Has("SortIndex") ? " ORDER BY SortIndex, rowid" : " ORDER BY rowid";
            string page = "";
            if (pageSize > 0)
            {
                page = " LIMIT @pageSize OFFSET @offset";
                args.Add("pageSize", pageSize);
                args.Add("offset", (Math.Max(pageIndex, 1) - 1) * pageSize);
            }
            using (var connection = SQLServerDAL.Open())
            {
                rowCount = connection.ExecuteScalar<int>("SELECT COUNT(*) " + sql, args);
                return connection.Query<TVO>("SELECT * " + sql + order + page, args).ToList();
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

        public int UpdateSortIndex(string id, int sortIndex)
        {
            using (var connection = SQLServerDAL.Open())
                return connection.Execute($"UPDATE [{Table.Name}] SET SortIndex = @sortIndex WHERE Id = @id", new { id, sortIndex });
        }
    }
}
