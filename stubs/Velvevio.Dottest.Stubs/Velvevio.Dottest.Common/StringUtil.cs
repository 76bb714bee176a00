// Stand-in for the maker's string and comparison helpers.
using System;
using System.Collections.Generic;

namespace Velvevio.Dottest.Common
{
    public static class StringUtil
    {
        public static string Join(IEnumerable<string> items, string separator)
        {
            return string.Join(separator, items);
        }
    }

    public static class ComparerUtil
    {
        // Values named in priorities come first, in that order; the others follow, ordered by comparison.
        public static int CompareWithPriority(string first, string second, Comparison<string> comparison, params string[] priorities)
        {
            int firstRank = Rank(first, comparison, priorities);
            int secondRank = Rank(second, comparison, priorities);
            if (firstRank != secondRank)
            {
                return firstRank.CompareTo(secondRank);
            }
            return comparison(first, second);
        }

        private static int Rank(string value, Comparison<string> comparison, string[] priorities)
        {
            for (int i = 0; i < priorities.Length; i++)
            {
                if (comparison(value, priorities[i]) == 0)
                {
                    return i;
                }
            }
            return priorities.Length;
        }
    }
}
