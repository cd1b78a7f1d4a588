/*
 * Builds the list of default data-source configs from a prototype. The list holds either the
 * prototype alone or one copy per given connection string. The Task-returning overloads call the
 * synchronous ones and wrap the finished result with Task.FromResult, so no work runs
 * asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using VelsaVel.Config;

namespace VelsaVel.Data;

public static class DataSourceUtility
{
    public static Task<IReadOnlyList<DataSourceDefaultConfig>> CreateDefaultConfigResultAsTask(
        DataSourceDefaultConfig prototype
    )
    {
        return Task.FromResult(CreateDefaultConfigResult(prototype));
    }

    public static IReadOnlyList<DataSourceDefaultConfig> CreateDefaultConfigResult(DataSourceDefaultConfig prototype)
    {
        if (prototype == null)
        {
            throw new ArgumentNullException(nameof(prototype));
        }

        // This is a one-element list that holds the same prototype instance, not a copy.
        return
        [
            prototype
        ];
    }

    public static Task<IReadOnlyList<DataSourceDefaultConfig>> CreateDefaultConfigResultAsTask(
        DataSourceDefaultConfig prototype,
        params string[] connectionStrings
    )
    {
        return Task.FromResult<IReadOnlyList<DataSourceDefaultConfig>>(
            CreateDefaultConfigResult(prototype, connectionStrings)
        );
    }

    public static IReadOnlyList<DataSourceDefaultConfig> CreateDefaultConfigResult(
        DataSourceDefaultConfig prototype,
        params string[] connectionStrings
    )
    {
        if (prototype == null)
        {
            throw new ArgumentNullException(nameof(prototype));
        }

        // A null or empty array falls back to the single-prototype result, so the returned list is
        // never empty.
        if (connectionStrings == null || connectionStrings.Length == 0)
        {
            return CreateDefaultConfigResult(prototype);
        }

        List<DataSourceDefaultConfig> res = [];

        foreach (string connectionString in connectionStrings)
        {
            // Each copy is marked as a successful discovery. For example, two strings yield two
            // configs in array order, and each has its own connection string.
            DataSourceDefaultConfig current = new(
                prototype,
                discoveryWasSuccessful: true,
                connectionString: connectionString
            );

            res.Add(current);
        }

        return res;
    }
}
