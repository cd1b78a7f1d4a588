/*
 * Holds one read-only row of labor-operation columns joined with category columns and converts it
 * into the labor-op upload DTO. The constructor sets every value once. The conversion then reads
 * only the labor-op columns: the labor-op code serves as the identifier, a missing description
 * becomes an empty string, and a null inactive flag counts as false.
 */
using Dalrevo.Welnerex.Dtos;
using System;

namespace VelsaVel.Data.SqlServer.ROWriter;

public class LaborOpsRow
{
    /// <summary>
    /// Builds the upload DTO from the current property values. It can be called any number of
    /// times, because the row never changes after construction.
    /// </summary>
    public WelnerexLaborOp_UpDto To_WelnerexLaborOp_UpDto()
    {
        // The labor-op code doubles as the DTO identifier and is also passed again inside the
        // ROWriter section, so both carry the same value.
        string id = LaboropLaborOp;

        // A null description is sent as an empty string, and the third argument is always null
        // from this row.
        return new(LaboropDescLines ?? string.Empty, id, null,
            new WelnerexLaborOp_ROWriter_UpDto(LaboropCatagory, LaboropLaborOp, LaboropLaborlookup,
            LaboropInactive.GetValueOrDefault(), LaboropRowid, LaboropRowGuid, LaboropCsguid, LaboropLicno));
    }

    public string? LaboropCatagory { get; }
    public string? LaboropLaborOp { get; }
    public string? LaboropDescLines { get; }
    public string? LaboropLaborlookup { get; }
    public double? LaboropTime { get; }
    public double? LaboropRate { get; }
    public decimal? LaboropCharge { get; }
    public bool? LaboropInactive { get; }
    public Guid LaboropRowGuid { get; }
    public Guid LaboropRowid { get; }
    public Guid LaboropCsguid { get; }
    public int LaboropLicno { get; }

    public Guid CategoryCsguid { get; }
    public Guid CategoryRowGuid { get; }
    public int CategoryLicno { get; }
    public string CategoryDescript { get; }
    public bool? CategoryInactive { get; }

    /// <summary>
    /// Assigns each parameter to its matching get-only property with no validation, so nulls in
    /// nullable columns carry straight through to the conversion.
    /// </summary>
    public LaborOpsRow(string? laboropCatagory, string? laboropLaborOp, string? laboropDescLines,
        string? laboropLaborlookup, double? laboropTime, double? laboropRate, decimal? laboropCharge,
        bool? laboropInactive, Guid laboropRowGuid, Guid laboropRowid, Guid laboropCsguid, int laboropLicno,
        Guid categoryCsguid, Guid categoryRowGuid, int categoryLicno, string categoryDescript,
        bool? categoryInactive)
    {
        LaboropCatagory = laboropCatagory;
        LaboropLaborOp = laboropLaborOp;
        LaboropDescLines = laboropDescLines;
        LaboropLaborlookup = laboropLaborlookup;
        LaboropTime = laboropTime;
        LaboropRate = laboropRate;
        LaboropCharge = laboropCharge;
        LaboropInactive = laboropInactive;
        LaboropRowGuid = laboropRowGuid;
        LaboropRowid = laboropRowid;
        LaboropCsguid = laboropCsguid;
        LaboropLicno = laboropLicno;
        CategoryCsguid = categoryCsguid;
        CategoryRowGuid = categoryRowGuid;
        CategoryLicno = categoryLicno;
        CategoryDescript = categoryDescript;
        CategoryInactive = categoryInactive;
    }
}
