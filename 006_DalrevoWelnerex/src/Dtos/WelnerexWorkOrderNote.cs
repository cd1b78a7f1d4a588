/*
 * DTOs for work order notes. The down DTO carries a note edit from the service, and the receipt
 * DTO reports how it was handled, using the same note id and version. Each has an optional
 * ROWriter part: WelnerexWorkOrderNote_ROWriter_DownDto going down and
 * WelnerexWorkOrderNote_ROWriter_ReceiptDto coming back. Json.NET builds all four through their
 * [JsonConstructor] constructors, whose parameter JsonProperty names match the read-only
 * properties. Any JSON property that is not declared is kept in ExtensionData.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Dalrevo.Welnerex.Dtos.Internal;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexWorkOrderNote_DownDto
    {
        /// <summary>
        /// A null or missing fieldName or text makes the constructor throw ArgumentNullException,
        /// so such JSON fails to deserialize; a missing forROWriter gives null.
        /// </summary>
        [JsonConstructor]
        public WelnerexWorkOrderNote_DownDto(
            [JsonProperty("welnerexWorkOrderNoteId")] int welnerexWorkOrderNoteId,
            [JsonProperty("welnerexWorkOrderNoteVersion")] long welnerexWorkOrderNoteVersion,
            [JsonProperty("fieldName")] string fieldName,
            [JsonProperty("editMode")] NoteEditMode editMode,
            [JsonProperty("text")] string text,
            [JsonProperty("forROWriter")] WelnerexWorkOrderNote_ROWriter_DownDto? forROWriter = null)
        {
            WelnerexWorkOrderNoteId = welnerexWorkOrderNoteId;
            WelnerexWorkOrderNoteVersion = welnerexWorkOrderNoteVersion;
            FieldName = fieldName ?? throw new ArgumentNullException(nameof(fieldName));
            EditMode = editMode;
            Text = text ?? throw new ArgumentNullException(nameof(text));
            ForROWriter = forROWriter;
        }

        /// <summary>
        /// Undeclared JSON properties are kept here and written back on serialization; for an
        /// instance built in code, the dictionary starts out null.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; } = default!;

        [JsonProperty("welnerexWorkOrderNoteId")]
        public int WelnerexWorkOrderNoteId { get; }

        [JsonProperty("welnerexWorkOrderNoteVersion")]
        public long WelnerexWorkOrderNoteVersion { get; }

        [JsonProperty("fieldName")]
        public string FieldName { get; }

        [JsonProperty("editMode")]
        public NoteEditMode EditMode { get; }

        [JsonProperty("text")]
        public string Text { get; }

        [JsonProperty("forROWriter")]
        public WelnerexWorkOrderNote_ROWriter_DownDto? ForROWriter { get; }
    }

    public sealed class WelnerexWorkOrderNote_ReceiptDto : IEntityRcptDto<WelnerexEntityUpdate_ReceiptErrorDto>
    {
        /// <summary>
        /// Only the id and version are required; timeTakenMS, error and fromROWriter default to
        /// null when absent.
        /// </summary>
        [JsonConstructor]
        public WelnerexWorkOrderNote_ReceiptDto(
            [JsonProperty("welnerexWorkOrderNoteId")] int welnerexWorkOrderNoteId,
            [JsonProperty("welnerexWorkOrderNoteVersion")] long welnerexWorkOrderNoteVersion,
            [JsonProperty("timeTakenMS")] int? timeTakenMS = null,
            [JsonProperty("error")] WelnerexEntityUpdate_ReceiptErrorDto? error = null,
            [JsonProperty("fromROWriter")] WelnerexWorkOrderNote_ROWriter_ReceiptDto? fromROWriter = null)
        {
            WelnerexWorkOrderNoteId = welnerexWorkOrderNoteId;
            WelnerexWorkOrderNoteVersion = welnerexWorkOrderNoteVersion;
            TimeTakenMS = timeTakenMS;
            Error = error;
            FromROWriter = fromROWriter;
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; } = default!;

        [JsonProperty("welnerexWorkOrderNoteId")]
        public int WelnerexWorkOrderNoteId { get; }

        [JsonProperty("welnerexWorkOrderNoteVersion")]
        public long WelnerexWorkOrderNoteVersion { get; }

        [JsonProperty("timeTakenMS")]
        public int? TimeTakenMS { get; }

        /// <summary>
        /// This is the Error that IEntityRcptDto exposes.
        /// </summary>
        [JsonProperty("error")]
        public WelnerexEntityUpdate_ReceiptErrorDto? Error { get; }

        [JsonProperty("fromROWriter")]
        public WelnerexWorkOrderNote_ROWriter_ReceiptDto? FromROWriter { get; }
    }

    public sealed class WelnerexWorkOrderNote_ROWriter_DownDto
    {
        /// <summary>
        /// The JSON names are the upper-case "CSGUID", "LICNO" and "ROVersion"; only fieldName is
        /// null-checked, because the other parameters are value types.
        /// </summary>
        [JsonConstructor]
        public WelnerexWorkOrderNote_ROWriter_DownDto(
            [JsonProperty("CSGUID")] Guid csGuid,
            [JsonProperty("LICNO")] int licNo,
            [JsonProperty("fieldName")] string fieldName,
            [JsonProperty("ROVersion")] long rowVersion)
        {
            CSGuid = csGuid;
            LicNo = licNo;
            FieldName = fieldName ?? throw new ArgumentNullException(nameof(fieldName));
            RowVersion = rowVersion;
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; } = default!;

        [JsonProperty("CSGUID")]
        public Guid CSGuid { get; }

        [JsonProperty("LICNO")]
        public int LicNo { get; }

        [JsonProperty("fieldName")]
        public string FieldName { get; }

        [JsonProperty("ROVersion")]
        public long RowVersion { get; }
    }

    public sealed class WelnerexWorkOrderNote_ROWriter_ReceiptDto
    {
        /// <summary>
        /// The JSON names are "ROVersionDown", "ROVersionUp" and "Text", which starts upper-case
        /// unlike the note's "text"; a null Text throws ArgumentNullException.
        /// </summary>
        [JsonConstructor]
        public WelnerexWorkOrderNote_ROWriter_ReceiptDto(
            [JsonProperty("ROVersionDown")] long rowVersionDown,
            [JsonProperty("ROVersionUp")] long rowVersionUp,
            [JsonProperty("Text")] string text)
        {
            RowVersionDown = rowVersionDown;
            RowVersionUp = rowVersionUp;
            Text = text ?? throw new ArgumentNullException(nameof(text));
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; } = default!;

        [JsonProperty("ROVersionDown")]
        public long RowVersionDown { get; }

        [JsonProperty("ROVersionUp")]
        public long RowVersionUp { get; }

        [JsonProperty("Text")]
        public string Text { get; }
    }
}
