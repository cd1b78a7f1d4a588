using System;

// NOTE: For backwards compatability (particularly for software written before this library),
// do not change the enum numbers (explicitly assigned) or enum names.

namespace VelsaVel;

/// <summary>Unique value for each supported target system.</summary>
/// <remarks>For backwards compatability (particularly for software written before this library), do not
/// change the enum numbers (explicitly assigned) or enum names.</remarks>
public enum TargetSystem
{
    /// <summary>Invalid or uninitialized value.</summary>
    NoData = 0,

    /// <summary>Test target system.</summary>
    Test = 1,

    /// <summary>All Data Service Center target system using Microsoft SQL Server.</summary>
    AllDataServiceCenter = 2,

    /// <summary>MaxxTraxx repair shop management system via Microsoft SQL Server target system.</summary>
    MaxxTraxx = 3,

    /// <summary>Mitchell target system using Microsoft SQL Server.</summary>
    MitchellSql = 4,

    /// <summary>SoftTech ROWriter target system using Microsoft SQL Server.</summary>
    ROWriterSql = 5,

    /// <summary>STS SQL "Vast" TCE target system.</summary>
    Vast = 6,

    /// <summary>Mitchell target system using Microsoft Access.</summary>
    MitchellAccess = 7,

    /// <summary>SoftTech ROWriter target system using Microsoft Access.</summary>
    ROWriterAccess = 8,

    /// <summary>NAPA (formerly, TRACS) MimeRixEnterprise target system.</summary>
    MimeRixEnterpriseSql = 11,

    /// <summary>TCS Tire Power target system using Microsoft SQL Server.</summary>
    TcsTirePower = 17,

    /// <summary>Janco StockTrac target system using ElevateDB.</summary>
    JancoStockTrac = 13,

    /// <summary>Autogence Lankar TCE target system using Microsoft SQL Server.</summary>
    AutogenceLankar = 18,

    /// <summary>Winworks AutoShop target system using Microsoft Access.</summary>
    WinworksAutoShop = 16,

    /// <summary>NAPA (formerly, TRACS) Tracs Elite target system.</summary>
    MimeRix = 9,

    /// <summary>Protractor target system using Web Services via RESTful API.</summary>
    Protractor = 10,

    /// <summary>NAPA (formerly, TRACS) MimeRixEnterprise target system via Web Services.</summary>
    MimeRixEnterpriseOData = 12,

    /// <summary>TekMetric Web Services and/or DBF from TekMetric db.</summary>
    TekMetric = 20,

    /// <summary>ShopWare Web Services connection.</summary>
    ShopWare = 21,

    /// <summary>Omnique Web Services connection.</summary>
    Omnique = 22,

    /// <summary>ShopMonkey connection.</summary>
    ShopMonkey = 23,

    /// <summary>Traction connection.</summary>
    Traction = 14,

    /// <summary>Tractionadvantage connection.</summary>
    TractionAdvantage = 15,

    /// <summary>GenesisFourServiceShop connection.</summary>
    GenesisFourServiceShop = 19,
}

/// <summary>Values for each supported target system as members of a bitmask.</summary>
/// <remarks>For backwards compatability (particularly for software written before this library), do not
/// change the enum numbers (explicitly assigned) or enum names.</remarks>
[Flags]
public enum TargetSystems : long
{
    /// <summary>None.</summary>
    None = 0,

    /// <inheritdoc cref="DatabaseType.NoDatabase"/>
    DbNoDatabase = 3,

    /// <inheritdoc cref="DatabaseType.SqlServer"/>
    /// <remarks><para>✅ Does include:
    /// <see cref="AllDataServiceCenter"/>, <see cref="MaxxTraxx"/>, <see cref="MitchellSql"/>, <see cref="ROWriterSql"/>, <see cref="Vast"/>,
    /// <see cref="MimeRixEnterpriseSql"/>, <see cref="TcsTirePower"/>, <see cref="AutogenceLankar"/>.</para></remarks>
    DbSqlServer = AllDataServiceCenter | MaxxTraxx | MitchellSql | ROWriterSql | Vast | MimeRixEnterpriseSql | TcsTirePower | AutogenceLankar,

    /// <inheritdoc cref="DatabaseType.Access"/>
    /// <remarks>✅ All inclusive — all TargetSystem supporting Microsoft Access database.</remarks>
    DbAccess = MitchellAccess | ROWriterAccess | WinworksAutoShop,

    /// <inheritdoc cref="DatabaseType.Firebird"/>
    /// <remarks>✅ All-inclusive.</remarks>
    DbFirebird = MimeRix,

    /// <inheritdoc cref="DatabaseType.WebService"/>
    /// <remarks>✅ All inclusive.
    /// <para>***IMPORTANT*** — DO NOT CHANGE THE ORDERING OF MEMBERS OR NUMBERS. While all members of 
    /// this bitfield have unique flag values, for performance, the queries and code look at
    /// this set value and <b>assume</b> it contains all of the members considered "Db Web Service",
    /// and that no members were inadvertently omitted in the expression below. This is the only
    /// TargetSystem set that can produce errors in the program if it does not contain its
    /// constituent members.</para></remarks>
    DbWebService = Protractor | MimeRixEnterpriseOData
        | TekMetric | ShopWare | Omnique | ShopMonkey,

    /// <inheritdoc cref="DatabaseType.ElevateDb"/>
    /// <remarks>✅ All inclusive.</remarks>
    DbElevateDb = JancoStockTrac,

    /// <inheritdoc cref="DatabaseType.XBase"/>
    /// <remarks>✅ All inclusive.</remarks>
    DbXBase = Traction,

    /// <inheritdoc cref="DatabaseType.AdvantageDb"/>
    /// <remarks>✅ All inclusive.</remarks>
    DbAdvantageDb = TractionAdvantage,

    /// <inheritdoc cref="DatabaseType.Progress"/>
    /// <remarks>✅ All inclusive.</remarks>
    DbProgress = GenesisFourServiceShop,

    /// <summary>All target systems.</summary>
    /// <remarks>✅ All inclusive, including <see cref="DbNoDatabase"/>.</remarks>
    All = DbNoDatabase | DbSqlServer | DbAccess | DbFirebird | DbWebService | DbElevateDb | DbXBase | DbAdvantageDb | DbProgress,

    // ***********************************************************************************

    #region Target Systems 🔺 New Target Systems need to be added here and in property 'All' 🔺

    /// <inheritdoc cref="TargetSystem.NoData"/>
    NoData = (1 << (int)TargetSystem.NoData),

    /// <inheritdoc cref="TargetSystem.Test"/>
    Test = (1 << (int)TargetSystem.Test),

    /// <inheritdoc cref="TargetSystem.AllDataServiceCenter"/>
    AllDataServiceCenter = (1 << (int)TargetSystem.AllDataServiceCenter),

    /// <inheritdoc cref="TargetSystem.MaxxTraxx"/>
    MaxxTraxx = (1 << (int)TargetSystem.MaxxTraxx),

    /// <inheritdoc cref="TargetSystem.MitchellSql"/>
    MitchellSql = (1 << (int)TargetSystem.MitchellSql),

    /// <inheritdoc cref="TargetSystem.ROWriterSql"/>
    ROWriterSql = (1 << (int)TargetSystem.ROWriterSql),

    /// <inheritdoc cref="TargetSystem.Vast"/>
    Vast = (1 << (int)TargetSystem.Vast),

    /// <inheritdoc cref="TargetSystem.MimeRixEnterpriseSql"/>
    MimeRixEnterpriseSql = (1 << (int)TargetSystem.MimeRixEnterpriseSql),

    /// <inheritdoc cref="TargetSystem.TcsTirePower"/>
    TcsTirePower = (1 << (int)TargetSystem.TcsTirePower),

    /// <inheritdoc cref="TargetSystem.AutogenceLankar"/>
    AutogenceLankar = (1 << (int)TargetSystem.AutogenceLankar),

    /// <inheritdoc cref="TargetSystem.MitchellAccess"/>
    MitchellAccess = (1 << (int)TargetSystem.MitchellAccess),

    /// <inheritdoc cref="TargetSystem.ROWriterAccess"/>
    ROWriterAccess = (1 << (int)TargetSystem.ROWriterAccess),

    /// <inheritdoc cref="TargetSystem.WinworksAutoShop"/>
    WinworksAutoShop = (1 << (int)TargetSystem.WinworksAutoShop),

    /// <inheritdoc cref="TargetSystem.MimeRix"/>
    MimeRix = (1 << (int)TargetSystem.MimeRix),

    /// <inheritdoc cref="TargetSystem.Protractor"/>
    Protractor = (1 << (int)TargetSystem.Protractor),

    /// <inheritdoc cref="TargetSystem.MimeRixEnterpriseOData"/>
    MimeRixEnterpriseOData = (1 << (int)TargetSystem.MimeRixEnterpriseOData),

    /// <inheritdoc cref="TargetSystem.TekMetric"/>
    TekMetric = 1 << (int)TargetSystem.TekMetric,

    /// <inheritdoc cref="TargetSystem.ShopWare"/>
    ShopWare = 1 << (int)TargetSystem.ShopWare,

    /// <inheritdoc cref="TargetSystem.Omnique"/>
    Omnique = 1 << (int)TargetSystem.Omnique,

    /// <inheritdoc cref="TargetSystem.ShopMonkey"/>
    ShopMonkey = 1 << (int)TargetSystem.ShopMonkey,

    /// <inheritdoc cref="TargetSystem.JancoStockTrac"/>
    JancoStockTrac = (1 << (int)TargetSystem.JancoStockTrac),

    /// <inheritdoc cref="TargetSystem.Traction"/>
    Traction = (1 << (int)TargetSystem.Traction),

    /// <inheritdoc cref="TargetSystem.TractionAdvantage"/>
    TractionAdvantage = (1 << (int)TargetSystem.TractionAdvantage),

    /// <inheritdoc cref="TargetSystem.GenesisFourServiceShop"/>
    GenesisFourServiceShop = (1 << (int)TargetSystem.GenesisFourServiceShop),

    #endregion Target Systems 🔻 New Target Systems need to be added here and in property 'All' 🔻

    // ***********************************************************************************

}
