/*
 * Stores WPF colors in JSON as strings, writing each color's text form and parsing it back through
 * the WPF color converter.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Media;

namespace CapCap.Converters
{
    public class ColorJsonConverter : JsonConverter<Color>
    {
        public override Color Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Accepts any string the WPF color converter understands, named colors or hex forms;
            // text it cannot parse throws.
            return (Color)ColorConverter.ConvertFromString(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, Color value, JsonSerializerOptions options)
        {
            // Color.ToString writes #AARRGGBB hex, which Read parses back to the same color.
            writer.WriteStringValue(value.ToString());
        }
    }

}
