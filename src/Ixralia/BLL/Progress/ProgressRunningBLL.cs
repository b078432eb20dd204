/*
 * Runs the flow of a study's nodes. Each node has one ProgressRunning row that shares its Id and
 * holds its status, start, due and finish times, and every change made through Set adds a
 * ProgressRunningHistory row. InitRunning resets a flow so that nodes without a predecessor run
 * and the rest wait. NextProgress finishes a node and starts successors whose predecessors are all
 * done, while PrevProgress and RevokeProgress move state back. Flow loads a node together with the
 * other nodes of its study, stage and MainId, so these steps see the current statuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.DAL.Base;
using Ixralia.Model.BO;
using Ixralia.Model.Enum;
using Ixralia.Model.VO.Progress;
using Ixralia.DAL;

namespace Ixralia.BLL
{
    /// <summary>
    /// 流程运行：每节点一行运行状态，每步留历史
    /// </summary>
    public class ProgressRunningBLL : BaseBLL<ProgressRunningVO, BaseBO>
    {
        private readonly BaseDAL<ProgressRunningHistoryVO> history = new BaseDAL<ProgressRunningHistoryVO>();

        /// <summary>Starts the flow: nodes no link leads to run, the rest wait</summary>
        public bool InitRunning(ProgressBO bo)
        {
            var nodes = ProgressBLL.Nodes(bo.StudyId, "", bo.Stage, bo.MainId);
            // With no nodes and a template id, the template is applied first and the nodes are
            // read again; if applying fails, the list stays empty and the method returns false.
            if (nodes.Count == 0 && !string.IsNullOrEmpty(bo.ProgressTemplateId) && new ProgressBLL().InitProgress(bo))
                nodes = ProgressBLL.Nodes(bo.StudyId, "", bo.Stage, bo.MainId);
            // Order gives PrevIds limited to these nodes, so a node linked only from another stage
            // starts running.
            foreach (var node in ProgressBLL.Order(nodes))
            {
                // The old running row is deleted, so Set builds a fresh row and the history's
                // FromStatus is the default status.
                dal.Delete(node.ProgressId);
                Set(nodes.First(n => n.Id == node.ProgressId), node.PrevIds == "" ? ProgressStatus.Running : ProgressStatus.Waiting, "Init", bo);
            }
            // The study moves to Status 1 only when its status is 0 or null.
            SQLServerDAL.Execute("UPDATE Study SET Status = 1 WHERE Id = @StudyId AND IFNULL(Status, 0) = 0", bo);
            return nodes.Count > 0;
        }

        /// <summary>Sets the node's state and writes the history row</summary>
        private void Set(ProgressVO node, ProgressStatus status, string action, ProgressBO bo)
        {
            // A node without a running row gets a new one keyed by the node's Id.
            var row = Get(node.Id) ?? new ProgressRunningVO { Id = node.Id, StudyId = node.StudyId };
            var from = row.Status;
            row.Status = status;
            if (status == ProgressStatus.Running)
            {
                row.StartTime = DateTime.Now;
                // The due date is node.Days days after the start; for example, Days 5 started on
                // the 1st is due on the 6th.
                row.DueDate = DateTime.Now.AddDays(node.Days);
            }
            else if (status == ProgressStatus.Waiting)
                row.StartTime = row.DueDate = null;
            // FinishTime is set only for Done and cleared for any other status, so moving a node
            // back erases it.
            row.FinishTime = status == ProgressStatus.Done ? DateTime.Now : (DateTime?)null;
            dal.Save(row);
            // Every call writes history with the previous and new status and the caller's remark.
            history.Save(new ProgressRunningHistoryVO
            {
                Id = Guid.NewGuid().ToString(), StudyId = node.StudyId, ProgressId = node.Id, Action = action, FromStatus = from, ToStatus = status,
                UserId = bo.Online?.UserId, UserName = bo.Online?.UserName, Remark = bo.Remark, CreateTime = DateTime.Now
            });
        }

        /// <summary>
        /// A snapshot of one node and the nodes of its flow with their statuses; Next and Prev
        /// follow ChildId links only within that list.
        /// </summary>
        private class Flow
        {
            public ProgressVO Node;
            public List<ProgressPavedVO> Nodes;
            /// <summary>
            /// First throws when n is not in Nodes.
            /// </summary>
            public ProgressStatus Status(ProgressVO n) => Nodes.First(x => x.Id == n.Id).Status;
            public List<ProgressPavedVO> Next(ProgressVO n) => Nodes.Where(x => IdList.Parse(n.ChildId).Contains(x.Id)).ToList();
            public List<ProgressPavedVO> Prev(ProgressVO n) => Nodes.Where(x => IdList.Parse(x.ChildId).Contains(n.Id)).ToList();
        }

        private Flow Load(string id)
        {
            var node = SQLServerDAL.First<ProgressVO>("SELECT * FROM Progress WHERE Id = @id", new { id });
            // Returns null for an unknown id; otherwise the flow is the node's study, stage and
            // MainId.
            return node == null ? null : new Flow { Node = node, Nodes = ProgressBLL.Nodes(node.StudyId, "", node.Stage, node.MainId) };
        }

        /// <summary>Finishes the running node; next nodes ready start</summary>
        public bool NextProgress(ProgressBO bo)
        {
            var flow = Load(bo.Id);
            // Only a running node can be finished.
            if (flow == null || flow.Status(flow.Node) != ProgressStatus.Running)
                return false;
            Set(flow.Node, ProgressStatus.Done, "Next", bo);
            // The snapshot is updated so the readiness check below sees this node as done.
            // Example: C follows A and B; finishing A leaves C waiting while B runs, and finishing
            // B then starts C.
            flow.Nodes.First(n => n.Id == bo.Id).Status = ProgressStatus.Done;
            // Each finish leaves a record that holds the remark.
            new BaseDAL<ProgressRecordVO>().Save(new ProgressRecordVO { Id = Guid.NewGuid().ToString(), StudyId = flow.Node.StudyId, ProgressId = bo.Id, Content = bo.Remark ?? "", UserId = bo.Online?.UserId, UserName = bo.Online?.UserName, CreateTime = DateTime.Now });
            // Only waiting successors are started, so a node that is already running or done is
            // not reset.
            foreach (var next in flow.Next(flow.Node).Where(n => n.Status == ProgressStatus.Waiting && flow.Prev(n).All(p => p.Status == ProgressStatus.Done)))
                Set(next, ProgressStatus.Running, "Next", bo);
            return true;
        }

        /// <summary>Sends the running node back: the done nodes before it run again</summary>
        public bool PrevProgress(ProgressBO bo)
        {
            var flow = Load(bo.Id);
            if (flow == null || flow.Status(flow.Node) != ProgressStatus.Running)
                return false;
            // Only done predecessors are reopened, so a node without one, such as a start node,
            // cannot go back.
            var prev = flow.Prev(flow.Node).Where(p => p.Status == ProgressStatus.Done).ToList();
            if (prev.Count == 0)
                return false;
            // Running successors of those predecessors, this node among them, go back to waiting,
            // each once even when several predecessors share it.
            foreach (var other in prev.SelectMany(flow.Next).Where(n => n.Status == ProgressStatus.Running).GroupBy(n => n.Id).Select(g => g.First()))
                Set(other, ProgressStatus.Waiting, "Prev", bo);
            // The predecessors then run again with new start and due dates.
            foreach (var p in prev)
                Set(p, ProgressStatus.Running, "Prev", bo);
            return true;
        }

        /// <summary>Takes back the finishing of a done node</summary>
        public bool RevokeProgress(ProgressBO bo)
        {
            var flow = Load(bo.Id);
            // A done node can be reopened only while none of its successors is done.
            if (flow == null || flow.Status(flow.Node) != ProgressStatus.Done || flow.Next(flow.Node).Any(n => n.Status == ProgressStatus.Done))
                return false;
            // Running successors go back to waiting before the node runs again.
            foreach (var next in flow.Next(flow.Node).Where(n => n.Status == ProgressStatus.Running))
                Set(next, ProgressStatus.Waiting, "Revoke", bo);
            Set(flow.Node, ProgressStatus.Running, "Revoke", bo);
            return true;
        }

        public ProgressInfoVO GetProgressInfo(BaseBO bo)
        {
            // A node without a running row reads as Status 0.
            var info = SQLServerDAL.First<ProgressInfoVO>("SELECT p.*, IFNULL(r.Status, 0) Status, r.StartTime, r.DueDate, r.FinishTime FROM Progress p LEFT JOIN ProgressRunning r ON r.Id = p.Id WHERE p.Id = @Id", bo);
            if (info != null)
                info.IsResponsible = Responsible(info.StudyId, bo.Online).Contains(info.Id);
            return info;
        }

        /// <summary>The nodes the caller's role is responsible for</summary>
        private static List<string> Responsible(string studyId, OnlineInfo online)
        {
            // No role, no matching row or empty ProgressIds each give an empty list.
            return IdList.Parse(new ProgressBLL().GetProgressRole(online?.Role?.CurrentRoleId, studyId)?.ProgressIds);
        }

        public List<ProgressRunningHistoryVO> GetHistoryList(BaseBO bo)
        {
            // Newest entries first.
            return SQLServerDAL.Query<ProgressRunningHistoryVO>("SELECT * FROM ProgressRunningHistory WHERE ProgressId = @Id ORDER BY rowid DESC", bo);
        }

        /// <summary>The study with its nodes under it by ParentId, marked where the current role is responsible</summary>
        public ProgressRunningTreeVO GetRunningTree(ProgressBO bo)
        {
            var nodes = ProgressBLL.Nodes(bo.StudyId, "", bo.Stage, bo.MainId);
            var mine = Responsible(bo.StudyId, bo.Online);
            var tree = nodes.ToDictionary(n => n.Id, n => new ProgressRunningTreeVO { Id = n.Id, Name = n.Name, Status = n.Status, IsResponsible = mine.Contains(n.Id) });
            var root = new ProgressRunningTreeVO { Id = bo.StudyId, Name = SQLServerDAL.Scalar<string>("SELECT Name FROM Study WHERE Id = @StudyId", bo) };
            // Every tree item exists before linking, so one pass suffices; a node whose parent is
            // not in the list hangs under the study root.
            foreach (var n in nodes)
                (n.ParentId != null && tree.ContainsKey(n.ParentId) ? tree[n.ParentId] : root).Children.Add(tree[n.Id]);
            return root;
        }

        /// <summary>Per study: nodes running, done and overdue</summary>
        public List<ProgessCountViewListVO> StatisticView()
        {
            // Summing a comparison counts the rows where it holds, and IFNULL turns a study's
            // empty sum into 0. Studies without nodes still appear through the left joins, deleted
            // studies are left out, and only main-flow nodes are counted.
            return SQLServerDAL.Query<ProgessCountViewListVO>(
                "SELECT s.Id StudyId, s.Name StudyName, COUNT(p.Id) Total, IFNULL(SUM(r.Status = 1), 0) Running, IFNULL(SUM(r.Status = 2), 0) Done, " +
                "IFNULL(SUM(r.Status = 1 AND julianday(r.DueDate) < julianday(@now)), 0) Overdue " +
                "FROM Study s LEFT JOIN Progress p ON p.StudyId = s.Id AND IFNULL(p.MainId, '') = '' LEFT JOIN ProgressRunning r ON r.Id = p.Id WHERE IFNULL(s.IsDeleted, 0) = 0 GROUP BY s.Id, s.Name ORDER BY s.rowid",
                new { now = DateTime.Now });
        }

        /// <summary>Overdue running nodes become tasks of their responsible roles</summary>
        public bool OverdueProgressCallback() => new ProgressBLL().GetTaskInfos();

        /// <summary>
        /// Reads the chart that CalculateFlowChart stored, so nothing comes back until it has run
        /// for the study.
        /// </summary>
        public List<FlowChartNodeVO> GetFlowChart(string studyId, ProgressStage stage) => new ProgressBLL().GetFlowChart(studyId, stage);
    }
}
