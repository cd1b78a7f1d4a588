namespace VelsaVel.MimeRixEnterpriseClient
{
    /// <summary>
    /// Shop data.
    /// </summary>
    public class NapaShop
    {
        /// <summary>
        /// Gets or sets the server unique identifier for a shop.
        /// </summary>
        public int ShopId { get; set; }

        /// <summary>
        /// Gets or sets the name of a shop.
        /// </summary>
        public string ShopName { get; set; }
    }

    internal class NapaStatusList
    {
        [Newtonsoft.Json.JsonProperty ( "@odata.context" )]
        public string ODataContext { get; set; }

        [Newtonsoft.Json.JsonProperty ( "value" )]
        public NapaStatus[] Items { get; set; }
    }

    internal class NapaStatus
    {
        public string Status { get; set; }
        public int Count { get; set; }
    }
}
