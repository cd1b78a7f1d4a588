using System;

namespace Dalrevo.Welnerex.Dtos;

internal static class StringExtensions
{
    /// <summary>
    /// NotNullWhen lets callers use the string without a null check once this returns true;
    /// whitespace-only counts as not set.
    /// </summary>
    public static bool IsSet([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] this string? value) =>
        !String.IsNullOrWhiteSpace(value);

    // Only nulls the string if it's all whitespace or empty
    public static string? NormalizeAndTrim(this string? value) =>
        !string.IsNullOrWhiteSpace(value) ?
            value.Trim() :
            null;
}
