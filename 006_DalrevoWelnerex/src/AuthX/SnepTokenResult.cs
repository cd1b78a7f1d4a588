/*
 * Models the outcome of reading a token as one of two nested subclasses. OK carries the four
 * claims and any extension data; Failed carries an error code and an optional exception. The
 * private constructor stops any other type from deriving from the base. Callers test for success
 * through either IsOK overload: OK fills the claims, Failed clears them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Newtonsoft.Json.Linq;

using Dalrevo.Welnerex.Dtos;

#nullable enable

namespace Dalrevo.Welnerex.AuthX;

public abstract class SnepTokenResult
{
    /// <summary>
    /// Returns true with the claims as a tuple, or false with null.
    /// </summary>
    public abstract bool IsOK([NotNullWhen(true)] out (int shopId, ShopDbId shopDbId, DateTimeOffset issuedAt, DateTimeOffset expires)? payload);

    private SnepTokenResult(SnepTokenError error)
    {
        Error      = error;
    }

    public SnepTokenError  Error      { get; }

    /// <summary>
    /// Unpacks the tuple overload into separate out values. On failure each is set to zero or its
    /// default, so no stale data reaches the caller.
    /// </summary>
    public virtual bool IsOK(out int shopId, out ShopDbId shopDbId, out DateTimeOffset issuedAt, out DateTimeOffset expires)
    {
        if (IsOK(out (int shopId, ShopDbId shopDbId,DateTimeOffset issuedAt, DateTimeOffset expires)? payload))
        {
              shopId = payload.Value.shopId
            ; shopDbId = payload.Value.shopDbId
            ; issuedAt = payload.Value.issuedAt
            ; expires = payload.Value.expires
            ;
            return true;
        }
        shopId   = 0;
        shopDbId = default;
        issuedAt = default;
        expires  = default;
        return false;
    }



    /// <summary>
    /// A null dictionary makes Count &gt; 0 evaluate to false, so null and empty dictionaries both
    /// give plain OK.
    /// </summary>
    public sealed class OK : SnepTokenResult
    {
        /// <summary>
        /// A shared empty dictionary stands in when none is given, so ExtensionData is never null.
        /// </summary>
        private static readonly IReadOnlyDictionary<string,JToken>   _empty = new Dictionary<string, JToken>(StringComparer.Ordinal);

        /// <summary>
        /// Status becomes OKWithExtraData only when extra claims are present.
        /// </summary>
        public OK(int shopId, ShopDbId shopDbId, DateTimeOffset issuedAt, DateTimeOffset expires, IReadOnlyDictionary<string,JToken>? extensionData = null)
                : base(extensionData?.Count > 0  ? SnepTokenError.OKWithExtraData
                                                 : SnepTokenError.OK)
        {
            this.ShopId        = shopId;
            this.ShopDbId      = shopDbId;
            this.IssuedAt      = issuedAt;
            this.Expires       = expires;
            this.ExtensionData = extensionData ?? _empty;
        }

        public int                                             ShopId          { get; }
        public ShopDbId                                        ShopDbId        { get; }
        public DateTimeOffset                                  IssuedAt        { get; }
        public DateTimeOffset                                  Expires         { get; }
        public IReadOnlyDictionary<string,JToken>              ExtensionData   { get; }


        public override bool IsOK([NotNullWhen(true)] out (int shopId, ShopDbId shopDbId, DateTimeOffset issuedAt, DateTimeOffset expires)? payload)
        {
            payload = (ShopId, ShopDbId, IssuedAt, Expires);
            return true;
        }
    }



    public sealed class Failed : SnepTokenResult
    {
        /// <summary>
        /// Runs inside the base constructor call, so a success code throws before any Failed
        /// instance exists.
        /// </summary>
        private static SnepTokenError ValidateError(SnepTokenError error)
        {
            if ((int)error < 0)  // Negative values indicate successful outcomes.
            {
                throw new ArgumentOutOfRangeException(nameof(error), error, "Value cannot indicate success.");
            }
            return error;
        }

        public Failed(SnepTokenError error, Exception? exception=null) : base(ValidateError(error))
        {
            Exception = exception;
        }

        /// <summary>
        /// An optional cause; ReadToken never supplies one.
        /// </summary>
        public Exception?  Exception { get; }


        public override bool IsOK([NotNullWhen(true)] out (int shopId, ShopDbId shopDbId, DateTimeOffset issuedAt, DateTimeOffset expires)? payload)
        {
            payload  = null;
            return false;
        }
    }
}
