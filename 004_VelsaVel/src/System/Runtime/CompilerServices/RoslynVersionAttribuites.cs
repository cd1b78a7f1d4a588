/*
 * Declares three internal attribute types: two carry nullable annotation bytes and one carries a
 * ref safety rules version. Each only stores its constructor argument in a public readonly field,
 * and AttributeUsage allows one use per target, not inherited.
 */
namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly Byte[] NullableFlags;

        public NullableAttribute(Byte o)
        {
            // Wraps the single byte in a one-element array so NullableFlags has the same shape as
            // with the array constructor.
            NullableFlags = new[] { o };
        }

        public NullableAttribute(Byte[] o)
        {
            // Keeps the caller's array reference as is, with no copy and no null check.
            NullableFlags = o;
        }
    }

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Method |
        AttributeTargets.Interface |
        AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly Byte Flag;

        public NullableContextAttribute(Byte o)
        {
            Flag = o;
        }
    }

    [AttributeUsage(
        AttributeTargets.Module,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly Int32 Version;

        public RefSafetyRulesAttribute(Int32 o)
        {
            Version = o;
        }
    }
}
