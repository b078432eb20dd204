using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Ixralia.DAL;
using Ixralia.DAL.Base;
using Ixralia.Model.BO;
using Ixralia.Model.DO;
using Ixralia.Model.DO.Ethic;
using Ixralia.Model.VO.Ethic;

namespace Ixralia.BLL
{
    /// <summary>伦理工作流模板</summary>
    public class EthicConfigBLL : BaseBLL<EthicConfigVO, EthicConfigBO>
    {
        public EthicConfigVO Get(EthicConfigBO bo) => Get(bo.Id);

        public override bool Save(EthicConfigBO bo)
        {
            bo.CreateTime = (string.IsNullOrEmpty(bo.Id) ? null : Get(bo.Id)?.CreateTime) ?? DateTime.Now;
            return base.Save(bo);
        }

        /// <summary>启用的模板</summary>
        public List<EthicConfigVO> GetListIsOpen(EthicConfigBO bo)
        {
            using (var db = SQLServerDAL.Open())
            {
                var list = db.Query<EthicConfigVO>("SELECT * FROM EthicConfig WHERE IsOpen = 1 ORDER BY rowid").ToList();
                bo.PageInfo.RowCount = list.Count;
                return list;
            }
        }

        /// <summary>复制模板及其节点、操作项（操作项的去向改指新节点）</summary>
        public bool CopyConfigFlow(string configId)
        {
            var config = Get(configId);
            if (config == null)
                return false;
            using (var db = SQLServerDAL.Open())
            using (var tx = db.BeginTransaction())
            {
                var nodes = db.Query<EthicConfigNodeVO>("SELECT * FROM EthicConfigNode WHERE EthicConfigId = @configId", new { configId }, tx).ToList();
                var operates = db.Query<EthicConfigOperateVO>("SELECT * FROM EthicConfigOperate WHERE EthicConfigNodeId IN @ids", new { ids = nodes.Select(n => n.Id) }, tx).ToList();
                var map = nodes.ToDictionary(n => n.Id, n => Guid.NewGuid().ToString());
                config.Id = Guid.NewGuid().ToString();
                config.Name += " - 副本";
                config.CreateTime = DateTime.Now;
                db.Execute("INSERT INTO EthicConfig (Id, Name, IsOpen, Remark, CreateTime) VALUES (@Id, @Name, @IsOpen, @Remark, @CreateTime)", config, tx);
                foreach (var n in nodes)
                {
                    n.Id = map[n.Id];
                    n.EthicConfigId = config.Id;
                }
                db.Execute("INSERT INTO EthicConfigNode (Id, EthicConfigId, Name, SortIndex, IsMeeting, Remark) VALUES (@Id, @EthicConfigId, @Name, @SortIndex, @IsMeeting, @Remark)", nodes, tx);
                foreach (var o in operates)
                {
                    o.Id = Guid.NewGuid().ToString();
                    o.EthicConfigNodeId = map[o.EthicConfigNodeId];
                    o.NextNodeId = o.NextNodeId != null && map.ContainsKey(o.NextNodeId) ? map[o.NextNodeId] : o.NextNodeId;
                }
                db.Execute("INSERT INTO EthicConfigOperate (Id, EthicConfigNodeId, Name, NextNodeId, SortIndex) VALUES (@Id, @EthicConfigNodeId, @Name, @NextNodeId, @SortIndex)", operates, tx);
                tx.Commit();
                return true;
            }
        }
    }

    /// <summary>模板节点</summary>
    public class EthicConfigNodeBLL : BaseBLL<EthicConfigNodeVO, EthicConfigNodeBO>
    {
        public EthicConfigNodeVO Get(EthicConfigNodeBO bo) => Get(bo.Id);
    }

    /// <summary>节点操作项</summary>
    public class EthicConfigOperateBLL : BaseBLL<EthicConfigOperateVO, EthicConfigOperateBO>
    {
        public EthicConfigOperateVO Get(EthicConfigOperateBO bo) => Get(bo.Id);
    }

    /// <summary>伦理流程的流转：新建、提交、退回、撤回、结束</summary>
    public class EthicCoreBLL
    {
        private const string InsertNode = "INSERT INTO EthicFlowNode (Id, EthicFlowId, EthicConfigNodeId, Name, Status, PrevNodeId, CreateTime) VALUES (@Id, @EthicFlowId, @EthicConfigNodeId, @Name, 0, @PrevNodeId, @CreateTime)";

        internal static EthicFlowNodeVO Node(IDbConnection db, string id, IDbTransaction tx = null)
        {
            return db.QueryFirstOrDefault<EthicFlowNodeVO>("SELECT * FROM EthicFlowNode WHERE Id = @id", new { id }, tx);
        }

        /// <summary>按模板 Id 为项目 StudyId 新建流程：第一个节点待处理，并记一条伦理过程</summary>
        public bool NewFlow(EthicConfigBO bo)
        {
            using (var db = SQLServerDAL.Open())
            {
                var config = db.QueryFirstOrDefault<EthicConfigVO>("SELECT * FROM EthicConfig WHERE Id = @Id", new { bo.Id });
                var first = db.QueryFirstOrDefault<EthicConfigNodeVO>("SELECT * FROM EthicConfigNode WHERE EthicConfigId = @Id ORDER BY SortIndex, rowid", new { bo.Id });
                if (config == null || first == null || string.IsNullOrEmpty(bo.StudyId))
                    return false;
                using (var tx = db.BeginTransaction())
                {
                    var flow = new EthicFlow { Id = Guid.NewGuid().ToString(), StudyId = bo.StudyId, EthicConfigId = config.Id, Name = config.Name, CreateUserId = bo.Online.UserId, CreateTime = DateTime.Now };
                    db.Execute("INSERT INTO EthicFlow (Id, StudyId, EthicConfigId, Name, Status, CreateUserId, CreateTime) VALUES (@Id, @StudyId, @EthicConfigId, @Name, 0, @CreateUserId, @CreateTime)", flow, tx);
                    db.Execute(InsertNode, new { Id = Guid.NewGuid().ToString(), EthicFlowId = flow.Id, EthicConfigNodeId = first.Id, first.Name, PrevNodeId = (string)null, flow.CreateTime }, tx);
                    db.Execute("INSERT INTO EthicProgress (Id, StudyId, EthicFlowId, EthicConfigId, Name, StartDate) VALUES (@Id, @StudyId, @EthicFlowId, @EthicConfigId, @Name, @StartDate)",
                        new { Id = Guid.NewGuid().ToString(), flow.StudyId, EthicFlowId = flow.Id, flow.EthicConfigId, flow.Name, StartDate = flow.CreateTime }, tx);
                    tx.Commit();
                    return true;
                }
            }
        }

        /// <summary>流程节点及其模板节点的操作项</summary>
        public EthicFlowNodeInfoVO GetFlowNodeInfo(EthicFlowNodeBO bo)
        {
            using (var db = SQLServerDAL.Open())
            {
                var node = Node(db, bo.Id);
                if (node == null)
                    return null;
                var operates = db.Query<EthicConfigOperateVO>("SELECT * FROM EthicConfigOperate WHERE EthicConfigNodeId = @EthicConfigNodeId ORDER BY SortIndex, rowid", node).ToList();
                return new EthicFlowNodeInfoVO { Node = node, OperateList = operates };
            }
        }

        /// <summary>完成待处理节点 Id，转到同一模板的节点 NextNodeId</summary>
        public bool GoNext(EthicFlowNextNodeBO bo)
        {
            using (var db = SQLServerDAL.Open())
            {
                var node = Node(db, bo.Id);
                var target = db.QueryFirstOrDefault<EthicConfigNodeVO>("SELECT n.* FROM EthicConfigNode n JOIN EthicFlow f ON f.EthicConfigId = n.EthicConfigId WHERE n.Id = @NextNodeId AND f.Id = @flowId",
                    new { bo.NextNodeId, flowId = node?.EthicFlowId });
                return node != null && target != null && Move(db, node, EthicNodeStatus.Done, bo, target.Id, target.Name, node.Id);
            }
        }

        /// <summary>退回：待处理节点 Id 退回到上一节点（新节点沿用上一节点的来处，可继续退回）</summary>
        public bool GoPrev(EthicFlowPrevNodeBO bo)
        {
            using (var db = SQLServerDAL.Open())
            {
                var node = Node(db, bo.Id);
                var prev = node?.PrevNodeId == null ? null : Node(db, node.PrevNodeId);
                return prev != null && Move(db, node, EthicNodeStatus.Returned, bo, prev.EthicConfigNodeId, prev.Name, prev.PrevNodeId);
            }
        }

        private static bool Move(IDbConnection db, EthicFlowNodeVO node, EthicNodeStatus status, EthicFlowPrevNodeBO bo, string configNodeId, string name, string prevNodeId)
        {
            using (var tx = db.BeginTransaction())
            {
                int done = db.Execute("UPDATE EthicFlowNode SET Status = @status, Remark = @Remark, UserId = @UserId, FinishTime = @now WHERE Id = @Id AND Status = 0 AND EthicFlowId IN (SELECT Id FROM EthicFlow WHERE Status = 0)",
                    new { status = (int)status, bo.Remark, bo.Online.UserId, now = DateTime.Now, node.Id }, tx);
                if (done == 0)
                    return false;
                db.Execute(InsertNode, new { Id = Guid.NewGuid().ToString(), node.EthicFlowId, EthicConfigNodeId = configNodeId, Name = name, PrevNodeId = prevNodeId, CreateTime = DateTime.Now }, tx);
                tx.Commit();
                return true;
            }
        }

        /// <summary>撤回：本人最近处理的节点 nodeId 重新待处理，其后新生的待处理节点删除</summary>
        public bool RevokeFlow(string nodeId, OnlineInfo online)
        {
            using (var db = SQLServerDAL.Open())
            {
                var node = Node(db, nodeId);
                if (node == null || node.Status == (int)EthicNodeStatus.Pending || node.Status == (int)EthicNodeStatus.Closed || node.UserId != online.UserId)
                    return false;
                var last = db.QueryFirstOrDefault<string>("SELECT Id FROM EthicFlowNode WHERE EthicFlowId = @EthicFlowId AND Status IN (1, 2) ORDER BY FinishTime DESC, rowid DESC", node);
                var pending = db.QueryFirstOrDefault<EthicFlowNodeVO>("SELECT * FROM EthicFlowNode WHERE EthicFlowId = @EthicFlowId AND Status = 0", node);
                if (last != nodeId || pending == null)
                    return false;
                using (var tx = db.BeginTransaction())
                {
                    db.Execute("DELETE FROM EthicFlowNode WHERE Id = @Id", pending, tx);
                    db.Execute("UPDATE EthicFlowNode SET Status = 0, FinishTime = NULL WHERE Id = @Id", node, tx);
                    tx.Commit();
                    return true;
                }
            }
        }

        /// <summary>在待处理节点 nodeId 处结束流程</summary>
        public bool CloseFlow(string nodeId, OnlineInfo online)
        {
            using (var db = SQLServerDAL.Open())
            using (var tx = db.BeginTransaction())
            {
                var node = Node(db, nodeId, tx);
                if (node == null || node.Status != (int)EthicNodeStatus.Pending)
                    return false;
                db.Execute("UPDATE EthicFlowNode SET Status = 3, UserId = @UserId, FinishTime = @now WHERE Id = @Id", new { online.UserId, now = DateTime.Now, node.Id }, tx);
                db.Execute("UPDATE EthicFlow SET Status = 3 WHERE Id = @EthicFlowId", node, tx);
                tx.Commit();
                return true;
            }
        }
    }

    /// <summary>流程的节点</summary>
    public class EthicFlowBLL
    {
        /// <summary>流程 Id 的信息、各节点（按发生先后）及模板节点</summary>
        public FlowNodesListVO GetFlowNodesList(BaseBO bo)
        {
            using (var db = SQLServerDAL.Open())
            {
                var flow = db.QueryFirstOrDefault<EthicFlow>("SELECT * FROM EthicFlow WHERE Id = @Id", new { bo.Id });
                if (flow == null)
                    return null;
                return new FlowNodesListVO
                {
                    Flow = flow,
                    NodeList = db.Query<EthicFlowNodeVO>("SELECT * FROM EthicFlowNode WHERE EthicFlowId = @Id ORDER BY rowid", flow).ToList(),
                    ConfigNodeList = db.Query<EthicConfigNodeVO>("SELECT * FROM EthicConfigNode WHERE EthicConfigId = @EthicConfigId ORDER BY SortIndex, rowid", flow).ToList()
                };
            }
        }

        /// <summary>节点 Id 所在流程的各节点</summary>
        public List<EthicFlowNodeVO> GetFlowNodesListBySelf(BaseBO bo)
        {
            using (var db = SQLServerDAL.Open())
                return db.Query<EthicFlowNodeVO>("SELECT * FROM EthicFlowNode WHERE EthicFlowId = (SELECT EthicFlowId FROM EthicFlowNode WHERE Id = @Id) ORDER BY rowid", new { bo.Id }).ToList();
        }
    }

    /// <summary>伦理过程、上会、伦理委员会列表与审查决定</summary>
    public class EthicProgressListBLL : BaseBLL<EthicProgressVO, EthicProgressBO>
    {
        private const string ListSql = "SELECT p.*, s.Name AS StudyName, f.Status AS FlowStatus, n.Id AS CurrentNodeId, n.Name AS CurrentNodeName FROM EthicProgress p " +
            "LEFT JOIN Study s ON s.Id = p.StudyId LEFT JOIN EthicFlow f ON f.Id = p.EthicFlowId LEFT JOIN EthicFlowNode n ON n.EthicFlowId = p.EthicFlowId AND n.Status = 0 ";
        private const string NodeSql = "SELECT n.Id AS NodeId, n.Name AS NodeName, n.Status, n.CreateTime, f.Id AS EthicFlowId, f.StudyId, f.Name AS ConfigName, s.Name AS StudyName, " +
            "(SELECT Id FROM EthicProgress WHERE EthicFlowId = f.Id) AS EthicProgressId FROM EthicFlowNode n JOIN EthicFlow f ON f.Id = n.EthicFlowId LEFT JOIN Study s ON s.Id = f.StudyId ";
        private readonly BaseDAL<EthicMeetingInfo> meetingDal = new BaseDAL<EthicMeetingInfo>();

        /// <summary>保存伦理过程；修改时未给的字段保持原值</summary>
        public bool saveEthicProgress(EthicProgressBO bo)
        {
            var old = string.IsNullOrEmpty(bo.Id) ? null : Get(bo.Id);
            if (old != null)
            {
                bo.EthicFlowId = bo.EthicFlowId ?? old.EthicFlowId;
                bo.EthicConfigId = bo.EthicConfigId ?? old.EthicConfigId;
                bo.Name = bo.Name ?? old.Name;
                bo.StartDate = bo.StartDate ?? old.StartDate;
                bo.PassDate = bo.PassDate ?? old.PassDate;
                bo.SuperviseDate = bo.SuperviseDate ?? old.SuperviseDate;
                bo.StudyId = old.StudyId;
            }
            return Save(bo);
        }

        /// <summary>项目的伦理过程，各带流程状态与当前节点</summary>
        public List<EthicProgressListVO> getEthicProgressList(EthicProgressBO bo)
        {
            using (var db = SQLServerDAL.Open())
                return db.Query<EthicProgressListVO>(ListSql + "WHERE p.StudyId = @StudyId AND (@EthicFlowId IS NULL OR p.EthicFlowId = @EthicFlowId) ORDER BY p.rowid", new { bo.StudyId, bo.EthicFlowId }).ToList();
        }

        /// <summary>删除 Id 的伦理过程，无 Id 时删除项目下流程或模板相符的</summary>
        public bool DelEthicProgressList(EthicProgressBO bo)
        {
            using (var db = SQLServerDAL.Open())
            {
                if (!string.IsNullOrEmpty(bo.Id))
                    return db.Execute("DELETE FROM EthicProgress WHERE Id = @Id", new { bo.Id }) > 0;
                if (bo.EthicFlowId == null && bo.EthicConfigId == null)
                    return false;
                return db.Execute("DELETE FROM EthicProgress WHERE StudyId = @StudyId AND (@EthicFlowId IS NULL OR EthicFlowId = @EthicFlowId) AND (@EthicConfigId IS NULL OR EthicConfigId = @EthicConfigId)",
                    new { bo.StudyId, bo.EthicFlowId, bo.EthicConfigId }) > 0;
            }
        }

        /// <summary>项目用过的模板</summary>
        public List<EthicProgressTemplateListVO> getEthicProgressTemplateList(string studyId)
        {
            using (var db = SQLServerDAL.Open())
                return db.Query<EthicProgressTemplateListVO>("SELECT c.Id, c.Name, p.EthicFlowId FROM EthicProgress p JOIN EthicConfig c ON c.Id = p.EthicConfigId WHERE p.StudyId = @studyId ORDER BY p.rowid", new { studyId }).ToList();
        }

        /// <summary>进行中流程的待处理节点中，需上会且尚未排入会议的</summary>
        public List<EthicMeetingWaitListVO> getEthicMeetingWaitList(OnlineInfo online)
        {
            using (var db = SQLServerDAL.Open())
                return db.Query<EthicMeetingWaitListVO>(NodeSql + "JOIN EthicConfigNode c ON c.Id = n.EthicConfigNodeId WHERE n.Status = 0 AND f.Status = 0 AND c.IsMeeting = 1 " +
                    "AND n.Id NOT IN (SELECT EthicFlowNodeId FROM MeetingEthic WHERE EthicFlowNodeId IS NOT NULL) ORDER BY n.CreateTime").ToList();
        }

        public EthicProgressNodeVO GetEthicMeetingNode(string id)
        {
            using (var db = SQLServerDAL.Open())
                return db.QueryFirstOrDefault<EthicProgressNodeVO>(NodeSql + "WHERE n.Id = @id", new { id });
        }

        /// <summary>为流程节点提交上会申请</summary>
        public bool saveEthicMeeting(EthicMeetingBO bo)
        {
            using (var db = SQLServerDAL.Open())
                if (EthicCoreBLL.Node(db, bo.EthicFlowNodeId) == null)
                    return false;
            var vo = Model(bo);
            vo.UserId = bo.Online.UserId;
            vo.CreateTime = DateTime.Now;
            return meetingDal.Save(vo) > 0;
        }

        /// <summary>设置申请（Id 或流程节点的最新一条）的会议类型</summary>
        public bool SaveEthicMeetingType(EthicMeetingBO bo)
        {
            var vo = GetEthicMeetingInfo(new BaseBO { Id = bo.Id ?? bo.EthicFlowNodeId });
            if (vo == null)
                return false;
            using (var db = SQLServerDAL.Open())
                return db.Execute("UPDATE EthicMeetingInfo SET MeetingType = @MeetingType WHERE Id = @Id", new { bo.MeetingType, vo.Id }) > 0;
        }

        public EthicMeetingInfo GetEthicMeetingInfo(BaseBO bo)
        {
            using (var db = SQLServerDAL.Open())
                return db.QueryFirstOrDefault<EthicMeetingInfo>("SELECT * FROM EthicMeetingInfo WHERE Id = @Id OR EthicFlowNodeId = @Id ORDER BY rowid DESC", new { bo.Id });
        }

        /// <summary>伦理过程（项目 StudyId 的，有时），关键字查项目名与过程名，分页</summary>
        public List<EthicProgressListVO> GetStudyEthicList(StudyEthicListBO bo)
        {
            var page = bo.PageInfo;
            string where = "WHERE (@StudyId IS NULL OR p.StudyId = @StudyId) AND (@kw IS NULL OR s.Name LIKE @kw OR p.Name LIKE @kw) ";
            var args = new { StudyId = string.IsNullOrEmpty(bo.StudyId) ? null : bo.StudyId, kw = string.IsNullOrEmpty(page.Keyword) ? null : "%" + page.Keyword + "%", size = page.PageSize > 0 ? page.PageSize : -1, offset = page.PageSize > 0 ? (Math.Max(page.PageIndex, 1) - 1) * page.PageSize : 0 };
            using (var db = SQLServerDAL.Open())
            {
                page.RowCount = db.ExecuteScalar<int>("SELECT COUNT(*) FROM EthicProgress p LEFT JOIN Study s ON s.Id = p.StudyId " + where, args);
                return db.Query<EthicProgressListVO>(ListSql + where + "ORDER BY p.rowid LIMIT @size OFFSET @offset", args).ToList();
            }
        }

        /// <summary>记一条审查决定</summary>
        public bool EthicFinish(EthicFinishBO bo)
        {
            if (string.IsNullOrEmpty(bo.EthicProgressId) && string.IsNullOrEmpty(bo.EthicFlowNodeId))
                return false;
            var vo = new EthicFinishVO { Id = Guid.NewGuid().ToString(), EthicProgressId = bo.EthicProgressId, EthicFlowNodeId = bo.EthicFlowNodeId, Decision = bo.Decision, Opinion = bo.Opinion, UserId = bo.Online.UserId, CreateTime = DateTime.Now };
            return new BaseDAL<EthicFinishVO>().Save(vo) > 0;
        }

        /// <summary>伦理过程或流程节点 id 的最新审查决定</summary>
        public EthicFinishVO GetEthicFinish(string id)
        {
            using (var db = SQLServerDAL.Open())
                return db.QueryFirstOrDefault<EthicFinishVO>("SELECT * FROM EthicFinish WHERE EthicProgressId = @id OR EthicFlowNodeId = @id ORDER BY CreateTime DESC, rowid DESC", new { id });
        }

        private static EthicMeetingInfo Model(EthicMeetingBO bo)
        {
            var vo = Ixralia.Common.ObjectHelper.AutoMapping<EthicMeetingInfo>(bo);
            vo.Id = string.IsNullOrEmpty(vo.Id) ? Guid.NewGuid().ToString() : vo.Id;
            return vo;
        }
    }
}
