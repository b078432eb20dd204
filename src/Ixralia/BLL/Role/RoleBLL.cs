using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Ixralia.Common.Tools;
using Ixralia.DAL;
using Ixralia.DAL.Base;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Role;
using Ixralia.Model.Common;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Role;

namespace Ixralia.BLL
{
    /// <summary>角色</summary>
    public class RoleBLL : BaseBLL<RoleVO, RoleBO>
    {
        /// <summary>Saves the role in the caller's tenant; returns it</summary>
        public new RoleVO Save(RoleBO bo)
        {
            bo.TenantId = bo.Online.TenantId;
            return base.Save(bo) ? Get(new RoleUserListBO { RoleId = bo.Id }) : null;
        }

        /// <summary>Deletes the role with its users and grants</summary>
        public bool Delete(RoleUserListBO bo)
        {
            SQLServerDAL.Execute("DELETE FROM RoleUser WHERE RoleId = @RoleId; DELETE FROM RolePower WHERE RoleId = @RoleId; DELETE FROM RoleFileCatalog WHERE RoleId = @RoleId", new { bo.RoleId });
            return Delete(bo.RoleId);
        }

        /// <summary>The role with its users</summary>
        public RoleVO Get(RoleUserListBO bo)
        {
            var role = Get(bo.RoleId ?? "");
            if (role != null)
                role.UserList = RoleUsers(new[] { role.Id });
            return role;
        }

        /// <summary>
        /// The roles of the caller's tenant (and the shared ones), with their users; with SearchStudy
        /// only the roles of studies that exist. Keyword on the name, one page, RowCount set.
        /// </summary>
        public List<RoleVO> GetListUserNew(RoleUserListBO bo)
        {
            var page = bo.PageInfo;
            string where = " FROM Role WHERE (TenantId = @TenantId OR TenantId IS NULL)" + (bo.SearchStudy ? " AND StudyId IN (SELECT Id FROM Study)" : "") +
                (string.IsNullOrEmpty(page.Keyword) ? "" : " AND Name LIKE @keyword");
            var args = new { bo.Online.TenantId, keyword = "%" + page.Keyword + "%", page.PageSize, offset = (Math.Max(page.PageIndex, 1) - 1) * page.PageSize };
            page.RowCount = SQLServerDAL.Scalar<int>("SELECT COUNT(*)" + where, args);
            var roles = SQLServerDAL.Query<RoleVO>("SELECT *" + where + " ORDER BY rowid" + (page.PageSize > 0 ? " LIMIT @PageSize OFFSET @offset" : ""), args);
            var users = RoleUsers(roles.Select(r => r.Id));
            roles.ForEach(r => r.UserList = users.Where(u => u.RoleId == r.Id).ToList());
            return roles;
        }

        private static List<RoleUserVO> RoleUsers(IEnumerable<string> roleIds)
        {
            return SQLServerDAL.Query<RoleUserVO>("SELECT * FROM RoleUser WHERE RoleId IN @roleIds ORDER BY rowid", new { roleIds });
        }

        /// <summary>Stores the roles of the IGCP site key as roles of that tenant; false when it has none</summary>
        public bool SyncIGCPRole(string key)
        {
            var roles = IGCPApi.GetRoleListBySiteId(key);
            roles.ForEach(r => dal.Save(new RoleVO { Id = r.Id, Name = r.Name, TenantId = key }));
            return roles.Count > 0;
        }

        public List<DataEntryVO> GetEntryList() => GetEntryList(new RoleBO());
    }

    /// <summary>用户的项目角色</summary>
    public partial class RoleUserBLL : BaseBLL<RoleUserVO, BaseBO>
    {
        /// <summary>Deletes the role users of the comma-separated ids</summary>
        public bool DeleteBatch(string ids)
        {
            return Delete((ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()).ToArray());
        }
    }

    /// <summary>角色权限</summary>
    public class RolePowerBLL : BaseBLL<RolePowerVO, BaseBO>
    {
        private readonly BaseDAL<RoleFileCatalogVO> catalogDal = new BaseDAL<RoleFileCatalogVO>();

        /// <summary>Replaces the powers of the role</summary>
        public bool Save(RolePowerListBO bo)
        {
            if (string.IsNullOrEmpty(bo.RoleId))
                return false;
            Clear("RolePower", bo.RoleId);
            foreach (string powerId in bo.PowerIdList.Distinct())
                dal.Save(new RolePowerVO { Id = Guid.NewGuid().ToString(), RoleId = bo.RoleId, PowerId = powerId });
            return true;
        }

        public List<RolePowerVO> GetList(string roleId)
        {
            return dal.GetList(new Dictionary<string, object> { ["RoleId"] = roleId ?? "" }, null, 0, 0, out _);
        }

        public List<string> GetRolePowerIdList(string roleId) => GetList(roleId).Select(p => p.PowerId).ToList();

        /// <summary>Replaces the powers and the file catalogues of the role with the grants listed</summary>
        public bool SaveProjectRolePower(RoleFileCatalogListBO bo)
        {
            if (string.IsNullOrEmpty(bo.RoleId))
                return false;
            Save(new RolePowerListBO { RoleId = bo.RoleId, PowerIdList = bo.BOList.Select(g => g.PowerId).Where(p => !string.IsNullOrEmpty(p)).ToList() });
            Clear("RoleFileCatalog", bo.RoleId);
            foreach (string catalogId in bo.BOList.Select(g => g.FileCatalogId).Where(p => !string.IsNullOrEmpty(p)).Distinct())
                catalogDal.Save(new RoleFileCatalogVO { Id = Guid.NewGuid().ToString(), RoleId = bo.RoleId, FileCatalogId = catalogId });
            return true;
        }

        /// <summary>The navigation of the caller: the powers of their roles in the current study, as a tree</summary>
        public List<PowerNodeVO> GetListByUserIdLogin(OnlineInfo online)
        {
            var powers = SQLServerDAL.Query<PowerNodeVO>("SELECT * FROM PowerNode WHERE Id IN (SELECT rp.PowerId FROM RolePower rp JOIN RoleUser ru ON ru.RoleId = rp.RoleId " +
                "WHERE ru.UserId = @UserId AND (ru.StudyId = @StudyId OR @StudyId IS NULL)) ORDER BY SortIndex, rowid", new { online.UserId, online.StudyId });
            return PowerBLL.Tree(powers, null);
        }

        private static void Clear(string table, string roleId)
        {
            SQLServerDAL.Execute($"DELETE FROM {table} WHERE RoleId = @roleId", new { roleId });
        }
    }

    /// <summary>角色文件目录</summary>
    public class RoleFileCatalogBLL : BaseBLL<RoleFileCatalogVO, BaseBO>
    {
        public List<string> GetRoleFileCatalogIdList(string roleId)
        {
            return dal.GetList(new Dictionary<string, object> { ["RoleId"] = roleId ?? "" }, null, 0, 0, out _).Select(r => r.FileCatalogId).ToList();
        }
    }

    /// <summary>权限（菜单）</summary>
    public class PowerBLL : BaseBLL<PowerNodeVO, PowerBO>
    {
        internal static List<PowerNodeVO> Tree(List<PowerNodeVO> powers, string root)
        {
            return TreeHelper.Build(powers, p => p.Id, p => p.ParentId, (p, children) => p.Children = children, root);
        }

        private List<PowerNodeVO> All() => dal.GetList(new Dictionary<string, object>(), null, 0, 0, out _);

        /// <summary>The whole power tree, kept in memcached until a power changes</summary>
        public List<PowerNodeVO> GetCache()
        {
            if (!(CacheHelper.Memcached.Get(CacheKey) is List<PowerNodeVO> tree))
                CacheHelper.Memcached.Set(CacheKey, tree = Tree(All(), null));
            return tree;
        }

        private const string CacheKey = "PowerTree";

        public override bool Save(PowerBO bo)
        {
            CacheHelper.Memcached.Set(CacheKey, null);
            return base.Save(bo);
        }

        /// <summary>The power tree under bo.Id (the whole tree when empty)</summary>
        public List<PowerNodeVO> GetParentList(PowerBO bo) => Tree(All(), bo.Id);

        /// <summary>The menu tree under bo.ParentId (from the top when empty)</summary>
        public List<PowerNodeVO> GetSiteMap(PowerBO bo) => Tree(All().Where(p => p.IsMenu).ToList(), bo.ParentId);

        /// <summary>Deletes the power, the powers under it and their grants</summary>
        public override bool Delete(string id)
        {
            var ids = new List<string> { id };
            void Collect(List<PowerNodeVO> nodes) => nodes.ForEach(n => { ids.Add(n.Id); Collect(n.Children); });
            Collect(Tree(All(), id));
            CacheHelper.Memcached.Set(CacheKey, null);
            SQLServerDAL.Execute("DELETE FROM RolePower WHERE PowerId IN @ids", new { ids });
            return Delete(ids.ToArray());
        }
    }

    /// <summary>操作记录</summary>
    public class ActionHistoryBLL : BaseBLL<ActionHistoryVO, ActionHistoryListBO>
    {
        public bool Save(ActionHistoryBO bo)
        {
            var vo = Ixralia.Common.ObjectHelper.AutoMapping<ActionHistoryVO>(bo);
            vo.Id = Guid.NewGuid().ToString();
            vo.UserName = bo.Online.UserName;
            vo.CreateTime = DateTime.Now;
            return dal.Save(vo) > 0;
        }

        /// <summary>The entry with the name of its study</summary>
        public ActionHistoryDetailVO Get(ActionHistoryBO bo)
        {
            return SQLServerDAL.First<ActionHistoryDetailVO>("SELECT h.*, s.Name StudyName FROM ActionHistory h LEFT JOIN Study s ON s.Id = h.StudyId WHERE h.Id = @Id", new { bo.Id });
        }

        public bool ClearData()
        {
            SQLServerDAL.Execute("DELETE FROM ActionHistory");
            return true;
        }
    }
}
