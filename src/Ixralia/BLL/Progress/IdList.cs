using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixralia.BLL
{
    /// <summary>Helpers of the progress area</summary>
    internal static class ProgressSql
    {
        /// <summary>The ids of a comma separated list</summary>
        public static List<string> Ids(string ids)
        {
            return (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s != "").ToList();
        }
    }
}
