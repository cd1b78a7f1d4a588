// Stand-in for Elevate.ElevateDB.Data.EDBException (ElevateDB .NET Data Provider): the error an ElevateDB
// connection reports.
using System.Data.Common;

namespace Elevate.ElevateDB.Data
{
    public class EDBException : DbException
    {
        public EDBException(string message)
            : base(message)
        {
        }
    }
}
