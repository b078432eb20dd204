using System;
using System.Collections.Generic;
using System.Linq;

namespace Common
{
    /// <summary>Trees from flat lists of items that name their parent</summary>
    public static class TreeHelper
    {
        /// <summary>
        /// The items under the root, each with its children set; with no root, the items whose
        /// parent is not in the list
        /// </summary>
        public static List<T> Build<T>(List<T> items, Func<T, string> id, Func<T, string> parentId, Action<T, List<T>> setChildren, string root = null)
        {
            var ids = new HashSet<string>(items.Select(id));
            List<T> Under(string parent, int depth)
            {
                var children = items.Where(i => parent == null ? !ids.Contains(parentId(i) ?? "") : parentId(i) == parent).ToList();
                foreach (var item in children)
                    setChildren(item, depth < 32 ? Under(id(item), depth + 1) : new List<T>());
                return children;
            }
            return Under(string.IsNullOrEmpty(root) ? null : root, 0);
        }
    }
}
