using System.Collections.Generic;
using System.Linq;
using Ixralia.BLL.Factory;
using Ixralia.DAL;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Trigger;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Form;

namespace Ixralia.BLL
{
    public partial class FormNavBLL
    {
        /// <summary>The nav bo.Id with its items, grids and triggers and the count of the study's rows</summary>
        public FormNavInfoVO GetFormNavInfo(BaseBO bo)
        {
            var nav = Get(bo.Id, bo.Online?.Language);
            if (nav == null)
                return null;
            var session = SessionFactory.SessionService;
            return new FormNavInfoVO
            {
                Nav = nav, ItemList = session.FormItemBLL.GetList(new FormItemBO { NavId = bo.Id }),
                GridList = session.FormGridBLL.GetList(new FormGridBO { NavId = bo.Id }),
                TriggerList = session.FormTriggerBLL.GetList(new TriggerBO { NavId = bo.Id }), DataCount = FormTable.Of(bo.Id)?.Count(bo.StudyId) ?? 0
            };
        }
    }

    public partial class FormDataSetBLL
    {
        /// <summary>The study's rows of the data set whose id or name is bo.Flag: its form's rows that fit its conditions; none when there is no such set</summary>
        public FormDataSetQueryVO GetDataListByFlag(FormDataSetQueryBO bo)
        {
            var set = SQLServerDAL.First<FormDataSetVO>("SELECT * FROM FormDataSet WHERE Id = @Flag OR Name = @Flag ORDER BY rowid LIMIT 1", new { bo.Flag });
            var table = set == null ? null : FormTable.Of(set.NavId);
            if (table == null)
                return new FormDataSetQueryVO();
            var rows = table.Rows(new FormRowQuery { StudyId = bo.StudyId, Conditions = table.Conditions("FormDataSetFilter", "DataSetId", set.Id) }, out int count);
            return new FormDataSetQueryVO { DataSetId = set.Id, Name = set.Name, Rows = rows, TotalCount = count };
        }
    }
}
