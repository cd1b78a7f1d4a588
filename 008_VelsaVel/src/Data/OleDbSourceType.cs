using Microsoft.Win32;

namespace VelsaVel.Data;

/// <summary>Methods for obtaining IDbConnectionStringBuilder of a given datasource
/// (preferrably with Microsoft's Oledb Provider)</summary>
public enum OleDbSourceType
{
    /// <summary>Use Binder. Attempts to assemble a ConnectionStringBuilderObject from scanning the registry 
    /// for valid installations and use the "needed files may be here" it just seems to guess if
    /// multiple copies are installed. Fast relative to 
    /// <see cref="Enumerator"/></summary>
    Binder = 0,

    /// <summary>Use DataSourceLocator with MDP Source</summary>
    DataSourceMdp = 1,

    /// <summary>Use DataSourceLocator with TDP Source</summary>
    DataSourceTdp = 2,

    /// <summary>Use Enumerator. Attempts to roll all the OLEDb connections and find
    /// a Provider that matches. Slow relative to <see cref="Binder"/>.</summary>
    Enumerator = 3,
}
