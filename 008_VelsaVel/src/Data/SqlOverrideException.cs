/*
 * Defines an exception type whose constructors only pass their arguments on to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace VelsaVel.Data;

[Serializable]
public class SqlOverrideException : Exception
{
    public SqlOverrideException()
    {
    }

    public SqlOverrideException(string message) : base(message)
    {
    }

    public SqlOverrideException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// Restores the exception from serialized data; the base constructor restores all of its state.
    /// </summary>
    protected SqlOverrideException(SerializationInfo info, StreamingContext context) :
        base(info, context)
    {
    }
}
