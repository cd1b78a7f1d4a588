// Stand-in for Advantage.Data.Provider.AdsException (Advantage .NET Data Provider): the error an Advantage
// connection reports.
using System.Data.Common;

namespace Advantage.Data.Provider
{
    public class AdsException : DbException
    {
        public AdsException(string message)
            : base(message)
        {
        }
    }
}
