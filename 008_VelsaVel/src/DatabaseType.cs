using System;

namespace VelsaVel;

/// <summary>Indicates the basic mode of operation of a data source.</summary>
public enum DatabaseType
{
    /// <summary>TargetSystem that does not require (or connect to) any physical database.</summary>
    NoDatabase = 0,

    /// <summary>Microsoft SQL Server database.</summary>
    SqlServer = 1,

    /// <summary>Microsoft Access database.</summary>
    Access = 2,

    /// <summary>Firebird database.</summary>
    Firebird = 3,

    /// <summary>Web service accessed via HTTP.</summary>
    WebService = 4,

    /// <summary>ElevateDB database.</summary>
    ElevateDb = 5,

    /// <summary>XBase database (generic name for many platforms, including, e.g., dBase, FoxPro, etc).</summary>
    XBase = 6,

    /// <summary>Advantage Database Server.</summary>
    AdvantageDb = 7,

    /// <summary>Progress database.</summary>
    Progress = 8,
}
