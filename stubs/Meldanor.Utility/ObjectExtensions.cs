// Stands in for Meldanor.Utility's object extensions.
namespace Meldanor.Utility
{
    public static class ObjectExtensions
    {
        /// <summary>The value cast to T; throws InvalidCastException when it is not one.</summary>
        public static T CastTo<T>(this object value) => (T)value;
    }
}
