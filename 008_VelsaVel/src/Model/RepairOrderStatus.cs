using System;
using System.Collections.Generic;
using System.Linq;

namespace VelsaVel.Model
{
    /// <summary>
    /// One repair-order status of a data source: the value its queries filter on, the text shown,
    /// how many orders it holds, and the key stored in the configuration. Exactly one status of a
    /// source is its default.
    /// </summary>
    public class RepairOrderStatus
    {
        public RepairOrderStatus(string databaseIdentifier, string description, int count, string configIdentifier, bool isDataSourceDefault)
        {
            DatabaseIdentifier = databaseIdentifier ?? throw new ArgumentNullException(nameof(databaseIdentifier));
            Description = description ?? throw new ArgumentNullException(nameof(description));
            Count = count;
            ConfigIdentifier = configIdentifier ?? throw new ArgumentNullException(nameof(configIdentifier));
            IsDataSourceDefault = isDataSourceDefault;
            ListGroupKey = configIdentifier;
        }

        /// <summary>The value the source's queries filter on.</summary>
        public string DatabaseIdentifier { get; }

        public string Description { get; }

        public int Count { get; }

        /// <summary>The key stored in the configuration (DefaultStatus, QuickListStatuses).</summary>
        public string ConfigIdentifier { get; }

        public bool IsDataSourceDefault { get; }

        /// <summary>Statuses with the same key are listed together.</summary>
        public string ListGroupKey { get; protected set; }

        /// <summary>A status whose database text is also its description and configuration key.</summary>
        public static RepairOrderStatus FromHumanReadableDatabaseText(string text, int count, bool isDefault = false)
            => new RepairOrderStatus(text, text, count, text, isDefault);

        /// <summary>A status keyed by an enum member's text, shown with its own description.</summary>
        public static RepairOrderStatus FromEnumText(string value, string description, int count, bool isDataSourceDefault = false)
            => new RepairOrderStatus(value, description, count, value, isDataSourceDefault);

        /// <summary>Whether the orders of this status are closed ones.</summary>
        public bool IsClosed { get; private set; }

        /// <summary>A status keyed and described by an enum member's name.</summary>
        public static RepairOrderStatus FromEnum<TEnum>(TEnum value, int count, bool isDataSourceDefault = false, bool isClosed = false)
            where TEnum : struct, Enum
        {
            var status = FromEnumText(value.ToString(), value.ToString(), count, isDataSourceDefault);
            status.IsClosed = isClosed;
            return status;
        }

        /// <summary>
        /// Where no status of the list is the default, adds the one named by
        /// <paramref name="databaseIdentifier"/> with no orders as the default.
        /// </summary>
        public static void EnsureDefault(List<RepairOrderStatus> statuses, string databaseIdentifier)
            => EnsureDefault(statuses, FromHumanReadableDatabaseText(databaseIdentifier, 0, isDefault: true));

        public static void EnsureDefault(List<RepairOrderStatus> statuses, RepairOrderStatus defaultStatus)
        {
            if (statuses == null) throw new ArgumentNullException(nameof(statuses));
            if (defaultStatus == null) throw new ArgumentNullException(nameof(defaultStatus));

            if (!statuses.Any(s => s.IsDataSourceDefault))
                statuses.Add(defaultStatus);
        }

        /// <summary>Throws unless exactly one status of the list is the default.</summary>
        public static void AssertDefault(IEnumerable<RepairOrderStatus> statuses)
        {
            if (statuses == null) throw new ArgumentNullException(nameof(statuses));

            int defaults = statuses.Count(s => s.IsDataSourceDefault);
            if (defaults != 1)
                throw new InvalidOperationException($"Exactly 1 {nameof(RepairOrderStatus)} value must be marked as DataSourceDefault, but {defaults} are.");
        }

        public override string ToString() => Description;
    }
}
