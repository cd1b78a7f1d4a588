/*
 * Immutable Json.NET shape of one customer note. The [JsonConstructor] takes each key by its JSON
 * name, and the get-only properties serialize under the same names. A nested
 * WelnerexCustomerNote_ROWriter_DownDto may come along under forROWriter.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
  public sealed class WelnerexCustomerNote_DownDto
  {
    /// <summary>
    /// Json.NET can build instances only through this constructor, because the properties have no
    /// setters. Absent numeric keys reach it as 0, and an absent forROWriter reaches it as null.
    /// </summary>
    [JsonConstructor]
    public WelnerexCustomerNote_DownDto(
      [JsonProperty("welnerexCustomerNoteId")] int welnerexCustomerNoteId,
      [JsonProperty("welnerexCustomerNoteVersion")] long welnerexCustomerNoteVersion,
      [JsonProperty("fieldName")] string fieldName,
      [JsonProperty("editMode")] NoteEditMode editMode,
      [JsonProperty("text")] string text,
      [JsonProperty("forROWriter")] WelnerexCustomerNote_ROWriter_DownDto forROWriter = null
      )
    {
      WelnerexCustomerNoteId = welnerexCustomerNoteId;
      WelnerexCustomerNoteVersion = welnerexCustomerNoteVersion;
      // Only fieldName and text are guarded. A missing or null value aborts construction with
      // ArgumentNullException, so deserialization fails instead of yielding a note without them.
      if(fieldName == null)
        throw new ArgumentNullException(nameof(fieldName));
      FieldName = fieldName;

      EditMode = editMode;
      if(text == null)
        throw new ArgumentNullException(nameof(text));
      Text = text;
      ForROWriter = forROWriter;        
    }

    /// <summary>
    /// JSON keys that match no property land here and are written back on serialization, so unknown
    /// keys survive a read-write round trip.
    /// </summary>
    [JsonExtensionData]
    public IDictionary<string, JToken> ExtensionData { get; set; }


    [JsonProperty("welnerexCustomerNoteId")]
    public int WelnerexCustomerNoteId { get; }

    [JsonProperty("welnerexCustomerNoteVersion")]
    public long WelnerexCustomerNoteVersion { get; }

    [JsonProperty("fieldName")]
    public string FieldName { get; }

    [JsonProperty("editMode")]
    public NoteEditMode EditMode { get; }

    [JsonProperty("text")]
    public string Text { get; }

    [JsonProperty("forROWriter")]
    public WelnerexCustomerNote_ROWriter_DownDto ForROWriter { get; }
  }
}
