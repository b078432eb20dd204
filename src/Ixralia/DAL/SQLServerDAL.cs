using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using Dapper;
using Ixralia.Common;
using Mono.Data.Sqlite;

namespace Ixralia.DAL
{
    /// <summary>
    /// The database. It stands in for the SQL Server of the production system with one SQLite
    /// file, made from App_Data/schema.sql (tables and demo data) when it is missing.
    /// </summary>
    public static class SQLServerDAL
    {
        private static readonly object dbLock = new object();

        private static string DbFile
        {
            get
            {
                string dir = Config.Setting("DataDirectory") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
                string connectionString = ConfigurationManager.ConnectionStrings["Ixralia"].ConnectionString;
                return connectionString.Substring(connectionString.IndexOf('=') + 1).Replace("|DataDirectory|", dir + Path.DirectorySeparatorChar);
            }
        }

        /// <summary>An open connection; the database is made first when its file is missing</summary>
        public static IDbConnection Open()
        {
            string file = DbFile;
            lock (dbLock)
            {
                if (!File.Exists(file))
                    Create(file);
            }
            var connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            return connection;
        }

        /// <summary>The rows of a query, on a connection of its own</summary>
        public static List<T> Query<T>(string sql, object args = null)
        {
            using (var connection = Open())
                return connection.Query<T>(sql, args).ToList();
        }

        public static T First<T>(string sql, object args = null)
        {
            using (var connection = Open())
                return connection.QueryFirstOrDefault<T>(sql, args);
        }

        public static int Execute(string sql, object args = null)
        {
            using (var connection = Open())
                return connection.Execute(sql, args);
        }

        public static T Scalar<T>(string sql, object args = null)
        {
            using (var connection = Open())
                return connection.ExecuteScalar<T>(sql, args);
        }

        /// <summary>Rebuilds the demo database from the schema; returns 1</summary>
        public static int RestoreDB()
        {
            string file = DbFile;
            lock (dbLock)
            {
                SqliteConnection.ClearAllPools();
                File.Delete(file);
                Create(file);
            }
            return 1;
        }

        private static void Create(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string tempFile = file + ".new";
            File.Delete(tempFile);
            using (var connection = new SqliteConnection("Data Source=" + tempFile))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "schema.sql"));
                    command.ExecuteNonQuery();
                }
            }
            File.Move(tempFile, file);
        }
    }
}
