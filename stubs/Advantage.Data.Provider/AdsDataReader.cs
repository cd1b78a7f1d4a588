// Stand-in for Advantage.Data.Provider.AdsDataReader (Advantage .NET Data Provider). Rows only come from an
// Advantage server, which can't be had here: no command ever returns a reader, so the type stays abstract.
using System.Data.Common;

namespace Advantage.Data.Provider
{
    public abstract class AdsDataReader : DbDataReader
    {
        internal AdsDataReader()
        {
        }
    }
}
