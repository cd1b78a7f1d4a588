/*
 * Validation attribute that accepts null or a string with some non-whitespace character, rejects
 * empty or whitespace-only strings, and throws for any other value type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;


namespace Dalrevo.Welnerex.Dtos
{
    public sealed class RequireNonemptyStringAttribute : ValidationAttribute
    {
        public RequireNonemptyStringAttribute()
        {
        }

        public override bool IsValid(object value)
        {
            if (value is string str)
                return !string.IsNullOrWhiteSpace(str);

            // A null value is reported as valid here.
            if (value == null)
                return true;

            var msg = "Expected argument to be a String or null, but encountered \"" + value.GetType().FullName + "\".";
            throw new ArgumentException(msg, nameof(value));
        }
    }
}
