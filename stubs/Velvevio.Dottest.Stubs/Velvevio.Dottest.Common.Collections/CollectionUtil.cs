// Stand-in for the maker's collection helpers.
using System.Collections.Generic;
using System.Linq;

namespace Velvevio.Dottest.Common.Collections
{
    public static class CollectionUtil
    {
        public delegate void ForEachDelegate<T>(T item);

        public delegate void BetweenEachDelegate();

        public static ICollection<T> GetEmptyCollection<T>()
        {
            return new T[0];
        }

        public static IEnumerable<T> GetEmptyEnumerable<T>()
        {
            return Enumerable.Empty<T>();
        }

        public static IEnumerable<T> Join<T>(IEnumerable<IEnumerable<T>> collections)
        {
            return collections.SelectMany(collection => collection);
        }

        // Calls forEach on every item and between on every gap between two items.
        public static void ForEach<T>(ICollection<T> items, ForEachDelegate<T> forEach, BetweenEachDelegate between)
        {
            bool first = true;
            foreach (T item in items)
            {
                if (!first)
                {
                    between();
                }
                first = false;
                forEach(item);
            }
        }
    }

    public class Set<T> : HashSet<T>
    {
    }
}
