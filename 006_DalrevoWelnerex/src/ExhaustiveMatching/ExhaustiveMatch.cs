using System;

namespace ExhaustiveMatching;

/// <summary>
/// Gives the exception that a switch over a closed set of cases throws when a value reaches no arm.
/// </summary>
public static class ExhaustiveMatch
    {
    public static InvalidOperationException Failed<T> ( T value )
        {
        return new InvalidOperationException( $"The value {value} of type {typeof( T ).FullName} is not handled by the match." );
        }
    }
