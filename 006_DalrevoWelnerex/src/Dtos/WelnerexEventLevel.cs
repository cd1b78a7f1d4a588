/*
 * Event severities ordered from most severe, Critical at 0, to Verbose at 4, exchanged in JSON as
 * lowercase names, with Information written as "info".
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrevo.Welnerex.Dtos
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WelnerexEventLevel
    {
        [EnumMember(Value = "critical")]
        Critical = 0,

        [EnumMember(Value = "error")]
        Error,

        [EnumMember(Value = "warning")]
        Warning,

        [EnumMember(Value = "info")]
        Information,

        [EnumMember(Value = "verbose")]
        Verbose,
    }
}
