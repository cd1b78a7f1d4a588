/*
 * Receipt DTOs expose their optional error object through this interface.
 */
namespace Dalrevo.Welnerex.Dtos
{
    public interface IEntityRcptDto<out TError>
        where TError : class
    {
        TError? Error { get; }
    }
}
