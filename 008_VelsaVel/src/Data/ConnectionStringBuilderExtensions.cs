/*
 * Copies each key of a connection-string builder, with the value TryGetValue gives for it, into a
 * new dictionary whose lookups ignore case.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace VelsaVel.Data;

public static class ConnectionStringBuilderExtensions
{
    public static Dictionary<string, object?> ToDictionary2(this DbConnectionStringBuilder csb)
    {
        if (csb == null)
        {
            throw new ArgumentNullException(nameof(csb));
        }

        Dictionary<string, object?> dict = new(StringComparer.OrdinalIgnoreCase);

        foreach (string key in csb.Keys)
        {
            // Keys whose value TryGetValue cannot fetch are left out of the result.
            if (csb.TryGetValue(key, out object? value))
            {
                dict.Add(key, value);
            }
        }

        return dict;
    }
}
