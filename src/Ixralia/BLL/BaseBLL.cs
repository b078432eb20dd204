using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.Common;
using Ixralia.DAL.Base;
using Ixralia.Model.BO;
using Ixralia.Model.Common;
using Ixralia.Model.Enum;

namespace Ixralia.BLL
{
    /// <summary>
    /// The plain business of one entity: TVO is the stored entity, TBO the business object that
    /// carries its fields and the caller's context. A BLL adds only its special methods.
    /// </summary>
    public class BaseBLL<TVO, TBO> where TVO : class, new() where TBO : BaseBO
    {
        protected readonly BaseDAL<TVO> dal = new BaseDAL<TVO>();

        /// <summary>The column that orders the entities and that UpdateSortIndex numbers</summary>
        protected virtual string SortColumn => "SortIndex";

        public virtual TVO Get(string id)
        {
            return dal.Get(id);
        }

        /// <summary>The entity with its Name in the language, where a translation is stored</summary>
        public virtual TVO Get(string id, string language)
        {
            var vo = Get(id);
            return vo == null ? null : dal.Translate(new List<TVO> { vo }, language)[0];
        }

        /// <summary>
        /// The entities whose columns equal the BO's non-empty ...Id properties, with the
        /// BO's PageInfo keyword and paging, named in bo.Online.Language; the full count goes to bo.PageInfo.RowCount
        /// </summary>
        public virtual List<TVO> GetList(TBO bo)
        {
            var filters = bo.GetType().GetProperties()
                .Where(p => p.Name.EndsWith("Id") && p.PropertyType == typeof(string) && !string.IsNullOrEmpty((string)p.GetValue(bo)))
                .ToDictionary(p => p.Name, p => p.GetValue(bo));
            var page = bo.PageInfo ?? (bo.PageInfo = new PageInfo());
            var list = dal.GetList(filters, page.Keyword, page.PageIndex, page.PageSize, out int rowCount, SortColumn);
            page.RowCount = rowCount;
            return dal.Translate(list, bo.Online?.Language);
        }

        /// <summary>Inserts the entity when bo.Id is empty, filling bo.Id; else updates it</summary>
        public virtual bool Save(TBO bo)
        {
            if (string.IsNullOrEmpty(bo.Id))
                bo.Id = Guid.NewGuid().ToString();
            return dal.Save(ObjectHelper.AutoMapping<TVO>(bo)) > 0;
        }

        public virtual bool Delete(string id)
        {
            return dal.Delete(id) > 0;
        }

        public virtual bool Delete(string[] ids)
        {
            return dal.Delete(ids) > 0;
        }

        public virtual bool SoftDelete(string id)
        {
            return dal.SoftDelete(id) > 0;
        }

        /// <summary>Moves fromId before or after toId among the entities under parentId and renumbers them</summary>
        public virtual int UpdateSortIndex(string fromId, ShiftType shiftType, string toId, string parentId)
        {
            return dal.UpdateSortIndex(fromId, shiftType == ShiftType.After, toId, parentId, SortColumn);
        }

        public virtual int UpdateSortIndex(UpdateSortIndexBO bo)
        {
            return UpdateSortIndex(bo.FromId, bo.ShiftType, bo.ToId, bo.ParentId);
        }

        /// <summary>Drop-down entries of the entities: Value is the Id, Text the Name</summary>
        public virtual List<DataEntryVO> GetEntryList(TBO bo)
        {
            return GetList(bo).Select(vo => new DataEntryVO
            {
                Value = (string)typeof(TVO).GetProperty("Id").GetValue(vo),
                Text = typeof(TVO).GetProperty("Name")?.GetValue(vo) as string
            }).ToList();
        }
    }
}
