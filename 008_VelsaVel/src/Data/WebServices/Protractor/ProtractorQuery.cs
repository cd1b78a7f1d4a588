/*
 * Describes one work-order status query for Protractor. It holds a status mode, its localized
 * description, a date window and the coarse query type (Scheduled or InProgress) derived from the
 * mode. Both derived values are fixed in the constructor, so an unmapped mode fails at
 * construction. Equality and hashing use only the date window and the query type, so queries built
 * from different modes can compare equal.
 */
namespace VelsaVel.Data.WebServices.Protractor;

using System;
using VelsaVel.Data.WebServices.Protractor.Dtos;
using Meldanor.Utility;

using static ExhaustiveMatching.ExhaustiveMatch;

public sealed class ProtractorQuery : IEquatable<ProtractorQuery>
{
    /// <summary>
    /// GetDescription and GetQueryType both throw for any mode they don't list. An unsupported mode
    /// never yields a partly built query.
    /// </summary>
    public ProtractorQuery(ProtractorStatusMode mode, DateTime start, DateTime end)
    {
        this.Mode = mode;
        this.Description = GetDescription(mode);
        this.StartDateTime = start;
        this.EndDateTime = end;
        this.Type = GetQueryType(mode);
    }

    public ProtractorStatusMode Mode { get; }

    /// <summary>
    /// Holds a localized label computed once from Mode. It does not take part in equality.
    /// </summary>
    public string Description { get; }

    public DateTime StartDateTime { get; }

    public DateTime EndDateTime { get; }

    /// <summary>
    /// This is the value compared in Equals, not Mode. It can only be Scheduled or InProgress.
    /// </summary>
    public ProtractorWorkOrdersQuery Type { get; }

    public bool Equals(ProtractorQuery? other) => Equals(this, other);

    public override bool Equals(object? obj) => obj is ProtractorQuery o && Equals(this, o);

    /// <summary>
    /// Hashes exactly the three fields Equals compares, which keeps equal queries in the same hash
    /// bucket. Leaving out Mode and Description is needed for that to hold.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 17;
        hash = (hash * 23) + this.StartDateTime.GetHashCode();
        hash = (hash * 23) + this.EndDateTime.GetHashCode();
        hash = (hash * 23) + this.Type.ToInt32();
        return hash;
    }

#pragma warning disable SA1201 // Override must appear in correct order.
    /// <summary>
    /// Two queries are equal when start, end and Type match. For example, Scheduled_Today and
    /// Scheduled_45Days over the same dates both map to Scheduled and compare equal.
    /// </summary>
    public static bool Equals(ProtractorQuery? x, ProtractorQuery? y)
    {
        // Two nulls, or the same instance, count as equal here.
        if (ReferenceEquals(x, y)) { return true; }
        // A single null against a non-null query is always unequal.
        if (x == null || y == null) { return false; }

        if (x.StartDateTime.Equals(y.StartDateTime) == true
            && x.EndDateTime.Equals(y.EndDateTime) == true
            && x.Type == y.Type)
        {
            return true;
        }

        return false;
    }
#pragma warning restore

    public static string GetDescription(ProtractorStatusMode mode)
    {
        // Joins a status word resource with a period resource. For example, Scheduled_ThisWeek
        // gives the Scheduled text followed by the ThisWeek text.
        return mode switch
        {
            ProtractorStatusMode.InProgress_ThisYear => $"{DataResources.Data_Protractor_InProgress}{DataResources.Data_Protractor_ThisYear}",
            ProtractorStatusMode.Scheduled_ThisYear => $"{DataResources.Data_Protractor_Scheduled}{DataResources.Data_Protractor_ThisYear}",

            ProtractorStatusMode.InProgress_ThisMonth => $"{DataResources.Data_Protractor_InProgress}{DataResources.Data_Protractor_ThisMonth}",
            ProtractorStatusMode.Scheduled_ThisMonth => $"{DataResources.Data_Protractor_Scheduled}{DataResources.Data_Protractor_ThisMonth}",

            ProtractorStatusMode.InProgress_ThisWeek => $"{DataResources.Data_Protractor_InProgress}{DataResources.Data_Protractor_ThisWeek}",
            ProtractorStatusMode.Scheduled_ThisWeek => $"{DataResources.Data_Protractor_Scheduled}{DataResources.Data_Protractor_ThisWeek}",

            ProtractorStatusMode.InProgress_Today => $"{DataResources.Data_Protractor_InProgress}{DataResources.Data_Protractor_Today}",
            ProtractorStatusMode.Scheduled_Today => $"{DataResources.Data_Protractor_Scheduled}{DataResources.Data_Protractor_Today}",

            ProtractorStatusMode.Scheduled_45Days => $"{DataResources.Data_Protractor_Scheduled}{DataResources.Data_Protractor_45Days}",

            _ => throw Failed(mode)
        };
    }

    private static ProtractorWorkOrdersQuery GetQueryType(ProtractorStatusMode mode)
    {
        // Every Scheduled_* mode maps to Scheduled and every InProgress_* mode maps to InProgress.
        // A new enum member falls to the throwing default until it is added here.
        return mode switch
        {
            ProtractorStatusMode.Scheduled_ThisYear or
            ProtractorStatusMode.Scheduled_ThisMonth or
            ProtractorStatusMode.Scheduled_ThisWeek or
            ProtractorStatusMode.Scheduled_Today or
            ProtractorStatusMode.Scheduled_45Days
                => ProtractorWorkOrdersQuery.Scheduled,

            ProtractorStatusMode.InProgress_ThisYear or
            ProtractorStatusMode.InProgress_ThisMonth or
            ProtractorStatusMode.InProgress_ThisWeek or
            ProtractorStatusMode.InProgress_Today
                => ProtractorWorkOrdersQuery.InProgress,

            _ => throw Failed(mode)
        };
    }
}
