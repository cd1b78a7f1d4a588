using System;
using System.ComponentModel.DataAnnotations;

namespace VelsaVel.Data.SqlServer.ROWriter;

/// <summary>ROWriter RO in-use status flags (values of field InUseStatus).</summary>
public enum ROWriterStatus
{
    /// <summary>RO (WIP) — Normal, in-use, and not a voided or archived RO.</summary>
    [Display(Name = "RO (WIP)")]
    ROWip = 0,

    /// <summary>RO (Void) — Voided RO.</summary>
    [Display(Name = "RO (Void)")]
    ROVoided = 1,

    /// <summary>RO (Historical)</summary>
    [Display(Name = "RO (Historical)")]
    ROHistorical = 2,

    /// <summary>Estimates (Open) — Estimate — Active, working, unapproved estimate.</summary>
    [Display(Name = "Estimates (Open)")]
    EROOpen = 3,

    /// <summary>Estimates (Other) — Non-working status like queued, tentative, extended, etc.</summary>
    [Display(Name = "Estimates (Other)")]
    EROOther = 4,

    /// <summary>Estimates (Historical) — Estimate watermarked as being historical, no longer being used.
    /// <para></para>Also used for passing history status to integration status each day.</summary>
    [Display(Name = "Estimates (Historical)")]
    EROHistorical = 5,
}
