/*
 * Six push states numbered 0 (NewPending) to 5; with no converter attribute, Json.NET writes them
 * as numbers.
 */
namespace Dalrevo.Welnerex.Dtos
{
    public enum PushState
    {
        NewPending = 0,
        Leased,
        Current,
        Tombstone,
        TransientFailure,
        NontransientFailure,
    }
}
