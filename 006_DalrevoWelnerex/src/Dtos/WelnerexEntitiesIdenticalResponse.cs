/*
 * Outcomes of posting an identical-entities update; Accepted is 0.
 */
namespace Dalrevo.Welnerex.Dtos
{
    public enum WelnerexEntitiesIdenticalResponse
    {
        Accepted = 0,
        ClientMustSendFullData,
        UnexpectedPreviousToken,
    }
}
