/*
 * Keeps the approval flows of reports. Templates of ordered nodes and users are configured through
 * the FlowConfig classes, and FlowBLL.SaveNew copies a template, or a given user list grouped by
 * SortIndex, into a running Flow with FlowNode and FlowNodeUser rows. FlowEngine holds the shared
 * SQL: it finds a report's latest flow and a user's pending step, starts a node, and moves to the
 * next node once no user of the current one is None or Pending. Pass, PassAll, Reject,
 * TransferUser, CancelFlow and UpdateStatus change those rows, and each writes a FlowLog entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Ixralia.Common;
using Ixralia.DAL;
using Ixralia.DAL.Base;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Flow;
using Ixralia.Model.DO;
using Ixralia.Model.Enum;
using Ixralia.Model.VO.Flow;

namespace Ixralia.BLL
{
    /// <summary>报告流程短信提醒配置</summary>
    public class FlowRemindBLL : BaseBLL<FlowRemindVO, FlowRemindBO> { }

    /// <summary>流程频道</summary>
    public class FlowCategoryBLL : BaseBLL<FlowCategoryVO, FlowCategoryBO>
    {
        public bool SaveOrUpdate(FlowCategoryBO bo) => Save(bo);

        public bool Delete(BaseBO bo) => SoftDelete(bo.Id);

        /// <summary>The category and template settings of the data's latest flow (empty when it has none)</summary>
        public FlowConfigVO GetTemplateByDataId(string dataId)
        {
            // Picks the report's flow with the highest rowid. IFNULL turns a missing template's
            // IsAuto and FlowDivide into 0, and a report with no flow at all gets an empty
            // FlowConfigVO rather than null.
            return SQLServerDAL.First<FlowConfigVO>("SELECT c.Id, f.CategoryId, c.Name, IFNULL(c.IsAuto, 0) IsAuto, IFNULL(c.FlowDivide, 0) FlowDivide FROM Flow f LEFT JOIN FlowConfig c ON c.Id = f.TemplateId WHERE f.ReportId = @dataId ORDER BY f.rowid DESC LIMIT 1", new { dataId })
                ?? new FlowConfigVO();
        }
    }

    /// <summary>流程模板</summary>
    public class FlowConfigBLL : BaseBLL<FlowConfigVO, FlowConfigBO>
    {
        public FlowConfigReturnVO SaveOrUpdateReturnVO(FlowConfigBO bo)
        {
            // Null when Save reports failure; otherwise only the id and name of bo are returned.
            return Save(bo) ? new FlowConfigReturnVO { Id = bo.Id, Name = bo.Name } : null;
        }

        public List<FlowConfigVO> GetAllListByCategoryId(FlowConfigListBO bo)
        {
            // Any PageInfo the caller set is replaced by one built from the flat keyword and
            // paging fields.
            bo.PageInfo = new PageInfo { Keyword = bo.Keyword, PageIndex = bo.PageIndex, PageSize = bo.PageSize };
            return GetList(bo);
        }
    }

    /// <summary>流程模板节点</summary>
    public class FlowConfigNodeBLL : BaseBLL<FlowConfigNodeVO, FlowConfigNodeBO>
    {
        public override bool Save(FlowConfigNodeBO bo)
        {
            // bo.Online is required; the creator is always set to the signed-in user, whatever bo
            // carried.
            bo.CreateUserId = bo.Online.UserId;
            return base.Save(bo);
        }

        /// <summary>Deletes the node with its users</summary>
        public override bool Delete(string id)
        {
            // The node's users are deleted first, so no FlowConfigNodeUser row is left naming the
            // removed node.
            SQLServerDAL.Execute("DELETE FROM FlowConfigNodeUser WHERE NodeId = @id", new { id });
            return base.Delete(id);
        }

        public List<FlowConfigNodeVO> GetList(string templateId, OnlineInfo online)
        {
            // A null template id gives an empty list without querying.
            return templateId == null ? new List<FlowConfigNodeVO>() : GetList(new FlowConfigNodeBO { TemplateId = templateId });
        }
    }

    /// <summary>流程模板节点审批人</summary>
    public class FlowConfigNodeUserBLL : BaseBLL<FlowConfigNodeUserVO, FlowConfigNodeUserBO>
    {
        /// <summary>Replaces the users of the node with the list</summary>
        public bool SaveOrUpdateBatch(FlowConfigNodeUserListBO bo)
        {
            // The node id comes from bo.NodeId, or else from the first user in the list; with
            // neither, nothing changes and false is returned.
            string nodeId = bo.NodeId ?? bo.BoList.FirstOrDefault()?.NodeId;
            if (string.IsNullOrEmpty(nodeId))
                return false;
            // Every existing user of the node is removed before the list is saved, so an empty
            // BoList clears the node.
            SQLServerDAL.Execute("DELETE FROM FlowConfigNodeUser WHERE NodeId = @nodeId", new { nodeId });
            foreach (var user in bo.BoList)
            {
                // Ids are cleared because the rows they named were just deleted; each entry is
                // saved under the resolved node id.
                user.Id = null;
                user.NodeId = nodeId;
                Save(user);
            }
            return true;
        }

        public List<FlowConfigNodeUserVO> GetList(string nodeId, OnlineInfo online)
        {
            return nodeId == null ? new List<FlowConfigNodeUserVO>() : GetList(new FlowConfigNodeUserBO { NodeId = nodeId });
        }
    }

    /// <summary>
    /// The running of flows: a flow's nodes go in SortIndex order; a node passes when all its users
    /// passed, then the next node's users become pending; after the last node the flow passes.
    /// Each action leaves a FlowLog row.
    /// </summary>
    internal static class FlowEngine
    {
        /// <summary>
        /// DALs shared by all flow code; Logs is private, so log rows are written only through Log.
        /// </summary>
        public static readonly BaseDAL<FlowVO> Flows = new BaseDAL<FlowVO>();
        public static readonly BaseDAL<FlowNodeVO> Nodes = new BaseDAL<FlowNodeVO>();
        public static readonly BaseDAL<FlowNodeUserVO> Users = new BaseDAL<FlowNodeUserVO>();
        private static readonly BaseDAL<FlowLogVO> Logs = new BaseDAL<FlowLogVO>();

        /// <summary>The arguments and the status values the SQL names</summary>
        public static DynamicParameters Args(object args)
        {
            // The SQL names statuses as @pending, @pass, @flowReject and so on. Each call adds its
            // own arguments to these, so one parameter set serves every statement.
            var parameters = new DynamicParameters(new
            {
                none = (int)FlowNodeUserStatus.None, pending = (int)FlowNodeUserStatus.Pending, pass = (int)FlowNodeUserStatus.Pass, transfer = (int)FlowNodeUserStatus.Transfer,
                begin = (int)FlowNodeStatus.BeginFlow, processing = (int)FlowNodeStatus.Processing, nodePass = (int)FlowNodeStatus.Pass,
                running = (int)FlowStatus.Running, flowPass = (int)FlowStatus.Pass, flowReject = (int)FlowStatus.Reject, cancel = (int)FlowStatus.Cancel
            });
            parameters.AddDynamicParams(args);
            return parameters;
        }

        /// <summary>The report's latest flow</summary>
        public static FlowVO FlowOf(IDbConnection connection, string reportId)
        {
            // Latest by rowid, whatever its status, so a report whose newest flow is cancelled or
            // rejected counts as having no running flow even if an older flow is.
            return connection.QueryFirstOrDefault<FlowVO>("SELECT * FROM Flow WHERE ReportId = @reportId ORDER BY rowid DESC LIMIT 1", new { reportId });
        }

        /// <summary>The user's pending step in the node, or in the report's running flow</summary>
        public static FlowStepDO PendingStep(IDbConnection connection, string reportId, string nodeId, string userId)
        {
            // Matches a Pending step of the user in a running flow, either in the given node or
            // anywhere in the report's flows; the newest such step by rowid wins. With nodeId
            // null, only reportId decides.
            return connection.QueryFirstOrDefault<FlowStepDO>(
                "SELECT nu.Id, nu.FlowId, nu.NodeId, nu.UserId, nu.UserName, f.ReportId, n.SortIndex FROM FlowNodeUser nu JOIN FlowNode n ON n.Id = nu.NodeId JOIN Flow f ON f.Id = nu.FlowId " +
                "WHERE nu.UserId = @userId AND nu.Status = @pending AND f.Status = @running AND (nu.NodeId = @nodeId OR f.ReportId = @reportId) ORDER BY nu.rowid DESC LIMIT 1",
                Args(new { reportId, nodeId, userId }));
        }

        public static void SetStep(IDbConnection connection, string id, FlowNodeUserStatus status, string describe, string file)
        {
            // Describe and File are overwritten even when null; UpdateTime is the server's local
            // time.
            connection.Execute("UPDATE FlowNodeUser SET Status = @status, Describe = @describe, File = @file, UpdateTime = @now WHERE Id = @id",
                new { id, status = (int)status, describe, file, now = DateTime.Now });
        }

        public static void Log(string flowId, string reportId, string nodeId, OnlineInfo online, string action, string describe = null, string file = null)
        {
            // Each log row gets a new GUID and the local time; a null online leaves the user
            // fields null.
            Logs.Save(new FlowLogVO
            {
                Id = Guid.NewGuid().ToString(), FlowId = flowId, ReportId = reportId, NodeId = nodeId, UserId = online?.UserId,
                UserName = online?.UserName, Action = action, Describe = describe, File = file, CreateTime = DateTime.Now
            });
        }

        public static void Log(FlowStepDO step, OnlineInfo online, string action, string describe = null, string file = null)
        {
            Log(step.FlowId, step.ReportId, step.NodeId, online, action, describe, file);
        }

        /// <summary>Makes the node the current one: processing, its users pending</summary>
        public static void StartNode(IDbConnection connection, FlowNodeVO node)
        {
            // Users already at Transfer keep it, so a handed-over step is not reopened; the flow's
            // CurrentNodeId moves to this node and its status is set to Running.
            connection.Execute("UPDATE FlowNode SET Status = @processing WHERE Id = @Id; UPDATE FlowNodeUser SET Status = @pending WHERE NodeId = @Id AND Status <> @transfer; " +
                "UPDATE Flow SET CurrentNodeId = @Id, Status = @running WHERE Id = @FlowId",
                Args(new { node.Id, node.FlowId }));
        }

        /// <summary>Passes the step's node when no user of it is left to pass; then starts the next node or ends the flow</summary>
        public static void Advance(IDbConnection connection, FlowStepDO step, OnlineInfo online)
        {
            // Users still None or Pending block the node, while Pass and Transfer count as done.
            // With A passed and B pending, the node stays until B acts; a transferred step waits
            // on its new Pending row.
            if (connection.ExecuteScalar<int>("SELECT COUNT(*) FROM FlowNodeUser WHERE NodeId = @NodeId AND Status IN (@none, @pending)",
                Args(new { step.NodeId })) > 0)
                return;
            connection.Execute("UPDATE FlowNode SET Status = @nodePass WHERE Id = @NodeId", Args(new { step.NodeId }));
            // The next node is the lowest SortIndex above the step's; with nodes at 1, 2 and 5,
            // passing 2 starts 5. The step supplies @FlowId and @SortIndex.
            var next = connection.QueryFirstOrDefault<FlowNodeVO>("SELECT * FROM FlowNode WHERE FlowId = @FlowId AND SortIndex > @SortIndex ORDER BY SortIndex LIMIT 1", step);
            if (next != null)
            {
                StartNode(connection, next);
                return;
            }
            // No later node: the flow passes, CurrentNodeId is cleared and an End entry is logged.
            connection.Execute("UPDATE Flow SET Status = @flowPass, CurrentNodeId = NULL WHERE Id = @FlowId", Args(new { step.FlowId }));
            Log(step, online, "End");
        }

        public const string CombinSql = "SELECT f.Id FlowId, f.ReportId, f.Name FlowName, f.Status FlowStatus, f.CategoryId, f.CreateUserName, f.CreateTime, n.Id NodeId, n.Name NodeName, nu.Id NodeUserId, nu.Status " +
            "FROM FlowNodeUser nu JOIN FlowNode n ON n.Id = nu.NodeId JOIN Flow f ON f.Id = nu.FlowId WHERE nu.UserId = @UserId";
    }

    /// <summary>流程</summary>
    public class FlowBLL : BaseBLL<FlowVO, FlowBO>
    {
        /// <summary>
        /// Submits the report: a flow with a node per SortIndex of the users given (or the template's
        /// nodes and users), the first node started. Refused while the report has a running flow.
        /// </summary>
        public bool SaveNew(FlowSaveBO bo)
        {
            using (var connection = SQLServerDAL.Open())
            {
                // Refused when the report id is empty or the report's latest flow is still
                // running.
                if (string.IsNullOrEmpty(bo.ReportId) || FlowEngine.FlowOf(connection, bo.ReportId)?.Status == (int)FlowStatus.Running)
                    return false;
                var users = bo.FlowNodeUserList;
                // Users given in bo win; only without them are the template's node users loaded,
                // ordered by node SortIndex, then user SortIndex, then rowid.
                if ((users == null || users.Count == 0) && !string.IsNullOrEmpty(bo.TemplateId))
                    users = connection.Query<FlowNodeUserBO>("SELECT n.Name NodeName, n.SortIndex, u.UserId, u.UserName FROM FlowConfigNode n JOIN FlowConfigNodeUser u ON u.NodeId = n.Id WHERE n.TemplateId = @TemplateId ORDER BY n.SortIndex, u.SortIndex, u.rowid", bo).ToList();
                if (users == null || users.Count == 0)
                    return false;
                // A missing template gives null, so category and name then come only from bo.
                var template = new BaseDAL<FlowConfigVO>().Get(bo.TemplateId ?? "");
                var flow = new FlowVO
                {
                    Id = Guid.NewGuid().ToString(), StudyId = bo.StudyId, ReportId = bo.ReportId, TemplateId = bo.TemplateId,
                    CategoryId = bo.CategoryId ?? template?.CategoryId, Name = bo.Name ?? template?.Name, Status = (int)FlowStatus.Running,
                    CreateUserId = bo.Online.UserId, CreateUserName = bo.Online.UserName, CreateTime = DateTime.Now
                };
                FlowEngine.Flows.Save(flow);
                FlowNodeVO first = null;
                // Users with the same SortIndex form one node, named after the first user's
                // NodeName. SortIndex values 1, 1, 2 give two nodes, the first with two users,
                // each user keeping the Status it came with.
                foreach (var group in users.GroupBy(u => u.SortIndex).OrderBy(g => g.Key))
                {
                    var node = new FlowNodeVO { Id = Guid.NewGuid().ToString(), FlowId = flow.Id, Name = group.First().NodeName, SortIndex = group.Key, Status = (int)FlowNodeStatus.BeginFlow };
                    FlowEngine.Nodes.Save(node);
                    // first ends up as the node with the lowest SortIndex, since the groups are
                    // ordered by key.
                    first = first ?? node;
                    foreach (var user in group)
                        FlowEngine.Users.Save(new FlowNodeUserVO { Id = Guid.NewGuid().ToString(), FlowId = flow.Id, NodeId = node.Id, UserId = user.UserId, UserName = user.UserName, Status = user.Status });
                }
                // Starting the first node makes it Processing, sets its non-Transfer users Pending
                // and sets the flow's CurrentNodeId; later nodes stay BeginFlow until Advance
                // reaches them.
                FlowEngine.StartNode(connection, first);
                FlowEngine.Log(flow.Id, flow.ReportId, null, bo.Online, "Submit");
                return true;
            }
        }

        /// <summary>Withdraws the report's running flow</summary>
        public bool CancelFlow(FlowCancelBO bo)
        {
            using (var connection = SQLServerDAL.Open())
            {
                var flow = FlowEngine.FlowOf(connection, bo.ReportId);
                if (flow?.Status != (int)FlowStatus.Running)
                    return false;
                // Pending users go back to None, and the flow leaves Running, so PendingStep finds
                // no step of it afterwards.
                connection.Execute("UPDATE Flow SET Status = @cancel, CurrentNodeId = NULL WHERE Id = @Id; UPDATE FlowNodeUser SET Status = @none WHERE FlowId = @Id AND Status = @pending",
                    FlowEngine.Args(new { flow.Id }));
                // flow.CurrentNodeId was read before the update, so the log records the node the
                // flow was on.
                FlowEngine.Log(flow.Id, flow.ReportId, flow.CurrentNodeId, bo.Online, "Cancel", bo.Describe);
                return true;
            }
        }

        /// <summary>Sets the status of the report's running flow; a pass passes all its nodes and steps left</summary>
        public bool UpdateStatus(UpdateFlowStatusBO bo)
        {
            using (var connection = SQLServerDAL.Open())
            {
                var flow = FlowEngine.FlowOf(connection, bo.ReportId);
                if (flow?.Status != (int)FlowStatus.Running)
                    return false;
                // bo.Status is written as given, so this can also reject or cancel; only Pass goes
                // on to close every remaining step and node.
                connection.Execute("UPDATE Flow SET Status = @status, CurrentNodeId = NULL WHERE Id = @Id", new { flow.Id, status = (int)bo.Status });
                if (bo.Status == FlowStatus.Pass)
                    connection.Execute("UPDATE FlowNodeUser SET Status = @pass, UpdateTime = @now WHERE FlowId = @Id AND Status IN (@none, @pending); UPDATE FlowNode SET Status = @nodePass WHERE FlowId = @Id",
                        FlowEngine.Args(new { flow.Id, now = DateTime.Now }));
                // The action name joins "Flow" with the enum name, e.g. FlowPass.
                FlowEngine.Log(flow.Id, flow.ReportId, flow.CurrentNodeId, bo.Online, "Flow" + bo.Status, bo.Describe, bo.File);
                return true;
            }
        }

        /// <summary>The caller's latest step in the node</summary>
        public FlowCombinVO GetByUserId(string nodeId, OnlineInfo online)
        {
            // online must not be null; of the caller's steps in the node, the one with the highest
            // rowid is taken.
            return SQLServerDAL.First<FlowCombinVO>(FlowEngine.CombinSql + " AND nu.NodeId = @nodeId ORDER BY nu.rowid DESC LIMIT 1", new { online.UserId, nodeId });
        }

        /// <summary>The caller's steps of the status (newest first), with the category and keyword on the flow name; one page</summary>
        public List<FlowCombinVO> GetListByUserId(FlowListByUserIdBO bo)
        {
            // Category and keyword filters are added only when given; the keyword matches anywhere
            // in the flow name through LIKE.
            string sql = FlowEngine.CombinSql + " AND nu.Status = @NodeStatus" + (string.IsNullOrEmpty(bo.CategoryId) ? "" : " AND f.CategoryId = @CategoryId") +
                (string.IsNullOrEmpty(bo.PageInfo.Keyword) ? "" : " AND f.Name LIKE @keyword");
            // PageIndex below 1 counts as 1: PageIndex 3 with PageSize 20 gives OFFSET 40.
            var args = new { bo.Online.UserId, bo.NodeStatus, bo.CategoryId, keyword = "%" + bo.PageInfo.Keyword + "%", bo.PageInfo.PageSize, offset = (Math.Max(bo.PageInfo.PageIndex, 1) - 1) * bo.PageInfo.PageSize };
            // RowCount is the total of all matching rows before paging, taken with the same
            // arguments.
            bo.PageInfo.RowCount = SQLServerDAL.Scalar<int>("SELECT COUNT(*) FROM (" + sql + ")", args);
            // A PageSize of 0 or less adds no LIMIT, so every matching row is returned.
            return SQLServerDAL.Query<FlowCombinVO>(sql + " ORDER BY nu.rowid DESC" + (bo.PageInfo.PageSize > 0 ? " LIMIT @PageSize OFFSET @offset" : ""), args);
        }

        /// <summary>The log of all flows of the report, oldest first</summary>
        public List<FlowLogVO> GetFlowLogByReportId(FlowBO bo)
        {
            // Logs of every flow of the report, in rowid order.
            return SQLServerDAL.Query<FlowLogVO>("SELECT * FROM FlowLog WHERE ReportId = @ReportId ORDER BY rowid", new { bo.ReportId });
        }

        public bool ClearFlowData()
        {
            // Removes the flow rows of every report, logs and users before nodes and flows.
            SQLServerDAL.Execute("DELETE FROM FlowLog; DELETE FROM FlowNodeUser; DELETE FROM FlowNode; DELETE FROM Flow");
            return true;
        }
    }

    /// <summary>流程节点</summary>
    public class FlowNodeBLL : BaseBLL<FlowNodeVO, FlowNodeBO>
    {
        /// <summary>Adds a node with its users right after the current node of the report's running flow</summary>
        public override bool Save(FlowNodeBO bo)
        {
            using (var connection = SQLServerDAL.Open())
            {
                var flow = FlowEngine.FlowOf(connection, bo.ReportId);
                // Only the current node of a running flow qualifies; without it, or without users,
                // nothing is saved.
                var current = flow?.Status == (int)FlowStatus.Running ? FlowEngine.Nodes.Get(flow.CurrentNodeId) : null;
                if (current == null || bo.FlowNodeUserList == null || bo.FlowNodeUserList.Count == 0)
                    return false;
                // With the current node at 2 and later nodes at 3 and 4, those become 4 and 5, and
                // the new node takes 3, so it is reached next.
                connection.Execute("UPDATE FlowNode SET SortIndex = SortIndex + 1 WHERE FlowId = @FlowId AND SortIndex > @SortIndex", current);
                var node = new FlowNodeVO { Id = Guid.NewGuid().ToString(), FlowId = flow.Id, Name = bo.Name, SortIndex = current.SortIndex + 1, Status = (int)FlowNodeStatus.BeginFlow };
                // The new node stays BeginFlow, with its users keeping their given Status, until
                // Advance starts it.
                FlowEngine.Nodes.Save(node);
                foreach (var user in bo.FlowNodeUserList)
                    FlowEngine.Users.Save(new FlowNodeUserVO { Id = Guid.NewGuid().ToString(), FlowId = flow.Id, NodeId = node.Id, UserId = user.UserId, UserName = user.UserName, Status = user.Status });
                FlowEngine.Log(flow.Id, flow.ReportId, node.Id, bo.Online, "AddNode", bo.Name);
                // The new node's id is written back to bo for the caller.
                bo.Id = node.Id;
                return true;
            }
        }
    }

    /// <summary>流程节点审批人</summary>
    public class FlowNodeUserBLL : BaseBLL<FlowNodeUserVO, FlowNodeUserBO>
    {
        /// <summary>Saves the users of a node; a user added to the current node is pending</summary>
        public bool SaveOrUpdateBatch(FlowNodeUserListBO bo)
        {
            var node = FlowEngine.Nodes.Get(bo.NodeId ?? "");
            // False when no node has the id; a missing NodeId is looked up as empty.
            if (node == null)
                return false;
            foreach (var user in bo.BoList)
            {
                var vo = ObjectHelper.AutoMapping<FlowNodeUserVO>(user);
                vo.NodeId = node.Id;
                vo.FlowId = node.FlowId;
                // Rows that come with an Id are saved as mapped. New rows get a GUID and start
                // Pending when the node is Processing, else None, so a user added to a later node
                // waits for StartNode.
                if (string.IsNullOrEmpty(vo.Id))
                {
                    vo.Id = Guid.NewGuid().ToString();
                    vo.Status = (int)(node.Status == (int)FlowNodeStatus.Processing ? FlowNodeUserStatus.Pending : FlowNodeUserStatus.None);
                }
                dal.Save(vo);
            }
            return true;
        }

        public List<FlowNodeUserVO> GetList(string nodeId, OnlineInfo online)
        {
            return nodeId == null ? new List<FlowNodeUserVO>() : GetList(new FlowNodeUserBO { NodeId = nodeId });
        }

        /// <summary>The caller's pending step passes; the node passes when all its users did</summary>
        public bool Pass(FlowNodeUserBO bo)
        {
            // The step is marked Pass before Advance counts the node's open users; in the other
            // order, the acting user would still count as pending and the node would not pass.
            return Act(bo, (connection, step) =>
            {
                FlowEngine.SetStep(connection, step.Id, FlowNodeUserStatus.Pass, bo.Describe, bo.File);
                FlowEngine.Log(step, bo.Online, "Pass", bo.Describe, bo.File);
                FlowEngine.Advance(connection, step, bo.Online);
            });
        }

        /// <summary>The caller passes the whole node of their pending step</summary>
        public bool PassAll(FlowNodeUserBO bo)
        {
            return Act(bo, (connection, step) =>
            {
                FlowEngine.SetStep(connection, step.Id, FlowNodeUserStatus.Pass, bo.Describe, bo.File);
                // Every remaining None or Pending user of the node passes too, while Transfer rows
                // keep their status, so the Advance that follows always passes the node.
                connection.Execute("UPDATE FlowNodeUser SET Status = @pass, UpdateTime = @now WHERE NodeId = @NodeId AND Status IN (@none, @pending)",
                    FlowEngine.Args(new { step.NodeId, now = DateTime.Now }));
                FlowEngine.Log(step, bo.Online, "PassNode", bo.Describe, bo.File);
                FlowEngine.Advance(connection, step, bo.Online);
            });
        }

        /// <summary>
        /// The caller's pending step rejects: back to the chosen earlier node (it and the later nodes
        /// start again), or to the submitter when none is chosen (the flow is rejected)
        /// </summary>
        public bool Reject(FlowNodeUserRejectBO bo)
        {
            using (var connection = SQLServerDAL.Open())
            {
                // The step belongs to bo.FlowUserId. A chosen target must be a node of the same
                // flow at or before the step's node, else false.
                var step = FlowEngine.PendingStep(connection, bo.ReportId, bo.NodeId, bo.FlowUserId);
                var target = string.IsNullOrEmpty(bo.RejectNodeId) ? null : FlowEngine.Nodes.Get(bo.RejectNodeId);
                if (step == null || target != null && (target.FlowId != step.FlowId || target.SortIndex > step.SortIndex))
                    return false;
                // The step takes the status given in bo, cast to the user status enum.
                FlowEngine.SetStep(connection, step.Id, (FlowNodeUserStatus)bo.Status, bo.Describe, bo.File);
                FlowEngine.Log(step, bo.Online, "Reject", bo.Describe, bo.File);
                if (target == null)
                {
                    // Without a target, the whole flow is rejected and its pending users are reset
                    // to None.
                    connection.Execute("UPDATE Flow SET Status = @flowReject, CurrentNodeId = NULL WHERE Id = @FlowId; UPDATE FlowNodeUser SET Status = @none WHERE FlowId = @FlowId AND Status = @pending",
                        FlowEngine.Args(new { step.FlowId }));
                    return true;
                }
                // The target and every later node return to BeginFlow, and their non-Transfer
                // users to None, including the step just set; StartNode then reopens the target.
                // Rejecting from node 3 to node 1 resets 1, 2 and 3 and starts 1.
                connection.Execute("UPDATE FlowNodeUser SET Status = @none WHERE Status <> @transfer AND NodeId IN (SELECT Id FROM FlowNode WHERE FlowId = @FlowId AND SortIndex >= @SortIndex); " +
                    "UPDATE FlowNode SET Status = @begin WHERE FlowId = @FlowId AND SortIndex >= @SortIndex",
                    FlowEngine.Args(new { target.FlowId, target.SortIndex }));
                FlowEngine.StartNode(connection, target);
                return true;
            }
        }

        /// <summary>Moves a pending step (the given one, or the caller's in the report) to another user</summary>
        public bool TransferUser(FlowTransferBO bo)
        {
            using (var connection = SQLServerDAL.Open())
            {
                // A given NodeUserId must name a Pending step; without one, the caller's own
                // pending step in the report is used.
                var step = string.IsNullOrEmpty(bo.NodeUserId) ? FlowEngine.PendingStep(connection, bo.ReportId, null, bo.Online.UserId)
                    : connection.QueryFirstOrDefault<FlowStepDO>("SELECT nu.Id, nu.FlowId, nu.NodeId, nu.UserId, f.ReportId FROM FlowNodeUser nu JOIN Flow f ON f.Id = nu.FlowId WHERE nu.Id = @NodeUserId AND nu.Status = @pending",
                        FlowEngine.Args(new { bo.NodeUserId }));
                // Refused without a target user, or when the step would go to the user who already
                // holds it.
                if (step == null || string.IsNullOrEmpty(bo.ToUserId) || bo.ToUserId == step.UserId)
                    return false;
                // The old row stays with status Transfer, and a new Pending row is added for the
                // target in the same node, so Advance still waits on it.
                FlowEngine.SetStep(connection, step.Id, FlowNodeUserStatus.Transfer, bo.Describe, null);
                dal.Save(new FlowNodeUserVO { Id = Guid.NewGuid().ToString(), FlowId = step.FlowId, NodeId = step.NodeId, UserId = bo.ToUserId, UserName = bo.ToUserName, Status = (int)FlowNodeUserStatus.Pending });
                FlowEngine.Log(step, bo.Online, "Transfer", bo.ToUserName ?? bo.ToUserId);
                return true;
            }
        }

        /// <summary>
        /// Shared by Pass and PassAll: it finds bo.FlowUserId's pending step and runs the action on
        /// one connection, returning false when there is no such step.
        /// </summary>
        private static bool Act(FlowNodeUserBO bo, Action<IDbConnection, FlowStepDO> action)
        {
            using (var connection = SQLServerDAL.Open())
            {
                var step = FlowEngine.PendingStep(connection, bo.ReportId, bo.NodeId, bo.FlowUserId);
                if (step == null)
                    return false;
                // A missing user name in Online is taken from the step, so the log rows written by
                // the action carry one.
                bo.Online.UserName = bo.Online.UserName ?? step.UserName;
                action(connection, step);
                return true;
            }
        }
    }
}
