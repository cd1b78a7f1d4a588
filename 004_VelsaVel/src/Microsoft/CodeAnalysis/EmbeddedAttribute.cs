namespace Microsoft.CodeAnalysis
{
    using System;

    /// <summary>
    /// Indicates that the compiler can emit the attribute type into source code if used, but should not emit
    /// type into resulting binaries.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute { }
}
