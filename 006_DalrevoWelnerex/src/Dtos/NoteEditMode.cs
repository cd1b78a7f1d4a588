/*
 * Ways a note edit is applied, exchanged in JSON as "replace", "append" or "prepend"; Replace is
 * the default value 0.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrevo.Welnerex.Dtos
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum NoteEditMode
    {
        [EnumMember(Value = "replace")]
        Replace = 0,

        [EnumMember(Value = "append")]
        Append = 1,

        [EnumMember(Value = "prepend")]
        Prepend = 2,
    }
}
