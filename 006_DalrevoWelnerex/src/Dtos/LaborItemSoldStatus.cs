/*
 * Sold states of a labor item, exchanged in JSON as lowercase EnumMember strings; NotApplicable is
 * written as "n/a" and NotSold as "not-sold".
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrevo.Welnerex.Dtos
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LaborItemSoldStatus
    {
        [EnumMember(Value = "not-sold")]
        NotSold = 0,

        [EnumMember(Value = "sold")]
        Sold = 1,

        [EnumMember(Value = "declined")]
        Declined = 2,

        [EnumMember(Value = "n/a")]
        NotApplicable = 3,

        [EnumMember(Value = "undeclined")]
        Undeclined = 4,
    }
}
