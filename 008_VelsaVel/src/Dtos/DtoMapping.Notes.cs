using System;
using System.Collections.Generic;
using Dalrevo.Kanban.Dtos.Extensions;

namespace VelsaVel.Dtos
{
    /// <summary>
    /// Notes that the data sources' mappings add to model records.
    /// </summary>
    public static partial class DtoMapping
    {
        /// <summary>
        /// Adds a note under <paramref name="key"/>; like the list overload of AddRange.Any, a null
        /// value adds nothing.
        /// </summary>
        public static void Add(this Dictionary<string, string> notes, string key, AddRange.AddRangeAny i, string? value)
        {
            if (notes == null) throw new ArgumentNullException(nameof(notes));
            if (value == null) return;
            notes.Add(key, value);
        }
    }
}
