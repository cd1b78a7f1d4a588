using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.ShopMonkey;

/// <summary>Apply to any backing classes (implementations) of an <see cref="ISMOrderId"/>, any identifiers by
/// business/domain requirements that are strings like SMCustomerId, SMVehicleId, etc.</summary>
public interface IShopMonkeyEntityId
{
    /// <summary>
    /// The identifier as a string, used as is in API paths and comparisons.
    /// </summary>
    string Value { get; }
}
