/*
 * A request with no properties; Instance shares one reusable object.
 */
namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    public class EmptyRequest
    {
        public EmptyRequest()
        {
        }

        public static EmptyRequest Instance { get; } = new();
    }
}
