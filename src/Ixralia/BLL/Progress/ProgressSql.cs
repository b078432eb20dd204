using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Ixralia.DAL;

namespace Ixralia.BLL
{
    /// <summary>Dapper shortcuts of the progress area</summary>
    internal static class ProgressSql
    {
        public static List<T> Query<T>(string sql, object args = null)
        {
            using (var connection = SQLServerDAL.Open())
                return connection.Query<T>(sql, args).ToList();
        }

        public static int Execute(string sql, object args = null)
        {
            using (var connection = SQLServerDAL.Open())
                return connection.Execute(sql, args);
        }

        public static T Scalar<T>(string sql, object args = null)
        {
            using (var connection = SQLServerDAL.Open())
                return connection.ExecuteScalar<T>(sql, args);
        }

        /// <summary>The ids of a comma separated list</summary>
        public static List<string> Ids(string ids)
        {
            return (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s != "").ToList();
        }
    }
}
