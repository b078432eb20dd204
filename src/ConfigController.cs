/*
 * Exposes a Web API for editing the configuration of a form system: modules, versions, form
 * navigation nodes, form items, and the search, filter, sort, layout, page, view, data-set, grid,
 * button, dictionary and autocode records attached to them. Each action hands its input to the BLL
 * objects reached through mSession and wraps what comes back with CallbackData. The input is
 * passed either as a bare id or as a BO built by hand, through MappingBaseBO or through
 * AutoMapping. Paged list actions put a PageInfo on the BO and read RowCount back from it after
 * the BLL call to fill TotalCount. Two tree actions turn the flat list the BLL returns into
 * parent-child nodes in memory with a two-pass dictionary build. Most actions take the language
 * from mContext.Language, but the FormNav list and tree read mHeader.LangKey instead.
 */
using RCommon;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Web.Http;
using Ixralia.BLL;
using Ixralia.Model;
using Ixralia.Model.BO;
using Ixralia.Model.Enum;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.TO.Response.Config;
using Ixralia.Model.VO;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// All endpoints rely on members inherited from BaseController: mSession, mContext, mHeader,
    /// CallbackData, MappingBaseBO, AutoMapping and ValidateFlag. The controller declares no fields
    /// of its own, so nothing is carried from one call to the next inside this class.
    /// </summary>
    public class ConfigController : BaseController
    {
        #region 模块v1.0.0
        /// <summary>
        /// 获取Module实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<ModuleVO>> GetModule(string id)
        {
            // Looks up one module by id together with mContext.Language. Whatever Get returns goes
            // into Entity with no null check here, so an unknown id is reported however ModuleBLL
            // reports it.
            var response = new EntityResponse<ModuleVO>();
            response.Entity = mSession.ModuleBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取Module列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<ModuleVO>> GetModuleList([FromBody]ListRequest request)
        {
            // The query BO is built by hand instead of through MappingBaseBO. Only the language
            // and paging fields are set, so every other BO field keeps its default.
            var bo = new ModuleBO();
            bo.Online.Language = mContext.Language;
            // Keyword, PageIndex and PageSize are copied straight from the request. This action
            // applies no default and no range check to them.
            bo.PageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new ListResponse<ModuleVO>();
            response.List = mSession.ModuleBLL.GetList(bo);
            // RowCount is read only after GetList has run, because TotalCount is taken from the
            // same bo.PageInfo that was handed to the BLL. Reading it before the call would give
            // the value it had when the PageInfo was constructed.
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 获取Module树形
        /// </summary>
        [HttpPost]
        public ApiResult<GetModuleTreeResponse> GetModuleTree([FromBody]ListRequest request)
        {
            // Uses the same language and paging setup as GetModuleList. The tree is therefore
            // built only from the rows GetList returns for this page and keyword; with PageSize
            // 10, at most those ten rows can appear as nodes.
            var bo = new ModuleBO();
            bo.Online.Language = mContext.Language;
            bo.PageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new GetModuleTreeResponse();

            var boList = mSession.ModuleBLL.GetList(bo);
            // nodesById maps each row's Id to its new node. Dictionary.Add throws on a repeated or
            // null key, so two rows with the same Id fail the whole request instead of one
            // overwriting the other.
            var nodesById = new Dictionary<string, ModuleNode>();
            foreach (var m in boList)
            {
                // Copies only the listed fields of each row into a fresh ModuleNode. Anything else
                // on the row is not carried into the tree.
                var vo = new ModuleNode();
                vo.Id = m.Id;
                vo.ParentId = m.ParentId;
                vo.Name = m.Name;
                vo.Text = m.Text;
                vo.Flag = m.Flag;
                vo.SortIndex = m.SortIndex;
                vo.ReportType = m.ReportType;

                nodesById.Add(m.Id, vo);
            }

            // This loop runs only after every node has been created in the first loop, so the
            // order of boList does not matter. A child listed before its parent still finds the
            // parent in nodesById. For example, rows C(parent A), A(no parent), B(parent A) give one
            // root A with children C and B.
            foreach (var node in nodesById)
            {
                // Rows that point at each other never become roots, because both have a non-empty
                // ParentId. For example, with A whose parent is B and B whose parent is A, the
                // whole cycle is absent from Tree.
                var model = node.Value;
                var parentId = model.ParentId;
                // A node whose ParentId is set but is not a key in nodesById is never added anywhere.
                // Its whole subtree drops out of the response, which happens when paging or a
                // keyword filter leaves out the parent row.
                if (!string.IsNullOrEmpty(parentId))
                {
                    if (nodesById.ContainsKey(parentId))
                    {
                        // Children are appended in the order nodesById yields them, not by SortIndex.
                        // Any ordering by SortIndex is left to the caller.
                        nodesById[parentId].Children.Add(model);
                    }
                }
                else
                {
                    // Only nodes with a null or empty ParentId become roots. Each node is placed
                    // at most once, either here or under its parent, so no node appears twice in
                    // the response.
                    response.Tree.Add(model);
                }
            }
            // Unlike GetModuleList, this action copies no row count into the response; it returns
            // only the nested Tree.
            return CallbackData(response);
        }

        /// <summary>
        /// 保存Module
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveModule([FromBody]ModuleRequest request)
        {
            // The action only maps and saves. The CommonResponse from Save is passed to
            // CallbackData unchanged, so this action adds no validation of its own.
            var bo = MappingBaseBO<ModuleBO>(request);
            var result = mSession.ModuleBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除Module
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteModule(string id)
        {
            // Delete is keyed only by the id from the query string. This action does no check of
            // its own for child modules or other references before calling ModuleBLL.Delete.
            var result = mSession.ModuleBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 版本v1.0.0
        /// <summary>
        /// 获取Version实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<ModuleVersionVO>> GetVersion(string id)
        {
            // Unlike GetModule, Get here takes only the id; no language is passed to VersionBLL.
            var response = new EntityResponse<ModuleVersionVO>();
            response.Entity = mSession.VersionBLL.Get(id);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取Version列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<ModuleVersionVO>> GetVersionList([FromBody]ModuleVersionListRequest request)
        {
            // The BO starts from MappingBaseBO with the request, and then its PageInfo is
            // replaced. Any paging the mapping may have set is therefore overwritten by the
            // request's Keyword, PageIndex and PageSize.
            var bo = MappingBaseBO<ModuleVersionBO>(request);
            bo.PageInfo = new PageInfo()
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new ListResponse<ModuleVersionVO>();
            response.List = mSession.VersionBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存Version
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveVersion([FromBody]ModuleVersionRequest request)
        {
            var bo = MappingBaseBO<ModuleVersionBO>(request);

            // The mapped BO goes straight into Save, and the result is passed through unchanged,
            // as in SaveModule.
            var result = mSession.VersionBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除Version
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteVersion(string id)
        {
            // Removes a version by id with no checks in this action.
            var result = mSession.VersionBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 表单导航v1.0.0

        /// <summary>
        /// 获取FormNav实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormNavVO>> GetFormNav(string id)
        {
            // Gets one navigation node by id; no language is passed here.
            var response = new EntityResponse<FormNavVO>();
            response.Entity = mSession.FormNavBLL.Get(id);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormNav列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<FormNavVO>> GetFormNavList([FromBody]FormNavTreeRequest request)
        {
            // Only VersionId, ModuleFlag and language are set. No PageInfo is assigned and
            // TotalCount is never written in this action.
            var bo = new FormNavBO();
            bo.VersionId = request.VersionId;
            bo.ModuleFlag = request.ModuleFlag;
            // Language is read from mHeader.LangKey here and in GetFormNavTree, unlike the
            // mContext.Language used by most other actions in this controller.
            bo.Online.Language = mHeader.LangKey;

            var response = new ListResponse<FormNavVO>();
            // The rows from GetTree are returned exactly as they come. GetFormNavTree takes the
            // same rows and nests them by ParentId.
            response.List = mSession.FormNavBLL.GetTree(bo);
            return CallbackData(response);
        }
        /// <summary>
        /// 获取FormNav树形
        /// </summary>
        [HttpPost]
        public ApiResult<GetFormNavTreeResponse> GetFormNavTree([FromBody]FormNavTreeRequest request)
        {

            // Builds the same BO as GetFormNavList, so both actions ask GetTree for the same rows
            // and differ only in whether they nest them.
            var bo = new FormNavBO();
            bo.VersionId = request.VersionId;
            bo.ModuleFlag = request.ModuleFlag;
            bo.Online.Language = mHeader.LangKey;

            var response = new GetFormNavTreeResponse();

            var boList = mSession.FormNavBLL.GetTree(bo);
            // Uses the same two-pass build as GetModuleTree: every node is registered first and
            // attached to its parent afterwards, so row order does not decide placement. A
            // repeated or null Id makes Dictionary.Add throw and fails the request.
            var nodesById = new Dictionary<string, NavNode>();
            foreach (var m in boList)
            {
                var vo = new NavNode();
                vo.Id = m.Id;
                vo.ParentId = m.ParentId;
                vo.Flag = m.Flag;
                vo.Name = m.Name;
                vo.TableName = m.TableName;
                // Level is copied from the row, not derived from the depth at which the node ends
                // up in the built tree.
                vo.Level = m.Level;
                vo.SortIndex = m.SortIndex;
                vo.IsRepeat = m.IsRepeat;
                vo.IsShowName = m.IsShowName;
                vo.Prefix = m.Prefix;

                nodesById.Add(m.Id, vo);
            }

            foreach (var node in nodesById)
            {
                var model = node.Value;
                var parentId = model.ParentId;
                if (!string.IsNullOrEmpty(parentId))
                {
                    // A ParentId that names no row in this result leaves the node, and everything
                    // below it, out of Tree. This happens, for example, when the parent row was
                    // excluded by VersionId or ModuleFlag.
                    if (nodesById.ContainsKey(parentId))
                    {
                        nodesById[parentId].Children.Add(model);
                    }
                }
                else
                {
                    // Roots are added in the order the dictionary yields them. SortIndex is copied
                    // onto each node but is not used to order roots or children here.
                    response.Tree.Add(model);
                }
            }

            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormNav
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormNav([FromBody]FormNavRequest request)
        {
            // ValidateFlag runs before any mapping or saving, so if it throws on the Flag, nothing
            // reaches FormNavBLL.Save. The same call comes first in SaveFormLayout, SaveFormPage,
            // SaveFormView and SaveFormGrid; the other Save actions in this controller do not call
            // it.
            ValidateFlag(request.Flag);
            var bo = MappingBaseBO<FormNavBO>(request);
            var result = mSession.FormNavBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 复制FormNav
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> CopyFormNav([FromBody]FormNavCopyRequest request)
        {
            // Copying takes only the source NavId and the caller's mContext.Online. What gets
            // copied, and under which new ids, is decided entirely inside FormNavBLL.CopyFormNav.
            var result = mSession.FormNavBLL.CopyFormNav(request.NavId, mContext.Online);
            return CallbackData(result);
        }

        /// <summary>
        /// 复制筛选方案
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> CopyFormFilter([FromBody]FormFilterCopyRequest request)
        {
            // Copying a filter scheme goes to FormFilterBLL, even though the action sits among the
            // FormNav actions. It passes just the FilterId and mContext.Online.
            var result = mSession.FormFilterBLL.FilterCopyById(request.FilterId, mContext.Online);
            return CallbackData(result);
        }
        /// <summary>
        /// 复制报表
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> CopyFormGrid([FromBody]FormGridCopyRequest request)
        {
            // Copying a grid likewise goes straight to FormGridBLL.GridCopyById with the GridId
            // and mContext.Online.
            var result = mSession.FormGridBLL.GridCopyById(request.GridId,mContext.Online);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除FormNav
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormNav(string id)
        {
            // Removes a navigation node by id; this action performs no cascade or reference check
            // of its own.
            var result = mSession.FormNavBLL.Delete(id);
            return CallbackData(result);
        }

        #endregion

        #region 表单元素v1.0.0
        /// <summary>
        /// 获取FormItem实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormItemVO>> GetFormItem(string id)
        {
            var response = new EntityResponse<FormItemVO>();
            // Gets one form item by id in the current mContext.Language.
            response.Entity = mSession.FormItemBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormItem和她的值
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormItemVO>> GetFormItemAndValue(string id)
        {
            // MappingBaseBO is called with null because this GET has no request body; the BO is
            // then given the id. GetInfoAndValue receives the whole BO, rather than the id and
            // language pair that GetFormItem passes to Get.
            var bo = MappingBaseBO<FormItemBO>(null);
            bo.Id = id;

            var response = new EntityResponse<FormItemVO>();
            response.Entity = mSession.FormItemBLL.GetInfoAndValue(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormItem列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<FormItemVO>> GetFormItemList([FromBody]FormItemListRequest request)
        {
            // Lists the items of one navigation node, chosen by NavId, with the keyword and paging
            // from the request.
            var bo = new FormItemBO();
            bo.Online.Language = mContext.Language;
            bo.NavId = request.NavId;
            bo.PageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new ListResponse<FormItemVO>();
            response.List = mSession.FormItemBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 获取表单或系统字段列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormOrSystemFieldVO>> GetFormOrSystemField(string NavId)
        {
            var bo = new FormItemBO();
            bo.Online.Language = mContext.Language;
            // Only NavId and language are set, and PageInfo is left with its defaults. This action
            // therefore supplies no Keyword, PageIndex or PageSize to GetList.
            bo.NavId = NavId;
            bo.PageInfo = new PageInfo();

            // System fields come from a separate BLL, using a BO from MappingBaseBO(null). This
            // action does not narrow them by NavId.
            var boSystem = MappingBaseBO<FormItemSystemBO>(null);

            var fields = new List<FormOrSystemFieldVO>();
            var list = mSession.FormItemBLL.GetList(bo);
            var systemList = mSession.FormItemSystemBLL.GetEntryList(boSystem);
          
            // Form fields are added first and system fields after them, so the list holds all form
            // items followed by all system entries. For example, 3 form items and 2 system entries
            // give 5 entries, the first three with IsSystem false.
            foreach (var p in list)
            {
                fields.Add(new FormOrSystemFieldVO { Id = p.Id, Name = p.Name, IsSystem = false });
            }
            foreach (var t in systemList)
            {
                // System entries map Value to Id and Text to Name. IsSystem is the only marker
                // that tells a system entry from a form item in the merged list.
                fields.Add(new FormOrSystemFieldVO { Id = t.Value, Name = t.Text, IsSystem = true});
            }
            var response = new ListResponse<FormOrSystemFieldVO>();
            response.List = fields;
            // TotalCount is the size of the merged list, not a PageInfo.RowCount, so it counts
            // both sources together.
            response.TotalCount = fields.Count;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormItem
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormItem([FromBody]FormItemRequest request)
        {
            // Saves a form item from the mapped request with no checks in this action.
            var bo = MappingBaseBO<FormItemBO>(request);
            var result = mSession.FormItemBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除FormItem
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormItem(string id)
        {
            var result = mSession.FormItemBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 更新FormItem排序
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> UpdateFormItemSortIndex([FromBody]UpdateSortIndexRequset body)
        {
            // Sort updates map the request body with AutoMapping into UpdateSortIndexBO, not with
            // MappingBaseBO. The item, search-item, sort-item, layout-item, page-item, view-item,
            // grid-item, button and dictionary-entry reorder actions all follow this pattern.
            var bo = AutoMapping<UpdateSortIndexBO>(body);
            var result = mSession.FormItemBLL.UpdateSortIndex(bo);
            return CallbackData(result);
        }
        #endregion

        #region 表单元素类型定义v1.0.0
        /// <summary>
        /// 获取FormType实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormItemTypeVO>> GetFormType(string id)
        {
            var response = new EntityResponse<FormItemTypeVO>();
            // Gets one form item type by id; no language is passed here.
            response.Entity = mSession.FormItemTypeBLL.Get(id);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormType列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<FormItemTypeVO>> GetFormTypeList([FromBody]ListRequest request)
        {
            // PageInfo is kept in a local variable because the BO is created inline inside the
            // GetList call and no BO variable remains. RowCount is read from that local
            // afterwards.
            var pageInfo = new PageInfo()
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new ListResponse<FormItemTypeVO>();
            response.List = mSession.FormItemTypeBLL.GetList(new FormItemTypeBO { PageInfo = pageInfo });
            response.TotalCount = pageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormType
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormType([FromBody]FormItemTypeRequest request)
        {
            var bo = MappingBaseBO<FormItemTypeBO>(request);
            var result = mSession.FormItemTypeBLL.Save(bo);

            return CallbackData(result);
        }

        /// <summary>
        /// 删除FormType
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormType(string id)
        {
            var result = mSession.FormItemTypeBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 表单搜索方案v1.0.0
        /// <summary>
        /// 获取FormSearch实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormSearchVO>> GetFormSearch(string id)
        {
            var response = new EntityResponse<FormSearchVO>();
            response.Entity = mSession.FormSearchBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取表单搜索列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormSearchVO>> GetFormSearchList(string navId)
        {
            // Lists the search schemes of one NavId. No paging is set and TotalCount is never
            // assigned.
            var bo = new FormSearchBO();
            bo.Online.Language = mContext.Language;
            bo.NavId = navId;

            var response = new ListResponse<FormSearchVO>();
            response.List = mSession.FormSearchBLL.GetList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取表单搜索列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormSearchVO>> GetFormSearchListWithItems(string navId)
        {
            // Builds the same BO as GetFormSearchList; only the BLL method differs,
            // GetListWithItems instead of GetList.
            var bo = new FormSearchBO();
            bo.Online.Language = mContext.Language;
            bo.NavId = navId;

            var response = new ListResponse<FormSearchVO>();
            response.List = mSession.FormSearchBLL.GetListWithItems(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormSearch
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormSearch([FromBody]FormSearchRequest request)
        {
            var bo = MappingBaseBO<FormSearchBO>(request);
            // The mapped request is saved as one FormSearchBO; any items are handled by the
            // FormSearchItem actions.
            var result = mSession.FormSearchBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除FormSearch
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormSearch(string id)
        {
            var result = mSession.FormSearchBLL.Delete(id);
            return CallbackData(result);
        }

        #endregion

        #region 表单搜索项v1.0.0
        /// <summary>
        /// 获取FormSearchItem实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormSearchItemVO>> GetFormSearchItem(string id)
        {
            var response = new EntityResponse<FormSearchItemVO>();
            response.Entity = mSession.FormSearchItemBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormSearchItem列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormSearchItemVO>> GetFormSearchItemList(string searchId)
        {
            // This BO is built with MappingBaseBO(null) and then narrowed by SearchId, whereas
            // most sibling list actions create the BO with new and set the language by hand.
            var bo = MappingBaseBO<FormSearchItemBO>(null);
            bo.SearchId = searchId;

            var response = new ListResponse<FormSearchItemVO>();
            response.List = mSession.FormSearchItemBLL.GetList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormSearchItem
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormSearchItem([FromBody]FormSearchItemRequest request)
        {
            // Mapping the request fills the top-level fields. The condition list is then rebuilt
            // below and assigned to bo.List, replacing whatever the first mapping put there.
            var bo = MappingBaseBO<FormSearchItemBO>(request);
            // Select runs directly on request.List, so a null List throws before Save is reached,
            // while an empty List gives an empty bo.List. Each entry is mapped with AutoMapping
            // into Model.BO.FormSearchItemCondition, and ToList builds the concrete list before
            // Save runs.
            bo.List = request.List.Select(p =>
            {
                return AutoMapping<Ixralia.Model.BO.FormSearchItemCondition>(p);
            }).ToList();
            var result = mSession.FormSearchItemBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除FormSearchItem
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormSearchItem(string id)
        {
            var result = mSession.FormSearchItemBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 更新FormSearchItem排序
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> UpdateFormSearchItemSortIndex([FromBody]UpdateSortIndexRequset body)
        {
            // Reorders search items through FormSearchItemBLL.UpdateSortIndex.
            var bo = AutoMapping<UpdateSortIndexBO>(body);
            var result = mSession.FormSearchItemBLL.UpdateSortIndex(bo);
            return CallbackData(result);
        }
        #endregion

        #region 表单过滤器方案v1.0.0
        /// <summary>
        /// 获取表单过滤器方案
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormFilterVO>> GetFormFilter(string id)
        {
            var response = new EntityResponse<FormFilterVO>();
            response.Entity = mSession.FormFilterBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取表单过滤器方案
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormFilterVO>> GetFormFilterList(string navId)
        {
            // Lists the filter schemes of one NavId. No paging is set and TotalCount is never
            // assigned.
            var bo = new FormFilterBO();
            bo.Online.Language = mContext.Language;
            bo.NavId = navId;

            var response = new ListResponse<FormFilterVO>();
            response.List = mSession.FormFilterBLL.GetList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取表单过滤器方案
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormFilterVO>> GetFormFilterListWithItems(string navId)
        {
            // Builds the same BO as GetFormFilterList; only GetListWithItems differs.
            var bo = new FormFilterBO();
            bo.Online.Language = mContext.Language;
            bo.NavId = navId;

            var response = new ListResponse<FormFilterVO>();
            response.List = mSession.FormFilterBLL.GetListWithItems(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 保存表单过滤器方案
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormFilter([FromBody]FormSearchRequest request)
        {
            var bo = MappingBaseBO<FormFilterBO>(request);
            var result = mSession.FormFilterBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除表单过滤器方案
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormFilter(string id)
        {
            var result = mSession.FormFilterBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 表单过滤器条件v1.0.0
        /// <summary>
        /// 获取FormFilterCondition实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormFilterConditionVO>> GetFormFilterCondition(string id)
        {
            var response = new EntityResponse<FormFilterConditionVO>();
            response.Entity = mSession.FormFilterConditionBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormFilterCondition列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormFilterConditionVO>> GetFormFilterConditionList(string filterId)
        {
            // Selects the conditions of one filter by FilterId, on a BO from MappingBaseBO(null).
            var bo = MappingBaseBO<FormFilterConditionBO>(null);
            bo.FilterId = filterId;

            var response = new ListResponse<FormFilterConditionVO>();
            response.List = mSession.FormFilterConditionBLL.GetList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormFilterCondition
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormFilterCondition([FromBody]FormFilterConditionRequest request)
        {
            var bo = MappingBaseBO<FormFilterConditionBO>(request);
            var result = mSession.FormFilterConditionBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除FormFilterCondition
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormFilterCondition(string id)
        {
            var result = mSession.FormFilterConditionBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 表单排序方案v1.0.0
        /// <summary>
        /// 获取FormSort实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormSortVO>> GetFormSort(string id)
        {
            var response = new EntityResponse<FormSortVO>();
            response.Entity = mSession.FormSortBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormSort列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormSortVO>> GetFormSortList(string navId)
        {
            // Lists the sort schemes of one NavId, unpaged.
            var bo = new FormSortBO();
            bo.Online.Language = mContext.Language;
            bo.NavId = navId;

            var response = new ListResponse<FormSortVO>();
            response.List = mSession.FormSortBLL.GetList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormSort列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormSortVO>> GetFormSortListWithItems(string navId)
        {
            var bo = new FormSortBO();
            bo.Online.Language = mContext.Language;
            bo.NavId = navId;

            var response = new ListResponse<FormSortVO>();
            response.List = mSession.FormSortBLL.GetListWithItems(bo);
            return CallbackData(response);
        }
        /// <summary>
        /// 保存FormSort
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormSort([FromBody]FormSortRequest request)
        {
            var bo = MappingBaseBO<FormSortBO>(request);
            var result = mSession.FormSortBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除FormSort
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormSort(string id)
        {
            var result = mSession.FormSortBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 表单排序项v1.0.0
        /// <summary>
        /// 获取FormSortItem实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormSortItemVO>> GetFormSortItem(string id)
        {
            var response = new EntityResponse<FormSortItemVO>();
            response.Entity = mSession.FormSortItemBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormSortItem列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormSortItemVO>> GetFormSortItemList(string SortId)
        {
            // Selects the items of one sort scheme by SortId, in the current language.
            var bo = new FormSortItemBO();
            bo.Online.Language = mContext.Language;
            bo.SortId = SortId;

            var response = new ListResponse<FormSortItemVO>();
            response.List = mSession.FormSortItemBLL.GetList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormSortItem
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormSortItem([FromBody]FormSortItemRequest request)
        {
            var bo = MappingBaseBO<FormSortItemBO>(request);
            var result = mSession.FormSortItemBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除FormSortItem
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormSortItem(string id)
        {
            var result = mSession.FormSortItemBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 更新FormSortItem排序
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> UpdateFormSortItemSortIndex([FromBody]UpdateSortIndexRequset body)
        {
            // Reorders sort items through FormSortItemBLL.UpdateSortIndex.
            var bo = AutoMapping<UpdateSortIndexBO>(body);
            var result = mSession.FormSortItemBLL.UpdateSortIndex(bo);
            return CallbackData(result);
        }
        #endregion

        #region 表单布局方案v1.0.0
        /// <summary>
        /// 获取FormLayout实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormLayoutVO>> GetFormLayout(string id)
        {
            var response = new EntityResponse<FormLayoutVO>();
            response.Entity = mSession.FormLayoutBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormLayout列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormLayoutVO>> GetFormLayoutList(string navId)
        {
            // Lists the layout schemes of one NavId, unpaged.
            var bo = new FormLayoutBO();
            bo.Online.Language = mContext.Language;
            bo.NavId = navId;

            var response = new ListResponse<FormLayoutVO>();
            response.List = mSession.FormLayoutBLL.GetList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormLayout列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormLayoutVO>> GetFormLayoutListWithItems(string navId)
        {
            var bo = new FormLayoutBO();
            bo.Online.Language = mContext.Language;
            bo.NavId = navId;

            var response = new ListResponse<FormLayoutVO>();
            response.List = mSession.FormLayoutBLL.GetListWithItems(bo);
            return CallbackData(response);
        }
        /// <summary>
        /// 保存FormLayout
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormLayout([FromBody]FormLayoutRequest request)
        {
            // As in SaveFormNav, the Flag is checked before mapping and saving.
            ValidateFlag(request.Flag);
            var bo = MappingBaseBO<FormLayoutBO>(request);
            var result = mSession.FormLayoutBLL.Save(bo);
            return CallbackData(result);
        }


        /// <summary>
        /// 删除FormLayout
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormLayout(string id)
        {
            var result = mSession.FormLayoutBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 表单布局列表v1.0.0
        /// <summary>
        /// 获取FormLayoutItem实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormLayoutItemVO>> GetFormLayoutItem(string id)
        {
            var response = new EntityResponse<FormLayoutItemVO>();
            response.Entity = mSession.FormLayoutItemBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormLayoutItem列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormLayoutItemVO>> GetFormLayoutItemList(string LayoutId)
        {
            // Selects the items of one layout by LayoutId, in the current language.
            var bo = new FormLayoutItemBO();
            bo.Online.Language = mContext.Language;
            bo.LayoutId = LayoutId;

            var response = new ListResponse<FormLayoutItemVO>();
            response.List = mSession.FormLayoutItemBLL.GetList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormLayoutItem
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormLayoutItem([FromBody]FormLayoutItemRequest request)
        {
            var bo = MappingBaseBO<FormLayoutItemBO>(request);
            var result = mSession.FormLayoutItemBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 批量添加FormLayoutItem
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> AddFormLayoutItem([FromBody]FormLayoutItemAddRequest request)
        {
            // Adding items in a batch is routed to FormLayoutBLL.AddItemList, the layout-level
            // BLL, not to FormLayoutItemBLL.
            var bo = MappingBaseBO<FormLayoutItemAddBO>(request);
            var result = mSession.FormLayoutBLL.AddItemList(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 批量删除FormLayoutItem
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> DeleteFormLayoutItem([FromBody]StringListRequest request)
        {
            // IdList is turned into an array and deleted in one call. A null IdList fails at
            // ToArray before any delete, and an empty list passes an empty array.
            var result = mSession.FormLayoutItemBLL.Delete(request.IdList.ToArray());
            return CallbackData(result);
        }

        /// <summary>
        /// 更新FormLayoutItem布局排序
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> UpdateFormLayoutItemLayoutIndex([FromBody]UpdateSortIndexRequset body)
        {
            // Reorders layout items through UpdateLayoutIndex rather than UpdateSortIndex.
            var bo = AutoMapping<UpdateSortIndexBO>(body);
            var result = mSession.FormLayoutItemBLL.UpdateLayoutIndex(bo);
            return CallbackData(result);
        }
        #endregion

        #region 表单页方案v1.0.0
        /// <summary>
        /// 获取FormPage实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormPageVO>> GetFormPage(string id)
        {
            var response = new EntityResponse<FormPageVO>();
            response.Entity = mSession.FormPageBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormPage列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormPageVO>> GetFormPageList()
        {
            // Nothing but the language is set, so every page scheme the BLL returns is listed,
            // without paging.
            var bo = new FormPageBO();
            bo.Online.Language = mContext.Language;

            var response = new ListResponse<FormPageVO>();
            response.List = mSession.FormPageBLL.GetList(bo);
            return CallbackData(response);
        }


        /// <summary>
        /// 获取FormPage列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormPageVO>> GetFormPageListWithItems()
        {
            // Same BO as GetFormPageList, read through GetListWithItems.
            var bo = new FormPageBO();
            bo.Online.Language = mContext.Language;

            var response = new ListResponse<FormPageVO>();
            response.List = mSession.FormPageBLL.GetListWithItems(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormPage
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormPage([FromBody]FormPageRequest request)
        {
            // The Flag is checked before mapping and saving, as in SaveFormNav.
            ValidateFlag(request.Flag);
            var bo = MappingBaseBO<FormPageBO>(request);
            var result = mSession.FormPageBLL.Save(bo);
            return CallbackData(result);
        }


        /// <summary>
        /// 删除FormPage
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormPage(string id)
        {
            var result = mSession.FormPageBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 表单页设置列表v1.0.0
        /// <summary>
        /// 获取FormPageItem实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormPageItemVO>> GetFormPageItem(string id)
        {
            var response = new EntityResponse<FormPageItemVO>();
            response.Entity = mSession.FormPageItemBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormPageItem列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormPageItemVO>> GetFormPageItemList(string PageId)
        {
            var bo = new FormPageItemBO();
            bo.Online.Language = mContext.Language;
            // Selects the items of one page scheme by PageId.
            bo.PageId = PageId;

            var response = new ListResponse<FormPageItemVO>();
            response.List = mSession.FormPageItemBLL.GetList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormPageItem
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormPageItem([FromBody]FormPageItemRequest request)
        {
            var bo = MappingBaseBO<FormPageItemBO>(request);
            var result = mSession.FormPageItemBLL.Save(bo);
            return CallbackData(result);
        }


        /// <summary>
        /// 删除FormPageItem
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormPageItem(string id)
        {
            var result = mSession.FormPageItemBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 更新FormPageItem排序
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> UpdateFormPageItemPageIndex([FromBody]UpdateSortIndexRequset body)
        {
            // UpdatePageIndex plays the role that UpdateSortIndex plays for the other item types.
            var bo = AutoMapping<UpdateSortIndexBO>(body);
            var result = mSession.FormPageItemBLL.UpdatePageIndex(bo);
            return CallbackData(result);
        }

        #endregion

        #region 表单视图方案v1.0.0
        /// <summary>
        /// 获取FormView实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormViewVO>> GetFormView(string id)
        {
            // Get takes a BO from MappingBaseBO(null) with Id set, not a bare id and language.
            var bo = MappingBaseBO<FormViewBO>(null);
            bo.Id = id;
            var response = new EntityResponse<FormViewVO>();
            response.Entity = mSession.FormViewBLL.Get(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormView列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormViewVO>> GetFormViewList()
        {
            // Lists every view scheme for the current language, unpaged.
            var bo = new FormViewBO();
            bo.Online.Language = mContext.Language;

            var response = new ListResponse<FormViewVO>();
            response.List = mSession.FormViewBLL.GetList(bo);
            return CallbackData(response);
        }


        /// <summary>
        /// 获取FormView列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormViewVO>> GetFormViewListWithItems()
        {
            var bo = new FormViewBO();
            bo.Online.Language = mContext.Language;

            var response = new ListResponse<FormViewVO>();
            response.List = mSession.FormViewBLL.GetListWithItems(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormView
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormView([FromBody]FormViewRequest request)
        {
            // The Flag is checked before mapping and saving, as in SaveFormNav.
            ValidateFlag(request.Flag);
            var bo = MappingBaseBO<FormViewBO>(request);
            var result = mSession.FormViewBLL.Save(bo);
            return CallbackData(result);
        }


        /// <summary>
        /// 删除FormView
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormView(string id)
        {
            var result = mSession.FormViewBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 表单视图设置列表v1.0.0

        /// <summary>
        /// 获取FormViewItem实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormViewItemVO>> GetFormViewItem(string id)
        {
            // The FormViewItem actions all go through FormViewBLL (GetItem, GetItemList, SaveItem,
            // DeleteItem and UpdateViewIndex); no separate item BLL is used here.
            var bo = MappingBaseBO<FormViewItemBO>(null);
            bo.Id = id;
            var response = new EntityResponse<FormViewItemVO>();
            response.Entity = mSession.FormViewBLL.GetItem(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormViewItem列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormViewItemVO>> GetFormViewItemList(string ViewId)
        {
            var bo = new FormViewItemBO();
            bo.Online.Language = mContext.Language;
            bo.ViewId = ViewId;

            var response = new ListResponse<FormViewItemVO>();
            response.List = mSession.FormViewBLL.GetItemList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormViewItem
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormViewItem([FromBody]FormViewItemRequest request)
        {
            var bo = MappingBaseBO<FormViewItemBO>(request);
            var result = mSession.FormViewBLL.SaveItem(bo);
            return CallbackData(result);
        }


        /// <summary>
        /// 删除FormViewItem
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormViewItem(string id)
        {
            var result = mSession.FormViewBLL.DeleteItem(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 更新FormViewItem排序
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> UpdateFormViewItemIndex([FromBody]UpdateSortIndexRequset body)
        {
            var bo = AutoMapping<UpdateSortIndexBO>(body);
            var result = mSession.FormViewBLL.UpdateViewIndex(bo);
            return CallbackData(result);
        }
        #endregion

        #region 表单数据集方案v1.0.0
        /// <summary>
        /// 获取FormDataSet实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormDataSetVO>> GetFormDataSet(string id)
        {
            // Built the same way as GetFormView: a BO from MappingBaseBO(null) with only Id set.
            var bo = MappingBaseBO<FormDataSetBO>(null);
            bo.Id = id;
            var response = new EntityResponse<FormDataSetVO>();
            response.Entity = mSession.FormDataSetBLL.Get(bo);
            return CallbackData(response);
        }


        /// <summary>
        /// 获取FormDataSet列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<FormDataSetVO>> GetFormDataSetList([FromBody]FormDataSetRequest request)
        {
            // Only language and NavId are set, and PageInfo is not assigned in this action.
            // TotalCount therefore reads RowCount from whatever PageInfo the BO carries after
            // GetList, and the request's other fields are not used.
            var bo = new FormDataSetBO();
            bo.Online.Language = mContext.Language;
            bo.NavId = request.NavId;
            var response = new ListResponse<FormDataSetVO>();
            response.List = mSession.FormDataSetBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormDataSet
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormDataSet([FromBody]FormDataSetRequest request)
        {
            // Uses the same FormDataSetRequest type as the list action, but here the whole request
            // is mapped into the BO.
            var bo = MappingBaseBO<FormDataSetBO>(request);
            var result = mSession.FormDataSetBLL.Save(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 删除FormDataSet
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormDataSet(string id)
        {
            var result = mSession.FormDataSetBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取FormDataSet数据集条件列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormDataSetFilterVO>> GetFormDataSetFilterList(string dataSetId)
        {
            // Selects the filters of one data set by DataSetId. As in GetFormDataSetList,
            // TotalCount comes from the BO's PageInfo without this action assigning one.
            var bo = MappingBaseBO<FormDataSetFilterBO>(null);
            bo.DataSetId = dataSetId;
            var response = new ListResponse<FormDataSetFilterVO>();
            response.List = mSession.FormDataSetFilterBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }


        /// <summary>
        /// 保存FormDataSetFilter
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormDataSetFilter([FromBody]FormDataSetFilterRequest request)
        {
            var bo = MappingBaseBO<FormDataSetFilterBO>(request);
            var result = mSession.FormDataSetFilterBLL.Save(bo);
            return CallbackData(result);
        }

        #endregion

        #region 表单报表方案v1.0.0
        /// <summary>
        /// 获取FormGrid实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormGridVO>> GetFormGrid(string id)
        {
            var response = new EntityResponse<FormGridVO>();
            response.Entity = mSession.FormGridBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormGrid列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<FormGridVO>> GetFormGridList([FromBody]FormGridListRequest request)
        {
            // Both VersionId and NavId are copied, and NavId decides which BLL method runs below.
            var bo = new FormGridBO();
            bo.Online.Language = mContext.Language;
            bo.VersionId = request.VersionId;
            bo.NavId = request.NavId;
            bo.PageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new ListResponse<FormGridVO>();
            // When NavId is null or empty, grids are listed by version through GetListByVersionId;
            // otherwise GetList is used. For example, a request with only VersionId set takes the
            // first branch, and adding a NavId switches it to GetList with both values on the BO.
            if (string.IsNullOrEmpty(bo.NavId))
            {
                response.List = mSession.FormGridBLL.GetListByVersionId(bo);
            }
            else
            {
                response.List = mSession.FormGridBLL.GetList(bo);
            }

            // Both branches receive the same PageInfo, so TotalCount is read the same way
            // whichever method ran.
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }


        /// <summary>
        /// 获取FormGrid列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<FormGridVO>> GetFormGridListWithItems([FromBody]FormGridListRequest request)
        {
            var bo = new FormGridBO();
            bo.Online.Language = mContext.Language;
            bo.VersionId = request.VersionId;
            bo.NavId = request.NavId;
            // Keyword is always an empty string here, whatever the request holds, so only paging
            // carries over. TotalCount is not assigned in this action.
            bo.PageInfo = new PageInfo
            {
                Keyword = "",
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new ListResponse<FormGridVO>();
            response.List = mSession.FormGridBLL.GetListWithItems(bo);
            return CallbackData(response);
        }
        /// <summary>
        /// 保存FormGrid
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormGrid([FromBody]FormGridRequest request)
        {
            // The Flag is checked before mapping and saving, as in SaveFormNav.
            ValidateFlag(request.Flag);
            var bo = MappingBaseBO<FormGridBO>(request);
            var result = mSession.FormGridBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除FormGrid
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormGrid(string id)
        {
            var result = mSession.FormGridBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 表单报表元素v1.0.0
        /// <summary>
        /// 获取FormGridItem实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormGridItemVO>> GetFormGridItem(string id)
        {
            var response = new EntityResponse<FormGridItemVO>();
            response.Entity = mSession.FormGridItemBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormGridItem列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<FormGridItemVO>> GetFormGridItemList([FromBody]FormGridItemListRequest request)
        {
            // Selects the items of one grid by GridId, with keyword and paging taken from the
            // request.
            var bo = new FormGridItemBO();
            bo.Online.Language = mContext.Language;
            bo.GridId = request.GridId;
            bo.PageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new ListResponse<FormGridItemVO>();
            response.List = mSession.FormGridItemBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormGridItem
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormGridItem([FromBody]FormGridItemRequest request)
        {
            var bo = MappingBaseBO<FormGridItemBO>(request);
            var result = mSession.FormGridItemBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 批量添加FormGridItem
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> AddFormGridItem([FromBody]FormGridItemAddRequest request)
        {
            // Adding grid items in a batch goes to FormGridBLL.AddItemList, in the same way
            // AddFormLayoutItem uses the layout-level BLL.
            var bo = MappingBaseBO<FormGridItemAddBO>(request);
            var result = mSession.FormGridBLL.AddItemList(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 批量删除FormGridItem
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> DeleteFormGridItem([FromBody]StringListRequest request)
        {
            // Same batch delete as DeleteFormLayoutItem: a null IdList fails at ToArray before
            // anything is deleted.
            var result = mSession.FormGridItemBLL.Delete(request.IdList.ToArray());
            return CallbackData(result);
        }

        /// <summary>
        /// 更新报表元素排序
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> UpdateFormGridItemSortIndex([FromBody]UpdateSortIndexRequset body)
        {
            var bo = AutoMapping<UpdateSortIndexBO>(body);
            var result = mSession.FormGridItemBLL.UpdateSortIndex(bo);
            return CallbackData(result);
        }
        #endregion

        #region 表单按钮v1.0.0
        /// <summary>
        /// 获取FormGridItemButton实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormGridItemButtonVO>> GetFormGridItemButton(string id)
        {
            var response = new EntityResponse<FormGridItemButtonVO>();
            response.Entity = mSession.FormGridItemButtonBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormGridItemButton列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<FormGridItemButtonVO>> GetFormGridItemButtonList([FromBody]FormGridItemButtonRequest request)
        {
            // Selects the buttons of one grid item by GridItemId, using the same request type that
            // SaveFormGridItemButton maps. No PageInfo is set here, so TotalCount relies on the
            // BO's own PageInfo.
            var bo = new FormGridItemButtonBO();
            bo.Online.Language = mContext.Language;
            bo.GridItemId = request.GridItemId;
            var response = new ListResponse<FormGridItemButtonVO>();
            response.List = mSession.FormGridItemButtonBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormGridItemButton
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormGridItemButton([FromBody]FormGridItemButtonRequest request)
        {
            var bo = MappingBaseBO<FormGridItemButtonBO>(request);
            var result = mSession.FormGridItemButtonBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除FormGridItemButton
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFormGridItemButton(string id)
        {
            var result = mSession.FormGridItemButtonBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 更新FormGridItemButton排序
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> UpdateFormGridItemButtonSortIndex([FromBody]UpdateSortIndexRequset body)
        {
            var bo = AutoMapping<UpdateSortIndexBO>(body);
            var result = mSession.FormGridItemButtonBLL.UpdateSortIndex(bo);
            return CallbackData(result);
        }
        #endregion

        #region 表单按钮映射v1.0.0
        /// <summary>
        /// 获取FormGridItemButtonMap实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<FormGridItemButtonMapVO>> GetFormGridItemButtonMap(string id)
        {
            var response = new EntityResponse<FormGridItemButtonMapVO>();
            response.Entity = mSession.FormGridItemButtonMapBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取FormGridItemButtonMap列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<FormGridItemButtonMapVO>> GetFormGridItemButtonMapList([FromBody]FormGridItemButtonMapRequest request)
        {
            // Selects the maps of one item button by ItemButtonId. PageInfo is not set here
            // either, so TotalCount comes from the BO's own PageInfo.
            var bo = new FormGridItemButtonMapBO();
            bo.Online.Language = mContext.Language;
            bo.ItemButtonId = request.ItemButtonId;
            var response = new ListResponse<FormGridItemButtonMapVO>();
            response.List = mSession.FormGridItemButtonMapBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存FormGridItemButtonMap
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormGridItemButtonMap([FromBody]FormGridItemButtonMapSaveRequest request)
        {
            // Save takes a dedicated FormGridItemButtonMapSaveBO mapped from the save request, not
            // the FormGridItemButtonMapBO used for listing.
            var bo = MappingBaseBO<FormGridItemButtonMapSaveBO>(request);
            var result = mSession.FormGridItemButtonMapBLL.Save(bo);
            return CallbackData(result);
        }
        #endregion

        #region 按钮v1.0.0
        /// <summary>
        /// 获取Button实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<ButtonVO>> GetButton(string id)
        {
            var response = new EntityResponse<ButtonVO>();
            response.Entity = mSession.ButtonBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取Button列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<ButtonVO>> GetButtonList([FromBody]ListRequest request)
        {
            // Paged button list, built the same way as GetModuleList.
            var bo = new ButtonBO();
            bo.Online.Language = mContext.Language;
            bo.PageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new ListResponse<ButtonVO>();
            response.List = mSession.ButtonBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存Button
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveButton([FromBody]ButtonRequest request)
        {
            var bo = MappingBaseBO<ButtonBO>(request);
            var result = mSession.ButtonBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除Button
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteButton(string id)
        {
            var result = mSession.ButtonBLL.Delete(id);
            return CallbackData(result);
        }

        #endregion

        #region 字典项v1.0.0
        /// <summary>
        /// 获取ItemDictionary实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<ItemDictionaryVO>> GetItemDictionary(string id)
        {
            var response = new EntityResponse<ItemDictionaryVO>();
            // Gets one dictionary by id; no language is passed here.
            response.Entity = mSession.ItemDictionaryBLL.Get(id);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取ItemDictionary列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<ItemDictionaryVO>> GetItemDictionaryList([FromBody]ListRequest request)
        {
            // As in GetFormTypeList, the PageInfo local is kept so RowCount can be read after the
            // inline BO has been used.
            var pageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new ListResponse<ItemDictionaryVO>();
            response.List = mSession.ItemDictionaryBLL.GetList(new ItemDictionaryBO { PageInfo = pageInfo });
            response.TotalCount = pageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存ItemDictionary
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveItemDictionary([FromBody]ItemDictionaryRequest request)
        {
            var bo = MappingBaseBO<ItemDictionaryBO>(request);
            var result = mSession.ItemDictionaryBLL.Save(bo);

            return CallbackData(result);
        }

        /// <summary>
        /// 删除ItemDictionary
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteItemDictionary(string id)
        {
            var result = mSession.ItemDictionaryBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 字典项值v1.0.0
        /// <summary>
        /// 获取ItemDictionaryEntry实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<ItemDictionaryEntryVO>> GetItemDictionaryEntry(string id)
        {
            var response = new EntityResponse<ItemDictionaryEntryVO>();
            response.Entity = mSession.ItemDictionaryEntryBLL.Get(id);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取ItemDictionaryEntry列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<ItemDictionaryEntryVO>> GetItemDictionaryEntryList([FromBody]ItemDictionaryEntryListRequest request)
        {
            // Starts from MappingBaseBO with the request, then replaces PageInfo with the
            // request's Keyword, PageIndex and PageSize, as GetVersionList does.
            var bo = MappingBaseBO<ItemDictionaryEntryBO>(request);
            bo.PageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new ListResponse<ItemDictionaryEntryVO>();
            response.List = mSession.ItemDictionaryEntryBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存ItemDictionaryEntry
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveItemDictionaryEntry([FromBody]ItemDictionaryEntryRequest request)
        {
            var bo = MappingBaseBO<ItemDictionaryEntryBO>(request);
            var result = mSession.ItemDictionaryEntryBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除ItemDictionaryEntry
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteItemDictionaryEntry(string id)
        {
            var result = mSession.ItemDictionaryEntryBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 更新排序
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> UpdateItemDictionaryEntrySortIndex([FromBody]UpdateSortIndexRequset body)
        {
            // Reorders dictionary entries through ItemDictionaryEntryBLL.UpdateSortIndex.
            var bo = AutoMapping<UpdateSortIndexBO>(body);
            var result = mSession.ItemDictionaryEntryBLL.UpdateSortIndex(bo);
            return CallbackData(result);
        }
        #endregion

        #region 自增数v1.0.0
        /// <summary>
        /// 获取Autocode实体
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<AutocodeVO>> GetAutocode(string id)
        {
            var response = new EntityResponse<AutocodeVO>();
            response.Entity = mSession.AutocodeBLL.Get(id, mContext.Language);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取Autocode列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<AutocodeVO>> GetAutocodeList([FromBody]ListRequest request)
        {
            // Paged autocode list, built the same way as GetModuleList.
            var bo = new AutocodeBO();
            bo.Online.Language = mContext.Language;
            bo.PageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            var response = new ListResponse<AutocodeVO>();
            response.List = mSession.AutocodeBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存Autocode
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveAutocode([FromBody]AutocodeRequest request)
        {
            var bo = MappingBaseBO<AutocodeBO>(request);
            var result = mSession.AutocodeBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除Autocode
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteAutocode(string id)
        {
            var result = mSession.AutocodeBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion

        #region 查询方案v1.0.0

        /// <summary>
        /// 综合查询
        /// </summary>
        /// <param name="key">查询关键字</param>
        /// <param name="queryType">查询类型</param>
        /// <param name="queryFlag">查询标记</param>
        [HttpGet]
        public ApiResult<ListResponse<QueryVO>> OverallSituationQuery(string key,
            int queryType = 0, int queryFlag = 0, int pageIndex = 1, int pageSize = 10)
        {
            // The global search is handed to FormNavBLL.OverallSituationQuery. Paging comes
            // straight from the query string, defaulting to pageIndex 1 and pageSize 10 when it is
            // absent.
            var response = new ListResponse<QueryVO>();
            var rowCount = 0;

            // queryType and queryFlag are cast to the QueryType and QueryFlag enums with no range
            // check. A C# enum cast accepts any int, so a value such as 99 is passed on as it is,
            // and the defaults of 0 become each enum's zero value.
            response.List = mSession.FormNavBLL.OverallSituationQuery(key,
                out rowCount, (QueryType)queryType, (QueryFlag)queryFlag, pageIndex, pageSize);

            // TotalCount comes from the out parameter, not from a PageInfo. The initial 0 is
            // always replaced on a normal return, because the callee must assign an out argument.
            response.TotalCount = rowCount;

            return CallbackData(response);
        }

        #endregion
    }
}
