/*
 * Serializes DateTimeOffset values, nullable or not, through Json.NET as round-trip text that
 * keeps the offset. On reading, it turns whatever the reader already produced back into a
 * DateTimeOffset.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace BelroVik
{
    // Writes a DateTimeOffset as ISO 8601 text with its offset and reads it back with the offset kept.
    public class DtoPreservingOffsetConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTimeOffset) || objectType == typeof(DateTimeOffset?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The "o" format writes the full round-trip form ending in the offset, such as
            // "+02:00". The invariant culture keeps the digits independent of device settings.
            writer.WriteValue(((DateTimeOffset)value).ToString("o", CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The reader may already have parsed the token into a DateTime or a DateTimeOffset,
            // depending on its date handling, so both forms are accepted. A DateTime of UTC kind
            // gets a zero offset, and any other kind gets the local offset.
            switch (reader.Value)
            {
                case DateTimeOffset dto:
                    return dto;
                case DateTime dt:
                    return new DateTimeOffset(dt);
                case string s when s.Length > 0:
                    return DateTimeOffset.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                default:
                    // Null, empty text or any other token gives DateTimeOffset.MinValue for the
                    // plain type and null for the nullable one.
                    return objectType == typeof(DateTimeOffset) ? (object)DateTimeOffset.MinValue : null;
            }
        }
    }
}
