using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dapper;
using Ixralia.BLL.Factory;
using Ixralia.Common;
using Ixralia.DAL;
using Ixralia.DAL.Base;
using Ixralia.Model.BO;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Form;

namespace Ixralia.BLL
{
    /// <summary>Writes of the forms' data</summary>
    public partial class DataOperate
    {
        /// <summary>
        /// Inserts or updates a row of the form bo.NavId from bo.ItemList (items by ItemId or
        /// Flag). The row is bo.Id, or the study's row of a form that does not repeat; a new row
        /// gets a new id, which is put on bo.Id.
        /// </summary>
        public bool Save(FormDataBO bo)
        {
            var table = FormTable.Of(bo.NavId);
            if (table == null)
                return false;
            var values = new Dictionary<string, string>();
            foreach (var item in bo.ItemList ?? new List<FormDataItem>())
            {
                var formItem = table.Item(item.ItemId ?? item.Flag);
                if (formItem != null)
                    values[formItem.Flag] = item.Value;
            }
            var args = new DynamicParameters(new { bo.StudyId, bo.ParentId, HospitalId = bo.HospitalId ?? bo.Online?.HospitalId, UserId = bo.Online?.UserId, Now = DateTime.Now });
            int n = 0;
            var columns = values.Select(v => { args.Add("v" + n, v.Value); return new KeyValuePair<string, string>(v.Key, "@v" + n++); }).ToList();
            using (var connection = SQLServerDAL.Open())
            {
                table.Ensure(connection);
                string id = string.IsNullOrEmpty(bo.Id) ? null : bo.Id;
                if (id == null && !table.Nav.IsRepeat)
                    id = connection.QueryFirstOrDefault<string>($"SELECT Id FROM [{table.Name}] WHERE IFNULL(StudyId, '') = IFNULL(@StudyId, '') AND IFNULL(ParentId, '') = IFNULL(@ParentId, '') ORDER BY rowid LIMIT 1", args);
                string newId = id ?? Guid.NewGuid().ToString();
                args.Add("Id", newId);
                int count = id == null ? 0 : connection.Execute($"UPDATE [{table.Name}] SET " + string.Join("", columns.Select(c => $"[{c.Key}] = {c.Value}, "))
                    + "UpdateUserId = @UserId, UpdateTime = @Now WHERE Id = @Id AND IFNULL(StudyId, '') = IFNULL(@StudyId, '')", args);
                if (count == 0)
                {
                    if (id != null && connection.ExecuteScalar<int>($"SELECT COUNT(*) FROM [{table.Name}] WHERE Id = @Id", args) > 0)
                        return false;
                    count = connection.Execute($"INSERT INTO [{table.Name}] (Id, StudyId, HospitalId, ParentId, CreateUserId, CreateTime" + string.Join("", columns.Select(c => $", [{c.Key}]"))
                        + ") VALUES (@Id, @StudyId, @HospitalId, @ParentId, @UserId, @Now" + string.Join("", columns.Select(c => ", " + c.Value)) + ")", args);
                }
                bo.Id = newId;
                return count > 0;
            }
        }

        /// <summary>Deletes the study's row bo.Id of the form bo.NavId</summary>
        public bool Delete(FormDataBO bo)
        {
            var table = FormTable.Of(bo.NavId);
            using (var connection = SQLServerDAL.Open())
                return table != null && table.Exists(connection) && connection.Execute($"DELETE FROM [{table.Name}] WHERE Id = @Id AND IFNULL(StudyId, '') = IFNULL(@StudyId, '')", bo) > 0;
        }

        /// <summary>Deletes all the study's rows of the form bo.Id</summary>
        public FormDeleteVO DeleteByNav(BaseBO bo)
        {
            var table = FormTable.Of(bo.Id);
            if (table == null)
                return null;
            var result = new FormDeleteVO { NavId = bo.Id, TableName = table.Name };
            using (var connection = SQLServerDAL.Open())
                if (table.Exists(connection))
                    result.Count = connection.Execute($"DELETE FROM [{table.Name}] WHERE IFNULL(StudyId, '') = IFNULL(@StudyId, '')", bo);
            return result;
        }

        /// <summary>
        /// Makes a row of the form bo.NavId from each selected row bo.DataIdList, the values carried
        /// by the maps of the grid button bo.ItemButtonId (FromItemId's value into ToItemId)
        /// </summary>
        public bool SaveGridSelect(FormGridSelectBO bo)
        {
            var maps = ConfigData.Children<FormGridItemButtonMapVO>("ItemButtonId", bo.ItemButtonId, "rowid");
            var from = maps.Count == 0 ? null : FormTable.Of(SessionFactory.SessionService.FormItemBLL.Get(maps[0].FromItemId)?.NavId);
            if (from == null || bo.DataIdList == null)
                return false;
            int saved = 0;
            foreach (string dataId in bo.DataIdList)
            {
                var row = from.Rows(new FormRowQuery { StudyId = bo.StudyId, Id = dataId }, out _).FirstOrDefault();
                if (row == null)
                    continue;
                var items = maps.Where(m => from.Item(m.FromItemId) != null)
                    .Select(m => new FormDataItem { ItemId = m.ToItemId, Value = row.TryGetValue(from.Item(m.FromItemId).Flag, out string v) ? v : null }).ToList();
                if (Save(new FormDataBO { NavId = bo.NavId, StudyId = bo.StudyId, ParentId = bo.ParentId, Online = bo.Online, ItemList = items }))
                    saved++;
            }
            return saved > 0;
        }

        /// <summary>Each enabled trigger of the form and whether its condition holds on the submitted values</summary>
        public Dictionary<string, bool> ExecuteTrigger(ExecuteTriggerBO bo)
        {
            var table = FormTable.Of(bo.NavId);
            var values = new Dictionary<string, string>();
            foreach (var item in bo.ItemList ?? new List<FormDataItem>())
                values[item.ItemId ?? table?.Item(item.Flag)?.Id ?? item.Flag ?? ""] = item.Value;
            return SessionFactory.SessionService.FormTriggerBLL.Execute(bo.NavId, values);
        }

        /// <summary>Mails the row bo.Id of the form bo.NavId (its items and values) to the addresses the row holds</summary>
        public bool SendEmail(FormDataBO bo)
        {
            var data = SessionFactory.SessionService.DataQuery.Get(bo);
            if (data?.Id == null)
                return false;
            var to = data.ItemList.Select(i => i.Value).Where(v => v != null && Regex.IsMatch(v, @"^[^@\s,;]+@[^@\s,;]+\.[^@\s,;]+$")).Distinct().ToList();
            string body = string.Join("<br/>", data.ItemList.Select(i => System.Web.HttpUtility.HtmlEncode(i.Name + ": " + i.Value)));
            return to.Count > 0 && MailHelper.Send(to, FormTable.Of(bo.NavId).Nav.Name, body);
        }

        /// <summary>Saves each row (values by item Flag or Name) as a row of the form bo.NavId</summary>
        public bool Import(FormDataImportBO bo)
        {
            var table = FormTable.Of(bo.NavId);
            if (table == null || bo.Rows == null)
                return false;
            int saved = bo.Rows.Count(row => Save(new FormDataBO
            {
                NavId = bo.NavId, StudyId = bo.StudyId, Online = bo.Online,
                ItemList = row.Select(c => new FormDataItem { ItemId = (table.Item(c.Key) ?? table.Items.FirstOrDefault(i => i.Name == c.Key))?.Id, Value = c.Value })
                    .Where(i => i.ItemId != null).ToList()
            }));
            return saved > 0;
        }

        /// <summary>All the grid's rows that fit the query packed into one Word file, a table part per row</summary>
        public ExportVO Packing(FormGridQueryBO bo)
        {
            var grid = SessionFactory.SessionService.DataQuery.GetGridColumn(new FormGridBO { Flag = bo.Flag });
            if (grid == null)
                return null;
            bo.PageInfo = new PageInfo { Keyword = bo.PageInfo?.Keyword };
            var rows = new List<string[]>();
            int n = 0;
            foreach (var row in SessionFactory.SessionService.DataQuery.GetGridRow(bo))
            {
                rows.Add(new[] { "#" + ++n, row.Id });
                rows.AddRange(grid.Columns.Select(c => new[] { c.Name, row.Data[c.Flag] ?? "" }));
            }
            return DataExport.Write(grid.Name, "word", rows);
        }

        /// <summary>Stores the users of the caller's tenant (its site on the IGCP platform) as local accounts; false when there are none</summary>
        public bool SyncAccountUser(OnlineInfo online)
        {
            var users = IGCPApi.ChangeSiteUserList(IGCPApi.GetUserListBySiteId(new IGCPRsidBO { SiteId = online.TenantId }));
            var dal = new BaseDAL<AccountUserVO>();
            return users.Count(u => dal.Save(new AccountUserVO { Id = u.UserId, UserName = u.UserName, Name = u.Name, Email = u.Email, Phone = u.Phone, SiteId = u.TenantId, SyncTime = DateTime.Now }) > 0) > 0;
        }

        /// <summary>Empties the data tables of all forms</summary>
        public bool ClearFormData()
        {
            using (var connection = SQLServerDAL.Open())
                foreach (var table in connection.Query<string>("SELECT DISTINCT TableName FROM FormNav").Where(FormTable.IsName).ToList())
                    if (connection.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @table", new { table }) > 0)
                        connection.Execute($"DELETE FROM [{table}]");
            return true;
        }
    }
}
