namespace VelsaVel.Data.Access;

/// <summary>Access database format/version. Also might be used to indicate "Unknown" format when 
/// it either could not be determined or was simply called to "open the database".</summary>
/// <remarks><c><see cref="AccessFormatVersion.Ace12"/> <see cref="AccessFormatVersion.Jet40"/> <see cref="AccessFormatVersion.Jet30"/></c>.</remarks>
public enum AccessFormatVersion
{
    /// <summary>This database datasource is only usable with Microsoft OleDb.</summary>
    InvalidOrUnknown = 0,

    /// <summary>This database datasource is only usable with Microsoft OleDb.</summary>
    JetUnknown = 1,

    /// <summary>This database datasource is only usable with Microsoft OleDb.</summary>
    AceUnknown = 2,

    /// <summary>This database datasource is readable with both ADO.Net and Microsoft OleDb.</summary>
    Jet30 = 3,

    /// <summary>This database datasource is readable with both ADO.Net and Microsoft OleDb.</summary>
    Jet40 = 4,

    /// <summary>This database datasource is only usable with Microsoft OleDb.</summary>
    Ace12 = 5,

    /// <summary>This database datasource is only usable with Microsoft OleDb.</summary>
    Ace14 = 6,

    /// <summary>This database datasource is only usable with Microsoft OleDb.</summary>
    Ace15 = 7,

    /// <summary>This database datasource is only usable with Microsoft OleDb.</summary>
    Ace16 = 8,
}
