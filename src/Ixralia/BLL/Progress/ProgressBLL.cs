/*
 * Manages progress nodes for studies and templates. Nodes belong to a template when StudyId is
 * empty and to a study otherwise, and MainId separates a study's main flow from the sub-progress
 * flows of dynamic nodes. Nodes feeds most readers with each node's running Status and DueDate.
 * Links between nodes are comma lists in ChildId: Order walks them per stage to build the flow
 * chart, and CopyNodes rebuilds them when a template is applied, a node is copied or a
 * sub-progress is made. Scheduled methods turn due running nodes and reminders into Task and
 * TaskRemind rows, finding who is responsible through the ProgressRole id lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.Common;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Progress;
using Ixralia.Model.BO.Util;
using Ixralia.Model.Common;
using Ixralia.Model.DAO;
using Ixralia.Model.Enum;
using Ixralia.Model.VO.Progress;
using Ixralia.Model.VO.Role;
using Ixralia.DAL;

namespace Ixralia.BLL
{
    /// <summary>项目进度节点、流程图与子项目</summary>
    public class ProgressBLL : BaseBLL<ProgressVO, ProgressBO>
    {
        public override bool Save(ProgressBO bo)
        {
            // Template nodes keep an empty StudyId, which is how Nodes and GetTempList tell them
            // apart from study nodes.
            if (bo.IsTemplate)
                bo.StudyId = "";
            // MainId is stored as empty rather than null, so main-flow nodes match the
            // IFNULL(MainId, '') = '' filters used across these queries.
            bo.MainId = bo.MainId ?? "";
            return base.Save(bo);
        }

        public override bool Delete(string id)
        {
            // The running row shares the node's Id and is removed first; without this,
            // ProgressRunning would keep a row for a node that no longer exists.
            SQLServerDAL.Execute("DELETE FROM ProgressRunning WHERE Id = @id", new { id });
            return base.Delete(id);
        }

        /// <summary>The flags set on nodes</summary>
        public List<DataEntryVO> GetFlagList()
        {
            // Null and empty flags are left out, and each distinct flag becomes an entry whose
            // value and text are both the flag.
            return SQLServerDAL.Query<string>("SELECT DISTINCT Flag FROM Progress WHERE IFNULL(Flag, '') <> '' ORDER BY Flag")
                .Select(f => new DataEntryVO { Value = f, Text = f }).ToList();
        }

        /// <summary>The nodes of a study (of the template when studyId is empty), stage (0: all) and MainId</summary>
        internal static List<ProgressPavedVO> Nodes(string studyId, string templateId, ProgressStage stage, string mainId)
        {
            // Null studyId, templateId and mainId become empty strings because the SQL compares
            // them with '='. An empty templateId or a stage of 0 drops that filter. Nodes without
            // a running row get Status 0 and a null DueDate through the left join. Example:
            // Nodes(s, "", 0, "") returns every main-flow node of study s, ordered by SortIndex
            // and then insertion order.
            return SQLServerDAL.Query<ProgressPavedVO>(
                "SELECT p.*, IFNULL(r.Status, 0) Status, r.DueDate FROM Progress p LEFT JOIN ProgressRunning r ON r.Id = p.Id " +
                "WHERE p.StudyId = @studyId AND (@templateId = '' OR p.ProgressTemplateId = @templateId) AND (@stage = 0 OR p.Stage = @stage) " +
                "AND IFNULL(p.MainId, '') = @mainId ORDER BY p.SortIndex, p.rowid",
                new { studyId = studyId ?? "", templateId = templateId ?? "", stage = (int)stage, mainId = mainId ?? "" });
        }

        public List<ProgressPavedVO> GetPavedList(ProgressBO bo)
        {
            // Filters the same way as Nodes, then pages the result in memory with bo.PageInfo.
            return Nodes(bo.StudyId, bo.ProgressTemplateId, bo.Stage, bo.MainId).Page(bo.PageInfo);
        }

        public List<ProgressChartNodeVO> GetProgressChartData(ProgressBO bo)
        {
            // Only the layout fields are projected; the node Id is exposed as NodeId, the key that
            // SaveProgressChartData updates by.
            return Nodes(bo.StudyId, bo.ProgressTemplateId, bo.Stage, bo.MainId).Select(p => new ProgressChartNodeVO
            {
                NodeId = p.Id, Name = p.Name, NodeType = p.NodeType, ChildId = p.ChildId, X = p.X, Y = p.Y, Width = p.Width, Height = p.Height
            }).ToList();
        }

        public bool SaveProgressChartData(SaveProgressChartDataBO bo)
        {
            // Runs one UPDATE per posted node and returns true when at least one row changed, so
            // an empty list or only unknown ids gives false.
            return bo.NodeInfo.Sum(n => SQLServerDAL.Execute(
                "UPDATE Progress SET NodeType = @NodeType, ChildId = @ChildId, X = @X, Y = @Y, Width = @Width, Height = @Height WHERE Id = @NodeId", n)) > 0;
        }

        /// <summary>Orders the nodes along their links; Step is one more than the latest node before</summary>
        internal static List<FlowChartNodeVO> Order(List<ProgressPavedVO> nodes)
        {
            // Links to ids outside this list, such as nodes of another stage or flow, are dropped,
            // so the ordering only sees edges inside the given nodes.
            var ids = new HashSet<string>(nodes.Select(n => n.Id));
            var next = nodes.ToDictionary(n => n.Id, n => IdList.Parse(n.ChildId).Where(ids.Contains).ToList());
            // prev is the reverse of next, built by scanning every node's child list for each
            // node.
            var prev = nodes.ToDictionary(n => n.Id, n => nodes.Where(p => next[p.Id].Contains(n.Id)).Select(p => p.Id).ToList());
            var step = new Dictionary<string, int>();
            var result = new List<FlowChartNodeVO>();
            // The queue starts with the nodes that have no predecessor in the list.
            var ready = nodes.Where(n => prev[n.Id].Count == 0).ToList();
            while (result.Count < nodes.Count)
            {
                // When the queue is empty but nodes remain, as in a cycle where every node has a
                // predecessor, the first unplaced node in list order is forced in. Each node is
                // placed once, so the loop ends.
                if (ready.Count == 0)
                    ready.Add(nodes.First(n => !step.ContainsKey(n.Id)));
                var node = ready[0];
                ready.RemoveAt(0);
                // A node's Step is one more than the highest Step among its already placed
                // predecessors; predecessors not yet placed, which only happens for a forced node,
                // are ignored. Example: A and B start at Step 1, C follows both and gets max(1, 1)
                // + 1 = 2, and D after C gets 3.
                step[node.Id] = prev[node.Id].Where(step.ContainsKey).Select(p => step[p]).DefaultIfEmpty(0).Max() + 1;
                // Each chart row gets a fresh Id, and its PrevIds and NextIds hold only links
                // inside the list.
                result.Add(new FlowChartNodeVO { Id = Guid.NewGuid().ToString(), StudyId = node.StudyId, Stage = node.Stage, ProgressId = node.Id, Name = node.Name,
                    Step = step[node.Id], PrevIds = string.Join(",", prev[node.Id]), NextIds = string.Join(",", next[node.Id]) });
                // A successor joins the queue only once all its predecessors have a Step, so a
                // node that joins several branches waits for every branch.
                ready.AddRange(nodes.Where(n => next[node.Id].Contains(n.Id) && !step.ContainsKey(n.Id) && !ready.Contains(n) && prev[n.Id].All(step.ContainsKey)));
            }
            // OrderBy keeps the dequeue order within one Step, and SortIndex then numbers the rows
            // from 1 across the whole list.
            result = result.OrderBy(r => r.Step).ToList();
            for (int i = 0; i < result.Count; i++)
                result[i].SortIndex = i + 1;
            return result;
        }

        /// <summary>Computes and stores the study's flow chart</summary>
        public bool CalculateFlowChart(string studyId)
        {
            var nodes = Nodes(studyId, "", 0, "");
            // The old rows are removed first, so each run replaces the study's chart instead of
            // adding to it.
            SQLServerDAL.Execute("DELETE FROM FlowChart WHERE StudyId = @studyId", new { studyId });
            // Each stage is ordered on its own, so Step and SortIndex restart at 1 per stage and
            // links across stages are not charted.
            var chart = nodes.GroupBy(n => n.Stage).SelectMany(g => Order(g.ToList())).ToList();
            SQLServerDAL.Execute("INSERT INTO FlowChart (Id, StudyId, Stage, ProgressId, Name, Step, SortIndex, PrevIds, NextIds) VALUES (@Id, @StudyId, @Stage, @ProgressId, @Name, @Step, @SortIndex, @PrevIds, @NextIds)", chart);
            // Returns false when the study has no nodes; the old chart has been removed in that
            // case too.
            return chart.Count > 0;
        }

        public List<FlowChartNodeVO> GetFlowChart(string studyId, ProgressStage stage)
        {
            // Rows come back in the SortIndex order that CalculateFlowChart assigned.
            return SQLServerDAL.Query<FlowChartNodeVO>("SELECT * FROM FlowChart WHERE StudyId = @studyId AND Stage = @stage ORDER BY SortIndex", new { studyId, stage = (int)stage });
        }

        /// <summary>Saves the nodes a role is responsible for in a study</summary>
        public bool SaveProgressRole(ProgressRoleSaveBO bo)
        {
            // There is one ProgressRole row per role and study; an existing row's Id is reused,
            // otherwise a new Id is made.
            var row = GetProgressRole(bo.RoleId, bo.StudyId ?? "");
            // ProgressIds is the comma list that GetTaskInfos and ResponsibleUsers match with LIKE
            // and that IdList parses.
            var vo = new ProgressRoleVO { Id = row?.Id ?? Guid.NewGuid().ToString(), RoleId = bo.RoleId, StudyId = bo.StudyId ?? "", ProgressIds = bo.ProgressIds ?? "" };
            return new DAL.Base.BaseDAL<ProgressRoleVO>().Save(vo) > 0;
        }

        public ProgressRoleVO GetProgressRole(string roleId, string studyId)
        {
            return SQLServerDAL.First<ProgressRoleVO>("SELECT * FROM ProgressRole WHERE RoleId = @roleId AND StudyId = @studyId", new { roleId, studyId });
        }

        /// <summary>Copies nodes with new ids, links turned to the copies</summary>
        internal Dictionary<string, string> CopyNodes(IEnumerable<ProgressVO> nodes, Action<ProgressVO> adjust)
        {
            var list = nodes.ToList();
            // Every source node gets its new Id up front, so links can be rewritten before any
            // copy is saved.
            var map = list.ToDictionary(n => n.Id, n => Guid.NewGuid().ToString());
            foreach (var node in list)
            {
                var copy = ObjectHelper.AutoMapping<ProgressVO>(node);
                copy.Id = map[node.Id];
                // A parent inside the copied set becomes that parent's copy; a parent outside it
                // is kept as is, with null turned to empty.
                copy.ParentId = node.ParentId != null && map.ContainsKey(node.ParentId) ? map[node.ParentId] : node.ParentId ?? "";
                // Child links that point outside the copied set are dropped, so copies never link
                // back to the originals.
                copy.ChildId = string.Join(",", IdList.Parse(node.ChildId).Where(map.ContainsKey).Select(c => map[c]));
                // adjust runs after the id fields are set and may override any of them, as
                // CheckAndInitSubProgress does when it clears ParentId.
                adjust(copy);
                dal.Save(copy);
            }
            // The old-to-new id map lets callers move rows that refer to nodes, as InitProgress
            // does with reminders.
            return map;
        }

        /// <summary>Gives the study the template's nodes of the stage, with the template's reminders of the stage on the copies</summary>
        public bool InitProgress(ProgressBO bo)
        {
            var template = new ProgressTemplateBLL().Get(bo.ProgressTemplateId);
            if (template == null || string.IsNullOrEmpty(bo.StudyId))
                return false;
            // A stage of 0 in the request means the template's own stage.
            var stage = bo.Stage == 0 ? template.Stage : bo.Stage;
            var source = Nodes("", template.Id, stage, "");
            if (source.Count == 0)
                return false;
            // The existing nodes of that study, stage and MainId are removed with their reminders,
            // and with their running rows through Delete, before copying, so applying a template
            // replaces nodes instead of appending them.
            foreach (var old in Nodes(bo.StudyId, "", stage, bo.MainId))
            {
                SQLServerDAL.Execute("DELETE FROM ProgressRemind WHERE ProgressId = @Id", old);
                Delete(old.Id);
            }
            var map = CopyNodes(source, n => { n.StudyId = bo.StudyId; n.MainId = bo.MainId ?? ""; });
            // Only reminders on copied nodes move over; each gets a new Id and is pointed at the
            // copy through the map.
            foreach (var remind in new ProgressRemindBLL().GetList("", template.Id, stage).Where(r => map.ContainsKey(r.ProgressId ?? "")))
            {
                remind.Id = Guid.NewGuid().ToString();
                remind.StudyId = bo.StudyId;
                remind.ProgressId = map[remind.ProgressId];
                new DAL.Base.BaseDAL<ProgressRemindVO>().Save(remind);
            }
            // The study takes the applied stage.
            SQLServerDAL.Execute("UPDATE Study SET Stage = @stage WHERE Id = @StudyId", new { stage, bo.StudyId });
            return true;
        }

        /// <summary>Copies a node (with the nodes under it when withChildren)</summary>
        public bool ProgressCopy(string progressId, OnlineInfo online, ref string msg, string studyId, bool withChildren, string mainId)
        {
            var node = Get(progressId);
            if (node == null)
            {
                msg = "progress not found";
                return false;
            }
            // Children are looked for among nodes of the source's study and MainId.
            var all = SQLServerDAL.Query<ProgressVO>("SELECT * FROM Progress WHERE StudyId = @StudyId AND IFNULL(MainId, '') = @MainId", new { node.StudyId, MainId = node.MainId ?? "" });
            var nodes = new List<ProgressVO> { node };
            // The list grows while it is walked, so descendants of any depth are gathered when
            // withChildren is true; otherwise only the node itself is copied.
            for (int i = 0; withChildren && i < nodes.Count; i++)
                nodes.AddRange(all.Where(n => n.ParentId == nodes[i].Id));
            CopyNodes(nodes, n =>
            {
                // Only the top copy, which shares the source's parent, gets the -copy suffix; the
                // copied children keep their names.
                if (n.ParentId == node.ParentId)
                    n.Name += "-copy";
                // An empty studyId or mainId keeps the source's value, so the copy lands beside
                // the original.
                n.StudyId = string.IsNullOrEmpty(studyId) ? node.StudyId : studyId;
                n.MainId = string.IsNullOrEmpty(mainId) ? node.MainId ?? "" : mainId;
            });
            // The count includes the source node itself.
            msg = nodes.Count + " copied";
            return true;
        }

        /// <summary>The stage's ethics node (Flag Ethic), added when missing</summary>
        public ProgressAddStudyEthic AddStudyEthic(string studyId, ProgressStage stage)
        {
            var nodes = Nodes(studyId, "", stage, "");
            // The first main-flow node of the stage flagged Ethic is used; IsNew tells the caller
            // whether one had to be made.
            var ethic = nodes.FirstOrDefault(n => n.Flag == "Ethic");
            var result = new ProgressAddStudyEthic { StudyId = studyId, Stage = stage, IsNew = ethic == null };
            if (ethic == null)
            {
                // The new node goes last: its SortIndex is one past the highest in the stage, or 1
                // when the stage has no nodes.
                var bo = new ProgressBO { StudyId = studyId, Stage = stage, Name = "伦理审查", Flag = "Ethic", SortIndex = nodes.Select(n => n.SortIndex).DefaultIfEmpty(0).Max() + 1, ParentId = "" };
                Save(bo);
                ethic = new ProgressPavedVO { Id = bo.Id, Name = bo.Name };
            }
            result.ProgressId = ethic.Id;
            result.Name = ethic.Name;
            return result;
        }

        /// <summary>The sub-progress of the dynamic node for the data, made from its child nodes when missing</summary>
        public SubProgressVO CheckAndInitSubProgress(CheckAndInitSubProgressBO bo)
        {
            var sub = CheckAndGetSubProgress(bo);
            var node = Get(bo.ProgressId);
            // An existing sub-progress is returned as is; for a missing or non-dynamic node
            // nothing is made and null is returned.
            if (sub != null || node == null || !node.IsDynamic)
                return sub;
            // DataId ties the sub-progress to one record, and Name falls back to the node's name.
            sub = new SubProgressVO { Id = Guid.NewGuid().ToString(), StudyId = node.StudyId, DynamicId = node.Id, DataId = bo.DataId ?? "", Name = bo.Name ?? node.Name, CreateTime = DateTime.Now, IsNew = true };
            new DAL.Base.BaseDAL<DynamicProgressVO>().Save(sub);
            // The sub-flow is made from the dynamic node's main-flow children, in their sort
            // order.
            var children = SQLServerDAL.Query<ProgressVO>("SELECT * FROM Progress WHERE ParentId = @Id AND IFNULL(MainId, '') = '' ORDER BY SortIndex, rowid", node);
            // The copies become root nodes of a flow keyed by MainId = sub.Id, so Nodes with that
            // MainId returns them apart from the main flow.
            CopyNodes(children, n => { n.MainId = sub.Id; n.ParentId = ""; });
            // Stage is left at 0, so InitRunning works over every stage of the new flow and starts
            // the nodes that have no predecessor.
            new ProgressRunningBLL().InitRunning(new ProgressBO { StudyId = node.StudyId, MainId = sub.Id, Online = bo.Online });
            sub.Nodes = Nodes(node.StudyId, "", 0, sub.Id).Cast<ProgressVO>().ToList();
            return sub;
        }

        public SubProgressVO CheckAndGetSubProgress(CheckAndInitSubProgressBO bo)
        {
            // A null DataId is matched as empty, the value that CheckAndInitSubProgress stores.
            var sub = SQLServerDAL.First<SubProgressVO>("SELECT * FROM DynamicProgress WHERE DynamicId = @ProgressId AND DataId = @DataId", new { bo.ProgressId, DataId = bo.DataId ?? "" });
            if (sub != null)
                sub.Nodes = Nodes(sub.StudyId, "", 0, sub.Id).Cast<ProgressVO>().ToList();
            return sub;
        }

        /// <summary>Removes the progress data of studies that no longer exist</summary>
        public bool ClearStudyData()
        {
            // Rows with an empty StudyId, which are template rows, are kept; only rows of a
            // missing study are deleted.
            const string gone = "StudyId <> '' AND StudyId NOT IN (SELECT Id FROM Study)";
            // The table names are fixed literals, and Progress is cleared last, after the tables
            // that refer to nodes.
            foreach (var table in new[] { "ProgressRunning", "ProgressRunningHistory", "ProgressRecord", "FlowChart", "ProgressEvent", "ProgressRemind", "ProgressRole", "ProgressConfig", "ProgressSwitch", "ProgressDebugLog", "ProgressDebugLogItem", "StudyFileCategory", "DynamicProgress", "Progress" })
                SQLServerDAL.Execute($"DELETE FROM {table} WHERE {gone}");
            return true;
        }

        /// <summary>Due reminders of running nodes become reminders of the responsible users, except in studies whose IsRemind switch is off</summary>
        public bool GetProgressInfos()
        {
            // A reminder is due when the running node's DueDate minus the reminder's Days falls at
            // or before now, with julianday differences in days. Example: a DueDate 3 days ahead
            // with Days 5 is due, but with Days 2 it is not yet. Template reminders with an empty
            // StudyId are skipped, and a study without a switch row counts as switched on.
            var due = SQLServerDAL.Query<ProgressRemindVO>(
                "SELECT m.Id, p.StudyId, p.Id ProgressId, p.Name, m.Content, m.Days FROM ProgressRemind m JOIN Progress p ON p.Id = m.ProgressId JOIN ProgressRunning r ON r.Id = p.Id " +
                "WHERE m.StudyId <> '' AND r.Status = 1 AND r.DueDate IS NOT NULL AND julianday(r.DueDate) - m.Days <= julianday(@now) " +
                "AND NOT EXISTS (SELECT 1 FROM ProgressSwitch s WHERE s.StudyId = p.StudyId AND IFNULL(s.IsRemind, 1) = 0)", new { now = DateTime.Now });
            // The NOT EXISTS guard gives each reminder to each user only once, so repeated
            // scheduled runs do not duplicate TaskRemind rows.
            foreach (var remind in due)
                foreach (string userId in ResponsibleUsers(remind.StudyId, remind.ProgressId))
                    SQLServerDAL.Execute("INSERT INTO TaskRemind (Id, RemindId, StudyId, ProgressId, UserId, Title, Content, IsRead, CreateTime) " +
                        "SELECT @Id, @RemindId, @StudyId, @ProgressId, @userId, @Name, @Content, 0, @now WHERE NOT EXISTS (SELECT 1 FROM TaskRemind WHERE RemindId = @RemindId AND UserId = @userId)",
                        new { Id = Guid.NewGuid().ToString(), RemindId = remind.Id, remind.StudyId, remind.ProgressId, userId, remind.Name, remind.Content, now = DateTime.Now });
            return true;
        }

        /// <summary>Due running nodes become tasks of their responsible roles, except in studies whose IsTask switch is off</summary>
        public bool GetTaskInfos()
        {
            // Takes running nodes whose DueDate is at or before now; a null DueDate makes the
            // comparison null and leaves the node out.
            var due = SQLServerDAL.Query<ProgressInfoVO>("SELECT p.*, r.DueDate FROM Progress p JOIN ProgressRunning r ON r.Id = p.Id WHERE r.Status = 1 AND julianday(r.DueDate) <= julianday(@now) " +
                "AND NOT EXISTS (SELECT 1 FROM ProgressSwitch s WHERE s.StudyId = p.StudyId AND IFNULL(s.IsTask, 1) = 0)", new { now = DateTime.Now });
            foreach (var node in due)
            {
                // Commas are wrapped around ProgressIds so LIKE matches whole ids only: ',a,b,'
                // contains ',b,' but no fragment of a longer id. When no role matches, one empty
                // RoleId is used, so the task is still written.
                var roles = SQLServerDAL.Query<string>("SELECT RoleId FROM ProgressRole WHERE StudyId = @StudyId AND ',' || ProgressIds || ',' LIKE '%,' || @Id || ',%'", node).DefaultIfEmpty("");
                // The guard on ProgressId, RoleId and DueDate means a node gets another task only
                // when its DueDate changes, for example after it runs again.
                foreach (string roleId in roles)
                    SQLServerDAL.Execute("INSERT INTO Task (Id, StudyId, ProgressId, RoleId, Name, DueDate, Status, CreateTime) SELECT @Id, @StudyId, @ProgressId, @roleId, @Name, @DueDate, 0, @now " +
                        "WHERE NOT EXISTS (SELECT 1 FROM Task WHERE ProgressId = @ProgressId AND RoleId = @roleId AND DueDate = @DueDate)",
                        new { Id = Guid.NewGuid().ToString(), node.StudyId, ProgressId = node.Id, roleId, node.Name, node.DueDate, now = DateTime.Now });
            }
            return true;
        }

        /// <summary>The users holding a role responsible for the node</summary>
        internal static List<string> ResponsibleUsers(string studyId, string progressId)
        {
            // Users come from RoleUser rows of the same study whose role has the node in
            // ProgressIds, matched with the same comma-wrapped LIKE; DISTINCT lists a user who
            // holds several such roles only once.
            return SQLServerDAL.Query<string>("SELECT DISTINCT ru.UserId FROM ProgressRole pr JOIN RoleUser ru ON ru.RoleId = pr.RoleId AND ru.StudyId = pr.StudyId " +
                "WHERE pr.StudyId = @studyId AND ',' || pr.ProgressIds || ',' LIKE '%,' || @progressId || ',%'", new { studyId, progressId });
        }

        /// <summary>The template nodes</summary>
        public List<M_Progress> GetTempList()
        {
            // Template nodes are those with an empty or null StudyId, across all templates.
            return SQLServerDAL.Query<M_Progress>("SELECT Id, Name, Stage FROM Progress WHERE IFNULL(StudyId, '') = '' ORDER BY SortIndex, rowid");
        }

        /// <summary>Stores a GBase task as the template node of its id</summary>
        public bool SaveIGCPTask(IGCPSyncTaskBO task)
        {
            // A missing task or an empty taskname returns false without saving; otherwise other_id
            // becomes the node Id and taskstep is cast straight to ProgressStage.
            return !string.IsNullOrEmpty(task?.taskname) && Save(new ProgressBO { Id = task.other_id, Name = task.taskname, Stage = (ProgressStage)task.taskstep, IsTemplate = true });
        }

        /// <summary>The nodes of the study (of the template when StudyId is empty) other than bo.Id; only the roots when ParentId is empty</summary>
        public new List<ProgressDropVO> GetEntryList(ProgressBO bo)
        {
            // A null ParentId drops the parent filter, while an empty one keeps only root nodes;
            // the node bo.Id itself is left out.
            return SQLServerDAL.Query<ProgressDropVO>("SELECT Id Value, Name Text, NodeType, ParentId FROM Progress WHERE IFNULL(StudyId, '') = @StudyId AND (@tpl = '' OR ProgressTemplateId = @tpl) " +
                "AND Id <> @Id AND (@ParentId IS NULL OR IFNULL(ParentId, '') = @ParentId) ORDER BY SortIndex, rowid",
                new { StudyId = bo.StudyId ?? "", tpl = bo.ProgressTemplateId ?? "", Id = bo.Id ?? "", bo.ParentId });
        }

        /// <summary>The nodes booked in appointments</summary>
        public List<DataEntryVO> GetAppointProgressList()
        {
            // Items with Status 3 are left out, and DISTINCT lists a node once however many items
            // book it.
            return SQLServerDAL.Query<DataEntryVO>("SELECT DISTINCT p.Id Value, p.Name Text FROM Progress p JOIN AppointmentItem i ON i.NodeId = p.Id WHERE i.Status <> 3 ORDER BY p.Name");
        }
    }
}
