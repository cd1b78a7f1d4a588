namespace VelsaVel.Config;

/// <summary>The kind of problem with a configuration value stored in an <see cref="EffectiveConfig"/> object
/// returned by <see cref="DataSourceDefaultConfig.GetEffectiveConfig"/>.
/// <para></para>
/// It is intended to be used by <see cref="ConnectionSetupLogic"/> to provide guidance to
/// the user for resolving configuration problems.</summary>
public enum ConfigProblem
{
    /// <summary>No problem. The configuration value is valid.</summary>
    None = 0,

    /// <summary>The on-disk, possibly user-configured value does not exist, but the default does exist.
    /// <para></para>Apply the on-disk value to the refreshed configuration value.
    /// <para></para>This will be encountered when the configuration is not <see cref="IConfigurableDataSourceDefaultConfig2.AreDatabaseTablesNecessary"/>,
    /// and therefore database tables are not required, and the method <see cref="IDatabaseOperations.TestDatabaseConnectionAsync"/>
    /// returns successfully.</summary>
    /// <seealso cref="T:docs/Connection Config Refresh Routine.png">See diagram "Connection Config Refresh Routine" for
    /// implementation details and additional options for handling this and other cases.</seealso>
    IsRequiredButMissing = 1,

    /// <summary>The on-disk, possibly user-configured value is different from the default.</summary>
    /// <remarks>Indicate, but do not replace either value.</remarks>
    IsDifferent = 2,
}
