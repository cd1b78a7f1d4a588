// Stands in for Sfcd.Utility's ReflectedProperty: reads a non-public instance property by reflection. The property
// is named by the marker type TName without its leading underscore (_IsBuffered -> IsBuffered).
using System.Reflection;

namespace Sfcd.Utility.Reflection
{
    public static class ReflectedProperty<TOwner, TName, TValue>
    {
        private static readonly PropertyInfo _property =
            typeof(TOwner).GetProperty(typeof(TName).Name.TrimStart('_'), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            ?? throw new MissingMemberException(typeof(TOwner).FullName, typeof(TName).Name.TrimStart('_'));

        public static TValue Get(TOwner owner)
        {
            if (owner == null) throw new ArgumentNullException(nameof(owner));
            return (TValue)_property.GetValue(owner)!;
        }
    }
}
