using System;
using System.Collections.Generic;
using System.Linq;

namespace ExhaustiveMatching;

/// <summary>
/// Marks an interface or base class as having a closed set of implementing types.
/// The declaring project's exhaustive matching generator emits extension methods
/// for every case listed here.
///
/// <para>
/// Case types are referenced as <c>typeof(T)</c> rather than string names so that
/// the compiler validates them at compile time: rename a case type and the attribute
/// will refuse to compile until it is updated to match.
/// </para>
///
/// <para>Usage:</para>
/// <code>
/// [Closed( typeof( CacheHit ), typeof( CacheMiss ), typeof( CacheRevalidatedFound ) )]
/// public interface CacheReadResult { }
/// </code>
///
/// <para>The same type may appear in multiple <c>[Closed]</c> declarations — for
/// example, a case type can participate in several unrelated sealed hierarchies
/// simultaneously. Each declaration generates its own set of exhaustive extension
/// methods.</para>
/// </summary>
[AttributeUsage( AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = true )]
internal sealed class ClosedAttribute: Attribute
    {
    /// <summary>
    /// The list of case types passed to the constructor, stored for use by the
    /// generator via reflection. Ordering is preserved and mirrors the parameter
    /// order in the constructor.
    /// </summary>
    public IReadOnlyList<Type> Cases { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClosedAttribute"/> class.
    /// </summary>
    /// <param name="cases">The complete, closed set of implementing types.  Each type must directly
    /// implement (or for class hierarchies, extend) the annotated type.</param>
    public ClosedAttribute ( params Type[] cases )
        {
        // ToList copies the params array, so later changes to the caller's array cannot alter
        // Cases. Order and duplicates are kept, and no cases gives an empty list. An explicit null
        // argument makes ToList throw ArgumentNullException.
        Cases = cases.ToList().AsReadOnly();
        }
    }
