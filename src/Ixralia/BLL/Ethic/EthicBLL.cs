/*
 * Runs ethics-review workflows through the static Query, First, Execute, Store, Id and Tx helpers.
 * A template (EthicConfig) has ordered nodes, and each node has operates. NewFlow starts a flow
 * for a study at the template's first node. GoNext and GoPrev close the pending node (Status 0)
 * and append the next one, RevokeFlow reopens a user's latest finished node, and CloseFlow ends
 * both node and flow with Status 3. Progress records, meeting applications and review decisions
 * are kept beside the flows and are found by study, flow or flow node id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Ixralia.Common;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Util;
using Ixralia.Model.Common;
using Ixralia.Model.DO;
using Ixralia.Model.DO.Ethic;
using Ixralia.Model.VO.Ethic;
using static Ixralia.BLL.EthicDb;
using static Ixralia.DAL.SQLServerDAL;

namespace Ixralia.BLL
{
    /// <summary>伦理工作流模板</summary>
    public class EthicConfigBLL : BaseBLL<EthicConfigVO, EthicConfigBO>
    {
        public EthicConfigVO Get(EthicConfigBO bo) => Get(bo.Id);

        public override bool Save(EthicConfigBO bo)
        {
            // An existing record keeps its stored CreateTime. A new Id, or an Id with no stored
            // record, gets the current time, so editing a template does not reset its creation
            // time.
            bo.CreateTime = (string.IsNullOrEmpty(bo.Id) ? null : Get(bo.Id)?.CreateTime) ?? DateTime.Now;
            return base.Save(bo);
        }

        public List<EthicConfigVO> GetListIsOpen(EthicConfigBO bo)
        {
            // All open templates are returned unpaged. Only RowCount on the caller's PageInfo is
            // set, to the full count, so PageInfo must not be null.
            var list = Query<EthicConfigVO>("SELECT * FROM EthicConfig WHERE IsOpen = 1 ORDER BY rowid");
            bo.PageInfo.RowCount = list.Count;
            return list;
        }

        /// <summary>复制模板及其节点、操作项（操作项的去向改指新节点）</summary>
        public bool CopyConfigFlow(string configId)
        {
            var config = Get(configId);
            if (config == null)
                return false;
            var nodes = Query<EthicConfigNodeVO>("SELECT * FROM EthicConfigNode WHERE EthicConfigId = @configId", new { configId });
            var operates = Query<EthicConfigOperateVO>("SELECT * FROM EthicConfigOperate WHERE EthicConfigNodeId IN @ids", new { ids = nodes.Select(n => n.Id) });
            // Each old node id maps to a fresh one, so the copied nodes and the operates that name
            // them are rewired consistently.
            var map = nodes.ToDictionary(n => n.Id, n => Id());
            config.Id = Id();
            config.Name += " - 副本";
            config.CreateTime = DateTime.Now;
            dal.Save(config);
            nodes.ForEach(n => { n.Id = map[n.Id]; n.EthicConfigId = config.Id; Store(n); });
            // Each operate moves under its copied node. A NextNodeId that is one of this
            // template's nodes is redirected to the copy, and any other value is kept as is. A
            // null NextNodeId is looked up as an empty string because Dictionary.TryGetValue
            // throws on a null key, and it stays null when the lookup fails.
            operates.ForEach(o => { o.Id = Id(); o.EthicConfigNodeId = map[o.EthicConfigNodeId]; o.NextNodeId = map.TryGetValue(o.NextNodeId ?? "", out var next) ? next : o.NextNodeId; Store(o); });
            return true;
        }
    }

    public class EthicConfigNodeBLL : BaseBLL<EthicConfigNodeVO, EthicConfigNodeBO>
    {
        public EthicConfigNodeVO Get(EthicConfigNodeBO bo) => Get(bo.Id);

        public List<DataEntryVO> GetAllNodes() => GetEntryList(new EthicConfigNodeBO());

        /// <summary>The nodes of bo.EthicConfigId (else of node bo.Id's template) other than bo.Id</summary>
        public List<EthicConfigNodeVO> GetOtherNodeList(EthicConfigNodeBO bo)
        {
            // When bo.EthicConfigId is null, the template is taken from node bo.Id, and an empty
            // string is passed if bo.Id is also null. Node bo.Id itself is dropped from the
            // result, and nothing is dropped when bo.Id is null.
            return GetList(new EthicConfigNodeBO { EthicConfigId = bo.EthicConfigId ?? Get(bo.Id ?? "")?.EthicConfigId }).Where(n => n.Id != bo.Id).ToList();
        }
    }

    public class EthicConfigOperateBLL : BaseBLL<EthicConfigOperateVO, EthicConfigOperateBO>
    {
        public EthicConfigOperateVO Get(EthicConfigOperateBO bo) => Get(bo.Id);
    }

    /// <summary>伦理流程的流转：新建、提交、退回、撤回、结束</summary>
    public class EthicCoreBLL
    {
        internal static EthicFlowNodeVO Node(string id) => First<EthicFlowNodeVO>("SELECT * FROM EthicFlowNode WHERE Id = @id", new { id });

        /// <summary>按模板 Id 为项目 StudyId 新建流程：第一个节点待处理，并记一条伦理过程</summary>
        public bool NewFlow(EthicConfigBO bo)
        {
            var config = First<EthicConfigVO>("SELECT * FROM EthicConfig WHERE Id = @Id", bo);
            var first = First<EthicConfigNodeVO>("SELECT * FROM EthicConfigNode WHERE EthicConfigId = @Id ORDER BY SortIndex, rowid", bo);
            // Both lookups run before this check. The flow is refused when the template, its first
            // node (lowest SortIndex, then rowid) or the study id is missing.
            if (config == null || first == null || string.IsNullOrEmpty(bo.StudyId))
                return false;
            var flow = new EthicFlow { Id = Id(), StudyId = bo.StudyId, EthicConfigId = config.Id, Name = config.Name, CreateUserId = bo.Online.UserId, CreateTime = DateTime.Now };
            // The flow, its first node and the progress record are stored in this order, each only
            // if the previous Store returned true. The first node gets no previous node.
            return Store(flow) && AddNode(flow.Id, first.Id, first.Name, null)
                && Store(new EthicProgressVO { Id = Id(), StudyId = flow.StudyId, EthicFlowId = flow.Id, EthicConfigId = flow.EthicConfigId, Name = flow.Name, StartDate = flow.CreateTime });
        }

        private static bool AddNode(string flowId, string configNodeId, string name, string prevNodeId)
        {
            // PrevNodeId holds the flow node, not the template node, that led here, and GoPrev
            // follows it backwards.
            return Store(new EthicFlowNodeVO { Id = Id(), EthicFlowId = flowId, EthicConfigNodeId = configNodeId, Name = name, PrevNodeId = prevNodeId, CreateTime = DateTime.Now });
        }

        public EthicFlowNodeInfoVO GetFlowNodeInfo(EthicFlowNodeBO bo)
        {
            var node = Node(bo.Id);
            return node == null ? null : new EthicFlowNodeInfoVO { Node = node, OperateList = Query<EthicConfigOperateVO>("SELECT * FROM EthicConfigOperate WHERE EthicConfigNodeId = @EthicConfigNodeId ORDER BY SortIndex, rowid", node) };
        }

        /// <summary>完成待处理节点 Id，转到同一模板的节点 NextNodeId</summary>
        public bool GoNext(EthicFlowNextNodeBO bo)
        {
            var node = Node(bo.Id);
            // The join accepts NextNodeId only if it belongs to the same template as the node's
            // flow. When the node is missing, flowId is null and nothing matches, so the false
            // result keeps node from being dereferenced on the next line.
            var target = First<EthicConfigNodeVO>("SELECT n.* FROM EthicConfigNode n JOIN EthicFlow f ON f.EthicConfigId = n.EthicConfigId WHERE n.Id = @NextNodeId AND f.Id = @flowId", new { bo.NextNodeId, flowId = node?.EthicFlowId });
            return target != null && Move(node, EthicNodeStatus.Done, bo, target.Id, target.Name, node.Id);
        }

        /// <summary>退回上一节点；新节点沿用上一节点的来处，可继续退回</summary>
        public bool GoPrev(EthicFlowPrevNodeBO bo)
        {
            var node = Node(bo.Id);
            var prev = node?.PrevNodeId == null ? null : Node(node.PrevNodeId);
            // The new pending node reuses the previous node's template node and name but inherits
            // that node's own PrevNodeId, so returns chain back one step at a time. Example: with
            // flow nodes A → B → C and C pending, GoPrev on C adds B' whose previous node is A.
            // GoPrev on B' then adds A' whose previous node is null, and a further GoPrev returns
            // false.
            return prev != null && Move(node, EthicNodeStatus.Returned, bo, prev.EthicConfigNodeId, prev.Name, prev.PrevNodeId);
        }

        private static bool Move(EthicFlowNodeVO node, EthicNodeStatus status, EthicFlowPrevNodeBO bo, string configNodeId, string name, string prevNodeId)
        {
            // The update only hits a node that is still pending in a running flow. A second submit
            // or return of the same node therefore changes no row, returns false and adds no node.
            return Execute("UPDATE EthicFlowNode SET Status = @status, Remark = @Remark, UserId = @UserId, FinishTime = @now WHERE Id = @Id AND Status = 0 AND EthicFlowId IN (SELECT Id FROM EthicFlow WHERE Status = 0)",
                new { status, bo.Remark, bo.Online.UserId, now = DateTime.Now, node.Id }) > 0 && AddNode(node.EthicFlowId, configNodeId, name, prevNodeId);
        }

        /// <summary>撤回：本人最近处理的节点重新待处理，其后的待处理节点删除</summary>
        public bool RevokeFlow(string nodeId, OnlineInfo online)
        {
            var node = Node(nodeId);
            if (node == null || (node.Status != (int)EthicNodeStatus.Done && node.Status != (int)EthicNodeStatus.Returned) || node.UserId != online.UserId)
                return false;
            // The node must be the most recently finished one (Status 1 or 2) in its flow, ordered
            // by latest FinishTime and then by later rowid on ties.
            var last = First<string>("SELECT Id FROM EthicFlowNode WHERE EthicFlowId = @EthicFlowId AND Status IN (1, 2) ORDER BY FinishTime DESC, rowid DESC", node);
            // Inside one Tx, the pending nodes of the flow are deleted and this node is reset to
            // pending. Each statement must change a row, so a flow with no pending node, such as
            // one ended by CloseFlow, cannot be revoked. Remark and UserId keep their values.
            return last == nodeId && Tx((db, tx) => db.Execute("DELETE FROM EthicFlowNode WHERE EthicFlowId = @EthicFlowId AND Status = 0", node, tx) > 0
                && db.Execute("UPDATE EthicFlowNode SET Status = 0, FinishTime = NULL WHERE Id = @Id", node, tx) > 0);
        }

        /// <summary>在待处理节点结束流程</summary>
        public bool CloseFlow(string nodeId, OnlineInfo online)
        {
            var node = Node(nodeId);
            // The node is set to Status 3 only while it is pending, and the flow is set to 3 in
            // the same Tx. The caller's user id records who closed it.
            return node != null && Tx((db, tx) => db.Execute("UPDATE EthicFlowNode SET Status = 3, UserId = @UserId, FinishTime = @now WHERE Id = @nodeId AND Status = 0", new { online.UserId, now = DateTime.Now, nodeId }, tx) > 0
                && db.Execute("UPDATE EthicFlow SET Status = 3 WHERE Id = @EthicFlowId", node, tx) > 0);
        }
    }

    public class EthicFlowBLL
    {
        /// <summary>流程 Id 的信息、各节点（按发生先后）及模板节点</summary>
        public FlowNodesListVO GetFlowNodesList(BaseBO bo)
        {
            var flow = First<EthicFlow>("SELECT * FROM EthicFlow WHERE Id = @Id", new { bo.Id });
            return flow == null ? null : new FlowNodesListVO
            {
                Flow = flow,
                NodeList = Query<EthicFlowNodeVO>("SELECT * FROM EthicFlowNode WHERE EthicFlowId = @Id ORDER BY rowid", flow),
                ConfigNodeList = Query<EthicConfigNodeVO>("SELECT * FROM EthicConfigNode WHERE EthicConfigId = @EthicConfigId ORDER BY SortIndex, rowid", flow)
            };
        }

        /// <summary>节点 Id 所在流程的各节点</summary>
        public List<EthicFlowNodeVO> GetFlowNodesListBySelf(BaseBO bo)
        {
            // The subquery finds the node's flow. An unknown node id yields NULL there, which
            // matches no row, so the list is empty.
            return Query<EthicFlowNodeVO>("SELECT * FROM EthicFlowNode WHERE EthicFlowId = (SELECT EthicFlowId FROM EthicFlowNode WHERE Id = @Id) ORDER BY rowid", new { bo.Id });
        }
    }

    /// <summary>伦理过程、上会申请、伦理委员会列表与审查决定</summary>
    public class EthicProgressListBLL : BaseBLL<EthicProgressVO, EthicProgressBO>
    {
        /// <summary>
        /// The join on the pending node supplies the current node, and its columns stay null when
        /// no node is pending. There is one row per pending node, so several pending nodes repeat
        /// the progress. The trailing space lets callers append a WHERE clause.
        /// </summary>
        private const string ListSql = "SELECT p.*, s.Name AS StudyName, f.Status AS FlowStatus, n.Id AS CurrentNodeId, n.Name AS CurrentNodeName FROM EthicProgress p LEFT JOIN Study s ON s.Id = p.StudyId LEFT JOIN EthicFlow f ON f.Id = p.EthicFlowId LEFT JOIN EthicFlowNode n ON n.EthicFlowId = p.EthicFlowId AND n.Status = 0 ";
        private const string NodeSql = "SELECT n.Id AS NodeId, n.Name AS NodeName, n.Status, n.CreateTime, f.Id AS EthicFlowId, f.StudyId, f.Name AS ConfigName, s.Name AS StudyName, " +
            "(SELECT Id FROM EthicProgress WHERE EthicFlowId = f.Id) AS EthicProgressId FROM EthicFlowNode n JOIN EthicFlow f ON f.Id = n.EthicFlowId LEFT JOIN Study s ON s.Id = f.StudyId ";

        /// <summary>保存伦理过程；修改时未给的字段保持原值</summary>
        public bool saveEthicProgress(EthicProgressBO bo)
        {
            var old = string.IsNullOrEmpty(bo.Id) ? null : Get(bo.Id);
            // On update, fields left null keep their stored values, and StudyId is always taken
            // from the stored record, so a progress cannot move to another study. A new or unknown
            // Id is saved as given.
            if (old != null)
            {
                bo.EthicFlowId = bo.EthicFlowId ?? old.EthicFlowId;
                bo.EthicConfigId = bo.EthicConfigId ?? old.EthicConfigId;
                bo.Name = bo.Name ?? old.Name;
                bo.StartDate = bo.StartDate ?? old.StartDate;
                bo.PassDate = bo.PassDate ?? old.PassDate;
                bo.SuperviseDate = bo.SuperviseDate ?? old.SuperviseDate;
                bo.Remark = bo.Remark ?? old.Remark;
                bo.StudyId = old.StudyId;
            }
            return Save(bo);
        }

        public List<EthicProgressListVO> getEthicProgressList(EthicProgressBO bo)
        {
            return Query<EthicProgressListVO>(ListSql + "WHERE p.StudyId = @StudyId AND (@EthicFlowId IS NULL OR p.EthicFlowId = @EthicFlowId) ORDER BY p.rowid", new { bo.StudyId, bo.EthicFlowId });
        }

        /// <summary>删除 Id 的，无 Id 时删除项目下流程或模板相符的伦理过程</summary>
        public bool DelEthicProgressList(EthicProgressBO bo)
        {
            if (!string.IsNullOrEmpty(bo.Id))
                return Execute("DELETE FROM EthicProgress WHERE Id = @Id", new { bo.Id }) > 0;
            // Without an Id, at least one of flow id or template id is required, so a call with
            // neither deletes nothing rather than every progress of the study. Whichever of the
            // two is null is not used as a filter.
            return (bo.EthicFlowId ?? bo.EthicConfigId) != null && Execute("DELETE FROM EthicProgress WHERE StudyId = @StudyId AND (@EthicFlowId IS NULL OR EthicFlowId = @EthicFlowId) AND (@EthicConfigId IS NULL OR EthicConfigId = @EthicConfigId)",
                new { bo.StudyId, bo.EthicFlowId, bo.EthicConfigId }) > 0;
        }

        public List<EthicProgressTemplateListVO> getEthicProgressTemplateList(string studyId)
        {
            return Query<EthicProgressTemplateListVO>("SELECT c.Id, c.Name, p.EthicFlowId FROM EthicProgress p JOIN EthicConfig c ON c.Id = p.EthicConfigId WHERE p.StudyId = @studyId ORDER BY p.rowid", new { studyId });
        }

        /// <summary>进行中流程的待处理节点中，需上会且尚未排入会议的</summary>
        public List<EthicMeetingWaitListVO> getEthicMeetingWaitList(OnlineInfo online)
        {
            // A node is waiting for a meeting when it is pending in a running flow, its template
            // node has IsMeeting set, and no MeetingEthic row refers to it yet. The oldest node
            // comes first.
            return Query<EthicMeetingWaitListVO>(NodeSql + "JOIN EthicConfigNode c ON c.Id = n.EthicConfigNodeId WHERE n.Status = 0 AND f.Status = 0 AND c.IsMeeting = 1 " +
                "AND n.Id NOT IN (SELECT EthicFlowNodeId FROM MeetingEthic WHERE EthicFlowNodeId IS NOT NULL) ORDER BY n.CreateTime");
        }

        public EthicProgressNodeVO GetEthicMeetingNode(string id) => First<EthicProgressNodeVO>(NodeSql + "WHERE n.Id = @id", new { id });

        /// <summary>为流程节点提交上会申请</summary>
        public bool saveEthicMeeting(EthicMeetingBO bo)
        {
            var vo = ObjectHelper.AutoMapping<EthicMeetingInfo>(bo);
            vo.Id = vo.Id ?? Id();
            vo.UserId = bo.Online.UserId;
            vo.CreateTime = DateTime.Now;
            // A caller-given Id is kept. The application is stored only when its flow node exists.
            return EthicCoreBLL.Node(bo.EthicFlowNodeId) != null && Store(vo);
        }

        /// <summary>设置申请（Id 或流程节点的最新一条）的会议类型</summary>
        public bool SaveEthicMeetingType(EthicMeetingBO bo)
        {
            // Id, or failing that the flow node id, goes into one parameter that
            // GetEthicMeetingInfo matches against both columns, newest rowid first, so either id
            // finds the latest application.
            var vo = GetEthicMeetingInfo(new BaseBO { Id = bo.Id ?? bo.EthicFlowNodeId });
            return vo != null && Execute("UPDATE EthicMeetingInfo SET MeetingType = @MeetingType WHERE Id = @Id", new { bo.MeetingType, vo.Id }) > 0;
        }

        public EthicMeetingInfo GetEthicMeetingInfo(BaseBO bo) => First<EthicMeetingInfo>("SELECT * FROM EthicMeetingInfo WHERE Id = @Id OR EthicFlowNodeId = @Id ORDER BY rowid DESC", new { bo.Id });

        /// <summary>伦理过程（项目 StudyId 的，有时），关键字查项目名与过程名，分页</summary>
        public List<EthicProgressListVO> GetStudyEthicList(StudyEthicListBO bo)
        {
            string keyword = string.IsNullOrEmpty(bo.PageInfo.Keyword) ? null : "%" + bo.PageInfo.Keyword + "%";
            // The keyword is wrapped in % for a contains match, and an empty keyword becomes null,
            // which turns that filter off. With a null StudyId, IFNULL compares p.StudyId with
            // itself, which keeps every progress whose StudyId is not null. With StudyId S1, only
            // S1's progresses are kept.
            return Query<EthicProgressListVO>(ListSql + "WHERE IFNULL(@StudyId, p.StudyId) = p.StudyId AND (@keyword IS NULL OR s.Name LIKE @keyword OR p.Name LIKE @keyword) ORDER BY p.rowid",
                new { StudyId = string.IsNullOrEmpty(bo.StudyId) ? null : bo.StudyId, keyword }).Page(bo.PageInfo);
        }

        /// <summary>记一条审查决定</summary>
        public bool EthicFinish(EthicFinishBO bo)
        {
            // A decision must refer to a progress, a flow node or both. Each call adds a new row,
            // and GetEthicFinish returns the newest one.
            return (bo.EthicProgressId ?? bo.EthicFlowNodeId) != null && Store(new EthicFinishVO { Id = Id(), EthicProgressId = bo.EthicProgressId, EthicFlowNodeId = bo.EthicFlowNodeId, Decision = bo.Decision, Opinion = bo.Opinion, UserId = bo.Online.UserId, CreateTime = DateTime.Now });
        }

        /// <summary>伦理过程或流程节点 id 的最新审查决定</summary>
        public EthicFinishVO GetEthicFinish(string id) => First<EthicFinishVO>("SELECT * FROM EthicFinish WHERE EthicProgressId = @id OR EthicFlowNodeId = @id ORDER BY CreateTime DESC, rowid DESC", new { id });
    }
}
