/*
 * Target systems, exchanged in JSON as "none" or "roWriterSqlServer"; None is the default value 0.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrevo.Welnerex.Dtos
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WelnerexTargetSystem
    {
        [EnumMember(Value = "none")]
        None = 0,

        [EnumMember(Value = "roWriterSqlServer")]
        ROWriterSqlServer = 1,
    }
}
