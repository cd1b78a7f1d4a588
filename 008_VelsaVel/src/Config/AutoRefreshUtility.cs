/*
 * Exposes two fixed limits for auto-refresh values: 10 and 86400 (24 × 60 × 60).
 */
namespace VelsaVel.Config;

public static class AutoRefreshUtility
{
    public static int MinValue { get; } = 10;
    public static int MaxValue { get; } = 24 * 60 * 60;
}
