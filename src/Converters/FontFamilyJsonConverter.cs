/*
 * Stores WPF font families in JSON as their source string and rebuilds each family from that
 * string.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Media;

namespace CapCap.Converters
{
    public class FontFamilyJsonConverter : JsonConverter<FontFamily>
    {
        public override FontFamily Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // The whole string becomes the family source, so a comma-separated fallback list
            // round-trips exactly as written through Source.
            return new FontFamily(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, FontFamily value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.Source);
        }
    }
}
