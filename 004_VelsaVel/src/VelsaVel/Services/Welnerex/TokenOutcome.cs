/*
 * Models a token result as a closed set: the private constructor lets only the nested Success and
 * ShopUnauthorized classes derive, so callers can match exactly these two cases.
 */
namespace VelsaVel.Services.Welnerex
{
    using System;
    using Dalrevo.Welnerex.Dtos;
    using Sfcd.Utility;

    public abstract class TokenOutcome
    {
        private TokenOutcome() { }

        public sealed class Success : TokenOutcome
        {
            public Success(
                WelnerexBearerToken token,
                UtcDateTime expires)
            {
                Token = token;
                Expires = expires;
            }

            public WelnerexBearerToken Token { get; }
            public UtcDateTime Expires { get; }
        }

        public sealed class ShopUnauthorized : TokenOutcome
        {
            public ShopUnauthorized(string http403Message)
            {
                // A null message throws at construction, so Http403Message is never null, unlike
                // Success, which checks neither argument.
                Http403Message = http403Message ?? throw new ArgumentNullException(nameof(http403Message));
            }

            public string Http403Message { get; }
        }
    }
}
