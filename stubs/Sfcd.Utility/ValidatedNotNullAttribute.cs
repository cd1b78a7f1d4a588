// Stands in for Sfcd.Utility's ValidatedNotNullAttribute: tells analyzers that a method checks its argument for null.
namespace Sfcd.Utility
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class ValidatedNotNullAttribute : Attribute
    {
    }
}
