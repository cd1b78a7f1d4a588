/*
 * LINQ helpers that drop null elements and yield the rest with a non-nullable element type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrevo.Welnerex.Dtos.Internal
{
    public static class DalrevoWelnerexEnumerableExtensions
    {
        /// <summary>
        /// The null check runs at call time, because this method is not an iterator, while
        /// filtering waits until enumeration; for example, {1, null, 3} yields 1 and 3.
        /// </summary>
        public static IEnumerable<T> WhereStructNotNull<T>(this IEnumerable<T?> source)
            where T : struct
        {
            if (source is null) throw new ArgumentNullException(nameof(source));
            return source.Where(item => item.HasValue).Select(item => item!.Value);
        }

        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T?> source)
            where T : class
        {
            if (source is null) throw new ArgumentNullException(nameof(source));
            return source.Where(item => item is not null).Select(item => item!);
        }
    }
}
