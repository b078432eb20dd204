using Ixralia.Model.BO;
using Ixralia.Model.VO.Quality;

namespace Ixralia.BLL
{
    /// <summary>项目质控配置: one per study, kept under the study's id</summary>
    public class QualityConfigBLL : BaseBLL<QualityConfigVO, QualityConfigBO>
    {
        public override bool Save(QualityConfigBO bo)
        {
            bo.Id = bo.StudyId;
            return base.Save(bo);
        }
    }

    /// <summary>质控任务</summary>
    public class QualityTaskBLL : BaseBLL<QualityTaskVO, QualityTaskBO>
    {
    }

    /// <summary>质控监查点</summary>
    public class QualityMonitorBLL : BaseBLL<QualityMonitorVO, QualityMonitorBO>
    {
    }
}
