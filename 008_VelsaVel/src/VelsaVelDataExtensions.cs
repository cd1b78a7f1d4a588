/*
 * Extension helpers for dates, target systems, configuration values and sequences. Each target
 * system maps to a database type, and a target counts as production when that type is not
 * NoDatabase. The configuration check relies on that rule. The enum switches throw for values they
 * do not list. Batch and WhereNotNull are lazy iterators, so their argument checks run only when
 * enumeration begins.
 */
namespace VelsaVel;

public static class VelsaVelDataExtensions
{
    public static DateTime GetFirstDayOfWeekCurrentCulture(this DateTime value)
    {
        var firstDayOfWeek = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        var curDayOfWeek = value.DayOfWeek;
        // The day offset is the culture's first day minus the value's day. With Sunday (0) as
        // first day and a Wednesday (3), adjustDays is -3, which lands on the Sunday before.
        var adjustDays = -((int)curDayOfWeek - (int)firstDayOfWeek);
        // Date drops the time of day, so the result is midnight of that day.
        return value.AddDays(adjustDays).Date;
    }

    /// <summary>
    /// GetDatabaseType throws for unlisted values, so this does too.
    /// </summary>
    public static bool IsProductionTargetSystem(this TargetSystem value) =>
        GetDatabaseType(value) != DatabaseType.NoDatabase;

    /// <summary>
    /// Each target system selects one bit by its enum value. A target with value 3 tests mask 1
    /// &lt;&lt; 3 = 8.
    /// </summary>
    public static bool HasTargetSystem(this TargetSystems targetSystems, TargetSystem targetSystem) => targetSystems.HasFlag((TargetSystems)(long)(1 << (int)targetSystem));

    public static bool HasAtLeastOneRequiredConfigurationItemSet(this Config.ServiceActualConfig sac)
    {
        if (sac == null)
        {
            return false;
        }

        // Either a connection string or a company key with non-blank text is enough on its own.
        if (string.IsNullOrWhiteSpace(sac.ConnectionString) && string.IsNullOrWhiteSpace(sac.DalrevoCompanyKey))
        {
            // With neither value set, the result depends only on whether a target system is set
            // and is a production one.
            if (sac.TargetSystem == null || !IsProductionTargetSystem(sac.TargetSystem!.Value))
            {
                return false;
            }
        }
        return true;
    }

    public static IEnumerable<IReadOnlyList<T>> Batch<T>(this IEnumerable<T> source, int batchSize)
    {
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source));
        }

        // Sizes below 2 are refused, so a batch size of 1 or a non-positive size throws once
        // enumeration starts.
        if (batchSize < 2)
        {
            throw new ArgumentOutOfRangeException(nameof(batchSize), batchSize, $"Value must be greater-than-or-equal-to 2.");
        }

        var accumulator = new List<T>(batchSize);

        foreach (var item in source)
        {
            // An item that does not fit is what causes the full batch to be yielded. Five items
            // with size 2 give [1,2], [3,4] and [5].
            if (accumulator.Count < batchSize)
            {
                accumulator.Add(item);
                continue;
            }

            // The same list instance is yielded each time and then cleared. A caller must copy a
            // batch before asking for the next one.
            yield return accumulator;
            accumulator.Clear();
            accumulator.Add(item);
        }

        // The last, possibly partial batch is sent only if it holds items, so an empty source
        // yields nothing.
        if (accumulator.Count > 0)
        {
            yield return accumulator;
        }
    }

    /// <summary>
    /// Null selector results are dropped, and equal values collapse into one set entry.
    /// </summary>
    public static HashSet<TValue> SelectWhereNotNullToHashSet<TItem, TValue>(this IEnumerable<TItem> source, Func<TItem, TValue?> selector)
        where TValue : struct =>
        source.Select(selector).Where(value => value.HasValue).Select(value => value!.Value).
        ToHashSet();

    public static HashSet<T> WhereNotNullToHashSet<T>(this IEnumerable<T?> source)
        where T : struct =>
        source.Where(value => value.HasValue).Select(value => value!.Value).ToHashSet();

    public static TResult Match<TResult>(this bool? nullableBoolean, TResult ifNull, TResult ifTrue, TResult ifFalse)
    {
        // Maps the three states of a nullable bool to the matching argument. Only false reaches
        // the default branch.
        switch (nullableBoolean)
        {
            case null:
                return ifNull;
            case true:
                return ifTrue;
            default:
                return ifFalse;
        }
    }

    /// <summary>
    /// Only non-null items pass through, in source order.
    /// </summary>
    public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T?> source) where T : class
    {
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source));
        }
        foreach (var item in source)
        {
            if (item != null)
            {
                yield return item;
            }
        }
    }

    public static DatabaseType GetDatabaseType(this TargetSystem value) =>
        value switch
        {
            TargetSystem.NoData or TargetSystem.Test => DatabaseType.NoDatabase,

            TargetSystem.AllDataServiceCenter or TargetSystem.MaxxTraxx or TargetSystem.MitchellSql
            or TargetSystem.ROWriterSql or TargetSystem.Vast or TargetSystem.MimeRixEnterpriseSql
            or TargetSystem.TcsTirePower or TargetSystem.AutogenceLankar => DatabaseType.SqlServer,

            TargetSystem.MitchellAccess or TargetSystem.ROWriterAccess or TargetSystem.WinworksAutoShop
                => DatabaseType.Access,

            TargetSystem.MimeRix => DatabaseType.Firebird,

            TargetSystem.Protractor or TargetSystem.MimeRixEnterpriseOData or TargetSystem.TekMetric
            or TargetSystem.ShopWare or TargetSystem.Omnique or TargetSystem.ShopMonkey => DatabaseType.WebService,

            TargetSystem.JancoStockTrac => DatabaseType.ElevateDb,

            TargetSystem.Traction => DatabaseType.XBase,

            TargetSystem.TractionAdvantage => DatabaseType.AdvantageDb,

            TargetSystem.GenesisFourServiceShop => DatabaseType.Progress,

            _ => throw ExhaustiveMatching.ExhaustiveMatch.Failed(value)
        };

    /// <summary>
    /// Returns the resource string for each target system. A value without a case throws.
    /// </summary>
    public static string GetLocalizedMessage(this TargetSystem value) =>
        value switch
        {
            TargetSystem.NoData => DataResources.Data_NoData,
            TargetSystem.Test => DataResources.Data_Test,
            TargetSystem.AllDataServiceCenter => DataResources.Data_AllDataServiceCenter,
            TargetSystem.MaxxTraxx => DataResources.Data_MaxxTraxx,
            TargetSystem.MitchellSql => DataResources.Data_MitchellSql,
            TargetSystem.ROWriterSql => DataResources.Data_ROWriterSql,
            TargetSystem.Vast => DataResources.Data_Vast,
            TargetSystem.MitchellAccess => DataResources.Data_MitchellAccess,
            TargetSystem.ROWriterAccess => DataResources.Data_ROWriterAccess,
            TargetSystem.MimeRix => DataResources.Data_MimeRix,
            TargetSystem.Protractor => DataResources.Data_Protractor,
            TargetSystem.MimeRixEnterpriseSql => DataResources.Data_MimeRixEnterpriseSql,
            TargetSystem.MimeRixEnterpriseOData => DataResources.Data_MimeRixEnterpriseOData,
            TargetSystem.JancoStockTrac => DataResources.Data_JancoStockTrac,
            TargetSystem.Traction => DataResources.Data_Traction,
            TargetSystem.TractionAdvantage => DataResources.Data_TractionAdvantage,
            TargetSystem.WinworksAutoShop => DataResources.Data_WinworksAutoShop,
            TargetSystem.TcsTirePower => DataResources.Data_TcsTirePower,
            TargetSystem.AutogenceLankar => DataResources.Data_AutogenceLankar,
            TargetSystem.GenesisFourServiceShop => DataResources.Data_GenesisFourServiceShop,
            TargetSystem.TekMetric => DataResources.Data_TekMetric,
            TargetSystem.ShopWare => DataResources.Data_ShopWare,
            TargetSystem.Omnique => DataResources.Data_Omnique,
            TargetSystem.ShopMonkey => DataResources.Data_ShopMonkey,
            _ => throw ExhaustiveMatching.ExhaustiveMatch.Failed(value),
        };

    public static string GetLocalizedMessage(this DatabaseType value) 
    {
        // Returns the resource string for each database type. A value without a case throws.
        return value switch
        {
            DatabaseType.NoDatabase => DataResources.DatabaseType_NoDatabase,
            DatabaseType.SqlServer => DataResources.DatabaseType_SqlServer,
            DatabaseType.Access => DataResources.DatabaseType_Access,
            DatabaseType.Firebird => DataResources.DatabaseType_Firebird,
            DatabaseType.WebService => DataResources.DatabaseType_WebService,
            DatabaseType.ElevateDb => DataResources.DatabaseType_ElevateDb,
            DatabaseType.XBase => DataResources.DatabaseType_XBase,
            DatabaseType.AdvantageDb => DataResources.DatabaseType_AdvantageDb,
            DatabaseType.Progress => DataResources.DatabaseType_Progress,
            _ => throw ExhaustiveMatching.ExhaustiveMatch.Failed(value),
        };
    }

}
