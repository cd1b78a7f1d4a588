// Stand-in for Elevate.ElevateDB.Data.EDBDataReader (ElevateDB .NET Data Provider). Rows only come from an
// ElevateDB engine, which can't be had here: no command ever returns a reader, so the type stays abstract.
using System.Data.Common;

namespace Elevate.ElevateDB.Data
{
    public abstract class EDBDataReader : DbDataReader
    {
        internal EDBDataReader()
        {
        }
    }
}
