/*
 * Lists the kinds of failure an update can report, separating transient from non-transient cases,
 * and fixes the strings each kind takes in JSON.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// This converter writes each member's EnumMember value instead of its number, so
    /// OtherTransient appears as "other-transient".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UpdateErrorKind
    {
        [EnumMember(Value = "other")]
        Other,
        [EnumMember(Value = "other-transient")]
        OtherTransient,
        [EnumMember(Value = "crm-unavailable")]
        CrmUnavailable,
        [EnumMember(Value = "conflict-gone")]
        ConflictGone,
        [EnumMember(Value = "transient-conflict")]
        TransientConflict,
        [EnumMember(Value = "nontransient-conflict")]
        NontransientConflict,
    }
}
