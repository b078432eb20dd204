/*
 * Shapes for milestone events and their dates, spread over five namespaces that all use the
 * MilepostStatus enum. The file-level using of Ixralia.Model.DO is what lets the VO.Ethic,
 * BO.EntityExt and other namespaces name MilepostStatus without qualifying it.
 * MilepostEventRequest adds nothing to MilepostEventVO, so the request and the view carry the same
 * members.
 */
using System;
using System.Collections.Generic;
using Ixralia.Model.DO;

namespace Ixralia.Model.DO
{
    /// <summary>里程碑事件状态</summary>
    public enum MilepostStatus
    {
        /// <summary>
        /// Because Planned is 0, the enum default, any status left unset reads as Planned.
        /// </summary>
        Planned = 0,
        Reached = 1
    }
}

namespace Ixralia.Model.DO.Milepost
{
    /// <summary>里程碑事件</summary>
    public class MilepostEventVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string Name { get; set; }
        public DateTime? EventDate { get; set; }
        public MilepostStatus Status { get; set; }
        public string Remark { get; set; }
    }
}

namespace Ixralia.Model.VO.Ethic
{
    /// <summary>项目的里程碑事件日期（如伦理批准日）</summary>
    public class MilepostDateVO
    {
        public string StudyId { get; set; }
        public string EventId { get; set; }
        public string Name { get; set; }
        public DateTime? EventDate { get; set; }
        public MilepostStatus Status { get; set; }
    }
}

namespace Ixralia.Model.BO.EntityExt
{
    public class MilepostEventBO : BO.BaseBO
    {
        public string Name { get; set; }
        public DateTime? EventDate { get; set; }
        public MilepostStatus Status { get; set; }
        public string Remark { get; set; }
    }
}

namespace Ixralia.Model.QO.Sys
{
    /// <summary>几个项目的里程碑日期查询</summary>
    public class MilepostDateRequest
    {
        public List<string> StudyIdList { get; set; } = new List<string>();
    }
}

namespace Ixralia.Model.IMPORT
{
    /// <summary>里程碑事件（创建或修改）</summary>
    public class MilepostEventRequest : DO.Milepost.MilepostEventVO { }
}
