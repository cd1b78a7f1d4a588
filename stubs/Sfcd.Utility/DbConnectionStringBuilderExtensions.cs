// Stands in for Sfcd.Utility's DbConnectionStringBuilder extensions: the members this project's files call.
using System.Data.Common;

namespace Sfcd.Utility
{
    public static class DbConnectionStringBuilderExtensions
    {
        /// <summary>A copy of the keys that are set in the builder, with their values; keys compare without regard to case.</summary>
        public static Dictionary<string, object?> ToDictionary2(this DbConnectionStringBuilder builder)
        {
            var dict = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in builder.Keys)
            {
                if (builder.ShouldSerialize(key)) dict[key] = builder[key];
            }
            return dict;
        }
    }
}
