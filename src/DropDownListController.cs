/*
 * Serves the option lists behind drop-down controls as HTTP endpoints. Each action turns a request
 * into a query object, asks one business-logic service on mSession for rows and returns them
 * wrapped for the client. Most actions build the query with MappingBaseBO and then overwrite a few
 * fields from the query string or body, so those explicit values replace whatever the mapping put
 * there. The rows then go through one of the two private ToDropDownList overloads, which rename
 * DataEntryVO or ProgressDropVO fields into DropDownListItemVO items and hand the response to
 * CallbackData. A few actions skip that path and return their own list types, and Nav flattens the
 * cached permission tree before converting it.
 */
using Newtonsoft.Json.Linq;
using Ixralia.BLL;
using Ixralia.Common;
using Ixralia.Model;
using Ixralia.Model.Common;
using Ixralia.Model.BO;
using Ixralia.Model.TO;
using Ixralia.Model.TO.API;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Progress;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Ixralia.API.Filter;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// 公共API-下拉列表
    /// </summary>
    public class DropDownListController : BaseController
    {
        #region 枚举类型下拉列表
        /// <summary>
        /// 系统默认参数
        /// </summary>
        private const int RemindListPageSize = 100000;


        #endregion

        #region 类型+列表

        /// <summary>
        /// 研究编号
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> GetStudyId()
        {
            // Besides the mapped base fields, the request header is copied onto the query
            // explicitly before StudyBLL runs it.
            var localBO = MappingBaseBO<StudyBO>();
            localBO.mHeader = mHeader;
            var list = mSession.StudyBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 电子表单类型
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormItemType()
        {
            // No parameters are read here, so the list depends only on what MappingBaseBO puts on
            // the query.
            var localBO = MappingBaseBO<FormItemTypeBO>();
            var list = mSession.FormItemTypeBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }
        #endregion

        #region 前台接口
        /// <summary>
        /// 模块数据源（改变平台类型时，使用）(和DropDownListModule()区分，mobile增加是否可编辑和类型参数条件过滤)
        /// </summary>
        [HttpPost]
        public ApiResult<DropDownListResponse> Module([FromBody]ModuleListRequest request)
        {
            // Unlike DropDownListModule, the query is mapped from the posted ModuleListRequest, so
            // filter fields in the body reach ModuleBLL; both actions end in the same GetEntryList
            // call.
            var localBO = MappingBaseBO<ModuleBO>(request);
            var list = mSession.ModuleBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }


        /// <summary>
        /// 模块数据源 Dropdownlist 用
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> DropDownListModule()
        {
            // Same BLL call as Module but without a request body, so only the base fields from
            // MappingBaseBO shape the result.
            var localBO = MappingBaseBO<ModuleBO>();
            var list = mSession.ModuleBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 平台版本列表
        /// </summary>
        /// <param name="moduleId">平台ID</param>
        [HttpGet]
        public ApiResult<DropDownListResponse> ModuleVersion(string moduleId)
        {
            // ModuleId is assigned after mapping, so the query-string value replaces any ModuleId
            // the mapping set.
            var localBO = MappingBaseBO<ModuleVersionBO>();
            localBO.ModuleId = moduleId;
            var list = mSession.VersionBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 导航列表
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormNav()
        {
            var localBO = MappingBaseBO<FormNavBO>();
            var list = mSession.FormNavBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>导航列表：过滤根栏目</summary>
        /// <param name="versionId">版本ID</param>
        /// <param name="id">编辑时的导航ID</param>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormNavIsRoot(string versionId, string id)
        {
            var localBO = MappingBaseBO<FormNavBO>();
            localBO.VersionId = versionId;
            // A null id is turned into an empty string before GetEntryListIsRoot runs, so the BLL
            // never receives null for Id here; FormNavIsForm passes id on without this step.
            localBO.Id = (id ?? "");
            var list = mSession.FormNavBLL.GetEntryListIsRoot(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 导航列表：过滤不是表单的导航栏目
        /// </summary>
        /// <param name="versionId">版本ID</param>
        /// <param name="id">编辑时的导航ID</param>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormNavIsForm(string versionId, string id)
        {
            var localBO = MappingBaseBO<FormNavBO>();
            localBO.VersionId = versionId;
            // id goes through exactly as given, null included, unlike in FormNavIsRoot.
            localBO.Id = id;
            var list = mSession.FormNavBLL.GetEntryListIsForm(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 表单数据项
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormItem(string navId)
        {
            // Filters the items of one navigation entry by NavId; FormItemId below adds an Id to
            // the same kind of query and calls the same GetEntryList.
            var localBO = MappingBaseBO<FormItemBO>();
            localBO.NavId = navId;
            var list = mSession.FormItemBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 表单数据项
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormItemId(string navId, string identry)
        {
            var localBO = MappingBaseBO<FormItemBO>();
            // Id is bound from the parameter named identry, so callers must send identry rather
            // than id for this filter.
            localBO.Id = identry;
            localBO.NavId = navId;
            var list = mSession.FormItemBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 数据项默认数据源接口
        /// </summary>
        [HttpPost]
        public ApiResult<DropDownListResponse> DefaultDataSource([FromBody]DefaultDataSourceRequest request)
        {
            // The whole posted DefaultDataSourceRequest is mapped into the query, and the rows
            // come from FormItemBLL.GetDataSource rather than from GetEntryList.
            var localBO = MappingBaseBO<DefaultDataSourceBO>(request);
            var list = mSession.FormItemBLL.GetDataSource(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 表单数据项选项值
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormItemData(string studyId, string id)
        {
            var localBO = MappingBaseBO<FormItemBO>();
            // Only Id is set after mapping, and the rows come from GetDataValues for that single
            // item.
            localBO.Id = id;
            var list = mSession.FormItemBLL.GetDataValues(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 表单数据项联动
        /// </summary>
        [HttpPost]
        public ApiResult<DropDownListResponse> FormItemByLinkage([FromBody]FormItemLinkageRequest request)
        {
            // Linkage lookups go through mSession.DataQuery rather than a per-table BLL, with the
            // posted request mapped into a FormItemLinkageBO.
            var localBO = MappingBaseBO<FormItemLinkageBO>(request);
            var list = mSession.DataQuery.GetEntryListByLinkage(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 表单数据项内置数据源
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormItemByInner(string itemId)
        {
            // No query object is built: the item id and the header's LangKey go straight to
            // DataQuery, so MappingBaseBO plays no part in this list.
            var list = mSession.DataQuery.GetEntryListByInner(itemId, mHeader.LangKey);
            return ToDropDownList(list);
        }

        /// <summary>系统数据项列表</summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormItemSystem()
        {
            var localBO = MappingBaseBO<FormItemSystemBO>();
            var list = mSession.FormItemSystemBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }
        #endregion
        #region 电子表单下拉列表
        /// <summary>
        /// 电子表单按钮列表
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> Button()
        {
            var localBO = MappingBaseBO<ButtonBO>();
            var list = mSession.ButtonBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        #endregion

        #region 数据管理相关
        /// <summary>
        /// Lists entries from AutocodeBLL with no filter beyond the base fields MappingBaseBO fills
        /// in.
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> Autocode()
        {
            var localBO = MappingBaseBO<AutocodeBO>();
            var list = mSession.AutocodeBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }
        #endregion

        #region 表格列表下拉列表
        /// <summary>
        /// 表格数据
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormDataSet(string navId)
        {
            var localBO = MappingBaseBO<FormDataSetBO>();
            // NavId is the only filter added after mapping, the same pattern FormItem and
            // FormLayout use.
            localBO.NavId = navId;
            var list = mSession.FormDataSetBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 表格列
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormGridItemId(string gridId, string identry)
        {
            var localBO = MappingBaseBO<FormGridItemBO>();
            // identry maps to Id and gridId to GridId; the grid-item-button, search-item,
            // sort-item, layout-item and dictionary-entry actions below follow the same Id plus
            // parent-id pattern.
            localBO.Id = identry;
            localBO.GridId = gridId;
            var list = mSession.FormGridItemBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 表格列
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormGridItemButtonId(string gridItemId, string identry)
        {
            var localBO = MappingBaseBO<FormGridItemButtonBO>();
            localBO.Id = identry;
            localBO.GridItemId = gridItemId;
            var list = mSession.FormGridItemButtonBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }
        /// <summary>
        /// 表格urlid
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> GetGridList(string navid)
        {
            var localBO = MappingBaseBO<FormGridBO>();
            localBO.NavId = navid;
            // Uses FormGridBLL.GetGridList instead of GetEntryList, filtered only by NavId.
            var list = mSession.FormGridBLL.GetGridList(localBO);
            return ToDropDownList(list);
        }
        #endregion

        #region 筛选条件列表下拉列表
        /// <summary>
        /// 筛选条件数据项
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormSearchItemId(string filterId, string identry)
        {
            var localBO = MappingBaseBO<FormSearchItemBO>();
            localBO.Id = identry;
            localBO.SearchId = filterId;
            var list = mSession.FormSearchItemBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }
        #endregion

        #region 排序列表下拉列表
        /// <summary>
        /// 排序数据项
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormSortItemId(string sortId, string identry)
        {
            var localBO = MappingBaseBO<FormSortItemBO>();
            localBO.Id = identry;
            localBO.SortId = sortId;
            var list = mSession.FormSortItemBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }
        #endregion

        #region 布局表单下拉列表
        /// <summary>
        /// 表单布局
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormLayout(string navId)
        {
            var localBO = MappingBaseBO<FormLayoutBO>();
            localBO.NavId = navId;
            var list = mSession.FormLayoutBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 表单布局列表
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FormLayoutItemId(string layoutId, string identry)
        {
            var localBO = MappingBaseBO<FormLayoutItemBO>();
            localBO.Id = identry;
            localBO.LayoutId = layoutId;
            var list = mSession.FormLayoutItemBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 布局表未使用项
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<FormLayoutItemUnselectedVO>> FormLayoutItemUnselected(string layoutId)
        {
            // The query is created with new instead of MappingBaseBO, so only the language from
            // mContext and the layout Id are set on it.
            FormLayoutBO localBO = new FormLayoutBO();
            localBO.Online.Language = mContext.Language;
            localBO.Id = layoutId;
            // The FormLayoutItemUnselectedVO rows go out as they are in a ListResponse, not
            // through ToDropDownList, so all their fields reach the client.
            var response = new ListResponse<FormLayoutItemUnselectedVO>();
            response.List = mSession.FormLayoutBLL.GetUnselectedItems(localBO);
            return CallbackData(response);
        }
        #endregion

        #region 值域编码下拉列表
        /// <summary>
        /// 值域编码列表
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> ItemDictionary()
        {
            var localBO = MappingBaseBO<ItemDictionaryBO>();
            var list = mSession.ItemDictionaryBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 值域编码列表
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> ItemDictionaryEntryId(string dictionaryId, string identry)
        {
            var localBO = MappingBaseBO<ItemDictionaryEntryBO>();
            localBO.Id = identry;
            localBO.DictionaryId = dictionaryId;
            var list = mSession.ItemDictionaryEntryBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 获取值域编码
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> ItemDictionaryData(string flag)
        {
            var localBO = MappingBaseBO<ItemDictionaryBO>();
            // Flag selects the dictionary through GetEntryListByFlag, whereas the other dictionary
            // actions use GetEntryList.
            localBO.Flag = flag;
            var list = mSession.ItemDictionaryBLL.GetEntryListByFlag(localBO);
            return ToDropDownList(list);
        }
        #endregion

        /// <summary>
        /// 访问版本下拉
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> DropDownListVisitVersion()
        {
            var localBO = MappingBaseBO<VisitVersionBO>();

            var list = mSession.VisitVersionBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }


        /// <summary>
        /// 流程设计 - 流程类别
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> FlowCategory()
        {
            var localBO = MappingBaseBO<Model.BO.Flow.FlowCategoryBO>();

            var list = mSession.FlowCategoryBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 提醒下拉
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> RemindConfig()
        {
            // RemindConfigBLL.GetEntryList takes no query, so this list does not depend on any
            // mapped base fields; RoleList, ProgressAppointment, ProgressAppointList and
            // EthicAllNodes work the same way.
            var list = mSession.RemindConfigBLL.GetEntryList();
            return ToDropDownList(list);
        }

        /// <summary>
        /// 下拉 -语言
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> DropDownListLanguage()
        {
            // Built from Config.Languages rather than from a BLL: each language string becomes
            // both Id and Name, and Value stays unset. For example an entry X yields Id X and Name
            // X.
            DropDownListResponse response = CreateObject<DropDownListResponse>();
            foreach (var item in Config.Languages)
            {
                response.List.Add(new DropDownListItemVO() { Id = item, Name = item });
            }
            return CallbackData(response);
        }

        /// <summary>
        /// 角色列表
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> RoleList()
        {
            var list = mSession.RoleBLL.GetEntryList();
            return ToDropDownList(list);
        }

        /// <summary>
        /// 进度节点
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> Progress(string id, bool isTemplate, string ProgressTemplateId, string studyId)
        {

            var localBO = MappingBaseBO<ProgressBO>();
            localBO.Id = id;
            // When isTemplate is true, StudyId is set to an empty string whatever studyId holds,
            // e.g. isTemplate=true with studyId=S1 gives StudyId ""; when false, studyId is used
            // as given.
            localBO.StudyId = isTemplate ? "" : studyId;
            localBO.ProgressTemplateId = ProgressTemplateId;
            // GetEntryList here yields ProgressDropVO rows, as ProgressWithType shows, so the
            // second ToDropDownList overload is chosen and only Value and Text are kept.
            var list = mSession.ProgressBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 进度节点-父节点传根节点的ID
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> ProgressByRoot(string id, bool isTemplate, string ProgressTemplateId, string studyId)
        {
            var localBO = MappingBaseBO<ProgressBO>();
            localBO.Id = id;
            // Same query as Progress plus ParentId set to an empty string after mapping; StudyId
            // follows the same isTemplate rule.
            localBO.ParentId = "";
            localBO.StudyId = isTemplate ? "" : studyId;
            localBO.ProgressTemplateId = ProgressTemplateId;
            var list = mSession.ProgressBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 进度节点
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<ProgressDropVO>> ProgressWithType(string id, bool isTemplate, string ProgressTemplateId, string studyId)
        {
            // Builds the same query as Progress, but the ProgressDropVO rows go out whole in a
            // ListResponse instead of being cut down to Id and Name.
            ListResponse<ProgressDropVO> response = new ListResponse<ProgressDropVO>();
            var localBO = MappingBaseBO<ProgressBO>();
            localBO.Id = id;
            localBO.StudyId = isTemplate ? "" : studyId;
            localBO.ProgressTemplateId = ProgressTemplateId;
            response.List = mSession.ProgressBLL.GetEntryList(localBO);
            return CallbackData(response);
        }

        /// <summary>
        /// 进度模板
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> ProgressTemplate()
        {
            // The template query is built with new and an empty initializer, so none of the
            // MappingBaseBO base fields are set on it.
            var list = mSession.ProgressTemplateBLL.GetEntryList(new Ixralia.Model.BO.Progress.ProgressTemplateBO() { });
            return ToDropDownList(list);
        }

        /// <summary>
        /// 进度约访配置
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> ProgressAppointment()
        {
            var list = mSession.AppointmentConfigBLL.GetEntryList();
            return ToDropDownList(list);
        }


        /// <summary>
        /// 进度约访下拉
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> ProgressAppointList()
        {
            var list = mSession.ProgressBLL.GetAppointProgressList();
            return ToDropDownList(list);
        }

        /// <summary>
        /// 约访城市
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<NodeVO>> GetAreaTree()
        {
            ListResponse<NodeVO> response = new ListResponse<NodeVO>();
            // Returns the NodeVO tree from AreaBLL.GetTree, called with an empty string, in a
            // ListResponse rather than as a flat drop-down list.
            response.List = mSession.AreaBLL.GetTree("");
            return CallbackData(response);
        }

        #region 弃用 实际使用 visitversion.api
        /// <summary>
        /// 访视步骤类型
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> DropDownListStepTypeId(int ftype)
        {
            // The mapped VisitVersionBO is used only to read Online.Language, which together with
            // ftype is all StepTypeBLL receives; the other actions in this region use it the same
            // way.
            var localBO = MappingBaseBO<VisitVersionBO>();

            var list = mSession.StepTypeBLL.GetEntryList(localBO.Online.Language, ftype);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 访视值域类型
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> DropDownListValueTypeId()
        {
            var localBO = MappingBaseBO<VisitVersionBO>();

            var list = mSession.ValueTypeBLL.GetEntryList(localBO.Online.Language);
            return ToDropDownList(list);
        }


        /// <summary>
        /// 函数(Filter/DataAlert)
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> DropDownListFunctionId(bool isAction)
        {
            var localBO = MappingBaseBO<VisitVersionBO>();

            // isAction is passed straight to FunctionBLL alongside the language.
            var list = mSession.FunctionBLL.GetEntryList(localBO.Online.Language, isAction);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 函数(Filter/DataAlert)
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> DropDownListCustomFunctionId()
        {
            var localBO = MappingBaseBO<VisitVersionBO>();

            var list = mSession.CustomFunctionBLL.GetEntryList(localBO.Online.Language);
            return ToDropDownList(list);
        }
        #endregion
        /// <summary>
        /// 栏目权限，不是从栏目表查的
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> Nav()
        {
            // The rows come from PowerBLL's cached power tree rather than a navigation table
            // query, and are flattened into DataEntryVO rows before the shared conversion.
            var powerTree = mSession.PowerBLL.GetCache();
            var list = new List<DataEntryVO>();
            MakeNavList(powerTree, list);
            return ToDropDownList(list);
        }

        /// <summary>
        /// Walks the tree depth-first and appends only leaf nodes to the shared entries list; a
        /// node with children adds nothing itself. For example, A with children B and C, where C
        /// has child D, yields B then D. Text and Value come from Name and Id, and Other is left
        /// unset. ItemList.Count is read on every node, so each node's ItemList must be non-null.
        /// </summary>
        private void MakeNavList(List<Model.VO.Role.PowerNodeVO> nodes, List<DataEntryVO> entries)
        {
            foreach (var nav in nodes)
            {
                if (nav.ItemList.Count > 0)
                {
                    MakeNavList(nav.ItemList, entries);
                }
                else
                {
                    var item = new DataEntryVO()
                    {
                        Text = nav.Name,
                        Value = nav.Id
                    };
                    entries.Add(item);
                }
            }
        }

        /// <summary>
        /// 伦理审批配置下拉
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> EthicConfig()
        {
            var localBO = MappingBaseBO<EthicConfigBO>();
            var list = mSession.EthicConfigBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }

        /// <summary>
        /// 伦理节点
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> EthicConfigNode()
        {
            var localBO = MappingBaseBO<EthicConfigNodeBO>();
            var list = mSession.EthicConfigNodeBLL.GetEntryList(localBO);
            return ToDropDownList(list);
        }


        /// <summary>
        /// 伦理节点
        /// </summary>
        [HttpGet]
        public ApiResult<DropDownListResponse> EthicAllNodes()
        {
            var list = mSession.EthicConfigNodeBLL.GetAllNodes();
            return ToDropDownList(list);
        }

        [HttpPost]
        public ApiResult<DropDownListResponse> GetOtherEthicNodes([FromBody]GetOtherEthicNodesRequest request)
        {
            var localBO = MappingBaseBO<EthicConfigNodeBO>(request);
            // GetOtherNodeList's rows are projected here into DataEntryVO with Name as Text and Id
            // as Value; Other is not set, so each item's Value stays at its default.
            var list = mSession.EthicConfigNodeBLL.GetOtherNodeList(localBO).Select(p => new DataEntryVO() { Text = p.Name, Value = p.Id }).ToList();
            return ToDropDownList(list);
        }


        /// <summary>
        /// 申办方
        /// </summary>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = false)]
        public ApiResult<DropDownListResponse> Sponsor()
        {
            // This action sets IsNeedLogin = false on IxraliaActionFilter. The query is built with
            // new instead of MappingBaseBO, and the fixed flag SponsorDataSet tells
            // GetDataListByFlag which data set to read; only its List is passed on.
            var query = new FormDataSetQueryBO()
            {
                Flag = "SponsorDataSet"
            };
            var result = mSession.FormDataSetBLL.GetDataListByFlag(query);
            return ToDropDownList(result.List);
        }

        /// <summary>
        /// Common exit for most actions: copies each DataEntryVO into a DropDownListItemVO with
        /// Value to Id, Text to Name and Other to Value, then wraps the response with CallbackData.
        /// An empty list gives an empty List; a null list makes Select throw ArgumentNullException.
        /// </summary>
        private ApiResult<DropDownListResponse> ToDropDownList(List<DataEntryVO> list)
        {
            var response = CreateObject<DropDownListResponse>();
            response.List = list.Select(p => new DropDownListItemVO()
            {
                Id = p.Value,
                Name = p.Text,
                Value = p.Other
            }).ToList();
            return CallbackData(response);
        }
        /// <summary>
        /// Works like the overload above but for ProgressDropVO rows, filling only Id and Name, so
        /// Value on each item stays at its default.
        /// </summary>
        private ApiResult<DropDownListResponse> ToDropDownList(List<ProgressDropVO> list)
        {
            var response = CreateObject<DropDownListResponse>();
            response.List = list.Select(p => new DropDownListItemVO()
            {
                Id = p.Value,
                Name = p.Text
            }).ToList();
            return CallbackData(response);
        }

        /// <summary>
        /// 系统下拉列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<DropDownListItemVO>> GetRemindDropDownList()
        {
            // Unlike the other drop-downs, this returns a ListResponse that carries TotalCount.
            // The items already come as DropDownListItemVO from IGCPApi.GetRemindList, so they
            // skip ToDropDownList.
            var response = new ListResponse<DropDownListItemVO>();
            // Asks for page 1 with a page size of RemindListPageSize, so at most 100000 reminders come back in
            // one call. TotalCount is copied as well, so a caller can compare it with List.Count
            // to tell whether rows were cut off.
            var remindList = IGCPApi.GetRemindList(1, RemindListPageSize);
            response.List = remindList.List;
            response.TotalCount = remindList.TotalCount;
            return CallbackData(response);
        }
    }
}
