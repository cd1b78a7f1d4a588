/*
 * Defines the minimal contract every op shares: a short name.
 */
namespace VelsaVel.Service.Ops
{
    public interface IOp
    {
        string ShortName { get; }
    }
}
