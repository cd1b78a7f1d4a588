using System.Collections.Generic;
using System.Linq;

namespace Dalrevo.Welnerex.Dtos;

/// <summary>
/// Order of the kept items is preserved, and an empty or all-null source gives an empty list, never
/// null.
/// </summary>
public static class CollectionExtensions
{
    // For legacy collections that might have null items, filter them out and return non-null collection
    public static IReadOnlyList<T> WhereNotNullToList<T>(this IEnumerable<T?> source) where T : class =>
        source.Where(item => item is not null).Select(item => item!).ToList();
}
