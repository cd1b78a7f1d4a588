using System;

namespace VelsaVel
{
    /// <summary>
    /// Exception for user-readable communication. The message is expected to be displayed.
    /// </summary>
    [Serializable]
    public class UserReadableException : System.Exception
    {
        /// <summary>
        /// Construct an exception.
        /// </summary>
        public UserReadableException() { }
        /// <summary>
        /// Construct an exception with a message.
        /// </summary>
        /// <param name="message">The message to display.</param>
        public UserReadableException(string message) : base(message) { }
        /// <summary>
        /// Constructor an exception with a message and inner, wrapped exception.
        /// </summary>
        /// <param name="message">The user-readable error message.</param>
        /// <param name="inner">The internal exception whose messages may or may not be displayed.</param>
        public UserReadableException(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Construct this exception with the details to serialize it.
        /// </summary>
        /// <param name="info">Serialization information details.</param>
        /// <param name="context">The context for the serialization.</param>
        protected UserReadableException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Exception relating to a missing shop.
    /// </summary>
    [Serializable]
    public class ShopRequiredUserReadableException : UserReadableException
    {
        /// <summary>
        /// Generate a standard ShopRequired exception.
        /// </summary>
        public ShopRequiredUserReadableException() : this(DataResources.Data_MimeRixEnterprise_ErrorNoCurrentShop) { }
        /// <summary>
        /// Construct an exception with a message.
        /// </summary>
        /// <param name="message">The message to display.</param>
        public ShopRequiredUserReadableException(string message) : base(message) { }
        /// <summary>
        /// Constructor an exception with a message and inner, wrapped exception.
        /// </summary>
        /// <param name="message">The user-readable error message.</param>
        /// <param name="inner">The internal exception whose messages may or may not be displayed.</param>
        public ShopRequiredUserReadableException(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Construct this exception with the details to serialize it.
        /// </summary>
        /// <param name="info">Serialization information details.</param>
        /// <param name="context">The context for the serialization.</param>
        protected ShopRequiredUserReadableException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
