using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixralia.Common.Utility
{
    public static class RandomHelper
    {
        private static readonly Random random = new Random();

        /// <summary>Up to count items in random order, leaving out those the exclude test matches</summary>
        public static List<T> Pick<T>(IEnumerable<T> items, int count, Func<T, bool> exclude)
        {
            lock (random)
                return items.Where(i => !exclude(i)).OrderBy(i => random.Next()).Take(count).ToList();
        }
    }
}
