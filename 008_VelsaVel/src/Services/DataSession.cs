using System;

using VelsaVel.Config;
using VelsaVel.Data;

namespace VelsaVel.Services;

/// <summary>
/// The data source that one part of a window reads (its grid, or a settings panel), made through
/// the data service. Saving new database settings swaps the source in place, and
/// <see cref="DataSourceChanged"/> tells the readers to reload.
/// </summary>
public sealed class DataSession
{
    public DataSession(IDataService dataService, string name)
    {
        DataService = dataService ?? throw new ArgumentNullException(nameof(dataService));
        Name = name ?? throw new ArgumentNullException(nameof(name));
    }

    public IDataService DataService { get; }

    /// <summary>Names the session as the configuration name of each source it makes.</summary>
    public string Name { get; }

    /// <summary>Null until <see cref="UseDataSource"/> has run.</summary>
    public IDataSource DataSource { get; private set; } = null!;

    public event EventHandler? DataSourceChanged;

    public void UseDataSource(TargetSystem targetSystem, string connectionString, string shopId)
    {
        DataSource = DataService.CreateDataSource(targetSystem, connectionString, shopId, Name);
        DataSourceChanged?.Invoke(this, EventArgs.Empty);
    }
}
