// Stand-in for Advantage.Data.Provider.AdsParameter (Advantage .NET Data Provider): a named command parameter.
using Stubs.Common;

namespace Advantage.Data.Provider
{
    public sealed class AdsParameter : ProviderParameter
    {
    }
}
