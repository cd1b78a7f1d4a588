using System;
using System.Collections.Generic;
using System.Linq;

namespace VelsaVel
{
    /// <summary>An inclusive range of integers, Min..Max.</summary>
    public sealed class Range
    {
        public Range(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public int Min { get; }

        public int Max { get; }

        /// <summary>
        /// Covers the distinct values of <paramref name="source"/>, in ascending order, with ranges
        /// that each span at most <paramref name="maxChunkSize"/> values (Max - Min + 1).
        /// </summary>
        public static IEnumerable<Range> GetRanges(IEnumerable<int> source, int maxChunkSize)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (maxChunkSize < 1) throw new ArgumentOutOfRangeException(nameof(maxChunkSize), maxChunkSize, "Value must be 1 or greater.");

            Range? current = null;
            foreach (int value in source.Distinct().OrderBy(v => v))
            {
                if (current != null && (long)value - current.Min < maxChunkSize)
                {
                    current = new Range(current.Min, value);
                    continue;
                }
                if (current != null) yield return current;
                current = new Range(value, value);
            }
            if (current != null) yield return current;
        }

        public override string ToString() => Min + ".." + Max;
    }
}
