/*
 * Declares two service interfaces with no implementation here: one taking form data and study
 * export queries, one over tasks and reminders built on task objects.
 */
using System.Collections.Generic;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Study;
using Ixralia.Model.BO.Task;
using Ixralia.Model.VO.Study;
using Ixralia.Model.VO.Task;

namespace Ixralia.IBLL
{
    /// <summary>历史项目数据</summary>
    public interface IStudyHistoryBLL
    {
        int CreateStudies(FormDataBO bo);
        int SynCtdms(FormDataBO bo);
        StudyHistoryVO GetStudyHistoryById(string studyId);
        int MergeAccount();
        int MergeStudyHistoryData();
        /// <summary>
        /// totalCount is a ref parameter, so an implementation can write a count back to the caller
        /// beside the list it returns for pageIndex and pageSize.
        /// </summary>
        List<StudyOverViewVO> QueryStudyOverView(StudyExportQueryBO bo, ref int totalCount, int pageIndex, int pageSize);
        string WriteExcel(StudyExportQueryBO bo);
    }
}

namespace Ixralia.IBLL.Lab
{
    /// <summary>任务与个人提醒</summary>
    public interface ITaskCoreBLL
    {
        List<TaskVo> GetTaskList(TaskBo bo);
        List<TaskRemindVo> GetTaskRemindList(TaskRemindBo bo);
        bool AdmitTask(BaseBO bo);
        bool ReadTaskRemind(TaskRemindBo bo);
        bool ClearData();
    }
}
