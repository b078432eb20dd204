/*
 * Enums for study stage, node run state and study state. ProgressStage steps by ten from 10 and
 * has no member at 0, so an unset stage matches none of its names.
 */
namespace Ixralia.Model.Enum
{
    /// <summary>项目阶段</summary>
    public enum ProgressStage
    {
        /// <summary>研究准备</summary>
        Research = 10,
        /// <summary>研究实施</summary>
        Production = 20,
        /// <summary>数据分析与总结</summary>
        Analysis = 30
    }

    /// <summary>节点运行状态</summary>
    public enum ProgressStatus
    {
        Waiting = 0,
        Running = 1,
        Done = 2
    }

    /// <summary>项目状态</summary>
    public enum StudyStatus
    {
        Preparing = 0,
        Running = 1,
        Paused = 2,
        Finished = 3
    }
}
