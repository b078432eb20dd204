using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Dapper;
using Ixralia.BLL.Factory;
using Ixralia.DAL;
using Ixralia.Model.BO;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>
    /// The data of a form: the table its FormNav names (TableName), the system columns and a
    /// column per FormItem (its Flag)
    /// </summary>
    public class FormTable
    {
        public static readonly string[] SystemColumns = { "Id", "StudyId", "HospitalId", "ParentId", "CreateUserId", "CreateTime", "UpdateUserId", "UpdateTime" };

        public FormNavVO Nav { get; private set; }
        public List<FormItemVO> Items { get; private set; }
        public string Name => Nav.TableName;

        /// <summary>The form of the nav with its items in order; null when the nav names no usable table</summary>
        public static FormTable Of(string navId)
        {
            var nav = string.IsNullOrEmpty(navId) ? null : SessionFactory.SessionService.FormNavBLL.Get(navId);
            if (nav == null || !IsName(nav.TableName))
                return null;
            var items = SessionFactory.SessionService.FormItemBLL.GetList(new FormItemBO { NavId = navId })
                .Where(i => IsName(i.Flag) && !SystemColumns.Contains(i.Flag, StringComparer.OrdinalIgnoreCase)).ToList();
            return new FormTable { Nav = nav, Items = items };
        }

        public static bool IsName(string name)
        {
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$");
        }

        /// <summary>The item of the id, or of the column name (Flag)</summary>
        public FormItemVO Item(string idOrFlag)
        {
            return Items.FirstOrDefault(i => i.Id == idOrFlag) ?? Items.FirstOrDefault(i => string.Equals(i.Flag, idOrFlag, StringComparison.OrdinalIgnoreCase));
        }

        public bool Exists(IDbConnection connection)
        {
            return connection.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @Name", new { Name }) > 0;
        }

        /// <summary>Makes the table, or the columns of items added since: the one place where form tables are made</summary>
        public void Ensure(IDbConnection connection)
        {
            connection.Execute($"CREATE TABLE IF NOT EXISTS [{Name}] (Id TEXT PRIMARY KEY, StudyId TEXT, HospitalId TEXT, ParentId TEXT, CreateUserId TEXT, CreateTime DATETIME, UpdateUserId TEXT, UpdateTime DATETIME)");
            var existingColumns = connection.Query<string>("SELECT name FROM pragma_table_info(@Name)", new { Name }).ToList();
            foreach (var item in Items.Where(i => !existingColumns.Contains(i.Flag, StringComparer.OrdinalIgnoreCase)))
                connection.Execute($"ALTER TABLE [{Name}] ADD COLUMN [{item.Flag}] TEXT");
        }

        /// <summary>
        /// The rows that fit the query, as column -> text: the study's (those without one when StudyId is empty, all for AllStudies),
        /// of the hospital, parent and id where given, the conditions, the keyword in any of the
        /// keyword columns; sorted (numbers by value), one page when PageSize &gt; 0. rowCount is the count of all that fit.
        /// </summary>
        public List<Dictionary<string, string>> Rows(FormRowQuery query, out int rowCount)
        {
            rowCount = 0;
            using (var connection = SQLServerDAL.Open())
            {
                if (!Exists(connection))
                    return new List<Dictionary<string, string>>();
                var columns = connection.Query<string>("SELECT name FROM pragma_table_info(@Name)", new { Name }).ToList();
                var where = new List<string> { "1 = 1" };
                var args = new DynamicParameters();
                if (!query.AllStudies)
                {
                    where.Add("IFNULL(StudyId, '') = IFNULL(@StudyId, '')");
                    args.Add("StudyId", query.StudyId);
                }
                foreach (var key in new[] { "HospitalId", "ParentId", "Id" })
                {
                    string value = (string)typeof(FormRowQuery).GetProperty(key).GetValue(query);
                    if (!string.IsNullOrEmpty(value))
                    {
                        where.Add($"{key} = @{key}");
                        args.Add(key, value);
                    }
                }
                int n = 0;
                foreach (var c in query.Conditions.Where(c => columns.Contains(c.Column, StringComparer.OrdinalIgnoreCase)))
                    where.Add(Condition(c, "c" + n++, args));
                var search = query.KeywordColumns.Where(c => columns.Contains(c, StringComparer.OrdinalIgnoreCase)).ToList();
                if (!string.IsNullOrEmpty(query.Keyword) && search.Count > 0)
                {
                    where.Add("(" + string.Join(" OR ", search.Select(c => $"[{c}] LIKE @keyword")) + ")");
                    args.Add("keyword", "%" + query.Keyword + "%");
                }
                string sql = $" FROM [{Name}] WHERE " + string.Join(" AND ", where);
                string order = " ORDER BY " + string.Join("", query.Sorts.Where(s => columns.Contains(s.Key, StringComparer.OrdinalIgnoreCase))
                    .Select(s => $"CAST([{s.Key}] AS REAL){(s.Value ? " DESC" : "")}, [{s.Key}]{(s.Value ? " DESC" : "")}, ")) + "CreateTime, rowid";
                if (query.PageSize > 0)
                {
                    order += " LIMIT @pageSize OFFSET @offset";
                    args.Add("pageSize", query.PageSize);
                    args.Add("offset", (Math.Max(query.PageIndex, 1) - 1) * query.PageSize);
                }
                rowCount = connection.ExecuteScalar<int>("SELECT COUNT(*)" + sql, args);
                return connection.Query("SELECT *" + sql + order, args).Select(r => ((IDictionary<string, object>)r)
                    .ToDictionary(p => p.Key, p => p.Value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : p.Value?.ToString())).ToList();
            }
        }

        /// <summary>The count of the study's rows</summary>
        public int Count(string studyId)
        {
            Rows(new FormRowQuery { StudyId = studyId, PageSize = 1 }, out int count);
            return count;
        }

        /// <summary>SQL of a condition: ==, !=, &gt;, &gt;=, &lt;, &lt;= (as numbers where the value is one), contains, empty, notempty</summary>
        private static string Condition(FormCondition c, string name, DynamicParameters args)
        {
            string text = $"IFNULL([{c.Column}], '')";
            bool number = double.TryParse(c.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
            string left = number ? $"CAST([{c.Column}] AS REAL)" : text;
            args.Add(name, number ? (object)value : c.Value ?? "");
            switch ((c.Operator ?? "==").ToLowerInvariant())
            {
                case "==": case "=": return $"{left} = @{name}";
                case "!=": case "<>": return $"{left} <> @{name}";
                case ">": return $"{left} > @{name}";
                case ">=": return $"{left} >= @{name}";
                case "<": return $"{left} < @{name}";
                case "<=": return $"{left} <= @{name}";
                case "contains":
                    args.Add(name, "%" + c.Value + "%");
                    return $"{text} LIKE @{name}";
                case "empty": return $"{text} = ''";
                case "notempty": return $"{text} <> ''";
                default: throw new ArgumentException("Unknown operator: " + c.Operator);
            }
        }

        /// <summary>The conditions of rows (ItemId, Operator, Value) of a designer table, on this form's columns</summary>
        public List<FormCondition> Conditions(string table, string parentColumn, string parentId)
        {
            return SQLServerDAL.Query<FormCondition>($"SELECT ItemId AS Column, Operator, Value FROM [{table}] WHERE [{parentColumn}] = @parentId", new { parentId })
                .Select(c => new FormCondition { Column = Item(c.Column)?.Flag, Operator = c.Operator, Value = c.Value })
                .Where(c => c.Column != null).ToList();
        }
    }

    /// <summary>A condition on a column of a form table</summary>
    public class FormCondition
    {
        public string Column { get; set; }
        public string Operator { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A query of the rows of a form table</summary>
    public class FormRowQuery
    {
        public string StudyId { get; set; }
        /// <summary>The rows of every study, whatever StudyId is</summary>
        public bool AllStudies { get; set; }
        public string HospitalId { get; set; }
        public string ParentId { get; set; }
        public string Id { get; set; }
        public string Keyword { get; set; }
        public List<string> KeywordColumns { get; set; } = new List<string>();
        public List<FormCondition> Conditions { get; set; } = new List<FormCondition>();
        /// <summary>Column -> descending</summary>
        public List<KeyValuePair<string, bool>> Sorts { get; set; } = new List<KeyValuePair<string, bool>>();
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }
}
