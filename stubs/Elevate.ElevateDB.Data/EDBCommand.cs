// Stand-in for Elevate.ElevateDB.Data.EDBCommand (ElevateDB .NET Data Provider). It only runs on an open
// connection, and an EDBConnection never opens here, so every Execute throws InvalidOperationException.
using Stubs.Common;

namespace Elevate.ElevateDB.Data
{
    public sealed class EDBCommand : ProviderCommand<EDBConnection, EDBParameter, EDBDataReader>
    {
    }
}
