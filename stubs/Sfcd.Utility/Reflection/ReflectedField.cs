// Stands in for Sfcd.Utility's ReflectedField: reads a private instance field by reflection. The field is named by
// the marker type TName: its name without the leading underscore and with a lower-case first letter (_Count -> count).
using System.Reflection;

namespace Sfcd.Utility.Reflection
{
    public static class ReflectedField<TOwner, TName, TValue>
    {
        private static readonly FieldInfo _field = GetField();

        private static FieldInfo GetField()
        {
            string name = typeof(TName).Name.TrimStart('_');
            name = char.ToLowerInvariant(name[0]) + name.Substring(1);
            return typeof(TOwner).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                ?? throw new MissingFieldException(typeof(TOwner).FullName, name);
        }

        public static TValue Get(TOwner owner)
        {
            if (owner == null) throw new ArgumentNullException(nameof(owner));
            return (TValue)_field.GetValue(owner)!;
        }
    }
}
