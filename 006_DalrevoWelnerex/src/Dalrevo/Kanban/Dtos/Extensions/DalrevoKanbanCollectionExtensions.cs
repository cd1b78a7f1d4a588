/*
 * Adds a sequence to a list, skipping null elements and treating a null sequence as nothing to
 * add. The empty AddRangeAny marker argument makes a call like list.Add(AddRange.Any, items) bind
 * here instead of to List<T>.Add.
 */
using System;
using System.Collections.Generic;


#nullable enable

namespace Dalrevo.Kanban.Dtos.Extensions;

public static class DalrevoKanbanCollectionExtensions
{
    public static void Add<T>(this List<T> list, AddRange.AddRangeAny i, IEnumerable<T>? items)
            where T : class
    {
        if (list == null) throw new ArgumentNullException(nameof(list));
        if (items == null) return;  // Can be null.

        foreach (T item in items)
        {
            if (item != null)   // item may be null.
                list.Add(item);
        }
    }
}


public readonly struct AddRange
{
    /// <summary>
    /// Returns the default of an empty struct. The value carries no data and only selects the
    /// overload.
    /// </summary>
    public static AddRangeAny Any => default;


    public readonly struct AddRangeAny
    {
    }
}
