// Stand-in for Advantage.Data.Provider.AdsCommand (Advantage .NET Data Provider). It only runs on an open
// connection, and an AdsConnection never opens here, so every Execute throws InvalidOperationException.
using Stubs.Common;

namespace Advantage.Data.Provider
{
    public sealed class AdsCommand : ProviderCommand<AdsConnection, AdsParameter, AdsDataReader>
    {
        /// <summary>Adds a named input parameter; a null value is sent as DBNull.</summary>
        public AdsParameter AddParameter(string name, object? value)
        {
            AdsParameter parameter = this.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            this.Parameters.Add(parameter);
            return parameter;
        }
    }
}
