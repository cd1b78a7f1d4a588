/*
 * Scheme names for two authentication versions, V1 and V2.
 */
namespace Dalrevo.Welnerex.Dtos
{
    public static class WelnerexAuthenticationValues
    {
        public const string AUTH_SCHEME_V1 = "HorriblyInsecure";

        public const string AUTH_SCHEME_V2 = "SomewhatBetter";
    }
}
