/*
 * Orders work-order, customer and vehicle upload DTOs through one shared instance, using the
 * license number and then the CS GUID held in each DTO's ROWriter section. Each Compare overload
 * first settles null and same-reference cases through EitherNull. It then requires both
 * FromROWriter parts, throwing ArgumentException that names the offending argument, and hands the
 * key fields to CompareLicNoCSGuid.
 */
using Dalrevo.Welnerex.Dtos;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Data.SqlServer.ROWriter;

public sealed class ROWriterUpDtoComparer : IComparer<WelnerexWorkOrder_UpDto>, IComparer<WelnerexCustomer_UpDto>,
    IComparer<WelnerexVehicle_UpDto>
{
    /// <summary>
    /// The private constructor leaves Instance as the only way to obtain the comparer.
    /// </summary>
    private ROWriterUpDtoComparer()
    {
    }

    public static ROWriterUpDtoComparer Instance { get; } = new();

    public int Compare(WelnerexWorkOrder_UpDto? x, WelnerexWorkOrder_UpDto? y)
    {
        if (EitherNull(x, y, out int cmp)) return cmp;

        if (x.FromROWriter is null) throw new ArgumentException("ROWriter data missing.", nameof(x));
        if (y.FromROWriter is null) throw new ArgumentException("ROWriter data missing.", nameof(y));

        return CompareLicNoCSGuid(x.FromROWriter.LicNo, x.FromROWriter.CSGuid, y.FromROWriter.LicNo,
            y.FromROWriter.CSGuid);
    }

    public int Compare(WelnerexCustomer_UpDto? x, WelnerexCustomer_UpDto? y)
    {
        if (EitherNull(x, y, out int cmp)) return cmp;

        if (x.FromROWriter is null) throw new ArgumentException("ROWriter data missing.", nameof(x));
        if (y.FromROWriter is null) throw new ArgumentException("ROWriter data missing.", nameof(y));

        return CompareLicNoCSGuid(x.FromROWriter.LicNo, x.FromROWriter.CSGuid, y.FromROWriter.LicNo,
            y.FromROWriter.CSGuid);
    }

    public int Compare(WelnerexVehicle_UpDto? x, WelnerexVehicle_UpDto? y)
    {
        if (EitherNull(x, y, out int cmp)) return cmp;

        if (x.FromROWriter is null) throw new ArgumentException("ROWriter data missing.", nameof(x));
        if (y.FromROWriter is null) throw new ArgumentException("ROWriter data missing.", nameof(y));

        return CompareLicNoCSGuid(x.FromROWriter.LicNo, x.FromROWriter.CSGuid, y.FromROWriter.LicNo,
            y.FromROWriter.CSGuid);
    }

    /// <summary>
    /// Null sorts before non-null, and the same reference (including two nulls) compares as 0.
    /// NotNullWhen(false) lets callers dereference both arguments after a false return.
    /// </summary>
    private static bool EitherNull<T>([NotNullWhen(false)] T? x, [NotNullWhen(false)] T? y, out int cmp)
        where T : class
    {
        if (ReferenceEquals(x, y))
        {
            cmp = 0;
            return true;
        }
        if (x is null)
        {
            cmp = -1;
            return true;
        }
        if (y is null)
        {
            cmp = 1;
            return true;
        }
        cmp = 0;
        return false;
    }

    /// <summary>
    /// Returns the raw license-number difference rather than -1 or 1. For example, LicNo 7 against
    /// 3 gives 4, so x sorts after y. Equal license numbers fall through to Guid.CompareTo on the
    /// CS GUIDs.
    /// </summary>
    private static int CompareLicNoCSGuid(int xLicNo, Guid xCSGuid, int yLicNo, Guid yCSGuid)
    {
        int licNoDiff = xLicNo - yLicNo;
        if (licNoDiff != 0) return licNoDiff;

        return xCSGuid.CompareTo(yCSGuid);
    }
}
