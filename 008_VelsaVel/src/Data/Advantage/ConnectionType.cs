namespace VelsaVel.Data.Advantage;

/// <summary>Advantage connection type determines what database can be connected, thereby affecting available
/// SQL queries on connection.</summary>
public enum ConnectionType
{
    /// <inheritdoc cref="AdsConnectionType.FREECONNECT"/>
    FreeConnection = 0,

    /// <inheritdoc cref="AdsConnectionType.DBCONTAINER"/>
    DatabaseConnection = 1,
}
