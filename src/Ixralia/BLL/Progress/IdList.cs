using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixralia.BLL
{
    /// <summary>Comma separated id lists</summary>
    internal static class IdList
    {
        /// <summary>The ids of a comma separated list</summary>
        public static List<string> Parse(string ids)
        {
            return (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s != "").ToList();
        }
    }
}
