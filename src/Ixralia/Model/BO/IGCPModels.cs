/*
 * Models for the IGCP integration, spread over several namespaces: an extension-form flag, a
 * table-mapping base with one mapped table, view objects for tasks and quality tasks, task-list
 * requests, query BOs, and the GBase sync records. The sync records form a small hierarchy on
 * IGCPSyncBaseBO, which gives each of them Id, Name, CreateTime and CreateUserId as strings.
 * Unlike most BOs, TranferIGCPBO and the IGCPSync classes do not derive from BaseBO and carry no
 * caller context or paging.
 */
using System.Collections.Generic;
using Ixralia.Model.DAO.Base;
using Ixralia.Model.VO.Quality;
using Ixralia.Model.VO.Task;

namespace Ixralia.Model.Enum
{
    /// <summary>扩展表单：导航 Flag 为其名称</summary>
    public enum ExtensionFlag
    {
        ExtendedField
    }
}

namespace Ixralia.Model.DAO.Base
{
    /// <summary>表映射的基类</summary>
    public class BaseDAO
    {
        /// <summary>
        /// Holds only an Id; mapped classes such as M_Progress add their columns.
        /// </summary>
        public string Id { get; set; }
    }
}

namespace Ixralia.Model.DAO
{
    /// <summary>进度节点（表 Progress）</summary>
    public class M_Progress : BaseDAO
    {
        public string Name { get; set; }
        public int Stage { get; set; }
    }
}

namespace Ixralia.Model.VO
{
    public class KeyValueVO
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>质量任务及其项目、中心名称</summary>
    public class IGCPQualityTaskVO : QualityTaskVO
    {
        public string StudyName { get; set; }
        public string HospitalName { get; set; }
    }
}

namespace Ixralia.Model.VO.Task
{
    /// <summary>无责任角色的任务</summary>
    public class TaskUnKnowVO : TaskVo
    {
        public string StudyName { get; set; }
    }

    public class TaskNumCount
    {
        public int Total { get; set; }
        public int New { get; set; }
        /// <summary>
        /// Three separate counts; nothing in this class ties Total to New and Admitted.
        /// </summary>
        public int Admitted { get; set; }
    }
}

namespace Ixralia.Model.TO.Request
{
    public class IGCPTaskRequest : ListRequest
    {
        public string StudyId { get; set; }
        /// <summary>
        /// A nullable int, while IGCPUnKnowTaskRequest takes its Status as a string.
        /// </summary>
        public int? TaskStatus { get; set; }
    }

    public class IGCPUnKnowTaskRequest : ListRequest
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string Status { get; set; }
    }

    public class IGCPQualityTaskRequest : ListRequest
    {
        public string StudyId { get; set; }
        public string HospitalId { get; set; }
    }

    public class TaskStatisticsRequest
    {
        public string StudyId { get; set; }
        public string RoleId { get; set; }
    }
}

namespace Ixralia.Model.BO
{
    public class TaskQueryBO : BaseBO
    {
        /// <summary>
        /// Nullable, so a missing status can be told apart from a status of 0.
        /// </summary>
        public int? Status { get; set; }
    }

    public class QualityQueryTaskBO : BaseBO
    {
        public string HospitalId { get; set; }
        public string Keyword { get; set; }
        public int PageIndex { get; set; }
        /// <summary>
        /// Paging fields of its own, separate from the inherited PageInfo.
        /// </summary>
        public int PageSize { get; set; }
    }

    public class TaskStatisticsBO : BaseBO
    {
        public string RoleId { get; set; }
    }

    /// <summary>发往 IGCP 的数据：路径与 JSON</summary>
    public class TranferIGCPBO
    {
        public string Url { get; set; }
        public string JsonData { get; set; }
    }

    /// <summary>GBase 任务</summary>
    public class IGCPSyncTaskBO
    {
        public string other_id { get; set; }
        public string taskname { get; set; }
        public int taskstep { get; set; }
        public int modulename { get; set; }
    }

    public class IGCPSyncSaveDataBO
    {
        public IGCPSyncSaveDataInfoBO mjson { get; set; }
    }

    /// <summary>GBase 表数据：类别与记录</summary>
    public class IGCPSyncSaveDataInfoBO
    {
        public string stype { get; set; }
        /// <summary>
        /// Typed as object, so any record, such as one of the IGCPSync classes below, can be placed
        /// here beside its stype.
        /// </summary>
        public object sdata { get; set; }
    }

    public class IGCPSyncBaseBO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Kept as a string, so this class applies no date format.
        /// </summary>
        public string CreateTime { get; set; }
        public string CreateUserId { get; set; }
    }

    public class IGCPSyncItemDictionaryBO : IGCPSyncBaseBO
    {
        public string Flag { get; set; }
    }

    public class IGCPSyncItemDictionaryEntryBO : IGCPSyncBaseBO
    {
        public string DictionaryId { get; set; }
        public string Value { get; set; }
    }

    public class IGCPSyncDepartmentBO : IGCPSyncBaseBO
    {
        public string Code { get; set; }
    }

    /// <summary>机构表的一行</summary>
    public class IGCPSyncCompanyInfoBO : IGCPSyncSponsorBO
    {
        /// <summary>
        /// Through IGCPSyncSponsorBO and IGCPSyncCROBO, this class also has CkG20, SponsorCategory,
        /// AgreementFile, QualificationsFile and the base fields.
        /// </summary>
        public string CompanyCategory { get; set; }
        public string HasProtocol { get; set; }
        public string IsExcellent { get; set; }
    }

    public class IGCPSyncSponsorBO : IGCPSyncCROBO
    {
        public string CkG20 { get; set; }
        public string SponsorCategory { get; set; }
    }

    /// <summary>
    /// Only the base fields.
    /// </summary>
    public class IGCPSyncResearchunitBO : IGCPSyncBaseBO { }

    public class IGCPSyncCROBO : IGCPSyncBaseBO
    {
        public string AgreementFile { get; set; }
        public string QualificationsFile { get; set; }
    }

    /// <summary>
    /// Not derived from IGCPSyncCROBO, so it declares AgreementFile itself and has no
    /// QualificationsFile.
    /// </summary>
    public class IGCPSyncSMOBO : IGCPSyncBaseBO
    {
        public string AgreementFile { get; set; }
        public string IsExcellent { get; set; }
        public string HasProtocol { get; set; }
    }
}
