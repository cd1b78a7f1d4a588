// Stand-in for Elevate.ElevateDB.Data.EDBParameter (ElevateDB .NET Data Provider): a named command parameter.
using Stubs.Common;

namespace Elevate.ElevateDB.Data
{
    public sealed class EDBParameter : ProviderParameter
    {
    }
}
