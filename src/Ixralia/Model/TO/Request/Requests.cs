using Ixralia.Model.VO;
using Ixralia.Model.VO.Quality;

namespace Ixralia.Model.TO.Request
{
    /// <summary>Paged list query</summary>
    public class ListRequest
    {
        /// <summary>Searched in the name</summary>
        public string Keyword { get; set; }
        /// <summary>Page number, from 1</summary>
        public int PageIndex { get; set; }
        /// <summary>Rows per page; 0 gives all rows</summary>
        public int PageSize { get; set; }
    }

    /// <summary>项目质控配置</summary>
    public class QualityConfigRequest : QualityConfigVO { }

    /// <summary>质控任务</summary>
    public class QualityTaskRequest : QualityTaskVO { }

    /// <summary>质控监查点</summary>
    public class QualityMonitorRequest : QualityMonitorVO { }

    /// <summary>质控监查点列表查询</summary>
    public class QualityMoitorListRequest : ListRequest
    {
        /// <summary>质控任务Id</summary>
        public string QualityTaskId { get; set; }
    }

    /// <summary>受试者访视</summary>
    public class GCPSubjectVisitRequest : GCPSubjectVisitVO { }
}
