// Stands in for Sfcd.Utility's ReflectedField: reads a private instance field by reflection. The field is named by
// the marker type TName (_Count): its name with or without the leading underscore, in any case, so both .NET
// Framework's "count" and Mono's "_count" are found.
using System.Reflection;

namespace Sfcd.Utility.Reflection
{
    public static class ReflectedField<TOwner, TName, TValue>
    {
        private static readonly FieldInfo _field = GetField();

        private static FieldInfo GetField()
        {
            string name = typeof(TName).Name.TrimStart('_');
            return typeof(TOwner)
                .GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .FirstOrDefault(f => f.Name.TrimStart('_').Equals(name, StringComparison.OrdinalIgnoreCase))
                ?? throw new MissingFieldException(typeof(TOwner).FullName, name);
        }

        public static TValue Get(TOwner owner)
        {
            if (owner == null) throw new ArgumentNullException(nameof(owner));
            return (TValue)_field.GetValue(owner)!;
        }
    }
}
