/*
 * Immutable request that identifies one shop by number, serialized under the key ShopNumber.
 */
using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    public class GetShopRequest
    {
        public GetShopRequest(int shopNumber)
        {
            this.ShopNumber = shopNumber;
        }

        [JsonProperty("ShopNumber")]
        public int ShopNumber { get; }
    }
}
