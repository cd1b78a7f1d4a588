/*
 * Operation kinds that Json.NET writes and reads as the lowercase EnumMember strings "create",
 * "update" and "delete", not as numbers.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrevo.Welnerex.Dtos
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AutoAppsOperationType
    {
        [EnumMember(Value = "create")]
        Create = 0,

        [EnumMember(Value = "update")]
        Update = 1,

        [EnumMember(Value = "delete")]
        Delete = 2,
    }
}
