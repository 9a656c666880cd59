/*
 * Lets a sequence be reduced to one item per key, for example people by Id, through the key-based
 * comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeToolPlus.Extensions
{
    public static class DistinctExtensions
    {
        public static IEnumerable<T> Distinct<T, V>(this IEnumerable<T> source, Func<T, V> keySelector)
        {
            return source.Distinct(new CommonEqualityComparer<T, V>(keySelector));
        }
    }
}
