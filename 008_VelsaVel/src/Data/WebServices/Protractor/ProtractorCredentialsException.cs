/*
 * An exception type with no state of its own; each constructor passes its message, inner exception
 * or serialized data to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace VelsaVel.Data.WebServices.Protractor
{
    [Serializable]
    public class ProtractorCredentialsException : Exception
    {
        public ProtractorCredentialsException()
        {
        }

        public ProtractorCredentialsException(string message)
            : base(message)
        {
        }

        public ProtractorCredentialsException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, which the Serializable attribute needs for
        /// deserialization.
        /// </summary>
        protected ProtractorCredentialsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
