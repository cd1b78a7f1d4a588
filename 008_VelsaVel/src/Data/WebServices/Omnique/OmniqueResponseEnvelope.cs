/*
 * Pulls one DTO out of a JSON response by the name of a top-level property, matched ignoring case.
 * A body that is not an object, a missing property, or a JSON null value all yield null. An object
 * or array value is deserialized into TDto, and any other value type throws. JToken.Parse throws
 * on text that is not valid JSON.
 */
using Newtonsoft.Json.Linq;
using System;

namespace VelsaVel.Data.WebServices.Omnique
{
    public static class OmniqueResponseEnvelope
    {
        public static TDto GetDtoOrNull<TDto>( string responseBodyJson, string rootPropertyName )
            where TDto : class
        {
            JToken responseBodyJsonToken = JToken.Parse( responseBodyJson );

            if ( responseBodyJsonToken.Type == JTokenType.Object )
            {
                JObject responseBodyJsonObject = responseBodyJsonToken as JObject;
                if ( responseBodyJsonObject != null )
                {
                    JProperty rootValueProperty = responseBodyJsonObject.Property( rootPropertyName, StringComparison.OrdinalIgnoreCase );
                    if ( rootValueProperty != null )
                    {
                        if ( rootValueProperty.Value.Type == JTokenType.Null )
                        {
                            return null;
                        }
                        if ( rootValueProperty.Value.Type == JTokenType.Object )
                        {
                            return rootValueProperty.Value.ToObject<TDto>();
                        }
                        // For an array value, TDto must be a collection type: for
                        // {"Tickets":[...]} with the name tickets and TDto List<TicketDto>, the
                        // list is returned.
                        if ( rootValueProperty.Value.Type == JTokenType.Array )
                        {
                            return rootValueProperty.Value.ToObject<TDto>();
                        }
                        throw new InvalidOperationException( "Property value is not a null token, JObject nor JArray." );
                    }
                }
            }

            return null;
        }
    }
}
