/*
 * Null-checked first and last accessors for read-only lists, in two forms. One form works over the
 * IReadOnlyList interface, and the other is generic over the list type itself. The First and Last
 * variants do no count check, while the OrDefault variants return default for an empty list.
 */
namespace VelsaVel;

public static class GenericListExtensions
{
    public static TItem First2<TItem>(this IReadOnlyList<TItem> list)
    {
        if (list == null)
        {
            throw new ArgumentNullException(nameof(list));
        }
        // No count check is made, so an empty list reaches the indexer with index 0 and its own
        // bounds handling applies.
        return list[0];
    }

    public static TItem Last2<TItem>(this IReadOnlyList<TItem> list)
    {
        if (list == null)
        {
            throw new ArgumentNullException(nameof(list));
        }
        // For an empty list this asks the indexer for index -1.
        return list[list.Count - 1];
    }

    public static TItem FirstOrDefault2<TItem>(this IReadOnlyList<TItem> list)
    {
        if (list == null)
        {
            throw new ArgumentNullException(nameof(list));
        }
        if (list.Count == 0)
        {
            // default is null for reference types and the zero value for value types.
            return default!;
        }
        return list[0];
    }

    public static TItem LastOrDefault2<TItem>(this IReadOnlyList<TItem> list)
    {
        if (list == null)
        {
            throw new ArgumentNullException(nameof(list));
        }
        var index = list.Count - 1;
        // With Count 3 the index is 2; with Count 0 it is -1 and default is returned.
        return index >= 0 ? list[index] : default!;
    }

    /// <summary>
    /// Taking the list type as TList lets a struct list be used without boxing. C# does not infer
    /// TItem from the constraint, so callers must give both type arguments.
    /// </summary>
    public static TItem First3<TList, TItem>(this TList list)
        where TList : IReadOnlyList<TItem>
    {
        // When TList is a value type this comparison is always false, so the check only acts for
        // reference-type lists.
        if (list == null)
        {
            throw new ArgumentNullException(nameof(list));
        }
        return list[0];
    }

    public static TItem Last3<TList, TItem>(this TList list)
        where TList : IReadOnlyList<TItem>
    {
        if (list == null)
        {
            throw new ArgumentNullException(nameof(list));
        }
        return list[list.Count - 1];
    }

    public static TItem FirstOrDefault3<TList, TItem>(this TList list)
        where TList : IReadOnlyList<TItem>
    {
        if (list == null)
        {
            throw new ArgumentNullException(nameof(list));
        }
        if (list.Count == 0)
        {
            return default!;
        }
        return list[0];
    }

    public static TItem LastOrDefault3<TList, TItem>(this TList list)
        where TList : IReadOnlyList<TItem>
    {
        if (list == null)
        {
            throw new ArgumentNullException(nameof(list));
        }
        var index = list.Count - 1;
        return index >= 0 ? list[index] : default!;
    }
}
