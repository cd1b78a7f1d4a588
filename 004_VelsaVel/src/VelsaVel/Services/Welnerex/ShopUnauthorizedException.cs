/*
 * A sealed exception type with the usual three public constructors, plus a constructor that
 * rebuilds an instance from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace VelsaVel.Services.Welnerex
{
    [Serializable]
    public sealed class ShopUnauthorizedException : Exception
    {
        public ShopUnauthorizedException() { }
        public ShopUnauthorizedException(string message) : base(message) { }
        public ShopUnauthorizedException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// This constructor is private because the class is sealed, and formatter-based
        /// deserialization calls it rather than callers.
        /// </summary>
        private ShopUnauthorizedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
