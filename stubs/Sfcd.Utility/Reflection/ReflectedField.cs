// Stands in for Sfcd.Utility's ReflectedField: reads a private instance field by reflection, as Meldanor.Utility's
// ReflectedField does (this stand-in hands on to it).
namespace Sfcd.Utility.Reflection
{
    public static class ReflectedField<TOwner, TName, TValue>
    {
        public static TValue Get(TOwner owner) => Meldanor.Utility.Reflection.ReflectedField<TOwner, TName, TValue>.Get(owner);
    }
}
