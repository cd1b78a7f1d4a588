/*
 * Exception type for the ShopWare client; besides a message and inner exception it can carry a
 * response body, kept in Data under "ResponseBody".
 */
using System;
using System.Runtime.Serialization;

namespace VelsaVel.Data.WebServices.ShopWare
{
    [Serializable]
    public class ShopWareClientException : Exception
    {
        public ShopWareClientException()
        {
        }

        public ShopWareClientException(string message)
            : base(message)
        {
        }

        public ShopWareClientException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ShopWareClientException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// C# prefers overloads with no omitted optional parameters, so this one is chosen only
        /// when a responseBody argument is passed.
        /// </summary>
        public ShopWareClientException(string message, Exception? inner = null, string? responseBody = null)
            : base(message, inner)
        {
            // A null body adds no entry, so readers should check that the key exists.
            if (responseBody != null)
                Data.Add("ResponseBody", responseBody);
        }
    }
}
