// Stand-in for the maker's adapters between .NET enumerables and the converted Java iterables.
using System.Collections.Generic;

namespace Velvevio.Dottest.Java.Common.Collections
{
    public sealed class EnumerableToIterableAdapter<T> : java.lang.Iterable
    {
        private readonly IEnumerable<T> _items;

        public EnumerableToIterableAdapter(IEnumerable<T> items)
        {
            _items = items;
        }

        public java.util.Iterator iterator()
        {
            var list = new java.util.ArrayList();
            foreach (T item in _items)
            {
                list.add(item);
            }
            return list.iterator();
        }
    }

    public static class IterableUtil
    {
        public static IEnumerable<T> Adapt<T>(java.lang.Iterable iterable)
        {
            for (var iterator = iterable.iterator(); iterator.hasNext();)
            {
                yield return (T)iterator.next();
            }
        }
    }
}
