using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixralia.Model.BO.Util
{
    /// <summary>Paging of a list read in full</summary>
    public static class PageUtil
    {
        /// <summary>The page of the list; page.RowCount gets the full count</summary>
        public static List<T> Page<T>(this IEnumerable<T> list, PageInfo page)
        {
            var all = list.ToList();
            page.RowCount = all.Count;
            return page.PageSize > 0 ? all.Skip((Math.Max(page.PageIndex, 1) - 1) * page.PageSize).Take(page.PageSize).ToList() : all;
        }
    }
}
