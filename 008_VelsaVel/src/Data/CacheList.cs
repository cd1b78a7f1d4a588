/*
 * Wraps a list as a read-only view stamped with the UTC time of construction; later changes to the
 * source list show through.
 */
namespace VelsaVel.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    internal class CacheList<T> : ReadOnlyCollection<T>
    {
        public CacheList(IList<T> source)
            : base(source)
        {
            this.TimestampUtc = DateTime.UtcNow;
        }

        public DateTime TimestampUtc { get; }
    }
}
