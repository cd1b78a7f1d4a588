using Newtonsoft.Json.Converters;
using System;

namespace VelsaVel.Data.WebServices.Omnique {
    /// <summary>JSON Converter for the date/time format used by the Omnique web service.</summary>
    public class OmniqueDateTimeJsonConverter : IsoDateTimeConverter {
        public OmniqueDateTimeJsonConverter() {
            // Quoted literals keep 'T' and 'Z' fixed; the value is written as given, without
            // converting it to UTC first.
            DateTimeFormat = "yyyy-MM-dd'T'HH':'mm':'ss.fff'Z'";
        }
    }

    /// <summary>JSON Converter for the yyyy-MM-dd date format used by the Omnique web service.</summary>
    public class DateOnlyJsonConverter : IsoDateTimeConverter {
        public DateOnlyJsonConverter() {
            // Time of day is dropped on write, so a value parsed back comes out at midnight.
            DateTimeFormat = "yyyy-MM-dd";
        }
    }
}
