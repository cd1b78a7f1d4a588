// Stands in for Meldanor.Utility's EnumArgumentException: the error for an enum value a switch does not handle.
namespace Meldanor.Utility
{
    public class EnumArgumentException : ArgumentException
    {
        public EnumArgumentException(string message, string paramName)
            : base(message, paramName)
        {
        }

        /// <summary>The exception for <paramref name="value"/>, naming its enum type and the parameter.</summary>
        public static EnumArgumentException New<TEnum>(TEnum value, string paramName)
            where TEnum : struct, Enum
            => new EnumArgumentException("Unrecognized " + typeof(TEnum).Name + " value: " + value + ".", paramName);
    }
}
