using System.Data;

using Elevate.ElevateDB.Data;

namespace VelsaVel.ElevateDb;

/// <summary>An ElevateDB command with a one-call way to add typed parameters.</summary>
public sealed class EDbCommand2 : IDisposable
{
    private readonly EDBCommand command;

    internal EDbCommand2(EDBCommand command)
    {
        this.command = command ?? throw new ArgumentNullException(nameof(command));
    }

    public string CommandText
    {
        get => this.command.CommandText;
        set => this.command.CommandText = value;
    }

    /// <summary>Adds a parameter named as in the SQL text (e.g. ":start_date"); a null value is sent as NULL.</summary>
    public EDBParameter AddParameter(string name, DbType type, object? value)
    {
        EDBParameter parameter = this.command.CreateParameter();
        parameter.ParameterName = name;
        parameter.DbType = type;
        parameter.Value = value ?? DBNull.Value;
        this.command.Parameters.Add(parameter);
        return parameter;
    }

    public EDBDataReader ExecuteReader() => this.command.ExecuteReader();

    public void Dispose() => this.command.Dispose();
}
