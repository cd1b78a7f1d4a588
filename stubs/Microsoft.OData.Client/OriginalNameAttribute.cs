// Stand-in for Microsoft.OData.Client.OriginalNameAttribute: the name a generated type or property has in the service.
namespace Microsoft.OData.Client
{
    /// <summary>
    /// Names the type or property as the OData service spells it; used for query options and JSON property names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class OriginalNameAttribute : Attribute
    {
        public OriginalNameAttribute(string originalName)
        {
            OriginalName = originalName;
        }

        public string OriginalName { get; }
    }
}
