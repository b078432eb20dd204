/*
 * Business classes for the data around progress nodes: templates, workflow config and study
 * status, status logs, events, reminders, records, per-study switches, debug logs and dynamic
 * sub-progresses. Several of them override Save or Delete from the shared base to set keys or
 * cascade. Templates delete their nodes and reminders, reminders of a template drop their StudyId,
 * switch rows take the StudyId as their Id, and debug logs save their items first. Template
 * copying reuses ProgressBLL.CopyNodes, so the links point to the copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.DAL.Base;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Progress;
using Ixralia.Model.BO.SysMgr;
using Ixralia.Model.BO.Util;
using Ixralia.Model.Enum;
using Ixralia.Model.VO.Progress;
using Ixralia.Model.VO.Role;
using Ixralia.DAL;

namespace Ixralia.BLL
{
    /// <summary>进度模板</summary>
    public class ProgressTemplateBLL : BaseBLL<ProgressTemplateVO, ProgressTemplateBO>
    {
        public override bool Save(ProgressTemplateBO bo)
        {
            // The caller's user is used only when no creator was given.
            bo.CreateUserId = bo.CreateUserId ?? bo.Online?.UserId;
            return base.Save(bo);
        }

        /// <summary>Deletes the template with its nodes and reminders</summary>
        public override bool Delete(string id)
        {
            // Only template rows of this template, those with an empty StudyId, are deleted; study
            // nodes made from it keep their ProgressTemplateId and are not touched.
            SQLServerDAL.Execute("DELETE FROM Progress WHERE StudyId = '' AND ProgressTemplateId = @id; DELETE FROM ProgressRemind WHERE StudyId = '' AND ProgressTemplateId = @id", new { id });
            return base.Delete(id);
        }

        /// <summary>A copy of the template and its nodes, made by the user</summary>
        public bool ProgressTemplateCopy(string templateId, OnlineInfo online)
        {
            var template = Get(templateId);
            if (template == null)
                return false;
            // The copy keeps the source's stage and remark, takes the caller as creator and adds
            // -copy to the name.
            var copy = new ProgressTemplateBO { Name = template.Name + "-copy", Stage = template.Stage, Remark = template.Remark, CreateUserId = online?.UserId };
            Save(copy);
            // Nodes of every stage (stage 0) are copied with their links remapped and moved to
            // copy.Id; reminders are not copied.
            new ProgressBLL().CopyNodes(ProgressBLL.Nodes("", templateId, 0, ""), n => n.ProgressTemplateId = copy.Id);
            return true;
        }
    }

    /// <summary>工作流配置与项目状态</summary>
    public class ProgressConfigBLL : BaseBLL<ProgressConfigVO, ProgressConfigSaveBO>
    {
        public List<ProgressConfigVO> GetList(string studyId)
        {
            return GetList(new ProgressConfigSaveBO { StudyId = studyId });
        }

        /// <summary>Sets the study's status and logs it</summary>
        public bool SaveStudyStatus(StudyStatusBO bo)
        {
            // When no study matches, no row is updated and no log is written.
            if (SQLServerDAL.Execute("UPDATE Study SET Status = @Status WHERE Id = @StudyId", new { Status = (int)bo.Status, bo.StudyId }) == 0)
                return false;
            // Writes a status log row with the new status, remark and caller; its result is this
            // method's result.
            return new StudyStatusLogBLL().GetStudyStatusLog(new StudyStatusLogBo { StudyId = bo.StudyId, Status = bo.Status, Remark = bo.Remark, Online = bo.Online });
        }
    }

    /// <summary>项目状态日志</summary>
    public class StudyStatusLogBLL : BaseBLL<StudyStatusLogVO, StudyStatusLogBo>
    {
        /// <summary>Writes the status log row of the caller</summary>
        public bool GetStudyStatusLog(StudyStatusLogBo bo)
        {
            // Each call adds a new row with a fresh Id and the current time; UserId is null when
            // there is no caller.
            return new BaseDAL<StudyStatusLogVO>().Save(new StudyStatusLogVO { Id = Guid.NewGuid().ToString(), StudyId = bo.StudyId, Status = bo.Status, Remark = bo.Remark, UserId = bo.Online?.UserId, CreateTime = DateTime.Now }) > 0;
        }
    }

    /// <summary>项目事件</summary>
    public class ProgressEventBLL : BaseBLL<ProgressEventVO, ProgressEventBO>
    {
    }

    /// <summary>甘特图提醒</summary>
    public class ProgressRemindBLL : BaseBLL<ProgressRemindVO, ProgressRemindBO>
    {
        /// <summary>A reminder of a template belongs to no study</summary>
        public override bool Save(ProgressRemindBO bo)
        {
            // A reminder with a template id counts as a template reminder, and the empty StudyId
            // is what GetList and InitProgress use to tell the two kinds apart.
            if (!string.IsNullOrEmpty(bo.ProgressTemplateId))
                bo.StudyId = "";
            return base.Save(bo);
        }

        /// <summary>The study's reminders, or the template's when studyId is empty</summary>
        public List<ProgressRemindVO> GetList(string studyId, string templateId, ProgressStage stage)
        {
            // With a studyId, the study's reminders of any template are returned; with an empty
            // one, only the template rows of templateId. A stage of 0 means every stage.
            return SQLServerDAL.Query<ProgressRemindVO>("SELECT * FROM ProgressRemind WHERE StudyId = @studyId AND (@studyId <> '' OR ProgressTemplateId = @templateId) AND (@stage = 0 OR Stage = @stage) ORDER BY rowid",
                new { studyId = studyId ?? "", templateId = templateId ?? "", stage = (int)stage });
        }
    }

    /// <summary>过程记录</summary>
    public class ProgressRecordBLL : BaseBLL<ProgressRecordVO, BaseBO>
    {
        public List<ProgressRecordVO> GetRecordList(string progressId)
        {
            return SQLServerDAL.Query<ProgressRecordVO>("SELECT * FROM ProgressRecord WHERE ProgressId = @progressId ORDER BY rowid", new { progressId });
        }
    }

    /// <summary>项目开关，一项目一行</summary>
    public class ProgressSwitchBLL : BaseBLL<ProgressSwitchVO, ProgressSwitchBO>
    {
        public override bool Save(ProgressSwitchBO bo)
        {
            // The row Id is the StudyId, so every save for a study targets the same row Id.
            bo.Id = bo.StudyId;
            return base.Save(bo);
        }
    }

    /// <summary>调试日志</summary>
    public class ProgressDebugLogBLL : BaseBLL<ProgressDebugLogVO, ProgressDebugLogBO>
    {
        /// <summary>
        /// The items are saved through their own DAL into their own table.
        /// </summary>
        private readonly BaseDAL<ProgressDebugLogItemVO> items = new BaseDAL<ProgressDebugLogItemVO>();

        /// <summary>Saves the log of the caller with its items</summary>
        public override bool Save(ProgressDebugLogBO bo)
        {
            // Items are saved first, with new Ids and the log's StudyId, so ItemIds can list them
            // below; bo.Items must not be null.
            foreach (var item in bo.Items)
            {
                item.Id = Guid.NewGuid().ToString();
                item.StudyId = bo.StudyId;
                items.Save(item);
            }
            var vo = Ixralia.Common.ObjectHelper.AutoMapping<ProgressDebugLogVO>(bo);
            // A given Id is kept; otherwise a new one is made and written back to bo.Id for the
            // caller.
            vo.Id = string.IsNullOrEmpty(bo.Id) ? Guid.NewGuid().ToString() : bo.Id;
            // The log's user falls back to the caller, while UserName always comes from the
            // caller.
            vo.UserId = string.IsNullOrEmpty(bo.UserId) ? bo.Online?.UserId : bo.UserId;
            vo.UserName = bo.Online?.UserName;
            vo.ItemIds = string.Join(",", bo.Items.Select(i => i.Id));
            vo.CreateTime = DateTime.Now;
            bo.Id = vo.Id;
            return dal.Save(vo) > 0;
        }

        /// <summary>The study's logs, of the progress and user where given, Keyword in the content, paged</summary>
        public override List<ProgressDebugLogVO> GetList(ProgressDebugLogBO bo)
        {
            // A null or empty ProgressId or UserId drops that filter, and the keyword is wrapped
            // in %, so an empty keyword matches everything. Paging happens in memory after the
            // query.
            return SQLServerDAL.Query<ProgressDebugLogVO>("SELECT * FROM ProgressDebugLog WHERE StudyId = @StudyId AND (IFNULL(@ProgressId, '') = '' OR ProgressId = @ProgressId) " +
                "AND (IFNULL(@UserId, '') = '' OR UserId = @UserId) AND IFNULL(Content, '') LIKE @keyword ORDER BY rowid", new { bo.StudyId, bo.ProgressId, bo.UserId, keyword = "%" + bo.PageInfo.Keyword + "%" }).Page(bo.PageInfo);
        }

        public List<ProgressFilterItemVO> GetProgressFilterItemList(string studyId)
        {
            // One row per node with its log count, ordered by each node's first log.
            return SQLServerDAL.Query<ProgressFilterItemVO>("SELECT ProgressId, MAX(ProgressName) ProgressName, COUNT(*) Count FROM ProgressDebugLog WHERE StudyId = @studyId GROUP BY ProgressId ORDER BY MIN(rowid)", new { studyId });
        }

        public List<UserVO> GetUserList(string studyId)
        {
            return SQLServerDAL.Query<UserVO>("SELECT UserId, MAX(UserName) UserName FROM ProgressDebugLog WHERE StudyId = @studyId GROUP BY UserId ORDER BY MIN(rowid)", new { studyId });
        }

        public List<ProgressDebugLogItemVO> GetItemList(string itemIds)
        {
            // The ids come from a log's ItemIds comma list.
            return SQLServerDAL.Query<ProgressDebugLogItemVO>("SELECT * FROM ProgressDebugLogItem WHERE Id IN @ids ORDER BY rowid", new { ids = IdList.Parse(itemIds) });
        }

        /// <summary>Deletes the study's logs and their items</summary>
        public override bool Delete(string studyId)
        {
            // The id passed is a StudyId, so all of the study's logs go, with their items removed
            // first. The result is true when any log row was deleted.
            SQLServerDAL.Execute("DELETE FROM ProgressDebugLogItem WHERE StudyId = @studyId", new { studyId });
            return SQLServerDAL.Execute("DELETE FROM ProgressDebugLog WHERE StudyId = @studyId", new { studyId }) > 0;
        }
    }

    /// <summary>动态子项目</summary>
    public class DynamicProgressBLL : BaseBLL<DynamicProgressVO, BaseBO>
    {
        /// <summary>The sub-progresses of the dynamic node</summary>
        public List<DynamicProgressVO> List(string dynamicId, bool withNodes)
        {
            // Rows are read as SubProgressVO so Nodes can be filled; a sub-progress's nodes are
            // those whose MainId is its Id.
            var list = SQLServerDAL.Query<SubProgressVO>("SELECT * FROM DynamicProgress WHERE DynamicId = @dynamicId ORDER BY rowid", new { dynamicId });
            if (withNodes)
                list.ForEach(s => s.Nodes = ProgressBLL.Nodes(s.StudyId, "", 0, s.Id).Cast<ProgressVO>().ToList());
            return list.Cast<DynamicProgressVO>().ToList();
        }
    }
}
